/*
 * The story's raster images (element images, map images), keyed by name. Saved as one PNG file per
 * image in the part's binaryFiles folder, listed in the part's XML:
 *
 *   <RasterImages xmlns="http://www.mapstory.example"><RasterImageResourceDictionary>
 *     <image key="..." file="0.png" />
 *   </RasterImageResourceDictionary></RasterImages>
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Depiction.Core.Service;

namespace Depiction.DomainModel.Service
{
    public class RasterImageResourceDictionary : ResourceDictionary, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // IsEmptyElement has to be read before ReadStartElement moves the reader. An empty
            // element has no end tag, so the method returns early.
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty) return;
            reader.MoveToContent();
            // Every child element is read for its key and file attributes, whatever the element's
            // name.
            while (reader.NodeType == XmlNodeType.Element)
            {
                var key = reader.GetAttribute("key");
                SerializationService.ReadBinaryFile(reader.GetAttribute("file"), path =>
                    {
                        // A missing file stores nothing under the key.
                        if (!File.Exists(path)) return false;
                        var image = new BitmapImage();
                        image.BeginInit();
                        // OnLoad reads the whole file during EndInit, so the file is not held
                        // open. Freeze lets the image be used from other threads.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.UriSource = new Uri(path);
                        image.EndInit();
                        image.Freeze();
                        // A repeated key replaces the earlier image.
                        this[key] = image;
                        return true;
                    });
                // Skip moves past the image element, whose attributes are already read.
                // MoveToContent then skips whitespace, so the loop next sees the following element
                // or the end tag.
                reader.Skip();
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            int index = 0;
            // Only BitmapSource values are written; anything else is dropped. The files are
            // numbered over the written images only, as 0.png, 1.png and so on, in enumeration
            // order.
            foreach (var entry in this.Cast<DictionaryEntry>().Where(e => e.Value is BitmapSource))
            {
                var fileName = string.Format("{0}.png", index++);
                var image = (BitmapSource)entry.Value;
                SerializationService.SaveBinaryFile(fileName, path =>
                    {
                        var encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(image));
                        using (var stream = File.Create(path))
                            encoder.Save(stream);
                        return true;
                    });
                writer.WriteStartElement("image");
                // The key is written with ToString, so reading it back always gives a string key.
                writer.WriteAttributeString("key", entry.Key.ToString());
                writer.WriteAttributeString("file", fileName);
                writer.WriteEndElement();
            }
        }
    }
}
