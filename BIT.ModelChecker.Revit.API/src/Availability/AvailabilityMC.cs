namespace JALRANIX.BIT.ModelChecker.Revit.Availability
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    /// <summary>
    /// Setup stores the check set in the model, so a project must be open.
    /// </summary>
    public class AvailConfig : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return AvailRun.IsProjectOpen(applicationData);
        }
    }

    /// <summary>
    /// A run checks the open project and stores its report in it.
    /// </summary>
    public class AvailRun : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return IsProjectOpen(applicationData);
        }

        /// <summary>
        /// Null when no document is open, for example on the start screen, so the check must come
        /// before reading Document.
        /// </summary>
        internal static bool IsProjectOpen(UIApplication applicationData)
        {
            return applicationData.ActiveUIDocument != null && !applicationData.ActiveUIDocument.Document.IsFamilyDocument;
        }
    }

    /// <summary>
    /// The reports shown are those of the open project.
    /// </summary>
    public class AvailView : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return AvailRun.IsProjectOpen(applicationData);
        }
    }

    /// <summary>
    /// The configurator edits check-set files and needs no document.
    /// </summary>
    public class AvailConfigurator : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return true;
        }
    }
}
