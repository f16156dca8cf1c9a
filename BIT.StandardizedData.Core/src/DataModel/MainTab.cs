using System;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;
using JetBrains.Annotations;

namespace JALRANIX.BIT.StandardizedData.Core.DataModel;

/// <summary>
/// An interface representing a tab the user may switch to while in the main dialog. Abstracted primarily because of
/// the mix of singleton and non-singleton tabs.
/// </summary>
public abstract class MainTab : NotifyBase
{
    [NotNull]
    public abstract string TabName { get; }
    public abstract System.Uri ActiveIcon { get; }
    public abstract System.Uri InactiveIcon { get; }
    public abstract System.Uri DisabledIcon { get; }
    /// <summary>
    /// Settable so the dialog can hide a tab. GenericTabOptions raises a change notice when this
    /// changes.
    /// </summary>
    public abstract bool IsVisible { get; set; }
}
