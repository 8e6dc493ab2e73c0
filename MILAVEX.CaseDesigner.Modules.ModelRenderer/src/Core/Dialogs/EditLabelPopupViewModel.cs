/*
 * View model for a Prism dialog that edits one numeric label value bounded by a maximum.
 * OnDialogOpened keeps the incoming parameters, reads MaxValue and LabelValue, and shows the value
 * as invariant-culture text. The popup's keys or buttons then run PushButtonCommand. An accepted
 * value replaces LabelValue in the kept parameters and is returned with ButtonResult.OK; otherwise
 * the dialog closes as Cancel with the parameters as received.
 */
using System;
using System.Linq;
using Prism.Mvvm;
using Prism.Commands;
using Prism.Services.Dialogs;
using MILAVEX.CaseDesigner.Core;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Core.Dialogs
{
    internal class EditLabelPopupViewModel : BindableBase, IDialogAware
    {
        private double _maxValue;
        private IDialogParameters _parameters;
        private string _parameterValue;

        public double MaxValue
        {
            get => _maxValue;
            set => SetProperty(ref _maxValue, value);
        }

        public string ParameterValue
        {
            get => _parameterValue;
            set => SetProperty(ref _parameterValue, value);
        }

        /// <summary>
        /// Each read of this property builds a new command instance.
        /// </summary>
        public DelegateCommand<string> PushButtonCommand => new DelegateCommand<string>(PushButtonCommandHandler);

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog() => true;

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            _parameters = parameters;
            MaxValue = parameters.GetValue<double>("MaxValue");
            ParameterValue = parameters.GetValue<double>("LabelValue").ToString(CultureInfo.InvariantCulture);
        }

        public string Title => "Options";

        private void CloseDialog(ButtonResult result)
        {
            var dialogResult = new DialogResult(result, _parameters);
            RequestClose?.Invoke(dialogResult);
        }

        private void PushButtonCommandHandler(string buttonParameter)
        {
            // Any argument containing "Ok" counts as accept; every other string, including
            // "Cancel", closes as cancelled.
            if (buttonParameter.Contains("Ok"))
            {
                // Text that does not parse as an invariant-culture float leaves the dialog open,
                // e.g. "1,5".
                if (!double.TryParse(_parameterValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsedValue)) return;
                // The accepted range is 0 to MaxValue inclusive; with MaxValue 50, "50" closes the
                // dialog while "50.5" or "-1" keeps it open.
                if (parsedValue > MaxValue || parsedValue < 0) return;

                _parameters = _parameters.Replace("LabelValue", parsedValue);
                CloseDialog(ButtonResult.OK);

                return;
            }

            CloseDialog(ButtonResult.Cancel);
        }
    }
}
