/*
 * Abstract base for settings classes. While it is being constructed, it reflects over the runtime
 * type's public instance properties and records a scope and an admin-only flag for each, taking
 * the property's own attributes first and the class's DefaultSettingProps as fallback.
 * GetSettingScope and IsAdminOnly read that table. HasErrors combines data-annotation validation
 * with the Error string. Change notification comes from Prism's BindableBase.
 */
using Newtonsoft.Json;
using MILAVEX.CaseDesigner.Core.Settings.Models;
using Prism.Mvvm;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace MILAVEX.CaseDesigner.Core.Settings;

[DefaultSettingProps(SettingScope.User)]
public abstract class SettingBase : BindableBase, ISettings
{
    /// <summary>
    /// Keyed by property name and filled once, from the constructor.
    /// </summary>
    private readonly Dictionary<string, SettingProperties> _settingProps = new();
    protected string IdHash { get; } = Guid.NewGuid().ToString();



    /// <summary>
    /// Browsable(false) and JsonIgnore keep these infrastructure properties out of property grids
    /// and out of the saved settings JSON.
    /// </summary>
    [Browsable(false)]
    [JsonIgnore]
    public virtual bool IsVisibleInUI { get; } = true;

    [Browsable(false)]
    [JsonIgnore]
    public string Error { get; protected set; } = string.Empty;

    protected SettingBase()
    {
        // Runs inside the base constructor: GetType() already returns the derived type, but
        // derived constructors have not run yet, so only reflection metadata is read here.
        BuildSettingProps();
    }

    [Browsable(false)]
    [JsonIgnore]
    public abstract string Description { get; }

    [Browsable(false)]
    [JsonIgnore]
    public abstract SettingsSection Section { get; }

    public abstract void ClearCollectionProperties();

    public SettingScope GetSettingScope(string propertyName)
    {
        // Names that are not in the table fall back to User, which decides how SettingsManager
        // serializes and merges them.
        return _settingProps.TryGetValue(propertyName, out var settingProperties)
            ? settingProperties.SettingScope
            : SettingScope.User;
    }

    /// <summary>
    /// Retrieves the value of the AdminOnly property for the specified property name.
    /// </summary>
    /// <param name="propertyName">The name of the property.</param>
    /// <returns>The value of the AdminOnly property.</returns>
    public bool IsAdminOnly(string propertyName)
    {
        // An unknown property name gives false instead of throwing.
        return _settingProps.TryGetValue(propertyName, out var settingProperties) && settingProperties.AdminOnly;
    }

    [Browsable(false)]
    [JsonIgnore]
    public string ClassName { get; private set; }

    [Browsable(false)]
    [JsonIgnore]
    public Type ClassType { get; private set; }

    /// <summary>
    /// Sets up the setting properties for the current class.
    /// </summary>
    private void BuildSettingProps()
    {
        ClassType = GetType();
        ClassName = ClassType.Name;
        // Because the lookup includes inherited attributes, a derived class without its own
        // DefaultSettingProps gets the User default declared on SettingBase.
        var defaultProps = ClassType.GetCustomAttribute<DefaultSettingPropsAttribute>(true);

        foreach (var prop in ClassType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (defaultProps == null) continue;

            // Example: in a class with DefaultSettingProps(User), a property marked
            // [SettingScope(Company)] gets Company and an unmarked property gets User.
            var settingScope = prop.GetCustomAttribute<SettingScopeAttribute>(true)?.Scope
                               ?? defaultProps.SettingScope;

            var adminOnly = prop.GetCustomAttribute<AdminOnlySettingAttribute>(true)?.AdminOnly
                            ?? defaultProps.AdminOnly;

            _settingProps.Add(prop.Name, new SettingProperties(adminOnly, settingScope));
        }
    }

    [Browsable(false)]
    [JsonIgnore]
    public bool HasErrors => HasPropertyErrors();

    [Browsable(false)]
    [JsonIgnore]
    public abstract int Sort { get; }
    public abstract string this[string columnName] { get; }

    private bool HasPropertyErrors()
    {
        ICollection<ValidationResult> validationResults = new List<ValidationResult>();

        // Passing true checks every validation attribute, such as UnitRange, not just Required
        // ones.
        var valid = Validator.TryValidateObject(this, new ValidationContext(this), validationResults, true);

        // Failed annotations or a non-empty Error string each count as an error.
        return !valid || !string.IsNullOrEmpty(Error);
    }
}
