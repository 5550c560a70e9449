/*
 * Fetches OGC web services from a local HTTP server. The WFS test serves capabilities and feature
 * collections only to requests with Basic credentials for "ann"/"pw". It checks that the provider
 * asks for capabilities, then features, then features with a filter, and that parsing keeps only
 * the road inside the region. Each accepted request is logged, so the order of calls can be
 * asserted. The WMS test serves a small PNG. It checks that the GetMap query names the layer and a
 * 1024×512 size, and that the image info carries the requested corners.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.DataProvider;
using Depiction.DomainModel.Data;
using Depiction.DomainModel.Data.DataProviders;
using Xunit;

namespace Depiction.Tests
{
    [Collection("CommonData")]
    public class OgcImportTests
    {
        /// <summary>
        /// Minimal WFS 1.0.0 capabilities with one feature type, "topp:roads", titled "Roads", with
        /// a worldwide box. {0} is filled with the server address, so GetFeature requests come back
        /// to this server.
        /// </summary>
        private const string Capabilities = @"<WFS_Capabilities version=""1.0.0"" xmlns=""http://www.opengis.net/wfs"">
  <Capability><Request><GetFeature><DCPType><HTTP><Get onlineResource=""{0}?""/></HTTP></DCPType></GetFeature></Request></Capability>
  <FeatureTypeList><FeatureType><Name>topp:roads</Name><Title>Roads</Title>
    <LatLongBoundingBox minx=""-180"" miny=""-90"" maxx=""180"" maxy=""90""/></FeatureType></FeatureTypeList>
</WFS_Capabilities>";

        /// <summary>
        /// One road feature: {0} takes "lon,lat" pairs and {1} takes its NAME.
        /// </summary>
        private const string Road = @"<gml:featureMember><topp:roads><topp:the_geom><gml:LineString><gml:coordinates>{0}</gml:coordinates></gml:LineString></topp:the_geom><topp:NAME>{1}</topp:NAME></topp:roads></gml:featureMember>";

        /// <summary>
        /// A WFS on this machine that wants the user "ann"/"pw": one road inside the test region and
        /// one far outside it, the first alone when a single feature is asked for.
        /// </summary>
        private static string Answer(HttpListenerRequest request, string address, List<string> requests)
        {
            // Logs each request type, adding "+FILTER" when a FILTER parameter is present, so the
            // test can check the sequence.
            requests.Add(request.QueryString["REQUEST"] + (request.QueryString["FILTER"] != null ? "+FILTER" : ""));
            if (request.QueryString["REQUEST"] == "GetCapabilities")
                return string.Format(Capabilities, address);
            var roads = string.Format(Road, "10.1,50.1 10.2,50.2", "A1");
            // With MAXFEATURES=1 only A1 is returned. Otherwise "Far" is added at 100–101 E, 10–11
            // N, well outside the region of 10–11 E, 50–51 N.
            if (request.QueryString["MAXFEATURES"] != "1")
                roads += string.Format(Road, "100,10 101,11", "Far");
            return "<wfs:FeatureCollection xmlns:wfs=\"http://www.opengis.net/wfs\" xmlns:gml=\"http://www.opengis.net/gml\" xmlns:topp=\"http://topp.example\">" + roads + "</wfs:FeatureCollection>";
        }

        [Fact]
        public void WfsLayerIsFetchedWithTheUsersCredentialsAndReadInsideTheRegion()
        {
            var requests = new List<string>();
            // Basic credentials are "Basic " followed by the base64 of "user:password" in UTF-8.
            string expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("ann:pw"));
            // Assigned after the server is built; the answer function reads it when a request
            // arrives, which is after the assignment below.
            string address = null;
            using (var server = new LoopbackServer((request, response) =>
            {
                // A request without exactly this header gets 401 and "denied", and is not logged.
                response.StatusCode = request.Headers["Authorization"] == expected ? 200 : 401;
                return Encoding.UTF8.GetBytes(response.StatusCode == 200 ? Answer(request, address, requests) : "denied");
            }))
            {
                address = server.Address;
                using (var folder = new TestFolder())
                {
                    CommonData.depictionAccessInternalHandle.ApplicationPathService = folder;
                    // Top-left is 51 N, 10 E and bottom-right is 50 N, 11 E. A1's points,
                    // 10.1,50.1 and 10.2,50.2, lie inside.
                    var region = new BoundingBox(new LatitudeLongitude(51, 10), new LatitudeLongitude(50, 11));
                    // The layer is asked for by the title given in the capabilities, "Roads".
                    var parameters = new Dictionary<string, string> { { "LayerName", "Roads" }, { "ServiceType", "WFS" }, { "UserName", "ann" }, { "UserPassword", "pw" } };

                    Response response;
                    string gml = new WxsDataProvider(parameters, region).RequestGMLFileData(address, out response);

                    Assert.True(response.IsRequestSuccessful);
                    Assert.Equal(new[] { "GetCapabilities", "GetFeature", "GetFeature+FILTER" }, requests.ToArray());
                    // Parsing with the region leaves only A1, whose line has its 2 points.
                    var road = new OgrLayerParserUtility().GetFeaturesFromGmlFile(gml, region, address).Single();
                    Assert.Equal("A1", road.Fields["NAME"]);
                    Assert.Equal(2, road.OgrGeometry.NumPoints);
                }
            }
        }

        [Fact]
        public void WmsMapOfTheRegionIsFetchedWithItsCorners()
        {
            string query = null;
            using (var server = new LoopbackServer((request, response) =>
            {
                query = request.Url.Query;
                response.ContentType = "image/png";
                using (var map = new Bitmap(4, 2))
                using (var stream = new MemoryStream())
                {
                    map.Save(stream, ImageFormat.Png);
                    return stream.ToArray();
                }
            }))
            {
                var region = new BoundingBox(new LatitudeLongitude(51, 10), new LatitudeLongitude(50, 12));
                var provider = new WmsDataProvider(server.Address, "relief", region, "", "image/png", "", "Depiction.Plugin.Image", null);

                var info = (ImageElementInfo)provider.GetData(null);

                Assert.Contains("REQUEST=GetMap", query);
                Assert.Contains("LAYERS=relief", query);
                // The region is 2° wide and 1° tall, and the request asks for the same 2:1 ratio.
                // The server's 4×2 image is still what the info holds, with a width of 4.
                Assert.Contains("WIDTH=1024&HEIGHT=512", query);
                Assert.Equal(4, info.Map.Width);
                Assert.Equal(new LatitudeLongitude(51, 10), info.TopLeft);
                Assert.Equal(new LatitudeLongitude(50, 12), info.BottomRight);
            }
        }
    }
}
