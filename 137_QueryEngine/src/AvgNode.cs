/*
 * Works out the AVG result type once and caches it. Argument types 5, 6, 7 and 17 are kept as they
 * are, and any other type becomes type 8.
 */
namespace QueryEngine
{
	internal sealed class AvgNode : FunctionNode
	{
		public AvgNode(AggregateTerm ctx, ItemList<ConvertedNode> args) : base(ctx, "AVG", args)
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
				case 5:
				case 6:
				case 7:
				case 17:
					break;
				default:
					num = 8;
					break;
				}
				if (num == -1)
				{
					this.resultType = context;
				}
				else
				{
					// For code 8 the other three ValueContext fields come from the array
					// MetaHelper.x returns, so an argument of type 2, for example, yields type 8.
					int[] array = MetaHelper.x(conn.Jc(), num, null, null, null, false);
					this.resultType = new ValueContext(num, array[0], array[1], array[2]);
				}
			}
			return this.resultType;
		}

		private ValueContext resultType;
	}
}
