namespace MILAVEX.CaseDesigner.Models;

/// <summary>
/// Represents an individual parameter change definition from the database's ParameterChangeExpressions
/// column.
/// </summary>
public class ParameterChangeExpression
{
  /// <summary>
  /// The name of the parameter to watch for changes to.
  /// </summary>
  public string ChangedParameterName { get; set; } = string.Empty;

  /// <summary>
  /// The name of the parameter to change.
  /// </summary>
  public string TargetParameterName { get; set; } = string.Empty;

  /// <summary>
  /// The expression to evaluate to change the parameter.
  /// </summary>
  /// <example>
  /// PrimaryHeight
  /// </example>
  public string Expression { get; set; } = string.Empty;

}
