/*
 * Wraps a List<T> and exposes it through both the generic and non-generic list interfaces, along
 * with helper names such as Size, ItemAt, AddAll and InsertAt. Every member forwards to the one
 * inner list, whose reference can be swapped with SetInner or taken out with GetInner. The
 * implicit conversions share that list instead of copying it, so a change made through either side
 * shows on the other. Enumeration goes through ItemEnumerator, which indexes the list directly.
 */
using System;
using System.Windows.Forms;

namespace welleFen
{
	internal class ItemList<T> : System.Collections.Generic.IList<T>, System.Collections.Generic.ICollection<T>, System.Collections.Generic.IEnumerable<T>, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
		/// <summary>
		/// Starts as an empty list. SetInner and the conversion from List&lt;T&gt; replace this
		/// reference.
		/// </summary>
		private System.Collections.Generic.List<T> items = new System.Collections.Generic.List<T>();

		/// <summary>
		/// Wraps b itself. For example, after ItemList&lt;int&gt; x = list; the call x.Add(1) also
		/// grows list.
		/// </summary>
		public static implicit operator ItemList<T>(System.Collections.Generic.List<T> b)
		{
			ItemList<T> c = new ItemList<T>();
			c.SetInner(b);
			return c;
		}

		public static implicit operator System.Collections.Generic.List<T>(ItemList<T> b)
		{
			return b.GetInner();
		}

		public void Add(T b)
		{
			items.Add(b);
		}

		public void InsertAt(int b, T c)
		{
			items.Insert(b, c);
		}

		public void AddAll(System.Collections.Generic.ICollection<T> b)
		{
			items.AddRange(b);
		}

		public T ItemAt(int b)
		{
			return this[b];
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			System.Collections.IEnumerator b = GetEnumerator();
			return b;
		}

		System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator()
		{
			System.Collections.Generic.IEnumerator<T> b = GetEnumerator();
			return b;
		}

		/// <summary>
		/// foreach binds to this public method rather than to the explicit interface versions. The
		/// enumerator it returns reads by index, so it does not throw when the list changes
		/// mid-loop.
		/// </summary>
		public ItemEnumerator<T> GetEnumerator()
		{
			return new ItemEnumerator<T>(this);
		}

		public void SetInner(System.Collections.Generic.List<T> b)
		{
			items = b;
		}

		public System.Collections.Generic.List<T> GetInner()
		{
			return items;
		}

		public T this[int b]
		{
			get
			{
				return items[b];
			}
			set
			{
				items[b] = value;
			}
		}

		public int Size()
		{
			return items.Count;
		}

		/// <summary>
		/// Copies items 0 to Size()-1 in order into a new T[] whose length is exactly Size(). An
		/// empty list gives a zero-length array.
		/// </summary>
		public T[] ToTypedArray(System.Type b)
		{
			T[] c = new T[Size()];
			int e = 0;
			while (e < Size())
			{
				c[e] = ItemAt(e);
				e++;
			}
			return c;
		}

		public bool Contains(T b)
		{
			return items.Contains(b);
		}

		public void Clear()
		{
			items.Clear();
		}

		public int IndexOf(T b)
		{
			return items.IndexOf(b);
		}

		public int Count
		{
			get
			{
				return Size();
			}
		}

		public void RemoveAt(int b)
		{
			items.RemoveAt(b);
		}

		public void CopyTo(T[] b, int c)
		{
			items.CopyTo(b, c);
		}

		bool System.Collections.IList.IsReadOnly
		{
			get
			{
				return ((System.Collections.IList)items).IsReadOnly;
			}
		}

		bool System.Collections.IList.IsFixedSize
		{
			get
			{
				return ((System.Collections.IList)items).IsFixedSize;
			}
		}

		/// <summary>
		/// The non-generic members cast the inner List&lt;T&gt; to IList, so a value of the wrong
		/// type is rejected there with ArgumentException.
		/// </summary>
		object System.Collections.IList.this[int b]
		{
			get
			{
				return ((System.Collections.IList)items)[b];
			}
			set
			{
				((System.Collections.IList)items)[b] = value;
			}
		}

		void System.Collections.IList.Remove(object b)
		{
			((System.Collections.IList)items).Remove(b);
		}

		void System.Collections.IList.Insert(int b, object c)
		{
			((System.Collections.IList)items).Insert(b, c);
		}

		int System.Collections.IList.IndexOf(object b)
		{
			return ((System.Collections.IList)items).IndexOf(b);
		}

		bool System.Collections.IList.Contains(object b)
		{
			return ((System.Collections.IList)items).Contains(b);
		}

		int System.Collections.IList.Add(object b)
		{
			return ((System.Collections.IList)items).Add(b);
		}

		void System.Collections.ICollection.CopyTo(System.Array b, int c)
		{
			((System.Collections.ICollection)items).CopyTo(b, c);
		}

		bool System.Collections.ICollection.IsSynchronized
		{
			get
			{
				return ((System.Collections.ICollection)items).IsSynchronized;
			}
		}

		object System.Collections.ICollection.SyncRoot
		{
			get
			{
				return ((System.Collections.ICollection)items).SyncRoot;
			}
		}

		bool System.Collections.Generic.ICollection<T>.IsReadOnly
		{
			get
			{
				return ((System.Collections.Generic.ICollection<T>)items).IsReadOnly;
			}
		}

		public void Insert(int b, T c)
		{
			items.Insert(b, c);
		}

		public bool Remove(T b)
		{
			return items.Remove(b);
		}

		public void Sort(System.Comparison<T> b)
		{
			items.Sort(b);
		}

		public ItemList() : base()
		{
		}
	}
}
