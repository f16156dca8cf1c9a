/*
 * Describes a CAD object or property found by a check; every field is optional text, and each new
 * instance counts as one item.
 */
namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    public class ElementDataCad : ElementData
    {
        [JetBrains.Annotations.CanBeNull]
        public string? FileName { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? FilePath { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? PropertySetName { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? PropertyName { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? PropertyValue { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? SoftwareObjectType { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? ObjectType { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? ObjectName { get; set; }

        [JetBrains.Annotations.CanBeNull]
        public string? ObjectHandle { get; set; }

        public ElementDataCad()
        {
            ItemsCount = 1;
        }

        /// <summary>
        /// This is a shallow memberwise copy, so the count and show flag carry over; the result is
        /// typed as the base class, which is the type CheckResult.Clone adds to its list.
        /// </summary>
        public ElementData Clone()
        {
            return MemberwiseClone() as ElementDataCad;
        }
    }
}
