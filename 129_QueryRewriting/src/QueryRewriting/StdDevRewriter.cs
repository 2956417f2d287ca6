namespace QueryRewriting
{
	/// <summary>
	/// Replaces STDDEV functions with STDEV functions.
	/// </summary>
	internal sealed class StdDevRewriter : IFunctionRewriter
	{
		/// <summary>
		/// Converts Function "STDDEV" into "STDEV".
		/// </summary>
		public Expression RewriteStdDev(ColumnReference2 node)
		{
			// The null first slot mirrors the CASE argument layout used by the other rewriters.
			Call function = (Call)node;
			ItemList<Expression> arguments = new ItemList<Expression>();
			arguments.Add(null);

			// Copy each argument from STDDEV to STDEV
			foreach (Expression argument in function.GetArguments())
			{
				arguments.Add(argument);
			}

			Call stdev = new Call("STDEV", function.GetAlias(), arguments);

			return stdev;
		}

		public bool MatchesStdDev(ColumnReference2 node)
		{
			// Any argument count matches.
			return node is Call && Compare.AreEqual("STDDEV", node.GetName());
		}
	}
}
