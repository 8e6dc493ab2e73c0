/*
 * Reports the id of the component an update touched and whether it was added or updated.
 */
namespace MILAVEX.CaseDesigner.Api.Contracts.Response;

public class UpdateComponentResponse
{
    public int Id { get; set; }
    public UpdateType UpdateType { get; set; }
}

public enum UpdateType
{
    Added,
    Updated
}
