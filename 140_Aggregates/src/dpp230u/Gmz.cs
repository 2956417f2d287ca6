/*
 * Runs the GsJ normalizer over a query and turns the errors it collects into one exception; it
 * also offers static helpers for select lists. R builds an optional GJE tracker from the context,
 * lets the normalizer work on the query and finishes the tracker with H(). It then stores a fatal
 * or common error for Y(). V gives each unaliased function with a unique name an alias. q and
 * RewriteCondition map columns inside expressions and conditions onto matching entries of a column
 * list.
 */
using System;
using System.Collections.Generic;

namespace dpp230u
{
	internal sealed class Gmz
	{
		public Gmz()
		{
		}

		private rB lastError;

		public static bool C = false;

		public GOU R(GEF model, GOU query, qz context)
		{
			Gnn<Exception> errors = new Gnn<Exception>();
			GJE tracker = null;
			if (context != null)
			{
				tracker = new GJE(context);
			}
			GsJ normalizer = new GsJ(model, tracker, errors);
			normalizer.O(query);
			if (tracker != null)
			{
				tracker.H();
			}
			// The returned object is the query that was passed in. Errors are reported through Y()
			// rather than thrown.
			GOU result = query;
			// With no errors, lastError is cleared.
			lastError = null;
			if (errors.oP() > 0)
			{
				lastError = BuildError(errors);
			}
			return result;
		}

		public Exception Y()
		{
			Exception result = lastError;
			return result;
		}

		public static void V(GOn<GOT> expressions)
		{
			Gnn<GFE> functions = new Gnn<GFE>();
			for (int index = 0; index < expressions.B(); index++)
			{
				GOT item = expressions.c(index);
				if (item is GFE)
				{
					functions.Add((GFE)item);
				}
			}
			for (int index = 0; index < expressions.B(); index++)
			{
				GOT item = expressions.c(index);
				if (item is GFE)
				{
					GFE function = (GFE)item;
					if (!function.PC())
					{
						// The count includes the function itself, so 1 means no other GFE in the
						// list shares its name.
						int sameName = 0;
						for (int other = 0; other < functions.oP(); other++)
						{
							GFE candidate = functions.yy(other);
							if (YW.QK(candidate.i(), function.i()))
							{
								sameName++;
							}
						}
						if (1 == sameName)
						{
							// Example: for [SUM(a), SUM(b), COUNT(c)], only COUNT occurs once, so
							// it is replaced by a copy aliased COUNT, or aliased by its W() when
							// V() is UDF. The two SUMs stay as they are.
							bool userDefined = function.V() != null && YW.QK("UDF", function.V());
							string alias = userDefined ? function.W() : function.i();
							GFE aliased = new GFE(function.i(), alias, function.J(), function.X());
							expressions.k(index, aliased);
						}
					}
				}
			}
		}

		public static GOT q(GOT expression, GOn<GOT> columns)
		{
			GOT result = expression;
			if (expression is GFE)
			{
				GFE function = (GFE)expression;
				GOn<GOF> arguments = new GOn<GOF>();
				bool changed = false;
				GOE<GOF> enumerator = function.J().T();
				try
				{
					while (enumerator.MoveNext())
					{
						GOF argument = enumerator.Current;
						if (argument is GOT)
						{
							GOT rewritten = q((GOT)argument, columns);
							arguments.Add(rewritten);
							if (rewritten != argument)
							{
								changed = true;
							}
						}
						else if (argument is GOJ)
						{
							GOJ rewritten = RewriteCondition((GOJ)argument, columns);
							arguments.Add(rewritten);
							if (rewritten != argument)
							{
								changed = true;
							}
						}
						else
						{
							arguments.Add(argument);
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
				if (changed)
				{
					result = new GFE(function.i(), function.W(), arguments, function.X());
				}
			}
			else if (expression is GTq)
			{
				GTq operation = (GTq)expression;
				GTE body = (GTE)operation.Pe();
				GOF left = body.d();
				GOF right = body.E();
				if (left is GOT)
				{
					left = q((GOT)left, columns);
				}
				if (right is GOT)
				{
					right = q((GOT)right, columns);
				}
				// Unlike function calls, an operation wrapper is always rebuilt, even when neither
				// side changed.
				result = new GTq(operation.W(), new GTE(body.i(), left, right));
			}
			else if (expression is GXm)
			{
				// kept unchanged
			}
			else if (expression is GFF)
			{
				GFF column = (GFF)expression;
				if (column.PC())
				{
					// A column with PC() is rebuilt from its Pb() and name only.
					result = new GFF(column.Pb(), column.i());
				}
				else
				{
					GJr matcher = new GJr();
					GOT match = null;
					GOE<GOT> candidates = columns.T();
					try
					{
						while (candidates.MoveNext())
						{
							GOT candidate = candidates.Current;
							// The first candidate that GJr.Cy accepts wins. With no match, the
							// column is returned unchanged.
							if (matcher.Cy(column, candidate))
							{
								match = candidate;
								break;
							}
						}
					}
					finally
					{
						if (candidates != null)
						{
							((IDisposable)candidates).Dispose();
						}
					}
					if (match is GFF)
					{
						if (column.Pb() != null)
						{
							// A matched column takes the candidate's name, keeping this column's
							// Pb() when set and the candidate's otherwise.
							result = new GFF(column.Pb(), match.i());
						}
						else
						{
							result = new GFF(match.Pb(), match.i());
						}
					}
					else if (match is GFE && match.PC())
					{
						// A matched function with PC() is copied with false as the fourth
						// argument; any other match replaces the column as it is.
						result = new GFE(match.i(), match.W(), ((GFE)match).J(), false, ((GFE)match).X());
					}
					else if (match != null)
					{
						result = match;
					}
				}
			}

			return result;
		}

		private static GOJ RewriteCondition(GOJ condition, GOn<GOT> columns)
		{
			GOJ result = condition;
			if (condition is GOz)
			{
				GOz logical = (GOz)condition;
				GOF left = logical.U();
				GOF right = logical.H();
				if (left is GOJ)
				{
					left = RewriteCondition((GOJ)left, columns);
				}
				if (right is GOJ)
				{
					right = RewriteCondition((GOJ)right, columns);
				}
				// GOz nodes and comparisons are always rebuilt, while GFV and GFd pass through. A
				// negation is rebuilt only when its operand is a condition.
				result = new GOz(left, logical.A(), right);
			}
			else if (condition is GFV)
			{
				// kept unchanged
			}
			else if (condition is GFB)
			{
				GFB negation = (GFB)condition;
				GOF operand = negation.n();
				if (operand is GOJ)
				{
					GOJ rewritten = RewriteCondition((GOJ)operand, columns);
					result = new GFB(rewritten);
				}
			}
			else if (condition is GFd)
			{
				// kept unchanged
			}
			else if (condition is GFG)
			{
				GFG comparison = (GFG)condition;
				GOF left = comparison.q();
				GOF right = comparison.W();
				if (left is GOT)
				{
					left = q((GOT)left, columns);
				}
				if (right is GOT)
				{
					right = q((GOT)right, columns);
				}
				result = new GFG(left, comparison.Y(), comparison.c(), right);
			}

			return result;
		}

		private static rB BuildError(IList<Exception> errors)
		{
			BBB message = new BBB();
			bool fatal = false;
			foreach (Exception error in errors)
			{
				// The separator YW.aud goes between messages; it is skipped while message.J() is
				// still 0.
				if (message.J() > 0)
				{
					message.Mj(YW.aud);
				}
				message.Mj(YW.qI(error));
				// An entry counts as fatal when it or its inner exception passes g, and a single
				// fatal entry makes the whole result fatal.
				if (g(error))
				{
					fatal = true;
				}
				else if (g(error.InnerException))
				{
					fatal = true;
				}
			}
			rB result;
			if (fatal)
			{
				result = GmC.s("Fatal error on normalization", message.ToString(), new object[0]);
			}
			else
			{
				result = GmC.s("Common error on normalization", message.ToString(), new object[0]);
			}

			return result;
		}

		public static bool g(Exception exception)
		{
			bool fatal;
			// Net effect: every rB is fatal except one whose F() matches Normalization No Support
			// Exception. Non-rB exceptions give false, and so does null, so a missing
			// InnerException simply yields false.
			if (exception is rB && YW.QK("Column Ambiguous Exception", ((rB)exception).F()))
			{
				fatal = true;
			}
			else if (exception is rB && YW.QK("Table Ambiguous Exception", ((rB)exception).F()))
			{
				fatal = true;
			}
			else if (exception is rB && !YW.QK("Normalization No Support Exception", ((rB)exception).F()))
			{
				fatal = true;
			}
			else
			{
				fatal = false;
			}

			return fatal;
		}
	}
}
