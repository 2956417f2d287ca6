/*
 * Returns the B() value of conn taken as a ConversionState, ignoring the row; the cast throws if
 * conn is not one.
 */
namespace QueryEngine
{
	internal sealed class RowNumberNode : FunctionNode
	{
		public RowNumberNode(AggregateTerm c, ItemList<ConvertedNode> func) : base(c, "_ROW_NUMBER_", func)
		{
		}

		public override object Evaluate(ParameterSet conn, DataReader row)
		{
			return ((ConversionState)conn).B();
		}
	}
}
