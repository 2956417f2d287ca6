/*
 * Turns a stream of XML parse events into rows of named column values. StartWithPaths or
 * StartWithPathList must run first, since they create pathTracker, the normalized resultMap and
 * the set of record paths that StartElement relies on. StartElement, AppendText and EndElement
 * then keep three path buffers in step with element nesting, and they route attribute values and
 * element text into the current record row, a collection row, or grouped maps. When the record
 * element closes, its row is queued in pendingItems. CloseElement queues the last row and
 * FlushItems hands each queued row to the context or the item sink, along with values gathered
 * outside any record. Exceptions inside event handlers are stored and rethrown on the next
 * WriteNode or CloseElement.
 */
using System;

namespace GmailConnector
{
    internal class XmlEventBuilder : BuilderBase, IXmlEventSink
    {
        /// <summary>
        /// Holds the first failure from an event handler. Once it is set, AppendText, StartElement,
        /// EndElement and AppendValue return at once, and ThrowPendingError rethrows it.
        /// </summary>
        protected internal Exception pendingError;
        /// <summary>
        /// Maps normalized element paths to column names; a key for an attribute is the element
        /// path followed by "@" and the attribute name.
        /// </summary>
        protected internal JsonObject resultMap;
        /// <summary>
        /// currentItem receives the values of the current record; collectionItem receives them
        /// instead while inArray is set, and is moved to deferredItems when the array element
        /// closes.
        /// </summary>
        protected internal AttributeRow currentItem;
        protected internal AttributeRow collectionItem;
        /// <summary>
        /// Path of the element that delimits one record, or "/" when no record path was given;
        /// EndElement finishes a row when an element's full path equals it.
        /// </summary>
        protected internal string currentPath;
        protected internal string arrayPath;
        protected internal string pendingPath;
        private XmlStreamWriter xmlWriter;
        private JsonStreamWriter jsonWriter;
        protected internal IRequestContext buildContext;
        internal PathTracker pathTracker;
        protected internal ICellFeedHandler itemSink;
        protected internal JsonObject templateMap = new JsonObject();
        /// <summary>
        /// Text and attribute values of mapped paths seen outside a record, kept as one list per
        /// column; FlushItems appends each listed value to every row it hands on.
        /// </summary>
        protected internal StringMap<string, ItemList2<string>> valueGroups = new StringMap<string, ItemList2<string>>();
        /// <summary>
        /// Record paths after NormalizePath; the single key "/" stands for the whole document.
        /// </summary>
        protected internal StringMap<string, string> pathMap = new StringMap<string, string>();
        protected internal StringMap<string, string> singlePaths = new StringMap<string, string>();
        /// <summary>
        /// pendingItems holds rows ready for FlushItems; deferredItems holds finished collection
        /// rows until the enclosing record closes and they are merged with currentItem.
        /// </summary>
        protected internal ItemList<AttributeRow> pendingItems = new ItemList<AttributeRow>();
        protected internal ItemList<AttributeRow> deferredItems = new ItemList<AttributeRow>();
        /// <summary>
        /// One counter map per nesting depth, keyed by element name, that TrackRepeat uses to
        /// number repeated siblings.
        /// </summary>
        protected internal ItemList<JsonObject> depthItems = new ItemList<JsonObject>();
        protected internal int depth = 0;
        protected internal DescriptionBuilder pathBuffer = new DescriptionBuilder(1024);
        protected internal DescriptionBuilder arrayPathBuffer = new DescriptionBuilder(1024);
        protected internal DescriptionBuilder namePathBuffer = new DescriptionBuilder(1024);
        /// <summary>
        /// Each stack gets the matching buffer's K() value before StartElement adds "/" and the
        /// element name; EndElement hands the top entry back to the buffer's j, so every stack
        /// holds one entry per open element.
        /// </summary>
        protected internal ItemList2<int> pathStarts = new ItemList2<int>();
        protected internal ItemList2<int> arrayPathStarts = new ItemList2<int>();
        protected internal ItemList2<int> namePathStarts = new ItemList2<int>();
        protected internal string namespacePrefix = "";
        /// <summary>
        /// repeatCount is read from pathTracker at each StartElement and bounds the loop that
        /// builds "@" keys; repeatIndex is the sibling number TrackRepeat computed last.
        /// </summary>
        protected internal int repeatCount = 0;
        protected internal int repeatIndex = 0;
        protected internal bool inRepeat = false;
        protected internal bool inArray = false;
        public bool keepNamespaces = true;
        protected internal string encoding = "utf-8";
        protected internal DescriptionBuilder textBuffer = new DescriptionBuilder();
        protected internal bool useNamespaces = false;
        protected internal string defaultNamespace = null;
        /// <summary>
        /// When true, TrackRepeat runs for every element and repeated siblings get "[n]" in
        /// pathBuffer and thus in generated column names.
        /// </summary>
        protected internal bool repeatOrderEnabled = true;
        /// <summary>
        /// Paths whose values are joined with valueSeparator into a single value per column rather
        /// than stored once per occurrence.
        /// </summary>
        internal JsonObject attrTemplates = new JsonObject();
        /// <summary>
        /// structGroups gathers joined values outside a record and goes into every flushed row;
        /// structValueGroups gathers them inside a record and is written when the record closes;
        /// arrayGroups gathers them inside an array and is written when the array closes.
        /// </summary>
        internal StringMap<string, DescriptionBuilder> structGroups = new StringMap<string, DescriptionBuilder>();
        internal StringMap<string, DescriptionBuilder> structValueGroups = new StringMap<string, DescriptionBuilder>();
        internal StringMap<string, DescriptionBuilder> arrayGroups = new StringMap<string, DescriptionBuilder>();
        private string valueSeparator = ",";
        private char nameSeparator = '_';
        private string outputFormat = XmlFormat;
        /// <summary>
        /// Paths whose whole subtree is written through xmlWriter or jsonWriter and stored as one
        /// column value; capturing is set while such a subtree is open and capturePath tracks the
        /// position inside it.
        /// </summary>
        private JsonObject embeddedPaths = new JsonObject();
        private bool capturing = false;
        private DescriptionBuilder capturePath = new DescriptionBuilder(1024);
        protected internal ItemList2<int> structStarts = new ItemList2<int>();

        /// <summary>
        /// Both rows come from context.tR(), so the context is required before anything else; when
        /// S() holds, both rows are switched to vector mode.
        /// </summary>
        public XmlEventBuilder(IRequestContext context)
        {
            if (context == null)
            {
                throw new GoogleApiException("RSBXmlBase", "The context must be specified for RSBXmlBase to create items.");
            }
            buildContext = context;
            currentItem = context.tR();
            collectionItem = context.tR();
            if (S())
            {
                SetVectorMode(true);
            }
        }

        /// <summary>
        /// Applies the mode to both rows and to the base class through i, so all three stay
        /// consistent.
        /// </summary>
        public void SetVectorMode(bool enabled)
        {
            currentItem.UseVectorItem(enabled);
            collectionItem.UseVectorItem(enabled);
            i(enabled);
        }

        /// <summary>
        /// An empty path gives an empty list, which StartWithPathList treats like "/", making the
        /// whole document one record.
        /// </summary>
        public void StartWithPaths(JsonObject map, string path, bool keepNames)
        {
            ItemList<string> paths = new ItemList<string>();
            if (path.Length > 0)
            {
                paths.Add(path);
            }
            StartWithPathList(map, paths, keepNames);
        }

        public void StartWithPathList(JsonObject map, ItemList<string> paths, bool keepNames)
        {
            pathTracker = new PathTracker(this, this);
            pathTracker.y(false);
            pathTracker.d(false);
            pathTracker.e(false);
            keepNamespaces = keepNames;
            resultMap = CopyMap(map);
            if (paths.K() == 0 || paths.i(0).Equals("/"))
            {
                pathMap.S("/", "/");
                currentPath = "/";
                inRepeat = true;
            }
            else
            {
                StringMap<string, string> normalized = new StringMap<string, string>();
                ItemEnumerator<string> enumerator = paths.y();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        string path = enumerator.Current;
                        if (path.EndsWith("/*"))
                        {
                            singlePaths.S(path, path);
                        }
                        else
                        {
                            string key = NormalizePath(path);
                            normalized.S(key, key);
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                pathMap = normalized;
            }
        }

        /// <summary>
        /// A failure stored by an earlier event is rethrown here before any more text reaches
        /// pathTracker.N.
        /// </summary>
        public void WriteNode(string text)
        {
            ThrowPendingError();
            pathTracker.N(text);
        }

        /// <summary>
        /// The current row is queued only when e(currentItem) holds, then everything queued is
        /// flushed.
        /// </summary>
        public void CloseElement()
        {
            ThrowPendingError();
            if (e(currentItem))
            {
                pendingItems.Add(currentItem);
            }
            FlushItems();
        }

        public void SetStreaming(bool enabled)
        {
            useNamespaces = enabled;
        }

        public void SetItemSink(ICellFeedHandler sink)
        {
            itemSink = sink;
        }

        /// <summary>
        /// Backslashes become "/", a leading "/" is added, "[0]" is removed and each non-blank
        /// "/"-separated part is rebuilt from just past its first ':'. Without a colon, IndexOf
        /// gives -1, so the start passed to StringHelper.U is 0. For "a\\b[0]", the steps before
        /// splitting give "/a/b". Indexes such as "[1]" stay in place, so they still distinguish
        /// repeated siblings.
        /// </summary>
        public string NormalizePath(string path)
        {
            if (path.Length <= 0)
            {
                return "";
            }
            path = path.Replace("\\", "/");
            if (!path.StartsWith("/"))
            {
                path = "/" + path;
            }
            if (path.EndsWith("/"))
            {
                path = StringHelper.U(path, 0, path.Length - 1);
            }
            path = path.Replace("[0]", "");
            string[] parts = OperationHelper.KX(path, "/");
            path = "";
            for (int index = 0; index < parts.Length; index++)
            {
                if (!OperationHelper.Bh(parts[index]))
                {
                    int colon = parts[index].IndexOf(':');
                    string part = parts[index];
                    path = path + "/" + StringHelper.U(part, colon + 1, part.Length);
                }
            }
            return path;
        }

        /// <summary>
        /// A null source gives an empty map. Each key is normalized so it matches the normalized
        /// paths compared during parsing, and each value is cast to string.
        /// </summary>
        public JsonObject CopyMap(JsonObject source)
        {
            JsonObject copy = new JsonObject();
            if (source == null)
            {
                return copy;
            }
            JsonKeyEnumerator keys = source.F();
            while (keys.tE())
            {
                string key = (string)keys.tx();
                string value = (string)source.g(key);
                copy.g(NormalizePath(key), value);
            }
            return copy;
        }

        /// <summary>
        /// A GoogleApiException is rethrown as it is, while any other exception is wrapped.
        /// pendingError is not cleared, so every later call throws again.
        /// </summary>
        private void ThrowPendingError()
        {
            if (pendingError != null)
            {
                if (pendingError is GoogleApiException)
                {
                    throw (GoogleApiException)pendingError;
                }
                throw new GoogleApiException("XML parsing error.", OperationHelper.KT(pendingError));
            }
        }

        /// <summary>
        /// Each queued row is copied into a fresh row from buildContext.lI() that is first cleared
        /// with ClearAttrs("*"). Every value in each valueGroups list is appended as its own
        /// attribute, so a column seen three times outside records appears three times, and then
        /// each structGroups column is appended as one joined value. The row then goes to
        /// itemSink.lf, or to buildContext.tf when no sink is set.
        /// </summary>
        private void FlushItems()
        {
            if (S() && pendingItems.K() > 0)
            {
                OperationHelper.K((JsonObject)(object)pendingItems.i(0).GetKeyIndex());
                valueGroups = BuilderBase.j(valueGroups);
                structGroups = BuilderBase.S(structGroups);
            }
            for (int index = 0; index < pendingItems.K(); index++)
            {
                AttributeRow row = buildContext.lI();
                if (S())
                {
                    row.UseVectorItem(true);
                }
                row.ClearAttrs("*");
                row.CopyFrom(pendingItems.i(index));
                JsonKeyEnumerator keys = valueGroups.T();
                while (keys.tE())
                {
                    string key = (string)keys.tx();
                    foreach (string value in valueGroups.K(key))
                    {
                        row.AppendAttr(key, value);
                    }
                }
                keys = structGroups.T();
                while (keys.tE())
                {
                    string key = (string)keys.tx();
                    row.AppendAttr(key, structGroups.K(key).ToString());
                }
                if (itemSink == null)
                {
                    buildContext.tf();
                }
                else
                {
                    itemSink.lf(buildContext);
                }
            }
        }

        /// <summary>
        /// depthItems grows by one map when depth first reaches a new level. On returning to a
        /// shallower level, the deeper maps are cleared so that counts restart under a new parent.
        /// The first occurrence of a name at a level stores 0 and each later one adds 1: a third
        /// &lt;b&gt; under one parent gets repeatIndex 2 and "[2]" after its name. The record or
        /// array element itself always gets index 0 and no suffix.
        /// </summary>
        private void TrackRepeat(string name)
        {
            depth++;
            if (useNamespaces)
            {
                name = namespacePrefix + ":" + name;
            }
            if (depthItems.K() < depth)
            {
                depthItems.Add(new JsonObject());
            }
            else if (depth < depthItems.K())
            {
                for (int index = depth; index < depthItems.K(); index++)
                {
                    depthItems.i(index).Clear();
                }
            }
            if (pathBuffer.ToString().Equals(currentPath) || pathBuffer.ToString().Equals(arrayPath))
            {
                repeatIndex = 0;
            }
            else
            {
                int count = 0;
                if (depthItems.i(depth - 1).ContainsKey(name))
                {
                    count = (int)depthItems.i(depth - 1).g(name);
                    count++;
                    depthItems.i(depth - 1).g(name, count);
                }
                else
                {
                    depthItems.i(depth - 1).g(name, count);
                }
                repeatIndex = count;
                if (repeatIndex >= 1)
                {
                    if (repeatOrderEnabled)
                    {
                        pathBuffer.Dt("[").Dt(repeatIndex).Dt("]");
                    }
                    if (capturing)
                    {
                        capturePath.Dt("[").Dt(repeatIndex).Dt("]");
                    }
                }
            }
        }

        /// <summary>
        /// Inside an array or a record, the argument is replaced by pathBuffer (or arrayPathBuffer)
        /// read from currentPath.Length + 1, or from 1 when currentPath is "/". Then '/' and '['
        /// become nameSeparator while '.' and ']' are dropped, so "a/b[1]" becomes "a_b_1". Callers
        /// pass "/", which alone gives "_".
        /// </summary>
        private string BuildColumnName(string path)
        {
            if (inArray)
            {
                if (arrayPath.Length <= arrayPathBuffer.K())
                {
                    path = StringHelper.K(arrayPathBuffer, currentPath.Length + 1);
                }
            }
            else if (inRepeat)
            {
                int length = currentPath.Length;
                if (length == 1 && currentPath.Equals("/"))
                {
                    path = StringHelper.K(pathBuffer, length);
                }
                else if (length < pathBuffer.K())
                {
                    path = StringHelper.K(pathBuffer, length + 1);
                }
            }
            char[] chars = new char[path.Length];
            int count = 0;
            for (int index = 0; index < path.Length; index++)
            {
                char ch = path[index];
                if (ch == '/' || ch == '[')
                {
                    chars[count] = nameSeparator;
                    count++;
                }
                else if (ch != '.' && ch != ']')
                {
                    chars[count] = ch;
                    count++;
                }
            }
            return new string(chars, 0, count);
        }

        /// <summary>
        /// The default prefix is added only when it is set and not blank and the name has no ':' of
        /// its own.
        /// </summary>
        private string ApplyDefaultNamespace(string name)
        {
            string result = name;
            if (defaultNamespace != null && !OperationHelper.Bh(defaultNamespace) && name.IndexOf(':') == -1)
            {
                result = defaultNamespace + ":" + name;
            }
            return result;
        }

        /// <summary>
        /// Failures are stored instead of thrown, because the parser drives these callbacks;
        /// WriteNode or CloseElement reports them later.
        /// </summary>
        public void AppendText(string text)
        {
            if (pendingError != null)
            {
                return;
            }
            try
            {
                textBuffer.Dt(OperationHelper.BF(text));
            }
            catch (Exception ex)
            {
                pendingError = ex;
            }
        }

        /// <summary>
        /// StartElement
        /// </summary>
        public void StartElement(string namespaceUri, string name, string qualifiedName, bool isEmpty)
        {
            if (pendingError != null)
            {
                return;
            }
            // The prefix is taken from the qualified name only in namespace mode; EndElement
            // resets it to empty for the next element.
            int colon = qualifiedName.IndexOf(':');
            if (useNamespaces && colon > 0)
            {
                namespacePrefix = StringHelper.U(qualifiedName, 0, colon);
            }
            // From here on, name is the local part after any prefix, which is what the path
            // buffers and repeat counters use.
            colon = name.IndexOf(':');
            if (colon > 0)
            {
                name = StringHelper.c(name, colon + 1);
            }
            try
            {
                repeatCount = pathTracker.T().X();
                string wildcardPath = pathBuffer.ToString() + "/*";
                pathStarts.Add(pathBuffer.K());
                pathBuffer.Dt("/").Dt(name);
                arrayPathStarts.Add(arrayPathBuffer.K());
                arrayPathBuffer.Dt("/").Dt(name);
                namePathStarts.Add(namePathBuffer.K());
                namePathBuffer.Dt("/").Dt(name);
                // fullPath is read before TrackRepeat can add "[n]", so it carries the indexes of
                // ancestors but not the index of this element.
                string fullPath = pathBuffer.ToString();
                string plainPath = arrayPathBuffer.ToString();
                if (capturing)
                {
                    structStarts.Add(capturePath.K());
                    capturePath.Dt("/").Dt(useNamespaces && !OperationHelper.Bh(namespacePrefix)
                        ? namespacePrefix + ":" : "").Dt(name);
                }
                if (repeatOrderEnabled || capturing)
                {
                    TrackRepeat(name);
                }
                if (!inRepeat)
                {
                    if (singlePaths.ContainsKey(wildcardPath))
                    {
                        pendingPath = wildcardPath;
                        namePathBuffer.j(0);
                        namePathStarts.Clear();
                        namePathStarts.U(pathStarts);
                        namePathBuffer.Dt(wildcardPath);
                        currentPath = plainPath;
                        inRepeat = true;
                    }
                    else if (pathMap.ContainsKey(fullPath) || pathMap.ContainsKey(plainPath))
                    {
                        inRepeat = true;
                        currentPath = plainPath;
                    }
                }
                if (plainPath.Equals(arrayPath))
                {
                    inArray = true;
                }
                // Capture starts only inside a record and not while a capture is already open.
                if (!capturing && inRepeat && embeddedPaths.U() > 0)
                {
                    if (embeddedPaths.ContainsKey(plainPath) || embeddedPaths.ContainsKey(namePathBuffer.ToString()))
                    {
                        capturing = true;
                        capturePath.j(0);
                        structStarts.Clear();
                        structStarts.Add(capturePath.K());
                        capturePath.Dt("/").Dt(useNamespaces && !OperationHelper.Bh(namespacePrefix)
                            ? namespacePrefix + ":" : "").Dt(name);
                        // Without repeat ordering, TrackRepeat has not run yet, so it runs now to
                        // give depth and repeatIndex for the captured subtree; with ordering, the
                        // index already computed is added to capturePath.
                        if (!repeatOrderEnabled)
                        {
                            TrackRepeat(name);
                        }
                        else if (repeatIndex >= 1)
                        {
                            capturePath.Dt("[").Dt(repeatIndex).Dt("]");
                        }
                        if (outputFormat.Equals(XmlFormat))
                        {
                            xmlWriter = new XmlStreamWriter();
                            xmlWriter.Qf(false);
                        }
                        else if (outputFormat.Equals(JsonFormat))
                        {
                            jsonWriter = new JsonStreamWriter();
                            jsonWriter.V(true);
                            jsonWriter.T(true);
                        }
                    }
                }
                // Each "@" key is looked up in this order: resultMap with the indexed path
                // (outside a record its value goes to valueGroups instead of a column), resultMap
                // with the plain path inside an array, attrTemplates (joined into the group for
                // array, record or outside), and finally a generated name when keepNamespaces and
                // inRepeat are both set.
                for (int index = 0; index < repeatCount; index++)
                {
                    string column = null;
                    string attrPath = fullPath + "@" + pathTracker.m(index);
                    if (resultMap.ContainsKey(attrPath))
                    {
                        column = (string)resultMap.g(attrPath);
                        if (!inRepeat)
                        {
                            if (!valueGroups.ContainsKey(column))
                            {
                                valueGroups.S(column, new ItemList2<string>());
                            }
                            valueGroups.K(column).Add(pathTracker.P(index));
                            column = null;
                        }
                    }
                    else if (inArray && resultMap.ContainsKey(plainPath + "@" + pathTracker.m(index)))
                    {
                        column = (string)resultMap.g(plainPath + "@" + pathTracker.m(index));
                    }
                    else if (attrTemplates.ContainsKey(attrPath))
                    {
                        column = (string)attrTemplates.g(attrPath);
                        if (inArray)
                        {
                            if (arrayGroups.ContainsKey(column))
                            {
                                arrayGroups.K(column).Dt(valueSeparator).Dt(OperationHelper.BF(pathTracker.P(index)));
                            }
                            else
                            {
                                arrayGroups.S(column, new DescriptionBuilder(OperationHelper.BF(pathTracker.P(index))));
                            }
                        }
                        else if (inRepeat)
                        {
                            if (structValueGroups.ContainsKey(column))
                            {
                                structValueGroups.K(column).Dt(valueSeparator).Dt(OperationHelper.BF(pathTracker.P(index)));
                            }
                            else
                            {
                                structValueGroups.S(column, new DescriptionBuilder(OperationHelper.BF(pathTracker.P(index))));
                            }
                        }
                        else
                        {
                            if (structGroups.ContainsKey(column))
                            {
                                structGroups.K(column).Dt(valueSeparator).Dt(OperationHelper.BF(pathTracker.P(index)));
                            }
                            else
                            {
                                structGroups.S(column, new DescriptionBuilder(OperationHelper.BF(pathTracker.P(index))));
                            }
                        }
                        column = null;
                    }
                    else if (keepNamespaces && inRepeat)
                    {
                        column = BuildColumnName("/") + "@" + pathTracker.m(index);
                        if (useNamespaces && !OperationHelper.Bh(namespacePrefix))
                        {
                            column = namespacePrefix + ":" + column;
                        }
                    }
                    // While capturing, attribute values go only to the XML writer; in JSON capture
                    // mode they are dropped.
                    if (column != null)
                    {
                        if (capturing)
                        {
                            if (outputFormat.Equals(XmlFormat))
                            {
                                WriteEmbedded(capturePath.ToString() + "@" + pathTracker.m(index), OperationHelper.BF(pathTracker.P(index)));
                            }
                        }
                        else
                        {
                            AddColumnValue(ApplyDefaultNamespace(column), OperationHelper.BF(pathTracker.P(index)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                pendingError = ex;
            }
            // Clearing here means text received before a child element starts is lost, so a parent
            // with mixed content keeps only the text after its last child.
            textBuffer.j(0);
        }

        /// <summary>
        /// EndElement
        /// </summary>
        public void EndElement(string namespaceUri, string name, string qualifiedName, bool isEmpty)
        {
            if (pendingError != null)
            {
                return;
            }
            // Mirrors the condition under which StartElement called TrackRepeat, so depth stays in
            // step with depthItems.
            if (repeatOrderEnabled || capturing)
            {
                depth--;
            }
            if (name.IndexOf(':') > 0)
            {
                name = StringHelper.c(name, name.IndexOf(':') + 1);
            }
            // Unlike in StartElement, fullPath now includes this element's own "[n]" suffix.
            string fullPath = pathBuffer.ToString();
            string plainPath = arrayPathBuffer.ToString();
            try
            {
                // Text is looked up in this order: resultMap with the indexed path, templateMap
                // and attrTemplates with the plain path, resultMap with the plain path inside an
                // array, then a generated name. Outside a record, mapped text goes to valueGroups
                // rather than to a column.
                string column = null;
                if (resultMap.ContainsKey(fullPath))
                {
                    column = (string)resultMap.g(fullPath);
                    if (!inRepeat)
                    {
                        if (!valueGroups.ContainsKey(column))
                        {
                            valueGroups.S(column, new ItemList2<string>());
                        }
                        valueGroups.K(column).Add(textBuffer.ToString());
                        column = null;
                    }
                }
                else if (templateMap.ContainsKey(plainPath))
                {
                    column = (string)templateMap.g(plainPath);
                    if (!inRepeat)
                    {
                        if (!valueGroups.ContainsKey(column))
                        {
                            valueGroups.S(column, new ItemList2<string>());
                        }
                        valueGroups.K(column).Add(textBuffer.ToString());
                        column = null;
                    }
                }
                else if (attrTemplates.ContainsKey(plainPath))
                {
                    column = (string)attrTemplates.g(plainPath);
                    if (inArray)
                    {
                        if (arrayGroups.ContainsKey(column))
                        {
                            arrayGroups.K(column).Dt(valueSeparator).Dt(textBuffer.ToString());
                        }
                        else
                        {
                            arrayGroups.S(column, new DescriptionBuilder(textBuffer.ToString()));
                        }
                    }
                    else if (inRepeat)
                    {
                        if (structValueGroups.ContainsKey(column))
                        {
                            structValueGroups.K(column).Dt(valueSeparator).Dt(textBuffer.ToString());
                        }
                        else
                        {
                            structValueGroups.S(column, new DescriptionBuilder(textBuffer.ToString()));
                        }
                    }
                    else
                    {
                        if (structGroups.ContainsKey(column))
                        {
                            structGroups.K(column).Dt(valueSeparator).Dt(textBuffer.ToString());
                        }
                        else
                        {
                            structGroups.S(column, new DescriptionBuilder(textBuffer.ToString()));
                        }
                    }
                    column = null;
                }
                else if (inArray && resultMap.ContainsKey(plainPath))
                {
                    column = (string)resultMap.g(plainPath);
                }
                else if (keepNamespaces && inRepeat)
                {
                    column = BuildColumnName("/");
                    if (textBuffer.K() > 0 && repeatOrderEnabled)
                    {
                        // With repeat indexing on, the "_n" index suffix of a repeated leaf element
                        // that has text is cut so that all occurrences share one column. This assumes
                        // the column ends in that suffix.
                        string suffix = string.Concat("_", OperationHelper.Bj(repeatIndex));
                        if (repeatIndex > 0)
                        {
                            column = StringHelper.U(column, 0, column.Length - suffix.Length);
                        }
                    }
                    if (useNamespaces && !OperationHelper.Bh(namespacePrefix))
                    {
                        column = string.Concat(namespacePrefix, ":", column);
                    }
                }
                if (capturing)
                {
                    WriteEmbedded(capturePath.ToString(), textBuffer.ToString());
                }
                else if (column != null)
                {
                    AddColumnValue(ApplyDefaultNamespace(column), textBuffer.ToString());
                    // The column name is also recorded under "xml:repeatElementOrder", once for
                    // each value written this way.
                    AddColumnValue("xml:repeatElementOrder", column);
                }
                if (fullPath.Equals(currentPath))
                {
                    if (S())
                    {
                        structValueGroups = BuilderBase.S(structValueGroups);
                    }
                    JsonKeyEnumerator keys = structValueGroups.T();
                    while (keys.tE())
                    {
                        string key = (string)keys.tx();
                        AddColumnValue(key, structValueGroups.K(key).ToString());
                    }
                    structValueGroups.Clear();
                    inRepeat = false;
                    if (deferredItems.K() > 0)
                    {
                        ItemEnumerator<AttributeRow> items = deferredItems.y();
                        try
                        {
                            while (items.MoveNext())
                            {
                                AttributeRow item = items.Current;
                                OperationHelper.mb(currentItem, item, false);
                                pendingItems.Add(item);
                            }
                        }
                        finally
                        {
                            if (items != null)
                            {
                                ((IDisposable)items).Dispose();
                            }
                        }
                        deferredItems = new ItemList<AttributeRow>();
                    }
                    else if (OperationHelper.Bh(pendingPath) || !string.Concat(currentPath, "/*").Equals(pendingPath))
                    {
                        pendingItems.Add(currentItem);
                    }
                    currentItem = base.X(buildContext, currentItem);
                    if (!OperationHelper.Bh(pendingPath))
                    {
                        currentPath = StringHelper.U(pendingPath, 0, pendingPath.Length - 2);
                    }
                }
                else if (plainPath.Equals(arrayPath))
                {
                    if (S())
                    {
                        arrayGroups = BuilderBase.S(arrayGroups);
                    }
                    JsonKeyEnumerator keys = arrayGroups.T();
                    while (keys.tE())
                    {
                        string key = (string)keys.tx();
                        AddColumnValue(key, arrayGroups.K(key).ToString());
                    }
                    arrayGroups.Clear();
                    inArray = false;
                    deferredItems.Add(collectionItem);
                    collectionItem = base.X(buildContext, collectionItem);
                }
            }
            catch (Exception ex)
            {
                pendingError = ex;
            }
            // The last arrayPathBuffer segment is compared to the closing local name; on a
            // mismatch an "Unbalanced element tag" error is stored, and the other buffers are
            // still handed their recorded starts.
            int last = arrayPathStarts.y() - 1;
            if (StringHelper.K(arrayPathBuffer, arrayPathStarts.o(last) + 1).Equals(name))
            {
                arrayPathBuffer.j(arrayPathStarts.o(last));
                arrayPathStarts.V(last);
            }
            else
            {
                pendingError = new GoogleApiException("RSBXmlBaseFireEndElement", string.Concat("Unbalanced element tag: ", name));
            }
            last = pathStarts.y() - 1;
            pathBuffer.j(pathStarts.o(last));
            pathStarts.V(last);
            last = namePathStarts.y() - 1;
            namePathBuffer.j(namePathStarts.o(last));
            namePathStarts.V(last);
            // capturePath has start entries only while capturing, so it is touched only then and
            // only when its stack is not empty.
            if (capturing)
            {
                last = structStarts.y() - 1;
                if (last >= 0)
                {
                    capturePath.j(structStarts.o(last));
                    structStarts.V(last);
                }
            }
            namespacePrefix = "";
            textBuffer.j(0);
        }

        /// <summary>
        /// name is ignored, and value is added to the element text as it is, without the
        /// OperationHelper.BF call that AppendText applies.
        /// </summary>
        public void AppendValue(string name, string value)
        {
            if (pendingError != null)
            {
                return;
            }
            textBuffer.Dt(value);
        }

        /// <summary>
        /// These IXmlEventSink callbacks do nothing, so comments, processing instructions, document
        /// types, entity references, whitespace and the end of the document never change any row.
        /// </summary>
        public void OnComment(string text)
        {
        }

        public void OnProcessingInstruction(int kind, string data)
        {
        }

        public void OnDocumentType(string name, string[] values)
        {
        }

        public void OnEntityReference(string name)
        {
        }

        public void OnWhitespace(string text)
        {
        }

        public void OnEvdefen(string text)
        {
        }

        public void OnNotation(string name, string value)
        {
        }

        public void OnEndOfDocument(string text)
        {
        }

        /// <summary>
        /// Values go to collectionItem while inside an array, otherwise to currentItem. When S()
        /// does not hold, each "@"-separated part of the name goes through OperationHelper.Bn
        /// separately so that the "@" between them stays.
        /// </summary>
        private void AddColumnValue(string name, string value)
        {
            AttributeRow target = currentItem;
            if (inArray)
            {
                target = collectionItem;
            }
            if (!S())
            {
                if (name.IndexOf('@') > 0)
                {
                    string[] parts = OperationHelper.KX(name, "@");
                    DescriptionBuilder builder = new DescriptionBuilder();
                    for (int index = 0; index < parts.Length; index++)
                    {
                        builder.Dt(OperationHelper.Bn(parts[index]));
                        if (index < parts.Length - 1)
                        {
                            builder.Dt("@");
                        }
                    }
                    name = builder.ToString();
                }
                else
                {
                    name = OperationHelper.Bn(name);
                }
            }
            target.AppendAttr(name, value);
        }

        /// <summary>
        /// Only when the first '[' comes before the second '/' is the index of the first segment
        /// removed. Then an attribute path with no further '/' continues from its '@', and any
        /// other path continues from that '/'. For "/item[2]/x", bracket is 5 and slash is 8.
        /// </summary>
        private void WriteEmbedded(string path, string value)
        {
            int bracket = path.IndexOf('[', 1);
            int slash = path.IndexOf('/', 1);
            int at = path.IndexOf('@', 1);
            if (bracket > 0 && (slash < 0 || bracket < slash))
            {
                if (at > 0 && slash < 0)
                {
                    path = StringHelper.U(path, 0, bracket) + StringHelper.c(path, at);
                }
                else
                {
                    path = StringHelper.U(path, 0, bracket) + (slash > 0 ? StringHelper.c(path, slash) : "");
                }
            }
            if (outputFormat.Equals(XmlFormat))
            {
                xmlWriter.W(path, value);
            }
            else if (outputFormat.Equals(JsonFormat))
            {
                jsonWriter.y(path, value);
            }
            string plainPath = arrayPathBuffer.ToString();
            string namePath = namePathBuffer.ToString();
            // Only the close of the captured root element ends the capture, since attribute writes
            // have an '@'. The writer's complete text then becomes the mapped column's value.
            if (inRepeat && (embeddedPaths.ContainsKey(plainPath) || embeddedPaths.ContainsKey(namePath)) && at < 0)
            {
                if (outputFormat.Equals(XmlFormat))
                {
                    if (embeddedPaths.ContainsKey(plainPath))
                    {
                        AddColumnValue((string)embeddedPaths.g(plainPath), xmlWriter.ToString());
                    }
                    else
                    {
                        AddColumnValue((string)embeddedPaths.g(namePath), xmlWriter.ToString());
                    }
                }
                else if (outputFormat.Equals(JsonFormat))
                {
                    if (embeddedPaths.ContainsKey(plainPath))
                    {
                        AddColumnValue((string)embeddedPaths.g(plainPath), jsonWriter.ToString());
                    }
                    else
                    {
                        AddColumnValue((string)embeddedPaths.g(namePath), jsonWriter.ToString());
                    }
                }
                capturing = false;
            }
        }

        /// <summary>
        /// outputFormat starts as XmlFormat. StartElement and WriteEmbedded compare against these
        /// strings by value to choose between xmlWriter and jsonWriter.
        /// </summary>
        public static string XmlFormat = "xml";
        public static string JsonFormat = "json";
    }
}
