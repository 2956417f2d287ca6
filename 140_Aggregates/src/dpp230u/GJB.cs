/*
 * Rewrites binary operation nodes into function calls named EXPR. Each call takes the operator as
 * a string literal followed by the rewritten left and right operands, so nested operations become
 * nested EXPR calls.
 */
namespace dpp230u
{
	internal sealed class GJB : GJG
	{
		protected internal override GOF Do(GOF expression)
		{
			GOF result;
			if (expression is GTE)
			{
				GTE operation = (GTE)expression;
				GOF left = operation.d();
				GOF right = operation.E();
				GOn<GOF> arguments = new GOn<GOF>();
				// Argument 0 is the operation's W() held as a string literal, so the operands
				// always sit at positions 1 and 2 in left, right order.
				arguments.Add(new GXs(GXC.STRING, operation.W()));
				arguments.Add(Do(left));
				arguments.Add(Do(right));
				GFE function = new GFE("EXPR", arguments);
				result = function;
			}
			else
			{
				result = base.Do(expression);
			}

			return result;
		}

		protected internal override GOT Do(GTq expression)
		{
			GTE operation = (GTE)expression.Pe();
			GFE function = (GFE)Do((GOF)operation);
			GOT result;
			if (expression.PC())
			{
				// The wrapper's W() is carried onto the new function only when PC() holds;
				// otherwise the three-argument constructor is used.
				result = new GFE(function.i(), expression.W(), function.J(), function.X());
			}
			else
			{
				result = new GFE(function.i(), function.J(), function.X());
			}

			return result;
		}

		protected internal override GOT Do(GFE function)
		{
			GOT result;
			if (YW.QK("EXPR", function.i()) && function.J().B() == 1 && function.J().c(0) is GTE)
			{
				GFE inner = (GFE)Do(function.J().c(0));
				result = new GFE(function.i(), function.W(), inner.J(), function.X());
			}
			else
			{
				result = base.Do(function);
			}

			return result;
		}
	}
}
