/*
 * Entity for stored binary content with its file extension, an optional description and a sync
 * stamp; Create forwards to the checking constructor.
 */
using System.ComponentModel;

namespace MILAVEX.CaseDesigner.Data.Entities;

[Description("Binary table")]
public class Binary
{
    public Binary()
    {}

    /// <summary>
    /// A null or empty extension throws ArgumentNullException, so no instance is returned; content
    /// is stored as given without any check.
    /// </summary>
    public Binary(int id, byte[] content, string extension)
    {
        Id = id;
        Content = content;
        Extension = (string.IsNullOrEmpty(extension)) ? throw new ArgumentNullException(nameof(extension)) : extension;
    }

    public static Binary Create(int id, byte[] content, string extension)
    {
        return new(id: id, content: content, extension: extension);
    }

    [Required]
    [Key]
    [Description("Unique identifier")]
    public int Id { get; set; }

    [MaxLength(200)]
    [StringLength(200)]
    [Description("Binary Description")]
    public string? Description { get; set; }

    /// <summary>
    /// The 10-character limit is applied by model validation and column size, not by the
    /// constructor.
    /// </summary>
    [Required]
    [MaxLength(10)]
    [StringLength(10)]
    [Description("Binary Extension type")]
    public string Extension { get; set; }

    [Required]
    [Description("Binary contant as byte()")]
    public byte[] Content { get; set; }

    [Description("Used for sync")]
    public long? LastModifiedStamp { get; set; }
}
