/*
 * Carries a required, non-empty log message and optional exception details that may be null.
 */
using System.ComponentModel.DataAnnotations;
using MILAVEX.CaseDesigner.Api.Contracts;

namespace MILAVEX.CaseDesigner.Api.Contracts.Request;

public class CreateLogEntryRequest
{
    [Required(ErrorMessage = "Message is required")]
    public string Message { get; init; } = string.Empty;

    public string? ExceptionDetails { get; init; }
}
