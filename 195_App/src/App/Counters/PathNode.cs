/*
 * Keeps a tree of path segments, where each node is either a named key or a numeric array index,
 * and the root has neither. ResolvePath splits a path with a marker string and walks the tree,
 * creating nodes as needed. Repeated paths therefore share nodes. AppendPath renders a node's path
 * back from the root, and CollectKeys gathers the nodes that have index children, meaning the ones
 * holding arrays.
 */
using System;

namespace App.Counters
{
    internal sealed class PathNode
    {
        public readonly PathNode Parent;

        public readonly bool IsIndex;

        public readonly string Key;

        /// <summary>
        /// Meaningful only when IsIndex is true; key nodes and the root leave it at 0.
        /// </summary>
        public int Index;

        public ItemList<PathNode> Children;

        /// <summary>
        /// Root node: no parent or key, so AppendPath stops here and adds nothing for it.
        /// </summary>
        internal PathNode()
        {
            Parent = null;
            Key = null;
            IsIndex = false;
            Children = new ItemList<PathNode>();
        }

        private PathNode(PathNode parent, string key)
        {
            Parent = parent;
            Key = key;
            IsIndex = false;
            Children = new ItemList<PathNode>();
        }

        private PathNode(PathNode parent, int index)
        {
            Parent = parent;
            Index = index;
            Key = null;
            IsIndex = true;
            Children = new ItemList<PathNode>();
        }

        /// <summary>
        /// Searches the children linearly and reuses an existing index node, so resolving the same
        /// index twice never adds a duplicate.
        /// </summary>
        internal PathNode GetOrAddIndex(int index)
        {
            ItemEnumerator<PathNode> childIterator = Children.GetIterator();
            try
            {
                while (childIterator.MoveNext())
                {
                    PathNode child = childIterator.Current;
                    if (child.IsIndex && child.Index == index)
                    {
                        return child;
                    }
                }
            }
            finally
            {
                if (childIterator != null)
                {
                    ((IDisposable)childIterator).Dispose();
                }
            }

            PathNode node = new PathNode(this, index);
            Children.Add(node);
            return node;
        }

        /// <summary>
        /// Key counterpart of GetOrAddIndex; it only matches key children, so an index node and a
        /// key node never collide.
        /// </summary>
        internal PathNode GetOrAddKey(string key)
        {
            ItemEnumerator<PathNode> childIterator = Children.GetIterator();
            try
            {
                while (childIterator.MoveNext())
                {
                    PathNode child = childIterator.Current;
                    if (!child.IsIndex && child.Key.Equals(key))
                    {
                        return child;
                    }
                }
            }
            finally
            {
                if (childIterator != null)
                {
                    ((IDisposable)childIterator).Dispose();
                }
            }

            PathNode node = new PathNode(this, key);
            Children.Add(node);
            return node;
        }

        /// <summary>
        /// Renders root-first by recursing before appending. Index nodes always get a leading
        /// separator, while key nodes get one only after earlier output. For root → "a.b" → [0] →
        /// "c" with "." the result is a.b.0.c.
        /// </summary>
        internal void AppendPath(string separator, SqlBuilder pathBuilder)
        {
            if (Parent == null)
            {
                return;
            }

            Parent.AppendPath(separator, pathBuilder);
            if (IsIndex)
            {
                pathBuilder.Ti(separator).Ti(Index);
            }
            else
            {
                if (pathBuilder.y() > 0)
                {
                    pathBuilder.Ti(separator);
                }
                pathBuilder.Ti(Key);
            }
        }

        /// <summary>
        /// markers holds one character per path part after the first. "[" makes the next part an
        /// index node, and any other character merges the part into the pending key. For parts a,
        /// b, 0, c with markers ".[." the node chain is key "a.b", index 0, then key "c". A markers
        /// string longer than the parts minus one reads past pathParts.
        /// </summary>
        internal PathNode ResolvePath(string path, string markers, string separator)
        {
            string[] pathParts = StringHelper.xD(path, separator);
            SqlBuilder keyBuilder = new SqlBuilder();
            PathNode node = this;
            keyBuilder.Ti(pathParts[0]);
            for (int i = 0; i < markers.Length; i++)
            {
                if (markers[i] == '[')
                {
                    if (keyBuilder.y() > 0)
                    {
                        node = node.GetOrAddKey(keyBuilder.ToString());
                        keyBuilder.y(0);
                    }
                    node = node.GetOrAddIndex(StringHelper.ty(pathParts[i + 1], 0));
                }
                else
                {
                    if (keyBuilder.y() > 0)
                    {
                        keyBuilder.Ti(separator);
                    }
                    keyBuilder.Ti(pathParts[i + 1]);
                }
            }
            if (keyBuilder.y() > 0)
            {
                node = node.GetOrAddKey(keyBuilder.ToString());
            }
            return node;
        }

        /// <summary>
        /// Adds this node once when it has any index child, at the moment the first such child is
        /// met. It then recurses into every child, so earlier key children's results come before
        /// it.
        /// </summary>
        internal void CollectKeys(ItemList<PathNode> result)
        {
            bool added = false;
            ItemEnumerator<PathNode> childIterator = Children.GetIterator();
            try
            {
                while (childIterator.MoveNext())
                {
                    PathNode child = childIterator.Current;
                    if (child.IsIndex && !added)
                    {
                        added = true;
                        result.Add(this);
                    }
                    child.CollectKeys(result);
                }
            }
            finally
            {
                if (childIterator != null)
                {
                    ((IDisposable)childIterator).Dispose();
                }
            }
        }
    }
}
