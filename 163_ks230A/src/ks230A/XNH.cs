/*
 * Rewrites column expressions so that columns can be read back from a table by alias.
 * AreEquivalent compares expression trees by structure, and FindMatchingColumn uses it, with a
 * name check, to find a column in a select list. P groups equivalent columns and finds or adds a
 * select-list entry for each through T. It returns a column-to-alias map, which y applies by
 * rebuilding an expression tree. F instead hands each column straight to T, which decides whether
 * the column can be served, maps some functions through functionMap and appends the column's
 * output form.
 */
using System;

namespace ks230A
{
	internal class XNH : XNS
	{

		public XNH(XNy b) : base(b)
		{
		}

		/// <summary>
		/// Gx here returns null for any query; XNM, a subclass, overrides it with a real rewrite.
		/// </summary>
		protected override PdC Gx(XNy query, Xbt options)
		{
			PdC result = null;
			return result;
		}

		/// <summary>
		/// Replace any mapped source column with its target inside a SQL fragment.
		/// </summary>
		protected static Pot y(Pot expression, Xjj<Por, Por> replacements)
		{
			PQw function;
			PoN<Pot> arguments;
			Pot argument;
			Pot replaced;
			PQw newFunction;
			PQC binary;
			Pot left;
			Pot right;
			PQC newBinary;
			PQi other;
			PQi newOther;
			PQy unary;
			Pot operand;
			PQy newUnary;
			PQd list;
			Pot[] items;
			int count;
			PQd newList;
			// The map lookup runs before any type test, so a mapped function or expression column
			// is swapped as a whole and its arguments are not visited.
			bool flag = expression is Por && replacements.ContainsKey((Por)expression);
			if (flag)
			{
				return replacements.s((Por)expression);
			}
			else
			{
				// PwF and Pdk nodes come back as the same instance, with no copy.
				flag = expression is PwF || expression is Pdk;
				if (flag)
				{
					return expression;
				}
				else
				{
					flag = expression is PQw;
					if (flag)
					{
						// Each argument is rewritten recursively into a fresh list, and the new
						// PQw keeps the function's X() and k() from its Por view.
						function = (PQw)expression;
						arguments = new PoN<Pot>();
						Pow<Pot> enumerator = function.X().F();
						try
						{
							while (enumerator.MoveNext())
							{
								argument = enumerator.Current;
								replaced = XNH.y(argument, replacements);
								arguments.Add(replaced);
							}
						}
						finally
						{
							if (enumerator != null)
							{
								((IDisposable)enumerator).Dispose();
							}
						}
						// A new node is built even when no argument changed.
						newFunction = new PQw(((Por)function).X(), ((Por)function).k(), arguments);
						return newFunction;
					}
					else
					{
						flag = expression is PQC;
						if (flag)
						{
							// Both operands are rewritten recursively and the operator C() is
							// carried over; the PQi branch below does the same with b().
							binary = (PQC)expression;
							left = XNH.y(binary.v(), replacements);
							right = XNH.y(binary.q(), replacements);
							newBinary = new PQC(left, binary.C(), right);
							return newBinary;
						}
						else
						{
							flag = expression is PQi;
							if (flag)
							{
								other = (PQi)expression;
								left = XNH.y(other.X(), replacements);
								right = XNH.y(other.k(), replacements);
								newOther = new PQi(left, other.b(), right);
								return newOther;
							}
							else
							{
								flag = expression is PQy;
								if (flag)
								{
									// Only the rewritten operand is passed to the new PQy.
									unary = (PQy)expression;
									operand = XNH.y(unary.W(), replacements);
									newUnary = new PQy(operand);
									return newUnary;
								}
								else
								{
									flag = expression is PQd;
									if (flag)
									{
										list = (PQd)expression;
										// items has the same length as the source array and count
										// rises with index, so the slots are filled in order.
										items = new Pot[list.X().Length];
										count = 0;
										Pot[] source = list.X();
										for (int index = 0; index < source.Length; index++)
										{
											argument = source[index];
											replaced = XNH.y(argument, replacements);
											items[count++] = replaced;
										}
										newList = new PQd(items);
										return newList;
									}
									else
									{
										// Any other node type is returned as is, so columns nested
										// inside it are not replaced.
										return expression;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Scans candidates in order and returns the first match, or null. A match is a candidate
		/// whose k() agrees with column.X() under XwH.l, unless both are PQw, or one that
		/// AreEquivalent judges equal to column.
		/// </summary>
		private static Por FindMatchingColumn(Por column, PoN<Por> candidates)
		{
			Por candidate;
			Pow<Por> enumerator = candidates.F();
			bool flag;
			try
			{
				while (enumerator.MoveNext())
				{
					candidate = enumerator.Current;
					flag = XwH.l(candidate.k(), column.X());
					if (flag)
					{
						// Two PQw functions are not matched on that name alone; they fall through
						// to the structural test below.
						flag = candidate is PQw && column is PQw;
						if (!flag)
						{
							return candidate;
						}
					}
					flag = XNH.AreEquivalent(candidate, column);
					if (flag)
					{
						return candidate;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return null;
		}

		/// <summary>
		/// Test the structural equivalence of two column specifications.
		/// </summary>
		private static bool AreEquivalent(Pot left, Pot right)
		{
			PQw leftFunction, rightFunction;
			PoN<Pot> leftArguments, rightArguments;
			PwF leftLiteral, rightLiteral;
			Pdz leftValue, rightValue;
			PQy leftUnary, rightUnary;
			PQd leftList, rightList;
			bool result;
			// PQt columns are compared only by X(); their table and alias are not looked at.
			bool flag = left is PQt && right is PQt;
			if (flag)
			{
				result = XwH.l(((PQt)left).X(), ((PQt)right).X());
				return result;
			}
			else
			{
				flag = left is PQw && right is PQw;
				if (flag)
				{
					leftFunction = (PQw)left;
					rightFunction = (PQw)right;
					// Functions must agree on X(), on argument count and on each argument by
					// position; their k() aliases are ignored.
					flag = XwH.l(((Por)leftFunction).X(), ((Por)rightFunction).X());
					if (!flag)
					{
						result = false;
						return result;
					}
					else
					{
						leftArguments = leftFunction.X();
						rightArguments = rightFunction.X();
						flag = leftArguments.y() == rightArguments.y();
						if (!flag)
						{
							result = false;
							return result;
						}
						else
						{
							for (int index = 0; index < leftArguments.y(); index++)
							{
								flag = XNH.AreEquivalent(leftArguments.v(index), rightArguments.v(index));
								if (!flag)
								{
									result = false;
									return result;
								}
							}
							result = true;
							return result;
						}
					}
				}
				else
				{
					flag = left is PQS && right is PQS;
					if (flag)
					{
						// PQS pairs are compared through their Tx() values.
						result = XNH.AreEquivalent(((PQS)left).Tx(), ((PQS)right).Tx());
						return result;
					}
					else
					{
						flag = left is PwF && right is PwF;
						if (flag)
						{
							leftLiteral = (PwF)left;
							rightLiteral = (PwF)right;
							// When both literals report U(), then W(), i() and R() must all agree,
							// with two null R() values counting as equal. If either literal lacks
							// U(), their AZ() values are compared by l() and P() instead.
							flag = leftLiteral.U() && rightLiteral.U();
							if (flag)
							{
								flag = leftLiteral.W() == rightLiteral.W();
								if (!flag)
								{
									result = false;
									return result;
								}
								else
								{
									flag = XwH.l(leftLiteral.i(), rightLiteral.i());
									if (!flag)
									{
										result = false;
										return result;
									}
									else
									{
										result = (leftLiteral.R() == null && rightLiteral.R() == null) || (leftLiteral.R() != null && leftLiteral.R().Equals(rightLiteral.R()));
										return result;
									}
								}
							}
							else
							{
								leftValue = leftLiteral.AZ();
								rightValue = rightLiteral.AZ();
								result = leftValue.l() == rightValue.l() && ((leftValue.P() == null && rightValue.P() == null) || (leftValue.P() != null && leftValue.P().Equals(rightValue.P())));
								return result;
							}
						}
						else
						{
							flag = left is PQC && right is PQC;
							if (flag)
							{
								// Operands are compared in order, so a PQC of a and b is not
								// equivalent to one of b and a; the PQi branch follows the same
								// rule with b().
								result = ((PQC)left).C() == ((PQC)right).C() && XNH.AreEquivalent(((PQC)left).v(), ((PQC)right).v()) && XNH.AreEquivalent(((PQC)left).q(), ((PQC)right).q());
								return result;
							}
							else
							{
								flag = left is PQi && right is PQi;
								if (flag)
								{
									result = ((PQi)left).b() == ((PQi)right).b() && XNH.AreEquivalent(((PQi)left).X(), ((PQi)right).X()) && XNH.AreEquivalent(((PQi)left).k(), ((PQi)right).k());
									return result;
								}
								else
								{
									flag = left is PQy && right is PQy;
									if (flag)
									{
										leftUnary = (PQy)left;
										rightUnary = (PQy)right;
										result = XNH.AreEquivalent(leftUnary.W(), rightUnary.W());
										return result;
									}
									else
									{
										flag = left is PQd && right is PQd;
										if (flag)
										{
											leftList = (PQd)left;
											rightList = (PQd)right;
											flag = leftList.X().Length == rightList.X().Length;
											if (!flag)
											{
												result = false;
												return result;
											}
											else
											{
												for (int index = 0; index < leftList.X().Length; index++)
												{
													flag = XNH.AreEquivalent(leftList.X()[index], rightList.X()[index]);
													if (!flag)
													{
														result = false;
														return result;
													}
												}
												result = true;
												return result;
											}
										}
										else
										{
											// Pairs of different node types, and types not listed
											// above such as Pdk, are never equivalent.
											result = false;
											return result;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		private static Por CloneWithGeneratedAlias(Por column)
		{
			// The fresh alias comes from XNS.t. PQw and PQt copies take it and pass true as an
			// extra flag; any other type is copied via AD() and keeps its own alias.
			string alias = XNS.t("HPC0123456789");
			Por clone;
			bool flag = column is PQw;
			if (flag)
			{
				clone = new PQw(column.X(), alias, (PoN<Pot>)((PQw)column).X().AD(), true, ((PQw)column).k());
			}
			else
			{
				flag = column is PQt;
				if (flag)
				{
					clone = new PQt(column.TL(), column.X(), alias, column.Tc(), true);
				}
				else
				{
					clone = (Por)column.AD();
				}
			}
			return clone;
		}

		/// <summary>
		/// Decides whether column can be served from table and, unless skipSelect, appends its
		/// output form to output. Returns false for a PQw whose XNS.k info is null. For an MD()
		/// function with a functionMap, it also returns false when the info lacks MQ() or the
		/// upper-cased MA() name is not a key.
		/// </summary>
		internal static bool T(XNy query, Por column, bool skipSelect, Xjj<string, string> functionMap, PdM table, PoN<Por> output, PoN<Por> used, bool hasStar, PoN<Por> replaced)
		{
			Por replacement = null;
			bool available = true;
			PQw function;
			dN info;
			bool mapped;
			string name, alias;
			Por argument;
			PoN<Pot> arguments;
			bool result;
			bool flag = column is PQw;
			if (flag)
			{
				function = (PQw)column;
				info = XNS.k(function, query);
				flag = info == null;
				if (flag)
				{
					result = false;
					return result;
				}
				flag = !info.MQ();
				if (flag)
				{
					available = false;
				}
				flag = info.MD();
				if (flag)
				{
					// mapped starts as skipSelect, so a function that is already being skipped is
					// recorded in replaced even without a map.
					mapped = skipSelect;
					flag = functionMap != null;
					if (flag)
					{
						flag = available;
						if (!flag)
						{
							result = false;
							return result;
						}
						// Example: if MA() gives count and functionMap maps COUNT to SUM, a
						// function aliased c becomes SUM over a new PQt for column c of table,
						// still aliased c. skipSelect is then cleared so the new function is
						// written to output.
						name = info.MA().ToUpper();
						flag = functionMap.ContainsKey(name);
						if (!flag)
						{
							result = false;
							return result;
						}
						name = (string)functionMap.s(name);
						alias = XNS.t("HPC0123456789");
						argument = new PQt(table, ((Por)function).k(), alias, (Pot)null, false);
						arguments = new PoN<Pot>();
						arguments.Add(argument);
						replacement = new PQw(name, ((Por)function).k(), arguments);
						mapped = true;
						skipSelect = false;
					}
					flag = mapped && replaced != null;
					if (flag)
					{
						replaced.Add(function);
					}
				}
			}
			// A column whose function info lacks MQ() is not added to used, though it can still
			// reach output.
			flag = available && used != null;
			if (flag)
			{
				used.Add(column);
			}
			flag = !skipSelect;
			if (flag)
			{
				flag = replacement == null;
				if (flag)
				{
					// With no replacement, a column whose k() is "*" becomes a PwX over table.
					// Other columns become a PQt of table and k(), or nothing when hasStar is set.
					replacement = XwH.l(column.k(), "*") ? (Por)new PwX(table) : (hasStar ? null : new PQt(table, column.k()));
				}
				flag = replacement != null;
				if (flag)
				{
					output.Add(replacement);
				}
			}
			result = true;
			return result;
		}

		/// <summary>
		/// Runs T on each column with skipSelect false and stops with false at the first rejection.
		/// Columns found in query.j((Pzg)11) get a null used list, so they reach output but are not
		/// tracked.
		/// </summary>
		protected static bool F(XNy query, PoN<Por> columns, PdM table, PoN<Por> output, PoN<Por> used, Xjj<string, string> functionMap, PoN<Por> replaced)
		{
			PjN<object> excluded = query.j((Pzg)11);
			bool hasStar = false;
			Por column;
			bool track;
			object item;
			bool result;
			Pow<Por> enumerator = columns.F();
			bool flag;
			try
			{
				while (enumerator.MoveNext())
				{
					column = enumerator.Current;
					// The first pass only sets hasStar, which T needs before any column is
					// handled.
					flag = XwH.l(column.X(), "*");
					if (flag)
					{
						hasStar = true;
						break;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			enumerator = columns.F();
			try
			{
				while (enumerator.MoveNext())
				{
					column = enumerator.Current;
					track = true;
					flag = excluded != null;
					if (flag)
					{
						lXr<object> items = excluded.n();
						try
						{
							while (items.MoveNext())
							{
								item = items.Current;
								// Membership in the excluded list is tested by reference, not by
								// equivalence.
								flag = item == (object)column;
								if (flag)
								{
									track = false;
									break;
								}
							}
						}
						finally
						{
							if (items != null)
							{
								((IDisposable)items).Dispose();
							}
						}
					}
					flag = XNH.T(query, column, false, functionMap, table, output, track ? used : null, hasStar, replaced);
					if (!flag)
					{
						result = false;
						return result;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			result = true;
			return result;
		}

		/// <summary>
		/// Builds a map from each column in columns to a bare PQt naming the alias under which
		/// selectList provides it. An unmatched column gets a cloned, aliased entry offered to T,
		/// unless the select list has a star and the column is not a function. Columns left without
		/// an alias are kept out of the map, so y leaves them alone.
		/// </summary>
		protected static Xjj<Por, Por> P(XNy query, PoN<Por> columns, PdM table, PoN<Por> output, PoN<Por> selectList, Xjj<string, string> functionMap, PoN<Por> replaced)
		{
			bool hasStar = false;
			Por column;
			int[] duplicateOf;
			string[] aliases;
			Por current;
			string alias;
			Por match, aliased;
			Xjj<Por, Por> mapping;
			Pow<Por> enumerator = selectList.F();
			bool flag;
			try
			{
				while (enumerator.MoveNext())
				{
					column = enumerator.Current;
					flag = XwH.l(column.X(), "*");
					if (flag)
					{
						hasStar = true;
						break;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			// duplicateOf holds a 1-based index of an earlier equivalent column, with 0 meaning
			// none. Example: if columns 0, 1 and 2 are all equivalent, entry 1 becomes 1 and entry
			// 2 ends at 2, since the last earlier match wins. Both still resolve to column 0's
			// alias because aliases are filled in index order.
			duplicateOf = new int[columns.y()];
			for (int outer = 0; outer < columns.y(); outer++)
			{
				for (int inner = outer + 1; inner < columns.y(); inner++)
				{
					flag = XNH.AreEquivalent(columns.v(outer), columns.v(inner));
					if (flag)
					{
						duplicateOf[inner] = outer + 1;
					}
				}
			}
			aliases = new string[columns.y()];
			for (int index = 0; index < columns.y(); index++)
			{
				current = columns.v(index);
				flag = duplicateOf[index] > 0;
				if (flag)
				{
					aliases[index] = aliases[duplicateOf[index] - 1];
				}
				else
				{
					match = XNH.FindMatchingColumn(current, selectList);
					flag = match == null;
					if (flag)
					{
						flag = !hasStar || current is PQw;
						if (flag)
						{
							aliased = XNH.CloneWithGeneratedAlias(current);
							alias = aliased.k();
							// selectList is passed as the used list, so the clone is added to it,
							// and later columns in this loop can match it.
							// When T rejects the clone, no alias is mapped.
							if (!XNH.T(query, aliased, true, functionMap, table, output, selectList, hasStar, replaced))
							{
								// The clone's alias is dropped so this column stays out of the
								// map.
								alias = null;
							}
						}
						else
						{
							// A plain column under a star gets no alias.
							alias = null;
						}
					}
					else
					{
						// A matched select-list entry lends its k() alias.
						alias = match.k();
					}
					aliases[index] = alias;
				}
			}
			mapping = new Xjj<Por, Por>();
			for (int index = 0; index < columns.y(); index++)
			{
				alias = aliases[index];
				flag = alias != null;
				if (flag)
				{
					column = columns.v(index);
					// The value is a PQt with no table whose two names are both the alias, keyed
					// on the column object from columns.
					mapping.C(column, new PQt((PdM)null, alias, alias, (Pot)null, false));
				}
			}
			return mapping;
		}
	}
}
