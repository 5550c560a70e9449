extern alias standin;
using System;
using System.IO;
using System.Linq;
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
            Settings.Default.WebServiceAddress = "http://localhost:" + FreePort() + "/DepictionWebService";
            Settings.Default.PortalAddress = "http://localhost:" + FreePort() + "/portal/";
            Server = new StandInServer(Settings.Default.WebServiceAddress, Settings.Default.PortalAddress, Folder.Root);
        }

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

        public WebServiceTests(StandInServers servers)
        {
            this.servers = servers;
        }

        private string[] LoggedMetrics()
        {
            var log = Path.Combine(servers.Folder.Root, "metrics.log");
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

        [Fact]
        public void MetricsReachTheServiceWithTheirKeyAndAnEmptyQueueSendsNothing()
        {
            WebServiceFacade.SendMetrics(WebServiceFacade.Metric(MetricType.StoryElementAdded, ".csv", "trial-key"),
                                         WebServiceFacade.Metric(MetricType.NavigateMenu, "Help", "trial-key"));
            Assert.Equal(new[] { "trial-key\tStoryElementAdded\t.csv", "trial-key\tNavigateMenu\tHelp" },
                         LoggedMetrics().Select(l => l.Substring(l.IndexOf('\t') + 1)));

            WebServiceFacade.LogQueuedMetrics();
            Assert.Equal(2, LoggedMetrics().Length);
        }

        [Fact]
        public void ARegionsCodesGiveItsQuickstartPortalSources()
        {
            var box = new BoundingBox(new LatitudeLongitude(47.7, -122.5), new LatitudeLongitude(47.5, -122.2));
            var codes = WebServiceFacade.GetRegionCodesForRegion(box);
            Assert.Equal(new[] { "N40W130" }, codes);

            var sources = WebServiceFacade.GetQuickstartSourcesByRegionCodes(codes);
            var water = Assert.Single(sources, s => s.ElementType == "WaterBody");
            Assert.Equal("Portal", water.DataFacade);
            Assert.Equal("water-N40W130", water.Parameters["catalogid"]);
        }

        [Fact]
        public void TheWebGeocoderFindsWhatTheServiceKnowsAndSaysWhatItDoesNot()
        {
            var geocoder = new DepictionWebServiceGeocoder();

            var found = geocoder.GeocodeAddress("N40W130");
            Assert.True(found.IsValid);
            Assert.Equal(45, found.Position.Latitude);
            Assert.Equal(-125, found.Position.Longitude);
            var unknown = geocoder.GeocodeAddress("Nowhere street 1");
            Assert.False(unknown.IsValid);
            Assert.Contains("Nowhere street 1", unknown.ErrorMessage);
        }

        [Fact]
        public void APublishedDepictionIsUploadedWithItsSiteAndOneWithoutCredentialsIsRefused()
        {
            var story = Path.Combine(servers.Folder.Root, "story.dpn");
            var site = Path.Combine(servers.Folder.Root, "story.sfw");
            File.WriteAllText(story, "the story");
            File.WriteAllText(site, "the site");

            WebServiceFacade.DoPublishToWeb("user", "pw", "Flood plan", "A plan", "story.dpn", new[] { "flood" }, story, site);
            var published = Path.Combine(servers.Folder.Root, "published", "Flood_plan");
            Assert.Equal("the story", File.ReadAllText(Path.Combine(published, "story.dpn")));
            Assert.Equal("the site", File.ReadAllText(Path.Combine(published, "site.sfw")));

            Assert.Throws<FaultException>(() => WebServiceFacade.DoPublishToWeb("user", "", "Other", "", "story.dpn", new string[0], story, site));
        }

        [Fact]
        public void AnUnreachableServiceGivesNoCodesAndNoError()
        {
            var address = Settings.Default.WebServiceAddress;
            Settings.Default.WebServiceAddress = "http://localhost:" + StandInServers.FreePort() + "/DepictionWebService";
            try
            {
                WebServiceFacade.SendMetrics(WebServiceFacade.Metric(MetricType.Started, "", "key"));
                Assert.Null(WebServiceFacade.GetRegionCodesForRegion(new BoundingBox()));
            }
            finally
            {
                Settings.Default.WebServiceAddress = address;
            }
        }
    }
}
