/*
 * Condition rewriter for the operands of GOz nodes and GFB negations. Each operand that is not
 * itself a condition is replaced by a GFG comparison of that operand EQ a literal, tagged "PREDICT
 * TRUE". Nested conditions are rewritten recursively, and all other conditions go to the base
 * rewriter.
 */
namespace dpp230u
{
	internal sealed class GJd : GJG
	{
		protected internal override GOJ Do(GOJ condition)
		{
			if (condition is GOz)
			{
				GOz logical = (GOz)condition;
				GOF left = logical.U();
				if (left is GOJ)
				{
					left = Do((GOJ)left);
				}
				else
				{
					left = new GFG(left, GEp.EQ, "PREDICT TRUE", (GOF)new GXs(GXh.q()));
				}
				GOF right = logical.H();
				if (right is GOJ)
				{
					right = Do((GOJ)right);
				}
				else
				{
					right = new GFG(right, GEp.EQ, "PREDICT TRUE", (GOF)new GXs(GXh.q()));
				}
				if (left != logical.U() || right != logical.H())
				{
					return new GOz(left, logical.A(), right);
				}
			}
			else if (condition is GFB)
			{
				GFB negation = (GFB)condition;
				GOF operand = negation.n();
				// A non-condition operand always yields a new negation. Its literal is an explicit
				// BOOLEAN TRUE, whereas GOz operands compare against GXh.q().
				if (!(operand is GOJ))
				{
					GXh literal = new GXh(GXC.BOOLEAN, "TRUE");
					return new GFB(new GFG(operand, GEp.EQ, "PREDICT TRUE", (GOF)new GXs(literal)));
				}
				GOJ inner = Do((GOJ)operand);
				if (inner != operand)
				{
					return new GFB(inner);
				}
			}
			else
			{
				return base.Do(condition);
			}

			return condition;
		}
	}
}
