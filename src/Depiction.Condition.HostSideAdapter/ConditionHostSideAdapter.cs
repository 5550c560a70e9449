/*
 * Adapts a condition contract to the host view: each Parameters or Evaluate call is forwarded
 * unchanged to the contract given to the constructor.
 */
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Addin.Core;
using Depiction.Condition.Contract;
using Depiction.Condition.HostView;
using System.AddIn.Pipeline;

namespace Depiction.Condition.HostSideAdapter
{
    /// <summary>
    /// The attribute lets the System.AddIn pipeline discover this class as a host-side adapter.
    /// </summary>
    [HostAdapter]
    public class ConditionHostSideAdapter : ConditionHostView, IHostView, ICondition
    {
        private readonly IConditionContract contract;

        public ConditionHostSideAdapter(IConditionContract contract)
        {
            this.contract = contract;
        }

        public ParameterInfo[] Parameters
        {
            get { return contract.Parameters; }
        }

        public bool Evaluate(IElement triggerElement, IElement affectedElement, object[] inputParameters)
        {
            // Arguments pass through unchecked, so the contract alone decides on nulls or
            // parameter counts.
            return contract.Evaluate(triggerElement, affectedElement, inputParameters);
        }
    }
}
