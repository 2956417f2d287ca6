namespace QueryEngine
{
	/// <summary>
	/// Query node that drops the specified columns.
	/// </summary>
	internal sealed class DropColumnSpec : QueryNode
	{
		/// <summary>
		/// Initializes a new instance of the <c>DropColumnSpec</c> class with the specified columns.
		/// </summary>
		public DropColumnSpec(ColumnList<ColumnDefinition2> columns, bool flag) : base(ActionKind.DropColumn, columns, false, true, flag)
		{
		}
	}
}
