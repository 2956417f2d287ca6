/*
 * List wrapper over List<T> whose Clone asks each element able to copy itself for its own copy.
 * Every generic and non-generic IList and ICollection member forwards to the inner list.
 * Enumeration goes through Enumerator2, which walks the list by index through the indexer and
 * reads the count again at each step. The callers in these files enumerate it inside try/finally
 * blocks that dispose the enumerator.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace DataProvider
{
    /// <summary>
    /// List whose copy also copies the elements that can copy themselves.
    /// </summary>
    internal class Collection<T> : IList<T>, System.Collections.IList, IBoxedValue
    {
        /// <summary>
        /// Backing store; all reads and writes, including the explicit interface members, end up
        /// here.
        /// </summary>
        private List<T> items = new List<T>();
        public Collection() { }
        public void Add(T pValue)
        {
            this.items.Add(pValue);
        }
        public void AddAll(ICollection<T> pValue)
        {
            items.AddRange(pValue);
        }
        public T GetAt(int i)
        {
            return this[i];
        }
        public void SetAt(int i, T pValue)
        {
            this[i] = pValue;
        }
        public object Clone()
        {
            // Produces a new list with the same length and order. An element that implements
            // IBoxedValue once boxed to object is replaced by its own Clone result; any other
            // element is added as it is. Null elements fail the is test and are copied as null.
            Collection<T> lRetVal = new Collection<T>();
            T lThis;
            object lThis2;

            Enumerator2<T> iter = Enumerate();

            try
            {
                while (iter.MoveNext())
                {
                    lThis = iter.Current;

                    lThis2 = lThis;

                    if (lThis2 is IBoxedValue)
                    {
                        lRetVal.Add((T)((IBoxedValue)lThis2).Clone());
                    }
                    else
                    {
                        lRetVal.Add(lThis);
                    }
                }
            }
            finally
            {
                if (iter != null) ((IDisposable)iter).Dispose();
            }
            return lRetVal;
        }

        #region IList Members
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            System.Collections.IEnumerator lRetVal = Enumerate();

            return lRetVal;
        }
        System.Collections.Generic.IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            IEnumerator<T> lRetVal = Enumerate();

            return lRetVal;
        }
        /// <summary>
        /// Each call returns a fresh Enumerator2 positioned before the first element. Both
        /// GetEnumerator implementations use it, so foreach over this type goes through Enumerator2
        /// too.
        /// </summary>
        public Enumerator2<T> Enumerate()
        {
            return new Enumerator2<T>(this);
        }
        /// <summary>Indexer into the collection.
        /// </summary>
        public T this[int index]
        {
            get
            {
                return this.items[index];
            }
            set
            {
                this.items[index] = value;
            }
        }
        public int GetCount()
        {
            return this.items.Count;
        }
        /// <summary>
        /// Copies the elements by index into a new array sized to the current count; an empty list
        /// gives an empty array.
        /// </summary>
        public T[] ToArray(Type t)
        {
            T[] lRetVal = new T[this.GetCount()];

            int lCount = 0;
            while (lCount < this.GetCount())
            {
                lRetVal[lCount] = this.GetAt(lCount);

                lCount++;
            }

            return lRetVal;
        }
        public bool Contains(T value)
        {
            return this.items.Contains(value);
        }
        public virtual void Clear()
        {
            this.items.Clear();
        }
        public int IndexOf(T value)
        {
            return this.items.IndexOf(value);
        }
        public int Count
        {
            get
            {
                return this.GetCount();
            }
        }
        public void RemoveAt(int index)
        {
            this.items.RemoveAt(index);
        }
        public void CopyTo(T[] pStuff, int index)
        {
            this.items.CopyTo(pStuff, index);
        }
        bool System.Collections.IList.IsReadOnly
        {
            get
            {
                // The read-only and fixed-size flags come from the backing List<T>, which reports
                // false for both.
                return ((System.Collections.IList)this.items).IsReadOnly;
            }
        }
        bool System.Collections.IList.IsFixedSize
        {
            get
            {
                return ((System.Collections.IList)this.items).IsFixedSize;
            }
        }
        object System.Collections.IList.this[int index]
        {
            get
            {
                return ((System.Collections.IList)this.items)[index];
            }
            // Type checking is left to List<T>, which throws ArgumentException when value is not a
            // T; the non-generic Add below behaves the same.
            set
            {
                ((System.Collections.IList)this.items)[index] = value;
            }
        }
        void System.Collections.IList.Remove(object value)
        {
            ((System.Collections.IList)this.items).Remove(value);
        }
        void System.Collections.IList.Insert(int index, object value)
        {
            ((System.Collections.IList)this.items).Insert(index, value);
        }
        int System.Collections.IList.IndexOf(object value)
        {
            return ((System.Collections.IList)this.items).IndexOf(value);
        }
        bool System.Collections.IList.Contains(object value)
        {
            return ((System.Collections.IList)this.items).Contains(value);
        }
        int System.Collections.IList.Add(object value)
        {
            return ((System.Collections.IList)this.items).Add(value);
        }

        #endregion
        #region ICollection Members
        void System.Collections.ICollection.CopyTo(Array array, int index)
        {
            ((System.Collections.ICollection)this.items).CopyTo(array, index);
        }
        bool System.Collections.ICollection.IsSynchronized
        {
            get
            {
                return ((System.Collections.ICollection)this.items).IsSynchronized;
            }
        }
        object System.Collections.ICollection.SyncRoot
        {
            get
            {
                return ((System.Collections.ICollection)this.items).SyncRoot;
            }
        }
        #endregion
        #region IList Members
        bool ICollection<T>.IsReadOnly
        {
            get
            {
                return ((ICollection<T>)this.items).IsReadOnly;
            }
        }
        public void Insert(int index, T value)
        {
            this.items.Insert(index, value);
        }
        public bool Remove(T value)
        {
            return this.items.Remove(value);
        }
        #endregion
    }

    /// <summary>
    /// Enumerator over a Collection.
    /// </summary>
    internal class Enumerator2<T> : IEnumerator<T>
    {
        /// <summary>
        /// Starts at position -1 so that the first MoveNext moves to index 0.
        /// </summary>
        public Enumerator2(Collection<T> pInit)
        {
            this.list = pInit;
            this.position = -1;
            this.current = default(T);
        }
        public bool MoveNext()
        {
            bool lRetVal;

            // The count is read again on every step, so items added during iteration are visited.
            // For a two-item list, MoveNext returns true at positions 0 and 1 and false at 2. It
            // keeps returning false afterwards as the position keeps growing.
            this.position++;
            if (this.position >= this.list.GetCount())
            {
                lRetVal = false;
            }
            else
            {
                this.current = this.list[this.position];
                lRetVal = true;
            }

            return lRetVal;
        }
        /// <summary>
        /// Only the position is rewound; Current keeps the last element read until the next
        /// successful MoveNext.
        /// </summary>
        public void Reset()
        {
            this.position = -1;
        }
        #region IEnumerator Members
        /// <summary>
        /// Holds no resources, so the Dispose calls in the callers' finally blocks do nothing.
        /// </summary>
        void IDisposable.Dispose()
        {
            return;
        }
        /// <summary>
        /// This is default(T) before the first successful MoveNext, and after the end it still
        /// holds the last element.
        /// </summary>
        public T Current
        {
            get
            {
                return this.current;
            }
        }
        object System.Collections.IEnumerator.Current
        {
            get
            {
                object lRetVal = this.Current;

                return lRetVal;
            }
        }
        #endregion
        private Collection<T> list;
        private int position;
        private T current;
    }
}
