/*
 * Expands NULLIF(a, b) into a CASE call whose conditions are tried in order: both null gives NULL,
 * exactly one null gives a, a differing from b gives a, and otherwise the result is NULL.
 */
namespace QueryRewriting
{
	/// <summary>
	/// Replaces NULLIF calls with an equivalent CASE expression.
	/// </summary>
	internal sealed class NullIfRewriter : IFunctionRewriter
	{
		public Expression RewriteNullIf(ColumnReference2 node)
		{
			Expression retVal;
			if (!Compare.AreEqual("NULLIF", node.GetName()))
			{
				retVal = node;
			}
			else
			{
				Call call = (Call)node;
				ItemList<Expression> arguments = new ItemList<Expression>();
				arguments.Add(null);

				// WHEN both are NULL THEN NULL
				arguments.Add(new Pair(new Binary(call.GetArguments().ItemAt(0), ComparisonOperator.Is, new Literal(ConstantInfo.Null())), ConditionKind.And, new Binary(call.GetArguments().ItemAt(1), ComparisonOperator.Is, new Literal(ConstantInfo.Null()))));
				arguments.Add(new Literal(ConstantInfo.Null()));

				// WHEN only one is NULL THEN the first argument
				arguments.Add(new Pair(new Binary(call.GetArguments().ItemAt(0), ComparisonOperator.Is, new Literal(ConstantInfo.Null())), ConditionKind.Or, new Binary(call.GetArguments().ItemAt(1), ComparisonOperator.Is, new Literal(ConstantInfo.Null()))));
				// The OR condition added just above also holds when both values are null; it means
				// "exactly one" only because the AND test comes first, so the order of these pairs
				// must stay.
				arguments.Add(call.GetArguments().ItemAt(0));

				// WHEN they differ THEN the first argument, ELSE NULL
				arguments.Add(new Binary(call.GetArguments().ItemAt(0), ComparisonOperator.NotEqual, call.GetArguments().ItemAt(1)));
				arguments.Add(call.GetArguments().ItemAt(0));
				// For example, NULLIF(5, 5) fails all three tests and falls through to this
				// trailing NULL, while NULLIF(5, 7) stops at the third test and returns 5.
				arguments.Add(new Literal(ConstantInfo.Null()));

				if (node.IsNullable())
				{
					retVal = new Call("CASE", call.GetAlias(), arguments);
				}
				else
				{
					retVal = new Call("CASE", arguments);
				}
			}
			return retVal;
		}

		public bool MatchesNullIf(ColumnReference2 node)
		{
			bool retVal;
			if (!(node is Call))
			{
				retVal = false;
			}
			else
			{
				Call call = (Call)node;
				retVal = Compare.AreEqual("NULLIF", call.GetName()) && 2 == call.GetArguments().Size();
			}
			return retVal;
		}
	}
}
