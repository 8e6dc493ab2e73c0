/*
 * Wraps one component update; Component is nullable, so callers must check it before use.
 */
namespace MILAVEX.CaseDesigner.Api.Contracts.Request;

public class UpdateComponentRequest
{
    public UpdateComponent? Component { get; init; } 
}
