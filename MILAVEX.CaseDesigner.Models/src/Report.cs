/*
 * Holds a report's optional identity and name, its type and its layout bytes.
 */
namespace MILAVEX.CaseDesigner.Models
{
  public class Report
  {
    public Guid? Id { get; set; }
    public string? Name { get; set; }

    public ReportType Type { get; set; }

    public byte[]? Layout { get; set; }
  }
}
