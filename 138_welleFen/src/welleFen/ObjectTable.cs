/*
 * A Hashtable whose Get, Put and Take return the value a key held before the call, or null if it
 * held none.
 */
using System.Windows.Forms;

namespace welleFen
{
	internal class ObjectTable : System.Collections.Hashtable
	{
		public ObjectTable() : base()
		{
		}

		public ObjectTable(System.Collections.Hashtable c) : base(c)
		{
		}

		public object Get(object c)
		{
			object e = base[c];
			return e;
		}

		public object Put(object c, object e)
		{
			object f = base[c];
			base[c] = e;
			object g = f;
			return g;
		}

		public object Take(object c)
		{
			object e = base[c];
			base.Remove(c);
			object f = e;
			return f;
		}

		public int Size()
		{
			int c = base.Count;
			return c;
		}

		public Cis KeyList()
		{
			Cis c = new Cis(new System.Collections.ArrayList(base.Keys));
			Cis e = c;
			return e;
		}

		/// <summary>
		/// Builds a fresh ObjectTable entry by entry, so the clone shares its key and value objects
		/// with the original.
		/// </summary>
		public override object Clone()
		{
			ObjectTable c = new ObjectTable();
			System.Collections.IDictionaryEnumerator e = GetEnumerator();
			while (e.MoveNext())
			{
				c.Add(e.Key, e.Value);
			}
			object f = c;
			return f;
		}
	}
}
