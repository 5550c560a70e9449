/*
 * Emails a group of elements, sending each one as its own message through a single
 * SendElementLiveReportEmailService with the same server, addresses, credentials and SSL setting.
 * An empty group sends nothing and still reports success, and an exception from one send stops the
 * loop and leaves the remaining elements unsent.
 */
using System.Collections.Generic;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Service;

namespace Depiction.VisualModel.Command.GroupFilterCommands
{
    public class ExportElementsToEmailCommand : AbstractBaseCommand
    {
        private readonly IEnumerable<IElement> group;
        private readonly string outgoingServerName;
        private readonly string toAddress;
        private readonly string fromAddress;
        private readonly string username;
        private readonly string password;
        private readonly bool useAuthentication;
        private readonly bool useSsl;

        public ExportElementsToEmailCommand(IEnumerable<IElement> group, string outgoingServerName, string toAddress, string fromAddress, string username, string password, bool useAuthentication, bool useSSL)
        {
            this.group = group;
            this.outgoingServerName = outgoingServerName;
            this.toAddress = toAddress;
            this.fromAddress = fromAddress;
            this.username = username;
            this.password = password;
            this.useAuthentication = useAuthentication;
            this.useSsl = useSSL;
        }

        protected override CommandResult Execute()
        {
            var sendToEmail = new SendElementLiveReportEmailService();
            // The group is enumerated here, at execution time, so a lazily built sequence yields
            // the elements present at that moment.
            foreach (IElement element in group)
            {
                sendToEmail.SendElement(element, outgoingServerName, toAddress, fromAddress, username, password, useAuthentication, useSsl);
            }

            return new CommandResult(true);
        }
    }
}
