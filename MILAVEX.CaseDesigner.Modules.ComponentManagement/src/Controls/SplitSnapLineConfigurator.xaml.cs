/*
 * Code-behind for the split snap line configurator view, whose constructor does nothing but load
 * the XAML-defined content through InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement.Controls
{
    /// <summary>
    /// Interaction logic for SplitSnapLineConfigurator.xaml
    /// </summary>
    public partial class SplitSnapLineConfigurator : UserControl
    {
        public SplitSnapLineConfigurator()
        {
            InitializeComponent();
        }

    }
}
