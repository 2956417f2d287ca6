/*
 * Turns a parsed SQL condition tree into a tree of filter objects that render as JSON filter
 * descriptions, and turns literal values into text for those filters. BriroTo.Y reads the
 * connection config, query and parameters from a request and sets up an Rcn, while its static
 * helpers B, createDate and formatDecimal format a typed value according to an SQL type code. Rcn
 * walks the condition tree recursively. AND/OR nodes become Rcl lists, comparisons become RoU row
 * filters or Rok column filters through createFilters, and condition values can be gathered per
 * column into a map. The Rcx subclasses render themselves through Kt, and Rcl nests its children's
 * output inside a FilterList.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;

using fendavel;

namespace fendavel
{
	internal class BriroTo
	{
		protected internal Rcn _attributeBuilder;
		protected internal UZZ _query;
		protected internal kRn _params;
		protected internal Ws _schemaFactory;
		protected internal Rhk _handler = new Rhk();
		/// <summary>
		/// These stay null until Y runs. The static formatting helpers below read none of the
		/// instance fields.
		/// </summary>
		protected internal RRY _request = null;
		protected internal RGt _columns = null;
		protected internal Dt _config = null;

		/// <summary>
		/// Y must run before the fields are used. It reads the connection, query and parameters
		/// entries from the request by key and casts each one to its expected type. It then builds
		/// the attribute builder on that config, prepares the request's columns, and finally takes
		/// the schema factory from the config.
		/// </summary>
		protected internal void Y(RRY request)
		{
			_request = request;
			_config = (Dt)request.IA("connection");
			_query = (UZZ)request.IA("query");
			_params = (kRn)request.IA("parameters");
			_attributeBuilder = new Rcn();
			_attributeBuilder.H(_config);
			_columns = request.QX();
			vE.NP((string)(request.QM()),_columns,false);
			RoD.B(request,_columns);
			_schemaFactory = _config.XN();
		}

		/// <summary>
		/// B picks a format by SQL type code. A value whose G() is kUU.e yields null. Code 6 goes
		/// through createDate. For codes 8, 15 and 12, formatDecimal applies the type and scale
		/// only when G() is kUU.H and the Culture setting fails the vE.DZ check; otherwise the
		/// config culture formats the value. Any other code uses the invariant culture. Any
		/// exception is rethrown as WY carrying Rfc.j of the cause.
		/// </summary>
		public static string B(int sqlType, ktZ value, int scale,Dt config)
		{
			string ret;
			try
			{
				if (value.G() == (kUU)kUU.e)
				{
					ret = null;
				}
				else if (sqlType == 6)
				{
					ret = createDate(value.e((string)null), config);
				}
				else if ((sqlType == 8) || (sqlType == 15) || (sqlType == 12))
				{
					if ((value.G() != kUU.H) || (vE.DZ(config.XM("Culture"))))
					{
						ret = value.e((string)null, config.XE().w());
					}
					else
					{
						ret = formatDecimal(value.e((string)null), sqlType, scale, config);
					}
				}
				else
				{
					ret = value.e((string)null, System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			catch (System.Exception e)
			{
				throw new WY("", Rfc.j(e));
			}
			return ret;
		}

		/// <summary>
		/// createDate returns null when vE.DZ accepts the input, and returns the raw text when
		/// there is no config. Otherwise it parses the text with the PreferredDateFormats setting,
		/// using an empty string as the vE.IM fallback. It renders the result with DatetimeFormat,
		/// or through the x branch with "zzz" mapped to "Z" when convertdatetimetogmt is set.
		/// </summary>
		public static string createDate(string value, Dt config)
		{
			string ret;
			if (vE.DZ(value))
			{
				ret = null;
			}
			else if (config == null)
			{
				ret = value;
			}
			else
			{
				string dateFormat = config.XM((string)"DatetimeFormat");
				WJ date = WJ.U(value,vE.IM((string)(config.XM((string)"PreferredDateFormats")),(string)""));
				if (config.MZ((string)"convertdatetimetogmt",(bool)false))
				{
					ret = date.x((vE.Mh(dateFormat,"zzz","Z")),true);
				}
				else
				{
					ret = date.ME(dateFormat);
				}
			}
			return ret;
		}

		/// <summary>
		/// formatDecimal passes the text through unchanged when there is no config. Otherwise the
		/// config's Zt converts the text using the type code and scale. The result is wrapped in a
		/// new ktZ of the same type and formatted with the config culture.
		/// </summary>
		public static string formatDecimal(string value, int jdbcType, int scale,Dt config)
		{
			string ret;
			if (config == null)
			{
				ret = value;
			}
			else
			{
				Zt ndc = config.Xh();
				object dec = ndc.Mr(value, jdbcType, scale);
				ktZ nresultItem = new ktZ(jdbcType, dec, (kRZ)null);
				ret = nresultItem.e((string)null, (config.XE()).w());
			}
			return ret;
		}
	}

	/// <summary>
	/// Rcn builds filters from parse nodes. H supplies the config that B reads while filters are
	/// built, and f supplies the query that createFilters flags whenever a condition gets no
	/// filter.
	/// </summary>
	internal class Rcn : DD
	{
		public void H(Dt config)
		{
			_config = config;
		}

		public void f(Roc q)
		{
			_query = q;
		}
		/// <summary>
		/// For a kto node, this returns the text of each column in its list, or null when the list
		/// is empty. For any other node it traverses the condition tree with no schema and
		/// validateOnly set, only to check the AND/OR rules and collect values. It then splits the
		/// value stored under RBv.q on commas.
		/// </summary>
		public string[] O(UxW parseNode, kRn parameters)
		{
			string[] ret;
			if ((parseNode is kto))
			{
				UxB<Uxa> cols = parseNode.O(RBv.O, RBv.O);
				if (cols.Y() > 0)
				{
					string[] colArray = new string[cols.Y()];
					for (int i = 0; i < cols.Y(); i++)
					{
						colArray[i] = cols.B(i).od().oA().e((string)null);
					}
					ret = colArray;
				}
				else
				{
					ret = null;
				}
			}
			else
			{
				Rhv result = new Rhv();
				traverseParseNode(parseNode.oc(), false, parameters, null, null, result, true);
				ret = vE.El((string)(result.R(RBv.q)), (string)",");
			}
			return ret;
		}

		/// <summary>
		/// Nothing is added when the query's column list is null or q.q() is true. The loop stops
		/// at the first kUk entry and skips columns whose lower-case name equals RBv.q. A column
		/// the schema knows is keyed by its other:sourcefield alias and maps to its schema name.
		/// When the alias is empty or already a key, the name maps to itself instead, unless that
		/// name is already present.
		/// </summary>
		public void O(ktE q, xD schema, RGt columns, Rhv parsedColumns)
		{
			if ((q.oJ() != null) && (! (q.q())))
			{
				UxB<Uxa> cols = q.oJ();
				for (int i = 0; i < cols.Y(); i++)
				{
					if (cols.B(i) is kUk)
					{
						break;
					}
					if (cols.B(i).G().ToLower().Equals(RBv.q))
					{
						continue;
					}
					string name = cols.B(i).G();
					string aliasName = "";
					if ((schema != null) && (schema.m(name)))
					{
						name = schema.p(cols.B(i).G());
						aliasName = schema.Nr(cols.B(i).G(), "other:sourcefield");
					}
					if ((vE.DZ(aliasName)) ||
					    ( parsedColumns.ContainsKey((object)aliasName)))
					{
						if (! (parsedColumns.ContainsKey((object)name)))
						{
							parsedColumns.k(name, name);
						}
					}
					else
					{
						parsedColumns.k(aliasName, name);
					}
				}
			}
		}

		/// <summary>
		/// T builds the real filter tree for the condition root. It has the schema check on, skips
		/// AND/OR validation and collects no values.
		/// </summary>
		public Rcx T(UxW parseNode, kRn parameters, xD schema, Rhv parsedColumns)
		{
			Rcx ret = traverseParseNode(parseNode.oc(), false, parameters, schema, parsedColumns, null, false);
			return ret;
		}
		/// <summary>
		/// This dispatches on the node kind: Ulh is a negation, UlE a logical pair and UlG a
		/// comparison. A null node or any other kind yields null. invert is handed down to every
		/// child.
		/// </summary>
		public Rcx traverseParseNode(Uxv parseNode, bool invert, kRn parameters, xD schema, Rhv parsedColumns, Rhv resultValues, bool validateOnly)
		{
			Rcx ret;
			if (parseNode == null)
			{
				ret = null;
			}
			else if ((parseNode is Ulh))
			{
				// A negation sets invert for its whole subtree. A doubly negated node yields null
				// rather than cancelling out.
				invert = true;
				parseNode = ((Ulh)parseNode).n();
				if ((parseNode is Ulh))
				{
					ret = null;
				}
				else
				{
					ret = traverseParseNode(parseNode, invert, parameters, schema, parsedColumns, resultValues, validateOnly);
				}
			}
			else if ((parseNode is UlE))
			{
				UlE node = (UlE)parseNode;
				// The left subtree is built before the operator checks, so an error inside it is
				// raised first.
				Rcx leftFilter = traverseParseNode(node.O(), invert, parameters, schema,parsedColumns,resultValues, validateOnly);
				Uxv leftNode = node.O();
				// To name each side for validation, the code descends to the comparison next to
				// this operator. On the left it takes the rightmost leaf, on the right the
				// leftmost leaf, unwrapping one negation. For (a > 1 AND b < 2) OR c = 3, it
				// compares b with c.
				while ((leftNode is UlE))
				{
					leftNode = ((UlE)leftNode).C();
				}
				if ((leftNode is Ulh))
				{
					leftNode = ((Ulh)leftNode).n();
				}
				string leftName = "";
				if ((((UlG)leftNode).e() is Uxa))
				{
					leftName = ((UlG)leftNode).n();
				}
				else if ((((UlG)leftNode).m() is Uxa))
				{
					leftName = ((UlG)leftNode).D();
				}
				Uxv rightNode = node.C();
				while ((rightNode is UlE))
				{
					rightNode = ((UlE)rightNode).O();
				}
				if ((rightNode is Ulh))
				{
					rightNode = ((Ulh)rightNode).n();
				}
				string rightName = "";
				if ((((UlG)rightNode).e() is Uxa))
				{
					rightName = ((UlG)rightNode).n();
				}
				else if ((((UlG)rightNode).m() is Uxa))
				{
					rightName = ((UlG)rightNode).D();
				}
				Rcl filters = new Rcl();
				switch (node.i())
				{
					case UZW.AND:
						// In validation mode, an AND on one column (names compared ignoring case)
						// is rejected when both operators match or either is "=". So a > 1 AND a <
						// 5 passes, while a = 1 AND a > 0 throws.
						if (validateOnly)
						{
							if ((rightName.Length > 0) && (leftName.ToLower().Equals(rightName.ToLower())))
							{
								string leftValue = ((UlG)leftNode).k();
								string rightValue = ((UlG)rightNode).k();
								if ((leftValue.Equals(rightValue)) || 
								    (leftValue.Equals("=")) || 
								    (rightValue.Equals("=")))
								{
									throw new WY("ApacheHBaseAttributeBuilder","Invalid use of AND operator.  An AND cannot be performed on the same column using the specified operators: " + leftName + " AND " + rightName);
								}
							}
						}
						filters.n(Rcl.MustPassAll);
						break;
					case UZW.OR:
						// In validation mode, OR needs the same column on both sides: a = 1 OR a =
						// 2 passes, a = 1 OR b = 2 throws.
						if (validateOnly)
						{
							if (! (leftName.ToLower().Equals(rightName.ToLower())))
							{
								throw new WY("ApacheHBaseAttributeBuilder","Invalid use of OR operator.  An OR cannot be performed on different columns: " + leftName + " OR " + rightName );
							}
						}
						filters.n(Rcl.MustPassOne);
						break;
					default:
						throw new WY("ApacheHBaseAttributeBuilder","Invalid logical operator.  Only the AND and OR operators are supported.");
				}
				// Y drops null children, so a side that yields no filter simply disappears from
				// the list.
				filters.Y(leftFilter);
				Rcx rightFilter = (Rcx) traverseParseNode(node.C(), invert, parameters, schema,parsedColumns,resultValues, validateOnly);
				filters.Y(rightFilter);
				ret = filters;
			}
			else if ((parseNode is UlG))
			{
				UlG node = (UlG)parseNode;
				Uxa leftContent = null;
				Uxv rightNode = null;
				// The column may stand on either side of the operator, and the other side is taken
				// as the value. When neither side is a Uxa, the comparison yields null.
				if ((node.e() is Uxa))
				{
					leftContent = (Uxa)node.e();
					rightNode = node.m();
				}
				else if ((node.m() is Uxa))
				{
					leftContent = (Uxa)node.m();
					rightNode = node.e();
				}
				if (leftContent == null)
				{
					ret = null;
				}
				else
				{
					string value = leftContent.G();
					string alias = value;
					int dataType =16;
					int precision = 0;
					// With a schema, a known column takes its schema name, its other:sourcefield
					// alias (falling back to the name), its type and its precision, and an unknown
					// column throws. Without a schema, any column passes with type 16 and
					// precision 0.
					if ((schema != null) &&
					    ( schema.m(value)))
					{
						value = schema.p(value);
						alias = vE.IM(schema.Nr(value,"other:sourcefield"),value);
						dataType = schema.T(value);
						precision = schema.a(value);
					}
					else if (schema != null)
					{
						throw new WY("ApacheHBaseAttributeBuilder","'" + value + "' is not a valid column.");
					}
					// Lower-casing comes after the schema lookup, so the lookup sees the original
					// case while createFilters and the collected values get lower case. The alias
					// keeps its case.
					value = value.ToLower();
					string op = node.k();
					// IN becomes "=". NOT IN becomes "!=" and also sets invert, which makes the
					// list below MUST_PASS_ALL.
					if (op.ToUpper().Equals("IN"))
					{
						op = "=";
					}
					else if (op.ToUpper().Equals("NOT IN"))
					{
						op = "!=";
						invert = true;
					}
					string valueString = "";
					if ((rightNode is Ulo))
					{
						Ulo equals = (Ulo)rightNode;
						Rhx validColumnString = new Rhx();
						Rcx firstKeyFilter =null;
						Rcl ret1 = null;
						// A list with more than one element gets an enclosing Rcl. For example, a
						// IN (1, 2) gives two EQUAL filters under MUST_PASS_ONE, and a NOT IN (1,
						// 2) gives two NOT_EQUAL filters under MUST_PASS_ALL. A one-element list
						// returns its single filter.
						if (equals.U().Length > 1)
						{
							ret1 = new Rcl();
							if (invert)
							{
								ret1.n(Rcl.MustPassAll);
							}
							else
							{
								ret1.n(Rcl.MustPassOne);
							}
						}
						for (int i = 0; i < equals.U().Length; i++)
						{
							ktZ rightValue;
							try
							{
								rightValue = equals.U()[i].oA();
							}
							catch(System.Exception e)
							{
								throw new WY("ApacheHBaseAttributeBuilder", Rfc.j(e));
							}
							valueString = BriroTo.B(dataType,rightValue,precision,_config);
							firstKeyFilter = createFilters(node,value,alias,valueString,op,invert,parsedColumns);
							if (ret1 != null)
							{
								ret1.Y(firstKeyFilter);
							}
							if (validColumnString.e() > 0)
							{
								validColumnString.So(",");
							}
							// The elements are joined by commas and recorded once for the column,
							// with null values recorded as empty, so a IN (1, 2) records "1,2".
							validColumnString.So((valueString == null) ? "" : valueString.Trim());
						}
						addToConditionColumns(resultValues,value,validColumnString.ToString());
						if (ret1 != null)
						{
							ret = ret1;
						}
						else
						{
							ret = firstKeyFilter;
						}
					}
					else
					{
						try
						{
							// When G() holds, a kUt node takes its value from k() if n() is set.
							// Otherwise its q() name is matched against the parameters, either
							// exactly or with a leading @ dropped. An unmatched name leaves the
							// value as the empty string, not null.
							if ((rightNode is kUt) &&
							    ( ((kUt)rightNode).G()))
							{
								if (((kUt)rightNode).n() != null)
								{
									valueString = ((kUt)rightNode).k();
								}
								else
								{
									for (int i = 0; i < parameters.Y(); i++)
									{
										if (parameters.B(i).e().Equals(((kUt)rightNode).q()))
										{
											valueString = parameters.B(i).G();
											break;
										}
										else if ((((kUt)rightNode).q().IndexOf('@') == 0) &&
										         ( (parameters.B(i).e().Equals(((kUt)rightNode).q().Substring(1)))))
										{
											valueString = parameters.B(i).G();
											break;
										}
									}
								}
							}
							else
							{
								valueString = BriroTo.B(dataType,rightNode.oA(),precision,_config);
							}
							addToConditionColumns(resultValues,value,valueString);
							ret = createFilters(node,value,alias,valueString,op,invert,parsedColumns);
						}
						catch(System.Exception e)
						{
							throw new WY("ApacheHBaseAttributeBuilder", Rfc.j(e));
						}
					}
				}
			}
			else
			{
				ret = null;
			}
			return ret;
		}

		/// <summary>
		/// A null value, or a column matched by vE.Ml against RBv.G, yields no filter. When a query
		/// is set, it is then marked with kRx.t and given the parse node. A column matched by Rho.G
		/// against RBv.q gets row-level filters, and every other column gets an Rok column filter
		/// on the alias.
		/// </summary>
		private Rcx createFilters(Uxv parseNode, string name, string alias, string val, string operator_, bool invert, Rhv resultValues)
		{
			Rcx retFilter;
			if (val == null)
			{
				if (_query != null)
				{
					_query.w(kRx.t);
					_query.e(parseNode);
				}
				retFilter = null;
			}
			else if (Rho.G(name,RBv.q))
			{
				// A value starting with % gives a SubstringComparator row filter, EQUAL or
				// NOT_EQUAL depending on invert. It also flags the query unless the value ends
				// with % too. A value that only ends with % gives an Rot prefix filter. Any other
				// value gives a BinaryComparator filter, or null when the operator maps to NO_OP.
				if (val.StartsWith("%"))
				{ 
					if ((_query != null) && (! val.EndsWith("%")))
					{
						_query.w(kRx.t);
						_query.e(parseNode);
					}
					val = vE.Mh(val,"%","");
					RoU rf = new RoU(val);
					rf.H("SubstringComparator");
					rf.D((invert)?convertOpCode("!="):convertOpCode("="));
					retFilter = rf;
				}
				else if (val.EndsWith("%"))
				{
					retFilter = new Rot(Rho.a(val,0,val.Length - 1));
				}
				else if (! (convertOpCode(operator_).Equals("NO_OP")))
				{
					RoU rf = new RoU(val);
					rf.H("BinaryComparator");
					rf.D(convertOpCode(operator_));
					retFilter = rf;
				}
				else
				{
					retFilter = null;
				}
			}
			else if (vE.Ml((name), (RBv.G),true))
			{
				if (_query != null)
				{
					_query.w(kRx.t);
					_query.e(parseNode);
				}
				retFilter = null;
			}
			else
			{
				// When the map already holds entries and lacks this column, the column is added
				// with a null value.
				if ((resultValues != null) && 
				    ( resultValues.B() > 0) && 
				    ( !resultValues.ContainsKey((object)name)))
				{
					resultValues.k(name,null);
				}
				// A % anywhere in the value selects the substring comparator. The operator is then
				// ignored: only invert decides between EQUAL and NOT_EQUAL.
				if (val.IndexOf('%') >= 0)
				{
					val = vE.Mh(val,"%","");
					Rok sf = new Rok();
					sf.f(alias);
					sf.H((invert)?convertOpCode("!="):convertOpCode("="));
					sf.k(true);
					sf.q("SubstringComparator");
					sf.C(val);
					retFilter = sf;
				}
				else if (! (convertOpCode(operator_).Equals("NO_OP")))
				{
					Rok sf = new Rok();
					sf.f(alias);
					sf.H(convertOpCode(operator_));
					sf.k(true);
					sf.q("BinaryComparator");
					sf.C(val);
					retFilter = sf;
				}
				else
				{
					retFilter = null;
				}
			}
			return retFilter;
		}

		/// <summary>
		/// addToConditionColumns ignores a null map or a null value. A second value for the same
		/// key is appended after a comma, so a &gt; 1 AND a &lt; 5 records "1,5".
		/// </summary>
		private void addToConditionColumns(Rhv conditionValues,string name, string val)
		{
			if ((conditionValues != null) &&
			    ( val != null))
			{
				string key = name;
				if (conditionValues.ContainsKey((object)key))
				{
					string node = (string)conditionValues.R((object)key);
					conditionValues.Remove(key);
					conditionValues.k(key,node + "," + val);
				}
				else
				{
					conditionValues.k(key,val);
				}
			}
		}

		/// <summary>
		/// Only the six comparison operators map to names. Anything else, such as LIKE, becomes
		/// NO_OP, which createFilters turns into no filter unless the value holds %.
		/// </summary>
		private string convertOpCode(string opString)
		{
			string ret;
			if (opString.Equals("="))
			{
				ret = ("EQUAL");
			}
			else if (opString.Equals(">"))
			{
				ret = ("GREATER");
			}
			else if (opString.Equals(">="))
			{
				ret = ("GREATER_OR_EQUAL");
			}
			else if (opString.Equals("<"))
			{
				ret = ("LESS");
			}
			else if (opString.Equals("<="))
			{
				ret = ("LESS_OR_EQUAL");
			}
			else if (opString.Equals("!="))
			{
				ret = ("NOT_EQUAL");
			}
			else
			{
				ret = ("NO_OP");
			}
			return ret;
		}

		private Dt _config = null;
		private Roc _query = null;
	}

	/// <summary>
	/// Rcx is the base of the filter nodes. _sqlCondition holds the value text. The static maps
	/// translate operators and comparator keywords when a filter is built from text parameters, as
	/// in RoU.Y.
	/// </summary>
	internal abstract class Rcx
	{
		public static kJB<string,string> _comparatorMap;
		public static kJB<string,string> _linkOpsMap;
	    static Rcx()
	    {
	        _comparatorMap = new kJB<string,string>();
	        _comparatorMap.B("BINARY","BinaryComparator");
	        _comparatorMap.B("BINARYPREFIX","BinaryPrefixComparator");
	        _comparatorMap.B("BIT","BitComparator");
	        _comparatorMap.B("LONG","LongComparator");
	        _comparatorMap.B("NULL","NullComparator");
	        _comparatorMap.B("REGEX","RegexStringComparator");
	        _comparatorMap.B("SUBSTRING","SubstringComparator");
	        _linkOpsMap = new kJB<string,string>();
	        _linkOpsMap.B("=","EQUAL");
	        _linkOpsMap.B(">","GREATER");
	        _linkOpsMap.B(">=","GREATER_OR_EQUAL");
	        _linkOpsMap.B("<","LESS");
	        _linkOpsMap.B("<=","LESS_OR_EQUAL");
	        _linkOpsMap.B("!=","NOT_EQUAL");
	    }
		public abstract string Kt();

		public void C(string v)
		{
			_sqlCondition = v;
		}

		internal string _sqlCondition = null;
	}

	internal sealed class Rcl : Rcx
	{
		/// <summary>
		/// MustPassAll is the default, and any value other than MustPassOne renders as
		/// MUST_PASS_ALL.
		/// </summary>
		public const int MustPassAll = 0;
		public const int MustPassOne = 1;

	    internal UfJ<Rcx> _items;
	    internal int _operator;
		public Rcl()
		{
			_items = new UfJ<Rcx>();
			_operator = MustPassAll;
		}

		public Rcl(int x05, UfJ<Rcx> x06)
		{
			_items = x06;
			_operator = x05;
		}

		public static Rcl x(int x05, UfJ<Rcx> x06)
		{
			Rcl x07 = new Rcl(x05,x06);
			return x07;
		}

		public void Y(Rcx x0A)
		{
			if (x0A != null)
			{
				_items.Add(x0A);
			}
		}

		public void n(int value)
		{
			_operator = value;
		}

		public string a()
		{
			string op;
			if (_operator == MustPassOne)
			{
				op = "MUST_PASS_ONE";
			}
			else
			{
				op = "MUST_PASS_ALL";
			}
			return op;
		}

		/// <summary>
		/// Only two or more items get the FilterList wrapper. A single item renders as that item's
		/// own JSON, and an empty list renders as an empty string.
		/// </summary>
		public override string Kt()
		{
			Rhx sb = new Rhx();
			if (_items.hg() > 1)
			{
				sb.So("{\"type\":\"FilterList\",\"op\":\"").So(a()).So("\",\"filters\":[");
			}
			for (int i = 0;(i < _items.hg());i++)
			{
				sb.So(_items.cc(i).Kt());
				if (i < _items.hg() - 1)
				{
					sb.So(",");
				}
			}
			if (_items.hg() > 1)
			{
				sb.So("]}");
			}
			string rowFilter = sb.ToString();
			return rowFilter;
		}
	}

	internal sealed class RcZ : Rcx
	{
		public RcZ(int rowKeyLimit)
		{
			_sqlCondition = vE.DO(rowKeyLimit);
		}

		public RcZ(string rowkeyPageFilter)
		{
			_sqlCondition = rowkeyPageFilter;
		}

		/// <summary>
		/// This accepts exactly one parameter, stored as the page value text. A null list or any
		/// other count throws.
		/// </summary>
		public static RcZ a(UfJ<string> parameters)
		{
			RcZ f;
			if ((parameters != null) &&
			    ( parameters.hg() == 1))
			{
				f = new RcZ(parameters.cc(0));
			}
			else
			{
				throw new WY("HbaseFilter", "PageFilter expected one parameter,such as PageFilter(pageSize)");
			}
			return f;
		}

		public override string Kt()
		{
			Rhx sb = new Rhx();
			sb.So("{\"type\":\"PageFilter\",\"value\":\"").So(vE.Ci(_sqlCondition)).So("\"}");
			string pageFilter = sb.ToString();
			return pageFilter;
		}
	}

	internal sealed class Rot : Rcx
	{

		public Rot(string rowkeyPrefix)
		{
		    _sqlCondition = rowkeyPrefix;
		}

		/// <summary>
		/// This accepts exactly one parameter, the row prefix. A null list or any other count
		/// throws.
		/// </summary>
		public static Rot n(UfJ<string> parameters)
		{
			Rot r;
			if ((parameters != null) &&
			    ( parameters.hg() == 1))
			{
				r = new Rot(parameters.cc(0));
			}
			else
			{
				throw new WY("HbaseFilter", "PrefixFilter expected one parameter,such as PrefixFilter(rowPrefix)");
			}
			return r;
		}

		public override string Kt()
		{
			Rhx sb = new Rhx();
			sb.So("{\"type\":\"PrefixFilter\",\"value\":\"").So(vE.Ck(vE.Ci(_sqlCondition))).So("\"}");
			string rowFilter = sb.ToString();
			return rowFilter;
		}
	}

	internal sealed class RoU : Rcx
	{
	    internal string _op;
	    internal string _comparator;

		public RoU(string value)
		{
			_sqlCondition = value ;
		}

		public RoU(string op,string comparator,string value)
		{
			_op = op;
			_comparator = comparator;
			_sqlCondition = value;
		}

		/// <summary>
		/// This expects two parameters: an operator such as "&gt;=" and a comparator:value pair,
		/// split at the first colon. The operator and the upper-cased comparator keyword are looked
		/// up in the static maps. A missing colon, a null list or a wrong count throws.
		/// </summary>
		public static RoU Y(UfJ<string> parameters)
		{
			RoU r = null;
			string comparatorExpression;
			int colonIndex;
			if ((parameters != null) &&
			    ( parameters.hg() == 2))
			{
				comparatorExpression = parameters.cc(1);
				colonIndex = comparatorExpression.IndexOf(':');
				if (colonIndex != - 1)
				{
					r = new RoU(Rcx._linkOpsMap.w(parameters.cc(0)), Rcx._comparatorMap.w(Rho.a(comparatorExpression,0,colonIndex).ToUpper()), Rho.R(comparatorExpression,colonIndex + 1));
				}
			}
			if (r == null)
			{
				throw new WY("HbaseFilter", "RowFilter expected two parameter, such as RowFilter(compareOp, comparator:value)");
			}
			return r;
		}

		public void D(string op)
		{
			_op = op;
		}

		public void H(string comparator)
		{
			_comparator = comparator;
		}

		public override string Kt()
		{
			Rhx sb = new Rhx();
			sb.So("{\"type\":\"RowFilter\",\"op\":\"").So(_op).So("\",\"comparator\":{\"type\":\"").So(_comparator).So("\",\"value\":\"").So(getRowValue()).So("\"}}");
			string rowFilter = sb.ToString();
			return rowFilter;
		}

		/// <summary>
		/// Substring and regex comparators pass their value through vE.Ci only. Every other
		/// comparator also goes through vE.Ck, as the prefix in Rot does.
		/// </summary>
		private string getRowValue()
		{
			string ret;
			if (_comparator == "SubstringComparator" ||
			    _comparator == "RegexStringComparator")
			{
				ret = (vE.Ci(_sqlCondition));
			}
			else
			{
				ret = (vE.Ck(vE.Ci(_sqlCondition)));
			}
			return ret;
		}
	}
}
