/*
 * Holds the current license and admin flag for the application, updating each from outside
 * notifications. The license comes from the licensing service's result-changed event, and the
 * admin flag comes from ChangeAdminStateEvent published through the event aggregator. IsAdmin
 * raises property change through BindableBase so bound views refresh, but License raises no change
 * notification.
 */
using Prism.Events;
using Prism.Mvvm;
using MILAVEX.CaseDesigner.Common.Licensing;

namespace MILAVEX.CaseDesigner.Core;

public class ApplicationContextService : BindableBase, IApplicationContextService
{
    public ApplicationContextService(ILicensingService licensingService, IEventAggregator eventAggregator)
    {
        _licensingService = licensingService;
        _eventAggregator = eventAggregator;

        // License is assigned only in this handler, so it stays null until the first licensing
        // result arrives.
        _licensingService.LicensingActionResultChanged += LicensingServiceOnLicensingActionResultChanged;

        ConfigurAdminStateMonitoring();
    }

    private readonly ILicensingService _licensingService;

    private readonly IEventAggregator _eventAggregator;

    private void LicensingServiceOnLicensingActionResultChanged(object sender, LicenseActionEventArgs e)
    {
        License = e.License;
    }

    private bool _isAdmin;

    private void ConfigurAdminStateMonitoring()
    {
        _eventAggregator.GetEvent<ChangeAdminStateEvent>().Subscribe(
            x =>
            {
                UpdateCurrentUserAdminState(x);
            });
    }

    private void UpdateCurrentUserAdminState(bool x)
    {
        IsAdmin = x;
    }

    public License? License { get; private set; }

    public bool IsAdmin
    {
        get => _isAdmin;
        set => SetProperty(ref _isAdmin, value);
    }
}
