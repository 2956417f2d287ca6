/*
 * Gives NEGATE the same result type as its first argument, resolved once and cached.
 */
namespace QueryEngine
{
	internal sealed class NegateNode : FunctionNode
	{
		public NegateNode(AggregateTerm ctx, ItemList<ConvertedNode> args) : base(ctx, "NEGATE", args)
		{
		}

		public override ValueContext ResolveType(ParameterSet conn)
		{
			if (this.resultType == null)
			{
				this.resultType = this.uw(0).ResolveType(conn);
			}
			return this.resultType;
		}

		private ValueContext resultType;
	}
}
