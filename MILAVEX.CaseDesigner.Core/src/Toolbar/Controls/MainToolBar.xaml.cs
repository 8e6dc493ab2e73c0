using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Core.Toolbar.Controls;

/// <summary>
/// Interaction logic for MainToolBar.xaml
/// </summary>
public partial class MainToolBar : UserControl
{
	/// <summary>
	/// InitializeComponent loads MainToolBar.xaml: one button per navigation item.
	/// </summary>
	public MainToolBar()
	{
		InitializeComponent();
	}
}
