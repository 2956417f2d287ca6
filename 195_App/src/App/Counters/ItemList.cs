/*
 * A generic list wrapper that forwards every operation to an inner List<T> and exposes it through
 * both the generic and non-generic list and collection interfaces plus ICloneable. The implicit
 * conversions and SetList/GetList hand the same List<T> instance back and forth instead of copying
 * it, so a wrapper and the list it adopted share their contents. Enumeration through either
 * interface goes through GetIterator, and Clone copies element by element, cloning those that
 * support it.
 */
using System;
using System.Collections;
using System.Collections.Generic;



namespace App.Counters
{

	public class ItemList<T> : System.Collections.Generic.IList<T>, System.Collections.IList, System.Collections.Generic.ICollection<T>, System.Collections.ICollection, System.Collections. IEnumerable, System.ICloneable

	{
		/// <summary>
		/// Backing store for every member; SetList can swap in a caller's list, after which edits
		/// through the wrapper or that list are visible through both.
		/// </summary>
		private System.Collections.Generic.List<T> _list;
		public ItemList()
		{
			this._list = new System.Collections.Generic.List<T>();
		}

		public ItemList(int len)
		{
			this._list = new System.Collections.Generic.List<T>(len);
		}

		public ItemList(System.Collections.Generic.IEnumerable<T> items)
		{
			this._list = new System.Collections.Generic.List<T>(items);
		}

		/// <summary>
		/// Null converts to null; otherwise the new wrapper adopts listArg itself through SetList,
		/// discarding the empty list its constructor made, so no elements are copied.
		/// </summary>
		public static implicit operator ItemList<T>(System.Collections.Generic.List<T> listArg)
		{
			bool flag = listArg == null;
			ItemList<T> result;
			if (flag)
			{
				result = null;
			}
			else
			{
				ItemList<T> genericList = new ItemList<T>();
				genericList.SetList(listArg);
				result = genericList;
			}
			return result;
		}
		/// <summary>
		/// Returns the inner list itself, not a copy; a null wrapper throws NullReferenceException
		/// because GetList is called on it.
		/// </summary>
		public static implicit operator System.Collections.Generic.List<T>(ItemList<T> genericList)
		{
			System.Collections.Generic.List<T> result = genericList.GetList();
			return result;
		}
		/// <summary>
		/// List&lt;T&gt;.Capacity throws ArgumentOutOfRangeException when value is below the
		/// current Count.
		/// </summary>
		public void SetCapacity(int value)
		{
			this._list.Capacity = value;
		}
		public virtual void Add(T s)
		{
			this._list.Add(s);
		}

		public void InsertItem(int index, T s)
		{
			_list.Insert(index, s);
		}
		public void AddRange(System.Collections.Generic.ICollection<T> iCol)
		{
			this._list.AddRange(iCol);
		}

		/// <summary>
		/// Goes through the indexer, so an index outside 0..Count-1 throws
		/// ArgumentOutOfRangeException from the inner list.
		/// </summary>
		public T ItemAt(int index)
		{
			T result = this[index];
			return result;
		}

		public void SetAt(int index, T s)
		{
			this[index] = s;
		}

		/// <summary>
		/// Both GetEnumerator implementations route through GetIterator, so foreach over either
		/// interface uses ItemEnumerator&lt;T&gt; over this wrapper.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			System.Collections.IEnumerator result = GetIterator();
			return result;
		}

		System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator()
		{
			System.Collections.Generic.IEnumerator<T> result = this.GetIterator();
			return result;
		}

		public ItemEnumerator<T> GetIterator()
		{
			ItemEnumerator<T> enumerator = new ItemEnumerator<T>(this);
			return enumerator;
		}

		/// <summary>
		/// Stores the reference as given; after a null here, every later member that touches the
		/// inner list throws NullReferenceException.
		/// </summary>
		public void SetList(System.Collections.Generic.List<T> theList)
		{
			this._list = theList;
		}

		public System.Collections.Generic.List<T> GetList()
		{
			System.Collections.Generic.List<T> list = this._list;
			return list;
		}

		public T this[int index]
		{
			get
			{
				T result = this._list[index];
				return result;
			}
			set
			{
				this._list[index] = value;
			}
		}

		public int GetCount()
		{
			int count = this._list.Count;
			return count;
		}
		/// <summary>
		/// 将集合内容自动转为数组
		/// </summary>
		/// <returns></returns>
		public T[] ToArray()
		{
			// Copies the current items into a new array; an empty list yields a zero-length array.
			T[] array = this.ToTypedArray(typeof(T));
			return array;
		}
		/// <summary>
		///将集合内容按照类型转换为数组
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public T[] ToTypedArray(System.Type type)
		{
			// The array length is fixed from the count at this point, and items are then read one
			// at a time through ItemAt in index order.
			T[] array = new T[this.GetCount()];
			int i;
			for (i = 0; i < this.GetCount(); i++)
			{
				array[i] = this.ItemAt(i);
			}
			return array;
		}

		/// <summary>
		/// 是否包含参数值
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public bool Contains(T s)
		{
			bool result = this._list.Contains(s);
			return result;
		}
		/// <summary>
		/// 清空集合
		/// </summary>
		public virtual void Clear()
		{
			this._list.Clear();
		}
		/// <summary>
		/// 返回指定对象在集合中所在的位置索引
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public int IndexOf(T s)
		{
			// Uses the default equality comparer and returns -1 when s is absent, or the first
			// index when it occurs more than once.
			int result = this._list.IndexOf(s);
			return result;
		}

		public int Count
		{
			get
			{
				int result = this.GetCount();
				return result;
			}
		}

		public void RemoveAt(int index)
		{
			this._list.RemoveAt(index);
		}
		/// <summary>
		/// 复制集合
		/// </summary>
		/// <param name="array"></param>
		/// <param name="arrayIndex"></param>
		public void CopyTo(T[] array, int arrayIndex)
		{
			this._list.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// The non-generic members below cast the inner list to IList or ICollection, so
		/// List&lt;T&gt; does the type checks on object arguments and throws ArgumentException for
		/// values not assignable to T.
		/// </summary>
		bool System.Collections.IList.IsReadOnly
		{
			get
			{
				bool isReadOnly = ((System.Collections.IList)this._list).IsReadOnly;
				return isReadOnly;
			}
		}

		bool System.Collections.IList.IsFixedSize
		{
			get
			{
				bool isFixedSize = ((System.Collections.IList)this._list).IsFixedSize;
				return isFixedSize;
			}
		}

		object System.Collections.IList.this[int index]
		{
			get
			{
				object result = ((System.Collections.IList)this._list)[index];
				return result;
			}
			set
			{
				((System.Collections.IList)this._list)[index] = value;
			}
		}

		/// <summary>
		/// Removing an object that is not in the list does nothing.
		/// </summary>
		void System.Collections.IList.Remove(object s)
		{
			((System.Collections.IList)this._list).Remove(s);
		}

		void System.Collections.IList.Insert(int index, object s)
		{
			((System.Collections.IList)this._list).Insert(index, s);
		}

		int System.Collections.IList.IndexOf(object s)
		{
			int result = ((System.Collections.IList)this._list).IndexOf(s);
			return result;
		}

		bool System.Collections.IList.Contains(object s)
		{
			bool result = ((System.Collections.IList)this._list).Contains(s);
			return result;
		}

		/// <summary>
		/// Returns the index at which the object was appended, which equals the count before the
		/// call.
		/// </summary>
		int System.Collections.IList.Add(object s)
		{
			int result = ((System.Collections.IList)this._list).Add(s);
			return result;
		}

		void System.Collections.ICollection.CopyTo(System.Array array, int index)
		{
			((System.Collections.ICollection)this._list).CopyTo(array, index);
		}

		bool System.Collections.ICollection.IsSynchronized
		{
			get
			{
				bool isSynchronized = ((System.Collections.ICollection)this._list).IsSynchronized;
				return isSynchronized;
			}
		}

		/// <summary>
		/// The lock object is the inner list's, so after SetList swaps lists, callers locking on
		/// SyncRoot get a different object.
		/// </summary>
		object System.Collections.ICollection.SyncRoot
		{
			get
			{
				object syncRoot = ((System.Collections.ICollection)this._list).SyncRoot;
				return syncRoot;
			}
		}

		bool System.Collections.Generic.ICollection<T>.IsReadOnly
		{
			get
			{
				bool isReadOnly = ((System.Collections.Generic.ICollection<T>)this._list).IsReadOnly;
				return isReadOnly;
			}
		}

		/// <summary>
		/// index may equal Count, which appends; larger values throw ArgumentOutOfRangeException.
		/// </summary>
		public void Insert(int index, T s)
		{
			this._list.Insert(index, s);
		}

		/// <summary>
		/// Removes only the first equal element and returns false when none is found.
		/// </summary>
		public bool Remove(T s)
		{
			bool result = this._list.Remove(s);
			return result;
		}

		public void RemoveItemAt(int index)
		{
			this._list.RemoveAt(index);
		}

        /// <summary>
        /// List&lt;T&gt;.Sort is not stable, so elements the comparison treats as equal may change
        /// their relative order.
        /// </summary>
        public void SortItems(System.Comparison<T> comparison)
        {
            this._list.Sort(comparison);
        }

		/// <summary>
		/// Builds a wrapper with capacity equal to the count and, for each item in order, adds its
		/// Clone() result when it implements ICloneable or the same reference otherwise; null items
		/// fail the ICloneable test and are added as null. For example, a list holding a cloneable
		/// object and a null yields a clone and a null. A Clone() result not castable to T throws
		/// InvalidCastException.
		/// </summary>
		public object Clone()
		{
			ItemList<T> @private = new ItemList<T>(this.GetCount());
			int i;
			for (i = 0; i < this.GetCount(); i++)
			{
				T s = this.ItemAt(i);
				bool flag = s is System.ICloneable;
				if (flag)
				{
					@private.Add((T)((object)((System.ICloneable)((object)s)).Clone()));
				}
				else
				{
					@private.Add(s);
				}
			}
			object result = @private;
			return result;
		}
	}
}
