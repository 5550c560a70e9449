/*
 * Keeps count of the commands that are running and of the callers (dialogs waiting for the user)
 * that need the normal cursor meanwhile, and shows the busy cursor only while some command runs
 * and nobody has asked for the normal one.
 */
using System;

namespace Depiction.DomainModel.Entity
{
    public class BusyCursorManager
    {
        private readonly Action<bool> showBusy;
        private readonly object sync = new object();
        private int busyCount;
        private int notBusyCount;
        private bool shownBusy;

        /// <param name="showBusy">Shows (true) or clears (false) the busy cursor.</param>
        public BusyCursorManager(Action<bool> showBusy)
        {
            this.showBusy = showBusy;
        }

        public bool IsBusy
        {
            get { lock (sync) return busyCount > 0 && notBusyCount == 0; }
        }

        public void SetBusy() { Count(ref busyCount, 1); }
        public void ReleaseBusy() { Count(ref busyCount, -1); }
        public void ForceNotBusy() { Count(ref notBusyCount, 1); }
        public void ReleaseNotBusy() { Count(ref notBusyCount, -1); }

        private void Count(ref int counter, int step)
        {
            bool busy;
            lock (sync)
            {
                counter = Math.Max(0, counter + step);
                busy = busyCount > 0 && notBusyCount == 0;
                if (busy == shownBusy) return;
                shownBusy = busy;
            }
            showBusy(busy);
        }
    }
}
