/*
 * Wires the send-to-email panel's Send through a CommandBinding on the panel itself. Send is
 * enabled only with at least one element, a recipient, an outgoing server and a sender address;
 * user name and password may be empty. On execution the export command runs and the panel hides
 * without checking any result.
 */
using System.Windows.Input;
using Depiction.UIElements.CustomControls;
using Depiction.VisualModel.Command.GroupFilterCommands;

namespace Depiction.VisualModel.UserControlActions
{
    /// <summary>
    /// The send-to-email panel's Send: the elements it was opened with (ShowSendToEmailDialogCommand)
    /// go one mail each through the outgoing server given (ExportElementsToEmailCommand).
    /// </summary>
    public class SendToEmailActions
    {
        private readonly SendToEmail sendToEmail;

        public SendToEmailActions(SendToEmail sendToEmail)
        {
            this.sendToEmail = sendToEmail;
            var sendBinding = new CommandBinding(SendToEmail.SendCommand);
            sendBinding.CanExecute += send_CanExecute;
            sendBinding.Executed += send_Executed;
            sendToEmail.CommandBindings.Add(sendBinding);
        }

        private void send_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Elements is read without a null check, so the panel has to supply a list even when
            // it is empty.
            e.CanExecute = sendToEmail.Elements.Count > 0 && !string.IsNullOrEmpty(sendToEmail.EmailAddress) &&
                           !string.IsNullOrEmpty(sendToEmail.OutgoingServer) && !string.IsNullOrEmpty(sendToEmail.FromAddress);
        }

        private void send_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Authentication is switched on exactly when a user name is given. A password without
            // a user name does not switch it on.
            new ExportElementsToEmailCommand(sendToEmail.Elements, sendToEmail.OutgoingServer, sendToEmail.EmailAddress,
                                             sendToEmail.FromAddress, sendToEmail.UserName, sendToEmail.Password,
                                             !string.IsNullOrEmpty(sendToEmail.UserName), sendToEmail.UseSsl).ExecuteCommand();
            sendToEmail.IsShown = false;
        }
    }
}
