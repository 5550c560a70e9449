/*
 * Dictionary subclass marked serializable. It can start empty, copy another dictionary, or add
 * pairs from a sequence, and its protected constructor hands saved state back to Dictionary when a
 * binary formatter restores it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Depiction.API.ValueObject
{
    /// <summary>A dictionary that saves with the story's serializers (data contract and binary).</summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public SerializableDictionary() {}

        public SerializableDictionary(IDictionary<TKey, TValue> contents) : base(contents) {}

        public SerializableDictionary(IEnumerable<KeyValuePair<TKey, TValue>> contents)
        {
            // Add throws on a repeated key, so a sequence with duplicate keys cannot be loaded.
            foreach (var pair in contents) Add(pair.Key, pair.Value);
        }

        protected SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }
}
