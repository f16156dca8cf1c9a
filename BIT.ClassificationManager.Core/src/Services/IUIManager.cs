using System;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ClassificationManager.Core.Services {
	/// <summary>
	/// Handles opening, closing and reload of UI.
	/// </summary>
	public interface IUIManager {
		/// <summary>
		/// True if the UI is currently open and visible.
		/// </summary>
		bool IsUIOpen { get; }

		/// <summary>
		/// True if an instance of the UI exists.
		/// </summary>
		bool IsUIAvailable { get; }

		/// <summary>
		/// Creates a new UI if none exists, passing it the given manager, then shows it. If a UI already exists it will be set to show given manager.
		/// </summary>
		/// <param name="currentManager">Manager to set in current window. If current windows is null, one will be created.</param>
		/// <param name="mainWindowHandle">Handle created from Revit application.</param>
		void ShowUI( [CanBeNull] ManagerVM currentManager = null, IntPtr? mainWindowHandle = null );

		/// <summary>
		/// Hides UI. Does not check if already open.
		/// </summary>
		void HideUI();

		/// <summary>
		/// Sets given manager as UI context.
		/// </summary>
		/// <param name="manager">Manager to set for UI content.</param>
		void SetCurrentManager( [NotNull] ManagerVM manager );
	}
}
