/*
 * Holds the minimum and maximum corners of a box; Size is rebuilt from them on each read.
 */
using devDept.Geometry;

namespace MILAVEX.CaseDesigner.Core.EyeShot
{
    public class TranslatedBoundingBox
    {
        public Point3D BoxMin { get; set; }

        public Point3D BoxMax { get; set; }

        public Size3D Size => new Size3D(BoxMin, BoxMax);
    }
}
