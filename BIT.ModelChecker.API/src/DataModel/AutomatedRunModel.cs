using System;
using System.Collections.Generic;

namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    /// <summary>
    /// A model listed in an automated run file. Its check sets start empty and are added after
    /// construction.
    /// </summary>
    public class AutomatedRunModel
    {
        /// <summary>
        ///   Path of the model mark as a check model in the automated run file.
        /// </summary>
        [JetBrains.Annotations.NotNull]
        public string ModelPath { get; }

        /// <summary>
        ///   Sets of check sets to be run and exported for this model.
        /// </summary>
        [JetBrains.Annotations.NotNull]
        [JetBrains.Annotations.ItemNotNull]
        public List<AutomatedRunCheckSet> CheckSets { get; }

        public AutomatedRunModel([JetBrains.Annotations.NotNull] string modelPath)
        {
            // The path must not be null; an empty string is accepted.
            ModelPath = modelPath ?? throw new ArgumentNullException(nameof(modelPath));
            CheckSets = new List<AutomatedRunCheckSet>();
        }
    }
}
