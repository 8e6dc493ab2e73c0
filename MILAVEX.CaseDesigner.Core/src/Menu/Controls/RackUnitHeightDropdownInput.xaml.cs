/*
 * Rack-unit height dropdown: when its combo box loses keyboard focus, the bound
 * RackUnitHeightInputViewModel cleans up its displayed text.
 */
using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Core.Menu.Controls
{
    public partial class RackUnitHeightDropdownInput
    {
        private void HeaderedComboBox_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Any other DataContext makes the focus loss do nothing.
            if (DataContext is not RackUnitHeightInputViewModel rackUnitHeight) return;

            rackUnitHeight.CleanupDisplayedText();
        }

        public RackUnitHeightDropdownInput()
        {
            InitializeComponent();
        }
    }
}
