/*
 * Starts an asynchronous data request and handles its result on the UI thread. After the call to
 * RequestAndAddElements, the completion handler either tells the user that no data came back, or
 * stops quietly for elevation, image and KML overlay results. For any other result it posts an
 * import notice and opens the group properties view for the geocoded elements.
 */
using System;
using System.Windows.Threading;
using Depiction.API;
using Depiction.API.ExtensionMethods;
using Depiction.API.Interface;
using Depiction.DomainModel.Interface;
using Depiction.VisualModel.Command.ElementCommand;

namespace Depiction.VisualModel.Data
{
    public class FeatureRequestFulfiller
    {
        private readonly IDataRequest dataRequest;
        private readonly string messageIfNoData;

        public FeatureRequestFulfiller(IDataRequest dataRequest, string messageIfNoData)
        {
            this.dataRequest = dataRequest;
            this.messageIfNoData = messageIfNoData;
        }

        /// <summary>
        /// Subscribes before starting the request, so a request that completes at once still raises
        /// the handler.
        /// </summary>
        public void RequestAndAddElements()
        {
            dataRequest.RequestComplete += dataRequest_RequestComplete;
            dataRequest.RequestAsync();
        }

        private void dataRequest_RequestComplete(IDataRequest request)
        {
            // When the handler runs on a worker thread, it re-invokes itself synchronously on the
            // foreground dispatcher and then returns, so the code below always runs on the UI
            // thread or when no dispatcher is set.
            if (DepictionAccess.ForegroundThreadDispatcher != null && !DepictionAccess.ForegroundThreadDispatcher.CheckAccess())
            {
                DepictionAccess.ForegroundThreadDispatcher.Invoke(DispatcherPriority.Normal,
                                                                  new Action<IDataRequest>(dataRequest_RequestComplete), request);
                return;
            }
            if (request.ElementsCreated == null)
                return;

            var geocodedElements = request.ElementsCreated.GeocodedElements;
            // A null list and a zero count are treated the same way; the message is optional, and
            // passing null turns it off.
            if (geocodedElements == null || request.ElementsCreated.GeocodedElementCount == 0)
            {
                if (messageIfNoData != null)
                    DepictionAccess.NotificationService.SendNotification(messageIfNoData);

                return;
            }

            var firstElement = request.ElementsCreated.GetFirstGeocodedElement();

            // Only the first geocoded element's category is checked, so a mixed result is judged
            // by whichever element comes first.
            switch (firstElement.GetDataCategory())
            {
                case API.Enums.DataCategory.Elevation:
                case API.Enums.DataCategory.Image:
                    return;
                default:
                    // The source type is read from the stored request field, not from the request
                    // passed to the handler.
                    if (dataRequest.DataRequestResponse.RequestData.SourceType.Equals(API.Enums.SourceType.KML_OVERLAY))
                        return;
                    break;
            }


            DepictionAccess.NotificationService.SendNotification("Your elements have been imported.\r\n\r\n- To choose what to show when mousing over elements, use the 'Set label / hover text' in the Group Information control. \r\n\r\n- To color the elements, use the 'Colorize' in the Group Information control.", 20);

            // The two boolean flags are passed as they stand; their meaning is defined by
            // ShowElementPropertiesCommand.
            var showGroupInfoCommand = new ShowElementPropertiesCommand(geocodedElements, false, true);
            showGroupInfoCommand.ExecuteCommand();
        }
    }
}
