/*
 * Bindable list entry for a template, with its identity, text and thumbnail fixed at creation.
 * Visibility and selection change only through SetVisible and SetSelected, which raise
 * PropertyChanged on every call, even when the value is unchanged.
 */
using Prism.Mvvm;

namespace MILAVEX.CaseDesigner.Models
{
  public class TemplateDisplayItem : BindableBase
  {
    public bool IsVisible { get; private set; } = true;

    public int Id { get; init; }

    public string Name { get; init; }

    public string Description { get; init; }

    public byte[] Thumbnail { get; init; }

    public bool AdminOnly { get; init; }

    public bool IsSelected { get; private set; }

    public void SetVisible(bool visibleState)
    {
      this.IsVisible = visibleState;
      this.RaisePropertyChanged(nameof(this.IsVisible));
    }

    public void SetSelected(bool selectedState)
    {
      this.IsSelected = selectedState;
      this.RaisePropertyChanged(nameof(this.IsSelected));
    }
  }
}
