/*
 * Event data passed when the navigation control pans, holding one NavigationControlPanDirection
 * value and nothing else.
 */
using System;

namespace DepictionSilverlight.UI
{
    public class NavigationControlPanEventArgs: EventArgs
    {
        /// <summary>
        /// The direction in which the NavigationControl was panned (but not necessarily how far it was moved)
        /// </summary>
        public NavigationControlPanDirection Direction { get; set; }
    }
}
