namespace MILAVEX.CaseDesigner.Modules.SplashScreen.Interfaces;

/// <summary>
/// Interface for the shell that is loaded on the main thread. 
/// </summary>
/// <remarks>
/// The shell is loaded and resolved on the main thread, so it can handle being launched alone
/// (or with the splashscreen) if the other modules are not present.
/// </remarks>
public interface IShell
{
    /// <summary>
    /// Show the the form that implements the interface
    /// </summary>
    void Show();
}
