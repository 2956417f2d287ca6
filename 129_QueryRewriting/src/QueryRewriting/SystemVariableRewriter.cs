/*
 * Matches a named item whose literal text starts with @@ and replaces it with a SYSTEM_VARIABLE
 * call that takes that text as a string literal.
 */
namespace QueryRewriting
{
	/// <summary>
	/// Replaces @@ system variables with a SYSTEM_VARIABLE call.
	/// </summary>
	internal sealed class SystemVariableRewriter : IFunctionRewriter
	{
		public Expression RewriteSystemVariable(ColumnReference2 node)
		{
			Literal variable = (Literal)node.GetChild();
			ItemList<Expression> arguments = new ItemList<Expression>();
			// The full text, @@ included, becomes the argument, so @@name turns into
			// SYSTEM_VARIABLE('@@name'); the alias is kept when IsNullable() is true.
			arguments.Add(new Literal(LiteralKind.String, variable.GetText()));
			Expression retVal;
			if (node.IsNullable())
			{
				retVal = new Call("SYSTEM_VARIABLE", node.GetAlias(), arguments);
			}
			else
			{
				retVal = new Call("SYSTEM_VARIABLE", arguments);
			}
			return retVal;
		}

		public bool MatchesSystemVariable(ColumnReference2 node)
		{
			bool retVal = false;
			if (node is NamedItem)
			{
				NamedItem item = (NamedItem)node;
				if (Types.IsLiteral(item.GetChild()))
				{
					Literal literal = (Literal)item.GetChild();
					string text = literal.GetText();
					retVal = text != null && text.StartsWith("@@");
				}
			}
			return retVal;
		}
	}
}
