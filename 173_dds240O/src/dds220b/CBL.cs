/*
 * Holds the cached items of one table type, keyed by the CBO.P form of their names. bsd decides
 * whether an unnamed or empty lookup counts as an answer. S(name, item) replaces or adds under the
 * dictionary's lock, S(name) reads, and Q removes one name or clears all.
 */
using iv;
using System.Collections;

namespace dds220b
{
    internal sealed class CBL
    {
        /// <summary>
        /// CBU.Q sets this from outside. Q here moves it to CBC.W on a single removal and to CBC.P
        /// on a full clear.
        /// </summary>
        public CBC bsd;
        private string typeName;
        private CBH states;
        private SynchronizedOrderedDictionary items;

        public CBL(string typeName, CBH states)
        {
            this.typeName = typeName;
            items = new SynchronizedOrderedDictionary();
            this.states = states;
            bsd = CBC.P;
        }

        public void S(string name, object item)
        {
            string key = CBO.P(name);
            SynchronizedOrderedDictionary locked = items;
            lock (locked)
            {
                // Remove and add happen inside one lock because the insert uses
                // OrderedDictionary.Add, which throws on an existing key.
                if (locked.y(key))
                {
                    locked.i(key);
                    locked.y(key, item);
                }
                else
                {
                    locked.y(key, item);
                }
            }
        }

        public CER<object> S(string name)
        {
            SynchronizedOrderedDictionary locked = default(SynchronizedOrderedDictionary);
            CER<object> found = new CER<object>();
            if (name == null)
            {
                bool taken = false;
                try
                {
                    System.Threading.Monitor.Enter(locked = items, ref taken);
                    IDictionaryEnumerator enumerator = items.y();
                    while (enumerator.MoveNext())
                    {
                        found.Add(enumerator.Value);
                    }
                }
                finally
                {
                    if (taken)
                    {
                        System.Threading.Monitor.Exit(locked);
                    }
                }
            }
            else
            {
                string key = CBO.P(name);
                if (items.y(key))
                {
                    found.Add(items.D(key));
                }
            }
            CER<object> result;
            // Example: with bsd at CBC.P, S(null) and S of an uncached name both give null; with
            // bsd at CBC.S they give all items or an empty list.
            if (name == null && bsd != CBC.S)
            {
                result = null;
            }
            else
            {
                if (found.kH() == 0 && bsd != CBC.S)
                {
                    result = null;
                }
                else
                {
                    result = found;
                }
            }
            return result;
        }

        public void Q(string name)
        {
            // The copy is edited and swapped in even when the key is absent, so bsd becomes CBC.W
            // either way.
            if (name != null)
            {
                string key = CBO.P(name);
                SynchronizedOrderedDictionary copy = items.D();
                copy.i(key);
                items = copy;
                bsd = CBC.W;
            }
            else
            {
                items = new SynchronizedOrderedDictionary();
                bsd = CBC.P;
            }
        }
    }
}
