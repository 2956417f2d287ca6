/*
 * Wraps a ColumnSource as an expression leaf. It is never foldable or nullable, always yields the
 * null token, and reaches visitors through VisitFault. GetValue copies it while sharing the same
 * table reference.
 */
namespace QueryEngine
{
	internal sealed class ParentRef : Expression
	{
		private readonly ColumnSource table;
		public ParentRef(ColumnSource table)
		{
			this.table = table;
		}
		public override void Accept(IVisitor visitor)
		{
			visitor.VisitFault(this);
		}
		public override bool IsIdentifier()
		{
			bool result = false;
			return result;
		}
		public override ColumnMeta GetToken()
		{
			ColumnMeta result = ColumnMeta.GetNull();
			return result;
		}
		public override bool IsNullable()
		{
			bool result = false;
			return result;
		}
		public override void Normalize()
		{
		}
		public ColumnSource GetTable()
		{
			ColumnSource result = this.table;
			return result;
		}
		public override object GetValue()
		{
			object result = new ParentRef(this.GetTable());
			return result;
		}
	}
}
