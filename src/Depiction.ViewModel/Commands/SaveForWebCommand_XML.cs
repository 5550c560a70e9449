/*
 * Writes the current story as a folder a browser viewer can open. Execute empties and recreates
 * the target folder, then writes one XML file describing the map and viewport extents, each
 * revealer, every element except road networks, and the annotations. It then copies the viewer's
 * HTML, script and package resources beside that file. Helper methods turn line and polygon
 * coordinates into comma-separated "x y" pair lists, and the id written for each revealer is kept
 * in revealerKeys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Xml;
using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.DomainModel.Entity;
using Depiction.Resources;
using Depiction.UI.Core.Interface;
using NetTopologySuite.Geometries;
using Point = System.Windows.Point;
using DomainAccess = Depiction.DomainModel.DomainAccess;

namespace Depiction.ViewModel.Commands
{
    public partial class SaveForWebCommand : AbstractBaseCommand
    {
        /// <summary>
        /// Saves a Depiction to a web folder for viewing in a browser/Silverlight plugin.
        /// </summary>
        protected override CommandResult Execute()
        {
            // Set before the folder is cleared, so the Images subfolder is recreated inside the
            // fresh folder.
            imageFolder = Path.Combine(SaveToWebFolder, "Images");

            // Clear out any previously saved content.
            if (Directory.Exists(SaveToWebFolder))
                Directory.Delete(SaveToWebFolder, true);

            Directory.CreateDirectory(SaveToWebFolder);
            Directory.CreateDirectory(imageFolder);

            using (var xmlWriter = new XmlTextWriter(Path.Combine(SaveToWebFolder, "depictionForweb.xml"),
                                                     System.Text.Encoding.UTF8))
            {
                try
                {
                    xmlWriter.WriteStartElement("webDepiction");

                    //Write data element that contains metadata about the overall map
                    xmlWriter.WriteStartElement("depictionData");
                    // Region corners come from the story and viewport corners from the visual
                    // data, so the viewer gets both the full extent and the area that was on
                    // screen.
                    xmlWriter.WriteAttributeString("topLeft",LonLat(CommonData.Story.RegionExtent.TopLeft));
                    xmlWriter.WriteAttributeString("bottomRight", LonLat(CommonData.Story.RegionExtent.BottomRight));
                    xmlWriter.WriteAttributeString("viewportTopLeft", LonLat(DomainAccess.VisualData.ViewportExtent.NorthWest));
                    xmlWriter.WriteAttributeString("viewportBottomRight", LonLat(DomainAccess.VisualData.ViewportExtent.SouthEast));
                    xmlWriter.WriteAttributeString("latitudeLongitudeSeparator", DepictionAccess.UserConfigurableProperties.LatitudeLongitudeSeparator.ToString());
                    xmlWriter.WriteAttributeString("latitudeLongitudeFormat", DepictionAccess.UserConfigurableProperties.LatitudeLongitudeFormat.ToString());
                    xmlWriter.WriteEndElement();
            
                    //write each of the revealer elements that contains the map component images
                    foreach (IRevealer revealer in DomainAccess.VisualData.RevealerCollection)
                    {
                        xmlWriter.WriteStartElement("revealer");
                        // The revealer's clip rectangle is in canvas pixels; converting its
                        // corners gives the world area it covers.
                        var topLeft = CommonData.PixelConverter.GeoCanvasToWorld(revealer.ClipController.Rect.TopLeft);
                        var bottomRight = CommonData.PixelConverter.GeoCanvasToWorld(revealer.ClipController.Rect.BottomRight);
                        // Each revealer gets a fresh GUID recorded in revealerKeys, which requires
                        // each revealer to appear only once per command instance.
                        var revealerGuid = Guid.NewGuid();
                        revealerKeys.Add(revealer, revealerGuid.ToString());
                        xmlWriter.WriteAttributeString("topLeft", LonLat(topLeft));
                        xmlWriter.WriteAttributeString("bottomRight", LonLat(bottomRight));
                        xmlWriter.WriteAttributeString("revealerId", revealerGuid.ToString());
                        xmlWriter.WriteAttributeString("revealerName", revealer.FriendlyName);
                        xmlWriter.WriteAttributeString("opacity", Invariant(revealer.Opacity));
                        xmlWriter.WriteAttributeString("isRectangle", revealer.RectShape.ToString());
                        xmlWriter.WriteEndElement();
                    }

                    xmlWriter.WriteStartElement("depictionElements");

                    foreach (IElementInternal element in
                        CommonData.Story.ElementRepository.AllElements)
                    {
                        // Road network elements are left out of the web export; all other elements
                        // go through WriteElement.
                        if (element.ElementType != "Depiction.Plugin.RoadNetwork")
                        {
                            
                            WriteElement(element, xmlWriter);
                        }
                    }

                    xmlWriter.WriteEndElement();

                    WriteAnnotations(xmlWriter);

                    // Closes the root element. The annotation list must be written before this so
                    // that it ends up inside the root.
                    xmlWriter.WriteEndElement();
                    
                    var resourcesToCopy = new Dictionary<string, string>
                                      {
                                          {"Depiction.Resources.Silverlight.Silverlight.js", "Silverlight.js"},
                                          {"Depiction.Resources.Silverlight.DepictionViewer.html", "DepictionViewer.html"},
                                          {"Depiction.Resources.Silverlight.DepictionSilverlight.xap", "DepictionSilverlight.xap"},
                                      };
                    // The three viewer resources are copied from their embedded resource names to
                    // the plain file names listed, in the same folder as the XML.
                    DefaultResourceCopier.CopySpecificResourcesToDirectory(
                        resourcesToCopy, SaveToWebFolder);
                   
                }
                finally
                {
                    // Closing in finally ends the file even when writing throws, so the exception
                    // still propagates with the file handle released.
                    xmlWriter.Close();
                }
            }

            return new CommandResult(true);
        }

        private void WriteAnnotations(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("annotationElements");

            foreach (AnnotationElement annotation in CommonData.Story.Annotations)
            {
                WriteAnnotationElement(annotation, xmlWriter);
            }

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Execute replaces this with the Images folder under SaveToWebFolder before anything is
        /// written.
        /// </summary>
        private string imageFolder = @"c:\temp\webDepiction\Images";
        readonly Hashtable imageFilesSaved = new Hashtable();
        readonly Dictionary<IRevealer, string> revealerKeys = new Dictionary<IRevealer, string>();
        static void WriteAnnotationElement(AnnotationElement annotation, XmlTextWriter writer)
        {
            try
            {
                writer.WriteStartElement("annotationElement");

                // The top-left pixel P converts to prCoord, and P shifted right by Width gives the
                // other corner. P shifted down one pixel gives a second point. If P maps to
                // latitude 47.61 and the pixel below it to 47.60, PixelHeightLon is written as
                // 0.01, the latitude span of one pixel row.
                var prCoord = CommonData.PixelConverter.GeoCanvasToWorld(annotation.PixelLocation);
                var neCoordPix = new Point(annotation.PixelLocation.X + annotation.Width, annotation.PixelLocation.Y);
                var neCoordProj = CommonData.PixelConverter.GeoCanvasToWorld(neCoordPix);
                var prCoordPlus1 = new Point(annotation.PixelLocation.X, annotation.PixelLocation.Y + 1);
                var prCoordPlus1Proj = CommonData.PixelConverter.GeoCanvasToWorld(prCoordPlus1);
                var pixelHeight = prCoord.Latitude - prCoordPlus1Proj.Latitude;
                writer.WriteAttributeString("TopLeft", LonLat(prCoord));
                writer.WriteAttributeString("BottomRight", LonLat(neCoordProj));
                writer.WriteAttributeString("IconWidth", Invariant(annotation.IconSize));
                writer.WriteAttributeString("PixelHeightLon", Invariant(pixelHeight));
                writer.WriteAttributeString("FontSize", Invariant(annotation.FontSize));
                writer.WriteAttributeString("Visibility", annotation.Visibility.ToString());
                writer.WriteAttributeString("collapsed", annotation.Collapsed.ToString());
                writer.WriteAttributeString("backgroundColor", annotation.BackgroundColor.ToString());
                writer.WriteAttributeString("foregroundColor", annotation.ForegroundColor.ToString());
                // The annotation text becomes the element's content and is written after all
                // attributes, since XmlWriter accepts no attributes once content has started.
                writer.WriteString(annotation.AnnotationText);
                
                writer.WriteEndElement();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Example: coordinates (1,2) and (3,4) build "1 2,3 4," and Trim drops the trailing comma
        /// to give "1 2,3 4". A line with no coordinates writes an empty element.
        /// </summary>
        private static void writeLineStringZOIGroup(XmlWriter writer, LineString geometry)
        {
            writer.WriteStartElement("ZOILine");

            string ZOI = string.Empty;
            foreach (var coordinate in geometry.Coordinates)
            {
                ZOI += Invariant(coordinate.X) + " " + Invariant(coordinate.Y) + ",";
            }
            writer.WriteValue(ZOI.Trim(','));
            writer.WriteEndElement();
        }

        private static void writePolygonZOIGroup(XmlWriter writer, Polygon polygon)
        {
            writer.WriteStartElement("ZOIGroup");

            writer.WriteStartElement("ZOIOutline");

            System.Text.StringBuilder ZOI = new System.Text.StringBuilder();
            foreach (var coordinate in polygon.Shell.Coordinates)
            {
                ZOI.Append(Invariant(coordinate.X) + " " + Invariant(coordinate.Y) + ",");
            }
            // Drops the trailing comma. This needs at least one shell coordinate, because on an
            // empty builder Remove throws.
            ZOI.Remove(ZOI.Length - 1, 1);

            writer.WriteValue(ZOI.ToString());
            writer.WriteEndElement();

            // Each hole is written as its own Hole element after the outline, inside the same
            // ZOIGroup, in the same pair format.
            if (polygon.Holes != null)
            {
                foreach (LinearRing hole in polygon.Holes)
                {
                    writer.WriteStartElement("Hole");

                    ZOI = new System.Text.StringBuilder();
                    foreach (var coordinate in hole.Coordinates)
                    {
                        ZOI.Append(Invariant(coordinate.X) + " " + Invariant(coordinate.Y) + ",");
                    }
                    ZOI.Remove(ZOI.Length - 1, 1);

                    writer.WriteValue(ZOI.ToString());
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }

        #region Properties

        /// <summary>
        /// Must be set before Execute. The folder is deleted and recreated, so anything already in
        /// it is lost.
        /// </summary>
        public string SaveToWebFolder { get; set; }

        #endregion
    }
}
