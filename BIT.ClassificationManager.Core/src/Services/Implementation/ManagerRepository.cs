using System.Collections.Generic;
using JetBrains.Annotations;


namespace JALRANIX.BIT.ClassificationManager.Core.Services.Implementation {
	/// <summary>
	/// Dictionary based repository for active managers.
	/// </summary>
	public class ManagerRepository : IManagerRepository {
		#region Fields

		/// <summary>
		/// Uses the default string comparer, so document ids are matched case-sensitively.
		/// </summary>
		[NotNull]
		private readonly Dictionary<string, ManagerVM> _managers = new Dictionary<string, ManagerVM>();

		#endregion

		#region Public Methods

		/// <summary>
		/// Get currently instantiated manager for given document, if any.
		/// </summary>
		/// <param name="docId">ID of Revit document to fetch manager for.</param>
		/// <returns>Manager for given Revit document that has been instantiated, or null.</returns>
		[CanBeNull]
		public ManagerVM GetManager( string docId ) {
			// A missing key returns null instead of the KeyNotFoundException the indexer would
			// throw.
			return _managers.ContainsKey( docId ) == false ? null : _managers[docId];
		}

		/// <summary>
		/// Add a manager to the repository under Revit document key.
		/// </summary>
		/// <param name="docId">ID of Revit document to store manager against.</param>
		/// <param name="manager">Manager to store in repository.</param>
		public void SetManager( string docId, ManagerVM manager ) {
			// An existing key is overwritten, so each document id maps to at most one manager and
			// the last set wins.
			if ( _managers.ContainsKey( docId ) ) {
				_managers[docId] = manager;
				return;
			}

			_managers.Add( docId, manager );
		}

		/// <summary>
		/// Remove manager from the repository.
		/// </summary>
		/// <param name="docId">ID of Revit document referenced by the manager to remove.</param>
		public void RemoveManager( string docId ) {
			// Removing an id that was never set does nothing.
			if ( _managers.ContainsKey( docId ) ) {
				_managers.Remove( docId );
			}
		}

		#endregion
	}
}
