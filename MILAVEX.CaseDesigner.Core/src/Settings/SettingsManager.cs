/*
 * Coordinates all registered settings objects against a company store and a user store. Loading
 * deserializes both stores, clears each object's collections, then copies each writable property
 * from the user or company copy according to its scope. Saving splits each object's JSON by scope
 * into the two stores, then raises SettingsSaved with the property names recorded as changed. A
 * handler on each settings object marks unsaved changes, re-raises HasErrors and records the
 * changed name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MILAVEX.CaseDesigner.Core.Settings.Models;
using Prism.Mvvm;
using System.ComponentModel;
using System.Reflection;

namespace MILAVEX.CaseDesigner.Core.Settings;

public class SettingsManager : BindableBase, ISettingsManager
{
    private readonly IEnumerable<ISettings> _settings;
    /// <summary>
    /// Maps a changed property name to the settings object that first raised it; the same name in
    /// two classes keeps only the first.
    /// </summary>
    private readonly Dictionary<string, ISettings> _changedSettingNames = new Dictionary<string, ISettings>();

    private readonly IStoreOptions _storeOptions;
    private bool _hasUnsavedChanges;

    public event EventHandler<SettingsSavedEventArgs>? SettingsSaved;

    public SettingsManager(IStoreOptions storeOptions, IEnumerable<ISettings> allSettings)
    {
        _storeOptions = storeOptions;
        _settings = allSettings;

        // Subscribes once, at construction, to the objects enumerated at that time.
        ObserveISettingsPropertyChanges();
    }

    private void ObserveISettingsPropertyChanges()
    {
        foreach (var settings in _settings)
        {
            settings.PropertyChanged += (s, e) =>
            {
                RaisePropertyChanged(nameof(HasErrors));
                // Property setters run by MergeSettingsByScope during LoadSettings can also land
                // here, which is why LoadSettings resets this flag at the end.
                HasUnsavedChanges = true;
                PopList(e, settings);
            };
        }
    }

    private void PopList(PropertyChangedEventArgs property, ISettings settings)
    {
        // Repeated changes to the same name keep the first entry.
        _changedSettingNames.TryAdd(property.PropertyName, settings);
    }

    public bool HasUnsavedChanges
    {
        get => _hasUnsavedChanges;
        private set => SetProperty(ref _hasUnsavedChanges, value);
    }

    public IList<SettingsSection> SectionsWithErrors
    {
        get
        {
            var sections = new List<SettingsSection>();

            // Distinct relies on SettingsSection equality, so several erroneous classes in one
            // section give a single entry.
            sections.AddRange(_settings.Where(e => e.HasErrors).Select(e => e.Section).Distinct());

            return sections;
        }
    }

    public bool HasErrors(SettingsSection section)
    {
        // Returns false when no settings class belongs to the section.
        return _settings.Any(e => e.Section == section && e.HasErrors);
    }

    public void LoadSettings()
    {
        // Store content that fails the usability check becomes an empty dictionary rather than
        // being parsed.
        var companySettingDictionary = Deserialize(_storeOptions.CompanyStore.Load());
        var userSettingDictionary = Deserialize(_storeOptions.UserStore.Load());

        foreach (var settings in _settings)
        {
            //Note: This MUST stay - if not, collections will be merged
            settings.ClearCollectionProperties();

            //Check if there are any settings saved for this type
            ISettings? userSetting;
            // A class that is absent from a store leaves null here, which makes the merge keep the
            // object's own value for that scope.
            userSettingDictionary.TryGetValue(settings.ClassName, out userSetting);
            ISettings? companySetting;
            companySettingDictionary.TryGetValue(settings.ClassName, out companySetting);

            // Example: a User property takes the user copy's value and a Company property the
            // company copy's; if neither store has the class, each property is reassigned its
            // current value, so only the cleared collections change.
            MergeSettingsByScope(settings, userSetting, companySetting);
        }

        // Reset after the merge, because the merge's setter calls can have set it.
        HasUnsavedChanges = false;
    }

    public void SaveSettings()
    {
        // Every object is written to both stores, each holding only the properties of that scope;
        // an object with nothing in a scope is left out of that store.
        _storeOptions.CompanyStore.Save(Serialize(_settings, SettingScope.Company));
        _storeOptions.UserStore.Save(Serialize(_settings, SettingScope.User));

        HasUnsavedChanges = false;

        // Only the property name is checked, not which class raised it; the currency is refreshed
        // after both stores have been written.
        if (_changedSettingNames.ContainsKey(nameof(Calculation.PriceCalculationSettings.UserCurrency)))
        {
            AppInitializer.SetApplicationCurrency();
        }

        // Raised after both saves; the changed-name record is reset only after handlers return.
        SettingsSaved?.Invoke(this, new SettingsSavedEventArgs(_changedSettingNames));

        _changedSettingNames.Clear();
    }

    private Dictionary<string, ISettings> Deserialize(string fileContent)
    {
        if (fileContent.IsNotUsable())
            return new Dictionary<string, ISettings>();

        // The converter yields concrete settings objects per class name; Ignore stops JSON nulls
        // from overwriting values during Populate.
        var deserialized = JsonConvert.DeserializeObject<Dictionary<string, ISettings>>(fileContent,
             new JsonSerializerSettings
             {
                 FloatParseHandling = FloatParseHandling.Double,
                 Converters = { new SettingsDictionaryConverter(_settings) },
                 NullValueHandling = NullValueHandling.Ignore
             })!;

        return deserialized;
    }

    private static void MergeSettingsByScope<T>(T resultObj, T userObj, T companyObj)
        where T : ISettings
    {
        // CanWrite is true for any setter, including private ones, so properties with non-public
        // setters are merged too.
        foreach (var prop in resultObj.ClassType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                     .Where(prop => prop.CanRead && prop.CanWrite))
        {
            // Every scope other than User reads from the company copy.
            var val = resultObj.GetSettingScope(prop.Name) switch
            {
                SettingScope.User => userObj == null ? prop.GetValue(resultObj) : prop.GetValue(userObj),
                _ => companyObj == null ? prop.GetValue(resultObj) : prop.GetValue(companyObj)
            };

            prop.SetValue(resultObj, val);
        }
    }

    private static string Serialize(IEnumerable<ISettings> settings, SettingScope scope)
    {
        Dictionary<string, JObject> resultObj = new();

        foreach (var settingItem in settings)
        {
            var rebuiltSetting = new List<JProperty>();

            // FromObject honours JsonIgnore, so infrastructure properties such as ClassName and
            // Error never reach the stores.
            rebuiltSetting.AddRange(JObject.FromObject(settingItem).Properties());

            // Each JSON name is looked up in the object's scope table; a name missing from the
            // table counts as User.
            var scopedParams = rebuiltSetting.Where(x => settingItem.GetSettingScope(x.Name) == scope);

            if (scopedParams.Any())
            {
                resultObj.Add(settingItem.ClassName, new JObject(scopedParams));
            }
        }
        // With no matching properties at all, this is an empty JSON object that still overwrites
        // the store.
        var resultString = JsonConvert.SerializeObject(resultObj, Formatting.Indented);

        return resultString;
    }
}
