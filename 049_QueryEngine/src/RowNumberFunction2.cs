/*
 * Defines a function named _ROW_NUMBER_ whose Evaluate ignores its inputs and returns -1, and
 * which reports itself non-volatile.
 */
namespace QueryEngine
{
	internal class RowNumberFunction2 : FunctionBase
	{
		public RowNumberFunction2() : base("_ROW_NUMBER_", 11, 0, 1)
		{
		}
		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			object result = -1;
			return result;
		}
		public override bool IsVolatile()
		{
			bool result = false;
			return result;
		}
	}
}
