/*
 * Downloads a scenario XML document from an address held in application resources and walks it
 * once with a forward-only XmlReader. Region and format settings go straight onto the shared
 * DepictionData, while annotations, map elements and revealers are gathered into local lists.
 * Element parsing hands off to helpers that advance the same reader through each element's
 * children and zone geometry. Only after the whole stream is read are the lists swapped into
 * DepictionData as arrays and DepictionLoaded raised, so listeners always see a complete set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Markup;
using DepictionSilverlight.Services;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace DepictionSilverlight.Data
{
    public static class DepictionLoader
    {
        /// <summary>
        /// Raised once per completed parse, after Elements, Revealers and Annotations on
        /// DepictionData have all been replaced; it has no arguments, so handlers read the results
        /// from DepictionData.Instance.
        /// </summary>
        public static event Action DepictionLoaded;

        /// <summary>
        /// Starts downloading the depiction data from the configured address
        /// </summary>
        public static void ParseDepiction()
        {
            // A fresh WebClient per call means each call starts an independent download whose
            // completion reparses and overwrites the shared data.
            var wc = new WebClient();
            wc.OpenReadCompleted += WcOpenReadCompleted;
            // The address comes from the application resource "depictionXMLURI"; new Uri throws
            // here, before any download starts, if that resource is not a valid absolute address
            // string.
            var depictionUri = new Uri(Application.Current.Resources["depictionXMLURI"] as string);
            wc.OpenReadAsync(depictionUri);
        }

        /// <summary>
        /// Runs when the asynchronous read finishes; reading e.Result rethrows any download error,
        /// so a failed request never reaches the parser or raises DepictionLoaded.
        /// </summary>
        private static void WcOpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            using (var stream = e.Result)
            {
                ReadDepictionDataFromStream(stream);
            }
        }

        /// <summary>
        /// Static icon cache keyed by full image address, kept across every parse, so elements
        /// sharing an icon share one BitmapImage instead of each starting its own download.
        /// </summary>
        private static Dictionary<string, BitmapImage> bitmapsLoaded = new Dictionary<string, BitmapImage>();

        /// <summary>
        /// Lists are filled in document order during the single pass and published together at the
        /// end, so consumers never observe a half-loaded scenario.
        /// </summary>
        private static void ReadDepictionDataFromStream(Stream readStream)
        {
            var depictionElements = new List<DepictionElement>();
            var revealers = new List<RevealerMetadata>();
            var annotations = new List<Annotation>();
            var reader = XmlReader.Create(readStream);
            //as we read depiction data, we will store it into the depictionData class
            while (reader.Read())
            {
                // The switch keys on the node name alone, so start and end tags of the same name
                // both land here; each case filters out end tags itself.
                switch (reader.Name)
                {
                    case "depictionData":
                        if (reader.NodeType == XmlNodeType.EndElement)
                            break;

                        DepictionData.Instance.RegionTopLeft = new LatitudeLongitude(reader.GetAttribute("topLeft"));
                        DepictionData.Instance.RegionBottomRight = new LatitudeLongitude(reader.GetAttribute("bottomRight"));
                        DepictionData.Instance.ViewportTopLeft = new LatitudeLongitude(reader.GetAttribute("viewportTopLeft"));
                        DepictionData.Instance.ViewportBottomRight = new LatitudeLongitude(reader.GetAttribute("viewportBottomRight"));
                        // Enum.Parse is called with ignoreCase true, so "decimal" and "Decimal"
                        // both match; an unknown name throws and aborts the whole load.
                        DepictionData.LatitudeLongitudeFormat =
                            (LatitudeLongitudeFormat)Enum.Parse(typeof(LatitudeLongitudeFormat), reader.GetAttribute("latitudeLongitudeFormat"), true);
                        DepictionData.LatitudeLongitudeSeparator =
                            (LatitudeLongitudeSeparator)Enum.Parse(typeof(LatitudeLongitudeSeparator), reader.GetAttribute("latitudeLongitudeSeparator"), true);
                        break;

                    case "annotationElement":
                        if (reader.NodeType == XmlNodeType.EndElement)
                            break;

                        var newAnnotation = ReadAnnotation(reader);
                        annotations.Add(newAnnotation);
                        break;

                    case "depictionElement":
                        // Elements whose HoverText begins with "Road Network" are skipped; the
                        // null-conditional makes a missing HoverText count as not a road network,
                        // so such elements are still parsed.
                        bool parseElement = reader.NodeType != XmlNodeType.EndElement && reader.GetAttribute("HoverText")?.StartsWith("Road Network") != true;        //this will ignore the road network
                        if (!parseElement)
                            break;

                        // LoadElement advances the reader through this element's children up to
                        // its closing tag, so the outer loop resumes after the element.
                        var newElement = LoadElement(reader);
                        //if it is in the main canvas, add it!
                        if (!newElement.InMainCanvas && newElement.RevealerIds == null)
                            break;
                        // Elements are kept when drawn on the main canvas or tied to at least one
                        // revealer; one with InMainCanvas false and no Revealers attribute value
                        // is read and then dropped.
                        depictionElements.Add(newElement);
                        break;
                    case "revealer":
                        if (reader.NodeType == XmlNodeType.EndElement)
                            break;

                        var newRevealer = ReadRevealer(reader);
                        revealers.Add(newRevealer);
                        break;
                }
            }

            // The arrays replace whatever a previous load left, rather than being merged with it.
            DepictionData.Instance.Elements = depictionElements.ToArray();
            DepictionData.Instance.Revealers = revealers.ToArray();
            DepictionData.Instance.Annotations = annotations.ToArray();
            if (DepictionLoaded != null)
                DepictionLoaded();
        }


        /// <summary>
        /// Reads the geometry, sizing and colours from attributes first, while the reader still
        /// sits on the start tag; double.Parse, Enum.Parse and ColorConverter throw on missing or
        /// malformed values.
        /// </summary>
        private static Annotation ReadAnnotation(XmlReader reader)
        {
            var newAnnotation = new Annotation
                                    {
                                        TopLeft = new LatitudeLongitude(reader.GetAttribute("TopLeft")),
                                        BottomRight = new LatitudeLongitude(reader.GetAttribute("BottomRight")),
                                        OriginalIconWidth = double.Parse(reader.GetAttribute("IconWidth"), CultureInfo.InvariantCulture),
                                        OriginalPixelHeightLon = double.Parse(reader.GetAttribute("PixelHeightLon"), CultureInfo.InvariantCulture),
                                        OriginalFontSize = double.Parse(reader.GetAttribute("FontSize"), CultureInfo.InvariantCulture),
                                        Visibility = (Visibility)Enum.Parse(typeof(Visibility), reader.GetAttribute("Visibility"), true),
                                        Collapsed = (Visibility)Enum.Parse(typeof(Visibility), reader.GetAttribute("collapsed"), true),
                                        BackgroundColor = new SolidColorBrush(ColorConverter.ConvertFromString(reader.GetAttribute("backgroundColor"))),
                                        ForegroundColor = new SolidColorBrush(ColorConverter.ConvertFromString(reader.GetAttribute("foregroundColor"))),
                                    };
            // An empty annotation tag has no child node, so the text is left unset rather than
            // reading into the next element.
            if (reader.IsEmptyElement)
                return newAnnotation;

            // Moves to the first child node and takes its value, so for "<annotationElement
            // ...>Flood zone</annotationElement>" the text becomes "Flood zone".
            reader.Read();
            newAnnotation.AnnotationText = reader.Value;
            return newAnnotation;
        }

        private static RevealerMetadata ReadRevealer(XmlReader reader)
        {
            var newRevealer = new RevealerMetadata
                                  {
                                      TopLeft = new LatitudeLongitude(reader.GetAttribute("topLeft")),
                                      BottomRight = new LatitudeLongitude(reader.GetAttribute("bottomRight")),
                                      RevealerId = reader.GetAttribute("revealerId"),
                                      RevealerName = reader.GetAttribute("revealerName"),
                                      Opacity = Convert.ToDouble(reader.GetAttribute("opacity"), CultureInfo.InvariantCulture),
                                      IsRectangle = Convert.ToBoolean(reader.GetAttribute("isRectangle"))
                                  };

            return newRevealer;
        }

        #region Helper Methods
        /// <summary>
        /// Attributes are read first while positioned on the start tag, then the reader walks child
        /// nodes until the matching depictionElement end tag, at which point the element is
        /// returned.
        /// </summary>
        private static DepictionElement LoadElement(XmlReader reader)
        {
            var newElement = new DepictionElement();

            //get the ones outside the child nodes
            newElement.HoverText = reader.GetAttribute("HoverText");
            newElement.IconSize = Convert.ToDouble(reader.GetAttribute("IconSize"), CultureInfo.InvariantCulture);
            // A comma-separated list such as "r1,r2" becomes the array {"r1","r2"}; an empty or
            // missing attribute leaves RevealerIds null, which ReadDepictionDataFromStream uses to
            // drop elements not on the main canvas.
            if (!string.IsNullOrEmpty(reader.GetAttribute("Revealers"))) newElement.RevealerIds = reader.GetAttribute("Revealers").Split(',');
            newElement.InMainCanvas = Convert.ToBoolean(reader.GetAttribute("InMainCanvas"));

            newElement.BorderColor = new SolidColorBrush(ColorConverter.ConvertFromString(reader.GetAttribute("BorderColor")));
            //if it is fully transparent, ignore it
            if (newElement.BorderColor.Color == new Color { A = 0, B = 0, R = 0, G = 0 })
            {
                newElement.BorderColor = null;
            }

            newElement.TypeDisplayName = reader.GetAttribute("TypeDisplayName");
            var active = Convert.ToBoolean(reader.GetAttribute("Active"));
            // True in the Active attribute maps to Collapsed and false to Visible.
            newElement.Active = active ? Visibility.Collapsed : Visibility.Visible;
            var imageLocation = Application.Current.Resources["depictionImagesLocation"] as string;
            var icon = reader.GetAttribute("Icon");
            if (icon != null)
            {
                // The icon name is appended to the "depictionImagesLocation" resource by plain
                // concatenation, so the resource needs its own trailing separator to form a valid
                // absolute address.
                var image = imageLocation + icon;
                if (bitmapsLoaded.ContainsKey(image))
                {
                    newElement.IconSource = bitmapsLoaded[image];
                }
                else
                {
                    // The BitmapImage is created from the address and stored before its pixels are
                    // fetched, so later elements reuse this same object.
                    var imageSource = new BitmapImage(new Uri(image, UriKind.Absolute));
                    bitmapsLoaded.Add(image, imageSource);
                    newElement.IconSource = imageSource;
                }
            }
            //now we read the childNodes
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "ZoneOfInfluence":
                                // An empty ZoneOfInfluence tag leaves the zone null, so the point
                                // fallback at the element's end applies.
                                if (reader.IsEmptyElement)
                                    break;

                                newElement.ZoneOfInfluence = ReadZoneOfInfluence(reader);
                                break;

                            case "Location":
                                if (reader.IsEmptyElement)
                                    break;

                                // Location, FillColor and StrokeColor each hold their value as
                                // text content, so one Read steps from the start tag to the text
                                // node.
                                reader.Read();
                                newElement.Location = new LatitudeLongitude(reader.Value);
                                break;

                            case "FillColor":
                                if (reader.IsEmptyElement) break;
                                reader.Read();
                                newElement.FillColor = reader.Value;
                                break;

                            case "StrokeColor":
                                if (reader.IsEmptyElement) break;
                                reader.Read();
                                newElement.StrokeColor = reader.Value;
                                break;

                            case "ImageMetadata":
                                newElement.ImageMetadata = new ImageMetadata
                                                               {
                                                                   TopLeftLatitudeLongitude = new LatitudeLongitude(reader.GetAttribute("TopLeft")),
                                                                   BottomRightLatitudeLongitude = new LatitudeLongitude(reader.GetAttribute("BottomRight")),
                                                                   Rotation =
                                                                       Convert.ToDouble(reader.GetAttribute("Rotation"), CultureInfo.InvariantCulture),
                                                               };
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // Only the closing tag of the element itself ends parsing; closing tags of
                        // its children fall through and the loop continues.
                        if (reader.Name == "depictionElement")
                        {
                            //if there is no zoi, we make a zoi that is point version of the location
                            if (newElement.ZoneOfInfluence == null)
                            {
                                // Elements without a zone get a single-point geometry whose
                                // outline is just the Location, so every returned element has a
                                // ZoneOfInfluence.
                                newElement.ZoneOfInfluence = new ZoneOfInfluence
                                                                 {
                                                                     GeometryType =
                                                                         GeometryType.Point,
                                                                     ZOIGeometries = new[]
                                                                                         {
                                                                                             new ZOIGeometry
                                                                                             {
                                                                                                 Outline
                                                                                                     =
                                                                                                     new[]
                                                                                                         {
                                                                                                             newElement
                                                                                                                 .Location
                                                                                                         }
                                                                                             }
                                                                                         }
                                                                 };
                            }

                            return newElement;
                        }
                        break;
                }
            }
            // Reached only when the stream ends before the closing tag; the point fallback is not
            // applied on this path.
            return newElement;
        }

        /// <summary>
        /// Builds a zone from nested ZOIGroup/ZOIOutline/Hole or ZOILine nodes, committing one
        /// ZOIGeometry each time a ZOIGroup or ZOILine closes and returning when ZoneOfInfluence
        /// closes.
        /// </summary>
        private static ZoneOfInfluence ReadZoneOfInfluence(XmlReader reader)
        {
            var newZOI = new ZoneOfInfluence();
            // A GeometryType value outside these five names leaves the enum at its default value.
            switch (reader.GetAttribute("GeometryType"))
            {
                case "Polygon":
                    newZOI.GeometryType = GeometryType.Polygon;
                    break;
                case "LineString":
                    newZOI.GeometryType = GeometryType.LineString;
                    break;
                case "Point":
                    newZOI.GeometryType = GeometryType.Point;
                    break;
                case "MultiLineString":
                    newZOI.GeometryType = GeometryType.MultiLineString;
                    break;
                case "MultiPolygon":
                    newZOI.GeometryType = GeometryType.MultiPolygon;
                    break;
            }
            var zoiGeometries = new List<ZOIGeometry>();
            var newZOIGeometry = new ZOIGeometry();
            var newHoles = new List<LatitudeLongitude[]>();
            while (reader.Read())
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "ZOIGroup":
                                // Each group starts a fresh hole list, so holes from one polygon
                                // never carry over to the next.
                                newHoles = new List<LatitudeLongitude[]>();
                                break;
                            case "ZOIOutline":
                                reader.Read();
                                // Coordinates are comma-separated "longitude latitude" pairs,
                                // so "-122.3 47.6,-122.4 47.7" yields "-122.3,47.6" and
                                // "-122.4,47.7", each handed to LatitudeLongitude.
                                var outlinePairs = reader.Value.Split(',');
                                var outline = new List<LatitudeLongitude>();
                                foreach (var pair in outlinePairs)
                                {
                                    outline.Add(new LatitudeLongitude(pair.Replace(' ', ',')));
                                }
                                newZOIGeometry.Outline = outline.ToArray();
                                break;

                            case "Hole":
                                reader.Read();

                                var holePairs = reader.Value.Split(',');
                                var hole = new List<LatitudeLongitude>();
                                foreach (var pair in holePairs)
                                {
                                    hole.Add(new LatitudeLongitude(pair.Replace(' ', ',')));
                                }
                                // Holes accumulate until the enclosing ZOIGroup closes, where they
                                // are attached to the current geometry.
                                newHoles.Add(hole.ToArray());
                                break;
                            case "ZOILine":
                                reader.Read();

                                var linePairs = reader.Value.Split(',');
                                var line = new List<LatitudeLongitude>();
                                foreach (var pair in linePairs)
                                {
                                    line.Add(new LatitudeLongitude(pair.Replace(' ', ',')));
                                }
                                // A line stores its points in Outline, the same field polygons
                                // use, and receives no holes.
                                newZOIGeometry.Outline = line.ToArray();
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        switch (reader.Name)
                        {
                            case "ZOIGroup":
                                newZOIGeometry.Holes = newHoles.ToArray();
                                zoiGeometries.Add(newZOIGeometry);
                                // A new geometry is started after each commit, so a MultiPolygon
                                // with three groups yields three ZOIGeometry entries.
                                newZOIGeometry = new ZOIGeometry();
                                break;
                            case "ZOILine":
                                zoiGeometries.Add(newZOIGeometry);
                                newZOIGeometry = new ZOIGeometry();
                                break;
                            //if it is the end of the ZOI, return the zoi
                            case "ZoneOfInfluence":
                                newZOI.ZOIGeometries = zoiGeometries.ToArray();
                                return newZOI;
                        }
                        break;
                }
            // Reached only if the stream ends before the zone closes; geometries committed so far
            // are still returned.
            newZOI.ZOIGeometries = zoiGeometries.ToArray();
            return newZOI;
        }

        #endregion
    }
}
