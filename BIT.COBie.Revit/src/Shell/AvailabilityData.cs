namespace JALRANIX.BIT.COBie.Revit.Shell
{
	using Autodesk.Revit.Attributes;
	using Autodesk.Revit.DB;
	using Autodesk.Revit.UI;

	/// <summary>
	/// Available when document is not family document.
	/// </summary>
	public class AvailProjectOnly : IExternalCommandAvailability
	{
		/// <summary>
		/// Null when no document is open, for example on the start screen, so the check must come
		/// before reading Document.
		/// </summary>
		public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
		{
			return applicationData.ActiveUIDocument != null && !applicationData.ActiveUIDocument.Document.IsFamilyDocument;
		}
	}

	/// <summary>
	/// Always available
	/// </summary>
	public class AvailAlways : IExternalCommandAvailability
	{
		public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
		{
			return true;
		}
	}

	/// <summary>
	/// Available when a project or family document is Active
	/// </summary>
	public class AvailAnyDoc : IExternalCommandAvailability
	{
		/// <summary>
		/// Unlike AvailProjectOnly, family documents pass too; only having no open document
		/// disables the command.
		/// </summary>
		public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
		{
			return applicationData.ActiveUIDocument != null;
		}
	}
}
