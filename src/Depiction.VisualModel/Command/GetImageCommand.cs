/*
 * Fetches an image for a portal catalogue entry. Execute makes a PortalElementRetriever for the
 * "Depiction.Plugin.Image" element type and asks it to load the named data source as a backdrop.
 */
using System.Reflection;
using Depiction.API.Enums;
using Depiction.API.ValueObject;
using Depiction.DomainModel.Entity;
using Depiction.PortalAccess.DefaultResourceRetriever;

namespace Depiction.VisualModel.Command
{
    /// <summary>
    /// A Quickstart "image" source of the portal catalogue: its image of the region becomes an
    /// image element.
    /// </summary>
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class GetImageCommand : AbstractBaseCommand
    {
        /// <summary>
        /// Passed unchanged to the retriever.
        /// </summary>
        private readonly bool autoAdd;
        private readonly string portalCatalogID;
        private readonly string dataSourceName;

        public GetImageCommand(bool autoAdd, string portalCatalogID, string dataSourceName)
        {
            this.autoAdd = autoAdd;
            this.portalCatalogID = portalCatalogID;
            this.dataSourceName = dataSourceName;
        }

        public string DataSourceName { get { return dataSourceName; } }

        protected override CommandResult Execute()
        {
            var elementRetriever = new PortalElementRetriever("Depiction.Plugin.Image", autoAdd);
            elementRetriever.LoadPortalData(portalCatalogID, dataSourceName, SourceType.Backdrop);
            // Returns success whatever the load did, once LoadPortalData has returned.
            return new CommandResult(true);
        }
    }
}
