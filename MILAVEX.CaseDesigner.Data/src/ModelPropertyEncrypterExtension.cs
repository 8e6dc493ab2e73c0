/*
 * Walks every entity type already in the model and gives string or byte[] properties marked with
 * EncryptPropertyAttribute an encrypting value converter. It must run after the entities are
 * configured, because entity types added later are not visited.
 */
using MILAVEX.CaseDesigner.Common.Encryption;

namespace MILAVEX.CaseDesigner.Data;

public static class ModelPropertyEncrypterExtension
{
    public static void UseEncryption(this ModelBuilder modelBuilder)
    {
        var encryptionConverter = new StringEncryptionConverter();
        var binaryEncryptionConverter = new BinaryEncryptionConvertor();

        foreach (var entityType in modelBuilder.Model.GetEntityTypes())
        {
            foreach (var property in entityType.GetProperties())
            {
                // Discriminator and shadow properties are skipped because they have no CLR
                // property to carry the attribute.
                if ((property.ClrType == typeof(string) || property.ClrType == typeof(byte[])) && !IsDiscriminator(property))
                {
                    var customAttributes = property.PropertyInfo?.GetCustomAttributes(typeof(EncryptPropertyAttribute), false);

                    if (customAttributes is not null && customAttributes.Length > 0)
                    {
                        // byte[] properties get the binary converter, and every other marked
                        // property, which must be a string, gets the string converter.
                        if (property.ClrType == typeof(byte[]))
                        {
                            property.SetValueConverter(binaryEncryptionConverter);
                        }
                        else
                        {
                            property.SetValueConverter(encryptionConverter);
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// True for a property named Discriminator or for any property without PropertyInfo.
    /// </summary>
    private static bool IsDiscriminator(IMutableProperty property)
    {
        return property.Name == "Discriminator" || property.PropertyInfo is null;
    }
}
