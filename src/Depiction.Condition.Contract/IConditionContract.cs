/*
 * The condition pipeline's contract between the add-in-side and host-side adapters.
 */
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using Depiction.API.Interface;
using Depiction.API.ValueObject;

namespace Depiction.Condition.Contract
{
    [AddInContract]
    public interface IConditionContract : IContract
    {
        ParameterInfo[] Parameters { get; }
        bool Evaluate(IElement triggerElement, IElement affectedElement, object[] inputParameters);
    }
}
