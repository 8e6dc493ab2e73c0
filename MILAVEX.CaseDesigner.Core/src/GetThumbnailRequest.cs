/*
 * Empty request type paired with a response that carries optional thumbnail bytes.
 */
namespace MILAVEX.CaseDesigner.Core
{
    public class GetThumbnailRequest
    {
        
    }
    
    public class GetThumbnailResponse
    {
        public byte[]? ThumbnailData { get; set; }
    }
}
