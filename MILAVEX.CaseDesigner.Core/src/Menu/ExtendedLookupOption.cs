/*
 * Bindable option describing one component for menu grids and lists, keeping a live count of how
 * many of that component the active document holds. Each instance resolves the event aggregator
 * from the Prism container when constructed and subscribes to hardware count changes; Dispose
 * unsubscribes the same handler. Count updates flow from the event into PlacedComponentsCount,
 * which raises a change for Enabled so bound views re-read availability against MaxAllowed.
 * Equality and search work on the identifying and text fields.
 */
using MILAVEX.CaseDesigner.Models;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;

namespace MILAVEX.CaseDesigner.Core.Menu;

public sealed class ExtendedLookupOption : BindableBase, IExtendedOption, IOption, IComboBoxItem, IEquatable<ExtendedLookupOption>
{
    private ComponentCategory _category;
    private ComponentSubCategory _subCategory;
    private int _id;
    private string _code;
    private string _componentId;
    private Tags _tags = new(); //Eager load to avoid bindings issues
    private string _title;
    private int _placedComponentsCount;
    private int? _maxAllowed;
    private string _tagsFilter;
    private byte[] _thumb = [];
    private bool _enabled = true;
    private bool _isActive;
    private bool _isUserComponent;
    private readonly IEventAggregator _eventAggregator;
    private string _keywords;

    public ExtendedLookupOption()
    {
        // The container must be set up before any option is created, since resolution happens here
        // rather than through an injected parameter.
        _eventAggregator = ContainerLocator.Container.Resolve<IEventAggregator>();
        _eventAggregator.GetEvent<ActiveDocumentHardwareCountChangedEvent>()
            .Subscribe(OnHardwareCountChanged);
    }

    private void OnHardwareCountChanged(ActiveDocumentHardwareCountChangedEvent e)
    {
        // Counts occurrences rather than testing presence: with ComponentIds A, B, A and
        // ComponentId A the count becomes 2.
        PlacedComponentsCount = e.ComponentIds.Count(s => s == ComponentId);
    }

    public override string ToString() => Code + Title;

    public bool IsActive
    {
        get => _isActive;
        set => SetProperty(ref _isActive, value);
    }

    public int? MaxAllowed
    {
        get => _maxAllowed;
        set => SetProperty(ref _maxAllowed, value);
    }

    public int PlacedComponentsCount
    {
        get => _placedComponentsCount;
        // The callback runs only when the value actually changes, and tells bindings that Enabled,
        // which is derived from this count, may have changed too.
        private set => SetProperty(ref _placedComponentsCount, value, () => RaisePropertyChanged(nameof(Enabled)));
    }

    public ComponentCategory Category
    {
        get => _category;
        set => SetProperty(ref _category, value);
    }

    public ComponentSubCategory SubCategory
    {
        get => _subCategory;
        set => SetProperty(ref _subCategory, value);
    }

    public int Id
    {
        get => _id;
        set => SetProperty(ref _id, value);
    }

    public string Code
    {
        get => _code;
        set => SetProperty(ref _code, value);
    }

    public string ComponentId
    {
        get => _componentId;
        set => SetProperty(ref _componentId, value);
    }

    public Tags Tags
    {
        get => _tags;
        set => SetProperty(ref _tags, value);
    }

    /// <summary>
    /// This will always return a result as if the thumbnail is null, it will return a default image (No Camera icon)
    /// </summary>
    public byte[] Thumb
    {
        get => _thumb.IsNullOrEmpty() ? FallBackImages.NoImageCameraIcon48 : _thumb;
        set => SetProperty(ref _thumb, value);
    }

    /// <summary>
    /// Is this components enabled for selection in relation to the PlacedComponentCount (Does not evaluate any other input parameters)
    /// </summary>
    public bool Enabled
    {
        // With a limit, availability is computed rather than stored: MaxAllowed 2 with two placed
        // gives 2 < 2, so false, while one placed gives true. Without a limit the stored flag is
        // returned.
        get => MaxAllowed is null ? _enabled : PlacedComponentsCount < MaxAllowed.Value;
        private set => SetProperty(ref _enabled, value);
    }

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public string TagsFilter
    {
        get => _tagsFilter;
        set => SetProperty(ref _tagsFilter, value);
    }

    public bool IsUserComponent
    {
        get => _isUserComponent;
        set => SetProperty(ref _isUserComponent, value);
    }

    public string Keywords
    {
        get => _keywords;
        set => SetProperty(ref _keywords, value);
    }

    public void Dispose()
    {
        _eventAggregator.GetEvent<ActiveDocumentHardwareCountChangedEvent>()
            .Unsubscribe(OnHardwareCountChanged);
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as ExtendedLookupOption);
    }

    public override int GetHashCode()
    {
        // Uses a subset of the fields Equals compares, so options that are equal always produce
        // the same hash.
        return HashCode.Combine(ComponentId, Id);
    }

    public bool Equals(ExtendedLookupOption other)
    {
        if (other is null) return false;
        return ReferenceEquals(this, other) ||
               (ComponentId == other.ComponentId && Id == other.Id && Title == other.Title);
    }

    public bool ContainsSearchText(string searchText)
    {
        // Code, Title and each space-separated keyword are matched as case-insensitive substrings;
        // for Keywords "rack case" a search for "CAS" matches through "case". Null terms are
        // skipped.
        List<string> searchTerms = [Code, Title];
        if (Keywords.IsUsable())
            searchTerms.AddRange(Keywords.Split(" "));
        return searchTerms.Any(x => x != null && x.Contains(searchText, StringComparison.OrdinalIgnoreCase));
    }

    public static bool operator ==(ExtendedLookupOption left, ExtendedLookupOption right)
    {
        // The default comparer handles null on either side before calling Equals, so two nulls
        // compare equal.
        return EqualityComparer<ExtendedLookupOption>.Default.Equals(left, right);
    }

    public static bool operator !=(ExtendedLookupOption left, ExtendedLookupOption right)
    {
        return !(left == right);
    }
}
