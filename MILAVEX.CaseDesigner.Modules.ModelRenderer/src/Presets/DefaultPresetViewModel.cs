/*
 * Manages saved presets for a parent palette view model. Attach builds an instance and stores it
 * on the parent. Loading then waits for the parent's custom-data load to finish before fetching
 * presets for the active document's template and display context. At that same moment it records
 * the binding name of every menu item, and this later decides which document parameters a saved
 * preset contains. UI actions arrive through OnPresetAction and are dispatched to add, update,
 * rename, remove or apply, each going through the preset data service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Core.Dialogs;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Presets;

public class DefaultPresetViewModel : IPresetViewModel
{
    private readonly IPresetAware _parentVm;
    private readonly IPresetDataService _presetDataService;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IPopupDialogService _popupDialogService;
    /// <summary>
    /// Snapshot of menu item binding names, refreshed each time the parent finishes loading.
    /// AddOrUpdatePresetAsync saves only parameters whose names appear here.
    /// </summary>
    private readonly List<string> _menuBindingProperties = new();

    public ObservableCollectionEx<PresetItem> PresetItems { get; } = new();

    /// <summary>
    /// Private so that instances are made only through Attach, which also assigns the instance to
    /// the parent.
    /// </summary>
    private DefaultPresetViewModel(IPresetAware parentVm, IPresetDataService presetDataService, IMessageDialogService messageDialogService, IPopupDialogService popupDialogService)
    {
        _parentVm = parentVm;
        _presetDataService = presetDataService;
        _messageDialogService = messageDialogService;
        _popupDialogService = popupDialogService;
        _parentVm.OnLoadCustomDataFinished += ParentVmOnOnLoadCustomDataFinished;
    }

    public static void Attach(IPresetAware parentVm, IPresetDataService presetDataService, IMessageDialogService messageDialogService, IPopupDialogService popupDialogService)
    {
        parentVm.PresetViewModel = new DefaultPresetViewModel(parentVm, presetDataService, messageDialogService, popupDialogService);
    }

    public async Task OnPresetAction(PresetItem presetItem, PresetAction action)
    {
        switch (action)
        {
            case PresetAction.Add:
                await AddOrUpdatePresetAsync(presetItem);
                break;
            case PresetAction.Remove:
                await RemovePresetAsync(presetItem);
                break;
            case PresetAction.Apply:
                await ApplyPresetAsync(presetItem);
                break;
            case PresetAction.Rename:
                await RenamePresetAsync(presetItem);
                break;
            case PresetAction.Update:
                await AddOrUpdatePresetAsync(presetItem);
                break;
            case PresetAction.Undefined:
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(action));
        }
    }

    private void ParentVmOnOnLoadCustomDataFinished(object? sender, EventArgs e)
    {
        // The load is handed to AsyncHelpers with FillList as the receiver of its result; this
        // handler does not await it.
        AsyncHelpers.RunAsyncMethodWithoutAwait(LoadPresetsAsync, FillList);
        CreateSnapshotOfBindingProperties();
    }

    private Task<List<Preset>> LoadPresetsAsync()
    {
        // Requires an active document: the null-forgiving operator only silences the compiler, so
        // a null ActiveDocument throws when TemplateId is read.
        return _presetDataService.GetByDisplayContextAndTemplateIdAsync(_parentVm.DisplayContext, _parentVm.DocumentManagerService.ActiveDocument!.TemplateId);
    }

    private void FillList(List<Preset> presets)
    {
        PresetItems.Clear();
        // The list is cleared before the null check, so a null result leaves it empty rather than
        // showing stale presets.
        if (presets == null)
        {
            return;
        }
        
        PresetItems.AddRange(presets.Select(x => new PresetItem(x.Title, x.Id)));
    }

    private async Task RenamePresetAsync(PresetItem presetItem)
    {
        await _presetDataService.RenamePresetAsync(presetItem.Id, presetItem.Title);
    }

    private async Task ApplyPresetAsync(PresetItem presetItem)
    {
        Preset? preset = await _presetDataService.GetByIdAsync(presetItem.Id);

        // A preset the service does not return is ignored. Otherwise the document manager applies
        // it first and the parent view model second.
        if (preset != null)
        {
            await _parentVm.DocumentManagerService.ApplyPreset(preset);
            await _parentVm.ApplyPresetAsync(preset);
        }
    }

    private async Task RemovePresetAsync(PresetItem presetItem)
    {
        const string removeMessage = "Permanently remove this Preset?";
        const string removeTitle = "RemoveSnapOption confirmation";

        var result = _messageDialogService.ShowOkCancel(removeMessage, removeTitle,
            MessageBoxIcon.Question);

        if (result == MessageDialogResult.Cancel)
        {
            return;
        }
        
        // The list is changed only when the service reports a successful removal.
        if (await _presetDataService.RemoveAsync(presetItem.Id))
        {
            PresetItems.Reduce(x => x.Id == presetItem.Id);
        }
    }

    private async Task AddOrUpdatePresetAsync(PresetItem presetItem)
    {
        var currentDoc = _parentVm.DocumentManagerService.ActiveDocument!;
        var parameterNamesToExclude = TemplateParameterNames.ParameterNamesToExcludeInPresets();

        // Example: with snapshot names {Width, Height} and Height in the exclusion list, a
        // document holding Width, Height and Depth saves only Width.
        var presetParameters = currentDoc.Parameters
            .Where(x => _menuBindingProperties.Any(p => p == x.Name))
            .Where(x => !parameterNamesToExclude.Contains(x.Name));

        // Only altered template components belonging to this palette's display context are stored
        // with the preset.
        var dragLines = currentDoc.AlteredTemplateComponents.Where(x => x.DisplayContext == _parentVm.DisplayContext).ToHashSet();

        Preset preset = new Preset(presetItem.Id, presetItem.Title, _parentVm.GetPresetComponents(),
            new TemplateParameters(presetParameters), _parentVm.DisplayContext, currentDoc.TemplateId, dragLines);

        preset = await _presetDataService.SaveAsync(preset);

        // Id 0 marks a new preset, and PresetItemsList sends 0 when the key is null. Only then is
        // a list entry added, using the id returned by SaveAsync; updates leave the existing entry
        // unchanged.
        if (presetItem.Id == 0)
        {
            PresetItems.Add(new PresetItem(preset.Title, preset.Id));
        }

        _popupDialogService.PopupSuccessMessage("Preset saved successfully.");
    }

    private void CreateSnapshotOfBindingProperties()
    {
        _menuBindingProperties.Clear();
        _menuBindingProperties.AddRange(
            _parentVm.MenuSections.SelectMany(section => section.MenuSectionModel.MenuItems).Select(mi => mi.BindingName));
    }
}
