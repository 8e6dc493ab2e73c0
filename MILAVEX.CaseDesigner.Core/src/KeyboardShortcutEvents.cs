/*
 * Concrete shortcut events, each serving as its own payload type. SetFocusShortCutEvent also
 * carries a target ControlId, which is None by default.
 */
namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// F9 (Apply Parameters)
/// </summary >
public sealed class ApplyDimensionsShortcutEvent : KeyboardShortcutEvent<ApplyDimensionsShortcutEvent>;

/// <summary>
/// STR + S (Save)
/// </summary>
public sealed class SaveShortcutEvent : KeyboardShortcutEvent<SaveShortcutEvent>;

public sealed class SetFocusShortCutEvent : KeyboardShortcutEvent<SetFocusShortCutEvent>
{
    public static SetFocusShortCutEvent WithControlId(ControlId controlId)
    {
        return new SetFocusShortCutEvent
        {
            ControlId = controlId
        };
    }

    /// <summary>
    /// The private init leaves WithControlId as the only way for outside code to choose the
    /// control.
    /// </summary>
    public ControlId ControlId { get; private init; } = ControlId.None;
}
