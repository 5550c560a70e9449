/*
 * The behaviour pipeline's contract between the add-in-side and host-side adapters.
 */
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using Depiction.API.Interface;
using Depiction.API.ValueObject;

namespace Depiction.Behavior.Contract
{
    [AddInContract]
    public interface IBehaviorContract : IContract
    {
        ParameterInfo[] Parameters { get; }
        string FriendlyName { get; }
        string Description { get; }
        BehaviorResult DoBehavior(IElement element, object[] inputParameters);
    }
}
