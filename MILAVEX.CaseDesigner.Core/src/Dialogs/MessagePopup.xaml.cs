/*
 * Code-behind for the popup view that pauses the view model's auto-close while the mouse is over
 * the control and restarts it when the mouse leaves.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MILAVEX.CaseDesigner.Core.Dialogs
{
    /// <summary>
    /// Interaction logic for MessagePopup.xaml
    /// </summary>
    public partial class MessagePopup : UserControl
    {
        private MessagePopupViewModel _messagePopupVm;

        public MessagePopup()
        {
            InitializeComponent();

            this.DataContextChanged += (_, _) =>
            {
                // The as-cast leaves the field null for any other DataContext, in which case the
                // ?. calls in the mouse handlers do nothing.
                _messagePopupVm = this.DataContext as MessagePopupViewModel;
            };

        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            _messagePopupVm?.CancelClose();
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            _messagePopupVm?.ResumeClose();
        }
    }
}
