using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Core.Menu.Controls;

/// <summary>
/// Interaction logic for TextInput.xaml
/// </summary>
public partial class TextInput
{
    /// <summary>
    /// Layout and bindings live entirely in XAML.
    /// </summary>
    public TextInput()
    {
        InitializeComponent();
    }
}
