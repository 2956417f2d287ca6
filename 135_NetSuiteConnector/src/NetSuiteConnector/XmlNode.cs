using System;
using System.Text;

namespace NetSuiteConnector
{
    /// XML tree node. Besides presenting the XML node tree information, it also provides limited functionality to modify
    /// the node tree. That is, nodes can be added, removed and changed within their own context.
    internal sealed class XmlNode : SchemaReaderBase
    {
        // Node identification
        private XmlNode parent; // parent node
        private XmlNode previousSibling; // previous sibling node
        private XmlNode nextSibling; // next sibling node
        private XmlNode firstChild; // first child node
        private XmlNode lastChild; // last child node
        internal ObjectList namespaces; // namespace declarations
        internal ObjectList attributes; // attributes
        internal ObjectList childCache; // cached list of children
        private StringBuilder text; // node text
        internal int lineNumber;
        internal int nestingDepth;
        internal int linePosition;
        internal int spareCounter;
        private int childCount; // children count
        private bool nameOwned; // true => the name has its own object
        private QualifiedName nodeName;
        public XmlNode()
        {
            namespaces = new ObjectList();
            attributes = new ObjectList();
            nodeName = new QualifiedName();
            nameOwned = true;
        }
        public XmlNode(XmlNode parentNode, string namespaceUri, string qualifiedName, string prefix, string localName,
            ObjectList attributeList, ObjectList namespaceList, int line, int position)
        {
            parent = parentNode;
            nodeName = new QualifiedName(prefix, localName, namespaceUri, qualifiedName);
            nameOwned = true;
            attributes = attributeList;
            namespaces = namespaceList;
            lineNumber = line;
            linePosition = position;
        }
        internal XmlNode(XmlNode parentNode, QualifiedName sharedName, ObjectList attributeList, ObjectList namespaceList,
            int line, int position)
        {
            parent = parentNode;
            nodeName = sharedName;
            nameOwned = false;
            attributes = attributeList;
            namespaces = namespaceList;
            lineNumber = line;
            linePosition = position;
        }
        /// Returns the line number of the node.
        public int GetLineNumber()
        {
            int result = lineNumber;
            return result;
        }
        /// Returns the nesting depth of the node.
        public int GetDepth()
        {
            int result = nestingDepth;
            return result;
        }
        /// Returns the value of the attribute with the specified name.
        /// <returns>attribute value or an empty string</returns>
        public string GetAttributeValue(string attributeName)
        {
            int index = 0;
            for (; index < attributes.Count; index++)
            {
                XmlAttributeNode attribute = (XmlAttributeNode)attributes[index];
                // Only the first attribute with this name is used, and a missing attribute and an
                // empty value both give "".
                if (attribute.J().Equals(attributeName))
                {
                    string value = attribute.T();
                    return value;
                }
            }
            return "";
        }
        /// Returns name of the node.
        /// <returns>qualified name</returns>
        public string GetQualifiedName()
        {
            string result = nodeName.qualifiedName;
            return result;
        }
        /// Returns namespace associated with this node.
        /// <returns>namespace uri</returns>
        public string GetNamespaceUri()
        {
            string result = nodeName.namespaceUri;
            return result;
        }
        /// Returns prefix of the node.
        /// <returns>prefix</returns>
        public string GetPrefix()
        {
            string result = nodeName.prefix;
            return result;
        }
        /// Returns local name of the node.
        /// <returns>local name</returns>
        public string GetLocalName()
        {
            string result = nodeName.localName;
            return result;
        }
        /// Changes name of the element. Changing the element names breaks integrity in the way end tag may not match
        /// to start tag name (in XML).
        /// <param name="newName">new name of the element</param>
        public void SetLocalName(string newName)
        {
            // The name is copied first when it is shared, and then the qualified name is rebuilt
            // from the existing prefix.
            EnsureNameOwned().SetLocalNameValue(newName);
        }
        /// Returns whole name of the element together with name of parent elements.
        /// <returns>path of the node</returns>
        public string GetPath()
        {
            // The path is built by recursion up to the root, for example "/root/item" for item
            // under root. Prefixes are kept as they appear in the qualified names.
            string parentPath = "";
            if (parent != null)
            {
                parentPath = parent.GetPath();
            }
            string path = parentPath + "/" + this.GetQualifiedName();
            return path;
        }
        /// Returns count of directly connected child nodes.
        /// <returns>children count</returns>
        public int GetChildCount()
        {
            int result = childCount;
            return result;
        }
        /// Returns first child of the node.
        /// <returns>first child</returns>
        public XmlNode GetFirstChild()
        {
            XmlNode result = firstChild;
            return result;
        }
        /// Returns next sibling of the node.
        /// <returns>next sibling</returns>
        public XmlNode GetNextSibling()
        {
            XmlNode result = nextSibling;
            return result;
        }
        /// Gets the parent node.
        /// <returns>parent node</returns>
        public XmlNode GetParent()
        {
            XmlNode result = parent;
            return result;
        }
        /// <summary>
        /// Names from the intern path may be shared by many nodes. This copies the name before it
        /// is changed, so a rename does not change other nodes that use the same QualifiedName.
        /// </summary>
        internal QualifiedName EnsureNameOwned()
        {
            // de-couple shared name
            if (nodeName == null || !nameOwned)
            {
                nodeName = new QualifiedName(nodeName);
                nameOwned = true;
            }
            QualifiedName result = nodeName;
            return result;
        }
        /// Changes the name of this node.
        public void SetName(string prefix, string localName, string namespaceUri)
        {
            // A new name object is created, so a name shared with other nodes is never changed.
            nodeName = new QualifiedName(prefix, localName, namespaceUri);
            nameOwned = true;
        }
        public int CountChildren()
        {
            int result = childCount;
            return result;
        }
        /// <summary>
        /// The list is built once and returned as the same object until the children change.
        /// Callers share it, so changes they make to it would show in later calls.
        /// </summary>
        public ObjectList GetChildren()
        {
            if (childCache == null)
            {
                // the number of children in the list is known in advance
                childCache = new ObjectList(childCount);
                XmlNode child;
                // cache the list for future use
                for (child = firstChild; child != null; child = child.nextSibling)
                {
                    childCache.Add(child);
                }
            }
            ObjectList result = childCache;
            return result;
        }
        /// Searches the namespace declarations of this node and its ancestors for the specified prefix or uri.
        /// <returns>namespace uri or an empty string</returns>
        public string LookupNamespace(string prefixOrUri)
        {
            int index = 0;
            for (; index < namespaces.Count; index++)
            {
                NamespaceDeclaration declaration = (NamespaceDeclaration)namespaces[index];
                if (declaration.GetPrefix().Equals(prefixOrUri) || declaration.GetNamespaceUri().Equals(prefixOrUri))
                {
                    string uri = declaration.GetNamespaceUri();
                    return uri;
                }
            }
            return parent != null ? parent.LookupNamespace(prefixOrUri) : "";
        }
        /// <summary>
        /// searches child with specified path (eg. AUTHOR/fname) – name is case insensitive.
        /// </summary>
        /// <param name="path">location path separated by slashes</param>
        /// <returns>matching node or null</returns>
        public XmlNode SelectPath(string path)
        {
            // The path is split on "/" and resolved one segment at a time, starting from this
            // node, so "AUTHOR/fname" looks for an AUTHOR child first and then for its fname
            // child.
            XmlNode result = SelectSegment(new XPathSelector(path, "/"));
            return result;
        }
        /// Searches element which matches a Location Path expression. The Location path expression should be separated by slash (&quot;/&quot;).
        /// A name matches the element itself. The expression node is similar to the name, but node can be any element (&quot;*&quot;).
        /// Name (with optional prefix&quot;:&quot;) starting with commercial at (&quot;@&quot;) specified in &quot;[]&quot; specifies attribute
        /// of the element. Name followed by &quot;=&quot; (equal character) and value in quotes (&quot;&apos;&quot; or &quot;&quot;&quot;)
        /// is evaluated as attribute of the element with the value. The expression index (eg. [2]) matches nth occurrence of the element.
        /// Index can be also specified as last() counted from the end. Similarly, last() -
        /// 1 is the element before the last element.
        /// Invalid expression cause returning null.
        /// <param name="locator">location path expression</param>
        /// <returns>element with matching the specified path</returns>
        public XmlNode SelectSegment(XPathSelector locator)
        {
            XmlNode result = ResolveSegment(locator, false);
            return result;
        }
        /// Searches element with specified path. This method also evaluates the create flag which, when true,
        /// makes this node the target of the segment.
        /// <param name="segment">the location expression</param>
        /// <param name="create">true to use this node as the target</param>
        /// <returns>element with matching path or null</returns>
        public XmlNode ResolveSegment(XPathSelector segment, bool create)
        {
            // Result stays null when no child matches. The resolved node is passed on to the next
            // segment, and a null at any step makes the whole path return null.
            XmlNode result = null;
            string name = segment.f();
            if (name.Equals("."))
            {
                result = this;
            }
            else if (name.Equals(".."))
            {
                result = parent;
            }
            else
            {
                int position, end;
                string predicate;
                // check index in the specified name (eg. name[3]).
                position = 0;
                end = 0;
                predicate = "";
                // Only the first "[...]" pair is read. For "price[3]" the predicate is "3" and the
                // name is "price". Text after the closing bracket is dropped.
                if ((position = name.IndexOf("[", System.StringComparison.Ordinal)) > -1)
                {
                    end = name.IndexOf("]", position, System.StringComparison.Ordinal);
                    predicate = EdiText.i(name, position + 1, end).Trim();
                    name = EdiText.i(name, 0, position).Trim();
                }
                // check prefix in the name eg. ali:hno
                if ((position = name.IndexOf(":", System.StringComparison.Ordinal)) != -1)
                {
                    // A prefixed name is turned into "uri/local" form because it must be compared
                    // with QualifiedName.GetNamespacedPath. An unknown prefix makes the whole
                    // segment fail instead of falling back to the local name.
                    string uri = LookupNamespace(EdiText.i(name, 0, position).Trim());
                    if (uri.Length == 0)
                    {
                        return null;
                    }
                    // trim the end of path uri so that it can be compared to the child's uri
                    if (!uri.EndsWith("/", System.StringComparison.Ordinal))
                    {
                        uri = uri + "/";
                    }
                    name = uri + EdiText.up(name, position + 1).Trim();
                }
                // In create mode no child is searched. This node itself must carry the name, and
                // the predicate below is checked against this node, not against its children.
                if (create && name.Length > 0 && (MatchesName(name) == false))
                {
                    return null;
                }
                // check if there is an extract child index (eg price[3]) - this instructs that
                // there are more name matches in document but we want exact match at 3rd place
                if (predicate.Length > 0 && !(this.firstChild == null && !create))
                {
                    //eg. word[0] should not be evaluated as true
                    if (IsNumeric(predicate))
                    {
                        position = ParseNumber(predicate);
                        // A node that is being created has no siblings yet, so the only position
                        // it can take is 1.
                        if (this.firstChild == null && create)
                        {
                            //when positional, then only 1 is valid
                            if (position != 1)
                            {
                                return null;
                            }
                        }
                        else
                        {
                            //only positions greater than document size are bad
                            if (position < 1 || position > this.childCount)
                            {
                                return null;
                            }
                            if (!create)
                            {
                                if (name.Length == 0)
                                {
                                    // An empty name stands for any child, so the index maps
                                    // directly to the child list. For example, "[2]" gives the
                                    // second child.
                                    result = (XmlNode)GetChildren()[position - 1];
                                }
                                else
                                {
                                    // locate target child index in the matching name children only
                                    for (result = this.firstChild; result != null; result = result.nextSibling)
                                    {
                                        // The counter goes down only on children whose name
                                        // matches. For "price[3]" the loop stops on the third
                                        // price child, however many other children lie between
                                        // them.
                                        if (result.MatchesName(name))
                                        {
                                            position--;
                                        }
                                        if (position == 0)
                                            break;
                                    }
                                }
                            }
                            else if (position != 1)
                            {
                                return null;
                            }
                        }
                    }
                    else
                    {
                        //Checking attribute
                        if (predicate.StartsWith("@", System.StringComparison.Ordinal))
                        {
                            string attributeName = "";
                            string attributeValue = "";
                            // The "=" must come after at least one name character. "[@id='7']"
                            // gives the name "id" and the value "7". "[@=x]" is read as a name
                            // with no value.
                            if ((position = predicate.IndexOf("=", 1, System.StringComparison.Ordinal)) > 1)
                            {
                                attributeName = EdiText.i(predicate, 1, position).Trim();
                                position++;
                                end = predicate.Length - 1;
                                char quote = predicate[end];
                                // Every repeated quote at each end is stripped, so "''7''" also
                                // gives "7". The quote kind is taken from the last character, so
                                // an unquoted value is kept as written.
                                if ((quote == '"') || (quote == '\''))
                                {
                                    while (position <= end && predicate[position] == quote)
                                    {
                                        position++;
                                    }
                                }
                                quote = predicate[end];
                                if ((quote == '"') || (quote == '\''))
                                {
                                    while (end >= position && predicate[end] == quote)
                                    {
                                        end--;
                                    }
                                }
                                attributeValue = EdiText.i(predicate, position, end + 1).Trim();
                            }
                            else
                            {
                                // Without "=", the value stays empty. HasAttribute then needs an
                                // attribute with this name whose value is the empty string, not
                                // merely an attribute that exists.
                                attributeName = EdiText.up(predicate, 1).Trim();
                            }
                            if (!create)
                            {
                                for (result = firstChild; result != null; result = result.nextSibling)
                                {
                                    if (result.MatchesName(name) && result.HasAttribute(attributeName, attributeValue))
                                    {
                                        break;
                                    }
                                }
                            }
                            else if (!HasAttribute(attributeName, attributeValue))
                            {
                                return null;
                            }
                        }
                        else if (predicate.StartsWith("last()", System.StringComparison.Ordinal))
                        {
                            end = 0;
                            // The text after "-" is the number of matching children to skip,
                            // counted back from the last one. With three matching children,
                            // "last()" gives the third, "last()-1" the second and "last()-2" the
                            // first. A larger offset gives null.
                            if ((position = predicate.IndexOf("-", System.StringComparison.Ordinal)) > -1)
                            {
                                string offset = EdiText.up(predicate, position + 1).Trim();
                                if (IsNumeric(offset))
                                {
                                    // Without "-", the offset stays 0 and the last matching child
                                    // is chosen.
                                    end = ParseNumber(offset);
                                }
                                else
                                {
                                    //not number after last - bad expression
                                    return null;
                                }
                            }
                            for (result = this.lastChild; result != null; result = result.previousSibling)
                            {
                                if (result.MatchesName(name))
                                {
                                    if (end == 0)
                                        break;
                                    end--;
                                }
                            }
                        }
                        else
                        {
                            //bad expression (not digit, attribute, last())
                            return null;
                        }
                    }
                }
                else
                {
                    if (!create)
                    {
                        for (result = firstChild; result != null; result = result.nextSibling)
                        {
                            if (result.MatchesName(name))
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // this node is the target when creating
            if (create)
            {
                // Whatever the search above found is replaced here. Create mode always resolves
                // the segment to this node once every check has passed.
                result = this;
            }
            // continue with the next segment
            if ((segment.y() && result != null))
            {
                result = result.ResolveSegment(segment, false);
            }
            return result;
        }
        //checks the name of the element or node which can be e.g. &quot;rowset&quot;.
        //If the name string is empty or equal to &quot;*&quot; then the node matches.
        //@param name element name which should be checked
        //@return <tt>true</tt> when the name matches, otherwise <tt>false</tt>
        public bool MatchesName(string name)
        {
            // An empty name or "*" matches any node. Other names are tried against the qualified
            // name, the local name and the "uri/local" form.
            bool matches = (name.Length == 0) || (name.Equals("*")) || nodeName.Matches(name);
            return matches;
        }
        //Tests if all characters of a string are digits
        //@param value string to check
        //@return true if all chars are digits
        private static bool IsNumeric(string value)
        {
            // An empty string counts as numeric here. Callers only pass it text that is already
            // known to be non-empty.
            for (int index = 0; index < value.Length; index++)
            {
                if (!(char.IsDigit(value[index])))
                    return false;
            }
            return true;
        }
        private static int ParseNumber(string value)
        {
            int number = 0;
            for (int index = 0; index < value.Length; index++)
            {
                // Each character is treated as a decimal digit, value minus '0', so input must
                // have passed IsNumeric first.
                number = number * 10 + (value[index] - '0');
            }
            return number;
        }
        //checks attribute with name <tt>attributeName</tt> of the attribute and value <tt>value</tt>
        //@param attributeName attribute name
        //@param value attribute value
        //@return <tt>true</tt> if attribute matches, otherwise <tt>false</tt>
        public bool HasAttribute(string attributeName, string value)
        {
            string prefix = "";
            int colon = attributeName.IndexOf(":", System.StringComparison.Ordinal);
            // The prefix in "p:name" is compared only against an attribute's own prefix. It is not
            // resolved to a namespace uri.
            if (colon >= 0)
            {
                prefix = EdiText.i(attributeName, 0, colon);
                attributeName = EdiText.up(attributeName, colon + 1);
            }
            for (int index = 0; index < this.attributes.Count; index++)
            {
                XmlAttributeNode attribute = (XmlAttributeNode)this.attributes[index];
                if (prefix.Length > 0 && (!(attribute.f().Equals(prefix))))
                {
                    continue;
                }
                // Both the name and the value must match exactly, including case. An attribute
                // named in the path with no value matches only an empty value.
                if ((attribute.J().Equals(attributeName)) && (attribute.T().Equals(value)))
                {
                    return true;
                }
            }
            return false;
        }
        /// Adds child node at the end of this node children (before end tag).
        public void AppendChild(XmlNode child)
        {
            // The parent is set before the link-in, so RemoveNode, which accepts only its own
            // children, can take this node out later.
            child.parent = this;
            // insert after the last child
            InsertAfter(lastChild, child);
        }
        /// <summary>
        /// The count goes up before the node is linked. Every path below links the node, so the
        /// count and the sibling chain stay in step.
        /// </summary>
        private void InsertAfter(XmlNode previous, XmlNode node)
        {
            childCount++;
            // A null previous node, or a node with no children, means the node goes to the front
            // rather than the end.
            if ((firstChild != null) && (this.lastChild != null) && (null != previous))
            {
                XmlNode following = previous.nextSibling;
                previous.nextSibling = node;
                node.previousSibling = previous;
                node.nextSibling = following;

                // If previous was the last child, the new node becomes the tail. In every other
                // case the tail stays where it is.
                if (following == null)
                {
                    lastChild = node;
                }
                else
                {
                    following.previousSibling = node;
                }

                // The cached child list no longer matches the sibling chain, so it is dropped and
                // rebuilt on the next GetChildren call.
                childCache = null;
            }
            // no previous node - insert as first child
            else
            {
                InsertFirst(node);
            }
        }
        private void InsertFirst(XmlNode node)
        {
            XmlNode first = firstChild;
            if (null == first)
            {
                lastChild = node;
                firstChild = lastChild;
                node.nextSibling = null;
                node.previousSibling = null;
            }
            else
            {
                // The old first child keeps its own next link, so the rest of the chain stays
                // intact behind the new head.
                node.nextSibling = firstChild;
                firstChild.previousSibling = node;
                firstChild = node;
            }
            childCache = null;
        }
        /// Removes child at specified location path from node children list.
        /// @param path location path of the child which should be removed
        public void RemovePath(string path)
        {
            XmlNode child = SelectPath(path);
            if (child != null)
            {
                RemoveNode(child);
            }
        }
        public void RemoveNode(XmlNode child)
        {
            // A node that belongs to another parent is ignored, so a stale reference cannot unlink
            // siblings from the wrong list.
            if (child.parent != this)
            {
                return;
            }
            childCount--;
            XmlNode previous = child.previousSibling;
            XmlNode following = child.nextSibling;

            // Removing the head or the tail moves firstChild or lastChild. Removing the only child
            // sets both to null.
            if (null == previous)
            {
                firstChild = following;
            }
            else
            {
                previous.nextSibling = following;
            }
            if (null == following)
            {
                lastChild = previous;
            }
            else
            {
                following.previousSibling = previous;
            }
            // The removed node keeps its parent and sibling fields. Only this node's chain and
            // count are updated.
            childCache = null;
        }
        /// Removes the child at the specified index from node children list.
        /// @param index index of the child which should be removed
        public void RemoveAt(int index)
        {
            XmlNode child = GetChildAt(index);
            if (child != null)
            {
                RemoveNode(child);
            }
            // The cache is dropped even when the index found no child, so the next GetChildren
            // call always rebuilds the list.
            childCache = null;
        }
        /// Returns the first child whose name matches.
        /// @param name name of the child
        /// @return matching child or null
        public XmlNode FindChild(string name)
        {
            for (XmlNode child = firstChild; child != null; child = child.nextSibling)
            {
                if (child.MatchesName(name))
                {
                    XmlNode result = child;
                    return result;
                }
            }
            return null;
        }
        public XmlNode GetChildAt(int index)
        {
            XmlNode child = firstChild;
            // A negative index returns the first child, and an index past the end returns null.
            while (index-- > 0 && child != null)
            {
                child = child.nextSibling;
            }
            return child;
        }
        /// Inserts node after the child at specified position, or as first child when there is no such child.
        /// @param node node which should be inserted to the node tree
        /// @param index index on position starting from 0
        public void InsertAt(XmlNode node, int index)
        {
            XmlNode previous = GetChildAt(index);
            node.parent = this;
            InsertAfter(previous, node);
        }
        /// Inserts child node at specified position.
        /// @param child new node which should be added to the node tree
        /// @param index index of the position
        public void InsertChildAt(XmlNode child, int index)
        {
            InsertAt(child, index);
        }
        /// Removes all children from the node. This is the fastest method to remove all children.
        public void RemoveAllChildren()
        {
            // Each detached child loses its parent, so RemoveNode on this node ignores it
            // afterwards. The links between the detached children are left as they were.
            XmlNode child = firstChild;
            while (child != null)
            {
                child.parent = null;
                child = child.nextSibling;
            }
            firstChild = null;
            lastChild = null;
            childCache = null;
            childCount = 0;
        }
        /// Returns node text.
        /// @return node text or an empty string
        public string GetText()
        {
            string result = text == null ? "" : text.ToString();
            return result;
        }
        /// Replaces entire text of the node.
        /// @param value the new node text
        public void SetText(string value)
        {
            // Null or empty text is stored as no buffer, and GetText then returns "".
            if (value == null || value.Length <= 0)
            {
                text = null;
                return;
            }
            if (text == null)
            {
                text = new StringBuilder();
            }
            else
            {
                // The existing buffer is cleared and reused instead of being replaced.
                text.Length = 0;
            }
            text.Append(value);
        }
        /// Appends text at the end of the current node text.
        /// @param value text which should be appended to the current text
        public void AppendText(string value)
        {
            //NOTE: value can be null
            if (text == null)
            {
                text = new StringBuilder();
            }
            // StringBuilder.Append with a null string adds nothing, so null only creates an empty
            // buffer.
            text.Append(value);
        }
        public override object Clone()
        {
            // This is a shallow copy. The clone shares the attribute and namespace lists, the text
            // buffer, the name object, the child cache and the parent and sibling links with this
            // node.
            object result = this.MemberwiseClone();
            return result;
        }
    }

    /// Namespace declaration of a node.
    internal sealed class NamespaceDeclaration : SchemaReaderBase
    {
        private string namespaceUri; // the namespace uri of this declaration
        private string prefix; // the declared prefix
        private bool selected;
        public NamespaceDeclaration()
            : this("", "")
        {
        }
        public NamespaceDeclaration(string uri, string declaredPrefix)
        {
            this.namespaceUri = uri;
            prefix = declaredPrefix;
        }
        /// Return namespace uri of the declaration.
        public string GetNamespaceUri()
        {
            string result = namespaceUri;
            return result;
        }
        /// Return declared prefix.
        public string GetPrefix()
        {
            string result = prefix;
            return result;
        }
        /// Return the selection flag.
        public bool IsSelected()
        {
            bool result = selected;
            return result;
        }
        /// Set the selection flag.
        public void SetSelected(bool value)
        {
            selected = value;
        }
        /// Compares a string with the namespace uri of this declaration.
        /// @return true if the string equals the namespace uri
        public override bool Equals(object other)
        {
            bool result;
            if (other is string)
            {
                string value = (string)other;
                // For a string with ":" after the first character, both sides get the same prefix
                // added, so the result comes down to comparing the string with the uri.
                if (value.IndexOf(":", System.StringComparison.Ordinal) > 0)
                {
                    //index at 0 is invalid for :
                    result = (prefix + ":" + value).Equals(prefix + ":" + namespaceUri);
                }
                else
                {
                    result = value.Equals(namespaceUri);
                }
            }
            else
            {
                result = base.Equals(other);
            }
            return result;
        }
        public override int GetHashCode()
        {
            int result = base.GetHashCode();
            return result;
        }
        /// Returns the declaration in xmlns form.
        /// @return <tt>String</tt> value of the declaration
        public override string ToString()
        {
            TextBuilder builder = new TextBuilder();
            builder.kqI("xmlns");
            // A declaration whose prefix is "xmlns" is written as the default namespace,
            // xmlns="uri". Any other prefix p gives xmlns:p="uri".
            if (!prefix.Equals("xmlns"))
            {
                builder.kqI(":" + prefix);
            }
            builder.kqI("=\"" + namespaceUri + "\"");
            string result = builder.J();
            return result;
        }
        public override object Clone()
        {
            object result = this.MemberwiseClone();
            return result;
        }
        /// Checks if the namespace uri matches the specified value.
        public bool UriEquals(string uri)
        {
            // The uri comparison uses the same helper as QualifiedName.Matches.
            bool result = EdiText.ue(namespaceUri, uri);
            return result;
        }
    }

    /// Split name to prefix and local node name.
    internal sealed class QualifiedName
    {
        // local name of the element
        public string localName;
        // namespace prefix applied to this node
        public string prefix;
        // complete uri name of the node
        public string namespaceUri;
        public string qualifiedName;
        public QualifiedName()
        {
            localName = "";
            prefix = "";
            namespaceUri = "";
            qualifiedName = "";
        }
        public QualifiedName(string name)
        {
            localName = name;
            prefix = "";
            namespaceUri = "";
            qualifiedName = name;
        }
        public QualifiedName(string namePrefix, string name, string uri)
        {
            localName = name;
            namespaceUri = uri;
            // The qualified name is derived here, for example "p" and "x" give "p:x". The prefix
            // must not be null, because its length is read.
            SetPrefix(namePrefix);
        }
        public QualifiedName(string namePrefix, string name, string uri, string fullName)
        {
            localName = name;
            prefix = namePrefix;
            namespaceUri = uri;
            // All four parts are stored as given, with no check that the qualified name agrees
            // with the prefix and the local name.
            qualifiedName = fullName;
        }
        public QualifiedName(QualifiedName other)
        {
            localName = other.localName;
            prefix = other.prefix;
            namespaceUri = other.namespaceUri;
            qualifiedName = other.qualifiedName;
        }

        /// Returns the local name preceded by the namespace uri.
        public string GetNamespacedPath()
        {
            string path = localName;
            // A "/" separator is added only when there is a uri that does not already end with
            // one. A name without a uri gives just the local name.
            if ((namespaceUri.Length > 0) && (!namespaceUri.EndsWith("/", System.StringComparison.Ordinal)))
            {
                path = "/" + path;
            }

            path = namespaceUri + path;
            return path;
        }
        /// Changes prefix of the node.
        /// <param name="newPrefix">new prefix</param>
        public void SetPrefix(string newPrefix)
        {
            prefix = newPrefix;
            if (prefix.Length > 0)
            {
                qualifiedName = prefix + ":" + localName;
            }
            else
            {
                qualifiedName = localName;
            }
        }
        public void SetLocalNameValue(string name)
        {
            localName = name;
            // The qualified name is rebuilt so that it reflects the new local name.
            SetPrefix(prefix);
        }
        /// Checks if the name matches this element or attribute name.
        /// @param name name to check
        /// @return true if the name matches
        public bool Matches(string name)
        {
            bool result = EdiText.ue(qualifiedName, name) || EdiText.ue(localName, name) || EdiText.ue(name, this.GetNamespacedPath());
            return result;
        }
    }

    /// Parser namespace support.
    internal sealed class NamespaceScopeStack
    {
        private System.Collections.Generic.IList<NamespaceDeclaration> currentList;
        /**
          * Returns the current list of namespaces.
          * @return current list namespaces in the scope
          */
        public System.Collections.Generic.IList<NamespaceDeclaration> GetCurrentList()
        {
            System.Collections.Generic.IList<NamespaceDeclaration> result = currentList;
            return result;
        }
        /**
         * Resets the namespace support.
         */
        public void Reset()
        {
            scopes.Clear();
            currentList = null;
            pendingScopes = 0;
        }
        /**
         * Declares a namespace in the current context.
         * @param declaration namespace declaration
         */
        public void Add(NamespaceDeclaration declaration)
        {
            if (currentList == null)
            {
                if (pendingScopes > 0)
                {
                    for (int index = 0; index < pendingScopes - 1; index++)
                    {
                        scopes.Add(null);
                    }
                    pendingScopes = 0;
                }
                // Later declarations at the same level go into this same list until the next push
                // or pop.
                currentList = new System.Collections.Generic.List<NamespaceDeclaration>();
                scopes.Add(currentList);
            }
            currentList.Add(declaration);
        }
        /**
         * Push a new namespace context.
         */
        public void PushScope()
        {
            currentList = null;
            pendingScopes++;
        }
        /**
         * Pops the current namespace context.
         */
        public void PopScope()
        {
            bool pendingPopped = false;
            if (pendingScopes > 0)
            {
                pendingScopes--;
                if (pendingScopes != 0)
                    return;
                pendingPopped = true;
            }
            int count = scopes.Count;
            if ((!pendingPopped) && count > 0)
            {
                count--;
                scopes.RemoveAt(count);
            }
            // After a pop, the current list is the innermost remaining scope. It may be null when
            // that level had no declarations.
            currentList = (count > 0) ? scopes[count - 1] : null;
        }
        /**
         * Looks up a prefix and returns the namespace declaration.
         * @param prefix prefix to look up
         * @return namespace declaration with specified prefix or
         *  null if prefix not found
         */
        public NamespaceDeclaration FindNamespace(string prefix)
        {
            if (prefix == null)
            {
                prefix = "";
            }
            for (int scopeIndex = scopes.Count - 1; scopeIndex >= 0; scopeIndex--)
            {
                System.Collections.Generic.IList<NamespaceDeclaration> scope = scopes[scopeIndex];
                if (scope != null)
                {
                    for (int index = 0; index < scope.Count; index++)
                    {
                        NamespaceDeclaration declaration = scope[index];
                        if (prefix.Equals(declaration.GetPrefix()))
                        {
                            NamespaceDeclaration result = declaration;
                            return result;
                        }
                    }
                }
            }
            return null;
        }
        // null means new scope
        private System.Collections.Generic.IList<System.Collections.Generic.IList<NamespaceDeclaration>> scopes =
                        new System.Collections.Generic.List<System.Collections.Generic.IList<NamespaceDeclaration>>();
        private int pendingScopes = 0; // count of subsequent namespace null scopes
    }

    /// String intern table. Strings built from buffer ranges are registered once so that equal names
    /// share one string instance.
    internal sealed class NameTable
    {
        internal sealed class Bucket
        {
            public string value;
            public int hash;
            public NameTable.Bucket next;
            public Bucket(string entryValue, int entryHash, NameTable.Bucket nextBucket)
            {
                value = entryValue;
                hash = entryHash;
                next = nextBucket;
            }
        }
        private NameTable.Bucket[] buckets;
        private int count; // number of elements in the table
        private int mask; // current table size mask
        private int seed; // hash seed
        public NameTable()
        {
            mask = 31;
            buckets = new NameTable.Bucket[mask + 1];
            // The seed makes hash values differ between tables and runs, so stored hashes are
            // valid only within this table.
            seed = System.Environment.TickCount;
        }
        // Given a buffer range do a proper search in the hashtable and return the result. Actual
        // implementation uses direct chaining - linked lists of objects at each table entry
        public string Intern(StringBuilder buffer, int start, int end)
        {
            int length = end - start;
            // An empty range returns "" and is never stored.
            if (length <= 0)
                return "";
            // Mixing the length into the start value separates equal prefixes of different
            // lengths. The shifts at the end spread the high bits into the low bits used by the
            // mask.
            int hash = seed + length;

            hash += buffer[start] ^ (hash << 7);
            for (int index = start + 1; index < end; index++)
            {
                hash += buffer[index] ^ (hash << 7);
            }

            hash -= hash >> 17;
            hash -= hash >> 11;
            hash -= hash >> 5;

            // Both the hash and the characters are compared. The hash can be negative, but masking
            // with a positive mask always gives a valid index.
            for (NameTable.Bucket bucket = buckets[hash & mask]; bucket != null; bucket = bucket.next)
            {
                if ((bucket.hash == hash) && SpanEquals(bucket.value, buffer, start, end))
                {
                    string result = bucket.value;
                    return result;
                }
            }
            // A string is created only on a miss, so repeated names share one instance.
            return this.AddEntry(buffer.ToString(start, length), hash);
        }
        // Adds a new entry and grows the table when it is full
        private string AddEntry(string value, int hash)
        {
            int index = hash & mask;
            NameTable.Bucket bucket = new NameTable.Bucket(value, hash, buckets[index]);
            buckets[index] = bucket;
            // The table grows when the entry count reaches the number of buckets. With mask 31,
            // the 32nd entry doubles the table to 64 buckets, which keeps at most one entry per
            // bucket on average.
            if (count++ == mask)
            {
                Grow();
            }
            string result = value;
            return result;
        }
        // Rehash elements to a new bigger table. Implementation moves only references in hash buckets and doesn't
        // compute hash for any of the strings
        private void Grow()
        {
            // The size stays a power of two, so hash & mask remains a valid index. For example, 31
            // becomes 63.
            int newMask = (mask << 1) + 1;
            NameTable.Bucket[] newBuckets = new NameTable.Bucket[newMask + 1];
            NameTable.Bucket[] oldBuckets = this.buckets;
            for (int index = 0; index < oldBuckets.Length; index++)
            {
                NameTable.Bucket bucket;
                for (bucket = oldBuckets[index]; bucket != null; )
                {
                    // The stored hash is reused, and the order within each chain may be reversed,
                    // which does not affect lookups.
                    int target = bucket.hash & newMask;
                    NameTable.Bucket following = bucket.next;
                    bucket.next = newBuckets[target];
                    newBuckets[target] = bucket;
                    bucket = following;
                }
            }
            buckets = newBuckets;
            mask = newMask;
        }
        // Check if a string equals a range of the buffer
        public static bool SpanEquals(string value, System.Text.StringBuilder buffer, int start, int end)
        {
            int length = end - start;
            // A length mismatch rejects the range before any characters are compared.
            if (length != value.Length)
                return false;
            for (int index = 0; index < length; index++)
            {
                if (value[index] != buffer[start + index])
                    return false;
            }
            return true;
        }
    }
}
