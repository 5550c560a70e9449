/*
 * Commands raised from the element templates of the map, which sit outside the window's visual
 * tree; the main window binds them by hand. The parameter is the element.
 */
using System.Windows.Input;

namespace Depiction.UIElements.CommandAccess
{
    public static class ResourceCommandHolder
    {
        public static readonly RoutedUICommand ShowElementPropertiesCommand =
            new RoutedUICommand("Properties", "ShowElementProperties", typeof(ResourceCommandHolder));
    }
}
