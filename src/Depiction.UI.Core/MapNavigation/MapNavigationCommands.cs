/*
 * The commands that pan the map, with the arrow keys as their gestures; the parameter says
 * whether the step is the small keyboard one.
 */
using System.Windows.Input;

namespace Depiction.UI.Core.MapNavigation
{
    public static class MapNavigationCommands
    {
        public static readonly RoutedUICommand PanLeft = new RoutedUICommand("Pan left", "PanLeft", typeof(MapNavigationCommands));
        public static readonly RoutedUICommand PanRight = new RoutedUICommand("Pan right", "PanRight", typeof(MapNavigationCommands));
        public static readonly RoutedUICommand PanUp = new RoutedUICommand("Pan up", "PanUp", typeof(MapNavigationCommands));
        public static readonly RoutedUICommand PanDown = new RoutedUICommand("Pan down", "PanDown", typeof(MapNavigationCommands));
    }
}
