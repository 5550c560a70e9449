/*
 * Wraps a private Dictionary so that each member holds the same lock for its whole step, and hands
 * out copies rather than live views. Each call is atomic on its own, but ContainsKey followed by
 * Add takes the lock twice, so another thread can add the key in between.
 */
using System.Collections;
using System.Collections.Generic;

namespace Depiction.API.ValueObject
{
    /// <summary>A dictionary whose every read and write happens under one lock; enumeration walks a snapshot.</summary>
    public class ThreadSafeDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        /// <summary>
        /// The inner dictionary is also the lock object, and it never leaves this class.
        /// </summary>
        private readonly Dictionary<TKey, TValue> items;

        public ThreadSafeDictionary()
        {
            items = new Dictionary<TKey, TValue>();
        }

        public ThreadSafeDictionary(IDictionary<TKey, TValue> contents)
        {
            // The contents are copied, so later changes to the caller's dictionary are not seen
            // here.
            items = new Dictionary<TKey, TValue>(contents);
        }

        public TValue this[TKey key]
        {
            // A missing key throws KeyNotFoundException; TryGetValue reports it instead.
            get { lock (items) return items[key]; }
            set { lock (items) items[key] = value; }
        }

        public ICollection<TKey> Keys
        {
            get { lock (items) return new List<TKey>(items.Keys); }
        }

        public int Count
        {
            get { lock (items) return items.Count; }
        }

        public void Add(TKey key, TValue value)
        {
            lock (items) items.Add(key, value);
        }

        public bool Remove(TKey key)
        {
            lock (items) return items.Remove(key);
        }

        public bool ContainsKey(TKey key)
        {
            lock (items) return items.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (items) return items.TryGetValue(key, out value);
        }

        public void Clear()
        {
            lock (items) items.Clear();
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // The pairs are copied under the lock and walked after it is released. Other threads
            // can change the dictionary mid-loop without breaking it, and the loop does not see
            // their changes.
            lock (items) return new List<KeyValuePair<TKey, TValue>>(items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
