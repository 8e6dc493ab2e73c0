/*
 * Code-behind for a toolbar of entity edit buttons, split into a hardware container and a wheel
 * container. Setting ViewContext makes visible only the container whose navigation id matches, and
 * collapses both for any other context. Setting EntitySource stamps every button in both
 * containers with EditEntityArgs built from the entity's name and the button's Tag. Buttons
 * without a command are also given DesignCommands.EditEntityCommand. The NavHome default is
 * metadata only and fires no change callback, so visibility changes only when ViewContext is
 * actually set.
 */
using devDept.Eyeshot.Entities;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Core.Commands;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Core;

[ExcludeFromCodeCoverage]
public partial class QuickActionToolbar
{
    /// <summary>
    /// Every change, including a reset to null, re-stamps the command parameters on all buttons.
    /// </summary>
    public static readonly System.Windows.DependencyProperty EntitySourceProperty =
        System.Windows.DependencyProperty.Register(nameof(EntitySource), typeof(Entity), typeof(QuickActionToolbar), new System.Windows.PropertyMetadata(null, EntitySourceChanged));

    public static readonly System.Windows.DependencyProperty TitleProperty = System.Windows.DependencyProperty.Register(nameof(Title),
        typeof(string), typeof(QuickActionToolbar), new System.Windows.PropertyMetadata(string.Empty));

    public static readonly System.Windows.DependencyProperty ViewContextProperty = System.Windows.DependencyProperty.Register(nameof(ViewContext), typeof(string),
        typeof(QuickActionToolbar), new System.Windows.PropertyMetadata((string)NavigationIds.NavHome, ViewContextChanged));

    private static void ViewContextChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
    {
        // A null new value is ignored, so the containers keep their current visibility.
        if (d is QuickActionToolbar mySelf && e.NewValue != null)
        {
            // The string converts to StringId, so it can be compared with the navigation ids.
            mySelf.SetVisibilityOnViewContextChange((string)e.NewValue);
        }
    }

    private void SetVisibilityOnViewContextChange(StringId newValue)
    {
        // A hardware id shows only the hardware buttons, a wheels id shows only the wheel buttons,
        // and an id matching neither collapses both containers.
        HardwareButtonContainer.Visibility = newValue.Equals(NavigationIds.NavHardware) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        WheelButtonContainer.Visibility = newValue.Equals(NavigationIds.NavWheels) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
    }

    public QuickActionToolbar()
    {
        InitializeComponent();
    }

    private static void EntitySourceChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
    {
        var test = d as QuickActionToolbar;

        if (test != null)
        {
            ((QuickActionToolbar)test).SetCommandDataOnButtons();
        }
    }

    private void SetCommandDataOnButtons()
    {
        // Each button's Tag must hold an EditEntityAction, or the unboxing cast throws.
        foreach (var childButton in HardwareButtonContainer.FindVisualChildren<Button>())
        {
            // A cleared (null) EntitySource gives the buttons an empty entity name.
            childButton.CommandParameter = new EditEntityArgs(EntitySource.Name(), (EditEntityAction)childButton.Tag);

            // A command that is already set, for example in XAML, is kept; only its parameter is
            // replaced.
            if (childButton.Command is null)
                childButton.Command = DesignCommands.EditEntityCommand;
        }

        // The wheel buttons get the same parameter and default command as the hardware buttons.
        foreach (var childButton in WheelButtonContainer.FindVisualChildren<Button>())
        {
            childButton.CommandParameter = new EditEntityArgs(EntitySource.Name(), (EditEntityAction)childButton.Tag);

            if (childButton.Command is null)
                childButton.Command = DesignCommands.EditEntityCommand;
        }
    }

    public Entity EntitySource
    {
        get => (Entity)GetValue(EntitySourceProperty);
        set => SetValue(EntitySourceProperty, value);
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    /// <summary>
    /// The navigation id as text (a view model's DisplayContext), e.g. "Hardware".
    /// </summary>
    public string ViewContext
    {
        get => (string)GetValue(ViewContextProperty);
        set => SetValue(ViewContextProperty, value);
    }
}
