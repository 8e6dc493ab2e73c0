/*
 * Describes a stored binary by id, with optional content, an extension and a description.
 */
namespace MILAVEX.CaseDesigner.Api.Contracts.Request;

public class UpdateBinary
{
    public int Id { get; init; }

    public byte[]? Content { get; init; }
    
    public string Extension { get; init; } = string.Empty;

    public string Description { get; init; } = string.Empty;
}
