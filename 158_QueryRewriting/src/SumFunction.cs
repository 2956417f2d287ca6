using System.Resources;

namespace QueryRewriting
{
	/// <summary>
	/// SUM widens its argument type through a fixed mapping: 2 to 19, 10 or 11 to 12, 14 to 11, and
	/// 18 or 19 to 20. Other codes keep the base type. The result is computed once and cached.
	/// </summary>
	internal sealed class SumFunction : Qcw
	{
		public SumFunction(RoutineReference routine, ValueList<ColumnSource> arguments) : base(routine, "SUM", arguments)
		{
		}

		public override ResolvedInfo GetResultType(IMetadataSource2 source)
		{
			if (this.resultType == null)
			{
				ResolvedInfo info = base.GetResultType(source);
				int num = -1;
				switch (info.w)
				{
				case 2:
					num = 19;
					break;
				case 10:
				case 11:
					num = 12;
					break;
				case 14:
					num = 11;
					break;
				case 18:
				case 19:
					num = 20;
					break;
				}
				if (num == -1)
				{
					this.resultType = info;
				}
				else
				{
					// For a widened code, such as 11 becoming 12, a fresh ResolvedInfo is built
					// from the three values DefaultValues2.e returns for that code.
					int[] array = DefaultValues2.e(source.nw(), num, null, null, null, false);
					this.resultType = new ResolvedInfo(num, array[0], array[1], array[2]);
				}
			}
			return this.resultType;
		}

		private ResolvedInfo resultType;
	}
}
