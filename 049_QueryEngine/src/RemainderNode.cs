/*
 * Keeps the rest of a statement as trimmed raw text instead of parsing it into nodes; Accept does
 * nothing, so visitors never see inside it.
 */
using System;
namespace QueryEngine
{
	internal class RemainderNode : IQueryNode
	{
		private string	text;
		// constructor 1:
		public RemainderNode(SqlDialect2	dialect):base(dialect)
		{
		}
		// constructor 2:
		public RemainderNode(TokenReader	reader, SqlDialect2	dialect):base(dialect)
		{
			// Substring throws ArgumentOutOfRangeException if the reader's position lies past the
			// end of the text it returns.
			string	rest = reader.ReadRest().Substring(reader.GetPosition());

			text = rest.Trim();

			while(!reader.HasMoreTokens())
			{
				reader.ReadToken();
			}
		}

		public override void	Accept(IVisitor	visitor)
		{
		}

		public override object	GetValue()
		{
			// The copy is made with a null dialect and then takes the text through CopyFrom.
			RemainderNode	copy = new RemainderNode(null);
			copy.CopyFrom(this);
			object	result = copy;

			return	result;
		}

		protected override void	CopyFrom(IQueryNode	source)
		{
			base.CopyFrom(source);
			RemainderNode	other = (RemainderNode)source;

			text = other.text;
		}

		public string	GetText()
		{
			return text;
		}
		public void	SetText(string	value)
		{
			text = value;
		}
	}
}
