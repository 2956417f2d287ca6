/*
 * Base tree rewriter for expressions and conditions. Y(GOF) stores the root in n, runs it through
 * the Do overloads, keeps the result for Y() and reports a change when the result is a different
 * object. Do(GOF) separates expressions from conditions, and Do(GOT) dispatches on node type. Each
 * composite overload rewrites its children and rebuilds the node only when a child changed, so
 * subclasses override single overloads and return the same instance to mean unchanged. The field x
 * records the kind of the first node reached and switches to Argument while function arguments are
 * rewritten.
 */
using System;

namespace dpp230u
{
	internal abstract partial class GJG
	{
		protected internal GJG()
		{
			x = GJG.UR.None;
		}

		protected internal GOF n;

		private GOF rewritten;

		/// <summary>
		/// Set to Expression or Condition by Do(GOF) only while still None. Y does not reset it, so
		/// a reused instance keeps the first root's kind.
		/// </summary>
		protected internal GJG.UR x;

		protected internal bool Y(GOF expression)
		{
			n = expression;
			rewritten = Do(n);
			bool changed = rewritten != n;
			return changed;
		}

		protected internal GOF Y()
		{
			GOF result = rewritten;
			return result;
		}

		protected internal virtual GOF Do(GOF expression)
		{
			GOF result = expression;
			if (expression is GOT)
			{
				if (x == GJG.UR.None)
				{
					x = GJG.UR.Expression;
				}
				result = Do((GOT)expression);
			}
			else if (expression is GOJ)
			{
				if (x == GJG.UR.None)
				{
					x = GJG.UR.Condition;
				}
				result = Do((GOJ)expression);
			}

			return result;
		}

		protected internal virtual GOT Do(GOT expression)
		{
			GOT result = expression;
			if (expression is GFF)
			{
				result = Do((GFF)expression);
			}
			else if (expression is GFE)
			{
				result = Do((GFE)expression);
			}
			else if (expression is GTq)
			{
				result = Do((GTq)expression);
			}
			else if (expression is GFU)
			{
				result = Do((GFU)expression);
			}
			else if (expression is GXW)
			{
				result = Do((GXW)expression);
			}

			return result;
		}

		protected internal virtual GOT Do(GFF column)
		{
			GOT result = column;
			return result;
		}

		protected internal virtual GOT Do(GFE function)
		{
			GOn<GOF> arguments = new GOn<GOF>();
			GJG.UR previous = x;
			// Saving and restoring x lets overrides see Argument only for nodes nested inside a
			// call. A nested call restores its own previous value on the way out.
			x = GJG.UR.Argument;
			bool changed = false;
			GOE<GOF> enumerator = function.J().T();
			try
			{
				while (enumerator.MoveNext())
				{
					GOF argument = enumerator.Current;
					GOF rewrittenArgument = Do(argument);
					if (rewrittenArgument != argument)
					{
						changed = true;
					}
					arguments.Add(rewrittenArgument);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			x = previous;
			// The function is rebuilt only when an argument changed; otherwise the same instance is
			// returned.
			if (!changed)
			{
				return function;
			}
			GOT result = new GFE(function.i(), function.W(), arguments, function.PC(), (GTX)null);
			return result;
		}

		/// <summary>
		/// The body is cast to GTE and both sides are rewritten. A new body and a new GTq are built
		/// only if either side comes back as a different object.
		/// </summary>
		protected internal virtual GOT Do(GTq operation)
		{
			GTE body = (GTE)operation.Pe();
			GTE rewrittenBody = body;
			GOF left = body.d();
			GOF right = body.E();
			GOF newLeft = Do(left);
			GOF newRight = Do(right);
			if (newLeft != left || newRight != right)
			{
				rewrittenBody = new GTE(body.i(), newLeft, newRight);
			}
			if (rewrittenBody != body)
			{
				GOT result = new GTq(operation.W(), rewrittenBody);
				return result;
			}
			else
			{
				return operation;
			}
		}

		protected internal virtual GOT Do(GXW expression)
		{
			GOT result = expression;
			return result;
		}

		protected internal virtual GOT Do(GFU expression)
		{
			GOT result = expression;
			return result;
		}

		protected internal virtual GOJ Do(GOJ condition)
		{
			if (condition is GOz)
			{
				GOz logical = (GOz)condition;
				GOF left = logical.U();
				GOF newLeft = Do(left);
				GOF right = logical.H();
				GOF newRight = Do(right);
				if (newLeft != left || newRight != right)
				{
					return new GOz(newLeft, logical.A(), newRight);
				}
			}
			else if (condition is GFG)
			{
				GFG comparison = (GFG)condition;
				GOF left = comparison.q();
				GOF newLeft = Do(left);
				GOF right = comparison.W();
				GOF newRight = Do(right);
				if (newLeft != left || newRight != right)
				{
					return new GFG(newLeft, comparison.Y(), comparison.c(), newRight, comparison.O());
				}
			}
			else if (condition is GFB)
			{
				GFB negation = (GFB)condition;
				GOF operand = Do(negation.n());
				if (operand != negation.n())
				{
					return new GFB(operand);
				}
			}

			return condition;
		}
	}
}
