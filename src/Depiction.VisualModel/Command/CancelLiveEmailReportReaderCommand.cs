/*
 * Wraps cancelling a LiveEmailReportReader as a command that can be run like the other commands.
 */
using System.Reflection;
using Depiction.API.ValueObject;
using Depiction.DataAdapter.Access.Email;
using Depiction.DomainModel.Entity;
using Depiction.API.Interface;
// ReSharper disable RedundantNameQualifier

namespace Depiction.VisualModel.Command
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class CancelLiveEmailReportReaderCommand : AbstractBaseCommand
    {
        private readonly LiveEmailReportReader emailReader;

        public CancelLiveEmailReportReaderCommand(LiveEmailReportReader emailReader)
        {
            this.emailReader = emailReader;
        }
        protected override CommandResult Execute()
        {
            // Stopping the reader is left entirely to the reader passed in at construction; this
            // command returns null rather than a CommandResult.
            emailReader.Cancel();
            return null;
        }
    }
}
