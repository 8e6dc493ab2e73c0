/*
 * XAML markup extension that returns every value of a given enum type, for example as a ComboBox
 * ItemsSource.
 */
using System;
using System.Windows.Markup;

namespace MILAVEX.CaseDesigner.Core;

public class EnumBindingSourceExtension : MarkupExtension
{
    #region Constructors

    public EnumBindingSourceExtension(Type enumType)
    {
        // The type is checked in the constructor, so a null or non-enum type fails when the XAML
        // creates the extension.
        if (enumType == null || !enumType.IsEnum)
        {
            throw new ArgumentException("EnumType must be a valid Enum type");
        }

        EnumType = enumType;
    }

    #endregion

    #region Properties

    public Type EnumType { get; private set; }

    #endregion

    #region Methods

    public override object ProvideValue(IServiceProvider serviceProvider) => Enum.GetValues(EnumType);

    #endregion
}
