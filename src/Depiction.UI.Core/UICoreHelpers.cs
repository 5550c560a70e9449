/*
 * The user-interface helpers shared by the panels: the mouse tracker of the main map, which the
 * main window creates with the map.
 */
using Depiction.UI.Core.Entity;

namespace Depiction.UI.Core
{
    public static class UICoreHelpers
    {
        public static MouseTracker MouseTracker { get; set; }
    }
}
