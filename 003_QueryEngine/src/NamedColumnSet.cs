/*
 * Pairs a name with an array of ColumnInfo2 entries, stored as given.
 */
namespace QueryEngine
{
	internal sealed class NamedColumnSet
	{
		public NamedColumnSet(string name, ColumnInfo2[] columns)
		{
			this.Name = name;
			this.Columns = columns;
		}

		public string Name;

		public ColumnInfo2[] Columns;
	}
}
