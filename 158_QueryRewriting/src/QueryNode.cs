/*
 * Tree node holding a tag, a column descriptor, a state and a list of child nodes; child access
 * goes straight to that list.
 */
namespace QueryRewriting
{
    partial class QueryNode
    {
        protected internal object Tag;
        private ColumnDescriptor column;
        private NodeState state;
        private ValueList<QueryNode> children;
        internal QueryNode() { }
        public virtual int GetChildCount() { int count = children.GetCount(); return count; }
        public virtual QueryNode GetChild(int index) { QueryNode child = children.GetAt(index); return child; }
        public virtual void AddChild(QueryNode child) { children.Add(child); }
        /// <summary>
        /// Clone always yields a plain QueryNode, even from a subclass that does not override it.
        /// CopyFrom assigns every field from the source, so subclasses can reuse it.
        /// </summary>
        public virtual QueryNode Clone() { QueryNode copy = new QueryNode(); copy.CopyFrom(this); QueryNode result = copy; return result; }
        protected internal void CopyFrom(QueryNode source) { Tag = source.Tag; column = source.column; state = source.state; Tag = source.Tag; children = source.children; }
    }
}
