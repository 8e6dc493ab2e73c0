/*
 * Returns a stored binary's content with its id, extension, description and last-modified stamp.
 */
namespace MILAVEX.CaseDesigner.Api.Contracts.Response;

public class BinaryResponse
{
    public int Id { get; set; }

    public byte[] Content { get; set; }
    
    public long LastModifiedStamp { get; set; }

    public string Extension { get; set; } = "";
    
    public string Description { get; set; } = "";
}
