/*
 * Pairs an entity name with an Axis as an immutable, value-compared record.
 */
namespace MILAVEX.CaseDesigner.Models
{
  public readonly record struct EntitySnapping(string EntityName, Axis Axis );
}
