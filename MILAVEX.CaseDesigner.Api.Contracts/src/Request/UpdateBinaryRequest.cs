/*
 * Wraps one binary update; Binary is nullable, so callers must check it before use.
 */
namespace MILAVEX.CaseDesigner.Api.Contracts.Request;

public class UpdateBinaryRequest
{
    public UpdateBinary? Binary { get; init; }
}
