/*
 * Builds a tree of DocumentNode objects by acting as the event listener for a JsonNodeReader or an
 * XmlNodeWriter, then merges, filters and writes such trees back out as path/value pairs.
 * DocumentReader.Parse hands the content to the chosen reader. Its start handlers keep currentPath
 * as a '/'-joined path and create nodes only at or below rootPath. OnTextValue appends text to the
 * node whose Path ends currentPath, and the end handlers trim the path again. NodeTreeHelper works
 * statically on the resulting lists: MergeNodes and MergeAttributes combine two trees,
 * FilterByAttributes and PruneByPath take nodes out, and Serialize walks a tree into a
 * StringBuilderSink, numbering repeated sibling paths.
 */
using System;
namespace CosmosDb.Metadata
{
    /// <summary>
    /// Keeps parse state between events: roots collects the nodes created at rootPath, and
    /// openNodes holds nodes entered but not yet closed. visitedPaths and pathCounts give repeated
    /// paths an index suffix.
    /// </summary>
    internal class DocumentReader : ParserBase, IDocumentListener
    {
        private ValueList<DocumentNode> roots = new ValueList<DocumentNode>();
        private ValueList<DocumentNode> openNodes = new ValueList<DocumentNode>();
        private ValueList<string> visitedPaths = new ValueList<string>();
        /// <summary>
        /// Counts, per bare path, how many repeats have been numbered so far; the first repeat of
        /// "/a/b" is stored as 1 and becomes "/a/b[1]", the next as 2.
        /// </summary>
        private Dictionary<string, int> pathCounts = new Dictionary<string, int>();
        private string rootPath = "";
        /// <summary>
        /// '/'-joined path of the element now open, such as "/a/b"; EnterElement appends a segment
        /// and ExitElement removes the last one.
        /// </summary>
        private string currentPath = "";
        /// <summary>
        /// Name passed to the most recent EnterElement; AppendText checks it for "[" to join text
        /// values as a quoted, comma-separated list.
        /// </summary>
        private string lastElement = "";
        private bool useLocalName = false;
        /// <summary>
        /// Exception caught in OnTextValue; once set, later text is ignored, and Parse throws it
        /// after the reader calls return.
        /// </summary>
        private System.Exception error = null;
        /// <summary>
        /// Only one of the two readers is kept per Parse and the other is set to null; the handlers
        /// test these fields for null to choose reader-specific behaviour.
        /// </summary>
        internal JsonNodeReader jsonWriter = new JsonNodeReader();
        internal XmlNodeWriter xmlWriter = new XmlNodeWriter();

        public DocumentReader()
            : base()
        {
        }

        /// <summary>
        /// Only roots is cleared at the start; currentPath, visitedPaths, pathCounts, openNodes and
        /// error keep whatever an earlier Parse on the same instance left. The list returned is the
        /// roots field itself, so the next Parse clears it.
        /// </summary>
        public ValueList<DocumentNode> Parse(string rootPath, string format, string content, bool useLocalName)
        {
            this.rootPath = rootPath;
            this.useLocalName = useLocalName;
            ValueList<DocumentNode> result;
            // When jA(format, "XML") holds, the content goes to a new JsonNodeReader; otherwise it
            // goes to a new XmlNodeWriter configured with the four V settings before q is called.
            // In both branches this instance is handed to the new reader before the content.
            bool skip = !ConnectionHelpers.jA(format, "XML");

            if (!skip)
            {
                xmlWriter = null;
                roots.Clear();
                jsonWriter = new JsonNodeReader();
                jsonWriter.m((ParserBase)this);
                jsonWriter.D(false);
                jsonWriter.c(true);
                jsonWriter.Di(content);
            }
            else
            {
                jsonWriter = null;
                roots.Clear();
                xmlWriter = new XmlNodeWriter();
                xmlWriter.f(this);
                xmlWriter.P(false);
                xmlWriter.g(true);
                xmlWriter.r(content);
                xmlWriter.V("CacheContent=False");
                xmlWriter.V("TrackNameStackIndexes=True");
                xmlWriter.V("FireEndElementBeforeStackUpdate=True");
                xmlWriter.V("FireEventsOnBrackets=True");
                xmlWriter.q();
            }
            // Errors raised inside OnTextValue are not thrown to the reader but surface here: a
            // ConnectorException is rethrown as is, and anything else is wrapped in a
            // ConnectorException with code "xml" and the text from PY.
            skip = error == null;

            if (!skip)
            {
                skip = !(error is ConnectorException);

                if (!skip)
                {
                    throw (ConnectorException)error;
                }
                throw new ConnectorException("xml", ConnectionHelpers.PY(error));
            }
            result = roots;

            return result;
        }

        /// <summary>
        /// The object, number, attribute, key, comment, whitespace and namespace events leave the
        /// tree unchanged; attributes reach nodes only through the jsonWriter values copied in
        /// EnterElement.
        /// </summary>
        public void OnStartObject(string name)
        {
        }

        public void OnEndObject(string name)
        {
        }

        public void OnNumberValue(int type, string value)
        {
        }

        public void OnStartAttributes(string name, string[] attributes)
        {
        }

        public void OnKeyName(string name)
        {
        }

        public void OnComment(string text)
        {
        }

        public void OnWhitespace(string text)
        {
        }

        public void OnNamespace(string prefix, string uri)
        {
        }

        public void OnEndAttribute(string name, string value)
        {
        }

        public void OnPropertyName(string name)
        {
            // Property starts and element starts both go through EnterElement, so the same path
            // and node rules apply to either reader.
            EnterElement(name);
        }

        public void OnStartElement(string ns, string name, string localName, bool isEmpty)
        {
            // With useLocalName set, the local name becomes the path segment; otherwise the full
            // name does.
            bool skip = !useLocalName;

            if (!skip)
            {
                EnterElement(localName);
            }
            else
            {
                EnterElement(name);
            }
        }

        /// <summary>
        /// Extends currentPath for a new name and, when the path is at or under rootPath, creates a
        /// DocumentNode for it. A plain name adds "/name". "[" and "{" add a segment only inside an
        /// array, named "[" + l(depth - 1) + "]". An empty name leaves the path as it is.
        /// </summary>
        private void EnterElement(string name)
        {
            lastElement = name;
            bool inArray = false;
            string arrayName = "";
            int depth;
            int count;
            DocumentNode node;
            NodeAttribute attribute;
            bool skip = name.Equals("") || name.Equals("[") || name.Equals("{");

            if (!skip)
            {
                currentPath = currentPath + "/" + name;
            }
            else
            {
                skip = !name.Equals("[") && !name.Equals("{");

                if (!skip)
                {
                    // depth is k() minus one, and IsInsideArray checks the entry one level higher,
                    // so a bracket counts as an array item only when its parent entry is "[".
                    depth = (xmlWriter.k() - 1);
                    skip = !(inArray = IsInsideArray(depth));

                    if (!skip)
                    {
                        arrayName = "[" + (xmlWriter.l((depth - 1))) + "]";
                        //Keep track of array depth with an additional prefix
                        currentPath = currentPath + "/" + arrayName;
                    }
                }
            }
            // Repeats are numbered only with the JSON reader and only for paths that already
            // produced a node. The second "/a/b" becomes "/a/b[1]" and the third "/a/b[2]",
            // because ExitElement removes the whole suffixed segment and the bare path is looked
            // up again each time.
            skip = !visitedPaths.Contains(currentPath) || (jsonWriter) == null;

            if (!skip)
            {
                skip = pathCounts.ContainsKey(currentPath);

                if (!skip)
                {
                    pathCounts.s(currentPath, 1);
                    currentPath += "[1]";
                }
                else
                {
                    count = (pathCounts.B(currentPath)) + 1;
                    pathCounts.s(currentPath, count);
                    currentPath = currentPath + "[" + count + "]";
                }
            }
            // An opening "[" never makes a node, and "{" makes one only as an array item; for
            // these names the path change above is all that is kept.
            skip = !name.Equals("[") && (!name.Equals("{") || inArray);

            if (!skip)
            {
                return;
            }
            // A node is built when the path equals rootPath, or when roots.u() is above zero and
            // the path starts with rootPath; names outside rootPath only move currentPath.
            skip = !(currentPath.Equals(rootPath) || ((roots.u()) > 0 && currentPath.StartsWith(rootPath)));

            if (!skip)
            {
                //Convert elements with the same name on a single path back to an array.
                node = new DocumentNode(!arrayName.Equals("") ? arrayName : name, "");
                // With a root present, the node's Path comes from currentPath through
                // PathHelper.u, starting where the first root's Path occurs in it; the first root
                // itself gets "/" + its name.
                skip = (roots.u()) <= 0;

                if (!skip)
                {
                    node.Path = PathHelper.u(currentPath, currentPath.IndexOf((roots.Y(0).Path)));
                }
                else
                {
                    node.Path = "/" + node.Name;
                }

                // Only the JSON reader supplies attributes; for each index, A, R and Y are copied
                // into Name, Key and Value.
                if (jsonWriter != null)
                {
                    for (int index = 0; index < jsonWriter.m(); index++)
                    {
                        attribute = new NodeAttribute();
                        attribute.Name = jsonWriter.A(index);
                        attribute.Key = jsonWriter.R(index);
                        attribute.Value = jsonWriter.Y(index);
                        (node.Attributes).Add(attribute);
                    }
                }
                // A node at rootPath starts a new root; any other node goes under roots.B()
                // through AppendChild, which places it by path length.
                skip = !currentPath.Equals(rootPath);

                if (!skip)
                {
                    roots.Add(node);
                }
                else
                {
                    AppendChild((roots.B()), node);
                }
                // Recording the path here lets a later sibling with the same path get its [n]
                // suffix, and openNodes lets ExitElement find the node to close.
                visitedPaths.Add(currentPath);
                openNodes.Add(node);
            }
        }

        public void OnTextValue(string text)
        {
            try
            {
                bool skip = !((error) == null);

                if (!skip)
                {
                    // Text is attached only while no error is recorded and both roots.u() and
                    // openNodes.u() are above zero, so text before the first root is dropped.
                    skip = roots.u() <= 0 || !(openNodes.u() > 0);

                    if (!skip)
                    {
                        // XML reader text goes through wP(text, true) and JSON reader text through
                        // Fq before it is appended.
                        if (xmlWriter != null)
                        {
                            AppendText(roots, ConnectionHelpers.wP(text, true));
                        }
                        else
                        {
                            AppendText(roots, ConnectionHelpers.Fq(text));
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Catching here keeps exceptions out of the reader's event flow; Parse reads error
                // afterwards and throws it.
                error = ex;
            }
        }

        public void OnEndProperty(string name)
        {
            ExitElement(name);
        }

        public void OnEndElement(string ns, string name, string localName, bool isEmpty)
        {
            ExitElement(localName);
        }

        /// <summary>
        /// Undoes EnterElement's path change. A plain name removes the last '/'-segment, while "]"
        /// or "}" removes one only when IsInsideArray reports an array item, matching the segment
        /// EnterElement added. The name is checked only for empty and bracket values, so the
        /// segment removed is always the last one, whatever the name text.
        /// </summary>
        private void ExitElement(string name)
        {
            bool inArray, isBracket;
            int depth;
            DocumentNode node;

            if (name.Equals(""))
            {
                return;
            }
            // Nothing happens when currentPath is empty or has no '/', so extra end events cannot
            // shorten the path further.
            bool skip = currentPath.Length <= 0 || !(currentPath.LastIndexOf("/") > -1);

            if (!skip)
            {
                inArray = false;
                isBracket = false;
                skip = !name.Equals("]") && !name.Equals("}");

                if (!skip)
                {
                    isBracket = true;
                    depth = (xmlWriter.k() - 1);
                    skip = !(inArray = IsInsideArray(depth));

                    if (!skip)
                    {
                        currentPath = PathHelper.P(currentPath, 0, currentPath.LastIndexOf("/"));
                    }
                }
                else
                {
                    currentPath = PathHelper.P(currentPath, 0, currentPath.LastIndexOf("/"));
                }
                // Open nodes are closed only with the XML reader. A closing bracket outside an
                // array closes nothing, since its opening bracket created no node.
                skip = xmlWriter == null || !(openNodes.u() > 0) || isBracket && !inArray;

                if (!skip)
                {
                    node = openNodes.B();
                    // Position is taken from s() only while it is still -1, so a value already
                    // assigned is kept.
                    skip = !((node.Position) == (-1));

                    if (!skip)
                    {
                        node.Position = (xmlWriter.s());
                    }
                    openNodes.j((openNodes.u() - 1));
                }
            }
        }

        private void AppendChild(DocumentNode parent, DocumentNode child)
        {
            // Compares lengths only: when the last '/' of child.Path sits at parent.Path.Length,
            // the child belongs directly under parent; otherwise the search descends into
            // parent.Children.B(). Example: parent "/a" (length 2) and child "/a/b/c" (last '/' at
            // 4) descend to "/a/b" (length 4), where the child is added.
            bool skip = !(((parent.Path).Length) == ((child.Path).LastIndexOf("/")));

            if (!skip)
            {
                (parent.Children).Add(child);
            }
            else
            {
                // With nothing to descend into, because parent.Children.u() is not above zero, the
                // child is added to parent as it stands.
                skip = (parent.Children.u()) <= 0;

                if (!skip)
                {
                    AppendChild((parent.Children.B()), child);
                }
                else
                {
                    (parent.Children).Add(child);
                }
            }
        }

        //Assumes '/'-delimited paths
        private void AppendText(ValueList<DocumentNode> nodes, string text)
        {
            // Walks down through the B() node of each list until it reaches one whose Path ends
            // currentPath, and appends there.
            DocumentNode last = nodes.B();
            bool skip = !(currentPath.EndsWith(last.Path));

            if (!skip)
            {
                // After a "[" name, each text is quoted. When cI holds for the current value, x
                // gives "x"; otherwise ,"x" follows the existing value. This builds "x","y", which
                // WriteNodes wraps in brackets when Position is 1.
                skip = !lastElement.Equals("[");

                if (!skip)
                {
                    //This is actually a string array
                    last.Value = ConnectionHelpers.cI((last.Value)) ? (last.Value) + "\"" + text + "\"" : (last.Value) + ",\"" + text + "\"";
                }
                else
                {
                    // For other names, text pieces for the same node are joined without a
                    // separator.
                    last.Value = (last.Value) + text;
                }
            }
            else
            {
                AppendText((last.Children), text);
            }
        }

        private bool IsInsideArray(int depth)
        {
            bool result;
            // Returns true only when depth is at least 1 and the reader's y(depth - 1) entry is
            // "["; for example, depth 2 checks y(1). A depth of 0 or less gives false without
            // consulting the reader.
            bool skip = depth >= 1;

            if (!skip)
            {
                result = false;
            }
            else
            {
                skip = !((xmlWriter.y((depth - 1))).Equals("["));

                if (!skip)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        public void OnEvdefen(string text)
        {
        }

        /// <summary>
        /// Document start and end need no handling, because Parse reads roots and error after the
        /// reader calls return.
        /// </summary>
        public void OnStartDocument()
        {
        }

        public void OnEndDocument()
        {
        }
    }

    /// <summary>
    /// Merges and filters match attributes by Key; Name is carried along but not compared by
    /// MergeAttributes or FilterByAttributes.
    /// </summary>
    internal class NodeAttribute
    {
        public string Name = "";
        public string Key = "";
        public string Value = "";
        public bool IsSet = false;
        public bool IsDefault = false;

        public NodeAttribute()
        {
        }

        public NodeAttribute(string name, string key, string value, bool isSet, bool isDefault)
        {
            Name = name;
            Key = key;
            Value = value;
            IsSet = isSet;
            IsDefault = isDefault;
        }

        public NodeAttribute Clone()
        {
            // Copies all five fields into a new instance; DeepCopy uses this so that a copied node
            // never shares attribute objects with its source.
            NodeAttribute copy = new NodeAttribute(Name, Key, Value, IsSet, IsDefault);
            return copy;
        }
    }

    /// <summary>
    /// Tree node whose Path is the '/'-joined path used for placement, matching and output keys;
    /// Children and Attributes start as empty lists.
    /// </summary>
    internal class DocumentNode
    {
        public ValueList<DocumentNode> Children = new ValueList<DocumentNode>();
        public ValueList<NodeAttribute> Attributes = new ValueList<NodeAttribute>();
        public string Name = "";
        public string Value = "";
        public string Path = "";
        public string RawText = "";
        //0=object, 1=array
        public int Position = -1;
        public bool IsCollection = false;
        /// <summary>
        /// In replace mode, MergeNodes uses the first IsKey child of an incoming node to find the
        /// existing node it belongs to.
        /// </summary>
        public bool IsKey = false;
        /// <summary>
        /// Set by MergeNodes in overwrite mode; when either side carries it, the clone or replace
        /// rules apply instead of deep merging.
        /// </summary>
        public bool IsMerged = false;

        public DocumentNode()
        {
        }

        public DocumentNode(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public DocumentNode DeepCopy()
        {
            // Copies Name, Value, the flags and Position, then the children recursively and the
            // attributes through Clone; Path and RawText are not copied and keep their defaults on
            // the copy.
            DocumentNode copy = new DocumentNode(Name, Value);
            copy.IsMerged = IsMerged;
            copy.IsKey = IsKey;
            copy.Position = Position;
            copy.IsCollection = IsCollection;

            for (int index = 0; index < Children.u(); index++)
            {
                (copy.Children).Add((Children.Y(index)).DeepCopy());
            }

            for (int index = 0; index < Attributes.u(); index++)
            {
                (copy.Attributes).Add((Attributes.Y(index)).Clone());
            }
            DocumentNode result = copy;

            return result;
        }
    }

    /// <summary>
    /// Static helpers only; the private constructor blocks instances. formatOutput and
    /// writeEmptyNodes are static, so a SerializeWithIndent setting applies to every later
    /// Serialize call.
    /// </summary>
    internal class NodeTreeHelper
    {
        private NodeTreeHelper()
        {
        }

        public static void AddAtPath(ValueList<DocumentNode> nodes, DocumentNode child, string[] path)
        {
            // Walks path one segment per level, reusing a node whose Name equals the segment or
            // creating one, then adds child under the final node. A last segment containing '@' is
            // matched by the part before '@', but a created node's Path keeps the full segment:
            // {"a", "b@id"} yields a with Path "/a" and b with Path "/a/b@id".
            DocumentNode node = new DocumentNode();
            bool isAttribute = false;
            string currentPath = "";

            for (int index = 0; index < path.Length; index++)
            {
                string segment = (path[index]);
                currentPath = currentPath + "/" + segment;
                isAttribute = path[index].IndexOf('@') > -1 && index == (path.Length - 1);

                if (isAttribute)
                {
                    segment = path[index].Substring(0, path[index].IndexOf('@'));
                }
                node = new DocumentNode();

                for (int position = 0; position < nodes.u(); position++)
                {
                    // The loop does not stop at a match, so when several siblings share the name,
                    // the last one wins.
                    if (segment.Equals((nodes.Y(position).Name)))
                    {
                        node = nodes.Y(position);
                    }
                }

                // node is still a fresh DocumentNode when no name matched, so cI on its Name
                // decides whether a new node is created and appended.
                if (ConnectionHelpers.cI(node.Name))
                {
                    node = new DocumentNode();
                    node.Name = segment;
                    node.Path = currentPath;
                    nodes.Add(node);
                }
                nodes = node.Children;
            }

            if (node != null)
            {
                (node.Children).Add(child);
            }
        }

        //Copy data to result
        public static void MergeNodes(ValueList<DocumentNode> target, ValueList<DocumentNode> source, int mode /*0 overwrite, 1 replace*/)
        {
            MergeNodes(target, source, mode, false);
        }

        public static void MergeNodes(ValueList<DocumentNode> target, ValueList<DocumentNode> source, int mode /*0 overwrite, 1 replace*/, bool ignoreCase /*Case insensitive mode*/)
        {
            // Matches source nodes to target nodes by Name, using jA with ignoreCase and Equals
            // without it. When the incoming node has children or attributes and neither side is
            // IsMerged, the two merge recursively and merge attributes. Nodes marked IsMerged
            // follow the clone rule (mode 0) or the key-replace rule (mode 1). Bare leaves
            // overwrite Value, RawText and Position, and unmatched nodes are appended.
            string lastName = "";
            bool matchedPrevious = false;

            for (int sourceIndex = 0; sourceIndex < source.u(); sourceIndex++)
            {
                bool found = false;
                DocumentNode incoming = (source.Y(sourceIndex));
                // A node with the same name as the previous source node is appended directly when
                // that previous node found no match, so a run of new same-named siblings is added
                // without searching target again.
                bool skip = (ignoreCase && !ConnectionHelpers.jA(lastName, (incoming.Name))) || (!ignoreCase && !lastName.Equals((incoming.Name))) || matchedPrevious;

                if (!skip)
                {
                    target.Add((source.Y(sourceIndex)));
                    continue;
                }
                lastName = incoming.Name;
                matchedPrevious = false;

                for (int index = 0; index < target.u(); index++)
                {
                    DocumentNode existing = target.Y(index);
                    skip = (ignoreCase && !ConnectionHelpers.jA((incoming.Name), (existing.Name))) || (!ignoreCase && !(incoming.Name).Equals((existing.Name)));

                    if (skip)
                    {
                        continue;
                    }
                    matchedPrevious = found = true;
                    //XML merging goes deeper.
                    skip = incoming.Children.u() <= 0 && incoming.Attributes.u() <= 0 || incoming.IsMerged || existing.IsMerged;

                    if (!skip)
                    {
                        // Recurses into the children when either node has children by u(); when
                        // neither has any, only Value is taken over, and the attributes are merged
                        // in both cases.
                        skip = existing.Children.u() <= 0 && !(incoming.Children.u() > 0);

                        if (!skip)
                        {
                            MergeNodes(existing.Children, incoming.Children, mode, ignoreCase);
                        }
                        else
                        {
                            existing.Value = incoming.Value;
                        }
                        MergeAttributes((existing.Attributes), (incoming.Attributes), ignoreCase);
                        break;
                    }
                    // Reached when the incoming node is a bare leaf or either side is IsMerged; if
                    // neither is IsMerged, the final else only overwrites the leaf values.
                    skip = !incoming.IsMerged && !existing.IsMerged;
                    //Copy sub-elements, deep.
                    if (!skip)
                    {
                        //Overwrite mode
                        if (mode == 0)
                        {
                            //Main element contains nested data, clone it.
                            if ((incoming.Children.u()) > 0)
                            {
                                // Each consecutive source node with this name gets its own
                                // DeepCopy of the same existing template, with its children merged
                                // in, passed to target.g at increasing indexes. Example: template
                                // item with source item(a), item(b) gives two copies carrying a's
                                // and b's children. The name test here and the nested
                                // three-argument calls ignore ignoreCase.
                                while ((incoming.Name).Equals((existing.Name)))
                                {
                                    DocumentNode copy = existing.DeepCopy();
                                    //Clone extended/nested data into each
                                    MergeNodes(copy.Children, incoming.Children, mode);
                                    target.g((index++), copy);

                                    if ((sourceIndex + 1) >= (source.u()))
                                    {
                                        // At the end of source, index jumps to target.u() so the
                                        // target loop ends.
                                        index = (target.u());
                                        break;
                                    }
                                    sourceIndex++;
                                    incoming = (source.Y(sourceIndex));
                                }
                            }
                            else
                            {
                                //Just an empty default element, cloning not needed.
                                bool emptyExisting = false;

                                // An existing node with no children and no attributes counts as an
                                // empty default. After incoming goes to target.H at index, j is
                                // called on index + 1 for that node; otherwise index steps past
                                // it.
                                skip = existing.Children.u() != 0 || existing.Attributes.u() != 0;

                                if (!skip)
                                {
                                    emptyExisting = true;
                                }

                                if (!incoming.IsMerged)
                                {
                                    incoming.IsMerged = true;
                                }
                                target.H(incoming, index);

                                if (emptyExisting)
                                {
                                    target.j((index + 1));
                                }
                                else
                                {
                                    index++;
                                }
                                break;
                            }
                        }
                        //Replace mode
                        else if (mode == 1)
                        {
                            //Find the key value
                            //Search in new element's children
                            DocumentNode key = null;

                            foreach (DocumentNode child in incoming.Children)
                            {
                                if (child.IsKey)
                                {
                                    key = child;
                                    break;
                                }
                            }
                            bool replaced = false;

                            if (key == null)
                            {
                                throw new ConnectorException("500", "Unable to find a key on element " + incoming.Name + ".");
                            }

                            // Scans forward through target while the names match, comparing the
                            // key child's Value with the existing node's child of the same name.
                            // Example: key id=7 against item(id=5), item(id=7) skips the first
                            // node and merges children into the second; running off the end of
                            // target throws.
                            while (incoming.Name.Equals((existing.Name)))
                            {
                                DocumentNode match = null;

                                foreach (DocumentNode child in existing.Children)
                                {
                                    if ((child.Name).Equals((key.Name)))
                                    {
                                        match = child;
                                        break;
                                    }
                                }

                                if (match != null && key.Name.Equals((match.Name)) && key.Value.Equals((match.Value)))
                                {
                                    MergeNodes(existing.Children, incoming.Children, mode);
                                    index = (target.u());
                                    replaced = true;
                                    break;
                                }
                                //Values are different, keep going
                                if (index + 1 >= target.u())
                                {
                                    throw new ConnectorException("500", "Unable to match key " + key.Value + " with an existing key!");
                                }
                                index++;
                                existing = target.Y(index);
                            }

                            // When the scan stopped on a node with a different name, incoming is
                            // passed to target.H at that index.
                            if (!replaced)
                            {
                                target.H(incoming, index++);
                            }
                        }
                    }
                    else
                    {
                        //Overwrite any
                        existing.Value = incoming.Value;
                        existing.RawText = incoming.RawText;
                        existing.Position = incoming.Position;
                        break;
                    }
                }

                if (!found)
                {
                    //Add the element
                    target.Add((source.Y(sourceIndex)));
                }
            }
        }

        public static void MergeAttributes(ValueList<NodeAttribute> target, ValueList<NodeAttribute> source, bool ignoreCase)
        {
            // Matches by Key, using jA with ignoreCase and Equals without it. A match takes only
            // the incoming Value, leaving Name, IsSet and IsDefault as they were; an unmatched
            // source attribute is added to target.
            for (int sourceIndex = 0; sourceIndex < source.u(); sourceIndex++)
            {
                bool found = false;

                for (int index = 0; index < target.u(); index++)
                {
                    NodeAttribute incoming = (source.Y(sourceIndex));
                    NodeAttribute existing = (target.Y(index));
                    bool differs = (ignoreCase && !ConnectionHelpers.jA(incoming.Key, existing.Key)) || (!ignoreCase && !(incoming.Key).Equals((existing.Key)));

                    if (!differs)
                    {
                        //Same attribute, overwrite
                        found = true;
                        existing.Value = incoming.Value;
                        break;
                    }
                }

                if (!found)
                {
                    target.Add((source.Y(sourceIndex)));
                }
            }
        }

        //Delete elements matching the path as dictated
        public static ValueList<DocumentNode> FilterByAttributes(ValueList<DocumentNode> nodes, string name, string[] keys, string[] values)
        {
            // Collects and returns the nodes taken out; only the top level of nodes is examined,
            // never their children.
            ValueList<DocumentNode> removed = new ValueList<DocumentNode>();

            for (int index = 0; index < nodes.u(); index++)
            {
                DocumentNode node = nodes.R(index);
                bool skip = !(node.Name).Equals(name);

                if (skip)
                {
                    continue;
                }
                bool matches = true;

                // When keys or values is null or the lengths differ, no attribute test is made and
                // every node with the name is taken; empty arrays, as PruneByPath passes, have the
                // same effect.
                skip = keys == null || values == null || !(keys.Length == values.Length);

                if (!skip)
                {
                    //Values specified
                    for (int keyIndex = 0; keyIndex < keys.Length && matches; keyIndex++)
                    {
                        bool keyFound = false;

                        for (int attributeIndex = 0; attributeIndex < node.Attributes.u() && !keyFound; attributeIndex++)
                        {
                            NodeAttribute attribute = (node.Attributes.R(attributeIndex));

                            // A key the node lacks does not block removal; only a present
                            // attribute with a different Value does.
                            if ((attribute.Key).Equals((keys[keyIndex])))
                            {
                                keyFound = true;

                                //Not found, no delete
                                if (!(attribute.Value).Equals((values[keyIndex])))
                                {
                                    matches = false;
                                    break;
                                }
                            }
                        }
                    }
                }

                //Ok delete
                if (matches)
                {
                    removed.Add(node);
                    nodes.j(index);
                    // index is stepped back after j(index) so that the same position is examined
                    // again on the next pass.
                    index--;
                }
            }
            ValueList<DocumentNode> result = removed;

            return result;
        }

        public static string Serialize(ValueList<DocumentNode> nodes)
        {
            // Each call starts a new StringBuilderSink, so only the static flags carry over
            // between calls.
            string result = WriteNodes(nodes, new StringBuilderSink());

            return result;
        }

        public static string SerializeWithIndent(ValueList<DocumentNode> nodes, bool indent)
        {
            // The flag is static and stays set for later Serialize calls.
            formatOutput = indent;
            string result = Serialize(nodes);

            return result;
        }

        private static string WriteNodes(ValueList<DocumentNode> nodes, StringBuilderSink sink)
        {
            // written is local to each call, so repeated-path suffixes are counted only among
            // nodes of the same list. Children are written through the same sink by nested calls,
            // and only the outermost call's returned string is used.
            ResultList<string> written = new ResultList<string>();
            string value;
            int kind;
            string suffix;
            string result;
            bool skip;

            foreach (DocumentNode node in nodes)
            {
                value = node.Value;
                kind = ToValueKind((node.Position));
                // Only leaves are reshaped: with Position 1, a missing leading "[" or trailing "]"
                // is added, so "x","y" becomes ["x","y"], and a value for which cI holds becomes
                // []; Position 0 does the same with braces.
                skip = !((node.Children.u()) == 0);

                if (!skip)
                {
                    //Trim any non-written text
                    value = node.Value.Trim();

                    if ((node.Position) == 1)
                    {
                        skip = ConnectionHelpers.cI(value);

                        if (!skip)
                        {
                            if (!(value[0] == '['))
                            {
                                value = "[" + value;
                            }

                            if (!(value[value.Length - 1] == ']'))
                            {
                                value = value + "]";
                            }
                        }
                        else
                        {
                            value = "[]";
                        }
                    }

                    if ((node.Position) == 0)
                    {
                        skip = ConnectionHelpers.cI(value);

                        if (!skip)
                        {
                            if (!(value[0] == '{'))
                            {
                                value = "{" + value;
                            }

                            if (!(value[value.Length - 1] == '}'))
                            {
                                value = value + "}";
                            }
                        }
                        else
                        {
                            value = "{}";
                        }
                    }
                }
                //IF TEXT IS NOT NULL AND WE CAN RENDER THIS
                skip = ConnectionHelpers.cI(value) && (!writeEmptyNodes || (node.Children.u()) > 0) && !((node.Attributes.u()) > 0);

                if (!skip)
                {
                    suffix = "";

                    // A path already written gets a suffix from IndexSuffix. Attributes are
                    // written first, keyed by path, suffix, "@" and Key, and then the value itself
                    // with its kind.
                    if (written.Contains((node.Path)))
                    {
                        suffix = IndexSuffix(written, (node.Path));
                    }

                    foreach (NodeAttribute attribute in node.Attributes)
                    {
                        sink.n(NormalizePath((node.Path)) + suffix + "@" + (attribute.Key), (attribute.Value));
                    }
                    sink.f(NormalizePath((node.Path)) + suffix, value, kind);
                    written.Add((node.Path));
                }

                if ((node.Children.u()) > 0)
                {
                    WriteNodes((node.Children), sink);
                }
            }
            // formatOutput decides whether the sink text passes through FX before it is returned.
            skip = !formatOutput;

            if (!skip)
            {
                result = (ConnectionHelpers.FX((sink.ToString())));
            }
            else
            {
                result = (sink.ToString());
            }
            return result;
        }

        private static int ToValueKind(int position)
        {
            int kind;
            // Maps Position to a KindTable<JsonValueKind> member: -1, 0 and 1 give t, 2 gives alf,
            // 3 gives w, 4 gives o, 5 gives h, and any other value gives alf.
            bool skip = !((position == (-1)) || (position == 0) || (position == 1));

            if (!skip)
            {
                kind = KindTable<JsonValueKind>.t;
            }
            else
            {
                skip = !(position == 2);

                if (!skip)
                {
                    kind = KindTable<JsonValueKind>.alf;
                }
                else
                {
                    skip = !(position == 3);

                    if (!skip)
                    {
                        kind = KindTable<JsonValueKind>.w;
                    }
                    else
                    {
                        skip = !(position == 4);

                        if (!skip)
                        {
                            kind = KindTable<JsonValueKind>.o;
                        }
                        else
                        {
                            skip = !(position == 5);

                            if (!skip)
                            {
                                kind = KindTable<JsonValueKind>.h;
                            }
                            else
                            {
                                kind = KindTable<JsonValueKind>.alf;
                            }
                        }
                    }
                }
            }
            return kind;
        }

        private static string NormalizePath(string path)
        {
            string result = ConnectionHelpers.Xv(path, "/[", "[");

            return result;
        }

        private static string IndexSuffix(ResultList<string> written, string path)
        {
            // Counts the earlier writes of the same path. With written holding "/a", "/a/b",
            // "/a/b", the path "/a/b" gets "[2]"; the first repeat gets "[1]".
            int count = 0;
            string result;
            PathEnumerator<string> paths = written.i();

            try
            {
                while (paths.MoveNext())
                {
                    if (paths.get_Current().Equals(path))
                    {
                        count++;
                    }
                }
            }
            finally
            {
                // The enumerator is disposed in finally even when enumeration throws.
                if (paths != null)
                {
                    ((IDisposable)paths).Dispose();
                }
            }
            result = "[" + count + "]";

            return result;
        }

        public static void PruneByPath(ValueList<DocumentNode> nodes, string path)
        {
            // Searches depth-first for the first node whose Path satisfies jA against path, then
            // removes every node of that name from the same list through FilterByAttributes with
            // empty key arrays.
            foreach (DocumentNode node in nodes)
            {
                if (ConnectionHelpers.jA((node.Path), path))
                {
                    FilterByAttributes(nodes, (node.Name), (new string[0]), (new string[0]));

                    // Returning right after the removal stops the foreach over the list just
                    // changed; the caller's loop goes on with its next node.
                    return;
                }
                PruneByPath((node.Children), path);
            }
        }

        private static bool formatOutput = true;
        /// <summary>
        /// WriteNodes reads this flag to decide whether a node without a value is still written.
        /// </summary>
        private static bool writeEmptyNodes = false;
    }

    internal class BufferedStreamAdapter : StreamBase
    {
        /// <summary>
        /// Every override below passes its call straight to buffer, with no logic of its own.
        /// </summary>
        private ByteBuffer buffer;

        public override void Flush()
        {
            buffer.w();
        }

        public override void Close()
        {
            buffer.a();
        }

        public override void Skip(int count)
        {
            buffer.S(count);
        }

        public override int ReadByte()
        {
            int result = buffer.n();

            return result;
        }

        public override bool HasBytes()
        {
            bool result = (buffer.n()) > 0;

            return result;
        }

        public override void Prefetch(int count)
        {
            // A new array of count bytes is allocated on each call and passed with count to
            // buffer.a; the adapter keeps no reference to it.
            byte[] data = new byte[count];
            buffer.a(data, count);
        }

        public override int Read(byte[] data, int offset, int count)
        {
            int result = buffer.w(data, offset, count);

            return result;
        }
    }
}
