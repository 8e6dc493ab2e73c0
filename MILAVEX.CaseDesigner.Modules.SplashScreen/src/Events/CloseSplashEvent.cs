using Prism.Events;

namespace  MILAVEX.CaseDesigner.Modules.SplashScreen.Events;

/// <summary>
/// A class defining the CloseSplashEvent, which closes the splash screen.
/// </summary>
public class CloseSplashEvent : PubSubEvent<CloseSplashEvent>
{

}
