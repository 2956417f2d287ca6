/*
 * Pushes negation down through predicate trees. Normalize walks BinaryPredicate nodes recursively.
 * When it meets a PredicateWrapper2 that wraps a predicate, it replaces the wrapper with Negate of
 * the inner predicate. Negate applies De Morgan's law to And/Or nodes, cancels a double wrapper,
 * and swaps each comparison kind for its inverse, wrapping whatever it cannot invert. Because
 * Negate and Normalize call each other, the inversion reaches every level.
 */
namespace DataProvider;

using System;

internal sealed class NormalFormRewriter : QueryRewriterBase
{
	protected override Predicate RewriteCondition(Predicate condition)
	{
		Predicate result = Normalize(condition);
		return result;
	}

	private static Predicate Normalize(Predicate condition)
	{
		Predicate result = condition;
		BinaryPredicate binary;
		Expression left;
		Expression right;
		Expression inner;
		Predicate normalized;
		if (condition is BinaryPredicate)
		{
			binary = (BinaryPredicate)condition;
			left = binary.GetLeft();
			right = binary.GetRight();
			// Operands that are not predicates are kept as they are, and a new BinaryPredicate is
			// built even when neither side changed.
			if (left is Predicate)
			{
				left = Normalize((Predicate)left);
			}
			if (right is Predicate)
			{
				right = Normalize((Predicate)right);
			}
			result = new BinaryPredicate(left, binary.GetOperator(), right);
		}
		else if (condition is PredicateWrapper2)
		{
			inner = ((PredicateWrapper2)condition).d();
			// A wrapper around a non-predicate expression is returned unchanged, as is any other
			// condition type.
			if (inner is Predicate)
			{
				result = Negate((Predicate)inner);
			}
		}
		normalized = result;
		return normalized;
	}

	private static Predicate Negate(Predicate condition)
	{
		Predicate result = condition;
		BinaryPredicate binary;
		Expression left;
		Expression right;
		CompareOperator negatedOperator;
		ComparePredicate comparison;
		Predicate negated;
		// IJoinNode and ValuePredicate have no inverted form here, so they stay inside a wrapper.
		if (condition is IJoinNode)
		{
			result = new PredicateWrapper2(condition);
		}
		else if (condition is ValuePredicate)
		{
			result = new PredicateWrapper2(condition);
		}
		else if (condition is BinaryPredicate)
		{
			binary = (BinaryPredicate)condition;
			left = binary.GetLeft();
			right = binary.GetRight();
			// Any operator other than And turns into And. Example: wrap(a AND b) becomes
			// Normalize(wrap(a) OR wrap(b)), which yields Negate(a) OR Negate(b).
			negatedOperator = ((binary.GetOperator() == CompareOperator.And) ? CompareOperator.Or : CompareOperator.And);
			result = Normalize(new BinaryPredicate(new PredicateWrapper2(left), negatedOperator, new PredicateWrapper2(right)));
		}
		else if (condition is PredicateWrapper2)
		{
			// Two wrappers cancel, so the inner predicate is normalized without negation.
			result = Normalize((Predicate)((PredicateWrapper2)condition).d());
		}
		else if (condition is ComparePredicate)
		{
			comparison = (ComparePredicate)condition;
			switch (comparison.d())
			{
			case ComparisonKind.Equal:
				result = new ComparePredicate(comparison.r(), ComparisonKind.NotEqual, comparison.C());
				break;
			case ComparisonKind.LessThan:
				result = new ComparePredicate(comparison.r(), ComparisonKind.GreaterThanOrEqual, comparison.C());
				break;
			case ComparisonKind.LessThanOrEqual:
				result = new ComparePredicate(comparison.r(), ComparisonKind.GreaterThan, comparison.C());
				break;
			case ComparisonKind.GreaterThan:
				result = new ComparePredicate(comparison.r(), ComparisonKind.LessThanOrEqual, comparison.C());
				break;
			case ComparisonKind.GreaterThanOrEqual:
				result = new ComparePredicate(comparison.r(), ComparisonKind.LessThan, comparison.C());
				break;
			case ComparisonKind.NotEqual:
				result = new ComparePredicate(comparison.r(), ComparisonKind.Equal, comparison.C());
				break;
			case ComparisonKind.Like:
				result = new ComparePredicate(comparison.r(), ComparisonKind.NotLike, comparison.C());
				break;
			case ComparisonKind.NotIn:
				result = new ComparePredicate(comparison.r(), ComparisonKind.In, comparison.C());
				break;
			case ComparisonKind.In:
				result = new ComparePredicate(comparison.r(), ComparisonKind.NotIn, comparison.C());
				break;
			case ComparisonKind.NotLike:
				result = new ComparePredicate(comparison.r(), ComparisonKind.Like, comparison.C());
				break;
			// False and Match cannot be inverted by kind, so they stay wrapped, as do unlisted
			// kinds in the default branch.
			case ComparisonKind.False:
			case ComparisonKind.Match:
				result = new PredicateWrapper2(comparison);
				break;
			// Custom is rebuilt from r(), A() and C() instead of being given an inverse kind.
			case ComparisonKind.Custom:
				result = new ComparePredicate(comparison.r(), comparison.A(), comparison.C());
				break;
			default:
				result = new PredicateWrapper2(comparison);
				break;
			}
		}
		negated = result;
		return negated;
	}
}
