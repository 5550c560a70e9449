/*
 * Loads content from OGC web map and web feature services, driven by an AddContentAdvanced
 * control. GetLayers, GetFormats and GetMapStyles are event handlers. Each clears the control's
 * IsNotLoading flag, fills one list and sets the flag back. GetLayers fetches the server's
 * capabilities and keeps them in ogcData, together with the URL it queried and the request address
 * the capabilities advertise. GetFormats and GetMapStyles read only that stored ogcData, so they
 * return nothing until GetLayers has stored capabilities. DoLoadFromUrl then builds an
 * AddElementsFromUrlCommand from the control's choices, reports failures through the notification
 * service and returns false on them.
 */
using System;
using System.Collections.Generic;
using CarbonTools.Content.OGC.Capabilities;
using CarbonTools.Content.OGC;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.UIElements.Dialog;
using Depiction.VisualModel.Command.ElementCommand;

namespace Depiction.VisualModel.UserControlActions
{
    public class WebServiceInteractor
    {
        #region Methods

        /// <summary>
        /// The format falls back to image/png when none is selected. Returns true only when the
        /// command ran without exception and was not reported as failed.
        /// </summary>
        public bool DoLoadFromUrl(AddContentAdvanced config, string elementType)
        {

            //retrieve the format and layer information from the control
            string format = config.SelectedFormat ?? "image/png";
            string layer = config.SelectedLayer;
            string serverType = config.ServerType.ToString();
            // Example: capabilities were fetched from URL A and advertised address B. If the
            // control still shows A, B is used; if B is null, A is used; if the user has since
            // typed C, C is used. So serverUrl is null only when WebUrl is null.
            string serverUrl = config.WebUrl == capabilitiesUrl ? serverOnlineAddress ?? config.WebUrl : config.WebUrl;
            //the list shows the layers' titles: a WMS map is asked for by the layer's name
            LayerItemWMS wmsLayer = serverType == "WMS" && ogcData != null ? GetLayerItemFromOGCData(layer, ogcData) : null;
            if (wmsLayer != null)
                layer = wmsLayer.Name;


            if (serverUrl == null)
            {
                DepictionAccess.NotificationService.SendNotificationDialog(
                    String.Format("No URL specified for layer: {0}, service type: {1}", layer, serverType));
                return false;
            }

            //instantiate the command with the parts that have been specified
            try
            {
                var command = new AddElementsFromUrlCommand(serverUrl, serverUrl, layer, serverType,
                                                            format, "", "", elementType, SourceType.WebResource);
                CommandResult result = command.ExecuteCommand();

                // The load counts as failed only when Succeeded is false and ReturnableResult
                // unboxes to false; a failed result carrying true falls through to return true.
                if (!result.Succeeded && !(bool) result.ReturnableResult)
                {
                    DepictionAccess.NotificationService.SendNotificationDialog(
                        String.Format("Unable to load from URL {0} for layer {1}, service type {2}",
                                      serverUrl, layer, serverType));
                    return false;
                }
            }
            catch (Exception e)
            {
                // Any exception from building or running the command is passed to ExceptionHandler
                // and ends in false.
                ExceptionHandler.HandleException("Unable to load from URL", e);
                return false;
            }
            return true;
        }

        public void GetLayers(object sender, EventArgs e)
        {
            var control = (AddContentAdvanced) sender;

            control.IsNotLoading = false;
            ThreadSafeObservableCollection<string> layerNames = GetLayerNamesFromServer(control.WebUrl, control.ServerType.ToString());
            // LayerNames is replaced, and IsUrlInvalid cleared, only when at least one title comes
            // back; a null or empty result leaves the previous list in place.
            if (layerNames != null && layerNames.Count > 0)
            {
                control.LayerNames = layerNames;
                control.IsUrlInvalid = false;
            }
            control.IsNotLoading = true;
        }
       
        public void GetFormats(object sender, EventArgs e)
        {
            var control = (AddContentAdvanced) sender;

            control.IsNotLoading = false;
            ThreadSafeObservableCollection<string> formats = GetFormatsFromLayer(control.SelectedLayer);
            // A null result, from missing capabilities or an unmatched layer, keeps the current
            // format list.
            if (formats != null)
                control.MapFormats = formats;
            control.IsNotLoading = true;
        }

        public void GetMapStyles(object sender, EventArgs e)
        {
            var control = (AddContentAdvanced) sender;

            control.IsNotLoading = false;
            ThreadSafeObservableCollection<string> styles = GetMapStylesFromLayer(control.SelectedLayer);
            if (styles != null)
                control.MapStyles = styles;
            control.IsNotLoading = true;
        }

        /// <summary>
        /// Returns null without capabilities or when the title matches no WMS layer. It returns an
        /// empty collection when the layer has no styles.
        /// </summary>
        private ThreadSafeObservableCollection<string> GetMapStylesFromLayer(string layerName)
        {
            if (ogcData == null)
                return null;

            LayerItemWMS layerItem = GetLayerItemFromOGCData(layerName, ogcData);
            if (layerItem == null)
                return null;

            List<MapStyle> styleSet = layerItem.GetStyles();
            var styles = new ThreadSafeObservableCollection<string>();
            if (styleSet != null)
            {
                foreach (MapStyle style in styleSet)
                {
                    styles.Add(style.Name);
                }
            }
            return styles;
        }

        private ThreadSafeObservableCollection<string> GetFormatsFromLayer(string layerName)
        {
            if (ogcData == null)
                return null;

            LayerItemWMS layerItem = GetLayerItemFromOGCData(layerName, ogcData);
            if (layerItem == null)
                return null;

            // The formats come from the service-wide GetMap request, not from the layer; the layer
            // lookup only checks that the title belongs to a WMS layer.
            RequestItem requestItem = ogcData.RequestItems.Find("GetMap");

            var formats = new ThreadSafeObservableCollection<string>(requestItem.Formats);

            return formats;
        }

        private ThreadSafeObservableCollection<string> GetLayerNamesFromServer(string serverUrl, string serverType)
        {
            //the address found in the capabilities belongs to this url alone
            capabilitiesUrl = serverUrl;
            // Reset before the null and format checks, so an advertised address from an earlier
            // URL is never reused. ogcData, by contrast, is left as it was on those early returns.
            serverOnlineAddress = null;
            if (serverUrl == null)
                return null;

            Uri uri;

            try
            {
                // Malformed and relative strings both raise UriFormatException here.
                uri = new Uri(serverUrl);
            }
            catch (UriFormatException)
            {
                DepictionAccess.NotificationService.SendNotification(String.Format("Invalid url: {0}\nPlease enter valid url.", serverUrl));
                return null;
            }
            var source = new SourceOGCCapabilities {Address = uri};
            // Any other server type leaves ServiceType at its default.
            if (serverType == ServerType.WFS.ToString())
                source.ServiceType = OGCServiceTypes.WFS;
            else if (serverType == ServerType.WMS.ToString())
                source.ServiceType = OGCServiceTypes.WMS;

            var oGCHandler = new HandlerOGCCapabilities(source);
            oGCHandler.GetCapabilities();
            // A WFS answer that parses but lists zero layers is requested again at version 1.0.0.
            // A null layer list does not trigger the retry.
            if (oGCHandler.Data != null && ((DataOGCCapabilities)oGCHandler.Data).LayerItems != null && 
                ((DataOGCCapabilities)oGCHandler.Data).LayerItems.Count == 0 && 
                source.ServiceType == OGCServiceTypes.WFS)
            {
                source.Version = "1.0.0";
                oGCHandler = new HandlerOGCCapabilities(source);
                oGCHandler.GetCapabilities();
            }
            ogcData = oGCHandler.Data as DataOGCCapabilities;


            var layerNames = new ThreadSafeObservableCollection<string>();
            if (ogcData != null && ogcData.LayerItems != null)
            {
                foreach (LayerItem item in ogcData.LayerItems)
                {
                    // Titles, not names, are listed, which is why every later lookup matches on
                    // Title.
                    layerNames.Add(item.Title);
                }
            }

            //Update the server address in case the capabilities were redirected
            if (ogcData != null)
            {
                // WFS takes the POST address of GetFeature and WMS the GET address of GetMap. When
                // none is found, serverOnlineAddress stays null and DoLoadFromUrl keeps the typed
                // URL.
                RequestItem requestItem = null;
                if (serverType == "WFS")
                    requestItem = ogcData.RequestItems.Find("GetFeature");
                else if (serverType == "WMS")
                    requestItem = ogcData.RequestItems.Find("GetMap");

                string onlineAddress = null;
                if (requestItem != null && serverType == "WFS")
                    onlineAddress = requestItem.GetDCPOnlineResource("HTTP", "POST");
                else if (requestItem != null && serverType == "WMS")
                    onlineAddress = requestItem.GetDCPOnlineResource("HTTP", "GET");

                if (onlineAddress != null)
                    serverOnlineAddress = onlineAddress;
            }
            return layerNames;
        }

        /// <summary>
        /// Returns the first layer whose Title equals the name exactly. If that layer is not a
        /// LayerItemWMS the result is null, even when a later layer carries the same title.
        /// </summary>
        private static CarbonTools.Content.OGC.Capabilities.LayerItemWMS GetLayerItemFromOGCData(
            string layerName, DataOGCCapabilities ogcCapData)
        {
            if (ogcCapData.LayerItems != null)
            {
                foreach (LayerItem item in ogcCapData.LayerItems)
                {
                    if (item.Title == layerName)
                        return item as LayerItemWMS;
                }
            }
            return null;
        }

        #endregion

        #region Member Data


        /// <summary>
        /// Written only by GetLayerNamesFromServer and read by the format, style and load paths.
        /// </summary>
        private DataOGCCapabilities ogcData;
        private string serverOnlineAddress;
        /// <summary>
        /// The URL whose capabilities produced serverOnlineAddress; DoLoadFromUrl uses the
        /// advertised address only while the control still shows this URL.
        /// </summary>
        private string capabilitiesUrl;

        #endregion
    }
}
