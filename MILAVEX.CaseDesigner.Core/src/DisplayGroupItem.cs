/*
 * A bindable toggle for one named display group. Flipping IsHidden also raises a change for Title,
 * whose Show/Hide text depends on it, and the two image properties build resource keys from Name.
 */
using MILAVEX.CaseDesigner.Common;
using Prism.Mvvm;

namespace MILAVEX.CaseDesigner.Core;

public class DisplayGroupItem : BindableBase
{
    private bool _isHidden;

    public required string Name { get; init; }

    public string Title => $"{(IsHidden ? "Show" : "Hide")} {Name.SeparateCamelCaseWords()}";

    public bool IsHidden
    {
        get => _isHidden;
        set => SetProperty(ref _isHidden, value, () =>
        {
            RaisePropertyChanged(nameof(Title));
        });
    }

    public string IsVisibleImage => $"{Name}EnabledDrawingImage";
    public string IsHiddenImage => $"{Name}DisabledDrawingImage";
}
