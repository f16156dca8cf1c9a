using System;
using System.IO;

namespace JALRANIX.BIT.Common.API
{
    public static class UriUtility
    {
        /// <summary>
        /// The path of <paramref name="filePath"/> relative to the folder <paramref name="rootPath"/>.
        /// </summary>
        public static string GetRelativeUri(string rootPath, string filePath)
        {
            if (rootPath == null) throw new ArgumentNullException(nameof(rootPath));
            if (filePath == null) throw new ArgumentNullException(nameof(filePath));
            string root = rootPath.EndsWith(Path.DirectorySeparatorChar.ToString()) || rootPath.EndsWith("/") ? rootPath : rootPath + Path.DirectorySeparatorChar;
            var relative = new Uri(root).MakeRelativeUri(new Uri(filePath));
            return Uri.UnescapeDataString(relative.ToString()).Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Resolves a path relative to the folder <paramref name="rootPath"/>; an absolute path is
        /// returned as it is.
        /// </summary>
        public static string CombinePaths(string rootPath, string relativePath)
        {
            if (rootPath == null) throw new ArgumentNullException(nameof(rootPath));
            if (relativePath == null) throw new ArgumentNullException(nameof(relativePath));
            return Path.GetFullPath(Path.Combine(rootPath, relativePath));
        }
    }
}
