using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace QueryEngine {
    /// <summary>
    /// Wraps a List&lt;T&gt; and passes every list and collection member on to it. The implicit
    /// conversions share the same list and do not copy it.
    /// </summary>
    internal class TypedList<T> : IList<T>, 
        ICollection<T>, 
        IEnumerable<T>, 
        IList, 
        ICollection, 
        IEnumerable, 
        ICloneable {
        /// <summary>
        /// Returns the internal list of this class.
        /// </summary>
        /// <returns></returns>
        public List<T> GetList() {
            return this.items;
        }
        
        public Cursor2<T> CreateEnumerator() {
            return new Cursor2<T>(this);
        }
        
        /// <summary>
        /// The list is held by reference, so later changes through either side show in both.
        /// </summary>
        public void SetList(List<T> list) {
            this.items = list;
        }

        /// <summary>
        /// A null list converts to null, not to an empty wrapper.
        /// </summary>
        public static implicit operator TypedList<T>(List<T> list) {
            if(list == null) {
                return null;
            }
            TypedList<T> result = new TypedList<T>();
            result.SetList(list);
            return result;
        }

        /// <summary>
        /// Converting a null wrapper throws, because GetList is called on it.
        /// </summary>
        public static implicit operator List<T>(TypedList<T> typedList) {
            List<T> list = typedList.GetList();
            return list;
        }

        private List<T> items;

        public TypedList() {
            this.items = new List<T>();
        }

        public TypedList(Int32 dintCapacity) {
            this.items = new List<T>(dintCapacity);
        }

        public TypedList(IEnumerable<T> collection) {
            this.items = new List<T>(collection);
        }

        /// <summary>
        /// Gets or sets the value of the element in the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public T this[Int32 index] {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get {
                T item = this.items[index];
                return item;
            }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set {
                this.items[index] = value;
            }
        }

        /// <summary>
        /// Gets the item count.
        /// </summary>
        /// <value>The item count.</value>
        public Int32 CountItems() {
            Int32 lpRet = this.items.Count;
            return lpRet;
        }

        public Int32 Count {
            get {
                Int32 lpRet = this.CountItems();
                return lpRet;
            }
        }

        /// <summary>
        /// Copies the items to a new array.
        /// </summary>
        /// <returns>The items in an array.</returns>
        public T[] ToArray() {
            T[] lstExts = this.ToTypedArray(typeof(T));
            return lstExts;
        }

        /// <summary>
        /// Copies the items to a new array.
        /// </summary>
        /// <param name="openedType">The element type.</param>
        /// <returns>The items in an array.</returns>
        public T[] ToTypedArray(Type openedType) {
            T[] itemsClone = new T[this.CountItems()];

            // copy the items of the current list to the items array
            for(Int32 i = 0; i < this.CountItems(); i++) {
                itemsClone[i] = this.GetAt(i);
            }

            return itemsClone;
        }

        public Boolean Contains(T item) {
            return this.items.Contains(item);
        }

        Boolean IList.IsReadOnly {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get {
                Boolean lpRet = ((IList)this.items).IsReadOnly;
                return lpRet;
            }
        }

        Boolean IList.IsFixedSize {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get {
                Boolean lpRet = ((IList)this.items).IsFixedSize;
                return lpRet;
            }
        }

        Object IList.this[Int32 index] {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get {
                Object ioValue = ((IList)this.items)[index];
                return ioValue;
            }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set {
                ((IList)this.items)[index] = value;
            }
        }

        void IList.Remove(Object value) {
            ((IList)this.items).Remove(value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        Int32 IList.IndexOf(Object value) {
            Int32 int32 = ((IList)this.items).IndexOf(value);
            return int32;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        Boolean IList.Contains(Object value) {
            Boolean boolean = ((IList)this.items).Contains(value);
            return boolean;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        Int32 IList.Add(Object value) {
            Int32 int32 = ((IList)this.items).Add(value);
            return int32;
        }

        void ICollection.CopyTo(Array array, Int32 index) {
            ((ICollection)this.items).CopyTo(array, index);
        }

        Boolean ICollection.IsSynchronized {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get {
                Boolean lpRet = ((ICollection)this.items).IsSynchronized;
                return lpRet;
            }
        }

        Object ICollection.SyncRoot {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get {
                Object lpRet = ((ICollection)this.items).SyncRoot;
                return lpRet;
            }
        }

        Boolean ICollection<T>.IsReadOnly {
            get {
                Boolean lpRet = ((ICollection<T>)this.items).IsReadOnly;
                return lpRet;
            }
        }

        public void Insert(Int32 index, T item) {
            this.items.Insert (index, item);
        }

        public Boolean Remove(T item) {
            return this.items.Remove (item);
        }

        public virtual void Add(T item) {
            this.items.Add(item);
        }

        /// <summary>
        /// Inserts an item to the specified position.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        public void InsertAt(Int32 index, T value) {
            this.items.Insert(index, value);
        }
        
        public void AddRange(ICollection<T> collection) {
            this.items.AddRange(collection);
        }
        
        public T GetAt(Int32 index) {
            return this[index];
        }

        public void SetAt(Int32 index, T item) {
            this[index] = item;
        }

        void IList.Insert(Int32 index, Object value) {
            ((IList)this.items).Insert(index, value);
        }

        /// <summary>
        /// Behaves the same as RemoveAt.
        /// </summary>
        public void RemoveAtPosition(Int32 dint) {
            this.items.RemoveAt(dint);
        }

        public void RemoveAt(Int32 index) {
            this.items.RemoveAt(index);
        }

        public virtual void Clear() {
            this.items.Clear();
        }

        public Int32 IndexOf(T item) {
            return this.items.IndexOf(item);
        }

        public void Sort(Comparison<T> comparison) {
            this.items.Sort(comparison);
        }

        public void SetCapacity(Int32 capacity) {
            this.items.Capacity = capacity;
        }

        /// <summary>
        /// This is a one-level deep copy: items that implement ICloneable are cloned and all others
        /// are shared. Capacity is preset to the current count.
        /// </summary>
        public Object Clone() {
            TypedList<T> lstRet = new TypedList<T>(this.CountItems());
            for(Int32 i = 0; i < this.CountItems(); i++) {
                T item = this.GetAt(i);
                if(item is ICloneable) {
                    lstRet.Add((T)((ICloneable)item).Clone());
                }
                else {
                    lstRet.Add(item);
                }
            }
            return lstRet;
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return this.CreateEnumerator();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator() {
            return this.CreateEnumerator();
        }
        
        /// <summary>
        /// Copies the elements of the <see cref="T:System.Collections.Generic.ICollection`1"/> to an <see cref="T:System.Array"/>, starting at a particular <see cref="T:System.Array"/> index.
        /// </summary>
        /// <param name="array">The one-dimensional <see cref="T:System.Array"/> that is the destination of the elements copied
        /// from <see cref="T:System.Collections.Generic.ICollection`1"/>. The <see cref="T:System.Array"/> must have zero-based indexing.</param>
        /// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param>
        /// <exception cref="T:System.ArgumentNullException">
        /// 	<paramref name="array"/> is null.</exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// 	<paramref name="arrayIndex"/> is less than 0.</exception>
        /// <exception cref="T:System.ArgumentException">
        /// 	<paramref name="array"/> is multidimensional.
        /// -or-
        /// <paramref name="arrayIndex"/> is equal to or greater than the length of <paramref name="array"/>.
        /// -or-
        /// The number of elements in the source <see cref="T:System.Collections.Generic.ICollection`1"/> is
        /// greater than the available space from <paramref name="arrayIndex"/> to the end of the destination <paramref name="array"/>.
        /// -or-
        /// Type <typeparamref name="T"/> cannot be cast automatically to the type of the destination <paramref name="array"/>.
        /// </exception>
        public void CopyTo(T[] array, Int32 arrayIndex) {
            this.items.CopyTo(array, arrayIndex);
        }
    }
}
