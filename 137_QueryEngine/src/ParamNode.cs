/*
 * A LiteralNode2 built from a ColumnReference, with no behaviour of its own.
 */
namespace QueryEngine
{
	internal sealed class ParamNode : LiteralNode2
	{
		public ParamNode(ColumnReference colFunc) : base(colFunc)
		{
		}
	}
}
