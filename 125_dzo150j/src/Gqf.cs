/*
 * Adds three extra parameters, AdWordsFilter, AdWordsStartDate and AdWordsEndDate, to the base
 * schema list. It answers requests for their values from the parsed WHERE tree. CK asks
 * GetParamInfo first and falls back to the base class when the answer is null or empty. The filter
 * becomes a chain of AdWords predicates XML elements. Each date parameter becomes the single value
 * compared to startdate or enddate. An OR anywhere in the tree is rejected in both cases.
 */
using System;
using System.Text; //StringBuilder


using MelmeTro;

namespace dzo150j
{
	class Gqf : qC
	{
		private static string filterParam = "AdWordsFilter";
		private static string startDateParam = "AdWordsStartDate";
		private static string endDateParam = "AdWordsEndDate";

		/// <summary>
		/// SecurityElement.Escape replaces &lt;, &gt;, &amp;, " and ' with XML entities.
		/// Convert.ToString turns null into an empty string.
		/// </summary>
		private static string EscapeXml(object value)
		{
			return System.Security.SecurityElement.Escape(Convert.ToString(value));
		}

		//Returns the schema definition of this application extension.
		public override GjW<string> qw()
		{
			GjW<string> mySchema = base.qw();
			mySchema.Add(filterParam);
			mySchema.Add(startDateParam);
			mySchema.Add(endDateParam);
			return mySchema;
		}

		//Returns the specific information for the queried input or output parameter for a specific procedure.
		public override string CK(string prName, ED esl)
		{
			string info = GetParamInfo(prName, esl);

			// A filter with no predicates or a missing date also gives an empty string, so those
			// cases fall back to the base answer too.
			if (info == null || info.Length <= 0)
			{
				info = base.CK(prName, esl);
			}
			return info;
		}

		//Returns the specific information for the queried input or output parameter for a specific procedure.
		private string GetParamInfo(string prName, ED esl)
		{
			string info;

			if (Gja.r(prName, filterParam))
			{
				GjX clause = new GjX();
				AddFilterPredicates(esl.a.B().bhm, clause, esl.m);

				info = clause.ToString();
			}
			else if (Gja.r(prName, startDateParam))
			{
				GjX clause = new GjX();
				AddDateValue(esl.a.B().bhm, clause, esl.m, "startdate");
				info = clause.ToString();
			}
			else if (Gja.r(prName, endDateParam))
			{
				GjX clause = new GjX();
				AddDateValue(esl.a.B().bhm, clause, esl.m, "enddate");
				info = clause.ToString();
			}
			else
			{
				info = "";
			}

			return info;
		}

		/// <summary>
		/// Walks the tree recursively. A null node adds nothing. An hy node with OR throws, and any
		/// other hy node visits its left child and then its right. Every other node is treated as
		/// an hB comparison and appends one predicates element.
		/// </summary>
		private void AddFilterPredicates(hS node, GjX clause, GjW<ER> columns)
		{
			if (node == null)
			{
				//Nothing to do
			}
			else if (node is hy)
			{
				hy opNode = (hy)node;

				if (opNode.m == Ni.OR)
				{
					throw Gqt.B("Google AdWords Query Validation", "The OR operator is not supported by the Google AdWords API.");
				}

				AddFilterPredicates(opNode.i, clause, columns);
				AddFilterPredicates(opNode.k, clause, columns);
			}
			else
			{
				hB compNode = (hB)node;
				string compOpStr = compNode.h.ToUpper();
				string compLeftStr = compNode.p.V;
				string compRightStr = compNode.M.V.ToString();

				// Comparisons on startdate or enddate are left to AddDateValue and add no
				// predicate.
				if (Gja.r(compLeftStr, "startdate") || Gja.r(compLeftStr, "enddate"))
				{
					// We'll catch it later. We don't want it added to the where clause.
				}
				else
				{
					// When the right side is a parameter, its bound value replaces the text. If no
					// binding is found, or its value is null, the parameter's own text is used.
					if (compNode.M.c() && (columns != null))
					{
						// If this is a param, get the actual value and use that in the query.
						object node2 = Ei.r(columns, compNode.M.V);
						if (node2 != null)
						{
							ER lit = (ER)node2;

							if (lit.s != null)
							{
								compRightStr = lit.s.ToString();
							}
						}
					}

					string op = "";
					bool useValues = false;

					// Maps SQL operators to AdWords names. For example, = becomes EQUALS and <> or
					// != become NOT_EQUALS. Any operator not listed throws.
					if (compOpStr.Equals("="))
					{
						op = "EQUALS";
					}
					else if (compOpStr.Equals("<>") || compOpStr.Equals("!="))
					{
						op = "NOT_EQUALS";
					}
					else if (compOpStr.Equals(">="))
					{
						op = "GREATER_THAN_EQUALS";
					}
					else if (compOpStr.Equals("<="))
					{
						op = "LESS_THAN_EQUALS";
					}
					else if (compOpStr.Equals("<"))
					{
						op = "LESS_THAN";
					}
					else if (compOpStr.Equals(">"))
					{
						op = "GREATER_THAN";
					}
					else if (compOpStr.Equals("LIKE"))
					{
						// For LIKE, '%abc%' becomes CONTAINS_IGNORE_CASE, 'abc%' becomes
						// STARTS_WITH, 'abc' becomes EQUALS, and '%abc' throws. Every % is then
						// removed, so 'a%b' is sent as EQUALS ab.
						if (compRightStr.StartsWith("%") && compRightStr.EndsWith("%"))
						{
							op = "CONTAINS_IGNORE_CASE";
						}
						else if (compRightStr.StartsWith("%"))
						{
							throw Gqt.B("Google AdWords Query Validation", "Ends-with filtering for LIKE is not supported by the Google AdWords API.");
						}
						else if (compRightStr.EndsWith("%"))
						{
							op = "STARTS_WITH";
						}
						else
						{
							op = "EQUALS";
						}

						compRightStr = compRightStr.Replace("%", "");
					}
					else if (compOpStr.Equals("NOT LIKE"))
					{
						// NOT LIKE supports only the contains form and the plain form, which
						// becomes NOT_EQUALS.
						if (compRightStr.StartsWith("%") && compRightStr.EndsWith("%"))
						{
							op = "DOES_NOT_CONTAIN_IGNORE_CASE";
						}
						else if (compRightStr.StartsWith("%"))
						{
							throw Gqt.B("Google AdWords Query Validation", "Ends-with filtering for NOT LIKE is not supported by the Google AdWords API.");
						}
						else if (compRightStr.EndsWith("%"))
						{
							throw Gqt.B("Google AdWords Query Validation", "Starts-with filtering for NOT LIKE is not supported by the Google AdWords API.");
						}
						else
						{
							op = "NOT_EQUALS";
						}

						compRightStr = compRightStr.Replace("%", "");
					}
					else if (compOpStr.Equals("IN"))
					{
						useValues = true;
						op = "IN";
					}
					else if (compOpStr.Equals("NOT IN"))
					{
						useValues = true;
						op = "NOT_IN";
					}
					else
					{
						throw Gqt.B("Google AdWords Query Validation", "Unrecognized operator in WHERE clause: {0}", compOpStr);
					}

					GjX values = new GjX(64);

					if (useValues)
					{
						// For IN and NOT IN, the right side is treated as an NX list, and each
						// item gives one values element. A parameter item whose binding is missing
						// or null adds no element.
						var inNode = (NX)compNode.M;

						for (int i = 0; i < inNode.h(); i++)
						{
							if (inNode.k(i).c() && (columns != null))
							{
								// If this is a param, get the actual value and use that in the query.
								object node2 = Ei.r(columns, inNode.k(i).V);
								if (node2 != null)
								{
									ER lit = (ER)node2;

									if (lit.s != null)
									{
										values.dH("<values>" + EscapeXml(lit.s) + "</values>");
									}
								}
							}
							else
							{
								values.dH("<values>" + EscapeXml(inNode.k(i).V) + "</values>");
							}
						}
					}
					else
					{
						// Values are escaped before being concatenated into the XML.
						values.dH("<values>" + EscapeXml(compRightStr) + "</values>");
					}

					// The result looks like
					// <predicates><field>Clicks</field><operator>EQUALS</operator><values>5</values></predicates>.
					// Several comparisons append one predicates element each.
					clause.dH("<predicates><field>" + compLeftStr + "</field><operator>" + op + "</operator>" + values.ToString() + "</predicates>");
				}
			}
		}

		/// <summary>
		/// Uses the same walk and the same OR rule as AddFilterPredicates. It keeps only
		/// comparisons whose left side matches col and appends their right side as plain text.
		/// </summary>
		private void AddDateValue(hS node, GjX clause, GjW<ER> columns, String col)
		{
			if (node == null)
			{
				//Nothing to do
			}
			else if (node is hy)
			{
				hy opNode = (hy)node;

				if (opNode.m == Ni.OR)
				{
					throw Gqt.B("Google AdWords Query Validation", "The OR operator is not supported by the Google AdWords API.");
				}

				AddDateValue(opNode.i, clause, columns, col);
				AddDateValue(opNode.k, clause, columns, col);
			}
			else
			{
				hB compNode = (hB)node;
				string compOpStr = compNode.h.ToUpper();
				string compLeftStr = compNode.p.V;
				string compRightStr = compNode.M.V.ToString();

				if (!Gja.r(compLeftStr, col))
				{
					//Do nothing
				}
				else
				{
					if (compNode.M.c() && (columns != null))
					{
						// If this is a param, get the actual value and use that in the query.
						object node2 = Ei.r(columns, compNode.M.V);
						if (node2 != null)
						{
							ER lit = (ER)node2;

							if (lit.s != null)
							{
								compRightStr = lit.s.ToString();
							}
						}
					}

					// Only = is allowed, so startdate >= x throws.
					if (!compOpStr.Equals("="))
					{
						throw Gqt.B("Google AdWords Query Validation", "Operator {0} cannot be used with column {1} in the WHERE clause.", compOpStr, col);
					}

					// A second matching comparison throws; for example, enddate = a AND enddate =
					// b fails on b.
					if (clause.l() > 0)
					{
						throw Gqt.B("GetAdWordsReportData", "StartDate and EndDate accept a single value.");
					}

					clause.dH(compRightStr);
				}
			}
		}
	}
}
