/*
 * Drives a message popup dialog. When Prism opens it, it fills its display properties from
 * MessagePopupDialogParameters and then asks to close itself after the given timeout. The view
 * cancels the pending close through CancelClose while the mouse is over it, and restarts a fixed
 * two-second countdown through ResumeClose. The two commands act on FileName as it stands when
 * they run.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Prism.Commands;
using Prism.Services.Dialogs;

namespace MILAVEX.CaseDesigner.Core.Dialogs
{
    public class MessagePopupViewModel : ViewModelBase, IDialogAware
    {
        #region Fields

        private byte[] _image;
        private string _message = string.Empty;
        /// <summary>
        /// A new source replaces this one for each countdown, so CancelClose cancels only the most
        /// recently started one.
        /// </summary>
        private CancellationTokenSource _cts = new();
        private MessagePopupType _messagePopupType = MessagePopupType.Success;
        private bool _displayUserActionLinks = false;

        #endregion

        #region Properties

        public string Title { get; } = "";

        public MessagePopupType MessagePopupType
        {
            get => _messagePopupType;
            private set => SetProperty(ref _messagePopupType, value);
        }

        public byte[] Image
        {
            get => _image;
            private set => SetProperty(ref _image, value);
        }

        public string FileName { get; private set; }

        public string Message
        {
            get => _message;
            private set => SetProperty(ref _message, value);
        }

        public bool DisplayUserActionLinks
        {
            get => _displayUserActionLinks;
            private set => SetProperty(ref _displayUserActionLinks, value);
        }

        public ICommand OpenFileCommand { get; }
        public ICommand OpenFolderCommand { get; }

        #endregion
        #region Events

        public event Action<IDialogResult> RequestClose;

        #endregion

        #region Constructors

        public MessagePopupViewModel()
        {
            OpenFileCommand = new DelegateCommand(() => PathHelper.OpenFileWithDefaultHandler(FileName));
            OpenFolderCommand = new DelegateCommand(() => PathHelper.ViewFileInExplorer(FileName));
        }

        #endregion

        #region Methods

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Any other parameter type, including null, is rejected before any property changes.
            if (parameters is not MessagePopupDialogParameters messagePopupDialogParameters)
                throw new ArgumentException($"Expected dialog parameters of type {nameof(MessagePopupDialogParameters)}");

            Image = messagePopupDialogParameters.Image;
            FileName = messagePopupDialogParameters.FileName;
            // Message is a format string: {0} gets the full FileName and {1} only its file name.
            // For example, "Saved {1}" with "C:\out\case.pdf" gives "Saved case.pdf", and a null
            // FileName fills both placeholders with empty text.
            Message = string.Format(messagePopupDialogParameters.Message, FileName, Path.GetFileName(FileName));
            // The open-file and open-folder links are shown only when a file name was given.
            DisplayUserActionLinks = FileName != null;

            MessagePopupType = messagePopupDialogParameters.MessagePopupType;

            CloseAfterTimeout(messagePopupDialogParameters.Timeout);
        }

        private async void CloseAfterTimeout(int timeout)
        {
            _cts = new CancellationTokenSource();

            try
            {
                // Timeout is in milliseconds. Cancelling the token makes Task.Delay throw
                // OperationCanceledException, which is caught below, so the popup stays open.
                await Task.Delay(timeout, _cts.Token);

                if (RequestClose != null)
                {
                    // RequestClose is raised through DispatcherHelper on the UI thread with an OK
                    // result. With no subscriber, the countdown simply ends.
                    DispatcherHelper.InvokeOnUIThread(() => { RequestClose(new DialogResult(ButtonResult.OK)); });
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        public void CancelClose()
        {
            _cts.Cancel();
        }

        public void ResumeClose()
        {
            // The countdown restarts with a fixed 2000 ms, not the timeout the popup was opened
            // with.
            CloseAfterTimeout(2000);
        }
        #endregion
    }
}
