/*
 * Builds a WPF context menu from menu entries: an entry with children opens a submenu, the others
 * run their command when clicked.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Depiction.DomainModel.Factory
{
    public static class ContextMenuFactory
    {
        public static ContextMenu BuildContextMenuFromMenuCommandItems(MenuCommandItem[] items)
        {
            var menu = new ContextMenu();
            foreach (var item in items)
                menu.Items.Add(BuildMenuItem(item));
            return menu;
        }

        private static MenuItem BuildMenuItem(MenuCommandItem item)
        {
            var menuItem = new MenuItem { Header = item.Text };
            if (item.ChildCommands.Count > 0)
            {
                foreach (var child in item.ChildCommands)
                    menuItem.Items.Add(BuildMenuItem(child));
                return menuItem;
            }
            var command = item.Command;
            if (command == null) menuItem.IsEnabled = false;
            else menuItem.Click += (sender, e) => command.ExecuteCommand();
            return menuItem;
        }
    }
}
