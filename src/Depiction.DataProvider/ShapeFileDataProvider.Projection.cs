/*
 * The other part of ShapeFileDataProvider: moving every coordinate of a shape's geometry through
 * the coordinate transformation, in place.
 */
using NetTopologySuite.Geometries;
using OSGeo.OSR;

namespace Depiction.DataProvider
{
    public partial class ShapeFileDataProvider
    {
        /// <summary>
        /// Transforms the coordinates in place. GeometryChanged then makes the geometry drop cached
        /// values such as its envelope, which would otherwise still describe the old coordinates.
        /// </summary>
        private void ProjectGeometry(Geometry geometry, CoordinateTransformation ct)
        {
            geometry.Apply(new TransformFilter(ct));
            geometry.GeometryChanged();
        }

        private class TransformFilter : ICoordinateSequenceFilter
        {
            private readonly CoordinateTransformation ct;
            /// <summary>
            /// This buffer is reused for every coordinate, so one filter must not serve two
            /// sequences at once.
            /// </summary>
            private readonly double[] xyz = new double[3];

            public TransformFilter(CoordinateTransformation ct)
            {
                this.ct = ct;
            }

            /// <summary>
            /// Never done, so every coordinate of every sequence is visited.
            /// </summary>
            public bool Done { get { return false; } }
            public bool GeometryChanged { get { return true; } }

            public void Filter(CoordinateSequence seq, int i)
            {
                // A missing or NaN Z goes to the transformation as 0. Only X and Y are written
                // back, so the sequence's own Z is left as it was.
                double z = seq.HasZ ? seq.GetZ(i) : 0;
                ct.TransformPoint(xyz, seq.GetX(i), seq.GetY(i), double.IsNaN(z) ? 0 : z);
                seq.SetX(i, xyz[0]);
                seq.SetY(i, xyz[1]);
            }
        }
    }
}
