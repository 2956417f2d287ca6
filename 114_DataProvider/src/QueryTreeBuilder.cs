/*
 * Builds a QueryNode tree from the callbacks of a BsonReader that reads bytes handed in through
 * Feed, possibly in several chunks. PushNode hangs a new node under the current one and descends
 * into it, PopNode climbs back to the parent, and OnToken writes text onto the current node. Each
 * callback updates the tree first and then passes the same arguments to the optional _events
 * listener. The builder starts with an unnamed placeholder root, so top-level nodes become its
 * children.
 */
namespace DataProvider
{
    internal sealed class QueryTreeBuilder : BsonCallbacks
    {
        private BsonReader _parser;
        private QueryNode _current;
        private BsonCallbacks _events;
        
        public QueryTreeBuilder(BsonCallbacks events)
        {
            // The reader is given this builder, so its callbacks arrive in PushNode, PopNode,
            // OnToken and OnMarker below.
            _parser = new BsonReader(this);
            _current = new QueryNode();
            _events = events;
        }
        
        public QueryTreeBuilder() : this(null)
        {
        }
        
        public void Feed(byte[] buffer, int offset, int length)
        {
            this._parser.Read(buffer, offset, length);
        }
        
        public ItemList<QueryNode> GetChildren()
        {
            // _current becomes null only once PopNode has run more times than PushNode and climbed
            // past the placeholder root.
            if(this._current == (QueryNode)null)
            {
                return new ItemList<QueryNode>();
            }
            // Example: after Push A then Pop A, _current is the parentless placeholder, so its
            // children [A] are returned; if reading stopped while still inside A, A's parent is
            // used instead.
            QueryNode current = QueryTreeBuilder.ParentOrSelf(this._current);
            return current.Children;
        }
        
        public void OnToken(string localName)
        {
            this._current.Text = localName;
            // Kind changes only when the reader reports element type 5; otherwise it keeps its
            // earlier value, 0 by default.
            if(this._parser.GetElementType() == 5)
            {
                this._current.Kind = this._parser.GetSubtype();
            }
            if(this._events != (BsonCallbacks)null)
            {
                this._events.OnToken(localName);
            }
        }
        
        public void PopNode(string localName)
        {
            this._current = this._current.Parent;
            if(this._events != (BsonCallbacks)null)
            {
                this._events.PopNode(localName);
            }
        }
        
        public void OnMarker(int firstTextLine, string text)
        {
            if(this._events != (BsonCallbacks)null)
            {
                this._events.OnMarker(firstTextLine, text);
            }
        }
        
        public void PushNode(string name, int line)
        {
            QueryNode node = new QueryNode();
            node.Name = name;
            node.Offset = line;
            // With no current node, the new node starts a detached tree with no parent.
            if(this._current != (QueryNode)null)
            {
                QueryTreeBuilder.AppendChild(this._current, node);
            }
            this._current = node;
            if(this._events != (BsonCallbacks)null)
            {
                this._events.PushNode(name, line);
            }
        }
        
        private static QueryNode ParentOrSelf(QueryNode element)
        {
            if(element.Parent != (QueryNode)null)
            {
                return element.Parent;
            }
            return element;
        }
        
        /// <summary>
        /// Setting both links lets PopNode and ParentOrSelf walk back up from the child.
        /// </summary>
        private static void AppendChild(QueryNode parent, QueryNode child)
        {
            parent.Children.Add(child);
            child.Parent = parent;
        }
    }
}
