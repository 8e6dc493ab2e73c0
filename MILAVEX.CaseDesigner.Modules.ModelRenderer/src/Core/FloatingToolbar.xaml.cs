/*
 * Code-behind for the floating toolbar user control; it only loads the XAML-defined content
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media.Animation;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Core
{
    [ExcludeFromCodeCoverage]
    public partial class FloatingToolbar : UserControl
    {
        public FloatingToolbar()
        {
            InitializeComponent();
        }
    }
}
