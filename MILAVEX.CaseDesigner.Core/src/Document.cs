/*
 * Holds the state of one open case design: its path and display name, template, evaluated
 * parameters, component collections, thumbnail and an unsaved-changes flag. Setters go through
 * Prism's SetProperty, which raises PropertyChanged only when the stored value actually changes.
 * The OnPropertyChanged override then marks the document dirty when Parameters or CaseComponents
 * is replaced. The handler attached in the CaseComponents initializer marks it dirty on any add,
 * remove or replace in that collection. The flag is cleared through its public setter or
 * SetDirty(false).
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using MILAVEX.CaseDesigner.Models;
using Prism.Mvvm;

namespace MILAVEX.CaseDesigner.Core;

internal class Document : BindableBase, IDisposable, IDocument
{
    /// <summary>
    /// Only suppresses finalization.
    /// </summary>
    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// IsNew is true only when Name matches this text exactly, using an ordinal comparison.
    /// </summary>
    protected const string NewFileName = "<New Case Design>";

    private string? _filePath;
    private bool _hasUnsavedChanges;
    private string? _name;

    private byte[]? _thumbnail;
    private Version _version = null;
    private Guid _id = Guid.Empty;

    private readonly ObservableCollection<CaseComponent> _caseComponents = [];
    private HashSet<AlteredTemplateComponent> _alteredTemplateComponents = [];
    private HashSet<AdditionalComponent> _additionalComponents = [];
    protected ITemplateParameters UnevaluatedParameters { get; init; } = TemplateParameters.Empty;
    private ITemplateParameters _parameters = TemplateParameters.Empty;
    private List<string> _displayGroups = [];
    private List<CaseComponent> _templateCaseComponents = [];

    /// <summary>
    /// Gets the logical file name for the document.
    /// The name is <see cref="_name"/> if it is set; otherwise the file name from <see cref="FilePath"/>.
    /// </summary>
    public string Name
    {
        // An explicit name wins; otherwise the file part of the path is used, for example FilePath
        // "designs/box.cds" gives "box.cds".
        get
        {
            if (!string.IsNullOrEmpty(_name))
            {
                return _name;
            }

            return Path.GetFileName(FilePath);
        }
        set
        {
            SetProperty(ref _name, value);
        }
    }

    public bool IsNew => NewFileName.Equals(Name);

    /// <summary>
    /// Gets the file path using the OS convention.
    /// </summary>
    public string? FilePath
    {
        get => _filePath;
        // Setting the path also overwrites Name with its file part, so any name assigned earlier
        // is lost.
        set
        {
            SetProperty(ref _filePath, value);
            Name = Path.GetFileName(value);
        }
    }

    public ITemplateParameters Parameters
    {
        get => _parameters;
        set => SetProperty(ref _parameters, value);
    }

    public Guid Id
    {
        get => _id;
        set => SetProperty(ref _id, value);
    }

    public Version Version
    {
        get => _version;
        set => SetProperty(ref _version, value);
    }

    public List<CaseComponent> TemplateCaseComponents
    {
        get => _templateCaseComponents;
        protected set => SetProperty(ref _templateCaseComponents, value);
    }

    public ObservableCollection<CaseComponent> CaseComponents
    {
        get => _caseComponents;
        // Assignment succeeds only while the current collection is empty, and the dirty handler is
        // attached to the new collection only. Because only emptiness is checked, a second
        // assignment still passes if the first value was empty.
        protected init
        {
            if (!_caseComponents.Any())
            {
                SetProperty(ref _caseComponents, value);
                CaseComponents.CollectionChanged += (_, _) => { SetDirty(); };
            }
            else
            {
                throw new InvalidOperationException("CaseComponents property can only be assigned once");
            }
        }
    }

    public Template Template { get; init; }

    public HashSet<AlteredTemplateComponent> AlteredTemplateComponents
    {
        get => _alteredTemplateComponents;
        protected set => SetProperty(ref _alteredTemplateComponents, value);
    }

    // Note: The addition of one or more items to this collection which were previously
    //       not present in the collection will NOT raise the normal OnPropertyChanged event
    public HashSet<AdditionalComponent> AdditionalComponents
    {
        get => _additionalComponents;
        // SetDirty runs even when SetProperty finds the same set and raises nothing, so
        // reassigning the current set still marks the document dirty.
        protected set
        {
            SetProperty(ref _additionalComponents, value);
            SetDirty();
        }
    }

    /// <summary>
    /// Returns -1 when no template is attached.
    /// </summary>
    public int TemplateId => Template?.Id ?? -1;

    public bool HasUnsavedChanges
    {
        get => _hasUnsavedChanges;
        set => SetProperty(ref _hasUnsavedChanges, value);
    }

    public byte[]? Thumbnail
    {
        get => _thumbnail;
        set => SetProperty(ref _thumbnail, value);
    }

    /// <summary>
    /// The parameter codes map to the axes as width to X, depth to Z and height to Y.
    /// </summary>
    public Size InsideDimension => new()
    {
        X = Parameters.GetValueOrDefault<double>("InsideWidth"),
        Z = Parameters.GetValueOrDefault<double>("InsideDepth"),
        Y = Parameters.GetValueOrDefault<double>("InsideHeight")
    };

    public List<string> DisplayGroups
    {
        get => _displayGroups;
        set => SetProperty(ref _displayGroups, value);
    }

    public List<string> ComponentReferencedParameterCodes
    {
        get
        {
            List<string> componentReferenceValues = [];

            // Only parameters flagged as component references with a string value are kept, so a
            // reference holding a number or null is skipped. A new list is built on every read.
            Parameters.Where(x => x.IsComponentReference && x.Value as string is not null).ToList().ForEach(x =>
            {
                componentReferenceValues.Add(x.Value?.ToString() ?? String.Empty);
            });
            return componentReferenceValues;
        }
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs args)
    {
        // The base runs first, so listeners see the change before the dirty flag is raised. Name
        // matching is case-sensitive.
        base.OnPropertyChanged(args);

        if (new[] { nameof(Template), nameof(Parameters), nameof(CaseComponents) }.Any(x => x.Equals(args.PropertyName)))
        {
            SetDirty();
        }
    }

    /// <summary>
    /// Called with no argument, it marks the document dirty.
    /// </summary>
    protected void SetDirty(bool state = true)
    {
        HasUnsavedChanges = state;
    }
}
