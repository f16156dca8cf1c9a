using System.Collections.Generic;

namespace JALRANIX.BIT.Common.API.DataModel
{
    /// <summary>
    /// The settings every tool has: whether public configurations are shown and the company
    /// folders that hold local ones.
    /// </summary>
    public abstract class BitToolSettingsBase
    {
        public abstract string ApplicationCode { get; }

        public bool ShowPublicDbs { get; set; } = true;

        public List<string> LocalDbFolders { get; } = new List<string>();
    }
}
