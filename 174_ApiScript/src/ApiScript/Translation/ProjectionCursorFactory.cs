/*
 * Turns a shell-style find command and its replies into rows. ProjectionCursorFactory picks the
 * writer for each reply batch: a RowBinder when its table reports IsArrayObject, otherwise a
 * RowMaterializer. FindCommandRunner builds a query message for a collection on first use, then
 * getMore messages, and hands out reply elements one at a time. ShellCommandParser checks that a
 * command starts with db and holds a find(...) call, then builds a FindCommand, which splits the
 * arguments into filter and projection and can parse the projection into ProjectionField entries.
 */
namespace ApiScript.Translation {

        /**
     * Creates the row writers for projected fields.
     */
    internal sealed class ProjectionCursorFactory : CursorFactory {
        private readonly FieldPathNode rootNode;
        private readonly FieldPathNode[] nodes;
        private readonly FieldPathNode[] extraNodes;

        /** Table whose rows are read. */
        private readonly TableReference table;

        /// <summary>
        /// Both public constructors end here. table may be null, and then CreateCursor always
        /// builds a RowMaterializer.
        /// </summary>
        private ProjectionCursorFactory(ConnectionSettings settings, TableReference table, FieldPathNode rootNode, FieldPathNode[] nodes, FieldPathNode[] extraNodes) {
            this.table = table;
            base.context = settings;
            this.rootNode = rootNode;
            this.nodes = nodes;
            this.extraNodes = extraNodes;
        }

        public ProjectionCursorFactory(ConnectionSettings settings, FieldPathNode rootNode, FieldPathNode[] nodes, FieldPathNode[] extraNodes)
                : this(settings, (TableReference)null, rootNode, nodes, extraNodes) {}

        /// <summary>
        /// Takes the root node from table.Path, so this overload needs a non-null table.
        /// </summary>
        public ProjectionCursorFactory(ConnectionSettings settings, TableReference table, FieldPathNode[] nodes, FieldPathNode[] extraNodes)
                : this(settings, table, table.Path, nodes, extraNodes) {}

        /**
         * Creates the writer for the given buffer.
         */
        internal override ValueWriterBase CreateCursor(IMessageBuffer buffer) {
            // CursorFetcher calls this once per reply batch with that batch's new MessageBuffer,
            // so each batch gets its own writer. The writer type depends only on table, so it is
            // the same for all batches of one factory.
            ValueWriterBase result;

            if (table == null || !table.IsArrayObject()) {
                result = new RowMaterializer(base.context, buffer, rootNode, nodes, extraNodes);
            } else {
                result = new RowBinder(base.context, buffer, rootNode, nodes, extraNodes);
            }

            return result;
        }
    }

    /**
     * Reads the documents of a collection in batches.
     */
    internal sealed class FindCommandRunner : ISampleSource {
        /**
         * Fields to return.
         */
        private readonly DocumentList<Document> fields;

        /**
         * Reply of the last request.
         */
        private BsonTreeWriter reply;

        private readonly MongoConnection connection;
        private readonly string databaseName;
        private readonly string collectionName;

        public FindCommandRunner(MongoConnection connection, string databaseName, string collectionName)
                : this(connection, databaseName, collectionName, new DocumentList<Document>()) {}

        public FindCommandRunner(MongoConnection connection, string databaseName, string collectionName, DocumentList<Document> fields) {
            this.connection = connection;
            this.fields = fields;
            this.databaseName = databaseName;
            this.collectionName = collectionName;
        }

        /// <summary>
        /// GetResult reads reply without a null check, so this must be called first. The first call
        /// builds and sends the query from fields; later calls keep using that reply until it has
        /// no elements.
        /// </summary>
        public bool HasNextBatch() {
            if (this.reply == null) {
                // With an empty query, only the given fields are requested.
                QueryState state = new QueryState((CommandContext)null);
                state.FY(fields);
                FindCommandBase command = new FindCommandBase(null, this.connection.GetSettings(), new PathBuilder());
                command.ApplyContext(state);
                this.reply = new CommandClient(this.connection).BuildQueryMessage(this.databaseName, collectionName,
                        command.GetRequestBytes(), command.GetResponseBytes(), 0, 0);
            }

            if (this.reply.HasElements()) {
                return true;
            } else {
                // When the reply reports IsEmpty, no getMore is sent and the method returns false.
                // Otherwise one getMore built with reply.GetId() replaces reply, and that new
                // reply's element check decides the result.
                if (this.reply.IsEmpty()) {
                    return false;
                }
                this.reply = new CommandClient(this.connection).BuildGetMoreMessage(this.databaseName, collectionName, 0, this.reply.GetId());
                return this.reply.HasElements();
            }
        }
        public BsonNode GetResult() {
            BsonNode node = this.reply.TakeElement();
            return node;
        }
    }

    /**
     * Parses a find command written in shell syntax.
     */
    internal sealed class ShellCommandParser {
        private readonly string command;

        private wkN tokens;
        private ParsedCommand parsed;

        public ShellCommandParser(string command) {
            this.command = command;
        }

        private bool HasMoreTokens() {
            bool result;
            result = tokens.Vk();
            return result;
        }

        public void Parse() {

            // LastIndexOf finds the final ".json()", and only the text before it is split into
            // tokens. isJson later becomes the FindCommand's hasCursor flag.
            int jsonIndex = command.LastIndexOf(".json()");
            bool isJson = false;
            if (jsonIndex != -1) {
                string text = command;
                tokens = new wkN(StringUtility.f(text, 0, jsonIndex), ".");
                isJson = true;
            } else {
                tokens = new wkN(command, ".");
            }

            // The first token must pass the "db" check; an empty command fails the same way.
            if (!this.HasMoreTokens() || !StringHelper.ke("db", tokens.E())) {
                throw new ServerVersionException("ShellCmdParser", "The command must start with the 'db' keyword.");
            }

            ChunkList<string> prefix = new ChunkList<string>();
            PathBuilder findCall = new PathBuilder();

            // Tokens before the first one starting with "find(" go to prefix. From that token on,
            // tokens are collected into findCall until one ends with ")", which stops the loop.
            while (this.HasMoreTokens()) {
                string token = tokens.E();
                if (token.StartsWith("find(")) {
                    findCall.MN(token);
                    if (token.EndsWith(")")) {
                        break;
                    }
                } else {
                    if (findCall.c() > 0) {
                        // Tokens after the find call are rejoined with the same "." that was given
                        // to wkN as the separator, so the arguments are rebuilt with their dots.
                        findCall.MN(".").MN(token);
                        if (token.EndsWith(")")) {
                            break;
                        }
                    } else {
                        prefix.Add(token);
                    }
                }
            }

            // Rejected when no token starting with "find(" was seen, or when tokens.n() holds
            // after the loop.
            if (tokens.n() || findCall.c() == 0) {
                throw new ServerVersionException("ShellCmdParser", "Only the find command is currently supported.");
            }

            string findText = findCall.ToString();
            // Reached when the tokens ran out before one ending in ")" was seen.
            if (!findText.EndsWith(")")) {
                throw new ServerVersionException("ShellCmdParser", StringHelper.CF("The command '{0}' is missing closing symbol ')'.", new string[] { findText }));
            }

            // The arguments are passed from just after the first "(" up to findText.Length - 1,
            // which is the position of the closing ")" checked above.
            parsed = new FindCommand(prefix, StringUtility.f(findText, findText.IndexOf("(") + 1, findText.Length - 1), isJson);
        }

        public ParsedCommand GetParsed() {
            ParsedCommand result = parsed;
            return result;
        }

        /// <summary>
        /// Splits find arguments on commas outside any {...} pair; only '{' and '}' change the
        /// depth. Example: "{a:1,b:2},{c:1}" gives "{a:1,b:2}" and "{c:1}". The separating comma is
        /// dropped and surrounding spaces are kept.
        /// </summary>
        public static string[] SplitArguments(string text) {
            int depth = 0;
            ChunkList<string> parts = new ChunkList<string>();
            PathBuilder builder = new PathBuilder();

            for (int t = 0; text != null && t < text.Length; t++) {
                char ch = text[t];
                if ('{' == ch) {
                    depth++;
                }
                if ('}' == ch) {
                    depth--;
                }

                // if we get "," and it is not in a subdocument
                if (',' == ch && 0 == depth) {
                    parts.Add(builder.ToString());
                    builder.t(0);
                } else {
                    builder.MN(ch);
                }
            }

            if (builder.c() > 0) {
                parts.Add(builder.ToString());
            }

            return parts.L(typeof(string));
        }
    }

    /**
     * A command parsed from shell syntax.
     */
    internal abstract class ParsedCommand {
        protected internal ChunkList<string> fields;

        protected internal ParsedCommand(ChunkList<string> fields) {
            this.fields = fields;
        }

        /**
         * Gets the parts of the command before the find call.
         */
        public ChunkList<string> GetFields() {
            ChunkList<string> result = fields;
            return result;
        }
    }

    /**
     * A find command with its filter and projection.
     */
    internal sealed class FindCommand : ParsedCommand {
        private string filter;
        private string projection;
        private bool hasCursor;

        /// <summary>
        /// Filter and projection default to "{}" and are replaced by the first and second argument
        /// when present; any further arguments are ignored.
        /// </summary>
        public FindCommand(ChunkList<string> fields, string arguments, bool hasCursor) : base(fields) {
            filter = "{}";
            projection = "{}";
            this.hasCursor = hasCursor;
            string[] parts = ShellCommandParser.SplitArguments(arguments);
            // The first argument is the filter, the second the projection.
            if (parts != null) {
                if (parts.Length > 1) {
                    filter = parts[0];
                    projection = parts[1];
                } else if (parts.Length > 0) {
                    filter = parts[0];
                }
            }
        }

        public FindCommand(ChunkList<string> fields, string filter, string projection) : base(fields) {
            this.filter = filter;
            this.projection = projection;
        }

        public string GetFilter() {
            string result = this.filter;
            return result;
        }

        public string GetProjection() {
            string result = projection;
            return result;
        }

        /// <summary>
        /// Walks the projection text character by character as a small state machine. Example
        /// "{a:1,b:0}": '{' starts names and "a" is collected. ':' moves to the value and '1' ends
        /// it. ',' stores a and starts the next name. '0' marks b as excluded, and '}' stores b and
        /// ends the walk.
        /// </summary>
        public ChunkList<ProjectionField> ParseProjection() {
            int last = projection.Length - 1;

            const int expectOpen = 1;
            const int inName = 2;
            const int inValue = 3;
            const int endField = 4;
            const int done = 5;

            int state = expectOpen;
            ProjectionField field = null;
            ChunkList<ProjectionField> result = new ChunkList<ProjectionField>();

            for (int index = 0; index <= last; index++) {
                char ch = projection[index];
                if (state == expectOpen) {
                    if (ch == '{') {
                        state = inName;
                    }
                } else if (state == inName) {
                    if (ch == ':') {
                        state = inValue;
                    } else if (ch == ',') {
                        state = endField;
                        // Stepping back makes the loop read the same comma again in the endField
                        // state. That stores a field written without a value, such as a in "{a,
                        // b:1}", as included.
                        index--;
                    } else if (ch == '}') {
                        state = done;
                    } else {
                        // Start a new field.
                        if (field == null && !char.IsWhiteSpace(ch)) {
                            field = new ProjectionField();
                        }

                        if (field != null) {
                            // A double quote is dropped unless the next character is also a double
                            // quote, so a name written in double quotes is stored without them.
                            if (ch == '"') {
                                if (index + 1 <= last && projection[index + 1] == '"') { // An empty name "" is kept.
                                    field.text += ch;
                                }
                            } else {
                                field.text += ch;
                            }
                        }
                    }
                } else if (state == inValue) {
                    // A value of 0 excludes the field.
                    if (char.IsDigit(ch)) {
                        // Non-digits after ':' are skipped and only the first digit counts, so ":
                        // 1" acts like ":1".
                        if (ch == '0') {
                            field.include = false;
                        }

                        state = endField;
                    }
                } else if (state == endField) {

                    SharedHelpers.RequireNotNull<ProjectionField>(field, "field");

                    result.Add(field);
                    field = null;
                    // The character right after the value digit must be ',' or '}'. Anything else,
                    // a space included, throws ArgumentException after the field has been added.
                    if (ch == ',') {
                        state = inName;
                    } else if (ch == '}') {
                        state = done;
                    } else {
                        throw new System.ArgumentException(StringHelper.CF("Invalid projection '{0}'.", new string[] { projection }));
                    }
                }
            }

            ChunkList<ProjectionField> fields = result;
            return fields;
        }

        public bool HasCursor() {
            bool result = hasCursor;
            return result;
        }
    }

    /// <summary>
    /// The defaults describe an included field with no text yet. ParseProjection appends to text
    /// and clears include for a value of 0.
    /// </summary>
    internal sealed class ProjectionField {
        internal string text = "";
        internal bool include = true;
    }
}
