/*
 * Licensed features a client can check; IsAdmin shares Admin's value, 1.
 */
namespace MILAVEX.CaseDesigner.Common.Licensing
{
    public enum LicenseFeature
    {
        None = 0,
        Admin = 1,
        Test = 21,
        IsAdmin = Admin
    }
}
