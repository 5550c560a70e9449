/*
 * A data request run in the background or in line: the provider's data is converted into
 * elements, AddingElements lets listeners look at them (and change whether they go onto the
 * backdrop), then they are added to the open story when the request asks for it.
 */
using System;
using System.Threading;
using Depiction.API;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.DomainModel.Interface;
using Depiction.UI.Core.Interface;

namespace Depiction.DomainModel.Data
{
    public class DataRequest : IDataRequest, IDataRequestViewInternal
    {
        private readonly IDataProvider provider;
        private readonly IDataConverter converter;

        public DataRequest(IDataProvider provider, IDataConverter converter, RequestData requestData)
        {
            this.provider = provider;
            this.converter = converter;
            DataRequestResponse = new DataRequestResponse(requestData);
            Name = requestData.SourceName;
        }

        public string Name { get; set; }
        public ImportedElements ElementsCreated { get; private set; }
        public DataRequestResponse DataRequestResponse { get; private set; }
        public event Action<IDataRequest> AddingElements;
        public event Action<IDataRequest> RequestComplete;

        public string ToolTipText { get { return string.Format("Getting data from {0}", Name); } }
        public string DisplayName { get { return Name; } }
        public string HoverText { get { return ToolTipText; } }
        public bool IsCanceled { get; private set; }

        public void RequestAsync()
        {
            // A background thread, so the listeners' events fire on it rather than the caller's
            // thread, and it does not keep the process alive at exit.
            new Thread(RequestSync) { IsBackground = true, Name = "Data request " + Name }.Start();
        }

        public void RequestSync()
        {
            var requestData = DataRequestResponse.RequestData;
            try
            {
                object data = provider.GetData(requestData);
                // A null from the provider means it has already told the user why; a cancel that
                // arrives before conversion also ends the request here.
                if (data == null || IsCanceled)
                    return;
                ElementsCreated = converter.ConvertToElements(data, requestData);
                // Checked again because converting, such as geocoding each CSV row, can take long,
                // and Cancel may come in the meantime.
                if (ElementsCreated == null || IsCanceled)
                    return;
                // The flags below are read only after listeners return, so a change a listener
                // makes to them takes effect.
                if (AddingElements != null)
                    AddingElements(this);
                if (requestData.AutoAddToStory && CommonData.Story != null)
                    CommonData.Story.AddAndMergeElementsToRepositories(ElementsCreated, requestData.SourceName, requestData.SourceType, requestData.AutoAddToBackdrop);
            }
            catch (Exception e)
            {
                // Errors from the provider, converter, listeners or story are logged and shown,
                // not rethrown, so a failure cannot escape the background thread.
                DepictionAccess.NotificationService.WriteToLog(string.Format("Could not get data from {0}", Name), e);
                DepictionAccess.NotificationService.SendNotification(string.Format("Could not get data from {0}: {1}", Name, e.Message));
            }
            finally
            {
                // Raised on every way out, early returns included, so ElementsCreated may still be
                // null when listeners hear of it.
                if (RequestComplete != null)
                    RequestComplete(this);
            }
        }

        public void Cancel()
        {
            // Only flags the request and asks the provider to stop; a conversion already under way
            // runs to its end.
            IsCanceled = true;
            provider.Cancel();
        }
    }
}
