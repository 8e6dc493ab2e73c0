using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core.Dialogs;

public static class DialogsSetup
{
    /// <summary>
    /// System file dialogs, message boxes and the timed popups, which show their dialog content in
    /// DialogWindowHost.
    /// </summary>
    public static IContainerRegistry UseDialogs(this IContainerRegistry registry)
    {
        registry.RegisterSingleton<ISystemDialogService, SystemDialogService>();
        registry.RegisterSingleton<IMessageDialogService, MessageDialogService>();
        registry.RegisterSingleton<IPopupDialogService, PopupDialogService>();
        return registry.RegisterDialogViews();
    }

    // The WPF window and view types load only where WPF runs, so they are named apart from the services.
    private static IContainerRegistry RegisterDialogViews(this IContainerRegistry registry) =>
        registry.Register<IPopupDialogWindow, DialogWindowHost>()
            .RegisterDialogWindow<DialogWindowHost>()
            .RegisterDialog<MessagePopup, MessagePopupViewModel>();
}
