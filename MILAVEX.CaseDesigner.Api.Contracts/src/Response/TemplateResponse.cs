/*
 * Returns a template whose components, parameters, required parameters, change expressions and
 * menu are all strings that default to empty. It also carries an optional thumbnail id, an
 * admin-only flag, a sort order and a last-modified stamp.
 */
namespace MILAVEX.CaseDesigner.Api.Contracts.Response;

public class TemplateResponse
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string Description { get; set; } = "";
    public string Components { get; set; } = "";
    public string Parameters { get; set; } = "";
    public string RequiredParameters { get; set; } = "";
    public string ParameterChangeExpressions { get; set; } = "";
    public string Menu { get; set; } = "";
    public long LastModifiedStamp { get; set; }
    public int? ThumbId { get; set; }

    public bool AdminOnly { get; set; }
    
    public int Sort { get; set; }
}
