/*
 * Models an element in a tree. Each node links to its parent and keeps its children in a doubly
 * linked sibling list bounded by firstChild and lastChild; InsertAfter and RemoveChild keep
 * childCount in step with that list. Name, namespace and prefix come from a NodeData object, which
 * the node either builds itself or receives. Select walks a PathStep one step at a time, resolving
 * ".", "..", prefixed names through LookupNamespace, and bracket predicates; it then calls itself
 * on the chosen node while the path continues. LookupNamespace reads Attributes as
 * NamespaceDeclaration items, and HasAttribute reads Namespaces as XmlAttribute items.
 */
using cos160P;
using System;

namespace cos160P
{
    sealed internal class XmlNode : XmlItem
    {
        private XmlNode parent;
        /// <summary>
        /// LookupNamespace casts each item to NamespaceDeclaration. The long constructors fill this
        /// field from their children argument.
        /// </summary>
        internal ObjectList Attributes;
        /// <summary>
        /// HasAttribute casts each item to XmlAttribute. The long constructors fill this field from
        /// their attributes argument.
        /// </summary>
        internal ObjectList Namespaces;
        internal int LineNumber;
        internal int Offset;
        internal int ColumnNumber;
        /// <summary>
        /// These four links form the child list. A node with no children has both firstChild and
        /// lastChild null.
        /// </summary>
        private XmlNode previousSibling;
        private XmlNode nextSibling;
        private XmlNode firstChild;
        private XmlNode lastChild;
        /// <summary>
        /// Counts linked children only. Nodes that InsertAfter refuses because they are in
        /// DetachedNodes are not counted.
        /// </summary>
        private int childCount;
        internal int Flags;
        internal int Index;
        /// <summary>
        /// True when this node created its own NodeData, false when the internal constructor was
        /// handed one by the caller.
        /// </summary>
        private bool ownsData;
        /// <summary>
        /// Holds nodes that RemoveChild was asked to remove while their parent field pointed here
        /// but they were not linked. InsertAfter refuses to link any node listed here.
        /// </summary>
        internal ObjectList DetachedNodes = new ObjectList();
        internal TextBuilder TextBuffer = new TextBuilder(16);
        internal object Tag = null;
        private NodeData data;
        internal NodeResolver Resolver = null;

        public XmlNode()
        {
            this.Attributes = new ObjectList();
            this.Namespaces = new ObjectList();
            this.data = new NodeData();
            this.ownsData = true;
        }

        /// <summary>
        /// ns, value, name and prefix go to NodeData in that argument order. The attributes
        /// argument becomes Namespaces and children becomes Attributes, which is where HasAttribute
        /// and LookupNamespace look for them.
        /// </summary>
        public XmlNode(XmlNode parent, string name, string prefix, string ns, string value, ObjectList attributes, ObjectList children, int line, int column, NodeResolver row, int xidx)
        {
            this.parent = parent;
            this.data = new NodeData(ns, value, name, prefix);
            this.ownsData = true;
            this.Namespaces = attributes;
            this.Attributes = children;
            this.LineNumber = line;
            this.ColumnNumber = column;
            this.Resolver = row;
            this.Index = xidx;
        }

        /// <summary>
        /// Same field mapping as the public constructor, but the given NodeData is stored as is and
        /// ownsData is false.
        /// </summary>
        internal XmlNode(XmlNode parent, NodeData n, ObjectList attributes, ObjectList children, int line, int column, NodeResolver row, int xidx)
        {
            this.parent = parent;
            this.data = n;
            this.ownsData = false;
            this.Namespaces = attributes;
            this.Attributes = children;
            this.LineNumber = line;
            this.ColumnNumber = column;
            this.Index = xidx;
            this.Resolver = row;
        }

        public bool HasChild(XmlNode node)
        {
            // A linear walk of the sibling list. A node whose parent field points here but which
            // is not linked is reported as false.
            for (XmlNode target = this.firstChild; target != null; target = target.nextSibling)
            {
                if (node == target)
                {
                    return true;
                }
            }
            return false;
        }

        public string GetLocalName()
        {
            string local = this.data.d;
            return local;
        }

        public string GetNamespaceUri()
        {
            string local = this.data.x;
            return local;
        }

        public string GetPrefix()
        {
            string local = this.data.u;
            return local;
        }

        /// <summary>
        /// Recurses to the root and adds "/" plus the local name at every level. For root "a" with
        /// child "b", the child returns "/a/b".
        /// </summary>
        public string GetPath()
        {
            string parentPath = "";
            string local;
            bool flag = this.parent == null;
            if (!flag)
            {
                parentPath = this.parent.GetPath();
            }
            local = parentPath + "/" + this.GetLocalName();
            return local;
        }

        public XmlNode GetParent()
        {
            XmlNode parent = this.parent;
            return parent;
        }

        public void SetParent(XmlNode value)
        {
            this.parent = value;
        }

        public int GetChildCount()
        {
            int local = this.childCount;
            return local;
        }

        public ObjectList GetChildren()
        {
            ObjectList result = new ObjectList(this.childCount);
            for (XmlNode target = this.firstChild; target != null; target = target.nextSibling)
            {
                result.Add(target);
            }
            return result;
        }

        /// <summary>
        /// A declaration matches when either its prefix or its URI equals the argument, and its URI
        /// is returned. Otherwise the parent chain is searched. The root returns "" when nothing
        /// matches, and Select treats that as failure.
        /// </summary>
        public string LookupNamespace(string @string)
        {
            for (int count = 0; count < this.Attributes.Or(); count++)
            {
                NamespaceDeclaration ns = (NamespaceDeclaration)this.Attributes.A(count);
                bool flag = !ns.GetPrefix().Equals(@string) && !ns.GetNamespaceUri().Equals(@string);
                if (!flag)
                {
                    return ns.GetNamespaceUri();
                }
            }
            string local1 = this.parent != null ? this.parent.LookupNamespace(@string) : "";
            return local1;
        }

        /// <summary>
        /// With matchSelf, the step tests this node instead of its children. node is then forced
        /// back to this before continuing, so the predicate branches only decide whether to return
        /// null. When path.u() is true and a node was found, the same path object goes to that node
        /// with matchSelf false.
        /// </summary>
        public XmlNode Select(PathStep path, bool matchSelf)
        {
            XmlNode node = null;
            string name = path.h();
            bool flag = name.Equals(".");
            if (flag)
            {
                node = this;
            }
            else if (name.Equals(".."))
            {
                node = this.parent;
            }
            else
            {
                int position;
                int end = 0;
                string predicate = "";
                // TextUtil.u is called with the bounds after '[' up to ']' for the predicate, and
                // with 0 up to '[' for the name. Both results are trimmed.
                flag = (position = name.IndexOf('[')) > -1;
                if (flag)
                {
                    end = name.IndexOf(']', position);
                    predicate = TextUtil.u(name, position + 1, end).Trim();
                    name = TextUtil.u(name, 0, position).Trim();
                }
                // A prefix is replaced by its URI plus a trailing slash: "p:item", with p bound to
                // urn:x, becomes "urn:x/item". This expanded form is what MatchesName receives,
                // and an unbound prefix fails the whole step.
                flag = (position = name.IndexOf(':')) != -1;
                if (flag)
                {
                    string ns = this.LookupNamespace(TextUtil.u(name, 0, position).Trim());
                    if (ns.Length == 0)
                    {
                        return null;
                    }
                    if (!ns.EndsWith("/"))
                    {
                        ns += "/";
                    }
                    name = ns + TextUtil.G(name, position + 1).Trim();
                }
                if (name.Length > 0 && matchSelf && !this.MatchesName(name))
                {
                    return null;
                }
                // Predicates run only when there is at least one child. With no children, node
                // stays null unless matchSelf is set.
                if (predicate.Length > 0 && this.firstChild != null)
                {
                    if (IsDigits(predicate))
                    {
                        position = ParseNumber(predicate);
                        // The bound is the total child count, not the count of children with this
                        // name. A number within that range can still find nothing, which leaves
                        // node null after the loop.
                        if (position < 1 || position > this.childCount)
                        {
                            return null;
                        }
                        if (!matchSelf)
                        {
                            // Counts down on each child whose name matches and stops at zero. For
                            // children a, b, a and step a[2], the count goes from 2 to 1 at the
                            // first a, stays 1 at b and reaches 0 at the second a, which is
                            // chosen.
                            for (node = this.firstChild; node != null; node = node.nextSibling)
                            {
                                if (node.MatchesName(name))
                                {
                                    position--;
                                }
                                if (position == 0)
                                {
                                    break;
                                }
                            }
                        }
                        else if (position != 1)
                        {
                            // A node testing itself counts as the first of its kind, so only [1]
                            // passes.
                            return null;
                        }
                    }
                    else if (predicate.StartsWith("@"))
                    {
                        string attName = "";
                        string attValue = "";
                        // The '=' must sit at index 2 or later. Otherwise everything after '@' is
                        // the name and attValue stays "", so [@id] requires id to have an empty
                        // value in HasAttribute.
                        flag = (position = predicate.IndexOf('=', 1)) > 1;
                        if (flag)
                        {
                            attName = TextUtil.u(predicate, 1, position).Trim();
                            position++;
                            end = predicate.Length - 1;
                            // Both strips use the quote type of the last character. For @id="5",
                            // the quote runs at each end are skipped, giving attValue 5. An
                            // unquoted value is kept whole.
                            char delim = predicate[end];
                            if (delim == '"' || delim == '\'')
                            {
                                while (position <= end && predicate[position] == delim)
                                {
                                    position++;
                                }
                            }
                            delim = predicate[end];
                            if (delim == '"' || delim == '\'')
                            {
                                while (end >= position && predicate[end] == delim)
                                {
                                    end--;
                                }
                            }
                            attValue = TextUtil.u(predicate, position, end + 1).Trim();
                        }
                        else
                        {
                            attName = TextUtil.G(predicate, 1).Trim();
                        }
                        if (!matchSelf)
                        {
                            for (node = this.firstChild; node != null; node = node.nextSibling)
                            {
                                if (node.MatchesName(name) && node.HasAttribute(attName, attValue))
                                {
                                    break;
                                }
                            }
                        }
                        else if (!this.HasAttribute(attName, attValue))
                        {
                            return null;
                        }
                    }
                    else if (predicate.StartsWith("last()"))
                    {
                        // An optional "-n" counts back n matches from the end, so last()-1 picks
                        // the second-to-last child with this name. A remainder that is not all
                        // digits fails the step. An empty remainder passes IsDigits and gives
                        // offset 0.
                        int offset = 0;
                        flag = (position = predicate.IndexOf('-')) > -1;
                        if (flag)
                        {
                            string offsetStr = TextUtil.G(predicate, position + 1).Trim();
                            if (!IsDigits(offsetStr))
                            {
                                return null;
                            }
                            offset = ParseNumber(offsetStr);
                        }
                        // If fewer than offset + 1 children match, the loop runs past the first
                        // child and node ends up null.
                        for (node = this.lastChild; node != null; node = node.previousSibling)
                        {
                            if (node.MatchesName(name))
                            {
                                if (offset == 0)
                                {
                                    break;
                                }
                                offset--;
                            }
                        }
                    }
                    else
                    {
                        // Any other predicate form fails the step.
                        return null;
                    }
                }
                else if (!matchSelf)
                {
                    // Without a predicate, the first child whose name matches is chosen.
                    for (node = this.firstChild; node != null; node = node.nextSibling)
                    {
                        if (node.MatchesName(name))
                        {
                            break;
                        }
                    }
                }
            }
            if (matchSelf)
            {
                node = this;
            }
            XmlNode local1;
            flag = !path.u() || node == null;
            if (!flag)
            {
                local1 = node.Select(path, false);
            }
            else
            {
                local1 = node;
            }
            return local1;
        }

        public bool MatchesName(string @string)
        {
            bool local;
            // An empty name or "*" matches any node; any other name is compared by the NodeData.
            bool flag = @string.Length == 0 || @string.Equals("*");
            if (!flag)
            {
                local = this.data.i(@string);
            }
            else
            {
                local = true;
            }
            return local;
        }

        /// <summary>
        /// Returns true for the empty string. That case is reachable only through the last()
        /// offset.
        /// </summary>
        private static bool IsDigits(string str)
        {
            for (int i = 0; i < str.Length; i++)
            {
                if (!Char.IsDigit(str[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the number digit by digit from the left: "12" gives 0*10+1 = 1, then 1*10+2 = 12.
        /// There is no range check, so a long digit string wraps under C#'s default unchecked
        /// arithmetic.
        /// </summary>
        private static int ParseNumber(string str)
        {
            int total = 0;
            for (int i = 0; i < str.Length; i++)
            {
                total = total * 10 + (str[i] - '0');
            }
            return total;
        }

        /// <summary>
        /// Unlike XmlAttribute.MatchesQualifiedName, this splits even at a colon at index 0, which
        /// leaves an empty prefix that accepts any attribute. With a non-empty prefix, only
        /// attributes whose Prefix equals it are tested, and both name and value must match
        /// exactly.
        /// </summary>
        public bool HasAttribute(string qualifiedName, string value)
        {
            string ns = "";
            int i = qualifiedName.IndexOf(':');
            bool flag = i < 0;
            if (!flag)
            {
                ns = TextUtil.u(qualifiedName, 0, i);
                qualifiedName = TextUtil.G(qualifiedName, i + 1);
            }
            for (int j = 0; j < this.Namespaces.Or(); j++)
            {
                XmlAttribute a = (XmlAttribute)this.Namespaces.u(j);
                flag = ns.Length <= 0 || a.GetPrefix().Equals(ns);
                if (flag)
                {
                    flag = !a.GetLocalName().Equals(qualifiedName) || !a.GetValue().Equals(value);
                    if (!flag)
                    {
                        bool local = true;
                        return local;
                    }
                }
            }
            bool local1 = false;
            return local1;
        }

        /// <summary>
        /// The parent is set before linking, even when InsertAfter then refuses the node because it
        /// is in DetachedNodes.
        /// </summary>
        public void AppendChild(XmlNode node)
        {
            node.parent = this;
            this.InsertAfter(this.lastChild, node);
        }

        /// <summary>
        /// Falls back to InsertFirst when the list is empty or last is null, so a null anchor means
        /// prepend. Otherwise node is spliced in after last and becomes lastChild when last had no
        /// successor.
        /// </summary>
        private void InsertAfter(XmlNode last, XmlNode node)
        {
            bool flag = this.DetachedNodes.IndexOf(node) == -1;
            if (flag)
            {
                this.childCount++;
                flag = this.firstChild != null && this.lastChild != null && last != null;
                if (!flag)
                {
                    this.InsertFirst(node);
                }
                else
                {
                    XmlNode next = last.nextSibling;
                    last.nextSibling = node;
                    node.previousSibling = last;
                    node.nextSibling = next;
                    flag = next == null;
                    if (flag)
                    {
                        this.lastChild = node;
                    }
                }
            }
        }

        /// <summary>
        /// On an empty list the node becomes both ends with cleared links. Otherwise it goes in
        /// front of the old first child.
        /// </summary>
        private void InsertFirst(XmlNode node)
        {
            XmlNode first = this.firstChild;
            bool flag = first == null;
            if (!flag)
            {
                node.nextSibling = this.firstChild;
                this.firstChild.previousSibling = node;
                this.firstChild = node;
            }
            else
            {
                this.firstChild = (this.lastChild = node);
                node.nextSibling = null;
                node.previousSibling = null;
            }
        }

        /// <summary>
        /// Nodes whose parent field points elsewhere are ignored. The removed node keeps its parent
        /// and sibling fields; only this node's links and count change.
        /// </summary>
        public void RemoveChild(XmlNode node)
        {
            bool flag = node.parent != this;
            if (!flag)
            {
                flag = this.HasChild(node);
                if (!flag)
                {
                    this.DetachedNodes.Add(node);
                }
                else
                {
                    this.childCount--;
                    XmlNode prev = node.previousSibling;
                    XmlNode next = node.nextSibling;
                    // Removing the first or last child moves firstChild or lastChild to the
                    // neighbour. Removing the only child leaves both null.
                    flag = prev == null;
                    if (!flag)
                    {
                        prev.nextSibling = next;
                    }
                    else
                    {
                        this.firstChild = next;
                    }
                    flag = next == null;
                    if (!flag)
                    {
                        next.previousSibling = prev;
                    }
                    else
                    {
                        this.lastChild = prev;
                    }
                }
            }
        }

        /// <summary>
        /// Returns whatever TextBuffer holds; nothing in this class writes to it.
        /// </summary>
        public string GetText()
        {
            string local = this.TextBuffer.ToString();
            return local;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. The copy shares both ObjectList fields,
        /// DetachedNodes, TextBuffer, and the parent, child and sibling references with the
        /// original.
        /// </summary>
        public override object Clone()
        {
            object local = this.MemberwiseClone();
            return local;
        }
    }
}
