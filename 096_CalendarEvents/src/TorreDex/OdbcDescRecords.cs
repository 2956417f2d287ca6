using System;
using System.Collections;

namespace TorreDex
{
	internal sealed class OdbcDescRecords : IEnumerable, ICloneable
	{
		#region properties
		private ArrayList innerList;
		private int maxRecordIndex;
		private OdbcDescHandle desc;
		#endregion
	    
		#region constructors
		public OdbcDescRecords(OdbcDescHandle desc)
		{
			this.Init();
			this.desc = desc;
		}
		#endregion
		#region methods

		/// <summary>
		/// gets called by OdbcDescHandle when someone tries to get a descriptor record
		/// </summary>
		public OdbcDescRecord GetRecord(int recordIndex, bool createNew)
		{
			// Grows by the gap to the highest index, e.g. max -1 and index 2 adds three empty
			// slots (0 to 2), so the indexer below stays in range.
			if (recordIndex > this.maxRecordIndex)
			{
				// expand the list to make sure there's enough holes
				this.innerList.AddRange(new object[recordIndex - this.maxRecordIndex]);
			}

			// An empty slot yields null when createNew is false.
			OdbcDescRecord rec = this.innerList[recordIndex] as OdbcDescRecord;
			if (rec == null && createNew)
			{
				this.innerList[recordIndex] = rec = new OdbcDescRecord(this.desc, recordIndex);
			}
			if (recordIndex > this.maxRecordIndex)
			{
				this.maxRecordIndex = recordIndex;
			}
            
			return rec;
		}

		/// <summary>
		/// Takes a bound record and makes it null.  When you bind a null record,
		/// it'll allocate one, and then try to free it when it's unbound.  Since we keep track of
		/// these descriptor records, we don't want to actually deallocate them
		/// </summary>
		public void UnbindRecord(int recordIndex)
		{
			// Index 0 is never cleared here, and out-of-range indexes are ignored.
			if (recordIndex > 0 && recordIndex < this.innerList.Count)
			{
				this.innerList[recordIndex] = null;

				// make sure that if the last record was just made null, we decrement maxRecordIndex
				int i;
				// Walks back to the last non-null slot; index 0 is never inspected, so the result
				// never goes below 0.
				for (i = this.innerList.Count - 1; i > 0 && this.innerList[i] == null; i--)
				{
					;
				}
				this.maxRecordIndex = i;
				if (this.maxRecordIndex < 1)
				{
					this.maxRecordIndex = 0;
				}
			}
		}

		/// <summary>
		/// Gets/sets the count of records
		/// </summary>
		public int Count
		{
			get
			{
				// Reports the highest record index, not the number of non-null slots.
				return this.maxRecordIndex;
			}
			set
			{
				this.maxRecordIndex = value;
				for (int i = value + 1; i < this.innerList.Count; i++)
				{
					this.innerList[i] = null;
				}
			}
		}
		public void Clear()
		{
			Init();
		}
		#endregion
		#region clone and IEnumerable implementation
		public Object Clone()
		{
			OdbcDescRecords ret = new OdbcDescRecords(this.desc);
			ret.maxRecordIndex = this.maxRecordIndex;
			ret.innerList = new ArrayList();
			for (int i = 0; i < this.innerList.Count; i++)
			{
				object tmp = this.innerList[i];
				// Records are cloned so the copy shares no record objects; empty slots are copied
				// as they are.
				if (tmp is OdbcDescRecord)
				{
					ret.innerList.Add(((OdbcDescRecord)tmp).Clone()
						as OdbcDescRecord);
				}
				else
				{
					ret.innerList.Add(tmp);
				}
			}
			return ret;
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			IEnumerator ret = this.innerList.GetEnumerator();
			return ret;
		}
		#endregion

		private void Init()
		{
			if (this.innerList == null)
			{
				this.innerList = new ArrayList();
			}
			this.innerList.Clear();
			// -1 marks a list with no records, so the first GetRecord(0) adds one slot.
			this.maxRecordIndex = -1;
		}
	}
	#region ColumnsInWhere
	/// <summary>
	/// Tally of key and non-key columns used in filters.
	/// </summary>
	internal sealed class ColumnsInWhere	
	{
		public int keyColumns = 0;
		public int nonKeyColumns = 0;
	}
	#endregion

}
