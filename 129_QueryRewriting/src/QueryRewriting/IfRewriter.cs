namespace QueryRewriting
{
	/// <summary>
	/// Replaces IF calls with a CASE call that takes the same arguments.
	/// </summary>
	internal sealed class IfRewriter : IFunctionRewriter
	{
		/// <summary>
		/// Arguments are copied unchanged after the null operand slot, so their CASE meaning
		/// depends on IF's argument order.
		/// </summary>
		public Expression RewriteIf(ColumnReference2 node)
		{
			Call function = (Call)node;
			ItemList<Expression> arguments = new ItemList<Expression>();
			arguments.Add(null);

			foreach (Expression argument in function.GetArguments())
			{
				arguments.Add(argument);
			}

			return new Call("CASE", function.GetAlias(), arguments);
		}

		/// <summary>
		/// Any argument count matches.
		/// </summary>
		public bool MatchesIf(ColumnReference2 node)
		{
			return node is Call && Compare.AreEqual("IF", node.GetName());
		}
	}
}
