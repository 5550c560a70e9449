/*
 * Uses servers from the class fixture to query a portal catalogue for a box around Seattle. The
 * item request fills Items asynchronously, and exactly one item must be a WFS service. Its title
 * is looked up again through the element factory by catalogue id, and an unknown id gives no
 * entry. Retrieving that item's GML for the box must give one coordinates list whose pairs all lie
 * within the box.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.PortalAccess;
using Depiction.PortalAccess.Service;
using Xunit;

namespace Depiction.Tests
{
    [Collection("CommonData")]
    public class PortalTests : IClassFixture<StandInServers>
    {
        private readonly StandInServers servers;
        private readonly BoundingBox seattle = new BoundingBox(new LatitudeLongitude(47.7, -122.5), new LatitudeLongitude(47.4, -122.2));

        public PortalTests(StandInServers servers)
        {
            this.servers = servers;
        }

        [Fact]
        public void APortalItemOfTheRegionGivesItsTitleAndItsFeaturesInTheRegionAsGml()
        {
            CommonData.depictionAccessInternalHandle.ApplicationPathService = servers.Folder;
            var accessor = new PortalAccessor();
            accessor.RequestItemsForRegionAsynchronously(seattle);
            // Polls until at least one item arrives or 30000 ms pass; on timeout SpinUntil returns
            // false and the assertion fails.
            Assert.True(SpinWait.SpinUntil(() => accessor.Items.Count > 0, 30000));
            var water = Assert.Single(accessor.Items, e => e.Service == "WFS");
            // The factory finds the entry from the "portalcatalogid" parameter.
            Assert.Equal(water.Title, new PortalElementFactory().GetPortalEntryTitle(new Dictionary<string, string> { { "portalcatalogid", water.Id } }));
            Assert.Null(new PortalService().GetEntry("999999"));

            Response response;
            var gml = new PortalDataRetriever(new PortalService().GetEntry(water.Id), seattle).RequestGMLFileData(null, out response);

            Assert.True(response.IsRequestSuccessful);
            var features = XDocument.Load(gml);
            XNamespace g = "http://www.opengis.net/gml";
            var corners = ((string)features.Root.Descendants(g + "coordinates").Single()).Split(' ');
            // Five "lon,lat" pairs are expected, each checked against the box's longitude and
            // latitude ranges.
            Assert.Equal(5, corners.Length);
            foreach (var corner in corners)
            {
                var lonLat = corner.Split(',');
                // Parsed with the invariant culture, so the decimal point reads the same on any
                // locale.
                Assert.InRange(double.Parse(lonLat[0], System.Globalization.CultureInfo.InvariantCulture), -122.5, -122.2);
                Assert.InRange(double.Parse(lonLat[1], System.Globalization.CultureInfo.InvariantCulture), 47.4, 47.7);
            }
        }
    }
}
