using System.Drawing;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Dialogs;
using Prism.Services.Dialogs;

namespace MILAVEX.CaseDesigner.Tests.TestSupport;

/// <summary>
/// The dialog services for tests (the app's own show WPF windows): file dialogs answer with
/// <see cref="NextFileName"/> (null: cancelled), message boxes with <see cref="Answer"/>; every
/// message and popup shown is kept in <see cref="Shown"/>. AppServices registers one as app.Dialogs.
/// </summary>
public sealed class TestDialogs : ISystemDialogService, IPopupDialogService, IMessageDialogService
{
    public string? NextFileName { get; set; }
    public MessageDialogResult Answer { get; set; } = MessageDialogResult.Yes;
    public List<string> Shown { get; } = new();

    private FileDialogResult File() => new(NextFileName, NextFileName is null ? ButtonResult.Cancel : ButtonResult.OK);
    public IFileOpenDialogResult ShowOpenFileDialog() => File();
    public IFileOpenDialogResult ShowOpenFileDialog(params FileFilters[] filters) => File();
    public IFileOpenDialogResult ShowOpenFileDialog(string defaultPath) => File();
    public IFileOpenDialogResult ShowOpenFileDialog(string defaultPath, params FileFilters[] filters) => File();
    public string? ShowOpenFolderDialog(string? defaultPath = null) => NextFileName;
    public IFileSaveDialogResult ShowSaveFileDialog(params FileFilters[] filters) => File();
    public IFileSaveDialogResult ShowSaveFileDialog(string defaultPath, params FileFilters[] filters) => File();
    public IFileSaveDialogResult ShowSaveFileDialog(string defaultPath, string defaultFileName, params FileFilters[] filters) => File();

    public void PopupNonModalDialog(string name, IDialogParameters parameters, PupupPosition position, ContentAlignment alignment, Func<IDialogResult, Task> callback) => Shown.Add(name);
    public void PopupSuccessMessage(string message, int? displayTimeout = null) => Shown.Add(message);
    public void PopupSuccessMessage(string message, string fileName, int? displayTimeout = null) => Shown.Add(message);
    public void PopupSuccessMessage(string message, string fileName, byte[] image, int? displayTimeout = null) => Shown.Add(message);
    public void PopupErrorMessage(string message, int? displayTimeout = null) => Shown.Add(message);

    private MessageDialogResult Ask(string message) { Shown.Add(message); return Answer; }
    public MessageDialogResult Show(string message, string caption, MessageBoxIcon icon = MessageBoxIcon.Information) => Ask(message);
    public MessageDialogResult ShowOkCancel(string message, string caption, MessageBoxIcon icon = MessageBoxIcon.Warning) => Ask(message);
    public MessageDialogResult ShowYesNo(string message, string caption, MessageBoxIcon icon = MessageBoxIcon.Question) => Ask(message);
    public MessageDialogResult ShowYesNoCancel(string message, string caption, MessageBoxIcon icon = MessageBoxIcon.Question) => Ask(message);
}

/// <summary>
/// Every view model's base asks for the keyboard shortcut service, which scans the MILAVEX assemblies'
/// types and stops at their WPF ones; the screens' shortcuts are not under test, so none are hooked up.
/// </summary>
internal sealed class NoKeyboardShortcuts : IKeyboardShortcutService
{
    public void AttachVm(ViewModelBase viewModel) { }
    public void RaiseShortcut<TEvent>(TEvent shortcutEvent) where TEvent : KeyboardShortcutEvent<TEvent>, IKeyboardShortcutEvent, new() { }
    public void HandleShortcut<TEvent>(Action<TEvent> handler) where TEvent : KeyboardShortcutEvent<TEvent>, IKeyboardShortcutEvent, new() { }
}
