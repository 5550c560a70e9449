using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using Depiction.API;
using Depiction.API.Interface;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.Core.Service;
using CarbonTools.Content.Features;
using CarbonTools.Content.OGC;
using CarbonTools.Content.OGC.Capabilities;
using CarbonTools.Content.OGC.WFS;
using CarbonTools.Content.OGC.GML;

namespace Depiction.DataProvider
{
    public class WxsDataProvider : IDataRetriever
    {
        private readonly Dictionary<string, string> filterParameters;
        private readonly IRegionExtent regionExtent;
        private IRepeatableRequest request;

        public WxsDataProvider(Dictionary<string, string> filterParameters, IRegionExtent regionExtent)
        {
            this.filterParameters = filterParameters;
            this.regionExtent = regionExtent;
        }

        public string RequestGMLFileData(string filePath, out Response responseOut)
        {
            string layerName=""; string serviceType=""; string userName=null; string userPassword=null;
            
            //get the layer name and server type from the provider's filters
            foreach (var pair in filterParameters)
            {
                switch (pair.Key)
                {
                    case "ServiceType": serviceType = pair.Value; break;
                    case "LayerName": layerName = pair.Value; break;
                    case "UserName": userName = pair.Value; break;
                    case "UserPassword": userPassword = pair.Value; break;
                }
            }

            string outputFilename = Path.Combine(DepictionAccess.ApplicationPathService.TempFolderPath,Guid.NewGuid()+"-"+serviceType+".gml");
            

            //  Construct the request, using the above varibale
            request = new WxsRequest(layerName, serviceType, outputFilename, filePath, regionExtent) { Credentials = string.IsNullOrEmpty(userName) ? null : new NetworkCredential(userName, userPassword) };

            var repeaterService = new RepeaterService(request, 5);
            repeaterService.Execute();
            
            responseOut = request.Response;

            // Query the response from the request object
            if(!request.Response.IsRequestSuccessful)
                return null;

            return outputFilename;
        }

        public void Cancel()
        {
            if(request!=null)request.Cancel();
        }
    }

    //The idea of the WxsRequest is to make this object as ignornat of the actually data we are asking for
    //as possible.
    internal class WxsRequest : IRepeatableRequest
    {
        private readonly string connectionString;
        private readonly string layerName;
        private readonly IRegionExtent regionExtent;
        private readonly Response response;
        private LayerItemWFS layerItem;
        string requestor;

        public NetworkCredential Credentials { get; set; }

        public WxsRequest(string layerName, string serverType, string outputFilename, string connectionString, IRegionExtent regionExtent)
        {
            //  This plugin only supports WFS
            if (serverType != "WFS")
                throw new Exception("Only Support WFS");
            this.layerName = layerName;
            this.connectionString = connectionString;

            this.regionExtent = regionExtent;

            response = new Response { ResponseFile = outputFilename };
        }

        public string Requestor
        {
            get => requestor;
            set => requestor = value;
        }

        public Response Response
        {
            get
            {
                return response;
            }
        }

        public void Execute()
        {
            try
            {
                var sourceOGCCapabilities = new SourceOGCCapabilities
                {
                    Address = new Uri(connectionString),
                    ServiceType = OGCServiceTypes.WFS,
                    Credentials = Credentials
                };

                var handlerOGCCapabilities = new HandlerOGCCapabilities(sourceOGCCapabilities);
                //We will be requesting GetCapabilities from the Wxs Server
                handlerOGCCapabilities.GetCapabilities();

                if (handlerOGCCapabilities.Data != null && ((DataOGCCapabilities)handlerOGCCapabilities.Data).LayerItems != null && ((DataOGCCapabilities)handlerOGCCapabilities.Data).LayerItems.Count == 0)
                {
                    //If we did not succeed, try version 1.0.0
                    if (sourceOGCCapabilities.ServiceType == OGCServiceTypes.WFS)
                    {
                        //The First time we do this, we get capabilites, then we get features
                        sourceOGCCapabilities.Version = "1.0.0";
                        //We will be requesting GetCapabilities from the Wxs Server
                        handlerOGCCapabilities = new HandlerOGCCapabilities(sourceOGCCapabilities);
                        handlerOGCCapabilities.GetCapabilities();
                    }
                }

                //Get the ogc capabilities data from the OGC Capabilities Handler
                var dataOGCCapabilities = handlerOGCCapabilities.Data as DataOGCCapabilities;

                var sourceWfs = new SourceWFS { Credentials = Credentials };

                //Find the CarbonTools layer item with the title that matches what we are looking for
                layerItem = GetLayerItemFromOGCData(layerName, dataOGCCapabilities);

                if (layerItem == null)
                {
                    DepictionAccess.NotificationService.SendNotification(String.Format("Layer name: {0} not found at WFS server {1}", layerName, connectionString));
                    response.IsRequestSuccessful = false;
                    return;
                }

                var boundingBoxes = layerItem.GetBoundingBoxes();

                if (boundingBoxes != null)
                    sourceWfs.BBox = boundingBoxes[0].Clone() as CarbonTools.BoundingBox;
                else
                    sourceWfs.BBox = layerItem.LLBoundingBox.Clone() as CarbonTools.BoundingBox;

                if (sourceWfs.BBox == null)
                {
                    response.IsRequestSuccessful = false;
                    return;
                }

                sourceWfs.BBox.Set(
                    regionExtent.Left,
                    regionExtent.Bottom,
                    regionExtent.Right,
                    regionExtent.Top);

                //get the Features
                sourceWfs.Format = GmlVersions.GML2;
                bool hackIsIceland = connectionString.Contains("portal.wfs-host.example");

                DataFeatures df;
                if (hackIsIceland)
                {
                    df = GetDepictionWFSData(dataOGCCapabilities, sourceWfs);
                }
                else
                {
                    df = GetStandardWFSData(dataOGCCapabilities, sourceWfs);
                }


                XmlDocument xmlDocument = FeaturesToGML.GetGML(df);
                if (xmlDocument != null)
                {
                    xmlDocument.Save(response.ResponseFile);
                    response.IsRequestSuccessful = true;
                    return;
                }
                if (df == null || df.Features == null)
                {
                    response.ResponseFile = null;
                    response.IsRequestSuccessful = false;
                    return;
                }
                    
            }
            catch(CarbonTools.CarbonToolsException e)
            {
                lastErrorMessage = e.Message;
            }
            response.IsRequestSuccessful = false;
        }

        string lastErrorMessage = "";
        public string LastErrorMessage
        {
            get
            {
                return lastErrorMessage;
            }
        }

        public void Cancel()
        {
            if (response != null)
            {
                response.IsRequestCanceled = true;
            }
        }

        private DataFeatures GetDepictionWFSData(DataOGCCapabilities ogcData, SourceWFS source)
        {
            source.UseBoundingBoxFilter = true;

            //Get the address of the feature server
            SetWfsAddressAndLayer(ogcData, source);

            var handlerWFS = new HandlerWFS(source);
            handlerWFS.UseSchema = false;

            //send the GetFeature request to the WFS Server
            handlerWFS.GetFeature();

            //get the features from the request and copy then into the Features list of the Data  
            return handlerWFS.Data as DataFeatures;
        }

        private DataFeatures GetStandardWFSData(DataOGCCapabilities ogcData, SourceWFS source)
        {
            //Get the address of the feature server
            SetWfsAddressAndLayer(ogcData, source);

            //Find the geometry of the sample category
            HandlerWFS handlerGetAnyFeature = SetWfsGeometryFilter(source);

            //Get the features based on the geometry matching the category
            handlerGetAnyFeature.GetFeature();

            return handlerGetAnyFeature.Data as DataFeatures;
        }

        private HandlerWFS SetWfsGeometryFilter(SourceWFS source)
        {
            //Retrieve a single feature as a sample of what the schema should be
            source.UseBoundingBoxFilter = true;
            source.MaxFeatures = 1;


            var handlerGetAnyFeature = new HandlerWFS(source);
            handlerGetAnyFeature.UseSchema = false;
            handlerGetAnyFeature.GetFeature();

            // Make sure the handler was able to find some data.
            var df = handlerGetAnyFeature.Data as DataFeatures;
            if (df != null && df.Features == null)
            {
                source.Format = GmlVersions.SVG10;
                handlerGetAnyFeature.GetFeature();
                df = handlerGetAnyFeature.Data as DataFeatures;
            }

            if (df != null && df.Features != null && df.HasData())
            {
                //Get the geometry of the first item in the Features sample data
                var itemGeometry = FeatureAnalysis.GetGeometry(df.Features[0] as ItemMember);

                if (itemGeometry != null)
                {
                    //Get the geometry filter property from the first feature sample item
                    if (string.IsNullOrEmpty(itemGeometry.Parent.Prefix))
                        source.FilterProperty = itemGeometry.Parent.Name;
                    else
                        source.FilterProperty = itemGeometry.Parent.Prefix + ":" + itemGeometry.Parent.Name;

                    source.UseBoundingBoxFilter = true;
                    source.MaxFeatures = -1;
                }
            }

            return handlerGetAnyFeature;
        }


        private void SetWfsAddressAndLayer(DataOGCCapabilities ogcData, SourceWFS source)
        {
            if (ogcData != null)
            {
                //Find the GetFeature type
                RequestItem requestItem = ogcData.RequestItems.Find("GetFeature");

                string address = null;
                //Try for the post - that's better
                if (requestItem != null) address = requestItem.GetDCPOnlineResource("HTTP", "POST");
                //If post doesn't work fill back to get
                if (address == null && requestItem != null) address = requestItem.GetDCPOnlineResource("HTTP", "GET");
                if (address != null) source.Address = new Uri(address);
                source.Layers.Add(new WFSLayerType(layerItem.Name));
            }
        }

        private static LayerItemWFS GetLayerItemFromOGCData(string layerName, DataOGCCapabilities ogcData)
        {
            //Get the feature layer
            if (ogcData != null && ogcData.LayerItems != null)
            {
                //First try matching title
                foreach (var layerItem in ogcData.LayerItems)
                {
                    if (layerItem.Title == layerName)
                        return layerItem as LayerItemWFS;
                }
                //Then try matching name
                foreach (var layerItem in ogcData.LayerItems)
                {
                    if (layerItem.Name == layerName)
                        return layerItem as LayerItemWFS;
                }
            }
            return null;
        }
    }
}
