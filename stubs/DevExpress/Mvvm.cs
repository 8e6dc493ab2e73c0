// Stand-in for DevExpress.Mvvm (commands, grid MVVM argument types, property-grid metadata): small working replacement written from this project's callers.
using System.Linq.Expressions;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        public DelegateCommand(Action<T> execute) => _execute = execute;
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
    public interface IMetadataLocator { IEnumerable<Type> MetadataTypes { get; } }

    /// <summary>Keeps the metadata classes registered with it; the stand-in property grid reads none of them.</summary>
    public class MetadataLocator : IMetadataLocator
    {
        private readonly List<Type> _metadataTypes = [];
        public static IMetadataLocator? Default { get; set; }
        public IEnumerable<Type> MetadataTypes => _metadataTypes;
        public static MetadataLocator Create() => new();
        public MetadataLocator AddMetadata<T>() { _metadataTypes.Add(typeof(T)); return this; }
    }

    public class MetadataBuilder<T>
    {
        public Dictionary<string, string> PropertyEditors { get; } = [];
        public Dictionary<string, Type> PropertyConverters { get; } = [];
        public string? TypeEditor { get; private set; }

        public PropertyMetadataBuilder<T, TProperty> Property<TProperty>(Expression<Func<T, TProperty>> property)
            => new(this, ((MemberExpression)property.Body).Member.Name);

        public MetadataBuilder<T> PropertyGridEditor(string templateKey) { TypeEditor = templateKey; return this; }
    }

    public class PropertyMetadataBuilder<T, TProperty>
    {
        private readonly MetadataBuilder<T> _parent;
        public PropertyMetadataBuilder(MetadataBuilder<T> parent, string name) { _parent = parent; Name = name; }
        public string Name { get; }

        public PropertyMetadataBuilder<T, TProperty> PropertyGridEditor(string templateKey)
        {
            _parent.PropertyEditors[Name] = templateKey;
            return this;
        }

        public TypeConverterBuilder<T, TProperty> TypeConverter<TConverter>() where TConverter : System.ComponentModel.TypeConverter, new()
        {
            _parent.PropertyConverters[Name] = typeof(TConverter);
            return new(this);
        }
    }

    public class TypeConverterBuilder<T, TProperty>
    {
        private readonly PropertyMetadataBuilder<T, TProperty> _parent;
        public TypeConverterBuilder(PropertyMetadataBuilder<T, TProperty> parent) => _parent = parent;
        public Type? ConvertToType { get; private set; }
        public PropertyMetadataBuilder<T, TProperty> ConvertTo(Type type) { ConvertToType = type; return _parent; }
    }
}
