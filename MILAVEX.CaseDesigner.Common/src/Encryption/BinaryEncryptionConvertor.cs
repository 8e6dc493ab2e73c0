using System.Diagnostics.CodeAnalysis;

using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace MILAVEX.CaseDesigner.Common.Encryption;

/// <summary>
///  A value converter that encrypts and decrypts PII data. This will prevent the data from being
///  stored or read as plain text in the database.
/// </summary>
[SuppressMessage("ReSharper", "RedundantExplicitArrayCreation")]
[SuppressMessage("ReSharper", "AutoPropertyCanBeMadeGetOnly.Global", Justification = "Base Class Dictates it")]
public class BinaryEncryptionConvertor(ConverterMappingHints? mappingHints = null)
    : ValueConverter<byte[], byte[]>(x => EncryptionHelper.EncryptBinary(x), x => EncryptionHelper.DecryptBinary(x), mappingHints);
