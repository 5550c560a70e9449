/*
 * Fetches a coverage data source from the portal catalog as a backdrop. It uses a
 * PortalElementRetriever bound to the elevation plugin, and that retriever is told whether to add
 * results automatically.
 */
using System.Reflection;
using Depiction.API.Enums;
using Depiction.DomainModel.Entity;
using Depiction.PortalAccess.DefaultResourceRetriever;
using Depiction.API.ValueObject;
using Depiction.PortalAccess;

namespace Depiction.VisualModel.Command
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class GetCoverageCommand : AbstractBaseCommand
    {
        private readonly bool autoAdd;
        private readonly string portalCatalogID;
        private readonly string dataSourceName;

        public GetCoverageCommand(bool autoAdd, string portalCatalogID, string dataSourceName)
        {
            this.autoAdd = autoAdd;
            this.portalCatalogID = portalCatalogID;
            this.dataSourceName = dataSourceName;
        }

        /// <summary>
        /// Exposes the requested source name to callers holding the command.
        /// </summary>
        public string DataSourceName { get { return dataSourceName; } }

        protected override CommandResult Execute()
        {
            // The plugin name is fixed, so every coverage request made here goes through the
            // elevation plugin.
            PortalElementRetriever elementRetriever = new PortalElementRetriever("Depiction.Plugin.Elevation", autoAdd);
            // Loads the catalog entry by ID and name, tagging the result as Backdrop.
            elementRetriever.LoadPortalData(portalCatalogID, dataSourceName, SourceType.Backdrop);
            return new CommandResult(true);
        }
    }
}
