/*
 * Parses a two-token statement, keeping the second token's text as the name before
 * NodeParser.ParseTail handles the rest. GetValue clones through the private constructor and
 * CopyFrom.
 */
namespace QueryEngine
{
	internal class NameStatement : IQueryNode
	{
		public NameStatement(TokenReader reader, SqlDialect2 dialect)	: base(dialect)
		{
			reader.ReadToken();
			this.name = reader.ReadToken().text;
			NodeParser.ParseTail(this, reader);
		}

		private NameStatement(SqlDialect2 dialect)	: base(dialect)
		{
		}

		public string GetName()
		{
			string result = this.name;
			return result;
		}

		public override void Accept(IVisitor visitor)
		{
		}

		public override object GetValue()
		{
			object obj = new NameStatement(null);
			((NameStatement)obj).CopyFrom(this);
			return obj;
		}

		protected override void CopyFrom(IQueryNode other)
		{
			base.CopyFrom(other);
			NameStatement statement = (NameStatement)other;
			this.name = statement.name;
		}

		private string name;
	}
}
