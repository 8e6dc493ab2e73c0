/*
 * Immutable records for binary payloads: Binary holds content with a description, extension and
 * numeric id, while BinaryContent pairs content with a string id.
 */
using Newtonsoft.Json;

namespace MILAVEX.CaseDesigner.Models;

public sealed record Binary
{
    /// <summary>
    /// Marked so that Newtonsoft uses this full constructor even though several constructors exist.
    /// </summary>
    [JsonConstructor]
    public Binary(byte[] Content, string Description, string Extension, int Id)
    {
        this.Content = Content;
        this.Description = Description;
        this.Extension = Extension;
        this.Id = Id;
    }

    public byte[] Content { get; init; }
    public string Description { get; init; }
    public string Extension { get; init; }
    public int Id { get; init; }

    /// <summary>
    /// Shortcuts that set description "{code} (3D Asset)" and extension "eye". For code "A1" the
    /// description is "A1 (3D Asset)", and the id is 0 unless one is given.
    /// </summary>
    public Binary(byte[] content, string code) : this(content, $"{code} (3D Asset)", "eye", 0) { }
    public Binary(byte[] content, string code, int id) : this(content, $"{code} (3D Asset)", "eye", id) { }
}

public sealed record BinaryContent
{
    [JsonConstructor]
    public BinaryContent(string Id, byte[] Content)
    {
        this.Id = Id;
        this.Content = Content;
    }

    public string Id { get; init; }
    public byte[] Content { get; init; }
}
