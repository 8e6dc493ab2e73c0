/*
 * Describes an edited value of a named entity with its old, new, minimum and maximum values, and
 * turns the change into a displacement along Vector.
 */
using MILAVEX.CaseDesigner.Models;
using devDept.Geometry;

namespace MILAVEX.CaseDesigner.Core.EyeShot
{
    public class ValueLabel
    {
        public ValueLabelType Type  { get; set; }
      
        public string EntityName { get; set; }
     
        public double OldValue { get; set; }
     
        public double NewValue { get; set; }

        public double MinValue { get; set; }
      
        public double MaxValue { get; set; }
      
        public Vector3D Vector { get; set; }

        public Vector3D TranslationVector()
        {
            // Old 10, new 12 and vector (1,0,0) give delta -2 and the vector (-2,0,0) before
            // PositiveZero is applied; MinValue and MaxValue are not checked here.
            var delta = OldValue - NewValue;
            return (Vector * delta).PositiveZero();
        }
    }
}
