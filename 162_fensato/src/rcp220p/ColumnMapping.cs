/*
 * Maps each output column position to a ColumnEntry set by x, y, k, s or J, and separately records
 * the source position of the collection being expanded. Row builders query it per column: v gives
 * the source index, H the access path and G the type code, each with a fallback for a slot never
 * set. The constructor fixes the column count, so every column argument must be below it.
 */
namespace rcp220p 
{
	internal sealed class ColumnMapping
	{
		/// <summary>
		/// Sentinel source index; a column carrying it is filled with a row counter instead of a
		/// source value.
		/// </summary>
		public static readonly int O = -2147483648;
        
        // The index reported for a column without a mapping.
        public static readonly int W = -1;

		// Column mappings for the result set.
		private ColumnEntry[] mappings;

		// The index to be used for dynamic columns.
		private int dynamicIndex = W;

		public ColumnMapping(int count)
		{
			mappings = new ColumnEntry[count];
		}

		public void x(int column, int index, int type)
		{
			mappings[column] = new DirectColumnEntry(index, type);
		}

		public void y(int column, int index, string key, int type)
		{
			mappings[column] = new PathColumnEntry(index, type, key);
		}

		/// <summary>
		/// position must be an integer string, since int.Parse throws otherwise; the path then
		/// holds an int key.
		/// </summary>
		public void k(int column, int index, string position, int type)
		{
			mappings[column] = new PathColumnEntry(index, type, int.Parse(position));
		}

		/// <summary>
		/// Path key 0; FNa uses this for a column named "key".
		/// </summary>
		public void s(int column, int index, int type)
		{
			mappings[column] = new PathColumnEntry(index, type, 0);
		}

		/// <summary>
		/// Path key 1; FNa uses this for a column named "value".
		/// </summary>
		public void J(int column, int index, int type)
		{
			mappings[column] = new PathColumnEntry(index, type, 1);
		}

		public int v(int column)
		{
			ColumnEntry mapping = mappings[column];
			int result;
			if (mapping != null)
			{
				result = mapping.GetSourceIndex();
			}
			else
			{
				result = W;
			}

			return result;
		}

		public int m()
		{
			return dynamicIndex;
		}

		public void D(int index)
		{
			dynamicIndex = index;
		}

		public object[] H(int column)
		{
			ColumnEntry mapping = mappings[column];
			object[] result;
			if (mapping != null)
			{
				result = mapping.GetPath();
			}
			else
			{
				result = new object[0];
			}

			return result;
		}

		public int G(int column)
		{
			ColumnEntry mapping = mappings[column];
			int result;
			if (mapping != null)
			{
				result = mapping.GetDataType();
			}
			else
			{
				// An unmapped column reports type code 13 rather than failing.
				result = 13;
			}

			return result;
		}

		public int r()
		{
			return mappings.Length;
		}
	}
}
