namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Marks the answers to a CanNavigateRequest.
/// </summary>
public interface ICanNavigateRequestResponse { }
