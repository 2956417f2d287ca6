/*
 * Passes every call through to a wrapped row set but replaces infinite and NaN floating-point
 * values with null on both read paths. Column metadata is left as is, so a double column can now
 * yield null.
 */
namespace QueryEngine
{
	internal sealed class FiniteValueRowSet : DbConnection2
	{
		private DbConnection2 inner;

		public FiniteValueRowSet(DbConnection2 inner)
		{
			this.inner = inner;
		}

		public bool MovePrevious()
		{
			return inner.MovePrevious();
		}

		public bool MoveNext()
		{
			return inner.MoveNext();
		}

		public bool SeekRow(int row)
		{
			return inner.SeekRow(row);
		}

		public void Dispose()
		{
			inner.Dispose();
		}

		public ColumnMetadata[] GetColumns()
		{
			return inner.GetColumns();
		}

		public object GetValue(int index)
		{
			object value = inner.GetValue(index);
			return this.Sanitize(value);
		}

		public object GetScaledValue(int index, int dataType)
		{
			object value = inner.GetScaledValue(index, dataType);
			return this.Sanitize(value);
		}

		public int GetColumnCount()
		{
			return inner.GetColumnCount();
		}

		public int GetAffectedRows()
		{
			return inner.GetAffectedRows();
		}

		public void SetWarnings(IStateSink sink)
		{
			inner.SetWarnings(sink);
		}

		/// <summary>
		/// Only boxed double and float values are checked; any other type, and null, comes back
		/// unchanged. Example: double.PositiveInfinity becomes null while 1.5 stays 1.5.
		/// </summary>
		private object Sanitize(object value)
		{
			if (value is double)
			{
				double number = (double)value;
				if (double.IsInfinity(number) || double.IsNaN(number))
				{
					return null;
				}
			}
			else if (value is float)
			{
				float number = (float)value;
				if (float.IsInfinity(number) || float.IsNaN(number))
				{
					return null;
				}
			}
			return value;
		}
	}
}
