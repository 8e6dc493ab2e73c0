/*
 * Builds Prism dialog parameters for a message popup through static factory methods. Each typed
 * property is stored in the parameter dictionary under a key equal to the property's name. The
 * private constructor always sets Message and Timeout, and each factory then sets the popup type
 * plus, depending on the overload, Image and FileName in an object initializer. Values are
 * write-once: a later assignment to a key that is already present is ignored.
 */
using Prism.Services.Dialogs;
using System.Runtime.CompilerServices;

namespace MILAVEX.CaseDesigner.Core.Dialogs
{
    public class MessagePopupDialogParameters : DialogParameters
    {
        #region Properties

        public MessagePopupType MessagePopupType
        {
            get => GetValue<MessagePopupType>(nameof(MessagePopupType));
            private set => AddIfNotExists(value);
        }

        public int Timeout
        {
            get => GetValue<int>(nameof(Timeout));
            private set => AddIfNotExists(value);
        }

        public string Message
        {
            get => GetValue<string>(nameof(Message));
            private set => AddIfNotExists(value);
        }

        public byte[] Image
        {
            get => GetValue<byte[]>(nameof(Image));
            private set => AddIfNotExists(value);
        }

        public string FileName
        {
            get => GetValue<string>(nameof(FileName));
            private set => AddIfNotExists(value);
        }

        #endregion

        #region Constructors

        private MessagePopupDialogParameters(string message, int timeout)
        {
            Message = message;
            Timeout = timeout;
        }

        #endregion

        #region Methods

        public static MessagePopupDialogParameters WithSuccess(string message, string fileName, int timeout)
        {
            // For example, WithSuccess(msg, "out.pdf", 3000) yields the keys Message, Timeout,
            // MessagePopupType and FileName, and Image is never added.
            return new MessagePopupDialogParameters(message, timeout)
            {
                MessagePopupType = Dialogs.MessagePopupType.Success,
                FileName = fileName
            };
        }

        public static MessagePopupDialogParameters WithSuccess(string message, byte[] image, string fileName, int timeout)
        {
            return new MessagePopupDialogParameters(message, timeout)
            {
                MessagePopupType = Dialogs.MessagePopupType.Success,
                Image = image,
                FileName = fileName
            };
        }

        public static MessagePopupDialogParameters WithSuccess(string message, int timeout)
        {
            return new MessagePopupDialogParameters(message, timeout)
            {
                MessagePopupType = Dialogs.MessagePopupType.Success
            };
        }

        public static MessagePopupDialogParameters WithError(string message, int timeout)
        {
            return new MessagePopupDialogParameters(message, timeout)
            {
                MessagePopupType = Dialogs.MessagePopupType.Error
            };
        }

        /// <summary>
        /// CallerMemberName supplies the calling property setter's name, such as Timeout, as the
        /// key, so getters and setters agree without string literals. If the key already exists,
        /// its first value is kept and the new one is dropped.
        /// </summary>
        private void AddIfNotExists(object value, [CallerMemberName] string paramKey = null)
        {
            if (ContainsKey(paramKey))
            {
                return;
            }

            Add(paramKey, value);
        }
        #endregion
    }
}
