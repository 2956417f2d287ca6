/*
 * Returns the first argument converted by ValueCast.ll with an empty default, or empty text when
 * there are no arguments.
 */
namespace QueryEngine
{
	internal class ToStringFunction : FunctionBase
	{
		public ToStringFunction() : base("TOSTRING", 16, 1, 1)
		{
		}

		public override object Go(EvaluationContextBase b, object[] d)
		{
			L(d);
			if (d != null && d.Length > 0)
			{
				return FunctionBase.ValueCast.ll(d[0], "");
			}
			return "";
		}
	}
}
