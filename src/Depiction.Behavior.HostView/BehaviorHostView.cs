/*
 * Abstract subclass of BaseBehavior that adds no members of its own.
 */
using Depiction.API.Entity;

namespace Depiction.Behavior.HostView {
	public abstract class BehaviorHostView : BaseBehavior {
		protected BehaviorHostView() {
		}
	}
}
