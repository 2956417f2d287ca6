using System;
using System.Collections;
using System.Collections.Specialized;

namespace App.Counters
{
    /// <summary>
    /// A wrapper around OrderedDictionary that locks single operations on the wrapper itself.
    /// Compound check-then-act sequences are not atomic.
    /// </summary>
    internal sealed class KeyedStore
    {
        /// <summary>
        /// Insertion order is kept, so enumeration returns entries in the order they were added.
        /// </summary>
        private System.Collections.Specialized.OrderedDictionary items;
        public KeyedStore()
        {
            this.items = new System.Collections.Specialized.OrderedDictionary();
        }
        public KeyedStore(System.Collections.Specialized.OrderedDictionary orderedDictionary)
        {
            this.items = orderedDictionary;
        }
        public bool ContainsKey(object key)
        {
            bool containsKey;
            lock (this)
            {
                containsKey = this.items.Contains(key);
            }
            return containsKey;
        }

        public object GetValue(string key)
        {
            object value;
            lock (this)
            {
                value = this.items[key];
            }
            return value;
        }
        public void AddEntry(object key, object value)
        {
            lock (this)
            {
                this.items.Add(key, value);
            }
        }
        public void RemoveKey(object key)
        {
            lock (this)
            {
                this.items.Remove(key);
            }
        }
        /// <summary>
        /// Not locked itself. Callers lock this KeyedStore object, the same lock that adds and
        /// removes take, so the enumeration is guarded against them.
        /// </summary>
        public IDictionaryEnumerator GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        /// <summary>
        /// A shallow copy: keys and values are shared. Callers change the copy and then swap
        /// references.
        /// </summary>
        public KeyedStore Clone()
        {
            lock (this)
            {
                System.Collections.Specialized.OrderedDictionary copy = new System.Collections.Specialized.OrderedDictionary(this.items.Count);
                IDictionaryEnumerator enumerator = this.items.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    copy.Add(enumerator.Key, enumerator.Value);
                }
                return new KeyedStore(copy);
            }
        }
    }
}
