/*
 * Extends the standard display format attribute with a Suffix string that stays empty unless it is
 * set.
 */
using System.ComponentModel.DataAnnotations;

namespace MILAVEX.CaseDesigner.Core.Settings;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
public class CustomDisplayFormatAttribute : DisplayFormatAttribute
{
    public string Suffix { get; set; } = "";
}
