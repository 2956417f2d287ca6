/*
 * Rewrites column references while atn is XNW.Select and atp.v() is at most 1. Each Xoh the
 * resolver maps to a column gets the alias "<table>_<column>", passed through IF.UO when
 * ignoreCase is set. A copy of the resolved column, indexed by columns.j(), is stored in columns
 * under that alias. Expressions outside that case go to the base rewrite.
 */
namespace EvdeFen.ODBCm.Snowflake
{
	internal class GTI : BN
	{
		public GTI(XEh analyzer, bool ignoreCase)
		{
			this.ignoreCase = ignoreCase;
			this.resolver = new XEG(analyzer);
		}

		/// <summary>
		/// Keys were stored after IF.UO when ignoreCase is set, so lookups must use the same form.
		/// </summary>
		public XWs p(string name)
		{
			XWs column = this.columns.C(name);
			return column;
		}

		protected override XpY Xf(XpY expression)
		{
			bool flag = this.atn == XNW.Select && this.atp.v() <= 1;
			XpY result;
			if (flag)
			{
				Xoh columnReference = expression as Xoh;
				bool flag2 = columnReference != null;
				if (flag2)
				{
					Xjm table = expression.dn();
					bool flag3 = table == null;
					if (flag3)
					{
						// Without a table on the expression, the alias uses the table from
						// ato.WZ(); table T and column ID give "T_ID".
						table = this.ato.WZ();
					}
					XWs column = this.resolver.k(expression);
					bool flag4 = column != null;
					if (flag4)
					{
						column = XWs.E(this.columns.j(), column.L(), column.dK(), column.N(), column.dZ(), column);
						string alias = IF.sf("{0}_{1}", new string[]
						{
							table.v(),
							expression.h()
						});
						bool flag5 = this.ignoreCase;
						if (flag5)
						{
							alias = IF.UO(alias);
						}
						this.columns.cu(alias, column);
						result = new Xoh(table, expression.k(), alias, expression.dJ());
					}
					else
					{
						result = expression;
					}
				}
				else
				{
					result = expression;
				}
			}
			else
			{
				result = base.Xf(expression);
			}
			return result;
		}

		private bool ignoreCase;

		private XEG resolver;

		private VBG<string, XWs> columns = new VBG<string, XWs>();
	}
}
