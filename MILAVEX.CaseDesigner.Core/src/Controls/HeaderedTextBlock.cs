using System.Globalization;
using MILAVEX.CaseDesigner.Core.Units;
using System.Windows;
using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Core.Controls;

/// <summary>
/// Represents a text block with a header.
/// </summary>
public partial class HeaderedTextBlock : HeaderedInputControlBase
{
    /// <summary>
    /// Defines the Text Alignment property for the dependency property system.
    /// </summary>
    public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register(
        "TextAlignment", typeof(TextAlignment), typeof(HeaderedTextBlock),
        new PropertyMetadata(TextAlignment.Left));

    public HeaderedTextBlock()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Gets or sets the Text Alignment property for the dependency property system.</summary>
    public TextAlignment TextAlignment
    {
        get => (TextAlignment)GetValue(TextAlignmentProperty);
        set => SetValue(TextAlignmentProperty, value);
    }
    
    protected override void OnValueChanged(object? newValue)
    {
        var textAlignment = default(TextAlignment);
        switch (newValue)
        {
            // Numeric values are right-aligned like figures in a column.
            case int or decimal or double or byte or float:
                textAlignment = TextAlignment.Right;
                break;
            case string val:
                // A string that parses as a number in either the invariant or the current culture
                // counts as numeric, e.g. "1.5" and "1,5".
                if (double.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out _))
                    textAlignment = TextAlignment.Right;
                if (double.TryParse(val, NumberStyles.Any, CultureInfo.CurrentCulture, out _))
                    textAlignment = TextAlignment.Right;
                break;
        }

        // Anything not numeric, including null, falls back to the default alignment.
        TextAlignment = textAlignment;
    }
}
