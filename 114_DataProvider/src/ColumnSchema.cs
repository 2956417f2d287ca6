/*
 * Wraps column metadata and adds a per-index test of whether a column's base name is non-empty.
 */
namespace DataProvider
{
	internal class ColumnSchema : ScriptText
	{
		public ColumnSchema(ColumnInfo[] columns) : base(columns)
		{
		}

		public bool IsUnnamedColumn(int index)
		{
			string text = this.GetColumnAt(index).GetBaseName();
			bool result = !NameUtil.IsNullOrEmpty(text);
			return result;
		}
	}
}
