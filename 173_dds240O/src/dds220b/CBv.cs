using System;
using System.Collections;
using System.Collections.Specialized;

namespace dds220b
{
    /// <summary>
    /// A thread-safe wrapper around OrderedDictionary; each single operation locks the inner
    /// dictionary.
    /// </summary>
    internal sealed class CBv
    {
        private OrderedDictionary entries;

        public CBv()
        {
            entries = new OrderedDictionary();
        }

        public CBv(OrderedDictionary entries)
        {
            this.entries = entries;
        }

        public bool y(object key)
        {
            bool taken = false;
            bool contains;
            try
            {
                System.Threading.Monitor.Enter(entries, ref taken);
                contains = entries.Contains(key);
            }
            finally
            {
                if (taken)
                {
                    System.Threading.Monitor.Exit(entries);
                }
            }
            return contains;
        }

        public object D(string key)
        {
            bool taken = false;
            object value;
            try
            {
                System.Threading.Monitor.Enter(entries, ref taken);
                value = entries[key];
            }
            finally
            {
                if (taken)
                {
                    System.Threading.Monitor.Exit(entries);
                }
            }
            return value;
        }

        public void y(object key, object value)
        {
            bool taken = false;
            try
            {
                System.Threading.Monitor.Enter(entries, ref taken);
                entries.Add(key, value);
            }
            finally
            {
                if (taken)
                {
                    System.Threading.Monitor.Exit(entries);
                }
            }
        }

        public void i(object key)
        {
            bool taken = false;
            try
            {
                System.Threading.Monitor.Enter(entries, ref taken);
                entries.Remove(key);
            }
            finally
            {
                if (taken)
                {
                    System.Threading.Monitor.Exit(entries);
                }
            }
        }

        /// <summary>
        /// Takes no lock. Callers lock the CBv object, not the inner dictionary, so writes through
        /// y/i are not blocked while enumerating.
        /// </summary>
        public IDictionaryEnumerator y()
        {
            IDictionaryEnumerator enumerator = entries.GetEnumerator();
            return enumerator;
        }

        /// <summary>
        /// The shallow copy is made under the lock and is the basis of copy-on-write removal;
        /// values are shared with the original.
        /// </summary>
        public CBv D()
        {
            lock (entries)
            {
                OrderedDictionary copy = new OrderedDictionary(entries.Count);
                IDictionaryEnumerator enumerator = entries.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    copy.Add(enumerator.Key, enumerator.Value);
                }
                CBv result = new CBv(copy);
                return result;
            }
        }
    }
}
