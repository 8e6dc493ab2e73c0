/*
 * An empty record implementing ICanNavigateRequestResponse; any two instances compare equal.
 */
namespace MILAVEX.CaseDesigner.Core;
public record NavigationAllowedResponse : ICanNavigateRequestResponse { }
