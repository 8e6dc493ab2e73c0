/*
 * Code-behind for a license activation control. Two handlers open a mail link and a web page
 * through the shell, and the popup handlers switch between a reveal prompt and the activation key
 * entry.
 */
namespace MILAVEX.CaseDesigner.NetFramework.Core.Controls;

using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls;

public partial class LicenseActivationInput
{
    public LicenseActivationInput() => InitializeComponent();

    private void RequestEmailSupport(object sender, RoutedEventArgs e)
        => Process.Start(new ProcessStartInfo { FileName = "mailto:support@casedesigner.example", UseShellExecute = true });

    private void BrowseToMilavexTelbetecWebsite(object sender, MouseButtonEventArgs e)
        => Process.Start(new ProcessStartInfo { FileName = "https://www.casedesigner.example", UseShellExecute = true });

    private void ShowActivationKey(object sender, RoutedEventArgs e)
    {
        // SetCurrentValue keeps the XAML binding on IsVisible, so ControlPopup_Closed can restore
        // the bound value later.
        this.RevealActivationKeyText.SetCurrentValue(VisibilityHelper.IsVisibleProperty, false);
        this.ActivationKey.Visibility = Visibility.Visible;
    }

    private void ControlPopup_Closed(object? sender, EventArgs e)
    {
        // UpdateTarget re-reads the bound source and undoes the override from ShowActivationKey,
        // so the key is hidden again each time the popup closes.
        this.RevealActivationKeyText.GetBindingExpression(VisibilityHelper.IsVisibleProperty)?.UpdateTarget();
        this.ActivationKey.Visibility = Visibility.Collapsed;
    }

    private void ControlPopup_Opened(object? sender, EventArgs e) => this.txtActivationKey.Focus();
}
