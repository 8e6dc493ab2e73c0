namespace MILAVEX.CaseDesigner.Core;

[AttributeUsage(AttributeTargets.All)]
public sealed class LocalizationRequiredAttribute : Attribute
{
    /// <summary>
    /// The parameterless form marks localization as required.
    /// </summary>
    public LocalizationRequiredAttribute() : this(true)
    { }

    public LocalizationRequiredAttribute(bool required)
    {
        Required = required;
    }

    public bool Required { get; }
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
public sealed class CannotApplyEqualityOperatorAttribute : Attribute
{ }

/// <summary>
/// Indicates that the value of the marked element is used as a message template 
/// for structured logging or is passed to a string formatting operation, such as <see cref="string.Format(string, object[])"/>.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class StructuredMessageTemplateAttribute : Attribute
{ }

/// <summary>
/// Inherited lets overriding members pick up the marker from the base parameter.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter, Inherited = true)]
public class RequireStaticDelegateAttribute : Attribute
{
    public bool IsError { get; set; }
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true)]
public sealed class ValueProviderAttribute : Attribute
{
    /// <summary>
    /// AllowMultiple lets one member name several providers.
    /// </summary>
    public ValueProviderAttribute([NotNull] string name) => Name = name;

    [NotNull]
    public string Name { get; }
}

[AttributeUsage(AttributeTargets.Parameter)]
public sealed class InvokerParameterNameAttribute : Attribute
{ }

/// <summary>
/// RequireAwait defaults to false when the property is not set.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class InstantHandleAttribute : Attribute
{
    public bool RequireAwait { get; set; }
}

/// <summary>
/// Applied to itself, so it is only meant on attribute classes.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
[BaseTypeRequired(typeof(Attribute))]
public sealed class BaseTypeRequiredAttribute : Attribute
{
    public BaseTypeRequiredAttribute([NotNull] Type baseType) => BaseType = baseType;

    [NotNull]
    public Type BaseType { get; }
}

/// <summary>
/// Indicates that the marked function invocation does not have any side effects.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class PureAttribute : Attribute
{ }

/// <summary>
/// Indicates that the value of the marked element can never be null.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method)]
public sealed class NotNullAttribute : Attribute
{ }
