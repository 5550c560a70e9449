/*
 * Client of the NAIP coverage map server's SOAP interface (an ArcGIS Server MapServer), with the
 * message types NAIPTileServiceV2 fills in: GetDefaultMapName, and ExportMapImage that returns the
 * image of a map area with the image bytes and the extent they cover. Each call posts a SOAP
 * envelope over HTTP; the endpoint is the NAIP_MapServer application setting, or the service's
 * address when it is not set.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Depiction.Addin.Common.TileServices.NAIP_MapServer
{
    /// <summary>
    /// Each public method serializes its parameters with Serialize, posts them through Call and
    /// reads the Result element that Call returns. No state besides Url is kept between calls, so
    /// one instance can make any number of requests.
    /// </summary>
    public class NAIP_Coverage_MapServer
    {
        /// <summary>
        /// This one namespace is used in three places: as the xmlns of the operation element in the
        /// envelope, as the root namespace when parameters are serialized and results deserialized,
        /// and as the "e" prefix in the XPath that finds the Result.
        /// </summary>
        public const string Namespace = "http://www.esri.com/schemas/ArcGIS/9.3";
        private const string DefaultUrl = "http://gdw.apfo.usda.gov/ArcGIS/services/NAIP_Coverage/MapServer";

        public NAIP_Coverage_MapServer()
        {
            // AppSettings yields null for a missing key, so in that case the built-in address is
            // used; setting Url afterwards overrides either value.
            Url = ConfigurationManager.AppSettings["NAIP_MapServer"] ?? DefaultUrl;
        }

        public string Url { get; set; }

        public string GetDefaultMapName()
        {
            return Call("GetDefaultMapName").InnerText;
        }

        public MapImage ExportMapImage(MapDescription mapDescription, ImageDescription imageDescription)
        {
            // The parameter fragments are concatenated into the envelope in this order, map
            // description first and image description second.
            var result = Call("ExportMapImage", Serialize("MapDescription", mapDescription), Serialize("ImageDescription", imageDescription));
            // The Result element is read with a root named Result in the service namespace, so its
            // children map onto the ImageData and Extent properties of MapImage.
            using (var reader = new XmlNodeReader(result))
                return (MapImage)new XmlSerializer(typeof(MapImage), new XmlRootAttribute("Result") { Namespace = Namespace }).Deserialize(reader);
        }

        private static string Serialize(string name, object value)
        {
            // Without the declaration, each parameter is a bare element that can be concatenated
            // straight into the SOAP body.
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true };
            var text = new StringBuilder();
            // The serializer is built for the runtime type of value, so a null value throws before
            // anything is written; the root element takes the given name, such as MapDescription.
            using (var writer = XmlWriter.Create(text, settings))
                new XmlSerializer(value.GetType(), new XmlRootAttribute(name) { Namespace = Namespace }).Serialize(writer, value);
            return text.ToString();
        }

        /// <summary>
        /// Posts the operation with its parameter elements and returns the Result element of the answer.
        /// </summary>
        private XmlElement Call(string operation, params string[] parameters)
        {
            // For ExportMapImage this yields an ExportMapImage element in the service namespace,
            // inside a SOAP 1.1 body, whose children are the MapDescription and ImageDescription
            // elements.
            var envelope = string.Format("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><{0} xmlns=\"{1}\">{2}</{0}></soap:Body></soap:Envelope>",
                                         operation, Namespace, string.Concat(parameters));
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                client.Headers["SOAPAction"] = "\"\"";
                var answer = new XmlDocument();
                answer.LoadXml(client.UploadString(Url, envelope));
                var names = new XmlNamespaceManager(answer.NameTable);
                names.AddNamespace("e", Namespace);
                // For ExportMapImage the path is //e:ExportMapImageResponse/e:Result, and it
                // matches anywhere in the answer document.
                var result = (XmlElement)answer.SelectSingleNode("//e:" + operation + "Response/e:Result", names);
                // A missing Result becomes a WebException, the same type WebClient throws for HTTP
                // failures, so callers can catch both in one handler.
                if (result == null)
                    throw new WebException("The map server gave no result for " + operation);
                return result;
            }
        }
    }

    [XmlType(Namespace = NAIP_Coverage_MapServer.Namespace)]
    public class MapDescription
    {
        public string Name { get; set; }
        public MapExtent MapArea { get; set; }
        public LayerDescription[] LayerDescriptions { get; set; }
    }

    [XmlType(Namespace = NAIP_Coverage_MapServer.Namespace)]
    public class MapExtent
    {
        public Envelope Extent { get; set; }
    }

    /// <summary>
    /// Envelope is abstract; XmlInclude lets the serializer write and read the concrete EnvelopeN,
    /// which it marks with an xsi:type attribute.
    /// </summary>
    [XmlType(Namespace = NAIP_Coverage_MapServer.Namespace)]
    [XmlInclude(typeof(EnvelopeN))]
    public abstract class Envelope
    {
    }

    [XmlType(Namespace = NAIP_Coverage_MapServer.Namespace)]
    public class EnvelopeN : Envelope
    {
        public double XMin { get; set; }
        public double YMin { get; set; }
        public double XMax { get; set; }
        public double YMax { get; set; }
    }

    [XmlType(Namespace = NAIP_Coverage_MapServer.Namespace)]
    public class LayerDescription
    {
        public int LayerID { get; set; }
        public bool Visible { get; set; }
    }

    [XmlType(Namespace = NAIP_Coverage_MapServer.Namespace)]
    public class ImageDescription
    {
        public ImageType ImageType { get; set; }
        public ImageDisplay ImageDisplay { get; set; }
    }

    [XmlType(Namespace = NAIP_Coverage_MapServer.Namespace)]
    public class ImageDisplay
    {
        public int ImageHeight { get; set; }
        public int ImageWidth { get; set; }
        public double ImageDPI { get; set; }
    }

    [XmlType(Namespace = NAIP_Coverage_MapServer.Namespace)]
    public class ImageType
    {
        public esriImageFormat ImageFormat { get; set; }
        public esriImageReturnType ImageReturnType { get; set; }
    }

    /// <summary>
    /// XmlSerializer writes enum values by member name, so these names must match the service's
    /// values exactly; their order does not change the message.
    /// </summary>
    public enum esriImageFormat
    {
        esriImageNone, esriImageBMP, esriImageJPG, esriImageDIB, esriImageTIFF, esriImagePNG, esriImagePNG24, esriImageEMF,
        esriImagePS, esriImagePDF, esriImageAI, esriImageGIF, esriImageSVG, esriImagePNG32, esriImageJPGPNG
    }

    public enum esriImageReturnType
    {
        esriImageReturnURL, esriImageReturnMimeData
    }

    [XmlType(Namespace = NAIP_Coverage_MapServer.Namespace)]
    public class MapImage
    {
        /// <summary>
        /// XmlSerializer carries this byte array as base64 text inside the XML.
        /// </summary>
        public byte[] ImageData { get; set; }
        public Envelope Extent { get; set; }
    }
}
