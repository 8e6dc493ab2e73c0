/*
 * Describes a settings class for display and storage through its sort order, description, optional
 * section and class identity. Each property has a scope (user or company) and an admin-only flag.
 * IStoreOptions supplies one store for each scope.
 */
using System;
using System.ComponentModel;
using System.Text.Json;
using System.Text.Json.Serialization;
using MILAVEX.CaseDesigner.Core.Settings.Models;

namespace MILAVEX.CaseDesigner.Core.Settings;

public enum SettingScope
{
    User,
    Company
}

public interface ISettings : INotifyPropertyChanged, IDataErrorInfo
{
    int Sort { get; }
    string Description { get; }
    SettingsSection? Section { get; }
    string ClassName { get; }
    Type ClassType { get; }
    SettingScope GetSettingScope(string propertyName);
    bool IsAdminOnly(string propertyName);
    void ClearCollectionProperties();

    bool HasErrors { get; }
    bool IsVisibleInUI { get; }
}

public interface IStoreOptions
{
    ISettingStore CompanyStore { get; set; }
    ISettingStore UserStore { get; set; }
}
