/*
 * Holds the classification systems that share one SystemFunctions value, so they can be shown as
 * one tab with a name, subtext, icons, enabled and visible flags and a selected system. The
 * constructor subscribes to its own ClassificationSystems collection, so each added or replacing
 * item is checked. A system whose Function differs from the group's makes the handler throw, and
 * the message names the offending functions. Removals are not checked. The setters raise change
 * notification only on an actual change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.ClassificationManager.API;
using JALRANIX.BIT.StandardizedData.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using static JALRANIX.BIT.ClassificationManager.API.Enums;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.StandardizedData.Core.ViewModel;
using JetBrains.Annotations;

namespace JALRANIX.BIT.StandardizedData.Core.DataModel;

public class SystemGroup : NotifyBase
{
    private bool _enabled = true;
    private bool _visible = true;

    private ClassificationSystemVM? _selectedSystem;
    [NotNull] public string TabName => Enums.GetDisplayFunction(Function);

    public SystemFunctions Function { get; }
    [NotNull]
    public string PageSubtext
    {
        get
        {
            // The prompt prefix is prepended only for the four mapped functions; any other
            // function returns the error text alone, without the prefix.
            var start = CMResources.Label_SelectClassification;
            switch (Function)
            {
                case SystemFunctions.Contacts:
                    return start + CMResources.PageDescription_Contacts;
                case SystemFunctions.Facility:
                    return start + CMResources.PageDescription_Facility;
                case SystemFunctions.Space:
                    return start + CMResources.PageDescription_Space;
                case SystemFunctions.Element:
                    return start + CMResources.PageDescription_Element;
                default:
                    return CommonResources.DefaultText_Error;
            }
        }
    }

    public bool IsEnabled
    {
        get => _enabled;
        set
        {
            if(_enabled == value) return;
            _enabled = value;
            OnPropertyChanged(nameof(IsEnabled));
        }
    }

    public bool IsVisible
    {
        get => _visible;
        set
        {
            if (_visible == value) return;
            _visible = value;
            OnPropertyChanged(nameof(IsVisible));
        }
    }

    [NotNull][ItemNotNull]
    public ObservableCollection<ClassificationSystemVM> ClassificationSystems { get; }

    /// <summary>
    /// Both are computed from the collection on each read, and the shown code raises no change
    /// notification for them.
    /// </summary>
    public bool IsEmpty => !ClassificationSystems.Any();
    public bool NotEmpty => ClassificationSystems.Any();

    public ClassificationSystemVM? SelectedSystem
    {
        get => _selectedSystem;
        set
        {
            // This is reference comparison on the view model, so assigning the same instance again
            // raises nothing.
            if (_selectedSystem == value) return;
            _selectedSystem = value;
            OnPropertyChanged(nameof(SelectedSystem));
        }
    }

    public System.Uri IconActive => Utility.GetImagePath(IconTypes.Active, Function);

    public System.Uri IconInactive => Utility.GetImagePath(IconTypes.Inactive, Function);

    public System.Uri IconDisabled => Utility.GetImagePath(IconTypes.Disabled, Function);

    public SystemGroup(SystemFunctions function)
    {
        // The handler is attached before any system can be added, so every insertion is validated
        // against Function.
        ClassificationSystems = new ObservableCollection<ClassificationSystemVM>();
        ClassificationSystems.CollectionChanged += ClassificationSystems_CollectionChanged;
        Function = function;
    }

    private void ClassificationSystems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Don't care about removals, but we need to make sure we don't add incompatible systems.
        if (e.NewItems == null) return;

        // Example: adding a Space system to an Element group leaves one mismatching system, so
        // keys holds the Space display name and the message names both Space and Element.
        List<ClassificationSystem> systems = e.NewItems.OfType<ClassificationSystemVM>().Select(x => x.System)
            .Where(x => x.Function != Function)
            .ToList();
        if (!systems.Any()) return;
        var keys = string.Join(", ", systems.Select(x => Enums.GetDisplayFunction(x.Function)));

        // ObservableCollection raises this event after the change, so the incompatible item is
        // already in the collection when the exception reaches the caller of Add.
        throw new Exception(String.Format(CMResources.Warning_GroupTypeError,
            keys,
            Enums.GetDisplayFunction(Function)));
    }
}
