/*
 * Describes a table by name and optional alias with primary and secondary expression column lists.
 * The two-argument constructor leaves the alias and the secondary list null. GetResult, the
 * IResultHolder copy method, returns a new instance that shares the strings but holds cloned
 * lists.
 */
namespace QueryRewriting
{
	public class TableSource2 : IResultHolder
	{
		private readonly ExpressionList<Expression> secondaryColumns;

		private readonly ExpressionList<Expression> primaryColumns;

		private readonly string tableName;

		private readonly string alias;

		public TableSource2(string tableName, ExpressionList<Expression> primaryColumns) : this(tableName, null, primaryColumns, null)
		{
		}

		public TableSource2(string tableName, string alias, ExpressionList<Expression> primaryColumns, ExpressionList<Expression> secondaryColumns)
		{
			this.tableName = tableName;
			this.alias = alias;
			this.primaryColumns = primaryColumns;
			this.secondaryColumns = secondaryColumns;
		}

		public ExpressionList<Expression> GetSecondaryColumns()
		{
			ExpressionList<Expression> result = this.secondaryColumns;
			return result;
		}

		public ExpressionList<Expression> GetPrimaryColumns()
		{
			ExpressionList<Expression> result = this.primaryColumns;
			return result;
		}

		public string GetAlias()
		{
			string result = this.alias;
			return result;
		}

		public string GetTableName()
		{
			string result = this.tableName;
			return result;
		}

		public object GetResult()
		{
			// Each non-null column list is replaced by its Clone() result; a null list stays null
			// in the copy.
			object result = new TableSource2(this.tableName, this.alias, (this.primaryColumns == null) ? null : ((ExpressionList<Expression>)this.primaryColumns.Clone()), (this.secondaryColumns == null) ? null : ((ExpressionList<Expression>)this.secondaryColumns.Clone()));
			return result;
		}
	}
}
