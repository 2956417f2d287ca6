/*
 * Subquery condition that builds its expression from the first item of a collection and keeps the
 * column resolved from it. ResolveQuery then returns that stored column in place of the base
 * lookup. A read-only collection gives a ValueNode2 over the item pair; any other collection gives
 * Literal.Null. ResetState does not clear the stored column.
 */
namespace QueryRewriting
{
	internal class SubqueryFilter : SubqueryConditionBase
	{
		private ColumnInfo3 resolvedColumn;

		internal SubqueryFilter(ProcedureCall source, string name, ITreeNode node, bool flag, IJsonSession session, IWriterCursor cursor)
			: base(source, name, node, flag, true, session, cursor)
		{
		}

		protected override ColumnRef2 CreateCopy(ProcedureCall source, string name, ITreeNode node, bool flag, IJsonSession session, IWriterCursor cursor)
		{
			ColumnRef2 result = new SubqueryFilter(source, name, node, flag, session, cursor);
			return result;
		}

		protected override bool IsSimpleCase(IItemCollection items)
		{
			bool result;
			// Simple only when there is exactly one item and capacity is 0 or 1.
			if (items.GetItemCount() == 1 && items.GetItemCapacity() <= 1)
			{
				result = true;
				return result;
			}
			result = false;
			return result;
		}

		protected override IObjectHolder2 BuildExpression(IItemCollection items)
		{
			ColumnInfo2 column = items.GetAllItems()[0];
			// Stored for ResolveQuery, which then ignores its start and end arguments.
			resolvedColumn = t(0, column);
			int count = column.m();
			IObjectHolder2 result = (items.IsReadOnly() ? new ValueNode2(items.GetItemPair(0, count), count, I().fP()) : Literal.Null);
			return result;
		}

		public override void ResetState(IWriterCursor cursor)
		{
			// The cursor argument is unused.
			A(false);
		}

		public override ColumnInfo3 ResolveQuery(int start, int end)
		{
			ColumnInfo3 result = ((resolvedColumn == null) ? base.ResolveQuery(start, end) : resolvedColumn);
			return result;
		}
	}
}
