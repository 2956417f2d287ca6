/*
 * Rewrites a parsed query so it can be sent to a DynamoDB-style service. W records the statement
 * kind and passes the query to the base walker Aq, which reaches the three AG overrides for filter
 * comparisons, column references and table names. Filter comparisons are checked against column
 * metadata from Bks.y. That check tallies how often each listed index is hit, lets a
 * SecondaryIndexName filter set indexName, and re-types literals to the column's stored type. The
 * table-name rewrite reads indexName, so it adds the index suffix only if the constructor supplied
 * one or such a filter was handled first. S, Q and c return the collected index name, hit table
 * and indexed-filter count.
 */
using System;

namespace dds220b
{
	class BkP : Rs
	{
		public BkP(CEw catalog, qd table, char separator, bool useIndexes, string indexName) : base()
		{
			this.table = table;
			this.catalog = catalog;
			this.separator = separator;
			this.useIndexes = useIndexes;
			this.indexName = indexName;
			indexHits = new ORv<string, int>();
		}

		/// <summary>
		/// The statement kind is recorded before the walk because the column rewrite picks full
		/// paths or API names by it, and metadata lookups take it as an argument.
		/// </summary>
		public bool W(CMk query)
		{
			this.statementKind = query.h();
			bool result = base.Aq(query);
			return result;
		}

		protected override Csx AG(Csx expression)
		{
			Csx result;
			// Only comparison nodes are inspected, and only while axu is (Ckz)3; every other
			// expression goes straight to the base rewrite at the end.
			if (this.axu == (Ckz)3 && expression is Csq)
			{
				Csq comparison = (Csq)expression;
				// The side for which nG() holds is treated as the literal operand, so the column
				// is found whether it stands left or right of the operator.
				CsG column = (CsG)(comparison.S().nG() ? comparison.Q() : comparison.S());
				Csk operand = comparison.S().nG() ? comparison.S() : comparison.Q();
				Cfk literal = operand.nq();
				CYE columnInfo = (CYE)Bks.y(table, column.y(), statementKind).M(1);
				// Hits are tallied only when useIndexes is on, metadata exists, Hq.gk accepts
				// indexName and rejects the column's other:index value. Each entry of the Hq.Dk
				// result gains one hit, so if that value yields a and b, two such filters leave
				// both at 2.
				if (this.useIndexes && columnInfo != null && Hq.gk(indexName) && !Hq.gk(columnInfo.rv("other:index")))
				{
					this.indexedFilterCount += 1;
					string[] array = Hq.Dk(columnInfo.rv("other:index"), ",");

					foreach (string key in array)
					{
						if (!this.indexHits.ContainsKey(key))
						{
							this.indexHits.qH(key, 1);
						}
						else
						{
							int hits = this.indexHits.j(key);
							this.indexHits.qH(key, hits + 1);
						}
					}
				}
				else if (Hq.OF(column.y(), "SecondaryIndexName"))
				{
					indexName = literal.a("");
					result = null;
					return result;
				}

				// For literals of kind (Cfs)1, operators (CGi)8 and (CGi)7 become IS MISSING and
				// IS NOT MISSING conditions. The text is parsed as a throwaway select so its where
				// node, kz(), can be wrapped in a Csn together with the original expression.
				if (literal != null && literal.B() == (Cfs)1)
				{
					if (comparison.t() == (CGi)8)
					{
						CMk missing = CMk.S("select * from dummy where " + column.y() + " IS MISSING");
						result = new Csn(expression, (Cwq)2, missing.t().kz());
						return result;
					}
					if (comparison.t() == (CGi)7)
					{
						CMk notMissing = CMk.S("select * from dummy where " + column.y() + " IS NOT MISSING");
						result = new Csn(expression, (Cwq)1, notMissing.t().kz());
						return result;
					}
				}
				else if (columnInfo != null)
				{
					// Otherwise the literal is re-typed to what Bks.K derives from the column's
					// other:dynamodatatype, rebuilding the comparison with the column first, but
					// only when the two types differ.
					int dataType = Bkv.S(columnInfo.rv("other:dynamodatatype"));
					Cfs literalType = Bks.K(dataType);
					if (literal != null && literal.B() != literalType)
					{
						result = base.AG(new Csq(column, comparison.t(), new CfG(literalType, literal.a(null))));
						return result;
					}
				}
			}
			result = base.AG(expression);
			return result;
		}

		protected override CsG AG(CsG column)
		{
			CsG result;
			if (column is Cwv)
			{
				Csk value2 = column.nO();
				CYE columnInfo = (CYE)Bks.y(table, column.y(), statementKind).M(1);
				string value;
				if (columnInfo != null)
				{
					// Statement kind (Cff)4 uses the stored full path and every other kind uses
					// the API name; without metadata, Bka.i builds the same two forms from the
					// column name.
					value = ((this.statementKind == (Cff)4) ? columnInfo.rv("other:fullpath") : columnInfo.rv("other:apiname"));
				}
				else
				{
					OdB quoted = new OdB();
					OdB plain = new OdB();
					Bka.i(column.y(), plain, quoted, separator);
					value = ((this.statementKind == (Cff)4) ? plain.ToString() : quoted.ToString());
				}
				if (column.nO() != null)
				{
					Cfk literal = column.M();
					if (literal != null)
					{
						string text = literal.a("").Trim();
						// A value shaped like a JSON object or array is parsed. If reader.I finds
						// its path, the text is cut at the first nested '{' or '[' after position
						// 0 (index 1 for "[{...}]") and written back with single quotes as a
						// literal of kind (Cfs)0.
						if ((text.StartsWith("[{") && text.EndsWith("}]")) ||
							(text.StartsWith("{") && text.EndsWith("}")))
						{
							try
							{
								OL reader = new OL();
								reader.R(true);
								reader.P(text);
								reader.N();
								if (reader.I("/json/EvdefenJson"))
								{
									int start = 0;
									char[] array = text.ToCharArray();
									for (int i = 1; i < array.Length; i++)
									{
										if (array[i] == '{' || array[i] == '[')
										{
											start = i;
											break;
										}
									}
									if (start > 0)
									{
										text = OTz.i(text, start, text.Length - 1);
										JH writer = new JH();
										writer.h(false);
										writer.U('\'');
										writer.g(true);
										writer.h("/json", text);
										value2 = new CfG((Cfs)0, writer.ToString());
									}
								}
							}
							catch (Exception)
							{
							}
						}
					}
				}
				result = new Cwv(null, value, null, value2, false);
			}
			else
			{
				result = column;
			}
			return result;
		}

		protected override CMd AG(CMd name)
		{
			CMd result;
			// Unless both IC() and Id() hold, the name is rebuilt in quotes. When Hq.gk rejects
			// indexName, orders with separator '.' and index byDate becomes "orders"."byDate";
			// otherwise the name resolved through BEY against the catalog is quoted.
			if (!name.IC() || !name.Id())
			{
				if (!Hq.gk(indexName))
				{
					result = new CMd("\"" + name.y() + "\"" + separator + "\"" + indexName + "\"");
				}
				else
				{
					result = new CMd("\"" + new BEY(catalog, separator).K(name.y()).V() + "\"");
				}
			}
			else
			{
				result = base.AG(name);
			}
			return result;
		}

		public string S()
		{
			string result = indexName;
			return result;
		}

		public ORv<string, int> Q()
		{
			ORv<string, int> result = indexHits;
			return result;
		}

		public int c()
		{
			int result = indexedFilterCount;
			return result;
		}

		public static CGx j = new CGx("{0}", "@{0}", true, false, false, false, false, true);

		private readonly qd table;

		private readonly CEw catalog;

		private readonly char separator;

		private Cff statementKind;

		/// <summary>
		/// Maps an index name to its hit count; filled by the filter rewrite and returned by Q().
		/// </summary>
		private ORv<string, int> indexHits;

		private string indexName;

		private bool useIndexes;

		private int indexedFilterCount = 0;
	}
}
