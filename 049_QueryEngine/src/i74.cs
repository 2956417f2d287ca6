/*
 * Turns a stream of XML parser events into flattened rows whose columns are keyed by element and
 * attribute paths. XmlStreamBase supplies path normalization, a stack of element names with
 * sibling occurrence indexes, and a store of attribute filters. XmlStreamFlatten takes
 * OpenElement, AppendText and CloseElement events and keeps the current path in pathBuilder. It
 * opens a row in writer when that path matches a root or wildcard path, adds columns for paths
 * found in PathTable or lying beneath the open row, and hands finished rows to the context in
 * FlushPending. InitializePaths and SetRootTable must configure paths before the first ParseChunk;
 * the handlers catch exceptions into Error, which ParseChunk and CompleteOutput rethrow.
 */
using System;
using System.Collections.Generic;


namespace QueryEngine
{
    /// <summary>
    /// Shared base for the XML sinks. It holds the captured Error, the markup check state, and the
    /// path helpers that the derived streams use to compare element paths with configured keys.
    /// </summary>
    internal class XmlStreamBase
    {
        /// <summary>
        /// Exception caught inside an event handler. While it is non-null the derived handlers
        /// ignore further events, and ThrowIfError turns it into a thrown SinkException at the next
        /// ParseChunk or CompleteOutput.
        /// </summary>
        public System.Exception Error;

        /// <summary>
        /// Character that NormalizePath puts in place of every "*". The wildcard checks in the
        /// derived streams search normalized paths for it.
        /// </summary>
        public static string WildcardEscape = "%";
        /// <summary>
        /// Candidate sizes for BuildNormalizedTable. The first entry greater than twice table.M()
        /// is used; when no entry is greater, the doubled value is kept as it is.
        /// </summary>
        internal static int[] HashSizes = new int[] { 11, 23, 31, 43, 61, 83, 101, 127, 149, 163, 181, 211, 233, 251, 271, 293, 313, 347, 373, 401 };
        /// <summary>
        /// Stack of the local names of the open elements, each with its occurrence index among
        /// same-named siblings. The four arrays are parallel and indexed by depth. seenNames[d] and
        /// seenCounts[d] hold the names already met at level d and the latest index of each, so
        /// they must restart whenever the parent at level d-1 closes.
        /// </summary>
        public sealed class PathStack
        {
            /// <summary>
            /// Stores name at the current depth together with its occurrence index: 0 the first
            /// time the name appears under the current parent, then 1, 2 and so on. For
            /// &lt;a&gt;&lt;b/&gt;&lt;b/&gt;&lt;c/&gt;&lt;/a&gt; the children get b=0, b=1, c=0.
            /// </summary>
            public void Push(string name)
            {
                bool condition;
                // When depth reaches capacity, all four arrays are doubled together (16 to 32 and
                // so on). The first depth entries of each old array and its replacement are passed
                // to Clock.Y, and all four arrays keep one length so they index the same levels.
                condition = depth == capacity;
                if (condition)
                {
                    capacity *= 2;

                    string[] newNames = new string[capacity];
                    Clock.Y(names, 0, newNames, 0, depth);
                    names = newNames;

                    int[] newCounts = new int[capacity];
                    Clock.Y(counts, 0, newCounts, 0, depth);
                    counts = newCounts;

                    ObjectList[] newSeenNames = new ObjectList[capacity];
                    Clock.Y(seenNames, 0, newSeenNames, 0, depth);
                    seenNames = newSeenNames;

                    ObjectList[] newSeenCounts = new ObjectList[capacity];
                    Clock.Y(seenCounts, 0, newSeenCounts, 0, depth);
                    seenCounts = newSeenCounts;
                }
                // The per-level lists are created lazily for the first element at a level, and
                // again after Pop has cleared them.
                condition = seenNames[depth] == null;
                if (condition)
                {
                    seenNames[depth] = new ObjectList();
                    seenCounts[depth] = new ObjectList();
                }
                int count = 0;
                // A repeated name increments its stored index; a new name is stored with 0. So
                // count equals the number of earlier same-named siblings.
                int index = seenNames[depth].IndexOf(name);
                condition = index >= 0;
                if (condition)
                {
                    count = (int)seenCounts[depth].E(index);
                    count++;
                    seenCounts[depth][index] = count;
                }
                else
                {
                    seenNames[depth].Add(name);
                    seenCounts[depth].Add(count);
                }
                // counts[depth] is what GetTopCount and GetCountAt later report for this element.
                names[depth] = name;
                counts[depth] = count;
                depth++;
            }
            /// <summary>
            /// Does nothing on an empty stack. Before lowering depth, it drops the lists of the
            /// level just below the element being closed, so the next sibling's children start
            /// their occurrence indexes at 0 again. The Length check keeps that index in range when
            /// every slot is in use.
            /// </summary>
            public void Pop()
            {
                bool condition = depth > 0;
                if (!condition) return;
                condition = depth < seenNames.Length;
                if (condition)
                {
                    seenNames[depth] = null;
                    seenCounts[depth] = null;
                }
                depth--;
            }
            /// <summary>
            /// Reads names without a range check. For index from 0 to GetDepth() - 1 it yields the
            /// open elements from the outermost inward; OpenElement relies on this order to build
            /// _repeatpath.
            /// </summary>
            public string GetName(int index)
            {
                string name = names[index];
                return name;
            }
            /// <summary>
            /// Occurrence index of the innermost open element, or -1 when no element is open.
            /// </summary>
            public int GetTopCount()
            {
                int count;
                bool empty = depth == 0;
                if (empty)
                {
                    count = -1;
                }
                else count = counts[depth - 1];
                return count;
            }
            /// <summary>
            /// Reads counts with no range check, so index must be below GetDepth(). The aggregate
            /// stream passes GetDepth() - 2 to read the parent's index.
            /// </summary>
            public int GetCountAt(int index)
            {
                int count = counts[index];
                return count;
            }
            public int GetDepth()
            {
                int current = depth;
                return current;
            }
            private string[] names = new string[16];
            private int[] counts = new int[16];
            private ObjectList[] seenNames = new ObjectList[16];
            private ObjectList[] seenCounts = new ObjectList[16];
            private int capacity = 16;
            private int depth = 0;
        }

        /// <summary>
        /// Keeps, per element path, the attribute filter strings of the element opened at that
        /// path. They stay available until that element closes, when its text is known and filtered
        /// PathTable keys can be written.
        /// </summary>
        public sealed class AttributeStore
        {
            /// <summary>
            /// With zero attributes nothing is stored, and any earlier entry for path stays in
            /// place. Otherwise attribute i becomes "[@" + source.i(i) + "=" + source.a(i) + "]",
            /// and the whole array is handed to entries.Swap under path.
            /// </summary>
            public void WriteAttributes(string path, XmlFlattener source)
            {
                int count = source.g();
                switch (count)
                {
                    case 0:
                        return;
                }
                string[] filters = new string[count];
                for (int index = 0; index < count; index++)
                {
                    filters[index] = "[@" + source.i(index) + "=" + source.a(index) + "]";
                }
                entries.Swap(path, filters);
            }
            public void Remove(string path)
            {
                entries.RemoveItem(path);
            }
            public string[] GetPrefixedValues(string path)
            {
                bool found = entries.ContainsKey(path);
                if (found)
                {
                    string[] filters = entries.GetItem(path);
                    string[] values = new string[filters.Length];
                    for (int index = 0; index < filters.Length; index++)
                    {
                        values[index] = path + filters[index];
                    }
                    return values;
                }
                else return null;
            }
            private SynchronizedTable<string, string[]> entries = new SynchronizedTable<string, string[]>();
        }

        /// <summary>
        /// Does nothing while Error is null. A SinkException is rethrown as it is; any other
        /// exception is wrapped in a SinkException carrying "XML parsing error." and
        /// StringUtil.vb(Error). Error is never cleared here, so every later call throws again.
        /// </summary>
        public void ThrowIfError()
        {
            switch (Error != null)
            {
                case false:
                    return;
            }
            switch (Error is SinkException)
            {
                case false:
                    throw new SinkException("XML parsing error.", StringUtil.vb(Error));
            }
            throw (SinkException)Error;
        }

        /// <summary>
        /// Puts a configured or parsed path into the form used for table lookups. The first steps
        /// use plain string replacement and concatenation: backslashes become "/", every "*"
        /// becomes WildcardEscape, and a missing leading "/" is added. For example, "a\*" is "/a/%"
        /// before the segment pass.
        /// </summary>
        public static string NormalizePath(string path, bool dropZeroIndex)
        {
            switch (StringUtil.yv(path))
            {
                case true:
                    return "";
            }
            path = path.Replace("\\", "/");
            path = path.Replace("*", WildcardEscape);
            switch (path.StartsWith("/"))
            {
                case false:
                    path = "/" + path;
                    break;
            }
            // A path that is only "/" is returned here unchanged. Any other path ending in "/" is
            // passed to StringUtil2.C with the range 0 to Length - 1.
            switch (path.EndsWith("/"))
            {
                case true:
                    if (path.Length == 1)
                    {
                        return path;
                    }
                    path = StringUtil2.C(path, 0, (path.Length - 1));
                    break;
            }
            // With dropZeroIndex, every literal "[0]" is removed, so a configured "/a/b[0]" and a
            // parsed "/a/b" meet in the same form.
            switch (dropZeroIndex)
            {
                case true:
                    path = path.Replace("[0]", "");
                    break;
            }

            // The result is rebuilt from segments, each preceded by "/". Segments for which
            // StringUtil.yv holds add nothing.
            string[] segments = StringUtil.Af(path, "/");
            path = "";
            for (int index = 0; index < segments.Length; index++)
            {
                switch (StringUtil.yv(segments[index]))
                {
                    case false:
                        // colon is -1 when the segment has no ':', so colon + 1 starts the range
                        // at 0. Otherwise the range starts right after the first ':'.
                        int colon = segments[index].IndexOf(':');
                        string segment = segments[index];
                        // Only the last segment may carry a bracketed filter, and only when the
                        // bracket is not its first character. Whitespace and "&quot;" are removed
                        // from the filter, so "[@id = &quot;1&quot;]" becomes "[@id=1]".
                        switch (index == segments.Length - 1 && segments[index].IndexOf('[') > 0)
                        {
                            case true:
                                int bracket = segments[index].IndexOf('[');
                                path = (path + ("/" + StringUtil2.C(segment, colon + 1, bracket)));
                                string filter = StringUtil.FE(StringUtil2.S(segment, bracket), "\\s+|&quot;", "");
                                path += filter;
                                break;
                            default:
                                path = (path + ("/" + StringUtil2.C(segment, colon + 1, segment.Length)));
                                break;
                        }
                        break;
                }
            }
            string result = path;
            return result;
        }

        public HeaderCollection NormalizeTable(HeaderCollection table)
        {
            // Uses LowerCaseNames for the values and always removes "[0]" from the keys.
            HeaderCollection normalized = BuildNormalizedTable(table, LowerCaseNames, true);
            return normalized;
        }

        /// <summary>
        /// Creates a new table: each key is run through NormalizePath, and the value is lowercased
        /// when lowerCase is set. A null table yields an empty HeaderCollection sized 1. The
        /// caller's table is only read.
        /// </summary>
        public HeaderCollection BuildNormalizedTable(HeaderCollection table, bool lowerCase, bool dropZeroIndex)
        {
            switch (table == null)
            {
                case true:
                    HeaderCollection empty = new HeaderCollection(1);
                    return empty;
            }
            // Example: if table.M() is 10, size starts at 20 and the loop picks 23. At 200 it
            // picks 401. From 201 upward the doubled value exceeds every entry and is kept.
            int size = table.M() * 2;
            for (int index = 0; index < HashSizes.Length; index++)
            {
                if (HashSizes[index] > size)
                {
                    size = HashSizes[index];
                    break;
                }
            }
            HeaderCollection normalized = new HeaderCollection(size);
            AttributeEnumerator keys = table.t();
            while (keys.UK())
            {
                string key = (string)keys.UH();
                string value = (string)table.M(key);
                string normalizedKey = NormalizePath(key, dropZeroIndex);
                normalized.C(normalizedKey, lowerCase ? value.ToLower() : value);
            }
            HeaderCollection result = normalized;
            return result;
        }

        /// <summary>
        /// Passed to the parser as its Charset option in InitializePaths.
        /// </summary>
        protected internal string Charset = "utf-8";
        /// <summary>
        /// Default lowerCase for NormalizeTable and LoadTable. It affects the table values, the
        /// column names, and not the keys.
        /// </summary>
        protected internal bool LowerCaseNames = true;
        /// <summary>
        /// Markup examined once by CheckXmlDeclaration before the first chunk is parsed; null skips
        /// the check.
        /// </summary>
        protected internal string Markup = null;

        /// <summary>
        /// Throws a code 500 exception naming Markup when Markup is set and doesn't contain
        /// StringUtil.Qs(Prefix, "xml"). After a passing check Markup is set to null, so later
        /// chunks skip it. A failing check leaves it set, so each later call fails again.
        /// </summary>
        protected internal void CheckXmlDeclaration()
        {
            bool valid = Markup == null || Markup.Contains(StringUtil.Qs(Prefix, "xml"));
            if (!valid)
            {
                string code = "500";
                string message = "Invalid XML markup. Expected xml, but instead found [{0}].";
                object[] args = new object[1];
                args[0] = Markup;
                throw ResourceMessages.CreateException(code, message, args);
            }
            switch (Markup != null)
            {
                case true:
                    Markup = null;
                    break;
            }
        }

        protected internal string Prefix = "";
    }

    /// <summary>
    /// Flattening sink. Each start or end tag updates pathStack and pathBuilder together, and the
    /// resulting path decides whether a row opens in writer, whether a value or attribute becomes a
    /// column, and when rows are flushed. Element text gathers in valueBuffer between events and is
    /// written when the element closes.
    /// </summary>
    internal class XmlStreamFlatten : XmlStreamBase, IJsonEventSink, IXmlSource
    {
        /// <summary>
        /// Normalized table from configured key paths to column names. A path found here is written
        /// with the mapped name, not as a plain column.
        /// </summary>
        protected internal HeaderCollection PathTable;
        protected internal bool isNested;
        /// <summary>
        /// Normalized paths whose elements start a new row. It holds "/" alone when InitializePaths
        /// gets no paths.
        /// </summary>
        protected internal ObjectList rootNames;
        /// <summary>
        /// Normalized paths that contain WildcardEscape; FindWildcardPath matches element paths
        /// against them.
        /// </summary>
        protected internal ObjectList wildcardPaths;
        protected internal bool autoClose;
        private bool preserveWhitespace;
        private bool addRepeatPath;
        protected internal string baseKey;
        protected internal string parentKey;
        protected internal bool isOuterElement;
        protected internal XmlStreamBase.PathStack pathStack;
        protected internal FlattenedTableBuilder writer;
        protected internal TextBuilder valueBuffer;
        /// <summary>
        /// Text gathered for an element before a child element opened. It is held aside while the
        /// child is processed and put back into valueBuffer when that child closes;
        /// outerPendingValues keeps older such texts for deeper nesting.
        /// </summary>
        protected internal string pendingValue;
        private Stack<string> outerPendingValues = new Stack<string>();
        /// <summary>
        /// Set for a self-closing element. Mapped columns then receive null instead of the buffered
        /// text.
        /// </summary>
        protected internal bool skipValue;
        protected internal PathBuilder pathBuilder;
        protected internal XmlStreamBase.AttributeStore attributeStore;
        protected internal bool hasTable;
        protected internal bool hasWildcards;
        protected internal bool hasAttributeIndex;
        protected internal HeaderCollection attributeIndex;
        /// <summary>
        /// Cache from element path to matching wildcard path, filled by FindWildcardPath. Misses
        /// aren't stored and are searched again on every call.
        /// </summary>
        protected internal HeaderCollection wildcardCache;
        /// <summary>
        /// Paths of elements that had a child element opened while no text was pending.
        /// CloseElement skips writing a value for such container elements unless they still hold
        /// text.
        /// </summary>
        protected internal HeaderCollection seenKeys;
        /// <summary>
        /// Set when a configured path normalizes to "/". The document element itself then opens a
        /// row before its first segment is added.
        /// </summary>
        protected internal bool hasWildcardPath;
        /// <summary>
        /// Text of the element whose path equals parentKey. It is kept for EnsurePageProvider until
        /// the page provider is set up.
        /// </summary>
        protected internal string bufferedValue;
        protected internal bool pageInitialized;
        /// <summary>
        /// Set once the outer element's row has been committed, so CompleteOutput doesn't commit it
        /// a second time.
        /// </summary>
        protected internal bool outerWritten;
        protected internal RequestContext2 context;
        protected internal XmlFlattener attributes;
        protected internal IProfileProvider handler;
        protected internal string lastPath;
        /// <summary>
        /// Local name of the element that last entered a wildcard row. OpenElement appends it to
        /// the wildcard path for siblings under that row.
        /// </summary>
        protected internal string lastRepeatPath;
        protected internal string localName;

        /// <summary>
        /// Must run before parsing, and rootNames, wildcardPaths, writer and pathBuilder must
        /// already exist. Creates the parser object around this instance with option strings that
        /// include Charset and preserveWhitespace, sorts the given paths into rootNames and
        /// wildcardPaths, then resets writer and pathBuilder and recomputes hasTable and
        /// hasWildcards.
        /// </summary>
        public virtual void InitializePaths(TypedList<string> paths)
        {
            attributes = new XmlFlattener((IXmlSource)this);
            attributes.u(false);
            attributes.E(false);
            attributes.GE("CacheContent=False");
            attributes.GE("Charset=" + Charset);
            attributes.GE("StringProcessingOptions=1");
            attributes.GE("DisableEvalEntityEvent=True");
            attributes.GE("PreserveWhitespace=" + preserveWhitespace);
            // With no paths, "/" becomes the only root name. In that case hasWildcardPath stays
            // false, unlike when "/" is passed in explicitly.
            bool condition = paths.CountItems() == 0;
            switch (condition)
            {
                case true:
                    rootNames.Add("/");
                    break;
                default:

                    using (Cursor2<string> cursor = paths.CreateEnumerator())
                    {
                        while (cursor.MoveNext())
                        {
                            string path = cursor.Current;
                            string normalized = NormalizePath(path, true);
                            condition = normalized.IndexOf(WildcardEscape) > 0;
                            switch (condition)
                            {
                                case true:
                                    wildcardPaths.Add(normalized);
                                    break;
                                default:
                                    rootNames.Add(normalized);
                                    switch (normalized.Length == 1)
                                    {
                                        case true:
                                            hasWildcardPath = true;
                                            break;
                                    }
                                    break;
                            }
                        }
                    }
                    break;
            }
            writer.Reset();
            pathBuilder.ResetPath();
            // Both flags are recomputed from the collections as they are now, so a table loaded
            // earlier through SetRootTable is taken into account.
            hasTable = PathTable != null ? PathTable.M() > 0 : false;
            hasWildcards = wildcardPaths != null ? wildcardPaths.h() > 0 : false;
        }
        public void FinishDocument()
        {
            attributes.n();
        }
        /// <summary>
        /// Passes one slice of characters to the parser object. An Error stored by handlers during
        /// earlier input is thrown before anything is parsed; errors stored during this slice only
        /// surface on the next call or in CompleteOutput.
        /// </summary>
        public void ParseChunk(char[] buffer, int offset, int length)
        {
            ThrowIfError();
            CheckXmlDeclaration();
            try
            {
                attributes.p(buffer, offset, length);
            }
            catch (System.Exception ex)
            {
                // Parser exceptions whose message contains "Invalid XML" become a code 500
                // exception saying the response couldn't be parsed as XML. Every other exception
                // is wrapped in a SinkException with "500" and its message.
                switch (StringUtil.vb(ex).Contains("Invalid XML"))
                {
                    case true:
                        string code = "500";
                        string message = "{0} Expected xml, but could not parse the response.";
                        object[] args = new object[1];
                        args[0] = StringUtil.vb(ex);
                        throw ResourceMessages.CreateException(code, message, args);
                }
                throw new SinkException("500", StringUtil.vb(ex));
            }
        }

        /// <summary>
        /// Ends the output. With an open row or queued rows, it ends the path and flushes.
        /// Otherwise, for an outer element not yet written, it commits one row and flushes. writer
        /// is reset, and only then is a stored Error thrown, so rows built before a failure are
        /// still delivered.
        /// </summary>
        public virtual void CompleteOutput()
        {
            switch (writer.HasParent() || writer.HasRows())
            {
                case true:
                    writer.EndPath();
                    FlushPending();
                    break;
                default:
                    switch (isOuterElement && !outerWritten)
                    {
                        case true:
                            outerWritten = true;
                            writer.CommitPath();
                            FlushPending();
                            break;
                    }
                    break;
            }
            writer.Reset();
            ThrowIfError();
        }

        /// <summary>
        /// These three accessors throw a SinkException naming XmlStreamFlatten on every call.
        /// </summary>
        public virtual SynchronizedTable<string, string> GetFlattenedValues()
        {
            throw new SinkException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
        }
        public virtual SynchronizedTable<string, string> GetFlattenedKeys()
        {
            throw new SinkException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
        }
        public virtual SynchronizedTable<string, string> GetFlattenedTable()
        {
            throw new SinkException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
        }
        /// <summary>
        /// Loads the key-to-column table with "[0]" removed from its keys.
        /// </summary>
        public virtual void SetRootTable(HeaderCollection table)
        {
            LoadTable(table, true);
        }
        /// <summary>
        /// Replaces PathTable with the normalized table. For each key whose last segment has "[@"
        /// after the last '/', a prefix of the key ending at that filter is passed to
        /// attributeIndex.C, and attributeIndex is created on first use. These entries make
        /// OpenElement store the element's attributes and CloseElement look up the filtered keys.
        /// </summary>
        protected internal void LoadTable(HeaderCollection table, bool dropZeroIndex)
        {
            PathTable = BuildNormalizedTable(table, LowerCaseNames, dropZeroIndex);
            // hasTable is taken from the table as passed in, before normalization, and is false
            // for null.
            hasTable = table != null ? table.M() > 0 : false;

            switch (hasTable)
            {
                case true:
                    AttributeEnumerator keys = PathTable.t();
                    while (keys.UK())
                    {
                        string key = (string)keys.UH();
                        switch (key.Contains("[@"))
                        {
                            case true:
                                int slash = key.LastIndexOf('/');
                                int filter = StringUtil2.S(key, slash).IndexOf("[@");
                                switch (filter > 0)
                                {
                                    case true:
                                        hasAttributeIndex = true;
                                        switch (this.attributeIndex == null)
                                        {
                                            case true:
                                                this.attributeIndex = new HeaderCollection();
                                                break;
                                        }
                                        this.attributeIndex.C(StringUtil2.C(key, 0, (slash + filter)), "");
                                        break;
                                }
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Both aggregate setters throw a SinkException naming XmlStreamAggregate on every call.
        /// </summary>
        public virtual void SetAggregate(bool enabled)
        {
            throw new SinkException("XmlStream", "Use XmlStreamAggregate for aggregate functionality.");
        }
        public virtual void SetAggregateTable(HeaderCollection table)
        {
            throw new SinkException("XmlStream", "Use XmlStreamAggregate for aggregate functionality.");

        }
        /// <summary>
        /// Adds text to valueBuffer through NV. An exception is kept in Error instead of
        /// propagating, as in the other handlers.
        /// </summary>
        public virtual void AppendText(string text)
        {
            switch (Error == null)
            {
                case false:
                    break;
                default:
                    try
                    {
                        valueBuffer.NV(text);
                    }
                    catch (System.Exception ex)
                    {
                        Error = ex;
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs for every start tag, and the order of steps matters. Pending text is set aside
        /// first, then the name is pushed on pathStack and the parent path is checked in seenKeys.
        /// Only after that is the element's segment appended to pathBuilder and matched against
        /// attributeIndex, the wildcard paths and rootNames.
        /// </summary>
        public virtual void OpenElement(string namespaceUri, string qualifiedName, string elementPrefix, bool isEmpty)
        {
            switch (Error == null)
            {
                case false:
                    break;
                default:
                    // Text seen before this child belongs to the parent. It moves to pendingValue,
                    // with any earlier pending text pushed on outerPendingValues, so the child's
                    // value starts separately.
                    switch (valueBuffer.k() > 0)
                    {
                        case true:
                            if (pendingValue != null)
                            {
                                outerPendingValues.Push(pendingValue);
                            }
                            pendingValue = valueBuffer.ToString();
                            valueBuffer.f(0);
                            skipValue = false;
                            break;
                    }
                    skipValue = isEmpty;
                    try
                    {
                        // A prefix is cut off only when its colon is at position 1 or later: "a:b"
                        // gives "b", while ":b" stays whole.
                        int colon = qualifiedName.IndexOf(':');
                        switch (colon > 0)
                        {
                            case true:
                                localName = StringUtil2.S(qualifiedName, colon + 1);
                                break;
                            default:
                                localName = qualifiedName;
                                break;
                        }
                        pathStack.Push(localName);
                        string path = null;
                        // With no pending text, the parent path (pathBuilder before this element
                        // is appended) is stored in seenKeys, marking the parent as a container.
                        switch (pendingValue == null)
                        {
                            case true:
                                lastPath = pathBuilder.ToString();
                                switch (seenKeys.Contains(lastPath))
                                {
                                    case false:
                                        seenKeys.C(lastPath, "");
                                        break;
                                }
                                // When the open row sits at a wildcard path equal to the parent
                                // path, a second key is marked as well. It is built from lastPath
                                // cut at Length - 1 and lastRepeatPath.
                                switch (hasWildcards && PathBuilder.EqualChars(writer.GetCurrentPath(), lastPath) && PathBuilder.IsWildcardPath(lastPath, false))
                                {
                                    case true:
                                        path = StringUtil2.C(lastPath, 0, (lastPath.Length - 1)) + lastRepeatPath;
                                        seenKeys.C(path, "");
                                        break;
                                }
                                break;
                            default:

                                // With pending parent text and a self-closing child, the parent's
                                // container mark is removed again, so the parent is written with
                                // its text when it closes.
                                switch (isEmpty && seenKeys.ContainsKey(pathBuilder.ToString()))
                                {
                                    case true:

                                        seenKeys.Remove(pathBuilder.ToString());
                                        break;
                                }
                                break;
                        }
                        // At the document element, when "/" was configured, a row for "/" is
                        // entered before the first segment is added.
                        switch (hasWildcardPath && !writer.HasParent() && pathBuilder.GetLength() == 0)
                        {
                            case true:
                                writer.EnterPath("/");
                                break;
                        }

                        pathBuilder.AppendSegment(localName);
                        path = pathBuilder.ToString();
                        // For paths listed in attributeIndex, the attribute filters are stored
                        // now, because this element's columns are written only in CloseElement.
                        switch (hasAttributeIndex && this.attributeIndex.ContainsKey(path))
                        {
                            case true:
                                attributeStore.WriteAttributes(path, attributes);
                                break;
                        }

                        // A wildcard match opens a new row unless writer is already at that
                        // wildcard path. Queued rows are flushed first. With addRepeatPath,
                        // _repeatpath records the real element path rebuilt from pathStack. The
                        // wildcard path is then appended to pathBuilder.
                        switch (hasWildcards)
                        {
                            case true:
                                string wildcardPath = this.FindWildcardPath(path);
                                switch (StringUtil.yv(wildcardPath))
                                {
                                    case false:
                                        switch (PathBuilder.EqualChars(writer.GetCurrentPath(), wildcardPath))
                                        {
                                            case false:
                                                FlushPending();
                                                writer.EnterPath(wildcardPath);
                                                switch (addRepeatPath)
                                                {
                                                    case true:
                                                        TextBuilder repeatPath = new TextBuilder();
                                                        for (int level = 0; level < pathStack.GetDepth(); level++)
                                                        {
                                                            repeatPath.NV("/").NV(pathStack.GetName(level));
                                                        }
                                                        writer.AddPrefixedColumn(wildcardPath + "[_repeatpath]", "_repeatpath", repeatPath.ToString());
                                                        writer.AddPrefixedColumn(wildcardPath + "[_wildcardrepeatpath]", "_wildcardrepeatpath", StringUtil.Fd(wildcardPath, "%", "*"));
                                                        break;
                                                }
                                                pathBuilder.AppendPath(wildcardPath);
                                                lastRepeatPath = localName;
                                                break;
                                        }
                                        break;
                                }
                                break;
                        }

                        // An exact root path flushes queued rows and enters a row at path. With
                        // addRepeatPath, a _repeatpath column holding path is added only when
                        // writer wasn't already at it.
                        switch (rootNames.Contains(path))
                        {
                            case true:
                                FlushPending();
                                switch (addRepeatPath && !PathBuilder.EqualChars(writer.GetCurrentPath(), path))
                                {
                                    case true:
                                        writer.EnterPath(path);
                                        writer.AddPrefixedColumn(path + "[_repeatpath]", "_repeatpath", path);
                                        break;
                                    default:
                                        writer.EnterPath(path);
                                        break;
                                }
                                break;
                        }

                        // With autoClose, attributes are written while the start tag is still
                        // current.
                        switch (autoClose)
                        {
                            case true:
                                WriteAttributeValues();
                                break;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Error = ex;
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes the closing element's value and then unwinds pathStack, attributeStore and
        /// pathBuilder. Each branch that finishes while Error is null pops pathStack and calls
        /// pathBuilder.RestoreLevel, keeping them in step with OpenElement. The parent's text, set
        /// aside in pendingValue, is restored at the end.
        /// </summary>
        public virtual void CloseElement(string namespaceUri, string qualifiedName, string elementPrefix, bool isEmpty)
        {
            switch (Error == null)
            {
                case false:
                    break;
                default:
                    switch (qualifiedName.IndexOf(':') > 0)
                    {
                        case true:
                            localName = StringUtil2.S(qualifiedName, qualifiedName.IndexOf(':') + 1);
                            break;
                        default:
                            localName = qualifiedName;
                            break;
                    }
                    string path = pathBuilder.ToString();
                    bool registered = false;
                    // When the closing element is the open row's element, its own value is written
                    // unless it is a container in seenKeys, and the row is ended. registered keeps
                    // the final step from writing it again.
                    switch (writer.HasParent() && PathBuilder.EqualChars(path, writer.GetCurrentPath()))
                    {
                        case true:
                            try
                            {
                                switch (seenKeys.ContainsKey(path))
                                {
                                    case false:
                                        RegisterPath(localName);
                                        this.WriteIndexedAttributes(path);
                                        break;
                                }
                                writer.EndPath();
                                registered = true;
                            }
                            catch (System.Exception ex)
                            {
                                Error = ex;
                            }
                            break;
                    }
                    // Closing the document element. With "/" configured and a row still open, its
                    // value is written; otherwise the outer element counts as written and queued
                    // rows are flushed. State is then unwound and the method returns early.
                    switch (pathBuilder.GetLevel() == 1)
                    {
                        case true:
                            try
                            {
                                switch (hasWildcardPath && writer.HasParent())
                                {
                                    case true:
                                        RegisterPath(localName);
                                        this.WriteIndexedAttributes(path);
                                        break;
                                    default:
                                        outerWritten = true;
                                        FlushPending();
                                        break;
                                }
                                skipValue = false;
                                valueBuffer.f(0);
                                pathStack.Pop();
                                switch (hasAttributeIndex && this.attributeIndex.ContainsKey(path))
                                {
                                    case true:
                                        attributeStore.Remove(path);
                                        break;
                                }
                                pathBuilder.RestoreLevel();
                                return;
                            }
                            catch (System.Exception ex)
                            {
                                Error = ex;
                            }
                            break;
                        default:
                            // Inside a wildcard path, an element whose path combined with its name
                            // is a container key is unwound without writing a value.
                            switch (hasWildcards && PathBuilder.IsWildcardPath(path, false))
                            {
                                case true:
                                    string wildcardPath = PathBuilder.CombinePath(path, localName, false);
                                    switch (seenKeys.ContainsKey(wildcardPath))
                                    {
                                        case true:
                                            pathStack.Pop();
                                            switch (hasAttributeIndex && this.attributeIndex.ContainsKey(path))
                                            {
                                                case true:
                                                    attributeStore.Remove(path);
                                                    break;
                                            }
                                            pathBuilder.RestoreLevel();
                                            return;
                                    }
                                    break;
                                default:
                                    // A container is unwound without a value when valueBuffer.k()
                                    // is 0. Otherwise it loses its container mark and is written
                                    // below.
                                    switch (seenKeys.ContainsKey(path))
                                    {
                                        case true:
                                            switch (valueBuffer.k() == 0)
                                            {
                                                case false:
                                                    seenKeys.Remove(path);
                                                    break;
                                                default:
                                                    pathStack.Pop();
                                                    switch (hasAttributeIndex && this.attributeIndex.ContainsKey(path))
                                                    {
                                                        case true:
                                                            attributeStore.Remove(path);
                                                            break;
                                                    }
                                                    pathBuilder.RestoreLevel();
                                                    return;
                                            }
                                            break;
                                    }
                                    break;
                            }
                            break;
                    }
                    // Elements not already written above go through RegisterPath, then through the
                    // filtered-attribute columns for path.
                    try
                    {
                        switch (registered)
                        {
                            case false:
                                RegisterPath(localName);
                                this.WriteIndexedAttributes(path);
                                break;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Error = ex;
                    }
                    skipValue = false;
                    valueBuffer.f(0);
                    // The parent's set-aside text goes back into valueBuffer, and the next older
                    // pending text, if any, becomes pendingValue.
                    switch (pendingValue == null)
                    {
                        case false:
                            valueBuffer.NV(pendingValue);
                            pendingValue = outerPendingValues.Count > 0 ? outerPendingValues.Pop() : null;
                            break;
                    }
                    pathStack.Pop();
                    switch (hasAttributeIndex && this.attributeIndex.ContainsKey(path))
                    {
                        case true:
                            attributeStore.Remove(path);
                            break;
                    }
                    pathBuilder.RestoreLevel();
                    break;
            }
        }

        /// <summary>
        /// Appends value to valueBuffer unless Error is set.
        /// </summary>
        public void AppendValue(string name, string value)
        {
            switch (Error == null) { case false: break; default: valueBuffer.NV(value); break; }
        }
        /// <summary>
        /// This handler and the ones below have empty bodies, so their events add nothing to the
        /// flattened rows.
        /// </summary>
        public void OnDocType(string text)
        {
        }
        public void OnNumericEntity(int code, string text)
        {
        }
        public void OnAttributeList(string name, string[] values)
        {
        }
        public void OnEvdeFen(string text)
        {
        }
        public void OnComment(string text)
        {
        }
        public void OnWhitespace(string text)
        {
        }
        public void OnEntity(string name, string value)
        {
        }
        public void OnProcessingInstruction(string text)
        {
        }

        /// <summary>
        /// For each attribute, builds its path by appending it to pathBuilder and restoring the
        /// level at once, so pathBuilder is unchanged afterwards. Then it writes any filtered keys
        /// and the attribute value itself.
        /// </summary>
        protected internal virtual void WriteAttributeValues()
        {
            int index = 0;
            while (index < attributes.g())
            {
                pathBuilder.AppendAttribute(attributes.i(index));
                string path = pathBuilder.ToString();
                pathBuilder.RestoreLevel();
                WriteAttributeKeys(path, index);
                WriteValueNode(path, attributes.i(index), attributes.a(index));
                index++;
            }
        }
        protected internal virtual void WriteAttributeKeys(string path, int attributeIndexValue)
        {
            switch (hasAttributeIndex && this.attributeIndex.ContainsKey(path))
            {
                case true:
                    int index = 0;
                    while (index < attributes.g())
                    {
                        switch (attributeIndexValue == index)
                        {
                            case false:
                                string filter = "[@" + attributes.i(index) + "=" + attributes.a(index) + "]";
                                string key = path + filter;
                                switch (PathTable.ContainsKey(key))
                                {
                                    case true:
                                        WriteValue(key, attributes.i(attributeIndexValue), attributes.a(attributeIndexValue), true);
                                        break;
                                }
                                break;
                        }
                        index++;
                    }
                    break;
            }
        }
        /// <summary>
        /// Writes the current element's text, with nested output allowed.
        /// </summary>
        protected internal virtual void RegisterPath(string name)
        {
            RegisterNodeValue(name, false);
        }
        /// <summary>
        /// Writes the current element's text as a column. A PathTable key gets its mapped column
        /// name, and null for a self-closing element. Otherwise, with isNested and an open row, the
        /// path becomes a plain column, combined with name first when it is itself a configured
        /// wildcard path. skipNested limits the method to the PathTable case.
        /// </summary>
        protected internal virtual void RegisterNodeValue(string name, bool skipNested)
        {
            string path = pathBuilder.ToString();
            // Only while the page provider isn't set up, and only for the path equal to parentKey,
            // is the text copied into bufferedValue for EnsurePageProvider.
            switch (pageInitialized || StringUtil.yv(this.parentKey) || !PathBuilder.EqualChars(this.parentKey, path))
            {
                case false:
                    bufferedValue = valueBuffer.ToString();
                    break;
            }
            switch (hasTable && PathTable.ContainsKey(path))
            {
                case true:
                    writer.AddPrefixedColumn(path, (string)PathTable.M(path), skipValue ? null : valueBuffer.ToString());
                    break;
                default:
                    switch (this.isNested && !skipNested && writer.HasParent())
                    {
                        case true:
                            switch (hasWildcards && wildcardPaths.Contains(path) && PathBuilder.IsWildcardPath(path, false))
                            {
                                case true:
                                    path = PathBuilder.CombinePath(path, name, false);
                                    break;
                            }
                            writer.AddColumnSimple(path, valueBuffer.ToString());
                            break;
                    }
                    break;
            }
        }
        protected internal virtual void WriteValueNode(string path, string name, string value)
        {
            WriteValue(path, name, value, false);
        }
        /// <summary>
        /// Writes an attribute value, trying a mapped PathTable key first. When nested output
        /// applies instead, a wildcard path is passed through StringUtil.Fd with WildcardEscape and
        /// "". If the path starts with the open row's path followed by "@", the attribute name
        /// becomes the column prefix; otherwise the prefix is null.
        /// </summary>
        protected internal virtual void WriteValue(string path, string name, string value, bool skipNested)
        {
            string prefix = null;
            switch (hasTable && PathTable.ContainsKey(path))
            {
                case true:
                    writer.AddPrefixedColumn(path, (string)PathTable.M(path), value);
                    break;
                default:
                    switch (this.isNested && !skipNested && writer.HasParent())
                    {
                        case true:
                            switch (hasWildcards && path.Contains(WildcardEscape))
                            {
                                case true:
                                    switch (path.StartsWith(writer.GetCurrentPath() + "@"))
                                    {
                                        case true:
                                            prefix = name;
                                            break;
                                    }
                                    path = StringUtil.Fd(path, WildcardEscape, "");
                                    break;
                            }
                            writer.AddPrefixedColumn(path, prefix, value);
                            break;
                    }
                    break;
            }
        }
        /// <summary>
        /// Sends queued rows to the context one by one. EnsurePageProvider runs before each,
        /// writer.DequeueRow() and writer.GetColumnMap() are passed to the ColumnSpec2 from
        /// context, and then handler.rl is called, or context.Nb when there is no handler.
        /// </summary>
        protected internal virtual void FlushPending()
        {
            bool flushed = false;
            while (writer.HasRows())
            {
                EnsurePageProvider();
                ColumnSpec2 row = context.Ns();
                row.eb(true);
                row.eD(writer.DequeueRow());
                row.ew(writer.GetColumnMap());
                flushed = true;
                switch (handler == null)
                {
                    case true:
                        context.Nb();
                        break;
                    default:
                        handler.rl(context);
                        break;
                }
            }
            // If nothing was queued but the outer element has been marked written, one row with
            // "/@isoutervalue" set to "true" is committed and sent instead. EnsurePageProvider is
            // not called on this path.
            switch (!flushed && outerWritten && this.isOuterElement)
            {
                case true:
                    ColumnSpec2 row = context.Ns();
                    writer.AddPrefixedColumn("/@isoutervalue", "@isoutervalue", "true");
                    writer.CommitPath();
                    row.eb(true);
                    row.ew(writer.GetColumnMap());
                    row.eD(writer.DequeueRow());
                    switch (handler == null)
                    {
                        case true:
                            context.Nb();
                            break;
                        default:
                            handler.rl(context);
                            break;
                    }
                    break;
            }
        }
        /// <summary>
        /// Runs its body at most once per instance, and not while StringUtil.yv(bufferedValue)
        /// holds. The "PAGEPROVIDER" item from context is cast to IPageReader and given a value
        /// built from baseKey and bufferedValue.
        /// </summary>
        protected internal void EnsurePageProvider()
        {
            switch (pageInitialized || StringUtil.yv(bufferedValue))
            {
                case false:
                    IPageReader pageReader = (IPageReader)context.eG("PAGEPROVIDER");
                    pageReader.rQ(StringUtil.mI(baseKey, bufferedValue));
                    pageInitialized = true;
                    break;
            }
        }

        /// <summary>
        /// Checks wildcardPaths in order and returns the first one that StringUtil.HQ accepts for
        /// path, caching the hit. A wildcard ending in WildcardEscape is accepted only when it has
        /// as many slashes as path, so "/items/%" never matches "/items/a/b". Returns null, caching
        /// nothing, when no wildcard is accepted.
        /// </summary>
        private string FindWildcardPath(string path)
        {
            switch (wildcardCache.ContainsKey(path))
            {
                case true:
                    string cached = (string)wildcardCache.M(path);
                    return cached;
                default:
                    int index = 0;
                    while (index < wildcardPaths.h())
                    {
                        switch (StringUtil.HQ((string)wildcardPaths.E(index), path))
                        {
                            case true:
                                switch (((string)wildcardPaths.E(index)).EndsWith(WildcardEscape) && !SameDepth(path, (string)wildcardPaths.E(index)))
                                {
                                    case false:
                                        wildcardCache.C(path, wildcardPaths.E(index));
                                        string match = (string)wildcardPaths.E(index);
                                        return match;
                                }
                                break;
                        }
                        index++;
                    }
                    return null;
            }
        }
        /// <summary>
        /// Compares the counts of '/' in both strings: "/a/b" and "/a/%" both have two. Starting
        /// both counters at -1 doesn't change the comparison.
        /// </summary>
        private bool SameDepth(string first, string second)
        {
            int firstDepth = -1;
            int secondDepth = -1;
            for (int index = 0; index < first.Length; index++)
            {
                switch (first[index] == '/')
                {
                    case true:
                        firstDepth++;
                        break;
                }
            }
            for (int index = 0; index < second.Length; index++)
            {
                switch (second[index] == '/')
                {
                    case true:
                        secondDepth++;
                        break;
                }
            }
            bool same = firstDepth == secondDepth;
            return same;
        }

        private void WriteIndexedAttributes(string path)
        {
            switch (hasTable && hasAttributeIndex && this.attributeIndex.ContainsKey(path))
            {
                case false:
                    return;
            }
            string[] keys = attributeStore.GetPrefixedValues(path);
            switch (keys == null)
            {
                case true:
                    return;
                default:

                    foreach (string key in keys)
                    {
                        switch (PathTable.ContainsKey(key))
                        {
                            case true:
                                writer.AddPrefixedColumn(key, (string)PathTable.M(key), skipValue ? null : valueBuffer.ToString());
                                break;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Whole-buffer and ranged writes both go through ParseChunk, so each write first throws
        /// any stored Error and runs the markup check.
        /// </summary>
        public void WriteBuffer(char[] buffer)
        {
            ParseChunk(buffer, 0, buffer.Length);
        }
        public void WriteRange(char[] buffer, int offset, int length)
        {
            ParseChunk(buffer, offset, length);
        }
        /// <summary>
        /// Flush calls FinishDocument on the parser object. CompleteDocument is the separate step
        /// that emits remaining rows and then rethrows a stored Error.
        /// </summary>
        public void Flush()
        {
            FinishDocument();
        }
        public void CompleteDocument()
        {
            CompleteOutput();
        }

        /// <summary>
        /// Both defaults are read from FlattenedTableBuilder's constants when the type is
        /// initialized.
        /// </summary>
        public static int DefaultBufferSize = FlattenedTableBuilder.ValueModeList;
        public static int DefaultFlags = FlattenedTableBuilder.ValueModeJoin;
    }

    /// <summary>
    /// Variant that keeps a second path, aggregatePath, alongside pathBuilder. In it, nested
    /// elements under a repeated parent carry the parent's occurrence index, and zero-indexed table
    /// keys are translated through aliasMap. It overrides element, value and attribute writing and
    /// calls the base versions with skipNested to reuse their PathTable and wildcard handling.
    /// </summary>
    internal class XmlStreamAggregate : XmlStreamFlatten
    {
        /// <summary>
        /// Set when a table key has '[' after its first character.
        /// </summary>
        protected internal bool hasIndexedPath;
        protected internal bool hasZeroIndex;
        /// <summary>
        /// Set when the element part of a table key ends with "]". It turns on lookups of path +
        /// "[count]".
        /// </summary>
        protected internal bool isRepeatingElement;
        protected internal PathBuilder aggregatePath;
        protected internal TextBuilder aggregateBuffer;
        /// <summary>
        /// Maps a key without "[0]" to the table key; both keep the same attribute suffix.
        /// </summary>
        protected internal SynchronizedTable<string, string> aliasMap;
        /// <summary>
        /// pathBuilder as it was before the current element was appended, that is, the parent's
        /// path.
        /// </summary>
        protected internal string elementStartKey;
        /// <summary>
        /// Set only after aggregatePath has been extended for the current element. Until then, the
        /// WriteAttributeValues call made from the base OpenElement writes nothing inside a row.
        /// </summary>
        private bool elementOpened;
        internal static char[] PathSeparators;
        /// <summary>
        /// Keeps "[0]" in the keys, then scans them to set isRepeatingElement, hasIndexedPath and
        /// hasZeroIndex and to fill aliasMap. Each key is split at a '@' found after position 0
        /// into an element part and an attribute part, so the flags depend on the element part
        /// only.
        /// </summary>
        public override void SetRootTable(HeaderCollection table)
        {
            LoadTable(table, false);
            switch (hasTable)
            {
                case true:
                    AttributeEnumerator keys = PathTable.t();
                    while (keys.UK())
                    {
                        string key = (string)keys.UH();
                        string attribute = "";
                        int at = key.IndexOf('@');
                        switch (at > 0)
                        {
                            case true:
                                attribute = StringUtil2.S(key, at);
                                key = StringUtil2.C(key, 0, at);
                                break;
                        }
                        // isRepeatingElement is only ever turned on here, never back off.
                        switch (this.isRepeatingElement || !key.EndsWith("]"))
                        {
                            case false:
                                this.isRepeatingElement = true;
                                break;
                        }
                        switch (key.IndexOf('[') > 0)
                        {
                            case true:
                                hasIndexedPath = true;
                                switch (key.IndexOf("[0]") < key.Length - 3)
                                {
                                    case true:
                                        hasZeroIndex = true;

                                        string alias = StringUtil.Fd(key, "[0]", "");
                                        switch (key.EndsWith("[0]"))
                                        {
                                            case true:
                                                key = StringUtil2.C(key, 0, (key.Length - 3));
                                                break;
                                        }
                                        // The attribute part split off above is appended to both
                                        // sides, so attribute keys are translated too.
                                        aliasMap.Swap(alias + attribute, key + attribute);
                                        break;
                                }
                                break;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Records the parent path, lets the base handle the start tag, and returns when no row is
        /// open. Inside a row, aggregatePath is reset to pathBuilder when it is no deeper than the
        /// row path. Otherwise it gets the local name, preceded by "[n]/" when the parent's index n
        /// is above 0, the parent lies below the row path, and the parent has pending text or is a
        /// seenKeys container. A name child of the second item adds "[1]/name".
        /// </summary>
        public override void OpenElement(string namespaceUri, string qualifiedName, string elementPrefix, bool isEmpty)
        {
            switch (Error == null) { case false: break; default: this.elementOpened = false; elementStartKey = pathBuilder.ToString(); base.OpenElement(namespaceUri, qualifiedName, elementPrefix, isEmpty); switch (writer.HasParent()) { case false: return; } try { switch (aggregatePath.GetLength() <= writer.GetCurrentPath().Length) { case false: switch (pathStack.GetCountAt(pathStack.GetDepth() - 2) > 0 && elementStartKey.Length > writer.GetCurrentPath().Length && (pendingValue != null || seenKeys.ContainsKey(elementStartKey))) { case false: aggregatePath.AppendSegment(localName); break; default: PathBuilder indexedPath = this.aggregatePath; object[] parts = new object[4]; parts[0] = "["; parts[1] = pathStack.GetCountAt(pathStack.GetDepth() - 2); parts[2] = "]/"; parts[3] = localName; indexedPath.AppendRaw(string.Concat(parts)); break; } break; default: aggregatePath.ResetPath(); aggregatePath.AppendRaw(pathBuilder.ToString()); break; } this.elementOpened = true; this.WriteAttributeValues(); } catch (System.Exception ex) { Error = ex; } break; }
        }

        /// <summary>
        /// Lets the base close the element, then removes the current level from aggregatePath. An
        /// exception from either step is stored in Error.
        /// </summary>
        public override void CloseElement(string namespaceUri, string qualifiedName, string elementPrefix, bool isEmpty)
        {
            switch (Error == null) { case false: break; default: try { base.CloseElement(namespaceUri, qualifiedName, elementPrefix, isEmpty); aggregatePath.RestoreLevel(); } catch (System.Exception ex) { Error = ex; } break; }
        }
        /// <summary>
        /// Outside a row the base behavior applies. Inside a row nothing is written until
        /// OpenElement sets elementOpened, and each key is built on aggregatePath. When the element
        /// has an index above 0, lies below the row path and is a seenKeys container, the index
        /// goes before the attribute and two levels are restored; otherwise only the attribute is
        /// appended and one level restored.
        /// </summary>
        protected internal override void WriteAttributeValues()
        {
            switch (writer.HasParent())
            {
                case false:
                    base.WriteAttributeValues();
                    break;
                default:

                    switch (this.elementOpened)
                    {
                        case false:
                            return;
                    }
                    int count = attributes.g();
                    for (int index = 0; index < count; index++)
                    {
                        string key;
                        switch (pathStack.GetTopCount() > 0 && pathBuilder.GetLength() > writer.GetCurrentPath().Length && seenKeys.ContainsKey(pathBuilder.ToString()))
                        {
                            case true:
                                aggregatePath.AppendIndex(pathStack.GetTopCount());
                                aggregatePath.AppendAttribute(attributes.i(index));

                                key = aggregatePath.ToString();
                                aggregatePath.RestoreLevel();
                                aggregatePath.RestoreLevel();
                                break;
                            default:
                                aggregatePath.AppendAttribute(attributes.i(index));
                                key = aggregatePath.ToString();
                                aggregatePath.RestoreLevel();
                                break;
                        }
                        base.WriteAttributeKeys(key, index);
                        WriteValueNode(key, attributes.i(index), attributes.a(index));
                    }
                    break;
            }
        }

        /// <summary>
        /// Same entry as the base, routed to the aggregate version of RegisterNodeValue below.
        /// </summary>
        protected internal override void RegisterPath(string name)
        {
            RegisterNodeValue(name, false);
        }
        /// <summary>
        /// Works on aggregatePath rather than pathBuilder. After alias translation it tries path +
        /// "[count]" for repeating elements, so "/a/b" with count 2 is looked up as "/a/b[2]". It
        /// then tries an exact indexed PathTable match, which ends the method, and then the
        /// nested-row handling.
        /// </summary>
        protected internal override void RegisterNodeValue(string name, bool skipNested)
        {
            string path = aggregatePath.ToString();
            switch (hasZeroIndex)
            {
                case true:
                    switch (aliasMap.ContainsKey(path))
                    {
                        case true:
                            path = aliasMap.GetItem(path);
                            break;
                    }
                    break;
            }
            switch (isRepeatingElement)
            {
                case true:
                    string indexedPath = path + "[" + pathStack.GetTopCount() + "]";
                    switch (PathTable.ContainsKey(indexedPath))
                    {
                        case true:
                            writer.AddPrefixedColumn(indexedPath, (string)PathTable.M(indexedPath), skipValue ? null : valueBuffer.ToString());
                            break;
                    }
                    break;
            }
            // With skipNested true, only the alias and repeating-element steps above run.
            switch (skipNested)
            {
                case false:
                    switch (hasIndexedPath)
                    {
                        case true:
                            switch (PathTable.ContainsKey(path))
                            {
                                case true:
                                    writer.AddPrefixedColumn(path, (string)PathTable.M(path), skipValue ? null : valueBuffer.ToString());
                                    // Keys with '[' also get the base write under pathBuilder's
                                    // path; skipNested limits that write to PathTable keys.
                                    switch (path.IndexOf('[') > 0)
                                    {
                                        case true:
                                            base.RegisterNodeValue(name, true);
                                            break;
                                    }
                                    return;
                            }
                            break;
                    }

                    // In a nested row, wildcard paths and mapped paths go to the base method with
                    // nested output and return. Other paths become a plain column, and the base
                    // method still runs afterwards with skipNested and can add a mapped column
                    // under pathBuilder's path.
                    switch (this.isNested && writer.HasParent())
                    {
                        case true:
                            switch (hasWildcards && pathBuilder.HasWildcard())
                            {
                                case true:
                                    base.RegisterNodeValue(name, false);
                                    return;
                            }
                            switch (hasTable && PathTable.ContainsKey(path))
                            {
                                case false:
                                    writer.AddColumnSimple(path, skipValue ? null : valueBuffer.ToString());
                                    break;
                                default:
                                    base.RegisterNodeValue(name, false);
                                    return;
                            }
                            break;
                    }
                    base.RegisterNodeValue(name, true);
                    break;
            }
        }

        /// <summary>
        /// Writes one attribute under its aggregatePath key. For repeating elements, "[count]" goes
        /// before the last '@' and "@" + name is added again. An indexed PathTable match writes the
        /// value, and for keys containing '[' also tries the pathBuilder-based attribute path
        /// through base.WriteValue, then returns.
        /// </summary>
        protected internal override void WriteValueNode(string path, string name, string value)
        {
            switch (hasZeroIndex)
            {
                case true:
                    switch (aliasMap.ContainsKey(path))
                    {
                        case true:
                            path = aliasMap.GetItem(path);
                            break;
                    }
                    break;
            }
            switch (isRepeatingElement)
            {
                case true:
                    string indexedPath = StringUtil2.C(path, 0, path.LastIndexOf('@')) + "[" + pathStack.GetTopCount() + "]@" + name;
                    switch (PathTable.ContainsKey(indexedPath))
                    {
                        case true:
                            writer.AddPrefixedColumn(indexedPath, (string)PathTable.M(indexedPath), value);
                            break;
                    }
                    break;
            }
            switch (hasIndexedPath)
            {
                case true:
                    switch (PathTable.ContainsKey(path))
                    {
                        case true:
                            writer.AddPrefixedColumn(path, (string)PathTable.M(path), value);
                            switch (path.IndexOf("[") > 0)
                            {
                                case true:
                                    pathBuilder.AppendAttribute(name);
                                    string attributePath = pathBuilder.ToString();
                                    pathBuilder.RestoreLevel();
                                    base.WriteValue(attributePath, name, value, true);
                                    break;
                            }
                            return;
                    }
                    break;
            }

            // Otherwise a nested row takes the aggregatePath key as a plain column. Outside a row,
            // and only with a table, the pathBuilder-based attribute path is tried against
            // PathTable through base.WriteValue with skipNested.
            switch (this.isNested && writer.HasParent())
            {
                case true:
                    writer.AddColumnSimple(path, value);
                    break;
                default:
                    switch (hasTable)
                    {
                        case true:
                            pathBuilder.AppendAttribute(name);
                            string attributePath = pathBuilder.ToString();
                            pathBuilder.RestoreLevel();
                            base.WriteValue(attributePath, name, value, true);
                            break;
                    }
                    break;
            }
        }
    }
}
