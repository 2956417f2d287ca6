/*
 * Represents a function call as a table column, with its alias built from the call's SQL text in
 * the default dialect; clones stay the same type and every instance reports itself as a pseudo
 * column.
 */
namespace QueryEngine
{
	internal class TreeNode : TableColumn, IRowItem, IContainerNode, INodeBase, IItemMatcher, INodeItem
	{
		public TreeNode(FunctionCall2 function, INodeBase parent, TableReference2 table) : base((NamedExpression)function, parent, table)
		{
		}

		/// <summary>
		/// This is used during copy operations.
		/// </summary>
		protected TreeNode(int index, ERR.ColumnMap.ColumnEntry entry, TreeNode source) : base(index, entry, (IRowItem)source)
		{
		}

		protected override ResultColumn CreateClone(int index, ERR.ColumnMap.ColumnEntry entry)
		{
			// Creating a TreeNode rather than a base column keeps the alias and pseudo-column
			// overrides on copies.
			ResultColumn clone = new TreeNode(index, entry, this);
			return clone;
		}


		public override string GetAlias3()
		{
			IDialect dialect = IDialect.GetDefault();
			ExpressionList<NamedExpression> expressions = new ExpressionList<NamedExpression>();
			// The cast through object assumes the raw value is a FunctionCall2; any other value
			// throws InvalidCastException.
			expressions.Add((FunctionCall2)(object)GetRawValue());

			string alias = dialect.ColumnsToSql(expressions);

			return alias;
		}

		public override bool IsPseudoColumn()
		{
			bool result = true;
			return result;
		}
	}
}
