/*
 * The other half of the behaviour add-in-side adapter: the contract it serves and the view it wraps.
 */
using Depiction.Behavior.Contract;

namespace Depiction.Behavior.AddinSideAdapter
{
    public partial class BehaviorAddinSideAdapter : IBehaviorContract
    {
        private readonly AddinView.BehaviorAddinView addinView;
    }
}
