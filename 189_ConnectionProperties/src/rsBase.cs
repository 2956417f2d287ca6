/*
 * Declares internal reader, writer, visitor and accessor interfaces and two delegates, then two
 * partial writer classes that turn JSON-style parse events (names, booleans, end tokens such as
 * "]" and "}", and added values) into entries on ajx. ArrayAwareWriter keeps V and, when ali is
 * set, E in step with the entries of ake. When an added value's path is a key of ajr, it records
 * the mapped name through ajx.H, and it numbers repeated items with the counter arrays alk, all
 * and alm. ObjectAwareWriter builds on this by opening scopes on J when names arrive and closing
 * them on "]" or "}" tokens, and by keeping alo, a set of ajr keys not yet reached. The name and
 * end-object handlers catch exceptions into ((NA)this).I and do nothing once it is set.
 */
namespace ConnectionProperties {
    using System;
    using System.Collections;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Callback that takes an ExecutionInfo and returns nothing.
    /// </summary>
    internal delegate void NodeAction (ExecutionInfo info);
    /// <summary>
    /// Boolean test over a ProviderException together with an ExecutionInfo.
    /// </summary>
    internal delegate bool NodePredicate (ProviderException error, ExecutionInfo info);

    /// <summary>
    /// Each Report method takes an int code first, except ReportPair, which is keyed only by name
    /// and value.
    /// </summary>
    internal interface IValueWriter : IBlockWriter { void ReportCode(int code); void ReportMessage(int code, string message); void ReportPair(string name, string value); void ReportDetail(int code, string name, string value); void ReportProgress(int code, long position, long total, int count); void ReportStatus(int code); void ReportData(int code, long offset, int length, byte[] data); }
    /// <summary>
    /// Naming IBlockWriter again is legal in C# and adds no members, because IStringWriter and
    /// IValueWriter already inherit it.
    /// </summary>
    internal interface IExtendedValueWriter : IStringWriter, IValueWriter, IBlockWriter { void WriteBooleanArray(int index, int count, bool[] values); void WriteRecord(int index, string name, string type, long size, string first, string second, string third); }
    internal interface IWriterSink { void WriteHeader(string name, bool flag, long size, string value); void WriteDepth(int depth); void WriteKeyValue(int index, string value); void WriteTriple(int index, string name, string value); void WriteLongRange(int index, long start, long end, int count); void WriteBlock(byte[] data, string name, string type, string value, bool[] flags); void WriteRaw(string text); void WriteStatus(int code); void WriteData(int index, long offset, int length, byte[] data); }
    internal interface IValueReader { void ReadBeginObject(int value); void ReadEndObject(int value); void ReadInt32(int value); void ReadInt16(int value); void ReadInt64(long value); void ReadSingle(float value); void ReadDouble(double value); void ReadByte(int value); void SkipInt32(int value); void SkipByte(int value); void SkipInt64(long value); void SkipSingle(float value); void SkipDouble(double value); void ReadBytes(byte[] value); int ReadString(string value, Encoding encoding); }
    internal interface IPrimitiveReader { bool ReadBoolean(); int ReadInt32Value(); int PeekInt32(); int ReadCount(); int ReadSize(); long ReadInt64Value(); float ReadSingleValue(); double ReadDoubleValue(); int ReadFlags(); int ReadByteValue(); int ReadWidth(); long ReadLongValue(); float ReadFloatValue(); double ReadDecimalValue(); byte[] ReadBytesValue(int length); string ReadStringValueWith(int length, Encoding encoding); }
    internal interface IStringWriter : IValueWriter, IBlockWriter { void WriteQuadString(string first, string second, string third, string fourth); void WritePair(string name, string value); void WriteFullRecord(string catalog, string schema, string table, long size, string first, string second, string third, string fourth, string fifth, bool flag, bool other); void WriteNamedPair(string name, string value); }
    internal interface INodeVisitor2 { void VisitStart(ExecutionInfo info, IItemOwner owner); void VisitEnd(ExecutionInfo info, IItemOwner owner); void VisitValue(ExecutionInfo info, IItemOwner owner, ProviderException error); }
    internal interface IStreamListener { void WriteIndexedString(string name, int index, string value); void WriteFlag(int flag); void WriteNamed(int index, string name); void WriteStringPair2(string name, string value); void WriteNamedCount(int index, string name, int count); void WriteNamedIndex(int index, string name); void WriteBlock(byte[] data, string name, string type, string value, bool[] flags); void WriteMarker(string marker); void WriteCounter(int counter); void WriteData(int index, long offset, int length, byte[] data, bool last); }
    /// <summary>
    /// Mutable struct with public fields: assigning or passing it copies every field, so a change
    /// made to a copy does not reach the stored value.
    /// </summary>
    internal struct SerializedField { public string Name; public string Path; public string Kind; public int Length; public Type ValueType; public string Text; }
    internal interface IDocumentAccessor { IStringList GetLongNode(); IStringList GetFloatNode(); IStringList GetDoubleNode(); int GetIndex(string name); string GetKeyName(string name); string FindPrefix(string name, int index); void SetPair(string name, string value); void SetIndexed(string name, string value, int index); void RemoveKey(string name); IStringList GetBytesNode(); void ClearNodes(); void SetNamedPair(string name, string value); string GetPathValue(string path); void AddEmptyNode(string path); void AddNode(string path, IStringList row); void AddNodeIndexed(string path, IStringList row, IItemSink sink); void AddNodeTriple(string path, IStringList row, IItemSink sink, IStringList parent); void AddNodeQuad(string path, IStringList row, IItemSink sink, IStringList parent, IStringList extra); void RemoveNode(string path); void ReplaceNode(string path, IStringList row); void ReplaceNodeIndexed(string path, IStringList row, IItemSink sink); void ReplaceNodeTriple(string path, IStringList row, IItemSink sink, IStringList parent); void ReplaceNodeQuad(string path, IStringList row, IItemSink sink, IStringList parent, IStringList extra); IStringList[] FindNodes(string path, IStringList row); IStringList[] FindNodesPair(string path, IStringList row, IStringList parent); object GetValue(string path); void AddEmptyNode(ISchemaLoader loader); void AddNode(ISchemaLoader loader, IStringList row); void AddNodeIndexed(ISchemaLoader loader, IStringList row, IItemSink sink); void AddNodeTriple(ISchemaLoader loader, IStringList row, IItemSink sink, IStringList parent); IStringList[] FindNodes(ISchemaLoader loader, IStringList row); IStringList[] FindNodesPair(ISchemaLoader loader, IStringList row, IStringList parent); object GetObject(string path); void SetValue(string path, object value); IStringCollection FindNodeCollection(ISchemaLoader loader, IStringList row); IStringCollection FindNodeCollection(string path, IStringList row); }
    internal interface IPathBuilder { void SetPathSegment(string segment); void AppendPathSegment(string segment); void InsertPathSegment(int index, string segment); void RemovePathSegment(string segment); void ClearPathSegments(string segment); }
    internal interface IJsonEventWriter : IBlockWriter { void WriteNameFlag(string name, bool flag, long size, string value); void WriteIndentLevel(int level); void WriteName2(int index, string name); void WriteStringPair3(int index, string name, string value); void WriteNumberRange2(int index, long start, long end, int count); void WriteEndValue(int index); void WriteBinary2(int index, long offset, int length, byte[] data); }
    internal interface IRangeWriter { void WriteRange(long start, long end); }
    /// <summary>
    /// ICryptoTransform already extends IDisposable, so one Dispose serves both; GetHash and
    /// SetHashInput are the only additions.
    /// </summary>
    internal interface IHashingTransform : ICryptoTransform, IDisposable { byte[] GetHash(); void SetHashInput(byte[] input); }
    /// <summary>
    /// IsEnabled takes the same level and LogEntry as the write methods, so a caller can test it
    /// before building format arguments for WriteLog.
    /// </summary>
    public interface ILogSink2 { int GetLevel(); bool IsEnabled(int level, LogEntry entry); void WriteLog(int level, LogEntry entry, string format, params object[] args); void WriteBytesLog(int level, LogEntry entry, byte[] data, int offset, int count); void WriteException(int level, LogEntry entry, Exception exception); }
    internal interface INameResolver2 { string ResolveName(string name); }
    internal interface IOutputSink { void WriteLine(string line); void Flush(); }
    /// <summary>
    /// Combines metadata queries that return typed arrays (catalogs, schemas, tables, columns,
    /// keys, procedures) with cursor-style calls that take no arguments and return nothing.
    /// </summary>
    internal interface ITokenReader { ITokenReader Clone(); int GetDepth(); bool HasNext(); CatalogInfo[] GetAllTokens(); SchemaInfo[] GetTokensNamed(string catalog); TableInfo[] GetTokensMatching(string catalog, string schema, string table, string[] types); ColumnInfo[] GetTokensPair(string catalog, string schema, string table, string column); PrimaryKeyInfo[] GetTokensTriple(string catalog, string schema, string table); ForeignKeyInfo[] GetTokensIndexed(string catalog, string schema, string table, int mode); ColumnInfo2[] GetTokensQuad(string catalog, string schema, string table); ProcedureInfo[] GetTokensFirst(string catalog, string schema, string procedure); ProcedureParameterInfo[] GetTokensLast(string catalog, string schema, string procedure); ProcedureInfo[] GetTokensAlt(string catalog, string schema, string procedure); ProcedureParameterInfo[] GetTokensAltLast(string catalog, string schema, string procedure); CommandHandle AdvanceToken(CommandRequest request); RewriteResult GetTokenValue(CommandHandle handle); QueryResult GetTokenRange(CommandHandle handle, ParameterCollection parameters, int count); void SkipToken(); void ReadToken(); void PeekToken(); void ResetToken(); void SetFlag(bool value); void MarkToken(); void CommitToken(); void RollbackToken(); void SeekToken(int position); void PushToken(CommandHandle handle); }
    internal interface ICountable { int GetCount(); }
    internal interface IPathWriter { void WriteObject(object value); void WriteUnit(UsB unit); }
    public interface IValueFactory { object CreateValue(string text, int type, int scale); object CreateValueFlagged(string text, int type, int scale, bool flag); string FormatValue(object value); string FormatValueWith(object value, string format); }
    internal interface ISelectionWriter { void SelectItem(TableInfo table); void SelectItems(FilterBuilder filter, ColumnInfo[] columns); void ClearSelection(); void ApplySelection(); void SelectAll(FilterBuilder filter); }
    internal interface INodeFactory2 { ConnectionHandle CreateNode(string name, string value); ConnectionHandle CreateNodeWith(string name, string value, ParameterSet parameters); void AddChildNode(ConnectionHandle handle); void RemoveNodeNamed(string name); void ClearNodes2(); }
    internal interface IFlushable { void Flush2(); }
    internal interface IArrayReader { ArrayList GetArrayList(string name); string GetNamedValue(string name, string defaultValue); string[] GetAllNames(); string GetCurrentName(); }
    internal interface IStructuredWriter { void WriteQuad(string first, string second, string third, string fourth); void WriteIndentCount(int count); void WriteIndexedName(int index, string name); void WriteFlagRange(int index, int count, bool[] flags); void WriteNamePair(string name, string value); void WriteTripleName(int index, string name, string value); void WriteNameValue(string name, string value); void WriteFullRecord2(string catalog, string schema, string table, long size, string first, string second, string third, string fourth, string fifth, bool flag, bool other); void WriteRecordEntry(int index, string name, string type, long size, string first, string second, string third); void WriteKeyPair(string key, string value); void WriteNumberRange3(int index, long start, long end, int count); void WriteBinaryBlock2(byte[] data, string name, string type, string value, bool[] flags); void WriteEndName(string name); void WriteEndIndex(int index); void WriteBinaryEntry(int index, long offset, int length, byte[] data); }
    internal interface IItemLookup { QueryResult FindItem(string name); QueryResult FindItemByName(string name); void RemoveItem(string name); }
    internal interface IIndexWriter { void WriteIndexEntry(string name, int index, string value, bool flag); }
    internal interface IWriterCloser { void CloseWriter(); }
    internal interface ICounter2 { int GetCountValue(); }
    internal interface IRowReader { string[] GetRows(string catalog, string schema, string table); }
    internal interface IFilterState { void SetFilterFlag(bool value); bool IsFilterActive(); bool IsFilterMatched(); string GetFilterValue(string name); ColumnDefinition GetFilterNode(ColumnEntry column); bool MatchFilter(TableSignature signature); }
    internal interface IDocumentSource { string GetSourceName(); ConfigReader.wq GetSourceItem(); ColumnInfo GetSourceRecord(); ElementList<string> GetSourceNames(); void SetSourceName(string name); void SetSourceItem(ConfigReader.wq item); void SetSourceRecord(ColumnInfo record); void SetSourceNames(ElementList<string> names); }
    internal interface IFlagSet { bool HasFlag(int flag); int GetFlagCount(); void SetFlagCount(int count); int GetFlagIndex(); bool IsFlagSet(); bool IsFlagCleared(); bool IsFlagPending(); }
    internal interface IContextReader { bool IsContextEmpty(); object GetContextValue(QueryResult result, int index); string GetContextName(QueryResult result); ColumnInfo GetContextRecord(); }

    internal partial class ArrayAwareWriter : Ny {

        /// <summary>
        /// After the base setup, scans the keys of ajr once. alf is turned on when some key ends
        /// with "]", and s when some key contains '[' after its first character. This method only
        /// ever sets these flags to true.
        /// </summary>
        public override void OnStartDocument(ParameterSet parameters) {
            base.OnStartDocument(parameters);
            IBoxedSource keys;
            string key;
            if (aka) {
                keys = ajr.w();
                while (keys.HasValue()) {
                    key = (string)keys.GetBoxed();
                    // The !alf test skips the string check once the flag is already on; the same
                    // holds for s below.
                    if (!alf && key.EndsWith("]")) {
                        alf = true;
                    }
                    // IndexOf(...) > 0 rather than >= 0, so a key that starts with '[' does not
                    // set s.
                    if (!s && key.IndexOf('[') > 0) {
                        s = true;
                    }
                }
            }
        }

        /// <summary>
        /// Passes the value to both V and E, whether or not ali is set; OnName touches E only when
        /// ali is on.
        /// </summary>
        public override void OnBoolean(bool value) {
            base.OnBoolean(value);
            V.w(value);
            E.w(value);
        }

        public override void OnName(string name) {
            if (((NA)this).I != null) {
                return;
            }
            base.OnName(name);
            name = Q(name);
            if (ali) {
                try {
                    UpdateAlternatePath(name, akg, T);
                }
                catch (Exception ex) {
                    ((NA)this).I = ex;
                    return;
                }
            }
            if (ajx.Q()) {
                try {
                    UpdatePrimaryPath(name, akg, T);
                    // Yx is run only after V has been updated, so WriteScopedValue compares the
                    // new V length against ajx.m().
                    if (alg && T) {
                        Yx();
                    }
                }
                catch (Exception ex) {
                    ((NA)this).I = ex;
                }
            }
        }

        /// <summary>
        /// When the token passes StringUtil2.Ak and V is no longer than ajx.m(), UpdatePrimaryPath
        /// runs with both context flags false. That falls through to its last branch, so V.m() and
        /// V.G(ajz.ToString()) happen before the base handler. Tokens failing Ak instead call
        /// V.k(), and E.k() when ali is set, after the base handler.
        /// </summary>
        public override void OnEndValueObject(string name) {
            string token;
            if (((NA)this).I != null) {
                return;
            }
            token = Q(name);
            try {
                if (StringUtil2.Ak(token) && V.l() <= ajx.m().Length) {
                    UpdatePrimaryPath(token, false, false);
                }
                base.OnEndValueObject(name);
                if (!StringUtil2.Ak(token)) {
                    V.k();
                    if (ali) {
                        E.k();
                    }
                }
            }
            catch (Exception ex) {
                ((NA)this).I = ex;
            }
        }

        /// <summary>
        /// Works in three stages. First, when alf is set and the value passes Ak, it records the V
        /// and E paths extended with the last ake.h entry. Second, when s is set, a V or E path
        /// found in ajr is recorded and the method returns. Third, when U and ajx.Q() hold,
        /// unmapped paths are reported to ajx.r. Unless a stage returns early, the value ends with
        /// base.Yg(value, true).
        /// </summary>
        protected internal override void OnValueAdded(string value) {
            int index;
            string path;
            if (alf && StringUtil2.Ak(value)) {
                // The last ake position (c() - 1) is applied to V only to build the lookup string;
                // V.k() follows straight after reading it.
                index = ake.c() - 1;
                V.a(ake.h(index));
                path = V.ToString();
                V.k();
                if (ajr.ContainsKey(path)) {
                    ajx.H(path, (string)ajr.V(path), ajy);
                }
                if (ali) {
                    E.a(ake.h(index));
                    path = E.ToString();
                    E.k();
                    if (ajr.ContainsKey(path)) {
                        ajx.H(path, (string)ajr.V(path), ajy);
                    }
                }
            }
            // A match here ends the method. base.Yg is called only when V.H() (or E.H()) holds and
            // the path length differs from ajz.l(), so a matched value can be consumed without
            // reaching Yg.
            if (s) {
                path = V.ToString();
                if (ajr.ContainsKey(path)) {
                    ajx.H(path, (string)ajr.V(path), ajy);
                    if (V.H() && path.Length != ajz.l()) {
                        base.Yg(value, true);
                    }
                    return;
                }
                if (ali) {
                    path = E.ToString();
                    if (ajr.ContainsKey(path)) {
                        ajx.H(path, (string)ajr.V(path), ajy);
                        if (E.H() && path.Length != ajz.l()) {
                            base.Yg(value, true);
                        }
                        return;
                    }
                }
            }
            if (U && ajx.Q()) {
                // When base.y is set and A holds ajx.m(), the base OnValueAdded handles the value
                // instead of Yg.
                if (base.y && this.A.Contains(ajx.m())) {
                    base.OnValueAdded(value);
                    return;
                }
                path = V.ToString();
                // With aka set, paths that are keys of ajr are not passed to ajx.r; with aka off,
                // every path reaching here is passed.
                if (!(aka && ajr.ContainsKey(path))) {
                    ajx.r(path, ajy);
                }
            }
            base.Yg(value, true);
        }

        /// <summary>
        /// Drains ajx while ajx.N() holds, turning each entry into a row from
        /// base.k.GetFloatNode(). A row is held back when D is 2, i fails Ak, and b is negative or
        /// the row's column b passes Ak; its list is then kept in values. Every other row marks
        /// skipped and is handed to akf.J, or cleared when akf is null. Only the list of the last
        /// held-back row survives the loop.
        /// </summary>
        protected internal override void OnStartValue() {
            bool skipped = false;
            ColumnTypeMappings values = null;
            IStringList row;
            while (ajx.N()) {
                base.G();
                row = base.k.GetFloatNode();
                row.SetSorted(true);
                row.SetList(ajx.D());
                row.SetTable(ajx.w());
                // b is the column index cached by WriteScopedValue; while b is still negative, no
                // column test is applied.
                if (D == 2 && !StringUtil2.Ak(i) && (b < 0 || StringUtil2.Ak(row.UE(b)))) {
                    values = row.GetList() as ColumnTypeMappings;
                } else {
                    skipped = true;
                    if (akf == null) {
                        base.k.ClearNodes();
                    } else {
                        akf.J(base.k);
                    }
                }
            }
            // The extra row with "@isoutervalue" is written only if no row was skipped and both W
            // and q are set.
            if (!skipped && W && q) {
                row = base.k.GetFloatNode();
                row.SetSorted(true);
                // With a held-back list, "@isoutervalue" gets a fixed position in ajx.w(). The
                // first time, the position is taken from parameters.V() and stored under that key;
                // later calls reuse the stored position.
                if (values != null) {
                    ParameterSet parameters;
                    int position;
                    parameters = ajx.w();
                    if (parameters.ContainsKey("@isoutervalue")) {
                        position = (int)parameters.V("@isoutervalue");
                    }
                    else {
                        position = parameters.V();
                        parameters.V("@isoutervalue", parameters.V());
                    }
                    // Adds nulls while o() is at or below position, then stores "true" at
                    // position. For example, if o() counts entries and is 2 with position 3, two
                    // nulls are added before slot 3 is set.
                    while (values.o() <= position) {
                        values.Add(null);
                    }
                    values.j(position, "true");
                    row.SetList(values);
                }
                else {
                    // Without a held-back list, the flag is written as a fresh ajx entry under
                    // "/json/@isoutervalue". ajx.o() runs before ajx.D() is read into the row.
                    ajx.H("/json/@isoutervalue", "@isoutervalue", "true");
                    ajx.o();
                    row.SetList(ajx.D());
                }
                row.SetTable(ajx.w());
                if (akf == null) {
                    base.k.ClearNodes();
                }
                else {
                    akf.J(base.k);
                }
            }
        }

        /// <summary>
        /// Picks one of three updates for V. If V is longer than ajx.m(): in array or object
        /// context, it steps V from the ake entry two back, otherwise it applies V.m(name). If not
        /// longer, array context with NA.m true on the last ake entry also steps from two back. Any
        /// other case resets V with V.m() and copies ajz into it via V.G.
        /// </summary>
        void UpdatePrimaryPath(string name, bool arrayContext, bool objectContext) {
            if (V.l() > ajx.m().Length) {
                if (arrayContext || objectContext) {
                    int index = ake.c() - 2;
                    // When the entry two positions back is "[", V is given that position's ake.h
                    // value through V.a; otherwise V.N() is called.
                    if (ake.w(index).Equals("[")) {
                        V.a(ake.h(index));
                    }
                    else {
                        V.N();
                    }
                }
                else {
                    V.m(name);
                }
            }
            else if(arrayContext && NA.m(ake, ake.c() - 1)) {
                int index = ake.c() - 2;
                if (ake.w(index).Equals("[")) {
                    V.a(ake.h(index));
                }
                else {
                    V.N();
                }
            }
            else {
                V.m();
                V.G(ajz.ToString());
            }
        }

        /// <summary>
        /// Same stepping as UpdatePrimaryPath but for E, with no length check against ajx.m(). Both
        /// context branches do the same thing, so E steps whenever either flag is set and gets
        /// E.m(name) otherwise.
        /// </summary>
        void UpdateAlternatePath(string name, bool arrayContext, bool objectContext) {
            if (arrayContext && NA.m(ake, ake.c() - 1)) {
                int index = ake.c() - 2;
                if (ake.w(index).Equals("[")) {
                    E.a(ake.h(index));
                }
                else {
                    E.N();
                }
            }
            else if (arrayContext || objectContext) {
                int index = ake.c() - 2;
                if (ake.w(index).Equals("[")) {
                    E.a(ake.h(index));
                }
                else {
                    E.N();
                }
            }
            else {
                E.m(name);
            }
        }

        /// <summary>
        /// Runs WriteScopedValue without the bracket allowance; OnName reaches it after
        /// UpdatePrimaryPath when alg and T are set.
        /// </summary>
        protected internal override void Yx() {
            WriteScopedValue(false);
        }

        /// <summary>
        /// Writes running item counters to ajx. It does nothing unless alg is set and D is nonzero,
        /// and V's length equals ajx.m()'s (or base.y holds with ajx.m() in A). D == 2 uses the two
        /// fixed counters alk[0] and alk[1]. D == 1 gives each ajx.m() its own slot through alm.
        /// Each write uses the ajr mapping for the path when one exists, or the default name
        /// otherwise.
        /// </summary>
        protected internal void WriteScopedValue(bool bracketed) {
            LO scope;
            string text;
            int length;
            string path, mappedName, parent;
            int slot;
            if (!alg || D == 0) {
                return;
            }
            if (V.l() != ajx.m().Length && !(base.y && this.A.Contains(ajx.m()))) {
                return;
            }
            if (D == 2) {
                // The scope is ajz only when V is empty and base.y is set; otherwise V.
                scope = V.l() == 0 && base.y ? ajz : V;
                text = scope.ToString();
                length = text.Length;
                // Scopes shorter than alj are ignored, and one exactly alj long only advances
                // alk[0]. That count is what later i + alh entries carry.
                if (length < alj) {
                    return;
                }
                if (length == alj) {
                    alk[0]++;
                }
                else if (text.Length + (bracketed ? 2 : 0) == ajx.m().Length) {
                    // When i fails Ak, an i + alh entry is written first with the current alk[0];
                    // the alk[1] entry with alh follows either way.
                    if (!StringUtil2.Ak(i)) {
                        scope.m(i + alh);
                        path = scope.ToString();
                        scope.k();
                        if (ajr.ContainsKey(path)) {
                            ajx.H(path, (string)ajr.V(path), StringUtil2.MP(alk[0]));
                        }
                        else {
                            ajx.H(path, i + alh, StringUtil2.MP(alk[0]));
                        }
                    }
                    alk[1]++;
                    scope.m(alh);
                    path = scope.ToString();
                    scope.k();
                    if (ajr.ContainsKey(path)) {
                        mappedName = (string)ajr.V(path);
                        ajx.H(path, mappedName, StringUtil2.MP(alk[1]));
                        // b is set once from ajx.w(), under the mapped name or alh, and later
                        // calls leave it alone; OnStartValue then tests column b of each row.
                        if (b < 0 && ajx.w().ContainsKey(mappedName)) {
                            b = (int)ajx.w().V(mappedName);
                        }
                    }
                    else {
                        ajx.H(path, alh, StringUtil2.MP(alk[1]));
                        if (b < 0 && ajx.w().ContainsKey(alh)) {
                            b = (int)ajx.w().V(alh);
                        }
                    }
                }
                else {
                    // For longer scopes the parent from LO.Yh is used. Entries are written only
                    // when LO.YZ accepts ajx.m() against that parent, with names joined by "/"
                    // after LO.Yc.
                    parent = LO.Yh(text, M);
                    if (LO.YZ(ajx.m(), parent)) {
                        if (!StringUtil2.Ak(i)) {
                            path = ajx.m() + "/" + LO.Yc(i + alh, M);
                            if (ajr.ContainsKey(path)) {
                                ajx.H(path, (string)ajr.V(path), StringUtil2.MP(alk[0]));
                            }
                            else {
                                ajx.H(path, i + alh, StringUtil2.MP(alk[0]));
                            }
                        }
                        alk[1]++;
                        path = parent + "/" + LO.Yc(alh, M);
                        if (ajr.ContainsKey(path)) {
                            mappedName = (string)ajr.V(path);
                            ajx.H(path, mappedName, StringUtil2.MP(alk[1]));
                            if (b < 0 && ajx.w().ContainsKey(mappedName)) {
                                b = (int)ajx.w().V(mappedName);
                            }
                        }
                        else {
                            ajx.H(path, alh, StringUtil2.MP(alk[1]));
                            if (b < 0 && ajx.w().ContainsKey(alh)) {
                                b = (int)ajx.w().V(alh);
                            }
                        }
                    }
                }
            }
            else if(D == 1) {
                // Reuses the slot for a known ajx.m(); a new one takes alm.j(), growing alk and
                // all first when that slot is past the array end. The new slot gets a zero counter
                // and a default name.
                if (alm.ContainsKey(ajx.m())) {
                    slot = alm.t(ajx.m());
                }
                else {
                    slot = alm.j();
                    if (slot >= alk.Length) {
                        GrowCounters();
                    }
                    alm.w(ajx.m(), slot);
                    alk[slot] = 0;
                    all[slot] = LP.w(ajx.m(), y, base.y) + y + alh;
                    // With base.y set, a default name equal to any earlier slot's is rebuilt with
                    // LP.Q(..., true), so two slots do not share a name from the LP.w form.
                    if (base.y) {
                        for (int index = slot - 1; index >= 0; index--) {
                            if (all[slot].Equals(all[index])) {
                                all[slot] = LP.Q(ajx.m(), y, base.y, true) + y + alh;
                                break;
                            }
                        }
                    }
                }
                alk[slot]++;
                // The path is ajx.m() plus "/" + alh in the base.y case; otherwise it is V
                // extended with alh, read and then followed by V.k().
                if (base.y && this.A.Contains(ajx.m())) {
                    path = ajx.m() + "/" + alh;
                }
                else {
                    V.m(alh);
                    path = V.ToString();
                    V.k();
                }
                if (ajr.ContainsKey(path)) {
                    ajx.H(path, (string)ajr.V(path), StringUtil2.MP(alk[slot]));
                }
                else {
                    ajx.H(path, all[slot], StringUtil2.MP(alk[slot]));
                }
            }
        }

        /// <summary>
        /// Doubles alk and all together, since both are indexed by the same slot, and copies the
        /// first alm.j() entries of each. For example, length 4 becomes 8 with 4 entries copied and
        /// the rest left 0 or null.
        /// </summary>
        void GrowCounters() {
            int size = alk.Length * 2;
            int[] counts = new int[size];
            string[] names = new string[size];
            int index = 0;
            while (index < alm.j()) {
                counts[index] = alk[index];
                names[index] = all[index];
                ++index;
            }
            alk = counts;
            all = names;
        }
    }

    internal partial class ObjectAwareWriter : ArrayAwareWriter {

        /// <summary>
        /// When s is set, i and alo are kept as they are after the document ends; otherwise i is
        /// cleared and alo is emptied and dropped.
        /// </summary>
        public override void OnEndDocument(ElementList<string> names) {
            base.OnEndDocument(names);
            if (s) {
                return;
            }
            i = false;
            if (alo != null) {
                alo.Clear();
                alo = null;
            }
        }

        /// <summary>
        /// With aka set, alo starts with every ajr key mapped to "" and i is turned on.
        /// OnValueAdded removes keys as their paths receive values and turns i off once alo is
        /// empty.
        /// </summary>
        public override void OnStartDocument(ParameterSet parameters) {
            base.OnStartDocument(parameters);
            if (aka) {
                IBoxedSource keys;
                alo = new ParameterSet(ajr.V());
                keys = ajr.w();
                while (keys.HasValue()) {
                    alo.V((string)keys.GetBoxed(), "");
                }
                i = true;
            }
            else {
                i = false;
            }
        }

        /// <summary>
        /// alp records the name only while J has an open scope; OnEndValueObject passes it to J.o
        /// and clears it in its finally block.
        /// </summary>
        public override void OnStartValueObject(string name) {
            if (((NA)this).I != null) {
                return;
            }
            base.OnStartValueObject(name);
            try {
                if (!J.V()) {
                    alp = name;
                }
            }
            catch (Exception ex) {
                ((NA)this).I = ex;
            }
        }

        /// <summary>
        /// First case: r is off, w is non-empty, the name is in array or object context, and LO.JO
        /// accepts ajz's path against w. J is then opened on that path and i and v are set; v is
        /// consumed later when OnEndValueObject stores J.i() in akd. Otherwise the method stops if
        /// neither ajx.Q() nor aln holds, or in array context when ajz is as long as ajx.m() and
        /// NA.w is false for the last ake entry.
        /// </summary>
        public override void OnName(string name) {
            if (((NA)this).I != null) {
                return;
            }
            base.OnName(name);
            name = Q(name);
            string path = ajz.ToString();
            if (!r && w.V() > 0 && (akg || T) && LO.JO(w, path)) {
                J.k(path);
                i = true;
                v = true;
            }
            else if (!ajx.Q() && !aln) {
                return;
            }
            else if (akg && ajz.l() == ajx.m().Length && !NA.w(ake, ake.c() - 1)) {
                return;
            }
            // restart is passed to ReopenScope and OpenScope, which then close the current J scope
            // when ajz.r accepts it, before opening a new one.
            bool restart = b && ajz.r(ajx.m());
            try {
                if (akg || T) {
                    string currentPath = ajz.ToString();
                    // With K set, scopes are reopened from g for ajz's path. When E is also set,
                    // the same is done for V, and when m is set too, for V extended with the last
                    // ake.h entry. Both the K and i blocks push a scope index, so both can push
                    // for one name.
                    if (K) {
                        ReopenScope(currentPath, restart);
                        if (E) {
                            ReopenScope(V.ToString(), false);
                            if (m) {
                                V.a(ake.h(ake.c() - 1));
                                ReopenScope(V.ToString(), false);
                                V.k();
                            }
                        }
                        PushScopeIndex();
                    }
                    if (i) {
                        OpenScope(currentPath, restart);
                        PushScopeIndex();
                    }
                }
            }
            catch (Exception ex) {
                ((NA)this).I = ex;
            }
        }

        /// <summary>
        /// Acts only while J has an open scope. "]" runs J.X() and "}" runs J.p(). If J.G() then
        /// holds, the scope's count J.i() goes to akd (for a pending v match) or to ajx.H under the
        /// name from g or ajr, and J.Q() closes the scope.
        /// </summary>
        public override void OnEndValueObject(string name) {
            string token;
            if (((NA)this).I != null) {
                return;
            }
            token = Q(name);
            try {
                try {
                    if (!J.V()) {
                        if (token.Equals("]")) {
                            J.X();
                            if (J.G()) {
                                // The v flag set in OnName is consumed here at most once; later
                                // closings of matching paths go to ajx instead of akd.
                                if (v && LO.JO(w, J.H())) {
                                    akd = J.i();
                                    v = false;
                                }
                                else if (K && g.ContainsKey(J.H())) {
                                    ajx.H(J.H(), (string)g.V(J.H()), J.i());
                                }
                                else {
                                    ajx.H(J.H(), (string)ajr.V(J.H()), J.i());
                                }
                                J.Q();
                                I = false;
                            }
                        }
                        else if (token.Equals("}")) {
                            J.p();
                            if (J.G()) {
                                if (v && LO.JO(w, J.H())) {
                                    akd = J.i();
                                    v = false;
                                }
                                else if (K && g.ContainsKey(J.H())) {
                                    ajx.H(J.H(), (string)g.V(J.H()), J.i());
                                }
                                else {
                                    ajx.H(J.H(), (string)ajr.V(J.H()), J.i());
                                }
                                J.Q();
                            }
                        }
                        else if (StringUtil2.Ak(token) || !(ake.T() == 0 || ake.T() == 1)) {
                            if (!J.G()) {
                                J.o(token, alp);
                                f = true;
                            }
                        }
                    }
                    base.OnEndValueObject(name);
                }
                catch (Exception ex) {
                    ((NA)this).I = ex;
                }
            }
            finally {
                // f and alp are cleared even when an exception was caught, so they only hold
                // during the call to base.OnEndValueObject above.
                alp = null;
                f = false;
            }
        }

        /// <summary>
        /// While f is set from OnEndValueObject and the value passes Ak: with i and alf set, the V
        /// and base.E paths extended by the last ake.h entry are recorded. Otherwise the base
        /// handler runs only when g exists and lacks V's path. Either way the method returns there.
        /// </summary>
        protected internal override void OnValueAdded(string value) {
            int index;
            string path, currentPath, primaryPath, alternatePath;

            if (f && StringUtil2.Ak(value)) {
                if (i && alf) {
                    index = ake.c() - 1;
                    V.a(ake.h(index));
                    path = V.ToString();
                    V.k();
                    if (ajr.ContainsKey(path)) {
                        ajx.H(path, (string)ajr.V(path), ajy);
                    }
                    index = ake.c() - 1;
                    base.E.a(ake.h(index));
                    path = base.E.ToString();
                    base.E.k();
                    if (ajr.ContainsKey(path)) {
                        ajx.H(path, (string)ajr.V(path), ajy);
                    }
                }
                else if (g != null && !g.ContainsKey(V.ToString())) {
                    base.OnValueAdded(value);
                }
                return;
            }
            if(i) {
                // Once alo is null or empty, or D is set, values go straight to the base handler
                // without key tracking.
                if (D || !i || alo == null || alo.V() <= 0) {
                    base.OnValueAdded(value);
                    return;
                }
                // Removes ajz's path, and with base.s set the V and base.E paths, from alo. When
                // alo empties it is dropped and i cleared, so later values skip this block.
                currentPath = ajz.ToString();
                if (alo.ContainsKey(currentPath)) {
                    alo.Remove(currentPath);
                }
                if (base.s) {
                    primaryPath = V.ToString();
                    if (alo.ContainsKey(primaryPath)) {
                        alo.Remove(primaryPath);
                    }
                    alternatePath = base.E.ToString();
                    if (alo.ContainsKey(alternatePath)) {
                        alo.Remove(alternatePath);
                    }
                }
                if (alo.V() == 0) {
                    alo = null;
                    i = false;
                }
            }
            base.OnValueAdded(value);
        }

        /// <summary>
        /// Opens J on the given path when it is an ajr key and J is empty, does not start with it,
        /// or restart is set. Otherwise it tries path + "/" + NA.M under the same restart or
        /// empty-J rule, in object context or when NA.w holds. Each open also sets alo to null,
        /// which stops OnValueAdded's key tracking.
        /// </summary>
        void OpenScope(string path, bool restart) {
            bool outsideScope;
            string primaryPath, alternatePath;
            if (ajr.ContainsKey(path)) {
                outsideScope = J.V() || !J.H().StartsWith(path);
                if (outsideScope || restart) {
                    if (restart && !J.V() && ajz.r(J.H())) {
                        J.Q();
                    }
                    J.k(path);
                    alo = null;
                }
            }
            else if ((restart || J.V()) && (T || NA.w(ake, ake.c() - 1)) && ajr.ContainsKey(path + "/" + NA.M)) {
                path = path + "/" + NA.M;
                // Here the existing scope is closed only when LO.YZ relates the new child path to
                // J.H(); the ajr-key branch above uses ajz.r instead.
                if (restart && !J.V() && LO.YZ(path, J.H())) {
                    J.Q();
                }
                J.k(path);
                alo = null;
            }
            // With base.s set, V and base.E paths that are ajr keys are opened as well, unless J
            // already has a scope that LO.YZ relates to them.
            if (base.s) {
                primaryPath = V.ToString();
                if (ajr.ContainsKey(primaryPath)) {
                    if (J.V() || !LO.YZ(J.H(), primaryPath)) {
                        J.k(primaryPath);
                        alo = null;
                    }
                }
                alternatePath = base.E.ToString();
                if (ajr.ContainsKey(alternatePath)) {
                    if (J.V() || !LO.YZ(J.H(), alternatePath)) {
                        J.k(alternatePath);
                        alo = null;
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the index from V(ake.c() - 2, null) onto J, with J.r in array context and J.u in
        /// object context; nothing happens while J is empty.
        /// </summary>
        void PushScopeIndex() {
            if (J.V()) {
                return;
            }
            if (akg) {
                J.r(V(ake.c() - 2, null));
            }
            else if(T) {
                J.u(V(ake.c() - 2, null));
            }
        }

        /// <summary>
        /// Like OpenScope but checks g instead of ajr and leaves alo untouched. It opens only when
        /// J is empty or LO.YZ rejects the path against J.H(), closing the current scope first
        /// under restart.
        /// </summary>
        void ReopenScope(string path, bool restart) {
            if (g.ContainsKey(path)) {
                if (J.V() || !LO.YZ(J.H(), path)) {
                    if (restart && !J.V() && ajz.r(J.H())) {
                        J.Q();
                    }
                    J.k(path);
                }
            }
        }
    }
}
