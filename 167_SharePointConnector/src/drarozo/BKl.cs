/*
 * Translates a parsed SQL query into SharePoint CAML and a select-column list. d is the entry
 * point: for the CAMLQuery key it builds a <Query> from a <Where> produced by J and an <OrderBy>
 * built from the sort items; for the SPSelectColumns key it builds a comma-separated list of
 * internal column names. J walks the WHERE tree recursively, mapping each column-value comparison
 * through GetCamlOperator, FormatValue and BuildCondition, and returns null for anything it cannot
 * express. Columns resolve through the yK column list: a missing column raises an exception in J
 * but is skipped in sorting and selection.
 */
using System;
using System.Data.SqlClient;
using Utilities;
using CoreLibrary.Text.BE;

namespace drarozo
{
	class BKl : Nl
	{
		public string d(string key, GKu query, yK columns, string edition, bool useDefaultWhere, bool useDefaultOrder, bool skipAllColumns)
		{
			if(BBN.B(key, CamlQueryKey))
			{
				string result = "";
				string where = "";
				string orderBy = "";

				string condition = null;
				if(query != null)
				{
					if( query.aO() != null)
					{
						// A WHERE clause that J cannot translate leaves where empty. DefaultWhere
						// is used only when the query has no WHERE clause at all.
						condition = J(query, query.aO(), columns, edition);
					}
					else if(useDefaultWhere)
					{
						condition = DefaultWhere;
					}
				}
				if(!lT.ks(condition))
				{
					where = lT.sx("<Where>{0}</Where>", condition.ToString());
				}
				if(query != null && query.CY() != null)
				{
					GIf<GKv> sortItems = query.CY();
					GIl<GKv> sortEnumerator = sortItems.h();
					try
					{
						while(sortEnumerator.MoveNext())
						{
							GKv sortItem = sortEnumerator.Current;
							if(sortItem.s() is GEv)
							{
								string columnName = ((GEv)sortItem.s()).T();
								GZw column = columns.s(columnName);
								if(column != null)
								{
									columnName = column.br("internalcolumnname");
									// Each resolved sort item adds one FieldRef by internal name.
									// For example, ORDER BY Title DESC gives <FieldRef
									// Name='Title' Ascending='False'/> when Title's internal name
									// is Title.
									orderBy += lT.sx("<FieldRef Name='{0}' Ascending='{1}'/>", columnName, sortItem.g() == Gz.Ascending ? "True" : "False");
								}
							}
						}
					}
					finally
					{
						if(sortEnumerator != null)
						{
							((IDisposable)sortEnumerator).Dispose();
						}
					}
					if(!lT.ks(orderBy))
					{
						orderBy = "<OrderBy>" + orderBy + "</OrderBy>";
					}
					else if(useDefaultOrder || useDefaultWhere)
					{
						orderBy = DefaultOrderBy;
					}
					else
					{
						orderBy = "";
					}
				}

				// Returns an empty string when neither part was produced.
				if(where.Length > 0 || orderBy.Length > 0)
				{
					result = "<Query>" + where + orderBy + "</Query>";
				}
				return result;
			}
			else if(BBN.B(key, SelectColumnsKey))
			{
				BBZ builder = new BBZ();
				if(query != null && query.av() != null)
				{
                    GIf<GIM> selectItems = query.av();

                    // Only the first select item is checked for *. In that case every column in
                    // the list is emitted, unless skipAllColumns is set, which yields an empty
                    // list.
                    if(selectItems.K(0).Equals("*"))
                    {
	                    if(!skipAllColumns)
	                    {
		                    int count = columns.x();
		                    for(int index = 0; index < count; index++)
		                    {
			                    GZw column = columns.D(index);
			                    if(builder.s() > 0)
			                    {
				                    builder.jE(",");
			                    }
			                    builder.jE(B(column));
		                    }
	                    }
                    }
                    else
                    {
	                    GIl<GIM> selectEnumerator = selectItems.h();
	                    try
	                    {
		                    while(selectEnumerator.MoveNext())
		                    {
			                    GIM selectItem = selectEnumerator.Current;
			                    string columnName = selectItem.T();
			                    // As in the sort path, select items whose column cannot be
			                    // resolved are dropped.
			                    GZw column = columns.s(columnName);
			                    if(column == null)
			                    {
				                    continue;
			                    }
			                    if(builder.s() > 0)
			                    {
				                    builder.jE(",");
			                    }
			                    builder.jE(B(column));
		                    }
	                    }
	                    finally
	                    {
		                    if(selectEnumerator != null)
		                    {
			                    ((IDisposable)selectEnumerator).Dispose();
		                    }
	                    }
                    }
				}
				return builder.ToString();
			}
			else
			{
				return "";
			}
		}
		/// <summary>
		/// Returns the CAML element name for the comparison's operator. Like is mapped by its
		/// literal: '%abc%' gives Contains and 'abc%' gives BeginsWith. '%abc', a pattern with no
		/// %, or a missing literal leaves null, so J drops the comparison. Unlisted kinds give
		/// BeginsWith only when K() passes the BEGINSWITH check, and an empty string otherwise.
		/// </summary>
		private static string GetCamlOperator(GIw comparison)
		{
            Gur literal;
			string op = null;
            string text;
			GqG kind = comparison.Q();
			switch(kind)
			{
				case GqG.Eq:
                    op = "Eq";
	                break;
				case GqG.Geq:
                    op = "Geq";
	                break;
				case GqG.Neq:
                    op = "Neq";
	                break;
				case GqG.Leq:
                    op = "Leq";
	                break;
				case GqG.Ls:
                    op = "Lt";
	                break;
				case GqG.Gt:
                    op = "Gt";
	                break;
				case GqG.IsNull:
                    op = "IsNull";
	                break;
				case GqG.IsNotNull:
                    op = "IsNotNull";
	                break;
				case GqG.Contains:
                    op = "Contains";
	                break;
				case GqG.In:
                    op = "In";
	                break;
				case GqG.Like:
                    literal = GetLiteral(comparison);
                    if(literal != null)
                    {
                        text = literal.D("");
                        if(text.StartsWith("%") && text.EndsWith("%"))
                        {
                            op = "Contains";
                        }
                        else if(text.EndsWith("%"))
                        {
                            op = "BeginsWith";
                        }
                    }
                    break;
				default:
                    text = comparison.K();
                    if(!lT.ks(text) && BBN.B(text, "BEGINSWITH"))
                    {
                        op = "BeginsWith";
                    }
                    else
                    {
                        op = "";
                    }
	                break;
			}
			return op;
		}
        /// <summary>
        /// True when one side is a GEv column and the other side is a Guq constant or a GEh list.
        /// Column-to-column and other shapes are not translated.
        /// </summary>
        private static bool IsColumnValueComparison(GIw comparison)
        {
            if((comparison.x() is GEv && (comparison.N() is Guq || comparison.N() is GEh)))
            {
                return true;
            }
            else if((comparison.x() is Guq || comparison.x() is GEh) && (comparison.N() is GEv))
            {
                return true;
            }
            return false;
        }
        private static GEv GetColumn(GIw comparison)
        {
            if(comparison.x() is GEv)
            {
                return (GEv)comparison.x();
            }
            else if(comparison.N() is GEv)
            {
                return (GEv)comparison.N();
            }
            return null;
        }
        /// <summary>
        /// Checks the N side first, the reverse of GetColumn.
        /// </summary>
        private static GIv GetValueExpression(GIw comparison)
        {
            if(comparison.N() is Guq || comparison.N() is GEh)
            {
                return comparison.N();
            }
            else if(comparison.x() is Guq || comparison.x() is GEh)
            {
                return comparison.x();
            }
            return null;
        }
        private static Gur GetLiteral(GIw comparison)
        {
            Guq constant = (Guq)GetValueExpression(comparison);
            Gur literal = (constant == null) ? null : constant.CP();
            return literal;
        }
        /// <summary>
        /// Returns null if any list item is not a Guq, so an IN list with even one non-constant
        /// item is not translated at all.
        /// </summary>
        private static Gur[] GetLiterals(GIw comparison)
        {
	        GEh list = (GEh)GetValueExpression(comparison);
	        if(list != null)
	        {
		        GIv[] items = list.T();
		        Gur[] literals = new Gur[items.Length];
		        for(int index = 0; index < items.Length; index++)
		        {
			        if(items[index] is Guq)
			        {
				        literals[index] = ((Guq)items[index]).CP();
			        }
			        else
			        {
				        return null;
			        }
		        }
		        return literals;
	        }
	        else
	        {
		        return null;
	        }
        }
		/// <summary>
		/// Like values lose every %, so 'abc%' is sent as abc. dataType is compared in lower case,
		/// as J produces it; the "Calculated" fallback therefore matches neither branch and is
		/// formatted by lT.kN.
		/// </summary>
		private static string FormatValue(GqG kind, string dataType, string value)
		{
			if(kind == GqG.Like)
			{
				value = StripWildcards(value);
			}

			string formatted;
			if(dataType.Equals("datetime"))
			{   
				formatted = "yyyy-MM-dd'T'HH:mm:ssZ";
				fT date = fT.D(value, false, true);
				formatted = date.ta(formatted);
			}
			else if(dataType.Equals("boolean"))
			{
				// Booleans become 1 or 0 according to BZJ.N.
				formatted = BZJ.N(value) ? "1" : "0";
			}
			else
			{
				formatted = lT.kN(value);
			}
			return formatted;
		}
		private static string StripWildcards(string value)
		{
			return value==null ? null : value.Replace("%", "");
		}
		private static string BuildCondition(string columnName, string dataType, string op, Gpf<string> values, string edition)
		{
			BBZ builder;
			int index;
			string valueElement;
			string condition;
			if(op.Equals("IsNull") || op.Equals("IsNotNull"))
			{
				condition = lT.sx("<{0}><FieldRef Name='{1}'/></{0}>", op, columnName);
			}
			else if(op.Equals("In"))
			{
				builder = new BBZ();
				// On the two online editions the Eq elements are nested pairwise. For values a, b
				// and c: after b the text is <Or><Eq a/><Eq b/></Or>, and after c it is
				// <Or><Or>…</Or><Eq c/></Or>, because each Or takes exactly two children. An empty
				// value list yields an empty string.
				if(SupportsInOperator(edition))
				{
					builder.jE(lT.sx("<{0}><FieldRef Name='{1}'/><Values>", op, columnName));
					for(index = 0; index < values.an(); index++)
					{
						builder.jE(lT.sx("<Value Type='{0}'>{1}</Value>", dataType, values.Yu(index)));
					}
					builder.jE(lT.sx("</Values></{0}>", op));
				}
				else
				{
					for(index = 0; index < values.an(); index++)
					{
						builder.jE(lT.sx("<Eq><FieldRef Name='{0}'/>", columnName));
						builder.jE(lT.sx("<Value Type='{0}'>{1}</Value></Eq>", dataType, values.Yu(index)));
						if(index > 0)
						{
							builder.Yf(0, "<Or>");
							builder.jE("</Or>");
						}
					}
				}
				condition = builder.ToString();
			}
			else
			{
				valueElement = "";
				// Single-value operators use only the first formatted value. Datetime values also
				// carry the time-value and storage-time-zone attributes.
				if(dataType.Equals("datetime"))
				{
					valueElement = lT.sx("<Value IncludeTimeValue='TRUE' StorageTZ='TRUE' Type='{0}'>{1}</Value>", dataType, values.Yu(0));
				}
				else
				{
					valueElement = lT.sx("<Value Type='{0}'>{1}</Value>", dataType, values.Yu(0));
				}
				// User, lookup and taxonomy id columns compare by id, hence LookupId='TRUE' on the
				// FieldRef.
				if(dataType.Equals("user_id") || dataType.Equals("lookup_id") || dataType.Equals("taxonomyfieldtype_id"))
				{
					condition = lT.sx("<{0}><FieldRef Name='{1}' LookupId='TRUE'/>{2}</{0}>", op, columnName, valueElement);
				}
				else
				{
					condition = lT.sx("<{0}><FieldRef Name='{1}'/>{2}</{0}>", op, columnName, valueElement);
				}
			}

			return condition;
		}
		/// <summary>
		/// A null edition, or any edition other than sharepointonline and online, counts as
		/// supporting In. Those two editions get the Or chain in BuildCondition.
		/// </summary>
		private static bool SupportsInOperator(string edition)
		{
			if(edition == null || !edition.Equals("sharepointonline") && !edition.Equals("online"))
			{
				return true;
			}

			return false;
		}
        /// <summary>
        /// Recursively translates a WHERE expression into CAML and returns null for any part it
        /// cannot express. Only comparisons and GIu nodes are handled; every other expression type,
        /// such as GIy, gives null.
        /// </summary>
        public static string J(GqZ statement, GIv expression, yK columns, string edition)
        {
            if(expression is GIw)
            {
                GIw comparison = (GIw)expression;
                if(!IsColumnValueComparison(comparison))
                {
                    return null;
                }
                else
                {
                    GEv column = GetColumn(comparison);
                    // The column reference is resolved against the statement. When it resolves to
                    // a GEv, that name is used; otherwise the reference's own name is kept.
                    GIM resolved = statement.D(column.A(), column.T());
                    string columnName;
                    if(resolved is GEv)
                    {
                        columnName = resolved.T();
                    }
                    else
                    {
                        columnName = column.T();
                    }
                    // Columns named in the UnfilterableColumns setting are never translated.
                    string[] excludedColumns = BEE.T.A(ATB.UnfilterableColumns, new string[0]);
                    for(int index = 0; index < excludedColumns.Length; index++)
                    {
                        if(lT.DW(columnName, excludedColumns[index]))
                        {
                            return null;
                        }
                    }
                    string sourceType = "";
                    // A column absent from the list raises an exception instead of returning null,
                    // unlike the other untranslatable cases.
                    if(columns != null && columns.L(columnName, columnName) != -1)
                    {
                        GZw columnInfo = columns.s(columnName);
                        columnName = lT.Du(columnInfo.br("internalcolumnname"), columnName);
                        sourceType = columnInfo.br("other:datasourcedatatype");
                    }
                    else
                    {
                        throw BOp.o("SharePointException", "The {0} column is not found.", columnName);
                    }
                    // A missing source type defaults to text. Other types are lower-cased so that
                    // FormatValue and BuildCondition can compare them.
                    string dataType = lT.ks(sourceType) ? "text" : sourceType.ToLower();
                    if(dataType.StartsWith("calculated"))
                    {
	                    // Calculated columns carry their result type in parentheses, for example
	                    // "calculated(number)" becomes "number". This extraction happens before
	                    // FormatValue, so the values are formatted as the result type.
	                    if(dataType.Contains("(") && dataType.EndsWith(")"))
	                    {
		                    dataType = BBN.L(dataType, dataType.IndexOf("(") + 1, dataType.IndexOf(")"));
	                    }
	                    else
	                    {
		                    dataType = "Calculated";
	                    }
                    }
                    GqG kind = comparison.Q();
                    Gpf<string> values = new Gpf<string>();
                    if(kind == GqG.In)
                    {
	                    Gur[] literals = GetLiterals(comparison);
	                    if(literals == null)
	                    {
		                    return null;
	                    }
	                    for(int index = 0; index < literals.Length; index++)
	                    {
		                    // Values are rendered with the invariant culture, so numbers and dates
		                    // do not depend on the machine's locale.
		                    values.Add(FormatValue(kind, dataType, literals[index].D("", System.Globalization.CultureInfo.InvariantCulture)));
	                    }
                    }
                    else
                    {
	                    Gur literal = GetLiteral(comparison);
	                    if(literal == null)
	                    {
		                    return null;
	                    }
	                    // A literal of kind GuI.Null adds no value; the IsNull and IsNotNull forms
	                    // in BuildCondition read none.
	                    if(literal.Q() != GuI.Null)
	                    {
		                    values.Add(FormatValue(kind, dataType, literal.D("", System.Globalization.CultureInfo.InvariantCulture)));
	                    }
                    }
                    string op = GetCamlOperator(comparison);
                    if(op == null)
                    {
                        return null;
                    }
                    else
                    {
                        return BuildCondition(columnName, dataType, op, values, edition);
                    }
                }
            }
            else if(expression is GIu)
            {
                GIu logical = (GIu)expression;
                bool wrap = true;
                // No operator wrapper is written when either side is a comparison whose B() name
                // is queryoptions or viewid, ignoring case, or when the node's connective is None.
                if ((logical.x() is GIw && (((GIw)logical.x()).B().ToLower().Equals("queryoptions") || ((GIw)logical.x()).B().ToLower().Equals("viewid"))) || (logical.J() is GIw && (((GIw)logical.J()).B().ToLower().Equals("queryoptions") || ((GIw)logical.J()).B().ToLower().Equals("viewid"))) || logical.c() == GEy.None)
                {
                    wrap = false;
                }
                string left = null, right = null;
                // queryoptions comparisons are skipped outright. viewid comparisons are still
                // translated and are only left unwrapped.
                if(!(logical.J() is GIw) || !((GIw)logical.J()).B().ToLower().Equals("queryoptions"))
                {
                    left = J(statement, logical.J(), columns, edition);
                }
                if(!(logical.x() is GIw) || !((GIw)logical.x()).B().ToLower().Equals("queryoptions"))
                {
                    right = J(statement, logical.x(), columns, edition);
                }
                // If one side failed, the wrapper is dropped too. Example: A AND B with B
                // untranslatable yields A's CAML alone. A OR B with either side missing yields
                // null, because sending one branch alone would narrow the OR.
                if(left == null || right == null)
                {
                    wrap = false;
                }
                BBZ builder = new BBZ();
                string op = "";
                switch(logical.c())
                {
                    case GEy.And:
                        if(left != null)
                        {
                            builder.jE(left);
                        }
                        if(right != null)
                        {
                            builder.jE(right);
                        }
                        op = "And";
                        break;
                    case GEy.Or:
                        op = "Or";
                        if(left != null && right != null)
                        {
                            builder.jE(left);
                            builder.jE(right);
                        }
                        break;
                }
                if(wrap)
                {
                    return "<" + op + ">" + builder + "</" + op + ">";
                }
                else
                {
                    return builder.s() == 0 ? null : builder.ToString();
                }
            }
            else
            {
                return null;
            }
        }
		/// <summary>
		/// Uses internalcolumnname first, then other:internalname, then F(), taking the first one
		/// that lT.ks does not reject.
		/// </summary>
		public string B(GZw column)
		{
			string name = lT.ks(column.br("internalcolumnname")) ? (lT.ks(column.br("other:internalname")) ? column.F() : column.br("other:internalname")) : column.br("internalcolumnname");
			return name;
		}
		private static string SelectColumnsKey = "SPSelectColumns";
		private static string CamlQueryKey = "CAMLQuery";
		private static string DefaultWhere = "<IsNotNull><FieldRef Name='ID'/></IsNotNull>";
		private static string DefaultOrderBy = "<OrderBy><FieldRef Name=\"ID\" /></OrderBy>";
	}
}
