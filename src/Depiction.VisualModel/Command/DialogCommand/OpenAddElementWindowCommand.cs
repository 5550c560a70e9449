/*
 * Opens the add-content window by firing the DisplayAddContentCommand routed command with
 * parameter true, targeted at the menu control.
 */
using System.Reflection;
using Depiction.API.ValueObject;
using Depiction.DomainModel.Entity;
// ReSharper disable RedundantNameQualifier
using Depiction.UIElements.CommandAccess;

namespace Depiction.VisualModel.Command.DialogCommand
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class OpenAddElementWindowCommand : AbstractBaseCommand
    {
        protected override CommandResult Execute()
        {
            DepictionRoutedCommands.DisplayAddContentCommand.Execute(true, VisualAccess.DepictionMenuControl);
            return new CommandResult(true);
        }
    }
}
