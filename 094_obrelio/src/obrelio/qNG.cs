/*
 * Turns Facebook-specific query functions into request fragments built from a parsed SQL query KE.
 * Ru lists the function names, and CC formats a named function by trying FormatFunction first and
 * then the base class. The time functions walk the WHERE tree, in which Pr nodes combine two sides
 * and Pi nodes are single conditions, and take the first matching bound. FBSelect builds a field
 * list with braced sub-fields, FBReportOrderBy builds sort parameters, and FBReportFilter builds a
 * JSON filter array.
 */
using obrelio;
using System;
using System.Linq;

namespace obrelio
{
    class qNG : No
    {



		/// <summary>
		/// Get the list of unsupported functions.
		/// </summary>
		public override qMH<String> Ru()
		{
			// Eight FB names are added to the base list.
			qMH<String> functions = base.Ru();
			functions.Add("FBStartUpdatedTime");
			functions.Add("FBEndUpdatedTime");
			functions.Add("FBStartCreatedTime");
			functions.Add("FBEndCreatedTime");
			functions.Add("FBStartEventTime");
			functions.Add("FBEndEventTime");
			functions.Add("FBSelect");
			functions.Add("FBReportOrderBy");
			qMH<String> result = functions; return result;
		}

		public override string CC(string name, KE query)
		{
			// FormatFunction returns "" both for names it does not handle and for handled names
			// that produced nothing. Example: FBStartUpdatedTime on a query with no WHERE gives
			// "", so base.CC is consulted.
			String value = FormatFunction(name, query);
			// if we didn't find anything, maybe the base class will
			if (value == null || value.Length == 0)
				value = base.CC(name, query);
			return value;
		}

		/// <summary>
		/// The six time functions share one shape: when the query has a WHERE clause (e.A.i().C),
		/// the matching walker fills a buffer; with no WHERE clause they return "".
		/// </summary>
		private String FormatFunction(String name, KE e)
		{
			if (qcF.F(name, "FBStartUpdatedTime"))
			{
				qcA start = new qcA();
				if (e.A != null && e.A.i() != null && e.A.i().C != null)
					StartUpdatedTime(e.A.i().C, start, e.q);
				return start.ToString();
			}
			else if (qcF.F(name, "FBEndUpdatedTime"))
			{
				qcA end = new qcA();
				if (e.A != null && e.A.i() != null && e.A.i().C != null)
					EndUpdatedTime(e.A.i().C, end, e.q);
				return end.ToString();
			}
			else if (qcF.F(name, "FBStartCreatedTime"))
			{
				qcA start = new qcA();
				if (e.A != null && e.A.i() != null && e.A.i().C != null)
					StartCreatedTime(e.A.i().C, start, e.q);
				return start.ToString();
			}
			else if (qcF.F(name, "FBEndCreatedTime"))
			{
				qcA end = new qcA();
				if (e.A != null && e.A.i() != null && e.A.i().C != null)
					EndCreatedTime(e.A.i().C, end, e.q);
				return end.ToString();
			}
			else if (qcF.F(name, "FBStartEventTime"))
			{
				qcA start = new qcA();
				if (e.A != null && e.A.i() != null && e.A.i().C != null)
					StartEventTime(e.A.i().C, start, e.q);
				return start.ToString();
			}
			else if (qcF.F(name, "FBEndEventTime"))
			{
				qcA end = new qcA();
				if (e.A != null && e.A.i() != null && e.A.i().C != null)
					EndEventTime(e.A.i().C, end, e.q);
				return end.ToString();
			}
			else if (qcF.F(name, "FBSelect"))
			{
				// A field list is produced only when mult ends up true. It starts true when the
				// WHERE has a target or searchterms condition, or when the table is adaccounts or
				// applications. It is forced back to false when the select list is exactly "*" and
				// the table is adinsights. Example: SELECT * FROM AdInsights WHERE Target='x'
				// returns "".
				qMH<qAM> columns = e.H;
				qcA select = new qcA();
				bool mult = false;
				if (e.A.i() != null && e.A.i().C != null)
					mult = HasTargetFilter(e.A.i().C);
				if (!mult)
				{
					if ("adaccounts".Equals(e.A.d.bat.ToLower()) || "applications".Equals(e.A.d.bat.ToLower()))
						mult = true;
				}
				if (e.A.i().bas.v() == 1 && e.A.i().bas.W(0).N.Equals("*") && "adinsights".Equals(e.A.d.bat.ToLower()))
					mult = false;
				if (mult && e.A.i() != null && e.A.i().bas != null)
					BuildSelect(select, e.A.i().bas, columns);
				return select.ToString();
			}
			else if (name.Equals("FBReportOrderBy"))
			{
				// More than one ORDER BY column throws. A single column is matched
				// case-insensitively against the columns' "columnname". Output appears only when
				// that column has a non-empty internal name. Example: ORDER BY Spend DESC gives
				// "&sort_by=" followed by qrM.lw of that internal name, then "&sort_dir=desc".
				String orderBy = "";
				if (e.A.i() != null && e.A.i().A != null)
				{
					if (e.A.i().A.v() > 1)
					{
						throw qNs.k("OperationException", "You may only specify at most one column to order a report by.");
					}
					if (e.A.i().A.v() > 0)
					{
						Eq order = e.A.i().A.W(0);
						int ind = 0;
						while (ind < e.H.v())
						{
							qAM column = e.H.W(ind);
							if (column.GetAttr("columnname").ToLower().Equals(order.A.ToLower()))
							{
								String internalcolumnname = column.GetAttr("other:internalcolumnname");
								if (!qrM.lx(internalcolumnname))
								{
									orderBy = "&sort_by=" + qrM.lw(internalcolumnname) + "&sort_dir=" + (order.i == PX.Descending ? "desc" : "asc");
								}
								break;
							}
							ind++;
						}
					}
				}
				return orderBy;
			}
			else if (name.Equals("FBReportFilter"))
			{
				qcA filter = new qcA();
				if (e.A.i() != null && e.A.i().C != null)
					BuildFilter(e.A.i().C, e.H, filter, e.q);
				// The objects written by BuildFilter are already comma-separated, so here they are
				// wrapped in brackets and passed through qrM.lw; an empty filter returns "".
				if (filter.jq() > 0)
				{
					return "&filters=[" + qrM.lw(filter.ToString()) + "]";
				}
				return filter.ToString();
			}
			else
			{
				// Unhandled names return "" so that CC falls back to the base class.
				return "";
			}
		}

		/// <summary>
		/// Build the list of fields to request from the selected columns,
		/// with the sub-fields of each field in braces.
		/// </summary>
		private static void BuildSelect(qcA fields, qMH<Pu> selected, qMH<qAM> columns)
		{
			// Maps each base select name to a qMu of its sub-field names; a key with an empty list
			// is emitted without braces.
			qMi internalcolumns = new qMi();

			// there's only a single star there if it is at all.
			bool star = false;
			foreach (Pu coldef in selected)
			{
				if (coldef.N.Equals("*"))
				{
					star = true;
					break;
				}
			}
			// With "*", every column that has a non-empty select name is included. A name is split
			// at its first "-" only when that is not the first character. Example:
			// "insights-reach" gives key "insights" with sub-field "reach", while "-x" stays
			// whole.
			if (star)
			{
				// search the columns for any that have generated column names.
				// Since they have an interesting name and can't be referenced normally, grab all of them.
				foreach (qAM column in columns)
				{
					if (!qrM.lx(column.GetAttr("other:selectname")) && !internalcolumns.Contains(column.GetAttr("other:selectname")))
					{
						String columnname = column.GetAttr("other:selectname");
						String functionitem = "";
						if (columnname.IndexOf("-") > 0)
						{
							functionitem = columnname.Substring(columnname.IndexOf("-") + 1);
							columnname = columnname.Substring(0, columnname.IndexOf("-"));
						}
						qMu functionitems = null;
						if (internalcolumns.ContainsKey(columnname))
						{
							functionitems = (qMu)internalcolumns.c(columnname);
							if (functionitem.Length > 0)
							{
								functionitems.Add(functionitem);
							}
						}
						else
						{
							functionitems = new qMu();
							if (functionitem.Length > 0)
							{
								functionitems.Add(functionitem);
							}
							internalcolumns.i(columnname, functionitems);
						}
					}
				}
			}
			else
			{
				// Without "*", plain column references and the Pu arguments of function calls are
				// collected. Each one is matched case-insensitively against ColumnName, and the
				// break keeps only the first matching column.
				qMu selectedtokens = new qMu();
				foreach (Pu coldef in selected)
				{
					if (coldef.A == Pc.Column)
					{
						selectedtokens.Add(coldef);
					}
					if (coldef.A == Pc.Function)
					{
						PK func = (PK)coldef;
						for (int ind = 0; ind < func.f.k(); ind++)
						{
							if (func.f.J(ind) is Pu)
							{
								selectedtokens.Add(func.f.J(ind));
							}
						}
					}
				}

				for (int ind = 0; ind < selectedtokens.k(); ind++)
				{
					Pu coldef = (Pu)selectedtokens.J(ind);
					foreach (qAM column in columns)
					{
						if (column.GetAttr("ColumnName").ToLower().Equals(coldef.N.ToLower()))
						{
							if (!qrM.lx(column.GetAttr("other:selectname")) && !internalcolumns.Contains(column.GetAttr("other:selectname")))
							{
								String columnname = column.GetAttr("other:selectname");
								String functionitem = "";
								if (columnname.IndexOf("-") > 0)
								{
									functionitem = columnname.Substring(columnname.IndexOf("-") + 1);
									columnname = columnname.Substring(0, columnname.IndexOf("-"));
								}
								qMu functionitems = null;
								if (internalcolumns.ContainsKey(columnname))
								{
									functionitems = (qMu)internalcolumns.c(columnname);
								}
								else
								{
									functionitems = new qMu();
									internalcolumns.i(columnname, functionitems);
								}
								// Here the sub-field is added after the key is created, so a
								// second selected sub-field of the same base name ends up in the
								// same braces.
								if (!qrM.lx(functionitem))
								{
									functionitems.Add(functionitem);
								}
							}
							break;
						}
					}
				}
			}

			// Keys are joined with ", " and sub-fields with ",". Example: key "id" with no subs
			// and key "insights" with subs impressions and reach give "id,
			// insights{impressions,reach}".
			qML keys = internalcolumns.W();
			while (keys.jS())
			{
				string colname = (string)keys.je();
				qMu functions = (qMu)internalcolumns.c(colname);

				for (int j = 0; j < functions.k(); j++)
				{
					if (j == 0)
					{
						colname += "{";
					}
					else
					{
						colname += ",";
					}
					colname += functions.J(j);
				}
				if (functions.k() > 0)
				{
					colname += "}";
				}

				if (fields.jq() > 0)
				{
					fields.fl(", ");
				}
				fields.fl(colname);
			}
		}

		/// <summary>See if there is more than one token </summary>
		private static bool HasTargetFilter(PL where)
		{
			// Recurses left then right through Pr nodes and stops at the first hit. A leaf counts
			// when its left operand is target or searchterms (case-insensitive), and every non-Pr
			// node is cast to Pi.
			bool mult = false;

			if (where is Pr)
			{
				Pr binary = (Pr)where;
				mult = HasTargetFilter(binary.A);
				if (!mult)
				{
					mult = HasTargetFilter(binary.u);
				}
			}
			else
			{
				Pi condition = (Pi)where;
				if ("target".Equals(condition.q.O.ToLower()))
				{
					mult = true;
				}
				else if ("searchterms".Equals(condition.q.O.ToLower()))
				{
					mult = true;
				}
			}

			return mult;
		}

		private static void StartUpdatedTime(PL where, qcA result, qMH<KZ> parameters)
		{
			// The empty-buffer guard means only the first lower bound found, scanning left before
			// right, is written. For a parameter operand, the bound value comes from the supplied
			// parameters when it resolves. Example: UpdatedTime >= @s with @s = 1500 gives "1500".
			if (result.jq() == 0)
			{
				if (where is Pr)
				{
					Pr binary = (Pr)where;
					StartUpdatedTime(binary.A, result, parameters);
					StartUpdatedTime(binary.u, result, parameters);
				}
				else
				{
					Pi condition = (Pi)where;
					if (qtP.Z(condition.q.O, "updatedtime"))
					{
						if (condition.X.Equals(">") || condition.X.Equals(">="))
						{
							EA epochp = condition.bbh;
							if (condition.bbh.a() && parameters != null)
							{
								KZ ps = KY.N(parameters, condition.bbh.O);
								if (ps != null && ps.N != null)
								{
									epochp = new EA(ps.N.ToString(), Er.Value);
								}
							}
							result.fl(epochp.O);
						}
					}
				}
			}
		}

		/// <summary>
		/// The guard is checked at Pr nodes and again at leaves rather than once at entry, which
		/// has the same effect: only the first "&lt;" or "&lt;=" bound on updatedtime is written.
		/// </summary>
		private static void EndUpdatedTime(PL where, qcA result, qMH<KZ> parameters)
		{
			if (where is Pr)
			{
				if (result.jq() == 0)
				{
					Pr binary = (Pr)where;
					EndUpdatedTime(binary.A, result, parameters);
					EndUpdatedTime(binary.u, result, parameters);
				}
			}
			else
			{
				Pi condition = (Pi)where;
				if (qtP.Z(condition.q.O, "updatedtime"))
				{
					if (result.jq() == 0 && (condition.X.Equals("<") || condition.X.Equals("<=")))
					{
						EA epochp = condition.bbh;
						if (condition.bbh.a() && parameters != null)
						{
							KZ ps = KY.N(parameters, condition.bbh.O);
							if (ps != null && ps.N != null)
							{
								epochp = new EA(ps.N.ToString(), Er.Value);
							}
						}
						result.fl(epochp.O);
					}
				}
			}
		}

		/// <summary>
		/// Same first-match rule as StartUpdatedTime, but for "&gt;" or "&gt;=" on createdtime.
		/// </summary>
		private static void StartCreatedTime(PL where, qcA result, qMH<KZ> parameters)
		{
			if (result.jq() == 0)
			{
				if (where is Pr)
				{
					Pr binary = (Pr)where;
					StartCreatedTime(binary.A, result, parameters);
					StartCreatedTime(binary.u, result, parameters);
				}
				else
				{
					Pi condition = (Pi)where;
					if (qtP.Z(condition.q.O, "createdtime"))
					{
						if (condition.X.Equals(">") || condition.X.Equals(">="))
						{
							EA epochp = condition.bbh;
							if (condition.bbh.a() && parameters != null)
							{
								KZ ps = KY.N(parameters, condition.bbh.O);
								if (ps != null && ps.N != null)
								{
									epochp = new EA(ps.N.ToString(), Er.Value);
								}
							}
							result.fl(epochp.O);
						}
					}
				}
			}
		}

		/// <summary>
		/// Takes the first "&lt;" or "&lt;=" bound on createdtime.
		/// </summary>
		private static void EndCreatedTime(PL where, qcA result, qMH<KZ> parameters)
		{
			if (result.jq() == 0)
			{
				if (where is Pr)
				{
					Pr binary = (Pr)where;
					EndCreatedTime(binary.A, result, parameters);
					EndCreatedTime(binary.u, result, parameters);
				}
				else
				{
					Pi condition = (Pi)where;
					if (qtP.Z(condition.q.O, "createdtime"))
					{
						if (condition.X.Equals("<") || condition.X.Equals("<="))
						{
							EA epochp = condition.bbh;
							if (condition.bbh.a() && parameters != null)
							{
								KZ ps = KY.N(parameters, condition.bbh.O);
								if (ps != null && ps.N != null)
								{
									epochp = new EA(ps.N.ToString(), Er.Value);
								}
							}
							result.fl(epochp.O);
						}
					}
				}
			}
		}

		private static void StartEventTime(PL where, qcA result, qMH<KZ> parameters)
		{
			if (result.jq() == 0)
			{
				if (where is Pr)
				{
					Pr binary = (Pr)where;
					StartEventTime(binary.A, result, parameters);
					StartEventTime(binary.u, result, parameters);
				}
				else
				{
					Pi condition = (Pi)where;
					// No operator test is made here: the first condition on starttime supplies the
					// value, whatever its comparison.
					if (qtP.Z(condition.q.O, "starttime"))
					{
						EA epochp = condition.bbh;
						if (condition.bbh.a() && parameters != null)
						{
							KZ ps = KY.N(parameters, condition.bbh.O);
							if (ps != null && ps.N != null)
							{
								epochp = new EA(ps.N.ToString(), Er.Value);
							}
						}
						result.fl(epochp.O);
					}
				}
			}
		}

		private static void EndEventTime(PL where, qcA result, qMH<KZ> parameters)
		{
			if (result.jq() == 0)
			{
				if (where is Pr)
				{
					Pr binary = (Pr)where;
					EndEventTime(binary.A, result, parameters);
					EndEventTime(binary.u, result, parameters);
				}
				else
				{
					Pi condition = (Pi)where;
					// Likewise, the first condition on endtime supplies the value with any
					// operator.
					if (qtP.Z(condition.q.O, "endtime"))
					{
						EA epochp = condition.bbh;
						if (condition.bbh.a() && parameters != null)
						{
							KZ ps = KY.N(parameters, condition.bbh.O);
							if (ps != null && ps.N != null)
							{
								epochp = new EA(ps.N.ToString(), Er.Value);
							}
						}
						result.fl(epochp.O);
					}
				}
			}
		}

		/// <summary>
		/// Walk through the where clause of the sql query looking for binary operations
		/// and extract them into a list of filter json objects.
		/// </summary>
		private static void BuildFilter(PL where, qMH<qAM> columns, qcA filters, qMH<KZ> parameters)
		{
			// OR is rejected anywhere in the tree; every other binary node is treated as AND, and
			// each of its sides may add one filter object.
			if (where is Pr)
			{
				Pr binary = (Pr)where;
				if (binary.c == PY.Or)
					throw new qWM("500", "The OR operator is not supported by Facebook.");

				BuildFilter(binary.A, columns, filters, parameters);
				BuildFilter(binary.u, columns, filters, parameters);
			}
			else
			{
				Pi condition = (Pi)where;
				EA left = condition.q;
				EA value = condition.bbh;
				String theop = condition.X.ToLower();
				bool isList = false;
				String filterstring = "";

				String field = "";
				// The operator was lowercased first, so "LIKE" and "Not In" are accepted. "<>",
				// "not in" and "not like" are renamed, and anything outside the listed set throws.
				if (theop.Equals("<>"))
				{
					theop = "!=";
				}
				else if (theop.Equals("not in"))
				{
					theop = "not_in";
				}
				else if (theop.Equals("not like"))
				{
					theop = "not_like";
				}
				else if (!(theop.Equals("=") || theop.Equals("!=") || theop.Equals("<") || theop.Equals("<=") || theop.Equals(">") || theop.Equals(">=") || theop.Equals("in") || theop.Equals("like")))
				{
					throw new qWM("500", "The operator [" + condition.X + "] is not supported.");
				}

				if (condition.C != null || condition.D != null)
					throw new qWM("500", "Functions are not currently supported in the filter.");

				// At least one side must be a column and the two sides cannot both be parameters.
				// A parameter side is resolved to its value, and the other side becomes the field
				// name.
				if (left.r != Er.Column && value.r != Er.Column)
					throw new qWM("500", "At least one column must be specified in the filter.");
				if (left.a() && value.a())
					throw new qWM("500", "Cannot compare two parameters in the filter.");

				if (left.a())
				{ // if left is a parameter
					filterstring = KY.N(parameters, left.O).N.ToString();
					field = value.O;
				}
				else if (value.a())
				{ // if right is a parameter
					filterstring = KY.N(parameters, value.O).N.ToString();
					field = left.O;
				}
				else if (left.r == Er.Column)
				{ // if left is column
					field = left.O;
					// For IN and NOT IN, each item is resolved if it is a parameter, passed
					// through qrM.lj and joined as "[a,b]". isList makes this text go out as-is
					// later instead of passing through qrM.lj again. An empty list leaves "".
					if (value is EM && (theop.Equals("in") || theop.Equals("not_in")))
					{ // if it's a where in or not in put it into a valid form of a bracketed string
						isList = true;
						EM list = (EM)value;
						for (int i = 0; i < list.D(); i++)
						{
							EA t = list.s(i);
							String item = "";
							if (t.a())
							{
								item = KY.N(parameters, t.O).N.ToString();
							}
							else
							{
								item = t.O;
							}

							if (filterstring.Equals(""))
							{
								filterstring = filterstring + "[";
							}
							else
							{
								filterstring = filterstring + ",";
							}
							filterstring = filterstring + qrM.lj(item);
						}
						if (!filterstring.Equals(""))
						{
							filterstring = filterstring + "]";
						}

					}
					else
					{
						filterstring = value.O;
					}
				}
				else
				{ // if right is column put it into the proper column name
					// When only the right side is a column, the sides are swapped so the column
					// becomes the field and the left literal becomes the value.
					field = value.O;
					filterstring = left.O;
				}

				// The field is replaced by the matching column's select name. A condition whose
				// column is not found, or has an empty select name, adds no filter object.
				String lowerField = field.ToLower();
				bool found = false;
				foreach (qAM column in columns)
				{
					if (column.GetAttr("columnname").ToLower().Equals(lowerField))
					{
						found = !qrM.lx(column.GetAttr("other:selectname"));
						field = column.GetAttr("other:selectname");
						break;
					}
				}
				if (found)
				{
					// One leading and one trailing "%" are stripped, and the operator becomes
					// not_contains. Example: "%abc%" becomes "abc".
					if (theop.Equals("not_like"))
					{
						if (filterstring.IndexOf('%') == 0)
						{
							filterstring = qcF.s(filterstring, 1, filterstring.Length);
						}
						if (!(filterstring.Length <= 0) && filterstring.LastIndexOf('%') == (filterstring.Length - 1))
						{
							filterstring = qcF.s(filterstring, 0, filterstring.Length - 1);
						}

						theop = "not_contains";

					}
					else if (theop.Equals("like"))
					{
						// "%abc" becomes ends_with "abc", "abc%" becomes starts_with "abc", and
						// "%abc%" becomes contains "abc". A lone "%" becomes contains "". A value
						// with no "%" at either end stays unchanged with contains.
						if ((filterstring.IndexOf('%') == 0) && (filterstring.LastIndexOf('%') != (filterstring.Length - 1)))
						{
							filterstring = qcF.s(filterstring, 1, filterstring.Length);
							theop = "ends_with";
						}
						else if ((filterstring.IndexOf('%') != 0) && (filterstring.LastIndexOf('%') == (filterstring.Length - 1)))
						{
							filterstring = qcF.s(filterstring, 0, filterstring.Length - 1);
							theop = "starts_with";
						}
						else if ((filterstring.IndexOf('%') == 0) && (filterstring.LastIndexOf('%') == (filterstring.Length - 1)))
						{
							filterstring = qcF.s(filterstring, 1, filterstring.Length);
							if ((filterstring.Length > 0) && (filterstring.LastIndexOf('%') == (filterstring.Length - 1)))
							{
								filterstring = qcF.s(filterstring, 0, filterstring.Length - 1);
							}
							theop = "contains";
						}
						else
						{
							if (filterstring.IndexOf('%') == 0)
							{
								filterstring = qcF.s(filterstring, 1, filterstring.Length);
							}
							if ((filterstring.Length > 0) && (filterstring.LastIndexOf('%') == (filterstring.Length - 1)))
							{
								filterstring = qcF.s(filterstring, 0, filterstring.Length - 1);
							}
							theop = "contains";
						}

					}

					// Each object takes the form {"field": …, "type": …, "value": …}, with the
					// field, type and non-list value passed through qrM.lj, and a comma is placed
					// before every object after the first.
					if (filters.jq() > 0)
					{
						filters.fl(",");
					}
					filters.fl("{");
					filters.fl("\"field\": ");
					filters.fl(qrM.lj(field));
					filters.fl(", \"type\": ");
					filters.fl(qrM.lj(theop));
					filters.fl(", \"value\": ");

					if (isList)
					{
						filters.fl(filterstring);
					}
					else
					{
						filters.fl(qrM.lj(filterstring));
					}
					filters.fl("}");
				}
			}
		}
	}
}
