/*
 * An entry of a context menu: the command it runs, its text, and the entries of its submenu.
 */
using System.Collections.Generic;
using Depiction.DomainModel.Entity;

namespace Depiction.DomainModel.Factory
{
    public class MenuCommandItem
    {
        private readonly List<MenuCommandItem> childCommands = new List<MenuCommandItem>();

        public MenuCommandItem(AbstractBaseCommand command, string text)
        {
            Command = command;
            Text = text;
        }

        public AbstractBaseCommand Command { get; private set; }
        public string Text { get; private set; }

        public IList<MenuCommandItem> ChildCommands
        {
            get { return childCommands; }
        }

        public void AddChildCommand(MenuCommandItem child)
        {
            childCommands.Add(child);
        }
    }
}
