/*
 * Immutable record of one traced query step: a depth, a description, an optional query and a link
 * to the enclosing node. CreateChild is the only way to set that link, and GetOuter and GetParent
 * both return it.
 */
#pragma warning disable 109
namespace QueryRewriting
{
	internal sealed class TraceNode
	{
		private int depth;
		private string description;
		/// <summary>
		/// The wrapped query node
		/// </summary>
		private DbObject query;
		/// <summary>
		/// Parent-nesting structure
		/// </summary>
		private TraceNode parent;

		/// <summary>
		/// Top level constructor
		/// </summary>
		public TraceNode(DbObject node,string text,int level):this(node,text,null,level)
		{
		}
		/// <summary>
		/// Nested level constructor
		/// </summary>
		private TraceNode(DbObject node,string text,TraceNode owner,int level)
		{
			query = node;
			description = text;
			parent = owner;
			depth = level;
		}
		
			
		public int GetDepth()
		{
			int value = this.depth;
			return value;
		}
		public string GetDepthText()
		{
			string text = StringUtil.FormatInt(this.depth);
			return text;
		}
		
		public string GetDescription()
		{
			string text = this.description;
			return text;
		}
		
		public TraceNode GetOuter()
		{
			TraceNode owner = parent;
			return owner;
		}
		
		/// <summary>
		/// The child's depth is the level passed in, not derived from this node's depth.
		/// </summary>
		public TraceNode CreateChild(DbObject node,string text,int level)
		{
			TraceNode child = new TraceNode(node,text,this,level);
			return child;
		}
		
		public TraceNode GetParent()
		{
			TraceNode owner = parent;
			return owner;
		}
		/// <summary>
		/// With depth 2, description "Sorting" and query text "SELECT 1", the result is "2:
		/// [Sorting]", then CR LF, a tab and "(query): SELECT 1". Empty parts are omitted.
		/// </summary>
		public override string ToString()
		{
			string queryText = (this.query != null) ? this.query.ToString() : "";
			string text = this.GetDepthText();
			if(!StringUtil.IsEmpty(this.description))
			{
				text = text + ": [" + this.description + "]";
			}
			if(!StringUtil.IsEmpty(queryText))
			{
				text = text + "\r\n\t(query): " + queryText;
			}
			return text;
		}
	}
}
