using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Describes a service used to manage the case designer document
/// </summary>
public interface IDocumentManagerService
{
    /// <summary>
    /// Gets the active document
    /// </summary>
    IDocument ActiveDocument { get; }

    /// <summary>
    /// Gets or sets a callback used to render the model in a given presenter
    /// </summary>
    Func<IDocument, Task> RenderModelCallback { get; set; }

    /// <summary>
    /// This event is triggered when a new document is loaded
    /// In order to handle this event, we should not rely on initialize method from the view model. We should use a subscription to this one
    /// </summary>
    event EventHandler<IDocument>? ActiveDocumentChanged;

    /// <summary>
    /// This event is triggered when a new hardware or case component is added/removed/updated for the active document
    /// </summary>
    event EventHandler<IEnumerable<CaseComponent>>? ActiveDocumentHardwareChanged;

    /// <summary>
    /// This event is triggered when a new document parameter value changes
    /// </summary>
    event EventHandler<ITemplateParameters>? ActiveDocumentParametersChanged;

    /// <summary>
    /// This event is triggered when certain states of the document such as <see cref="IDocument.FilePath"/> change
    /// </summary>
    event EventHandler<DocumentStateChangedEventArgs>? ActiveDocumentStateChanged;

    /// <summary>
    /// This event is triggered when material of a single component of the active document has changed
    /// </summary>
    event EventHandler<DocumentMaterialChangedEventArgs>? ActiveDocumentMaterialChanged;

    /// <summary>
    /// Gets the value of an existing parameter
    /// </summary>
    /// <typeparam name="T">The value type</typeparam>
    /// <param name="parameterName">The name of the parameter</param>
    /// <returns>The value of the parameter</returns>
    T? GetParameterValue<T>(string parameterName);

    /// <summary>
    /// Adds supplemental Case components to the existing design or updates a Case component if it already exists
    /// </summary>
    /// <param name="caseComponents">The case components to update</param>
    void AddOrUpdateUserAddedComponents(List<CaseComponent> caseComponents);

    /// <summary>
    /// Removes a component from the case component list based on the "UniqueReference" property.
    /// </summary>
    /// <param name="uniqueReferences">An array containing the unique reference values of the Case component to be deleted</param>
    void RemoveCaseComponents(string[] uniqueReferences);

    /// <summary>
    /// Creates a new document and loads from the supplied template
    /// </summary>
    /// <param name="templateId">The template id</param>
    Task<LoadDocumentResult> NewDocumentAsync(int templateId);

    /// <summary>
    /// Opens a document from an file
    /// </summary>
    /// <param name="fileName">The path to the file, if not supplied a dialog is opened prompting for it</param>
    Task<LoadDocumentResult> OpenDocumentAsync(string? fileName = null);

    /// <summary>
    /// Saves the active document
    /// </summary>
    /// <param name="saveAs">Flag that indicates if a dialog is opened prompting for the filename</param>
    bool SaveActiveDocument(bool saveAs = false);
        
    /// <summary>
    /// Closes the active document
    /// </summary>
    bool CloseActiveDocument(bool noCancelAllowed = false);

    /// <summary>
    /// Sets the value of an existing parameter
    /// </summary>
    /// <typeparam name="T">The value type</typeparam>
    /// <param name="parameterName">The name of the parameter</param>
    /// <param name="value">The new value</param>
    /// <param name="force">
    /// Forces the parameter value update. Should only be used internally
    /// </param>
    Task SetParameterValueAsync<T>(string parameterName, T? value, bool force = false);

    /// <summary>
    /// Applies an existing preset
    /// </summary>
    /// <param name="preset">The preset to apply</param>
    Task ApplyPreset(Preset preset);

    /// <summary>
    /// Updates existing CaseComponent's overrides and reloads the document
    /// </summary>
    /// <param name="overrides">The new overrides</param>
    /// <returns>A flag indicating if the overrides where updated</returns>
    Task<bool> UpdateComponentPropertyOverridesAsync(ComponentPropertyOverrides overrides);

    /// <summary>
    /// Reloads the entire document
    /// </summary>
    Task ReloadTemplate();
        
    /// <summary>
    /// Reassembles the document on demand; the result reports whether the assembly succeeded.
    /// </summary>
    Task<bool> ForceAssemble();
        
    /// <summary>
    /// True while parameter edits exist that have not yet been applied to the document.
    /// </summary>
    public bool HasUncommitedParameters();

    /// <summary>
    /// Resets the dirty flag on the document
    /// </summary>
    void ResetDirtyFlag();

    /// <summary>
    /// Saves a copy of the document with differences including components
    /// based on the saved TemplateId inside of the ActiveDocument.
    /// Assign the new document to the editor after saving.
    /// </summary>
    Task<bool> SaveAsNewTemplateAsync();

    /// <summary>
    /// Reloads components that were added to the UserTemplate
    /// </summary>
    Task<bool> RevertToDefaultTemplate();

    /// <summary>
    /// Puts back the parameter values held in the backup, undoing edits made since it was taken.
    /// </summary>
    Task RestoreParametersFromBackup();

    /// <summary>
    /// Records a change to a template component for the given display context; the action defaults
    /// to a user addition.
    /// </summary>
    void UpdateAlteredTemplateComponent(CaseComponent currentCaseComponent, string displayContext, AlteredTemplateComponentAction type = AlteredTemplateComponentAction.UserAdd);
    /// <summary>
    /// Overload taking an already built record instead of a component and context.
    /// </summary>
    void UpdateAlteredTemplateComponent(AlteredTemplateComponent uctc);
    /// <summary>
    /// Removes the recorded change for the template component with this id.
    /// </summary>
    void RemoveAlteredTemplateComponent(string templateComponentId);
    /// <summary>
    /// Replaces the document's additional components with the supplied set.
    /// </summary>
    void SetAdditionalComponents(IEnumerable<AdditionalComponent> additionalComponents);
}
