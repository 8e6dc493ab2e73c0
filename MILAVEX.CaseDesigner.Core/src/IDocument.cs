using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Describes a case designer document
/// </summary>
public interface IDocument
{
    /// <summary>
    /// Gets the document Id
    /// </summary>
    Guid Id { get; }

    /// <summary>
    /// Gets the document template
    /// </summary>
    Template Template { get; }

    /// <summary>
    /// Identifier of the template the document was built from; SaveAsNewTemplateAsync and the
    /// template override lookups key on it.
    /// </summary>
    int TemplateId { get; }

    /// <summary>
    /// Gets the document template parameters
    /// </summary>
    ITemplateParameters Parameters { get; }

    /// <summary>
    /// Gets all the component param codes which are the target of at least on component descriptio param expression.
    /// </summary>
    List<string> ComponentReferencedParameterCodes { get; }

    /// <summary>
    /// Gets the document case components
    /// </summary>
    ObservableCollection<CaseComponent> CaseComponents { get; }

    /// <summary>
    /// Gets the inside dimension of the case
    /// </summary>
    Size InsideDimension { get; }

    /// <summary>
    /// Gets the document format version
    /// </summary>
    Version Version { get; }

    /// <summary>
    /// Gets the document name
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets a value indicating whether the document is new and wasn't loaded from file
    /// </summary>
    bool IsNew { get; }

    /// <summary>
    /// Gets the full document file path
    /// </summary>
    string FilePath { get; }

    /// <summary>
    /// Gets a value indicating if the document has unsaved changes
    /// </summary>
    bool HasUnsavedChanges { get; }

    /// <summary>
    /// Gets or sets the document thumbnail
    /// </summary>
    byte[] Thumbnail { get; set; }

    /// <summary>
    /// A HashSet, so adding an entry that compares equal to an existing one is ignored rather than
    /// duplicated.
    /// </summary>
    HashSet<AlteredTemplateComponent> AlteredTemplateComponents { get; }

    /// <summary>
    /// Components beyond the template's own; a HashSet, so equal entries are kept only once.
    /// </summary>
    HashSet<AdditionalComponent> AdditionalComponents { get; }

    /// <summary>
    /// Not loaded into the document but received from the Template and used in certain cases like when adding a new document from a case designer presenter.
    /// </summary>
    List<CaseComponent> TemplateCaseComponents { get; }
        
    /// <summary>
    /// This holds the diplay groups that is loaded from the database for this template.
    /// </summary>
    List<string> DisplayGroups { get; }
}
