/*
 * Holds a shared parameter file's path and its groups. DisplayPath shows the path relative to a
 * root set through SetDisplayRootPath when the file lies under that root, and shows the full path
 * otherwise.
 */
using System;
using System.Collections.Generic;

namespace JALRANIX.BIT.Common.API.DataModel
{
    public class SharedParameterFileData
    {
        public string FilePath { get; }
        public List<SharedParameterGroupData> Groups { get; }
        public string DisplayPath
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_relativeRoot))
                {
                    return UriUtility.GetRelativeUri(_relativeRoot, FilePath);
                }
                return FilePath;
            }
        }

        private string _relativeRoot;

        public SharedParameterFileData(string filePath)
        {
            FilePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
            Groups = new List<SharedParameterGroupData>();
        }

        public void SetDisplayRootPath(string rootDirectory)
        {
            // This is a plain string prefix test. A root that does not prefix FilePath clears the
            // stored root, so DisplayPath falls back to the full path, and a null root throws.
            _relativeRoot = FilePath.StartsWith(rootDirectory) ? rootDirectory : null;
        }
    }
}
