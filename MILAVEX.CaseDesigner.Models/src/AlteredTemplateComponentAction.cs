namespace MILAVEX.CaseDesigner.Models
{
    /// <summary>
    /// Members have implicit values, Update 0 and Remove 1.
    /// </summary>
    public enum AlteredTemplateComponentAction
    {
        Update,
        Remove,
        Create,
        UserAdd,
        // Names callers use for the actions above.
        Exchanged = Update,
        Removed = Remove
    }
}
