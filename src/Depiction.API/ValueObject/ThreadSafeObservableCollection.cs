using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace Depiction.API.ValueObject
{
    /// <summary>
    /// An observable collection whose changes are made one at a time under a lock, on the program's
    /// foreground thread where there is one, so that the screen's lists bound to it can be changed
    /// from any thread (a data request, the quickstart worker).
    /// </summary>
    public class ThreadSafeObservableCollection<T> : ObservableCollection<T>
    {
        private readonly object sync = new object();

        public ThreadSafeObservableCollection() {}

        public ThreadSafeObservableCollection(IEnumerable<T> items) : base(items) {}

        public ReadOnlyCollection<T> AsReadOnly()
        {
            lock (sync) return new List<T>(this).AsReadOnly();
        }

        /// <summary>
        /// Runs the change on the foreground thread and waits for it, when called from another thread.
        /// </summary>
        public static bool RanOnForegroundThread(Action change)
        {
            var dispatcher = DepictionAccess.Instance == null ? null : DepictionAccess.ForegroundThreadDispatcher;
            if (dispatcher == null || dispatcher.CheckAccess()) return false;
            dispatcher.Invoke(DispatcherPriority.Normal, change);
            return true;
        }

        protected override void InsertItem(int index, T item)
        {
            if (RanOnForegroundThread(() => InsertItem(index, item))) return;
            lock (sync) base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            if (RanOnForegroundThread(() => RemoveItem(index))) return;
            lock (sync) base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            if (RanOnForegroundThread(() => SetItem(index, item))) return;
            lock (sync) base.SetItem(index, item);
        }

        protected override void ClearItems()
        {
            if (RanOnForegroundThread(ClearItems)) return;
            lock (sync) base.ClearItems();
        }
    }
}
