/*
 * The host view of a condition: what the host holds of an activated condition add-in.
 */
using Depiction.API.Interface;

namespace Depiction.Condition.HostView
{
    public interface ConditionHostView : ICondition
    {
    }
}
