/*
 * Wraps a List<T> to provide the generic and non-generic list and collection interfaces, plus
 * cloning and array copying. Nearly every member forwards to the backing list. That list can be
 * swapped with SetItems or exposed with GetItems, and the implicit conversions wrap or unwrap it
 * without copying. Add and Clear are virtual so subclasses can change them, but the other
 * insertion paths write to the backing list directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Archiving
{
    public class ItemList2<T> : IList<T>, ICollection<T>, IEnumerable<T>, IList, ICollection, IEnumerable, ICloneable
    {
        private System.Collections.Generic.List<T> items;
        public ItemList2()
        {
            this.items = new List<T>();
        }

        /// <summary>
        /// The argument is the initial capacity of the backing list, not a count of items.
        /// </summary>
        public ItemList2(int a)
        {
            this.items = new List<T>(a);
        }

        public ItemList2(IEnumerable<T> a)
        {
            this.items = new List<T>(a);
        }

        /// <summary>
        /// Wraps the given list itself, so changes through either reference are seen by both. A
        /// null list converts to null.
        /// </summary>
        public static implicit operator ItemList2<T>(System.Collections.Generic.List<T> a)
        {
            ItemList2<T> d, g;
            bool h = !(a == null);
            if (!h)
            {
                g = null;
            }
            else
            {
                d = new ItemList2<T>();
                d.SetItems(a);
                g = d;
            }

            return g;
        }

        /// <summary>
        /// Returns the backing list, not a copy.
        /// </summary>
        public static implicit operator System.Collections.Generic.List<T>(ItemList2<T> a)
        {
            System.Collections.Generic.List<T> d = a.GetItems();
            return d;
        }

        public void SetCapacity(int a)
        {
            items.Capacity = a;
        }

        /// <summary>
        /// Virtual so subclasses can intercept additions. AddRange, Insert, InsertItem and the
        /// non-generic IList.Add go straight to the backing list and bypass an override.
        /// </summary>
        public virtual void Add(T a)
        {
            items.Add(a);
        }

        public void InsertItem(int a, T d)
        {
            items.Insert(a, d);
        }

        public void AddRange(ICollection<T> a)
        {
            items.AddRange(a);
        }

        public T GetItem(int a)
        {
            T d = this[a];
            return d;
        }

        public void SetItem(int a, T d)
        {
            this[a] = d;
        }

        # region System.Collections.IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            IEnumerator a = this.GetEnumerator();
            return a;
        }

        #endregion

        #region System.Collections.Generic.IEnumerable<T> Members

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            IEnumerator<T> a = this.GetEnumerator();
            return a;
        }

        #endregion

        /// <summary>
        /// foreach on an ItemList2 binds to this public method, and both explicit interface
        /// enumerators above forward to it.
        /// </summary>
        public ItemEnumerator<T> GetEnumerator()
        {
            ItemEnumerator<T> a = new ItemEnumerator<T>(this);
            return a;
        }

        /// <summary>
        /// Replaces the backing list by reference. Later operations work on the new list only.
        /// </summary>
        public void SetItems(System.Collections.Generic.List<T> a)
        {
            items = a;
        }

        public System.Collections.Generic.List<T> GetItems()
        {
            System.Collections.Generic.List<T> a = items;
            return a;
        }

        public T this[int a]
        {
            get
            {
                T d = items[a];
                return d;
            }

            set
            {
                items[a] = value;
            }
        }

        public int GetLength()
        {
            int a = items.Count;
            return a;
        }

        public bool IsEmpty()
        {
            bool a = this.GetLength() == 0;
            return a;
        }

        public T[] ToArray()
        {
            T[] a = this.ToTypedArray(typeof(T));
            return a;
        }

        /// <summary>
        /// The type argument is not used. Items are copied in index order into a new T[] of the
        /// current length; an empty list gives an empty array.
        /// </summary>
        public T[] ToTypedArray(System.Type a)
        {
            T[] d = new T[GetLength()];
            int g = 0;
            while (g < this.GetLength())
            {
                d[g] = this.GetItem(g);
                g++;
            }

            T[] h;
            h = d;
            return h;
        }

        public bool Contains(T a)
        {
            bool d = items.Contains(a);
            return d;
        }

        public virtual void Clear()
        {
            items.Clear();
        }

        public int IndexOf(T a)
        {
            int d = items.IndexOf(a);
            return d;
        }

        public int Count
        {
            get
            {
                int a = this.GetLength();
                return a;
            }
        }

        public void RemoveAt(int a)
        {
            items.RemoveAt(a);
        }

        public void CopyTo(T[] a, int d)
        {
            items.CopyTo(a, d);
        }

        bool System.Collections.IList.IsReadOnly
        {
            get
            {
                bool a = ((System.Collections.IList)items).IsReadOnly;
                return a;
            }
        }

        bool IList.IsFixedSize
        {
            get
            {
                bool a = ((IList)items).IsFixedSize;
                return a;
            }
        }

        /// <summary>
        /// Non-generic access forwards to List&lt;T&gt;'s own IList implementation, which rejects
        /// values that are not of type T.
        /// </summary>
        object IList.this[int a]
        {
            get
            {
                object d = ((IList)items)[a];
                return d;
            }

            set { ((IList)items)[a] = value; }
        }

        void IList.Remove(object a)
        {
            ((IList)items).Remove(a);
        }

        void IList.Insert(int a, object d)
        {
            ((IList)items).Insert(a, d);
        }

        int IList.IndexOf(object a)
        {
            int d = ((IList)items).IndexOf(a);
            return d;
        }

        bool IList.Contains(object a)
        {
            bool d = ((IList)items).Contains(a);
            return d;
        }

        int IList.Add(object a)
        {
            int d = ((IList)items).Add(a);
            return d;
        }

        void ICollection.CopyTo(System.Array a, int d)
        {
            ((ICollection)items).CopyTo(a, d);
        }

        bool ICollection.IsSynchronized
        {
            get
            {
                bool a = ((ICollection)items).IsSynchronized;
                return a;
            }
        }

        object ICollection.SyncRoot
        {
            get
            {
                object a = ((ICollection)items).SyncRoot;
                return a;
            }
        }

        bool System.Collections.Generic.ICollection<T>.IsReadOnly
        {
            get
            {
                bool a = ((System.Collections.Generic.ICollection<T>)items).IsReadOnly;
                return a;
            }
        }

        public void Insert(int a, T d)
        {
            items.Insert(a, d);
        }

        public bool Remove(T a)
        {
            bool d = items.Remove(a);
            return d;
        }

        public void RemoveAtPosition(int a)
        {
            this.RemoveAt(a);
        }

        public void Sort(Comparison<T> a)
        {
            items.Sort(a);
        }

        /// <summary>
        /// Builds a plain ItemList2&lt;T&gt; with the same order. Items that implement ICloneable
        /// are cloned, and all others are shared by reference. The subclass type and its fields are
        /// not carried over, so cloning a lookup list returns a list without its flags.
        /// </summary>
        public object Clone()
        {
            ItemList2<T> a = new ItemList2<T>(GetLength());
            int d = 0;
            object h;
            while (d < this.GetLength())
            {
                T g = this.GetItem(d);
                if (g is ICloneable)
                {
                    a.Add((T) ((ICloneable) g).Clone());
                }
                else
                {
                    a.Add(g);
                }

                d++;
            }

            h = a;
            return h;
        }
    }
}
