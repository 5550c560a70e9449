/*
 * Event data that the navigation control sends when zoom changes, holding a relative amount.
 */
using System;

namespace DepictionSilverlight.UI
{
    public class NavigationControlZoomEventArgs: EventArgs
    {
        /// <summary>
        /// The zoom to add/subtract
        /// </summary>
        public double ZoomDelta { get; set; }
    }
}
