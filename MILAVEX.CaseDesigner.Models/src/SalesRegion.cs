/*
 * Names sales regions; None and Undefined share zero, the default.
 */
namespace MILAVEX.CaseDesigner.Models;

public enum SalesRegion
{
    None = 0,
    CDRETAILUS,
    CDRETAILUK,
    CDRETAILEU,
    CDRETAILCA,
    CDRETAILAU,
    Undefined = None
}
