/*
 * Hosts Prism dialogs in a WPF window that blocks mouse-move input to its owner window while it is
 * loaded, and closes when Escape is released. The constructor wires Loaded so that the owner's
 * PreviewMouseMove handler is attached once the window has loaded. OnClosed detaches that handler
 * and reactivates the owner. Both steps run only when Owner is set. The explicit IDialogWindow and
 * IPopupDialogWindow members forward straight to the matching Window members, so Prism's dialog
 * service can drive the window through those interfaces.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Prism.Services.Dialogs;

namespace MILAVEX.CaseDesigner.Core.Dialogs
{
    public partial class DialogWindowHost : Window, IPopupDialogWindow, IDialogWindow
    {
        public DialogWindowHost()
        {
            InitializeComponent();
            // Owner is read at Loaded rather than here, so an Owner assigned after construction
            // but before the window loads is still seen.
            Loaded += Window_Loaded;
        }

        public IDialogResult Result { get; set; }

        protected override void OnClosed(EventArgs e)
        {
            if (Owner != null)
            {
                // Without detaching, the handler would keep swallowing the owner's mouse moves
                // after this window is gone. Activate then hands focus back to the owner.
                Owner.PreviewMouseMove -= ParentWindowOnPreviewMouseMove;
                Owner.Activate();
            }

            base.OnClosed(e);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (Owner != null)
            {
                Owner.PreviewMouseMove += ParentWindowOnPreviewMouseMove;
            }
        }

        private static void ParentWindowOnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Marking the tunneling preview event as handled stops the owner's elements from
            // getting the usual MouseMove for as long as this handler stays attached.
            e.Handled = true;
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        #region Implementation of IPopupDialogWindow

        event EventHandler IPopupDialogWindow.Deactivated
        {
            add { base.Deactivated += value; }
            remove { base.Deactivated -= value; }
        }

        event EventHandler IPopupDialogWindow.ContentRendered
        {
            add { base.ContentRendered += value; }
            remove { base.ContentRendered -= value; }
        }

        #endregion

        #region Implementation of IDialogWindow

        object IDialogWindow.Content
        {
            get { return base.Content; }
            set { base.Content = value; }
        }

        void IDialogWindow.Close()
        {
            base.Close();
        }

        Window IDialogWindow.Owner
        {
            get { return base.Owner; }
            set { base.Owner = value; }
        }

        void IDialogWindow.Show()
        {
            base.Show();
        }

        bool? IDialogWindow.ShowDialog()
        {
            return base.ShowDialog();
        }

        object IDialogWindow.DataContext
        {
            get { return base.DataContext; }
            set { base.DataContext = value; }
        }

        event RoutedEventHandler IDialogWindow.Loaded
        {
            add { base.Loaded += value; }
            remove { base.Loaded -= value; }
        }

        event EventHandler IDialogWindow.Closed
        {
            add { base.Closed += value; }
            remove { base.Closed -= value; }
        }

        event System.ComponentModel.CancelEventHandler IDialogWindow.Closing
        {
            add { base.Closing += value; }
            remove { base.Closing -= value; }
        }

        Style IDialogWindow.Style
        {
            get { return base.Style; }
            set { base.Style = value; }
        }

        #endregion
    }
}
