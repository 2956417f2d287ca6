/*
 * Parses "USE" followed by optional hints and a database token, and keeps only the database text.
 * Accept visits nothing, and copying carries over the database string.
 */
namespace QueryRewriting
{
	public class UseStatement : QueryNode
	{
		private string database;

		public UseStatement(TokenCursor cursor, ConnectionOptions options) : base(options)
		{
			cursor.SkipKeyword("USE");
			ColumnBinding.ParseHints(this, cursor);
			this.database = cursor.NextToken().Text;
			// After the name, MoveNext must succeed and the name must be non-null; otherwise the
			// error reports the tokenizer's count rather than the token text.
			bool flag = cursor.MoveNext() && this.database != null;
			if (!flag)
			{
				TokenCursor errorCursor = cursor;
				string format = "Syntax error near [{0}]";
				object[] array = new object[1];
				array[0] = cursor.GetCount();
				throw errorCursor.CreateError(SqlErrors.FormatMessage(format, array));
			}
		}

		private UseStatement(ConnectionOptions options) : base(options)
		{
		}

		public override void Accept(IVisitor visitor)
		{
		}

		public string GetDatabase()
		{
			string result = this.database;
			return result;
		}

		public override object Clone()
		{
			UseStatement statement = new UseStatement(null);
			statement.CopyFrom(this);
			object result = statement;
			return result;
		}

		protected override void CopyFrom(QueryNode node)
		{
			base.CopyFrom(node);
			UseStatement other = (UseStatement)node;
			this.database = other.database;
		}
	}
}
