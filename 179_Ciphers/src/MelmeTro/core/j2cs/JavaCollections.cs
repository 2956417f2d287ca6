/*
 * Adds Java-style operations on top of .NET collections. A sorted list answers higher, ceiling and
 * lower key queries through one shared binary search and returns default(K) when no key fits.
 * There is also an ArrayList-backed stack, and a sorted dictionary whose Put overwrites existing
 * keys, with a tree-map subclass that only forwards constructors.
 */
using System.Collections;
using System.Collections.Generic;
using MelmeTro.core.java;

namespace MelmeTro.core.j2cs
{
    public class JavaSortedList<K, V> : SortedList<K, V>
    {
        public JavaSortedList(IComparer<K> comparer) : base(comparer)
        {
        }

        // index of the first key not smaller than b, or the last index if there is none
        private int binarySearch(K b)
        {
            IList<K> keys = Keys;
            IComparer<K> comp = Comparer;
            int lo = 0;
            int hi = keys.Count - 1;
            int mid;
            bool midLargerB;
            // With keys 10, 20, 30 and b = 20, mid 1 holds 20 so hi becomes 1, then mid 0 holds 10
            // so lo becomes 1, and 1 is returned. On an empty list hi starts at -1 and 0 is
            // returned, which is why every caller checks Count first.
            while (lo < hi)
            {
                mid = (hi + lo) / 2;
                midLargerB = comp.Compare(keys[mid], b) >= 0;
                if (midLargerB)
                {
                    hi = mid;
                }
                else
                {
                    lo = mid + 1;
                }
            }
            return lo;
        }

        public K HigherKey(K key)
        {
            K higherKey;
            if (Count == 0)
            {
                higherKey = default(K);
            }
            else
            {
                int degree = binarySearch(key);
                // An equal key is skipped one place up. With keys 10, 20, 30, key 20 gives 30,
                // while key 30 steps to index 3, which is past the end, so default(K) is returned.
                bool result = Comparer.Compare(Keys[degree], key) > 0;
                if (!result)
                {
                    degree++;
                }
                if (degree < Count)
                {
                    higherKey = Keys[degree];
                }
                else
                {
                    higherKey = default(K);
                }
            }
            return higherKey;
        }

        public K CeilingKey(K key)
        {
            K ceilingKey;
            if (Count == 0)
            {
                ceilingKey = default(K);
            }
            else
            {
                int degree = binarySearch(key);
                // With keys 10, 20, 30, key 15 returns 20, and key 35 lands on 30 at the last
                // index, so default(K) is returned.
                if (Comparer.Compare(Keys[degree], key) >= 0)
                {
                    ceilingKey = Keys[degree];
                }
                else if (degree + 1 < Count)
                {
                    ceilingKey = Keys[degree + 1];
                }
                else
                {
                    ceilingKey = default(K);
                }
            }
            return ceilingKey;
        }

        public K LowerKey(K key)
        {
            K lowerKey;
            if (Count == 0)
            {
                lowerKey = default(K);
            }
            else
            {
                int degree = binarySearch(key);
                // Keys[degree] is below key only when every key is smaller, so it is then the
                // greatest one; otherwise the lower key sits one place before it. With keys 10,
                // 20, 30, key 35 gives 30, key 20 gives 10, and key 5 gives default(K).
                if (Comparer.Compare(Keys[degree], key) < 0)
                {
                    lowerKey = Keys[degree];
                }
                else if (degree - 1 >= 0)
                {
                    lowerKey = Keys[degree - 1];
                }
                else
                {
                    lowerKey = default(K);
                }
            }
            return lowerKey;
        }


    }

    public class JavaStack <T>
    {
        private ArrayList list = new ArrayList();
        /// <summary>
        /// count mirrors list.Count, because Push, Pop and Clear update both, so Size and Empty
        /// agree.
        /// </summary>
        private int count = 0;

        public void Push(T obj)
        {
            list.Add(obj);
            count++;
        }

        public T Pop()
        {
            // On an empty stack the index is -1, and the ArrayList indexer throws
            // ArgumentOutOfRangeException.
            T result = (T)list[count - 1];
            list.RemoveAt(count - 1);
            count--;
            return result;
        }

        public int Size()
        {
            int result = count;
            return result;
        }

        public T Peek()
        {
            T result = (T)list[count - 1];
            return result;
        }

        public T ElementAt(int idx)
        {
            // Index 0 is the bottom of the stack, the first item pushed.
            T result = (T)list[idx];
            return result;
        }

        public void SetElementAt(T obj, int idx)
        {
            list[idx] = obj;
        }

        public void Set(int p, T obj)
        {
            list[p] = obj;
        }

        public void Clear()
        {
            list.Clear();
            count = 0;
        }

        public bool Empty()
        {
            bool result = list.Count == 0;
            return result;
        }

    }

    public class JavaSortedMap<K, V> : SortedDictionary<K, V>
    {
        public JavaSortedMap() : base()
        {
        }

        public JavaSortedMap(IDictionary<K, V> dictionary) : base(dictionary)
        {
        }

        public JavaSortedMap(IComparer<K> comparer) : base(comparer)
        {
        }

        public void Put(K key, V value)
        {
            // Removing first lets Put replace an existing value, because Add alone throws
            // ArgumentException on a duplicate key.
            base.Remove(key);
            base.Add(key, value);
        }
        public V Get(K key)
        {
            // The indexer throws KeyNotFoundException for a missing key.
            V result = base[key];
            return result;
        }

        public int Size()
        {
            int result = Keys.Count;
            return result;
        }

    }

    public class JavaTreeMap<K, V> : JavaSortedMap<K, V>
    {
        public JavaTreeMap() : base() { }

        public JavaTreeMap(IDictionary<K, V> dictionary) : base(dictionary) {}

        public JavaTreeMap(IComparer<K> comparer) : base(comparer) {}

    }
}
