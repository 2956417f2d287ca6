/*
 * Provides a list wrapper, its enumerator and the root type for expressions. ColumnList delegates
 * every generic and non-generic IList member to a private List<T>, and its enumeration goes
 * through ItemSequence, which reads the owner by index. GetValue copies a list and asks each
 * IValueSource element for its own value, which is how node trees elsewhere are cloned.
 * ExpressionBase is the abstract base for expression nodes and joins that cloning contract through
 * IValueSource.
 */
using System;

namespace QueryEngine
{
    /// <summary>
    /// Typed list used for columns, tables and expressions. Being an IValueSource lets nested lists
    /// be copied by GetValue.
    /// </summary>
    internal class ColumnList<T> : System.Collections.Generic.IList<T>
        , System.Collections.IEnumerable, System.Collections.Generic.ICollection<T>, System.Collections.Generic.IEnumerable<T>, System.Collections.ICollection, System.Collections.IList, IValueSource
    {
        /// <summary>
        /// Created in each constructor and never replaced, so every member can use it without a
        /// null check.
        /// </summary>
        private System.Collections.Generic.List<T> items = null;

        public ColumnList()
        {
            this.items = new System.Collections.Generic.List<T>();
        }
        
        /// <summary>
        /// The size argument only sets the initial capacity. The list starts empty.
        /// </summary>
        public ColumnList(int size)
        {
            this.items = new System.Collections.Generic.List<T>(size);
        }

        public void Add(T node)
        {
            this.items.Add(node);
        }
        
        public void InsertAt(int index, T node)
        {
            this.items.Insert(index, node);
        }
        
        public void AddRange(System.Collections.Generic.ICollection<T> others)
        {
            this.items.AddRange(others);
        }
        
        public T GetItemAt(int i)
        {
            return this[i];
        }
        
        public void SetItemAt(int i, T node)
        {
            this[i] = node;
        }
        
        /// <summary>
        /// Builds a list with capacity equal to the current count and copies elements in order. For
        /// example, with [a, b] where only a implements IValueSource, the result holds a.GetValue()
        /// and b itself.
        /// </summary>
        public virtual object GetValue()
        {
            ColumnList<T> l_result = new ColumnList<T>(this.GetCount());
            ItemSequence<T> item = this.GetItemEnumerator();
            while (item.MoveNext())
            {
                T l_inherent = item.Current;
                object l_value = l_inherent;
                if (l_value is IValueSource)
                {
                    // The cast fails at run time if an element's GetValue() returns something that
                    // is not a T.
                    l_result.Add((T)((IValueSource)l_value).GetValue());
                }
                else
                {
                    l_result.Add(l_inherent);
                }
            }
            return l_result;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetItemEnumerator();
        }

        System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator()
        {
            return this.GetItemEnumerator();
        }
        
        /// <summary>
        /// Each call returns a new enumerator starting before the first element. Both GetEnumerator
        /// forms use it.
        /// </summary>
        public ItemSequence<T> GetItemEnumerator()
        {
            return new ItemSequence<T>(this);
        }
        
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
        /// Copies elements in index order into a new array of the current count; the component
        /// argument is not read.
        /// </summary>
        public T[] ToArray(System.Type component)
        {
            T[] l_array = new T[this.GetCount()];
            int j = 0;
            while (j < this.GetCount())
            {
                l_array[j] = this.GetItemAt(j);
                j++;
            }
            return l_array;
        }
        
        public bool Contains(T node)
        {
            return this.items.Contains(node);
        }

        public virtual void Clear()
        {
            this.items.Clear();
        }

        public int IndexOf(T node)
        {
            return this.items.IndexOf(node);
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
        
        public void CopyTo(T[] target, int index)
        {
            this.items.CopyTo(target, index);
        }

        /// <summary>
        /// The non-generic IList and ICollection members cast the inner List&lt;T&gt; and forward
        /// to it, so List&lt;T&gt; rules apply. For example, Add(object) rejects a value that is
        /// not a T.
        /// </summary>
        bool System.Collections.IList.IsReadOnly
        {
            get
            {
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

        bool System.Collections.Generic.ICollection<T>.IsReadOnly
        {
            get
            {
                return ((System.Collections.Generic.ICollection<T>)this.items).IsReadOnly;
            }
        }

        public void Insert(int index, T node)
        {
            this.items.Insert(index, node);
        }

        public bool Remove(T node)
        {
            return this.items.Remove(node);
        }
    }

    /// <summary>
    /// Enumerator that walks a ColumnList by index instead of taking a snapshot. Changes made to
    /// the list during enumeration are seen, not rejected.
    /// </summary>
    internal class ItemSequence<T> : System.Collections.IEnumerator,
       System.IDisposable, System.Collections.Generic.IEnumerator<T>
    {
        private ColumnList<T> owner;
        private int position;
        private T current;

        public ItemSequence(ColumnList<T> owner)
        {
            this.owner = owner;
            // Starting at -1 means the first MoveNext moves to index 0.
            position = -1;
            this.current = default(T);
        }
        
        public bool MoveNext()
        {
            // The position is advanced before the bounds check, so on an empty list the first call
            // returns false. Each call after the end keeps advancing position.
            int tempVar = ++this.position;
            if (!(tempVar < this.owner.GetCount()))
            {
                return false;
            }
            else
            {
                // current is updated only on success, so after the end Current still returns the
                // last element, or default(T) if there was none.
                this.current = this.owner[this.position];
                return true;
            }
        }
        
        /// <summary>
        /// Only the position is reset. Current keeps its old value until the next successful
        /// MoveNext.
        /// </summary>
        public void Reset()
        {
            this.position = -1;
        }

        void System.IDisposable.Dispose()
        {
        }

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
                return this.Current;
            }
        }
    }
    
    /// <summary>
    /// Abstract root of expression nodes. Subclasses supply identifier detection, token metadata,
    /// cloning through GetValue and CopyFrom. CheckTableStatement reads GetToken() only after
    /// IsIdentifier() is true.
    /// </summary>
    internal abstract class ExpressionBase : IValueSource
    {
        public abstract bool IsIdentifier();
        public abstract ColumnMeta GetToken();
        public abstract object GetValue();

        protected abstract void CopyFrom(ExpressionBase p0);

        protected ExpressionBase()
        {
        }
    }
}
