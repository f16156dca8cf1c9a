// Stand-in for what the Model Checker's commands read of a model (RevitAPI.dll): the unit system its
// lengths show in, and the cloud model it is, when it is one.
namespace Autodesk.Revit.DB
{
    public enum DisplayUnit
    {
        IMPERIAL = 0,
        METRIC = 1
    }

    public partial class Document
    {
        /// <summary>The units the model shows; Revit takes them from the template a model starts from.</summary>
        public DisplayUnit DisplayUnitSystem { get; set; } = DisplayUnit.IMPERIAL;

        /// <summary>The URN of a model kept in the cloud; empty for a model in a file.</summary>
        public string CloudModelUrn { get; set; } = string.Empty;
    }
}
