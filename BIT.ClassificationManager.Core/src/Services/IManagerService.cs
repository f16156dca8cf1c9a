using JetBrains.Annotations;


namespace JALRANIX.BIT.ClassificationManager.Core.Services {
	/// <summary>
	/// Handles loading of manager.
	/// </summary>
	public interface IManagerService {
		/// <summary>
		/// Loads manager in respect to setup data.
		/// </summary>
		/// <param name="excelPath">Path to Excel Database.</param>
		/// <param name="showCobie">Option to show/hide COBie section in UI. From Revit.ini.</param>
		/// <returns>A manager, or null if load fails.</returns>
		ManagerVM LoadManager( [NotNull] string excelPath, bool showCobie );
	}
}
