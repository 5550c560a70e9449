/*
 * Loads the element repository from the source Elements folder and changes each road-network or
 * user-drawn route. The first and last child of each such route gets a ShowDeleteInContextMenu
 * property. The result is saved to the Elements folder of toDirectory, and only when loading
 * returned a repository.
 */
using System.IO;
using Depiction.API;
using Depiction.Core.Service;
using Depiction.DomainModel.Repository;

namespace Cyrono.ImportFilters
{
    /// <summary>
    /// Add show delete in context menu to the first and last endpoints 
    /// for all route elements in a call to DoImportAction.
    /// </summary>
    public class AddShowDeleteInContextMenuToRouteEndpointsImportAction : IImportAction
    {
        public void DoImportAction(string directory, string toDirectory)
        {
            string elementDir = Path.Combine(directory, "Elements");

            var repository =
                SerializationService.DeserializeFromFolder<ElementRepository>(
                    "ElementRepository", "Elements.xml", elementDir);

            if (repository == null) return;

            foreach (var element in repository.AllElements)
            {
                if (element.ElementType == "Cyrono.Plugin.RouteRoadNetwork" ||
                    element.ElementType == "Cyrono.Plugin.RouteUserDrawn")
                {
                    // Routes with no children are saved unchanged.
                    if (element.Children.Length > 0)
                    {
                        var child = element.Children[0];
                        child.AddProperty(DepictionAccess.PropertyFactory.CreateProperty("ShowDeleteInContextMenu", string.Empty, false, null, null, false, false));
                    }

                    // Requiring more than one child keeps a single-child route from getting the
                    // property twice on the same child. With three children, indexes 0 and 2 are
                    // changed and index 1 is not.
                    if (element.Children.Length > 1)
                    {
                        var child = element.Children[element.Children.Length - 1];
                        child.AddProperty(DepictionAccess.PropertyFactory.CreateProperty("ShowDeleteInContextMenu", string.Empty, false, null, null, false, false));
                    }
                }
            }

            string newDirectory = Path.Combine(toDirectory, "Elements");
            SerializationService.SerializeToFolder("ElementRepository", repository,
                                                        "Elements.xml", newDirectory);
        } // DoImportAction
    } // class AddShowDeleteInContextMenuToRouteEndpointsImportAction
} // namespace Cyrono.ImportFilters
