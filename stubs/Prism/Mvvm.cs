// Stand-in for Prism (Prism.Core Mvvm): small working replacement written from this project's callers.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, Action? onChanged, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null) => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
    }

    /// <summary>Errors per property name; the callback is told of each property whose errors change.</summary>
    public class ErrorsContainer<T>
    {
        private readonly Action<string> _raiseErrorsChanged;
        private readonly Dictionary<string, List<T>> _errors = new();

        public ErrorsContainer(Action<string> raiseErrorsChanged) => _raiseErrorsChanged = raiseErrorsChanged;

        public bool HasErrors => _errors.Count > 0;

        public IEnumerable<T> GetErrors(string? propertyName) =>
            _errors.TryGetValue(propertyName ?? string.Empty, out var list) ? list : Enumerable.Empty<T>();

        public void ClearErrors(string? propertyName) => SetErrors(propertyName, null);

        public void SetErrors(string? propertyName, IEnumerable<T>? newValidationResults)
        {
            var key = propertyName ?? string.Empty;
            var hadErrors = _errors.ContainsKey(key);
            var list = newValidationResults?.ToList();
            if (list is { Count: > 0 }) _errors[key] = list;
            else _errors.Remove(key);
            if (hadErrors || list is { Count: > 0 }) _raiseErrorsChanged(key);
        }
    }
}
