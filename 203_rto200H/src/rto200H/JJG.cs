/*
 * Translates a parsed SQL WHERE clause into Twitter API request parameters by walking the
 * expression tree recursively. f(statement, table) resets fullyHandled and then builds with one of
 * two builders. BuildStreamParameters keys by plain column name; c keys as column[operator] and
 * comma-joins repeats. A condition the API cannot take either throws or, with enhanced SQL on,
 * clears fullyHandled so rows are filtered afterwards. Set s and m before f, because the build
 * reads both.
 */
using System;
using System.Collections.Generic;

namespace rto200H
{
	class JJG
	{
		/// <summary>
		/// Read after f(statement, table); false means at least one condition was left for
		/// client-side evaluation.
		/// </summary>
		public bool f()
		{
			return fullyHandled;
		}
		
		public void s(bool value)
		{
			supportEnhancedSql = value;
		}
		
		public void m(bool value)
		{
			streamMode = value;
		}
		
		public dBA f(Eqp statement, Tp table)
		{
			fullyHandled = true;
			dBA parameters = new dBA();
			if (streamMode)
			{
				BuildStreamParameters(statement.Jn(), parameters, table);
			}
			else
			{
				c(statement.Jn(), parameters, table);
			}
			return parameters;
		}
		
		/// <summary>
		/// Returns true only when the whole subtree became parameters; fullyHandled is cleared only
		/// on the paths that check supportEnhancedSql.
		/// </summary>
		public virtual bool c(EqF expression, dBA parameters, Tp table)
		{
			if (expression == null)
			{
				return false;
			}
			else if (expression is ECJ)
			{
				// For an AND, compares the two comparisons that meet at the operator: the
				// rightmost leaf of the left side and the leftmost leaf of the right side.
				ECJ logical = (ECJ)(object)expression;
				EqF leftLeaf = logical.Q();
				while (leftLeaf is ECJ)
				{
					leftLeaf = ((ECJ)(object)leftLeaf).N();
				}
				// Stays empty when neither side of the leaf is a column, so the same-column check
				// below cannot match.
				String leftColumn = "";
				if (leftLeaf is ECq)
				{
					return false;
				}
				else if (((ECK)(object)leftLeaf).p() is Eqv)
				{
					leftColumn = ((ECK)(object)leftLeaf).E();
				}
				else if (((ECK)(object)leftLeaf).y() is Eqv)
				{
					leftColumn = ((ECK)(object)leftLeaf).f();
				}
				EqF rightLeaf = logical.N();
				while (rightLeaf is ECJ)
				{
					rightLeaf = ((ECJ)(object)rightLeaf).Q();
				}
				if (rightLeaf is ECq)
				{
					return false;
				}
				else
				{
					String rightColumn = "";
					if (((ECK)(object)rightLeaf).p() is Eqv)
					{
						rightColumn = ((ECK)(object)rightLeaf).E();
					}
					else if (((ECK)(object)rightLeaf).y() is Eqv)
					{
						rightColumn = ((ECK)(object)rightLeaf).f();
					}
					switch (logical.b())
					{
						case EpK.p:
							// Rejects two conditions on one column (case-insensitive) that repeat
							// an operator or use '=': id > 5 AND id > 10 throws, id >= 5 AND id <=
							// 10 passes.
							if ((rightColumn.Length > 0) && leftColumn.ToLower().Equals(rightColumn.ToLower()))
							{
								string leftOperator = ((ECK)(object)leftLeaf).r();
								string rightOperator = ((ECK)(object)rightLeaf).r();
								if (((leftOperator.Equals(rightOperator) || leftOperator.Equals("=")) || rightOperator.Equals("=")))
								{
									throw new Kr("TwitterAttributeBuilder", ("Invalid use of AND operator.  An AND cannot be performed on the same column using the specified operators: " + leftColumn) + " AND " + rightColumn);
								}
							}
							break;
						case EpK.J:
							if (supportEnhancedSql)
							{
								fullyHandled = false;
								return false;
							}
							else
							{
								throw new Kr("TwitterAttributeBuilder", "The OR operator is not supported unless the SupportEnhancedSql option is enabled.");
							}
						default:
							if (supportEnhancedSql)
							{
								fullyHandled = false;
								return false;
							}
							else
							{
								throw new Kr("TwitterAttributeBuilder", "Invalid logical operator.  Only the AND operator is supported unless the SupportEnhancedSql option is enabled.");
							}
					}
					// Both sides are always visited, even when the left one fails, so every
					// translatable condition still lands in parameters; the AND counts as handled
					// only if both are.
					bool leftHandled = c(logical.Q(), parameters, table);
					bool rightHandled = c(logical.N(), parameters, table);
					return leftHandled ? rightHandled : false;
				}
			}
			else if (expression is ECK)
			{
				ECK comparison = (ECK)(object)expression;
				Eqv column;
				EqF operand;
				// The column may sit on either side, as in id = 5 or 5 = id; a comparison with no
				// column operand is not translated.
				if (comparison.p() is Eqv)
				{
					column = ((Eqv)(object)comparison.p());
					operand = comparison.y();
				}
				else if (comparison.y() is Eqv)
				{
					column = ((Eqv)(object)comparison.y());
					operand = comparison.p();
				}
				else
				{
					return false;
				}
				if (column is ECi)
				{
					if (supportEnhancedSql)
					{
						fullyHandled = false;
						return false;
					}
					else
					{
						throw new Kr("TwitterAttributeBuilder", "The Twitter API does not support functions in the filter.");
					}
				}
				else
				{
					String columnName = column.f().ToLower();
					if (columnName.Equals("id"))
					{
						// Id comparisons are sent to the API without any metadata check.
						hasIdFilter = true;
						String value = "";
						// An IN list becomes a bracketed list: id IN (1, 2) gives '[' + qa('1') +
						// ',' + qa('2') + ']'; an empty list leaves the value empty, with no
						// brackets.
						if (operand is ECT)
						{
							ECT list = (ECT)(object)operand;
							for (int index = 0; index < list.x().Length; index++)
							{
								String item;
								Erm itemValue;
								try
								{
									itemValue = list.x()[index].LF();
								}
								catch (System.Exception error)
								{
									throw new Kr("", dXB.f(error));
								}
								// A value whose Q() is 1 contributes an empty item.
								if (itemValue.Q() == (Eru)1)
								{
									item = "";
								}
								else
								{
									item = itemValue.j("").Trim();
								}
								if (value.Equals(""))
								{
									value += "[";
								}
								else
								{
									value += ",";
								}
								value += oA.qa(item);
							}
							if (!value.Equals(""))
							{
								value += "]";
							}
						}
						else
						{
							try
							{
								if (operand.LF().Q() == (Eru)1)
								{
									value = "";
								}
								else
								{
									Erm operandValue = operand.LF();
									value = operandValue.j("");
								}
							}
							catch (System.Exception error)
							{
								throw new Kr("", dXB.f(error));
							}
						}
						// Keys combine the lowercased column and the operator text, e.g. id[>=].
						String key = columnName;
						key += "[" + comparison.r() + "]";
						AppendValue(parameters, key, value);
						return true;
					}
					// Other columns are sent only when the table metadata marks them filterable
					// and lists the operator.
					if (oA.PP(table.Cq(table.a(columnName), "other:filterable"), false))
					{
						String filterName = table.Cq(table.a(columnName), "other:filterName");
						String operators = table.Cq(table.a(columnName), "other:supportedoperators");
						// An operator the column does not list returns false and is left for
						// client-side evaluation when enhanced SQL is on.
						if (!hu.XU(operators, comparison.c()))
						{
							if (supportEnhancedSql)
							{
								fullyHandled = false;
							}
							return false;
						}
						// A filterable column without a filterName adds nothing yet still counts
						// as handled.
						if (!oA.GK(filterName))
						{
							String key = filterName + "[" + comparison.r() + "]";
							AppendValue(parameters, key, operand.LF().j(""));
						}
						return true;
					}
					if (supportEnhancedSql)
					{
						fullyHandled = false;
					}
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// Repeated conditions on the same key are joined with commas: 'a' then 'b' gives 'a,b'.
		/// </summary>
		private void AppendValue(dBA parameters, string key, string value)
		{
			if (parameters.ContainsKey(key))
			{
				string existing = (string)parameters.m(key);
				parameters.Remove(key);
				parameters.x(key, existing + "," + value);
			}
			else
			{
				parameters.x(key, value);
			}
		}
		
		/// <summary>
		/// Stream-mode counterpart of c. Keys are bare lowercased column names with no operator
		/// suffix, and there is no same-column AND check. An unsupported operator throws unless
		/// enhanced SQL is on.
		/// </summary>
		private void BuildStreamParameters(EqF expression, dBA parameters, Tp table)
		{
			if (expression == null)
			{
				return;
			}
			else if (expression is ECJ)
			{
				ECJ logical = (ECJ)(object)expression;
				switch (logical.b())
				{
					case EpK.p:
						break;
					case EpK.J:
						if (supportEnhancedSql)
						{
							fullyHandled = false;
							return;
						}
						else
						{
							throw new Kr("TwitterAttributeBuilder", "The OR operator is not supported unless the SupportEnhancedSql option is enabled.");
						}
					default:
						if (supportEnhancedSql)
						{
							fullyHandled = false;
							return;
						}
						else
						{
							throw new Kr("TwitterAttributeBuilder", "Invalid logical operator. Only the AND operator is supported unless the SupportEnhancedSql option is enabled.");
						}
				}
				BuildStreamParameters(logical.Q(), parameters, table);
				BuildStreamParameters(logical.N(), parameters, table);
			}
			else if (expression is ECK)
			{
				ECK comparison = (ECK)(object)expression;
				Eqv column;
				EqF operand;
				if (comparison.p() is Eqv)
				{
					column = (Eqv)(object)comparison.p();
					operand = comparison.y();
				}
				else if (comparison.y() is Eqv)
				{
					column = (Eqv)(object)comparison.y();
					operand = comparison.p();
				}
				else
				{
					return;
				}
				if (column is ECi)
				{
					if (supportEnhancedSql)
					{
						fullyHandled = false;
						return;
					}
					else
					{
						throw new Kr("TwitterAttributeBuilder", "The Twitter API does not support functions in the filter.");
					}
				}
				String columnName = column.f().ToLower();
				String operatorText = comparison.r();
				// The operator is checked against the metadata of the column as named in the
				// query, before the BackfillCount rename below.
				bool supported = SupportsOperator(hu.Xr(columnName, table), operatorText);
				if (oA.PS(columnName, "BackfillCount"))
				{
					columnName = "count";
				}
				if (supported)
				{
					String value = "";
					try
					{
						if (operand.LF().Q() == (Eru)1)
						{
							value = "";
						}
						else
						{
							Erm operandValue = operand.LF();
							value = operandValue.j("");
						}
					}
					catch (System.Exception error)
					{
						throw new Kr("", dXB.f(error));
					}
					parameters.x(columnName, value);
				}
				else if (supportEnhancedSql)
				{
					fullyHandled = false;
					return;
				}
				else
				{
					throw new Kr(
						"TwitterAttributeBuilder", 
						"The " + columnName + " column does not support the " + operatorText + " operator unless the SupportEnhancedSql option is enabled."
					);
				}
			}
		}

		/// <summary>
		/// Matches the operator text exactly against the comma-separated supportedoperators list;
		/// an empty or missing list supports nothing.
		/// </summary>
		private bool SupportsOperator(EGN column, String operatorText)
		{
			String operators = column.JR("other:supportedoperators");
			if (!oA.GK(operators))
			{
				String[] items = oA.PZ(operators, ",");
				for (int index = 0; index < items.Length; index++)
				{
					String item = items[index];
					if (item.Equals(operatorText))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Defaults to true, so untranslatable conditions fall back instead of throwing until
		/// s(false) is called.
		/// </summary>
		bool supportEnhancedSql = true;

		bool fullyHandled = true;

		/// <summary>
		/// Selects BuildStreamParameters over c inside f; set through m.
		/// </summary>
		bool streamMode = false;

		bool hasIdFilter = false;
	}
}
