/*
 * Bundles three units for one quantity. GetByRelativeUnitType returns LengthBased for Length,
 * AreaBased for Area, and Single for any other type.
 */
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core.Units
{
    internal class UnitGroup : IUnitGroup
    {

        public UnitGroup(IUnit single, IUnit lengthBased, IUnit areaBased)
        {
            Single = single;
            LengthBased = lengthBased;
            AreaBased = areaBased;
        }

        public IUnit Single { get; }
        public IUnit LengthBased { get; }
        public IUnit AreaBased { get; }
    }
}
