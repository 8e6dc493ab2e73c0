namespace MILAVEX.CaseDesigner.Core.Menu;

/// <summary>
/// Marks the tool palette views the menu hosts.
/// </summary>
public interface IToolMenu { }
