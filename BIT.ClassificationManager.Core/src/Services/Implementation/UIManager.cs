using System;
using System.Windows;
using System.Windows.Interop;
using JetBrains.Annotations;


namespace JALRANIX.BIT.ClassificationManager.Core.Services.Implementation {
	/// <summary>
	/// Handles opening, closing and reload of UI.
	/// </summary>
	public class UIManager : IUIManager {
		#region Fields

		[CanBeNull]
		private Wnd_Manager _currentWindow;

		#endregion

		#region Public Properties

		/// <summary>
		/// True if the UI is currently open and visible.
		/// </summary>
		public bool IsUIOpen {
			get { return _currentWindow != null && _currentWindow.Visibility == Visibility.Visible; }
		}

		/// <summary>
		/// True if an instance of the UI exists.
		/// </summary>
		public bool IsUIAvailable {
			get { return _currentWindow != null; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Creates a new UI if none exists, passing it the given manager, then shows it. If a UI already exists it will be set to show given manager.
		/// </summary>
		/// <param name="currentManager">Manager to set in current window. If current windows is null, one will be created (mandatory).</param>
		/// <param name="mainWindowHandle">Optional. Used as the window managers parent.</param>
		/// <exception cref="InvalidOperationException">currentManager must be set as UI does not already exists. Thrown if UI window is null after construction.</exception>
		public void ShowUI( [CanBeNull] ManagerVM currentManager, IntPtr? mainWindowHandle = null ) {
			// Only one window exists at a time. The first call must supply a manager, because the
			// window is built around it.
			if ( _currentWindow == null ) {
				if ( currentManager == null ) {
					throw new InvalidOperationException( "Current manager must be passed to construct new window" );
				}

				_currentWindow = new Wnd_Manager( currentManager );
				// The owner is a native handle, not a WPF Window, so it is set through
				// WindowInteropHelper. Without a handle, the current process's main window is
				// used.
				WindowInteropHelper interopHelper = new WindowInteropHelper( _currentWindow ) { Owner = mainWindowHandle ?? System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle };
				// Clearing the field on Closed makes the next ShowUI build a new window, because a
				// closed WPF window cannot be shown again.
				_currentWindow.Closed += ( sender, e ) => _currentWindow = null;
			}
			else if ( currentManager != null ) {
				// With an existing window and a null manager, the current DataContext is kept and
				// the window is just shown again.
				_currentWindow.DataContext = currentManager;
			}

			if ( _currentWindow == null ) {
				throw new InvalidOperationException( "Current window was null after construction" );
			}

			_currentWindow.Show();
		}

		/// <summary>
		/// Hides UI. Does not check if already open.
		/// </summary>
		public void HideUI() {
			// Hiding keeps the instance, so IsUIAvailable stays true while IsUIOpen becomes false.
			_currentWindow?.Hide();
		}

		/// <summary>
		/// Sets given manager as UI context.
		/// </summary>
		/// <param name="manager">Manager to set for UI content.</param>
		public void SetCurrentManager( [NotNull] ManagerVM manager ) {
			// With no window this does nothing; the manager is not stored for a later ShowUI.
			if ( _currentWindow == null ) {
				return;
			}

			_currentWindow.DataContext = manager;
		}

		#endregion
	}
}
