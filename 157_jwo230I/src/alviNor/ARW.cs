/*
 * Parses a query string into an optional PARAMETERS clause, a list of SELECT elements and a data
 * source name. The constructor wraps the query in an ARF lexer, and a() walks it with one token of
 * lookahead. Every parse helper reads the shared token field on entry and leaves it on the first
 * token it did not consume, so the helpers chain without passing positions around. Clauses must
 * come in the order PARAMETERS, SELECT, FROM and source name; anything after the source is only
 * checked for parameter references. After a() returns, n() gives the source and u() gives the
 * elements. The nested cO, cF and cP types hold elements, related fields and parameter
 * definitions, and cP.k(String) builds the parameter list from a "name:Type,..." string.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Resources;


namespace alviNor
{
	//
	// A WQL query, parsed into its parameters, SELECT elements and data source.
	//
	internal partial class ARW
	{
		/// <summary>
		/// Parameter definitions supplied by the caller, used only by CheckParameter to validate
		/// pUyIF-kind tokens by name.
		/// </summary>
		private readonly RCR<cP> parameters;
		private ARF lexer;
		/// <summary>
		/// Current lookahead token; null means the lexer has reached the end of the query.
		/// </summary>
		private xYY token;
		/// <summary>
		/// Stays null until a() reaches the name after FROM.
		/// </summary>
		private String dataSource;
		/// <summary>
		/// Filled in source order by ParseSelect, one cO per comma-separated element.
		/// </summary>
		private RCR<cO> elements;

		public ARW(String query, RCR<cP> queryParameters)
		{
			parameters = queryParameters;
			lexer = new ARF(query);
			elements = new RCR<cO>();
		}

		public String n()
		{
			return dataSource;
		}

		/// <summary>
		/// Gets the elements of the SELECT clause that this query is for.
		/// </summary>
		public RCR<cO> u()
		{
			return elements;
		}

		/// <summary>
		/// Parses the query string.
		/// </summary>
		public void a()
		{
			// An empty query yields a null first token, which is reported before any kind check
			// dereferences it.
			NextToken();
			if (token == null)
			{
				throw WiL.n("Could not parse WQL query at position: {0}", "Query is empty");
			}
			if (token.M != xYH._TU)
			{
				throw WiL.n("Could not parse WQL query at position: {0}", "Expected PARAMETERS or SELECT keyword, got " + token.cho);
			}
			// ParseParameters stops on SELECT or at the end of input, so both cases are checked
			// again here before the SELECT list is parsed.
			if (token.V("PARAMETERS"))
			{
				ParseParameters();
				if (token == null)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Unexpected end of query after PARAMETERS clause");
				}
				if (token.M != xYH._TU || token.V("SELECT") == false)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected SELECT keyword after PARAMETERS clause, got " + token.cho);
				}
				// ParseSelect begins with NextToken, which skips the SELECT keyword that the token
				// still holds here.
				ParseSelect();
			}
			else if (token.V("SELECT"))
			{
				ParseSelect();
			}
			else
			{
				throw WiL.n("Could not parse WQL query at position: {0}", "Expected PARAMETERS or SELECT keyword, got " + token.cho);
			}
			// ParseSelect stops on FROM or at the end of input, so a null token here means the
			// FROM clause is missing.
			if (token == null)
			{
				throw WiL.n("Could not parse WQL query at position: {0}", "Unexpected end of query after SELECT clause");
			}
			if (token.V("FROM") == false)
			{
				throw WiL.n("Could not parse WQL query at position: {0}", "Expected FROM keyword after SELECT clause, got " + token.cho);
			}

			NextToken();
			if (token == null)
			{
				throw WiL.n("Could not parse WQL query at position: {0}", "Unexpected end of query after FROM keyword");
			}
			if (token.M != xYH._TU)
			{
				throw WiL.n("Could not parse WQL query at position: {0}", "Expected data source name after FROM keyword, got " + token.cho);
			}
			// The token text after FROM is stored unchanged as the source name.
			dataSource = token.cho;

			// Tokens after the source are not parsed into structure; each is passed to
			// CheckParameter, so only pUyIF-kind tokens are validated and all others are accepted.
			while (true)
			{
				NextToken();
				if (token == null)
				{
					break;
				}
				CheckParameter();
			}
		}

		/// <summary>
		/// Reads "name = value" pairs separated by commas, starting on the PARAMETERS keyword and
		/// stopping on SELECT or at the end of input.
		/// </summary>
		private void ParseParameters()
		{
			NextToken();
			while (true)
			{
				if (token == null)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected field name in PARAMETERS clause");
				}
				if (token.M != xYH._TU)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected field name in PARAMETERS clause, got " + token.cho);
				}
				NextToken();

				if (token == null)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected equals after field in PARAMETERS clause");
				}
				if (token.cho.Equals("=") == false)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected equals after field in PARAMETERS clause, got " + token.cho);
				}
				NextToken();

				if (token == null)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected value after equals in PARAMETERS clause");
				}
				// A value may be a _TU, dIl6U or pUyIF token; a pUyIF value must also name a
				// defined parameter, which CheckParameter enforces.
				if (token.M != xYH._TU && token.M != xYH.dIl6U && token.M != xYH.pUyIF)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected value after equals in PARAMETERS clause, got " + token.cho);
				}
				CheckParameter();
				NextToken();
				// Reaching the end of input here is not an error in this method; a() reports it as
				// an unexpected end after PARAMETERS.
				if (token == null || token.V("SELECT"))
				{
					break;
				}
				if (token.cho.Equals(",") == false)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected comma or SELECT after value in PARAMETERS clause, got " + token.cho);
				}
				NextToken();
			}
		}
		/// <summary>
		/// Parses elements separated by commas until FROM or the end of input, dispatching on the
		/// token that follows each name: "{" for a related field list, "(" for a formula, anything
		/// else for a simple element.
		/// </summary>
		private void ParseSelect()
		{
			NextToken();
			while (true)
			{
				if (token == null)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected element in SELECT clause");
				}
				if (token.M != xYH._TU)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected SELECT element, got " + token.cho);
				}
				String elementName = token.cho;
				NextToken();

				// The query ends straight after a name, so the element uses its name as its alias;
				// a() then reports the missing FROM.
				if (token == null)
				{
					//
					// No alias and at end of select clause, done..
					//
					elements.Add(cO.k(elementName, elementName));
					break;
				}
				else if (token.cho.Equals("{"))
				{
					//
					// Related field, field list
					//
					elements.Add(ParseRelatedFields(elementName));
				}
				else if (token.cho.Equals("("))
				{
					//
					// Formula
					//
					elements.Add(ParseFormula(elementName));
				}
				else
				{
					//
					// Simple select element. Get alias if any.
					//
					String alias = sR.RL(ParseAlias(), elementName);
					// For "Name AS N", ParseAlias has already consumed AS and N, so the element is
					// cO.k("Name", "N").
					elements.Add(cO.k(elementName, alias));
				}

				// Each branch above leaves the token just past the element and its alias, so only
				// a comma, FROM or the end of input may follow.
				if (token == null || token.V("FROM"))
				{
					break;
				}
				if (token.cho.Equals(",") == false)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected comma or FROM after element in SELECT clause, got " + token.cho);
				}
				NextToken();
			}
		}

		/// <summary>
		/// Parses "name{field [AS alias], ...} [AS alias]" with the token on "{" at entry. For
		/// example, "Worker{Id AS WID, Name} AS W" gives an element named Worker with alias W and
		/// fields (Id, WID) and (Name, with the alias sR.RL resolves from Name).
		/// </summary>
		private cO ParseRelatedFields(String elementName)
		{
			RCR<cF> fields = new RCR<cF>();
			NextToken();
			while (true)
			{
				if (token == null)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected field in related field list");
				}
				if (token.M != xYH._TU)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected field name in related field list, got " + token.cho);
				}
				String fieldName = token.cho;
				NextToken();
				String fieldAlias = ParseAlias();
				fieldAlias = sR.RL(fieldAlias, fieldName);
				fields.Add(new cF(fieldName, fieldAlias));

				if (token == null)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected close brace after related field list");
				}
				if (token.cho.Equals("}"))
				{
					// Consumes the closing brace so that the alias check below sees the token that
					// follows the list.
					NextToken();
					break;
				}
				else if (token.cho.Equals(",") == false)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected comma or close brace after related field list, got " + token.cho);
				}
				NextToken();
			}
			//
			// In case of no alias, will use db name, otherwise alias
			//
			String alias = sR.RL(ParseAlias(), elementName);

			return cO.P(elementName, alias, fields);
		}
		/// <summary>
		/// Starts on "(" after the function name. COUNT accepts three forms: COUNT(),
		/// COUNT(DISTINCT field) and COUNT(field). Every other function needs exactly one field
		/// name between the parentheses.
		/// </summary>
		private cO ParseFormula(String function)
		{
			NextToken();
			//
			// Need to take into account function and allow special COUNT ( DISTINCT xxxx ) handling
			//
			String alias, fieldName;
			if (WeA.o(function, "COUNT"))
			{
				//
				// COUNT has no args or COUNT DISTINCT has DISTINCT keyword. Just use <function>(xxx).
				//
				if (token == null)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected close paren or DISTINCT after COUNT formula");
				}
				if (token.cho.Equals(")"))
				{
					//
					// Empty COUNT formula, e.g. COUNT ()
					//
					NextToken();
					// An empty COUNT has no field, so the element's name is null and its default
					// alias is the function text plus "()", for example "COUNT()".
					alias = sR.RL(ParseAlias(), function + "()");
					return cO.I(null, alias, function);
				}
				else if (token.V("DISTINCT"))
				{
					String distinct = token.cho;
					NextToken();
					if (token == null)
					{
						throw WiL.n("Could not parse WQL query at position: {0}", "Expected DISTINCT or close paren after COUNT formula");
					}
					if (token.M != xYH._TU)
					{
						throw WiL.n("Could not parse WQL query at position: {0}", "Expected field name after COUNT DISTINCT, got " + token.cho);
					}
					fieldName = token.cho;
					NextToken();
					if (token == null)
					{
						throw WiL.n("Could not parse WQL query at position: {0}", "Expected close paren after COUNT DISTINCT field");
					}
					if (token.cho.Equals(")") == false)
					{
						throw WiL.n("Could not parse WQL query at position: {0}", "Expected close paren after COUNT DISTINCT field, got " + token.cho);
					}
					NextToken();
					// The default alias joins the DISTINCT token text and the field name with no
					// space, so DISTINCT and Id give "COUNT(DISTINCTId)".
					alias = sR.RL(ParseAlias(), function + "(" + distinct + fieldName + ")");
					// The four-argument overload sets countDistinct, which both Equals and
					// ToString read.
					return cO.I(fieldName, alias, function, true);
				}
				else if (token.M == xYH._TU)
				{
					fieldName = token.cho;
					NextToken();
					if (token == null)
					{
						throw WiL.n("Could not parse WQL query at position: {0}", "Expected close paren after COUNT field");
					}
					if (token.cho.Equals(")") == false)
					{
						throw WiL.n("Could not parse WQL query at position: {0}", "Expected close paren after COUNT field, got " + token.cho);
					}
					NextToken();
					alias = sR.RL(ParseAlias(), function + "(" + fieldName + ")");
					return cO.I(fieldName, alias, function);
				}
				else
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected DISTINCT or close paren after COUNT formula, got " + token.cho);
				}
			}
			else
			{
				//
				// Other formulas have simple arg list
				//
				if (token == null)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected field name after " + function + " formula");
				}
				if (token.M != xYH._TU)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected field name after " + function + " formula, got " + token.cho);
				}
				fieldName = token.cho;
				NextToken();
				if (token == null)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected close paren after " + function + " field");
				}
				if (token.cho.Equals(")") == false)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected close paren after " + function + " field, got " + token.cho);
				}
				NextToken();
				// For "SUM(Amount)" with no AS, the alias comes from sR.RL with the text
				// "SUM(Amount)".
				alias = sR.RL(ParseAlias(), function + "(" + fieldName + ")");
				return cO.I(fieldName, alias, function);
			}
		}

		/// <summary>
		/// Consumes nothing and returns null unless the current token is AS. Otherwise it consumes
		/// AS and the alias, which may be a _TU or dIl6U token.
		/// </summary>
		private String ParseAlias()
		{
			String alias;
			if (token == null || token.V("AS") == false)
			{
				//
				// None for this select element
				//
				return null;
			}

			NextToken();
			if (token == null)
			{
				throw WiL.n("Could not parse WQL query at position: {0}", "Expected alias after AS keyword");
			}
			if (!(token.M == xYH._TU || token.M == xYH.dIl6U))
			{
				throw WiL.n("Could not parse WQL query at position: {0}", "Expected field or quoted name after AS keyword, got " + token.cho);
			}

			alias = token.cho;
			NextToken();
			return alias;
		}

		/// <summary>
		/// Verifies that a parameter reference names a defined parameter.
		/// </summary>
		private void CheckParameter()
		{
			// Only pUyIF-kind tokens refer to parameters; tokens of any other kind pass without a
			// lookup.
			if ((token.M == xYH.pUyIF) == false)
			{
				return; // no need to check anything; String or NUMERIC
			}

			// A linear search that returns on the first definition whose name matches the token
			// text according to sR.Rj.
			WMi<cP> enumerator = parameters.T();
			try
			{
				while (enumerator.MoveNext())
				{
					cP parameter = enumerator.Current;
					if (sR.Rj(parameter.dur, token.cho))
					{
						return;
					}
				}
			}
			finally
			{
				// The finally block disposes the enumerator whether or not a match ended the loop
				// early.
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}

			// Reached only when the search finds no matching definition.
			throw WiL.n("Could not parse WQL query at position: {0}", "Parameter <<" + token.cho + ">> is not defined");
		}

		/// <summary>
		/// Replaces the lookahead with the lexer's next token; callers treat a null result as the
		/// end of input.
		/// </summary>
		private void NextToken()
		{
			token = lexer.R();
		}

		/// <summary>
		/// A object model element in the SELECT clause of the query.
		/// </summary>
		public sealed class cO
		{
			/// <summary>
			/// The kind decides which fields are set: _TD has only a name and alias, _fD also has
			/// the field list M, and WO has the function g with a name that is null for COUNT().
			/// </summary>
			public readonly cn T;
			public readonly String c;
			public readonly String duq;
			public readonly RCR<cF> M;
			public readonly String g;
			private bool countDistinct;
			private cO(cn kind, String name, String alias, RCR<cF> fields, String function)
			{
				T = kind; c = name; duq = alias; M = fields; g = function;
			}

			public static cO k(String name, String alias)
			{
				cO element = new cO(cn._TD, name, alias, null, null);
				return element;
			}
			public static cO P(String name, String alias, RCR<cF> fields)
			{
				cO element = new cO(cn._fD, name, alias, fields, null);
				return element;
			}
			public static cO I(String name, String alias, String function)
			{
				cO element = new cO(cn.WO, name, alias, null, function);
				return element;
			}
			internal static cO I(String name, String alias, String function, bool distinctValues)
			{
				cO element = new cO(cn.WO, name, alias, null, function);
				element.countDistinct = distinctValues;
				return element;
			}

			/// <summary>
			/// Compares by kind. _TD compares name and alias, _fD also compares the field lists
			/// pairwise in order, and WO requires both names to be null or both non-null before
			/// comparing function, alias, name and the distinct flag.
			/// </summary>
			public override bool Equals(object other)
			{
				bool result;
				if (other is cO == false)
				{
					return false;
				}

				cO element = (cO)other;
				if (T != element.T)
				{
					return false;
				}
				switch (T)
				{
					case cn._TD:
						{
							result = c.Equals(element.c) && duq.Equals(element.duq);
							break;
						}
					case cn._fD:
						{
							if ((c.Equals(element.c) && duq.Equals(element.duq)) == false)
							{
								return false;
							}
							// The field counts must match before the pairwise loop, so a shorter
							// list cannot compare equal to a longer one.
							if (M.iU() != element.M.iU())
							{
								return false;
							}
							for (int index = 0; index < M.iU(); index++)
							{
								if (M.tX(index).Equals(element.M.tX(index)) == false)
								{
									return false;
								}
							}
							return true;
						}
					case cn.WO:
						{
							if (((c == null && element.c != null) ||
								 (c != null && element.c == null)) == true)
							{
								return false;
							}
							return g.Equals(element.g) && duq.Equals(element.duq) && (c == null || c.Equals(element.c))
								&& countDistinct == element.countDistinct;
						}
					default:
						{
							return false;
						}
				}
				return result;
			}

			/// <summary>
			/// Renders the element back in query-like text; for example, a related element gives
			/// "Worker{Id AS WID, Name AS Name} AS W".
			/// </summary>
			public override String ToString()
			{
				String text;
				switch (T)
				{
					case cn._TD:
						{
							text = c + " AS " + duq;
							break;
						}
					case cn._fD:
						{
							Wee builder = new Wee();
							builder.WF(c).WF("{");
							for (int index = 0; index < M.iU(); index++)
							{
								if (index > 0)
								{
									builder.WF(", ");
								}
								builder.WF(M.tX(index).ToString());
							}
							builder.WF("} AS ").WF(duq);
							text = builder.ToString();
							break;
						}
					case cn.WO:
						{
							// The name is null only for an element built from an empty COUNT().
							if (c == null)
							{
								text = g + "() AS " + duq;
							}
							else if (countDistinct)
							{
								text = g + "(DISTINCT " + c + ") AS " + duq;
							}
							else
							{
								text = g + "(" + c + ") AS " + duq;
							}
							break;
						}
					default:
						{
							text = null;
							break;
						}
				}
				return text;
			}
		}

		/// <summary>
		/// A field defined in the selection list inside a related field relationship
		/// { field1 AS field1alias, field2, field3 AS field3alias }
		/// </summary>
		public sealed class cF
		{
			/// <summary>
			/// l holds the field name and R holds its alias.
			/// </summary>
			public readonly String l;
			public readonly String R;

			public cF(String name, String alias)
			{
				l = name;
				R = alias;
			}

			public override bool Equals(object other)
			{
				if (other is cF == false)
				{
					return false;
				}

				cF field = (cF)other;
				return l.Equals(field.l) && R.Equals(field.R);
			}

			public override String ToString()
			{
				String text = l + " AS " + R;
				return text;
			}
		}

		//
		// A query parameter, with a name and a type.
		//
		public sealed class cP
		{
			/// <summary>
			/// dur holds the parameter name that CheckParameter matches against, and dus holds the
			/// type, which must be one of the names in M.
			/// </summary>
			public readonly String dur;
			public readonly String dus;
			public cP(String name, String type)
			{
				dur = name; dus = type;
			}

			/// <summary>
			/// Appends a value to the query. Instance values are appended unchanged; every other
			/// type is passed through AYz.n with a type code chosen from dus, and Numeric and any
			/// type not listed share the final code.
			/// </summary>
			public void k(Wee query, String value)
			{
				int dataType;

				if (WeA.o(dus, "Instance"))
				{
					query.WF(value);
				}
				else
				{
					if (WeA.o(dus, "Text"))
					{
						dataType = 16;
					}
					else if (WeA.o(dus, "Boolean"))
					{
						dataType = 3;
					}
					else if (WeA.o(dus, "Date"))
					{
						dataType = 5;
					}
					else if (WeA.o(dus, "DateTimeZone"))
					{
						dataType = 6;
					}
					else
					{
						// All other cases (most notably Numeric)
						dataType = 8;
					}
					query.WF(AYz.n(value, dataType));
				}
			}

			/// <summary>
			/// For "id:Instance,from:Date" this returns two definitions. Items are split on commas;
			/// each name is the text before the first colon and the type is the text after it.
			/// Input that sR.TV accepts gives an empty list.
			/// </summary>
			public static RCR<cP> k(String parameterString)
			{
				//
				// Type check all values.
				//
				// If valid type, add as a parameter...
				//
				RCR<cP> result = new RCR<cP>();

				if (sR.TV(parameterString))
				{
					return result;
				}

				System.Collections.Generic.HashSet<String> names = new System.Collections.Generic.HashSet<String>();

				String[] items = sR.mL(parameterString, ",");
				for (int index = 0; index < items.Length; index++)
				{
					String item = items[index];
					int colon = item.IndexOf(':');
					if (colon == -1)
					{
						throw new CF("Invalid parameter string, [" + item + "] does not contain a type");
					}

					String name = WeA.Y(item, 0, colon);
					// Basic full check...
					for (int charIndex = 0; charIndex < name.Length; charIndex++)
					{
						if (e(name[charIndex]) == false)
						{
							throw new CF("Invalid parameter name [" + name + "] in [" + item + "], can only contain letters, numbers, and underscores");
						}
					}
					//
					// Duplicate?
					//
					String lowerName = name.ToLower();
					if (names.Contains(lowerName))
					{
						throw new CF("Duplicate parameter named [" + name + "]");
					}
					names.Add(lowerName);

					String type = WeA.k(item, colon + 1);
					// The type must be one of the names in M, matched by sR.wd.
					if (sR.wd(M, type, true) == false)
					{
						throw new CF("Invalid parameter type [" + type + "] in [" + item + "]");
					}

					result.Add(new cP(name, type));
				}
				return result;
			}

			/// <summary>
			/// Accepts underscore and anything char.IsLetterOrDigit accepts, which includes
			/// non-ASCII letters and digits.
			/// </summary>
			public static bool e(char character)
			{
				return character == '_' || char.IsLetterOrDigit(character);
			}

			//
			// Valid types.
			//
			public static String[] M = { "Instance", "Text", "Boolean", "Date", "DateTimeZone", "Numeric" };
		}
	}
}
