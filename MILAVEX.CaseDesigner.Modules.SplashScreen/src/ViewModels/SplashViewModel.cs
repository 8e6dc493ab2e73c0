using System.Collections.ObjectModel;
using System.Windows.Data;
using MILAVEX.CaseDesigner.Core;
using Prism.Events;

namespace MILAVEX.CaseDesigner.Modules.SplashScreen.ViewModels;

/// <summary>
/// View model class for the splash screen
/// </summary>
public class SplashViewModel : ViewModelBase
{
    /// <summary>
    /// Lock object to make sure the ObservableCollection is thread-safe
    /// </summary>
    private readonly object _itemsLock;
    /// <summary>
    /// Name of the module currently loading
    /// </summary>
    private string _currentLoadingModuleName;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="eventAggregator">Engine Event aggregator injected by Unity</param>
    /// <remarks>
    /// SplashViewModel receives the EventAggregator from the container since it will
    /// have already created it. If SplashViewModel creates it again, the object will be re-created.
    /// Since PubSubEvents are associated with the given instance of IEventAggregator, this causes an error
    /// because it will not find the PubSubEvent for the new EventAggregator and it will invoked the default
    /// PubSubEvent instead of the loading message.
    /// </remarks>
    public SplashViewModel(IEventAggregator eventAggregator)
		{
			_itemsLock = new object();

            StatusMessages = new ObservableCollection<string>();

            // Lets the ListBox on the splash thread read a collection that is filled from
            // publisher threads, as long as writers take the same lock.
            BindingOperations.EnableCollectionSynchronization(StatusMessages, _itemsLock);

            // The default ThreadOption.PublisherThread runs this on whichever thread publishes,
            // which is why the add is locked.
            eventAggregator.GetEvent<UpdateLoadStatusMessageEvent>().Subscribe(e =>
            {
                UpdateMessage(e.Message);
            });
    }

    /// <summary>
    /// Observable collection of status messages to be displayed in the splash screen.
    /// </summary>
    public ObservableCollection<string> StatusMessages { get; }


    /// <summary>
    /// Handling the new messages that should be shown in  splash screen
    /// </summary>
    /// <param name="message"></param>
    private void UpdateMessage(string? message)
    {
        // Empty or null messages are dropped, so they never show up as blank list rows.
        if (string.IsNullOrEmpty(message))
        {
            return;
        }
        // Adding under the lock registered above keeps the splash thread from enumerating the list
        // halfway through an add.
        lock (_itemsLock)
        {
            StatusMessages.Add(message);
            CurrentLoadingModuleName = message;
        }
    }

    /// <summary>
    /// Module class that SplashScreen is currently loading.
    /// </summary>
    public string CurrentLoadingModuleName
    {
        get => _currentLoadingModuleName;
        set => SetProperty(ref _currentLoadingModuleName, value);
    }

    /// <summary>
    /// Indicates the version of the app
    /// </summary>
    public string AppVersion => ApplicationConstants.CurrentVersion.ToString();
}
