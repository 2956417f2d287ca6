/*
 * Recognises a chain of ERE nodes joined only by the EQUAL operator, optionally wrapped in an ERx,
 * and replaces it with one CONCAT call over the chain's leaves. wx only tests the shape. wO
 * collects the leaves, rewrites each through EQs.g with itself, and builds the call.
 */
namespace sx230X
{
	internal sealed class EQY : EQc
	{
		public bool wx(EvT expression, EvT parent)
		{
			bool result = CollectChainOperands(expression, null);
			return result;
		}

		/// <summary>
		/// Leaves are collected left to right: (a EQUAL b) EQUAL c gives [a, b, c]. An ERE with
		/// another operator anywhere in the chain makes the result false, though leaves met before
		/// it may already be in operands.
		/// </summary>
		private bool CollectChainOperands(EvT expression, EIZ<EvT> operands)
		{
			ERE binary = null;
			if (expression is ERx && ((ERx)expression).Ty() is ERE)
			{
				binary = (ERE)((ERx)expression).Ty();
			}
			else if (expression is ERE)
			{
				binary = (ERE)expression;
			}
			else
			{
				return false;
			}
			if (binary.a() != ERd.EQUAL)
			{
				return false;
			}
			bool leftMatches = true;
			if (binary.k() is ERE)
			{
				leftMatches = CollectChainOperands(binary.k(), operands);
			}
			else if (operands != null)
			{
				operands.Add(binary.k());
			}
			bool rightMatches = true;
			if (binary.n() is ERE)
			{
				rightMatches = CollectChainOperands(binary.n(), operands);
			}
			else if (operands != null)
			{
				operands.Add(binary.n());
			}
			return leftMatches && rightMatches;
		}

		public EvT wO(EvT expression, EvT parent)
		{
			if (expression is ERx)
			{
				EvW column = (EvW)expression;
				ERE inner = (ERE)column.Ty();
				EvT rewrittenInner = wO(inner, column);
				// Returning the same object signals no change, since callers such as EQW compare
				// by reference.
				if (rewrittenInner == inner)
				{
					return column;
				}
				if (column.Tx() && rewrittenInner is EgE)
				{
					return new EgE(((EgE)rewrittenInner).r(), column.m(), ((EgE)rewrittenInner).Y());
				}
				return rewrittenInner;
			}
			EIZ<EvT> operands = new EIZ<EvT>();
			if (CollectChainOperands(expression, operands))
			{
				for (int i = 0; i < operands.a(); i++)
				{
					EvT operand = operands.o(i);
					EvT rewrittenOperand = EQs.g(operand, expression, this);
					if (rewrittenOperand != operand)
					{
						operands.u(i, rewrittenOperand);
					}
				}
				return new EgE("CONCAT", operands);
			}
			return expression;
		}
	}
}
