/*
 * A record implementing ICanNavigateRequestResponse that carries an ErrorMessage; equality
 * compares that message.
 */
namespace MILAVEX.CaseDesigner.Core;
public record UncommitedParametersResponse(string ErrorMessage) : ICanNavigateRequestResponse { }
