/*
 * Reads a referenced column from the current row. ResolveType takes the column's type data from
 * conn.uv, and Evaluate finds the column's position among the row's columns; the type, the
 * position and the lowercased name are each cached after first use.
 */
namespace QueryEngine
{
	internal class LiteralNode2 : GBW
	{
		public LiteralNode2(Expression colExpr)
		{
			this.column = colExpr;
			this.ordinal = -1;
		}

		public override object Evaluate(ParameterSet conn, DataReader row)
		{
			// Because the ordinal is cached, every later row must share the column layout of the
			// first.
			return row.GetValue(this.FindOrdinal(row.GetColumns()));
		}

		public override ValueContext ResolveType(ParameterSet conn)
		{
			if (this.resultType == null)
			{
				IColumnInfo columnInfo = conn.uv(this.column);
				if (columnInfo == null)
				{
					throw ErrorFactory2.g("", "The column '{0}' was not found.", new object[]
					{
						this.column.ma() ? this.column.e() : this.column.n()
					});
				}
				this.resultType = new ValueContext(columnInfo.mm(), columnInfo.mr(), columnInfo.mv(), columnInfo.mG());
			}
			return this.resultType;
		}

		public string GetName()
		{
			if (this.name == null)
			{
				this.name = this.column.e().ToLower();
			}
			return this.name;
		}

		private int FindOrdinal(IColumnInfo[] ucs)
		{
			if (this.ordinal == -1)
			{
				if (ucs != null)
				{
					TableInfo table = this.column.fv();
					string text = this.column.n();
					for (int i = 0; i < ucs.Length; i++)
					{
						IColumnInfo columnInfo = ucs[i];
						// The table is compared only when the reference's table, its C() value and
						// the column's mq() value are all non-null; otherwise the name alone
						// decides, and the first match wins.
						if (table == null || table.C() == null || columnInfo.mq() == null || StringUtil.Ay(table.C(), columnInfo.mq()))
						{
							if (StringUtil.Ay(text, columnInfo.mu()))
							{
								this.ordinal = i;
								break;
							}
						}
					}
				}
				// A null column array, or one with no match, ends here with an error.
				if (this.ordinal == -1)
				{
					throw ErrorFactory2.g("Formula", "Unable to find the '{0}' column in the ResultSet.", new object[]
					{
						this.column.ma() ? this.column.n() : this.column.e()
					});
				}
			}
			return this.ordinal;
		}

		private readonly Expression column;

		private int ordinal;

		private ValueContext resultType;

		private string name;
	}
}
