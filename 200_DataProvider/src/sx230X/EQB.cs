/*
 * Rewrites a condition tree. Combining nodes (Evh) are rebuilt around their recursively rewritten
 * sides. A comparison (Evo) whose left operand is an EgT and right operand an Epl has its operator
 * mirrored, while both operands keep their positions. Anything else passes through unchanged.
 */
namespace sx230X
{
	internal sealed class EQB : hU
	{
		protected override Eva NR(Eva condition)
		{
			Eva result = SwapComparisons(condition);
			return result;
		}

		private static Eva SwapComparisons(Eva condition)
		{
			Eva result = condition;
			if (condition is Evh)
			{
				Evh combined = (Evh)condition;
				EvT left = combined.d();
				EvT right = combined.P();
				if (left is Eva)
				{
					left = SwapComparisons((Eva)left);
				}
				if (right is Eva)
				{
					right = SwapComparisons((Eva)right);
				}
				// The Evh is rebuilt even when neither side changed; sides that are not Eva are
				// kept as they are.
				result = new Evh(left, combined.i(), right);
			}
			else if (condition is Evo)
			{
				Evo comparison = (Evo)condition;
				if (comparison.m() is EgT && comparison.n() is Epl)
				{
					// LESS becomes GREATER and GREATER_EQUAL becomes LESS_EQUAL. EQUAL and
					// NOT_EQUAL only yield a fresh node with the same operator, and any other
					// operator keeps the original node.
					switch (comparison.C())
					{
					case EJg.LESS:
						result = new Evo(comparison.m(), EJg.GREATER, comparison.n());
						break;
					case EJg.LESS_EQUAL:
						result = new Evo(comparison.m(), EJg.GREATER_EQUAL, comparison.n());
						break;
					case EJg.EQUAL:
						result = new Evo(comparison.m(), EJg.EQUAL, comparison.n());
						break;
					case EJg.GREATER:
						result = new Evo(comparison.m(), EJg.LESS, comparison.n());
						break;
					case EJg.GREATER_EQUAL:
						result = new Evo(comparison.m(), EJg.LESS_EQUAL, comparison.n());
						break;
					case EJg.NOT_EQUAL:
						result = new Evo(comparison.m(), EJg.NOT_EQUAL, comparison.n());
						break;
					}
				}
			}
			return result;
		}
	}
}
