/*
 * Wraps a single child node: emptiness, label and visitors pass straight to the child, while query
 * results from the child go through subclass mappers before being returned.
 */
namespace DbBatchProcessing
{
	internal abstract class DelegatingNode : NodeBase
	{
		private Node child;
		
		private NodeList<Node> children;
		
		protected DelegatingNode(string name, INode parent) : 
				base(name, parent)
		{
		}
		
		protected abstract Result2 MapResult(Result2 result);
		
		protected abstract Result2 MapTraversal(Result2 result);
		
		public override void ReplaceChild(Node oldChild, Node newChild)
		{
			this.child = newChild;
			// Dropping the cached list makes the next GetChildren rebuild it around the new child.
			this.children = null;
		}
		
		/// <summary>
		/// Builds and caches a one-element list on first call; with no child set it returns null
		/// and caches nothing.
		/// </summary>
		public override NodeList<Node> GetChildren()
		{
			NodeList<Node> result;
			if ((this.children != null))
			{
				result = this.children;
			}
			else
			{
				if ((this.child != null))
				{
					this.children = new NodeList<Node>();
					this.children.Add(this.child);
				}
				result = this.children;
			}
			return result;
		}
		
		public override bool IsEmpty()
		{
			bool result = this.child.IsEmpty();
			return result;
		}
		
		public override string GetLabel()
		{
			string result = this.child.GetLabel();
			return result;
		}
		
		public override void Accept(IVisitor visitor)
		{
			this.child.Accept(visitor);
		}
		
		public override Result2 QueryMapped(Query query)
		{
			// The subclass's MapResult sees every child result before the caller does.
			Result2 result = this.MapResult(this.child.QueryMapped(query));
			return result;
		}
		
		public override Result2 QueryTraversed(Query query)
		{
			Result2 result = this.MapTraversal(this.child.QueryTraversed(query));
			return result;
		}
	}
}
