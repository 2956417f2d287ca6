/*
 * Holds a tree of Fs nodes built from JSON and offers path-based lookup, creation, grafting and
 * pruning. A path is a list whose string elements are matched against a child's f() and whose int
 * elements select a child by position. T turns a slash path such as /json/a/b into [a, b]. B
 * parses JSON text breadth-first, using CreateNode for each reader position, and R grafts such a
 * parsed tree under an existing node. f walks a path and creates missing nodes, C walks it without
 * creating anything, and Q removes a node and then any ancestors it leaves childless.
 */
using System;
using System.Collections.Generic;

namespace alviNor
{
    internal class WkH
    {
        /// <summary>
        /// Top node of the tree; k() returns it, and k(path) starts its walk from it.
        /// </summary>
        private Fs root;

        public WkH(Fs root)
        {
            this.root = root;
        }

        public Fs k()
        {
            return root;
        }

        /// <summary>
        /// Finds or creates the node at path under parent, then gives it kind Fe&lt;Fs&gt;.U, the
        /// given data type and the given value.
        /// </summary>
        public void G(Fs parent, RCR<object> path, int dataType, string value)
        {
            Fs node = f(parent, path);
            node.V(Fe<Fs>.U);
            node.G(dataType);
            node.j(value);
        }

        /// <summary>
        /// Grafts json under the node at path. When sR.TV is true for json, an Fe&lt;Fs&gt;.c node
        /// with no children stands in for the parsed tree. The target takes the source's kind and
        /// data type Fe&lt;Fs&gt;.X, gets a null value, then receives the source's children.
        /// </summary>
        public void R(Fs parent, RCR<object> path, string json)
        {
            Fs source;
            if (sR.TV(json))
            {
                source = new Fs();
                source.V(Fe<Fs>.c);
                source.G(Fe<Fs>.X);
            }
            else
            {
                source = B(json).k();
            }
            Fs target = f(parent, path);
            target.V(source.a());
            target.G(Fe<Fs>.X);
            target.j(null);
            target.V();
            // Each child is re-parented so that its parent link points at target rather than the
            // parsed root.
            foreach (Fs child in source.Y())
            {
                target.k(child);
                child.x(target);
            }
        }

        /// <summary>
        /// Walks path from parent, creating what is missing. A missing last segment becomes a bare
        /// named child, while a missing intermediate segment becomes an Fe&lt;Fs&gt;.P node made by
        /// n. Every element is cast to string, so an int position in path throws
        /// InvalidCastException.
        /// </summary>
        public Fs f(Fs parent, RCR<object> path)
        {
            Fs current = parent;
            for (int index = 0; index < path.iU(); index++)
            {
                string name = (string)path.tX(index);
                Fs child = u(current, name);
                if (child == null)
                {
                    if (index == path.iU() - 1)
                    {
                        child = new Fs();
                        child.s(name);
                        child.x(current);
                        current.k(child);
                    }
                    else
                    {
                        child = n(name, current);
                    }
                }
                current = child;
            }
            return current;
        }

        /// <summary>
        /// Creates a child with kind Fe&lt;Fs&gt;.P and data type Fe&lt;Fs&gt;.X and links it to
        /// parent in both directions; a null name leaves the node unnamed.
        /// </summary>
        public Fs n(string name, Fs parent)
        {
            Fs node = new Fs();
            if (name != null)
            {
                node.s(name);
            }
            node.V(Fe<Fs>.P);
            node.G(Fe<Fs>.X);
            node.x(parent);
            parent.k(node);
            return node;
        }

        /// <summary>
        /// Removes node from its parent, matching by reference, and keeps climbing while each
        /// removal leaves the parent empty. It stops if node is not found, the parent still has
        /// children, the parent is stopAt, or stopAt is null. For example, removing c from a/b/c
        /// with stopAt a removes c, then the now-empty b, but never a itself.
        /// </summary>
        public void Q(Fs node, Fs stopAt)
        {
            bool again;
            do
            {
                Fs parent = node.w();
                WMv<Fs> siblings = parent.Y();
                bool removed = false;
                for (int index = 0; index < siblings.Q(); index++)
                {
                    if ((object)siblings.T(index) == (object)node)
                    {
                        parent.u(index);
                        removed = true;
                        break;
                    }
                }
                if (!removed)
                {
                    break;
                }
                if (parent.Y().Q() > 0)
                {
                    break;
                }
                node = parent;
                again = stopAt != null && (object)node != (object)stopAt;
            } while (again);
        }

        /// <summary>
        /// Returns the first child of parent whose first child with f() equal to "id" has k() equal
        /// to id. A candidate with no such field is skipped.
        /// </summary>
        public Fs I(Fs parent, string id)
        {
            WMv<Fs> children = parent.Y();
            for (int index = 0; index < children.Q(); index++)
            {
                Fs candidate = children.T(index);
                foreach (Fs field in candidate.Y())
                {
                    if ("id".Equals(field.f()))
                    {
                        if (id.Equals(field.k()))
                        {
                            return candidate;
                        }
                        break;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Starting at root, for each name, passes every child whose f() differs from the name to
        /// children.C and descends into the last matching child. The index advances only past
        /// matches, so children.C(index) must shrink the list for the loop to end. The walk stops
        /// at the first name with no match.
        /// </summary>
        public void k(RCR<object> path)
        {
            Fs current = root;
            WMi<object> names = path.T();
            try
            {
                while (names.MoveNext())
                {
                    string name = (string)names.Current;
                    WMv<Fs> children = current.Y();
                    Fs match = null;
                    int index = 0;
                    while (index < children.Q())
                    {
                        Fs child = children.T(index);
                        if (name.Equals(child.f()))
                        {
                            match = child;
                            index++;
                        }
                        else
                        {
                            children.C(index);
                        }
                    }
                    if (match == null)
                    {
                        break;
                    }
                    current = match;
                }
            }
            finally
            {
                if (names != null)
                {
                    ((IDisposable)names).Dispose();
                }
            }
        }

        /// <summary>
        /// Read-only counterpart of f: returns null as soon as a segment is missing. Path elements
        /// may be names or int positions, as resolved by u.
        /// </summary>
        public Fs C(Fs parent, RCR<object> path)
        {
            Fs current = parent;
            WMi<object> keys = path.T();
            try
            {
                while (keys.MoveNext())
                {
                    Fs child = u(current, keys.Current);
                    if (child == null)
                    {
                        return null;
                    }
                    current = child;
                }
            }
            finally
            {
                if (keys != null)
                {
                    ((IDisposable)keys).Dispose();
                }
            }
            return current;
        }

        /// <summary>
        /// A string key matches the first child whose f() equals it; any other key is unboxed as an
        /// int position, and an out-of-range position returns null. A key that is neither string
        /// nor int throws InvalidCastException.
        /// </summary>
        public Fs u(Fs parent, object key)
        {
            WMv<Fs> children = parent.Y();
            if (key is string)
            {
                foreach (Fs child in children)
                {
                    if (key.Equals(child.f()))
                    {
                        return child;
                    }
                }
            }
            else
            {
                int index = (int)key;
                if (index >= 0 && index < children.Q())
                {
                    return children.T(index);
                }
            }
            return null;
        }

        public override string ToString()
        {
            Wee writer = new Wee();
            root.f("", writer, false);
            return writer.ToString();
        }

        /// <summary>
        /// Creates an empty tree whose root has the same kind and data type as the intermediate
        /// nodes n creates.
        /// </summary>
        public static WkH e()
        {
            Fs node = new Fs();
            node.V(Fe<Fs>.P);
            node.G(Fe<Fs>.X);
            return new WkH(node);
        }

        /// <summary>
        /// Parses JSON breadth-first, with three queues kept in step that hold each pending node's
        /// reader path, name and parent. Object members get path/name, while array items get
        /// path/[n] with n counting from 1 and no name. For example, a two-element array at
        /// /json/items enqueues /json/items/[1] and /json/items/[2].
        /// </summary>
        public static WkH B(string json)
        {
            xe reader = new xe();
            reader.M(true);
            reader.s(json);
            reader.S();
            Fs top = null;
            Queue<string> paths = new Queue<string>();
            Queue<string> names = new Queue<string>();
            Queue<Fs> parents = new Queue<Fs>();
            paths.Enqueue("/json");
            names.Enqueue(null);
            parents.Enqueue(null);
            while (paths.Count > 0)
            {
                string path = paths.Dequeue();
                string name = names.Dequeue();
                Fs parent = parents.Dequeue();
                reader.W(path);
                Fs node = CreateNode(reader);
                // Only the first dequeued entry has a null parent, so it becomes the tree's root.
                if (parent == null)
                {
                    top = node;
                }
                else
                {
                    node.x(parent);
                    parent.k(node);
                }
                if (name != null)
                {
                    node.s(name);
                }
                int kind = node.a();
                if (kind == Fe<Fs>.c || kind == Fe<Fs>.P)
                {
                    int count = reader.w();
                    for (int index = 0; index < count; index++)
                    {
                        string childName;
                        string childPath;
                        if (kind == Fe<Fs>.P)
                        {
                            childName = reader.H(index);
                            childPath = path + "/" + childName;
                        }
                        else
                        {
                            childName = null;
                            childPath = path + "/[" + (index + 1) + "]";
                        }
                        paths.Enqueue(childPath);
                        names.Enqueue(childName);
                        parents.Enqueue(node);
                    }
                }
            }
            return new WkH(top);
        }

        /// <summary>
        /// Splits a slash path into its non-empty segments after dropping a leading /json. For
        /// example, /json/a//b/ gives [a, b]. Segments stay strings, so array steps like [1] remain
        /// text rather than int positions.
        /// </summary>
        public static RCR<object> T(string path)
        {
            RCR<object> parts = new RCR<object>();
            Wee part = new Wee();
            int start = 0;
            if (path.StartsWith("/json"))
            {
                start += 5;
            }
            for (int index = start; index < path.Length; index++)
            {
                char ch = path[index];
                if (ch == '/')
                {
                    if (part.Y() > 0)
                    {
                        parts.Add(part.ToString());
                    }
                    part.L(0);
                }
                else
                {
                    part.WF(ch);
                }
            }
            if (part.Y() > 0)
            {
                parts.Add(part.ToString());
            }
            return parts;
        }

        /// <summary>
        /// Maps the reader's q() code to a node. Codes 0 and 1 give container kinds Fe&lt;Fs&gt;.P
        /// and Fe&lt;Fs&gt;.c, codes 2 to 5 keep kind Fe&lt;Fs&gt;.U and pick a data type, and any
        /// other code leaves Fe&lt;Fs&gt;.U with Fe&lt;Fs&gt;.X.
        /// </summary>
        private static Fs CreateNode(xe reader)
        {
            Fs node = new Fs();
            int kind = Fe<Fs>.U;
            int dataType = Fe<Fs>.X;
            switch (reader.q())
            {
                case 5:
                    dataType = Fe<Fs>.o;
                    break;
                case 4:
                    dataType = Fe<Fs>.ajp;
                    break;
                case 2:
                    dataType = Fe<Fs>.ajo;
                    break;
                case 3:
                    dataType = Fe<Fs>.t;
                    break;
                case 1:
                    kind = Fe<Fs>.c;
                    break;
                case 0:
                    kind = Fe<Fs>.P;
                    break;
            }
            node.V(kind);
            node.G(dataType);
            // Only data types other than Fe<Fs>.X and Fe<Fs>.o receive a value; for Fe<Fs>.ajo the
            // reader's text first goes through sR.mh.
            if (dataType == Fe<Fs>.ajo)
            {
                node.j(sR.mh(reader.n(), true));
            }
            else if (dataType != Fe<Fs>.X && dataType != Fe<Fs>.o)
            {
                node.j(reader.n());
            }
            return node;
        }
    }
}
