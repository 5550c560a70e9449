/*
 * Writes one map element into the web export's XML as a depictionElement node, and puts its
 * picture into the export's image folder. WriteElement writes attributes first, then the zone of
 * influence broken into its parts, the location, the colours and any image corners. SaveImage
 * copies an image file, or encodes the icon as a png, and records the file name in
 * imageFilesSaved, keyed by path, so elements that share a picture share one file. Every number
 * goes through Invariant, so the decimal separator is always a dot. The class's revealerKeys,
 * imageFilesSaved and imageFolder must be ready before WriteElement is called.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using Depiction.API;
using Depiction.API.ExtensionMethods;
using Depiction.API.ValueObject;
using Depiction.Core.Interface;
using NetTopologySuite.Geometries;
using DomainAccess = Depiction.DomainModel.DomainAccess;

namespace Depiction.ViewModel.Commands
{
    /// <summary>
    /// One element as the web viewer reads it: hover text, icon, the revealers that show it, its
    /// place or zone of influence with their colours, and an image element's corners.
    /// </summary>
    public partial class SaveForWebCommand
    {
        private void WriteElement(IElementInternal element, XmlTextWriter writer)
        {
            writer.WriteStartElement("depictionElement");
            writer.WriteAttributeString("HoverText", element.HoverText);
            writer.WriteAttributeString("IconSize", Invariant(element.Query(".IconSize", Constants.DefaultIconSize)));
            // The comma-joined values of every revealer key whose revealer contains the element,
            // or an empty string when none does.
            writer.WriteAttributeString("Revealers", string.Join(",", revealerKeys.Where(r => r.Key.ContainsElement(element)).Select(r => r.Value)));
            var primaryDisplayer = DomainAccess.VisualData.PrimaryDisplayer;
            writer.WriteAttributeString("InMainCanvas", (primaryDisplayer != null && primaryDisplayer.ContainsElement(element)).ToString());
            // With no border colour, or an empty one, the element is written as transparent black.
            writer.WriteAttributeString("BorderColor", ColorText(element.Query<object>(".BorderColor")) ?? "#00000000");
            writer.WriteAttributeString("TypeDisplayName", element.TypeDisplayName);
            writer.WriteAttributeString("Active", element.Query(".Active", true).ToString());
            var icon = SaveImage(element);
            // When SaveImage returns null, the Icon attribute is left out.
            if (icon != null)
                writer.WriteAttributeString("Icon", icon);

            var zoi = element.ZoneOfInfluence;
            var geometry = zoi == null || zoi.IsEmpty ? null : ((DepictionGeometry)zoi.Geometry).Geometry;
            // Point zones are not written; the Location below carries the element's place.
            if (geometry != null && !(geometry is IPuntal))
            {
                writer.WriteStartElement("ZoneOfInfluence");
                writer.WriteAttributeString("GeometryType", geometry.GeometryType);
                // A single polygon or line counts as one geometry, so this loop covers single and
                // multi-part zones alike. Parts that are neither a polygon nor a line string are
                // skipped.
                for (int i = 0; i < geometry.NumGeometries; i++)
                {
                    var part = geometry.GetGeometryN(i);
                    if (part is Polygon) writePolygonZOIGroup(writer, (Polygon)part);
                    else if (part is LineString) writeLineStringZOIGroup(writer, (LineString)part);
                }
                writer.WriteEndElement();
            }
            var position = element.Position();
            if (position != null)
                writer.WriteElementString("Location", LonLat(position));
            // The colours the map draws the zone in, as the #AARRGGBB the viewer reads.
            var fillColor = ColorText(zoi == null || zoi.FillColor == null ? element.FillColor() : zoi.FillColor);
            var strokeColor = ColorText(zoi == null || zoi.StrokeColor == null ? element.StrokeColor() : zoi.StrokeColor);
            if (fillColor != null)
                writer.WriteElementString("FillColor", fillColor);
            if (strokeColor != null)
                writer.WriteElementString("StrokeColor", strokeColor);
            var image = element.ImageMetaData;
            // Image corners are written only when both are known.
            if (image != null && image.TopLeft != null && image.BottomRight != null)
            {
                writer.WriteStartElement("ImageMetadata");
                writer.WriteAttributeString("TopLeft", LonLat(image.TopLeft));
                writer.WriteAttributeString("BottomRight", LonLat(image.BottomRight));
                writer.WriteAttributeString("Rotation", Invariant(image.Rotation));
                writer.WriteEndElement();
            }
            // Always writes an explicit closing tag, even if the node has no children.
            writer.WriteFullEndElement();
        }

        /// <summary>
        /// The file under Images/ that shows the element: its image file, else its icon as a png;
        /// each is saved once. Null when it has neither.
        /// </summary>
        private string SaveImage(IElementInternal element)
        {
            var imagePath = element.ImagePath;
            // The key is the image path when there is one, otherwise the icon path. An image path
            // that does not exist on disk is still the key, but the icon is saved under it.
            var key = imagePath ?? element.Query<string>(".IconPath");
            if (key == null) return null;
            if (imageFilesSaved.ContainsKey(key)) return (string)imageFilesSaved[key];

            string fileName;
            if (imagePath != null && File.Exists(imagePath))
            {
                // Files are numbered by how many have been saved so far: a third picture that is a
                // .jpg becomes "2.jpg".
                fileName = imageFilesSaved.Count + Path.GetExtension(imagePath);
                File.Copy(imagePath, Path.Combine(imageFolder, fileName));
            }
            else
            {
                // A bitmap icon is encoded as it is, and any other image is drawn to a bitmap
                // first. When there is no icon, null is returned and nothing is recorded, so the
                // next call tries again.
                var icon = element.IconSource as BitmapSource ?? Rendered(element.IconSource);
                if (icon == null) return null;
                fileName = imageFilesSaved.Count + ".png";
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(icon));
                using (var stream = File.Create(Path.Combine(imageFolder, fileName)))
                    encoder.Save(stream);
            }
            imageFilesSaved.Add(key, fileName);
            return fileName;
        }

        /// <summary>An icon drawn from shapes (a "xaml:" DrawingImage) as a bitmap of its own size; null for none.</summary>
        private static BitmapSource Rendered(ImageSource icon)
        {
            if (icon == null) return null;
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
                context.DrawImage(icon, new Rect(0, 0, icon.Width, icon.Height));
            // The bitmap's size is rounded up, at 96 dpi so that one unit is one pixel: an icon of
            // 24.5×24 gives 25×24.
            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(icon.Width), (int)Math.Ceiling(icon.Height), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }

        /// <summary>#AARRGGBB of a colour or a colour's name; null for none.</summary>
        private static string ColorText(object color)
        {
            // A Color is written as #AARRGGBB. A name goes through ColorConverter ("Red" gives
            // #FFFF0000), and an unknown name makes it throw. Any other type gives null.
            if (color is Color) return ((Color)color).ToString(CultureInfo.InvariantCulture);
            var text = color as string;
            if (string.IsNullOrEmpty(text)) return null;
            return ((Color)ColorConverter.ConvertFromString(text)).ToString(CultureInfo.InvariantCulture);
        }

        private static string LonLat(LatitudeLongitude latLon)
        {
            // Longitude comes first: latitude 47.6 and longitude -122.3 are written as
            // "-122.3,47.6".
            return Invariant(latLon.Longitude) + "," + Invariant(latLon.Latitude);
        }

        private static string Invariant(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
