using System.Windows;

namespace Depiction.API.ValueObject {
    /// <summary>
    /// Class to relate results of executing an IBehaviorInteraction would(not) have (depending on what you're using it for).
    /// </summary>
    public class BehaviorResult {
        bool subscriberHasChanged;
        public bool SubscriberHasChanged { get => subscriberHasChanged; set => subscriberHasChanged = value; }
    }
}
