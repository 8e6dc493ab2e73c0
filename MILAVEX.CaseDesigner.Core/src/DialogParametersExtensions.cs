/*
 * Copies Prism dialog parameters into a new collection, passing each key's value through a
 * callback, so one value can be replaced while the source collection stays untouched.
 */
using Prism.Services.Dialogs;

namespace MILAVEX.CaseDesigner.Core;

public static class DialogParametersExtensions
{
    private delegate object ChangeValueCallback(string key, object defaultValue);

    /// <summary>
    /// Every source key is read as object and added to the new collection under the same key with
    /// the callback's result.
    /// </summary>
    private static DialogParameters Clone(this IDialogParameters dialogParameters, ChangeValueCallback changeValueCallback)
    {
        var newDialogParameters = new DialogParameters();
        foreach (var key in dialogParameters.Keys)
        {
            var value = dialogParameters.GetValue<object>(key);
            var newValue = changeValueCallback(key, value);
            newDialogParameters.Add(key, newValue);
        }
        return newDialogParameters;
    }

    /// <summary>
    /// A key missing from the source is not added, so the copy comes back with the same keys and
    /// values.
    /// </summary>
    public static IDialogParameters Replace(this IDialogParameters dialogParameters, string key, object newValue)
    {
        return dialogParameters.Clone((k, v) =>
        {
            if (key == k)
            {
                return newValue;
            }

            return v;
        });
    }

}
