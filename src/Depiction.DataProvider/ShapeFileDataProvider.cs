/*
 * Converts an ESRI shapefile to a GML file in the temp folder, reprojecting its geometries to
 * WGS84 when a .prj file sits beside it. It uses the same blocking pattern as the KML provider.
 * RequestGMLFileData sets the paths, ConvertShapeToGml starts an asynchronous read and waits, and
 * handler_OperationDone does the work before signalling in its finally block. Here succeeded
 * starts false and becomes true only after the GML is saved. Projection uses the OSGeo OSR
 * bindings: ReadShapeProjectionFile parses the ESRI text into a SpatialReference, and
 * ProjectLayerToWGS84 transforms the features in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using CarbonTools;
using CarbonTools.Content;
using CarbonTools.Content.ESRI.Shape;
using CarbonTools.Content.Features;
using CarbonTools.Content.OGC.GML;
using CarbonTools.Data;
using Depiction.API;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using OSGeo.OGR;
using OSGeo.OSR;
using Point = CarbonTools.Geometries.Point;

namespace Depiction.DataProvider
{
    public partial class ShapeFileDataProvider : IDataRetriever
    {
        bool isCancelled;
        HandlerShapeFile handler;
        string shapeFileString;
        string gmlFileString;
        bool succeeded;
        /// <summary>
        /// Auto-reset, so each Set releases exactly one waiting WaitOne and the event resets for
        /// the next request.
        /// </summary>
        readonly EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset); 

        private void ConvertShapeToGml()
        {
            var source = new SourceShapeFile { FileName = shapeFileString };
            handler = new HandlerShapeFile(source) { Synchronous = false };
            handler.OperationDone += new EventHandler(handler_OperationDone);
            handler.ReadFile();
            // Returns only after the callback's finally block has called Set.
            waitHandle.WaitOne();
        }

        void handler_OperationDone(object sender, EventArgs e)
        {
            try
            {
                if (handler == null)
                {
                    succeeded = false;
                    return;
                }

                if (isCancelled)
                    return;

                // Wraps the handler's data, so the in-place reprojection below changes the same
                // features that are later turned into GML.
                var go = new GeoObject(handler.Data);
                //this generates a prj path file from a shp file name, used for reprojecting layers
                string projectionPath = Path.ChangeExtension(shapeFileString, ".prj");
                //if the prj file exists
                if (File.Exists(projectionPath))
                {
                    //read the projection info
                    SpatialReference srcSR = ReadShapeProjectionFile(projectionPath);
                    DepictionAccess.NotificationService.SendNotification(String.Format("This shapefile {0} is being projected to Mercator. This might take a while.", shapeFileString));
                    // A projection failure ends the run before any GML is written.
                    if (!ProjectLayerToWGS84(go, srcSR))
                    {
                        succeeded = false;
                        return;
                    }
                }

                var df = go.Data as DataFeatures;

                if (isCancelled)
                    return;

                // The null check on the result comes after the cancellation check.
                XmlDocument xmlDocument = FeaturesToGML.GetGML(df);

                if (isCancelled)
                    return;
               
                xmlDocument.Save(gmlFileString);
                // This is the only place succeeded becomes true, so cancellation or any early
                // return leaves the request unsuccessful.
                succeeded = true;
            }
            finally
            {
                waitHandle.Set();
            }
        }

        /// <summary>
        /// Reads the whole .prj text and passes it as a one-element array to ImportFromESRI. The
        /// WKT export only checks that parsing worked. On any exception it sends a notification and
        /// still returns the reference, so the caller goes on to project with it.
        /// </summary>
        public SpatialReference ReadShapeProjectionFile(string filename)
        {
            //read the text file location
            var reader = new StreamReader(filename);
            //read it in
            string fullText = reader.ReadToEnd();
            //turn it into a string array
            string[] strArray = new string[1];
            strArray[0] = fullText;
            // An empty WKT string creates an empty reference that the import fills in.
            var srcSR = new SpatialReference("");
            try
            {
                //convert the string array from esri
                srcSR.ImportFromESRI(strArray);
                string retval;
                //really just doing this to double check to make sure the projection information reads correctly but I could 
                //do something with it later

                srcSR.ExportToWkt(out retval);
            }
            catch (Exception ex)
            {
                string msg = String.Format("Depiction could not read {0} because of the following error:{1}", filename, ex.Message);
                DepictionAccess.NotificationService.SendNotification(msg);
            }
            return srcSR;
        }

        //projects it into WGS84: still not sure the best method for projecting layers but this seems to work.
        private bool ProjectLayerToWGS84(GeoObject go, SpatialReference srcSR)
        {
            try
            {
                var destSR = new SpatialReference("");

                // The target is geographic WGS84 longitude/latitude.
                destSR.SetWellKnownGeogCS("WGS84");
                //create a coordinate transformation from one projection to the other
                var ct = new CoordinateTransformation(srcSR, destSR);

                var df = go.Data as DataFeatures;
                if (df != null)
                {
                    foreach (Item item in df.Features)
                    {
                        var im = (ItemMember)item;
                        // Features with no geometries give null and are skipped.
                        List<ItemGeometry> geometries = FeatureAnalysis.GetAllGeometries(im);

                        if (geometries == null)
                            continue;
                        foreach (ItemGeometry geometry in geometries)
                        {
                            //project each geometry
                            ProjectGeometry(geometry.GeometryObject, ct);
                        }
                    }
                }

                // The source reference from ReadShapeProjectionFile is disposed here, but only
                // when projection succeeds.
                srcSR.Dispose();
                destSR.Dispose();
                ct.Dispose();
                return true;
            }
            catch(Exception)
            {
            }
            // Any exception while building the transformation or projecting returns false, and the
            // callback then marks the request failed.
            return false;
        }

        //this isn't being used right now
        private void ProjectPoint(Point p, CoordinateTransformation ct)
        {
            // A three-slot buffer receives x, y and z; the input z is passed as 0, so the point's
            // Z is overwritten.
            double[] xy = new double[3];
            ct.TransformPoint(xy, p.X, p.Y, 0);
            p.X = xy[0];
            p.Y = xy[1];
            p.Z = xy[2];
        }

        public string RequestGMLFileData(string filePathAndName, out Response responseOut)
        {
            // Stays false unless the callback reaches its save.
            succeeded = false;
            isCancelled = false;
            var fileInfo = new FileInfo(filePathAndName);
            // The output name is taken from the input name, for example roads.shp becomes
            // roads.shp.gml. Requesting the same file name again reuses that path.
            gmlFileString = Path.Combine(DepictionAccess.ApplicationPathService.TempFolderPath, fileInfo.Name + ".gml");
            shapeFileString = filePathAndName;
            ConvertShapeToGml();

            // IsRequestCanceled is not set, so a cancelled run shows only as IsRequestSuccessful
            // false.
            responseOut = new Response
            {
                ResponseFile = gmlFileString,
                IsRequestSuccessful = succeeded
            };

            return gmlFileString;
        }

        public void Cancel()
        {
            // Does not stop the read; the caller still waits for the callback, which then skips
            // its remaining steps.
            isCancelled = true;
        }
    }
}
