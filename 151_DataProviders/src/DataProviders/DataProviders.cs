/*
 * Parses and models file-system, PUT ... INTO and USE CATALOG statements, rewrites column types
 * and table references for the DatabricksQL dialect, renders SQL text, decides which query parts
 * are pushed to the server, wraps result readers, and runs the OAuth sign-in flows. The statement
 * classes re-tokenize their own text after turning backslashes into forward slashes, then keep
 * only the tokens they need. DatabricksSqlDialect owns a DatabricksSqlFormatter and forwards its
 * quoting and qualification switches to it. Each authenticator picks a flow from the connection's
 * AuthScheme, and the flow either builds an authorize URL or exchanges tokens using a config
 * object built from context settings and connection values. Results are written back into the
 * context settings and saved.
 */
namespace DataProviders {
   /// <summary>
   /// Keeps the full statement text and one path token; ToString gives back the original text, not
   /// a rebuilt one.
   /// </summary>
   internal class FileSystemStatement : SqlStatement {
      private string statementText;
      private string targetPath;
      /// <summary>
      /// Reads the whole statement from the given reader, then parses a fresh reader over the
      /// slash-normalized copy. Two tokens are skipped before the search for PATH starts, and the
      /// token right after PATH becomes the target path. statementText keeps the text as read, with
      /// its backslashes, and only the parsed path uses forward slashes.
      /// </summary>
      public FileSystemStatement(TokenReader reader, SqlDialect dialect) : base(dialect) {
         while (!reader.HasNext()) {
            reader.ReadToken();
         }
         statementText = reader.GetText();
         // Re-tokenizing the normalized copy means the path token is taken with forward slashes
         // whatever separators the user typed.
         reader = new TokenReader(NormalizeSlashes(statementText));
         reader.ReadToken();
         reader.ReadToken();
         reader.SkipUntil("PATH");
         Token token = reader.ReadToken();
         targetPath = token.text;
         while (!reader.HasNext()) {
            reader.ReadToken();
         }
      }
      /// <summary>
      /// Only used by Clone, which passes a null dialect and then fills every field through
      /// CopyFrom.
      /// </summary>
      protected internal FileSystemStatement(SqlDialect dialect) : base(dialect) {
      }
      /// <summary>
      /// Double backslashes are replaced before single ones, so an escaped pair becomes a single
      /// slash rather than two. For example a\\b (two backslashes) gives a/b, and C:\data\f.csv
      /// gives C:/data/f.csv.
      /// </summary>
      private string NormalizeSlashes(string text) {
         if (text.Contains("\\\\")) {
            text = text.Replace("\\\\", "/");
         }
         if (text.Contains("\\")) {
            text = text.Replace("\\", "/");
         }
         return text;
      }
      public string GetTargetPath() {
         return targetPath;
      }
      /// <summary>
      /// Does nothing, so visitors never descend into this statement.
      /// </summary>
      public override void Accept(IVisitorSink visitor) {
      }
      public override object Clone() {
         FileSystemStatement copy = new FileSystemStatement(null);
         copy.CopyFrom(this);
         return copy;
      }
      /// <summary>
      /// The cast assumes the source is a FileSystemStatement and throws InvalidCastException for
      /// any other CommandParameters.
      /// </summary>
      protected override void CopyFrom(CommandParameters source) {
         base.CopyFrom(source);
         FileSystemStatement other = (FileSystemStatement)source;
         statementText = other.statementText;
         targetPath = other.targetPath;
      }
      public override string ToString() {
         return statementText;
      }
   }
   /// <summary>
   /// A transport whose sender is a PrivateLinkReceiver, so a redirect seen during a request can be
   /// turned into an error afterwards.
   /// </summary>
   internal class ReceiverFactory : ThriftHttpTransport {
      private PrivateLinkReceiver receiver;
      public ReceiverFactory(string url, HttpRequestTemplate template, ConnectionProperties properties) : base(url, template, properties) {
      }
      /// <summary>
      /// Each call makes a new receiver and replaces the one remembered, so GetReceiver returns the
      /// most recent one and returns null if CreateSender was never called.
      /// </summary>
      public override FormBodyEncoder CreateSender() {
         receiver = new PrivateLinkReceiver();
         return receiver;
      }
      public FormBodyEncoder GetReceiver() {
         return receiver;
      }
   }
   /// <summary>
   /// Registers itself as the listener of a pending request and records an error when a redirect
   /// points at the login page with the private-link validation error. The error field is inherited
   /// and stays unchanged for any other redirect.
   /// </summary>
   internal sealed class PrivateLinkReceiver : FormBodyEncoder {
      protected internal override void Attach(PendingRequest request) {
         request.SetListener(this);
      }
      /// <summary>
      /// Clears the listener so the request stops calling back into this receiver once it is
      /// detached.
      /// </summary>
      protected internal override void Detach(PendingRequest request) {
         request.SetListener((DownloadListener)null);
      }
      /// <summary>
      /// Only the location prefix is checked and the handled array is left untouched, so redirect
      /// handling itself is not changed here. The caller must read GetException after the request
      /// to see the failure.
      /// </summary>
      public override void OnRedirect(string location, bool[] handled) {
         if (location.StartsWith("/login.html?error=private-link-validation-error")) {
            error = new NotSupportedException2("DatabricksHTTPReceiver", "Error connecting to this URL: private-link-validation-error.  Please check with your system administrator to make sure this workspace is accessible.");
         }
      }
      public NotSupportedException2 GetException() {
         return error;
      }
   }
   /// <summary>
   /// Rewrites CREATE TABLE and view column lists into server type names, and rebuilds qualified
   /// table references so the catalog part appears only when includeCatalog is set.
   /// </summary>
   internal class TypeMapper : QueryRewriter {
      internal DatabricksDataContext owner;
      private SessionSettings settings;
      private bool keepCharTypes;
      private bool includeCatalog;
      /// <summary>
      /// keepCharTypes starts false, so CHAR and VARCHAR become STRING until Configure is called
      /// with settings that ask to keep them.
      /// </summary>
      public TypeMapper(DatabricksDataContext owner, bool includeCatalog) {
         this.owner = owner;
         keepCharTypes = false;
         this.includeCatalog = includeCatalog;
      }
      public void Configure(SessionSettings settings) {
         this.settings = settings;
         keepCharTypes = settings.KeepCharTypes();
      }
      /// <summary>
      /// Other nodes go to the base visitor. For table and view nodes the current node and context
      /// are pushed, the group clause and column list are rewritten, and the saved pair is
      /// restored. This leaves the visitor's position as it was before the call, and returning true
      /// skips the base handling.
      /// </summary>
      protected override bool VisitNode(CommandParameters node) {
         if (!(node is CreateTableStatement) && !(node is ViewDefinition)) {
            return base.VisitNode(node);
         }
         SavedStates.Push(new SavedState(CurrentNode, CurrentContext));
         CurrentNode = node;
         RewriteGroupClause(node);
         // The node is cast to CreateTableStatement even when the check above matched
         // ViewDefinition, so view nodes must also be of that type to get through.
         CreateTableStatement statement = (CreateTableStatement)node;
         ExprList<FieldInfo2> columns = statement.GetColumns();
         ExprList<FieldInfo2> rewritten = this.RewriteList<FieldInfo2>(columns);
         statement.SetColumns(rewritten);
         SavedState state = SavedStates.Pop();
         CurrentContext = state.Context;
         CurrentNode = state.Node;
         return true;
      }
      /// <summary>
      /// Only references carrying raw text are rebuilt. The raw text becomes the first qualifier
      /// when includeCatalog is true and is dropped otherwise; schema, arguments, parent, source,
      /// join spec and window are carried over unchanged.
      /// </summary>
      protected override TableRef RewriteQuerySpec(TableRef table) {
         if (table.GetRawText() != null) {
            table = TableRef.ForQualified(includeCatalog ? table.GetRawText() : null, table.GetAliasName(), table.GetTableName())
               .WithSchemaName(table.GetSchemaName())
               .WithArguments(table.GetArguments())
               .WithParent(table.GetParent())
               .WithSource(table.GetSource())
               .WithJoinSpec(table.GetJoinSpec())
               .WithWindow(table.GetWindow())
               .Build();
         }
         return base.RewriteQuerySpec(table);
      }
      /// <summary>
      /// Maps type names case-insensitively (BIT to BOOLEAN, TIME or DATETIME to TIMESTAMP,
      /// NVARCHAR, TEXT, LONGTEXT and UUID to STRING, binary kinds to BINARY) and clears the size
      /// unless the type takes precision or is a kept CHAR or VARCHAR. For example VARCHAR(20)
      /// becomes STRING with no size, while DECIMAL(10,2) keeps its size.
      /// </summary>
      protected override FieldInfo2 RewriteColumnRef(FieldInfo2 column) {
         string typeName = KeywordValidator.ToUpper(column.TypeName);
         bool keepSize = false;
         if (typeName.Equals("BIT")) {
            column.TypeName = "BOOLEAN";
         } else if (typeName.Equals("TIME") || typeName.Equals("DATETIME")) {
            column.TypeName = "TIMESTAMP";
         } else if (typeName.Equals("CHAR") || typeName.Equals("VARCHAR")) {
            if (keepCharTypes) {
               keepSize = true;
            } else {
               column.TypeName = "STRING";
            }
         } else if (typeName.Equals("NVARCHAR") || typeName.Equals("TEXT") || typeName.Equals("LONGTEXT") || typeName.Equals("UUID")) {
            column.TypeName = "STRING";
         } else if (typeName.Equals("VARBINARY") || typeName.Equals("LONGVARBINARY") || typeName.Equals("BLOB")) {
            column.TypeName = "BINARY";
         }
         // Uses the original upper-cased name, not the rewritten one, so DECIMAL, NUMERIC and DEC
         // keep their size and every other type loses it unless keepSize was set above.
         bool hasSize = typeName.Equals("DECIMAL") || typeName.Equals("NUMERIC") || typeName.Equals("DEC") || keepSize;
         if (!hasSize) {
            column.Size = "";
         }
         return base.RewriteColumnRef(column);
      }
   }
   /// <summary>
   /// Models PUT source INTO destination with an optional OVERWRITE, parsed from slash-normalized
   /// text while keeping the original text for ToString.
   /// </summary>
   internal class PutIntoStatement : SqlStatement {
      private string statementText;
      private string sourcePath;
      private string destinationPath;
      private bool overwrite;
      /// <summary>
      /// After normalizing slashes the reader skips to PUT and takes the next token as the source,
      /// then skips to INTO and takes the next token as the destination. One more token is read and
      /// compared with OVERWRITE case-sensitively. For example PUT 'C:\in\a.csv' INTO '/dest/a.csv'
      /// OVERWRITE gives source 'C:/in/a.csv' and sets overwrite.
      /// </summary>
      public PutIntoStatement(TokenReader reader, SqlDialect dialect) : base(dialect) {
         while (!reader.HasNext()) {
            reader.ReadToken();
         }
         statementText = reader.GetText();
         reader = new TokenReader(NormalizeSlashes(statementText));
         reader.SkipUntil("PUT");
         Token token = reader.ReadToken();
         sourcePath = token.text;
         reader.SkipUntil("INTO");
         token = reader.ReadToken();
         destinationPath = token.text;
         // When the statement ends after the destination, the token read here is whatever the
         // reader returns at the end, and overwrite stays false unless its text equals OVERWRITE.
         token = reader.ReadToken();
         if (token.text.Equals("OVERWRITE")) {
            overwrite = true;
         }
         while (!reader.HasNext()) {
            reader.ReadToken();
         }
      }
      protected internal PutIntoStatement(SqlDialect dialect) : base(dialect) {
      }
      /// <summary>
      /// Same replacement order as in FileSystemStatement: double backslashes first, then single
      /// ones, each becoming one forward slash.
      /// </summary>
      private string NormalizeSlashes(string text) {
         if (text.Contains("\\\\")) {
            text = text.Replace("\\\\", "/");
         }
         if (text.Contains("\\")) {
            text = text.Replace("\\", "/");
         }
         return text;
      }
      /// <summary>
      /// Throws for a null or empty path first, then for a path that KeywordValidator.IsFile
      /// rejects, so callers get one of two distinct messages.
      /// </summary>
      public void ValidateLocalPath(string path) {
         if (KeywordValidator.IsNullOrEmpty(path)) {
            throw new NotSupportedException2("DatabricksPutIntoStatement", "Local path cannot be empty");
         }
         if (!KeywordValidator.IsFile(path)) {
            throw new NotSupportedException2("DatabricksPutIntoStatement", "'" + path + "' is not a file");
         }
      }
      /// <summary>
      /// Returns the token read after PUT.
      /// </summary>
      public string GetVolumePath() {
         return sourcePath;
      }
      /// <summary>
      /// The source already uses forward slashes, which Path.GetFileName treats as a separator, so
      /// this returns the last segment, for example a.csv from C:/in/a.csv.
      /// </summary>
      public string GetFileName() {
         return System.IO.Path.GetFileName(sourcePath);
      }
      /// <summary>
      /// Returns the token read after INTO.
      /// </summary>
      public string GetTargetTable() {
         return destinationPath;
      }
      public bool IsOverwrite() {
         return overwrite;
      }
      public override void Accept(IVisitorSink visitor) {
      }
      public override object Clone() {
         PutIntoStatement copy = new PutIntoStatement(null);
         copy.CopyFrom(this);
         return copy;
      }
      /// <summary>
      /// Copies all four parsed fields so a clone needs no reparsing; the cast throws if the source
      /// is not a PutIntoStatement.
      /// </summary>
      protected override void CopyFrom(CommandParameters source) {
         base.CopyFrom(source);
         PutIntoStatement other = (PutIntoStatement)source;
         statementText = other.statementText;
         sourcePath = other.sourcePath;
         destinationPath = other.destinationPath;
         overwrite = other.overwrite;
      }
      public override string ToString() {
         return statementText;
      }
   }
   /// <summary>
   /// Names the dialect and owns the formatter that does the rendering; the setters below only
   /// forward flags to that formatter.
   /// </summary>
   internal class DatabricksSqlDialect : ColumnNamer {
      private DatabricksSqlFormatter formatter;
      private HiveSession session;
      /// <summary>
      /// The formatter is created with this dialect and the session, installed, and then the
      /// backtick quote style is applied.
      /// </summary>
      public DatabricksSqlDialect(HiveSession session, SqlDialect dialect) : base(dialect) {
         this.session = session;
         formatter = new DatabricksSqlFormatter(this, session);
         SetFormatter(formatter);
         SetQuoteStyle(QuoteStyle);
      }
      /// <summary>
      /// The copy gets a new formatter with all three flags false; the formatter's CreateNamer is
      /// the path that carries the flags over.
      /// </summary>
      public override ColumnNamer CreateCopy() {
         return new DatabricksSqlDialect(session, GetDialect());
      }
      public override string GetDialectName() {
         return "DatabricksQL";
      }
      public void WriteColumns(ExprList<ExprNode> columns, SqlStringBuilder builder) {
         formatter.AppendList(columns, builder);
      }
      public void WriteColumnsDelimited(ExprList<ExprNode> columns, SqlStringBuilder builder, string delimiter) {
         formatter.AppendDelimited(columns, builder, delimiter);
      }
      public void SetQuotedNames(bool value) {
         formatter.SetQuoteNames(value);
      }
      public void SetBacktickQuotes(bool value) {
         formatter.SetUseBackticks(value);
      }
      public void SetQualifyTables(bool value) {
         formatter.SetQualifyTables(value);
      }
      /// <summary>
      /// Identifiers are wrapped in backticks and parameters are written with an @ prefix; the
      /// boolean switches are passed to FormatOptions as they stand.
      /// </summary>
      public static FormatOptions QuoteStyle = new FormatOptions("`{0}`", "@{0}", true, false, true, false, false);
   }
   /// <summary>
   /// Renders table names, column references, literals, ORDER BY and TRIM. Three flags control
   /// quoting of literals, backtick use and catalog qualification. The two builders are instance
   /// fields reused across calls and cleared at the start of each use.
   /// </summary>
   internal sealed class DatabricksSqlFormatter : IdentifierHelper {
      protected internal HiveSession connection = null;
      private bool quoteNames = false;
      private bool useBackticks = false;
      private bool qualifyTables = false;
      /// <summary>
      /// Reused for date-time literals by FormatLiteral and cleared before each use.
      /// </summary>
      private SqlStringBuilder literalBuffer = new SqlStringBuilder(64);
      /// <summary>
      /// Reused by EscapeString and cleared before each use, so two escapes must not be built on
      /// the same formatter at once.
      /// </summary>
      private SqlStringBuilder escapeBuffer = new SqlStringBuilder(4096);
      public DatabricksSqlFormatter(ColumnNamer namer, HiveSession session) : base(namer) {
         ApplyQuoteStyle(DatabricksSqlDialect.QuoteStyle);
         connection = session;
      }
      /// <summary>
      /// Ignores the dialect argument and always builds a DatabricksQL namer.
      /// </summary>
      public override ColumnNamer CreateNamer(SqlDialect dialect) {
         return CreateNamer("DatabricksQL");
      }
      /// <summary>
      /// Builds a new dialect over the same session and copies this formatter's three flags into
      /// it, unlike DatabricksSqlDialect.CreateCopy which starts them all false.
      /// </summary>
      public override ColumnNamer CreateNamer(string name) {
         DatabricksSqlDialect dialect = new DatabricksSqlDialect(connection, Namer.GetDialect());
         dialect.SetQuotedNames(quoteNames);
         dialect.SetBacktickQuotes(useBackticks);
         dialect.SetQualifyTables(qualifyTables);
         return dialect;
      }
      /// <summary>
      /// Yields an empty string unless the current statement is a QueryScope or MergeParser.
      /// Otherwise it returns the table's schema name, normalized and quoted, which callers then
      /// use as the prefix for columns.
      /// </summary>
      public override string FormatColumnReference(TableRef table) {
         if (!(Statement is QueryScope) && !(Statement is MergeParser)) {
            return "";
         }
         SqlStringBuilder builder = new SqlStringBuilder();
         string name = IdentifierHelper.Normalize(table.GetSchemaName(), GetNamingOptions());
         builder.Append(Quoter.Quote(name));
         return builder.ToString();
      }
      /// <summary>
      /// Appends the reference from FormatColumnReference after a space only when the table is not
      /// renamed and has no source; a renamed or sourced table gets just the base text.
      /// </summary>
      protected internal override string FormatTableReference(TableRef table) {
         SqlStringBuilder builder = new SqlStringBuilder();
         builder.Append(base.FormatTableReference(table));
         if (!table.IsRenamed() && table.GetSource() == null) {
            builder.Append(" ").Append(FormatColumnReference(table));
         }
         return builder.ToString();
      }
      /// <summary>
      /// Joins the raw text (only when qualifyTables is set), the alias name and the table name
      /// with dots, normalizing and quoting each part. A dot is added only once something is
      /// already written. For example raw cat, alias s and table t give three quoted parts joined
      /// by dots, while an empty table name adds nothing.
      /// </summary>
      public override string FormatTableName(TableRef table) {
         SqlStringBuilder builder = new SqlStringBuilder();
         string name;
         if (qualifyTables && table.GetRawText() != null) {
            name = IdentifierHelper.Normalize(table.GetRawText(), GetNamingOptions());
            builder.Append(Quoter.Quote(name));
         }
         if (table.GetAliasName() != null) {
            if (builder.Length() > 0) {
               builder.Append(".");
            }
            name = IdentifierHelper.Normalize(table.GetAliasName(), GetNamingOptions());
            builder.Append(Quoter.Quote(name));
         }
         if (table.GetTableName() != null && table.GetTableName() != "") {
            if (builder.Length() > 0) {
               builder.Append(".");
            }
            name = IdentifierHelper.Normalize(table.GetTableName(), GetNamingOptions());
            builder.Append(Quoter.Quote(name));
         }
         return builder.ToString();
      }
      /// <summary>
      /// Joins formatted items with a comma and space; a null list gives an empty string.
      /// </summary>
      public override string FormatExpressionList(ExprList<ExprNode> items) {
         SqlStringBuilder builder = new SqlStringBuilder();
         if (items != null) {
            foreach (ExprNode item in items) {
               if (builder.Length() > 0) {
                  builder.Append(", ");
               }
               builder.Append(this.FormatExpression(item));
            }
         }
         return builder.ToString();
      }
      /// <summary>
      /// With no table, or one whose column reference is empty, the output is only the quoted
      /// column name, because the dot is added only after text already written.
      /// </summary>
      public override string FormatColumnRef(ColumnRef column) {
         SqlStringBuilder builder = new SqlStringBuilder();
         TableRef table = column.GetTable();
         if (table != null) {
            builder.Append(FormatColumnReference(table));
         }
         if (builder.Length() > 0) {
            builder.Append(".");
         }
         string name = IdentifierHelper.Normalize(column.GetName(), GetNamingOptions());
         builder.Append(Quoter.Quote(name));
         return builder.ToString();
      }
      /// <summary>
      /// Spark dialect uses the base rendering. Otherwise ordinal column references are written by
      /// their ordinal name with the default quoting, and any direction other than Ascending is
      /// written as DESC. A null ordering is added only when the item has one, for example c DESC
      /// NULLS LAST.
      /// </summary>
      public override string FormatOrderBy(ExprList<OrderItem> items) {
         if (HiveMetadataClient.IsSparkDialect) {
            return base.FormatOrderBy(items);
         }
         SqlStringBuilder builder = new SqlStringBuilder();
         if (items != null) {
            foreach (OrderItem item in items) {
               if (builder.Length() > 0) {
                  builder.Append(", ");
               }
               SqlExpr expression = item.GetExpression();
               if (expression is ColumnRef && ((ColumnRef)expression).IsOrdinal()) {
                  builder.Append(FormatOptions.Default.Quote(((ColumnRef)expression).GetOrdinalName()));
               } else {
                  builder.Append(FormatSqlExpr(item.GetExpression()));
               }
               if (item.GetDirection() == SortDirection.Ascending) {
                  builder.Append(" ASC");
               } else {
                  builder.Append(" DESC");
               }
               if (item.HasNullOrdering()) {
                  if (item.IsNullsFirst()) {
                     builder.Append(" NULLS FIRST");
                  } else {
                     builder.Append(" NULLS LAST");
                  }
               }
            }
         }
         return builder.ToString();
      }
      /// <summary>
      /// Wraps the text in the given quote and puts a backslash before each quote character and
      /// each backslash. For example a"b\ with a double quote gives "a\"b\\".
      /// </summary>
      private string EscapeString(string text, char quote) {
         escapeBuffer.SetLength(0);
         escapeBuffer.Append(quote);
         foreach (char ch in text) {
            if (ch == quote || ch == '\\') {
               escapeBuffer.Append('\\');
            }
            escapeBuffer.Append(ch);
         }
         escapeBuffer.Append(quote);
         return escapeBuffer.ToString();
      }
      /// <summary>
      /// The base rendering is used unless quoteNames is set. Parameters go through the default
      /// form unless the quoter keeps literals. Null values become an empty string in backtick mode
      /// and NULL otherwise. Date-time values are written raw with backticks, or in double quotes
      /// otherwise. String values, and Unknown values whose SQL type code equals 9, are escaped
      /// with the active quote, and all other values use their plain text.
      /// </summary>
      public override string FormatLiteral(Literal literal) {
         if (!quoteNames) {
            return base.FormatLiteral(literal);
         }
         if (literal.IsParameter() && !Quoter.PreservesLiterals()) {
            return FormatLiteralDefault(literal);
         }
         LiteralFactory value = literal.GetValue();
         bool textual = value.GetLiteralType() == LiteralType.Unknown && value.GetSqlType() == 9;
         if (value.GetRawValue() == null || value.GetLiteralType() == LiteralType.Null) {
            return useBackticks ? "" : "NULL";
         }
         if (value.GetLiteralType() == LiteralType.DateTime) {
            if (useBackticks) {
               return value.ToText("");
            }
            literalBuffer.SetLength(0);
            return literalBuffer.Append("\"").Append(value.ToText("")).Append("\"").ToString();
         }
         if (value.GetLiteralType() == LiteralType.String || textual) {
            if (useBackticks) {
               return EscapeString(value.ToText(""), '`');
            }
            return EscapeString(value.ToText(""), '"');
         }
         return value.ToText("");
      }
      /// <summary>
      /// Older servers, decided by retryCount and an ordinal comparison of host against version
      /// strings, get only the value argument: the second of two, or the sole one. They throw when
      /// there are more. Newer ones get the first argument's text followed by FROM. For example
      /// three arguments BOTH, 'x' and col give TRIM(BOTH 'x' FROM col).
      /// </summary>
      protected internal override string FormatTrim(FuncCall function) {
         SqlStringBuilder builder = new SqlStringBuilder();
         bool supportsTrimSyntax = true;
         // CompareTo compares text, not numbers, so for example 2.10.0 sorts before 2.3.0 and
         // counts as old here.
         if (connection.retryCount == 1 && connection.host.CompareTo("2.3.0") <= 0) {
            supportsTrimSyntax = false;
         }
         if (connection.retryCount == 0 && connection.host.CompareTo("2.1.1") <= 0) {
            supportsTrimSyntax = false;
         }
         // Escaped calls are wrapped in braces around the whole function text.
         if (function.IsEscaped()) {
            builder.Append("{");
         }
         builder.Append(function.GetName()).Append("(");
         if (!supportsTrimSyntax) {
            if (function.GetArguments().Count() == 2) {
               builder.Append(FormatSqlExpr(function.GetArguments().Get(1)));
            } else if (function.GetArguments().Count() == 1) {
               builder.Append(FormatSqlExpr(function.GetArguments().Get(0)));
            } else {
               throw new NotSupportedException2("CoreException", "The TRIM requires one value argument under SparkSQL " + connection.host);
            }
         } else {
            builder.Append(function.GetArguments().Get(0).GetValue().ToText("")).Append(" ");
            if (function.GetArguments().Count() == 3) {
               builder.Append(FormatSqlExpr(function.GetArguments().Get(1)));
               builder.Append(" FROM ");
               builder.Append(FormatSqlExpr(function.GetArguments().Get(2)));
            } else {
               builder.Append(" FROM ");
               builder.Append(FormatSqlExpr(function.GetArguments().Get(1)));
            }
         }
         builder.Append(")");
         if (function.IsEscaped()) {
            builder.Append("}");
         }
         return builder.ToString();
      }
      /// <summary>
      /// Writes the delimiter only between items, never before the first or after the last, and
      /// does nothing for a null list.
      /// </summary>
      public void AppendDelimited(ExprList<ExprNode> items, SqlStringBuilder builder, string delimiter) {
         if (items != null) {
            bool first = true;
            foreach (ExprNode item in items) {
               if (!first) {
                  builder.Append(delimiter);
               }
               builder.Append(FormatSqlExpr(item.GetExpression()));
               first = false;
            }
         }
      }
      public void SetQuoteNames(bool value) {
         quoteNames = value;
      }
      public void SetUseBackticks(bool value) {
         useBackticks = value;
      }
      public void SetQualifyTables(bool value) {
         qualifyTables = value;
      }
   }
   /// <summary>
   /// Decides what a query may push to the server: it refuses WHERE clauses without filters,
   /// refuses function calls and join specs, and gates UNION, CASE and left-semi joins on the
   /// reported server version.
   /// </summary>
   internal class FeatureSupport : QueryCapabilities {
      /// <summary>
      /// When the connection flag read through ToBool is false, query scopes are checked and the
      /// base result is returned. When it is true, or when any exception is thrown on the way,
      /// support is set to None, because the empty catch falls through to the last line.
      /// </summary>
      protected internal override IInfoHolder GetQuerySupport(QueryNode node) {
         try {
            if (!KeywordValidator.ToBool(GetConnection().GetValue(""), false)) {
               if (node is QueryScope) {
                  QueryScope scope = (QueryScope)node;
                  // This needs both a WHERE clause and the lower-cased literal Databricks not
                  // starting with spark, which it does not.
                  if (scope.GetWhere() != null && !"Databricks".ToLower().StartsWith("spark")) {
                     bool hasFilters = node.GetFilters() != null && node.GetFilters().Count() != 0;
                     if (!hasFilters) {
                        SetSupportLevel(SupportLevel.Partial);
                        MarkUnsupported(scope.GetWhere());
                     }
                  }
               }
               return base.GetQuerySupport(node);
            }
         } catch (System.Exception) {
         }
         return SetSupportLevel(SupportLevel.None);
      }
      protected internal override bool IsColumnSupported(ExprNode node) {
         if (node is VariableRef) {
            return true;
         }
         if (node is ParameterExpr) {
            return true;
         }
         return base.IsColumnSupported(node);
      }
      /// <summary>
      /// The server version defaults to 0.13 when missing and is compared as text. Below 0.13, for
      /// example 0.12, UNION and CASE are marked unsupported. A string such as 0.9 compares above
      /// 0.13, so it counts as recent.
      /// </summary>
      protected internal override bool IsExpressionSupported(SqlExpr expression) {
         bool recentServer = KeywordValidator.Coalesce(Properties.GetValue("_serverversion"), "0.13").CompareTo("0.13") >= 0;
         if (!recentServer) {
            if (expression is UnionNode) {
               MarkUnsupported(expression);
               return false;
            }
            if (expression is CaseNode) {
               MarkUnsupported(expression);
               return false;
            }
         }
         return base.IsExpressionSupported(expression);
      }
      /// <summary>
      /// Every function call is marked unsupported and lowers support to Partial; other expressions
      /// go to the base check.
      /// </summary>
      protected internal override bool IsFunctionSupported(SqlExpr expression) {
         if (expression is FuncCall) {
            SetSupportLevel(SupportLevel.Partial);
            MarkUnsupported(expression);
            return false;
         }
         return base.IsFunctionSupported(expression);
      }
      /// <summary>
      /// A missing table is accepted, and any table with a join spec is refused.
      /// </summary>
      protected internal override bool IsTableSupported(TableRef table) {
         if (table == null) {
            return true;
         }
         return !table.HasJoinSpec();
      }
      /// <summary>
      /// Most join kinds return the matching capability flag, while left-semi joins are accepted
      /// only when the server version text is at least 0.13, with the same default and text
      /// comparison as above.
      /// </summary>
      protected internal override bool IsJoinSupported(JoinNode join) {
         switch (join.GetKind()) {
         case MergeMode.Inner:
            return SupportsInnerJoin;
         case MergeMode.LeftOuter:
            return SupportsLeftJoin;
         case MergeMode.RightOuter:
            return SupportsRightJoin;
         case MergeMode.FullOuter:
            return SupportsFullJoin;
         case MergeMode.Cross:
            return SupportsCrossJoin;
         case MergeMode.Natural:
            return SupportsNaturalJoin;
         case MergeMode.LeftSemi:
            bool recentServer = KeywordValidator.Coalesce(Properties.GetValue("_serverversion"), "0.13").CompareTo("0.13") >= 0;
            if (!recentServer) {
               MarkUnsupported(join);
               return false;
            }
            return true;
         default:
            return base.IsJoinSupported(join);
         }
      }
   }
   /// <summary>
   /// Forwards every reader call to the wrapped result set, apart from GetInitialRowIndex, which
   /// reads and caches a value from the first row.
   /// </summary>
   internal class ResultSetWrapper : IBlockReader {
      private int initialRowIndex;
      private bool initialRowIndexRead;
      private ResultSetBase resultSet;
      public ResultSetWrapper(ResultSetBase resultSet) {
         this.resultSet = resultSet;
         this.initialRowIndexRead = false;
      }
      public bool MovePrevious() {
         return resultSet.MovePrevious();
      }
      public bool MoveNext() {
         return resultSet.MoveNext();
      }
      public bool TrySetRowIndex(int index) {
         return resultSet.TrySetRowIndex(index);
      }
      public void Close() {
         resultSet.Close();
      }
      public ColumnInfo[] GetColumns() {
         return resultSet.GetColumns();
      }
      public object GetColumnValue(int column) {
         return resultSet.GetColumnValue(column);
      }
      public object GetValue(int row, int column) {
         return resultSet.GetValue(row, column);
      }
      public int GetColumnCount() {
         return resultSet.GetColumnCount();
      }
      /// <summary>
      /// The first call advances the cursor by one row and reads column 0. A DBNull value or no row
      /// gives -1, and any other value is unboxed as a long and narrowed to int, so a value of
      /// another boxed type throws. Later calls return the cached value without moving the cursor,
      /// so call this before reading rows from the wrapper.
      /// </summary>
      public int GetInitialRowIndex() {
         if (!initialRowIndexRead) {
            if (resultSet.MoveNext()) {
               object value = resultSet.GetColumnValue(0);
               if (value == System.DBNull.Value) {
                  initialRowIndex = -1;
               } else {
                  initialRowIndex = (int)(long)value;
               }
            } else {
               initialRowIndex = -1;
            }
            initialRowIndexRead = true;
         }
         return initialRowIndex;
      }
      public void SetOptions(ReaderOptions options) {
         resultSet.SetOptions(options);
      }
   }
   /// <summary>
   /// A reader with no rows and no columns: every move fails, values are null, and
   /// GetInitialRowIndex returns 0 rather than the -1 ResultSetWrapper gives for a missing row.
   /// </summary>
   internal sealed class EmptyResultSet : IBlockReader {
      public bool MovePrevious() {
         return false;
      }
      public bool MoveNext() {
         return false;
      }
      public bool TrySetRowIndex(int index) {
         return false;
      }
      public void Close() {
      }
      public ColumnInfo[] GetColumns() {
         return new ColumnInfo[0];
      }
      public object GetColumnValue(int column) {
         return null;
      }
      public object GetValue(int row, int column) {
         return null;
      }
      public int GetColumnCount() {
         return 0;
      }
      public int GetInitialRowIndex() {
         return 0;
      }
      public void SetOptions(ReaderOptions options) {
      }
   }
   /// <summary>
   /// Holds the catalog name for a USE CATALOG statement; the name is written into ToString without
   /// quoting.
   /// </summary>
   internal class UseCatalogStatement : SqlStatement {
      private string catalogName;
      public UseCatalogStatement(SqlDialect dialect) : base(dialect) {
      }
      public UseCatalogStatement(SqlDialect dialect, string catalogName) : base(dialect) {
         this.catalogName = catalogName;
      }
      public override object Clone() {
         UseCatalogStatement copy = new UseCatalogStatement(null);
         copy.CopyFrom(this);
         return copy;
      }
      protected override void CopyFrom(CommandParameters source) {
         base.CopyFrom(source);
         UseCatalogStatement other = (UseCatalogStatement)source;
         this.catalogName = other.catalogName;
      }
      public string GetCatalogName() {
         return this.catalogName;
      }
      public override string ToString() {
         return "USE CATALOG " + this.catalogName;
      }
   }
   /// <summary>
   /// Runs the token flow chosen by AuthScheme, with this object as the record setter that stores
   /// the returned tokens.
   /// </summary>
   internal class OAuthAuthenticator : INamedWriter, IRecordSetter {
      private Certificate context;
      public string GetName() {
         return null;
      }
      /// <summary>
      /// The context is stored before the flow runs because SetRecord, called back through RunFlow,
      /// writes into it. OAuthU2M selects DatabricksU2mFlow, and any other scheme, including a
      /// missing one, selects AzureOAuthFlow.
      /// </summary>
      public void Execute(Certificate context) {
         this.context = context;
         HttpRequestTemplate request = AuthConnectionHelper.BuildConnectionContext(context);
         DatabaseContext connection = (DatabaseContext)context.GetItem("connection");
         INamedWriter flow;
         if (KeywordValidator.EqualsIgnoreCase(connection.GetValue("AuthScheme"), "OAuthU2M")) {
            flow = new DatabricksU2mFlow();
         } else {
            flow = new AzureOAuthFlow();
         }
         context.RunFlow(flow, request, this);
      }
      /// <summary>
      /// Copies the access token, refresh token and expiry from the record into the context
      /// settings and saves them in one step; missing values are copied as they come.
      /// </summary>
      public void SetRecord(HttpRequestTemplate record) {
         string accessToken = record.GetValue("oauthaccesstoken");
         string refreshToken = record.GetValue("oauthrefreshtoken");
         string expiresIn = record.GetValue("expiresin");
         context.SetSetting("oauthaccesstoken", accessToken);
         context.SetSetting("oauthrefreshtoken", refreshToken);
         context.SetSetting("expiresin", expiresIn);
         context.Save();
      }
   }
   /// <summary>
   /// Exchanges an authorization code for tokens at the tenant's v2.0 token endpoint and stores the
   /// tokens and expiry in the context.
   /// </summary>
   internal class AzureOAuthFlow : INamedWriter {
      public string GetName() {
         return null;
      }
      public void Execute(Certificate context) {
         AzureTokenConfig config = AzureTokenConfig.Create(context);
         OAuthSettings settings = OAuthSettings.FromContext(context);
         settings.SetVersion("2.0");
         settings.SetSuccessMessage("Azure Databricks Authorization Successful!");
         settings.SetFailureMessage("Azure Databricks Authorization Failed!");
         // Request hiding defaults to on when the setting is missing or cannot be read as a
         // boolean.
         if (KeywordValidator.ToBool(context.GetSetting("hiderequestfromlogfile"), true)) {
            settings.SetHideRequest(true);
         }
         settings.SetTokenUrl(config.TokenUrl);
         // AuthMode defaults to Web. APP mode first applies the authorize parameters and runs the
         // exchange with mode 1. Any other mode sets the stored verifier and runs with mode 0.
         // Both branches set client id, redirect URI, scope, state and grant type.
         string authMode = KeywordValidator.Coalesce(context.GetSetting("authmode"), "Web").ToUpper();
         RetryPolicy parameters;
         if (KeywordValidator.EqualsIgnoreCase(authMode, "APP")) {
            AzureAuthCodeFlow.ApplyAuthCodeParameters(settings, context);
            settings.SetClientId(config.ClientId);
            settings.SetRedirectUri(config.RedirectUri);
            parameters = settings.GetTokenParameters();
            parameters.Set("scope", config.Scope);
            parameters.Set("state", config.State);
            settings.SetGrantType(config.GrantType);
            OAuthExchange.Run(settings, context, true, 1);
         } else {
            settings.SetClientId(config.ClientId);
            settings.SetRedirectUri(config.RedirectUri);
            parameters = settings.GetTokenParameters();
            parameters.Set("scope", config.Scope);
            parameters.Set("state", config.State);
            settings.SetVerifier(config.Verifier);
            settings.SetGrantType(config.GrantType);
            OAuthExchange.Run(settings, context, true, 0);
         }
         // Whatever the exchange left in settings is saved, including empty values if it produced
         // none.
         string accessToken = settings.GetAccessToken();
         string refreshToken = settings.GetRefreshToken();
         string expiresIn = KeywordValidator.ToText(settings.GetExpiresIn());
         context.SetSetting("oauthaccesstoken", accessToken);
         context.SetSetting("oauthrefreshtoken", refreshToken);
         context.SetSetting("expiresin", expiresIn);
         context.Save();
      }
   }
   /// <summary>
   /// Produces an authorize URL through the flow chosen by AuthScheme and stores the URL returned
   /// through SetRecord.
   /// </summary>
   internal class AzureAuthenticator : INamedWriter, IRecordSetter {
      private Certificate context;
      public string GetName() {
         return null;
      }
      /// <summary>
      /// The context is kept for SetRecord. OAuthU2M picks the PKCE flow, and any other scheme
      /// picks the Azure authorize-code flow.
      /// </summary>
      public void Execute(Certificate context) {
         this.context = context;
         HttpRequestTemplate request = AuthConnectionHelper.BuildConnectionContext(context);
         DatabaseContext connection = (DatabaseContext)context.GetItem("connection");
         INamedWriter flow;
         if (KeywordValidator.EqualsIgnoreCase(connection.GetValue("AuthScheme"), "OAuthU2M")) {
            flow = new PkceAuthFlow();
         } else {
            flow = new AzureAuthCodeFlow();
         }
         context.RunFlow(flow, request, this);
      }
      public void SetRecord(HttpRequestTemplate record) {
         string url = record.GetValue("url");
         context.SetSetting("url", url);
         context.Save();
      }
   }
   /// <summary>
   /// Builds the Azure authorize URL from the tenant, client id, redirect URI, scope and state, and
   /// saves it in the context's url setting.
   /// </summary>
   internal class AzureAuthCodeFlow : INamedWriter {
      public string GetName() {
         return null;
      }
      public void Execute(Certificate context) {
         AzureAuthCodeConfig config = AzureAuthCodeConfig.Create(context);
         // Client id, redirect URI and state are URL-encoded before formatting, while the
         // authorize URL and scope are inserted as they are.
         string format = "{0}?client_id={1}&response_type=code&redirect_uri={2}&response_mode=query&scope={3}&state={4}";
         string[] values = new string[5];
         values[0] = config.AuthorizeUrl;
         values[1] = KeywordValidator.UrlEncode(config.ClientId);
         values[2] = KeywordValidator.UrlEncode(config.RedirectUri);
         values[3] = config.Scope;
         values[4] = KeywordValidator.UrlEncode(config.State);
         string url = KeywordValidator.Format(format, values);
         context.SetSetting("url", url);
         context.Save();
      }
      /// <summary>
      /// Fills OAuthSettings with the same authorize values the URL uses, encoded the same way, for
      /// APP mode where the exchange itself runs the authorize step.
      /// </summary>
      public static void ApplyAuthCodeParameters(OAuthSettings settings, Certificate context) {
         AzureAuthCodeConfig config = AzureAuthCodeConfig.Create(context);
         settings.SetVersion("2.0");
         settings.SetAuthorizeUrl(config.AuthorizeUrl);
         settings.SetClientId(KeywordValidator.UrlEncode(config.ClientId));
         settings.SetRedirectUri(KeywordValidator.UrlEncode(config.RedirectUri));
         settings.GetAuthorizeParameters().Set("scope", config.Scope);
         settings.GetAuthorizeParameters().Set("state", KeywordValidator.UrlEncode(config.State));
         settings.GetAuthorizeParameters().Set("response_type", config.ResponseType);
         settings.GetAuthorizeParameters().Set("response_mode", config.ResponseMode);
      }
   }
   /// <summary>
   /// Runs the U2M exchange with PKCE under a fixed client id and scope, then stores the tokens and
   /// expiry in the context.
   /// </summary>
   internal class DatabricksU2mFlow : INamedWriter {
      public string GetName() {
         return null;
      }
      public void Execute(Certificate context) {
         U2mConfig config = U2mConfig.Create(context);
         OAuthSettings settings = OAuthSettings.FromContext(context);
         settings.SetVersion("2.0");
         settings.SetUsePkce(true);
         settings.SetSuccessMessage("Databricks OAuth U2M Authorization Successful!");
         settings.SetFailureMessage("Databricks OAuth U2M Authorization Failed!");
         if (KeywordValidator.ToBool(context.GetSetting("hiderequestfromlogfile"), true)) {
            settings.SetHideRequest(true);
         }
         settings.SetTokenUrl(config.TokenUrl);
         settings.SetClientId("databricks-cli");
         settings.SetGrantType("authorization_code");
         settings.SetRedirectUri(config.RedirectUri);
         RetryPolicy parameters = settings.GetTokenParameters();
         parameters.Set("scope", "all-apis offline_access");
         // APP mode applies the PKCE authorize parameters and runs with mode 1. Otherwise the
         // verifier saved as pkceverifier by the earlier URL step is reused with the code
         // verifier, and the exchange runs with mode 0.
         string authMode = KeywordValidator.Coalesce(context.GetSetting("AuthMode"), "Web").ToUpper();
         if (KeywordValidator.EqualsIgnoreCase(authMode, "APP")) {
            PkceAuthFlow.ApplyPkceParameters(settings, context);
            OAuthExchange.Run(settings, context, true, 1);
         } else {
            settings.SetCodeVerifier(context.GetSetting("pkceverifier"));
            settings.SetVerifier(config.Verifier);
            OAuthExchange.Run(settings, context, true, 0);
         }
         string accessToken = settings.GetAccessToken();
         string refreshToken = settings.GetRefreshToken();
         string expiresIn = KeywordValidator.ToText(settings.GetExpiresIn());
         context.SetSetting("oauthaccesstoken", accessToken);
         context.SetSetting("oauthrefreshtoken", refreshToken);
         context.SetSetting("expiresin", expiresIn);
         context.Save();
      }
   }
   /// <summary>
   /// Creates a PKCE code verifier and its challenge and builds the authorize URL that carries
   /// them.
   /// </summary>
   internal class PkceAuthFlow : INamedWriter {
      public string GetName() {
         return null;
      }
      public void Execute(Certificate context) {
         PkceConfig config = PkceConfig.Create(context);
         OAuthSettings settings = OAuthSettings.FromRequest(context.CreateRequest());
         string existing = KeywordValidator.Coalesce(context.GetSetting(""), context.GetSetting(""));
         // The verifier is set on settings before ComputeChallenge reads it, and challenge mode 1
         // is set first, so this order must hold.
         settings.SetCodeVerifier(PkceHelper.CreateCodeVerifier(!KeywordValidator.IsNullOrEmpty(existing)));
         settings.SetChallengeMode(1);
         string challenge = PkceHelper.ComputeChallenge(settings);
         // The redirect parameter name comes from config and fills {1}, and only the redirect URI
         // and state are URL-encoded.
         string format = "{0}?client_id=databricks-cli&{1}={2}&response_type=code&state={3}&code_challenge={4}&code_challenge_method=S256&scope=all-apis+offline_access";
         string[] values = new string[5];
         values[0] = config.AuthorizeUrl;
         values[1] = config.RedirectParameter;
         values[2] = KeywordValidator.UrlEncode(config.RedirectUri);
         values[3] = KeywordValidator.UrlEncode(config.State);
         values[4] = challenge;
         string url = KeywordValidator.Format(format, values);
         context.SetSetting("url", url);
         context.Save();
      }
      /// <summary>
      /// Sets the authorize values for APP mode. Here the scope uses a plus sign between its parts,
      /// as in the URL form, and only the state is URL-encoded.
      /// </summary>
      public static void ApplyPkceParameters(OAuthSettings settings, Certificate context) {
         PkceConfig config = PkceConfig.Create(context);
         settings.SetVersion("2.0");
         settings.SetAuthorizeUrl(config.AuthorizeUrl);
         settings.SetClientId("databricks-cli");
         settings.GetAuthorizeParameters().Set(OAuthParameterNames.RedirectKey, config.RedirectParameter);
         settings.SetRedirectUri(config.RedirectUri);
         settings.GetAuthorizeParameters().Set("response_type", "code");
         settings.GetAuthorizeParameters().Set("state", KeywordValidator.UrlEncode(config.State));
         settings.GetAuthorizeParameters().Set("scope", "all-apis+offline_access");
      }
   }
   /// <summary>
   /// Builds the request handed to a flow: a new request from the context, the context properties
   /// copied in with the false flag, then fields filled from the connection.
   /// </summary>
   internal class AuthConnectionHelper {
      public static HttpRequestTemplate BuildConnectionContext(Certificate context) {
         HttpRequestTemplate request = context.CreateRequest();
         KeywordValidator.CopyProperties(context.GetProperties(), request, false);
         DatabaseContext connection = (DatabaseContext)context.GetItem("connection");
         RequestPopulator.Populate(request, connection);
         return request;
      }
   }
   /// <summary>
   /// Immutable inputs for the Azure authorize step. Create resolves each value in a set order and
   /// throws a NotSupportedException2 when a required one is missing.
   /// </summary>
   internal sealed class AzureAuthCodeConfig {
      public readonly string TenantId;
      public readonly string AuthorizeUrl;
      public readonly string ClientId;
      public readonly string RedirectUri;
      public readonly string Scope;
      public readonly string State;
      public readonly string ResponseType = "code";
      public readonly string ResponseMode = "query";
      private AzureAuthCodeConfig(string tenantId, string authorizeUrl, string clientId, string redirectUri, string scope, string state) {
         TenantId = tenantId;
         AuthorizeUrl = authorizeUrl;
         ClientId = clientId;
         RedirectUri = redirectUri;
         Scope = scope;
         State = state;
      }
      /// <summary>
      /// The tenant is read from AzureTenant, then AzureTenantId. The client id comes from the
      /// client_id setting, then OAuthClientId, then AzureClientId. The redirect URI comes from the
      /// CallBackUrl setting, then the CallbackURL property. A missing state is replaced by the
      /// first 8 characters of a new id, so two runs without a saved state get different states.
      /// </summary>
      public static AzureAuthCodeConfig Create(Certificate context) {
         DatabaseContext connection = (DatabaseContext)context.GetItem("connection");
         string tenantId = connection.GetValue("AzureTenant");
         if (KeywordValidator.IsNullOrEmpty(tenantId)) {
            tenantId = connection.GetValue("AzureTenantId");
         }
         if (KeywordValidator.IsNullOrEmpty(tenantId)) {
            throw new NotSupportedException2("AzureAD", "Azure Tenant Id must be specified.");
         }
         string authorizeUrl = "https://login.microsoftonline.com/" + tenantId + "/oauth2/authorize";
         string clientId = context.GetSetting("client_id");
         if (KeywordValidator.IsNullOrEmpty(clientId)) {
            clientId = connection.GetValue("OAuthClientId");
         }
         if (KeywordValidator.IsNullOrEmpty(clientId)) {
            clientId = connection.GetValue("AzureClientId");
         }
         if (KeywordValidator.IsNullOrEmpty(clientId)) {
            throw new NotSupportedException2("AzureAD", "OAuth Client Id must be specified.");
         }
         string redirectUri = context.GetSetting("CallBackUrl");
         if (KeywordValidator.IsNullOrEmpty(redirectUri)) {
            redirectUri = connection.GetValue("CallbackURL");
         }
         if (KeywordValidator.IsNullOrEmpty(redirectUri)) {
            throw new NotSupportedException2("AzureAD", "Callback Url(redirect_uri) must be specified.");
         }
         string scope = "AZURE_DATABRICKS_APP_ID/.default offline_access openid profile";
         string state = context.GetSetting("state");
         if (KeywordValidator.IsNullOrEmpty(state)) {
            state = KeywordValidator.NewId().Substring(0, 8);
         }
         return new AzureAuthCodeConfig(tenantId, authorizeUrl, clientId, redirectUri, scope, state);
      }
   }
   /// <summary>
   /// Same lookups as AzureAuthCodeConfig, but aimed at the tenant's v2.0 token endpoint and also
   /// carrying the saved verifier and the authorization_code grant type.
   /// </summary>
   internal sealed class AzureTokenConfig {
      public readonly string TenantId;
      public readonly string TokenUrl;
      public readonly string ClientId;
      public readonly string RedirectUri;
      public readonly string Scope;
      public readonly string State;
      public readonly string Verifier;
      public readonly string GrantType = "authorization_code";
      private AzureTokenConfig(string tenantId, string tokenUrl, string clientId, string redirectUri, string scope, string state, string verifier) {
         TenantId = tenantId;
         TokenUrl = tokenUrl;
         ClientId = clientId;
         RedirectUri = redirectUri;
         this.Scope = scope;
         State = state;
         Verifier = verifier;
      }
      public static AzureTokenConfig Create(Certificate context) {
         DatabaseContext connection = (DatabaseContext)context.GetItem("connection");
         string tenantId = connection.GetValue("AzureTenant");
         if (KeywordValidator.IsNullOrEmpty(tenantId)) {
            tenantId = connection.GetValue("AzureTenantId");
         }
         if (KeywordValidator.IsNullOrEmpty(tenantId)) {
            throw new NotSupportedException2("AzureAD", "Azure Tenant Id must be specified.");
         }
         string tokenUrl = "https://login.microsoftonline.com/" + tenantId + "/oauth2/v2.0/token";
         string clientId = context.GetSetting("client_id");
         if (KeywordValidator.IsNullOrEmpty(clientId)) {
            clientId = connection.GetValue("OAuthClientId");
         }
         if (KeywordValidator.IsNullOrEmpty(clientId)) {
            clientId = connection.GetValue("AzureClientId");
         }
         if (KeywordValidator.IsNullOrEmpty(clientId)) {
            throw new NotSupportedException2("AzureAD", "OAuth Client Id must be specified.");
         }
         string redirectUri = context.GetSetting("CallBackUrl");
         if (KeywordValidator.IsNullOrEmpty(redirectUri)) {
            redirectUri = connection.GetValue("CallbackURL");
         }
         if (KeywordValidator.IsNullOrEmpty(redirectUri)) {
            throw new NotSupportedException2("AzureAD", "Callback Url(redirect_uri) must be specified.");
         }
         string scope = "AZURE_DATABRICKS_APP_ID/.default offline_access openid profile";
         string state = context.GetSetting("state");
         if (KeywordValidator.IsNullOrEmpty(state)) {
            state = KeywordValidator.NewId().Substring(0, 8);
         }
         // The verifier is not checked, so it stays null or empty when no earlier step saved one.
         string verifier = context.GetSetting("verifier");
         return new AzureTokenConfig(tenantId, tokenUrl, clientId, redirectUri, scope, state, verifier);
      }
   }
}
