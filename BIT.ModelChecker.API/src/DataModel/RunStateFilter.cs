using System;

namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    /// <summary>
    ///   A data class that represents a filter in the <see cref="RunState" />.
    /// </summary>
    public class RunStateFilter
    {
        /// <summary>
        ///   Unique ID linking back to a filter.
        /// </summary>
        public Guid ID { get; }

        /// <summary>
        ///   A filter value.
        /// </summary>
        [JetBrains.Annotations.NotNull]
        public string Value { get; }

        /// <summary>
        ///   Constructs a run state filter.
        /// </summary>
        /// <param name="id">The ID that links back to a filter.</param>
        /// <param name="value">The value for the filter.</param>
        /// <exception cref="InvalidOperationException">Thrown if the <paramref name="id"/> parameter was empty.</exception>
        /// <exception cref="ArgumentNullException">Thrown if the <paramref name="value"/> parameter was null.</exception>
        public RunStateFilter(Guid id, [JetBrains.Annotations.NotNull] string value)
        {
            // Guid.Empty is rejected so every filter links to a real ID. The value may be empty
            // but never null; the translator supplies an empty string when none was stored.
            if (id == Guid.Empty) throw new InvalidOperationException("ID can not be empty");
            ID = id;
            Value = value ?? throw new ArgumentNullException(nameof(value));
        }
    }
}
