/*
 * Parses a statement that names a query. After the first token, an optional QUERY keyword is
 * skipped, and the next token's text becomes the query name.
 */
namespace QueryEngine
{
	internal class QueryStatement : IQueryNode
	{
		public QueryStatement(SqlDialect2 dialect)	: base(dialect)
		{
		}

		public string GetQueryName()
		{
			string result = this.queryName;
			return result;
		}

		public override void Accept(IVisitor visitor)
		{
		}

		public QueryStatement(TokenReader reader, SqlDialect2 dialect)	: base(dialect)
		{
			reader.ReadToken();
			SqlToken token = reader.ReadToken();
			// Example: the token sequences k QUERY q and k q both store q as the query name.
			if (token.TextEquals("QUERY"))
			{
				this.queryName = reader.ReadToken().text;
			}
			else
			{
				this.queryName = token.text;
			}
		}

		public override object GetValue()
		{
			object obj = new QueryStatement(null);
			((QueryStatement)obj).CopyFrom(this);
			return obj;
		}

		protected override void CopyFrom(IQueryNode other)
		{
			base.CopyFrom(other);
			QueryStatement statement = (QueryStatement)other;
			this.queryName = statement.queryName;
		}

		private string queryName;
	}
}
