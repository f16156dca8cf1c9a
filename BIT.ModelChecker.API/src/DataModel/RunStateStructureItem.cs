using System;
using System.Collections.Generic;

namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    /// <summary>
    ///   Data object that represents an item in the structure window in MCM.
    /// </summary>
    public class RunStateStructureItem
    {
        /// <summary>
        ///   The ID that links back to an item.
        /// </summary>
        public Guid ID { get; }

        /// <summary>
        ///   Indicates whether or not the item is checked.
        /// </summary>
        public bool IsChecked { get; set; }

        /// <summary>
        ///   Indicates whether or not the item is expanded.
        /// </summary>
        public bool IsExpanded { get; set; }

        /// <summary>
        ///   Sub filters of the structure window item.
        ///   Usually Checks have the sub items as the filters.
        /// </summary>
        [JetBrains.Annotations.NotNull]
        [JetBrains.Annotations.ItemNotNull]
        public List<RunStateFilter> Filters { get; }

        /// <summary>
        ///   Creates a new run state structure item.
        /// </summary>
        /// <param name="id">The ID that links to a given item.</param>
        /// <exception cref="InvalidOperationException">Thrown if the <paramref name="id"/> parameter was empty.</exception>
        public RunStateStructureItem(Guid id)
        {
            // Guid.Empty is rejected so every item links to a real ID. A new item starts unchecked
            // and collapsed with no filters, which is also what the translator restores when flags
            // are missing.
            if (id == Guid.Empty) throw new InvalidOperationException("ID can not be empty");
            ID = id;
            Filters = new List<RunStateFilter>();
        }
    }
}
