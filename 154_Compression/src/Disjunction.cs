/*
 * Holds alternative terms over one key and builds new disjunctions from them: Combine appends both
 * sides' terms, CrossCombine pairs every term of one side with every term of the other, and
 * StripMatching drops the predicates that compare the key. Each builder calls Q(mode) on the terms
 * it reads and returns null as soon as a call yields null. In mode R1, Reduce and CrossCombine
 * also pass each kept term through k with the key. BuildText renders the terms as an OR of
 * AND-chains.
 */
using System;

namespace Compression
{
	internal class Disjunction : ItemList<PAP>
	{
		public PAX Key;

		/// <summary>
		/// Starts with no terms; Reduce, CrossCombine and Combine use it when a result must exist
		/// before any term is added.
		/// </summary>
		private Disjunction(PAX key)
		{
			Key = key;
		}

		public Disjunction(PAX key, PAP term)
		{
			Key = key;
			Add(term);
		}

		public PAX GetKey()
		{
			return Key;
		}

		private bool IsKeyComparison(PAH predicate)
		{
			bool result = false;
			// Only predicates whose h() equals Key count, and only for Equal and the four ordering
			// operators; any other operator gives false.
			if (Key.Equals(predicate.h()))
			{
				switch (predicate.j())
				{
				case BinaryOperator.Equal:
				case BinaryOperator.LessThan:
				case BinaryOperator.LessThanOrEqual:
				case BinaryOperator.GreaterThan:
				case BinaryOperator.GreaterThanOrEqual:
					result = true;
					break;
				default:
					result = false;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// A null from Q aborts with null, while a null from k drops just that term; a term with
		/// bC() of 0 creates the result but is not added, and a later dropped term resets a
		/// still-empty result to null.
		/// </summary>
		private Disjunction Reduce(Pcg mode, Pcq context, PcP state)
		{
			Disjunction disjunction = null;
			foreach (PAP item in i())
			{
				PAP term = item.Q(mode);
				if (term == null)
				{
					return null;
				}
				if (mode == Pcg.R1)
				{
					term = term.k(GetKey(), context, state);
				}
				if (term != null)
				{
					if (disjunction == null)
					{
						disjunction = new Disjunction(GetKey());
					}
					if (term.bC() > 0)
					{
						disjunction.Add(term);
					}
				}
				if (term == null && disjunction != null && disjunction.bC() == 0)
				{
					disjunction = null;
				}
			}
			return disjunction;
		}

		/// <summary>
		/// A null other gives null rather than this side. Terms are appended this side first, then
		/// other's, so 2 and 3 terms give 5, with no k step in any mode.
		/// </summary>
		public Disjunction Combine(Disjunction other, Pcg mode, Pcq context, PcP state)
		{
			if (other == null)
			{
				return null;
			}
			Disjunction disjunction = null;
			foreach (PAP item in i())
			{
				PAP term = item.Q(mode);
				if (term == null)
				{
					return null;
				}
				if (disjunction == null)
				{
					disjunction = new Disjunction(GetKey(), term);
				}
				else
				{
					disjunction.Add(term);
				}
			}
			foreach (PAP item2 in other.i())
			{
				PAP term2 = item2.Q(mode);
				if (term2 == null)
				{
					return null;
				}
				if (disjunction == null)
				{
					disjunction = new Disjunction(GetKey(), term2);
				}
				else
				{
					disjunction.Add(term2);
				}
			}
			// Two empty sides give an empty Disjunction.
			if (disjunction == null)
			{
				disjunction = new Disjunction(GetKey());
			}
			Pfb.m(disjunction != null, "wrong disjunction");
			return disjunction;
		}

		/// <summary>
		/// Builds the pairwise product: 2 terms here and 3 in other give up to 6 merged terms. A
		/// null other falls back to Reduce on this side alone.
		/// </summary>
		public Disjunction CrossCombine(Disjunction other, Pcg mode, Pcq context, PcP state)
		{
			if (other == null)
			{
				return Reduce(mode, context, state);
			}
			Disjunction disjunction = null;
			foreach (PAP item in i())
			{
				foreach (PAP item2 in other.i())
				{
					// Q runs inside the inner loop, so each term of this side goes through Q once
					// per term of other.
					PAP left = item.Q(mode);
					PAP right = item2.Q(mode);
					PAP merged;
					if (left == null)
					{
						// Only a pair whose two sides both give null makes the whole result null;
						// one null side lets the other stand alone.
						if (right == null)
						{
							return null;
						}
						merged = right;
					}
					else if (right == null)
					{
						merged = left;
					}
					else
					{
						// right's predicates are added into the object left refers to, so the
						// pair's term is left AND right.
						merged = left;
						foreach (PAH item3 in right.i())
						{
							merged.Add(item3);
						}
					}
					if (merged != null)
					{
						if (mode == Pcg.R1)
						{
							merged = merged.k(GetKey(), context, state);
						}
						if (merged != null)
						{
							if (disjunction == null)
							{
								disjunction = new Disjunction(GetKey());
							}
							if (merged.bC() > 0)
							{
								disjunction.Add(merged);
							}
						}
					}
					if (merged == null && disjunction != null && disjunction.bC() == 0)
					{
						disjunction = null;
					}
				}
			}
			return disjunction;
		}

		public bool HasSameKey(Disjunction other)
		{
			// True only when k returns 0 for the two keys.
			return Key.k(other.Key) == 0;
		}

		public Disjunction StripMatching(Pcg mode)
		{
			Disjunction disjunction = null;
			foreach (PAP item in i())
			{
				PAP remaining = null;
				foreach (PAH item2 in item.i())
				{
					if (IsKeyComparison(item2))
					{
						continue;
					}
					if (remaining == null)
					{
						remaining = new PAP();
					}
					remaining.Add(item2);
				}
				// A term made only of key comparisons leaves nothing and makes the whole result
				// null, as does a null from Q below; the term stored is the stripped list, and Q's
				// result serves only as the null test.
				if (remaining == null)
				{
					return null;
				}
				PAP reduced = remaining.Q(mode);
				if (reduced == null)
				{
					return null;
				}
				if (disjunction == null)
				{
					disjunction = new Disjunction(GetKey(), remaining);
				}
				else
				{
					disjunction.Add(remaining);
				}
			}
			return disjunction;
		}

		/// <summary>
		/// Renders as (c op v1 AND c op v2 ...) OR (...) over the key column. Any comparison
		/// without a value expression stops the build and gives null.
		/// </summary>
		public string BuildText()
		{
			// Every comparison uses this expression from the key as its left side.
			ExpressionNode2 statement = GetKey().j().gL();
			Direction srcTree = null;
			Direction value = null;
			foreach (PAP item2 in i())
			{
				Direction q2 = null;
				foreach (PAH item in item2.i())
				{
					ExpressionNode2 column2 = item.y();
					if (column2 == null)
					{
						srcTree = null;
						break;
					}
					srcTree = new ComparisonExpression(statement, item.j(), column2);
					if (q2 == null)
					{
						// Predicates fold left within a term: p1, then (p1 AND p2), then ((p1 AND
						// p2) AND p3).
						q2 = srcTree;
					}
					else
					{
						srcTree = new LogicalExpression(q2, LogicalOperator.And, srcTree);
						q2 = srcTree;
					}
				}
				// A predicate without a value leaves srcTree null and ends both loops, so the text
				// is null; no terms at all also give null.
				if (srcTree == null)
				{
					break;
				}
				if (value == null)
				{
					value = srcTree;
					continue;
				}
				// Terms fold the same way: {c=1 AND c<5} then {c>9} give ((c=1 AND c<5) OR c>9).
				srcTree = new LogicalExpression(value, LogicalOperator.Or, srcTree);
				value = srcTree;
			}
			return (srcTree != null) ? HgO.j().z(srcTree) : null;
		}

		public bool IsEmpty()
		{
			// True when there are no terms or every term's bC() is 0.
			foreach (PAP item in i())
			{
				if (item.bC() > 0)
				{
					return false;
				}
			}
			return true;
		}
	}
}
