/*
 * A literal row value for "IN(targets)" whose items can be turned back into source references. It
 * only counts as constant through a constant top-level parent. It yields an empty row set once it
 * holds more than one item.
 */
namespace QueryEngine
{
	internal sealed class InTargetsCondition : RowValueBase
	{
		public InTargetsCondition(IRelation relation) : base("IN(targets)", relation, true)
		{
		}

		/// <summary>
		/// Returns null as soon as any item is not a Record, or is a Record whose type alias does
		/// not match the field's alias under IdentifierComparer.NamesEqual. Otherwise the array
		/// holds the source references in enumeration order.
		/// </summary>
		public ExpressionBase[] CollectTargetValues(QueryField field)
		{
			ExpressionBase[] array = new ExpressionBase[this.CountItems()];
			int num = 0;
			using (Cursor2<IValue> cursor = this.CreateEnumerator())
			{
				while (cursor.MoveNext())
				{
					IValue current = cursor.Current;
					if (!(current is Record) || !IdentifierComparer.NamesEqual(((Record)current).GetTypeInfo().GetAlias(), field.GetAlias()))
					{
						return null;
					}
					array[num++] = ((Record)current).GetSourceRef();
				}
			}
			return array;
		}

		public override bool IsLiteral()
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// Walks up to the top-most parent. A condition with no parent is never constant, because
		/// root then equals this.
		/// </summary>
		public override bool IsConstant()
		{
			IRelation root = this;
			while (root.GetParent() != null)
			{
				root = root.GetParent();
			}
			bool result = root != this && root.IsConstant();
			return result;
		}

		/// <summary>
		/// True if at least one child column reference is expanded. False for no children.
		/// </summary>
		public override bool IsExpanded()
		{
			bool result;
			using (Cursor2<ColumnRef2> cursor = this.GetChildren().CreateEnumerator())
			{
				while (cursor.MoveNext())
				{
					ColumnRef2 current = cursor.Current;
					if (current.IsExpanded())
					{
						result = true;
						return result;
					}
				}
			}
			result = false;
			return result;
		}

		/// <summary>
		/// Zero or one item uses the base set; two or more give an EmptyRowSet.
		/// </summary>
		public override IRowCollection CreateSet(bool flag)
		{
			return (this.CountItems() <= 1) ? base.CreateSet(flag) : new EmptyRowSet();
		}
	}
}
