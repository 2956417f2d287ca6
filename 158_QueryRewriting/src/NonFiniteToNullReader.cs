/*
 * Passes a reader through unchanged, except that double and float values that are NaN or positive
 * or negative infinity become null in both GetValue and GetValueOfType. IsNull reports such values
 * as null too, so a caller that checks IsNull before reading gets the same answer as the read.
 * Column metadata, row movement and Configure go straight to the source.
 */
namespace QueryRewriting
{
	internal class NonFiniteToNullReader : DataReaderWrapper
	{
		private DataReaderWrapper source;
		public NonFiniteToNullReader(DataReaderWrapper source)
		{
			this.source = source;
		}
		public bool HasPendingRow()
		{
			bool result = this.source.HasPendingRow();
			return result;
		}
		public bool ReadNext()
		{
			bool result = this.source.ReadNext();
			return result;
		}
		public bool IsNull(int ordinal)
		{
			// A non-null source value costs an extra GetValue call here. For example, double.NaN
			// gives true and 2.5 gives false.
			bool result = this.source.IsNull(ordinal) || this.ToNullIfNotFinite(this.source.GetValue(ordinal)) == null;
			return result;
		}
		public void Close()
		{
			this.source.Close();
		}
		public ColumnDescriptor[] GetColumns()
		{
			ColumnDescriptor[] result = this.source.GetColumns();
			return result;
		}
		public object GetValue(int ordinal)
		{
			object value = this.source.GetValue(ordinal);
			object result = this.ToNullIfNotFinite(value);
			return result;
		}
		public object GetValueOfType(int ordinal, int typeCode)
		{
			object value = this.source.GetValueOfType(ordinal, typeCode);
			object result = this.ToNullIfNotFinite(value);
			return result;
		}
		public int GetFieldCount()
		{
			int result = this.source.GetFieldCount();
			return result;
		}
		public int GetDepth()
		{
			int result = this.source.GetDepth();
			return result;
		}
		public void Configure(IHashSink sink)
		{
			this.source.Configure(sink);
		}
		private object ToNullIfNotFinite(object value)
		{
			// Only boxed double and float are checked. Decimal and other types, and finite values
			// such as 1.5f, come back as they were.
			if (value is double)
			{
				double doubleValue = (double)value;
				if (double.IsInfinity(doubleValue) || double.IsNaN(doubleValue))
				{
					return null;
				}
			}
			else if (value is float)
			{
				float floatValue = (float)value;
				if (float.IsInfinity(floatValue) || float.IsNaN(floatValue))
				{
					return null;
				}
			}
			return value;
		}
	}
}
