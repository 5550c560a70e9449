/*
 * Stand-in for the product's web service (the real one can't be had). It answers from the request:
 * region codes are the 10-degree cells a box touches ("N40W130" is 40..50 N, 130..120 W), each
 * region has an elevation and a water-body entry in the stand-in portal, an address that is a
 * region code geocodes to the cell's centre, metrics are appended to metrics.log and published
 * depictions are stored under published/ in the storage folder. The Quickstart sources of regions
 * are their portal entries and the gatherer add-ins that serve them (the world-wide ones
 * everywhere, the United States ones, with the address geocoder, in cells of 20..50 N, 130..60 W),
 * each by the name its add-in registers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Depiction.DomainModel.UnifiedDepictionWebService;
using Depiction.DomainModel.WebService;

namespace DepictionWebService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class WebServiceStandIn : IUnifiedDepictionWebService
    {
        private readonly string storageFolder;

        public WebServiceStandIn(string storageFolder)
        {
            this.storageFolder = storageFolder;
            Directory.CreateDirectory(storageFolder);
        }

        public void LogMetrics(UsageMetric[] metrics)
        {
            File.AppendAllLines(Path.Combine(storageFolder, "metrics.log"),
                metrics.Select(m => string.Join("\t", m.Time.ToString("o"), m.Key, m.Type, m.Detail)));
        }

        public string[] GetRegionCodes(double top, double left, double bottom, double right)
        {
            return RegionCodes(top, left, bottom, right);
        }

        public static string[] RegionCodes(double top, double left, double bottom, double right)
        {
            var codes = new List<string>();
            for (var lat = Cell(Math.Min(top, bottom), 90); lat <= Cell(Math.Max(top, bottom), 90); lat += 10)
                for (var lon = Cell(Math.Min(left, right), 180); lon <= Cell(Math.Max(left, right), 180); lon += 10)
                    codes.Add(string.Format(CultureInfo.InvariantCulture, "{0}{1:00}{2}{3:000}",
                        lat < 0 ? 'S' : 'N', Math.Abs(lat), lon < 0 ? 'W' : 'E', Math.Abs(lon)));
            return codes.ToArray();
        }

        private static int Cell(double degrees, double limit)
        {
            return (int)Math.Floor(Math.Max(-limit, Math.Min(limit - 0.001, degrees)) / 10) * 10;
        }

        public QuickstartItem[] GetQuickstartSources(string[] regionCodes)
        {
            var items = new List<QuickstartItem>();
            foreach (var code in regionCodes.Where(c => ParseRegionCode(c) != null))
            {
                items.Add(Item("Elevation " + code, "Terrain elevation of region " + code, "Elevation", "Portal", "catalogid", PortalStandIn.ElevationEntry + code));
                items.Add(Item("Water bodies " + code, "Lakes and rivers of region " + code, "WaterBody", "Portal", "catalogid", PortalStandIn.WaterEntry + code));
                items.Add(Item("Water bodies " + code + " (portal gatherer)", "Lakes and rivers of region " + code, "ElementGatherer", "PortalElementGatherer",
                               "portalcatalogid", PortalStandIn.WaterEntry + code));
            }
            var cells = regionCodes.Select(ParseRegionCode).Where(c => c != null).ToList();
            if (cells.Count > 0)
            {
                items.Add(Item("Street Map (OpenStreetMap)", "OpenStreetMap's street map of the region as an image", "ElementGatherer", "OpenStreetMapsGatherer"));
                items.Add(Item("Road Network (OpenStreetMap)", "OpenStreetMap's roads of the region as a road network", "ElementGatherer", "OpenStreetMapRoadNetworkGatherer.6"));
                items.Add(Item("Imagery (NASA Landsat 7)", "Landsat 7 imagery of the region", "ElementGatherer", "NASAJPLGatherer"));
            }
            if (cells.Any(c => c[0] >= 20 && c[0] < 50 && c[1] >= -130 && c[1] < -60))
            {
                items.Add(Item("Imagery (NAIP)", "Aerial imagery of the region", "ElementGatherer", "NAIPGatherer"));
                items.Add(Item("Imagery (TerraServer)", "Aerial photographs of the region", "ElementGatherer", "TerraServerSatelliteGatherer"));
                items.Add(Item("Topographic Map (TerraServer)", "Topographic map of the region", "ElementGatherer", "TerraServerTopoGatherer"));
                items.Add(Item("Imagery - Urban Hi-Res (TerraServer)", "High-resolution imagery of the region's towns", "ElementGatherer", "TerraServerUrbanGatherer"));
                items.Add(Item("Weather Forecast (NOAA 24-hour)", "Forecasts over the region", "ElementGatherer", "UnitedStatesNationalWeather24HourGathererV2"));
                items.Add(Item("Flood Hazard Map SFHA (FEMA)", "Flood hazard zones of the region", "ElementGatherer", "FloodMapGatherer",
                               "portalcatalogid", PortalStandIn.FloodEntry));
                items.Add(Item("Address geocoder", "Finds addresses", "Geocoder", "ElementGeocoder", "URI", GeocoderAddress));
            }
            return items.ToArray();
        }

        /// <summary>The geocoder's address, reached through the map-services stand-in as the web proxy (it answers any request with a location).</summary>
        private const string GeocoderAddress = "http://geocoder.example/geocode?output=xml";

        private static QuickstartItem Item(string name, string description, string elementType, string dataFacade, params string[] parameters)
        {
            var item = new QuickstartItem { Name = name, Description = description, ElementType = elementType, DataFacade = dataFacade };
            for (int i = 0; i + 1 < parameters.Length; i += 2)
                item.Parameters[parameters[i]] = parameters[i + 1];
            return item;
        }

        /// <returns>South and west edge of the region's cell, or null when the text is no region code.</returns>
        public static int[] ParseRegionCode(string code)
        {
            code = (code ?? "").Trim().ToUpperInvariant();
            if (code.Length != 7 || "NS".IndexOf(code[0]) < 0 || "EW".IndexOf(code[3]) < 0) return null;
            int lat, lon;
            if (!int.TryParse(code.Substring(1, 2), out lat) || !int.TryParse(code.Substring(4, 3), out lon)) return null;
            return new[] { code[0] == 'S' ? -lat : lat, code[3] == 'W' ? -lon : lon };
        }

        public double[] Geocode(string address)
        {
            var cell = ParseRegionCode(address);
            return cell == null ? new double[0] : new double[] { cell[0] + 5, cell[1] + 5 };
        }

        public void PublishToWeb(PublishedDepiction depiction)
        {
            if (string.IsNullOrEmpty(depiction.UserName) || string.IsNullOrEmpty(depiction.Password))
                throw new FaultException("A user name and password are needed to publish.");
            var name = string.Concat((depiction.Title ?? "").Select(c => char.IsLetterOrDigit(c) ? c : '_'));
            var folder = Path.Combine(storageFolder, "published", name);
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(depiction.FileName)), depiction.Depiction);
            File.WriteAllBytes(Path.Combine(folder, "site.sfw"), depiction.WebSite);
            File.WriteAllLines(Path.Combine(folder, "about.txt"), new[] { depiction.UserName, depiction.Title, depiction.Description,
                                                                            string.Join(",", depiction.Tags ?? new string[0]) });
        }
    }
}
