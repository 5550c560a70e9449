/*
 * Gathers NOAA 24-hour forecast points over a bounding box as Depiction elements. GatherElements
 * asks splitRegionIntoGrid for a grid of interior points in batches of up to 30. It turns each
 * batch into one WFS GetFeature URL, and getElements downloads and parses that response, handing
 * each Forecast_Gml2Point node to buildElement. State shared across these calls: forecastDate is
 * set before each batch and read by buildElement for the display name, and IsCanceled is set by
 * Cancel and polled throughout download and parsing, where it makes the whole gather return null.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.ElementGatherer.AddinView.V101j;

namespace UnitedStatesNationalWeatherGatherer
{
    [AddIn("UnitedStatesNationalWeather24HourGathererV2")]
    public class UnitedStatesNationalWeatherGatherer : ElementGathererAddinView, IElementGatherer, IElementGathererChangeTitle, IDataRequestView
    {
        private const string name = "Weather Forecast (NOAA 24-hour)";
        /// <summary>
        /// Batch size limit; splitRegionIntoGrid starts a new batch each time the current one
        /// reaches this many points, so each request URL lists at most 30 points.
        /// </summary>
        private const int maxPointsPerQuery = 30;
        /// <summary>
        /// Overwritten before every batch request, so each element's display name shows when its
        /// own batch was requested.
        /// </summary>
        private DateTime forecastDate;

        public event Action<int> ReportProgress;

        public event Action<string> ChangeTitle;

        public void Cancel()
        {
            // Nothing shown resets this flag, so after a cancel any later gather that reaches a
            // download returns null.
            IsCanceled = true;
        }

        public string ToolTipText
        {
            get { return name; }
        }

        public string DisplayName
        {
            get { return name; }
        }

        public string HoverText
        {
            get { return name; }
        }

        public bool IsCanceled { get; private set; }

        public bool IsRefreshable
        {
            get { return false; }
        }

        public bool IsQuickStart
        {
            get { return false; }
        }

        /// <summary>
        /// Points are formatted with the invariant culture so decimals always use dots in the URL.
        /// If any batch returns null because of a cancel, the whole result is null and elements
        /// from earlier batches are dropped.
        /// </summary>
        public IElement[] GatherElements(BoundingBox area, Dictionary<string, string> parameters)
        {
            var batches = splitRegionIntoGrid(area);

            var elements = new List<IElement>();
            foreach (var batch in batches)
            {
                // For example, two points (47.5, -122.3) and (47.6, -122.2) build "47.5,-122.3
                // 47.6,-122.2 ", and the trailing space is trimmed below.
                var points = string.Empty;
                foreach (var latLong in batch)
                    points += string.Format(CultureInfo.InvariantCulture, "{0},{1} ", latLong.Latitude, latLong.Longitude);

                forecastDate = DateTime.Now;
                var url =
                    string.Format(CultureInfo.InvariantCulture,
                        "http://www.weather.gov/forecasts/xml/OGC_services/ndfdOWSserver.php?SERVICE=WFS&Request=GetFeature&VERSION=1.0.0&latLonList={0}&TYPENAME=Forecast_Gml2Point&PropertyName=maxt,mint,pop12,wspd,wdir,wx,qpf",
                        points.Trim());

                var found = getElements(url, 0);
                if (found == null) return null;
                elements.AddRange(found);
            }

            return elements.ToArray();
        }

        public bool CanBeUsedForDetails
        {
            get { return false; }
        }

        public bool IsLiveFeed
        {
            get { return false; }
        }

        /// <summary>
        /// Retries by calling itself with a higher exceptionCount. A WebException retries while the
        /// count is below 3, and any failure while parsing retries while it is below 5. Download
        /// and parse failures share one counter. Once the parse retries run out, the elements
        /// parsed before the failure are returned.
        /// </summary>
        private IElement[] getElements(string url, int exceptionCount)
        {
            var webClient = new WebClient();
            // Starts empty so that if every download attempt fails, parsing runs on an empty
            // stream instead of a null array.
            var data = new byte[0];
            try
            {
                data = webClient.DownloadData(url);
            }
            catch (WebException)
            {
                if (IsCanceled) return null;
                if (exceptionCount < 3) return getElements(url, exceptionCount + 1);
            }

            if (IsCanceled) return null;
            var newListOfElements = new List<IElement>();
            using (var memoryStream = new MemoryStream(data))
                try
                {
                    // With no resolver, the reader does not fetch external DTDs or entities that
                    // the response refers to.
                    using (var xmlReader = new XmlTextReader(memoryStream) { XmlResolver = null })
                        while (xmlReader.Read())
                        {
                            if (IsCanceled) return null;
                            // Only a start tag of a forecast point starts an element. buildElement
                            // reads up to that point's end tag, so this loop resumes after it.
                            if (xmlReader.Name != "app:Forecast_Gml2Point" || xmlReader.NodeType != XmlNodeType.Element) continue;

                            var element = buildElement(xmlReader);
                            // A point that buildElement rejects is skipped, and the rest of the
                            // batch is still read.
                            if (element == null) continue;

                            newListOfElements.Add(element);
                        }
                }
                catch
                {
                    if (exceptionCount < 5) return getElements(url, exceptionCount + 1);
                }

            return newListOfElements.ToArray();
        }

        /// <summary>
        /// Expects the reader on a Forecast_Gml2Point start tag. It reads child elements into
        /// properties until the matching end tag and leaves the reader there.
        /// </summary>
        private IElement buildElement(XmlReader xmlReader)
        {
            var element = DepictionAccess.Librarian.CreateElement("Depiction.Plugin.USNationalWeatherService24HourForecast");
            element.GetProperty("DisplayName")
                .Set(string.Format("24-hour forecast as of {0}", forecastDate.ToString("h:mm tt d MMMM yyyy")), SetWeight.FirstTime);

            // ReadElementContentAs* leaves the reader on the node after the element it reads, so
            // the next Read is skipped after one of them.
            var onNextNode = false;
            while ((onNextNode || xmlReader.Read()) && (xmlReader.Name != "app:Forecast_Gml2Point" || xmlReader.NodeType != XmlNodeType.EndElement))
            {
                onNextNode = false;
                // Whitespace, text and end tags clear the flag above, so the next pass reads past
                // them.
                if (xmlReader.NodeType != XmlNodeType.Element) continue;

                onNextNode = true;
                switch (xmlReader.Name)
                {
                    case "app:maximumTemperature":
                        var maximumTemperature = new Temperature(MeasurementSystemAndScale.Imperial, xmlReader.ReadElementContentAsDouble());
                        // The early return leaves the reader inside this point. getElements keeps
                        // reading until the next point's start tag, so the remaining children are
                        // ignored.
                        if (maximumTemperature.Value == 9999) return null; // Missing data
                        element.GetProperty("maximumTemperature").Set(maximumTemperature, SetWeight.FirstTime);
                        break;
                    case "app:minimumTemperature":
                        var minimumTemperature = new Temperature(MeasurementSystemAndScale.Imperial, xmlReader.ReadElementContentAsDouble());
                        element.GetProperty("minimumTemperature").Set(minimumTemperature, SetWeight.FirstTime);
                        break;
                    case "app:rainAmount6Hourly":
                        var rainAmount6Hourly = new Distance(MeasurementSystemAndScale.Imperial, xmlReader.ReadElementContentAsDouble());
                        element.GetProperty("rainAmount6Hourly").Set(rainAmount6Hourly, SetWeight.FirstTime);
                        break;
                    case "app:probOfPrecip12hourly":
                        element.GetProperty("probOfPrecip12hourly").Set(xmlReader.ReadElementContentAsDouble(), SetWeight.FirstTime);
                        break;
                    case "app:windSpeed":
                        element.GetProperty("windSpeed").Set(xmlReader.ReadElementContentAsDouble(), SetWeight.FirstTime);
                        break;
                    case "app:windDirection":
                        element.GetProperty("windDirection").Set(xmlReader.ReadElementContentAsDouble(), SetWeight.FirstTime);
                        break;
                    case "app:weatherPhrase":
                        element.GetProperty("weatherPhrase").Set(xmlReader.ReadElementContentAsString(), SetWeight.FirstTime);
                        break;
                    case "gml:coordinates":
                        var latLongString = xmlReader.ReadElementContentAsString();
                        // The pair arrives longitude first, so "-122.3,47.5" gives latitude "47.5"
                        // and longitude "-122.3". A value without a comma throws, which
                        // getElements catches and retries.
                        var latLong = latLongString.Split(',');
                        element.SetPosition(new LatitudeLongitude(latLong[1], latLong[0]));
                        break;
                    default:
                        // Unknown elements were not consumed, so a normal Read must follow. Their
                        // children are still visited, and any of them with a known name is still
                        // handled.
                        onNextNode = false;
                        break;
                }
            }

            return element;
        }

        /// <summary>
        /// Builds interior grid points only, because splits start at 1 and stop before the far
        /// edge. The number of splits grows with the logarithm of the size in degrees. For example,
        /// a width of 2 gives ceil(log1.2 3) + 1 = 8 splits of 0.25 and 7 longitudes, and a height
        /// of 1 gives 5 splits of 0.2 and 4 latitudes. That is 28 points, one batch. A zero width
        /// or height gives one split and no points, so there are no batches.
        /// </summary>
        private LatitudeLongitude[][] splitRegionIntoGrid(BoundingBox region)
        {
            var batch = new List<LatitudeLongitude>();
            var batches = new List<LatitudeLongitude[]>();
            
            // Find numbers of degrees longitude/latitude is a front edge by raising 1.2 to a power less than or equal to one region's width
            // then increase the number of splits by one to reflect the true width/height of the region
            var numberLongitudeSplits = Math.Ceiling(Math.Log(region.Width + 1, 1.2)) + 1;
            var longitudeWidth = region.Width / numberLongitudeSplits;
            var numberLatitudeSplits = Math.Ceiling(Math.Log(region.Height + 1, 1.2)) + 1;
            var latitudeHeight = region.Height / numberLatitudeSplits;

            var i = 0;
            for (var longSplit = 1; longSplit < numberLongitudeSplits; longSplit++)
            {
                for (var latSplit = 1; latSplit < numberLatitudeSplits; latSplit++)
                {
                    batch.Add(new LatitudeLongitude(region.Bottom + latSplit * latitudeHeight, region.Left + longSplit * longitudeWidth));
                    i++;
                    // Here i always equals batch.Count, so every batch holds at most
                    // maxPointsPerQuery points.
                    if (i < maxPointsPerQuery) continue;

                    // Reset the counter and begin a new query string for another batch of points
                    i = 0;
                    // ToArray copies the points, so clearing the reused list afterwards does not
                    // empty the stored batch.
                    batches.Add(batch.ToArray());
                    batch.Clear();
                }
            }

            // Add leftover grid points to the last query
            if (batch.Count > 0) batches.Add(batch.ToArray());

            return batches.ToArray();
        }
    }
}
