/*
 * Attaches column definitions to column nodes; only the Document and Expression2 visits do work. A
 * Document whose b() is null gets a cursor for its RN() database and collection, or for the
 * constructor defaults when RN() is null. The column found by K(), passed as both arguments, is
 * wrapped and stored through o(). Binary expressions send each Document operand through that same
 * step.
 */
namespace ApiScript.Translation
{
	internal sealed class CollectionResolver : IElementVisitor
	{
		private readonly DatabaseSession session;

		private readonly string defaultDatabase;

		private readonly string defaultCollection;

		public CollectionResolver(DatabaseSession c, string d, string e)
		{
			this.session = c;
			this.defaultDatabase = d;
			this.defaultCollection = e;
		}

		public void Visit(QueryShape c)
		{
		}

		public void Visit(FindRequest c)
		{
		}

		public void Visit(Document c)
		{
			// Nodes whose b() already returns a value are left untouched, so a second pass changes
			// nothing.
			bool flag = c.b() != null;
			if (!flag)
			{
                Cursor cursor = null;
				bool flag2 = c.RN() == null;
				if (flag2)
				{
					cursor = CursorFactory2.m(this.session, null, this.defaultDatabase, this.defaultCollection);
				}
				else
				{
					cursor = CursorFactory2.m(this.session, null, c.RN().n(), c.RN().E());
				}
				ColumnDefinition definition = cursor.n(c.K(), c.K());
				bool flag3 = definition != null;
				if (flag3)
				{
					c.o(new ValueWrapper(definition));
				}
			}
		}

		public void Visit(Expression2 c)
		{
			bool flag = !(c is BinaryExpression);
			if (!flag)
			{
                BinaryExpression expression = (BinaryExpression)c;
				bool flag2 = expression.U() is Document;
				if (flag2)
				{
					this.Visit((Document)expression.U());
				}
				bool flag3 = expression.j() is Document;
				if (flag3)
				{
					this.Visit((Document)expression.j());
				}
			}
		}

		public void Visit(SelectItem c)
		{
		}
	}
}
