/*
 * Code-behind for the tool shape configurator view. Its only member is the constructor, which
 * loads the content defined in the matching XAML through InitializeComponent, with no further
 * behaviour here.
 */
namespace MILAVEX.CaseDesigner.Modules.ComponentManagement.Controls
{
    using MILAVEX.CaseDesigner.Core;
    using System.Windows;
    using System.Windows.Controls;
    using System.Numerics;
    using Vector2 = MathNet.Numerics.LinearAlgebra.Vector<double>;
    using MILAVEX.CaseDesigner.Models;

    /// <summary>
    /// Interaction logic for ToolShapeConfigurator.xaml
    /// </summary>
    public partial class ToolShapeConfigurator : UserControl
    {
        public ToolShapeConfigurator()
        {
            InitializeComponent();
        }

    }
}
