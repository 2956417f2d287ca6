/*
 * Converts parser events into column values: LogDetail handles an opening element and its
 * attributes, LogInfo and LogPair collect text, and LogEntry handles the closing element. Three
 * paths are kept in step, each with a stack of saved lengths that restores it on close:
 * currentPath, which may carry repeat indexes, currentBasePath without them, and namePath for
 * wildcard matching. Mapped values go into repeatedGroups before a wildcard match, or into
 * separator-joined buffers, or are written through WriteValue to currentDocNode or, inside a
 * detail section, to pendingNode. When an element listed in captureMap opens, its subtree is fed
 * to a JsonStringWriter or an XPathJsonBuilder, and the serialized text is written as a single
 * value when that element closes. The first exception is stored in error, after which the text and
 * element handlers return early.
 */
using System;


namespace SapConnector {
    /// <summary>
    /// SAX interface to create Sections, Selects, etc from other sources
    /// </summary>
    internal class XmlToJsonConverter : RequestHelper, ILogWriter {
        /// <summary>
        /// First exception caught by a handler. LogInfo, LogDetail, LogEntry and LogPair stop doing
        /// work once it is set.
        /// </summary>
        protected internal Exception error;

        protected internal NameIndex pathKeys; //Map <path@att, att>

        protected internal NameIndex elementKeys; //@att - path

        protected internal KeyValueMap<string, ItemList<string>> repeatedGroups; //Map <att, @att>.  

        protected internal KeyValueMap<string, string> namespaceMap; //Map <att, ''> for single, no repeats support

        protected internal KeyValueMap<string, string> wildcardMap; //Map <att, ''> for paths that code specified an att

        protected internal ItemList3<ColumnInfo2> pendingNodes; //Previous level. Used to create multiple sections of the same level.

        protected internal ItemList3<ColumnInfo2> deferredNodes;

        protected internal ItemList3<NameIndex> depthKeyMaps; //track repeated path elements 

        protected internal int depth;

        /// <summary>
        /// Node that WriteValue targets outside a detail section. It is replaced through
        /// PrepareRequest each time the matched root element closes.
        /// </summary>
        protected internal ColumnInfo2 currentDocNode; //current object to which to write in JSON. Could be Section or collection array

        /// <summary>
        /// Target of WriteValue while insideRoot is set. It is deferred and replaced when the
        /// detail element closes.
        /// </summary>
        protected internal ColumnInfo2 pendingNode; //for fill feature and returned reads

        /// <summary>
        /// Full element path, with [n] repeat indexes when indexRepeats is set.
        /// </summary>
        protected internal TextBuilder currentPath;

        /// <summary>
        /// Element path without indexes, used for the lookups in elementKeys, nameMappings and
        /// captureMap.
        /// </summary>
        protected internal TextBuilder currentBasePath;

        /// <summary>
        /// Path matched against captureMap. It restarts from the wildcard pattern once a wildcard
        /// matches.
        /// </summary>
        protected internal TextBuilder namePath;

        /// <summary>
        /// Saved lengths, pushed on each open and popped on each close, so every path returns to
        /// its parent's length.
        /// </summary>
        protected internal ItemList<int> pathLengths;

        protected internal ItemList<int> basePathLengths;

        protected internal ItemList<int> namePathLengths;

        /// <summary>
        /// Path of the element whose close flushes pendingValues. It is set to basePath on a
        /// wildcard or namespace match and reset from wildcardPattern after the flush.
        /// </summary>
        protected internal string rootNodePath;

        /// <summary>
        /// Path of the detail element. While it is open, insideRoot holds and values go to
        /// pendingNode.
        /// </summary>
        protected internal string rootBasePath;

        protected internal string wildcardPattern;

        /// <summary>
        /// Prefix of the element being handled. It is cleared at each close.
        /// </summary>
        protected internal string namespacePrefix;

        protected internal int attributeCount; //count of atts

        protected internal int repeatIndex; //-1 to N row value.  < 0 don't use. 0 but not first element.

        protected internal bool wildcardMatched; //Last element was an element

        /// <summary>
        /// True between the open and close of the element at rootBasePath.
        /// </summary>
        protected internal bool insideRoot;

        public bool prefixAttributes;

        protected internal TextBuilder textBuffer;

        protected internal bool namespacesEnabled; //Namespaces = true

        protected internal string defaultPrefix; //default namespace prefix, requires namespacesEnabled = true

        protected internal bool indexRepeats; //Add row identifiers

        internal NameIndex nameMappings; //Accompanies pathKeys for detail rows

        /// <summary>
        /// Buffered values of repeated paths seen before any wildcard match, joined with separator.
        /// </summary>
        internal KeyValueMap<string, TextBuilder> elementBuffers;

        /// <summary>
        /// Buffered repeated values inside the matched element, written under their column when
        /// rootNodePath closes.
        /// </summary>
        internal KeyValueMap<string, TextBuilder> pendingValues;

        /// <summary>
        /// Buffered repeated values inside the detail element, written to pendingNode when
        /// rootBasePath closes.
        /// </summary>
        internal KeyValueMap<string, TextBuilder> pendingAttributes;

        /// <summary>
        /// Joins repeated values buffered under one column.
        /// </summary>
        private string separator;

        /// <summary>
        /// Replaces '/' and '[' in column names built by BuildColumnName.
        /// </summary>
        private char pathSeparator;

        private string captureType; //type

        /// <summary>
        /// Keys are base paths or name paths whose subtree is serialized into one value; each value
        /// is the column name that receives it.
        /// </summary>
        private NameIndex captureMap;

        private bool capturing; //captured

        /// <summary>
        /// Path relative to the captured element, with repeat indexes. It is fed to the capture
        /// writer.
        /// </summary>
        private TextBuilder capturePath;

        /// <summary>
        /// Saved lengths of capturePath, used like pathLengths.
        /// </summary>
        protected internal ItemList<int> arrayPathLengths;

        private JsonStringWriter xmlWriter;

        private XPathJsonBuilder jsonBuilder;

        protected internal ITableConnection namespaceResolver;

        public static string XmlFormat = "xml";
        internal XmlTokenizer attributeReader;

        public static string JsonFormat = "json";

        //Serial repeated elements, not grouped, won't work.
        private void TrackRepeat(string name) {
            // Counts how often each element name has opened under the same parent, keeping one
            // NameIndex per depth. It runs after the name has been appended to currentPath, so any
            // index follows the name. Example: the third item under one parent gets count 2 and
            // the path /a/item[2]; the first item stays /a/item.
            depth += 1;

            if(this.namespacesEnabled) {
               name = namespacePrefix + ":" + name;
            }

            // A map is added the first time a depth is reached. Returning to a shallower depth
            // clears the maps of deeper levels, so counts restart under each new parent.
            if (depthKeyMaps.l() < depth) {
                depthKeyMaps.Add(new NameIndex());
            } else if (depth < depthKeyMaps.l()) {
                for (int level = depth; level < depthKeyMaps.l(); level++) { //Clear if we went up to the top of the stack from a lower level
                    depthKeyMaps.j(level).Clear();
                }
            }

            // The matched root and the detail root are never indexed; their repeatIndex is 0.
            if (currentPath.ToString().Equals(this.rootNodePath) || currentPath.ToString().Equals(this.rootBasePath)) {
                this.repeatIndex = 0;
            } else {
                int count = 0;

                // The first occurrence of a name is stored as 0, and later occurrences increment
                // it.
                if (depthKeyMaps.j(depth - 1).ContainsKey((object)name)) {
                    count = (int)depthKeyMaps.j(depth - 1).H((object)name);
                    count +=1;
                    depthKeyMaps.j(depth - 1).u((object)name, count);
                }
                else {
                    depthKeyMaps.j(depth - 1).u((object)name, count); //zero
                }

                this.repeatIndex = count;
                if (this.repeatIndex >= 1) {
                    if(indexRepeats) { 
                        currentPath.VJ("[").VJ(this.repeatIndex).VJ("]");
                    }
                    if(capturing) {
                        capturePath.VJ("[").VJ(this.repeatIndex).VJ("]");
                    }
                }
            }
        }

        private string BuildColumnName(string path) {
            // The path is taken relative to the root: inside a detail section from
            // currentBasePath, after a wildcard match from currentPath, which keeps indexes, with
            // a root of just "/" handled on its own. Otherwise the given path is used as it is.
            if (insideRoot) {
                if (this.rootBasePath.Length <= currentBasePath.f()) {
                    path = StringSlicer.w(currentBasePath, this.rootNodePath.Length + 1);
                }
            } else if (wildcardMatched) {
                int rootLength = this.rootNodePath.Length;
                if (rootLength == 1 && this.rootNodePath.Equals("/")) {
                    path = StringSlicer.w(currentPath, rootLength);
                } else {
                    if (rootLength < currentPath.f()) {
                        path = StringSlicer.w(currentPath, rootLength + 1);
                    }
                }
            }

            // Each input character gives at most one output character, so a buffer of path.Length
            // is enough. Example, with pathSeparator '_': a/b[2] becomes a_b_2, because '[' turns
            // into the separator and ']' and '.' are dropped.
            char[] chars = new char[path.Length];
            int length = 0;
            for (int index = 0; index < path.Length; index++) {
                char current = path[index];
                if (current == '/' || current == '[') {
                    chars[length] = pathSeparator;
                    length +=1;
                } else if (!(current == '.' || current == ']')) {
                    chars[length] = current;
                    length +=1;
                }
            }
            string result = new string(chars, 0, length);
            return result;
        }

        private string ApplyDefaultPrefix(string name) {
            // The default prefix is added only when it is set and the name has no ':' of its own.
            string result = name;
            if (!(defaultPrefix == null || CommonHelpers.IsNullOrEmpty(defaultPrefix) || name.IndexOf(':') != -1)) {
                result = defaultPrefix + ":" + name;
            }
            return result;
        }

        public void LogInfo(string text) {
            if (this.error != null) {
                return;
            }

            // Entity references are resolved before the text is appended. The text is consumed by
            // LogEntry and emptied at every start and end tag.
            try {
                textBuffer.VJ(CommonHelpers.UnescapeXmlEntities(text));
            } catch (Exception ex) {
                this.error = ex;
            }
        }

        public void LogDetail(string uri, string name, string qualifiedName, bool isEmpty) {
            if (this.error != null) {
                return;
            }

            // The prefix is kept only when namespaces are enabled; the local name is always
            // stripped of its prefix.
            int colon = qualifiedName.IndexOf(':');
            if (this.namespacesEnabled && colon > 0) {
                namespacePrefix = StringSlicer.p(qualifiedName, 0, colon);
            }

            colon = name.IndexOf(':');
            if (colon > 0) {
                name = StringSlicer.x(name, colon + 1);
            }

            try {
                this.attributeCount = attributeReader.GetCurrentNodes().w();
                // Built before the new name is appended, so it is the parent's wildcard. A match
                // therefore makes the first element below a wildcard parent the matched root.
                string wildcardPath = currentPath.ToString() + "/*"; //For some reason some systems include the /* in the atts and some don't.

                //Store the current lengths in case an element pair happens to be empty
                pathLengths.Add(currentPath.f());
                currentPath.VJ("/"+name);

                basePathLengths.Add(currentBasePath.f());
                currentBasePath.VJ("/"+name);

                namePathLengths.Add(namePath.f());
                namePath.VJ("/"+name);

                string path = currentPath.ToString();
                string basePath = currentBasePath.ToString();

                // While capturing, capturePath grows with the name, prefixed when namespaces are
                // enabled.
                if (this.capturing) {
                    arrayPathLengths.Add(capturePath.f());
                    capturePath.VJ("/").VJ(this.namespacesEnabled && !CommonHelpers.IsNullOrEmpty(namespacePrefix)
                        ? namespacePrefix + ":" : "").VJ(name);
                }

                if (this.indexRepeats || capturing) {
                    this.TrackRepeat(name);
                }

                // The wildcard or namespace match is checked only until an element has matched;
                // rootNodePath then marks the element whose close flushes the buffered values.
                if (!this.wildcardMatched) {
                    if (this.wildcardMap.ContainsKey((object)wildcardPath)) {
                        this.wildcardPattern = wildcardPath; //for fill
                        // namePath is restarted on the wildcard pattern, and its length stack is
                        // rebuilt from pathLengths plus the current length, so closing tags still
                        // pop in step.
                        namePath.R(0);
                        namePathLengths.Clear();
                        namePathLengths.M(pathLengths);
                        namePathLengths.Add(currentPath.f());
                        namePath.VJ(wildcardPath);
                        this.rootNodePath = basePath;
                        this.wildcardMatched = true; //Last one was an element    
                    } else if (namespaceMap.ContainsKey((object)path) || namespaceMap.ContainsKey((object)basePath)) {
                        this.wildcardMatched = true; //Last one was an element
                        this.rootNodePath = basePath;
                    }
                }
                if (basePath.Equals(this.rootBasePath)) { //found new detail section
                    this.insideRoot = true;
                }

                // Capture starts at the first matched element listed in captureMap under its base
                // path or name path. While capturing, no nested capture starts.
                if(!capturing && wildcardMatched && captureMap.f() > 0) {
                    if(captureMap.ContainsKey((object)basePath) || captureMap.ContainsKey((object)namePath.ToString())) { //necessary for contained 'row' elements
                        capturing = true;
                        capturePath.R(0);
                        arrayPathLengths.Clear();
                        arrayPathLengths.Add(capturePath.f());
                        capturePath.VJ("/").VJ(this.namespacesEnabled && !CommonHelpers.IsNullOrEmpty(namespacePrefix)
                            ? namespacePrefix + ":" : "").VJ(name);
                        
                        // TrackRepeat runs here to index the captured root unless it already ran
                        // above. It moves depth too, which the end-element handler undoes while capturing.
                        if (!this.indexRepeats) {
                            this.TrackRepeat(name);
                        } else if (this.repeatIndex >= 1 && !currentPath.ToString().Equals(this.rootNodePath) && !currentPath.ToString().Equals(this.rootBasePath)) {
                            capturePath.VJ("[").VJ(this.repeatIndex).VJ("]");
                        }

                        // A fresh writer is created for each capture. captureType selects it, and
                        // a JSON capture uses row mode with escaped values.
                        if (captureType.Equals(XmlFormat)) {
                            xmlWriter = new JsonStringWriter();
                            xmlWriter.d(false);
                        } else if(captureType.Equals(JsonFormat)) {
                            jsonBuilder = new XPathJsonBuilder();
                            jsonBuilder.SetEncodeValues(true);
                            jsonBuilder.SetRowMode(true);
                        }
                    }
                }

                for (int index = 0; index < attributeCount; index++) {
                    string column = null;
                    // Attribute lookup keys are the element path plus "@" and the text from
                    // GetNodeValue; the stored text comes from GetNodeRaw.
                    string attributePath = path + "@" + attributeReader.GetNodeValue(index);
                    // Before a wildcard match, an attribute that maps to a single column is
                    // collected into repeatedGroups unescaped and not written. After a match it is
                    // written like any other column.
                    if (pathKeys.ContainsKey((object)attributePath)) { //for single, non-repeated element atts in last element of a path
                        column = (string)pathKeys.H((object)attributePath);

                        if (!this.wildcardMatched) { //don't clobber read in att, e.g. an element 'fill'
                            if (!repeatedGroups.ContainsKey((object)column)) {
                                repeatedGroups.w((object)column, new ItemList<string>());
                            }

                            repeatedGroups.a((object)column).Add(attributeReader.GetNodeRaw(index));
                            column = null;
                        }
                    } else if (this.insideRoot && pathKeys.ContainsKey((object)(basePath + "@" + attributeReader.GetNodeValue(index)))) { //detail att
                        column = (string)pathKeys.H(basePath + "@" + attributeReader.GetNodeValue(index));
                    } else if (nameMappings.ContainsKey((object)attributePath)) { //repeated atts
                        column = (string)nameMappings.H((object)attributePath);
                        if (this.insideRoot) { //capture into the detail section
                            if (pendingAttributes.ContainsKey((object)column)) {
                                pendingAttributes.a((object)column).VJ(separator).VJ(CommonHelpers.UnescapeXmlEntities(attributeReader.GetNodeRaw(index)));
                            } else {
                                pendingAttributes.w((object)column, new TextBuilder(CommonHelpers.UnescapeXmlEntities(attributeReader.GetNodeRaw(index))));
                            }
                        } else if (this.wildcardMatched) { //capture into the selected section
                            if (this.pendingValues.ContainsKey((object)column)) { //capturing only selects, e.g. the Rows, not the Values in the rows.  Values are captured with detail sections to support nested work tables.
                                this.pendingValues.a((object)column).VJ(separator).VJ(CommonHelpers.UnescapeXmlEntities(attributeReader.GetNodeRaw(index)));
                            } else {
                                this.pendingValues.w((object)column, new TextBuilder(CommonHelpers.UnescapeXmlEntities(attributeReader.GetNodeRaw(index))));
                            }
                        } else { //capture only rows, which is a preliminary state to capturing the actual values
                            if (elementBuffers.ContainsKey((object)column)) {
                                elementBuffers.a((object)column).VJ(separator).VJ(CommonHelpers.UnescapeXmlEntities(attributeReader.GetNodeRaw(index)));
                            } else {
                                elementBuffers.w((object)column, new TextBuilder(CommonHelpers.UnescapeXmlEntities(attributeReader.GetNodeRaw(index))));
                            }
                        }

                        column = null;
                    } else if (this.prefixAttributes && this.wildcardMatched) {
                        column = BuildColumnName("/") + "@" + attributeReader.GetNodeValue(index); //remove the leading and trailing slashes
                        if (this.namespacesEnabled && !CommonHelpers.IsNullOrEmpty(namespacePrefix)) {
                            column = namespacePrefix + ":" + column;
                        }
                    } //For 'fill' atts, do not take action
                    // A JSON capture ignores attributes. An XML capture records them under
                    // capturePath plus "@" plus the name.
                    if (column != null) {
                        if (!capturing) {
                            WriteValue(ApplyDefaultPrefix(column), CommonHelpers.UnescapeXmlEntities(attributeReader.GetNodeRaw(index)));
                        } else {
                            if (this.captureType.Equals(XmlFormat)) {
                                this.CaptureValue(capturePath.ToString() + "@" + attributeReader.GetNodeValue(index), CommonHelpers.UnescapeXmlEntities(attributeReader.GetNodeRaw(index)));
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                this.error = ex;
            }

            // Text collected before this start tag does not belong to the new element.
            textBuffer.R(0);
        }

        public void LogEntry(string uri, string name, string qualifiedName, bool isEmpty) {
            if (this.error != null) {
                return;
            }

            // Undoes the depth step that TrackRepeat made when this element opened.
            if (this.indexRepeats || capturing) { //for these it was incremented to open 
                depth -= 1;
            }

            if (name.IndexOf(':') > 0) {
                name = StringSlicer.x(name, name.IndexOf(':') + 1);
            }

            // Both paths still include the closing element, because they are restored only after
            // the values are handled.
            string path = currentPath.ToString();
            string basePath = currentBasePath.ToString();

            try {

                string column = null;
                // Text is looked up under the indexed path, then under the base path. Before a
                // wildcard match it goes to repeatedGroups and is not written.
                if (pathKeys.ContainsKey((object)path)) {
                    column = (string)pathKeys.H((object)path);

                    if (!this.wildcardMatched) { //don't clobber read in data
                        if (!repeatedGroups.ContainsKey((object)column)) {
                            repeatedGroups.w((object)column, new ItemList<string>());
                        }

                        repeatedGroups.a((object)column).Add(textBuffer.ToString());
                        column = null;
                    }
                } else if (elementKeys.ContainsKey((object)basePath)) {
                    column = (string)elementKeys.H((object)basePath);

                    if (!this.wildcardMatched) { //don't clobber read in data
                        if (!repeatedGroups.ContainsKey((object)column)) {
                            repeatedGroups.w((object)column, new ItemList<string>());
                        }

                        repeatedGroups.a((object)column).Add(textBuffer.ToString());
                        column = null;
                    }
                } else if (nameMappings.ContainsKey((object)basePath)) {
                    column = (string)nameMappings.H((object)basePath);

                    if (insideRoot) {
                        if (pendingAttributes.ContainsKey((object)column)) {
                            pendingAttributes.a((object)column).VJ(separator).VJ(textBuffer.ToString());
                        } else {
                            pendingAttributes.w((object)column, new TextBuilder(textBuffer.ToString()));
                        }
                    } else if (this.wildcardMatched) {
                        if (this.pendingValues.ContainsKey((object)column)) { //Multiple rows of the same path
                            this.pendingValues.a((object)column).VJ(separator).VJ(textBuffer.ToString());
                        } else {
                            this.pendingValues.w((object)column, new TextBuilder(textBuffer.ToString()));
                        }
                    } else {
                        if (this.elementBuffers.ContainsKey((object)column)) {
                            this.elementBuffers.a((object)column).VJ(separator).VJ(textBuffer.ToString());
                        } else {
                            this.elementBuffers.w((object)column, new TextBuilder(textBuffer.ToString()));
                        }
                    }

                    column = null;
                } else {
                    if (insideRoot && pathKeys.ContainsKey((object)basePath)) {
                        column = (string)pathKeys.H((object)basePath);
                    } else if (this.prefixAttributes && this.wildcardMatched) {
                        // In a column name built from an indexed path, the trailing repeat index
                        // is stripped when the element has text and repeats are indexed, so repeats
                        // fall under one column: "a_b_2" becomes "a_b". This assumes the separator
                        // is a single character.
                        column = BuildColumnName("/"); //remove the leading and trailing slashes
                        // The suffix is built with a literal "_". For "a_b_2" with repeatIndex 2,
                        // the suffix "_2" has length 2 and is cut. It is not cut for the first
                        // occurrence or for an element without text.
                        if (textBuffer.f() > 0 && this.indexRepeats) {
                            string suffix = "_" + CommonHelpers.IntToString(this.repeatIndex);
                            if (this.repeatIndex > 0) {
                                column = StringSlicer.p(column, 0, column.Length - suffix.Length);
                            }
                        }
                        if (this.namespacesEnabled && !CommonHelpers.IsNullOrEmpty(namespacePrefix)) {
                            column = namespacePrefix + ":" + column;
                        }
                    }
                }

                // While capturing, every closing element passes its text to the capture, mapped or
                // not.
                if (capturing) {
                    this.CaptureValue(capturePath.ToString(), textBuffer.ToString());
                }
                else {
                    if (column != null) {
                        this.WriteValue(ApplyDefaultPrefix(column), textBuffer.ToString());
                        // Each direct write also records its column name under the fixed key
                        // xml:repeatElementOrder.
                        this.WriteValue("xml:repeatElementOrder", column);
                    }
                }

                // Closing the matched root writes the buffered repeated values, with keys lowered
                // when IsEnabled is true, and ends the match so the next sibling can match again.
                if (path.Equals(this.rootNodePath)) { //Out of the selected node - gen and reset the attribute "columns"
                    if (this.IsEnabled()) {
                        pendingValues = RequestHelper.ToLowerKeys(pendingValues);
                    }

                    KeyEnumerator keys = this.pendingValues.H();
                    while (keys.Cr()) {
                        string key = (string)keys.CS();
                        this.WriteValue(key, this.pendingValues.a(key).ToString());
                    }

                    this.pendingValues.Clear();
                    this.wildcardMatched = false;

                    //Move the "buffered" elements into the final state
                    if (deferredNodes.l() > 0) {
                        ItemEnumerator<ColumnInfo2> deferred = deferredNodes.p();
                        try {
                            while (deferred.MoveNext()) {
                                ColumnInfo2 node = deferred.Current;
                                CommonHelpers.CopyItems(currentDocNode, node, false);
                                pendingNodes.Add(node);
                            }
                        } finally {
                            if (deferred != null) {
                                ((IDisposable)deferred).Dispose();
                            }
                        }
                        deferredNodes = new ItemList3<ColumnInfo2>();
                    } else { //for the root-level element, we track it here                
                        if (!CommonHelpers.IsNullOrEmpty(wildcardPattern)) {
                            if (string.Concat(this.rootNodePath, "/*").Equals(wildcardPattern)) {
                                pendingNodes.Add(currentDocNode);
                            }
                        }
                    }

                    currentDocNode = PrepareRequest(namespaceResolver, currentDocNode);
                    if (!CommonHelpers.IsNullOrEmpty(wildcardPattern)) { //Initial matching value of pattern, e.g. /a/b=/a/b/*
                        this.rootNodePath = StringSlicer.p(wildcardPattern, 0, wildcardPattern.Length - 2);
                    }
                } else if (basePath.Equals(this.rootBasePath)) { //Disallow nested details, i.e. no '>'
                    if (this.IsEnabled()) {
                        pendingAttributes = RequestHelper.ToLowerKeys(pendingAttributes);
                    }

                    KeyEnumerator keys = pendingAttributes.H();
                    while (keys.Cr()) {
                        string key = (string)keys.CS();
                        this.WriteValue(key, pendingAttributes.a((object)key).ToString());
                    }
                    pendingAttributes.Clear();
                    insideRoot = false;

                    this.deferredNodes.Add(pendingNode);
                    pendingNode = PrepareRequest(namespaceResolver, pendingNode);
                }
            } catch (Exception ex) {
                this.error = ex;
            }
            int last = basePathLengths.e() - 1;
            // The text after the saved parent length and its '/' must equal the closing name. A
            // mismatch records an unbalanced-tag error, and the base path is not popped.
            if (StringSlicer.w(currentBasePath, basePathLengths.c(last) + 1).Equals(name)) { //element tags get balanced after reset and eliminating first lookup of first element
                currentBasePath.R(basePathLengths.c(last));
                basePathLengths.l(last);
            } else { //unbalanced
                this.error = new RfcException("MIRORELXmlBaseFireEndElement", "Unbalanced element tag: " + name);
            }

            // currentPath and namePath are restored whatever happened above.
            last = pathLengths.e() - 1;
            currentPath.R(pathLengths.c(last));
            pathLengths.l(last);

            last = namePathLengths.e() - 1;
            namePath.R(namePathLengths.c(last));
            namePathLengths.l(last);
            
            // Skipped once CaptureValue has ended the capture; the next capture start rebuilds
            // capturePath anyway.
            if(capturing) { //after element balance
                last = arrayPathLengths.e() - 1;
                if(last >= 0) {
                    capturePath.R(arrayPathLengths.c(last));
                    arrayPathLengths.l(last);
                }
            }

            namespacePrefix = "";
            textBuffer.R(0);
        }

        public void LogPair(string name, string text) {
            if (this.error != null) {
                return;
            }

            // Appended as given, without the entity unescaping that LogInfo applies.
            textBuffer.VJ(text);
        }

        //These are the non-captured events.

        public void LogError(string text) {
        }

        public void LogCode(int code, string text) {
        }

        public void LogList(string name, string[] values) {
        }

        public void LogDebug(string text) {
        }

        public void LogTrace(string text) {
        }

        public void LogFatal(string text) {
        }

        public void LogMessage(string name, string text) {
        }

        public void LogWarning(string text) {
        }

        private void WriteValue(string column, string value) {
            // Values go to pendingNode inside a detail section, and to currentDocNode otherwise.
            ColumnInfo2 target = currentDocNode;

            if (this.insideRoot) {
                target = pendingNode;
            }

            // When IsEnabled is false, names are slugged, each "@"-separated part on its own, so
            // a_b@id becomes the slug of a_b, then "@", then the slug of id.
            if (!this.IsEnabled()) {
                if (column.IndexOf('@') > 0) {
                    string[] parts = CommonHelpers.SplitAndTrim(column, "@");
                    TextBuilder builder = new TextBuilder();
                    for (int part = 0; part < parts.Length; part++) {
                        builder.VJ(CommonHelpers.ToSimpleSlug(parts[part]));
                        if (part < parts.Length - 1) {
                            builder.VJ("@");
                        }
                    }
                    column = builder.ToString();
                } else {
                    column = CommonHelpers.ToSimpleSlug(column);
                }
            }

            target.mV(column, value);
        }

        private void CaptureValue(string path, string value) {
            // The searches start at index 1 to skip the leading '/'.
            int bracket = path.IndexOf('[', 1);
            int slash = path.IndexOf('/', 1);
            int at = path.IndexOf('@', 1);

            // An index on the first step is removed before the path is recorded. For /row[2]/name
            // the bracket comes before the second slash, so this runs; for /row/item[1] the
            // bracket lies after the slash and the path is kept unchanged.
            if (bracket > 0 && !(slash >= 0 && bracket > slash)) {
                // With an '@' and no slash, only the bracket part is cut, so the attribute name is
                // kept.
                if (at > 0 && !(slash >= 0)) { //odd place for an @ so reconstruct using what is known
                    path = StringSlicer.p(path, 0, bracket) + StringSlicer.x(path, at);
                }
                else {
                    path = StringSlicer.p(path, 0, bracket) + (slash>0 ? StringSlicer.x(path, slash) : "");
                }
            }

            // Each captured value goes to the writer created when the capture started.
            if (captureType.Equals(XmlFormat)) {
                xmlWriter.v(path, value);
            }
            else if(captureType.Equals(JsonFormat)) {
                jsonBuilder.AddElement(path, value);
            }

            string basePath = currentBasePath.ToString();
            string names = namePath.ToString();
            // Closing the element that started the capture, found again through captureMap under
            // the base path or name path, writes the whole serialized capture under the mapped
            // column. Attribute values never end a capture.
            if (this.wildcardMatched && (captureMap.ContainsKey((object)basePath) || captureMap.ContainsKey((object)names)) && at <0 ) { //Captured
                if (captureType.Equals(XmlFormat)) {
                    if (captureMap.ContainsKey((object)basePath)) {
                        this.WriteValue((string)captureMap.H((object)basePath), xmlWriter.ToString());
                    }
                    else {
                        this.WriteValue((string)captureMap.H((object)names), xmlWriter.ToString());
                    }
                }
                else if (captureType.Equals(JsonFormat)) {
                   if (captureMap.ContainsKey((object)basePath)) {
                       this.WriteValue((string)captureMap.H((object)basePath), jsonBuilder.ToString());
                    }
                    else {
                        this.WriteValue((string)captureMap.H((object)names), jsonBuilder.ToString());
                    }
                }

                // After this, later elements are handled normally until another captureMap element
                // opens.
                capturing = false;
            }
        }
    }
}
