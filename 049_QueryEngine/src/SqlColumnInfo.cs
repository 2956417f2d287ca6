/*
 * Mutable holder for a column's display settings. It points at its ColumnMetadata and has an empty
 * format and visible set by default.
 */
namespace QueryEngine
{
	internal class SqlColumnInfo
	{
		private ColumnMetadata table;
		public string caption;
		public string source;
		public string format = "";
		public bool isVisible = true;
		public SqlColumnInfo(ColumnMetadata table)
		{
			this.table = table;
		}
		public ColumnMetadata GetTable()
		{
			ColumnMetadata result = this.table;
			return result;
		}
		public void SetTable(ColumnMetadata table)
		{
			this.table = table;
		}
	}
}
