using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Depiction.API.ValueObject
{
    /// <summary>An observable collection whose changes are made one at a time under a lock.</summary>
    public class ThreadSafeObservableCollection<T> : ObservableCollection<T>
    {
        private readonly object sync = new object();

        public ThreadSafeObservableCollection() {}

        public ThreadSafeObservableCollection(IEnumerable<T> items) : base(items) {}

        public ReadOnlyCollection<T> AsReadOnly()
        {
            lock (sync) return new List<T>(this).AsReadOnly();
        }

        protected override void InsertItem(int index, T item)
        {
            lock (sync) base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            lock (sync) base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            lock (sync) base.SetItem(index, item);
        }

        protected override void ClearItems()
        {
            lock (sync) base.ClearItems();
        }
    }
}
