/*
 * Draws country outlines read from a shape file next to the program as paths on the world canvas,
 * and ties their display to the zoom factor. The first call reads the file into a cached path
 * list; later calls only add or remove those paths and reset their stroke. The static paths and
 * borderDrawn fields record the cache and whether it is on the canvas. ClearPaths resets both so
 * the file is read again. Outlines show only at zoom factors up to magicNoShowScale, with stroke
 * 1/zoomFactor: at 0.005 that is 200.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using System.Reflection;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.Core.NonWPFConverters;
using Depiction.DataProvider;
using Depiction.DomainModel.Data;
using NetTopologySuite.Geometries;
using Polygon = NetTopologySuite.Geometries.Polygon;
using Path = System.Windows.Shapes.Path;

namespace Depiction.VisualModel.WpfOverrides
{
    internal static class CountryBackdropBuilder
    {
        /// <summary>
        /// Resolved once, relative to the folder of this assembly rather than the working
        /// directory.
        /// </summary>
        private static readonly FileInfo fileInfo = new FileInfo(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ShapeData\\countries.shp"));
        private static bool borderDrawn;
        private static List<Path> paths;

        /// <summary>
        /// Zoom factors above this hide the outlines; at or below it they show.
        /// </summary>
        private static double magicNoShowScale = .006;

        /// <summary>
        /// Takes every cached path off the canvas, then drops the cache so the next call rebuilds
        /// it from the file.
        /// </summary>
        public static void ClearPaths()
        {
            foreach (Path path in paths)
            {
                VisualAccess.WorldCanvas.Children.Remove(path);
            }
            paths = null;
            borderDrawn = false;
        }

        public static void CreateCountryBackdropOrChangeCountryStrokeThickness(double zoomFactor)
        {
            if (paths == null)
            {
                paths = new List<Path>();

                List<Polygon> polys = new List<Polygon>();
                try
                {
                    BoundingBox box = CommonData.WorldLatLongBoundingBox;
                    ShapeFileDataProvider provider = new ShapeFileDataProvider();

                    Response resp = new Response();

                    string data = provider.RequestGMLFileData(fileInfo.FullName, out resp);

                    if (!string.IsNullOrEmpty(data))
                    {
                        OgrLayerParserUtility parser = new OgrLayerParserUtility();

                        var features = parser.GetFeaturesFromGmlFile(data, box, "Country WorldCanvas");

                        foreach (var feature in features)
                        {
                            // Multipolygons are split into their parts, so each part becomes its
                            // own path. Features of any other geometry kind are skipped.
                            if (feature.OgrGeometry is MultiPolygon)
                            {
                                MultiPolygon multi = (MultiPolygon)feature.OgrGeometry;
                                foreach (NetTopologySuite.Geometries.Geometry geom in multi.Geometries)
                                {
                                    Polygon poly = (Polygon)geom;
                                    polys.Add(poly);
                                }
                            }
                            else if (feature.OgrGeometry is Polygon)
                            {
                                polys.Add((Polygon)feature.OgrGeometry);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // The failure is reported, and any polygons gathered before it are still
                    // drawn.
                    DepictionAccess.NotificationService.SendNotification(string.Format("Unable to retrieve {0} : {1}", "Country WorldCanvas", e.Message));
                }
                // With nothing to draw, paths stays an empty list rather than null. Later calls
                // therefore take the else branch and do not read the file again; only ClearPaths
                // allows another try.
                if (polys.Count == 0)
                {
                    borderDrawn = false;
                    return;
                }

                foreach (var poly in polys)
                {
                    DepictionGeometry geom = new DepictionGeometry(poly);
                    PathGeometry geometry = GeoIGeometryConverter.PolygonGeometryToPathGeometry(geom, VisualAccess.PixelConverter);

                    Path path = new Path
                                    {
                                        Data = geometry,
                                        StrokeThickness = 1/zoomFactor,
                                        Stroke = Brushes.BurlyWood
                                    };

                    paths.Add(path);
                }
                // The paths are built at any zoom but added only at zoom factors up to the
                // threshold. For example, a first call at 0.01 builds them hidden.
                if (zoomFactor <= magicNoShowScale)
                {
                    foreach (var path in paths)
                    {
                        VisualAccess.WorldCanvas.Children.Add(path);
                    }
                    borderDrawn = true;
                }
            }
            else
            {
                // A zero zoom factor hides the outlines. The return comes before 1/zoomFactor is
                // computed.
                if (zoomFactor == 0 || zoomFactor > magicNoShowScale)
                {
                    if (borderDrawn)
                    {
                        foreach (var path in paths)
                        {
                            VisualAccess.WorldCanvas.Children.Remove(path);
                        }
                        borderDrawn = false;
                    }
                    return;
                }
                // Paths are re-added only if they were taken off, so none is added to the canvas
                // twice.
                if (!borderDrawn)
                {
                    foreach (var path in paths)
                    {
                        VisualAccess.WorldCanvas.Children.Add(path);
                    }
                    borderDrawn = true;
                }
                // For example, at zoom 0.002 every stroke becomes 500.
                foreach (var path in paths)
                {
                    path.StrokeThickness = 1 / zoomFactor;
                }
            }
        }
    }
}
