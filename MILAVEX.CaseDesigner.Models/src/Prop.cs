/*
 * Pairs a name with an untyped value; record equality compares Value through its own Equals.
 */
namespace MILAVEX.CaseDesigner.Models;

public record Prop(string Name, object Value);
