/*
 * Folds constant boolean parts out of conditions and value predicates. Simplify replaces constants
 * with the shared true, false or null expression and drops a TRUE operand of And or a FALSE
 * operand of Or. It also rebuilds comparisons and wrappers whose operands change through
 * RewriteValueExpression, which sends nested predicates back into Simplify. RewriteCondition turns
 * the outcome back into a condition, and RewriteSelectItem rewrites function call arguments the
 * same way.
 */
namespace DataProvider;

using System;

internal sealed class NotPushdownRewriter : QueryRewriterBase
{
	/// <summary>
	/// Shared False comparison with no operands, returned whenever a condition simplifies to a
	/// constant other than true.
	/// </summary>
	private static Predicate FalseCondition = new ComparePredicate((Expression)null, ComparisonKind.False, (Expression)null);

	protected override Expression RewriteValueExpression(Expression expression)
	{
		Expression result;
		if (expression is Predicate)
		{
			result = Simplify(expression);
		}
		else
		{
			result = base.RewriteValueExpression(expression);
		}
		return result;
	}

	protected override SqlNode RewriteSelectItem(SqlNode node)
	{
		FunctionCall call;
		ItemList2<Expression> arguments;
		ItemList2<Expression> rewrittenArguments;
		bool changed;
		Expression element;
		Expression rewritten;
		NamedColumn column;
		SqlNode result;
		if (node is FunctionCall)
		{
			call = (FunctionCall)node;
			arguments = call.GP();
			rewrittenArguments = new ItemList2<Expression>();
			changed = false;
			using ItemListEnumerator<Expression> enumerator = arguments.GetEnumerator();
			while (enumerator.MoveNext())
			{
				element = enumerator.Current;
				rewritten = RewriteValueExpression(element);
				// The node is rebuilt only when some argument comes back as a different
				// expression; otherwise the original node object is returned.
				if (!(rewritten == element))
				{
					changed = true;
				}
				rewrittenArguments.Add(rewritten);
			}
			if (changed)
			{
				// NamedColumn is tested first so that its U() value is carried into the rebuilt
				// node instead of being lost to a plain FunctionCall.
				if (node is NamedColumn)
				{
					column = (NamedColumn)node;
					result = new NamedColumn(column.q(), column.l(), rewrittenArguments, column.m(), column.Gc(), column.U());
				}
				else
				{
					result = new FunctionCall(call.q(), call.l(), rewrittenArguments, call.m(), call.Gc());
				}
			}
			else
			{
				result = node;
			}
		}
		else
		{
			result = base.RewriteSelectItem(node);
		}
		return result;
	}

	protected override Predicate RewriteCondition(Predicate condition)
	{
		Expression simplified;
		Predicate result;
		if (condition == null)
		{
			result = null;
		}
		else
		{
			simplified = Simplify(condition);
			if (simplified is Predicate)
			{
				result = (Predicate)simplified;
			}
			else if (simplified == ValueExpression.GetTrueExpression())
			{
				result = null;
			}
			else
			{
				result = FalseCondition;
			}
		}
		return result;
	}

	private Expression Simplify(Expression expression)
	{
		SqlValue value;
		Expression original;
		BinaryPredicate binary;
		Expression left;
		Expression right;
		Expression newLeft;
		Expression newRight;
		ComparePredicate comparison;
		PredicateWrapper2 wrapper;
		Expression inner;
		Expression newInner;
		Expression result;
		if (expression.GJ())
		{
			value = expression.GM();
			// A SQL null value folds to the null expression, and any other value folds to true or
			// false by ToBool(false).
			result = ((value != SqlValue.GetNullValue()) ? ((!value.ToBool(false)) ? ValueExpression.GetFalseExpression() : ValueExpression.GetTrueExpression()) : ValueExpression.GetNullExpression());
			return result;
		}
		original = expression;
		if (expression is BinaryPredicate)
		{
			binary = (BinaryPredicate)expression;
			left = binary.GetLeft();
			right = binary.GetRight();
			newLeft = Simplify(left);
			newRight = Simplify(right);
			if (CompareOperator.And == binary.GetOperator())
			{
				// Only a single constant side is folded: TRUE AND x yields x, and x AND TRUE
				// yields x. When both sides are constant, or neither is, the original node is
				// returned rather than one built from the simplified sides.
				if (!newLeft.GJ() || newRight.GJ())
				{
					if (!newLeft.GJ() && newRight.GJ() && IsTrueLiteral(newRight))
					{
						result = newLeft;
						return result;
					}
				}
				else if (IsTrueLiteral(newLeft))
				{
					result = newRight;
					return result;
				}
			}
			else if (CompareOperator.Or == binary.GetOperator())
			{
				// Same pattern for Or with a FALSE operand: FALSE OR x yields x, and x OR FALSE
				// yields x.
				if (!newLeft.GJ() || newRight.GJ())
				{
					if (!newLeft.GJ() && newRight.GJ() && IsFalseLiteral(newRight))
					{
						result = newLeft;
						return result;
					}
				}
				else if (IsFalseLiteral(newLeft))
				{
					result = newRight;
					return result;
				}
			}
		}
		else if (expression is ComparePredicate)
		{
			comparison = (ComparePredicate)expression;
			left = comparison.r();
			right = comparison.C();
			newLeft = RewriteValueExpression(left);
			newRight = RewriteValueExpression(right);
			// The comparison is rebuilt with the same d(), A() and rt() values only when an
			// operand changed; otherwise the original node is kept.
			if (left != newLeft || right != newRight)
			{
				result = new ComparePredicate(newLeft, comparison.d(), comparison.A(), newRight, comparison.rt());
				return result;
			}
		}
		else if (expression is PredicateWrapper2)
		{
			wrapper = (PredicateWrapper2)expression;
			inner = wrapper.d();
			newInner = RewriteValueExpression(inner);
			if (inner != newInner)
			{
				result = new PredicateWrapper2(newInner);
				return result;
			}
		}
		result = original;
		return result;
	}

	private static bool IsFalseLiteral(Expression expression)
	{
		bool result = false;
		try
		{
			// Only Boolean literals count; anything else, including an exception from GM() or
			// ToBool, reports false.
			if (expression.GM() is SqlValue value && LiteralKind.Boolean == value.GetKind())
			{
				result = !value.ToBool(true);
			}
		}
		catch (Exception)
		{
		}
		return result;
	}

	private static bool IsTrueLiteral(Expression expression)
	{
		bool result = false;
		try
		{
			if (expression.GM() is SqlValue value && LiteralKind.Boolean == value.GetKind())
			{
				result = value.ToBool(false);
			}
		}
		catch (Exception)
		{
		}
		return result;
	}
}
