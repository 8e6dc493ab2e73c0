/*
 * Acts as the protobuf surrogate for Drilling, copying position, diameter and axis data between
 * the model object and public fields that Asset3DSerializer maps to tags 1 to 6.
 */
using devDept.Geometry;
using MILAVEX.CaseDesigner.Models;
using devDept.Serialization;

namespace MILAVEX.CaseDesigner.Core
{
    public class DrillingSurrogate : Surrogate<Drilling>
    {
        public string DirectionalAxisString;
        public double X;
        public double Y;
        public double Z;
        public double Diameter;
        /// <summary>
        /// Stored as an object and serialized through its own DirectionalAxisSurrogate, while
        /// DirectionalAxisString is copied alongside it unchanged.
        /// </summary>
        public DirectionalAxis DirectionalAxis;
        public Point3D p;

        public DrillingSurrogate(Drilling obj) : base(obj)
        {
        }
        protected override Drilling ConvertToObject()
        {
            // A fresh Drilling receives each mapped field through CopyDataToObject.
            Drilling dr = new Drilling();
            CopyDataToObject(dr);
            return dr;
        }
        protected override void CopyDataToObject(Drilling dr)
        {
            dr.X = X;
            dr.Y = Y;
            dr.Z = Z;
            dr.Diameter = Diameter;
            dr.DirectionalAxis = DirectionalAxis;
            dr.DirectionalAxisString = DirectionalAxisString;
        }
        protected override void CopyDataFromObject(Drilling dr)
        {
            X = dr.X;
            Y = dr.Y;
            Z = dr.Z;
            Diameter = dr.Diameter;
            DirectionalAxis = dr.DirectionalAxis;
            DirectionalAxisString = dr.DirectionalAxisString;
        }
        /// <summary>
        /// Null maps to null in both directions, so a missing drilling stays missing instead of
        /// throwing.
        /// </summary>
        static public implicit operator Drilling(DrillingSurrogate surrogate)
        {
            if (surrogate == null)
                return null;
            return surrogate.ConvertToObject();
        }
        static public implicit operator DrillingSurrogate(Drilling source)
        {
            if (source == null)
                return null;
            return source.ConvertToSurrogate();
        }
    }
}
