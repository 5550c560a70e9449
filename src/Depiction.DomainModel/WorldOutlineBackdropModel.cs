/*
 * The country outlines drawn under the map when it is zoomed out: the polygons of the shapefile
 * ShapeData/countries.shp beside the program (none when the file is not there), with the
 * converter that places them on the world canvas.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Depiction.API.Interface;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;

namespace Depiction.DomainModel
{
    public class WorldOutlineBackdropModel
    {
        public static readonly string CountriesShapefile =
            Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ShapeData", "countries.shp");

        public WorldOutlineBackdropModel(IGeoConverter earthToPixelConverter)
        {
            EarthToPixelConverter = earthToPixelConverter;
            IPolygonsForWorld = new List<Polygon>();
            if (!File.Exists(CountriesShapefile)) return;
            foreach (var geometry in Shapefile.ReadAllGeometries(CountriesShapefile))
                for (int i = 0; i < geometry.NumGeometries; i++)
                    if (geometry.GetGeometryN(i) is Polygon polygon) IPolygonsForWorld.Add(polygon);
        }

        public IGeoConverter EarthToPixelConverter { get; private set; }
        public List<Polygon> IPolygonsForWorld { get; private set; }
    }
}
