namespace QueryEngine
{
	/// <summary>Implements a normalization rule that pushes negations down to comparisons.</summary>
	internal sealed class NegationPusher : SqlTreeRewriter
	{
		/// <summary>
		/// Negations are pushed down until they sit directly on comparisons; for example, NOT (a =
		/// 1 AND b &lt; 2) becomes a &lt;&gt; 1 OR b &gt;= 2.
		/// </summary>
		protected override Expression Rewrite(Expression SelectivityCondition)
		{
			Expression result = NormalizeCondition(SelectivityCondition);
			return result;
		}

		/// <summary>Invokes the appropriate normalization rules.</summary>
		private static Expression NormalizeCondition(Expression Condition)
		{
			Expression result = Condition;

			// Normalize left and right hand subconditions if context is a binary condition.
			if (Condition is BinaryExpression)
			{
				// Both AND and OR nodes are rebuilt with normalized operands and keep their
				// connective.
				BinaryExpression Disjunction = (BinaryExpression)Condition;
				ExpressionBase lft = Disjunction.v();
				ExpressionBase rt = Disjunction.t();

				// Propagate down
				if (lft is Expression)
				{
					lft = NormalizeCondition((Expression)lft);
				}

				if (rt is Expression)
				{
					rt = NormalizeCondition((Expression)rt);
				}

				// Set up normaled information
				result = new BinaryExpression(lft, Disjunction.a(), rt);

			}
			else if (Condition is ConditionWrapper)
			{
				// Check the result
				ExpressionBase Child = ((ConditionWrapper)Condition).GetInner();

				if (Child is Expression)
				{
					// Any negation whose operand is not an Expression is returned unchanged.
					result = Negate((Expression)Child);
				}
			}

			return result;
		}

		private static Expression Negate(Expression InnerCondition)
		{
			Expression result = InnerCondition;

			// A reference cannot be inverted, so it is wrapped in a negation again.
			if (InnerCondition is ChildRef || InnerCondition is ParentRef)
			{
				// Keep the negation around the reference.
				result = new ConditionWrapper(InnerCondition);

			}

			// Invert binary conditions - the negation is pushed down to both operands.
			else if (InnerCondition is BinaryExpression)
			{
				BinaryExpression BinaryOperator = (BinaryExpression)InnerCondition;
				ExpressionBase Left = BinaryOperator.v();
				ExpressionBase Right = BinaryOperator.t();

				// Invert the connective.
				Connective BOP;

				if (BinaryOperator.a() == Connective.And)
				{
					BOP = Connective.Or;

				}
				else
				{
					BOP = Connective.And;
				}

				// De Morgan: each operand is negated and the connective flipped, then the result
				// is normalized again so the new negations are pushed further down.
				return NormalizeCondition(new BinaryExpression(new ConditionWrapper(Left), BOP, new ConditionWrapper(Right)));
			}
			else if (InnerCondition is ConditionWrapper)
			{
				// A double negation cancels out, and the inner condition is normalized afterwards.
				ExpressionBase Inner = ((ConditionWrapper)InnerCondition).GetInner();
				if (Inner is Expression)
				{
					return NormalizeCondition((Expression)Inner);
				}

				// Keep the negation around an operand that is not an Expression.
				result = new ConditionWrapper(InnerCondition);
			}

			// Invert comparisons
			else if (InnerCondition is LeafExpression)
			{
				LeafExpression Comparison = (LeafExpression)InnerCondition;

				switch (Comparison.g())
				{
					case AtomKind.Equals:
						result = new LeafExpression(Comparison.L(), AtomKind.NotEquals, Comparison.M());
						break;
					case AtomKind.NotEquals:
						result = new LeafExpression(Comparison.L(), AtomKind.Equals, Comparison.M());
						break;
					case AtomKind.GreaterThan:
						result = new LeafExpression(Comparison.L(), AtomKind.LessThanOrEqualTo, Comparison.M());
						break;
					case AtomKind.GreaterThanOrEqualTo:
						result = new LeafExpression(Comparison.L(), AtomKind.LessThan, Comparison.M());
						break;
					case AtomKind.LessThan:
						result = new LeafExpression(Comparison.L(), AtomKind.GreaterThanOrEqualTo, Comparison.M());
						break;
					case AtomKind.LessThanOrEqualTo:
						result = new LeafExpression(Comparison.L(), AtomKind.GreaterThan, Comparison.M());
						break;
					// Negating an outer join flips its side; a left outer join becomes a right
					// outer join and the reverse.
					case AtomKind.LeftOuterJoin:
						result = new LeafExpression(Comparison.L(), AtomKind.RightOuterJoin, Comparison.M());
						break;
					case AtomKind.RightOuterJoin:
						result = new LeafExpression(Comparison.L(), AtomKind.LeftOuterJoin, Comparison.M());
						break;
					case AtomKind.Like:
						result = new LeafExpression(Comparison.L(), AtomKind.NotLike, Comparison.M());
						break;
					case AtomKind.NotLike:
						result = new LeafExpression(Comparison.L(), AtomKind.Like, Comparison.M());
						break;
					// These joins have no inverse, so they stay wrapped in a negation.
					case AtomKind.FullOuterJoin:
					case AtomKind.CrossJoin:
						result = new ConditionWrapper(Comparison);
						break;
					case AtomKind.FullOuterJoinOracle:
						// This kind carries its inverse operator in u(), so it is rebuilt with
						// that operator and needs no wrapper.
						result = new LeafExpression(Comparison.L(), Comparison.u(), Comparison.M());
						break;
					// Other comparison kinds stay wrapped in a negation.
					default:
						result = new ConditionWrapper(Comparison);
						break;
				}
			}

			return result;
		}
	}
}
