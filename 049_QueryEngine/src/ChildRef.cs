/*
 * Represents an operand bound to a subquery over a ColumnSource and records whether the join is
 * outer. It is never foldable, always nullable, and visitors see it through VisitFault.
 */
namespace QueryEngine
{
	internal sealed class ChildRef : LeafExpression
	{
		private readonly bool isOuterJoin;
		private readonly ColumnSource table;
		/// <summary>
		/// The same table is stored here and also wrapped in a new SubqueryClause for the base
		/// class.
		/// </summary>
		public ChildRef(ExpressionBase operand, ColumnSource table, bool isOuterJoin, AtomKind kind) : base(operand, kind, new SubqueryClause(table))
		{
			this.table = table;
			this.isOuterJoin = isOuterJoin;
		}
		public override bool IsIdentifier()
		{
			bool result = false;
			return result;
		}
		public override bool IsNullable()
		{
			bool result = true;
			return result;
		}
		public override void Normalize()
		{
		}
		public override void Accept(IVisitor visitor)
		{
			visitor.VisitFault(this);
		}
		public ColumnSource GetTable()
		{
			ColumnSource result = this.table;
			return result;
		}
		public bool IsOuterJoin()
		{
			bool result = this.isOuterJoin;
			return result;
		}
		public override object GetValue()
		{
			// The copy keeps the same table reference and outer-join flag.
			object result = new ChildRef(this.L(), this.GetTable(), this.IsOuterJoin(), this.g());
			return result;
		}
	}
}
