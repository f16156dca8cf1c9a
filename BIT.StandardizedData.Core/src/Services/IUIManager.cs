using System;

namespace JALRANIX.BIT.StandardizedData.Core.Services;

/// <summary>
/// A general interface for a secondary host UI manager - this could be a palette, a dockable window, a separate
/// window, etc. Used for managing the visibility of the UI.
/// </summary>
public interface IUIManager
{
    /// <summary>
    /// Whether or not the dialog is established and visible.
    /// </summary>
    bool IsUIOpen { get; }

    /// <summary>
    /// Whether we have a UI infrastructure to show.
    /// </summary>
    bool IsUIAvailable { get; }

    /// <summary>
    /// Make the UI infrastructure visible. 
    /// </summary>
    /// <param name="mainWindowHandle">Optionally, an explicit window handle to use for anchoring the dialog.</param>
    void ShowUI(IntPtr? mainWindowHandle = default);

    /// <summary>
    /// Hide the UI infrastructure.
    /// </summary>
    void HideUI();
}
