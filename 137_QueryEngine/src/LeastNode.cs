/*
 * Implements LEAST with the same type rule as GREATEST. Argument types are taken in order, a later
 * type replaces the current one whenever mQs.O(current, later) is true, and the choice is cached.
 */
namespace QueryEngine
{
	internal sealed class LeastNode : FunctionNode
	{
		public LeastNode(AggregateTerm ctx, ItemList<ConvertedNode> args) : base(ctx, "LEAST", args)
		{
		}

		public override object Evaluate(ParameterSet conn, DataReader row)
		{
			// A null base result stays null; anything else goes through conn.Jf().Convert to the
			// resolved type.
			object obj = base.Evaluate(conn, row);
			if (obj == null)
			{
				return null;
			}
			ValueContext context = this.ResolveType(conn);
			return conn.Jf().Convert(obj, context.eqf, context.m, null);
		}

		public override ValueContext ResolveType(ParameterSet conn)
		{
			if (this.resultType == null)
			{
				int num = this.Y();
				for (int i = 0; i < num; i++)
				{
					ValueContext context = this.uw(i).ResolveType(conn);
					if (this.resultType == null || mQs.O(this.resultType.eqf, context.eqf))
					{
						this.resultType = context;
					}
				}
				if (this.resultType == null)
				{
					// Reached only when there are no arguments.
					throw ErrorFactory2.g("Formula", "Invalid LEAST expression.", new object[0]);
				}
			}
			return this.resultType;
		}

		private ValueContext resultType;
	}
}
