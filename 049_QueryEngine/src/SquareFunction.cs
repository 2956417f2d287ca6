/*
 * Returns the argument, read as a double, multiplied by itself, or null when this.g flags it.
 */
namespace QueryEngine
{
	internal class SquareFunction : FunctionBase
	{
		public SquareFunction() : base("SQUARE", 8, 1, 1)
		{
		}

		public override object Go(EvaluationContextBase b, object[] d)
		{
			L(d);
			if (this.g(d[0]))
			{
				return null;
			}
			double num = FunctionBase.ValueCast.lm(d[0], 0d);
			return num * num;
		}
	}
}
