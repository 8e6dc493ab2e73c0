/*
 * Code-behind for the label-editing popup. Once loaded, it waits until the hosting window has
 * rendered and then focuses and selects the value box. Releasing Enter or Escape runs the view
 * model's button command with "Ok" or "Cancel".
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Diagnostics.CodeAnalysis;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Core.Dialogs
{
    [ExcludeFromCodeCoverage]
    public partial class EditLabelPopup : UserControl
    {
        public EditLabelPopup()
        {
            InitializeComponent();
            Loaded += UserControl_Loaded;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var source = PresentationSource.FromVisual((Visual)sender);

            if (source != null)
            {
                // Focus waits for ContentRendered so that the text is selected once the popup is
                // actually shown; if no presentation source exists yet, nothing is focused.
                source.ContentRendered += (o, e2) =>
                {
                    ParamValue.Focus();
                    ParamValue.SelectAll();
                };
            }
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    // Both keys cast DataContext to EditLabelPopupViewModel, so any other data
                    // context makes the cast throw on Enter or Escape.
                    var datacontext = (EditLabelPopupViewModel)DataContext;
                    datacontext.PushButtonCommand.Execute("Ok");
                    break;
                case Key.Escape:
                    var viewModel = (EditLabelPopupViewModel)DataContext;
                    viewModel.PushButtonCommand.Execute("Cancel");
                    break;
            }

            base.OnPreviewKeyUp(e);
        }
    }
}
