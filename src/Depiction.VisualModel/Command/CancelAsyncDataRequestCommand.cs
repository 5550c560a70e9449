using System.Reflection;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Interface;
using Depiction.API.Interface;
using Depiction.API.ValueObject;

namespace Depiction.VisualModel.Command
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    
    public class CancelAsyncDataRequestCommand : AbstractBaseCommand
    {
        private readonly IDataRequest request;

        /// <summary>
        /// Command to attempt to cancel a data request that may or may not have been cancelled.
        /// </summary>
        /// <param name="requestCommand">The request to cancel</param>
        public CancelAsyncDataRequestCommand(IDataRequest requestCommand)
        {
            request = requestCommand;
        }

        /// <summary>
        /// The Execute method for the command.
        /// </summary>
        /// <returns></returns>
        protected override CommandResult Execute()
        {
            ((IDataRequestView)request).Cancel();
            return null;
        }
    }
}
