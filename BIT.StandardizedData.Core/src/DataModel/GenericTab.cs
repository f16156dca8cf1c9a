/*
 * Base class for tabs that are not tied to a classification system function. The GenericTabs value
 * passed to the constructor fixes the tab's name, page subtext and all three icon URIs. Options is
 * the only value mapped; any other value throws in the constructor.
 */
using System;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.ClassificationManager.API;
using static JALRANIX.BIT.ClassificationManager.API.Enums;
using JALRANIX.BIT.ClassificationManager.API.Localization;

namespace JALRANIX.BIT.StandardizedData.Core.DataModel;

public abstract class GenericTab: MainTab
{
    public GenericTabs Tab { get; }
    
    public override string TabName { get; }
    /// <summary>
    /// The error-text branch is reached only for a tab without a description, and the constructor
    /// already rejects such tabs.
    /// </summary>
    public string PageSubtext =>
        Tab switch
        {
            GenericTabs.Options => CMResources.PageDescription_Options,
            _ => CommonResources.DefaultText_Error
        };

    /// <summary>
    /// Each icon URI is recomputed from Tab on every read rather than cached.
    /// </summary>
    public override System.Uri ActiveIcon => Utility.GetImagePath(IconTypes.Active, Tab);

    public override System.Uri InactiveIcon => Utility.GetImagePath(IconTypes.Inactive, Tab);

    public override System.Uri DisabledIcon => Utility.GetImagePath(IconTypes.Disabled, Tab);

    private bool _enabled = true;
    public bool IsEnabled
    {
        get => _enabled;
        set
        {
            // Assigning the current value again raises no PropertyChanged, so bindings are
            // notified only on a real change.
            if(_enabled == value) return;
            _enabled = value;
            OnPropertyChanged(nameof(IsEnabled));
        }
    }

    protected GenericTab(GenericTabs tab)
    {
        Tab = tab;
        switch (tab)
        {
            case GenericTabs.Options:
                TabName = CommonResources.Label_Options;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(tab), tab, null);
        }
    }
}
