/*
 * Represents a COMMIT statement. The parsing constructor consumes the keyword and rejects any
 * further token, naming that token in a QueryException-category error. Visiting does nothing, and
 * copies are built with a null dialect before CopyFrom fills them.
 */
namespace QueryEngine
{
	internal class SqlCommitStatement : IQueryNode
	{
		public SqlCommitStatement(SqlDialect2 dialect) : base(dialect)
		{
		}
		public SqlCommitStatement(TokenReader reader, SqlDialect2 dialect) : base(dialect)
		{
			reader.Consume("COMMIT");
			SqlToken token = reader.ReadToken();
			bool unexpected = !token.IsEmpty();
			if (unexpected)
			{
				string category = "QueryException";
				string message = "Unexpected token encountered: [{0}].";
				object[] args = new object[1];
				args[0] = token.text;
				throw ErrorFactory2.L(category, message, args);
			}
		}
		public override void Accept(IVisitor visitor)
		{
		}
		public override object GetValue()
		{
			SqlCommitStatement copy = new SqlCommitStatement(null);
			copy.CopyFrom(this);
			object result = copy;
			return result;
		}
		protected override void CopyFrom(IQueryNode other)
		{
			base.CopyFrom(other);
		}
	}
}
