/*
 * Plain holder for one column's name, caption, position, size, owning schema node and source
 * string; the shorter constructors chain into the full one.
 */
namespace SalesforceConnector
{
	internal sealed class ColumnSpec
	{
		/// <summary>
		/// Uses the name as the caption too.
		/// </summary>
		public ColumnSpec(string name, int position, int size) : this(name, name, position, size)
		{
		}

		/// <summary>
		/// Leaves Owner and Source null.
		/// </summary>
		public ColumnSpec(string name, string caption, int position, int size) : this(name, caption, position, size, (SchemaNodeBase)null, (string)null)
		{
		}

		public ColumnSpec(string name, string caption, int position, int size, SchemaNodeBase owner, string source)
		{
			this.Name = name;
			this.Size = size;
			this.Position = position;
			this.Caption = caption;
			this.Owner = owner;
			this.Source = source;
		}

		public string Name;

		public int Position;

		public int Size;

		public string Caption;

		public SchemaNodeBase Owner;

		public string Source;
	}
}
