/*
 * A WMS map of a region as the data of a request: GetMap (WMS 1.1.1, EPSG:4326 unless another SRS
 * is given) for the region at up to 1024 pixels across, keeping the region's proportions, handed
 * on as the image element's picture and corners. An image given beforehand is used as it is.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using Depiction.API.ValueObject;
using Depiction.DomainModel.Interface;

namespace Depiction.DomainModel.Data.DataProviders
{
    public class WmsDataProvider : IDataProvider
    {
        public const int MaxImageSize = 1024;
        private readonly string url;
        private readonly string layerName;
        private readonly BoundingBox region;
        private readonly string style;
        private readonly string imageFormat;
        private readonly string srs;
        private readonly string elementType;
        private readonly Image image;
        private WebClient client;

        public WmsDataProvider(string url, string layerName, BoundingBox region, string style, string imageFormat, string srs, string elementType, Image image)
        {
            this.url = url;
            this.layerName = layerName;
            this.region = region;
            this.style = style;
            this.imageFormat = imageFormat;
            this.srs = srs;
            this.elementType = elementType;
            this.image = image;
        }

        public object GetData(RequestData requestData)
        {
            Image map = image;
            if (map == null)
            {
                byte[] data = Download(GetMapUrl(url, layerName, region, style, imageFormat, srs), client = new WebClient());
                if (data == null)
                    return null;
                map = Image.FromStream(new MemoryStream(data));
            }
            var info = new ImageElementInfo(url, string.IsNullOrEmpty(layerName) ? elementType : layerName);
            info.SetMap(new LatitudeLongitude(region.Top, region.Left), new LatitudeLongitude(region.Bottom, region.Right), new Bitmap(map));
            return info;
        }

        public void Cancel()
        {
            if (client != null)
                client.CancelAsync();
        }

        /// <summary>The GetMap address for the region, its width and height in the region's proportions.</summary>
        public static string GetMapUrl(string serverUrl, string layers, BoundingBox box, string style, string format, string srs)
        {
            double aspect = box.Width / Math.Max(box.Height, 1e-9);
            int width = aspect >= 1 ? MaxImageSize : Math.Max(1, (int)(MaxImageSize * aspect));
            int height = aspect >= 1 ? Math.Max(1, (int)(MaxImageSize / aspect)) : MaxImageSize;
            string separator = serverUrl.Contains("?") ? (serverUrl.EndsWith("?") || serverUrl.EndsWith("&") ? "" : "&") : "?";
            return string.Format(CultureInfo.InvariantCulture,
                "{0}{1}SERVICE=WMS&VERSION=1.1.1&REQUEST=GetMap&LAYERS={2}&STYLES={3}&SRS={4}&BBOX={5},{6},{7},{8}&WIDTH={9}&HEIGHT={10}&FORMAT={11}",
                serverUrl, separator, Uri.EscapeDataString(layers ?? ""), Uri.EscapeDataString(style ?? ""),
                string.IsNullOrEmpty(srs) ? "EPSG:4326" : srs, box.Left, box.Bottom, box.Right, box.Top, width, height, Uri.EscapeDataString(format ?? "image/png"));
        }

        /// <summary>The answer's bytes; null (the user told why) when the server sends no image.</summary>
        internal static byte[] Download(string address, WebClient webClient)
        {
            byte[] data = webClient.DownloadDataTaskAsync(address).GetAwaiter().GetResult();
            string type = webClient.ResponseHeaders[HttpResponseHeader.ContentType] ?? "";
            if (type.Contains("xml") || type.StartsWith("text"))
            {
                Depiction.API.DepictionAccess.NotificationService.SendNotification(string.Format("The map server answered with no image: {0}", System.Text.Encoding.UTF8.GetString(data)));
                return null;
            }
            return data;
        }
    }
}
