/*
 * Code-behind for a WPF popup that puts edit commands on tagged buttons in four button containers,
 * then waits for the view model's display items to finish loading. If nothing can be selected and
 * no button is enabled, it closes itself with an Ignore result. Otherwise it shows only the
 * container that matches the current view context. While the pointer is over a mirror, center or
 * flip button, the view model shows a preview of that action, and leaving the button hides it.
 */
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Menu;

using Prism.Services.Dialogs;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Core.Dialogs
{
	/// <summary>
	/// Interaction logic for HardwareSelectionPopup.xaml
	/// </summary>
	public partial class HardwareSelectionPopup : UserControl
	{
		/// <summary>
		/// Read once in the constructor, so the XAML must already have set a
		/// HardwareSelectionPopupViewModel as DataContext; any other type makes the cast throw.
		/// </summary>
		private readonly HardwareSelectionPopupViewModel _dataContext;
		public HardwareSelectionPopup()
		{
			InitializeComponent();
			_dataContext = (HardwareSelectionPopupViewModel)DataContext;

			// The button work waits for Loaded so that the visual tree exists and
			// FindVisualChildren can reach the buttons.
			this.Loaded += HardwareSelectionPopup_Loaded;
		}

		private async void HardwareSelectionPopup_Loaded(object sender, RoutedEventArgs e)
		{
			// Commands go on first so that each commanded button's IsEnabled follows its command's
			// CanExecute before AnyButtonEnabled reads it.
			SetCommandDataOnButtons();
			// The replacement items may still be loading; WhenAny waits without rethrowing a failed load.
			await System.Threading.Tasks.Task.WhenAny(_dataContext.DisplayItemsLoading);

			//if no buttons available when the dialog is first openned close the dialog
			if (!_dataContext.SelectionPossible && !AnyButtonEnabled())
			{
				_dataContext.CloseDialog(ButtonResult.Ignore);
				return;
			}

			// Runs only when the popup stays open.
			SetVisibilityOnViewContextChange();
		}

		/// <summary>
		/// Data attached to display item is an extended option
		/// </summary>
		private void DisplayItem_Click(object sender, DisplayItemClickEventArgs e)
		{
			//needed when using textblock inside the display item
			if (e.OriginalSource is MILAVEX.CaseDesigner.Core.Menu.Controls.DisplayItem)
			{
				// The clicked item's option supplies the component id passed to OkCommand.
				_dataContext.OkCommand.Execute(e.ExtendedLookupOption.ComponentId);
			}
		}

		private void SetVisibilityOnViewContextChange()
		{
			StringId currentViewContext = _dataContext.CurrentViewContext;
			// At most one container is visible; a context matching none of the four ids collapses
			// them all.
			HardwareButtonContainer.Visibility = currentViewContext.Equals(NavigationIds.NavHardware) ? Visibility.Visible : Visibility.Collapsed;
			WheelButtonContainer.Visibility = currentViewContext.Equals(NavigationIds.NavWheels) ? Visibility.Visible : Visibility.Collapsed;
			PaddingButtonContainer.Visibility = currentViewContext.Equals(NavigationIds.NavPadding) ? Visibility.Visible : Visibility.Collapsed;
			MaterialsButtonContainer.Visibility = currentViewContext.Equals(NavigationIds.NavMaterials) ? Visibility.Visible : Visibility.Collapsed;
		}

		private void SetCommandDataOnButtons()
		{
			AttachButtonCommandsFor(HardwareButtonContainer, _dataContext.MirrorOptions);
			AttachButtonCommandsFor(WheelButtonContainer);
			AttachButtonCommandsFor(MaterialsButtonContainer);
			AttachButtonCommandsFor(PaddingButtonContainer);
		}

		/// <summary>
		/// assumes that any button that wants to change mirroring or plane setting will have its commandParameter set in the item resource in the xaml for the container fames element
		/// </summary>
		/// <param name="buttonContainer"></param>
		private void AttachButtonCommandsFor(DependencyObject buttonContainer, System.Collections.Generic.List<MirrorOption>? mirrorOptions = null)
		{
			foreach (Button button in buttonContainer.FindVisualChildren<Button>())
			{
				if (button.Tag != null)
				{
					// Every tagged button must hold an EditEntityAction, or this cast throws.
					EditEntityAction action = (EditEntityAction)button.Tag;

					// Actions are sorted by name; a mirror action with no matching option from the
					// view model gets its button collapsed rather than offered.
					if (action.ToString().Contains("Mirror"))
					{
						MirrorOption mirrorOption = (MirrorOption)_dataContext.GetMirrorOption(action);
						if (mirrorOption != null)
						{
							button.CommandParameter = new EditEntityArgs(_dataContext.EntityId, (EditEntityAction)button.Tag, mirrorOption);
							// ??= keeps any command already set in XAML.
							button.Command ??= Commands.DesignCommands.EditEntityCommand;
						}
						else
						{
							button.Visibility = Visibility.Collapsed;
						}
					}
					else
					{
						button.CommandParameter = new EditEntityArgs(_dataContext.EntityId, (EditEntityAction)button.Tag, null);
						button.Command ??= Commands.DesignCommands.EditEntityCommand;
					}

				}
			}
		}

		private bool AnyButtonEnabled()
		{
			return (HardwareButtonContainer.FindVisualChildren<Button>().Any(x => x.IsEnabled)
					|| WheelButtonContainer.FindVisualChildren<Button>().Any(x => x.IsEnabled)
					|| MaterialsButtonContainer.FindVisualChildren<Button>().Any(x => x.IsEnabled)
					|| PaddingButtonContainer.FindVisualChildren<Button>().Any(x => x.IsEnabled));
		}
		/// <summary>
		/// close with an ignore result
		/// </summary>
		private void CloseDialog(object sender, RoutedEventArgs e)
		{
			_dataContext.CloseDialog(ButtonResult.Ignore);
		}

		private void Button_MouseEnter(object sender, MouseEventArgs e)
		{
			if (sender is Button switchButton)
			{
				// The checks below are not exclusive, so an action whose name contains
				// "FlipMirrorResult" also contains "Mirror" and triggers both ShowMirrorResult and
				// ShowRotateResult.
				EditEntityAction action = (EditEntityAction)switchButton.Tag;
				if (action.ToString().Contains("Mirror"))
				{
					_dataContext.ShowMirrorResult(action);
				}

				if (action.ToString().Contains("Center"))
				{
					_dataContext.ShowCenterResult(action);
				}

				if (action.ToString().Contains("FlipMirrorResult"))
				{
					_dataContext.ShowRotateResult(action);
				}

			}


		}

		private void Button_MouseLeave(object sender, MouseEventArgs e)
		{
			if (sender is Button switchButton)
			{
				EditEntityAction action = (EditEntityAction)switchButton.Tag;
				// One HideMirrorResult call clears every preview kind shown on enter.
				if (action.ToString().Contains("Mirror") || action.ToString().Contains("Center") || action.ToString().Contains("FlipMirrorResult"))
				{
					_dataContext.HideMirrorResult();
				}
			}
		}
	}
}
