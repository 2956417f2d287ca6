/*
 * Query rewriter that finds binary operations in expressions and hands them to GJB, which turns
 * them into EXPR calls. eb(GXr) walks a query's source, its chained next query and its join,
 * running a fresh GJV over the source. It rebuilds the query when any of these changed. eb(GOT)
 * also moves a NEGATE that sits inside a single-argument function passing GJU.W outward, swapping
 * MIN and MAX.
 */
using System;

namespace dpp230u
{
    internal sealed class GJV : lB
	{
		/// <summary>
		/// True for a GTq or GTE reached through function arguments or conditions at any depth.
		/// Null arguments are skipped, and the search stops at the first hit.
		/// </summary>
		private static bool ContainsOperation(GOF expression)
		{
			bool found = false;
			if (expression is GTq)
			{
				found = true;
			}
			else if (expression is GTE)
			{
				found = true;
			}
			else if (expression is GFE)
			{
				GFE function = (GFE)expression;
				GOE<GOF> enumerator = function.J().T();
				try
				{
					while (enumerator.MoveNext())
					{
						GOF argument = enumerator.Current;
						if (argument == null)
						{
							continue;
						}
						found = ContainsOperation(argument);
						if (found)
						{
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
			}
			else if (expression is GOJ)
			{
				found = ConditionContainsOperation((GOJ)expression);
			}

			return found;
		}

		/// <summary>
		/// Only comparisons and GOz nodes are inspected; other conditions give false. A GOz operand
		/// counts only when it is itself a condition or a GFE function.
		/// </summary>
		private static bool ConditionContainsOperation(GOJ condition)
		{
			bool found = false;
			if (condition is GFG)
			{
				GFG comparison = (GFG)condition;
				GOF left = comparison.q();
				GOF right = comparison.W();
				if (ContainsOperation(left) || ContainsOperation(right))
				{
					found = true;
				}
			}
			else if (condition is GOz)
			{
				GOz logical = (GOz)condition;
				if (logical.U() is GOJ)
				{
					found = ConditionContainsOperation((GOJ)logical.U());
				}
				if (!found && logical.U() is GFE)
				{
					found = ContainsOperation(logical.U());
				}
				if (!found && logical.H() is GOJ)
				{
					found = ConditionContainsOperation((GOJ)logical.H());
				}
				if (!found && logical.H() is GFE)
				{
					found = ContainsOperation(logical.H());
				}
			}

			return found;
		}

		protected override GXr eb(GXr query)
		{
			GTz source = query.W();
			GXr next = query.Y();
			GFJ join = query.i();
			bool changed = false;
			if (source != null)
			{
				GJV rewriter = new GJV();
				// The boolean from ef only marks the query for rebuilding; the rebuilt query is
				// given this same source object.
				changed = rewriter.ef(new GTh((GOU)source));
			}
			if (next != null)
			{
				GXr rewritten = eb(next);
				if (rewritten != next)
				{
					next = rewritten;
					changed = true;
				}
			}
			if (join != null)
			{
				GXr joined = eb(join.n());
				GOJ on = eb(join.p());
				if (joined != join.n() || on != join.p())
				{
					join = new GFJ(join.T(), joined, on, join.k(), join.A());
					changed = true;
				}
			}
			if (changed)
			{
				query = new GXr(query.c(), query.J(), query.F(), query.R(), join, next, source, query.q(), query.Gc(), query.GJ());
			}

			GXr result = query;
			return result;
		}

		protected override GOT eb(GOT expression)
		{
			GOT result;
			if (ContainsOperation(expression))
			{
				GJB rewriter = new GJB();
				rewriter.Y((GOF)expression);
				result = (GOT)rewriter.Y();
			}
			else if (expression.Pf() != null && ContainsOperation(expression.Pf()))
			{
				GJB rewriter = new GJB();
				rewriter.Y(expression.Pf());
				// Only Pf() held a binary operation, so that part is rewritten and wrapped in a
				// new GFF that carries the expression's name.
				result = new GFF(expression.i(), rewriter.Y());
			}
			else if (GJU.W(expression))
			{
				GFE function = (GFE)expression;
				if (1 == function.J().B() && function.J().c(0) is GFE)
				{
					GFE inner = (GFE)function.J().c(0);
					if (YW.QK("NEGATE", inner.i()))
					{
						GOF operand = inner.J().c(0);
						// Example: MIN(NEGATE(a)) becomes NEGATE(MAX(a)) and MAX(NEGATE(a))
						// becomes NEGATE(MIN(a)), since the minimum of negated values is the
						// negated maximum. Any other accepted function keeps its name.
						if (YW.QK("MIN", function.i()))
						{
							function = new GFE("MAX", function.W(), function.J());
							function.J().k(0, operand);
						}
						else if (YW.QK("MAX", function.i()))
						{
							function = new GFE("MIN", function.W(), function.J());
							function.J().k(0, operand);
						}
						else
						{
							function.J().k(0, operand);
						}
						// Argument 0 of the inner NEGATE becomes the rebuilt function, and a new
						// NEGATE with the function's W() is built around it.
						inner.J().k(0, function);
						inner = new GFE("NEGATE", function.W(), inner.J());
						result = inner;
					}
					else
					{
						result = base.eb(expression);
					}
				}
				else
				{
					result = base.eb(expression);
				}
			}
			else
			{
				result = base.eb(expression);
			}

			return result;
		}

		protected override GOF eb(GOF expression)
		{
			GOF result;
			if (expression is GTE)
			{
				GJB rewriter = new GJB();
				rewriter.Y(expression);
				result = rewriter.Y();
			}
			else
			{
				result = base.eb(expression);
			}

			return result;
		}
	}
}
