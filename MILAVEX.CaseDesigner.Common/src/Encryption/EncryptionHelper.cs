using System.Security.Cryptography;
using System.Text;

namespace MILAVEX.CaseDesigner.Common.Encryption;

/// <summary>
///   <para>A utility class that can be used to encrypt or decrypt strings into Base64 strings using the AES encryption</para>
///   <para>Call the <see cref="EncryptString"/> or <see cref="DecryptString"/> to get or decrypt strings</para>
///   <para>Call call the SetEncryptionKey to set the very secret keyword used for the master key</para>
/// </summary>
public static class EncryptionHelper
{
    private static string _key = "ENCRYPTION_KEY_PLACEHOLDER_32CHR";
    private static bool _encryptionDisabled = false;
    private static Aes? _aesKey;

    private static Aes GetOrCreateKey()
    {
        if (_aesKey is not null)
        {
            return _aesKey;
        }

        _aesKey = Aes.Create();
        _aesKey.Key = Encoding.UTF8.GetBytes(_key);
        _aesKey.Mode = CipherMode.ECB;
        _aesKey.Padding = PaddingMode.PKCS7;

        return _aesKey;
    }

    /// <summary>
    /// Encrypts a specified string using AES encryption.
    /// </summary>
    /// <param name="dataToEncrypt">The string to encrypt.</param>
    /// <returns>A Base64 encoded string.</returns>
    public static string? EncryptString(string? dataToEncrypt)
    {
        if (string.IsNullOrWhiteSpace(dataToEncrypt))
        {
            return null;
        }

        var res = Encrypt(Encoding.UTF8.GetBytes(dataToEncrypt));
        return res is not null ? Convert.ToBase64String(res) : dataToEncrypt;
    }

    public static byte[]? EncryptBinary(byte[] dataToEncrypt)
    {
        return Encrypt(dataToEncrypt);
    }

    private static byte[]? Encrypt(byte[]? dataToEncrypt)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(_key, "Encryption key");

        if (_encryptionDisabled || dataToEncrypt is not { Length: > 0 })
        {
            return dataToEncrypt;
        }

        var aesAlg = GetOrCreateKey();

        using var outputStream = new MemoryStream();

        using var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
        using (var csStream = new CryptoStream(outputStream, encryptor, CryptoStreamMode.Write))
        {
            csStream.Write(dataToEncrypt, 0, dataToEncrypt.Length);
        }

        return outputStream.ToArray();
    }

    /// <summary>
    /// Decrypts an Base64 Encoded string using AES decryption
    /// </summary>
    /// <param name="base64String">The Base64 encoded string</param>
    /// <returns>The decrypted string</returns>
    public static string? DecryptString(string? base64String)
    {
        if (string.IsNullOrWhiteSpace(base64String))
        {
            return null;
        }

        try
        {
            var decryptedText = Decrypt(Convert.FromBase64String(base64String));

            if (decryptedText is null || decryptedText.Length == 0)
            {
                return base64String; // we've been decrypted, already have what we were sent in
            }

            return Encoding.UTF8.GetString(decryptedText);
        }
        catch (Exception)
        {
            return base64String ?? string.Empty;
        }
    }
    
    public static byte[]? DecryptBinary(byte[]? dataToDecrypt)
    {
        try
        {
            var decryptedText = Decrypt(dataToDecrypt);

            return decryptedText!;
        }
        catch (Exception)
        {
            return dataToDecrypt;
        }
    }

    private static byte[]? Decrypt(byte[]? dataToDecrypt)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(_key, "Encryption key");

        if (_encryptionDisabled || dataToDecrypt is not { Length: > 0 })
        {
            return dataToDecrypt;
        }

        var aesAlg = GetOrCreateKey();

        //decrypt
        using var msDecrypt = new MemoryStream(dataToDecrypt);
        using var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
        using var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);
        using var outputStream = new MemoryStream();

        csDecrypt.CopyTo(outputStream);

        return outputStream.ToArray();
    }


    /// <summary>
    /// Sets the encryption key which is used for encrypting the data
    /// </summary>
    /// <param name="key">The encryption key</param>
    public static void SetEncryptionKey(string key) => _key = key;

    public static void DisableEncryptionWhenDebugging()
    {
    }
}
