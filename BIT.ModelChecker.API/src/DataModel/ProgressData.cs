/*
 * An immutable progress snapshot for two levels at once: the current step and the current file,
 * each with a percentage and a description. Null descriptions throw, but the percentages are
 * stored as given with no range check, so the caller decides their scale.
 */
using System;

namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    public class ProgressData
    {
        public double StepPercent { get; }

        [JetBrains.Annotations.NotNull]
        public string StepDescription { get; }

        public double FilePercent { get; }

        [JetBrains.Annotations.NotNull]
        public string FileDescription { get; }

        public ProgressData(double stepPercent, [JetBrains.Annotations.NotNull] string stepDescription, double filePercent,
                            [JetBrains.Annotations.NotNull] string fileDescription)
        {
            StepPercent = stepPercent;
            StepDescription = stepDescription ?? throw new ArgumentNullException(nameof(stepDescription));
            FilePercent = filePercent;
            FileDescription = fileDescription ?? throw new ArgumentNullException(nameof(fileDescription));
        }
    }
}
