/*
 * Wraps a CdcResultSet as a DbConnection2 row source and forwards cursor movement, position and
 * closing to it. It also widens the source's columns with three sync columns: _cdatasync_active,
 * _cdatasync_start and _cdatasync_end. GetColumns must run before GetValue, ReadValue or
 * GetColumnCount, because those read the column array that GetColumns builds on first use and then
 * keeps.
 */
namespace QueryEngine
{
	internal sealed class CdcTableDecorator : DbConnection2
	{

		private ExtendedDescriptor[] columns;

		private CdcResultSet source;

		public CdcTableDecorator(CdcResultSet source)
		{
			this.source = source;
		}

		public bool HasMoreRows()
		{
			// Passes the source's IsAtEnd result through unchanged, without inverting it.
			bool result = this.source.IsAtEnd();
			return result;
		}

		public bool MoveNextRow()
		{
			bool result = this.source.MoveNext();
			return result;
		}

		public bool HasMoreRowsFrom(int index)
		{
			bool result = this.source.IsAtEnd(index);
			return result;
		}

		public void Reset()
		{
			this.source.Close();
		}

		public ColumnMetadata[] GetColumns()
		{
			// The array is built once and reused, so later schema changes in the source are not
			// picked up.
			bool flag = this.columns == null;
			if (flag)
			{
				ColumnMetadata[] array = this.source.GetColumns();
				ExtendedDescriptor[] array2 = new ExtendedDescriptor[array.Length + 2];
				int num = 0;
				// Copies every source column except the last into Length - 1 slots, and the three
				// sync columns fill the remaining three of the Length + 2 slots. For example, with
				// 5 source columns the copies land at 0 to 3 and the sync columns at 4, 5 and 6.
				for (int i = 0; i < array.Length - 1; i++)
				{
					array2[num] = new ExtendedDescriptor(num, array[i].GetName(), array[i].GetQualifier(), array[i].GetSchemaName(), array[i].GetSchemaName(), array[i].GetDisplayName(), array[i].GetDisplayName(), array[i].GetPrecision(), array[i].GetScale(), array[i].GetMaxLength(), array[i].GetFieldSize(), array[i].GetStoreIndex(), false, false, false, true, false, false, false, array[i].GetStoreTypeName(), array[i].GetCollationName(), NameValueHelper.ToPairList(array[i]));
					num++;
				}
				array2[num] = new ExtendedDescriptor(num, "", "", "", "", "_cdatasync_active", "_cdatasync_active", 3, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				array2[num + 1] = new ExtendedDescriptor(num + 1, "", "", "", "", "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				array2[num + 2] = new ExtendedDescriptor(num + 2, "", "", "", "", "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				this.columns = array2;
			}
			ColumnMetadata[] result = this.columns;
			return result;
		}

		public object GetValue(int index)
		{
			// Passes the descriptor's precision slot as the type code; for the sync columns that
			// slot holds the 3 or 6 set in GetColumns.
			object result = this.ReadValue(index, this.columns[index].GetPrecision());
			return result;
		}

		public object ReadValue(int index, int type)
		{
			object result;
			// The third-from-last slot is _cdatasync_active, for example index 4 when there are 7
			// columns. Its value is the source's converted value at that index, cast to bool and
			// negated, so a non-bool value throws InvalidCastException.
			bool flag = index == this.columns.Length - 3;
			if (flag)
			{
				result = !(bool)this.source.ConvertValue(index, type);
			}
			else
			{
				// _cdatasync_start takes the source's event time, while every other index,
				// _cdatasync_end included, goes to ConvertValue.
				flag = (index == this.columns.Length - 2);
				if (flag)
				{
					result = this.source.GetEventTime();
				}
				else
				{
					object obj = this.source.ConvertValue(index, type);
					result = obj;
				}
			}
			return result;
		}

		public int GetColumnCount()
		{
			int result = this.columns.Length;
			return result;
		}

		public int GetPosition()
		{
			int result = this.source.GetRowsRead();
			return result;
		}

		public void Start(IStateSink sink)
		{
			// Uses the sink-taking Close overload of the source, whereas Reset calls the
			// parameterless one.
			this.source.Close(sink);
		}
	}
}
