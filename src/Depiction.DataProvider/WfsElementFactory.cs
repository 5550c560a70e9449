/*
 * Fetches WFS features over the story's region synchronously and turns them into elements. The WFS
 * retriever writes a GML file, the adapter passes that file's path on, and the GML converter
 * builds elements of the given type; a data request made from the two runs them. The caller's
 * parameter dictionary is changed to ask for the WFS service type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.Core;
using static Depiction.Core.CommonData;
using Depiction.Core.Interface;
using Depiction.DomainModel.Data;
using Depiction.DomainModel.Interface;
using Depiction.DomainModel.Data.Adapters;
using Depiction.DomainModel.Data.Converters;

namespace Depiction.DataProvider
{
    public class WfsElementFactory : IWfsElementFactory
    {
        public IElement[] RequestElementsFromWfs(string sourceName, Dictionary<string, string> parameters, Uri wxsUri, string elementType, SourceType sourceType, out string errorMessage)
        {
            //  Our geocoder does not really handle what we get back from WFS, so we are going to
            //  have to build this by hand.
            parameters["ServiceType"] = "WFS";

            // The retriever is limited to the same region extent that the request data carries.
            IDataRetriever dataProvider = new WxsDataProvider(parameters, Story.RegionExtent);


            // The out parameter gets the no-data message up front, so it already holds it unless
            // the request yields elements.
            errorMessage = string.Format("This url returned no data in this region: {0}", wxsUri);

            LineStringHostSideViewToGMLFileDataAdapter gmlFileDataAdapter = new LineStringHostSideViewToGMLFileDataAdapter(dataProvider, wxsUri.ToString());
            GMLFileToElementConverter elementConverter = new GMLFileToElementConverter(elementType);
            IDataRequest request;

            var requestData = new RequestData { SourceName = sourceName, SourceType = sourceType, AutoAddToBackdrop = true, RegionExtent = Story.RegionExtent, AutoAddToStory = false };
            request = DataRequestFactory.CreateDataRequest(gmlFileDataAdapter,elementConverter,requestData);
            
            // Blocks until conversion has finished, so ElementsCreated can be read right after.
            request.RequestSync();

            // Both a null and an empty result return null with the message naming the URL.
            if (request.ElementsCreated == null || request.ElementsCreated.Count == 0)
            {
                errorMessage = string.Format("This url returned no data in this region: {0}", wxsUri.ToString());
                return null;
            }
            errorMessage = "";
            // Geocoded elements come first, then ungeocoded ones, in one array.
            return request.ElementsCreated.GeocodedElements.Concat(request.ElementsCreated.UngeocodedElements).ToArray();
        }
    }
}
