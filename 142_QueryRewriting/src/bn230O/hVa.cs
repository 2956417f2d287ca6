/*
 * Turns a parsed SQL-like query into URL parameters for a REST table API. These cover selected
 * fields, aggregate parameters, group-by and having clauses, an encoded filter joined with "^" and
 * "^OR", ordering, and paging with limit and offset. T is the main entry point. It calls p to fill
 * the projection and aggregate maps, J to collect group-by columns, the recursive O to encode the
 * WHERE tree, and R to append ordering. Comparisons the API cannot express append nothing to the
 * filter. The public eil map is read by the row handler to rename aggregate results. y builds a
 * separate parameter string filtered by table name.
 */
namespace bn230O
{
	using System;

	internal class hVa
	{
		private SiP query;
		private readonly CEX<string, Qh> tables = new CEX<string, Qh>();
		private int maxRows;
		private int pageSize;
		private int offset;
		private CEX<string, string> columnAliases;
		private SEr<string> selectedFields;
		private CEX<string, SEr<string>> aggregateFields;
		/// <summary>
		/// This flag is only ever set to false, in ResolveLikePattern, and is never reset, so one
		/// unsupported LIKE affects every later comparison built by this instance.
		/// </summary>
		private bool likePatternSupported = true;
		private readonly SEr<string> groupByColumns = new SEr<string>();
		public readonly CEX<string, string> eil = new CEX<string, string>();

		public hVa(SiP a)
		{
			query = a;
		}

		public hVa(Sah a, Qh b)
		{
			query = a;
			O(a.E().ToLower(), b);
		}

		public void O(string a, Qh b)
		{
			tables.aK(a, b);
		}

		public void O(int a)
		{
			offset = a;
		}

		public void y(int a)
		{
			maxRows = a;
		}

		/// <summary>
		/// The page size is capped by the rows remaining before maxRows. For example, with maxRows
		/// 100, offset 90 and pageSize 50 the result is 10. A maxRows of 0 or less means no cap.
		/// </summary>
		public int O()
		{
			if (maxRows > 0)
			{
				return System.Math.Min(pageSize, maxRows - offset);
			}
			else
			{
				return pageSize;
			}
		}

		public void R(int a)
		{
			pageSize = a;
		}

		public string T(Sah a)
		{
			hhY b = new hhY("?");
			Sir<Siw> search_columns = a.oI();
			// A select list consisting only of a single SoS item adds no field or aggregate
			// parameters.
			if (!((search_columns.C(0) is SoS) && search_columns.N() == 1))
			{

				p(search_columns);

				// p removes every selected column from columnAliases, so an empty map means all
				// columns were chosen and sysparm_fields is left out. The parameter is also left
				// out when the joined list reaches 1600 characters.
				if (selectedFields.ot() > 0 && columnAliases.F() > 0)
				{
					string fields = lk.bv(",", selectedFields);
					if (fields.Length < 1600)
					{
						b.KY("sysparm_fields=").KY(fields).KY("&");
					}
				}
				// Each aggregate key becomes one parameter, for example
				// "sysparm_avg_fields=price,qty&".
				hCi aggregates = lk.aM<string, SEr<string>>(aggregateFields);
				while (aggregates.ja())
				{
					string key = (string)aggregates.jB();
					b.KY(key).KY("=").KY(lk.bv(",", aggregateFields.O(key))).KY("&");
				}
			}

			// groupByColumns is not cleared between calls, so repeated calls to T accumulate
			// columns. The Contains check in J only prevents duplicates.
			J(a);
			if (groupByColumns.ot() > 0)
			{
				b.KY("sysparm_group_by=").KY(lk.bv(",", groupByColumns)).KY("&");
				hhY sbHaving = new hhY();
				// A having clause is sent only when every part of it could be encoded and the
				// result is non-empty.
				if (T(a, sbHaving) && sbHaving.T() > 0)
				{
					b.KY("sysparm_having=").KY(lk.fw(sbHaving.ToString())).KY("&");
				}
			}

			// The ordering from R is appended to the filter with a "^" separator, and both travel
			// inside the single encoded sysparm_query.
			string sysparm_query = lk.NR(BuildQuery(a), "");
			hhY sbSysparmQuery = new hhY();
			sbSysparmQuery.KY(sysparm_query);
			R(a, sbSysparmQuery);
			if (sbSysparmQuery.T() > 0)
			{
				b.KY("sysparm_query=");
				b.KY(lk.fw(sbSysparmQuery.ToString()));
				b.KY("&");
			}

			// sysparm_limit is always written, so the returned string always ends with "&".
			b.KY("sysparm_limit").KY("=").KY(O()).KY("&");

			if (offset != 0)
			{
				b.KY("sysparm_offset").KY("=").KY(offset).KY("&");
			}
			return b.ToString();
		}

		protected internal void p(Sir<Siw> a)
		{
			// All three collections are rebuilt on each call, so results never carry over from an
			// earlier query.
			columnAliases = new CEX<string, string>();
			selectedFields = new SEr<string>();
			aggregateFields = new CEX<string, SEr<string>>();

			Qh ds = tables.O(query.E().ToLower());
			foreach (SZB column in ds.O())
			{
				if (!lk.fC(column.U()))
				{
					// Each column, keyed by its lowercased name, maps to its projection name if
					// one is set, otherwise to its internal name.
					columnAliases.aK(column.U().ToLower(), lk.NR(column.hx("other:projection"), column.hx("other:internalname")));
				}
			}

			foreach (Siw selectColumn in a)
			{
				if (selectColumn is SrU)
				{
					string obj = ((SrU)selectColumn).X().ToLower();
					if (columnAliases.ContainsKey(obj.ToLower()))
					{
						string columnName = obj;
						string aliasName = columnAliases.O(obj);
						columnAliases.y(obj);
						if (!lk.fC(aliasName))
						{
							columnName = aliasName.ToLower();
						}
						if (!selectedFields.Contains(columnName))
						{
							selectedFields.Add(columnName);
						}
					}
				}
				else if (selectColumn is Sra)
				{
					Sra function = (Sra)selectColumn;
					string funcName = ((Siw)function).X().ToLower();
					bool isCount = funcName.Equals("count");
					// COUNT maps to "sysparm_count"; any other function maps to
					// "sysparm_<name>_fields", for example "sysparm_avg_fields".
					string key = "sysparm_" + funcName + (isCount ? "" : "_fields");
					if (!aggregateFields.ContainsKey(key))
					{
						aggregateFields.aK(key, new SEr<string>());
					}

					SEr<string> funcParametersList = aggregateFields.O(key);

					if (function.L().N() != 1)
					{
						throw haY.E("500", "Aggregate functions require exactly 1 parameter!", new object[0]);
					}
					else if (function.L().C(0) is SrU)
					{
						string funcParameter = ((SrU)function.L().C(0)).X();
						// Records the result field name the API returns for this aggregate, mapped
						// to the alias or, without one, the function name. For example, AVG(price)
						// AS p maps "stats_avg_price" to "p", while COUNT maps to "stats_count".
						eil.aK("stats_" + funcName + (isCount ? "" : "_" + funcParameter), lk.NR(function.G(), funcName));

						if (!funcParametersList.Contains(funcParameter))
						{
							// COUNT ignores its argument and contributes a single "true" value.
							if (isCount && funcParametersList.ot() == 0)
							{
								funcParametersList.Add("true");
							}
							else if (ds.F(funcParameter) != null)
							{
								funcParametersList.Add(ds.J(funcParameter));
							}
							else
							{
								throw haY.E("500", "Column '" + funcParameter + "' is not recognized!", new object[0]);
							}
						}
					}
				}
			}
		}

		public string y(Srw a, string b)
		{
			// y filters on a table name and calls O with e set to true, so only comparisons on
			// sys_updated_on are added to the filter.
			string sysparm_query = "tablename=" + hVn.T(b.ToLower(), false);
			if (a.ox() != null)
			{
				hhY sbQuery = new hhY();
				O((SiU)a.ox(), sbQuery, null, true);
				if (sbQuery.T() > 0)
				{
					sysparm_query = sysparm_query + "^" + sbQuery;
				}
			}

			hDY url_params = new hDY("");
			url_params.A("sysparm_limit", lk.fR(O()));
			if (offset != 0)
			{
				url_params.A("sysparm_offset", lk.fR(offset));
			}
			url_params.A("sysparm_query", sysparm_query);

			return url_params.ToString();
		}

		private string BuildQuery(Sah a)
		{
			hhY sbQuery = new hhY();
			if (a.ox() != null)
			{
				O((SiU)a.ox(), sbQuery, null, false);
			}
			return sbQuery.ToString();
		}

		/// <summary>
		/// Recursively encodes the condition tree a into b. d is "NOT" only when the call comes
		/// from a negation, and only LIKE handling reads it. When e is true, every comparison
		/// except those on sys_updated_on is skipped.
		/// </summary>
		public bool O(SiU a, hhY b, string d, bool e)
		{
			if (a is Srh)
			{
				Srh logicalExpression = (Srh)a;
				SVY logicalOperator = logicalExpression.lq();
				if (logicalOperator == SVY.And || logicalOperator == SVY.Or)
				{
					string separator = logicalOperator == SVY.And ? "^" : "^OR";
					hhY sbLogical = new hhY();
					bool isOk = false;

					bool isLeftExpressionOk = false;
					isLeftExpressionOk = O(logicalExpression.lo(), sbLogical, null, e);

					sbLogical.KY(separator);

					bool isRightExpressionOk = false;
					isRightExpressionOk = O(logicalExpression.ll(), sbLogical, null, e);
					isOk = isLeftExpressionOk || isRightExpressionOk;

					// A side that was skipped (returned true) leaves a bare separator. For AND,
					// that separator is trimmed and the other side kept; for example, "^a=1"
					// becomes "a=1". For OR, the whole expression is dropped unless both sides
					// returned false.
					if (((!isOk) || logicalOperator == SVY.And))
					{
						if (sbLogical.X("^OR") == 0)
						{
							sbLogical.X(0, 3, "");
						}
						else if (sbLogical.X("^") == 0)
						{
							sbLogical.X(0, 1, "");
						}
						else if (sbLogical.X("^OR") == sbLogical.T() - 1)
						{
							sbLogical.X(sbLogical.T() - 3, sbLogical.T(), "");
						}
						else if (sbLogical.ToString().EndsWith("^"))
						{
							sbLogical.X(sbLogical.T() - 1, sbLogical.T(), "");
						}
						b.KY(sbLogical);
					}
					// Returns true only when both sides were skipped.
					return isLeftExpressionOk && isRightExpressionOk;
				}
				else
				{
					return true;
				}
			}
			else if (a is SrY)
			{
				return O(((SrY)a).O(), b, "NOT", e);
			}
			else if (a is SrB)
			{
				SrB comparison = (SrB)a;
				SDk comparisonOperator = comparison.k();
				// Operators outside the supported list are skipped, with two exceptions: an Is
				// comparison against a Contains function is treated as Contains, and an Is or
				// IsNot comparison against the SaZ.N() singleton is kept.
				if (!checkSupportedOperators(comparisonOperator))
				{
					if (SDk.Is == comparisonOperator && (comparison.O() is Sra) && lk.Ns(((Siw)comparison.O()).X(), "Contains"))
					{
						comparisonOperator = SDk.Contains;
					}
					else if (!((SDk.Is == comparisonOperator || SDk.IsNot == comparisonOperator) && (comparison.y() is SaZ) && ReferenceEquals(comparison.y(), SaZ.N())))
					{
						return true;
					}
				}

				Zf table = new Zf();
				Zf column = new Zf();

				Qh ds = tables.O(query.E().ToLower());
				// When oj.y cannot resolve the comparison, a Contains comparison falls back to
				// runQuery, which reads the function's column and literal arguments; any other
				// comparison is skipped.
				if (!oj.y(comparison, table, column, ds, comparisonOperator, "other:internalname"))
				{
					if (SDk.Contains == comparisonOperator)
					{
						runQuery(comparison, table, column, ds);
					}
					else
					{
						return true;
					}
				}

				Sir<Saj> vsList = GetValueSources();

				foreach (Saj vs in vsList)
				{
					// Filtering is skipped entirely when any value source is named "items".
					if (lk.Ns(vs.F(), "items"))
					{
						return true;
					}
				}

				if (e && !lk.Ns(table.MP(), "sys_updated_on"))
				{
					return true;
				}

				string operatorString = GetOperatorString(comparisonOperator);
				string columnValue = column.G;
				string fieldType = table.r.hx("other:internaldatatype");

				if ((SDk.In == comparisonOperator || SDk.NotIn == comparisonOperator))
				{
					// IN and NOT IN values are joined with commas only for string, Integer and
					// GUID columns; for any other type the comparison is skipped.
					if (lk.Ns(fieldType, "string") || lk.Ns(fieldType, "Integer") || lk.Ns(fieldType, "GUID"))
					{
						columnValue = JoinValues(column.Ma());
					}
					else
					{
						return true;
					}
				}
				else if (SDk.Like == comparisonOperator)
				{
					string[] operator_and_valueArray = ResolveLikePattern(columnValue, operatorString, lk.Ns(d, "NOT"));
					if (!likePatternSupported)
					{
						return true;
					}
					columnValue = operator_and_valueArray[0];
					operatorString = operator_and_valueArray[1];
				}

				// The literal is reformatted to match the column type: time, duration (as an
				// offset from 1970-01-01), date-time and date. A null literal is sent as "EMPTY".
				if (!lk.fC(fieldType) && fieldType.Equals("glide_time"))
				{
					columnValue = Yk.L(columnValue, true, true).rq().cl("");
				}
				else if (!lk.fC(fieldType) && fieldType.Equals("glide_duration"))
				{
					Yk datetimeObj = Yk.R("1970-01-01 00:00:00", true);
					datetimeObj.J(lk.fq(columnValue));
					columnValue = datetimeObj.rq().cl("yyyy-MM-dd HH:mm:ss");
				}
				else if (table.r.i() == 6)
				{
					columnValue = Yk.L(columnValue, false, true).rq().cl("yyyy-MM-dd HH:mm:ss");
				}
				else if (table.r.i() == 5)
				{
					columnValue = Yk.L(columnValue, false, true).cl("yyyy-MM-dd");
				}
				else if (column.Mg() == oj.RQ.Null)
				{
					columnValue = "EMPTY";
				}

				// For example, column priority, operator "=" and value 1 produce "priority=1".
				b.KY(table.G).KY(operatorString).KY(columnValue);
				return !likePatternSupported;
			}
			return true;
		}

		/// <summary>
		/// Joins the values with commas, for example ["a","b"] gives "a,b".
		/// </summary>
		private string JoinValues(SEr<string> a)
		{
			string columnValue = "";

			foreach (string di in a)
			{
				if (lk.fC(columnValue))
				{
					columnValue += di;
				}
				else
				{
					columnValue = columnValue + ',' + di;
				}
			}
			return columnValue;
		}

		/// <summary>
		/// Maps a LIKE pattern onto the API operators. "%abc" gives ENDSWITH abc and "abc%" gives
		/// STARTSWITH abc; both are only accepted without NOT. "%abc%" gives LIKE abc, or NOT LIKE
		/// abc under NOT. Underscores, an inner "%" or no wildcard at all mark the pattern as
		/// unsupported.
		/// </summary>
		private string[] ResolveLikePattern(string b, string d, bool e)
		{
			string[] result = new string[] { b, d };

			if (b.Contains("_") || hhh.R(b, 1, b.Length - 1).Contains("%"))
			{
				likePatternSupported = false;
				return result;
			}
			else if (b.StartsWith("%") && !b.EndsWith("%") && !e)
			{
				result[1] = "ENDSWITH";
				result[0] = hhh.R(b, 1, b.Length);
				return result;
			}
			else if (!b.StartsWith("%") && b.EndsWith("%") && !e)
			{
				result[1] = "STARTSWITH";
				result[0] = hhh.R(b, 0, b.Length - 1);
				return result;
			}
			else if (b.StartsWith("%") && b.EndsWith("%"))
			{
				if (e)
				{
					result[1] = "NOT LIKE";
				}
				result[0] = hhh.R(b, 1, b.Length - 1);
				return result;
			}
			else
			{
				likePatternSupported = false;
				return result;
			}
		}

		private void runQuery(SrB a, Zf b, Zf d, Qh e)
		{
			oj.U((SrU)((Sra)a.O()).L().C(0), b, e, null);
			oj.Sc((SaZ)((Sra)a.O()).L().C(1), d);
		}

		private bool checkSupportedOperators(SDk a)
		{
			return
				SDk.Equal == a ||
				SDk.NotEqual == a ||
				SDk.Contains == a ||
				SDk.Like == a ||
				SDk.In == a ||
				SDk.Less == a ||
				SDk.LessOrEqual == a ||
				SDk.Greater == a ||
				SDk.GreaterOrEqual == a;
		}

		private string GetOperatorString(SDk a)
		{
			if (SDk.Equal == a)
			{
				return "=";
			}
			else if (SDk.GreaterOrEqual == a)
			{
				return ">=";
			}
			else if (SDk.Greater == a)
			{
				return ">";
			}
			else if (SDk.LessOrEqual == a)
			{
				return "<=";
			}
			else if (SDk.Less == a)
			{
				return "<";
			}
			else if (SDk.NotEqual == a)
			{
				return "!=";
			}
			else if (SDk.Contains == a || SDk.Like == a)
			{
				return "LIKE";
			}
			else if (SDk.In == a)
			{
				return "IN";
			}
			else if (SDk.NotIn == a)
			{
				return "NOT IN";
			}
			else if (SDk.Is == a)
			{
				return "IS";
			}
			else if (SDk.IsNot == a)
			{
				return "ISNOT";
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Only sys_id is accepted as an explicit ordering column. Any other column, or a lookup
		/// failure, returns false and appends nothing. When there is no ORDER BY, a default
		/// ordering on resource-id columns is appended.
		/// </summary>
		public bool R(Sah a, hhY b)
		{
			hhY sbOrderby = new hhY();
			foreach (SVU order_by_column in a.lo())
			{
				SZB column = null;
				string orderType = "";
				if (order_by_column.R() is SrU)
				{
					SrU orderByColumn = (SrU)order_by_column.R();
					try
					{
						column = tables.O(a.E().ToLower()).F(orderByColumn.X());
					}
					catch (YP)
					{
						return false;
					}

					if ((column == null) || (!lk.Ns(lk.NR(column.hx("other:internalname"), column.U()), "sys_id")))
					{
						return false;
					}

					if (order_by_column.y() == Sin.Descending)
					{
						orderType = "DESC";
					}
				}
				else
				{
					throw haY.E("500", "Functions are not supported in order by .", new object[0]);
				}

				if (sbOrderby.T() > 0)
				{
					sbOrderby.KY("^");
				}

				sbOrderby.KY("ORDERBY").KY(orderType).KY(lk.NR(column.hx("other:internalname"), column.U()));
			}

			if (sbOrderby.T() <= 0)
			{
				AppendDefaultOrderBy(sbOrderby);
			}

			if ((b.T() > 0) && (sbOrderby.T() > 0))
			{
				b.KY("^");
			}
			b.KY(sbOrderby);
			return true;
		}

		public bool J(Sah a)
		{
			if (a is San)
			{
				foreach (SiU groupColumn in a.lu())
				{
					if (!groupByColumns.Contains(((SrU)groupColumn).X()))
					{
						groupByColumns.Add(((SrU)groupColumn).X());
					}
				}
			}
			return true;
		}

		public bool T(Sah a, hhY b)
		{
			if (a is San && ((San)a).C() != null)
			{
				return p((SiU)((San)a).C(), b);
			}
			return false;
		}

		/// <summary>
		/// Encodes a having tree as comma-separated "function^argument^operator^value" entries, for
		/// example "sum^price^&gt;^100". An OR makes the whole clause fail, so T sends no having.
		/// </summary>
		public bool p(SiU a, hhY b)
		{
			if (a is Srh)
			{
				Srh logicalExpression = (Srh)a;
				SVY logicalOperator = logicalExpression.lq();
				if (logicalOperator == SVY.Or)
				{
					return false;
				}
				if (logicalOperator == SVY.And)
				{
					bool isLeftExpressionOk = p(logicalExpression.lo(), b);
					b.KY(",");
					bool isRightExpressionOk = p(logicalExpression.ll(), b);
					return isLeftExpressionOk && isRightExpressionOk;
				}
			}
			else if (a is SrY)
			{
				return true;
			}
			else if (a is SrB)
			{
				SrB comparison = (SrB)a;
				SDk comparisonOperator = comparison.k();
				SiU rightSideComparison = comparison.O();
				if (!(rightSideComparison is Sra))
				{
					return false;
				}
				Sra function = (Sra)rightSideComparison;
				if (function.L().N() != 1)
				{
					return false;
				}
				b.KY(((Siw)function).X()).KY("^");
				SiU funcParam1 = function.L().C(0);
				if (funcParam1 is SaZ)
				{
					b.KY(((SaZ)funcParam1).U()).KY("^");
				}
				else if (funcParam1 is SrU)
				{
					b.KY(((SrU)funcParam1).X()).KY("^");
				}

				b.KY(GetOperatorString(comparisonOperator)).KY("^");

				SiU operand2 = comparison.y();
				if (operand2 is SaZ)
				{
					b.KY(((SaZ)operand2).U());
				}
				else if (operand2 is SrU)
				{
					b.KY(((SrU)operand2).X());
				}
			}
			return true;
		}

		/// <summary>
		/// For each table, orders by sys_id when it is flagged as a resource id; otherwise orders
		/// by every column flagged that way, separated by "^".
		/// </summary>
		private void AppendDefaultOrderBy(hhY a)
		{
			string[] tableNames = lk.w<Qh>(tables);
			foreach (string table in tableNames)
			{
				Qh ds = tables.O(table);
				if (ds.H("sys_id") && lk.Nt(ds.PV("sys_id", "other:isResourceId"), false))
				{
					a.KY("ORDERBY").KY("sys_id");
				}
				else
				{
					foreach (SZB column in ds.O())
					{
						if (lk.Nt(column.hx("other:isResourceId"), false))
						{
							if (a.T() > 0)
							{
								a.KY("^");
							}
							a.KY("ORDERBY").KY(lk.NR(column.hx("other:internalname"), column.U()));
						}
					}
				}
			}
		}

		/// <summary>
		/// Collects the query's own value source and, for a San query, the value source of each
		/// join part. O uses this list to detect an "items" source.
		/// </summary>
		private Sir<Saj> GetValueSources()
		{
			Sir<Saj> list = new Sir<Saj>();
			if (query.oV() != null)
			{
				list.Add(query.oV());
			}
			if (query is San)
			{
				Sir<SVC> joinParts = ((San)query).lq();
				foreach (SVC joinPart in joinParts)
				{
					Saj vs = joinPart.Q();
					if (vs != null)
					{
						list.Add(vs);
					}
				}
			}
			return list;
		}
	}
}
