/*
 * Code-behind for the number input, which only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Core.Menu.Controls
{
    public partial class NumberInput : UserControl
    {
        public NumberInput()
        {
            InitializeComponent();
        }
    }
}
