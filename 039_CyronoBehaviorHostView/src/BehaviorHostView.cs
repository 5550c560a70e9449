using Cyrono.API.Entity;

namespace Cyrono.Behavior.HostView {
	public abstract class BehaviorHostView : BaseBehavior {
		protected BehaviorHostView() {
		}
	}
}
