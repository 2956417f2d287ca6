/*
 * Wraps one inner node, forwarding readiness, label and visitor calls to it unchanged, while its
 * two query methods pass the inner node's results through abstract transforms that subclasses
 * supply. The child list is built lazily and cached until the inner node is replaced.
 */
namespace App.Records
{
	internal abstract class ForwardingNode : NodeBase
	{
		protected abstract QueryResult TransformResult(QueryResult result);

		protected abstract QueryResult TransformChildren(QueryResult result);

		protected ForwardingNode(string name, NodeContext context) : base(name, context)
		{
		}

		public override void SetInner(Node oldNode, Node newNode)
		{
			this.inner = newNode;
			// Dropping the cache makes the next GetChildren rebuild the list around the new inner
			// node.
			this.children = null;
		}

		public override ItemList<Node> GetChildren()
		{
			ItemList<Node> result;
			if (this.children != null)
			{
				result = this.children;
			}
			else
			{
				// Without an inner node nothing is cached and null is returned, so later calls try
				// again.
				if (this.inner != null)
				{
					this.children = new ItemList<Node>();
					this.children.Add(this.inner);
				}
				result = this.children;
			}
			return result;
		}

		public override bool IsReady()
		{
			return this.inner.IsReady();
		}

		public override string GetLabel()
		{
			return this.inner.GetLabel();
		}

		public override void Apply(NodeVisitor visitor)
		{
			this.inner.Apply(visitor);
		}

		public override QueryResult QueryTransformed(QueryFilter filter)
		{
			// The inner node answers first; the subclass then rewrites that result.
			return this.TransformResult(this.inner.QueryTransformed(filter));
		}

		public override QueryResult QueryChildren(QueryFilter filter)
		{
			return this.TransformChildren(this.inner.QueryChildren(filter));
		}

		private Node inner;

		private ItemList<Node> children;
	}
}
