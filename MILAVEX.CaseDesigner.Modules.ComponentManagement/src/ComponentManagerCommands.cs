using Prism.Commands;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement;

/// <summary>
/// It's recommended to use CompositeCommands through out the application because they allow
/// for modularity in registering commands.  If you use regular commands the IoC will resolve new objects
/// every time and you won't get a hook into those commands.  TL:DR Use composite commands, it helps with dependancies 
/// and module decoulping
/// </summary>
public static class ComponentManagerCommands
{
   /// <summary>
   /// Each command is a single static instance, so view models register handlers on the same object
   /// and a module never resolves its own copy.
   /// </summary>
   public static CompositeCommand NewComponentCommand { get; } = new CompositeCommand();
   public static CompositeCommand CopyToNewComponentCommand { get; } = new CompositeCommand();
   public static CompositeCommand SaveComponentCommand { get; } = new CompositeCommand();
   public static CompositeCommand SaveComponentToApiCommand { get; } = new CompositeCommand();
   public static CompositeCommand RemoveComponentCommand { get; } = new CompositeCommand();
   public static CompositeCommand ImportAsset3DCommand { get; } = new CompositeCommand();
   public static CompositeCommand ExportAsset3DCommand { get; } = new CompositeCommand();
   public static CompositeCommand Asset3DLoadedCommand { get; } = new CompositeCommand();
   public static CompositeCommand DeleteAsset3DCommand { get; } = new CompositeCommand();
   public static CompositeCommand ToggleViewPortViewMode { get; } = new CompositeCommand();
   public static CompositeCommand ToggleDimensionsVisibility { get; } = new CompositeCommand();
   public static CompositeCommand ExportToExcelCommand { get; } = new CompositeCommand();
   public static CompositeCommand ImportFromExcelCommand { get; } = new CompositeCommand();
}

/// <summary>
/// Carries the id of the component to load; instances come only from Create because the constructor
/// is private.
/// </summary>
public class LoadComponentCommandEventArgs
{
   public string ComponentId { get; }

   private LoadComponentCommandEventArgs(string componentId)
   {
      ComponentId = componentId;
   }

   public static LoadComponentCommandEventArgs Create(string componentId)
   {
      return new LoadComponentCommandEventArgs(componentId);
   }
}
