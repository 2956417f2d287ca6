/*
 * Stands in for a column reference inside an expression tree. Construction places the column under
 * the wrapper and swaps the wrapper into the column's old parent. Context calls go to the wrapped
 * column. Resolve reads only from the row given by SetFilter and returns RowFlags.x until one is
 * set.
 */
namespace QueryEngine
{
	internal class OperandWrapper : ColumnOperand
	{
		private ColumnReference2 wrapped;
		private IRow filterRow;

        public OperandWrapper(ColumnReference2 column)
			: base(column)
		{
			// The parent must be read before AddChild, because AddChild replaces the column's
			// parent with this wrapper.
			IExpression parent = column.GetParent();
			column.AddChild(this);
			if (parent != null)
			{
				parent.Swap(column, this);
			}
			wrapped = column;
		}

        public override void SetContext(IQueryContext context)
		{
			wrapped.SetContext(context);
		}

        public override IValueNode Resolve(IRow row)
		{
			IValueNode result = filterRow == null ? RowFlags.x : base.Resolve(filterRow);
			return result;
		}

        public override bool IsRoot()
		{
			bool result;
			result = wrapped.IsRoot();
			return result;
		}

        protected override OperandBase CreateCopy()
		{
			OperandBase copy = new OperandWrapper(wrapped);
			return copy;
		}

        /// <summary>
        /// Exposes the wrapped column as the only child, so ExpressionVisitor descends into it
        /// instead of replacing the wrapper.
        /// </summary>
        public override ItemList<ExpressionNode2> GetSiblings()
		{
			ItemList<ExpressionNode2> siblings = new ItemList<ExpressionNode2>();
			siblings.Add(wrapped);
			ItemList<ExpressionNode2> result = siblings;
			return result;
		}

        public override void Swap(ExpressionNode2 oldNode, ExpressionNode2 newNode)
		{
			// Accepts only a replacement for the node currently wrapped, and only if the new node
			// is a ColumnReference2; other calls are ignored.
			if ((object)oldNode != (object)wrapped || !(newNode is ColumnReference2))
			{
				return;
			}
			wrapped = (ColumnReference2)newNode;
		}

        public override IExpression GetParent()
		{
			IExpression result;
			result = base.GetParent();
			return result;
		}

		public void SetFilter(IRow row)
		{
			filterRow = row;
		}

        public ColumnReference2 GetWrapped()
		{
			ColumnReference2 result;
			result = wrapped;
			return result;
		}
	}
}
