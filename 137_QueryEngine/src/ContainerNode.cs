/*
 * A ColumnSet made of child ColumnSets kept in insertion order. It takes no ordering of its own:
 * SetOrderBy discards its argument and GetOrderBy gives null. Visiting passes the visitor to each
 * child in turn and never to the node itself.
 */
using System.Data.Common;


namespace QueryEngine
{
	internal abstract class ContainerNode : ColumnSet
	{
		private ItemList<ColumnSet> children = new ItemList<ColumnSet>();

		protected ContainerNode() : base(null) {
		}

		public void AddChild(ColumnSet child)
		{
			children.Add(child);
		}

		/// <summary>
		/// Returns the live list, so adding to it changes this node.
		/// </summary>
		public ItemList<ColumnSet> GetChildren()
		{
			ItemList<ColumnSet> result = children;
			return result;
		}

		public override void SetOrderBy(NodeList<OrderItem> orderBy)
		{
		}

		public override NodeList<OrderItem> GetOrderBy()
		{
			NodeList<OrderItem> result = null;
			return result;
		}

		public override void Accept(IVisitor visitor)
		{
			using (ColumnEnumerator<ColumnSet> items = children.CreateEnumerator())
			{
				while (items.MoveNext())
				{
					ColumnSet child = items.Current;
					child.Accept(visitor);
				}
			}
		}
	}
}
