/*
 * Flattens JSON text into rows of attributes held in Group objects, driven by events from a
 * JsonParser it creates with itself as handler. Init runs ParseSetup to turn the caller's paths
 * into "/json/..." form, then Parse to feed the text, then CloneItemGrp to emit every finished row
 * through the context or a callback. During parsing, EnterRow and ExitRow extend and trim three
 * path buffers in step with three length stacks, detect when a configured repeat element starts,
 * and name columns from the path below it. Errors inside the event handlers are stored rather than
 * thrown, and the next public call rethrows them through CheckForExceptions. Values seen outside
 * the repeat element are collected in maps and copied onto every emitted row.
 */
using System;

namespace EvdeFen.Ulib.Json {
	internal class JsonBase : JsonFormat, JsonSerializer {
	    /// <summary>
	    /// Holds the first error raised inside an event handler; once it is set, every handler
	    /// returns at once and CheckForExceptions rethrows it from the next public call.
	    /// </summary>
	    protected internal Exception exception = null;
	    /// <summary>
	    /// Column names keyed by normalized path, built from the caller's attribute map by
	    /// ConvertMapToPath; ExitRow matches them against the concrete path and, in the repeat
	    /// list, against the [i] path.
	    /// </summary>
	    protected internal Map schemaMap = null;
        /// <summary>
        /// Group that receives the attributes of the current repeat element row; jsoncheck stacks
        /// it into resetStack at the end of each element and then replaces it.
        /// </summary>
        protected internal Group itemGrpDef = null;
        /// <summary>
        /// Group used instead of itemGrpDef while inside the repeat list path; finished ones go to
        /// nestedStack and are merged into the element row in jsoncheck.
        /// </summary>
        protected internal Group itemGrp = null;
        /// <summary>
        /// The [i]-form path at which EnterRow detected the repeat element; reaching it again in
        /// jsoncheck closes one row, and FormatEnter measures column names relative to it.
        /// </summary>
        protected internal string repeatPath = null;
        protected internal string orgRepeatPath = null;
        protected internal string enterDelAttr = null;
        protected internal JsonContext jsonContext = null;
        internal JsonParser jsonParser = null;
        protected internal JsonCallback jsonCallback = null;
        private XmlPathWriter xmlWriter;
        private JsonPathWriter jsonWriter;
        /// <summary>
        /// Holds ITEM_CNT_VAL_INIT or ITEM_CNT_VAL_INCR; in INCR mode scalar array values keep
        /// accumulating in sb and are flushed when the array closes.
        /// </summary>
        private int repeatItemCnt = JsonBase.ITEM_CNT_VAL_INIT;

        protected internal Map attrMap = new Map();
        /// <summary>
        /// Values gathered per column outside the repeat element, in arrival order; ResetItemGrp
        /// and OnSetItems append each of them to every row.
        /// </summary>
        protected internal HashMap<string, ValueList<string>> valueMap = new HashMap<string, ValueList<string>>();
        /// <summary>
        /// Normalized paths that mark the repeat element; it holds only "/json" when no value paths
        /// are given.
        /// </summary>
        protected internal HashMap<string, string> pathMap = new HashMap<string, string>();
        protected internal HashMap<string, string> delimitedMap = new HashMap<string, string>();

        /// <summary>
        /// Finished rows waiting for ResetItemGrp to emit them or for OnSetItems to return them.
        /// </summary>
        protected internal ItemList<Group> resetStack = new ItemList<Group>();
        /// <summary>
        /// Groups completed under the repeat list path, merged into the enclosing row when the
        /// repeat element closes.
        /// </summary>
        protected internal ItemList<Group> nestedStack = new ItemList<Group>();

        protected internal String jsonFormatStr = "utf-8";
        /// <summary>
        /// Text of the current value; when several values reach it before a flush, delimiter joins
        /// them.
        /// </summary>
        protected internal TextBuilder sb = new TextBuilder();
        /// <summary>
        /// True after the literal null, or when nothing has been entered since the last flush;
        /// ExitRow then stores a null attribute instead of sb's text.
        /// </summary>
        protected internal bool isNullVal = true;

        /// <summary>
        /// Concrete path with array positions such as "[2]". currDefPath keeps the same steps with
        /// "[i]" so it can be compared with normalized paths. nestPath is rerooted at a delimited
        /// path when one opens the repeat element.
        /// </summary>
        protected internal TextBuilder currPath = new TextBuilder(1024);
        protected internal TextBuilder currDefPath = new TextBuilder(1024);
        protected internal TextBuilder nestPath = new TextBuilder(1024);
        /// <summary>
        /// Each stack holds a buffer length taken before a step was appended. Every EnterRow branch
        /// pushes all three together and RestoreLatestItemSet pops all three, so their depths must
        /// stay equal.
        /// </summary>
        protected internal ValueList<int> currPathStack = new ValueList<int>();
        protected internal ValueList<int> currDefPathStack = new ValueList<int>();
        protected internal ValueList<int> nestPathStack = new ValueList<int>();
        /// <summary>
        /// Set when the current path enters the repeat element through a pathMap or delimitedMap
        /// match; jsoncheck clears it when that element's own key closes.
        /// </summary>
        protected internal bool foundRepeatElementPath = false;
        /// <summary>
        /// Set when currDefPath reaches orgRepeatPath; it redirects attributes to itemGrp and list
        /// values to repeatListValues until jsoncheck clears it.
        /// </summary>
        protected internal bool foundRepeatListPath = false;
        /// <summary>
        /// Taken from the ignoreRepeat argument; when true, unmapped values inside the repeat
        /// element get columns named from their path by FormatEnter.
        /// </summary>
        public bool enumDelimitedRows = true;
        protected internal int nestCount = 0;
        /// <summary>
        /// When true, array elements push an index step onto the paths and ExitRow pops it again;
        /// set by AddDynamicOptions.
        /// </summary>
        protected internal bool addDelimitedRowIfNested = true;
        /// <summary>
        /// When not empty, each attribute key without a colon is stored as jsonPath + ":" + key.
        /// </summary>
        protected internal string jsonPath = null;
        internal Map delimitedPathMap = new Map();
        /// <summary>
        /// Per-column delimited text for columns found through delimitedPathMap, kept apart by
        /// scope: outside any repeat path, inside the repeat element, and inside the repeat list.
        /// </summary>
        internal HashMap<string, TextBuilder> delimitedValues = new HashMap<string, TextBuilder>();
        internal HashMap<string, TextBuilder> repeatElementValues = new HashMap<string, TextBuilder>();
        internal HashMap<string, TextBuilder> repeatListValues = new HashMap<string, TextBuilder>();
        /// <summary>
        /// Joins successive values in sb and in the delimited accumulators.
        /// </summary>
        private string delimiter = ",";
        private string formatStr = JSON;
        private Map aggregateMap = new Map();
        private bool inAggregate = false;
        private int aggregateLevel = 0;
        private bool detectTypes = true;
        /// <summary>
        /// pretok is the token that encloses the last closed item, ltok is the last token passed to
        /// ExitRow, and lastCount is the element count when that token was "]" and -1 otherwise;
        /// together they tell ExitRow whether a key's value was a container already handled.
        /// </summary>
        private string pretok = "";
        private string ltok = "";
        private int lastCount = -1;
        /// <summary>
        /// Replaces '/' and '[' when FormatEnter turns a path into a column name.
        /// </summary>
        private char pathSeparator = '_';
        private bool flattenNestedArrays = false;
        private bool addEmptyRows = false;
        internal TextBuilder indexBuf = new TextBuilder();
        internal TextBuilder buf = new TextBuilder();

	    /// <summary>
	    /// Requires a context, which creates both working groups; a null context throws
	    /// JsonException. Vector mode set on the base is passed down to the groups.
	    /// </summary>
	    public JsonBase(JsonContext context) {
            if (context == null)
                throw new JsonException("JsonBase", "The context must be specified for JsonBase to create items.");
            jsonContext = context;
            itemGrpDef = context.createGroup();
            itemGrp = context.createGroup();
			if (IsVectorItem())
                UseVectorItem(true);
		}
        /// <summary>
        /// Applies vector mode to both working groups and to the base; in this mode setAttribute
        /// does not quote keys.
        /// </summary>
        public void UseVectorItem(bool value) {
            itemGrpDef.UseVectorItem(value);
            itemGrp.UseVectorItem(value);
            base.UseVectorItem(value);
        }
        /// <summary>
        /// Single-value form: the value becomes a one-element path list, so pathMap gets that path
        /// instead of the "/json" default, and repeats are enumerated.
        /// </summary>
        public void Init(string setKey, string setValue) {
            Init(setKey, null, setValue, true);
        }
        public void Init(string setKey, Map setAttrs, string setVal, bool ignoreRepeat) {
            ItemList<string> setValList = new ItemList<string>();
            setValList.Add(setVal);
            Init(setKey, setAttrs, setValList, ignoreRepeat);
        }
        /// <summary>
        /// Full run: setup, parsing of setKey as JSON text, then emission of all finished rows;
        /// Parse and CloneItemGrp each rethrow any error stored during the events.
        /// </summary>
        public void Init(string setKey, Map setAttrs, ItemList<string> setValList, bool ignoreRepeat) {
            this.ParseSetup(setAttrs, setValList, ignoreRepeat);
			Parse(setKey);
            CloneItemGrp();
        }
        /// <summary>
        /// Creates a new parser wired to this object, with mapping and whitespace mode off, then
        /// normalizes all paths; events are enabled only as the last step.
        /// </summary>
        public void ParseSetup(Map setAttrs, ItemList<string> setValList, bool ignoreRepeat) {
            jsonParser = new JsonParser(this, this);
            jsonParser.EnableMapping(false);
            jsonParser.SetWhiteSpaceMode(false);
            enumDelimitedRows = ignoreRepeat;
            schemaMap = ConvertMapToPath(setAttrs);
            // An empty list makes the document root the repeat element.
            if (setValList.size() == 0) {
                pathMap.Add("/json", "/json");
            }
            else {
                HashMap<string, string> newPathMap = new HashMap<string, string>();
                foreach (string tmpKey in setValList) {
                    if (tmpKey.EndsWith("/*")) {
                        delimitedMap.Add(tmpKey, tmpKey);
                    }
                    else {
                        String schKey = ConvToPath(tmpKey);
                        newPathMap.Add(schKey, schKey);
                    }
                }
                pathMap = newPathMap;
            }
            jsonParser.EnableEvents(true);
        }
        public void Parse(string setKey) {
            // An error stored by an earlier run is thrown before any new parsing starts.
            CheckForExceptions();
            jsonParser.Parse(setKey);
        }
        public void CloneItemGrp() {
            // A last row still open in itemGrpDef is stacked if it has values. Every stacked row
            // is then emitted, and the stack is replaced so the next run starts empty.
            CheckForExceptions();
            if (HasValues(itemGrpDef))
                resetStack.Add(itemGrpDef);
            ResetItemGrp();
            resetStack = new ItemList<Group>();
        }
        public void AddDynamicOptions(bool setAddDynamicOptions) {
            // Turns index tracking for nested arrays on or off; see addDelimitedRowIfNested.
            addDelimitedRowIfNested = setAddDynamicOptions;
        }
        public string ConvToPath(string setDelPath) {
            // Normalizes a dotted, backslashed or slashed path to "/json/..." form. Example:
            // "data.items[0].name" gives "data/items[0]/name", then "/json/data/items[0]/name",
            // and the last step removes "[0]" to give "/json/data/items/name". Bracket content
            // other than a number or "i" is kept without its brackets, so "a[x]" gives "/json/ax".
            // Empty input returns "" rather than "/json".
            if (setDelPath.Length <= 0) {
                return "";
            }
            // Converts EnumJson format to JSON format
            TextBuilder setJson = new TextBuilder();
            TextBuilder bracketArr = new TextBuilder();
            bool insertRowElementStr = false;
            for (int i = 0; i < setDelPath.Length; i++) {
                if (setDelPath[i] == '[') {
                    insertRowElementStr = true;
                    bracketArr.SetLength(0);
                }
                else if (setDelPath[i] == ']') {
                    insertRowElementStr = false;
                    if (JSONUtils.IsNumeric(bracketArr.ToString()) || bracketArr.ToString().ToLower().Equals("i")) {
                        setJson.Append("[").Append(bracketArr.ToString()).Append("]");
                    }
                    else {
                        setJson.Append(bracketArr.ToString());
                    }
                    bracketArr.SetLength(0);
                }
                else if (insertRowElementStr) {
                    bracketArr.Append(setDelPath[i]);
                }
                else if (setDelPath[i] == '\\' || setDelPath[i] == '.') {
                    setJson.Append("/");
                }
                else if (i > 0 && setDelPath[i] == '/' && setDelPath[i - 1] == '/') {
                    continue;
                }
                else {
                    setJson.Append(setDelPath[i]);
                }
            }
            setDelPath = setJson.ToString();
            // A lone "/" becomes "/json/" here and then "/json" once the trailing slash is cut.
            if (!setDelPath.StartsWith("/")) {
                setDelPath = "/" + setDelPath;
            }
            string lowerPath = setDelPath.ToLower();
            if (!(lowerPath == "/json" || lowerPath.StartsWith("/json/") || lowerPath.StartsWith("/json["))) {
                setDelPath = "/json" + setDelPath;
            }
            if (setDelPath.EndsWith("/")) {
                setDelPath = StringUtils.Substring(setDelPath, 0, setDelPath.Length - 1);
            }
            // EnterRow adds no index for position 0 when an object sits in a plain array, so paths
            // written with "[0]" drop it to match that form.
            setDelPath = setDelPath.Replace("[0]", "");
            return setDelPath;
        }
        public Map ConvertMapToPath(Map inputMap) {
            // Keys are normalized with ConvToPath and values are kept as they are; a null map
            // yields an empty map.
            Map tmpMap = new Map();
            if (inputMap == null) {
                return tmpMap;
            }
            MapIterator smIt = inputMap.begin();
            while (smIt.HasNext()) {
                string tmpKey = (string)smIt.Next();
                string tmpVal = (string)inputMap.get(tmpKey);
                tmpMap.put(ConvToPath(tmpKey), tmpVal);
            }
            return tmpMap;
        }
        public void SetCallback(JsonCallback setCallback) {
            jsonCallback = setCallback;
        }
        public void SetAggregateMap(Map inpAggMap) {
            // Keys are normalized the same way; entering one of these paths inside the repeat
            // element starts aggregate mode in EnterRow.
            aggregateMap = ConvertMapToPath(inpAggMap);
        }
        public void SetFormat(string setJsonFormat) {
            // Accepts only "json" or "xml", in any case; any other value is ignored and leaves the
            // format unchanged.
            setJsonFormat = setJsonFormat.ToLower();
            if (setJsonFormat.Equals(JSON) || setJsonFormat.Equals(XML)) {
                formatStr = setJsonFormat.ToLower();
            }
        }
        // Check exceptions are thrown
        private void CheckForExceptions() {
            // A JsonException passes through unchanged; any other type is wrapped together with
            // its message.
            if (exception != null) {
                if (exception is JsonException) {
                    throw (JsonException)exception;
                }
                throw new JsonException(@"JSON parsing error.", JSONUtils.GetExceptionMessage(exception));
            }
        }
        /// <summary>
        /// Emits each stacked row as a new item from the context: its attributes are cleared,
        /// copied from the stacked row, and extended with every valueMap value and each
        /// delimitedValues string. After each item the context's callNotify runs, or the callback's
        /// setItem when a callback is set.
        /// </summary>
        private void ResetItemGrp() {
            // In vector mode the key index of the first row is applied, and both maps are rebuilt
            // through CreateCaselessMap before copying.
            if (IsVectorItem() && resetStack.size() > 0) {
                JSONUtils.SetKeyIndex((Map)resetStack.get(0).GetKeyIndex());
                valueMap = JsonFormat.CreateCaselessMap(valueMap);
                delimitedValues = JsonFormat.CreateCaselessMap(delimitedValues);
            }
            for (int i = 0; i < resetStack.size(); i++) {
                Group setItem = jsonContext.createItem();
                if (IsVectorItem()) {
                    setItem.UseVectorItem(true);
                }
                setItem.ClearAttrs("*");
                setItem.CopyFrom(resetStack.get(i));
                MapIterator metaAttrIt = valueMap.begin();
                while (metaAttrIt.HasNext()) {
                    string tmpKey = (string)metaAttrIt.Next();
                    foreach (string tmpVal in valueMap.get(tmpKey))
                    {
                        setItem.AppendAttr(tmpKey, tmpVal);
                    }
                }
                MapIterator metaAttrGrpIt = delimitedValues.begin();
                while (metaAttrGrpIt.HasNext()) {
                    string tmpKey = (string)metaAttrGrpIt.Next();
                    setItem.AppendAttr(tmpKey, delimitedValues.get(tmpKey).ToString());
                }
                if (jsonCallback == null)
                {
                    jsonContext.callNotify();
                }
                else
                {
                    jsonCallback.setItem(jsonContext);
                }
            }
        }

        /// <summary>
        /// Prepares rows the same way as ResetItemGrp, but appends the document values to the
        /// stacked rows themselves and returns the stack instead of emitting it; resetStack is not
        /// replaced here.
        /// </summary>
        public ItemList<Group> OnSetItems() {
            CheckForExceptions();
            int i;
            if (HasValues(itemGrpDef))
                resetStack.Add(itemGrpDef);
            if (IsVectorItem() && resetStack.size() > 0) {
                JSONUtils.SetKeyIndex((Map)resetStack.get(0).GetKeyIndex());
                valueMap = JsonFormat.CreateCaselessMap(valueMap);
                delimitedValues = JsonFormat.CreateCaselessMap(delimitedValues);
            }
            for (i = 0; i < resetStack.size(); i++) {
                MapIterator metaAttrIt = valueMap.begin();
                while (metaAttrIt.HasNext()) {
                    string tmpKey = (string)metaAttrIt.Next();
                    foreach (string tmpVal in valueMap.get(tmpKey))
                    {
                        resetStack.get(i).AppendAttr(tmpKey, tmpVal);
                    }
                }
                MapIterator metaAttrGrpIt = delimitedValues.begin();
                while (metaAttrGrpIt.HasNext()) {
                    string tmpKey = (string)metaAttrGrpIt.Next();
                    resetStack.get(i).AppendAttr(tmpKey, delimitedValues.get(tmpKey).ToString());
                }
            }
            return resetStack;
        }
        // Builds the column name from the current path.
        private string FormatEnter() {
            // When no branch below narrows it, the path stays "/" and the column name becomes a
            // single separator.
            string pathTmp = "/";
            if (foundRepeatListPath) {
                // In the repeat list, the name is currDefPath with repeatPath and the following
                // slash removed.
                if (orgRepeatPath.Length <= currDefPath.Length())
                {
                    pathTmp = StringUtils.Substring(currDefPath, repeatPath.Length + 1);
                }
            }
            else if (foundRepeatElementPath) {
                // Example: with repeatPath "/json/items" and currPath "/json/items[2]/addr/city",
                // the last slash of repeatPath is at 5, the text after it is "items[2]/addr/city",
                // cutting through its first slash leaves "addr/city", and the loop below yields
                // "addr_city".
                string nestPathStr = this.currPath.ToString();
                int parOldIndexOf = repeatPath.LastIndexOf('/');
                int parIndexOf = nestPathStr.LastIndexOf('/');
                if (parIndexOf > parOldIndexOf && parIndexOf != nestPathStr.Length - 1) {
                    pathTmp = StringUtils.Substring(nestPathStr, parOldIndexOf + 1);
                    pathTmp = StringUtils.Substring(pathTmp, pathTmp.IndexOf('/') + 1);
                    if (flattenNestedArrays) {
                        // Leading index steps such as "[0]/" are removed one by one, so nested
                        // array positions leave no mark in the name.
                        while (pathTmp.IndexOf('[') == 0) {
                            pathTmp = StringUtils.Substring(pathTmp, pathTmp.IndexOf(']') + 1);
                            if (pathTmp.IndexOf('/') == 0) {
                                pathTmp = StringUtils.Substring(pathTmp, 1);
                            }
                        }
                    }
                }
            }
            // The output never exceeds the input length, because each character yields at most
            // one.
            char[] tmp = new char[pathTmp.Length];
            int j = 0;
            for (int i = 0; i < pathTmp.Length; i++) {
                char ch = pathTmp[i];
                if (ch == '/' || ch == '[') {
                    tmp[j] = pathSeparator;
                    j++;
                }
                else if (ch != '.' && ch != ']') {
                    tmp[j] = ch;
                    j++;
                }
            }
            string parsedPath = new string(tmp, 0, j);
            return parsedPath;
        }
        // Unwraps a value and removes the quotations.
        public string Format(string inputVal) {
            string returnVal;
            // Only one pair of quotes is stripped, and only from strings of two or more
            // characters; "\"\"" becomes empty and a lone quote is kept.
            if (inputVal.Length > 1 && inputVal[0] == '\"' && inputVal[inputVal.Length - 1] == '\"')
            {
                returnVal = StringUtils.Substring(inputVal, 1, inputVal.Length - 1);
            }
            else
            {
                returnVal = inputVal;
            }
            return returnVal;
        }
        /// <summary>
        /// Records one value into sb. Example: the values 1, null, 3 give "1,,3", because the
        /// delimiter is added whenever sb already holds text; a leading null adds nothing, so null
        /// then 2 gives "2".
        /// </summary>
        public void EnterVal(string setVal) {
            Object getExceptionType = exception;
            if (getExceptionType != null) { return; }
            try
            {
                string setNullValStr = "";
                // Outside JSON aggregate mode, the literal null adds no text and other values are
                // unquoted; in JSON aggregate mode the raw token is kept for the writer.
                if (!inAggregate || formatStr.Equals(XML))
                {
                    if (!setVal.Equals("null"))
                    {
                        setNullValStr = Format(JSONUtils.Unquote(setVal));
                        isNullVal = false;
                    }
                    else
                    {
                        setNullValStr = null;
                        isNullVal = true;
                    }
                }
                else if (formatStr.Equals(JSON))
                {
                    setNullValStr = setVal;
                }
                if (sb.Length() > 0)
                    sb.Append(delimiter);
                if (setNullValStr != null)
                    sb.Append(setNullValStr);
            } catch (Exception e) {
                exception = e;
            }
        }
        /// <summary>
        /// Extends the three path buffers for the entered token and decides whether the repeat
        /// element, the repeat list or an aggregate starts at this point.
        /// </summary>
        public void EnterRow(string stok) {
            Object getExceptionType = exception;
            if (getExceptionType != null) { return; }
            try {
                string pathVal = "";
                // nestLevel indexes the entered token in the parser's token stack, and the
                // enclosing token sits at nestLevel - 1.
                int nestLevel = jsonParser.TokenStack().size() - 1;
                if (IsInRowArray(nestLevel)) {
                    // prevRow is the element count of the enclosing array, used as this element's
                    // position.
                    int prevRow = jsonParser.CountStack().get(nestLevel - 1);
                    if (addDelimitedRowIfNested)
                    {
                        // An array inside an array always gets an index step, with a separating
                        // slash when the grandparent is an array too.
                        if (stok.Equals("["))
                        {
                            currPathStack.Add(this.currPath.Length());
                            currDefPathStack.Add(currDefPath.Length());
                            nestPathStack.Add(nestPath.Length());
                            if (IsTwoInRowArray(nestLevel))
                            {
                                this.currPath.Append("/");
                                currDefPath.Append("/");
                                nestPath.Append("/");
                            }
                            this.currPath.Append("[").Append(prevRow).Append("]");
                            currDefPath.Append("[i]");
                            nestPath.Append("[i]");
                        }
                        else
                        {
                            if (IsTwoInRowArray(nestLevel))
                            {
                                currPathStack.Add(this.currPath.Length());
                                this.currPath.Append("/").Append("[").Append(prevRow).Append("]");
                                currDefPathStack.Add(currDefPath.Length());
                                currDefPath.Append("/[i]");
                                nestPathStack.Add(nestPath.Length());
                                nestPath.Append("/[i]");
                            }
                            else if (prevRow > 0 && !this.currPath.ToString().Equals(repeatPath))
                            {
                                currPathStack.Add(this.currPath.Length());
                                if (!this.currPath.ToString().Equals(orgRepeatPath))
                                {
                                    this.currPath.Append("[").Append(prevRow).Append("]");
                                }
                                currDefPathStack.Add(currDefPath.Length());
                                nestPathStack.Add(nestPath.Length());
                            }
                        }
                    }
                }
                else if (!stok.Equals("{") && !stok.Equals("["))
                {
                    pathVal = this.currPath + "/*";
                    currPathStack.Add(this.currPath.Length());
                    this.currPath.Append("/").Append(stok);
                    currDefPathStack.Add(currDefPath.Length());
                    currDefPath.Append("/").Append(stok);
                    nestPathStack.Add(nestPath.Length());
                    nestPath.Append("/").Append(stok);
                }
                if (!foundRepeatElementPath)
                {
                    // A delimited match roots nestPath at pathVal and rebuilds its stack from
                    // currPathStack plus one entry, which keeps it as deep as currPathStack.
                    if (delimitedMap.ContainsKey(pathVal))
                    {
                        enterDelAttr = pathVal;
                        nestPath.SetLength(0);
                        nestPathStack.Clear();
                        nestPathStack.AddAll(currPathStack);
                        nestPathStack.Add(this.currPath.Length());
                        nestPath.Append(pathVal);
                        repeatPath = currDefPath.ToString();
                        foundRepeatElementPath = true;
                    }
                    else if (pathMap.ContainsKey(this.currPath.ToString()) || pathMap.ContainsKey(currDefPath.ToString()))
                    {
                        foundRepeatElementPath = true;
                        repeatPath = currDefPath.ToString();
                    }
                }
                if (currDefPath.ToString().Equals(orgRepeatPath))
                {
                    foundRepeatListPath = true;
                }
                // Only one aggregate can be open at a time, and only inside the repeat element;
                // aggregateLevel is where setNextEntry starts its relative paths.
                if (!inAggregate && foundRepeatElementPath && aggregateMap.size() > 0)
                {
                    if (aggregateMap.ContainsKey(currDefPath.ToString()) || aggregateMap.ContainsKey(nestPath.ToString()))
                    {
                        inAggregate = true;
                        aggregateLevel = nestLevel;
                        if (formatStr.Equals(XML))
                        {
                            xmlWriter = new XmlPathWriter();
                            xmlWriter.SetIndent(false);
                            xmlWriter.SetFragment(true);
                        }
                        else if (formatStr.Equals(JSON))
                        {
                            jsonWriter = new JsonPathWriter();
                            jsonWriter.SetIndent(true);
                            jsonWriter.SetTypeDetection(detectTypes);
                        }
                    }
                }
                // Text still pending when a container opens is flushed under the current column.
                // When currPath ends in an index, the last "_" step is cut, so "tags_2" becomes
                // "tags".
                if (sb.Length() > 0 && (stok.Equals("{") || stok.Equals("[")))
                {
                    string colName = FormatEnter();
                    if (addDelimitedRowIfNested && this.currPath.CharAt(this.currPath.Length() - 1) == ']')
                        colName = StringUtils.Substring(colName, 0, colName.LastIndexOf('_'));
                    setAttribute(colName, sb.ToString());
                }
                isNullVal = true;
            } catch (Exception e) {
                exception = e;
            }
        }
        /// <summary>
        /// Handles the end of a container ("]", "}" or "json") or the end of a key or array value:
        /// it stores the pending value and pops path steps.
        /// </summary>
        public void ExitRow(string stok) {
            Object getExceptionType = exception;
            if (getExceptionType != null) { return; }
            int nestLevel = jsonParser.TokenStack().size() - 1;
            if (stok.Equals("]") || stok.Equals("}") || stok.Equals("json")) {
                if (IsInRowArray(nestLevel)) {
                    // For a nested array, the step pushed by EnterRow is popped; with addEmptyRows
                    // set, an empty row first gets a null column, and a JsonException raised there
                    // is ignored.
                    if (addDelimitedRowIfNested && IsTwoInRowArray(nestLevel)) {
                        try {
                            if (addEmptyRows && !HasValues(itemGrpDef)) {
                                string colName = FormatEnter();
                                setAttribute(colName, null);
                                setAttribute("json:repeatElementOrder", colName);
                            }
                        } catch (JsonException) {
                        }
                        RestoreLatestItemSet();
                    }
                    else {
                        if (!inAggregate) {
                            try {
                                // jsoncheck closes a row when the path is at repeatPath or
                                // orgRepeatPath.
                                if (jsoncheck(stok)) {
                                    isNullVal = true;
                                }
                            } catch (Exception e) {
                                exception = e;
                            }
                        }
                        if (stok.Equals("]")) {
                            // In INCR mode, a closing array with no earlier token flushes the
                            // accumulated scalars as one column.
                            if (repeatItemCnt == ITEM_CNT_VAL_INCR && JSONUtils.IsEmpty(ltok)) {
                                try {
                                    setAttribute(FormatEnter(), sb.ToString());
                                } catch (Exception e) {
                                    exception = e;
                                }
                            }
                            if (addDelimitedRowIfNested) {
                                RestoreLatestItemSet();
                            }
                        }
                        else if (addDelimitedRowIfNested && jsonParser.CountStack().get(nestLevel - 1) >= 1 && !this.currPath.ToString().Equals(repeatPath)) {
                            RestoreLatestItemSet();
                        }
                    }
                }
                // In INCR mode, a closing array at a delimited path adds its joined scalars to the
                // accumulator for the current scope.
                if (repeatItemCnt == ITEM_CNT_VAL_INCR && stok.Equals("]") && ltok.Length == 0 && delimitedPathMap.ContainsKey(currDefPath.ToString())) {
                    string colName = (string)delimitedPathMap.get(currDefPath.ToString());
                    if (foundRepeatListPath) {
                        if (repeatListValues.ContainsKey(colName))
                            repeatListValues.get(colName).Append(delimiter).Append(sb.ToString());
                        else
                            repeatListValues.Add(colName, new TextBuilder(sb.ToString()));
                    }
                    else if (foundRepeatElementPath) {
                        if (repeatElementValues.ContainsKey(colName))
                            repeatElementValues.get(colName).Append(delimiter).Append(sb.ToString());
                        else
                            repeatElementValues.Add(colName, new TextBuilder(sb.ToString()));
                    }
                    else {
                        if (delimitedValues.ContainsKey(colName))
                            delimitedValues.get(colName).Append(delimiter).Append(sb.ToString());
                        else
                            delimitedValues.Add(colName, new TextBuilder(sb.ToString()));
                    }
                }
                // pretok becomes the token that encloses the closed container, so the key that
                // owns it can be recognized when its own exit follows.
                pretok = nestLevel > 0 ? jsonParser.TokenStack().get(nestLevel - 1) : "";
                ltok = stok;
                if (stok.Equals("]"))
                    lastCount = jsonParser.CountStack().get(nestLevel);
                else
                    lastCount = -1;
            }
            else {
                // stok is a key name here, or empty for an array element, in which case the top of
                // the stack gives its type.
                string tokType = JSONUtils.IsEmpty(stok) ? jsonParser.TokenStack().get(nestLevel) : stok;
                bool isArrayVal = JSONUtils.IsEmpty(stok) && tokType.Equals("[");
                string path = this.currPath.ToString();
                string defPath = currDefPath.ToString();
                try {
                    string colName = null;
                    // Column lookup order: schemaMap by concrete path, attrMap and
                    // delimitedPathMap by def path, schemaMap by def path in the repeat list, then
                    // a generated name. Outside the repeat element the first two go to valueMap
                    // and leave colName null, so no row attribute is set.
                    if (schemaMap.ContainsKey(path)) {
                        // A matching pretok means this key's value was a container that just
                        // closed, so there is no scalar to store.
                        if (!pretok.Equals(stok)) {
                            colName = (string)schemaMap.get(path);
                            if (!foundRepeatElementPath) {
                                if (!valueMap.ContainsKey(colName))
                                    valueMap.Add(colName, new ValueList<string>());
                                else if (isArrayVal && repeatItemCnt == ITEM_CNT_VAL_INCR)
                                    valueMap.get(colName).Clear();
                                valueMap.get(colName).Add(sb.ToString());
                                colName = null;
                            }
                        }
                    }
                    else if (attrMap.ContainsKey(defPath)) {
                        if (!pretok.Equals(stok)) {
                            colName = (string)attrMap.get(defPath);
                            if (!foundRepeatElementPath) {
                                if (!valueMap.ContainsKey(colName))
                                    valueMap.Add(colName, new ValueList<string>());
                                else if (isArrayVal && repeatItemCnt == ITEM_CNT_VAL_INCR)
                                    valueMap.get(colName).Clear();
                                valueMap.get(colName).Add(sb.ToString());
                                colName = null;
                            }
                        }
                    }
                    else if (delimitedPathMap.ContainsKey(defPath)) {
                        if (!pretok.Equals(stok)) {
                            colName = (string)delimitedPathMap.get(defPath);
                            if (foundRepeatListPath) {
                                if (!(isArrayVal && repeatItemCnt == ITEM_CNT_VAL_INCR)) {
                                    if (repeatListValues.ContainsKey(colName))
                                        repeatListValues.get(colName).Append(delimiter).Append(sb.ToString());
                                    else
                                        repeatListValues.Add(colName, new TextBuilder(sb.ToString()));
                                }
                            }
                            else if (foundRepeatElementPath) {
                                if (!(isArrayVal && repeatItemCnt == ITEM_CNT_VAL_INCR)) {
                                    if (repeatElementValues.ContainsKey(colName))
                                        repeatElementValues.get(colName).Append(delimiter).Append(sb.ToString());
                                    else
                                        repeatElementValues.Add(colName, new TextBuilder(sb.ToString()));
                                }
                            }
                            else if (!(isArrayVal && repeatItemCnt == ITEM_CNT_VAL_INCR)) {
                                if (delimitedValues.ContainsKey(colName))
                                    delimitedValues.get(colName).Append(delimiter).Append(sb.ToString());
                                else
                                    delimitedValues.Add(colName, new TextBuilder(sb.ToString()));
                            }
                            colName = null;
                        }
                    }
                    else if (foundRepeatListPath && schemaMap.ContainsKey(defPath)) {
                        colName = (string)schemaMap.get(defPath);
                    }
                    else if (enumDelimitedRows && foundRepeatElementPath && !inAggregate) {
                        colName = FormatEnter();
                        if (!tokType.Equals("[")) {
                            // Example: colName "price_3" with count 3 builds "_3" and cuts two
                            // characters, giving "price"; a count of 0 leaves the name as it is.
                            int count = jsonParser.CountStack().get(nestLevel - 1);
                            indexBuf.SetLength(0);
                            indexBuf.Append("_").Append(count);
                            if (count > 0)
                                colName = StringUtils.Substring(colName, 0, colName.Length - indexBuf.Length());
                        }
                    }
                    // In aggregate mode the value goes to the writer instead of the row.
                    if (inAggregate) {
                        setNextEntry(stok, isArrayVal);
                    }
                    else if (!JSONUtils.IsEmpty(colName)) {
                        // INCR stores only named tokens and skips a null whose key just closed a
                        // container; INIT skips a key that just closed a container of another kind
                        // unless this is an array value.
                        if (repeatItemCnt == ITEM_CNT_VAL_INCR) {
                            if (!JSONUtils.IsEmpty(stok) && !(pretok.Equals(stok) && isNullVal)) {
                                setAttribute(colName, isNullVal ? null : sb.ToString());
                                // "json:repeatElementOrder" records each column name in the order
                                // values arrive; its colon keeps it free of the jsonPath prefix.
                                setAttribute("json:repeatElementOrder", colName);
                            }
                        }
                        else if (repeatItemCnt == ITEM_CNT_VAL_INIT) {
                            if (!(pretok.Equals(stok) && !tokType.Equals(ltok) && !isArrayVal)) {
                                setAttribute(colName, isNullVal ? null : sb.ToString());
                                setAttribute("json:repeatElementOrder", colName);
                            }
                        }
                    }
                    // tokType equals stok for every named key, so the end of the repeat element's
                    // own key closes its row here.
                    if (tokType.Equals(stok)) {
                        jsoncheck(stok);
                    }
                } catch (Exception e) {
                    exception = e;
                }
                // sb is kept only for array values in INCR mode outside aggregates, so they join
                // into one delimited string.
                if (!(stok.Equals("") && !inAggregate && repeatItemCnt != ITEM_CNT_VAL_INIT)) {
                    sb.SetLength(0);
                    isNullVal = true;
                }
                // Array values leave the paths as they are; other values pop the key step pushed
                // in EnterRow.
                if (!isArrayVal)
                {
                    RestoreLatestItemSet();
                    if (pretok.Equals(stok) && ltok.Equals("}"))
                        pretok = "";
                    else
                        pretok = tokType;
                }
                else
                    pretok = nestLevel > 0 ? jsonParser.TokenStack().get(nestLevel - 1) : "";
                ltok = stok;
            }
        }
        /// <summary>
        /// True when the parent of the entered token in the stack is "["; levels below 1 have no
        /// parent.
        /// </summary>
        private bool IsInRowArray(int nestLevel) {
            if (nestLevel < 1) {
                return false;
            }
            if (jsonParser.TokenStack().get(nestLevel - 1).Equals("[")) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same check one level further up, for the grandparent.
        /// </summary>
        private bool IsTwoInRowArray(int nestLevel) {
            if (nestLevel < 2) {
                return false;
            }
            if (jsonParser.TokenStack().get(nestLevel - 2).Equals("[")) {
                return true;
            }
            return false;
        }
        // Sets attribute for ItemGroup
        private void setAttribute(string setKey, string setValue) {
            // Inside the repeat list, attributes go to itemGrp. Keys are quoted outside vector
            // mode and prefixed with jsonPath unless they already contain a colon. sb and
            // isNullVal are reset here, so callers that flush need no cleanup of their own.
            Group setItem = itemGrpDef;
            if (foundRepeatListPath) { setItem = itemGrp; }
            if (!IsVectorItem()) { setKey = JSONUtils.Enquote(setKey); }
            if (JSONUtils.IsEmpty(jsonPath) || setKey.Contains(":")) {
                setItem.AppendAttr(setKey, setValue);
            }
            else {
                setItem.AppendAttr(jsonPath + ":" + setKey, setValue);
            }
            sb.SetLength(0);
            isNullVal = true;
        }
        /// <summary>
        /// Closes a row and returns true when currDefPath equals repeatPath or orgRepeatPath; any
        /// other path returns false and changes nothing.
        /// </summary>
        private bool jsoncheck(string tokenType) {
            string setKey = currDefPath.ToString();
            // At the element's end, the delimited values gathered for the element become
            // attributes, and their map is cleared.
            if (setKey.Equals(repeatPath)) {
                if (IsVectorItem()) {
                    repeatElementValues = JsonFormat.CreateCaselessMap(repeatElementValues);
                }
                MapIterator metaAttrIt = repeatElementValues.begin();
                while (metaAttrIt.HasNext()) {
                    string tmpKey = (string)metaAttrIt.Next();
                    setAttribute(tmpKey, repeatElementValues.get(tmpKey).ToString());
                }
                repeatElementValues.Clear();
                // Ending the repeat element's own key, where the path ends with the token, leaves
                // repeat mode; closing a container inside it does not.
                if (this.currPath.ToString().EndsWith(tokenType) && !JSONUtils.IsEmpty(tokenType)) {
                    foundRepeatElementPath = false;
                }
                // Rows from the repeat list are merged with the element row and stacked in its
                // place. Otherwise the element row is stacked if it has values or the element is
                // still open, except when its own delimited path opened it.
                if (nestedStack.size() > 0) {
                    foreach (Group nestedItem in nestedStack) {
                        JSONUtils.MergeItem(itemGrpDef, nestedItem, false);
                        resetStack.Add(nestedItem);
                    }
                    nestedStack = new ItemList<Group>();
                }
                else if ((foundRepeatElementPath || HasValues(itemGrpDef)) && (JSONUtils.IsEmpty(enterDelAttr) || !(repeatPath + "/*").Equals(enterDelAttr))) {
                    resetStack.Add(itemGrpDef);
                }
                // Later attributes go to the group NewItem returns, not through the reference just
                // stacked.
                itemGrpDef = NewItem(jsonContext, itemGrpDef);
                return true;
            }
            else if (setKey.Equals(orgRepeatPath)) {
                if (IsVectorItem()) {
                    repeatListValues = JsonFormat.CreateCaselessMap(repeatListValues);
                }
                MapIterator metaAttrGrpIt = repeatListValues.begin();
                while (metaAttrGrpIt.HasNext()) {
                    string tmpKey = (string)metaAttrGrpIt.Next();
                    setAttribute(tmpKey, repeatListValues.get(tmpKey).ToString());
                }
                repeatListValues.Clear();
                if (setKey.EndsWith(tokenType)) {
                    foundRepeatListPath = false;
                }
                // A list row is kept for merging when the list is still open or the row has
                // values.
                if (foundRepeatListPath || HasValues(itemGrp)) {
                    nestedStack.Add(itemGrp);
                    itemGrp = NewItem(jsonContext, itemGrp);
                }
                return true;
            }
            else {
                return false;
            }
        }
        /// <summary>
        /// Writes the current value to the aggregate writer under a path relative to
        /// aggregateLevel. When the aggregate's own path ends, the writer's text is stored as one
        /// attribute and aggregate mode ends.
        /// </summary>
        private void setNextEntry(string stok, bool isArrayVal) {
            int nestLevel = (jsonParser.TokenStack().size() - 1);
            // Skipped right after an array closed under this same key, because its elements were
            // already written.
            if (!(pretok.Equals(stok) && lastCount >= 0))
            {
                buf.SetLength(0);
                // Example: the tokens "addr", "{", "city" with counts 0 give "/addr/city"; an
                // array under the key "tags" at the last level with count 2 gives "/tags[2]",
                // while an array inside an array adds "/Row". Empty keys become "/~empty~".
                for (int i = aggregateLevel; i <= nestLevel; i++) {
                    string tok = jsonParser.TokenStack().get(i);
                    if (tok.Equals("{")) {
                        continue;
                    }
                    if (tok.Equals("[")) {
                        if (!(i == nestLevel && !jsonParser.TokenStack().get(i - 1).Equals("["))) {
                            buf.Append("/Row");
                        }
                    } else {
                        buf.Append("/");
                        if (JSONUtils.IsEmpty(tok)) {
                            buf.Append("~empty~");
                        } else {
                            buf.Append(tok);
                        }
                    }
                    if (jsonParser.CountStack().get(i) > 0) {
                        buf.Append("[").Append(jsonParser.CountStack().get(i)).Append("]");
                    }
                }
                if (formatStr.Equals(XML)) {
                    xmlWriter.AddValue(buf.ToString(), sb.ToString());
                } else if (formatStr.Equals(JSON)) {
                    if (isArrayVal)
                    {
                        // A first array element has count 0 and got no index, so "[0]" is added to
                        // mark it as an array item.
                        if (!buf.ToString().EndsWith("]"))
                        {
                            buf.Append("[0]");
                        }
                        jsonWriter.AddValue(buf.ToString(), sb.ToString());
                    }
                    else if (ltok.Equals("]") && pretok.Equals(stok))
                    {
                        jsonWriter.AddValue(buf.ToString() + "[0]", isNullVal ? null : sb.ToString());
                    }
                    else if (ltok.Equals("}") && pretok.Equals(stok))
                    {
                        jsonWriter.AddValue(buf.ToString(), isNullVal ? null : sb.ToString());
                    }
                    else
                    {
                        jsonWriter.AddValue(buf.ToString(), sb.ToString());
                    }
                }
            }
            string defPath = currDefPath.ToString();
            string nestPathStr = nestPath.ToString();
            // The aggregate closes on a non-array value at its configured path, and the def-path
            // key wins over the nest-path key.
            if (foundRepeatElementPath && !isArrayVal && (aggregateMap.ContainsKey(defPath) || aggregateMap.ContainsKey(nestPathStr))) {
                if (formatStr.Equals(XML)) {
                    if (aggregateMap.ContainsKey(defPath))
                        setAttribute((string)aggregateMap.get(defPath), xmlWriter.ToString());
                    else
                        setAttribute((string)aggregateMap.get(nestPathStr), xmlWriter.ToString());
                } else if (formatStr.Equals(JSON)) {
                    if (aggregateMap.ContainsKey(defPath))
                        setAttribute((string)aggregateMap.get(defPath), jsonWriter.ToString());
                    else
                        setAttribute((string)aggregateMap.get(nestPathStr), jsonWriter.ToString());
                }
                inAggregate = false;
            }
        }
        /// <summary>
        /// Pops one saved length from each path stack and truncates the matching buffer; each stack
        /// must hold an entry, which is true only when every pop matches a push in EnterRow.
        /// </summary>
        private void RestoreLatestItemSet() {
            int lastNSIndex = currPathStack.size() - 1;
            currPath.SetLength(currPathStack.get(lastNSIndex));
            currPathStack.removeAt(lastNSIndex);
            lastNSIndex = currDefPathStack.size() - 1;
            currDefPath.SetLength(currDefPathStack.get(lastNSIndex));
            currDefPathStack.removeAt(lastNSIndex);
            lastNSIndex = nestPathStack.size() - 1;
            nestPath.SetLength(nestPathStack.get(lastNSIndex));
            nestPathStack.removeAt(lastNSIndex);
        }
        /// <summary>
        /// Index and key events are not used; paths are built in EnterRow instead.
        /// </summary>
        public void EnterIndex(int index, string stok) {
        }
        public void EnterKey(string stok) {
        }
        /// <summary>
        /// Format names accepted by SetFormat.
        /// </summary>
        public static string XML = "xml";
        public static string JSON = "json";
        public static string PUSH_EACH_ENTRY = "pusheachentry";
        public static string PUSH_AS_DELIMITED = "pushasdelimited";
        /// <summary>
        /// The two modes of repeatItemCnt.
        /// </summary>
        static int ITEM_CNT_VAL_INIT = 0;
        static int ITEM_CNT_VAL_INCR = 1;
    }
}
