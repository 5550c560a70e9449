/*
 * Elevation for a region from a WMS: GetMap in the given format (a GeoTIFF of heights) for the
 * region, saved as a temporary .tif for the terrain converter, which places it over the region
 * when the file carries no placement of its own.
 */
using System;
using System.IO;
using System.Net;
using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.DomainModel.Data;
using Depiction.DomainModel.Data.DataProviders;
using Depiction.DomainModel.Interface;

namespace Depiction.MapService.Data
{
    public class CoverageDataProvider : IDataProvider
    {
        private readonly BoundingBox region;
        private WebClient client;

        public CoverageDataProvider(BoundingBox region, string serverUrl, string layerName, string imageFormat, string request, string style)
        {
            this.region = region;
            if (request != "GetMap")
                throw new NotSupportedException("Only WMS GetMap coverage requests are made: " + request);
            Url = WmsDataProvider.GetMapUrl(serverUrl, layerName, region, style, imageFormat, null);
        }

        public string Url { get; private set; }

        public object GetData(RequestData requestData)
        {
            byte[] data = WmsDataProvider.Download(Url, client = new WebClient());
            if (data == null)
                return null;
            string file = Path.Combine(DepictionAccess.ApplicationPathService.TempFolderPath, Guid.NewGuid() + ".tif");
            File.WriteAllBytes(file, data);
            return file;
        }

        public void Cancel()
        {
            if (client != null)
                client.CancelAsync();
        }
    }
}
