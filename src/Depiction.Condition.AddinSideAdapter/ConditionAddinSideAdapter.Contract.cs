/*
 * The other half of the condition add-in-side adapter: the contract it serves and the view it wraps.
 */
using Depiction.Condition.AddinView;
using Depiction.Condition.Contract;

namespace Depiction.Condition.AddinSideAdapter
{
    public partial class ConditionAddinSideAdapter : IConditionContract
    {
        private readonly ConditionAddinView addinView;
    }
}
