/*
 * Opens the send-to-email dialog for a list of elements: the list is handed to the dialog, then
 * the dialog is shown, centered and raised to the front.
 */
using System.Collections.Generic;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.DomainModel.Entity;
using Depiction.UIElements;

namespace Depiction.VisualModel.Command.GroupFilterCommands
{
    public class ShowSendToEmailDialogCommand : BaseModalCommand
    {
        private readonly List<IElement> elements;

        public ShowSendToEmailDialogCommand(List<IElement> elements)
        {
            this.elements = elements;
        }

        protected override CommandResult Execute()
        {
            // Set before IsShown, so the dialog already holds the elements when it appears.
            VisualAccess.DepictionSendToEmail.Elements = elements;

            VisualAccess.DepictionSendToEmail.IsShown = true;
            VisualAccess.DepictionSendToEmail.Center();

            VisualAccess.DepictionSendToEmail.BringToFront();

            return new CommandResult(true);
        }
    }
}
