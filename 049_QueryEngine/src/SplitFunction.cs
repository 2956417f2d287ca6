/*
 * Returns one element of the array StringUtil.Ag builds from the first argument and the second
 * argument's first character, chosen by the third argument.
 */
namespace QueryEngine
{
	internal class SplitFunction : FunctionBase
	{
		public SplitFunction() : base("SPLIT", 16, 3, 3)
		{
		}

		public override object Go(EvaluationContextBase b, object[] d)
		{
			L(d);
			if (this.g(d[0]) || this.g(d[1]) || this.g(d[2]))
			{
				return null;
			}
			string text = FunctionBase.ValueCast.ll(d[0], null);
			string text2 = FunctionBase.ValueCast.ll(d[1], null);
			if (StringUtil.yv(text2))
			{
				return null;
			}
			int num = FunctionBase.ValueCast.lP(d[2], 1);
			string[] array = StringUtil.Ag(text, text2[0]);
			// Positive positions count from 1; negative ones count from the end (-1 on three
			// pieces gives index 2); zero or out-of-range positions yield null.
			if (num >= 0)
			{
				num--;
			}
			else
			{
				num += array.Length;
			}
			if (num < 0 || num >= array.Length)
			{
				return null;
			}
			return array[num];
		}
	}
}
