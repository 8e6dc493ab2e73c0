using System.Windows.Threading;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Modules.SplashScreen.Events;
using MILAVEX.CaseDesigner.Modules.SplashScreen.Interfaces;
using MILAVEX.CaseDesigner.Modules.SplashScreen.Views;

namespace MILAVEX.CaseDesigner.Modules.SplashScreen;

/// <summary>
/// Class defining the SplashScreen Module
/// </summary>
public class SplashScreenModule : IModule
{
    /// <summary>
    /// Static so the static helpers can reach them; they stay null until Prism constructs this
    /// module, and the helpers throw or fail before that.
    /// </summary>
    private static IEventAggregator? _eventAggregator;
    private static IShell? _shell;

    /// <summary>
    /// This constructor is injected by Unity with a (singleton) EventAggregator and the Shell
    /// that was registered in the container. 
    /// </summary>
    /// <param name="eventAggregator"></param>
    /// <param name="shell"></param>
    public SplashScreenModule(IEventAggregator eventAggregator, IShell shell)
    {
        _eventAggregator = eventAggregator;
        _shell = shell;
    }

    /// <summary>
    /// Closes the splash screen if it is showing.
    /// </summary>
    public static void CloseSplashScreen()
    {
        if (_shell == null || _eventAggregator == null)
        {
            throw new InvalidOperationException("Splash screen has not been initialized yet.");
        }
        // Queued on the calling thread's dispatcher, so the shell is shown on the thread that owns
        // it and only once that dispatcher runs.
        Dispatcher.CurrentDispatcher.BeginInvoke(
                                       new Action(() =>
                                       {
                                           _shell.Show();
                                           // Published before the close event so "Done" reaches
                                           // the status list while the splash window is still
                                           // open.
                                           _eventAggregator.GetEvent<UpdateLoadStatusMessageEvent>().Publish(UpdateLoadStatusMessageEvent.Create("Done"));
                                           // The splash view handles this on its own thread; the
                                           // subscriber marshals the close onto the splash
                                           // dispatcher.
                                           _eventAggregator.GetEvent<CloseSplashEvent>().Publish(new());
                                       })
                                      );
    }

    /// <summary>
    /// Update the message showing during the splash 
    /// </summary>
    /// <param name="msg">The message to show</param>
    public static void UpdateLoadStatusMessage(string msg)
    {
        // Throws if called before the module is constructed, because the aggregator is still null.
        _eventAggregator!.GetEvent<UpdateLoadStatusMessageEvent>().Publish(UpdateLoadStatusMessageEvent.Create(msg));
    }

    /// <summary>
    /// Show the splash form in a separate UI thread.
    /// </summary>
    /// <param name="container">Container to resolve the splash view model from</param>
    private void ShowSplash(IContainerExtension container)
    {
        // Create the dispatcher for the splash screen
        Dispatcher.CurrentDispatcher.BeginInvoke(
        new Action(() =>
        {
            // wire up this application to announce closing regardless of where it is
            // called from
            SplashView splash = container.Resolve<SplashView>();
            // Keep-alive true keeps a strong reference, so the handler survives even though
            // nothing else holds the splash window.
            _eventAggregator!.GetEvent<CloseSplashEvent>().Subscribe((_) =>
                 splash!.Dispatcher.BeginInvoke(new Action(splash.Close)), ThreadOption.PublisherThread, true);
            // Show only queues the window; it appears once Dispatcher.Run below starts pumping
            // this thread.
            splash!.Show();
        }
        ));
        // Blocks the splash thread in its own message loop until the window's Closed handler calls
        // InvokeShutdown.
        Dispatcher.Run();
    }

    /// <summary>
    /// Call for initializing a module. Can be used to wait for the other modules to load and to show the
    /// splash screen.
    /// </summary>
    /// <param name="containerProvider">The container to resolve the splash view model from</param>
    public void OnInitialized(IContainerProvider containerProvider)
    {
        var container = containerProvider.Resolve<IContainerExtension>();
        // A separate STA thread gives the splash its own dispatcher, so it keeps repainting while
        // the main thread loads the remaining modules.
        var splashThread = new Thread(new ThreadStart(() => ShowSplash(container)))
        {
            // As a background thread it cannot keep the process alive if the main window exits
            // first.
            Name = "Splash Thread",
            IsBackground = true
        };
        // WPF windows require an STA thread, and this must be set before Start.
        splashThread.SetApartmentState(ApartmentState.STA);
        splashThread.Start();
    }

    /// <summary>
    /// Prism will call this method to register any types this module needs that may not 
    /// have been registered yet.
    /// </summary>
    /// <param name="containerRegistry">The container registry to register this module with.</param>
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // register the view model
        containerRegistry.Register<ViewModels.SplashViewModel>();
        // register the view
        containerRegistry.Register<SplashView>();
    }
}
