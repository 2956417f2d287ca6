/*
 * Holds a column's name, type name and size; the two-argument constructor passes an empty type
 * name.
 */
namespace QueryEngine
{
	internal sealed class ColumnInfo2
	{
		public ColumnInfo2(string name, int size) : this(name, "", size)
		{
		}

		public ColumnInfo2(string name, string typeName, int size)
		{
			this.Name = name;
			this.Size = size;
			this.TypeName = typeName;
		}

		public string Name;

		public int Size;

		public string TypeName;
	}
}
