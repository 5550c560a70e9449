/*
 * The add-in view of a behaviour: each behaviour add-in derives from it and overrides
 * InternalDoBehavior.
 */
using System.AddIn.Pipeline;
using Depiction.API.Entity;

namespace Depiction.Behavior.AddinView
{
    [AddInBase]
    public abstract class BehaviorAddinView : BaseBehavior
    {
    }
}
