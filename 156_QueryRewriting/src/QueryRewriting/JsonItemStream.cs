/*
 * Turns a stream of JSON characters into result rows. A JsonReader is built with this object as
 * its state sink. BeginElement, WriteValue and WriteText follow the reader's position in
 * pathBuilder. TryStartItem opens an output item whenever the current path matches a configured
 * exact or wildcard path. EmitPathValue then puts values into that item, and EmitResults turns
 * each finished item into a row on the RequestContext. SetPaths must run before any input is
 * parsed, because it creates the tokenizer. Exceptions raised inside the callbacks are parked in
 * pendingError and are raised again at the next ParseChunk or Finish.
 */
using System;
using System.ComponentModel.Design;
using System.Resources;
using QueryRewriting;

#pragma warning disable 1591
namespace QueryRewriting {
    /// <summary>
    /// Gets characters through ICharSink and tokenizer events through IJsonStateSink; both routes
    /// share the path and output state held in the fields below.
    /// </summary>
    internal class JsonItemStream : JsonSerializerBase, ICharSink, IJsonStateSink {
        /// <summary>
        /// Paths without a wildcard; an item opens only when the current path equals one of these
        /// exactly.
        /// </summary>
        protected internal StringList outerPaths = new StringList();
        /// <summary>
        /// Paths with LikeWildcard after the first character; FindNestedPath matches the current
        /// path against these as patterns.
        /// </summary>
        protected internal StringList nestedPaths = new StringList();
        protected internal StringList pendingPaths = new StringList();
        protected internal StringList repeatPaths = new StringList();
        /// <summary>
        /// Stack of the concrete paths that were replaced by a pattern in PushPath; PopPath pops
        /// one entry and restores it into pathBuilder.
        /// </summary>
        private readonly StringList savedPaths = new StringList();

        /// <summary>
        /// Maps an item path to the attribute name that records the JSON name of the element
        /// holding the item.
        /// </summary>
        protected internal ObjectMap nameMap = null;

        /// <summary>
        /// When true, opening an item also records _repeatpath attributes; nothing shown here sets
        /// it.
        /// </summary>
        private bool repeatTracking = false;
        protected internal int inputFormat = 0;
        protected internal bool escapeValues = false;
        /// <summary>
        /// Composite format string; EnsurePageProvider puts lastValue into it as argument {0}.
        /// </summary>
        protected internal string pageUrlFormat = "{0}";
        protected internal bool isPaged = true;
        protected internal bool ignoreCase = false;
        protected internal bool isOuterValue = false;
        protected internal bool emitEmptyValues = true;
        protected internal bool hasNameFilter = false;
        protected internal bool hasPathFilter = false;
        protected internal bool useWildcardPath = false;
        protected internal string wildcardPrefix = "";
        protected internal bool isValueStart = false;
        /// <summary>
        /// Value seen at a path in repeatPaths, captured only until the first page marker is
        /// emitted.
        /// </summary>
        protected internal string lastValue = null;
        /// <summary>
        /// Ensures the page provider is marked at most once per instance; nothing shown here resets
        /// it.
        /// </summary>
        protected internal bool pageEmitted = false;
        /// <summary>
        /// Set when the root container closes; EmitResults checks it before emitting the
        /// outer-value row.
        /// </summary>
        protected internal bool isEndingRoot = false;
        protected internal bool isObject = false;
        protected internal bool isArray = false;

        private JsonFormatter formatter = new JsonFormatter();
        private IFileVisitor fileVisitor = null;

        protected internal PathHasher pathHasher;
        protected internal PathBuilder pathBuilder;
        protected internal TextBuilder currentPath;
        protected internal RequestContext context;
        protected internal JsonReader tokenizer;
        /// <summary>
        /// When set, each finished row is passed to its Handle method instead of context.SubmitRow.
        /// </summary>
        protected internal IRequestHandler itemSink;
        private bool hasNameMap = false;
        /// <summary>
        /// Collects the open item, its names and its pending values until EmitResults turns them
        /// into rows.
        /// </summary>
        protected internal OutputState output = new OutputState();

        protected internal ObjectMap pathNameMap = null;
        protected internal bool allowRepeatPath = true;
        /// <summary>
        /// Remembers which nested pattern each concrete path matched, so the pattern scan runs only
        /// once per matching path.
        /// </summary>
        protected internal ObjectMap pathCache = new ObjectMap();
        /// <summary>
        /// Value of the current scalar, set by BeginElement and cleared after WriteValue or
        /// WriteText uses it.
        /// </summary>
        protected internal string currentValue = null;

        public JsonItemStream(RequestContext h) {
            // A null context is rejected at once, because rows, configuration and the page
            // provider all come from it.
            bool s = !(h == null);
            if (!s) {
                throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(ErrorCode.General, "The context must be specified for JsonStream to create items."));
            }
            context = h;
            // The hashing choice is read from configuration and falls back to 2 when the setting
            // does not parse.
            int p = StringUtil2.ParseInt(context.GetConfig("XPathHashingAlgorithm"), 2);
            pathHasher = new PathHasher(p, 1);
            pathBuilder = new PathBuilder(pathHasher);
            // currentPath is a live builder from pathBuilder, and it is what fileVisitor receives.
            currentPath = pathBuilder.GetBuilder();
        }

        /// <summary>
        /// Creates and configures the tokenizer, then sorts the requested paths. An empty list
        /// selects the whole document through "/json". Any path with LikeWildcard after index 0
        /// becomes a pattern, and every other path must match exactly. SetIgnoreCase and
        /// inputFormat must be set before this call, because ToSlashPath and Configure read them
        /// here.
        /// </summary>
        public virtual void SetPaths(ResultList<string> h) {
            tokenizer = new JsonReader((IJsonStateSink)this);
            Configure();
            bool s = !(h.GetCount() == 0);
            if (!s) {
                outerPaths.Add((object)"/json");
            } else {
                using (RowEnumerator<string> ae = h.Iterate()) {
                    while (ae.MoveNext()) {
                        string p = ae.Current;
                        string y = ToSlashPath(p, ignoreCase);
                        // IndexOf > 0 means a wildcard in the first position does not count, so
                        // such a path is sorted into outerPaths.
                        s = y.IndexOf(LikeWildcard) > 0;
                        if (s) {
                            nestedPaths.Add(y);
                        } else {
                            outerPaths.Add(y);
                        }
                    }
                }
            }
            output.Clear();
            savedPaths.Clear();
            // Both filter flags are recomputed here, so SetPathMap may be called before or after
            // SetPaths.
            hasNameFilter = pathNameMap != null && pathNameMap.GetCount() > 0;
            hasPathFilter = nestedPaths != null && nestedPaths.GetCount() > 0;
        }

        /// <summary>
        /// Streaming setup: no DOM and no cached content. End events arrive before the name stack
        /// updates, and brackets raise events, which WriteValue and WriteText rely on to see "{"
        /// and "[".
        /// </summary>
        private void Configure() {
            tokenizer.SetBuildDom(false);
            tokenizer.Config("CacheContent=False");
            tokenizer.Config("TrackNameStackIndexes=True");
            tokenizer.Config("FireEndElementBeforeStackUpdate=True");
            tokenizer.Config("Charset=" + encodingName);
            tokenizer.Config("InputFormat=" + inputFormat);
            tokenizer.Config("FireEventsOnBrackets=True");
        }

        /// <summary>
        /// Configure runs again after Reset so the restarted tokenizer keeps the same options it
        /// was given in SetPaths.
        /// </summary>
        public void Restart() {
            tokenizer.Reset();
            Configure();
        }

        /// <summary>
        /// Feeds s characters of h starting at offset p. Any deferred callback error and markup
        /// problem is raised before the new input is read.
        /// </summary>
        public void ParseChunk(char[] h, int p, int s) {
            ThrowIfError();
            ValidateJsonMarkup();
            try {
                tokenizer.Input(h, p, s);
            } catch (System.Exception y) {
                // Parse errors whose message contains "Invalid JSON" are rethrown with a message
                // saying the response was not JSON; all others go through ConvertToBase.
                bool ae = !StringUtil2.GetMessage(y).Contains("Invalid JSON");
                if (!ae) {
                    int ah = (int)ErrorCode.General;
                    int ak = 327685;
                    string al = "{0} Expected json, but could not parse the response.";
                    object[] af = new object[1];
                    af[0] = StringUtil2.GetMessage(y);
                    throw ErrorResources.CreateException((ErrorCode)ah, ak, al, af);
                }
                throw ExceptionConverter.ConvertToBase(y);
            }
        }

        /// <summary>
        /// Drops any unfinished output and saved paths, then raises any error deferred from the
        /// callbacks.
        /// </summary>
        public virtual void Finish() {
            output.Clear();
            savedPaths.Clear();
            ThrowIfError();
        }

        /// <summary>
        /// Always throws; this class builds rows and offers no flattened dictionary.
        /// </summary>
        public virtual PropertyDictionary<string, string> GetFlattened() {
            throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(ErrorCode.General, "Use JsonStreamFlatten for flattening functionality."));
        }

        public virtual void SetPathMap(ObjectMap h) {
            // hasNameFilter follows the map that was passed in, not the built map, so a null or
            // empty map turns the filter off.
            pathNameMap = BuildPathMap(h, validateOnLoad, ignoreCase);
            hasNameFilter = h != null && h.GetCount() > 0;
        }

        public virtual void AddName(string h) {
            output.AddName(h);
        }

        public virtual void SetNameMap(ObjectMap h) {
            nameMap = BuildPathMap(h, validateOnLoad, ignoreCase);
            hasNameMap = h != null && h.GetCount() > 0;
        }

        /// <summary>
        /// Also switches escaping in pathBuilder; call it before SetPaths, SetPathMap and
        /// SetNameMap, which all read ignoreCase.
        /// </summary>
        public virtual void SetIgnoreCase(bool h) {
            ignoreCase = h;
            pathBuilder.SetEscaping(h);
        }

        public virtual void SetPaged(bool h) {
            isPaged = h;
        }

        /// <summary>
        /// Stores the scalar text in currentValue for the next WriteText. Once an error is pending,
        /// all input is ignored.
        /// </summary>
        public virtual void BeginElement(string h) {
            bool s = pendingError == null;
            if (!s) {
                //Ignore
            } else {
                try {
                    // A value of token type 5 is stored as null, so WriteText treats it like a
                    // missing value. Type 2 values are the only ones passed through the formatter,
                    // and only when escapeValues is not set.
                    s = !(tokenizer.GetTokenType() == 5);
                    if (!s) {
                        currentValue = null;
                    } else {
                        s = !(tokenizer.GetTokenType() == 2);
                        if (!s) {
                            // When escapeValues is true the text goes through formatter.Format;
                            // when it is false the raw text is kept.
                            s = !escapeValues;
                            if (!s) {
                                currentValue = h;
                            } else {
                                currentValue = formatter.Format(h, true);
                            }
                        } else {
                            currentValue = h;
                        }
                    }
                    isValueStart = false;
                } catch (System.Exception p) {
                    pendingError = p;
                }
            }
        }

        /// <summary>
        /// Handles the start of an entry. "{" and "[" mark a container and may open an item. Any
        /// other name is appended as a path segment, and the item check for it runs later in
        /// WriteText.
        /// </summary>
        public virtual void WriteValue(string h) {
            bool s = pendingError == null;
            if (!s) {
                //Ignore
            } else {
                isValueStart = false;
                h = ResolveToken(h);
                try {
                    s = !useWildcardPath;
                    if (!s) {
                        wildcardPrefix = pathBuilder.ToString() + "/*";
                    }
                    isObject = false;
                    isArray = false;
                    s = !h.Equals("{");
                    if (!s) {
                        isObject = true;
                    } else {
                        s = !h.Equals("[");
                        if (!s) {
                            isArray = true;
                            // Marks a fresh array, so WriteText can tell an array that closes with
                            // no entries.
                            isValueStart = true;
                        } else {
                            pathBuilder.AppendSegment(h);
                        }
                    }
                    // TryStartItem runs here only for "{" or "[", so an object or array at a
                    // selected path becomes an item.
                    s = !isObject && !isArray;
                    if (!s) {
                        TryStartItem(h);
                    }
                    s = fileVisitor == null;
                    if (!s) {
                        fileVisitor.VisitFile(currentPath);
                    }
                    currentValue = null;
                } catch (System.Exception p) {
                    pendingError = p;
                }
            }
        }

        public virtual void WriteText(string h) {
            bool p;
            int s;
            System.Exception y;
            bool ae = pendingError == null;
            if (!ae) {
                //Ignore
            } else {
                ae = fileVisitor == null;
                if (!ae) {
                    fileVisitor.VisitFileNamed(currentPath, currentValue);
                }

                h = ResolveToken(h);
                p = false;
                // s is the depth of the node that is ending; 0 means the root container.
                s = tokenizer.GetDepth() - 1;
                // Closing brackets and the root take the first branch; named scalars and array
                // entries take the else branch.
                ae = !h.Equals("}") && !h.Equals("]") && !(s == 0);
                if (!ae) {
                    ae = !isValueStart;
                    if (!ae) {
                        // An array that closes right after opening still emits an empty value,
                        // unless its path is the open item and the bracket check holds.
                        ae = pathBuilder.MatchesPath(output.GetCurrentPath()) && !IsAfterOpenBracket(tokenizer, s);
                        if (!ae) {
                            try {
                                EmitValue("");
                            } catch (System.Exception ah) {
                                y = ah;
                                pendingError = y;
                            }
                        }
                    }
                    ae = !output.IsOpen();
                    if (!ae) {
                        // Closes the open item when the builder is back at its path. For "]" this
                        // is skipped when IsTwoAfterOpenBracket is true.
                        ae = !pathBuilder.MatchesPath(output.GetCurrentPath()) || !h.Equals("}") && IsTwoAfterOpenBracket(tokenizer, s);
                        if (!ae) {
                            try {
                                PopPath();
                                // After an empty array closes its item, values still pending
                                // outside any open item are taken and dropped.
                                ae = !isValueStart || output.IsOpen() || !output.HasPending() || IsAfterOpenBracket(tokenizer, s);
                                if (!ae) {
                                    output.TakeValues();
                                }
                            } catch (System.Exception am) {
                                y = am;
                                pendingError = y;
                            }
                        }
                    }
                    isValueStart = false;
                    // At the root, any open item is closed and all pending rows are emitted before
                    // the last path segment is removed.
                    ae = !(s == 0);
                    if (!ae) {
                        try {
                            isEndingRoot = true;
                            ae = !output.IsOpen();
                            if (!ae) {
                                PopPath();
                            }
                            EmitResults();
                            pathBuilder.PopLength();
                        } catch (System.Exception ao) {
                            y = ao;
                            pendingError = y;
                        }
                    }
                } else {
                    // p marks an entry with no name, such as an array element; ResolveToken has
                    // already tried to resolve it from the tokenizer.
                    ae = !StringUtil2.IsNullOrEmpty(h);
                    if (!ae) {
                        p = true;
                    }
                    try {
                        // A named entry whose token type is 0 or 1 only removes its path segment;
                        // no value is emitted for it.
                        ae = p || tokenizer.GetTokenType() != 1 && tokenizer.GetTokenType() != 0;
                        if (!ae) {
                            pathBuilder.PopLength();
                            return;
                        }
                        // A named scalar with a null value that opens an item through its parent's
                        // name becomes an empty item. OnEmptyValue runs if emitEmptyValues is set,
                        // otherwise its pending values are dropped while no item is open.
                        ae = currentValue != null || p || !TryStartItem(GetToken(tokenizer.GetDepth() - 1, null));
                        if (!ae) {
                            ae = !emitEmptyValues;
                            if (!ae) {
                                OnEmptyValue();
                            }
                            PopPath();
                            ae = emitEmptyValues || output.IsOpen();
                            if (!ae) {
                                output.TakeValues();
                            }
                            pathBuilder.PopLength();
                            return;
                        }
                        // An unnamed value that opens an item itself calls OnEmptyValue before its
                        // value is emitted. This does not apply when it sits after an open bracket
                        // whose node type is nonzero.
                        ae = !p || IsAfterOpenBracket(tokenizer, s) && tokenizer.GetNodeType(s) != 0 || !TryStartItem(h);
                        if (!ae) {
                            OnEmptyValue();
                        }
                        EmitValue(h);
                    } catch (System.Exception ax) {
                        y = ax;
                        pendingError = y;
                    }
                    // An unnamed value whose item path is as long as the builder closes that item
                    // again, so each array element becomes its own item.
                    ae = !p || pathBuilder.GetLength() != output.GetCurrentPath().Length || IsAfterOpenBracket(tokenizer, s);
                    if (!ae) {
                        try {
                            PopPath();
                        } catch (System.Exception be) {
                            y = be;
                            pendingError = y;
                        }
                    }
                    currentValue = null;
                    // Path length is kept for an unnamed entry whose parent node is "[", and
                    // removed in every other case.
                    ae = p && tokenizer.GetNodeName(s).Equals("[");
                    if (!ae) {
                        pathBuilder.PopLength();
                    }
                }
            }
        }

        public virtual void EndElement() {
        }

        public void WriteAttribute(int h, string p) {
        }

        public void WriteRaw(string h) {
        }

        public void WriteName(string h) {
        }

        public void Reset() {
        }

        /// <summary>
        /// Opens an output item when the current path is selected and returns true if it did. A
        /// wildcard match replaces pathBuilder with the pattern through PushPath, so deeper values
        /// are keyed under the pattern. An exact match leaves the builder as it is. Pending rows
        /// are emitted first whenever no item is open.
        /// </summary>
        private bool TryStartItem(string h) {
            string p = pathBuilder.ToString();
            string s = hasPathFilter ? FindNestedPath(p) : null;
            TextBuilder y;
            int ae;
            string af;
            int ag;
            bool ak = !hasPathFilter || StringUtil2.IsNullOrEmpty(s);
            if (!ak) {
                ak = PathBuilder.IsExactMatch(output.GetCurrentPath(), s);
                if (!ak) {
                    ak = output.IsOpen();
                    if (!ak) {
                        EmitResults();
                    }
                    // With repeatTracking on, the item gets its concrete path and its matched
                    // pattern as _repeatpath and _wildcardrepeatpath attributes. This is skipped
                    // when the open path already equals the pattern.
                    ak = !repeatTracking || PathBuilder.IsExactMatch(output.GetCurrentPath(), s);
                    if (!ak) {
                        output.Open(s);
                        y = new TextBuilder();
                        // Rebuilds the concrete path from the tokenizer stack and skips "{" and
                        // "[" nodes; for example the nodes "a", "[", "{", "b" give "/a/b".
                        for (ae = 0; ae < tokenizer.GetDepth(); ae++) {
                            af = GetToken(ae, tokenizer.GetNodeName(ae));
                            ak = af.Equals("[") || af.Equals("{");
                            if (!ak) {
                                y.Append("/").Append(af);
                            }
                        }
                        output.SetAttribute(s + "[_repeatpath]", "_repeatpath", y.ToString());
                        output.SetAttribute(s + "[_wildcardrepeatpath]", "_wildcardrepeatpath", s);
                    } else {
                        output.Open(s);
                    }
                    PushPath(p, s);
                    // For a name-mapped pattern, walks up from the parent past bracket nodes to
                    // the nearest real name and stores it as the nameElement attribute.
                    ak = !hasNameMap || !nameMap.ContainsKey((object)s);
                    if (!ak) {
                        ag = tokenizer.GetDepth() - 2;
                        af = tokenizer.GetNodeName(ag);
                        while (af.Equals("[") || af.Equals("{")) {
                            ag--;
                            af = GetToken(ag, null);
                        }
                        output.SetAttribute(s + "[nameElement]", (string)nameMap.Get(s), af);
                    }
                    return true;
                }
            } else {
                // With no nested match, the exact path list decides; here h, the bracket or name,
                // is what the name-map attribute stores.
                ak = !outerPaths.Contains((object)p);
                if (!ak) {
                    ak = output.IsOpen();
                    if (!ak) {
                        EmitResults();
                    }
                    ak = !repeatTracking || PathBuilder.IsExactMatch(output.GetCurrentPath(), p);
                    if (!ak) {
                        output.Open(p);
                        output.SetAttribute(p + "[_repeatpath]", "_repeatpath", p);
                    } else {
                        output.Open(p);
                    }
                    ak = !hasNameMap || !nameMap.ContainsKey((object)p);
                    if (!ak) {
                        output.SetAttribute(p, (string)nameMap.Get(p), h);
                    }
                    return true;
                }
            }
            return false;
        }

        protected internal virtual void EmitValue(string h) {
            EmitPathValue(h, false);
        }

        /// <summary>
        /// Stores currentValue for the current path in one of three ways. An exact pathNameMap
        /// entry becomes an attribute. A name-mapped wildcard under the open item becomes a small
        /// nested item holding the entry name h. Otherwise the value is set on the open item,
        /// unless p is true or allowRepeatPath is false.
        /// </summary>
        protected internal virtual void EmitPathValue(string h, bool p) {
            string s = pathBuilder.ToString();
            bool y;
            // Captures the value for paging only before the first page marker and only at a repeat
            // path.
            bool ae = pageEmitted || !(repeatPaths.GetCount() > 0) || !PathBuilder.ContainsMatch(repeatPaths, s);
            if (!ae) {
                lastValue = currentValue;
            }
            ae = !hasNameFilter || !pathNameMap.ContainsKey((object)s);
            if (!ae) {
                output.SetAttribute(s, (string)pathNameMap.Get(s), currentValue);
            } else {
                // Applies when the open item path ends in a wildcard and nameMap has an entry for
                // that path plus "/" and LikeWildcard.
                ae = !hasNameMap || !PathBuilder.EndsWithWildcard(output.GetCurrentPath(), ignoreCase) || !nameMap.ContainsKey((object)(output.GetCurrentPath() + "/" + LikeWildcard));
                if (!ae) {
                    s = output.GetCurrentPath() + "/" + LikeWildcard;
                    y = false;
                    ae = !hasPathFilter || !nestedPaths.Contains((object)s);
                    if (!ae) {
                        output.Open(s);
                        y = true;
                    }
                    output.SetAttribute(s + "[nameElement]", (string)nameMap.Get(s), h);
                    ae = pathNameMap == null || !pathNameMap.ContainsKey((object)s);
                    if (!ae) {
                        output.SetAttribute(s, (string)pathNameMap.Get(s), currentValue);
                    }
                    ae = !y;
                    if (!ae) {
                        output.CloseItem();
                    }
                } else {
                    // Values reach the item only while one is open; with no open item they are
                    // dropped.
                    ae = !allowRepeatPath || p || !output.IsOpen();
                    if (!ae) {
                        output.SetValue(s, currentValue);
                    }
                }
            }
        }

        /// <summary>
        /// Turns every pending output set into a complete row: values first, then names. The row
        /// goes to itemSink if one is set, otherwise to context.SubmitRow. EnsurePageProvider runs
        /// before each row so the paging marker comes before the first row.
        /// </summary>
        protected internal virtual void EmitResults() {
            bool h = false;
            ResultRow p;
            bool s = output.HasPending();
            while (s) {
                EnsurePageProvider();
                p = context.NewRow();
                p.SetComplete(true);
                p.SetValues(output.TakeValues());
                p.SetNames(output.GetNames());
                h = true;
                s = !(itemSink == null);
                if (!s) {
                    context.SubmitRow();
                } else {
                    itemSink.Handle(context);
                }
                s = output.HasPending();
            }
            // If this call emitted nothing and the root just ended with isOuterValue set, one row
            // is still emitted, flagged with the @isoutervalue attribute.
            s = h || !isEndingRoot || !isOuterValue;
            if (!s) {
                p = context.NewRow();
                output.SetAttribute("/json/@isoutervalue", "@isoutervalue", "true");
                output.Flush();
                p.SetComplete(true);
                p.SetNames(output.GetNames());
                p.SetValues(output.TakeValues());
                s = !(itemSink == null);
                if (!s) {
                    context.SubmitRow();
                } else {
                    itemSink.Handle(context);
                }
            }
        }

        /// <summary>
        /// Returns h unchanged when it has text; an empty or null name is resolved from the
        /// tokenizer at the current depth.
        /// </summary>
        protected internal string ResolveToken(string h) {
            string p;
            bool s = StringUtil2.IsNullOrEmpty(h);
            if (!s) {
                p = h;
            } else {
                p = ResolveKey(tokenizer, tokenizer.GetDepth() - 1, h);
            }
            return p;
        }

        protected internal string GetToken(int h, string p) {
            string s = ResolveKey(tokenizer, h, p);
            return s;
        }

        /// <summary>
        /// Hook called when an item gets no value; it does nothing here.
        /// </summary>
        protected internal virtual void OnEmptyValue() {
        }

        /// <summary>
        /// Marks the page provider from context with pageUrlFormat filled with lastValue, once and
        /// only when lastValue has text and isPaged is true. Once lastValue has text, pageEmitted
        /// is set even when isPaged is false.
        /// </summary>
        protected internal virtual void EnsurePageProvider() {
            IMarker h;
            bool p = pageEmitted || StringUtil2.IsNullOrEmpty(lastValue);
            if (!p) {
                pageEmitted = true;
                p = !isPaged;
                if (!p) {
                    h = (IMarker)context.GetObject("PAGEPROVIDER");
                    h.MarkItem(StringUtil2.Format(pageUrlFormat, lastValue));
                }
            }
        }

        /// <summary>
        /// Returns the first nested pattern that matches h under Like, or null if none does. A path
        /// with no match is not cached and is scanned again on every call.
        /// </summary>
        private string FindNestedPath(string h) {
            string s;
            bool y = !pathCache.ContainsKey((object)h);
            if (!y) {
                s = (string)pathCache.Get(h);
            } else {
                s = null;
                for (int p = 0; p < nestedPaths.GetCount(); p++) {
                    y = !StringUtil2.Like((string)nestedPaths.Get(p), h, true);
                    if (!y) {
                        y = ((string)nestedPaths.Get(p)).EndsWith(LikeWildcard) && !PathBuilder.SameDepth(h, (string)nestedPaths.Get(p), ignoreCase);
                        if (!y) {
                            pathCache.Put(h, nestedPaths.Get(p));
                            s = (string)nestedPaths.Get(p);
                            break;
                        }
                    }
                }
            }
            return s;
        }

        /// <summary>
        /// Saves the concrete path, then switches the builder to the pattern; every call must be
        /// paired with PopPath.
        /// </summary>
        private void PushPath(string h, string p) {
            savedPaths.Add((object)h);
            pathBuilder.Parse(p);
        }

        /// <summary>
        /// Closes the output item even when the stack is empty; the builder is restored only when a
        /// saved path exists.
        /// </summary>
        private void PopPath() {
            output.CloseItem();
            int h = savedPaths.GetCount();
            int p;
            string s;
            bool y = h <= 0;
            if (!y) {
                p = h - 1;
                s = (string)savedPaths[p];
                savedPaths.RemoveAt(p);
                pathBuilder.Parse(s);
            }
        }

        /// <summary>
        /// ICharSink entry points: WriteChars and WriteCharRange feed the parser, FlushChars
        /// restarts the tokenizer, and CloseChars finishes.
        /// </summary>
        public void WriteChars(char[] h) {
            ParseChunk(h, 0, h.Length);
        }

        public void WriteCharRange(char[] h, int p, int s) {
            ParseChunk(h, p, s);
        }

        public void FlushChars() {
            Restart();
        }

        public void CloseChars() {
            Finish();
        }

        /// <summary>
        /// These flag values are the same as those of OutputState.
        /// </summary>
        public static int DefaultFlags = OutputState.DefaultFlags;
        public static int AlternateFlags = OutputState.AlternateFlags;
        public static int ValueFlags = OutputState.ValueFlags;
        public static int NameFlags = OutputState.NameFlags;
        public static int ApiFlags = OutputState.ApiFlags;
    }
}
