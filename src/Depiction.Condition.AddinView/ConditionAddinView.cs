/*
 * The add-in view of a condition.
 */
using System.AddIn.Pipeline;
using Depiction.API.Interface;

namespace Depiction.Condition.AddinView
{
    [AddInBase]
    public interface ConditionAddinView : ICondition
    {
    }
}
