/*
 * Named template parameter with a mutable value and flags that default to refreshing and
 * assembling the model on change.
 */
namespace MILAVEX.CaseDesigner.Models;

public class TemplateParameter: ITemplateParameter
{
  public required string Name { get; init; }
  public object? Value { get; set; }
  public bool RefreshModelOnChange { get; init; } = true;
  public bool AssembleModelOnChange { get; init; } = true;
  public bool IsComponentReference { get; init; } = false;
  public string? CoercienExpression { get; init; }

  public ITemplateParameter Clone()
  {
    // Copies every setting into a new parameter; the value is cloned only when it implements
    // ICloneable, and otherwise the clone holds the same value.
    return new TemplateParameter()
    {
      Name = Name,
      Value = Value is ICloneable c ? c.Clone() : Value,
      RefreshModelOnChange = RefreshModelOnChange,
      AssembleModelOnChange = AssembleModelOnChange,
      CoercienExpression = CoercienExpression,
      IsComponentReference = IsComponentReference
    };
  }

  /// <summary>
  /// Runs a full Clone first, so an ICloneable value is still cloned before newValue replaces it.
  /// </summary>
  public ITemplateParameter CloneWithExplicitValue(object? newValue)
  {
    var clone = Clone();
    clone.Value = newValue;
    return clone;
  }

  object System.ICloneable.Clone() => Clone();
}
