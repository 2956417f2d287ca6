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
			int iRetVal = Count;
			return iRetVal;
		}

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
			bool fRetVal = Count == 0;
			return fRetVal;
		}

		internal object GetItem(int i)
		{
			object oRetVal = this[i];
			return oRetVal;
		}

		internal object ItemAt(int i)
		{
			object oRetVal = this[i];
			return oRetVal;
		}

		internal virtual bool RemoveItem(object o)
		{
            int iIndex = IndexOf(o);
            bool fIndex = iIndex != -1; 
            if (fIndex)
                RemoveAt(IndexOf(o));
            bool fRetVal = fIndex;
			return fRetVal ;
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
            string sRetVal = sbuf.ToString();
            return sRetVal;
        }

		public override object Clone()
		{
			object oRetVal = new ObjectList(this);
			return oRetVal;
		}
	}
}
#endregion
