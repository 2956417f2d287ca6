/*
 * Parses a statement made of a keyword, a name and an alias into a query node. The name token's
 * text becomes both the schema and the table field, the alias is stored on its own, and
 * NodeParser.ParseTail handles any remaining clauses.
 */
namespace QueryEngine
{
	internal class AliasedStatement : IQueryNode
	{
		public AliasedStatement(TokenReader reader, SqlDialect2 dialect)	: base(dialect)
		{
			reader.ReadToken();
			this.schema = reader.ReadNext().text;
			this.table = new QueryField(this.schema);
			this.alias = reader.ReadToken().text;
			NodeParser.ParseTail(this, reader);
		}

		private AliasedStatement(SqlDialect2 dialect)	: base(dialect)
		{
		}

		public string GetAlias()
		{
			string result = this.alias;
			return result;
		}

		/// <summary>
		/// Clones by building an empty instance through the private constructor, then copying base
		/// state plus the alias.
		/// </summary>
		public override object GetValue()
		{
			object obj = new AliasedStatement(null);
			((AliasedStatement)obj).CopyFrom(this);
			return obj;
		}

		protected override void CopyFrom(IQueryNode other)
		{
			base.CopyFrom(other);
			AliasedStatement statement = (AliasedStatement)other;
			this.alias = statement.alias;
		}

		public override void Accept(IVisitor visitor)
		{
		}

		private string alias;
	}
}
