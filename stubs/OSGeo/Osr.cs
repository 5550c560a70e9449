/*
 * Stand-in for the OSR part of the GDAL C# bindings (OSGeo.OSR), which are not served: a spatial
 * reference read from an ESRI .prj or set to WGS84, and the transformation between two of them,
 * both handed on to ProjNET.
 */
using System;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace OSGeo.OSR
{
    public class SpatialReference : IDisposable
    {
        internal CoordinateSystem System { get; private set; }

        public SpatialReference(string wkt)
        {
            if (!string.IsNullOrEmpty(wkt))
                System = (CoordinateSystem)new CoordinateSystemFactory().CreateFromWkt(wkt);
        }

        public int ImportFromESRI(string[] ppszInput)
        {
            System = (CoordinateSystem)new CoordinateSystemFactory().CreateFromWkt(string.Join("", ppszInput).Trim());
            return 0;
        }

        public int ExportToWkt(out string argout)
        {
            argout = System == null ? "" : System.WKT;
            return 0;
        }

        public int SetWellKnownGeogCS(string name)
        {
            if (!string.Equals(name, "WGS84", StringComparison.OrdinalIgnoreCase))
                throw new ApplicationException("Unsupported well known geographic coordinate system: " + name);
            System = GeographicCoordinateSystem.WGS84;
            return 0;
        }

        public void Dispose()
        {
        }
    }

    public class CoordinateTransformation : IDisposable
    {
        private readonly MathTransform transform;

        public CoordinateTransformation(SpatialReference src, SpatialReference dst)
        {
            transform = new CoordinateTransformationFactory().CreateFromCoordinateSystems(src.System, dst.System).MathTransform;
        }

        public void TransformPoint(double[] argout, double x, double y, double z)
        {
            double[] result = transform.Transform(new[] { x, y, z });
            argout[0] = result[0];
            argout[1] = result[1];
            argout[2] = result.Length > 2 ? result[2] : z;
        }

        public void Dispose()
        {
        }
    }
}
