/*
 * Code-behind for the Dxf configurator view, whose constructor only loads the content defined in
 * its XAML through InitializeComponent.
 */
using System.Windows;
using MILAVEX.CaseDesigner.Models;
using UserControl = System.Windows.Controls.UserControl;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement.Controls
{
    /// <summary>
    /// Interaction logic for DxfConfigurator.xaml
    /// </summary>
    public partial class DxfConfigurator : UserControl
    {
        public DxfConfigurator()
        {
            InitializeComponent();
        }
    }
}
