/*
 * Loads a portal catalogue entry's data in the story's region as elements of one type, through the
 * data request pipeline: a WFS entry's features as GML (PortalDataRetriever), a WCS entry's
 * coverage as terrain. AddingElements and RequestComplete pass on the request's own events.
 */
using System;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.Core;
using Depiction.DomainModel.Data;
using Depiction.DomainModel.Data.Adapters;
using Depiction.DomainModel.Data.Converters;
using Depiction.DomainModel.Interface;
using Depiction.MapService.Data;
using Depiction.PortalAccess.Service;

namespace Depiction.PortalAccess.DefaultResourceRetriever
{
    /// <summary>
    /// An instance only hands its two constructor values into each request and relays that
    /// request's events. It keeps no state between calls to LoadPortalData.
    /// </summary>
    public class PortalElementRetriever
    {
        /// <summary>
        /// The element type given to GMLFileToElementConverter. Only the non-WCS branch uses it.
        /// </summary>
        private readonly string elementType;
        /// <summary>
        /// Becomes AutoAddToBackdrop of every request, while AutoAddToStory is set to true
        /// regardless.
        /// </summary>
        private readonly bool autoAdd;

        public PortalElementRetriever(string elementType, bool autoAdd)
        {
            this.elementType = elementType;
            this.autoAdd = autoAdd;
        }

        public event Action<IDataRequest> AddingElements;
        public event Action<IDataRequest> RequestComplete;

        /// <summary>
        /// The region is read from the story when the call is made. An unknown catalogue ID sends
        /// the could-not-get-data notification and starts no request, so neither event is raised.
        /// </summary>
        public void LoadPortalData(string portalCatalogID, string dataSourceName, SourceType sourceType)
        {
            var region = CommonData.Story.RegionExtent;
            var entry = new PortalService().GetEntry(portalCatalogID);
            if (entry == null)
            {
                DepictionAccess.NotificationService.SendCouldNotGetDataNotification(sourceType, dataSourceName);
                return;
            }
            var requestData = new RequestData
            {
                SourceName = dataSourceName, SourceType = sourceType, RegionExtent = region, AutoAddToStory = true, AutoAddToBackdrop = autoAdd
            };
            IDataRequest request;
            // Any service other than WCS, compared case-insensitively, takes the GML branch. The
            // WCS branch asks for the entry's layer as GeoTIFF through GetCoverage and converts it
            // to terrain in metres.
            if (string.Equals(entry.Service, "WCS", StringComparison.OrdinalIgnoreCase))
                request = DataRequestFactory.CreateDataRequest(new CoverageDataProvider(region, entry.Url.ToString(), entry.Layer, "GeoTIFF", "GetCoverage", ""),
                                                               new CoverageDataToTerrainDataConverter("GetCoverage", "m"), requestData);
            else
                request = DataRequestFactory.CreateDataRequest(new LineStringHostSideViewToGMLFileDataAdapter(new PortalDataRetriever(entry, region), entry.Url.ToString()),
                                                               new GMLFileToElementConverter(elementType), requestData);
            request.Name = dataSourceName;
            // The lambdas read this class's events when they fire, so handlers added after this
            // point still receive them. With no handlers, the ?. makes the relay do nothing.
            request.AddingElements += r => AddingElements?.Invoke(r);
            request.RequestComplete += r => RequestComplete?.Invoke(r);
            // Both subscriptions are made before the request starts, so no event it raises goes
            // unrelayed.
            request.RequestAsync();
        }
    }
}
