/*
 * Wraps an OrderedDictionary, whose keys keep insertion order. The cache classes lock the wrapper
 * around enumeration and also call y and i while holding that lock, which works because Monitor
 * locks are reentrant. Removal elsewhere copies with D(), edits the copy and swaps it in, leaving
 * the old instance unchanged for anyone still holding it.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace dds220b
{
    /// <summary>
    /// A thread-safe wrapper around OrderedDictionary; each single operation locks the wrapper
    /// object.
    /// </summary>
    internal sealed class SynchronizedOrderedDictionary
    {
        private OrderedDictionary entries;

        public SynchronizedOrderedDictionary()
        {
            entries = new OrderedDictionary();
        }

        /// <summary>
        /// Wraps the given dictionary without copying it; D() uses this to return its fresh copy.
        /// </summary>
        public SynchronizedOrderedDictionary(OrderedDictionary entries)
        {
            this.entries = entries;
        }

        public bool y(object key)
        {
            bool taken = false;
            bool contains;
            try
            {
                System.Threading.Monitor.Enter(this, ref taken);
                contains = entries.Contains(key);
            }
            finally
            {
                if (taken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
            return contains;
        }

        /// <summary>
        /// An absent key gives null, following OrderedDictionary's key indexer, though callers
        /// check y first.
        /// </summary>
        public object D(string key)
        {
            bool taken = false;
            object value;
            try
            {
                System.Threading.Monitor.Enter(this, ref taken);
                value = entries[key];
            }
            finally
            {
                if (taken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
            return value;
        }

        /// <summary>
        /// Uses OrderedDictionary.Add, so an existing key throws ArgumentException, and callers
        /// remove the key first when replacing.
        /// </summary>
        public void y(object key, object value)
        {
            bool taken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref taken);
                entries.Add(key, value);
            }
            finally
            {
                if (taken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removing an absent key leaves the dictionary unchanged and raises no error, following
        /// OrderedDictionary.Remove.
        /// </summary>
        public void i(object key)
        {
            bool taken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref taken);
                entries.Remove(key);
            }
            finally
            {
                if (taken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Takes no lock. Callers lock the SynchronizedOrderedDictionary object, which y/i also lock, so writes are blocked
        /// while enumerating.
        /// </summary>
        public IDictionaryEnumerator y()
        {
            return entries.GetEnumerator();
        }

        /// <summary>
        /// The shallow copy is made under the lock and is the basis of copy-on-write removal;
        /// values are shared with the original.
        /// </summary>
        public SynchronizedOrderedDictionary D()
        {
            lock (this)
            {
                // Pre-sized to the current count. The copy keeps the original order because
                // entries are added in enumeration order.
                OrderedDictionary copy = new OrderedDictionary(entries.Count);
                IDictionaryEnumerator enumerator = entries.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    copy.Add(enumerator.Key, enumerator.Value);
                }
                return new SynchronizedOrderedDictionary(copy);
            }
        }
    }
}
