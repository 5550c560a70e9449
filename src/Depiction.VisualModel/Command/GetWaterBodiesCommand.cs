/*
 * Requests water-body elements from a portal catalog entry and feeds them into the story. Execute
 * starts the retriever and returns success at once. AddingElements clears earlier quickstart data
 * from the same source, decides whether the elements are added to the backdrop automatically and
 * marks names as hover text. RequestComplete later adds the new elements to the revealers that
 * AddingElements captured.
 */
using System;
using Depiction.API.ValueObject;
using Depiction.DomainModel;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Interface;
using Depiction.PortalAccess;
using Depiction.API.Enums;
using Depiction.PortalAccess.DefaultResourceRetriever;
using System.Reflection;
using System.Collections.Generic;
using Depiction.UI.Core.Interface;

namespace Depiction.VisualModel.Command
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class GetWaterBodiesCommand : AbstractBaseCommand
    {
        private readonly bool autoAdd;
        private readonly string dataSourceName;
        private readonly string portalCatalogID;
        /// <summary>
        /// Filled only by AddingElements through the out parameter; RequestComplete passes whatever
        /// was last stored there, or null if AddingElements never ran.
        /// </summary>
        private System.Collections.Generic.ICollection<IElementDisplayer> revealers;

        public GetWaterBodiesCommand(bool autoAdd, string portalCatalogID, string DataSourceName)
        {
            this.autoAdd = autoAdd;
            this.portalCatalogID = portalCatalogID;
            dataSourceName = DataSourceName;
        }

        public string DataSourceName
        {
            get { return dataSourceName; }
        }

        protected override CommandResult Execute()
        {
            var resourceRetriever = new PortalElementRetriever("Depiction.Plugin.WaterBody", autoAdd);
            resourceRetriever.AddingElements += resourceRetriever_AddingElements;
            resourceRetriever.RequestComplete += resourceRetriever_RequestComplete;
            resourceRetriever.LoadPortalData(portalCatalogID, dataSourceName, SourceType.QuickStartData);

            // The result only reports that the request was started, not that any data arrived.
            return new CommandResult(true);
        }
        private void resourceRetriever_RequestComplete(IDataRequest request)
        {
            // A request that created no elements is ignored.
            if (request.ElementsCreated == null) return;

            GetElementsFromGathererCommand.AddElementsToRevealers(revealers, request.ElementsCreated.GeocodedElements);
        }
        private void resourceRetriever_AddingElements(IDataRequest request)
        {
            if (request.ElementsCreated == null) return;
            // Auto-add to the backdrop is turned off whenever RemoveExistingQuickstartData returns
            // true.
            request.DataRequestResponse.RequestData.AutoAddToBackdrop =
                !GetElementsFromGathererCommand.RemoveExistingQuickstartData(dataSourceName,
                                                                             SourceType.QuickStartData,
                                                                             request.ElementsCreated.GeocodedElements,
                                                                             out revealers);
            if (request.ElementsCreated == null || request.ElementsCreated.Count <= 0) return;

            // Marks each element's "laname" property as hover text when the element has one;
            // elements without it are left unchanged.
            foreach (var geocodedElement in request.ElementsCreated.GeocodedElements)
            {
                //make the name a hover element
                if (geocodedElement.GetProperty("laname") != null)
                    geocodedElement.GetProperty("laname").IsHoverText = true;
            }
        }
    }
}
