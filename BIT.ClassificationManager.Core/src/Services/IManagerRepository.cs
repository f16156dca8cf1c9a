using JetBrains.Annotations;

namespace JALRANIX.BIT.ClassificationManager.Core.Services {
	/// <summary>
	/// Dictionary based repository for active managers.
	/// </summary>
	public interface IManagerRepository {
		/// <summary>
		/// Get currently instantiated manager for given document, if any.
		/// </summary>
		/// <param name="docId">ID of Revit document to fetch manager for.</param>
		/// <returns>Manager for given Revit document that has been instantiated, or null.</returns>
		[CanBeNull]
		ManagerVM GetManager( [NotNull] string docId );

		/// <summary>
		/// Add a manager to the repository under Revit document key.
		/// </summary>
		/// <param name="docId">ID of Revit document to store manager against.</param>
		/// <param name="manager">Manager to store in repository.</param>
		void SetManager( [NotNull] string docId, [NotNull] ManagerVM manager );

		/// <summary>
		/// Remove manager from the repository.
		/// </summary>
		/// <param name="docId">ID of Revit document referenced by the manager to remove.</param>
		void RemoveManager( [NotNull] string docId );
	}
}
