/*
 * The host side of the data portal: the catalogue entries of the story's region, requested once
 * in the background (PortalAccessor), and the elements of an entry for the add-ins that ask for
 * them through DepictionAccess.PortalElementRetriever (PortalElementFactory).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.PortalAccess.Repository;
using Depiction.PortalAccess.Service;

namespace Depiction.PortalAccess
{
    /// <summary>
    /// Items stays an empty list until a request succeeds, and is then replaced as a whole by the
    /// service's result.
    /// </summary>
    public class PortalAccessor
    {
        private readonly PortalService service;

        public PortalAccessor() : this(new PortalService()) { }

        public PortalAccessor(PortalService service)
        {
            this.service = service;
            Items = new List<PortalEntry>();
        }

        /// <summary>
        /// This is set when a request starts and cleared only when that request fails, so a caller
        /// can tell a retry is needed.
        /// </summary>
        public bool ItemsRequested { get; private set; }
        public List<PortalEntry> Items { get; private set; }

        public void RequestItemsForRegionAsynchronously()
        {
            // This overload needs CommonData.Story to be set, because it reads the story's
            // RegionExtent.
            RequestItemsForRegionAsynchronously(CommonData.Story.RegionExtent);
        }

        public void RequestItemsForRegionAsynchronously(IRegionExtent region)
        {
            ItemsRequested = true;
            // DoWork runs on a pool thread. RunWorkerCompleted runs on the synchronization context
            // captured at start, if there is one.
            var worker = new BackgroundWorker();
            worker.DoWork += (s, e) => e.Result = service.GetEntries(region);
            worker.RunWorkerCompleted += (s, e) =>
            {
                // Reading e.Result when e.Error is set would throw, so the error path returns
                // before Result is touched.
                if (e.Error != null)
                {
                    ItemsRequested = false;
                    DepictionAccess.NotificationService.WriteToLog("Could not get the portal's entries for the region", e.Error);
                    return;
                }
                // The cast requires GetEntries to return a List<PortalEntry>.
                Items = (List<PortalEntry>)e.Result;
            };
            worker.RunWorkerAsync();
        }
    }

    /// <summary>
    /// Looks up a portal entry from request parameters and turns a WFS entry into elements.
    /// </summary>
    public class PortalElementFactory : IPortalElementRetriever
    {
        private readonly PortalService service;

        public PortalElementFactory() : this(new PortalService()) { }

        public PortalElementFactory(PortalService service)
        {
            this.service = service;
        }

        /// <summary>
        /// Without a "portalcatalogid" key (found with the dictionary's own comparer), null is
        /// returned and the service is not called.
        /// </summary>
        private PortalEntry Entry(Dictionary<string, string> parameters)
        {
            string id;
            return parameters.TryGetValue("portalcatalogid", out id) ? service.GetEntry(id) : null;
        }

        public string GetPortalEntryTitle(Dictionary<string, string> parameters)
        {
            var entry = Entry(parameters);
            return entry == null ? "Unknown portal entry" : entry.Title;
        }

        public IElement[] RequestElementsFromPortal(Dictionary<string, string> parameters, SourceType sourceType)
        {
            // This overload needs CommonData.Story to be set and uses its RegionExtent as the
            // area.
            return RequestElementsFromPortal(CommonData.Story.RegionExtent, parameters, sourceType);
        }

        /// <summary>The features of the entry in the story's region, through the host's WFS element factory.</summary>
        public IElement[] RequestElementsFromPortal(BoundingBox area, Dictionary<string, string> parameters, SourceType sourceType)
        {
            var entry = Entry(parameters);
            // Only entries whose Service is "WFS", in any letter case, are fetched. A missing
            // entry or any other service gives a notification and an empty array.
            if (entry == null || !string.Equals(entry.Service, "WFS", StringComparison.OrdinalIgnoreCase))
            {
                DepictionAccess.NotificationService.SendCouldNotGetDataNotification(sourceType, entry == null ? "portal" : entry.Title);
                return new IElement[0];
            }
            string elementType, error;
            // An "elementType" parameter overrides the entry's own element type.
            if (!parameters.TryGetValue("elementType", out elementType)) elementType = entry.ElementType;
            // Only the entry's layer is passed to the WFS factory.
            var wfsParameters = new Dictionary<string, string> { { "LayerName", entry.Layer } };
            var elements = DepictionAccess.WfsElementFactory.RequestElementsFromWfs(entry.Title, wfsParameters, entry.Url, elementType, sourceType, out error);
            // If the factory returns null, its error text is shown and an empty array is returned,
            // so this method never returns null.
            if (elements == null) DepictionAccess.NotificationService.SendNotification(error);
            return elements ?? new IElement[0];
        }
    }
}
