using System.Collections.Generic;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// A problem found while gathering the export, and the elements it concerns.
    /// </summary>
    public class ValidationResult
    {
        public string COBieSheet { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// The ids of the Revit elements concerned.
        /// </summary>
        public List<int> RelatedElements { get; set; } = new List<int>();
    }
}
