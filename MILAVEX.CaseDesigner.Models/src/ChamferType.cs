/*
 * Names a chamfer kind; None is zero, the default value.
 */
namespace MILAVEX.CaseDesigner.Models;

public enum ChamferType
{
    None,
    Standing,
    Flat
}
