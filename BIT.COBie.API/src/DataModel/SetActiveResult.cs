using System.Collections.Generic;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// What couldn't be marked for export: categories without the parameter, elements whose type
    /// isn't listed, and parameters of the wrong storage type.
    /// </summary>
    public class SetActiveResult
    {
        public List<string> CategoryErrors { get; } = new List<string>();
        public List<string> TypeErrors { get; } = new List<string>();
        public List<string> StorageTypeErrors { get; } = new List<string>();
    }
}
