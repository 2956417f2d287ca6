/*
 * Builds the execution engine chain for a session, filling in connection defaults and
 * registrations once through a static constructor. Turns text and binary BSON into a BsonNode
 * tree. JsonTextParser scans JSON-like text one character at a time with a state machine, starts a
 * child parser for each nested object or array, and turns each scalar into a typed node through
 * CreateNode. BsonDocumentWriter builds the same kind of tree from BsonReader events and passes
 * every event on to an optional next handler. ErrorMessages2 holds the message table that
 * CreateError uses when it builds exceptions.
 */
using System;
using System.Globalization;

namespace ApiScript.Translation {
    /// <summary>
    /// Static factory. Its static constructor fills Defaults, registers the DOCUMENT function, type
    /// mappings and operations before the class is first used.
    /// </summary>
    internal class ExecutionEngineFactory {

        public static ColumnMap<string, Type> TypeMappings = new ColumnMap<string, Type>();

        /// <summary>
        /// In mode v the engine is wrapped four layers deep: engine, EngineDecorator,
        /// ExecutionWrapper with a pool, then EngineAdapter. Any other mode uses a
        /// MongoDataProvider with only the decorator and the adapter.
        /// </summary>
        public static ConnectionWrapper CreateEngine(DatabaseSession session, ExecutionMode mode) {
            if (mode == ExecutionMode.v) {
                ConnectionWrapper engine = CreateSqlEngine(session);
                ConnectionWrapper decorated = new EngineDecorator(session, engine);
                // Each call takes a pool from ExecutionPool.djj.NS() and sets it up with true, 100
                // and a null result list before wrapping.
                ExecutionPool pool = ExecutionPool.djj.NS();
                pool.n(true, 100, (ChunkList<ExecutionResult>)null);
                ConnectionWrapper wrapped = new ExecutionWrapper(session, decorated, pool);
                return new EngineAdapter(session, wrapped);
            }
            ConnectionWrapper provider = new MongoDataProvider(session);
            ConnectionWrapper decoratedProvider = new EngineDecorator(session, provider);
            return new EngineAdapter(session, decoratedProvider);
        }

        /// <summary>
        /// Returns a MongoSqlConnection when StringHelper.SY accepts "SQL" against the SQLEngine
        /// setting. Otherwise, including when the setting is absent, it returns a
        /// MongoDataProvider.
        /// </summary>
        private static ConnectionWrapper CreateSqlEngine(DatabaseSession session) {
            if (StringHelper.SY("SQL", session.IS("SQLEngine"))) {
                return new MongoSqlConnection(session);
            }
            return new MongoDataProvider(session);
        }

        public static ColumnMap<string, Type> TypeOverrides = null;

        public static SettingsTable Defaults = new SettingsTable();

        /// <summary>
        /// The static constructor runs once per application domain, before any static member of the
        /// class is used. So Defaults and the registries are filled before CreateEngine first runs.
        /// </summary>
        static ExecutionEngineFactory() {
            Defaults.y(ConnectionOption.D, (object)false);
            Defaults.y(ConnectionOption.d, (object)true);
            Defaults.y(ConnectionOption.bd, (object)true);
            // The same date format appears both as a one-element array under option Z and as a
            // plain string under option J.
            Defaults.y(ConnectionOption.Z, (object)new string[] {"yyyy-MM-dd\'T\'HH:mm:ss.fff zzz"});
            Defaults.y(ConnectionOption.J, "yyyy-MM-dd\'T\'HH:mm:ss.fff zzz");
            Defaults.y(ConnectionOption.ci, (object)true);
            Defaults.y(ConnectionOption.cK, (object)new string[] {"SUM", "AVG", "MIN", "MAX", "COUNT", "COUNT_DISTINCT", "DISTINCT", "DOCUMENT", "TEXT"});
            Defaults.y(ConnectionOption.aV, (object)new string[] {"TEXT"});
            Defaults.y(ConnectionOption.bj, (object)true);
            Defaults.y(ConnectionOption.O, OptionParser.o("ImplicitInnerJoin,SemiAntiJoinIN,-CoreFunctionSubstitute,+FunctionSubstitute"));
            Defaults.y(ConnectionOption.br, DefaultOptions.bxq);
            Defaults.y(ConnectionOption.av, (object)true);
            Defaults.y(ConnectionOption.aA, typeof(SchemaAwareRewriter));
            Defaults.y(ConnectionOption.bJ, "database");
            Defaults.y(ConnectionOption.bK, "${Server}:${Port}/${Database}");
            Defaults.y(ConnectionOption.b, (object)new TextSearchMerger());
            Defaults.y(ConnectionOption.U, (object)new string[] {"Database", "Port", "Server", "User"});
            Defaults.y(ConnectionOption.r, (object)2000);
            // Registers DOCUMENT with FunctionRegistry. The name also appears in the string list
            // stored under option cK.
            FunctionRegistry.r(new FunctionDefinition("DOCUMENT", 16, 1, 1));
            Defaults.y(ConnectionOption.p, typeof(TableTypeProvider));
            // Maps the two upper-case names to the types that handle them. The keys are looked up
            // exactly as written here.
            TypeMappings.j("MELMETRO.COREOPS.MYEXECOPERATION", typeof(QueryExecutor));
            TypeMappings.j("MELMETRO.COREOPS.CREATEUSERTABLEIMPL", typeof(SchemaXmlBuilder));
            OperationRegistry.A.Add(new RegisteredOperation1());
            OperationRegistry.A.Add(new RegisteredOperation2());
            OperationRegistry.A.Add(new RegisteredOperation3());
            OperationRegistry.A.Add(new RegisteredOperation4());
            OperationRegistry.A.Add(new RegisteredOperation5());
            OperationRegistry.A.Add(new RegisteredOperation6());
            OperationRegistry.A.Add(new RegisteredOperation7());
            OperationRegistry.A.Add(new RegisteredOperation8());
        }
    }

    /// <summary>
    /// Fixed table and view type names served to metadata callers. The getters return the shared
    /// static arrays themselves, so a caller that changes an element changes what every later call
    /// returns.
    /// </summary>
    internal sealed class TableTypeProvider : TableTypeSource {

        public static string[] TableTypes;

        public override string[] GetTableTypes() {
            string[] result = TableTypeProvider.TableTypes;
            return result;
        }

        public static string[] ViewTypes;

        public override string[] GetViewTypes() {
            string[] result = TableTypeProvider.ViewTypes;
            return result;
        }

        static TableTypeProvider() {
            TableTypeProvider.TableTypes = new string[] {"TABLE", "Collection", "ArrayObject"};
            TableTypeProvider.ViewTypes = new string[] {"View"};
        }
    }

    /// <summary>
    /// Builds a BsonNode tree from BsonReader events, keeping current as the node being filled.
    /// Every event is also passed on to next when one was given.
    /// </summary>
    internal sealed class BsonDocumentWriter : IBsonReaderHandler {

        private BsonReader reader;
        private BsonNode current;
        private IBsonReaderHandler next;

        public BsonDocumentWriter(IBsonReaderHandler handler) : this(handler, new BsonReader((IBsonReaderHandler)null)) {
        }

        public BsonDocumentWriter() : this(null) {
        }

        /// <summary>
        /// Registers itself as the reader's handler, so the bytes fed through WriteBytes come back
        /// as the Write and End callbacks below. current starts as an unnamed node with no parent
        /// that holds the top-level elements.
        /// </summary>
        public BsonDocumentWriter(IBsonReaderHandler handler, BsonReader bsonReader) {
            next = handler;
            current = new BsonNode();
            reader = bsonReader;
            reader.SetHandler((IBsonReaderHandler)this);
        }

        public void WriteBytes(byte[] buffer, int offset, int count) {
            reader.Read(buffer, offset, count);
        }

        /// <summary>
        /// Example: reading one document whose elements are all closed leaves current back on the
        /// starting node. Its children are the top-level elements. If EndElement ran once more than
        /// WriteStartElement, current is null and an empty list is returned.
        /// </summary>
        public ChunkList<BsonNode> GetDocument() {
            if ((current == null)) {
                return new ChunkList<BsonNode>();
            }
            // GetRoot climbs at most one level: it returns current when current has no parent, and
            // current's parent otherwise.
            BsonNode root = GetRoot(current);
            // Can return null when no element was ever started, because BsonNode creates its child
            // list only on the first AddChild.
            ChunkList<BsonNode> children = root.GetChildList();
            return children;
        }

        /// <summary>
        /// The raw string is stored first. When the reader reports element type 5 with subtype 6,
        /// the value is replaced by the decoded result. The next handler still gets the raw string.
        /// </summary>
        public void WriteString(string value) {
            current.Value = value;
            if ((reader.GetElementType() == 5)) {
                current.Subtype = reader.GetSubtype();
                if ((current.Subtype == 6)) {
                    object decoded = DecodeBinary(value);
                    current.Value = decoded;
                }
            }
            if ((next != null)) {
                next.WriteString(value);
            }
        }

        /// <summary>
        /// Moves current up to the parent, so WriteStartElement and EndElement must come in
        /// matching pairs for the tree to line up.
        /// </summary>
        public void EndElement(string name) {
            current = current.Parent;
            if ((next != null)) {
                next.EndElement(name);
            }
        }

        public void WriteIndexedName(int index, string name) {
            if ((next != null)) {
                next.WriteIndexedName(index, name);
            }
        }

        /// <summary>
        /// Attaches the new node under current and makes it current, so scalar writes that follow
        /// land on it until EndElement.
        /// </summary>
        public void WriteStartElement(string name, int type) {
            BsonNode node = new BsonNode();
            node.Name = name;
            node.Type = type;
            if ((current != null)) {
                AttachChild(current, node);
            }
            current = node;
            if ((next != null)) {
                next.WriteStartElement(name, type);
            }
        }

        public void WriteInt64(long value) {
            current.Value = value;
            if ((next != null)) {
                next.WriteInt64(value);
            }
        }

        public void WriteInt32(int value) {
            current.Value = value;
            if ((next != null)) {
                next.WriteInt32(value);
            }
        }

        /// <summary>
        /// A value with no content leaves current.Value as it was, but it is still passed on to the
        /// next handler.
        /// </summary>
        public void WriteDecimal(System.Nullable<decimal> value) {
            if (value.HasValue) {
                current.Value = value;
            }
            if ((next != null)) {
                next.WriteDecimal(value);
            }
        }

        public void WriteDouble(System.Nullable<double> value) {
            if (value.HasValue) {
                current.Value = value;
            }
            if ((next != null)) {
                next.WriteDouble(value);
            }
        }

        public void WriteBoolean(bool value) {
            current.Value = value;
            if ((next != null)) {
                next.WriteBoolean(value);
            }
        }

        private static BsonNode GetRoot(BsonNode node) {
            if ((node.Parent == null)) {
                return node;
            }
            return node.Parent;
        }

        private static void AttachChild(BsonNode parent, BsonNode child) {
            parent.AddChild(child);
            child.Parent = parent;
        }

        /// <summary>
        /// Rebuilds a typed value from the string. The result of StringHelper.Jz must be at least
        /// two bytes long for a value to be produced, and an empty result gives null.
        /// </summary>
        private object DecodeBinary(string value) {
            object result = null;
            try {
                byte[] data = StringHelper.Jz(value);
                if ((data.Length == 0)) {
                    return ((object)(null));
                }
                // The first two bytes, read through StringHelper.qZ and Jo, overwrite
                // current.Type. The remaining length minus two bytes are read as a value of that
                // type.
                current.Type = (int)StringHelper.Jo(StringHelper.qZ(data, 0, 2));
                result = SharedHelpers.ReadTypedValue(current.Type, data, 2, (data.Length - 2));
            }
            catch (Exception ex) {
                // Any failure, including one from a result of StringHelper.Jz that is one byte
                // long, is rethrown as a plain Exception with the original as the inner exception.
                throw new Exception(ErrorMessages.Format("Failed to decrypt data. Error: {0}.", new object[] {StringHelper.sY(ex)}), ex);
            }
            return result;
        }
    }

    /// <summary>
    /// A node in a document tree. Parent links are set by whoever attaches the child, not by
    /// AddChild itself.
    /// </summary>
    internal sealed class BsonNode {

        public BsonNode Parent;
        private ChunkList<BsonNode> children;
        public string Name;
        public object Value;
        public int Type;
        public int Subtype;

        public int ChildCount() {
            int count = ((children == null) ? 0 : children.Fx());
            return count;
        }

        /// <summary>
        /// The child list is created lazily, so a leaf node carries no list. AddChild leaves
        /// child.Parent untouched.
        /// </summary>
        public void AddChild(BsonNode child) {
            if ((children == null)) {
                children = new ChunkList<BsonNode>();
            }
            children.Add(child);
        }

        public void ClearChildren() {
            if ((children != null)) {
                children.Clear();
            }
        }

        public BsonNode GetChildAt(int index) {
            BsonNode child = ((BsonNode)(null));
            if ((children != null)) {
                child = children.xp(index);
            }
            return child;
        }

        /// <summary>
        /// Returns the list itself, not a copy, or null when no child was ever added.
        /// </summary>
        public ChunkList<BsonNode> GetChildList() {
            ChunkList<BsonNode> result = children;
            return result;
        }

        /// <summary>
        /// Returns the first child whose name matches by string.Equals, which compares ordinally
        /// and is case-sensitive, or null when none matches.
        /// </summary>
        public BsonNode FindChildByName(string name) {
            if ((children != null)) {
                for (int index = 0; (index < children.Fx()); index++) {
                    BsonNode child = children.xp(index);
                    if (name.Equals(child.Name)) {
                        return child;
                    }
                }
            }
            return ((BsonNode)(null));
        }

        /// <summary>
        /// Parses with mode 0 and throws unless the parser reached its finished state. Example:
        /// "{a:1" never sees the closing brace, so it fails. A top-level array such as "[1,2]" is
        /// also accepted.
        /// </summary>
        public static BsonNode ParseBsonText(string text) {
            JsonTextParser parser = new JsonTextParser(0);
            parser.Load(text);
            if (!parser.IsComplete()) {
                throw ErrorMessages.CreateException(null, "Failed to parse BSON content \'{0}\'.", new object[] {text});
            }
            BsonNode root = parser.GetRoot();
            return root;
        }

        /// <summary>
        /// Only type 1 with a ZipStreamReader value produces a node; every other combination
        /// returns null.
        /// </summary>
        public static BsonNode FromBinaryValue(int type, object value) {
            BsonNode node = ((BsonNode)(null));
            if ((type == 1)) {
                if ((value is ZipStreamReader)) {
                    node = CreateBinaryNode((ZipStreamReader)value);
                }
            }
            return node;
        }

        /// <summary>
        /// Builds the shape buffer{ $binary{ base64, subType "00" } } with types 3, 5 and 2.
        /// AddChild leaves every Parent link here null.
        /// </summary>
        private static BsonNode CreateBinaryNode(ZipStreamReader binary) {
            BsonNode buffer = new BsonNode();
            buffer.Name = "buffer";
            buffer.Type = 3;
            BsonNode binaryNode = new BsonNode();
            binaryNode.Name = "$binary";
            binaryNode.Type = 5;
            buffer.AddChild(binaryNode);
            BsonNode base64 = new BsonNode();
            base64.Name = "base64";
            base64.Value = StringHelper.JG(StringHelper.n((BinaryBlock)binary));
            base64.Type = 2;
            binaryNode.AddChild(base64);
            BsonNode subType = new BsonNode();
            subType.Name = "subType";
            subType.Value = "00";
            subType.Type = 2;
            binaryNode.AddChild(subType);
            BsonNode result = buffer;
            return result;
        }
    }

    /// <summary>
    /// A character-driven parser for relaxed JSON. Keys may be unquoted, strings may use single or
    /// double quotes, and values may be function forms such as ObjectId('..'), /regex/ literals or
    /// bare words. A nested object or array is handed to a new parser that reads the same text.
    /// </summary>
    internal sealed class JsonTextParser {

        public static string ObjectIdName = "ObjectId";
        public static string IsoDateName = "ISODate";
        public static string TimestampName = "Timestamp";
        public static string NumberLongName = "NumberLong";
        private int mode;
        public static string TrueName = "true";
        public static string FalseName = "false";
        /// <summary>
        /// The state codes are: 101 before the root, 201 before a key, 202 inside a key, 302
        /// waiting for a colon, 401 before a value, 402 inside a value, 501 before an array item,
        /// 502 inside an array item, and 102 finished.
        /// </summary>
        private int state = 0;
        /// <summary>
        /// Tracks a /regex/ value: 0 for none, 1 just after the opening slash, 2 inside the pattern
        /// until an unescaped closing slash.
        /// </summary>
        private int regexState = 0;
        private int position = 0;
        private PathBuilder buffer = new PathBuilder();
        private string key = null;
        private object value = null;
        private string text;
        public static string NullName = "null";
        public static string UndefinedName = "UNDEFINED";
        /// <summary>
        /// Holds the quote character currently open, or '\0' outside quotes. A quote of the other
        /// kind inside a quoted string is kept as text.
        /// </summary>
        private char quoteChar = '\0';
        public static string NumberIntName = "NumberInt";
        /// <summary>
        /// Counts open parentheses outside quotes, so commas and closing brackets inside something
        /// like BinData(0,'..') do not end the value.
        /// </summary>
        private int parenDepth = 0;
        private bool escaping = false;
        public static string BinDataName = "BinData";
        private BsonNode root = null;

        public JsonTextParser(int mode) {
            this.mode = mode;
        }

        public BsonNode GetRoot() {
            BsonNode result = root;
            return result;
        }

        public int GetPosition() {
            int result = position;
            return result;
        }

        public void Load(string input) {
            ParseFrom(input, 0);
        }

        /// <summary>
        /// Scans from start until the text ends or the state becomes 102. After that, position is
        /// the index just past the closing brace or bracket that ended the scan.
        /// </summary>
        public void ParseFrom(string input, int start) {
            state = 101;
            text = input;
            int length = input.Length;
            position = start;
            // Stopping on 102 lets a child parser end at its own closing bracket and leave the
            // rest of the shared text to its parent.
            while ((position < length)) {
                if ((state == 102)) {
                    break;
                }
                ProcessChar(input[position]);
                position++;
            }
        }

        public bool IsComplete() {
            bool result = (state == 102);
            return result;
        }

        protected internal void ProcessChar(char c) {
            HandleChar(c);
        }

        private void HandleChar(char c) {
            switch (state) {
                case 101:
                    if (IsWhitespace(c)) {
                        break;
                    }
                    // Any character other than whitespace, '{' or '[' is ignored here, so text
                    // before the first brace is skipped.
                    if ((c == '{')) {
                        state = 201;
                        StartObject();
                    }
                    else if ((c == '[')) {
                        state = 501;
                        StartArray();
                    }
                    break;
                case 501:
                    if (IsWhitespace(c)) {
                        break;
                    }
                    if ((c == ']')) {
                        state = 102;
                        break;
                    }
                    // The current character is the first character of the item, so control falls
                    // straight into 502 to handle it.
                    state = 502;
                    TakeBuffer();
                    goto case 502;
                case 502: {
                    bool[] nested = new bool[1] {false};
                    // Quote state is read before this character can change it. A quote that opens
                    // a string therefore still counts as outside quotes for the checks below, and
                    // a quote that closes one still counts as inside.
                    bool inQuotes = (quoteChar != '\0');
                    object nestedValue = null;
                    if (!inQuotes) {
                        nestedValue = ParseNestedValue(c, nested);
                    }
                    if (nested[0]) {
                        value = nestedValue;
                    }
                    else {
                        // A quote only opens or closes a string when the previous character was
                        // not a backslash inside quotes. Example: in 'a\'b' the middle quote is
                        // kept as text.
                        if (IsQuote(c) && !escaping) {
                            if ((quoteChar == '\0')) {
                                quoteChar = c;
                            }
                            else if ((quoteChar == c)) {
                                quoteChar = '\0';
                            }
                        }
                        else if ((c == '(') && !inQuotes) {
                            parenDepth++;
                        }
                        else if ((c == ')') && !inQuotes) {
                            parenDepth--;
                        }
                        // Escaping lasts for exactly one character. A second backslash clears it,
                        // so in "a\\" the final quote still closes the string.
                        escaping = inQuotes && !escaping && (c == '\\');
                        // The item's value is the nested node if one was parsed, otherwise the
                        // buffered text. It is cleared afterwards so the next item starts empty.
                        if ((c == ',') && (parenDepth == 0) && !inQuotes) {
                            state = 501;
                            AddArrayItem(((value == null) ? TakeBuffer() : value));
                            value = null;
                        }
                        else if ((c == ']') && (parenDepth == 0) && !inQuotes) {
                            state = 102;
                            AddArrayItem(((value == null) ? TakeBuffer() : value));
                            value = null;
                        }
                        else {
                            Append(c);
                        }
                    }
                    break;
                }
                // Expects a key, a closing brace or whitespace. A quote starts a quoted key; any
                // other character starts an unquoted key and falls into 202.
                case 201:
                    if (IsWhitespace(c)) {
                        break;
                    }
                    if (IsQuote(c)) {
                        state = 202;
                        quoteChar = c;
                        TakeBuffer();
                        break;
                    }
                    if ((c == '}')) {
                        state = 102;
                        break;
                    }
                    state = 202;
                    quoteChar = '\0';
                    TakeBuffer();
                    goto case 202;
                case 202:
                    // A quoted key ends at its matching quote and then waits for a colon in 302.
                    // An unquoted key ends at the colon itself and passes it on to 302.
                    if ((IsQuote(c) && (c == quoteChar))) {
                        key = TakeBuffer();
                        state = 302;
                        quoteChar = '\0';
                        break;
                    }
                    if ((IsColon(c) && (quoteChar == '\0'))) {
                        key = TakeBuffer();
                        state = 302;
                        goto case 302;
                    }
                    Append(c);
                    break;
                case 302:
                    if (IsWhitespace(c)) {
                        break;
                    }
                    // Anything but whitespace or a colon after a key is a format error, so a key
                    // such as 'a' b: 1 throws.
                    if (IsColon(c)) {
                        state = 401;
                    }
                    else {
                        ThrowInvalid("Expects a colon.");
                    }
                    break;
                case 401:
                    if (IsWhitespace(c)) {
                        break;
                    }
                    // A leading slash marks a regex literal. The same slash is then handled by
                    // 402, where it is appended and regexState moves from 1 to 2.
                    if ((c == '/')) {
                        regexState = 1;
                    }
                    state = 402;
                    TakeBuffer();
                    goto case 402;
                case 402:
                    // Outside a regex, a value follows the same quote, parenthesis and escape
                    // rules as an array item. A comma returns to 201 for the next key, and a
                    // closing brace finishes the object.
                    if ((regexState == 0)) {
                        bool[] nested = new bool[1] {false};
                        bool inQuotes = (quoteChar != '\0');
                        object nestedValue = null;
                        if (!inQuotes) {
                            nestedValue = ParseNestedValue(c, nested);
                        }
                        if (nested[0]) {
                            value = nestedValue;
                        }
                        else {
                            if (IsQuote(c) && !escaping) {
                                if ((quoteChar == '\0')) {
                                    quoteChar = c;
                                }
                                else if ((quoteChar == c)) {
                                    quoteChar = '\0';
                                }
                            }
                            else if ((c == '(') && !inQuotes) {
                                parenDepth++;
                            }
                            else if ((c == ')') && !inQuotes) {
                                parenDepth--;
                            }
                            escaping = inQuotes && !escaping && (c == '\\');
                            if ((((c == ',') && (parenDepth == 0)) && !inQuotes)) {
                                state = 201;
                                AddProperty(key, ((value == null) ? TakeBuffer() : value));
                                value = null;
                            }
                            else if ((((c == '}') && (parenDepth == 0)) && !inQuotes)) {
                                state = 102;
                                AddProperty(key, ((value == null) ? TakeBuffer() : value));
                                value = null;
                            }
                            else {
                                Append(c);
                            }
                        }
                    }
                    else {
                        // Inside a regex every character, the closing slash included, is kept in
                        // the buffer. Example: /ab\/c/ is buffered whole and ends at the last
                        // slash.
                        Append(c);
                        // The regexState 2 check comes before the 1 to 2 step, so the opening
                        // slash is never taken as the closing one.
                        if ((regexState == 2)) {
                            if ((!escaping && (c == '/'))) {
                                regexState = 0;
                            }
                            if ((c == '\\')) {
                                escaping = !escaping;
                            }
                            else {
                                escaping = false;
                            }
                        }
                        if ((regexState == 1)) {
                            regexState = 2;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// On '{' or '[' it drops any buffered text, parses the nested value with a new parser that
        /// starts at this character, and jumps ahead past it.
        /// </summary>
        protected internal object ParseNestedValue(char c, bool[] nested) {
            if (((c == '{') || (c == '['))) {
                TakeBuffer();
                JsonTextParser parser = new JsonTextParser(mode);
                parser.ParseFrom(text, position);
                // The child stops just after the closing bracket, and the caller's loop adds one.
                // Example: with '{' at index 5 and '}' at 9, the child ends at 10, position
                // becomes 9, and scanning resumes at 10.
                position = (parser.GetPosition() - 1);
                nested[0] = true;
                BsonNode node = parser.GetRoot();
                if ((c == '{')) {
                    node.Type = 3;
                }
                else {
                    node.Type = 4;
                }
                return node;
            }
            nested[0] = false;
            return ((object)(null));
        }

        private void ThrowInvalid(string message) {
            throw new BsonFormatException(("Invalid JSON markup. " + message));
        }

        private void StartObject() {
            root = new BsonNode();
            root.Type = 3;
        }

        private void StartArray() {
            root = new BsonNode();
            root.Type = 4;
        }

        /// <summary>
        /// Array items are named by their index: the first is "0", then "1", and so on, taken from
        /// the current child count.
        /// </summary>
        private void AddArrayItem(object item) {
            string name = root.ChildCount().ToString();
            BsonNode node = CreateNode(name, item, mode);
            node.Parent = root;
            root.AddChild(node);
        }

        /// <summary>
        /// Returns a nested node under the new name. Otherwise it types the trimmed text in this
        /// order: quoted string, function form, null, true or false, int, long, double, /regex/.
        /// Text that matches none of them becomes a plain string.
        /// </summary>
        private static BsonNode CreateNode(string name, object raw, int mode) {
            if ((raw is BsonNode)) {
                BsonNode existing = (BsonNode)raw;
                existing.Name = name;
                return existing;
            }
            BsonNode node = new BsonNode();
            node.Name = name;
            // Quoted text becomes type 2 with its outer quotes removed, so "'12'" stays the string
            // 12 and is not read as a number.
            string trimmed = ((string)raw).Trim();
            bool quoted = ScalarParser.IsQuoted(trimmed);
            if (quoted) {
                node.Type = 2;
                node.Value = ScalarParser.Unquote(trimmed);
                return node;
            }
            string[] parts = new string[2] {((string)null), ((string)null)};
            // Each known function name sets its own type code. ISODate and Timestamp values are
            // stored as text holding the parsed number. An unknown name throws
            // BsonFormatException.
            if (ScalarParser.TryParseFunction(trimmed, parts)) {
                string function = parts[0];
                string argument = parts[1];
                if (function.Equals(JsonTextParser.ObjectIdName)) {
                    node.Type = 7;
                    node.Value = argument;
                }
                else if (function.Equals(JsonTextParser.IsoDateName)) {
                    node.Type = 9;
                    node.Value = string.Concat(BsonDateTimeUtility.ParseToUnixMillis(argument));
                }
                else if (function.Equals(JsonTextParser.TimestampName)) {
                    node.Type = 17;
                    node.Value = string.Concat(BsonDateTimeUtility.ParseTimestamp(argument));
                }
                else if (function.Equals(JsonTextParser.NumberIntName)) {
                    node.Type = 16;
                    node.Value = argument;
                }
                else if (function.Equals(JsonTextParser.NumberLongName)) {
                    node.Type = 18;
                    node.Value = argument;
                }
                else if (function.Equals(JsonTextParser.BinDataName)) {
                    node.Type = 5;
                    string[] binParts = StringUtility.t(argument, ",");
                    int subtype = int.Parse(binParts[0]);
                    string data = binParts[1].Trim();
                    node.Value = ScalarParser.Unquote(data);
                }
                else {
                    throw new BsonFormatException(("The function is not defined.\'" + function + "\'"));
                }
                return node;
            }
            else if (trimmed.Equals(JsonTextParser.NullName)) {
                node.Type = 10;
                node.Value = JsonTextParser.NullName;
                return node;
            }
            else if ((trimmed.Equals(JsonTextParser.TrueName) || trimmed.Equals(JsonTextParser.FalseName))) {
                node.Type = 8;
                node.Value = trimmed;
                return node;
            }
            else {
                // The numeric attempts go from narrowest to widest. Example: "42" gives type 16,
                // "3000000000" overflows int and gives type 18, and "1.5" gives type 1 through
                // invariant-culture double parsing.
                try {
                    int.Parse(((string)raw));
                    node.Value = ((string)raw);
                    node.Type = 16;
                    return node;
                }
                catch (Exception) {
                }
                try {
                    long.Parse(((string)raw));
                    node.Value = ((string)raw);
                    node.Type = 18;
                    return node;
                }
                catch (Exception) {
                }
                try {
                    double.Parse(((string)raw), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                    node.Type = 1;
                    node.Value = ((string)raw);
                    return node;
                }
                catch (Exception) {
                }
                // Example: "/ab/" becomes type 11 with value "ab". A lone "/" or "abc" stays a
                // plain string of type 2.
                if ((((string)raw).Length < 2 || !((string)raw).StartsWith("/") || !((string)raw).EndsWith("/"))) {
                    node.Type = 2;
                    node.Value = ((string)raw);
                    return node;
                }
                else {
                    node.Type = 11;
                    node.Value = ((string)raw).Substring(1, (((string)raw).Length - 2));
                    return node;
                }
            }
        }

        /// <summary>
        /// The key is trimmed, and a null or blank key drops the property without error.
        /// </summary>
        private void AddProperty(string name, object item) {
            name = ((name == null) ? "" : name.Trim());
            if ((name.Length > 0)) {
                BsonNode node = CreateNode(name, item, mode);
                node.Parent = root;
                root.AddChild(node);
            }
        }

        private void Append(char c) {
            buffer.MN(c);
        }

        /// <summary>
        /// Returns the buffered text and empties the buffer, so each key or value starts from
        /// nothing.
        /// </summary>
        private string TakeBuffer() {
            string result = null;
            if ((buffer != null)) {
                result = buffer.ToString();
            }
            buffer.t(0);
            return result;
        }

        private static bool IsColon(char c) {
            return (c == ':');
        }

        private static bool IsWhitespace(char c) {
            return ((((c == ' ') || (c == '\t')) || (c == '\n')) || (c == '\r')) || (c == '\f');
        }

        private static bool IsSingleQuote(char c) {
            return (c == '\'');
        }

        private static bool IsDoubleQuote(char c) {
            return (c == '"');
        }

        private static bool IsQuote(char c) {
            bool result = (JsonTextParser.IsSingleQuote(c) || JsonTextParser.IsDoubleQuote(c));
            return result;
        }

        /// <summary>
        /// Helpers that read the trimmed text of one scalar value for CreateNode.
        /// </summary>
        internal static class ScalarParser {

            public static bool IsQuoted(string text) {
                if (((text != null) && (text.Length >= 2))) {
                    char first = text[0];
                    char last = text[(text.Length - 1)];
                    return (((first == '\'') || (first == '"')) && (first == last));
                }
                return false;
            }

            public static string Unquote(string text) {
                if (ScalarParser.IsQuoted(text)) {
                    return StringUtility.f(text, 1, (text.Length - 1));
                }
                return text;
            }

            /// <summary>
            /// Splits name(argument) at the first '(' and the last ')', so nested parentheses stay
            /// inside the argument. It fills parts[0] and parts[1] and returns true on a match.
            /// </summary>
            public static bool TryParseFunction(string text, string[] parts) {
                if ((text != null)) {
                    int open = text.IndexOf("(");
                    int close = text.LastIndexOf(")");
                    // The name needs at least two characters before '('. Example: "ObjectId('5f')"
                    // has open at 8 and matches; "(1)" and "a(1)" do not.
                    if (((1 < open) && (open < close))) {
                        parts[0] = StringUtility.f(text, 0, open).Trim();
                        string argument = StringUtility.f(text, (open + 1), close).Trim();
                        char first = ((argument.Length > 0) ? argument[0] : '\0');
                        char last = ((argument.Length > 0) ? argument[(argument.Length - 1)] : '\0');
                        // Since first must equal last, this strips only a matching pair of single
                        // or double quotes around the argument.
                        if (((first == last) && ((first == '\'') || (last == '"')))) {
                            argument = StringUtility.f(argument, 1, (argument.Length - 1));
                        }
                        parts[1] = argument;
                        return true;
                    }
                }
                return false;
            }
        }
    }

    /// <summary>
    /// Message table for errors: each known text maps to itself. Instance is the shared copy that
    /// CreateError passes on.
    /// </summary>
    internal class ErrorMessages2 : ErrorBase {

        public static ErrorMessages2 Instance = new ErrorMessages2();
        private ColumnMap<string, string> messages = null;

        protected internal ErrorMessages2() {
            messages = new ColumnMap<string, string>();
            messages.j("Invalid JSON markup.", "Invalid JSON markup.");
            messages.j("Expects a colon.", "Expects a colon.");
            messages.j("Expects a quote.", "Expects a quote.");
            messages.j("The function is not defined.", "The function is not defined.");
            messages.j("The BSON message is invalid.", "The BSON message is invalid.");
            messages.j("The element name can\'t be empty.", "The element name can\'t be empty.");
            messages.j("The element is not supported.", "The element is not supported.");
            messages.j("The element is Deprecated.", "The element is Deprecated.");
            messages.j("\'{0}\' is invalid value for type \'{1}\'.", "\'{0}\' is invalid value for type \'{1}\'.");
            messages.j("The key can\'t be empty.", "The key can\'t be empty.");
            messages.j("The type is not supported. ({0})", "The type is not supported. ({0})");
            messages.j("The types do not match. ", "The types do not match. ");
            messages.j("The element doesn\'t exist. ", "The element doesn\'t exist. ");
            messages.j("Cannot read bytes from the stream.", "Cannot read bytes from the stream.");
            messages.j("Cannot write bytes to the stream.", "Cannot write bytes to the stream.");
            messages.j("The index is out of range.", "The index is out of range.");
            messages.j("The object type is not supported.", "The object type is not supported.");
        }

        /// <summary>
        /// Returns the stored text only when the locale equals ResourceLocalizer.n and
        /// StringHelper.JJ does not reject the lookup result. Otherwise the message comes back
        /// unchanged.
        /// </summary>
        public string Localize(string locale, string message) {
            string result = message;
            if (locale.Equals(ResourceLocalizer.n)) {
                string localized = messages.U(message);
                if (!StringHelper.JJ(localized)) {
                    result = localized;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the exception through ResourceLocalizer.N with the shared Instance, so message
        /// lookup goes through this table.
        /// </summary>
        public static ServerVersionException CreateError(string locale, string message, params object[] args) {
            ServerVersionException error = ResourceLocalizer.N(ErrorMessages2.Instance, locale, message, args);
            return error;
        }
    }
}
