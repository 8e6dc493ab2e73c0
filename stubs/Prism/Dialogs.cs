// Stand-in for Prism (Prism.Wpf dialogs): small working replacement written from this project's callers.
using System.ComponentModel;
using System.Windows;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Services.Dialogs
{
    public enum ButtonResult { None = 0, OK = 1, Cancel = 2, Abort = 3, Retry = 4, Ignore = 5, Yes = 6, No = 7 }

    public interface IDialogParameters : IEnumerable<KeyValuePair<string, object?>>
    {
        int Count { get; }
        IEnumerable<string> Keys { get; }
        void Add(string key, object? value);
        bool ContainsKey(string key);
        T GetValue<T>(string key);
        bool TryGetValue<T>(string key, out T value);
    }

    public class DialogParameters : ParametersBase, IDialogParameters
    {
        public DialogParameters() { }
        public DialogParameters(string query) : base(query) { }
    }

    public interface IDialogResult
    {
        IDialogParameters Parameters { get; }
        ButtonResult Result { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult() { }
        public DialogResult(ButtonResult result) => Result = result;
        public DialogResult(ButtonResult result, IDialogParameters parameters) : this(result) => Parameters = parameters;

        public IDialogParameters Parameters { get; } = new DialogParameters();
        public ButtonResult Result { get; }
    }

    public interface IDialogAware
    {
        string Title { get; }
        event Action<IDialogResult> RequestClose;
        bool CanCloseDialog();
        void OnDialogClosed();
        void OnDialogOpened(IDialogParameters parameters);
    }

    public interface IDialogWindow
    {
        object Content { get; set; }
        object DataContext { get; set; }
        Window Owner { get; set; }
        Style Style { get; set; }
        IDialogResult Result { get; set; }
        event RoutedEventHandler Loaded;
        event EventHandler Closed;
        event CancelEventHandler Closing;
        void Close();
        void Show();
        bool? ShowDialog();
    }

    /// <summary>The window used when the application registers none of its own.</summary>
    public class DialogWindow : Window, IDialogWindow
    {
        public DialogWindow()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public IDialogResult Result { get; set; } = new DialogResult();
    }

    public interface IDialogService
    {
        void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback);
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    /// <summary>
    /// Shows the dialog content registered under the name (RegisterDialog) in the dialog window
    /// (RegisterDialogWindow): the view model hears OnDialogOpened, may refuse closing through
    /// CanCloseDialog, closes the window by RequestClose, and its result reaches the callback.
    /// </summary>
    public class DialogService(IContainerExtension container) : IDialogService
    {
        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback) =>
            Open(name, parameters, callback, modal: false);

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback) =>
            Open(name, parameters, callback, modal: true);

        private void Open(string name, IDialogParameters parameters, Action<IDialogResult> callback, bool modal)
        {
            var window = (IDialogWindow)container.Resolve(typeof(IDialogWindow));
            var content = container.Resolve(typeof(object), name);
            ViewModelLocator.AutoWireUnlessSet(content);
            // Prism throws NullReferenceException when the content is not a FrameworkElement or
            // its view model is not IDialogAware, but this stub throws InvalidOperationException
            // for both.
            if ((content as FrameworkElement)?.DataContext is not IDialogAware viewModel)
                throw new InvalidOperationException($"The dialog '{name}' has no view model implementing IDialogAware.");

            // Prism also sets the window Style from the content's Dialog.WindowStyle, but this
            // stub never sets Style.
            window.Content = content;
            window.DataContext = viewModel;
            if (window is Window shown)
            {
                shown.Title = viewModel.Title;
                var owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? Application.Current?.MainWindow;
                if (owner is not null && !ReferenceEquals(owner, shown) && owner.IsLoaded) window.Owner = owner;
            }

            void RequestClose(IDialogResult result)
            {
                window.Result = result;
                window.Close();
            }
            void Closing(object? sender, CancelEventArgs e) => e.Cancel |= !viewModel.CanCloseDialog();
            void Closed(object? sender, EventArgs e)
            {
                viewModel.RequestClose -= RequestClose;
                window.Closing -= Closing;
                window.Closed -= Closed;
                viewModel.OnDialogClosed();
                // Prism skips a null callback, but here a null callback throws once the dialog has
                // closed.
                callback(window.Result ?? new DialogResult());
                window.DataContext = null!;
                window.Content = null!;
            }

            viewModel.RequestClose += RequestClose;
            window.Closing += Closing;
            window.Closed += Closed;
            viewModel.OnDialogOpened(parameters);
            if (modal) window.ShowDialog();
            else window.Show();
        }
    }
}
