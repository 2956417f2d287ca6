/*
 * A node in a parsed query tree: each node keeps a link to its parent, an ordered child list, a
 * name, an offset and free text. FindChild searches only direct children, and Parse returns the
 * root node that JsonParser2 builds from the input.
 */
using System;

namespace DataProvider
{
    internal sealed class QueryNode
    {
        public QueryNode Parent;
        public string Name;
        public int Offset;
        public int Kind;
        public string Text;
        
        public QueryNode FindChild(string name)
        {
            QueryNode found = null;
            Cursor<QueryNode> cursor = this.Children.u();
            try
            {
                while (cursor.MoveNext())
                {
                    QueryNode child = cursor.Current;
                    // string.Equals is ordinal and case-sensitive, and a null name throws here; a
                    // child with a null Name never matches.
                    if (name.Equals(child.Name))
                    {
                        found = child;
                        break;
                    }
                }
            }
            finally
            {
                // Runs when the loop breaks on a match as well as when it throws, so the cursor is
                // always released.
                if (cursor != null)
                {
                    ((IDisposable)cursor).Dispose();
                }
            }
            QueryNode result = found;
            return result;
        }
        
        public static QueryNode Parse(string xml)
        {
            JsonParser2 parser = new JsonParser2(0);
            parser.Parse(xml);
            QueryNode root = parser.GetRoot();
            return root;
        }
        
        /// <summary>
        /// Created with each node, so code that walks or appends children never finds a null list.
        /// </summary>
        public ItemList<QueryNode> Children = new ItemList<QueryNode>();
    }
}
