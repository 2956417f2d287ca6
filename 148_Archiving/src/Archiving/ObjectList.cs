/*
 * Extends ArrayList with small helper methods. The virtual helpers route through Insert, Add and
 * RemoveAt, so subclass overrides of those members also take effect. InsertItemAt goes through
 * InsertItem, and RemoveItemAt can be overridden on its own.
 */
using System.Collections;
using System.Text;

#region ObjectList
namespace Archiving
{
	internal class ObjectList : ArrayList
	{
		public ObjectList()
		{
		}

		public ObjectList(ICollection collection) : base(collection)
		{
		}

		public ObjectList(int capacity) : base(capacity)
		{
		}

		internal int Size()
		{
			return Count;
		}

		/// <summary>
		/// The list is trimmed or padded with null to reach the requested size: with Count 5,
		/// SetSize(3) removes two items and SetSize(7) adds two nulls.
		/// </summary>
		internal void SetSize(int iSize)
		{
			if ( iSize < Count ) 
			{
				RemoveRange(iSize,Count-iSize); 
			} 
			while (iSize > Count)
			{
				Add(null);
			}
		}

		internal virtual void InsertItem(object item, int index)
		{
			Insert(index,item);
		}

		internal virtual void Append(object o)
		{
			Add(o);
		}

	    internal virtual void AppendRange(ICollection collection)
	    {
	        AddRange(collection);
	    }
        
        internal virtual void InsertItemAt(int index, object item)
		{
			InsertItem(item,index);
		}

        internal virtual void SetItem(object item, int index)
		{
			this[index] = item;
		}

		internal bool IsEmpty()
		{
			return Count == 0;
		}

		internal object GetItem(int i)
		{
			return this[i];
		}

		internal object ItemAt(int i)
		{
			return this[i];
		}

		internal virtual bool RemoveItem(object o)
		{
            int iIndex = IndexOf(o);
            bool fIndex = iIndex != -1; 
            // Only the first equal item is removed, and false is returned when there is none.
            if (fIndex)
                RemoveAt(IndexOf(o));
            return fIndex;
		}
		

		internal virtual void RemoveItemAt(int iIndex)
		{
			RemoveAt(iIndex);
		}

        public override string ToString()
        {
            StringBuilder sbuf = new StringBuilder();
            sbuf.Append('[');
            for (int i = 0; i < Count; ++i)
            {
                if (i > 0)
                    sbuf.Append(", ");
                sbuf.Append(this[i].ToString());
            }
            sbuf.Append(']');
            return sbuf.ToString();
        }

		/// <summary>
		/// The copy is shallow: its items are shared with this list, and it is a plain ObjectList
		/// even when called on a subclass.
		/// </summary>
		public override object Clone()
		{
			object oRetVal = new ObjectList(this);
			return oRetVal;
		}
	}
}
#endregion
