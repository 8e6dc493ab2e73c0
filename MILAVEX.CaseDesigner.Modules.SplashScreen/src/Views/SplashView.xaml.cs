using System.Windows;
using MILAVEX.CaseDesigner.Modules.SplashScreen.ViewModels;

namespace MILAVEX.CaseDesigner.Modules.SplashScreen.Views;

/// <summary>
/// View class for the SplashView
/// </summary>
public partial class SplashView : Window
{
    /// <summary>
    /// Constructor to initialize the splash screen.
    /// </summary>
    /// <param name="viewModel">viewModel is injected by Unity</param>
    public SplashView(SplashViewModel viewModel)
    {
        // The view model is injected so it shares the container's event aggregator.
        InitializeComponent();
        DataContext = viewModel;
    }
}
