/*
 * Parses a statement whose second token is an identifier, keeps that token's text, and hands the
 * rest to NodeParser.ParseTail.
 */
namespace QueryEngine
{
	internal class IdentifierStatement : IQueryNode
	{
		public IdentifierStatement(TokenReader reader, SqlDialect2 dialect)	: base(dialect)
		{
			// Skips the leading keyword token.
			reader.ReadToken();
			this.identifier = reader.ReadToken().text;
			NodeParser.ParseTail(this, reader);
		}

		private IdentifierStatement(SqlDialect2 dialect)	: base(dialect)
		{
		}

		public override void Accept(IVisitor visitor)
		{
		}

		public string GetIdentifier()
		{
			string result = this.identifier;
			return result;
		}

		/// <summary>
		/// Clones through the private constructor, which takes no dialect; CopyFrom then restores
		/// base state and the identifier.
		/// </summary>
		public override object GetValue()
		{
			object obj = new IdentifierStatement(null);
			((IdentifierStatement)obj).CopyFrom(this);
			return obj;
		}

		protected override void CopyFrom(IQueryNode other)
		{
			base.CopyFrom(other);
			IdentifierStatement statement = (IdentifierStatement)other;
			this.identifier = statement.identifier;
		}

		private string identifier;
	}
}
