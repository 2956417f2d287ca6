using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    /// <summary>
    ///  An object ArrayList implementation. 
    /// </summary>
    internal class ItemList<T> : IList<T>, IList, ICloneable
    {
        List<T> list = new List<T>();
        // Constructors
        /// <summary>
        ///  Constructor for ArrayList.
        /// </summary>
        public ItemList()
        {

        }
        /// <summary>
        ///  Constructor for ArrayList.
        /// </summary>
        /// <param name="capacity"> capacity size of ArrayList </param>
        public ItemList(int capacity)
        {
            list = new List<T>(capacity);
        }

        public ItemList(IEnumerable<T> collection) 
        {
            list = new List<T>(collection);
        }

        public static implicit operator ItemList<T>(List<T> list)
        {
            if (list == null) {
                return null;
            } else {
                var result = new ItemList<T>();
                result.SetItems(list);
                return result;
            }
        }

        public static implicit operator List<T>(ItemList<T> list) {
            return list.ToList();
        }


        /// <summary>
        ///  Set list capacity
        /// </summary>
        /// <param name="capacity"> list capacity</param>
        public void SetCapacity(int capacity)
        {
            list.Capacity = capacity;
        }

        // List functions
        /// <summary>
        ///  Add object into the list
        /// </summary>
        /// <param name="value"> the object will be added</param>
        public virtual void Add(T value)
        {
            list.Add(value);
        }

        /// <summary>
        ///  Add object to fit position index
        /// </summary>
        /// <param name="index"> the specified position</param>
        /// <param name="value"> the object should be added</param>
        public void InsertAt(int index, T value)
        {
            list.Insert(index, value);
        }

        /// <summary>
        ///  add a array object
        /// </summary>
        /// <param name="arrays"> the array should be added</param>
        public void AddAll(ICollection<T> arrays)
        {
            list.AddRange(arrays);
        }

        /// <summary>
        ///  Get a object with a index
        /// </summary>
        /// <param name="index"> the specified position</param>
        /// <returns> object</returns>
        public T GetAt(int index)
        {
            return this[index];
        }

        /// <summary>
        ///  Replace a object in the position index
        /// </summary>
        /// <param name="index"> specified position </param>
        /// <param name="value">  new value </param>
        public void SetAt(int index, T value)
        {
            this[index] = value;
        }

        /// <summary>
        ///  return the internal list. 
        /// </summary>
        public List<T> ToList() {
            return list;
        }

        /// <summary>
        ///  Set the internal list. 
        /// </summary>
        public void SetItems(List<T> targetList) {
            list = targetList;
        }


        IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return CreateEnumerator();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator() {
            return CreateEnumerator();
        }

        /// <summary>
        ///  Get the list's enumerator.
        /// </summary>
        /// <returns> a enumerator </returns>
        public ColumnEnumerator<T> CreateEnumerator() {
            return new ColumnEnumerator<T>(this);
        }

        [System.Runtime.CompilerServices.IndexerName("Item"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "0#", Justification = "This is the only solid approach as the type is not fixed")]
        public T this[int index] { get { return list[index]; } set { list[index] = value; } }

        public int CountItems() { return list.Count; }

        public T[] ToArray() { return ToArrayOf(typeof(T)); }

        public T[] ToArrayOf(Type type) {
            var result = new T[CountItems()];
            for (int i = 0; i < CountItems(); i++) {
                result[i] = GetAt(i);
            }
            return result;
        }

        /// <summary>
        ///  Check whether this list contains the specified object.
        /// </summary>
        /// <param name="value"> the specified object will be checked</param>
        /// <returns> true if contains</returns>
        public bool Contains(T value)
        {
            return list.Contains(value);
        }

        /// <summary>
        ///  clear all elements
        /// </summary>
        public virtual void Clear()
        {
            list.Clear();
        }

        /// <summary>
        ///  Search the index of a object in this list ,return -1 if 
        ///  not contains the specified object.
        /// </summary>
        /// <param name="value"> the specified object should be searched</param>
        /// <returns> the index of the specified object, if not found
        ///          return -1</returns>
        public int IndexOf(T value)
        {
            return list.IndexOf(value);
        }

        /// <summary>
        ///  Get this list's elements account
        /// </summary>
        /// <returns> the size of this list</returns>
        public int Count
        {
            get
            {
                return CountItems();
            }
        }

        /// <summary>
        ///  Remove a element in the specified position.
        /// </summary>
        /// <param name="index"> the specified position</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }


        /// <summary>
        ///  Copy this list to array from index.
        /// </summary>
        /// <param name="array"> a array that want to contain this list's content</param>
        /// <param name="index"> the starting position</param>
        public void CopyTo(T[] array, int index)
        {
            list.CopyTo(array, index);
        }

        //IList members        

        bool IList.IsReadOnly { get { return ((IList)list).IsReadOnly; } } 
        bool IList.IsFixedSize { get { return ((IList)list).IsFixedSize; } }
        object IList.this[int index] { get { return ((IList)list)[index]; } set { ((IList)list)[index] = value; } }
        
        void IList.Remove(object value)
        {
            ((IList)list).Remove(value);
        }
        void IList.Insert(int index, object value)
        {
            ((IList)list).Insert(index, value);
        }
        int IList.IndexOf(object index)
        {
            return ((IList)list).IndexOf(index);
        }
        bool IList.Contains(object value)
        {
            return ((IList)list).Contains(value);
        }
        int IList.Add(object value)
        {
            return ((IList)list).Add(value);
        }


        //ICollection members

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)list).CopyTo(array, index);
        }

        bool ICollection.IsSynchronized { get { return ((ICollection)list).IsSynchronized; } }
        object ICollection.SyncRoot { get { return ((ICollection)list).SyncRoot; } }
        //IList<T> members

        bool ICollection<T>.IsReadOnly
        {
            get { return ((ICollection<T>)list).IsReadOnly; }
        }


        public void Insert(int index, T item)
        {
            list.Insert(index, item);
        }

        public bool Remove(T item)
        {
            return list.Remove(item);
        }

        /// <summary>
        /// remove an object with index
        /// </summary>
        /// <param name="index"> the index of the object </param>
        public void DeleteAt(int index)
        {
            list.RemoveAt(index);
        }


        public void SortBy(Comparison<T> comparison) {
            list.Sort(comparison);
        }

        /// <summary>
        ///  Clone this list. clone the contanis too.
        /// </summary>
        /// <returns> the same content list</returns>
        /// <seealso cref="Clone()" />
        public Object Clone()
        {
            var cloneList = new ItemList<T>(CountItems());
            for (int i = 0; i < CountItems(); i++)
            {
                Object element = GetAt(i);
                if (element is ICloneable)
                {
                    cloneList.Add((T)((ICloneable)element).Clone());
                }
                else
                {
                    cloneList.Add(GetAt(i));
                }
            }

            return (Object)cloneList;
        }
    }

}
