/*
 * Extends Hashtable with Java-style accessors. Get, Put and Remove return null for an absent key
 * and otherwise the value that was held. Keys and Elements return enumerations over a snapshot of
 * the keys or the values. PutAll and Clone copy entries through Put, so a subclass that overrides
 * Put sees every copied entry.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace MelmeTro.core.j2cs
{
	public class JavaHashtable: System.Collections.Hashtable
	{
		public JavaHashtable(): base()
		{
		}

		public JavaHashtable(System.Collections.Hashtable h):base(h)
		{
		}

		public JavaHashtable(System.Collections.IEqualityComparer comparer):base(comparer)
		{
		}

		public JavaHashtable(System.Collections.Hashtable h,System.Collections.IEqualityComparer comparer):base(h,comparer)
		{
		}

		public JavaHashtable(int capacity):base(capacity)
		{
		}

		/// <summary>
		/// A missing key gives null, the same result as a key whose stored value is null.
		/// </summary>
		public object Get(Object key) 
		{
			object val = null;

			val = this[key];
			
			return val;
		}


		public virtual object Put(Object key, Object val) 
		{
			// The old value is read before the write so it can be returned, and it is null if the
			// key was absent.
			object oldval = base[key];

			base[key] = val;

			return oldval;
		}

		public void PutAll(System.Collections.Hashtable hashtable) 
		{
			foreach(object key in hashtable.Keys)
			{
				this.Put(key, hashtable[key]);
			}
		}

		public virtual Object Remove(Object key) 
		{
			// NOTE: Returning the value instead of the previously removed object
			object oldval = base[key];

			base.Remove(key);

			return oldval;
		}

		public int Size() 
		{
			return this.Count;
		}

		public System.Collections.ICollection BaseKeys() 
		{
			return (System.Collections.ICollection) base.Keys;
		}

		public JavaEnumeration Keys() 
		{

			// Copying the keys into an ArrayList means later changes to the table do not affect
			// the enumeration.
			JavaVectorEnumeration en = new JavaVectorEnumeration(new System.Collections.ArrayList(base.Keys));
			return en;
		}

		public JavaEnumeration Elements() 
		{
			JavaVectorEnumeration en = new JavaVectorEnumeration(new System.Collections.ArrayList(base.Values));
			return en;
		}

		public override object Clone()
		{
			JavaHashtable ht = new JavaHashtable();
	
			foreach (System.Collections.DictionaryEntry de in this)
			{
				ht.Put(de.Key, de.Value);
			}

			return ht;
		}

		internal static bool IsSamePointer(IntPtr first, IntPtr second, int keyA, char keyB)
		{
			return first == second;
		}

		internal static IntPtr GetChainHandle(IntPtr certificate, short keyA, int keyB)
		{
			return nsoftware.Sys.Internal.Public.CertMgrLib.GetChain(certificate);
		}

		internal static void AddItems<T0>(T0 collection, ToolStripItem[] items, int keyA, int keyB) where T0 : ToolStripItemCollection
		{
			collection.AddRange(items);
		}

		/// <summary>
		/// The Point is passed by ref, so it is read in place.
		/// </summary>
		internal static int GetXCoordinate(ref Point point, char keyA, char keyB)
		{
			return point.X;
		}
	}
}
