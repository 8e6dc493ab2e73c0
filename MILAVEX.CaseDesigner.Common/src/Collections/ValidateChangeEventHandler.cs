/*
 * Signature for pre-change validation events; the sender is the item being changed.
 */
namespace MILAVEX.CaseDesigner.Common.Collections;

public delegate void ValidateChangeEventHandler<in T>(T sender, ValidateChangeEventArgs e)
    where T : ICloneable;
