/*
 * Starts an asynchronous coverage request for one layer of a map server over the story's current
 * region and converts the response into terrain data. The data request is kept so Cancel can stop
 * it. Execute reports success once the request starts, not when data arrives.
 */
using System.Reflection;

using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.DataProvider;
using Depiction.MapService.Data;
using Depiction.DomainModel.Data;
using Depiction.DomainModel.Data.Converters;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Interface;
using Depiction.API.Enums;

namespace Depiction.VisualModel.Command
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class RequestCoverageCommand : AbstractBaseCommand
    {
        private readonly string layerName;
        private readonly string imageFormat;
        /// <summary>
        /// Always "GetMap"; the same string goes to both the provider and the converter.
        /// </summary>
        private readonly string request;
        private readonly string serverUrl;
        private readonly bool autoAdd;
        /// <summary>
        /// Null until Execute runs, so calling Cancel before then does nothing.
        /// </summary>
        private IDataRequest dataRequest;
        public RequestCoverageCommand(bool autoAdd, string url, string layer, string format)
        {
            layerName = layer;
            serverUrl = url;
            imageFormat = format;
            request = "GetMap";
            this.autoAdd = autoAdd;
        }

        protected void Cancel()
        {
            if (dataRequest != null)
                dataRequest.Cancel();
        }

        protected override CommandResult Execute()
        {
            // The region extent is read when the command executes, not when it is built.
            CoverageDataProvider provider = new CoverageDataProvider(CommonData.Story.RegionExtent, serverUrl, layerName, imageFormat, request, "");

            RequestData reqData = new RequestData
                                {
                                    SourceType = SourceType.WebResource,
                                    AutoAddToBackdrop = autoAdd,
                                    RegionExtent = CommonData.Story.RegionExtent,
                                    SourceName = provider.Url,
                                    AutoAddToStory = true,
                                };

            dataRequest = DataRequestFactory.CreateDataRequest(provider, new CoverageDataToTerrainDataConverter(request, "m"), reqData);
            // Named by the server URL, while SourceName carries the provider's full request URL.
            dataRequest.Name = serverUrl;
            dataRequest.RequestAsync();
            return new CommandResult(true);
        }
    }
}
