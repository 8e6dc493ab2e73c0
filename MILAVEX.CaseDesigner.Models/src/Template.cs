/*
 * Plain data holder for a template row: id, name, description and several source strings,
 * including the ParameterChangeExpressions text.
 */
namespace MILAVEX.CaseDesigner.Models;

public class Template
{
  public int Id { get; set; }
  public string ComponentSource { get; set; }
  public string ParameterSource { get; set; }
  public string RequiredParameterSource { get; set; }
  public string ParameterChangeExpressions { get; set; }
  public string Description { get; set; }
  public string Name { get; set; }
}
