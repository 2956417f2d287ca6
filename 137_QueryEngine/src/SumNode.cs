/*
 * Resolves the SUM result type once: argument type 2 becomes 11, types 10 and 11 become 12, and
 * every other type is kept.
 */
namespace QueryEngine
{
	internal sealed class SumNode : FunctionNode
	{
		public SumNode(AggregateTerm ctx, ItemList<ConvertedNode> args) : base(ctx, "SUM", args)
		{
		}

		public override ValueContext ResolveType(ParameterSet conn)
		{
			if (this.resultType == null)
			{
				ValueContext context = base.ResolveType(conn);
				int num = -1;
				switch (context.eqf)
				{
				case 2:
					num = 11;
					break;
				case 10:
				case 11:
					num = 12;
					break;
				}
				if (num == -1)
				{
					this.resultType = context;
				}
				else
				{
					// A changed code gets its other three ValueContext fields from MetaHelper.x
					// for that code.
					int[] array = MetaHelper.x(conn.Jc(), num, null, null, null, false);
					this.resultType = new ValueContext(num, array[0], array[1], array[2]);
				}
			}
			return this.resultType;
		}

		private ValueContext resultType;
	}
}
