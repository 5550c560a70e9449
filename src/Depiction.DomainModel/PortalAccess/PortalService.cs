/*
 * The data portal: its catalogue (catalog/auth/ under Settings.PortalAddress) lists entries, each a
 * layer of a WFS (features) or WCS (coverages) server, with the element type it makes.
 *   ?request=GetEntries&bbox=left,bottom,right,top   the entries with data in a box
 *   ?request=GetEntry&id=ID                          one entry
 * PortalDataRetriever fetches a WFS entry's features in the story's region as a GML file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Depiction.API;
using Depiction.API.Interface;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.DomainModel.Properties;
using Depiction.PortalAccess.Repository;

namespace Depiction.PortalAccess.Repository
{
    public class PortalEntry
    {
        public string Id { get; set; }
        public string Title { get; set; }
        /// <summary>WFS or WCS.</summary>
        public string Service { get; set; }
        public Uri Url { get; set; }
        public string Layer { get; set; }
        public string ElementType { get; set; }

        public static PortalEntry FromXml(XElement entry)
        {
            return new PortalEntry
            {
                Id = (string)entry.Attribute("id"), Title = (string)entry.Attribute("title"), Service = (string)entry.Attribute("service"),
                Url = new Uri((string)entry.Attribute("url")), Layer = (string)entry.Attribute("layer"), ElementType = (string)entry.Attribute("elementType")
            };
        }
    }
}

namespace Depiction.PortalAccess.Service
{
    public class PortalService
    {
        private readonly Uri catalog;

        public PortalService() : this(Settings.Default.PortalAddress) { }

        public PortalService(string portalAddress)
        {
            catalog = new Uri(new Uri(portalAddress.EndsWith("/") ? portalAddress : portalAddress + "/"), "catalog/auth/");
        }

        public static string BoxParameter(IRegionExtent box)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", box.Left, box.Bottom, box.Right, box.Top);
        }

        public List<PortalEntry> GetEntries(IRegionExtent region)
        {
            return Catalog("GetEntries&bbox=" + BoxParameter(region)).Select(PortalEntry.FromXml).ToList();
        }

        /// <returns>The entry, or null when the catalogue has no such entry.</returns>
        public PortalEntry GetEntry(string id)
        {
            return Catalog("GetEntry&id=" + Uri.EscapeDataString(id ?? "")).Select(PortalEntry.FromXml).FirstOrDefault();
        }

        private IEnumerable<XElement> Catalog(string request)
        {
            using (var client = new WebClient())
            {
                var answer = XElement.Parse(client.DownloadString(new Uri(catalog, "?request=" + request)));
                return answer.Name == "entry" ? new[] { answer } : answer.Elements("entry").ToArray();
            }
        }
    }

    /// <summary>The features of a portal WFS entry in a region, as a GML file (the data retriever of the GML data pipeline).</summary>
    public class PortalDataRetriever : IDataRetriever
    {
        private readonly PortalEntry entry;
        private readonly IRegionExtent region;
        private WebClient client;

        public PortalDataRetriever(PortalEntry entry, IRegionExtent region)
        {
            this.entry = entry;
            this.region = region;
        }

        /// <param name="serverUrl">The WFS server; the entry's own when empty.</param>
        public string RequestGMLFileData(string serverUrl, out Response responseOut)
        {
            responseOut = new Response();
            var server = string.IsNullOrEmpty(serverUrl) ? entry.Url : new Uri(serverUrl);
            var file = Path.Combine(DepictionAccess.ApplicationPathService.TempFolderPath, Guid.NewGuid() + "-WFS.gml");
            var query = string.Format("?service=WFS&version=1.0.0&request=GetFeature&typeName={0}&bbox={1}",
                                      Uri.EscapeDataString(entry.Layer), PortalService.BoxParameter(region));
            try
            {
                using (client = new WebClient())
                    client.DownloadFile(new Uri(server, query), file);
            }
            catch (WebException ex)
            {
                responseOut.IsRequestCanceled = ex.Status == WebExceptionStatus.RequestCanceled;
                DepictionAccess.NotificationService.WriteToLog("Portal entry " + entry.Title, ex);
                return null;
            }
            responseOut.ResponseFile = file;
            responseOut.IsRequestSuccessful = true;
            return file;
        }

        public void Cancel()
        {
            client?.CancelAsync();
        }
    }
}
