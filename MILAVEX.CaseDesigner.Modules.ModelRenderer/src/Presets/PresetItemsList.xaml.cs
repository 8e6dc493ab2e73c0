/*
 * User control that lists presets and forwards its action-button clicks to the preset view model
 * of its DataContext. When the DataContext changes, it requires an IPresetAware object, takes that
 * object's PresetViewModel and points ItemSource at its PresetItems. A null context clears both.
 * Each button event's edit-label action type is translated to a PresetAction and passed on with a
 * PresetItem built from the event's text and key.
 */
using System;
using System.Collections.Generic;
using MILAVEX.CaseDesigner.Core;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Presets;

/// <summary>
/// Interaction logic for PresetItemsList.xaml
/// </summary>
public partial class PresetItemsList : UserControl
{
    /// <summary>
    /// Two-way by default, so a binding on IsExpanded writes the expanded state back to its source
    /// without an explicit Mode.
    /// </summary>
    public static readonly DependencyProperty IsExpandedProperty =
        DependencyProperty.Register("IsExpanded", typeof(bool), typeof(PresetItemsList), 
            new FrameworkPropertyMetadata((bool) false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    private IPresetViewModel? _presetViewModel;

    public static readonly DependencyProperty DisplayDropShadowProperty = 
        DependencyProperty.Register(nameof(DisplayDropShadow), typeof(bool), typeof(PresetItemsList), new PropertyMetadata(false, DisplayDropShadowChanged));
    /// <summary>
    /// Runs only when the value changes, so the constructor applies the initial value itself; the
    /// default of false never triggers this callback.
    /// </summary>
    private static void DisplayDropShadowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is PresetItemsList presetItemsList)
        {
            presetItemsList.ShowDropShadow((bool)e.NewValue);
        }
    }

    public static readonly DependencyProperty ItemSourceProperty = 
        DependencyProperty.Register(nameof(ItemSource), typeof(ObservableCollection<PresetItem>), typeof(PresetItemsList), new PropertyMetadata(null));

    public PresetItemsList()
    {
        InitializeComponent();

        DataContextChanged += OnDataContextChanged;
        ShowDropShadow(DisplayDropShadow);
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is null)
        {
            ItemSource = null;
            _presetViewModel = null;
            return;
        }

        // A non-null context of any other type throws, so this control can only sit under an
        // IPresetAware view model.
        if (e.NewValue is not IPresetAware aware)
        {
            throw new InvalidCastException("The DataContext of PresetItemsList must implement IPresetAware interface.");
        }

        _presetViewModel = aware.PresetViewModel;
        ItemSource = _presetViewModel.PresetItems;
    }

    public bool IsExpanded
    {
        get { return (bool) GetValue(IsExpandedProperty); }
        set { SetValue(IsExpandedProperty, value); }
    }

    public IList<PresetItem>? ItemSource
    {
        get => (IList<PresetItem>?) GetValue(ItemSourceProperty);
        set => SetValue(ItemSourceProperty, value);
    }

    public bool DisplayDropShadow
    {
        get => (bool) GetValue(DisplayDropShadowProperty);
        set => SetValue(DisplayDropShadowProperty, value);
    }

    private void ShowDropShadow(bool show)
    {
        // Returns without effect while the named drop-shadow element is null.
        if (PART_PresetDropShadow is null)
        {
            return;
        }

        PART_PresetDropShadow.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
    }
    
    private void PresetItemsList_OnActionButtonClick(object sender, EditLabelActionEventArgs e)
    {
        if (_presetViewModel is null)
        {
            return;
        }

        PresetAction presetAction = e.Action switch
        {
            EditLabelActionEventArgs.EditLabelActionType.Apply => PresetAction.Apply,
            EditLabelActionEventArgs.EditLabelActionType.Remove => PresetAction.Remove,
            EditLabelActionEventArgs.EditLabelActionType.Add => PresetAction.Add,
            EditLabelActionEventArgs.EditLabelActionType.Rename => PresetAction.Rename,
            EditLabelActionEventArgs.EditLabelActionType.Update => PresetAction.Update,
            _ => throw new ArgumentOutOfRangeException($"e.Action value {e.Action} is not supported.")
        };

        // A null key becomes id 0, which DefaultPresetViewModel treats as a new preset on save.
        // The returned task is not awaited, so this handler returns before the action completes.
        _presetViewModel.OnPresetAction(new PresetItem((e.TextValue), (int)(e.Key ?? 0)), presetAction);
    }
}
