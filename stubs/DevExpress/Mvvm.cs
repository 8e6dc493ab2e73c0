// Stand-in for DevExpress.Mvvm (commands, grid MVVM argument types, property-grid metadata): small working replacement written from this project's callers.
using System.Linq.Expressions;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        public DelegateCommand(Action<T> execute) => _execute = execute;
        /// <summary>
        /// Handlers added to CanExecuteChanged are dropped and CanExecute is fixed at true, so a
        /// bound control always stays enabled, unlike DevExpress, whose command can also take a
        /// canExecute delegate and raises this event.
        /// </summary>
        public event EventHandler? CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object? parameter) => true;
        public void Execute(object? parameter) => _execute((T)parameter!);
    }
}

namespace DevExpress.Mvvm.Xpf
{
    public class NewRowArgs { public object? Item { get; set; } }

    public class RowValidationArgs
    {
        public RowValidationArgs(object? item) => Item = item;
        public object? Item { get; }
        public ValidationErrorInfo? Result { get; set; }
    }

    public class InvalidRowExceptionArgs { public ExceptionMode ExceptionMode { get; set; } }

    public class ValidationErrorInfo
    {
        public ValidationErrorInfo(string errorContent, ValidationErrorType errorType) { ErrorContent = errorContent; ErrorType = errorType; }
        public string ErrorContent { get; }
        public ValidationErrorType ErrorType { get; }
    }

    public enum ValidationErrorType { Default }
    public enum ExceptionMode { DisplayError, NoAction }
}

namespace DevExpress.Mvvm.DataAnnotations
{
    public interface IMetadataLocator { }

    /// <summary>The stand-in property grid reads no metadata, so no builder is ever run and nothing is kept.</summary>
    public class MetadataLocator : IMetadataLocator
    {
        public static IMetadataLocator? Default { get; set; }
        public static MetadataLocator Create() => new();
        public MetadataLocator AddMetadata<T>() => this;
    }

    public class MetadataBuilder<T>
    {
        public PropertyMetadataBuilder<T, TProperty> Property<TProperty>(Expression<Func<T, TProperty>> property) => new();
        public MetadataBuilder<T> PropertyGridEditor(string templateKey) => this;
    }

    public class PropertyMetadataBuilder<T, TProperty>
    {
        public PropertyMetadataBuilder<T, TProperty> PropertyGridEditor(string templateKey) => this;
        public TypeConverterBuilder<T, TProperty> TypeConverter<TConverter>() where TConverter : System.ComponentModel.TypeConverter, new() => new(this);
    }

    public class TypeConverterBuilder<T, TProperty>
    {
        private readonly PropertyMetadataBuilder<T, TProperty> _parent;
        public TypeConverterBuilder(PropertyMetadataBuilder<T, TProperty> parent) => _parent = parent;
        public PropertyMetadataBuilder<T, TProperty> ConvertTo(Type type) => _parent;
    }
}
