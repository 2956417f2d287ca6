/*
 * Rewrites a condition so that negations sit only on its innermost terms: NOT over AND or OR is
 * spread by De Morgan's rule, a double NOT cancels, and NOT over a comparison flips its operator.
 * pT is the entry point, PushNegations walks the tree, and Negate handles each negated operand,
 * calling PushNegations again on the pieces it builds.
 */
namespace oto220r
{
	internal sealed class JHm : NU
	{
		protected override Job pT(Job condition)
		{
			Job result = PushNegations(condition);
			return result;
		}
		/// <summary>
		/// Junctions are rebuilt with both sides processed. A negation whose operand is not a Job
		/// stays as it is, and any other condition is returned unchanged.
		/// </summary>
		private static Job PushNegations(Job condition)
		{
			Job ret = condition;

			if (condition is JoY)
			{
				JoY junction = (JoY)condition;
				JoJ left = junction.f();
				JoJ right = junction.S();
				if (left is Job)
				{
					left = PushNegations((Job)left);
				}
				if (right is Job)
				{
					right = PushNegations((Job)right);
				}
				ret = new JoY(left, junction.v(), right);
			}
			else if (condition is Joq)
			{
				JoJ operand = ((Joq)condition).r();
				if (operand is Job)
				{
					ret = Negate((Job)operand);
				}
			}

			return ret;
		}
		private static Job Negate(Job condition)
		{
			Job result = condition;

			// These two kinds keep an explicit negation wrapped around them.
			if (condition is Joi)
			{
				result = new Joq(condition);
			}
			else if (condition is JoN)
			{
				result = new Joq(condition);
			}
			else if (condition is JoY)
			{
				JoY junction = (JoY)condition;
				JoJ left = junction.f();
				JoJ right = junction.S();
				// De Morgan: NOT (a < 1 AND b = 2) becomes NOT a < 1 OR NOT b = 2, and the push
				// that follows turns this into a >= 1 OR b <> 2. Any operator other than AND
				// becomes AND.
				JFE op;
				if (junction.v() == JFE.AND_OPERATOR)
				{
					op = JFE.OR_OPERATOR;
				}
				else
				{
					op = JFE.AND_OPERATOR;
				}
				result = PushNegations(new JoY(new Joq(left), op, new Joq(right)));
			}
			else if (condition is Joq)
			{
				// Two negations cancel, but the inner operand is still walked so that negations
				// below it are pushed down too.
				result = PushNegations((Job)((Joq)condition).r());
			}
			else if (condition is JoE)
			{
				JoE comparison = (JoE)condition;

				// Each listed operator maps to its complement, and both operands keep their
				// places.
				switch (comparison.y())
				{
					case Jim.LESS_THAN_OR_EQUAL:
						result = new JoE(comparison.N(), Jim.GREATER_THAN, comparison.l());
						break;
					case Jim.LESS_THAN:
						result = new JoE(comparison.N(), Jim.GREATER_THAN_OR_EQUAL, comparison.l());
						break;
					case Jim.EQUAL:
						result = new JoE(comparison.N(), Jim.NOT_EQUAL, comparison.l());
						break;
					case Jim.NOT_EQUAL:
						result = new JoE(comparison.N(), Jim.EQUAL, comparison.l());
						break;
					case Jim.GREATER_THAN_OR_EQUAL:
						result = new JoE(comparison.N(), Jim.LESS_THAN, comparison.l());
						break;
					case Jim.GREATER_THAN:
						result = new JoE(comparison.N(), Jim.LESS_THAN_OR_EQUAL, comparison.l());
						break;
					case Jim.LIKE:
						result = new JoE(comparison.N(), Jim.NOT_LIKE, comparison.l());
						break;
					case Jim.NOT_LIKE:
						result = new JoE(comparison.N(), Jim.LIKE, comparison.l());
						break;
					case Jim.IN_VALUELIST:
						result = new JoE(comparison.N(), Jim.NOT_IN_VALUELIST, comparison.l());
						break;
					case Jim.NOT_IN_VALUELIST:
						result = new JoE(comparison.N(), Jim.IN_VALUELIST, comparison.l());
						break;
					case Jim.IN_DYNAMIC:
					case Jim.NOT_IN_DYNAMIC:
						result = new Joq(comparison);
						break;
					case Jim.NOT_IN_CLOB_VALUELIST:
						// The negation stays wrapped around this comparison, as it does for an
						// operator not listed in this switch.
					default:
						result = new Joq(comparison);
						break;
				}
			}

			return result;
		}
	}
}
