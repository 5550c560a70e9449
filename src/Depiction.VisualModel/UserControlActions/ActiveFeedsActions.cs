/*
 * Connects an ActiveFeedsProgressDialog's refresh and cancel events to static handlers that act on
 * the chosen feed. Refresh acts only on element gatherer proxies; cancel tries the most specific
 * kind of feed first and falls back to the feed's own Cancel.
 */
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Service;
using Depiction.DomainModel.Pusher;
using Depiction.DomainModel;
using Depiction.DomainModel.Interface;
using Depiction.DataAdapter.Access.Email;
using Depiction.Resources;
using Depiction.UI.Core.Interface;
using Depiction.UI.Core.ViewModels;
using Depiction.UIElements.CustomControls;
using System.Windows.Controls;

namespace Depiction.VisualModel.UserControlActions
{
    public  class ActiveFeedsActions
    {
        static void dialog_RefreshActiveFeed(IDataRequestViewInternal dataRequestViewInternal)
        {
            // Any other feed type is ignored on refresh.
            if (dataRequestViewInternal is ElementGathererProxy)
            {
                var egp = (ElementGathererProxy)dataRequestViewInternal;
                egp.Refresh();
            }
        }

        /// <summary>Stops a live-report reader or a data request through its command.</summary>
        static void dialog_CancelActiveFeed(IDataRequestViewInternal dataRequestViewInternal)
        {
            // Checks run in order and the first match wins: live email report reader, then data
            // request, then the plain Cancel call.
            var reader = dataRequestViewInternal as LiveEmailReportReader;
            if (reader != null)
                new Command.CancelLiveEmailReportReaderCommand(reader).ExecuteCommand();
            else if (dataRequestViewInternal is IDataRequest)
                new Command.CancelAsyncDataRequestCommand((IDataRequest)dataRequestViewInternal).ExecuteCommand();
            else
                dataRequestViewInternal.Cancel();
        }

        /// <summary>
        /// No matching detach exists; calling Attach twice on one dialog subscribes each handler
        /// twice, so each event would run its handler twice.
        /// </summary>
        public static void Attach(ActiveFeedsProgressDialog control)
        {
            control.RefreshActiveFeed += dialog_RefreshActiveFeed;
            control.CancelActiveFeed += dialog_CancelActiveFeed;
        }

      

    }
}
