/*
 * Wraps a row set and appends one integer column, named by the caller, holding a row counter kept
 * in step with navigation. MoveNext and MovePrevious change the counter by one before moving, and
 * SeekRow sets it to the zero-based row plus one, so the first row reads 1.
 */
namespace QueryEngine
{
	internal sealed class RowNumberRowSet : DbConnection2
	{
		private DbConnection2 inner;
		private ColumnMetadata[] columns;
		private string columnName;
		private int rowNumber = 0;

		public RowNumberRowSet(DbConnection2 inner, string columnName)
		{
			this.inner = inner;
			this.columnName = columnName;
		}

		public bool MovePrevious()
		{
			this.rowNumber--;
			return inner.MovePrevious();
		}

		public bool MoveNext()
		{
			// The counter changes even when the move fails, so after the last row it reads one
			// past the row count.
			this.rowNumber++;
			return inner.MoveNext();
		}

		public bool SeekRow(int row)
		{
			this.rowNumber = row + 1;
			return inner.SeekRow(row);
		}

		public void Dispose()
		{
			inner.Dispose();
		}

		public ColumnMetadata[] GetColumns()
		{
			if (columns == null)
			{
				ColumnMetadata[] source = inner.GetColumns();
				ColumnMetadata[] result = new ColumnMetadata[source.Length + 1];
				// The new ordinal is one above the highest source ordinal: ordinals 0, 1 and 5
				// give 6. Reading source[0] needs at least one source column.
				int maxOrdinal = source[0].GetOrdinal();
				for (int i = 0; i < source.Length; i++)
				{
					result[i] = source[i];
					maxOrdinal = source[i].GetOrdinal() > maxOrdinal ? source[i].GetOrdinal() : maxOrdinal;
				}
				// Name parts are taken from the first source column; the new column has type code
				// 11.
				result[source.Length] = new ExtendedDescriptor(maxOrdinal + 1, source[0].GetName(), source[0].GetQualifier(), source[0].GetSchemaName(), source[0].GetSchemaName(), columnName, columnName, 11, 0, 10, 0, 0, false, false, false, false, true, true, true, "", null, null);
				columns = result;
			}
			return columns;
		}

		public object GetValue(int index)
		{
			// Uses the cached columns array, so GetColumns must run before any read; the last
			// position returns the counter whatever type is asked for.
			if (index == columns.Length - 1)
			{
				return this.rowNumber;
			}
			return inner.GetValue(index);
		}

		public object GetScaledValue(int index, int dataType)
		{
			if (index == columns.Length - 1)
			{
				return this.rowNumber;
			}
			return inner.GetScaledValue(index, dataType);
		}

		public int GetColumnCount()
		{
			return inner.GetColumnCount() + 1;
		}

		public int GetAffectedRows()
		{
			return inner.GetAffectedRows();
		}

		public void SetWarnings(IStateSink sink)
		{
			inner.SetWarnings(sink);
		}
	}
}
