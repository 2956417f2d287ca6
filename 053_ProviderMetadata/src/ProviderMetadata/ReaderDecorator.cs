/*
 * Forwards reading calls to an inner IResultReader but reports a records-affected count fixed at
 * construction rather than the inner reader's own. When the inner reader is null, each call
 * returns an empty default: false, 0, null, or an empty column array. Close and SetObserver then
 * do nothing.
 */
namespace ProviderMetadata
{
    internal class ReaderDecorator : IResultReader
    {
		/// <summary>
		/// Set by the constructor and never changed afterwards; GetRecordsAffected ignores the
		/// inner reader.
		/// </summary>
		private int recordsAffected = -1;
		private IResultReader inner = null;

		public ReaderDecorator(int affected, IResultReader reader)
		{
			recordsAffected = affected;
			inner = reader;
		}
		
		public bool ReadRow()
		{
			bool result;
			bool hasInner = !(inner == null);
			if(!hasInner) 
			{
				result = false;
			}
			else
			{
				result = inner.ReadRow();
			}
			return result;
		}
		public bool ReadNext()
		{
			bool result;
			bool hasInner = !(inner == null);
			if(!hasInner) 
			{
				result = false;
			}
			else
			{
				result = inner.ReadNext();
			}
			return result;
		}
		public bool ReadAt(int position)
		{
			bool result;
			bool hasInner = !(inner == null);
			if(!hasInner) 
			{
				result = false;
			}
			else
			{
				result = inner.ReadAt(position);
			}
			return result;
		}
		public void Close()
		{
			bool noInner = inner == null;
			if(!noInner) 
			{
				inner.Close();
			}
		}
		/// <summary>
		/// Unlike CommandResultReader, this gives an empty array rather than null when there is
		/// nothing to read.
		/// </summary>
		public ResultColumn[] GetColumns()
		{
			ResultColumn[] result;
			bool hasInner = !(inner == null);
			if(!hasInner) 
			{
				result = new ResultColumn[0];
			}
			else
			{
				result = inner.GetColumns();
			}
			return result;
		}
		public object GetValue(int index)
		{
			object result;
			bool hasInner = !(inner == null);
			if(!hasInner) 
			{
				result = null;
			}
			else
			{
				result = inner.GetValue(index);
			}
			return result;
		}
		public object GetValueAt(int index, int type)
		{
			object result;
			bool hasInner = !(inner == null);
			if(!hasInner) 
			{
				result = null;
			}
			else
			{
				result = inner.GetValueAt(index, type);
			}
			return result;
		}
		public int GetFieldCount()
		{
			int result;
			bool hasInner = !(inner == null);
			if(!hasInner) 
			{
				result = 0;
			}
			else
			{
				result = inner.GetFieldCount();
			}
			return result;
		}
		public int GetRecordsAffected()
		{
			int result = recordsAffected;
			return result;
		}
		public void SetObserver(IQueryObserver observer)
		{
			bool noInner = inner == null;
			if(!noInner) 
			{
				inner.SetObserver(observer);
			}
		}
    }
}
