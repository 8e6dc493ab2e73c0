/*
 * Acts as the protobuf surrogate for DirectionalAxis, holding its Axis and Direction as plain
 * fields under tags 1 and 2 registered in Asset3DSerializer and converting in both directions.
 */
using devDept.Serialization;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core
{
    public class DirectionalAxisSurrogate : Surrogate<DirectionalAxis>
    {
        public Axis Axis;
        public Direction Direction;
        public DirectionalAxisSurrogate(DirectionalAxis obj) : base(obj)
        {
        }
        protected override DirectionalAxis ConvertToObject()
        {
            // CopyDataToObject overwrites both constructor arguments right away, so they never
            // survive into the result.
            DirectionalAxis dr = new DirectionalAxis(Axis.None, Direction.Positive);
            CopyDataToObject(dr);
            return dr;
        }
        protected override void CopyDataToObject(DirectionalAxis dr)
        {
            dr.Axis = Axis;
            dr.Direction = Direction;
        }
        protected override void CopyDataFromObject(DirectionalAxis dr)
        {
            Axis = dr.Axis;
            Direction = dr.Direction;
        }
        /// <summary>
        /// These implicit conversions let protobuf-net move between the model type and this
        /// surrogate.
        /// </summary>
        static public implicit operator DirectionalAxis(DirectionalAxisSurrogate surrogate)
        {
            return surrogate.ConvertToObject();
        }
        static public implicit operator DirectionalAxisSurrogate(DirectionalAxis source)
        {
            return source.ConvertToSurrogate();
        }

    }
}
