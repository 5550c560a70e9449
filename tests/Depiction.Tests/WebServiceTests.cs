/*
 * Runs the web-service facade and geocoder against a StandInServer whose service and portal listen
 * on free loopback ports, with the program's settings pointed at both. StandInServers is a class
 * fixture, so one server and one folder serve every test of WebServiceTests and are disposed after
 * the last. The CommonData collection keeps these tests apart from others that share static state.
 */
extern alias standin;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Depiction.API.ValueObject;
using Depiction.DomainModel.Properties;
using Depiction.DomainModel.Service.Geocoder;
using Depiction.DomainModel.UnifiedDepictionWebService;
using Depiction.DomainModel.WebService;
using standin::DepictionWebService;
using Xunit;

namespace Depiction.Tests
{
    /// <summary>
    /// The web service and portal stand-ins on free loopback ports, with the program's settings pointed at them.
    /// </summary>
    public sealed class StandInServers : IDisposable
    {
        public readonly TestFolder Folder = new TestFolder();
        public readonly StandInServer Server;

        public StandInServers()
        {
            // The settings are set before the server is built, and the server is given the same
            // addresses, so the facade and the server agree.
            Settings.Default.WebServiceAddress = "http://localhost:" + FreePort() + "/DepictionWebService";
            Settings.Default.PortalAddress = "http://localhost:" + FreePort() + "/portal/";
            Server = new StandInServer(Settings.Default.WebServiceAddress, Settings.Default.PortalAddress, Folder.Root);
        }

        /// <summary>
        /// Binding to port 0 lets the system pick an unused loopback port, which is read and then
        /// released. Another process could take it before it is bound again.
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            Server.Dispose();
            Folder.Dispose();
        }
    }

    [Collection("CommonData")]
    public class WebServiceTests : IClassFixture<StandInServers>
    {
        private readonly StandInServers servers;
        private readonly BoundingBox seattle = new BoundingBox(new LatitudeLongitude(47.7, -122.5), new LatitudeLongitude(47.5, -122.2));

        public WebServiceTests(StandInServers servers)
        {
            this.servers = servers;
        }

        [Fact]
        public void ARegionsCodesGiveItsQuickstartPortalSources()
        {
            var codes = WebServiceFacade.GetRegionCodesForRegion(seattle);
            Assert.NotEmpty(codes);

            var sources = WebServiceFacade.GetQuickstartSourcesByRegionCodes(codes);
            // Among the sources for those codes is a WaterBody from the Portal facade with a
            // catalogid parameter.
            Assert.Contains(sources, s => s.ElementType == "WaterBody" && s.DataFacade == "Portal" && s.Parameters.ContainsKey("catalogid"));
        }

        [Fact]
        public void TheWebGeocoderFindsWhatTheServiceKnowsAndSaysWhatItDoesNot()
        {
            var geocoder = new DepictionWebServiceGeocoder();

            // The first region code for Seattle serves as an address the service knows.
            var found = geocoder.GeocodeAddress(WebServiceFacade.GetRegionCodesForRegion(seattle)[0]);
            Assert.True(found.IsValid);
            var unknown = geocoder.GeocodeAddress("Nowhere street 1");
            Assert.False(unknown.IsValid);
            Assert.Contains("Nowhere street 1", unknown.ErrorMessage);
        }

        [Fact]
        public void APublishedDepictionIsUploadedAndARefusalReachesTheCallerAsAFault()
        {
            var story = Path.Combine(servers.Folder.Root, "story.dpn");
            var site = Path.Combine(servers.Folder.Root, "story.sfw");
            File.WriteAllText(story, "the story");
            File.WriteAllText(site, "the site");

            WebServiceFacade.DoPublishToWeb("user", "pw", "Flood plan", "A plan", "story.dpn", new[] { "flood" }, story, site);
            // An empty password is refused, and the refusal reaches the caller as a
            // FaultException.
            Assert.Throws<FaultException>(() => WebServiceFacade.DoPublishToWeb("user", "", "Other", "", "story.dpn", new string[0], story, site));
        }

        [Fact]
        public void AnUnreachableServiceGivesNoCodesAndNoError()
        {
            var address = Settings.Default.WebServiceAddress;
            // This is a freshly probed port, which nothing here listens on.
            Settings.Default.WebServiceAddress = "http://localhost:" + StandInServers.FreePort() + "/DepictionWebService";
            try
            {
                // Neither call may throw; the region lookup gives null instead of codes.
                WebServiceFacade.SendMetrics(WebServiceFacade.Metric(MetricType.Started, "", "key"));
                Assert.Null(WebServiceFacade.GetRegionCodesForRegion(new BoundingBox()));
            }
            finally
            {
                // The address is restored in finally because the fixture's server is shared with
                // the other tests of the class.
                Settings.Default.WebServiceAddress = address;
            }
        }
    }
}
