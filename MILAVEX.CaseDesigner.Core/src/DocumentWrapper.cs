/*
 * Extends Document with its template, the template's unevaluated parameters and helpers for
 * editing case and altered template components. The constructor merges the template's parameters
 * with its required ones. The factories then copy content from a saved document and replace simple
 * parameter values with the saved ones. UpdateCaseComponents reapplies Removed entries after
 * swapping template components, and ApplyExchangedTemplateComponentCodes writes Exchanged entries
 * onto template components. Parameter lookups search Template.ComponentSource.
 */
using System.Collections.ObjectModel;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core;

internal class DocumentWrapper : Document
{

    public DocumentWrapper(Template template)
    {
        // A null template throws. A template without a parameter source starts from an empty set,
        // and its required parameters are merged in afterwards through AddOrUpdate.
        Template = template ?? throw new ArgumentNullException(nameof(template));
        UnevaluatedParameters = template.ParameterSource?.ToParameters() ?? new TemplateParameters();

        TemplateParameters requiredParameters = template.RequiredParameterSource?.ToParameters() ?? new TemplateParameters();
        UnevaluatedParameters.AddOrUpdate(requiredParameters.ToArray());


        Name = NewFileName;
        Id = Guid.NewGuid();




        // Object initializers in both factories run after this, so their Version assignment
        // replaces the current version set here.
        UpdateFileVersion();
    }

    /// <summary>
    /// Set only by CreateFromFile, from the file's last write time; other instances keep the
    /// default value.
    /// </summary>
    public DateTime LastSavedTimeUtc { get; private set; }

    public static DocumentWrapper CreateFromFile(Template template, IDocument fileDocument, string filePath)
    {
        // Collections from the loaded document are assigned as they are, unlike
        // CreateDocumentAsNew, which copies them into new collections.
        DocumentWrapper doc = new DocumentWrapper(template)
        {
            CaseComponents = fileDocument.CaseComponents,
            FilePath = filePath,
            Version = fileDocument.Version,
            Thumbnail = fileDocument.Thumbnail,
            Name = fileDocument.Name,
            LastSavedTimeUtc = File.GetLastWriteTimeUtc(filePath),
            AlteredTemplateComponents = fileDocument.AlteredTemplateComponents,
            AdditionalComponents = fileDocument.AdditionalComponents
        };

        OverwriteSimpleParametersFromSavedDocument(doc, fileDocument);

        return doc;
    }

    public static DocumentWrapper CreateDocumentAsNew(Template template, TemplateOverride templateOverride)
    {
        IDocument savedDocument = templateOverride.CaseDesignerFile.Document;

        // No FilePath is set and the constructor's Name and Id stay, so the result is a new,
        // unsaved document whose sets are copies of the saved ones.
        DocumentWrapper doc = new DocumentWrapper(template)
        {
            CaseComponents = new ObservableCollection<CaseComponent>(savedDocument.CaseComponents),
            Version = savedDocument.Version,
            Thumbnail = savedDocument.Thumbnail,
            AlteredTemplateComponents = new HashSet<AlteredTemplateComponent>(savedDocument.AlteredTemplateComponents),
            AdditionalComponents = new HashSet<AdditionalComponent>(savedDocument.AdditionalComponents)
        };


        OverwriteSimpleParametersFromSavedDocument(doc, savedDocument);

        return doc;
    }

    /// <summary>
    /// Only simple parameters are touched, matched by exact name. With a saved Width of 500 and no
    /// saved Height, Width is cloned with explicit value 500 and Height is cloned unchanged, and
    /// both are written back through AddOrUpdate.
    /// </summary>
    private static void OverwriteSimpleParametersFromSavedDocument(DocumentWrapper newDoc, IDocument savedDocument)
    {
        ITemplateParameters overridenParameters = savedDocument.Parameters;

        IEnumerable<ITemplateParameter> tmp = newDoc.GetUnevaluatedParameters().SimpleParameters().ToList().Select(p =>
        {
            if (overridenParameters.Any(x => x.Name.Equals(p.Name)) == false)
            {
                return p.Clone();
            }

            return p.CloneWithExplicitValue(overridenParameters.GetValue(p.Name)!);
        });

        newDoc.UnevaluatedParameters.AddOrUpdate(tmp.ToList().ToArray());
    }
    internal void SetFileSaved(string? fileName = null)
    {
        // A null name keeps the current path; either way the dirty flag is cleared.
        FilePath = fileName ?? FilePath;
        SetDirty(false);
    }

    internal bool AnyParametersExistInComponentSource(ITemplateParameters changedParameters)
    {
        // Names join into a word-bounded alternation, so Width and Depth give \b(Width|Depth)\b.
        // With no names the pattern becomes \b()\b, which matches at any word boundary. A null
        // Template yields false.
        string parameters = string.Join("|", changedParameters.Select(x => x.Name));
        string pattern = "\\b(" + parameters + ")\\b";
        return Template is not null && System.Text.RegularExpressions.Regex.IsMatch(Template.ComponentSource, pattern);
    }


    internal void UpdateCaseComponents(IList<CaseComponent> caseComponents)
    {
        // remove all template component
        TemplateCaseComponents.Clear();

        // initialize case components with template
        TemplateCaseComponents.AddRange(caseComponents);

        // remove all template components
        CaseComponents.Reduce(x => x.IsTemplateComponent);
        // add the given components
        CaseComponents.AddRange(caseComponents);

        // This filter runs over all case components, so hidden or CaseView.No components already
        // present are dropped too, not only the new template ones.
        CaseComponents.Reduce(x => x.Visible == false || x.CaseView == CaseView.No);

        // Must follow AddRange, otherwise components the user removed would return with the fresh
        // template set.
        ApplyRemovedTemplatecomponents();

        // update display groups as well
        List<string> displayGroups = new List<string>();
        // Display groups come only from the given components, without nulls or duplicates, and
        // replace the previous list.
        displayGroups.AddRange(caseComponents.Where(x => x.DisplayGroup is not null).Select(x => x.DisplayGroup!).Distinct());
        DisplayGroups = displayGroups;
    }

    internal void UpdateAlteredTemplateComponent(AlteredTemplateComponent uctc)
    {
        // Upsert by UniqueReference: an existing entry is changed in place and keeps its
        // DisplayContext; otherwise the given object is added.
        AlteredTemplateComponent? existing = AlteredTemplateComponents.FirstOrDefault(x => x.UniqueReference == uctc.UniqueReference);

        if (existing != null)
        {
            existing.ComponentId = uctc.ComponentId;
            existing.VectorRotation = uctc.VectorRotation;
            existing.Action = uctc.Action;
        }
        else
        {
            AlteredTemplateComponents.Add(uctc);
        }
    }

    internal void SetAdditionalComponents(IEnumerable<AdditionalComponent> additionalComponents)
    {
        // A new set replaces AdditionalComponents instead of changing the old one, and duplicates
        // collapse under AdditionalComponent's equality.
        HashSet<AdditionalComponent> collection = new HashSet<AdditionalComponent>();

        foreach(AdditionalComponent additional in additionalComponents)
        {
            collection.Add(additional);
        }

        AdditionalComponents = collection;
    }

    internal void ApplyExchangedTemplateComponentCodes(List<TemplateComponent> input)
    {

        // Aktualisiere die ComponentCodes auf Basis der exchanged Template Components
        foreach (AlteredTemplateComponent ex in AlteredTemplateComponents.Where(x => x.Action == AlteredTemplateComponentAction.Exchanged))
        {
            // Only the part before the first | is compared, so an entry A12|2 updates template
            // component A12. Unmatched entries are skipped, and the input list is changed in
            // place.
            TemplateComponent? templateComponent = input.FirstOrDefault(x => x.UniqueReference.Equals(ex.UniqueReference.Split("|").First()));


            if (templateComponent != null)
            {
                templateComponent.ComponentId = ex.ComponentId;
                templateComponent.VectorRotation = ex.VectorRotation;
            }
        }
    }

    private void ApplyRemovedTemplatecomponents()
    {
        foreach (AlteredTemplateComponent removedTemplateComponent in AlteredTemplateComponents.Where(x => x.Action == AlteredTemplateComponentAction.Removed))
        {
            CaseComponents.Reduce(x => x.UniqueReference == removedTemplateComponent.UniqueReference);
        }
    }

    internal void RemoveAlteredTemplateComponent(string templateComponentId)
    {
        // Removes every entry with this UniqueReference, whatever its DisplayContext.
        AlteredTemplateComponents.RemoveWhere(x => x.UniqueReference == templateComponentId);

    }

   

    internal void RemoveAllAlteredTemplateComponentsByDisplayContext(string displayContext)
    {
        // collect displaInfoIds to remove
        List<string> infoIds = new List<string>();
        // References are collected first because removing from AlteredTemplateComponents while
        // enumerating it would throw. Each removal also drops entries with the same reference in
        // other display contexts.
        infoIds.AddRange(AlteredTemplateComponents.Where(x => x.DisplayContext == displayContext).Select(x => x.UniqueReference));
        // Remove all
        foreach (string infoId in infoIds)
        {
            RemoveAlteredTemplateComponent(infoId);
        }
    }

    internal void RemoveAlteredTemplateComponentsByParameterAndDisplayContext(string displayContext, params string[] parameterNames)
    {
        // search for displayInfoIds to remove
        foreach (string componentUniqueReference in GetComponentUniqueReferencesByParameters(parameterNames))
        {
            AlteredTemplateComponents.RemoveWhere(x => x.UniqueReference == componentUniqueReference && x.DisplayContext == displayContext);
        }
    }

    internal List<string> GetComponentUniqueReferencesByParameters(params string[] parameterNames)
    {
        if (Template == null)
        {
            return new List<string>();
        }

        string componentSourcePattern = Template.ComponentSource;
        // ComponentSource must parse as a JSON array or this throws; missing code or
        // uniqueReference fields count as empty strings.
        var array = Newtonsoft.Json.Linq.JArray.Parse(componentSourcePattern);

        HashSet<string> collection = new HashSet<string>();

        foreach (string parameterName in parameterNames)
        {
            // Containment is a plain substring test, so parameter W also matches code containing
            // @Width.
            IEnumerable<string> components = array.Select(x => new
            {
                code = x.Value<string>("code") ?? string.Empty,
                reference = x.Value<string>("uniqueReference") ?? string.Empty
            }).Where(x => x.code.Contains("@" + parameterName) || x.code.Contains("@(" + parameterName + ")")).Select(x => x.reference);

         

            collection.UnionWith(components);
        }


        // The HashSet keeps a reference matched by several parameters only once; the result order
        // is not defined.
        return [.. collection];
    }


    internal void UpdateFileVersion()
    {
        Version = ApplicationConstants.CurrentVersion;
    }


    internal void SetDocumentDirty(bool state = true)
    {
        SetDirty(state);
    }


    public void SetParameters(ITemplateParameters newParamsCollection)
    {
        Parameters = newParamsCollection;
    }

    public ITemplateParameters GetUnevaluatedParameters()
    {
        return UnevaluatedParameters.Clone();
    }
}
