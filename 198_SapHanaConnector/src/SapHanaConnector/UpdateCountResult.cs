/*
 * A DataReader with no columns or rows that reports the update counts from BatchCommand and
 * ParameterBatchCommand, plus any warnings.
 */
using System.Collections.Generic;
using System;
using System.Security.Policy;
using EvdeFen.ODBCDrivers.Common;

namespace SapHanaConnector
{
	internal class UpdateCountResult : DataReader, NkI
	{
		private readonly int[] updateCounts;
		private ResultList<NkL> warnings;
		
		public UpdateCountResult(int[] counts)
		{
			updateCounts = counts;
		}
		
		public bool IsClosed()
		{
			bool closed = false;
			return closed;
		}
		
		public bool HasRows()
		{
			bool hasRows = false;
			return hasRows;
		}
		
		public bool IsNull(int index)
		{
			bool isNull = false;
			return isNull;
		}
		
		public void Close()
		{
		}
		
		public ColumnInfo[] GetColumns()
		{
			ColumnInfo[] columns = new ColumnInfo[0];
			return columns;
		}
		
		public Object GetValue(int index)
		{
			Object value = null;
			return value;
		}
		
		public Object GetTypedValue(int index, int type)
		{
			Object value = null;
			return value;
		}
		
		public int ColumnCount()
		{
			int count = 0;
			return count;
		}
		
		public int GetUpdateCount()
		{
			// Returns only the first count, so the array needs at least one entry; GetUpdateCounts
			// gives all of them. For example, counts {3, -1} report 3 here.
			int count = updateCounts[0];
			return count;
		}
		
		public int[] GetUpdateCounts()
		{
			int[] counts = updateCounts;
			return counts;
		}
		
		public void SetContext(SortSpec context)
		{
		}
		
		public List<NkL> GetWarningList()
		{
			List<NkL> list = warnings;
			return list;
		}
		
		public void SetWarnings(ResultList<NkL> list)
		{
			warnings = list;
		}
		
		public void ClearWarnings()
		{
			if (warnings != null)
			{
				warnings.Clear();
			}
		}
	}
}
