/*
 * Builds one column description for each expression passed to K and appends it to h, so h ends up
 * in call order. K chooses the table and column aliases by the kind of expression. CreateColumn
 * fills any alias left null from column.L() and column.N(), then copies the column's remaining
 * values into a new XWs indexed by h.WQ() as read before the add. T does nothing.
 */
namespace EvdeFen.ODBCm.Snowflake
{
	internal sealed class GTA : Fo
	{
		public void K(XEG resolver, Xjm table, XpY expression, XWA column)
		{
			bool flag = expression is XdE;
			XWs result;
			if (flag)
			{
				Xjm owner = expression.dn();
				bool flag2 = owner == null;
				if (flag2)
				{
					result = CreateColumn(this.h.WQ(), column, null, null);
				}
				else
				{
					result = CreateColumn(this.h.WQ(), column, owner.v(), null);
				}
			}
			else
			{
				bool flag3 = expression is XoV || expression is XpQ || expression is XjX;
				if (flag3)
				{
					result = CreateColumn(this.h.WQ(), column, null, expression.h());
				}
				else
				{
					// For any other expression the table alias comes from table.N() when that is
					// not null, and from table itself otherwise.
					result = CreateColumn(this.h.WQ(), column, (table.N() == null) ? table.v() : table.N().v(), expression.h());
				}
			}
			this.h.Add(result);
		}

		public void T(XEG resolver, Xjm table, XpY expression, Ad error, bool[] handled)
		{
		}

		private XWs CreateColumn(int index, XWA column, string tableAlias, string columnAlias)
		{
			bool flag = tableAlias == null;
			if (flag)
			{
				tableAlias = column.L();
			}
			bool flag2 = columnAlias == null;
			if (flag2)
			{
				columnAlias = column.N();
			}
			return new XWs(index, column.x(), column.D(), column.L(), tableAlias, column.N(), columnAlias, column.o(), column.a(), column.w(), column.b(), column.h(), column.q(), column.s(), column.F(), column.t(), column.v(), column.k(), column.z(), column.xp(), column.xx(), XWT.o(column));
		}

		public readonly XEA<XWA> h = new XEA<XWA>();
	}
}
