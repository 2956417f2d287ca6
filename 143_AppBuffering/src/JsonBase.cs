/*
 * Turns a stream of JSON tokens and values into SchemaRow records whose column names come from
 * JSON paths. The setters put user paths and maps into "/json/..." form through ConvertToXmlPath,
 * and InitializePaths creates the TokenStack that the Process* handlers read by depth. Those
 * handlers keep three parallel paths (elementPath with real indexes, keyPath and indexPath with
 * "[i]") and stacks of saved positions. They switch into repeat, attribute and aggregate modes as
 * configured paths are entered, and send collected text to elementRecord, attributeRecord,
 * pathValues or per-mode value maps. CloseScope moves finished records into completedRecords, and
 * CommitCurrentRecord hands them to FlushRecords. A handler error is stored in lastError and
 * raised by ThrowIfFailed on the next PushElement or CommitCurrentRecord.
 */
using System;
using System.Collections;

namespace App.Buffering {
    internal class JsonBase : XmlWriterBase, IJsonHandler {
        protected internal string encoding="utf-8";
        /// <summary>
        /// Normalized element path (with real indexes) to column name, set by InitializePaths;
        /// ProcessCloseToken checks it against elementPath first, and against keyPath in attribute
        /// mode.
        /// </summary>
        protected internal ScopeMap PathNames;
        /// <summary>
        /// Normalized key path (with "[i]") to column name, set by SetPathMappings; outside repeat
        /// mode, matching values collect in pathValues instead of going straight into a record.
        /// </summary>
        protected internal ScopeMap pathMappings = new ScopeMap();
        /// <summary>
        /// Column name to every value collected outside repeat mode; FlushRecords writes all of
        /// them into each row it emits, so they repeat on every row of one commit.
        /// </summary>
        protected internal MessageMap<string, ItemList<string>> pathValues = new MessageMap<string, ItemList<string>>();
        /// <summary>
        /// Paths whose opening starts repeat mode; InitializePaths sets it to "/json" alone when no
        /// path is given.
        /// </summary>
        protected internal MessageMap<string, string> elementPaths = new MessageMap<string, string>();
        protected internal MessageMap<string, string> wildcardPaths = new MessageMap<string, string>();
        /// <summary>
        /// Receives columns through SetColumn outside attribute mode; attributeRecord receives them
        /// inside it.
        /// </summary>
        protected internal SchemaRow elementRecord;
        protected internal SchemaRow attributeRecord;
        /// <summary>
        /// keyPath at the moment repeat mode began; CloseScope flushes repeatValueMap when keyPath
        /// returns to this value.
        /// </summary>
        protected internal string repeatingPath;
        /// <summary>
        /// Key path at which ProcessOpenToken turns on attribute mode and CloseScope later flushes
        /// attributeValueMap.
        /// </summary>
        protected internal string attributeRootPath;
        protected internal string currentKey;
        /// <summary>
        /// Key path to column name; repeated values for the same column are joined with delimiter
        /// in the map that matches the current mode.
        /// </summary>
        internal ScopeMap attributeNames = new ScopeMap();
        private static int DefaultValueMode=0;
        private static int SingleValueMode=1;
        /// <summary>
        /// Separator put between values gathered in currentValue and in the three value maps, e.g.
        /// "a" and "b" become "a,b".
        /// </summary>
        private string delimiter=",";
        private int valueMode=DefaultValueMode;
        /// <summary>
        /// Key or index path to column name; entering such a path in repeat mode starts
        /// aggregation, and the whole subtree is written to that column as serialized text when it
        /// closes.
        /// </summary>
        private ScopeMap attributeMap = new ScopeMap();
        private XPathBuilder xmlBuilder;
        /// <summary>
        /// Only "json" or "xml", because SetOutputFormat ignores any other value.
        /// </summary>
        private string outputFormat=JsonFormat;//default to json output
        private JsonBuilder jsonBuilder;
        /// <summary>
        /// Passed to each JsonBuilder created when aggregation starts.
        /// </summary>
        private bool emitEmpty=true;
        /// <summary>
        /// When set, unmatched values inside repeat mode (and not aggregating) get a column name
        /// from BuildColumnName.
        /// </summary>
        public bool flattenArrays=true;
        /// <summary>
        /// When set, elements inside arrays add index segments to the paths, and the matching close
        /// branches pop them again.
        /// </summary>
        protected internal bool repeatElements=true;
        /// <summary>
        /// Replaces '/' and '[' when BuildColumnName turns a path into a column name.
        /// </summary>
        private char pathSeparator='_';
        protected internal NodeAccessor context;
        /// <summary>
        /// Unless ValueHelper.tq accepts it, SetColumn prefixes every name without ':' with this
        /// value and ':'.
        /// </summary>
        protected internal string namespacePrefix=null;
        /// <summary>
        /// Each of these three flags turns on an extra branch: stripping leading "[n]" segments in
        /// BuildColumnName, writing "json:repeatElementOrder" on nested array closes, and padding
        /// columns in SetColumn.
        /// </summary>
        private bool skipLeadingIndexes=false;
        private bool markRepeatOrder=false;
        private bool padRepeatedValues=false;
        /// <summary>
        /// Records ready for FlushRecords; CloseScope and CommitCurrentRecord add to it, and
        /// CommitCurrentRecord replaces it after each flush.
        /// </summary>
        protected internal ItemCollection<SchemaRow> completedRecords=new ItemCollection<SchemaRow>();
        /// <summary>
        /// Attribute records held until the next CloseScope at repeatingPath copies elementRecord's
        /// columns into them and completes them.
        /// </summary>
        protected internal ItemCollection<SchemaRow> pendingAttributeRecords=new ItemCollection<SchemaRow>();
        /// <summary>
        /// Text of the value(s) seen since the last column write; SetColumn and ProcessCloseToken
        /// reset it.
        /// </summary>
        protected internal TextBuilder currentValue=new TextBuilder();
        /// <summary>
        /// True after a JSON null or a reset, false once a non-null value arrives, so a column can
        /// receive null rather than empty text.
        /// </summary>
        protected internal bool valueIsEmpty=true;
        /// <summary>
        /// Path of names and real array indexes, e.g. "/json/items[2]/name"; PathNames and
        /// PathNames-based names are looked up against it.
        /// </summary>
        protected internal TextBuilder elementPath=new TextBuilder(1024);
        /// <summary>
        /// Same path with "[i]" in place of indexes, used for pathMappings, attributeNames,
        /// attributeMap, repeatingPath and attributeRootPath.
        /// </summary>
        protected internal TextBuilder keyPath=new TextBuilder(1024);
        protected internal TextBuilder indexPath=new TextBuilder(1024);
        /// <summary>
        /// Saved positions for the three paths, pushed in ProcessOpenToken and popped together by
        /// PopPaths.
        /// </summary>
        protected internal ItemList<int> elementPathStack=new ItemList<int>();
        protected internal ItemList<int> keyPathStack=new ItemList<int>();
        protected internal ItemList<int> indexPathStack=new ItemList<int>();
        protected internal bool repeatMode=false;
        protected internal bool attributeMode=false;
        internal MessageMap<string, TextBuilder> elementValueMap=new MessageMap<string, TextBuilder>();
        internal MessageMap<string, TextBuilder> repeatValueMap=new MessageMap<string, TextBuilder>();
        internal MessageMap<string, TextBuilder> attributeValueMap=new MessageMap<string, TextBuilder>();
        /// <summary>
        /// True from the opening of an attributeMap path until AppendAggregateValue writes its
        /// serialized subtree; while true, values go to the builder rather than to columns.
        /// </summary>
        private bool aggregating=false;
        /// <summary>
        /// Token depth at which aggregation began; AppendAggregateValue builds row paths from this
        /// level down.
        /// </summary>
        private int aggregateDepth=0;
        /// <summary>
        /// Token one level below the last closed bracket, or the last closed member name; lets
        /// close handling tell a member that held a container from one that held a scalar.
        /// </summary>
        private string lastParentToken="";
        private string lastClosedToken="";
        /// <summary>
        /// Index at the depth of the last "]" close, otherwise -1; AppendAggregateValue uses it to
        /// skip a member whose array was just written.
        /// </summary>
        private int lastArrayIndex=-1;
        protected internal int pendingDepth=0;
        /// <summary>
        /// Read by depth through N() for tokens and F() for indexes.
        /// </summary>
        internal TokenStack tokenStack;
        /// <summary>
        /// When null, FlushRecords calls context.Jv() instead of handing the context to the sink.
        /// </summary>
        protected internal IJsonResponseSink resultSink;
        /// <summary>
        /// First error caught in a handler; while set, the handlers return at once and
        /// ThrowIfFailed raises it.
        /// </summary>
        protected internal System.Exception lastError;
        /// <summary>
        /// The two values SetOutputFormat accepts.
        /// </summary>
        public static string XmlFormat = "xml";
        public static string JsonFormat = "json";
        public static string PushEachEntry = "pusheachentry";
        public static string PushAsDelimited = "pushasdelimited";
        /// <summary>
        /// Reused scratch builders so the close and aggregate paths do not allocate a new builder
        /// per value.
        /// </summary>
        internal TextBuilder indexSuffixBuilder=new TextBuilder();
        internal TextBuilder rowPathBuilder=new TextBuilder();

        /// <summary>
        /// A null accessor is rejected with RemotingException; both records come from
        /// accessor.JG(), and SetRecordFlags(true) is applied when C() holds.
        /// </summary>
        public JsonBase(NodeAccessor accessor) {
            if(accessor == null) {
                throw new RemotingException("JsonBase","The context must be specified for JsonBase to create items.");
            }
            context=accessor;
            elementRecord = accessor.JG();
            attributeRecord = accessor.JG();

            if (this.C()){
                SetRecordFlags(true);
            }
        }
        /// <summary>
        /// Passes value on to both current records and to T, so a record created later does not
        /// receive it here.
        /// </summary>
        public void SetRecordFlags(bool value) {
            elementRecord.cA(value);
            attributeRecord.cA(value);
            this.T(value);
        }

        /// <summary>
        /// Convenience form of ProcessPaths with a one-entry path list.
        /// </summary>
        public void ProcessSinglePath(string element, ScopeMap paths, string path, bool flatten) {
            ItemCollection < string > pathList = new ItemCollection < string > ();
            pathList.Add(path);
            ProcessPaths(element, paths, pathList, flatten);
        }
        /// <summary>
        /// Runs a whole pass in order: paths must be set before the element is pushed, and the
        /// commit flushes what the push produced.
        /// </summary>
        public void ProcessPaths(string element, ScopeMap paths, ItemCollection<string> pathList, bool flatten) {
            this.InitializePaths(paths, pathList, flatten);
            PushElement(element);
            CommitCurrentRecord();
        }
        /// <summary>
        /// Sets up paths without pushing or committing, so the caller must call PushElement and
        /// then CommitCurrentRecord; an empty path leaves the list empty and InitializePaths falls
        /// back to "/json".
        /// </summary>
        public void ProcessPathOption(ScopeMap paths, string path, bool flatten) {
            ItemCollection<string> pathList = new ItemCollection<string>();
            if(path.Length > 0) {
                pathList.Add(path);
            }
            this.InitializePaths(paths, pathList, flatten);
        }
        /// <summary>
        /// Replaces the TokenStack on every call, and rebuilds PathNames and elementPaths from the
        /// given arguments.
        /// </summary>
        public void InitializePaths(ScopeMap paths, ItemCollection<string> pathList, bool flatten) {
            this.tokenStack=new TokenStack(this, this);
            this.tokenStack.C(false);
            this.tokenStack.g(false);
            this.flattenArrays = flatten;
            PathNames=this.NormalizeKeys(paths);
            if(pathList.b() == 0) {
                // With no path in the list, only the root "/json" starts repeat mode, so the whole
                // document is read as one repeating scope.
                elementPaths.C("/json", "/json");
            }else {
                MessageMap<string, string> normalized = new MessageMap<string, string>();

                using (NodeEnumerator<string> items = pathList.N()) {
                    while(items.MoveNext()) {
                        string item= items.get_Current();
                        if (item.EndsWith("/*")) {
                            wildcardPaths.C(item, item);
                        } else {
                            string xmlPath=this.ConvertToXmlPath(item);
                            normalized.C(xmlPath, xmlPath);
                        }
                    }
                }
                elementPaths = normalized;
            }
            // Called last, once all path maps used by the handlers are in place.
            tokenStack.d(true);
        }
        public void PushElement(string element) {
            // Checked first so that an error kept from an earlier pass stops any further input.
            ThrowIfFailed();
            this.tokenStack.N(element);
        }
        /// <summary>
        /// Only adds elementRecord when y(elementRecord) holds; it then flushes and swaps in a new
        /// list, so records are emitted once per commit.
        /// </summary>
        public void CommitCurrentRecord() {
            this.ThrowIfFailed();
            if (this.y(elementRecord)) {
                this.completedRecords.Add(elementRecord);
            }
            FlushRecords();
            this.completedRecords=new ItemCollection<SchemaRow>();
        }
        public void SetRepeatElements(bool value) {
            this.repeatElements = value;
        }
        public void SetPathMappings(ScopeMap mappings) {
            pathMappings = NormalizeKeys(mappings);
        }
        /// <summary>
        /// Converts a dotted or slashed path into "/json/..." form. Example: "a.b[i]" gives
        /// "a/b[i]", then "/a/b[i]", then "/json/a/b[i]". An empty input returns "" without the
        /// "/json" prefix.
        /// </summary>
        public string ConvertToXmlPath(string path) {
            if (path.Length <= 0){
                return "";
            }
            TextBuilder result=new TextBuilder();
            TextBuilder index = new TextBuilder();
            bool inIndex = false;
            int pos=0;
            while (pos<path.Length) {
                // Text between '[' and ']' is gathered separately and decided on when ']' is
                // reached.
                if (path[pos] == '[') {
                    inIndex=true;
                    index.d(0);
                } else {
                    if (path[pos] == ']') {
                        inIndex=false;
                        // Brackets stay when ValueHelper.GW accepts the index text or it is "i" in
                        // any case; any other text is kept bare, without brackets.
                        if (ValueHelper.GW(index.ToString()) || index.ToString().ToLower().Equals("i")) {
                            result.ui("[").ui(index.ToString()).ui("]");
                        } else {
                            result.ui(index.ToString());
                        }
                        index.d(0);
                    } else {
                        if (inIndex) {
                            index.ui(path[pos]);
                        } else {
                            // A backslash or dot becomes '/', so "a.b" and "a\b" match "a/b"; two
                            // dots give "//", which the next check does not remove.
                            if (path[pos] == '\\' || path[pos] == '.') {
                                result.ui("/");
                            } else {
                                // A literal '/' right after another '/' is dropped, so "x//y"
                                // becomes "x/y".
                                if (!(pos > 0 && path[pos] == '/' && path[pos - 1] == '/')) {
                                    result.ui(path[pos]);
                                }
                            }
                        }
                    }
                }
                pos++;
            }

            path = result.ToString();
            if (!path.StartsWith("/")){path = "/" + path;}
            string lowerPath = path.ToLower();
            // Adds "/json" unless the path already is "/json" or starts with "/json/" or "/json["
            // (case-insensitive), so user paths may include or leave out the root.
            if (!(lowerPath == "/json" || lowerPath.StartsWith("/json/") || lowerPath.StartsWith("/json["))){path = "/json" + path;}
            if (path.EndsWith("/")) {
                path = StringComparer.b(path, 0, path.Length - 1);
            }
            // Every "[0]" is removed, so a path naming the first element matches the same path
            // with no index.
            path = path.Replace("[0]", "");
            return path;
        }
        /// <summary>
        /// Returns a new map with every key passed through ConvertToXmlPath and the values kept; a
        /// null map gives an empty one.
        /// </summary>
        public ScopeMap NormalizeKeys(ScopeMap map) {
            ScopeMap result=new ScopeMap();
            if (map == null){
                return result;
            }
            KeyEnumerator keys = map.M();
            while (keys.cH()) {
                string key = (string)keys.cm();
                string value = (string)map.W(key);
                result.e(this.ConvertToXmlPath(key), value);
            }

            return result;
        }
        public void SetResultSink(IJsonResponseSink sink) {
            this.resultSink = sink;
        }
        public void SetAttributeMap(ScopeMap map) {
            attributeMap=this.NormalizeKeys(map);
        }
        /// <summary>
        /// The format is lower-cased before the check, so "JSON" is accepted; other values leave
        /// the current format unchanged.
        /// </summary>
        public void SetOutputFormat(string format) {
            format=format.ToLower();
            if(format.Equals(JsonFormat) || format.Equals(XmlFormat)) {
                outputFormat=format.ToLower();
            }
        }
        public void SetEmitEmpty(bool value) {
            emitEmpty=value;
        }
        /// <summary>
        /// A RemotingException is rethrown as it is; any other error is wrapped with text from
        /// ValueHelper.kq. lastError is never cleared here, so every later call throws again.
        /// </summary>
        private void ThrowIfFailed() {
            bool ok=lastError == null;
            if (!ok) {
                if(lastError is RemotingException) {
                    throw (RemotingException)lastError;
                }
                throw new RemotingException("JSON parsing error.", ValueHelper.kq(lastError));
            }
        }
        /// <summary>
        /// Emits one row per completed record. When C() holds and records exist, pathValues and
        /// elementValueMap are first replaced by XmlWriterBase.M and L. Each row gets "*" through
        /// cH, the record through cD, then every collected path value and element value, and is
        /// then handed to the sink or to context.Jv().
        /// </summary>
        private void FlushRecords() {
            int index;
            SchemaRow row;
            bool skip = !(this.C() && this.completedRecords.b() > 0);
            if (!skip) {
                ValueHelper.s((ScopeMap)this.completedRecords.T(0).cP());
                pathValues=XmlWriterBase.M(pathValues);
                elementValueMap=XmlWriterBase.L(elementValueMap);
            }
            // Neither pathValues nor elementValueMap is cleared, so their values go into every row
            // of this flush.
            index=0;
            while (index<this.completedRecords.b()) {
                row=this.context.Jt();
                if (this.C()) {
                    row.cA(true);
                }
                row.cH("*");
                row.cD(this.completedRecords.T(index));

                KeyEnumerator keys = pathValues.h();
                while (keys.cH()) {
                    string key = (string)keys.cm();
                    IEnumerator values=pathValues.C(key).GetEnumerator();
                    // The finally mirrors foreach disposal, since the value enumerator is walked
                    // by hand.
                    try {
                        while(values.MoveNext()){
                            string value= (string)values.Current;
                            row.OG(key, value);
                        }
                    } finally{
                        IDisposable disposable = values as IDisposable;
                        if (disposable!=null) {
                            disposable.Dispose();
                        }
                    }
                }

                keys = elementValueMap.h();
                while (keys.cH()) {
                    string key= (string)keys.cm();
                    row.OG(key, elementValueMap.C(key).ToString());
                }

                if (resultSink == null){
                    context.Jv();
                } else {
                    resultSink.SO(context);
                }
                index++;
            }

        }

        /// <summary>
        /// Builds a column name from the current path. In attribute mode the offset
        /// repeatingPath.Length + 1 skips repeatingPath and its slash. In repeat mode it keeps the
        /// part after the repeating element's own segment. Otherwise it stays "/", which ends up as
        /// "_".
        /// </summary>
        private string BuildColumnName() {
            string name="/";
            if (attributeMode) {
                if (attributeRootPath.Length <= keyPath.U()) {
                    name=StringComparer.k(keyPath, repeatingPath.Length + 1);
                }
            }else {
                if (repeatMode) {
                    string path = elementPath.ToString();
                    int rootEnd = repeatingPath.LastIndexOf('/');
                    int lastSlash=path.LastIndexOf('/');
                    // Only a path that goes below the repeating root and does not end in '/' gets
                    // a name; e.g. repeatingPath "/json/items" with elementPath
                    // "/json/items[2]/name" gives "name".
                    if(lastSlash > rootEnd && ! (lastSlash ==path.Length - 1)) {
                        name=StringComparer.N(path, rootEnd + 1);
                        name=StringComparer.N(name, name.IndexOf('/') + 1);
                        if(skipLeadingIndexes) {
                            // Strips leading "[n]" groups, and the '/' after each, so an index
                            // that opens the name does not show up in the column.
                            while (name.IndexOf('[') == 0) {
                                name=StringComparer.N(name, name.IndexOf(']') + 1);
                                if (name.IndexOf('/')==0) {
                                    name=StringComparer.N(name, 1);
                                }
                            }
                        }
                    }
                }
            }

            // '/' and '[' become pathSeparator, and '.' and ']' are dropped, so "a/b[2]" becomes
            // "a_b_2".
            char[] chars=new char[name.Length];
            int length=0, pos=0;
            while(pos<name.Length) {
                char ch = name[pos];
                if (ch == '/' || (ch == '[')) {
                    chars[length]=pathSeparator;
                    length++;
                }else {
                    if(!(ch == '.' || (ch==']'))) {
                        chars[length]=ch;
                        length++;
                    }
                }
                pos++;
            }

            string column=new string(chars, 0, length);
            return column;
        }
        /// <summary>
        /// An empty value is returned as it is. Only one pair of surrounding double quotes is removed.
        /// </summary>
        public string UnquoteValue(string value) {
            string result;
            // A lone '"' is returned unchanged because at least two characters are needed, and
            // quotes inside the value are kept; e.g. "\"\"" gives the empty string.
            if (value.Length > 1 && value[0] == '\"' && (value[value.Length - 1] == '\"')) {
                result = StringComparer.b(value, 1, value.Length - 1);
            } else {
                result = value;
            }
            return result;
        }
        /// <summary>
        /// Adds one value to currentValue. The literal null leaves nothing and marks the value
        /// empty. Other values pass through ValueHelper.tN and lose their quotes. During JSON
        /// aggregation the raw token text, quotes included, is kept for the builder.
        /// </summary>
        public void ProcessValue(string value) {
            bool cg=lastError == null;
            if (!cg) {
                return;
            }
            try {
                string text="";
                // During XML aggregation values are still unquoted; only JSON aggregation keeps
                // them raw.
                cg=aggregating && !outputFormat.Equals(XmlFormat);
                if (!cg) {
                    string raw=value;
                    cg=raw.Equals("null");
                    if (!cg) {
                        text=UnquoteValue(ValueHelper.tN(raw));
                        valueIsEmpty=false;
                    }else {
                        text=null;
                        valueIsEmpty=true;
                    }
                }else {
                    cg=outputFormat.Equals(JsonFormat);
                    if (cg) {
                        text=value;
                    }
                }

                // The delimiter is added before each value after the first, even when the new
                // value is null.
                cg=currentValue.U() > 0;
                if (cg) {
                    currentValue.ui(this.delimiter);
                }
                cg=text == null;
                if (!cg) {
                    currentValue.ui(text);
                }
            } catch(Exception ex) {
                this.lastError = ex;
            }
        }
        /// <summary>
        /// Extends the three paths for a token being opened and then decides, in this order,
        /// whether repeat mode, attribute mode or aggregation starts. Each push here must be undone
        /// by exactly one PopPaths in ProcessCloseToken.
        /// </summary>
        public void ProcessOpenToken(string token) {
            bool cg = lastError == null;
            if (!cg) {
                return;
            }
            try {
                string wildcard = "";
                int depth = tokenStack.N().b() - 1;
                // Inside an array, the element's index from F() at the parent depth decides which
                // segment is added.
                cg = this.IsInArray(depth);
                if (cg) {
                    int index = tokenStack.F().p(depth - 1);
                    if (repeatElements) {
                        // An array nested directly in an array gets "[index]" on elementPath and
                        // "[i]" on the others, with a '/' first if the grandparent is an array
                        // too.
                        cg = token.Equals("[");
                        if (cg) {
                            elementPathStack.Add(elementPath.U());
                            keyPathStack.Add(keyPath.U());
                            indexPathStack.Add(indexPath.U());
                            if (this.IsInNestedArray(depth)) {
                                elementPath.ui("/");
                                keyPath.ui("/");
                                indexPath.ui("/");
                            }
                            elementPath.ui("[").ui(index).ui("]");
                            keyPath.ui("[i]");
                            indexPath.ui("[i]");
                        }else {
                            if (this.IsInNestedArray(depth)) {
                                elementPathStack.Add(elementPath.U());
                                elementPath.ui("/").ui("[").ui(index).ui("]");
                                keyPathStack.Add(keyPath.U());
                                keyPath.ui("/[i]");
                                indexPathStack.Add(indexPath.U());
                                indexPath.ui("/[i]");
                            }else {
                                // A plain element of a top-level array pushes only when its index
                                // is above 0 and the path is not the repeating root, which is the
                                // same test the "}" close branch uses before popping.
                                if (index > 0 && !(elementPath.ToString().Equals(repeatingPath))) {
                                    elementPathStack.Add(elementPath.U());
                                    // At attributeRootPath no index is added to elementPath,
                                    // although positions are still saved for every path.
                                    cg = elementPath.ToString().Equals(attributeRootPath);
                                    if (!cg) {
                                        elementPath.ui("[").ui(index).ui("]");
                                    }
                                    keyPathStack.Add(keyPath.U());
                                    indexPathStack.Add(indexPath.U());
                                }
                            }
                        }
                    }
                }else {
                    bool isContainer = token.Equals("{") || (token.Equals("["));
                    if (!isContainer) {
                        wildcard=elementPath + "/*";
                        elementPathStack.Add(elementPath.U());
                        elementPath.ui("/").ui(token);
                        keyPathStack.Add(keyPath.U());
                        keyPath.ui("/").ui(token);
                        indexPathStack.Add(indexPath.U());
                        indexPath.ui("/").ui(token);
                    }
                }

                cg=repeatMode;
                if (!cg) {
                    cg = wildcardPaths.ContainsKey(wildcard);
                    if (cg) {
                        currentKey = wildcard;
                        indexPath.d(0);
                        indexPathStack.Clear();
                        indexPathStack.W(elementPathStack);
                        indexPathStack.Add(elementPath.U());
                        indexPath.ui(wildcard);
                        repeatingPath=keyPath.ToString();
                        repeatMode=true;
                    } else {
                        // Otherwise repeat mode starts when either the element path or the key
                        // path is a configured element path.
                        if(elementPaths.ContainsKey(elementPath.ToString()) || elementPaths.ContainsKey(keyPath.ToString())) {
                            repeatMode=true;
                            repeatingPath=keyPath.ToString();
                        }
                    }
                }

                if (keyPath.ToString().Equals(attributeRootPath)) {
                    attributeMode=true;
                }

                // Aggregation can only start in repeat mode, when not already aggregating, and
                // when attributeMap has entries.
                cg = aggregating || !repeatMode || !(attributeMap.Q()>0);
                if (!cg){
                    cg = attributeMap.ContainsKey(keyPath.ToString()) || attributeMap.ContainsKey(indexPath.ToString());
                    if (cg) {
                        aggregating=true;
                        aggregateDepth=depth;
                        cg=outputFormat.Equals(XmlFormat);
                        if (cg) {
                            xmlBuilder = new XPathBuilder();
                            xmlBuilder.SetEmitDeclaration(false);
                            xmlBuilder.SetArrayMode(true);
                        }else {
                            cg=outputFormat.Equals(JsonFormat);
                            if (cg) {
                                jsonBuilder = new JsonBuilder();
                                jsonBuilder.lm(true);
                                jsonBuilder.lH(emitEmpty);
                            }
                        }
                    }
                }

                //placehold repeate by index
                cg=currentValue.U() > 0 && (token.Equals("{") || (token.Equals("[")));
                if (cg) {
                    // Text still pending when a container opens is written before the container's
                    // contents can overwrite it; if elementPath ends in ']', the part from the
                    // last '_' on is dropped, e.g. "tags_2" becomes "tags".
                    string column=this.BuildColumnName();
                    cg=repeatElements && (elementPath.k(elementPath.U() - 1) == ']');
                    if (cg) {
                        column=StringComparer.b(column, 0, column.LastIndexOf('_'));
                    }
                    SetColumn(column, currentValue.ToString());
                }
                valueIsEmpty=true;
            } catch(Exception ex) {
                lastError=ex;
            }
        }
        /// <summary>
        /// Handles "]", "}" and "json" as structural closes and any other token as the end of a
        /// member value. Structural closes pop array segments and may end a scope. Member closes
        /// send currentValue to a column, a collection list or the aggregate builder, and then pop
        /// the member's segment.
        /// </summary>
        public void ProcessCloseToken(string token) {
            int depth;
            bool cg=lastError == null;
            if (!cg) {
                return;
            }
            depth = tokenStack.N().b() - 1;

            cg=token.Equals("]") || (token.Equals("}")) || (token.Equals("json"));
            if (cg) {
                cg = this.IsInArray(depth);
                if (cg) {
                    // A nested array pops its "[" segment here; RemotingException from the
                    // optional order marking is ignored so the pop still happens.
                    cg = repeatElements && this.IsInNestedArray(depth);
                    if (cg) {
                        try {
                            if (markRepeatOrder && token.Equals("}") && lastParentToken.Equals("[")) {
                                string column=BuildColumnName();
                                SetColumn(column, null);//new begin point no element value
                                SetColumn("json:repeatElementOrder", column);
                            }
                        } catch(RemotingException) {
                        }
                        PopPaths();
                    }else {
                        // While aggregating, scopes are not closed, so the serialized subtree is
                        // not split into records.
                        if (!aggregating) {
                            try {
                                if (this.CloseScope(token)) {
                                    valueIsEmpty=true;
                                }
                            } catch(Exception ex) {
                                lastError=ex;
                            }
                        }
                        if (token.Equals("]")) {
                            // In single-value mode an array closing right after a value writes
                            // that gathered value as one column.
                            if (this.valueMode == SingleValueMode && ValueHelper.tq(lastClosedToken)) {
                                try {
                                    SetColumn(BuildColumnName(), currentValue.ToString());
                                } catch(Exception ex) {
                                    lastError=ex;
                                }
                            }
                            if (repeatElements) {
                                PopPaths();
                            }
                        }else {
                            // Pops only when the matching open pushed: repeatElements on, index at
                            // least 1, and not at the repeating root.
                            cg = repeatElements && tokenStack.F().p(depth - 1) >= 1 && !(elementPath.ToString().Equals(repeatingPath));
                            if (cg) {
                                PopPaths();
                            }
                        }
                    }
                }else {
                    // At the root, outside any array, the outer scope is closed.
                    if (depth == 0) {
                        try {
                            if (this.CloseScope(token)) {
                                valueIsEmpty=true;
                            }
                        } catch(Exception ex) {
                            lastError=ex;
                        }
                    }
                }

                // In single-value mode an array whose last close was a value sends the gathered
                // text to the map for the current mode, joined with delimiter if the column
                // already exists.
                cg = this.valueMode == SingleValueMode && (token.Equals("]")) && (lastClosedToken.Length == 0) && attributeNames.ContainsKey(keyPath.ToString());
                if (cg) {
                    string column=(string)this.attributeNames.W(keyPath.ToString());
                    if (attributeMode) {
                        if (attributeValueMap.ContainsKey(column)) {
                            attributeValueMap.C(column).ui(delimiter).ui(currentValue.ToString());
                        }else {
                            attributeValueMap.C(column, new TextBuilder(currentValue.ToString()));
                        }
                    }else if (repeatMode) {
                        if (repeatValueMap.ContainsKey(column)) {
                            repeatValueMap.C(column).ui(delimiter).ui(currentValue.ToString());
                        }else {
                            repeatValueMap.C(column, new TextBuilder(currentValue.ToString()));
                        }
                    }else {
                        if (elementValueMap.ContainsKey(column)) {
                            elementValueMap.C(column).ui(delimiter).ui(currentValue.ToString());
                        }else {
                            elementValueMap.C(column, new TextBuilder(currentValue.ToString()));
                        }
                    }
                }

                // These record what was just closed so the next member close can tell whether it
                // held a container.
                lastParentToken = depth > 0 ? tokenStack.N().p(depth - 1) : "";
                lastClosedToken = token;
                if (token.Equals("]")) {
                    lastArrayIndex=tokenStack.F().p(depth);
                }else {
                    lastArrayIndex = - 1;
                }
            }else {
                // An empty token stands for an array element; its real token is read from the
                // stack, and an empty array is one whose element slot is "[".
                string closing=ValueHelper.tq(token) ? tokenStack.N().p(depth) : token;
                bool emptyArray=ValueHelper.tq(token) && closing.Equals("[");
                string elementText=elementPath.ToString(), keyText=keyPath.ToString();
                try {
                    string column = null;
                    // Lookup order is PathNames by element path, then pathMappings by key path,
                    // then attributeNames, then the fallbacks; a match skips the rest.
                    if (PathNames.ContainsKey(elementText)) {
                        // Skipped when lastParentToken equals this token, which means the member's
                        // value was a container that has already been handled.
                        if (!lastParentToken.Equals(token)) {
                            column=(string)PathNames.W(elementText);
                            // Outside repeat mode the value goes to pathValues and column is
                            // cleared, so no record column is written; in repeat mode column stays
                            // and SetColumn writes it below.
                            if (!repeatMode) {
                                if (!pathValues.ContainsKey(column)) {
                                    pathValues.C(column, new ItemList<string>());
                                } else if (emptyArray && this.valueMode == SingleValueMode) {
                                    pathValues.C(column).Clear();
                                }
                                pathValues.C(column).Add(currentValue.ToString());
                                column=null;
                            }
                        }
                    } else if (pathMappings.ContainsKey(keyText)) {
                        if (!lastParentToken.Equals(token)) {
                            column=(string)pathMappings.W(keyText);
                            if (!repeatMode) {
                                if (!pathValues.ContainsKey(column)) {
                                    pathValues.C(column, new ItemList<string>());
                                } else if (emptyArray && this.valueMode == SingleValueMode) {
                                    pathValues.C(column).Clear();
                                }
                                pathValues.C(column).Add(currentValue.ToString());
                                column=null;
                            }
                        }
                    } else if (attributeNames.ContainsKey(keyText)) {
                        if (!lastParentToken.Equals(token)) {
                            column=(string)this.attributeNames.W(keyText);
                            if (attributeMode) {
                                //dont add array value begins with empty single element array as value.
                                if (!(emptyArray && (this.valueMode == SingleValueMode))) {
                                    if (attributeValueMap.ContainsKey(column)) {
                                        attributeValueMap.C(column).ui(delimiter).ui(currentValue.ToString());
                                    }else {
                                        attributeValueMap.C(column, new TextBuilder(currentValue.ToString()));
                                    }
                                }
                            }else if (repeatMode) {
                                //dont add array value begins with empty single element array as value.
                                if (!(emptyArray && (this.valueMode == SingleValueMode))) {
                                    if (repeatValueMap.ContainsKey(column)) {
                                        repeatValueMap.C(column).ui(delimiter).ui(currentValue.ToString());
                                    }else {
                                        repeatValueMap.C(column, new TextBuilder(currentValue.ToString()));
                                    }
                                }
                            }else {
                                //dont add array value begins with empty single element array as value.
                                if (!(emptyArray && (this.valueMode == SingleValueMode))) {
                                    if (elementValueMap.ContainsKey(column)) {
                                        elementValueMap.C(column).ui(delimiter).ui(currentValue.ToString());
                                    }else {
                                        elementValueMap.C(column, new TextBuilder(currentValue.ToString()));
                                    }
                                }
                            }
                            // Values for attributeNames only go to the maps, so column is cleared
                            // to keep SetColumn from writing them again.
                            column=null;
                        }
                    } else {
                        if (attributeMode && PathNames.ContainsKey(keyText)) {
                            column = (string)PathNames.W(keyText);
                        } else if (flattenArrays && repeatMode && !aggregating) {
                            column = BuildColumnName();
                            //json repeating elements inside arrays need to track their primary index
                            if (!closing.Equals("[")) {
                                int index=tokenStack.F().p(depth - 1);
                                if (index > 0) {
                                    indexSuffixBuilder.d(0);
                                    indexSuffixBuilder.ui("_").ui(index);
                                    column=StringComparer.b(column, 0, column.Length - indexSuffixBuilder.U());
                                }
                            }
                        }
                    }

                    if (!aggregating) {
                        if (!ValueHelper.tq(column)) {
                            // Each write also records the column under "json:repeatElementOrder",
                            // which keeps the order in which columns appeared.
                            if (this.valueMode == SingleValueMode) {
                                //array of empty values => [""]
                                if (!ValueHelper.tq(token)) {
                                    // Array elements (empty token) are not written one by one
                                    // here; they gather in currentValue and the "]" close writes
                                    // them.
                                    if (!(lastParentToken.Equals(token) && valueIsEmpty)) {
                                        SetColumn(column, valueIsEmpty ? null : currentValue.ToString());
                                        SetColumn("json:repeatElementOrder", column);
                                    }
                                }
                            } else if (this.valueMode == DefaultValueMode) {
                                //begin array element not first element of array
                                if (!(lastParentToken.Equals(token) && !closing.Equals(lastClosedToken) && !emptyArray)) {
                                    SetColumn(column, valueIsEmpty ? null : currentValue.ToString());
                                    SetColumn("json:repeatElementOrder", column);
                                }
                            }
                        }
                    } else {
                        AppendAggregateValue(token, emptyArray);
                    }

                    // A named member closes its own scope, which ends repeat or attribute mode if
                    // it was the root of one.
                    if (closing.Equals(token)) {
                        CloseScope(token);
                    }
                } catch (Exception ex) {
                    this.lastError = ex;
                }

                // In single-value mode, outside aggregation, array element values are not reset,
                // so they gather into one delimited value for the "]" close.
                if (!(token.Equals("") && !aggregating && this.valueMode != DefaultValueMode)) {
                    currentValue.d(0);
                    valueIsEmpty=true;
                }

                // An empty array pushed no segment, so nothing is popped and lastParentToken
                // becomes the parent token from the stack.
                if (!emptyArray){
                    PopPaths();
                    if (lastParentToken.Equals(token) && lastClosedToken.Equals("}")) {
                        lastParentToken = "";
                    }else {
                        lastParentToken=closing;
                    }
                }else {
                    lastParentToken = depth > 0 ? tokenStack.N().p(depth - 1) : "";
                }
                lastClosedToken=token;
            }

        }
        /// <summary>
        /// True when the token one level below depth is "["; false at depth 0.
        /// </summary>
        private bool IsInArray(int depth) {
            bool result;
            if (depth<1) {
                return false;
            }
            if (tokenStack.N().p(depth - 1).Equals("[")) {
                result=true;
            }else {
                result=false;
            }

            return result;
        }
        /// <summary>
        /// True when the token two levels below depth is "[", i.e. the parent is inside an array
        /// too; false below depth 2.
        /// </summary>
        private bool IsInNestedArray(int depth) {
            bool result;
            if (depth<2) {
                return false;
            }
            if (tokenStack.N().p(depth - 2).Equals("[")) {
                result=true;
            }else {
                result=false;
            }

            return result;
        }
        /// <summary>
        /// Writes to attributeRecord in attribute mode, otherwise to elementRecord; the name goes
        /// through ValueHelper.tk when C() does not hold, and is namespaced unless it already has
        /// ':'. The pending value is then reset, so each write consumes it.
        /// </summary>
        private void SetColumn(string name, string value) {
            SchemaRow record;
            if (!attributeMode) {
                record=elementRecord;
            }else {
                record=attributeRecord;
            }
            if (!this.C()) {
                name=(ValueHelper.tk(name));
            }
            if (!ValueHelper.tq(namespacePrefix) && !name.Contains(":")) {
                if (padRepeatedValues) {
                    PadColumn(record, namespacePrefix + ":" + name);
                }
                record.OG(namespacePrefix + ":" + name, value);
            }else {
                if (padRepeatedValues) {
                    PadColumn(record, name);
                }
                record.OG(name, value);
            }
            currentValue.d(0);
            valueIsEmpty=true;
        }
        /// <summary>
        /// Adds filler entries so a column lines up with its object's array index. No padding
        /// happens for a column directly under repeatingPath or attributeRootPath. Otherwise, when
        /// the token below the top is "{" inside an array, fillers (null when C() holds, ""
        /// otherwise) go from record.cq's result up to the index; e.g. 1 and index 3 give two
        /// fillers.
        /// </summary>
        private void PadColumn(SchemaRow record, string column) {
            int depth, index;
            if (attributeMode) {
                if (elementPath.ToString().Equals(attributeRootPath + "/" + StringComparer.N(column, column.IndexOf(pathSeparator) + 1))) {
                    return;
                }
            }else {
                if (elementPath.ToString().Equals(repeatingPath + "/" + column)) {
                    return;
                }
            }
            depth=tokenStack.N().b() - 2;
            bool pad=tokenStack.N().p(depth).Equals("{") && (this.IsInArray(depth));
            if (pad) {
                index=tokenStack.F().p(depth - 1);
                int count=0;
                if (this.C()) {
                    count=record.cq(record.cB(column));
                }else {
                    count=record.cq(column);
                }
                int position = count;
                while (position<index) {
                    if (this.C()) {
                        record.OG(column, null);
                    }else {
                        record.OG(column, "");
                    }
                    position++;
                }
            }

        }
        /// <summary>
        /// Ends a scope when keyPath is at repeatingPath or attributeRootPath and returns true;
        /// otherwise it does nothing and returns false. For the repeating root it writes and clears
        /// repeatValueMap, completes records, and swaps elementRecord through base.d. For the
        /// attribute root it writes attributeValueMap and queues attributeRecord.
        /// </summary>
        private bool CloseScope(string token) {
            string path=keyPath.ToString();
            if (path.Equals(repeatingPath)) {
                bool cg = !this.C();
                if (!cg) {
                    repeatValueMap=L(repeatValueMap);
                }
                KeyEnumerator keys = repeatValueMap.h();
                while (keys.cH()) {
                    string key = (string)keys.cm();
                    SetColumn(key, repeatValueMap.C(key).ToString());
                }
                repeatValueMap.Clear();

                // Repeat mode ends only when elementPath ends with the token and ValueHelper.tq
                // does not accept the token, so an array element close keeps it on.
                cg=!(elementPath.ToString().EndsWith(token) && !(ValueHelper.tq(token)));
                if (!cg) {
                    repeatMode=false;
                }

                cg=pendingAttributeRecords.b() > 0;
                if (!cg) {
                    // elementRecord is not completed when it is outside repeat mode and y rejects
                    // it, or when the wildcard in currentKey owns this path.
                    cg = !repeatMode && !y(elementRecord) || !ValueHelper.tq(currentKey) && (repeatingPath + "/*").Equals(currentKey);
                    if (!cg) {
                        completedRecords.Add(elementRecord);
                    }
                }else {
                    // Each pending attribute record gets elementRecord's columns through
                    // ValueHelper.V and is completed in place of elementRecord.
                    using (NodeEnumerator<SchemaRow> records = pendingAttributeRecords.N()) {
                        while(records.MoveNext()) {
                            SchemaRow record= records.get_Current();
                            ValueHelper.V(elementRecord, record, false);
                            completedRecords.Add(record);
                        }
                    }
                    pendingAttributeRecords=new ItemCollection<SchemaRow>();
                }

                elementRecord = base.d(context, elementRecord);
                return true;
            }else {
                if (path.Equals(attributeRootPath)) {
                    bool cg=!this.C();
                    if (!cg) {
                        attributeValueMap=L(attributeValueMap);
                    }
                    KeyEnumerator keys=attributeValueMap.h();
                    while (keys.cH()) {
                        string key= (string)keys.cm();
                        SetColumn(key, attributeValueMap.C(key).ToString());
                    }
                    attributeValueMap.Clear();

                    cg=!(path.EndsWith(token) && !(ValueHelper.tq(token)));
                    if (!cg) {
                        attributeMode=false;
                    }

                    // The attribute record is queued unless attribute mode ended and y rejects the
                    // record; a new attributeRecord then comes from base.d.
                    cg=!attributeMode && !y(attributeRecord);
                    if (!cg) {
                        pendingAttributeRecords.Add(attributeRecord);
                        attributeRecord=base.d(context, attributeRecord);
                    }
                    return true;
                }else {
                    return false;
                }
            }

        }
        /// <summary>
        /// Writes the current value into the aggregate builder under a path made from the tokens
        /// between aggregateDepth and the current depth. When the aggregate root closes, the
        /// serialized text goes to its attributeMap column. A member whose array was just closed
        /// (lastArrayIndex 0 or more) is not written again.
        /// </summary>
        private void AppendAggregateValue(string token, bool emptyArray) {
            int depth = tokenStack.N().b() - 1;
            bool repeated = lastParentToken.Equals(token) && !(lastArrayIndex < 0);
            if (!repeated) {
                rowPathBuilder.d(0);
                int index;
                int level = aggregateDepth;
                // "{" levels add nothing, "[" adds "/Row" unless it is the top level with no array
                // below it, names add "/name" (an empty name adds "/~empty~"), and an index above
                // 0 adds "[n]"; e.g. "items", "[" with index 2, "{", "name" gives
                // "/items/Row[2]/name".
                while (level <= depth) {
                    if (!tokenStack.N().p(level).Equals("{")) {
                        if (tokenStack.N().p(level).Equals("[")) {
                            if (!(level == depth && !(tokenStack.N().p(level - 1).Equals("[")))) {
                                rowPathBuilder.ui("/Row");
                            }
                        }else {
                            rowPathBuilder.ui("/");
                            if (ValueHelper.tq(tokenStack.N().p(level))) {
                                rowPathBuilder.ui("~empty~");
                            }else {
                                rowPathBuilder.ui(tokenStack.N().p(level));
                            }
                        }

                        index=tokenStack.F().p(level);
                        if(index > 0) {
                            rowPathBuilder.ui("[").ui(index).ui("]");
                        }
                    }
                    level++;
                }

                if (outputFormat.Equals(XmlFormat)) {
                    xmlBuilder.AddPath(rowPathBuilder.ToString(), currentValue.ToString());
                }else {
                    if (outputFormat.Equals(JsonFormat)) {
                        if (!emptyArray) {
                            // After an array close the value goes under "[0]"; after an object
                            // close it goes under the plain path. Either way an empty value
                            // becomes null.
                            if (lastClosedToken.Equals("]") && lastParentToken.Equals(token)) {
                                jsonBuilder.Ox(rowPathBuilder.ToString() + "[0]", valueIsEmpty ? null : currentValue.ToString());
                            }else if(lastClosedToken.Equals("}") && lastParentToken.Equals(token)) {
                                //blank array
                                jsonBuilder.Ox(rowPathBuilder.ToString(), valueIsEmpty ? null : currentValue.ToString());
                            }else {
                                jsonBuilder.Ox(rowPathBuilder.ToString(), currentValue.ToString());
                            }
                        }else {
                            // An empty array still gets an element path ending in "]", so the
                            // builder sees an array.
                            if (!rowPathBuilder.ToString().EndsWith("]")) {
                                rowPathBuilder.ui("[0]");
                            }
                            jsonBuilder.Ox(rowPathBuilder.ToString(), currentValue.ToString());
                        }
                    }
                }
            }

            string keyText=keyPath.ToString(), indexText=indexPath.ToString();
            // The aggregate root is reached again: the serialized subtree goes to the column
            // mapped by its key path (preferred) or index path, and aggregation ends.
            if (repeatMode && !emptyArray && (attributeMap.ContainsKey(keyText) || attributeMap.ContainsKey(indexText))) {
                if (outputFormat.Equals(XmlFormat)) {
                    if (attributeMap.ContainsKey(keyText)) {
                        SetColumn((string)attributeMap.W(keyText), xmlBuilder.ToString());
                    }else {
                        SetColumn((string)attributeMap.W(indexText), xmlBuilder.ToString());
                    }
                }else {
                    if (outputFormat.Equals(JsonFormat)) {
                        if (attributeMap.ContainsKey(keyText)) {
                            SetColumn((string)attributeMap.W(keyText), jsonBuilder.ToString());
                        }else {
                            SetColumn((string)attributeMap.W(indexText), jsonBuilder.ToString());
                        }
                    }
                }
                aggregating=false;
            }

        }
        /// <summary>
        /// Resets each of the three paths from the last entry of its own stack and removes that
        /// entry, keeping all three in step. A pop without a matching push in ProcessOpenToken
        /// leaves every later path wrong.
        /// </summary>
        private void PopPaths() {
            int last=elementPathStack.b() - 1;
            elementPath.d(elementPathStack.p(last));
            elementPathStack.N(last);
            last=keyPathStack.b() - 1;
            keyPath.d(keyPathStack.p(last));
            keyPathStack.N(last);
            last=indexPathStack.b() - 1;
            indexPath.d(indexPathStack.p(last));
            indexPathStack.N(last);
        }
        /// <summary>
        /// Indexed and unlinked values are ignored by this handler.
        /// </summary>
        public void OnIndexedValue(int index, string value) {
            //nothing
        }
        public void OnUnlinkedValue(string value) {
            //nothing
        }
    }
}
