/*
 * Marker attribute that UseEncryption honours only on string or byte[] properties.
 */
namespace MILAVEX.CaseDesigner.Data;

[AttributeUsage(AttributeTargets.Property)]
public class EncryptPropertyAttribute : Attribute
{

}
