/*
 * Wraps an array of schema nodes as one node that never reports a value; Clone passes the same
 * array reference, so a clone shares its items with the original.
 */
namespace QueryRewriting
{

	internal sealed class ArrayExpression : SchemaNode
	{
		private readonly SchemaNode[] items;

		public ArrayExpression(SchemaNode[] ops)
		{
			 this.items = ops;
		}

		public SchemaNode[] GetItems()
		{
			return items;
		}

		public override bool HasValue()
		{
			return false;
		}

		public override LiteralValue GetSqlValue()
		{
			return LiteralValue.k();
		}

		public override object Clone()
		{
			ArrayExpression copy = new ArrayExpression(items);
			copy.CopyNodeFrom(this);
			return copy;
		}

		protected override void CopyNodeFrom(SchemaNode src)
		{
		}

	}

}
