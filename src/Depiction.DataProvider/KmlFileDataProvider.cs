/*
 * Converts a KML or KMZ file into a GML file in the temp folder, blocking the caller until an
 * asynchronous CarbonTools read finishes. RequestGMLFileData resets the shared flags, picks the
 * output path and calls ConvertKmlToGml, which starts the read and waits on the event.
 * handler_OperationDone flattens the features, turns them into GML and saves it. Its finally block
 * signals the event, so the caller is released on every path. Cancel only sets a flag that the
 * callback checks between steps.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml;
using CarbonTools.Content.Features;
using CarbonTools.Content.GoogleEarth.KmlKmz;
using CarbonTools.Content.OGC.GML;
using CarbonTools.Data;
using Depiction.API;
using Depiction.Core.Entity;
using Depiction.Core.Interface;

namespace Depiction.DataProvider
{
    public class KmlFileDataProvider : IDataRetriever
    {
        /// <summary>
        /// Set by Cancel and read by the callback before each costly step; read again after the
        /// wait to fill IsRequestCanceled.
        /// </summary>
        bool isCancelled;
        HandlerKmlKmz handler;
        string kmlFileString;
        string gmlFileString;
        bool succeeded;
        /// <summary>
        /// Auto-reset, so each Set releases one WaitOne and the event drops back to unsignalled for
        /// the next request.
        /// </summary>
        EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

        private void ConvertKmlToGml()
        {
            var source = new SourceKmlKmz { URI = kmlFileString };
            handler = new HandlerKmlKmz(source) { Synchronous = false };
            handler.OperationDone += new EventHandler(handler_OperationDone);
            handler.ReadFile();
            // Returns only after handler_OperationDone runs its finally block.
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

                var go = new GeoObject(handler);
                var df = go.Data as DataFeatures;
                // Yields null when the handler produced no DataFeatures or no feature list.
                DataFeatures extracted = ExtractFeatures(df);

                if (isCancelled)
                    return;

                XmlDocument xmlDocument = FeaturesToGML.GetGML(extracted);
                if (xmlDocument == null)
                {
                    // The output file is not written on this path, so the response reports
                    // failure.
                    DepictionAccess.NotificationService.SendNotification(String.Format("Could not understand the contents of the GML file: {0}", kmlFileString));
                    succeeded = false;
                    return;
                }

                if (isCancelled)
                    return;

                // A cancelled run skips this save; the response then reports failure through
                // isCancelled even though succeeded stays true.
                xmlDocument.Save(gmlFileString);
            }
            finally
            {
                waitHandle.Set();
            }
        }

        //flattens every feature into members holding their elements and a single geometry member
        private static DataFeatures ExtractFeatures(DataFeatures df)
        {
            if (df == null || df.Features == null)
                return null;

            var result = new DataFeatures();
            result.Features = new ItemList();

            foreach (Item item in df.Features)
            {
                var member = new ItemMember { Name = item.Name };

                // Each top-level feature is cast to ItemMember; child items that are not members
                // are skipped. For example, a feature with two member children, one of them
                // holding a geometry, becomes two copies, and only the second ends with a GEOMETRY
                // member.
                foreach (Item child in ((ItemMember)item).Items)
                {
                    var childMember = child as ItemMember;
                    if (childMember == null)
                        continue;

                    var copy = new ItemMember { Name = childMember.Name, Attributes = childMember.Attributes };
                    foreach (ItemElement element in FeatureAnalysis.GetAllElements(childMember))
                    {
                        copy.Items.Add(element);
                    }

                    ItemGeometry geometry = FeatureAnalysis.GetGeometry(childMember);
                    if (geometry != null)
                    {
                        // The single geometry is wrapped in its own member and appended after all
                        // the copied elements.
                        var geometryMember = new ItemMember { Name = "GEOMETRY" };
                        geometryMember.Items.Add(geometry);
                        copy.Items.Add(geometryMember);
                    }

                    member.Items.Add(copy);
                }

                result.Features.Add(member);
            }

            return result;
        }

        public string RequestGMLFileData(string filePath, out Response responseOut)
        {
            // Starts true; only the callback's failure branches clear it.
            succeeded = true;
            isCancelled = false;
            kmlFileString = filePath;
            // A GUID name keeps successive requests from writing to the same file.
            gmlFileString = Path.Combine(DepictionAccess.ApplicationPathService.TempFolderPath, Guid.NewGuid() + ".gml");
            ConvertKmlToGml();

            responseOut = new Response
            {
                ResponseFile = gmlFileString,
                IsRequestSuccessful = succeeded && !isCancelled,
                IsRequestCanceled = isCancelled
            };

            return gmlFileString;
        }

        public void Cancel()
        {
            isCancelled = true;
        }
    }
}
