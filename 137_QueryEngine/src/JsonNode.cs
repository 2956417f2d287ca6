/*
 * Evaluates a named function. When the first argument is a column reference, its text is parsed
 * into a ParserContext kept on conn under the lowercased column name; other first arguments fall
 * back to base evaluation.
 */
namespace QueryEngine
{
	internal sealed class JsonNode : FunctionNode
	{
		public JsonNode(AggregateTerm ctx, string name, ItemList<ConvertedNode> args) : base(ctx, name, args)
		{
		}

		public override object Evaluate(ParameterSet conn, DataReader row)
		{
			if (this.Y() <= 0)
			{
				return null;
			}
			ConvertedNode node = this.uw(0);
			if (!(node is LiteralNode2))
			{
				return base.Evaluate(conn, row);
			}
			string text = ((LiteralNode2)node).GetName();
			JsonNode.ParserContext context = (JsonNode.ParserContext)conn.U(text);
			if (context == null)
			{
				// The column value is cast to string; a value that StringUtil.wF accepts yields
				// null, and nothing is stored.
				string text2 = (string)node.Evaluate(conn, row);
				if (StringUtil.wF(text2))
				{
					return null;
				}
				context = new JsonNode.ParserContext();
				context.Parse(text2);
				conn.M(text, context);
			}
			FunctionResult function = this.qN(conn);
			// Slot 0 of the argument array gets the parser instead of the raw text, and the
			// remaining slots are evaluated for each row.
			this.C[0] = context.Parser;
			for (int i = 1; i < this.C.Length; i++)
			{
				this.C[i] = this.uw(i).Evaluate(conn, row);
			}
			return function.Evaluate(this.uK(conn), this.C);
		}

		internal sealed class ParserContext : Disposable
		{
			public ParserContext()
			{
				this.Parser.F(true);
				this.Parser.j("CacheContent=False");
				this.Parser.j("FireEventsOnBrackets=True");
				this.Parser.j("StringProcessingOptions=1");
			}

			public void Parse(string sql)
			{
				this.Parser.ExecuteScript(sql);
			}

			public void Clear()
			{
				this.Parser.Dispose();
			}

			public readonly ProviderSession Parser = new ProviderSession((SessionOptions)null);
		}
	}
}
