/*
 * Carries an activation key and a computer key; Required rejects empty strings by default, so the
 * empty defaults fail validation.
 */
using System.ComponentModel.DataAnnotations;

namespace MILAVEX.CaseDesigner.Api.Contracts.Request;

public class AuthorizeRequest
{
    [Required(ErrorMessage = "ActivationKey is required")]
    public string ActivationKey { get; init; } = string.Empty;

    [Required(ErrorMessage = "ComputerKey is required")]
    public string ComputerKey { get; init; } = string.Empty;
}
