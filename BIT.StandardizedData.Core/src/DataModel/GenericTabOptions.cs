/*
 * The Options tab fixes its tab kind to Options and keeps visibility in its own field, notifying
 * only when the value changes.
 */
namespace JALRANIX.BIT.StandardizedData.Core.DataModel;

public class GenericTabOptions : GenericTab
{
    private bool _visible = true;
    public GenericTabOptions() : base(ClassificationManager.API.Enums.GenericTabs.Options)
    {
    }
    public override bool IsVisible
    {
        get => _visible;
        set
        {
            if(_visible == value) return;
            _visible = value;
            OnPropertyChanged(nameof(IsVisible));
        }
    }
}
