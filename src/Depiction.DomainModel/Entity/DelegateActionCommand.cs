/*
 * A command an element offers in its context menu: an action added through IElement.AddCommand,
 * run with the data it was added with.
 */
using System;
using Depiction.API.ValueObject;

namespace Depiction.DomainModel.Entity
{
    public class DelegateActionCommand : AbstractBaseCommand
    {
        private readonly Func<object, CommandResult> executeAction;
        private readonly object commandData;

        public DelegateActionCommand(string displayName, Func<object, CommandResult> executeAction, object commandData)
        {
            DisplayName = displayName;
            this.executeAction = executeAction;
            this.commandData = commandData;
        }

        protected override CommandResult Execute()
        {
            return executeAction(commandData);
        }
    }
}
