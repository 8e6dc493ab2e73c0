/*
 * Drives the document manager against a seeded template: creating a document, saving and reopening
 * it, storing and reverting a template override, the assembly lock, and opening a file that is
 * already open. Each test builds its own app and template rows. File and confirmation dialogs are
 * scripted through app.Dialogs, with NextFileName as the path a save returns and Answer as the
 * reply to each prompt, so these must be set before the call that asks.
 */
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Core.Dialogs;
using MILAVEX.CaseDesigner.Data.Context;
using MILAVEX.CaseDesigner.Tests.TestSupport;
using static MILAVEX.CaseDesigner.Tests.TestSupport.TestReflection;

namespace MILAVEX.CaseDesigner.Tests.Core;

[Collection(AppServices.Collection)]
public class DocumentJobTests
{
    [Fact]
    public async Task NewDocumentTakesCaseComponentsFromTemplateAndEvaluatedParameters()
    {
        var app = await AppServices.CreateAsync();
        TestRows.SeedTemplate(app);
        var documents = app.Resolve<IDocumentManagerService>();

        var result = await documents.NewDocumentAsync(1);

        Assert.Equal(LoadDocumentResult.Success, result);
        var components = documents.ActiveDocument!.CaseComponents;
        // The codes and their order are both asserted, and the first component's size and weight
        // must be evaluated numbers.
        Assert.Equal(["PNL-1", "LAT-1"], components.Select(c => c.Code));
        Assert.Equal(new MILAVEX.CaseDesigner.Models.Size(400, 200, 3), components[0].Size);
        Assert.Equal(2, components[0].Weight);
    }

    [Fact]
    public async Task SavedDocumentOpensEqualAndUnreadableFileGivesLoadError()
    {
        var app = await AppServices.CreateAsync();
        TestRows.SeedTemplate(app);
        var documents = app.Resolve<IDocumentManagerService>();
        await documents.NewDocumentAsync(1);
        // A changed Width makes the saved file differ from a fresh template document.
        await documents.SetParameterValueAsync("Width", 500.0);
        app.Dialogs.NextFileName = Path.Combine(app.Folder, "case.cdd");

        Assert.True(documents.SaveActiveDocument());
        // Snapshot taken before closing, to compare with the reopened document.
        var saved = Json(documents.ActiveDocument!);
        Assert.True(documents.CloseActiveDocument());
        var result = await documents.OpenDocumentAsync(app.Dialogs.NextFileName);

        Assert.Equal(LoadDocumentResult.Success, result);
        Assert.Equal(saved, Json(documents.ActiveDocument!));
        File.WriteAllText(Path.Combine(app.Folder, "bad.cdd"), "not a case design");
        // A file that is not a case design gives Failed rather than throwing, and the reopened
        // document stays active and unchanged.
        Assert.Equal(LoadDocumentResult.Failed, await documents.OpenDocumentAsync(Path.Combine(app.Folder, "bad.cdd")));
        Assert.Equal(saved, Json(documents.ActiveDocument!));
    }

    [Fact]
    public async Task TemplateDefaultOverrideIsStoredForNewDocumentsAndRevertRemovesIt()
    {
        var app = await AppServices.CreateAsync();
        TestRows.SeedTemplate(app);
        var documents = app.Resolve<IDocumentManagerService>();
        await documents.NewDocumentAsync(1);
        await documents.SetParameterValueAsync("Width", 500.0);

        Assert.True(await documents.SaveAsNewTemplateAsync());
        // The override is stored under template id 1 in the user data.
        Assert.Equal([1], app.Resolve<UserDataModel>().TemplateOverrides.Select(x => x.TemplateId));
        app.Dialogs.Answer = MessageDialogResult.No; // unsaved changes are dropped
        Assert.Equal(LoadDocumentResult.Success, await documents.NewDocumentAsync(1));
        // A new document from template 1 now starts from the override's Width of 500.
        Assert.Equal(500, documents.ActiveDocument!.CaseComponents[0].Size.X);

        // Yes answers the prompt the revert raises; No then drops the current document's unsaved
        // changes for the next new document.
        app.Dialogs.Answer = MessageDialogResult.Yes;
        Assert.True(await documents.RevertToDefaultTemplate());
        app.Dialogs.Answer = MessageDialogResult.No;
        Assert.Empty(app.Resolve<UserDataModel>().TemplateOverrides);
        Assert.Equal(LoadDocumentResult.Success, await documents.NewDocumentAsync(1));
        // With the override gone, a new document falls back to the template's 400.
        Assert.Equal(400, documents.ActiveDocument!.CaseComponents[0].Size.X);
    }

    [Fact]
    public async Task DocumentStartedFromAnOverrideLeavesTheOverridesComponentsAlone()
    {
        var app = await AppServices.CreateAsync();
        TestRows.SeedTemplate(app);
        var documents = app.Resolve<IDocumentManagerService>();
        await documents.NewDocumentAsync(1);
        Assert.True(await documents.SaveAsNewTemplateAsync());
        var templates = app.Resolve<ITemplateDataService>();
        var templateOverride = (await templates.GetTemplateOverrideAsync(1))!;

        // DocumentWrapper is internal: its factory as NewDocumentAsync calls it for a template with an override.
        var createAsNew = typeof(IDocument).Assembly.GetType("MILAVEX.CaseDesigner.Core.DocumentWrapper")!.GetMethod("CreateDocumentAsNew")!;
        var document = (IDocument)createAsNew.Invoke(null, [(await templates.GetAsync(1))!, templateOverride])!;
        // Clearing the new document's list must leave the override's two components in place, so
        // the factory cannot hand out the override's own list.
        document.CaseComponents.Clear();

        Assert.Equal(2, templateOverride.CaseDesignerFile.Document.CaseComponents.Count);
    }

    [Fact]
    public async Task CancelledAssemblyWaitDoesNotReleaseTheAssemblyLock()
    {
        var app = await AppServices.CreateAsync();
        TestRows.SeedTemplate(app);
        var documents = app.Resolve<IDocumentManagerService>();
        await documents.NewDocumentAsync(1);
        // TestReflection's Member reads the private field by name.
        var assemblyLock = Member<SemaphoreSlim>(documents, "_assemblySemaphore");

        await assemblyLock.WaitAsync();           // an assembly is running
        var waiting = documents.ForceAssemble();  // queued behind it
        var latest = documents.ForceAssemble();   // cancels the queued one
        await waiting;
        assemblyLock.Release();                   // the running assembly ends
        await latest;

        // The test's own acquire is released once and the cancelled waiter never acquired, so the
        // count must be back at 1; a release by the cancelled call would leave it at 2.
        Assert.Equal(1, assemblyLock.CurrentCount);
    }

    [Fact]
    public async Task OpenedDocumentTakesTheFilesWriteTimeAndReopeningItOnlyActivatesIt()
    {
        var app = await AppServices.CreateAsync();
        TestRows.SeedTemplate(app);
        var documents = app.Resolve<IDocumentManagerService>();
        await documents.NewDocumentAsync(1);
        var file = Path.Combine(app.Folder, "case.cdd");
        app.Dialogs.NextFileName = file;
        Assert.True(documents.SaveActiveDocument());
        Assert.True(documents.CloseActiveDocument());
        var saved = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        File.SetLastWriteTimeUtc(file, saved);
        // Access time is set later than the write time, so the document's time matches only if it
        // is taken from the write time.
        File.SetLastAccessTimeUtc(file, DateTime.UtcNow); // read after it was saved

        Assert.Equal(LoadDocumentResult.Success, await documents.OpenDocumentAsync(file));
        Assert.Equal(saved, Member<DateTime>(documents.ActiveDocument!, "LastSavedTimeUtc"));
        // A second open of the same path reports DocumentAlreadyOpen.
        Assert.Equal(LoadDocumentResult.DocumentAlreadyOpen, await documents.OpenDocumentAsync(file));
    }

    /// <summary>
    /// Serialises only name, components, parameters and template id with Newtonsoft.Json, so two
    /// documents compare equal by value through their JSON text.
    /// </summary>
    private static string Json(IDocument document) =>
        Newtonsoft.Json.JsonConvert.SerializeObject(new { document.Name, document.CaseComponents, document.Parameters, document.TemplateId });
}
