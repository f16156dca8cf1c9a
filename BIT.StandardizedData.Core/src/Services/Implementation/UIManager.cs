using JetBrains.Annotations;
using System;
using System.Diagnostics;
using JALRANIX.BIT.StandardizedData.Core.UI;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;

namespace JALRANIX.BIT.StandardizedData.Core.Services.Implementation
{
    using System.Windows;
    using System.Windows.Interop;

    /// <summary>
    /// Service for managing the UI-state
    /// </summary>
    public class UIManager : IUIManager
    {
        [CanBeNull]
        private Wnd_Manager _currentWindow;

        [NotNull]
        private readonly IManagerService _managerService;

        /// <summary>
        /// Called when create a new UI manager.
        /// </summary>
        /// <param name="managerService">An IManagerService object.</param>
        public UIManager([NotNull] IManagerService managerService)
        {
            _managerService = managerService ?? throw new ArgumentNullException(nameof(managerService));
        }

        /// <summary>
        /// Indicates whether the UI is currently open or not.
        /// </summary>
        public bool IsUIOpen => _currentWindow != null && _currentWindow.Visibility == Visibility.Visible;

        /// <summary>
        /// Indicates whether the UI is currently available or not.
        /// </summary>
        public bool IsUIAvailable => _currentWindow != null;

        /// <summary>
        /// Presents the UI.
        /// </summary>
        /// <param name="mainWindowHandle">Host window handle.</param>
        public void ShowUI(IntPtr? mainWindowHandle = null)
        {
            if (_currentWindow == null)
            {
                // The window is built once and reused across show and hide, so the manager state
                // survives hiding.
                _currentWindow = new Wnd_Manager(_managerService.GetManager());

                new WindowInteropHelper(_currentWindow)
                {
                    // With no host handle given, the window is owned by the current process's main
                    // window so it stays above its host.
                    Owner = mainWindowHandle ?? Process.GetCurrentProcess().MainWindowHandle
                };

                // Clearing the field on close makes the next ShowUI build a fresh window, since a
                // closed WPF window cannot be shown again.
                _currentWindow.Closed += (sender, e) =>
                {
                    _currentWindow = null;
                };
            }

            if (_currentWindow == null)
            {
                throw new InvalidOperationException("Current window was null after construction");
            }
            _currentWindow.Show();
        }

        /// <summary>
        /// Hides the UI, if it is open.
        /// </summary>
        public void HideUI()
        {
            // Hiding keeps the window instance, so IsUIAvailable stays true while IsUIOpen turns
            // false.
            _currentWindow?.Hide();
        }
    }
}
