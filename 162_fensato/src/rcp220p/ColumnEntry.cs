/*
 * Holds one output column's source index, type code and access path. The path stays empty unless a
 * subclass fills it, and readers treat an empty path as a direct copy of the source value.
 */
namespace rcp220p 
{
	internal abstract class ColumnEntry
	{
		// Column index.
		protected internal readonly int sourceIndex;
		private readonly int dataType;

		protected internal object[] y = new object[0];
		protected internal object[] path = new object[0];

		protected internal ColumnEntry(int index, int type)
		{
			sourceIndex        = index;
			dataType = type;
		}

		public int GetSourceIndex()
		{
			return sourceIndex;
		}

		public object[] GetPath()
		{
			return path;
		}

		public int GetDataType()
		{
			return dataType;
		}
	}
}
