/*
 * Carries a proposed property change; any handler can veto it by setting the inherited Cancel
 * flag.
 */
using System.ComponentModel;

namespace MILAVEX.CaseDesigner.Common.Collections;

public class ValidateChangeEventArgs : CancelEventArgs
{
    public ValidateChangeEventArgs(object newValue, string propertyName)
    {
        PropertyName = propertyName;
        NewValue = newValue;
    }

    public string PropertyName { get; set; }
    public object NewValue { get; set; }
}
