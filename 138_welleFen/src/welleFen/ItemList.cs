using System;
using System.Windows.Forms;

namespace welleFen
{
	/// <summary>
	/// Generic list wrapper that also exposes the non-generic IList. Every member forwards to one
	/// inner List&lt;T&gt;.
	/// </summary>
	internal class ItemList<T> : System.Collections.Generic.IList<T>, System.Collections.Generic.ICollection<T>, System.Collections.Generic.IEnumerable<T>, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
		private System.Collections.Generic.List<T> items = new System.Collections.Generic.List<T>();

		/// <summary>
		/// Wraps the given list itself, not a copy, so edits made through either side are seen by
		/// both.
		/// </summary>
		public static implicit operator ItemList<T>(System.Collections.Generic.List<T> b)
		{
			ItemList<T> c = new ItemList<T>();
			c.SetInner(b);
			ItemList<T> e = c;
			return e;
		}

		/// <summary>
		/// Hands back the inner list object, not a copy.
		/// </summary>
		public static implicit operator System.Collections.Generic.List<T>(ItemList<T> b)
		{
			System.Collections.Generic.List<T> c = b.GetInner();
			return c;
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
			T c = this[b];
			return c;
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
		/// Returns the class type so foreach binds to it directly. Both interface versions route
		/// here.
		/// </summary>
		public ItemEnumerator<T> GetEnumerator()
		{
			ItemEnumerator<T> b = new ItemEnumerator<T>(this);
			return b;
		}

		/// <summary>
		/// Replaces the backing list. Enumerators made earlier read through this ItemList, so they
		/// see the new list.
		/// </summary>
		public void SetInner(System.Collections.Generic.List<T> b)
		{
			items = b;
		}

		public System.Collections.Generic.List<T> GetInner()
		{
			System.Collections.Generic.List<T> b = items;
			return b;
		}

		/// <summary>
		/// An index outside 0..Count-1 throws ArgumentOutOfRangeException from List&lt;T&gt;.
		/// </summary>
		public T this[int b]
		{
			get
			{
				T c = items[b];
				return c;
			}
			set
			{
				items[b] = value;
			}
		}

		public int Size()
		{
			int b = items.Count;
			return b;
		}

		/// <summary>
		/// Copies items in index order into a new array of length Size().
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
			T[] f = c;
			return f;
		}

		public bool Contains(T b)
		{
			bool c = items.Contains(b);
			return c;
		}

		public void Clear()
		{
			items.Clear();
		}

		public int IndexOf(T b)
		{
			int c = items.IndexOf(b);
			return c;
		}

		public int Count
		{
			get
			{
				int b = Size();
				return b;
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
				bool b = ((System.Collections.IList)items).IsReadOnly;
				return b;
			}
		}

		bool System.Collections.IList.IsFixedSize
		{
			get
			{
				bool b = ((System.Collections.IList)items).IsFixedSize;
				return b;
			}
		}

		object System.Collections.IList.this[int b]
		{
			get
			{
				object c = ((System.Collections.IList)items)[b];
				return c;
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
			int c = ((System.Collections.IList)items).IndexOf(b);
			return c;
		}

		bool System.Collections.IList.Contains(object b)
		{
			bool c = ((System.Collections.IList)items).Contains(b);
			return c;
		}

		/// <summary>
		/// Non-generic writes go through List&lt;T&gt;'s IList implementation, which throws
		/// ArgumentException for a value not of type T.
		/// </summary>
		int System.Collections.IList.Add(object b)
		{
			int c = ((System.Collections.IList)items).Add(b);
			return c;
		}

		void System.Collections.ICollection.CopyTo(System.Array b, int c)
		{
			((System.Collections.ICollection)items).CopyTo(b, c);
		}

		bool System.Collections.ICollection.IsSynchronized
		{
			get
			{
				bool b = ((System.Collections.ICollection)items).IsSynchronized;
				return b;
			}
		}

		object System.Collections.ICollection.SyncRoot
		{
			get
			{
				object b = ((System.Collections.ICollection)items).SyncRoot;
				return b;
			}
		}

		bool System.Collections.Generic.ICollection<T>.IsReadOnly
		{
			get
			{
				bool b = ((System.Collections.Generic.ICollection<T>)items).IsReadOnly;
				return b;
			}
		}

		public void Insert(int b, T c)
		{
			items.Insert(b, c);
		}

		public bool Remove(T b)
		{
			bool c = items.Remove(b);
			return c;
		}

		/// <summary>
		/// The sort is unstable, so equal items may change order.
		/// </summary>
		public void Sort(System.Comparison<T> b)
		{
			items.Sort(b);
		}

		public ItemList() : base()
		{
		}
	}
}
