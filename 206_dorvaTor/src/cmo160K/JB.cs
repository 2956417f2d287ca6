/*
 * Turns a parsed SQL Server statement held on an NJ source into text fragments, one per template
 * key, for filling in query templates. PU lists the keys. ss passes each request to BuildTemplate,
 * which picks the statement part the key needs (select, insert, upsert, update or delete) and
 * returns a string. It returns an empty string when nothing applies or any step throws. Select
 * lists, ORDER BY and GROUP BY are built in a Qxx buffer, while the Criteria keys walk the filter
 * tree recursively through AppendCriteria or AppendTempDBCriteria, which rely on AppendLeftOperand
 * and AppendRightOperand for each side of a comparison.
 */
using cmo160K;
using System;
using System.Web;
using Microsoft.VisualBasic;

namespace cmo160K
{
	/// <summary>
	/// Template values for SQL Server queries
	/// </summary>
	internal class JB : Jy
	{
		/// <summary>
		/// Get template names
		/// </summary>
		/// <returns>template names</returns>
		public override QaL<string> PU()
		{
			// Keys are returned in this order; BuildTemplate also recognises MSQuery and
			// JoinTable, which this list does not return.
			QaL<string> names = new QaL<string>();
			names.Add("Table");
			names.Add("TempSelectTable");
			names.Add("Query");
			names.Add("InsertSelect");
			names.Add("UpsertSelect");
			names.Add("UpdateSelect");
			names.Add("DeleteSelect");
			names.Add("AliasedQuery");
			names.Add("Criteria");
			names.Add("Criteriaq");
			names.Add("CriteriaTempDB");
			names.Add("OrderBy");
			names.Add("OrderByq");
			names.Add("GroupBy");
			names.Add("GroupByq");
			names.Add("Limit");
			names.Add("Offset");
			names.Add("SelectColumns");
			names.Add("ParameterNames");
			names.Add("ParameterValues");
			names.Add("ParameterDataTypes");
			names.Add("IsJoin");
			names.Add("IsSchemaOnly");
			names.Add("NullUpdates");
			names.Add("BulkOperationColumns");
			names.Add("TempTableColumns");
			return names;
		}

		/// <summary>
		/// Get a template
		/// </summary>
		/// <param name="templateName">The name of template</param>
		/// <param name="arg">The DSTransformSource object</param>
		/// <returns>template value</returns>
		public override string ss(string templateName, NJ arg)
		{
			string result;
			// All work is in BuildTemplate, so ss inherits its rule that failures and unknown
			// names yield an empty string rather than an exception.
			result = this.BuildTemplate(templateName, arg);
			return result;
		}

		/// <summary>
		/// Actual function to get template.
		/// </summary>
		/// <param name="templateName">Name of template</param>
		/// <param name="source">DSTransformSource object</param>
		/// <returns>template value</returns>
		private string BuildTemplate(string templateName, NJ source)
		{
			// Any exception thrown while building any template is caught and discarded, after
			// which the method falls to the final empty-string return, the same result as an
			// unknown name or a key whose statement part is absent.
			try
			{
				// Schema rows for the source's columns; both criteria builders search them by
				// ColumnName to find a column's data type.
				QaL<Qtt> columnInfos = source.k;
				// When QF() is non-null, source.U is replaced by a statement built from QF().j and
				// no key is evaluated in this call, so it returns an empty string while the
				// replaced statement stays on source for later calls.
				if (source.U.QF() != null)
				{
					source.U = ER.d(source.U.QF().j);
				}
				else
				{
					if (Qxt.Pf(templateName, "Query"))
					{
						// Query returns the statement text from t() unchanged.
						return source.U.t();
					}
					// The four DML keys each return g() of the nested select part of the matching
					// statement kind; if that part is missing, the name falls through every later
					// check and the result is an empty string.
					if (Qxt.Pf(templateName, "InsertSelect") && source.U.N() != null && source.U.N().y() != null)
					{
						return source.U.N().y().g();
					}
					if (Qxt.Pf(templateName, "UpsertSelect") && source.U.H() != null && source.U.H().y() != null)
					{
						return source.U.H().y().g();
					}
					if (Qxt.Pf(templateName, "UpdateSelect") && source.U.E() != null && source.U.E().C() != null)
					{
						return source.U.E().C().g();
					}
					if (Qxt.Pf(templateName, "DeleteSelect") && source.U.L() != null && source.U.L().a() != null)
					{
						return source.U.L().a().g();
					}
					// Takes bam from the first nested select found, checked in the order insert N,
					// delete L, update E, upsert H; with none of them present the result stays
					// empty.
					if (Qxt.Pf(templateName, "TempSelectTable"))
					{
						string result = "";
						if (source.U.N() != null && source.U.N().y() != null)
						{
							result = source.U.N().y().bam;
						}
						else if (source.U.L() != null && source.U.L().a() != null)
						{
							result = source.U.L().a().bam;
						}
						else if (source.U.E() != null && source.U.E().C() != null)
						{
							result = source.U.E().C().bam;
						}
						else if (source.U.H() != null && source.U.H().y() != null)
						{
							result = source.U.H().y().bam;
						}
						return result;
					}
					if (Qxt.Pf(templateName, "AliasedQuery"))
					{
						return source.U.Qi();
					}
					// Reparses the statement text with ER.y and renders it through Ey.R.Qc; if
					// either step throws, the original text from t() is returned instead.
					if (Qxt.Pf(templateName, "MSQuery"))
					{
						string result = "";
						try
						{
							ER statement = ER.y(source.U.t(), true);
							result = Ey.R.Qc(statement);
						}
						catch (Exception)
						{
							result = source.U.t();
						}
						return result;
					}
					if (Qxt.Pf(templateName, "SelectColumns"))
					{
						// Builds a comma-separated select list with no spaces; added holds every
						// plain name already written, so duplicates are dropped across the whole
						// list, including names reached through nested columns.
						Qxx columns = new Qxx();
						if (source.U != null && source.U.p() != null && source.U.p().R != null)
						{
							Qap added = new Qap();
							using (QaO<Ws> iterator = source.U.p().R.V())
							{
								while (iterator.MoveNext())
								{
									Ws column = iterator.Current;
									// Parent-path columns contribute nothing to the list.
									if (column.u != WF.FCParentPath)
									{
										if (column.u == WF.FCAll)
										{
											Wp complexColumn = (Wp)column;
											// Complex columns accepted by source.j.awa.y are
											// written as a nested name(...) group without
											// consulting added, while other FCAll columns are
											// flattened into their leaf names by AppendColumns.
											if (source.j.awa.y(complexColumn))
											{
												this.AppendComplexColumn(complexColumn, columns);
												continue;
											}
											this.AppendColumns((Wp)column, columns, added);
											continue;
										}
										else
										{
											// Example: plain columns A, B, A produce "A,B",
											// because the second A is already in added.
											if (added.Contains(column.i))
											{
												continue;
											}
											added.Add(column.i);
											if (columns.nO() > 0)
											{
												columns.fA(",");
											}
											columns.fA(column.i);
										}
									}
								}
							}
						}
						// An empty list, for example when there is no select part or only
						// parent-path columns, becomes "*".
						if (columns.nO() == 0)
						{
							columns.fA("*");
						}
						return columns.ToString();
					}
					if (Qxt.Pf(templateName, "Criteria") || Qxt.Pf(templateName, "Criteriaq"))
					{
						// Criteriaq brackets column names; Criteria writes them as they stand.
						bool quoted = Qxt.Pf(templateName, "Criteriaq");
						Qxx criteria = new Qxx();
						if (source.U != null && source.U.p() != null && source.U.p().m != null)
						{
							this.AppendCriteria(source.U.p().m, criteria, source.aul, columnInfos, source.U.p().R, quoted);
						}
						string text = criteria.ToString();
						// AppendCriteria always wraps its output in one outer pair of parentheses;
						// text longer than two characters is cut with Qxt.Dc between positions 1
						// and Length - 1, the span inside that pair, while shorter text such as an
						// empty string is returned as is.
						if (text.Length > 2)
						{
							text = Qxt.Dc(text, 1, text.Length - 1);
						}
						return text;
					}
					if (Qxt.Pf(templateName, "CriteriaTempDB"))
					{
						Qxx criteria = new Qxx();
						if (source.U != null && source.U.p() != null && source.U.p().m != null)
						{
							// Uses the formatting settings from Ey.b.a() and no parameter list, so
							// values are written from the filter itself instead of being
							// substituted from parameters.
							this.AppendTempDBCriteria(source.U.p().m, criteria, Ey.b.a(), source.U.p().R, columnInfos);
						}
						return criteria.ToString();
					}
					if (Qxt.Pf(templateName, "OrderBy") || Qxt.Pf(templateName, "OrderByq"))
					{
						bool quoted = Qxt.Pf(templateName, "OrderByq");
						Qxx orderBy = new Qxx();
						// Example: sorts (Name, 0) and (Age, 1) under OrderByq give "[Name] ASC,
						// [Age] DESC"; with no sort list the result is empty.
						if (source.U.D != null && source.U.D.T != null)
						{
							QaL<WZ> sorts = source.U.D.T;
							int count = 0;
							using (QaO<WZ> iterator = sorts.V())
							{
								while (iterator.MoveNext())
								{
									WZ sort = iterator.Current;
									if (count++ > 0)
									{
										orderBy.fA(", ");
									}
									if (quoted)
									{
										orderBy.fA(this.QuoteIdentifier(sort.l));
									}
									else
									{
										orderBy.fA(sort.l);
									}
									// Only M equal to 0 gives ASC; every other value gives DESC.
									orderBy.fA(" " + ((sort.M == 0) ? "ASC" : "DESC"));
								}
							}
						}
						return orderBy.ToString();
					}
					if (Qxt.Pf(templateName, "GroupBy") || Qxt.Pf(templateName, "GroupByq"))
					{
						bool quoted = Qxt.Pf(templateName, "GroupByq");
						Qxx groupBy = new Qxx();
						// Group entries are joined with ", " from each entry's r and carry no
						// direction.
						if (source.U.D != null && source.U.D.bap != null)
						{
							QaL<Ek> groups = source.U.D.bap;
							int count = 0;
							using (QaO<Ek> iterator = groups.V())
							{
								while (iterator.MoveNext())
								{
									Ek group = iterator.Current;
									if (count++ > 0)
									{
										groupBy.fA(", ");
									}
									if (quoted)
									{
										groupBy.fA(this.QuoteIdentifier(group.r));
									}
									else
									{
										groupBy.fA(group.r);
									}
								}
							}
						}
						return groupBy.ToString();
					}
					if (Qxt.Pf(templateName, "Limit"))
					{
						string result = "";
						// A negative bat is treated as unset and gives an empty string; 0 or more
						// is written as a number, so 0 gives "0".
						if (source.U != null && source.U.p() != null && source.U.p().bat >= 0L)
						{
							result = source.U.p().bat.ToString();
						}
						return result;
					}
					if (Qxt.Pf(templateName, "Offset"))
					{
						string result = "";
						if (source.U != null && source.U.p() != null && source.U.p().bau >= 0L)
						{
							result = source.U.p().bau.ToString();
						}
						return result;
					}
					if (Qxt.Pf(templateName, "ParameterNames"))
					{
						string parameterNames = "";
						// With no parameter list each parameter key returns an empty string.
						if (source.aul == null)
						{
							return parameterNames;
						}
						// Names are joined in list order with a bare comma, for example "a,b".
						for (int i = 0; i < source.aul.u(); i++)
						{
							if (i > 0)
							{
								parameterNames += ",";
							}
							NW parameter = source.aul.V(i);
							parameterNames += parameter.T;
						}
						return parameterNames;
					}
					else if (Qxt.Pf(templateName, "ParameterValues"))
					{
						string parameterValues = "";
						if (source.aul == null)
						{
							return parameterValues;
						}
						int count = source.aul.u();
						string[] values = new string[count];
						for (int j = 0; j < count; j++)
						{
							NW parameter = source.aul.V(j);
							// A parameter whose c is null keeps a null slot in the array, and
							// QVi.d receives the array with its true flag to do the comma joining.
							values[j] = ((parameter.c == null) ? null : parameter.c.ToString());
						}
						parameterValues = QVi.d(",", values, true);
						return parameterValues;
					}
					else if (Qxt.Pf(templateName, "ParameterDataTypes"))
					{
						string parameterDataTypes = "";
						if (source.aul == null)
						{
							return parameterDataTypes;
						}
						for (int k = 0; k < source.aul.u(); k++)
						{
							if (k > 0)
							{
								parameterDataTypes += ",";
							}
							NW parameter = source.aul.V(k);
							// Data types are joined the same way as ParameterNames, from each
							// parameter's v.
							parameterDataTypes += parameter.v;
						}
						return parameterDataTypes;
					}
					else
					{
						if (Qxt.Pf(templateName, "Table"))
						{
							// The first statement part present wins, checked in the order select
							// p, insert N, upsert H, delete L, update E, then QQ; with none
							// present the result is empty.
							if (source != null)
							{
								if (source.U.p() != null)
								{
									return source.U.p().bam;
								}
								if (source.U.N() != null)
								{
									return source.U.N().bam;
								}
								if (source.U.H() != null)
								{
									return source.U.H().bam;
								}
								if (source.U.L() != null)
								{
									return source.U.L().bam;
								}
								if (source.U.E() != null)
								{
									return source.U.E().bam;
								}
								if (source.U.QQ() != null)
								{
									return source.U.QQ().bam;
								}
							}
							return "";
						}
						if (Qxt.Pf(templateName, "IsJoin"))
						{
							if (source != null)
							{
								string result = "false";
								// "true" only when the select part has at least one entry in baq;
								// otherwise "false".
								if (source.U.p() != null && source.U.p().baq != null && source.U.p().baq.u() > 0)
								{
									result = "true";
								}
								return result;
							}
							return "";
						}
						else if (Qxt.Pf(templateName, "JoinTable"))
						{
							if (source != null)
							{
								string joinTable = "false";
								if (source.U.p() != null && source.U.p().baq != null && source.U.p().baq.u() > 0)
								{
									using (QaO<WJ> iterator = source.U.p().baq.V())
									{
										while (iterator.MoveNext())
										{
											WJ join = iterator.Current;
											if (joinTable.Length > 0)
											{
												joinTable += ",";
											}
											joinTable = join.q;
										}
									}
								}
								return joinTable;
							}
							return "";
						}
						else if (Qxt.Pf(templateName, "IsSchemaOnly"))
						{
							// "true" only when source.R equals 2; any other value gives "false".
							if (source.R == 2)
							{
								return "true";
							}
							return "false";
						}
						else if (Qxt.Pf(templateName, "NullUpdates"))
						{
							// Lists, comma-separated, the update columns whose new value is null,
							// so a caller can treat them apart from normal assignments.
							Qxx nullUpdates = new Qxx(200);
							if (source.U.E() != null)
							{
								using (QaO<Ws> iterator = source.U.E().R.V())
								{
									while (iterator.MoveNext())
									{
										Ws column = iterator.Current;
										bool isNull = false;
										// A column counts as null when it has no value or its
										// value equals Ek.j.
										if (column.M == null || column.M.Equals(Ek.j))
										{
											isNull = true;
										}
										else if (column.M.y())
										{
											// When M.y() holds, the value is resolved through the
											// parameter named by M.r; a missing parameter or one
											// whose c is null also counts as null.
											NW parameter = NH.a(source.aul, column.M.r);
											if (parameter == null || parameter.c == null)
											{
												isNull = true;
											}
										}
										if (isNull)
										{
											if (nullUpdates.nO() > 0)
											{
												nullUpdates.fA(",");
											}
											nullUpdates.fA(column.i);
										}
									}
								}
							}
							return nullUpdates.ToString();
						}
						else if (Qxt.Pf(templateName, "BulkOperationColumns"))
						{
							// Takes the column list from the first DML kind whose nested select
							// exists, checked in the order insert, update, upsert, delete. For
							// insert, update and upsert it reads u() of the statement itself; for
							// delete it reads u() of the nested part. Each name is bracket-quoted
							// and joined with bare commas.
							QaL<string> columnNames = null;
							if (source.U.N() != null && source.U.N().y() != null)
							{
								columnNames = source.U.N().u();
							}
							else if (source.U.E() != null && source.U.E().C() != null)
							{
								columnNames = source.U.E().u();
							}
							else if (source.U.H() != null && source.U.H().y() != null)
							{
								columnNames = source.U.H().u();
							}
							else if (source.U.L() != null && source.U.L().a() != null)
							{
								columnNames = source.U.L().a().u();
							}
							// If no DML kind matched, nothing is returned here and the method ends
							// with an empty string.
							if (columnNames != null)
							{
								Qxx columns = new Qxx();
								using (QaO<string> iterator = columnNames.V())
								{
									while (iterator.MoveNext())
									{
										string columnName = iterator.Current;
										if (columns.nO() > 0)
										{
											columns.fA(",");
										}
										columns.fA(this.QuoteIdentifier(columnName));
									}
									return columns.ToString();
								}
							}
						}
						else if (Qxt.Pf(templateName, "TempTableColumns"))
						{
							// Same order and quoting as BulkOperationColumns, but every list comes
							// from u() of the nested select part.
							QaL<string> columnNames = null;
							if (source.U.N() != null && source.U.N().y() != null)
							{
								columnNames = source.U.N().y().u();
							}
							else if (source.U.E() != null && source.U.E().C() != null)
							{
								columnNames = source.U.E().C().u();
							}
							else if (source.U.H() != null && source.U.H().y() != null)
							{
								columnNames = source.U.H().y().u();
							}
							else if (source.U.L() != null && source.U.L().a() != null)
							{
								columnNames = source.U.L().a().u();
							}
							if (columnNames != null)
							{
								Qxx columns = new Qxx();
								using (QaO<string> iterator = columnNames.V())
								{
									while (iterator.MoveNext())
									{
										string columnName = iterator.Current;
										if (columns.nO() > 0)
										{
											columns.fA(",");
										}
										columns.fA(this.QuoteIdentifier(columnName));
									}
									return columns.ToString();
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return "";
		}

		/// <summary>
		/// Wrap a name in brackets, escaping closing brackets.
		/// </summary>
		/// <param name="name">Column name</param>
		/// <returns>bracketed name</returns>
		private string QuoteIdentifier(string name)
		{
			// Closing brackets are doubled so the name stays inside one identifier: "a]b" becomes
			// "[a]]b]", and null becomes "[]".
			return "[" + (name == null ? "" : name.Replace("]", "]]")) + "]";
		}

		/// <summary>
		/// Get joined query
		/// </summary>
		/// <param name="column">Join expression</param>
		/// <param name="columns">Columns</param>
		/// <param name="added">All added columns</param>
		private void AppendColumns(Wp column, Qxx columns, Qap added)
		{
			// Descends depth-first through nested Wp children and appends only leaf names, sharing
			// added with the caller so each name appears once in the whole select list.
			using (QaO<Ws> iterator = column.w().V())
			{
				while (iterator.MoveNext())
				{
					Ws child = iterator.Current;
					if (child is Wp)
					{
						this.AppendColumns((Wp)child, columns, added);
					}
					else if (!added.Contains(child.i))
					{
						added.Add(child.i);
						if (columns.nO() > 0)
						{
							columns.fA(",");
						}
						columns.fA(child.i);
					}
				}
			}
		}

		/// <summary>
		/// Get all columns, including complex type.
		/// </summary>
		/// <param name="column">Complex column</param>
		/// <param name="columns">All columns</param>
		private void AppendComplexColumn(Wp column, Qxx columns)
		{
			// Example: with "Id" already written, a column Addr with leaf children City and Zip
			// appends ",Addr(City,Zip)".
			if (columns.nO() > 0)
			{
				columns.fA(",");
			}
			bool first = true;
			columns.fA(column.i + "(");
			using (QaO<Ws> iterator = column.w().V())
			{
				while (iterator.MoveNext())
				{
					Ws child = iterator.Current;
					if (child is Wp)
					{
						columns.fA(((Wp)child).i + "(");
						this.AppendComplexColumn((Wp)child, columns);
						columns.fA(")");
					}
					else
					{
						// first keeps the comma out of the position just after the opening
						// parenthesis.
						if (!first)
						{
							columns.fA(",");
						}
						else
						{
							first = false;
						}
						columns.fA(child.i);
					}
				}
			}
			columns.fA(")");
		}

		/// <summary>
		/// Append expression into mssql query.
		/// </summary>
		/// <param name="filter">DSFilter object</param>
		/// <param name="query">Where expression</param>
		/// <param name="parameters">List of parameters</param>
		/// <param name="columnInfos">Column schema information</param>
		/// <param name="columns">Selected columns</param>
		/// <param name="quoted">Whether column names are bracketed</param>
		private void AppendCriteria(Wx filter, Qxx query, QaL<NW> parameters, QaL<Qtt> columnInfos, QaL<Ws> columns, bool quoted)
		{
			// A logical node renders as "(" left, then the operator, then right ")", recursing
			// down both branches so nesting in the filter tree maps to nested parentheses.
			if (filter is Wi)
			{
				Wi logical = (Wi)filter;
				query.fA("(");
				this.AppendCriteria(logical.a, query, parameters, columnInfos, columns, quoted);
				query.fA(" ");
				// Operators other than And and Or add nothing between the two sides.
				switch (logical.c)
				{
				case WW.OpAnd:
					query.fA("AND ");
					break;
				case WW.OpOr:
					query.fA("OR ");
					break;
				}
				this.AppendCriteria(logical.d, query, parameters, columnInfos, columns, quoted);
				query.fA(")");
				return;
			}
			WV condition = (WV)filter;
			string columnName = condition.U.r;
			// The filter's column name is replaced by the i of any plain column whose m equals it;
			// there is no break, so when several match the last one wins. The replaced name is
			// used both in the output and in the schema lookup below.
			using (QaO<Ws> iterator = columns.V())
			{
				while (iterator.MoveNext())
				{
					Ws column = iterator.Current;
					if (!(column is Wp) && column.m.Equals(columnName))
					{
						columnName = column.i;
					}
				}
			}
			query.fA("(");
			if (quoted)
			{
				query.fA(this.QuoteIdentifier(columnName));
			}
			else
			{
				query.fA(columnName);
			}
			// The comparison operator is written upper-cased between single spaces.
			query.fA(" ").fA(condition.baz.ToUpper()).fA(" ");
			Ek value = condition.i;
			// Parameter substitution happens only when the right side satisfies y() and a
			// parameter list exists; its value is then typed from the column schema.
			if (condition.i.y() && parameters != null)
			{
				NW parameter = NH.a(parameters, condition.i.r);
				if (parameter != null && parameter.c != null)
				{
					Ei valueType = Ei.String;
					string dataType = "string";
					using (QaO<Qtt> iterator = columnInfos.V())
					{
						while (iterator.MoveNext())
						{
							Qtt columnInfo = iterator.Current;
							// Only the first schema row whose ColumnName matches is used, and its
							// SystemDataType is lower-cased.
							if (columnInfo.GetAttr("ColumnName") != null && QiZ.PA(columnInfo.GetAttr("ColumnName"), columnName))
							{
								dataType = columnInfo.GetAttr("SystemDataType").ToLower();
								break;
							}
						}
					}
					// Any type other than "string", including a column with no schema row left at
					// the default, is handled as a number, so Es.q receives a numeric Ek.
					if (!dataType.Equals("string"))
					{
						valueType = Ei.Number;
					}
					// parameter.c is cast to string, so a non-string value throws, and
					// BuildTemplate then returns an empty string for the whole Criteria key.
					value = new Ek((string)parameter.c, valueType);
				}
			}
			// A parameter that could not be resolved is written as its raw reference text r.
			if (value.y())
			{
				query.fA(value.r);
			}
			else
			{
				query.fA(Es.q(value));
			}
			query.fA(")");
		}

		/// <summary>
		/// Append expression into query. not parameterized.
		/// </summary>
		/// <param name="filter">DSFilter object</param>
		/// <param name="query">Where expression</param>
		/// <param name="settings">Formatting settings</param>
		/// <param name="columns">Selected columns</param>
		/// <param name="columnInfos">Column schema information</param>
		private void AppendTempDBCriteria(Wx filter, Qxx query, HZ settings, QaL<Ws> columns, QaL<Qtt> columnInfos)
		{
			if (filter is Wi)
			{
				Wi logical = (Wi)filter;
				query.fA("(");
				this.AppendTempDBCriteria(logical.a, query, settings, columns, columnInfos);
				query.fA(" ");
				switch (logical.c)
				{
				case WW.OpAnd:
					query.fA("AND ");
					break;
				case WW.OpOr:
					query.fA("OR ");
					break;
				}
				this.AppendTempDBCriteria(logical.d, query, settings, columns, columnInfos);
				query.fA(")");
				return;
			}
			WV condition = (WV)filter;
			string columnName = condition.U.r;
			using (QaO<Ws> iterator = columns.V())
			{
				while (iterator.MoveNext())
				{
					Ws column = iterator.Current;
					if (!(column is Wp) && column.m.Equals(columnName))
					{
						columnName = column.i;
					}
				}
			}
			// Unlike AppendCriteria, this path reads the schema's DataType attribute, lower-cased,
			// and defaults to "string".
			string dataType = "string";
			using (QaO<Qtt> iterator = columnInfos.V())
			{
				while (iterator.MoveNext())
				{
					Qtt columnInfo = iterator.Current;
					if (columnInfo.GetAttr("ColumnName") != null && QiZ.PA(columnInfo.GetAttr("ColumnName"), columnName))
					{
						dataType = columnInfo.GetAttr("DataType").ToLower();
						break;
					}
				}
			}
			query.fA("(");
			this.AppendLeftOperand(condition, query, settings, dataType);
			// With no operator only the left operand is written inside the parentheses.
			if (condition.baz != null && condition.baz.Length > 0)
			{
				query.fA(" ").fA(condition.baz.ToUpper()).fA(" ");
				this.AppendRightOperand(condition, query, condition.i, settings, dataType);
			}
			query.fA(")");
		}

		/// <summary>
		/// Append the left side of an expression into mssql query.
		/// </summary>
		/// <param name="condition">DSFilter object</param>
		/// <param name="query">Where expression</param>
		/// <param name="settings">Formatting settings</param>
		/// <param name="dataType">System type of column</param>
		private void AppendLeftOperand(WV condition, Qxx query, HZ settings, string dataType)
		{
			// The left side is chosen in order: an expression in condition.a, a reference on U
			// rendered with d(settings), a time column compared with a literal wrapped as
			// time(...), and otherwise the formatted value from Es.X.
			if (condition.a != null)
			{
				query.fA(condition.a.u(settings));
			}
			else if (condition.U.y())
			{
				query.fA(condition.U.d(settings));
			}
			else if (Qxt.Pf(dataType, "time") && !condition.i.y() && condition.d == null)
			{
				query.fA("time(" + Es.X(condition.U, settings) + ")");
			}
			else
			{
				query.fA(Es.X(condition.U, settings));
			}
		}

		/// <summary>
		/// Append the right side of an expression into mssql query.
		/// </summary>
		/// <param name="condition">DSFilter object</param>
		/// <param name="query">Where expression</param>
		/// <param name="value">The value of expression</param>
		/// <param name="settings">Formatting settings</param>
		/// <param name="dataType">System type of column</param>
		private void AppendRightOperand(WV condition, Qxx query, Ek value, HZ settings, string dataType)
		{
			// A right-side expression in d takes precedence over the value.
			if (condition.d != null)
			{
				query.fA(condition.d.u(settings));
				return;
			}
			if (value.y())
			{
				query.fA(value.d(settings));
				return;
			}
			// value is the condition's own Ek, so its r is rewritten for formatting and restored
			// at the end; without the restore, a later rendering of the same filter would see the
			// converted text.
			string original = value.r;
			if (Qxt.Pf(dataType, "boolean") || Qxt.Pf(dataType, "bool"))
			{
				// Booleans become the quoted literals 'true' or 'false'; text that QVi.z cannot
				// read falls back to its false default.
				value.r = (QVi.z(value.r, false) ? "'true'" : "'false'");
				query.fA(value.r);
			}
			else if (Qxt.Pf(dataType, "datetime") || Qxt.Pf(dataType, "date") || Qxt.Pf(dataType, "time"))
			{
				// Date and time text is parsed by QVk.j; time values are written as
				// time('yyyy-MM-ddTHH:mm:ss'), while date and datetime use q("") and Es.X. If
				// parsing throws, the restore below is skipped.
				QVk date = QVk.j(value.r);
				if (Qxt.Pf(dataType, "time"))
				{
					value.r = date.q("yyyy-MM-dd'T'HH:mm:ss");
					query.fA("time('" + value.r + "')");
				}
				else
				{
					value.r = date.q("");
					query.fA(Es.X(value, settings));
				}
			}
			else
			{
				query.fA(Es.X(value, settings));
			}
			value.r = original;
		}
	}
}
