/*
 * Stores a flag, a column name and a node type id for one flattened result column.
 */
namespace dgp150N
{
	internal sealed class ColumnInfo
	{
		public ColumnInfo(bool flag, string name, int typeId)
		{
			this.flag = flag;
			this.name = name;
			this.typeId = typeId;
		}

		private bool flag;
		private string name;
		private int typeId;
	}
}
