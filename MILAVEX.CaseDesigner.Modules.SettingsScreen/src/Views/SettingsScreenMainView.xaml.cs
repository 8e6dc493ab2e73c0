/*
 * Code-behind for the settings property grid. On construction it installs the shared settings
 * metadata as the DevExpress global default. Its two grid event handlers decide which collection
 * buttons appear and replace a row's display text when the row's type carries a
 * DisplayValueTextAttribute.
 */
using System;
using System.Reflection;
using System.Windows.Controls;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Xpf.PropertyGrid;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Modules.SettingsScreen.Views;

/// <summary>
/// Interaction logic for SettingsScreenMainView.xaml
/// </summary>
public partial class SettingsScreenMainView : UserControl
{
    public SettingsScreenMainView()
    {
        InitializeComponent();
        
        // MetadataLocator.Default is process-wide, so each new view replaces the locator for every
        // DevExpress control that reads metadata afterwards.
        MetadataLocator.Default = SharedSettingsMetaData.Apply();
    }

    private void PropertyGridControl_CollectionButtonsVisibility(object sender, CollectionButtonsVisibilityEventArgs e)
    {
        ArgumentNullException.ThrowIfNull(e, nameof(e));
        // New is always visible, Remove is visible only for items marked deletable, and every
        // other button kind is hidden.
        e.IsVisible = e.ButtonKind switch
        {
            CollectionButtonKind.New => true,
            CollectionButtonKind.Remove => e.Value is IDeletableSettingCollectionItem { IsDeletable: true },
            _ => false
        };
    }

    private void PropertyGridControl_CustomDisplayText(object sender, CustomDisplayTextEventArgs args)
    {
        try
        {
            if(args.Row.Type is null) return;
            
            var displayValueTextAttribute = args.Row.Type.GetCustomAttribute<DisplayValueTextAttribute>();

            var displayText = displayValueTextAttribute?.Text;

            if(displayText is not null)
            {
                args.DisplayText = displayText;
                args.Handled = true;
            }
        }
        catch(Exception)
        {
            return;
        }
    }
}
