/*
 * Merges the context menus queued in VisualAccess.ContextMenuList into one menu and then empties
 * that list. With none queued it offers only a jump to the region centre, and with one it returns
 * that menu unchanged. With several it moves each queued menu's items out: menus tagged Region or
 * NotRegion are placed inline, other tagged menus go into a submenu headed by the tag, and each
 * untagged menu becomes a separator.
 */
#region

using System.Collections.Generic;
using System.Windows.Controls;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Factory;
using Depiction.Resources;
using Depiction.UI.Core.Interface;
using Depiction.VisualModel.Command;
using Depiction.VisualModel.Command.ElementCommand;

#endregion

namespace Depiction.VisualModel.Factory
{
    public class AllDisplayerContextMenuFactory
    {
        protected readonly IElementDisplayer displayer;
        
        public AllDisplayerContextMenuFactory(IElementDisplayer inDisplayer)
        {
            displayer = inDisplayer;
        }

        public static ContextMenu CreateGlobalContextMenu()
        {
            int numberOfWorkableMenus = VisualAccess.ContextMenuList.Count;
            ContextMenu menu = new ContextMenu();
            // No queued menus: a new menu with a single jump-to-region item centred on the story
            // region.
            if (numberOfWorkableMenus == 0)
            {
                List<MenuCommandItem> menuItems = new List<MenuCommandItem>();
                LatitudeLongitude center = new LatitudeLongitude(CommonData.Story.RegionExtent.Center.Latitude, CommonData.Story.RegionExtent.Center.Longitude);
                menuItems.Add(new MenuCommandItem(new JumpWorldCanvasToLocationCommand(center), StringConstants.JumpToRegion));
                menu = ContextMenuFactory.BuildContextMenuFromMenuCommandItems(menuItems.ToArray());
            }
            // The counts are exclusive, so only one branch runs; a single menu is returned as it
            // is, with nothing moved.
            if (numberOfWorkableMenus == 1)
            {
                menu = VisualAccess.ContextMenuList[0];
            }
            else if (numberOfWorkableMenus > 1)
            {
                foreach (var cm in VisualAccess.ContextMenuList)
                {
                    MenuItem drainsIntoThis = new MenuItem {Header = cm.Tag};
                    List<object> itemsMoving = new List<object>();
                    // Items are taken out before being added elsewhere because a WPF element can
                    // have only one logical parent, and adding one still held by cm would throw.
                    while (cm.Items.Count != 0)
                    {
                        //while there are still items in the context menu to move
                        itemsMoving.Add(cm.Items[0]);
                        cm.Items.RemoveAt(0);
                    }
                    if(cm.Tag != null && (cm.Tag.Equals("Region") || cm.Tag.Equals("NotRegion")))
                    {
                        // Region items are placed inline only when there are at least two, so a
                        // Region menu with a single item adds nothing.
                        if (itemsMoving.Count > 1 && cm.Tag.Equals("Region"))
                        {
                            foreach (var item in itemsMoving)
                            {
                                menu.Items.Add(item);
                            }
                        }
                        // NotRegion items are placed inline whenever there is at least one.
                        if (itemsMoving.Count > 0 && cm.Tag.Equals("NotRegion"))
                        {
                            foreach (var item in itemsMoving)
                                menu.Items.Add(item);
                        }
                    }
                    else
                    {
                        // An untagged menu adds just a separator; its moved items are placed
                        // nowhere.
                        if (cm.Tag == null)
                        {
                            menu.Items.Add(new Separator());
                        }
                        else
                        {
                            foreach (var item in itemsMoving)
                            {
                                drainsIntoThis.Items.Add(item);
                            }
                            menu.Items.Add(drainsIntoThis);
                        }
                    }
                }
            }
            // Cleared on every path, so the next right-click starts from an empty queue.
            VisualAccess.ContextMenuList.Clear();
            return menu;
        }
    }
}
