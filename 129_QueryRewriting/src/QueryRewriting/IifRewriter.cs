/*
 * Rewrites a three-argument IIF(cond, a, b) as a CASE call with entries [null, cond, a, b],
 * carrying the alias over when IsNullable() is true.
 */
namespace QueryRewriting
{
	/// <summary>
	/// Replaces IIF calls with an equivalent CASE expression.
	/// </summary>
	internal sealed class IifRewriter : IFunctionRewriter
	{
		public Expression RewriteIif(ColumnReference2 node)
		{
			Expression retVal;
			if (!Compare.AreEqual("IIF", node.GetName()))
			{
				retVal = node;
			}
			else
			{
				Call call = (Call)node;
				ItemList<Expression> arguments = new ItemList<Expression>();
				arguments.Add(null);
				// Reads exactly three arguments by position, relying on MatchesIif having required
				// a count of three.
				arguments.Add(call.GetArguments().ItemAt(0));
				arguments.Add(call.GetArguments().ItemAt(1));
				arguments.Add(call.GetArguments().ItemAt(2));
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

		public bool MatchesIif(ColumnReference2 node)
		{
			bool retVal;
			if (!(node is Call))
			{
				retVal = false;
			}
			else
			{
				Call call = (Call)node;
				retVal = Compare.AreEqual("IIF", call.GetName()) && 3 == call.GetArguments().Size();
			}
			return retVal;
		}
	}
}
