/*
 * A Hashtable with typed Get, Put and Take methods and key-listing helpers, which cast keys and
 * values on the way out.
 */
using System;
using System.Windows.Forms;

namespace welleFen
{
	internal class TypedTable<TKey, TValue> : System.Collections.Hashtable
	{
		public TValue Get(TKey b)
		{
			// A missing key yields null. That null casts to null when TValue is a reference type,
			// but throws NullReferenceException when TValue is a value type.
			TValue c = (TValue)base[b];
			return c;
		}

		public TValue Put(TKey b, TValue c)
		{
			object e = base[b];
			base[b] = c;
			TValue f, h;
			// For a missing key this returns default(TValue) instead of casting null, so Put also
			// works on new keys when TValue is a value type.
			if (e != null)
			{
				h = (TValue)e;
			}
			else
			{
				TValue g;
				g = default(TValue);
				h = g;
			}
			f = h;
			return f;
		}

		public TValue Take(TKey b)
		{
			TValue c = (TValue)base[b];
			base.Remove(b);
			TValue e = c;
			return e;
		}

		public int Size()
		{
			int b = base.Count;
			return b;
		}

		public Cis KeyList()
		{
			Cis b = new Cis(new System.Collections.ArrayList(base.Keys));
			Cis c = b;
			return c;
		}

		public System.Collections.Generic.ICollection<TKey> TypedKeys()
		{
			System.Collections.Generic.List<TKey> b = new System.Collections.Generic.List<TKey>();
			object c;
			System.Collections.Generic.ICollection<TKey> e;
			System.Collections.IEnumerator f = base.Keys.GetEnumerator();
			bool g;
			try
			{
				while (f.MoveNext())
				{
					c = f.Current;
					b.Add((TKey)c);
				}
			}
			finally
			{
				System.IDisposable h = (f as System.IDisposable);
				g = h == null;
				if (!g)
				{
					h.Dispose();
				}
			}
			e = b;
			return e;
		}

		public TypedTable() : base()
		{
		}
	}
}
