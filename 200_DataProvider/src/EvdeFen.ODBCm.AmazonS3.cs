/*
 * Three result handlers turn a stream of JSON parse events into column values in OutputBuffer.
 * LogInfo runs when a name or a container starts, and checks IsArrayValue and IsObjectValue.
 * LogWarning receives closing tokens such as "]" and "}". WriteCurrentValue writes the value.
 * JsonStreamIndexed tracks an element path and an aggregate path, both carrying array indices. It
 * matches them against ExpectedPaths, writes generated id counters and emits records in
 * FlushPending. JsonStreamAggregates extends it and collects whole nested containers into one text
 * value on a JsonWriter stack. JsonStreamFlatten stands apart: it writes nested containers either
 * as text or as indexed flat keys. Each handler stores a caught exception in W, and most handlers
 * return at once once W is set.
 */
namespace DataProvider {
    //
    // 摘要:
    //     Result handling for the JSON Stream class.
    internal class JsonStreamIndexed : JsonStream {
        /// <summary>
        /// Path of the current element including array indices. AppendElementPath keeps it in step
        /// with PathBuilder and OutputBuffer.bR(). WriteIndexedKey appends IdSuffix to it to form
        /// id keys.
        /// </summary>
        protected internal PathBuilder ElementPath;
        protected internal SqlBuilder ElementText;
        /// <summary>
        /// Path maintained only while HasAggregates is true. Unlike ElementPath, it is never reset
        /// to PathBuilder's text; it only grows by segments and indices and is cut back with
        /// RevertToMark.
        /// </summary>
        protected internal PathBuilder AggregatePath;
        protected internal SqlBuilder AggregateText;
        /// <summary>
        /// Set by SetExpectedPaths when an expected path has a '[' after its first character. For
        /// example, "a[1]/c" sets this flag alone, while "a/b[2]" also sets HasUnindexedKeys.
        /// </summary>
        protected internal bool HasIndexedKeys = false;
        /// <summary>
        /// Set when an expected path ends in "]". WriteCurrentValue then tries the current path
        /// plus the last reader index as a key.
        /// </summary>
        protected internal bool HasUnindexedKeys = false;
        /// <summary>
        /// Gates both OnBeforeValue id writing at object starts and the whole of WriteIndexedKey.
        /// </summary>
        protected internal bool WrapsSingleValues = false;
        /// <summary>
        /// Appended as a path segment or name part to form the id column keys and names, for
        /// example the default "_id".
        /// </summary>
        protected internal string IdSuffix = "_id";
        protected internal bool HasAggregates = false;
        private string filterGroupName = "";
        /// <summary>
        /// Compared with the length of the path text in WriteIndexedKey. While it stays -1, no
        /// length equals or falls below it, so the early return and the indices[0] increment there
        /// are not reached.
        /// </summary>
        private int filterPathDepth = -1;
        /// <summary>
        /// When StringUtil.vO does not hold for it, WriteIndexedKey writes an extra column named
        /// curFilterElem + IdSuffix. That column holds indices[0], and FlushPending emits every
        /// record.
        /// </summary>
        private string curFilterElem = null;
        /// <summary>
        /// Selects how WriteIndexedKey numbers rows: 0 writes no ids, 1 keeps one counter per
        /// OutputBuffer.bR() value, and 2 uses the shared counters indices[0] and indices[1].
        /// FlushPending holds back records only when this is 2.
        /// </summary>
        protected internal int ContainerKind = 0;
        /// <summary>
        /// Joins the resolved container name and IdSuffix for column names in kind-1 ids. For
        /// example, a resolved name "items" gives "items:_id".
        /// </summary>
        private string pathSeparator = ":";
        /// <summary>
        /// Counters per slot; in kind 2, slot 0 is the filter counter and slot 1 the row id
        /// counter. indexIds holds the matching column names, and GrowIndices doubles both arrays
        /// together.
        /// </summary>
        private int[] indices = new int[12];
        private string[] indexIds = new string[12];
        /// <summary>
        /// Maps each OutputBuffer.bR() value seen in kind 1 to its slot in indices and indexIds.
        /// </summary>
        private ConnectionProperties<string, int> indexKeys = new ConnectionProperties<string, int>();
        /// <summary>
        /// Column position of the id alias in OutputBuffer.bV(), captured by the first WriteId that
        /// finds it. FlushPending uses it to decide whether a record has an id. It is -1 until
        /// then.
        /// </summary>
        private int paginationFilterElement = -1;
        //
        // 摘要:
        //     Initializes an instances of the result handler
        //
        // 参数:
        //   con:
        //     The connection
        public JsonStreamIndexed(RequestContext con)
            : base(con) {
            // Both builders share NameTable. The text buffers are taken right after construction,
            // so ElementText and AggregateText are whatever GetBuffer returns for each builder.
            ElementPath = new PathBuilder(NameTable);
            ElementText = ElementPath.GetBuffer();
            AggregatePath = new PathBuilder(NameTable);
            AggregateText = AggregatePath.GetBuffer();
        }
        /// <summary>
        /// Runs the base setup first, then scans every expected key once. This sets the two index
        /// flags that WriteCurrentValue consults on each value.
        /// </summary>
        public override void SetExpectedPaths(CookieJar o) {
            base.SetExpectedPaths(o);
            if (HasExpectedPaths) {
                ConnectionStringEnumerator keys = ExpectedPaths.W();
                while (keys.ie()) {
                    string item = (string)keys.ib();
                    // A key ending in "]" needs the index appended at value time. A '[' at
                    // position 0 does not count as indexed.
                    if (item.EndsWith("]")) {
                        HasUnindexedKeys = true;
                    }
                    if (item.IndexOf('[') > 0) {
                        HasIndexedKeys = true;
                    }
                }
            }
        }
        public override void SetNamespaceAware(bool val) {
            base.SetNamespaceAware(val);
            // Keeps the escape mode of both index-bearing paths the same as the base path
            // handling. Otherwise keys built here would not match ExpectedPaths built with the
            // other mode.
            ElementPath.SetEscapeMode(val);
            AggregatePath.SetEscapeMode(val);
        }
        public override void LogInfo(string name) {
            if (W != null) {
                return;
            }
            base.LogInfo(name);
            name = ResolveName(name);
            // The aggregate path is updated before the OutputBuffer.bX() check, so it follows the
            // document even where the element path is not updated.
            if (HasAggregates) {
                try {
                    AppendAggregatePath(name, IsArrayValue, IsObjectValue);
                } catch (System.Exception ex) {
                    // The exception is kept in W instead of thrown, and later events are skipped
                    // by the W check at the top.
                    W = ex;
                    return;
                }
            }
            if (!OutputBuffer.bX()) {
                return;
            }
            try {
                AppendElementPath(name, IsArrayValue, IsObjectValue);
                // For objects, the id is written when the container opens rather than when a value
                // arrives.
                if (WrapsSingleValues && IsObjectValue) {
                    OnBeforeValue();
                }
            } catch (System.Exception ex) {
                W = ex;
            }
        }
        public override void LogWarning(string name) {
            if (W != null) {
                return;
            }
            string resolved = ResolveName(name);
            try {
                // The segment is appended only while ElementPath is no longer than
                // OutputBuffer.bR(). base.LogWarning then runs with the unresolved name between
                // the append and the revert.
                if (StringUtil.vO(resolved) && ElementPath.GetLength() <= OutputBuffer.bR().Length) {
                    AppendElementPath(resolved, false, false);
                }
                base.LogWarning(name);
                // When StringUtil.vO does not hold for the resolved name, the last segment of both
                // paths is cut back. This keeps them aligned with the closing event.
                if (!StringUtil.vO(resolved)) {
                    ElementPath.RevertToMark();
                    if (HasAggregates) {
                        AggregatePath.RevertToMark();
                    }
                }
            } catch (System.Exception ex) {
                W = ex;
            }
        }
        /// <summary>
        /// Works in three stages. First, unindexed keys are checked with the last reader index
        /// appended. Next, indexed element or aggregate keys are checked; a match writes h under
        /// the mapped name and returns early. Last, in the KeepEmpty case the key is written under
        /// its own path. The final WriteValueAt is reached only when no indexed key matched.
        /// </summary>
        protected internal override void WriteCurrentValue(string value) {
            if (HasUnindexedKeys && StringUtil.vO(value)) {
                int last = Reader.E() - 1;
                // Temporarily extends the path with the index at the innermost reader level, reads
                // the key, and reverts. This leaves ElementPath unchanged for later events.
                ElementPath.AppendIndex(Reader.d(last));
                string elementKey = ElementPath.ToString();
                ElementPath.RevertToMark();
                if (ExpectedPaths.ContainsKey(elementKey)) {
                    OutputBuffer.q(elementKey, (string)ExpectedPaths.Y(elementKey), h);
                }
                if (HasAggregates) {
                    AggregatePath.AppendIndex(Reader.d(last));
                    string aggregateKey = AggregatePath.ToString();
                    AggregatePath.RevertToMark();
                    if (ExpectedPaths.ContainsKey(aggregateKey)) {
                        OutputBuffer.q(aggregateKey, (string)ExpectedPaths.Y(aggregateKey), h);
                    }
                }
            }
            if (HasIndexedKeys) {
                string elementKey = ElementPath.ToString();
                if (ExpectedPaths.ContainsKey(elementKey)) {
                    OutputBuffer.q(elementKey, (string)ExpectedPaths.Y(elementKey), h);
                    // The base write also runs when the matched key carries an index and differs
                    // in length from PathBuilder's text, so the plain path also gets the value.
                    if (ElementPath.ContainsIndex() && elementKey.Length != PathBuilder.GetLength()) {
                        base.WriteValueAt(value, true);
                    }
                    return;
                }
                if (HasAggregates) {
                    string aggregateKey = AggregatePath.ToString();
                    if (ExpectedPaths.ContainsKey(aggregateKey)) {
                        OutputBuffer.q(aggregateKey, (string)ExpectedPaths.Y(aggregateKey), h);
                        if (AggregatePath.ContainsIndex() && aggregateKey.Length != PathBuilder.GetLength()) {
                            base.WriteValueAt(value, true);
                        }
                        return;
                    }
                }
            }
            if (KeepEmpty && OutputBuffer.bX()) {
                // Values under a repeat path go straight to the base handler, bypassing the
                // element-path key.
                if (HasRepeatPaths && RepeatPaths.Contains(OutputBuffer.bR())) {
                    base.WriteCurrentValue(value);
                    return;
                }
                string key = ElementPath.ToString();
                // The element path is used as the column only when ExpectedPaths does not already
                // map it. Mapped keys are written elsewhere under their alias.
                if (!(HasExpectedPaths && ExpectedPaths.ContainsKey(key))) {
                    OutputBuffer.x(key, h);
                }
            }
            base.WriteValueAt(value, true);
        }
        /// <summary>
        /// Drains OutputBuffer while bQ() holds. Each pass starts a page, fills a record from bh()
        /// and bV(), and emits it through Sink or Context.Oh(). In kind 2 with no filter element, a
        /// record whose pagination column is empty per StringUtil.vO is not emitted. Its
        /// TypeMappingList is kept instead so that an outer-value record can reuse it.
        /// </summary>
        protected internal override void FlushPending() {
            bool flushed = false;
            TypeMappingList idValues = null;
            while (OutputBuffer.bQ()) {
                StartPage();
                AttributeCollection2 record = Context.OV();
                record.Ne(true);
                record.NR(OutputBuffer.bh());
                record.ND(OutputBuffer.bV());
                // A record is emitted in three cases: the kind is not 2, StringUtil.vO holds for
                // curFilterElem, or a pagination column is known and has a value.
                if (ContainerKind != 2 || StringUtil.vO(curFilterElem) || paginationFilterElement >= 0 && !StringUtil.vO(record.Lf(paginationFilterElement))) {
                    flushed = true;
                    if (Sink == null) {
                        Context.Oh();
                    } else {
                        Sink.bO(Context);
                    }
                } else {
                    // Only the last held-back record's values survive the loop, because each pass
                    // overwrites idValues.
                    idValues = record.Ok() as TypeMappingList;
                }
            }
            // When the document ends and no record was emitted, one record flagged with
            // "@isoutervalue" is still sent, provided outer values are enabled.
            if (!flushed && IsEndingDocument && OuterValueEnabled) {
                AttributeCollection2 record = Context.OV();
                record.Ne(true);
                if (idValues != null) {
                    CookieJar columns = OutputBuffer.bV();
                    int outerIndex;
                    // The existing column position for "@isoutervalue" is reused. Otherwise the
                    // current columns.d() becomes its position and is registered under that name.
                    if (columns.ContainsKey("@isoutervalue")) {
                        outerIndex = (int)columns.Y("@isoutervalue");
                    } else {
                        outerIndex = columns.d();
                        columns.U("@isoutervalue", columns.d());
                    }
                    // Adds null entries until idValues.U() passes outerIndex, so C(outerIndex,
                    // "true") has a slot to set.
                    while (idValues.U() <= outerIndex) {
                        idValues.Add(null);
                    }
                    idValues.C(outerIndex, "true");
                    record.NR(idValues);
                } else {
                    // Without a held-back record, the flag is written into OutputBuffer itself
                    // before a fresh row is taken from bh().
                    OutputBuffer.q("/json/@isoutervalue", "@isoutervalue", "true");
                    OutputBuffer.by();
                    record.NR(OutputBuffer.bh());
                }
                record.ND(OutputBuffer.bV());
                if (Sink == null) {
                    Context.Oh();
                } else {
                    Sink.bO(Context);
                }
            }
        }
        /// <summary>
        /// Three cases. If ElementPath already reaches past OutputBuffer.bR(), a container adds its
        /// parent index or a mark and a name adds a segment. An array whose innermost level passes
        /// JsonStreamBase.r adds the parent index. Anything else resets ElementPath to a copy of
        /// PathBuilder's text, which resynchronises it with the plain path.
        /// </summary>
        private void AppendElementPath(string name, bool isArray, bool isObject) {
            if (ElementPath.GetLength() > OutputBuffer.bR().Length) {
                if (isArray || isObject) {
                    AppendParentIndex(ElementPath);
                } else {
                    ElementPath.AppendSegment(name);
                }
            } else if (isArray && JsonStreamBase.r(Reader, Reader.E() - 1)) {
                AppendParentIndex(ElementPath);
            } else {
                ElementPath.ClearAll();
                ElementPath.AppendRaw(PathBuilder.ToString());
            }
        }
        /// <summary>
        /// Both container branches call AppendParentIndex, so any array or object adds an index or
        /// a mark. Only plain names add a segment, and the path is never resynchronised with
        /// PathBuilder.
        /// </summary>
        private void AppendAggregatePath(string name, bool isArray, bool isObject) {
            if (isArray && JsonStreamBase.r(Reader, Reader.E() - 1)) {
                AppendParentIndex(AggregatePath);
            } else if (isArray || isObject) {
                AppendParentIndex(AggregatePath);
            } else {
                AggregatePath.AppendSegment(name);
            }
        }
        private void AppendParentIndex(PathBuilder path) {
            // Looks one level above the current reader level. A parent whose S value is "["
            // contributes its index d(parent); any other parent only sets a mark.
            int parent = Reader.E() - 2;
            if (Reader.S(parent).Equals("[")) {
                path.AppendIndex(Reader.d(parent));
            } else {
                path.MarkSegment();
            }
        }
        protected internal override void OnBeforeValue() {
            WriteIndexedKey(false);
        }
        /// <summary>
        /// Writes id columns for the current row when WrapsSingleValues holds and ContainerKind is
        /// not 0. OnBeforeValue calls it with nested false; nested true lets a path two characters
        /// shorter than OutputBuffer.bR() still count as the row level.
        /// </summary>
        protected internal void WriteIndexedKey(bool nested) {
            if (!WrapsSingleValues || ContainerKind == 0) {
                return;
            }
            // Proceeds only at the row level, where ElementPath has the same length as
            // OutputBuffer.bR(), or when bR() is a repeat path.
            if (ElementPath.GetLength() != OutputBuffer.bR().Length && (!HasRepeatPaths || !RepeatPaths.Contains(OutputBuffer.bR()))) {
                return;
            }
            if (ContainerKind == 2) {
                // With repeat paths and an empty ElementPath, the plain PathBuilder supplies the
                // text instead.
                PathBuilder path = (ElementPath.GetLength() == 0 && HasRepeatPaths) ? PathBuilder : ElementPath;
                string text = path.ToString();
                int length = text.Length;
                if (length < filterPathDepth) {
                    return;
                }
                if (length == filterPathDepth) {
                    indices[0]++;
                } else if (text.Length + (nested ? 2 : 0) == OutputBuffer.bR().Length) {
                    if (!StringUtil.vO(curFilterElem)) {
                        path.AppendSegment(curFilterElem + IdSuffix);
                        string filterKey = path.ToString();
                        path.RevertToMark();
                        WriteFilterId(filterKey);
                    }
                    // The row counter is incremented before writing. Starting from the array's
                    // zero, the first id written is 1.
                    indices[1]++;
                    path.AppendSegment(IdSuffix);
                    string idKey = path.ToString();
                    path.RevertToMark();
                    WriteId(idKey);
                } else {
                    // When the text is deeper than the row, the ids are written under the parent
                    // wildcard of the text. This happens only if that wildcard matches
                    // OutputBuffer.bR() as a pattern.
                    string parent = PathBuilder.GetParentWildcard(text, NamespaceAware);
                    if (PathBuilder.PatternEquals(OutputBuffer.bR(), parent)) {
                        if (!StringUtil.vO(curFilterElem)) {
                            WriteFilterId(OutputBuffer.bR() + "/" + PathBuilder.EscapePath(curFilterElem + IdSuffix, NamespaceAware));
                        }
                        indices[1]++;
                        WriteId(parent + "/" + PathBuilder.EscapePath(IdSuffix, NamespaceAware));
                    }
                }
            } else if (ContainerKind == 1) {
                int slot;
                // The first time a bR() value is seen, it gets the slot number indexKeys.F(), a
                // zeroed counter and a column name. Later visits look the slot up.
                if (!indexKeys.ContainsKey(OutputBuffer.bR())) {
                    slot = indexKeys.F();
                    if (slot >= indices.Length) {
                        GrowIndices();
                    }
                    indexKeys.I(OutputBuffer.bR(), slot);
                    indices[slot] = 0;
                    // Example: a resolved name "items" gives the id column "items:_id".
                    indexIds[slot] = PathNameResolver.ResolveName(OutputBuffer.bR(), pathSeparator, HasRepeatPaths) + pathSeparator + IdSuffix;
                    if (HasRepeatPaths) {
                        // Under repeat paths, a name that equals an earlier slot's name is rebuilt
                        // once with ResolveNameWithChild. Only the first earlier duplicate is
                        // checked.
                        for (int prior = slot - 1; prior >= 0; prior--) {
                            if (indexIds[slot].Equals(indexIds[prior])) {
                                indexIds[slot] = PathNameResolver.ResolveNameWithChild(OutputBuffer.bR(), pathSeparator, HasRepeatPaths, true) + pathSeparator + IdSuffix;
                                break;
                            }
                        }
                    }
                } else {
                    slot = indexKeys.j(OutputBuffer.bR());
                }
                indices[slot]++;
                string idKey;
                // Repeat paths build the key directly from bR(). Other paths append IdSuffix to
                // ElementPath, read it and revert.
                if (HasRepeatPaths && RepeatPaths.Contains(OutputBuffer.bR())) {
                    idKey = OutputBuffer.bR() + "/" + IdSuffix;
                } else {
                    ElementPath.AppendSegment(IdSuffix);
                    idKey = ElementPath.ToString();
                    ElementPath.RevertToMark();
                }
                // An alias from ExpectedPaths wins over the generated column name. The value is
                // the slot's counter passed through StringUtil.vx.
                if (ExpectedPaths.ContainsKey(idKey)) {
                    OutputBuffer.q(idKey, (string)ExpectedPaths.Y(idKey), StringUtil.vx(indices[slot]));
                } else {
                    OutputBuffer.q(idKey, indexIds[slot], StringUtil.vx(indices[slot]));
                }
            }
        }
        /// <summary>
        /// Writes the filter counter indices[0]. It uses the mapped alias if there is one,
        /// otherwise curFilterElem + IdSuffix.
        /// </summary>
        private void WriteFilterId(string filterKey) {
            if (ExpectedPaths.ContainsKey(filterKey)) {
                OutputBuffer.q(filterKey, (string)ExpectedPaths.Y(filterKey), StringUtil.vx(indices[0]));
            } else {
                OutputBuffer.q(filterKey, curFilterElem + IdSuffix, StringUtil.vx(indices[0]));
            }
        }
        /// <summary>
        /// Writes the row counter indices[1] under the mapped alias or IdSuffix. The first time
        /// that alias is found in OutputBuffer.bV(), its position is kept for FlushPending.
        /// </summary>
        private void WriteId(string idKey) {
            string alias = ExpectedPaths.ContainsKey(idKey) ? (string)ExpectedPaths.Y(idKey) : IdSuffix;
            OutputBuffer.q(idKey, alias, StringUtil.vx(indices[1]));
            if (paginationFilterElement < 0 && OutputBuffer.bV().ContainsKey(alias)) {
                paginationFilterElement = (int)OutputBuffer.bV().Y(alias);
            }
        }
        /// <summary>
        /// Doubles both arrays, for example from 12 to 24 entries, copying the first indexKeys.F()
        /// entries. The caller grows once per new slot, which is enough because slots are added one
        /// at a time.
        /// </summary>
        private void GrowIndices() {
            int size = indices.Length * 2;
            int[] grownIndices = new int[size];
            string[] grownIds = new string[size];
            for (int n = 0; n < indexKeys.F(); n++) {
                grownIndices[n] = indices[n];
                grownIds[n] = indexIds[n];
            }
            indices = grownIndices;
            indexIds = grownIds;
        }
    }
    //
    // 摘要:
    //     JSON Stream result handling that collects nested values as single values
    internal class JsonStreamAggregates : JsonStreamIndexed {
        /// <summary>
        /// Lets LogInfo continue when OutputBuffer.bX() is false.
        /// </summary>
        private bool useInnerBatch = false;
        private bool filterInnerForKey = false;
        /// <summary>
        /// When set, a container at the path held in OutputBuffer.bR() may replace an open group of
        /// the same name; see replaceOpen in LogInfo.
        /// </summary>
        private bool groupByFilter = false;
        /// <summary>
        /// Sends containers through PushTypedKey and typeElemMap, with the optional extra element
        /// and indexed keys.
        /// </summary>
        private bool filterType = false;
        /// <summary>
        /// Set when a container at a Fragments path opens a group. WriteGroupValue then stores that
        /// group's text in LastValue and clears the flag.
        /// </summary>
        private bool typeGroups = false;
        /// <summary>
        /// Expected paths not yet seen holding a plain value. A container that starts a group sets
        /// it to null, and that ends this bookkeeping.
        /// </summary>
        private CookieJar columns = null;
        private JsonWriter typeGroupHandler = new JsonWriter();
        private string currentElementName = null;
        private bool checkColumns = true;
        /// <summary>
        /// Gates PushExpectedKey. It is cleared when columns empties, or by SetPaths when
        /// checkColumns is false.
        /// </summary>
        private bool lastValueHasDatatype = false;
        private bool haveFlushedInnerValue = false;
        private bool flushIndexedValue = false;
        private CookieJar typeElemMap = null;
        /// <summary>
        /// True only inside LogWarning, after a scalar has been added to the open groups. The
        /// finally block clears it again, and WriteCurrentValue reads it to decide how to write.
        /// </summary>
        internal bool IsWritingKey = false;
        //
        // 摘要:
        //     Initializes a new instance of the result handler
        //
        // 参数:
        //   con:
        //     The connection
        public JsonStreamAggregates(RequestContext con)
            : base(con) {
        }
        /// <summary>
        /// When checkColumns is false, each new cursor drops the column bookkeeping and stops
        /// expected-key grouping.
        /// </summary>
        public override void SetPaths(RecordList2<string> nextCursor) {
            base.SetPaths(nextCursor);
            if (!checkColumns) {
                lastValueHasDatatype = false;
                if (columns != null) {
                    columns.Clear();
                    columns = null;
                }
            }
        }
        /// <summary>
        /// Copies every expected key into columns with an empty value. While any remain, containers
        /// at expected paths may start groups.
        /// </summary>
        public override void SetExpectedPaths(CookieJar o) {
            base.SetExpectedPaths(o);
            if (HasExpectedPaths) {
                columns = new CookieJar(ExpectedPaths.d());
                ConnectionStringEnumerator keys = ExpectedPaths.W();
                while (keys.ie()) {
                    columns.U((string)keys.ib(), "");
                }
                lastValueHasDatatype = true;
            } else {
                lastValueHasDatatype = false;
            }
        }
        /// <summary>
        /// Keeps the name only while a group is open. LogWarning's finally block clears it, so it
        /// reaches only the next LogWarning.
        /// </summary>
        public override void LogDebug(string name) {
            if (W != null) {
                return;
            }
            base.LogDebug(name);
            try {
                if (!typeGroupHandler.IsEmpty()) {
                    currentElementName = name;
                }
            } catch (System.Exception ex) {
                W = ex;
            }
        }
        /// <summary>
        /// The base handler updates the element and aggregate paths first. A container at a
        /// Fragments path, seen before Started while Fragments.iD() is positive, opens a group
        /// whose text becomes LastValue. Otherwise, a container may open a group through
        /// typeElemMap or ExpectedPaths, and OpenContainer then tells every open group about it.
        /// </summary>
        public override void LogInfo(string name) {
            if (W != null) {
                return;
            }
            base.LogInfo(name);
            name = ResolveName(name);
            string path = PathBuilder.ToString();
            if (!Started && Fragments.iD() > 0 && (IsArrayValue || IsObjectValue) && PathBuilder.MatchesAny(Fragments, path)) {
                typeGroupHandler.Push(path);
                lastValueHasDatatype = true;
                typeGroups = true;
            } else {
                if (!OutputBuffer.bX() && !useInnerBatch) {
                    return;
                }
                // An array sitting exactly at the bR() level is skipped unless JsonStreamBase.U
                // holds for the innermost reader level.
                if (IsArrayValue && PathBuilder.GetLength() == OutputBuffer.bR().Length && !JsonStreamBase.U(Reader, Reader.E() - 1)) {
                    return;
                }
            }
            // replaceOpen lets a new container at the bR() path replace an open group with that
            // same name instead of nesting inside it.
            bool replaceOpen = groupByFilter && PathBuilder.EqualsBuffer(OutputBuffer.bR());
            try {
                if (IsArrayValue || IsObjectValue) {
                    if (filterType) {
                        PushTypedKey(path, replaceOpen);
                        if (haveFlushedInnerValue) {
                            PushTypedKey(ElementPath.ToString(), false);
                            // Also pushes the element path with the current reader index, then
                            // reverts. The element path itself stays unchanged.
                            if (flushIndexedValue) {
                                ElementPath.AppendIndex(Reader.d(Reader.E() - 1));
                                PushTypedKey(ElementPath.ToString(), false);
                                ElementPath.RevertToMark();
                            }
                        }
                        OpenContainer();
                    }
                    if (lastValueHasDatatype) {
                        PushExpectedKey(path, replaceOpen);
                        OpenContainer();
                    }
                }
            } catch (System.Exception ex) {
                W = ex;
            }
        }
        /// <summary>
        /// Routes closing tokens and values into the open groups. "]" and "}" close containers in
        /// every group, and a group that becomes complete is written and popped. Other values are
        /// added as pairs while the current group is still open. The finally block clears the
        /// per-event name and IsWritingKey, even on error.
        /// </summary>
        public override void LogWarning(string name) {
            if (W != null) {
                return;
            }
            string resolved = ResolveName(name);
            try {
                try {
                    if (!typeGroupHandler.IsEmpty()) {
                        if (resolved.Equals("]")) {
                            typeGroupHandler.EndAllValues();
                            if (typeGroupHandler.IsCurrentComplete()) {
                                WriteGroupValue();
                                // Only array closes clear PendingValue here; object closes leave
                                // it as it is.
                                PendingValue = false;
                            }
                        } else if (resolved.Equals("}")) {
                            typeGroupHandler.EndAllObjects();
                            if (typeGroupHandler.IsCurrentComplete()) {
                                WriteGroupValue();
                            }
                        } else if (StringUtil.vO(resolved) || Reader.r() != 0 && Reader.r() != 1) {
                            if (!typeGroupHandler.IsCurrentComplete()) {
                                typeGroupHandler.AddPairAll(resolved, currentElementName);
                                IsWritingKey = true;
                            }
                        }
                    }
                    base.LogWarning(name);
                } catch (System.Exception ex) {
                    W = ex;
                }
            } finally {
                currentElementName = null;
                IsWritingKey = false;
            }
        }
        /// <summary>
        /// Sends the finished group text to one place: LastValue for a Fragments group, the
        /// typeElemMap alias for typed groups, or the ExpectedPaths alias otherwise. The group is
        /// then popped in every case.
        /// </summary>
        private void WriteGroupValue() {
            string groupName = typeGroupHandler.GetCurrentName();
            if (typeGroups && PathBuilder.MatchesAny(Fragments, groupName)) {
                LastValue = typeGroupHandler.GetCurrentText();
                typeGroups = false;
            } else if (filterType && typeElemMap.ContainsKey(groupName)) {
                OutputBuffer.q(groupName, (string)typeElemMap.Y(groupName), typeGroupHandler.GetCurrentText());
            } else {
                OutputBuffer.q(groupName, (string)ExpectedPaths.Y(groupName), typeGroupHandler.GetCurrentText());
            }
            typeGroupHandler.Pop();
        }
        /// <summary>
        /// While IsWritingKey holds and StringUtil.vO holds for the value, the value is written
        /// only under indexed expected keys, or through base when typeElemMap lacks the element
        /// path. In all other cases nothing is written here, because the group text already holds
        /// it. Otherwise, each plain value removes its paths from columns before the base write
        /// runs.
        /// </summary>
        protected internal override void WriteCurrentValue(string value) {
            if (IsWritingKey && StringUtil.vO(value)) {
                if (lastValueHasDatatype && HasUnindexedKeys) {
                    int last = Reader.E() - 1;
                    ElementPath.AppendIndex(Reader.d(last));
                    string elementKey = ElementPath.ToString();
                    ElementPath.RevertToMark();
                    if (ExpectedPaths.ContainsKey(elementKey)) {
                        OutputBuffer.q(elementKey, (string)ExpectedPaths.Y(elementKey), h);
                    }
                    last = Reader.E() - 1;
                    AggregatePath.AppendIndex(Reader.d(last));
                    string aggregateKey = AggregatePath.ToString();
                    AggregatePath.RevertToMark();
                    if (ExpectedPaths.ContainsKey(aggregateKey)) {
                        OutputBuffer.q(aggregateKey, (string)ExpectedPaths.Y(aggregateKey), h);
                    }
                } else if (typeElemMap != null && !typeElemMap.ContainsKey(ElementPath.ToString())) {
                    base.WriteCurrentValue(value);
                }
            } else {
                // The bookkeeping is skipped when filterInnerForKey is set or columns was dropped.
                if (lastValueHasDatatype && !filterInnerForKey && columns != null && columns.d() > 0) {
                    string path = PathBuilder.ToString();
                    if (columns.ContainsKey(path)) {
                        columns.Remove(path);
                    }
                    if (HasIndexedKeys) {
                        string elementKey = ElementPath.ToString();
                        if (columns.ContainsKey(elementKey)) {
                            columns.Remove(elementKey);
                        }
                        string aggregateKey = AggregatePath.ToString();
                        if (columns.ContainsKey(aggregateKey)) {
                            columns.Remove(aggregateKey);
                        }
                    }
                    // Once columns.d() reaches 0, expected-key grouping stops for the rest of the
                    // cursor.
                    if (columns.d() == 0) {
                        columns = null;
                        lastValueHasDatatype = false;
                    }
                }
                base.WriteCurrentValue(value);
            }
        }
        /// <summary>
        /// Opens a group for an expected container. A path already covered by the open group, whose
        /// name starts with it, opens nothing unless replaceOpen is set. The path + "/" +
        /// JsonStreamBase.ahc form is tried only when no group is open or replaceOpen is set. With
        /// indexed keys, the element and aggregate keys may each push one more nested group. Every
        /// push sets columns to null.
        /// </summary>
        private void PushExpectedKey(string path, bool replaceOpen) {
            if (ExpectedPaths.ContainsKey(path)) {
                bool startsElsewhere = typeGroupHandler.IsEmpty() || !typeGroupHandler.GetCurrentName().StartsWith(path);
                if (startsElsewhere || replaceOpen) {
                    // With replaceOpen, the group whose name equals the buffer is popped first, so
                    // the new one replaces it instead of nesting.
                    if (replaceOpen && !typeGroupHandler.IsEmpty() && PathBuilder.EqualsBuffer(typeGroupHandler.GetCurrentName())) {
                        typeGroupHandler.Pop();
                    }
                    typeGroupHandler.Push(path);
                    columns = null;
                }
            } else if ((replaceOpen || typeGroupHandler.IsEmpty()) && (IsObjectValue || JsonStreamBase.U(Reader, Reader.E() - 1)) && ExpectedPaths.ContainsKey(path + "/" + JsonStreamBase.ahc)) {
                path = path + "/" + JsonStreamBase.ahc;
                if (replaceOpen && !typeGroupHandler.IsEmpty() && PathBuilder.PatternEquals(path, typeGroupHandler.GetCurrentName())) {
                    typeGroupHandler.Pop();
                }
                typeGroupHandler.Push(path);
                columns = null;
            }
            if (HasIndexedKeys) {
                string elementKey = ElementPath.ToString();
                if (ExpectedPaths.ContainsKey(elementKey) && (typeGroupHandler.IsEmpty() || !PathBuilder.PatternEquals(typeGroupHandler.GetCurrentName(), elementKey))) {
                    typeGroupHandler.Push(elementKey);
                    columns = null;
                }
                string aggregateKey = AggregatePath.ToString();
                if (ExpectedPaths.ContainsKey(aggregateKey) && (typeGroupHandler.IsEmpty() || !PathBuilder.PatternEquals(typeGroupHandler.GetCurrentName(), aggregateKey))) {
                    typeGroupHandler.Push(aggregateKey);
                    columns = null;
                }
            }
        }
        /// <summary>
        /// Starts an array value or an object in every open group, named after the parent reader
        /// level. With no open group it does nothing.
        /// </summary>
        private void OpenContainer() {
            if (typeGroupHandler.IsEmpty()) {
                return;
            }
            if (IsArrayValue) {
                typeGroupHandler.BeginValueAll(ResolveNameAt(Reader.E() - 2, null));
            } else if (IsObjectValue) {
                typeGroupHandler.BeginObjectAll(ResolveNameAt(Reader.E() - 2, null));
            }
        }
        /// <summary>
        /// Works like the first branch of PushExpectedKey, but against typeElemMap. A group whose
        /// name pattern-matches the path is not pushed again, and columns is left alone.
        /// </summary>
        private void PushTypedKey(string path, bool replaceOpen) {
            if (typeElemMap.ContainsKey(path)) {
                if (typeGroupHandler.IsEmpty() || !PathBuilder.PatternEquals(typeGroupHandler.GetCurrentName(), path)) {
                    if (replaceOpen && !typeGroupHandler.IsEmpty() && PathBuilder.EqualsBuffer(typeGroupHandler.GetCurrentName())) {
                        typeGroupHandler.Pop();
                    }
                    typeGroupHandler.Push(path);
                }
            }
        }
    }
    //
    // 摘要:
    //     Flattens nested JSON arrays and objects into single values.
    internal class JsonStreamFlatten : JsonStream {
        /// <summary>
        /// Path inside a flattened array, with the indices it carries. It is used to build flat
        /// keys and is cleared once an index passes MaxDepth2.
        /// </summary>
        protected internal PathBuilder FlatPath;
        protected internal SqlBuilder FlatText;
        /// <summary>
        /// 0 means no depth handling, a negative value allows any index, and a positive value
        /// admits only smaller indices. For example, 2 admits indices 0 and 1.
        /// </summary>
        protected internal int MaxDepth2 = 0;
        /// <summary>
        /// When false, nested objects are collected as single text values just like arrays.
        /// </summary>
        protected internal bool AllowSingleValues = true;
        protected internal bool TrackTypes = false;
        /// <summary>
        /// Groups of nested containers being written as text. Flat keys are added only while it
        /// holds fewer than two groups.
        /// </summary>
        protected internal JsonWriter FlatKeyStack = new JsonWriter();
        /// <summary>
        /// Holds the name from LogDebug while a group is open. LogWarning empties it after every
        /// value.
        /// </summary>
        protected internal SqlBuilder ElementNameBuffer = new SqlBuilder();
        protected internal ConnectionProperties<string, string> ValueTypes = new ConnectionProperties<string, string>();
        //
        // 摘要:
        //     Initializes an instance of the JSON Stream result writer class
        //
        // 参数:
        //   con:
        //     The JSON connection instance
        public JsonStreamFlatten(RequestContext con)
            : base(con) {
            FlatPath = new PathBuilder(NameTable);
            FlatText = FlatPath.GetBuffer();
            OutputBuffer.n(true);
        }
        /// <summary>
        /// Returns OutputBuffer's bw() result as it stands.
        /// </summary>
        public override ConnectionProperties<string, string> GetFlattenedPairs() {
            ConnectionProperties<string, string> result = OutputBuffer.bw();
            return result;
        }
        /// <summary>
        /// Element maps are rejected here because this handler writes only flat or text values.
        /// </summary>
        public override void SetExpectedPaths(CookieJar o) {
            throw new DetailedException("JsonStreamFlatten", "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");
        }
        public override void SetNamespaceAware(bool val) {
            base.SetNamespaceAware(val);
            FlatPath.SetEscapeMode(val);
        }
        /// <summary>
        /// Unlike the other handlers, this does not check W first.
        /// </summary>
        public override void LogDebug(string name) {
            base.LogDebug(name);
            try {
                if (!FlatKeyStack.IsEmpty()) {
                    ElementNameBuffer.NM(name);
                }
            } catch (System.Exception ex) {
                W = ex;
            }
        }
        /// <summary>
        /// After the base update, a new container either opens the first group, when it is deeper
        /// than bR(), or extends FlatPath inside an open group. Every open group is then told about
        /// the container. Arrays at the bR() level under repeat paths are ignored.
        /// </summary>
        public override void LogInfo(string name) {
            if (W != null) {
                return;
            }
            base.LogInfo(name);
            name = ResolveName(name);
            if (!OutputBuffer.bX()) {
                return;
            }
            if (HasRepeatPaths && IsArrayValue && PathBuilder.GetLength() == OutputBuffer.bR().Length) {
                return;
            }
            try {
                if (FlatKeyStack.IsEmpty()) {
                    if (IsObjectValue && !AllowSingleValues) {
                        if (PathBuilder.GetLength() > OutputBuffer.bR().Length) {
                            string path = PathBuilder.ToString();
                            FlatKeyStack.Push(path);
                            if (TrackTypes) {
                                ValueTypes.I(path, "object");
                            }
                        }
                    } else if (IsArrayValue && PathBuilder.GetLength() > OutputBuffer.bR().Length) {
                        string path = PathBuilder.ToString();
                        FlatKeyStack.Push(path);
                        if (TrackTypes) {
                            ValueTypes.I(path, "array");
                        }
                        // With a depth setting, the flat path starts from the array's name, or
                        // from the full path when FlatPath is empty.
                        if (HasMaxDepth()) {
                            if (FlatPath.GetLength() > 0) {
                                FlatPath.AppendSegment(ResolveNameAt(Reader.E() - 2, null));
                            } else {
                                FlatPath.AppendRaw(path);
                            }
                        }
                    }
                } else if (FlatPath.GetLength() > 0) {
                    if (IsArrayValue || IsObjectValue) {
                        // Walks up past reader levels where JsonStreamBase.U holds, to find the
                        // level whose index counts for the depth check.
                        int depth = Reader.E() - 2;
                        while (JsonStreamBase.U(Reader, depth)) {
                            depth--;
                        }
                        if (WithinDepth(Reader.d(depth))) {
                            if (Reader.S(depth).Equals("[")) {
                                FlatPath.AppendIndex(Reader.d(depth));
                            } else {
                                FlatPath.MarkSegment();
                            }
                            // An inner object, or an array when a depth is set, opens a second
                            // group only while fewer than two are open.
                            if (FlatKeyStack.GetCount() < 2 && (IsObjectValue && !AllowSingleValues || IsArrayValue && HasMaxDepth())) {
                                string flatKey = FlatPath.ToString();
                                FlatKeyStack.Push(flatKey);
                                if (TrackTypes) {
                                    ValueTypes.I(flatKey, IsObjectValue ? "object" : "array");
                                }
                            }
                        } else {
                            // An index at or past MaxDepth2 clears FlatPath, so deeper values get
                            // no flat key.
                            FlatPath.ClearAll();
                        }
                    } else {
                        FlatPath.AppendSegment(name);
                    }
                }
                if (!FlatKeyStack.IsEmpty()) {
                    if (IsArrayValue) {
                        FlatKeyStack.BeginValueAll(ResolveNameAt(Reader.E() - 2, null));
                    } else if (IsObjectValue) {
                        FlatKeyStack.BeginObjectAll(ResolveNameAt(Reader.E() - 2, null));
                    }
                }
            } catch (System.Exception ex) {
                W = ex;
            }
        }
        /// <summary>
        /// A closing bracket or brace ends the open containers. A group that becomes complete is
        /// written through WriteFlatValue and popped. Values inside a group are added to its text
        /// and, at the first group level, also written under FlatPath. Outside groups, an indexed
        /// value at the bR() level is written with its index. The finally block empties
        /// ElementNameBuffer in every case.
        /// </summary>
        public override void LogWarning(string name) {
            try {
                try {
                    string resolved = ResolveName(name);
                    bool empty = StringUtil.vO(resolved);
                    if (!FlatKeyStack.IsEmpty()) {
                        if (resolved.Equals("]")) {
                            FlatKeyStack.EndAllValues();
                            if (FlatKeyStack.IsCurrentComplete()) {
                                WriteFlatValue(FlatKeyStack.GetCurrentName(), FlatKeyStack.GetCurrentText());
                                FlatKeyStack.Pop();
                                PendingValue = false;
                            }
                        } else if (resolved.Equals("}")) {
                            FlatKeyStack.EndAllObjects();
                            if (FlatKeyStack.IsCurrentComplete()) {
                                WriteFlatValue(FlatKeyStack.GetCurrentName(), FlatKeyStack.GetCurrentText());
                                FlatKeyStack.Pop();
                            }
                        } else if (empty || Reader.r() != 0 && Reader.r() != 1) {
                            if (FlatKeyStack.GetCount() < 2 && FlatPath.GetLength() > 0) {
                                if (empty) {
                                    // Example: with MaxDepth2 at 2, a value at index 1 is written
                                    // under FlatPath plus that index, while index 2 is not
                                    // written.
                                    int index = Reader.d(Reader.E() - 1);
                                    if (WithinDepth(index)) {
                                        FlatPath.AppendIndex(index);
                                        WriteFlatValue(FlatPath.ToString(), h);
                                        FlatPath.RevertToMark();
                                    }
                                } else {
                                    WriteFlatValue(FlatPath.ToString(), h);
                                }
                            }
                            if (!FlatKeyStack.IsCurrentComplete()) {
                                FlatKeyStack.AddPairAll(resolved, ElementNameBuffer.ToString());
                            }
                        }
                    } else if (empty && PathBuilder.GetLength() == OutputBuffer.bR().Length) {
                        int index = Reader.d(Reader.E() - 1);
                        if (WithinDepth(index)) {
                            PathBuilder.AppendIndex(index);
                            WriteFlatValue(PathBuilder.ToString(), h);
                            PathBuilder.RevertToMark();
                        }
                    }
                    // When StringUtil.vO does not hold, the segment added for the name in LogInfo
                    // is removed.
                    if (!empty) {
                        FlatPath.RevertToMark();
                    }
                    base.LogWarning(name);
                } catch (System.Exception ex) {
                    W = ex;
                }
            } finally {
                ElementNameBuffer.W(0);
            }
        }
        /// <summary>
        /// Before Started, a value at a Fragments path becomes LastValue. It is written under its
        /// own path only when no group is open, because values inside groups end up in the group
        /// text.
        /// </summary>
        protected internal override void WriteCurrentValue(string value) {
            string path = PathBuilder.ToString();
            if (!Started && Fragments.iD() > 0 && PathBuilder.MatchesAny(Fragments, path)) {
                LastValue = h;
            }
            if (OutputBuffer.bX() && FlatKeyStack.IsEmpty()) {
                OutputBuffer.x(path, h);
            }
        }
        /// <summary>
        /// Every flat write passes through here, so a subclass can redirect where flattened keys
        /// go.
        /// </summary>
        protected internal virtual void WriteFlatValue(string key, string value) {
            OutputBuffer.x(key, value);
        }
        private bool HasMaxDepth() {
            bool result = MaxDepth2 != 0;
            return result;
        }
        private bool WithinDepth(int depth) {
            bool result = MaxDepth2 < 0 || depth < MaxDepth2;
            return result;
        }
    }
}
