/*
 * Turns COALESCE(a, b, ..., z) into a CASE call that tests each argument but the last for NOT
 * NULL, in order, and falls back to the last argument.
 */
namespace QueryRewriting
{
	/// <summary>
	/// Replaces COALESCE calls with an equivalent CASE expression.
	/// </summary>
	internal sealed class CoalesceRewriter : IFunctionRewriter
	{
		public Expression RewriteCoalesce(ColumnReference2 node)
		{
			Expression retVal;
			if (!Compare.AreEqual("COALESCE", node.GetName()))
			{
				retVal = node;
			}
			else
			{
				ItemList<Expression> arguments = new ItemList<Expression>();
				// Entries are a leading null, then condition and result pairs, then the fallback;
				// COALESCE(a, b, c) gives [null, a IS NOT NULL, a, b IS NOT NULL, b, c].
				arguments.Add(null);

				Call coalesce = (Call)node;
				for (int i = 0; i < coalesce.GetArguments().Size() - 1; i++)
				{
					Expression argument = coalesce.GetArguments().ItemAt(i);
					Binary notNull = new Binary(argument, ComparisonOperator.IsNot, new Literal(ConstantInfo.Null()));
					arguments.Add(notNull);
					arguments.Add(argument);
				}

				arguments.Add(coalesce.GetArguments().ItemAt(coalesce.GetArguments().Size() - 1));

				if (coalesce.IsNullable())
				{
					retVal = new Call("CASE", coalesce.GetAlias(), arguments);
				}
				else
				{
					retVal = new Call("CASE", arguments);
				}
			}
			return retVal;
		}

		public bool MatchesCoalesce(ColumnReference2 node)
		{
			bool retVal;
			if (!(node is Call))
			{
				retVal = false;
			}
			else
			{
				Call call = (Call)node;
				// A single argument is not matched, so RewriteCoalesce called after this check
				// sees at least one condition pair.
				retVal = Compare.AreEqual("COALESCE", call.GetName()) && call.GetArguments().Size() > 1;
			}
			return retVal;
		}
	}
}
