/*
 * Forwards every call to another DataReader, except that values from GetValue and GetMappedValue
 * that are a double or float holding infinity or NaN come back as null. All other values pass
 * through unchanged, including finite numbers and other numeric types. IsNull is forwarded as it
 * is, so it answers for the source value, not for the replaced one.
 */
namespace QueryEngine
{
	internal sealed class NonFiniteToNullRowSource : DataReader
	{
		private DataReader source;

		public NonFiniteToNullRowSource(DataReader source)
		{
			this.source = source;
		}

		public bool Read()
		{
			bool result = source.Read();
			return result;
		}

		public bool HasRows()
		{
			bool result = source.HasRows();
			return result;
		}

		public bool IsNull(int index)
		{
			bool result = source.IsNull(index);
			return result;
		}

		public void Close()
		{
			source.Close();
		}

		public IColumnInfo[] GetColumns()
		{
			IColumnInfo[] result = source.GetColumns();
			return result;
		}

		public object GetValue(int index)
		{
			object value = source.GetValue(index);
			object result = ToNullIfNotFinite(value);
			return result;
		}

		public object GetMappedValue(int index, int type)
		{
			object value = source.GetMappedValue(index, type);
			object result = ToNullIfNotFinite(value);
			return result;
		}

		public int FieldCount()
		{
			int result = source.FieldCount();
			return result;
		}

		public int RowCount()
		{
			int result = source.RowCount();
			return result;
		}

		public void ApplyFilter(IVisitor2 visitor)
		{
			source.ApplyFilter(visitor);
		}

		private object ToNullIfNotFinite(object value)
		{
			// Only boxed double and float are checked; a decimal, or a string such as "NaN", is
			// returned as given.
			if (value is double)
			{
				double doubleValue = (double)value;
				if (double.IsInfinity(doubleValue) || double.IsNaN(doubleValue))
				{
					return null;
				}
			}
			else
			{
				if (value is float)
				{
					float floatValue = (float)value;
					if (float.IsInfinity(floatValue) || float.IsNaN(floatValue))
					{
						return null;
					}
				}
			}
			return value;
		}
	}
}
