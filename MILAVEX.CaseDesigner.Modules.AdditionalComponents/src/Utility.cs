/*
 * Declares an empty internal class; nothing here has behavior.
 */
namespace MILAVEX.CaseDesigner.Modules.AdditionalComponents
{
    internal class Utility
    {
    }
}
