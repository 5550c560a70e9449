/*
 * Opens the display-content window by running the shared DisplayContentCommand with parameter true
 * on the menu control, and reports success whatever that command does.
 */
using System.Reflection;
using System.Windows;
using Depiction.DomainModel.Entity;
using Depiction.UIElements.CommandAccess;
using Depiction.API.ValueObject;

namespace Depiction.VisualModel.Command.DialogCommand
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    
    public class OpenDisplayContentWindowCommand : AbstractBaseCommand
    {
        protected override CommandResult Execute()
        {
            DepictionRoutedCommands.DisplayContentCommand.Execute(true, VisualAccess.DepictionMenuControl);
            return new CommandResult(true);
        }
    }
}
