/*
 * Holds a tree node's tag, column info, state and child list, with virtual accessors for the
 * children.
 */
namespace QueryEngine
{
	internal partial class ExpressionNode3
	{
		internal ExpressionNode3()
		{
			this.children = new ItemList<ExpressionNode3>();
		}

		public virtual int ChildCount()
		{
			return this.children.CountItems();
		}

		public virtual ExpressionNode3 GetChild(int index)
		{
			return (ExpressionNode3)this.children.GetAt(index);
		}

		public virtual void AddChild(ExpressionNode3 child)
		{
			this.children.Add(child);
		}

		/// <summary>
		/// The clone copies field references, so it shares the same children list, and AddChild on
		/// either node shows up in both.
		/// </summary>
		public virtual ExpressionNode3 Clone()
		{
			ExpressionNode3 node = new ExpressionNode3();
			node.CopyFrom(this);
			return node;
		}

		protected internal void CopyFrom(ExpressionNode3 me)
		{
			this.Tag = me.Tag;
			this.columnInfo = me.columnInfo;
			this.state = me.state;
			this.Tag = me.Tag;
			this.children = me.children;
		}

		protected internal object Tag;

		private IColumnInfo columnInfo;

		private ExpressionNode3.Sq state;

		private ItemList<ExpressionNode3> children;
	}
}
