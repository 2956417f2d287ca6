/*
 * Makes sure the table of a QueryShape exists unless the session's CreateTableOnInsert setting
 * parses as true; reading or parsing failures count as false. A table is accepted when
 * TableReference.Find returns it or when the collection lookup n() succeeds. If that lookup
 * throws, a CommandException names the missing table. FindRequest visits check the QueryShape from
 * RF().
 */
using System;

namespace ApiScript.Translation
{
	internal sealed class TableCreationGuard : IElementVisitor
	{
		private readonly CollectionHandle collections;

		private readonly DatabaseSession session;

		public TableCreationGuard(CollectionHandle c, DatabaseSession d)
		{
			this.collections = c;
			this.session = d;
		}

		public void Visit(QueryShape c)
		{
			bool flag = false;
			try
			{
				flag = StringHelper.SM(this.session.IS("CreateTableOnInsert"), false);
			}
			catch (Exception)
			{
			}
			bool flag2 = flag;
			if (!flag2)
			{
				TableReference table = TableReference.Find(c, this.session);
				bool flag3 = table != null;
				if (flag3)
				{
					return;
				}
				try
				{
					this.collections.n(c.E());
					return;
				}
				catch (Exception)
				{
					throw CommandException.v(null, "The table [{0}] does not exist.", new object[]
					{
						c.E()
					});
				}
			}
		}

		public void Visit(FindRequest c)
		{
			this.Visit(c.RF());
		}

		public void Visit(Document c)
		{
		}

		public void Visit(Expression2 c)
		{
		}

		public void Visit(SelectItem c)
		{
		}
	}
}
