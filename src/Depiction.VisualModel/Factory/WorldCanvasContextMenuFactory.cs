/*
 * Builds the world-canvas context menu for one mouse event and tags it Region or NotRegion, the
 * tags AllDisplayerContextMenuFactory acts on when merging. Inside the story region it offers
 * adding content, an annotation at the click point and, when the internet is reachable, a submenu
 * of high-res tile gatherers. Outside the region, or with no mouse event, it offers a jump to the
 * region centre and, given an event, an annotation. "Display content..." is added last in both
 * cases.
 */
#region

using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.Service;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.DomainModel.Pusher;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Factory;
using Depiction.DomainModel.Repository;
using Depiction.DomainModel.WebService;
using Depiction.Resources;
using Depiction.UI.Core.Interface;
using Depiction.VisualModel.Command;
using Depiction.VisualModel.Command.AnnotationCommand;
using Depiction.VisualModel.Command.ElementCommand;
using Depiction.VisualModel.Command.ImageCommand;
using Depiction.VisualModel.Command.DialogCommand;
using Depiction.VisualModel.Data;
using Depiction.VisualModel.WpfOverrides;

#endregion

namespace Depiction.VisualModel.Factory
{
    public class WorldCanvasContextMenuFactory
    {
        private readonly MouseButtonEventArgs mouseEvent;

        public WorldCanvasContextMenuFactory(MouseButtonEventArgs e)
        {
            mouseEvent = e;
        }

        public ContextMenu BuildContextMenu()
        {
            List<MenuCommandItem> menuItems = new List<MenuCommandItem>();
            // Without a region extent there is no centre to jump to and no region to test, so no
            // menu is built.
            if (CommonData.Story.RegionExtent == null)
                return null;
            LatitudeLongitude center =
                new LatitudeLongitude(CommonData.Story.RegionExtent.Center.Latitude,
                                      CommonData.Story.RegionExtent.Center.Longitude);
            string type = "Region";
            // A null mouse event counts as outside the region: the menu is tagged NotRegion and
            // has no annotation item.
            if (mouseEvent != null && VisualAccess.IsInRegion(mouseEvent))
            {
                menuItems.Add(new MenuCommandItem(new OpenAddElementWindowCommand(), "Add content..."));

                menuItems.Add(new MenuCommandItem(
                    new AddAnnotationCommand(mouseEvent.GetPosition(VisualAccess.WorldCanvas)),
                    StringConstants.AddAnnotation));

                MenuCommandItem addDetailsCommand = null;
                // Without the internet a notification is sent each time this menu is built, and
                // the high-res submenu is left out.
                if (ConnectivityService.IsInternetAvailable)
                {
                    addDetailsCommand = AddNewStoryContentContextMenuItem();
                } else {
                    DepictionAccess.NotificationService.SendNotification("Internet not detected: Could not add high resolution image options to the context menu.", 6);
                }
                if (addDetailsCommand != null)
                    menuItems.Add(addDetailsCommand);
            }
            else
            {
                menuItems.Add(new MenuCommandItem(new JumpWorldCanvasToLocationCommand(center), StringConstants.JumpToRegion));
                if (mouseEvent != null)
                    menuItems.Add(new MenuCommandItem(
                                      new AddAnnotationCommand(mouseEvent.GetPosition(VisualAccess.WorldCanvas)),
                                      StringConstants.AddAnnotation));
                type = "NotRegion";
            }
            menuItems.Add(new MenuCommandItem(new OpenDisplayContentWindowCommand(), "Display content..."));
            ContextMenu gMenu = ContextMenuFactory.BuildContextMenuFromMenuCommandItems(menuItems.ToArray());
            // Built closed; whoever shows the menu decides when it opens.
            gMenu.IsOpen = false;
            gMenu.Tag = type;

            return gMenu;
        }

        /// <summary>
        /// Returns null when no gatherer qualifies, so the caller leaves out an empty "Get high-res
        /// imagery" parent, which only groups its children through an EmptyCommand.
        /// </summary>
        private static MenuCommandItem AddNewStoryContentContextMenuItem()
        {
            //Adds Quickstart data options
            MenuCommandItem menuCommandItem = new MenuCommandItem(new EmptyCommand(), "Get high-res imagery");
            QuickstartItem[] quickstartItems = VisualAccess.GetQuickstartData();
            
            foreach (var item in quickstartItems)
            {
                // Gatherers that are not installed are skipped before retrieval is attempted.
                if (!AddinRepository.InstalledElementGatherers.ContainsKey(item.DataFacade)) continue; // ignore this element gatherer
                IElementGathererInternal elementGatherer = ElementGathererRetriever.RetrieveAddin(item.DataFacade, true);
                // Only gatherers that can supply details get an entry, and each entry computes its
                // own bounding box when the menu is built.
                if (elementGatherer != null && elementGatherer.CanBeUsedForDetails)
                    menuCommandItem.AddChildCommand(new MenuCommandItem(new GetElementsFromGathererCommand(item, DepictionCanvasVisualModelHack.CreateRequestDetailsBoundingBox(), SourceType.DetailTile), string.Format("Get a tile from \"{0}\"", item.Name)));
            }
            //Cleared adding Quickstart options.

            return menuCommandItem.ChildCommands.Count > 0 ? menuCommandItem : null;
        }
    }
}
