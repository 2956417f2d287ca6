/*
 * Holds two compared column definitions and an integer bit set of their differences; HasFlag
 * reports whether any bit of a mask is set.
 */
namespace QueryEngine
{
	internal sealed class ColumnChange
	{
		public ColumnDefinition CachedColumn;

		public ColumnDefinition SchemaColumn;

		public int Flags;

		public ColumnChange(ColumnDefinition cachedColumn, ColumnDefinition schemaColumn, int flags)
		{
			this.CachedColumn = cachedColumn;
			this.SchemaColumn = schemaColumn;
			this.Flags = flags;
		}

		public bool HasFlag(int flag)
		{
			bool result = (this.Flags & flag) > 0;
			return result;
		}
	}
}
