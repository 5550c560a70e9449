/*
 * Imports elements from a remote map service into the story, choosing one of three routes from the
 * server type and the element type. WMS requests for the elevation element type are handed to
 * RequestCoverageCommand. Other WMS requests become a raster image element through an asynchronous
 * WmsDataProvider request. Every other server type is fetched through WxsDataProvider as GML and
 * converted into elements of elementType. On the GML route two AddingElements handlers share the
 * revealers field: the first removes this source's earlier data and records which displayers held
 * it, and the second hands the new elements to those displayers.
 */
using System.Collections.Generic;
using System.Drawing;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Interface;
using Depiction.DataProvider;
using Depiction.DomainModel.Data;
using Depiction.DomainModel.Data.Adapters;
using Depiction.DomainModel.Data.Converters;
using Depiction.DomainModel.Data.DataProviders;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Interface;
using Depiction.UI.Core.Interface;
using Depiction.VisualModel.Data;

namespace Depiction.VisualModel.Command.ElementCommand
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false, StripAfterObfuscation = true)]
    public class AddElementsFromUrlCommand : AbstractBaseCommand
    {
        private readonly string elementType;
        private readonly string layerName;
        private readonly string serverType;
        private readonly string serverUrl;
        private readonly SourceType sourceType;
        private readonly string userName;
        private readonly string userPassword;

        private readonly string imageFormat = "image/jpeg";

        /// <summary>
        /// Displayers that showed this source's earlier elements. It is filled by
        /// dataRequest_AddingElements and read by dataRequest_RequestComplete, and stays null when
        /// the source type is neither AddIn nor QuickStartData.
        /// </summary>
        private ICollection<IElementDisplayer> revealers;
        /// <summary>
        /// Not readonly because DoWMS replaces it with a WMS:{serverUrl}:{layerName} tag before
        /// building its request.
        /// </summary>
        private string sourceName;

        public AddElementsFromUrlCommand(string sourceName, string serverUrl, string layerName, string serverType, string imageFormat,
                                         string userName, string userPassword, string elementType, SourceType sourceType)
        {
            this.sourceName = sourceName;
            this.sourceType = sourceType;
            this.serverUrl = serverUrl;
            this.userName = userName;
            this.userPassword = userPassword;
            this.layerName = layerName;
            this.serverType = serverType;
            this.elementType = elementType;
            this.imageFormat = imageFormat;
        }

        protected override CommandResult Execute()
        {
            return AddContent();
        }

        public CommandResult AddContent()
        {
            // The string comparisons are case-sensitive, so "wms" falls through to the GML route.
            // Elevation is tested first because the plain WMS check below would otherwise catch
            // it.
            if (serverType == "WMS" && elementType.Equals("Depiction.Plugin.Elevation"))
                return new RequestCoverageCommand(true, serverUrl, layerName, imageFormat).ExecuteCommand();
            if (serverType == "WMS")
                return DoWMS();

            // Settings read by WxsDataProvider; the user name and password are added as given, and
            // a null value is stored as null.
            var parameters = new Dictionary<string, string>();
            parameters.Add("LayerName", layerName);
            parameters.Add("ServiceType", serverType);
            parameters.Add("UserName", userName);
            parameters.Add("UserPassword", userPassword);

            IDataRetriever retriever = new WxsDataProvider(parameters, CommonData.Story.RegionExtent);

            // Passed to FeatureRequestFulfiller as its no-elements message.
            var noElementsFoundError = string.Format("This url returned no data in this region: {0}", serverUrl);

            IDataRequest dataRequest = DataRequestFactory.CreateDataRequest(
                                                                            new LineStringHostSideViewToGMLFileDataAdapter(retriever, serverUrl),
                                                                            new GMLFileToElementConverter(elementType),
                                                                            new RequestData
                                                                                {
                                                                                    SourceName = sourceName,
                                                                                    SourceType = sourceType,
                                                                                    AutoAddToBackdrop = true,
                                                                                    RegionExtent = CommonData.Story.RegionExtent,
                                                                                    AutoAddToStory = true
                                                                                });

            // Handlers run in the order they were attached. This one must come first because it
            // removes the old data and fills revealers, which the next handler reads.
            dataRequest.AddingElements += dataRequest_AddingElements;

            dataRequest.AddingElements += dataRequest_RequestComplete;

            var fulfiller = new FeatureRequestFulfiller(dataRequest, noElementsFoundError);

            fulfiller.RequestAndAddElements();

            // True whenever RequestAndAddElements returns, whatever number of elements it added.
            return new CommandResult(true);
        }

        private void dataRequest_RequestComplete(IDataRequest request)
        {
            // revealers is null for source types other than AddIn and QuickStartData, so nothing
            // is handed to displayers in that case.
            if (revealers != null)
                GetElementsFromGathererCommand.AddElementsToRevealers(revealers, request.ElementsCreated.GeocodedElements);
        }

        private void dataRequest_AddingElements(IDataRequest request)
        {
            // When earlier elements from this source existed, auto-adding to the backdrop is
            // turned off and the new elements go to the displayers that held the old ones.
            // Otherwise they are added to the backdrop.
            request.DataRequestResponse.RequestData.AutoAddToBackdrop =
                !GetElementsFromGathererCommand.RemoveExistingQuickstartData(sourceName, sourceType,
                                                                             request.ElementsCreated.GeocodedElements, out revealers);
        }

        private CommandResult DoWMS()
        {
            IElement wmsElement = CommonData.Story.PrototypeRepository.CreateElement(elementType);

            // The request is bounded by the story's region extent and uses the chosen image
            // format.
            var dataProvider = new WmsDataProvider(serverUrl, layerName, CommonData.Story.RegionExtent, "", imageFormat, "",
                                                   "Depiction.Plugin.Image", (Image)null);

            // Each server and layer pair gets its own source name, so separate WMS layers are kept
            // apart as separate sources.
            sourceName = string.Format("WMS:{0}:{1}", serverUrl, layerName);

            IDataRequest dataRequest = DataRequestFactory.CreateDataRequest(dataProvider,
                                                                            new RasterImageToElementConverter(),
                                                                            new RequestData
                                                                                {
                                                                                    SourceName = sourceName,
                                                                                    SourceType = sourceType,
                                                                                    AutoAddToBackdrop = true,
                                                                                    AutoAddToStory = true
                                                                                });

            // Starts the request without waiting, so success is reported before any image arrives.
            dataRequest.RequestAsync();
            return new CommandResult(true);
        }
    }
}
