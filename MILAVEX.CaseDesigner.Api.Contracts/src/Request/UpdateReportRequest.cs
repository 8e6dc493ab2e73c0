/*
 * Wraps one report update; Report is nullable, so callers must check it before use.
 */
namespace MILAVEX.CaseDesigner.Api.Contracts.Request;

public class UpdateReportRequest
{
    public UpdateReport? Report { get; init; }
}
