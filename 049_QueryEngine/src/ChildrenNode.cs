/*
 * Base for nodes that compute one value from a list of child column references. The children list
 * is created on first use and edited through ReplaceChild. ApplyOptions then stores the comparer
 * source from the context and asks the subclass for the result column through CreateColumn.
 * ReadValues and Visit are sealed and hand each row to CollectValues and CollectValuesOrNull.
 */
namespace QueryEngine
{
	internal abstract class ChildrenNode : QueryBlock
	{
		internal ChildrenNode(RoutineReference routine, string name, IRelation source) : base(name, source)
		{
			this.Accept(routine);
		}

		protected ComparerSource GetContext()
		{
			return this.comparerSource;
		}

		protected override ColumnMetadata GetColumn(int position, int index)
		{
			// Until ApplyOptions has set the column, this falls back to C(position).
			return (this.column != null) ? this.column : this.C(position);
		}

		public override void ReplaceChild(ColumnRef2 oldChild, ColumnRef2 newChild)
		{
			TypedList<ColumnRef2> children = this.GetChildren();
			// A null oldChild means append. Otherwise only the first child that is the same object
			// is replaced, and an oldChild that is not found leaves the list unchanged.
			if (oldChild == null)
			{
				children.Add(newChild);
				return;
			}
			for (int i = 0; i < children.CountItems(); i++)
			{
				ColumnRef2 child = children.GetAt(i);
				if (child == oldChild)
				{
					children.SetAt(i, newChild);
					return;
				}
			}
		}

		public override TypedList<ColumnRef2> GetChildren()
		{
			if (this.children == null)
			{
				this.children = new TypedList<ColumnRef2>();
			}
			return this.children;
		}

		public override bool AllSourcesValid()
		{
			using (Cursor2<ColumnRef2> cursor = this.GetChildren().CreateEnumerator())
			{
				while (cursor.MoveNext())
				{
					if (!cursor.Current.AllSourcesValid())
					{
						return false;
					}
				}
			}
			return true;
		}

		public override void ApplyOptions(ExecutionContext context)
		{
			this.comparerSource = context.co();
			this.column = this.CreateColumn(context);
		}

		protected sealed override IValue ReadValues(IRowVisitor row)
		{
			return this.CollectValues(row);
		}

		public sealed override IValue Visit(IRowVisitor row)
		{
			return this.CollectValuesOrNull(row);
		}

		protected abstract ColumnMetadata CreateColumn(ExecutionContext context);

		protected abstract IValue CollectValues(IRowVisitor row);

		protected abstract IValue CollectValuesOrNull(IRowVisitor row);

		private TypedList<ColumnRef2> children;

		private ColumnMetadata column;

		private ComparerSource comparerSource;
	}
}
