using System.Collections.Generic;

namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    /// <summary>
    ///   A data model class that represents a run state to be used
    ///   as part of a serialization operation.
    /// </summary>
    public class RunState
    {
        /// <summary>
        ///   Items that make up the run state.
        /// </summary>
        [JetBrains.Annotations.NotNull]
        [JetBrains.Annotations.ItemNotNull]
        public List<RunStateStructureItem> StructureItems { get; }

        /// <summary>
        /// Starts empty. The translator writes items in list order and reads them back in document
        /// order.
        /// </summary>
        public RunState()
        {
            StructureItems = new List<RunStateStructureItem>();
        }
    }
}
