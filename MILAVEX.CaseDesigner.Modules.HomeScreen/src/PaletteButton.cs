/*
 * Bindable button model. Id and ImageName are set only at creation, and every IsEnabled assignment
 * raises change notification.
 */
namespace MILAVEX.CaseDesigner.Modules.HomeScreen;

public class PaletteButton : Prism.Mvvm.BindableBase
{
    private bool _isEnabled;

    public int Id { get; init; }
    public string ToolTip { get; set; }
    public bool IsEnabled
    {
        get => _isEnabled;
        set
        {
            _isEnabled = value;
            RaisePropertyChanged();
        }
    }

    public string ImageName { get; init; }
}
