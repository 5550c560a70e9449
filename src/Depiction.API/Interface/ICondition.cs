/*
 * A rule test over a trigger element and an affected element, taking inputs described by
 * Parameters.
 */
using Depiction.API.ValueObject;

namespace Depiction.API.Interface
{
    public interface ICondition
    {
        ParameterInfo[] Parameters { get; }
        bool Evaluate(IElement triggerElement, IElement affectedElement, object[] inputParameters);
    }
}
