using MahApps.Metro.Controls;
using MILAVEX.CaseDesigner.Common;
using MILAVEX.CaseDesigner.Core.Units;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace MILAVEX.CaseDesigner.Core.Controls
{
	/// <summary>
	/// Base for input controls with a header. The template must contain PART_MetroHeader;
	/// PART_RevertToDefaultButton is optional.
	/// </summary>
	[TemplatePart(Name = "PART_MetroHeader", Type = typeof(MetroHeader))]
	public abstract class HeaderedInputControlBase : UserControl
	{

		#region Common Dependency Properties

		/// <summary>
		///		Determines whether or not small unit abbreviations are shown above the control.
		///	<see cref="ShowUnitAbbreviations"/>
		/// </summary>
		[Category("Units")]
		public static readonly DependencyProperty ShowUnitAbbreviationsProperty =
			DependencyProperty.Register(nameof(ShowUnitAbbreviations),
				typeof(bool),
				typeof(HeaderedInputControlBase),
				new PropertyMetadata(true));

		/// <summary>
		///		Determines a single string that will be appended as a suffix to the value of the control.
		///	 <see cref="Suffix"/>
		/// </summary>
		[Category("Common")]
		public static readonly DependencyProperty SuffixProperty =
			DependencyProperty.Register(nameof(Suffix),
				typeof(string),
				typeof(HeaderedInputControlBase),
				new PropertyMetadata());

		/// <summary>
		///		Describes a group of <see cref="IUnit"/> from which the <see cref="Unit"/> is selected by <see cref="UnitType"/>.
		///			<see cref="UnitGroup"/>
		///			<seealso cref="UnitProperty"/>
		///			<seealso cref="UnitType"/>
		/// </summary>
		[Category("Units")]
		public static readonly DependencyProperty UnitGroupProperty =
			DependencyProperty.Register(nameof(UnitGroup),
				typeof(IUnitGroup),
				typeof(HeaderedInputControlBase),
				new PropertyMetadata(UnitGroupChanged));

		/// <summary>
		///		Describes a single <see cref="IUnit"/> which the value represents. The <see cref="Suffix"/> is derived from its abbreviation.
		///			<see cref="Unit"/>
		///			<see cref="UnitGroupProperty"/>
		///			<see cref="UnitSystemProperty"/>
		/// </summary>
		[Category("Units")]
		public static readonly DependencyProperty UnitProperty =
			DependencyProperty.Register(nameof(Unit),
				typeof(IUnit),
				typeof(HeaderedInputControlBase),
				new PropertyMetadata(UnitChanged));

		/// <summary>
		///		The unit system used to determine which units should be shown. 
		///			<see cref="UnitSystem"/>	
		///			<seealso cref="UnitProperty"/>
		/// </summary>
		[Category("Units")]
		public static readonly DependencyProperty UnitSystemProperty =
			DependencyProperty.Register(nameof(UnitSystem),
				typeof(UnitSystem),
				typeof(HeaderedInputControlBase),
				new PropertyMetadata(UnitSystem.Metric, UnitSystemChanged));

		/// <summary>
		///		Determines a relative unit that will be used to select a unit within <see cref="UnitGroup"/>. 
		///		<see cref="UnitType"/>
		///		<seealso cref="RelativeUnitType"/>
		///		<seealso cref="UnitGroupProperty"/>
		/// </summary>
		[Category("Units")]
		public static readonly DependencyProperty UnitTypeProperty =
			DependencyProperty.Register(nameof(UnitType),
				typeof(RelativeUnitType),
				typeof(HeaderedInputControlBase),
				new PropertyMetadata(RelativeUnitType.Single, UnitTypeChanged));

		#endregion

		/// <summary>
		///		See <see cref="MetroTextBox.Watermark"/>
		/// </summary>
		public static readonly DependencyProperty WatermarkProperty =
			DependencyProperty.Register(nameof(Watermark),
				typeof(string),
				typeof(HeaderedInputControlBase),
				new PropertyMetadata());

		/// <summary>
		///		Determines the title displayed on the <see cref="MetroHeader"/> component child of the control
		///	 <see cref="Title"/>
		/// </summary>
		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register(nameof(Title),
				typeof(string),
				typeof(HeaderedInputControlBase),
				new PropertyMetadata("Title", TitleIconRelatedPropertyChanged));

		/// <summary>
		///		Determines the icon displayed on the <see cref="MetroHeader"/> component child of the control.
		///		<see cref="TitleIconProperty"/>
		/// </summary>
		public static readonly DependencyProperty IconNameProperty =
			DependencyProperty.Register(nameof(IconName),
				typeof(string),
				typeof(HeaderedInputControlBase),
				new PropertyMetadata(null, TitleIconRelatedPropertyChanged));

		/// <summary>
		///		Determines the value of the control. Typically bound two-way and does not have a default value.
		///		<see cref="Value"/>
		///		<see cref="DefaultValue"/>
		///		<see cref="OnValueChanged(object)"/>
		/// </summary>
		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.Register(nameof(Value), typeof(object),
				typeof(HeaderedInputControlBase), new FrameworkPropertyMetadata()
				{
					BindsTwoWayByDefault = true,
					DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
					PropertyChangedCallback = ValueChanged,
					CoerceValueCallback = CoerceValue,
				});

		/// <summary>
		///		See <see cref="TitleIcon"/> <see cref="IconName"/>.
		///		<see cref="UseTitleIcon"/>
		/// </summary>
		public static readonly DependencyProperty UseTitleIconProperty =
			DependencyProperty.Register(nameof(UseTitleIcon),
				typeof(bool),
				typeof(HeaderedInputControlBase),
				new PropertyMetadata(true, TitleIconRelatedPropertyChanged));

		/// <summary>
		///		See <see cref="DefaultValue"/>
		/// </summary>
		public static readonly DependencyProperty DefaultValueProperty =
			DependencyProperty.Register(nameof(DefaultValue), typeof(object),
				typeof(HeaderedInputControlBase),
				new FrameworkPropertyMetadata(DefaultValueChanged));

		/// <summary>
		///		See <see cref="IsReadonly"/>
		/// </summary>
		public static readonly DependencyProperty IsReadonlyProperty =
			DependencyProperty.Register(nameof(IsReadonly),
				typeof(bool),
				typeof(HeaderedInputControlBase),
				new PropertyMetadata(false));

		/// <summary>
		///		See <see cref="TitleIcon"/>
		/// </summary>
		public static readonly DependencyPropertyKey TitleIconProperty =
			DependencyProperty.RegisterReadOnly(nameof(TitleIcon),
				typeof(DrawingImage),
				typeof(HeaderedInputControlBase),
				new PropertyMetadata(null));

		/// <summary>
		///		See <see cref="IsTitleIconVisible"/>
		/// </summary>
		public static readonly DependencyPropertyKey IsTitleIconVisibleProperty =
			DependencyProperty.RegisterReadOnly(nameof(IsTitleIconVisible),
				typeof(bool),
				typeof(HeaderedInputControlBase),
				new PropertyMetadata(false));

		private DataTemplate _headerTemplate;
		private MetroHeader _metroHeader;
		private Button _revertToDefaultButton;
		private bool _hasDefaultValue = false;

		/// <summary>
		///		See <see cref="ShowUnitAbbreviationsProperty"/> for further information.
		/// </summary>
		public bool ShowUnitAbbreviations
		{
			get => (bool)GetValue(ShowUnitAbbreviationsProperty);
			set => SetValue(ShowUnitAbbreviationsProperty, value);
		}
		/// <summary>
		///		See <see cref="SuffixProperty"/> for further information.
		/// </summary>
		public string? Suffix
		{
			get => (string?)GetValue(SuffixProperty);
			set => SetValue(SuffixProperty, value);
		}
		/// <summary>
		///		See <see cref="UnitProperty"/> for further information.
		/// </summary>
		public IUnit? Unit
		{
			get => (IUnit?)GetValue(UnitProperty);
			set => SetValue(UnitProperty, value);
		}
		/// <summary>
		///		See <see cref="UnitGroupProperty"/> for further information.
		/// </summary>
		public IUnitGroup? UnitGroup
		{
			get => (IUnitGroup?)GetValue(UnitGroupProperty);
			set => SetValue(UnitGroupProperty, value);
		}
		/// <summary>
		///		See <see cref="UnitSystemProperty"/> for further information.
		/// </summary>
		public UnitSystem UnitSystem
		{
			get => (UnitSystem)GetValue(UnitSystemProperty);
			set => SetValue(UnitSystemProperty, value);
		}
		/// <summary>
		///		See <see cref="UnitTypeProperty"/> for further information.
		/// </summary>
		public RelativeUnitType UnitType
		{
			get => (RelativeUnitType)GetValue(UnitTypeProperty);
			set => SetValue(UnitTypeProperty, value);
		}
		/// <summary>
		///		See <see cref="WatermarkProperty"/> for further information.
		/// </summary>
		public string Watermark
		{
			get => (string)GetValue(WatermarkProperty);
			set => SetValue(WatermarkProperty, value);
		}
		/// <summary>
		///		See <see cref="TitleProperty"/> for further information.
		/// </summary>
		public string Title
		{
			get => (string)GetValue(TitleProperty);
			set => SetValue(TitleProperty, value);
		}
		/// <summary>
		///		See <see cref="IconNameProperty"/> for further information.
		/// </summary>
		public string? IconName
		{
			get => (string?)GetValue(IconNameProperty);
			set => SetValue(IconNameProperty, value);
		}
		/// <summary>
		///		See <see cref="ValueProperty"/> for further information.
		/// </summary>
		public object? Value
		{
			get => GetValue(ValueProperty);
			set => SetValue(ValueProperty, value);
		}
		/// <summary>
		///		See <see cref="DefaultValueProperty"/> for further information.
		/// </summary>
		public object? DefaultValue
		{
			get => GetValue(DefaultValueProperty);
			set => SetValue(DefaultValueProperty, value);
		}
		/// <summary>
		///		See <see cref="UseTitleIconProperty"/> for further information.
		/// </summary>
		public bool UseTitleIcon
		{
			get => (bool)GetValue(UseTitleIconProperty);
			set => SetValue(UseTitleIconProperty, value);
		}
		/// <summary>
		///		See <see cref="IsReadonlyProperty"/> for further information.
		/// </summary>
		public bool IsReadonly
		{
			get => (bool)GetValue(IsReadonlyProperty);
			set => SetValue(IsReadonlyProperty, value);
		}
		/// <summary>
		///		See <see cref="IsTitleIconVisibleProperty"/> for further information.
		/// </summary>
		public bool IsTitleIconVisible
		{
			get => (bool)GetValue(IsTitleIconVisibleProperty.DependencyProperty);
			set => SetValue(IsTitleIconVisibleProperty, value);
		}
		/// <summary>
		///		See <see cref="TitleIconProperty"/> for further information.
		/// </summary>
		public DrawingImage? TitleIcon
		{
			get => (DrawingImage?)GetValue(TitleIconProperty.DependencyProperty);
			set => SetValue(TitleIconProperty, value);
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Fails loudly when the header part or the IconHeaderTemplate resource is missing,
			// because the title logic depends on both.
			_metroHeader = (GetTemplateChild("PART_MetroHeader") as MetroHeader ?? throw new InvalidOperationException($"Required MetroHeader component named `PART_MetroHeader` not found in the template of {this}."));
			_headerTemplate = (FindResource("IconHeaderTemplate") as DataTemplate ?? throw new InvalidOperationException($"Required `IconHeaderTemplate` data template resourcs not found on {this}."));

			_revertToDefaultButton = (GetTemplateChild("PART_RevertToDefaultButton") as Button);
			if (_revertToDefaultButton != null)
			{
				// Starts collapsed and is shown only once a default value exists and differs from
				// Value.
				_revertToDefaultButton.Visibility = Visibility.Collapsed;
				_revertToDefaultButton.Click += RevertToDefaultButton_Click;
				// DefaultValue may already be set before the template is applied, so visibility is
				// worked out again here.
				UpdateRevertButtonVisibility();
			}

			// The header only wraps the input, so it must not take keyboard focus or a tab stop
			// for itself.
			_metroHeader.Focusable = false;
			_metroHeader.IsTabStop = false;
			_metroHeader.MouseUp += MetroHeader_MouseUp;

			// Title and icon changes before this point are skipped by the callback, so the header
			// is built once here.
			TryUseIconTitle();
		}

		/// <summary>
		///		When clicked, forces focus on the first child of the metroheader that claims focus during a traversal (<see cref="UIElement.MoveFocus(TraversalRequest)"/> and <see cref="UIElement.Focusable"/> and <see cref="UIElement.IsVisible"/>).
		/// </summary>
		private void MetroHeader_MouseUp(object sender, MouseButtonEventArgs e)
		{
			// Only the header's own content is used; a click that did not come from a MetroHeader
			// does nothing.
			if ((e.Source as MetroHeader)?.Content is UIElement child)
			{
				child.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}
		}

		private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is HeaderedInputControlBase control)
			{
				control.OnValueChanged(e.NewValue);
				// Runs after OnValueChanged so an override sees the new value before the revert
				// button is updated.
				control.UpdateRevertButtonVisibility();
			}
		}

		private static object? CoerceValue(DependencyObject d, object baseValue)
		{
			return d is HeaderedInputControlBase control ? control.OnCoerceValue(baseValue) : baseValue;
		}

		private static void TitleIconRelatedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Before the template is applied there is no header to update; OnApplyTemplate does it
			// later.
			if (d is not HeaderedInputControlBase control || control._metroHeader == null) return;
			control.TryUseIconTitle();
		}

		private static void UnitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not HeaderedInputControlBase control || e.NewValue == e.OldValue) return;
			var newUnit = (IUnit?)e.NewValue;
			// A null unit clears the suffix to an empty string instead of leaving the old
			// abbreviation.
			control.Suffix = newUnit?.GetAbbreviation(control.UnitSystem) ?? string.Empty;
			control.OnUnitsChanged();
		}

		private static void UnitGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not HeaderedInputControlBase control || e.NewValue == e.OldValue) return;
			if (e.NewValue is not IUnitGroup unitGroup) return;
			// A null group is ignored, so Unit keeps its last value.
			control.Unit = unitGroup.GetByRelativeUnitType(control.UnitType);
		}

		private static void UnitSystemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not HeaderedInputControlBase control || e.NewValue == e.OldValue || e.NewValue is not Units.UnitSystem) return;
			// A null unit gives an empty suffix when the unit system changes.
			control.Suffix = control.Unit?.GetAbbreviation(control.UnitSystem) ?? string.Empty;
			control.OnUnitsChanged();
		}

		private static void UnitTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not HeaderedInputControlBase control || e.NewValue == e.OldValue || e.NewValue is not RelativeUnitType unitType) return;
			// A null group is ignored here, as in UnitGroupChanged.
			if (control.UnitGroup is not IUnitGroup unitGroup) return;
			control.Unit = unitGroup.GetByRelativeUnitType(unitType);
		}

		/// <summary>
		/// Chooses between an icon header and a plain text header. The icon resource key is
		/// IconName, or Title with its spaces removed, followed by "DrawingImage". For example,
		/// Title "Wall Height" gives "WallHeightDrawingImage".
		/// </summary>
		private void TryUseIconTitle()
		{
			if (!UseTitleIcon)
			{
				UseTextTitle();
				return;
			}
			// IconName takes priority even when it is empty; Title is used only when IconName is
			// null.
			var iconKey = IconName ?? Title?.Replace(" ", "");

			// Looks only in application-level resources; when nothing is found there, it falls
			// back to the text title.
			TitleIcon = Application.Current.TryFindResource($"{iconKey}DrawingImage") as DrawingImage;
			if (TitleIcon == null)
			{
				UseTextTitle();
				return;
			}
			if (_metroHeader != null)
			{
				// Title is still passed as Header so the icon template can bind to it, for example
				// as a tooltip or label.
				_metroHeader.Header = Title;
				_metroHeader.HeaderTemplate = _headerTemplate;
			}
			IsTitleIconVisible = TitleIcon != null;
		}

		private void UseTextTitle()
		{
			if (_metroHeader != null)
			{
				_metroHeader.HeaderTemplate = null;
				_metroHeader.Header = Title;
			}
			IsTitleIconVisible = false;
		}

		private static void DefaultValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is HeaderedInputControlBase control)
			{
				control.OnDefaultValueChanged(e);
			}
		}

		private void OnDefaultValueChanged(DependencyPropertyChangedEventArgs e)
		{
			// UnsetValue counts as having no default, the same as null, so clearing the binding
			// hides the button.
			_hasDefaultValue = e.NewValue != null && e.NewValue != DependencyProperty.UnsetValue;
			UpdateRevertButtonVisibility();
		}

		private void RevertToDefaultButton_Click(object sender, RoutedEventArgs e)
		{
			// Click handling is skipped when there is no default value, so an existing Value is
			// never replaced by null.
			if (_revertToDefaultButton == null || !_hasDefaultValue)
				return;

			Value = DefaultValue;
		}

		protected void UpdateRevertButtonVisibility()
		{
			if (_revertToDefaultButton != null)
			{
				// Floating-point values count as equal to two decimal places, so 1.004 and 1.0
				// hide the button while 1.01 shows it.
				var showButton = _hasDefaultValue && !SpecializedEqualityCheck(Value, DefaultValue, 2);
				_revertToDefaultButton.Visibility =
					showButton ? Visibility.Visible : Visibility.Collapsed;
				// Hook for derived controls, called every time visibility is recalculated, even
				// when it did not change.
				RevertButtonVisibilityChanged(_revertToDefaultButton, showButton);
			}
		}

		protected virtual void RevertButtonVisibilityChanged(Button sender, bool isVisible)
		{
		}

		/// <summary>
		///		Helper function that can compare many primitives without descending into floating point problems caused by differing precision when coming from an external single source of truth.
		///	<see cref="SpecializedEqualityCheck(object, object, int)"/> vs <see cref="Equals(object, object)"/>
		/// </summary>
		/// <param name="first">
		///		The first object to compare.
		///	<paramref name="first"/>
		/// </param>
		/// <param name="second">
		///		The second object to compare.
		///	<paramref name="second"/>
		/// </param>
		/// <param name="precision">
		///		The number of decimal digits to consider when comparing <see cref="float"/>, <see cref="double"/> and <see cref="decimal"/> types.
		///	<paramref name="precision"/>
		/// </param>
		/// <returns>
		///		<see langword="true"/> if the two objects are equal, <see langword="false"/> otherwise.
		/// </returns>
		private static bool SpecializedEqualityCheck(object first, object second, int precision)
		{
			if (first == null && second == null) return true;
			if (first == null || second == null) return false;

			// For precision 2, factor is 100, so 3.14159 becomes Math.Round(314.159), which is
			// 314. Math.Round uses banker's rounding, so a value exactly halfway rounds to the
			// even neighbour.
			var factor = Math.Pow(10, precision);

			// Both values must have the same boxed type; a double compared with a float or an int
			// falls through to Equals, which returns false.
			if (first is double firstDouble && second is double secondDouble)
				return Math.Round(firstDouble * factor) == Math.Round(secondDouble * factor);

			if (first is decimal firstDecimal && second is decimal secondDecimal)
				return Math.Round(firstDecimal * (decimal)factor) == Math.Round(secondDecimal * (decimal)factor);

			if (first is float firstFloat && second is float secondFloat)
				return Math.Round(firstFloat * factor) == Math.Round(secondFloat * factor);

			if (first is int firstInt && second is int secondInt)
				return firstInt == secondInt;

			if (first is long firstLong && second is long secondLong)
				return firstLong == secondLong;

			return first.Equals(second);
		}
		/// <summary>
		///		Called when the <see cref="ValueProperty"/> property of the control changes.
		/// </summary>
		/// <param name="newValue">
		/// The new value of the <see cref="ValueProperty"/> property.
		/// 	 <paramref name="newValue"/>
		/// </param>
		/// <remarks>
		/// This method can be overridden by derived classes to provide custom behavior when the <see cref="Value"/> property changes.
		/// 	 <seealso cref="ValueProperty"/>
		/// </remarks>
		protected virtual void OnValueChanged(object newValue)
		{
		}

		/// <summary>
		///		Called when the value of the control is about to change.
		/// </summary>
		/// <param name="baseValue">
		/// The proposed new value of the control. This value can be modified by the derived class if necessary.
		/// <paramref name="baseValue"/>
		/// </param>
		/// <returns>
		/// The adjusted value of the control after the coercion by the override.
		/// <see cref="OnCoerceValue(object)"/>
		/// </returns>
		/// <remarks>
		/// This method can be overridden by the derived class to coerce the value of the control before it is set.
		///	 <seealso cref="OnCoerceValue(object)"/>
		/// </remarks>
		protected virtual object? OnCoerceValue(object baseValue)
		{
			return baseValue;
		}

		/// <summary>
		///		Virtual method that is called when the selected units of the control change.
		/// </summary>
		/// <remarks>
		///		Methods that inherit from the control's unit such as unit type or group should override <see cref="OnUnitsChanged"/>, because the unit itself doesn't change even though the underlying unit does.
		///	 <seealso cref="UnitProperty"/>
		/// </remarks>
		protected virtual void OnUnitsChanged() { }
	}
}
