/*
 * Groups the single, length-based and area-based forms of one unit.
 */
using System;

namespace MILAVEX.CaseDesigner.Core.Units;

public interface IUnitGroup
{
    IUnit Single { get; }
    IUnit LengthBased { get; }
    IUnit AreaBased { get; }
}
