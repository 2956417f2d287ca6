/*
 * Pairs one ColumnInfo with one ColumnMapping, both fixed at construction, and returns each
 * unchanged through its getter.
 */
namespace DataProviderSettings
{
	internal class ColumnBinding : IMemberLookup
	{
		private ColumnInfo column;

		private ColumnMapping mapping;

		public ColumnBinding(ColumnInfo column, ColumnMapping mapping)
		{
			this.column = column;
			this.mapping = mapping;
		}

		public ColumnInfo GetColumn()
		{
			return this.column;
		}

		public ColumnMapping GetMapping()
		{
			return this.mapping;
		}
	}
}
