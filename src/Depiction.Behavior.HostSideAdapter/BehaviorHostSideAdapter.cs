/*
 * The host's side of a behaviour add-in: the host view, answered through the contract.
 */
using System.AddIn.Pipeline;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Addin.Core;
using Depiction.Behavior.Contract;
using Depiction.Behavior.HostView;

namespace Depiction.Behavior.HostSideAdapter
{
    /// <summary>
    /// HostAdapter marks this class as the host-side adapter for the System.AddIn pipeline. The
    /// host holds it as a BehaviorHostView, and each member passes straight through to the add-in's
    /// contract.
    /// </summary>
    [HostAdapter]
    public class BehaviorHostSideAdapter : BehaviorHostView, IHostView
    {
        /// <summary>
        /// Set once by the pipeline at activation. Every member below reads it on each call, so
        /// nothing from the add-in is cached on the host side.
        /// </summary>
        private readonly IBehaviorContract contract;

        public BehaviorHostSideAdapter(IBehaviorContract contract)
        {
            this.contract = contract;
        }

        public override ParameterInfo[] Parameters
        {
            get { return contract.Parameters; }
        }

        public override string FriendlyName
        {
            get { return contract.FriendlyName; }
        }

        public override string Description
        {
            get { return contract.Description; }
        }

        /// <summary>
        /// The element and the argument array go to the add-in unchanged, and its result comes back
        /// as is.
        /// </summary>
        public override BehaviorResult DoBehavior(IElement element, object[] inputParameters)
        {
            return contract.DoBehavior(element, inputParameters);
        }
    }
}
