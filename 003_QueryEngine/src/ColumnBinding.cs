/*
 * Holds a column's binding: a replaceable ColumnInfo set at construction, the store supplying its
 * values, key and visibility flags, default value and alias. New bindings start visible with an
 * empty alias.
 */
namespace QueryEngine
{
	internal class ColumnBinding
	{

		private ColumnInfo table;
		public string columnName;
		public IEntityStore column;
		public bool isKey;
		public DataValue defaultValue;
		public string alias;
		public bool isVisible;

		public ColumnBinding(ColumnInfo info)
		{
			alias = "";
			isVisible = true;
			table = info;
		}

		public ColumnInfo GetTable()
		{
			ColumnInfo value = table;
			return value;
		}

		public void SetTable(ColumnInfo info)
		{
			table = info;
		}
	}
}
