/*
 * Supplies database-specific SQL behavior by overriding DataProviderBase: fixed type keywords,
 * identifier quote formats, parameter type and value conversion, capability flags, rename and
 * upsert statement text, and RenderCommand. RenderCommand turns a SqlText into SQL through a
 * FormulaPrinter set up with GetSqlDialectOptions and GetQuoteOptions. Several classes keep one
 * static dialect-options object that every instance and subclass shares. Every class here
 * overrides ResolveAdapter to build a new instance of its own class, so a resolved copy keeps that
 * class's overrides. OracleDialect2 wraps the printed SQL in a ROWNUM paging query, while
 * SqliteDialect4 edits the statement tree in place before printing, converting an auto-increment
 * column definition and rewriting qualifying literals.
 */
using System;
using System.Data;

namespace QueryEngine {
    /// <summary>
    /// Keeps a provider name given at construction, reports it from GetDefaultConnectionName and
    /// hands it to each copy that ResolveAdapter builds. The parameterless constructor supplies a
    /// fixed default name.
    /// </summary>
    internal class OracleDialect2: DataProviderBase {
        /// <summary>
        /// Set once by the constructor and never changed afterwards. It is read by
        /// GetDefaultConnectionName and copied into every instance ResolveAdapter creates, so
        /// resolved copies report the same name.
        /// </summary>
        private string providerName;

        public OracleDialect2(string name): base() {
            providerName = name;
        }

        /// <summary>
        /// Chains to the string constructor, so subclasses that call base() also get this default
        /// stored in providerName, even when they override GetDefaultConnectionName and no longer
        /// read it.
        /// </summary>
        public OracleDialect2(): this("Oracle.DataAccess.Client") {
        }

        public override SqlDialect2 GetSqlDialectOptions() {
            // Every instance returns the one static DefaultFactory object, so any change to it is
            // seen by all OracleDialect2 instances and subclasses at once.
            SqlDialect2 result = DefaultFactory;
            return result;
        }

        /// <summary>
        /// The keyword getters in this class return fixed literals and read no state or arguments,
        /// so every subclass of OracleDialect2 shares them unchanged.
        /// </summary>
        public override string GetQuotedIdentifier() {
            string result = "DATE";
            return result;
        }

        public override string GetIdentifierQuote() {
            string result = "TIMESTAMP";
            return result;
        }

        public override string GetDefaultDecimalScale() {
            string result = "TIMESTAMP";
            return result;
        }

        public override string GetConnectionKeyword() {
            string result = "Number";
            return result;
        }

        protected internal override int GetMaxPrecision() {
            // A fixed ceiling that doesn't depend on the connection. Every class in this file that
            // overrides it returns 31, except ConfiguredDialect, which returns 0.
            int result = 31;
            return result;
        }

        public override string GetPrimaryKeyPrefix() {
            string result = "Number";
            return result;
        }

        public override string GetDefaultSchemaName() {
            string result = "Number";
            return result;
        }

        public override string GetDriverClassName() {
            string result = "Number";
            return result;
        }

        public override string GetDatabaseTypeName() {
            string result = "Number";
            return result;
        }

        public override string GetCatalogSeparator() {
            string result = "CLOB";
            return result;
        }

        /// <summary>
        /// Variable-length text longer than 4000 becomes CLOB. Everything else, including
        /// fixed-length text of any length, becomes VARCHAR2 sized in characters. For example,
        /// (false, 5000) gives CLOB and (true, 5000) gives VARCHAR2(5000 CHAR). (false, 4000) gives
        /// VARCHAR2(4000 CHAR), because the test is strictly greater than.
        /// </summary>
        public override string FormatConstant(bool isFixed, int length) {
            string typeName;
            if (!isFixed && length > 4000) {
                typeName = "CLOB";
            }
            else {
                typeName = "VARCHAR2(" + length + " CHAR)";
            }

            return typeName;
        }

        public override string GetParameterFormat() {
            // Colon-prefixed slot for the parameter name. OracleOciDialect swaps in an @ prefix
            // and keeps every other inherited setting.
            string result = ":{0}";
            return result;
        }

        /// <summary>
        /// The capability flags in this class are constants; they don't vary with the provider name
        /// or the connection.
        /// </summary>
        public override bool SupportsReturningKeys() {
            bool result = true;
            return result;
        }

        public override bool SupportsIdentityInsert() {
            bool result = false;
            return result;
        }

        public override bool SupportsQuotedNames() {
            bool result = false;
            return result;
        }

        public override bool SupportsNamedParameters() {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Works together with MapParameterType below: a bool value is sent as the int 1 or 0 while
        /// its DbType is reported as Int32, so the two methods have to change together. Only the
        /// value's runtime type is tested, so a bool is converted whatever type says. Null is not a
        /// bool and goes to the base class.
        /// </summary>
        public override object ConvertParameterValue(object value, DbType type) {
            object converted;
            if (value is bool) {
                converted = (bool) value ? 1 : 0;
            }
            else {
                converted = base.ConvertParameterValue(value, type);
            }

            return converted;
        }

        /// <summary>
        /// Only Boolean is remapped; every other DbType is returned as passed.
        /// </summary>
        public override DbType MapParameterType(DbType type) {
            DbType mapped;
            if (type == DbType.Boolean) {
                mapped = DbType.Int32;
            }
            else {
                mapped = type;
            }

            return mapped;
        }

        /// <summary>
        /// Builds a fresh instance that carries the same provider name instead of returning this.
        /// Subclasses override this method again so their copies keep the subclass overrides rather
        /// than becoming plain OracleDialect2 objects.
        /// </summary>
        protected internal override DataProviderBase ResolveAdapter() {
            DataProviderBase adapter = new OracleDialect2(providerName);
            return adapter;
        }

        /// <summary>
        /// Printing and paging are both handled by the static BuildPagingSql. It receives this
        /// instance's quote options and the shared DefaultFactory.
        /// </summary>
        public override string RenderCommand(SqlText statement) {
            string sql = BuildPagingSql(statement, GetQuoteOptions(), GetSqlDialectOptions());
            return sql;
        }

        public override string BuildQualifiedName(string tableName, string newName) {
            // Reuses the SqliteDialect4 helper, so the output is ALTER TABLE <table> RENAME TO
            // <new> with both names inserted exactly as passed. For example, (ORDERS, ORDERS_OLD)
            // gives ALTER TABLE ORDERS RENAME TO ORDERS_OLD.
            string sql = SqliteDialect4.BuildRenameSql(tableName, newName);
            return sql;
        }

        public override bool SupportsBulkOperations() {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Static, so callers pass the quote and dialect options explicitly. Wraps the printed
        /// statement in a query that numbers rows with ROWNUM under the alias ROW_NUMBER and
        /// filters on that number, choosing the filter from paging.Y() and paging.C(). When
        /// statement.Z() returns null, or neither value is positive, the printed statement is
        /// returned without the wrapper.
        /// </summary>
        internal static string BuildPagingSql(SqlText statement, ReplacementTemplate quoteOptions, SqlDialect2 dialect) {
            ColumnSource paging = statement.Z();
            FormulaPrinter printer = FormulaPrinter.M(dialect);
            // Quote options are applied once here, before any of the MW calls below print the
            // statement.
            printer.MM(quoteOptions);
            if (paging != null) {
                // ROWNUM is taken in the middle query over the inner statement's rows, so the
                // numbering follows the inner query's row order. The {0} slot sits where the inner
                // statement goes and {1} follows ROW_NUMBER, matching the two-element arrays
                // passed to StringUtil.mw below.
                string template = "SELECT * FROM ( SELECT \"SQL\".*, ROWNUM \"ROW_NUMBER\" FROM ({0}) \"SQL\" ) WHERE \"ROW_NUMBER\" {1}";
                // When both values are positive, the filter keeps rows after C() and up to C() +
                // Y(). With Y() = 10 and C() = 20, the filter text is > 20 and "ROW_NUMBER" <= 30.
                // ROWNUM starts at 1, so that selects rows 21 to 30.
                if (paging.Y() > 0 && paging.C() > 0) {
                    string range = "> " + paging.C() + " and \"ROW_NUMBER\" <= " + (paging.Y() + paging.C());
                    template = StringUtil.mw(template, new string[] {
                        printer.MW(statement.B()), range
                    });
                    return template;
                }

                // When only one value is positive, C() alone gives an open-ended lower bound (>
                // C()) and Y() alone gives an upper bound (<= Y()). For example, Y() = 10 with C()
                // = 0 keeps rows 1 to 10.
                if (paging.Y() > 0 || paging.C() > 0) {
                    if (paging.C() > 0) {
                        string lowerBound = "> " + paging.C();
                        template = StringUtil.mw(template, new string[] {
                            printer.MW(statement.B()), lowerBound
                        });
                        return template;
                    }

                    if (paging.Y() > 0) {
                        string upperBound = "<= " + paging.Y();
                        template = StringUtil.mw(template, new string[] {
                            printer.MW(statement.B()), upperBound
                        });
                    }

                    // Reached only after the Y() branch has filled the template. The outer test
                    // ensures one value is positive, and the C() case has already returned, so the
                    // filled template is what comes back here.
                    return template;
                }
            }

            // With null paging, or with both values zero or negative, the statement is printed as
            // is.
            return printer.MW(statement.B());
        }

        public override string GetDefaultConnectionName() {
            string result = providerName;
            return result;
        }

        /// <summary>
        /// Builds one MERGE statement, aliasing the target as A and the source as B. Each column
        /// whose index appears in keyIndexes joins the ON condition, every other column joins
        /// UPDATE SET, and all columns are inserted when no row matches. With columns [ID, NAME,
        /// QTY] and keyIndexes [0], ON compares A.ID to B.ID, SET covers NAME and QTY, and INSERT
        /// lists all three, each name passed through FormatIdentifier.
        /// </summary>
        public override string BuildBulkUpdate(string targetTable, string sourceTable, TypedList<string> columns, int[] keyIndexes) {
            TextBuilder keyCondition = new TextBuilder();
            TextBuilder updateSet = new TextBuilder();
            TextBuilder insertColumns = new TextBuilder();
            TextBuilder insertValues = new TextBuilder();
            for (int index = 0; index < columns.CountItems(); index++) {
                string column = columns.GetAt(index);
                if (insertColumns.k() > 0) {
                    insertColumns.NV(",");
                }

                insertColumns.NV(FormatIdentifier(column));
                bool isKey = false;
                // Searches keyIndexes linearly for each column. The break stops at the first
                // match, so an index listed twice still adds only one equality to the ON
                // condition.
                for (int keyIndex = 0; keyIndex < keyIndexes.Length; keyIndex++) {
                    if (keyIndexes[keyIndex] == index) {
                        isKey = true;
                        if (keyCondition.k() > 0) {
                            keyCondition.NV(" AND ");
                        }

                        keyCondition.NV("A.").NV(FormatIdentifier(column)).NV("=B.").NV(FormatIdentifier(column));
                        break;
                    }
                }

                if (!isKey) {
                    if (updateSet.k() > 0) {
                        updateSet.NV(",");
                    }

                    updateSet.NV("A.").NV(FormatIdentifier(column)).NV("=B.").NV(FormatIdentifier(column));
                }

                if (insertValues.k() > 0) {
                    insertValues.NV(",");
                }

                insertValues.NV("B.").NV(FormatIdentifier(column));
            }

            // If every column is a key, updateSet stays empty and the WHEN MATCHED clause is left
            // out, so the MERGE only inserts rows that are missing. Table names are concatenated
            // verbatim, while column names have gone through FormatIdentifier.
            string sql = "MERGE INTO " + targetTable + " A USING " + sourceTable + " B ON (" + keyCondition.ToString() + ")" + (updateSet.k() > 0 ? " WHEN MATCHED THEN UPDATE SET " + updateSet.ToString() :
            "") + " WHEN NOT MATCHED THEN INSERT (" + insertColumns.ToString() + ") VALUES (" + insertValues.ToString() + ")";
            return sql;
        }

        public override string GetEscapeSequence() {
            string result = "9.0.0";
            return result;
        }

        /// <summary>
        /// Passes the name through StringUtil.cI unless StringUtil.yv(name) holds, then substitutes
        /// it into the quote format. This class inherits that format from DataProviderBase rather
        /// than overriding it.
        /// </summary>
        public override string FormatQuotedName(string name) {
            string quoted;
            if (!StringUtil.yv(name)) {
                name = StringUtil.cI(name);
            }

            string format = GetQuoteFormat();
            quoted = string.Format(format, new object[] {
                name
            });
            return quoted;
        }

        public override string GetAutoIncrementSyntax() {
            // The leading space is part of the returned value, so text appended directly after a
            // column name stays separated from it.
            string result = " INTEGER Primary Key";
            return result;
        }

        /// <summary>
        /// Public, static and assignable: one IdentifierFormatter is shared through
        /// GetSqlDialectOptions by every OracleDialect2 and subclass instance, and reassigning the
        /// field changes it for all of them.
        /// </summary>
        public static SqlDialect2 DefaultFactory = new IdentifierFormatter();
    }

    /// <summary>
    /// Keeps all OracleDialect2 SQL generation and reports a different connection name. Its
    /// providerName field still holds the default from the parent's parameterless constructor, but
    /// GetDefaultConnectionName no longer reads it.
    /// </summary>
    internal sealed class OracleClientDialect: OracleDialect2 {
        public override string GetDefaultConnectionName() {
            string result = "System.Data.OracleClient";
            return result;
        }

        /// <summary>
        /// Needs overriding in each subclass: the inherited version would return a plain
        /// OracleDialect2 and lose this class's connection name.
        /// </summary>
        protected internal override DataProviderBase ResolveAdapter() {
            DataProviderBase adapter = new OracleClientDialect();
            return adapter;
        }

        public OracleClientDialect()
            : base() {
        }
    }

    /// <summary>
    /// Same SQL generation as OracleDialect2, with its own connection name and an @-prefixed
    /// parameter slot in place of the colon form.
    /// </summary>
    internal sealed class OracleOciDialect: OracleDialect2 {
        public override string GetDefaultConnectionName() {
            string result = "System.Data.CData.OracleOci";
            return result;
        }

        protected internal override DataProviderBase ResolveAdapter() {
            DataProviderBase adapter = new OracleOciDialect();
            return adapter;
        }

        public override string GetParameterFormat() {
            string result = "@{0}";
            return result;
        }

        public OracleOciDialect()
            : base() {
        }
    }

    /// <summary>
    /// Unlike the Oracle and Postgres classes, rendering here changes the statement tree itself:
    /// BuildQuery converts at most one auto-increment column definition and rewrites qualifying
    /// literals before printing. Dialect options come from the private static DefaultDialect, which
    /// all instances share.
    /// </summary>
    internal class SqliteDialect4: DataProviderBase {
        public SqliteDialect4(): base() {
        }

        public override string GetDefaultConnectionName() {
            string result = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
            return result;
        }

        public override SqlDialect2 GetSqlDialectOptions() {
            SqlDialect2 result = DefaultDialect;
            return result;
        }

        /// <summary>
        /// Pairs with ConvertParameterValue, which turns a bool into 1 or 0. SqliteValueRewriter
        /// calls both methods when it rewrites literals.
        /// </summary>
        public override DbType MapParameterType(DbType type) {
            DbType mapped;
            if (type == DbType.Boolean) {
                mapped = DbType.Int32;
            }
            else {
                mapped = type;
            }

            return mapped;
        }

        /// <summary>
        /// Null passes straight through without reaching the base class, and Time values become
        /// their ToString() text. A bool is changed to 1 or 0 only when the declared type is
        /// Boolean too, and it still goes to the base with type Boolean. For example, (true,
        /// Boolean) sends 1 to base.ConvertParameterValue, while (true, String) sends true
        /// unchanged.
        /// </summary>
        public override object ConvertParameterValue(object value, DbType type) {
            object converted;
            if (value == null) {
                converted = null;
            }
            else if (type == DbType.Time) {
                converted = value.ToString();
            }
            else {
                if (type == DbType.Boolean && value is bool) {
                    value = (bool) value ? 1 : 0;
                }

                converted = base.ConvertParameterValue(value, type);
            }

            return converted;
        }

        public override string GetDefaultDecimalScale() {
            string result = "datetime";
            return result;
        }

        public override string GetQuotedIdentifier() {
            string result = "date";
            return result;
        }

        public override string GetIdentifierQuote() {
            string result = "datetime";
            return result;
        }

        public override string GetConnectionKeyword() {
            string result = "double";
            return result;
        }

        public override bool SupportsBatchUpdates() {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Returns the same keyword for any precision and scale.
        /// </summary>
        public override string GetDecimalTypeName(int precision, int scale) {
            string result = "decimal";
            return result;
        }

        protected internal override int GetMaxPrecision() {
            int result = 31;
            return result;
        }

        public override string GetPrimaryKeyPrefix() {
            string result = "bigint";
            return result;
        }

        public override string GetDefaultSchemaName() {
            string result = "integer";
            return result;
        }

        public override string GetDriverClassName() {
            string result = "tinyint";
            return result;
        }

        public override string GetDatabaseTypeName() {
            string result = "tinyint";
            return result;
        }

        public override string GetCatalogSeparator() {
            string result = "TEXT";
            return result;
        }

        /// <summary>
        /// Every call gives nvarchar with the length, e.g. 10 gives nvarchar(10), and there is no
        /// length threshold like the ones in the Oracle and Access versions.
        /// </summary>
        public override string FormatConstant(bool isFixed, int length) {
            string typeName = "nvarchar(" + length + ")";
            return typeName;
        }

        /// <summary>
        /// Square-bracket pattern that FormatQuotedName fills through string.Format, so Orders
        /// becomes [Orders].
        /// </summary>
        public override string GetQuoteFormat() {
            string result = "[{0}]";
            return result;
        }

        protected internal override DataProviderBase ResolveAdapter() {
            DataProviderBase adapter = new SqliteDialect4();
            return adapter;
        }

        /// <summary>
        /// Prints the statement through one FormulaPrinter in several passes. With rewriteFunctions
        /// set and statement.Z() present, it first copies Z().bF()'s items into a new list,
        /// replacing each RoutineReference with its rewritten form. It then checks and converts at
        /// most one auto-increment column definition and runs SqliteValueRewriter. Finally it hands
        /// the statement to printer.g again, adds the copied list with printer.q when one was
        /// built, and returns printer.p().
        /// </summary>
        protected internal string BuildQuery(SqlText statement, bool rewriteFunctions) {
            FormulaPrinter printer = FormulaPrinter.M(GetSqlDialectOptions());
            printer.MM(GetQuoteOptions());
            printer.g(statement.B());
            ColumnList<ColumnBase> columns = null;
            if (rewriteFunctions && statement.Z() != null) {
                columns = new ColumnList<ColumnBase>();
                ItemSequence<ColumnBase> items = statement.Z().bF().n();
                // The finally block disposes the sequence even when a rewrite throws partway
                // through.
                try {
                    while (items.MoveNext()) {
                        ColumnBase column = items.Current;
                        if (column is RoutineReference) {
                            columns.Add(RewriteFunction((RoutineReference) column));
                        }
                        else {
                            columns.Add(column);
                        }
                    }
                }
                finally {
                    if (items != null) {
                        ((IDisposable) items).Dispose();
                    }
                }
            }

            // Runs only when statement.cc() is present. A definition is the auto-increment
            // candidate when its k is non-empty. The candidate needs G set (otherwise
            // ErrorFactory3.q(406) is thrown) and has to be the only one (otherwise 407). Its fey
            // type has to satisfy StringUtil2.k against INTEGER or INT (otherwise 408). Every
            // definition with G set, the candidate included, adds one to keyCount.
            if (statement.cc() != null) {
                ColumnDefinition2 autoIncrementColumn = null;
                int keyCount = 0;
                ItemSequence<ColumnDefinition2> definitions = statement.cc().i().n();
                try {
                    while (definitions.MoveNext()) {
                        ColumnDefinition2 definition = definitions.Current;
                        if (definition.k != null && definition.k.Length > 0) {
                            if (!definition.G) {
                                throw ErrorFactory3.q(406);
                            }

                            if (autoIncrementColumn != null) {
                                throw ErrorFactory3.q(407);
                            }

                            string typeName = definition.fey;
                            if (!(StringUtil2.k(typeName, "INTEGER") || StringUtil2.k(typeName, "INT"))) {
                                throw ErrorFactory3.q(408);
                            }

                            autoIncrementColumn = definition;
                        }

                        if (definition.G) {
                            keyCount++;
                        }
                    }
                }
                finally {
                    if (definitions != null) {
                        ((IDisposable) definitions).Dispose();
                    }
                }

                // A candidate alongside any other G definition is refused. For example, with id as
                // the candidate with G set and code also with G set, keyCount is 2 and
                // ErrorFactory3.q(409) is thrown.
                if (autoIncrementColumn != null) {
                    if (keyCount > 1) {
                        throw ErrorFactory3.q(409);
                    }

                    // The definition is changed in place: G is cleared, k is replaced and fey is
                    // set from GetDefaultSchemaName(), which returns integer here. Because k stays
                    // non-empty with G cleared, running BuildQuery a second time on the same
                    // statement throws the 406 error.
                    autoIncrementColumn.G = false;
                    autoIncrementColumn.k = "PRIMARY KEY AUTOINCREMENT";
                    autoIncrementColumn.fey = GetDefaultSchemaName();
                }
            }

            // Runs after the definition edits, so both the rewriter and the next print see the
            // converted statement. The rewriter gets this instance so it uses this class's type
            // mapping and value conversion.
            SqliteValueRewriter rewriter = new SqliteValueRewriter(this);
            rewriter.ProcessQuery(statement);
            // Second g call, made after every change to the statement tree.
            printer.g(statement.B());
            if (columns != null) {
                printer.q(columns);
            }

            string sql = printer.p();
            return sql;
        }

        /// <summary>
        /// Passes false, so the DATEPART rewrite is never applied on this path; only callers that
        /// pass true to BuildQuery get it.
        /// </summary>
        public override string RenderCommand(SqlText statement) {
            string sql = BuildQuery(statement, false);
            return sql;
        }

        /// <summary>
        /// Compares the upper-cased h() with DATEPART, so the name matches in any case. Any other
        /// function is returned as the same object.
        /// </summary>
        private RoutineReference RewriteFunction(RoutineReference routine) {
            RoutineReference rewritten;
            if (routine.h().ToUpper().Equals("DATEPART")) {
                rewritten = RewriteDatePart(routine);
            }
            else {
                rewritten = routine;
            }

            return rewritten;
        }

        /// <summary>
        /// Turns DATEPART(part, value) into strftime(format, value) by mapping the lower-cased part
        /// name to a format code. For example, DATEPART(MONTH, x) and DATEPART(mm, x) both become
        /// strftime with %m and the same x expression, and routine.n() is reused as the second
        /// constructor argument. Anything other than exactly two arguments, or a part name outside
        /// the table such as quarter, returns the original routine.
        /// </summary>
        private RoutineReference RewriteDatePart(RoutineReference routine) {
            if (routine.GetArguments().C() != 2) {
                return routine;
            }

            // The part is read from the first argument's ToString(), so it only matches when it
            // prints as the bare word. ToLower removes any case differences.
            string part = routine.GetArguments().t(0).ToString().ToLower();
            ExpressionBase argument = routine.GetArguments().t(1);
            // An empty format serves as the no-match marker that is checked below.
            string format = "";
            if (part.Equals("year") || part.Equals("yy") || part.Equals("yyyy")) {
                format = "%Y";
            }
            else if (part.Equals("month") || part.Equals("mm") || part.Equals("m")) {
                format = "%m";
            }
            else if (part.Equals("day") || part.Equals("dd") || part.Equals("d")) {
                format = "%d";
            }
            else if (part.Equals("hour") || part.Equals("hh")) {
                format = "%H";
            }
            else if (part.Equals("minute") || part.Equals("mi") || part.Equals("n")) {
                format = "%M";
            }
            else if (part.Equals("second") || part.Equals("ss") || part.Equals("s")) {
                format = "%S";
            }
            else if (part.Equals("week") || part.Equals("wk") || part.Equals("ww")) {
                // Case matters here: in strftime, %W gives the week of the year, while the
                // lower-case %w used for weekday gives the day of the week.
                format = "%W";
            }
            else if (part.Equals("weekday") || part.Equals("dw")) {
                format = "%w";
            }

            if (format.Equals("")) {
                return routine;
            }

            // Arguments are built in strftime order: the format as a String-kind ColumnRef first,
            // then the original date expression.
            ColumnList<ExpressionBase> arguments = new ColumnList<ExpressionBase>();
            arguments.Add(new ColumnRef(ValueKind.String, format));
            arguments.Add(argument);
            return new RoutineReference("strftime", routine.n(), arguments);
        }

        public override bool SupportsIdentityInsert() {
            bool result = true;
            return result;
        }

        public override bool SupportsQuotedNames() {
            bool result = false;
            return result;
        }

        public override bool SupportsNamedParameters() {
            bool result = true;
            return result;
        }

        public override bool SupportsOutputParameters() {
            bool result = false;
            return result;
        }

        public override bool SupportsTransactions() {
            bool result = true;
            return result;
        }

        public override string BuildQualifiedName(string tableName, string newName) {
            string sql = BuildRenameSql(tableName, newName);
            return sql;
        }

        /// <summary>
        /// Shared with OracleDialect2. Both names are appended as given, with no quoting or
        /// escaping, so any needed quoting has to be done by the caller.
        /// </summary>
        internal static string BuildRenameSql(string tableName, string newName) {
            TextBuilder builder = new TextBuilder();
            builder.NV("ALTER TABLE ");
            builder.NV(tableName);
            builder.NV(" RENAME TO ");
            builder.NV(newName);
            string sql = builder.ToString();
            return sql;
        }

        /// <summary>
        /// A bracket inside the name would clash with the [..] pattern, so such names take the
        /// double-quote route instead. There the name goes through StringUtil.Fd with the quote and
        /// doubled-quote strings and is wrapped in double quotes. Other names use GetQuoteFormat,
        /// so Orders gives [Orders], while a]b takes the double-quote route.
        /// </summary>
        public override string FormatQuotedName(string name) {
            if (!StringUtil.yv(name) && (name.IndexOf('[') != -1 || name.IndexOf(']') != -1)) {
                name = StringUtil.Fd(name, "\"", "\"\"");
                return "\"" + name + "\"";
            }

            string format = GetQuoteFormat();
            string quoted = string.Format(format, new object[] {
                name
            });
            return quoted;
        }

        /// <summary>
        /// One NativeSqliteDialect instance, shared through GetSqlDialectOptions by every
        /// SqliteDialect4 and subclass instance. This field is private, unlike DefaultFactory in
        /// OracleDialect2.
        /// </summary>
        private static SqlDialect2 DefaultDialect = new NativeSqliteDialect();

        /// <summary>
        /// Tree rewriter that replaces qualifying ColumnRef literals with a converted copy and
        /// leaves every other expression to SqlTreeRewriter's handling.
        /// </summary>
        internal sealed class SqliteValueRewriter: SqlTreeRewriter {
            /// <summary>
            /// Owning dialect whose virtual MapParameterType and ConvertParameterValue decide each
            /// rewrite, so a subclass's overrides take effect through it.
            /// </summary>
            private SqliteDialect4 dialect;

            public SqliteValueRewriter(SqliteDialect4 owner): base() {
                dialect = owner;
            }

            /// <summary>
            /// Only a ColumnRef with bQ() true and J() false is considered. Its type code meta.X()
            /// goes through ColumnBinder.xk and the dialect's MapParameterType. When the result
            /// equals ColumnBinder.xk(11) and X() is 3, the value from meta.p(false) is converted
            /// with the unmapped type and returned in a new ColumnRef. Any other expression, or a
            /// literal that fails a test, goes to base.Rewrite.
            /// </summary>
            protected override ExpressionBase Rewrite(ExpressionBase expression) {
                if (expression is ColumnRef) {
                    ColumnRef literal = (ColumnRef) expression;
                    if (literal.bQ() && !literal.J()) {
                        ColumnMeta meta = literal.be();
                        DbType mappedType = dialect.MapParameterType(ColumnBinder.xk(meta.X()));
                        if (mappedType == ColumnBinder.xk(11) && meta.X() == 3) {
                            object value = meta.p(false);
                            object converted = dialect.ConvertParameterValue(value, ColumnBinder.xk(meta.X()));
                            // The mapped DbType's numeric value becomes the new meta's type code,
                            // and no ConnectionInfo is attached.
                            return new ColumnRef(new ColumnMeta((int) mappedType, converted, (ConnectionInfo) null));
                        }
                    }
                }

                return base.Rewrite(expression);
            }
        }
    }

    /// <summary>
    /// Same SQL generation as SqliteDialect4, with only the connection name changed. ResolveAdapter
    /// is overridden so resolved copies stay of this class.
    /// </summary>
    internal sealed class SqliteAdoDialect: SqliteDialect4 {
        public SqliteAdoDialect()
            : base() {
        }

        public override string GetDefaultConnectionName() {
            string result = "System.Data.SQLite";
            return result;
        }

        protected internal override DataProviderBase ResolveAdapter() {
            DataProviderBase adapter = new SqliteAdoDialect();
            return adapter;
        }
    }

    /// <summary>
    /// Inherits all SQL behavior from MySqlDialect2 and changes only the connection name;
    /// ResolveAdapter creates this class again.
    /// </summary>
    internal sealed class MariaDbJdbcDialect: MySqlDialect2 {
        public override string GetDefaultConnectionName() {
            string result = "org.mariadb.jdbc.Driver";
            return result;
        }

        protected internal override DataProviderBase ResolveAdapter() {
            DataProviderBase adapter = new MariaDbJdbcDialect();
            return adapter;
        }

        public MariaDbJdbcDialect()
            : base() {
        }
    }

    /// <summary>
    /// MySqlDialect2 behavior under a different connection name, with a ResolveAdapter that keeps
    /// the copy of this class.
    /// </summary>
    internal sealed class MariaDbCDataDialect: MySqlDialect2 {
        public override string GetDefaultConnectionName() {
            string result = "System.Data.CData.MariaDB";
            return result;
        }

        protected internal override DataProviderBase ResolveAdapter() {
            DataProviderBase adapter = new MariaDbCDataDialect();
            return adapter;
        }

        public MariaDbCDataDialect()
            : base() {
        }
    }

    /// <summary>
    /// MySqlDialect2 behavior with its own connection name and its own upsert statement.
    /// </summary>
    internal sealed class SingleStoreDialect2: MySqlDialect2 {
        public override string GetDefaultConnectionName() {
            string result = "System.Data.CData.SingleStore";
            return result;
        }

        protected internal override DataProviderBase ResolveAdapter() {
            DataProviderBase adapter = new SingleStoreDialect2();
            return adapter;
        }

        /// <summary>
        /// Builds INSERT ... SELECT * ... ON DUPLICATE KEY UPDATE, in which key columns are only
        /// skipped and every other column gets name=VALUES(name). With columns [ID, NAME, QTY] and
        /// keyIndexes [0], the update list is NAME=VALUES(NAME),QTY=VALUES(QTY), with names
        /// formatted through FormatIdentifier. The target table's own unique keys decide which rows
        /// are duplicates; keyIndexes only chooses which columns stay out of the update.
        /// </summary>
        public override string BuildBulkUpdate(string targetTable, string sourceTable, TypedList<string> columns, int[] keyIndexes) {
            TextBuilder updateSet = new TextBuilder();
            for (int index = 0; index < columns.CountItems(); index++) {
                string column = columns.GetAt(index);
                bool isKey = false;
                for (int keyIndex = 0; keyIndex < keyIndexes.Length; keyIndex++) {
                    if (index == keyIndexes[keyIndex]) {
                        isKey = true;
                        break;
                    }
                }

                if (!isKey) {
                    if (updateSet.k() > 0) {
                        updateSet.NV(",");
                    }

                    updateSet.NV(FormatIdentifier(column)).NV("=").NV("VALUES(").NV(FormatIdentifier(column)).NV(")");
                }
            }

            // SELECT * with no column list inserts by position, so the source table's column order
            // has to match the target's.
            string sql = "INSERT INTO " + targetTable + " SELECT * FROM " + sourceTable + " AS B ON DUPLICATE KEY UPDATE " + updateSet.ToString();
            return sql;
        }

        public SingleStoreDialect2()
            : base() {
        }
    }

    /// <summary>
    /// Bracket quoting, a text type that switches to LONGTEXT above 255, a year-based guard on
    /// DateTime parameters, and command rendering borrowed from SqlServerDialect2.
    /// </summary>
    internal class AccessOleDbDialect: DataProviderBase {
        public override string GetPrimaryKeyPrefix() {
            string result = "DOUBLE";
            return result;
        }

        public override string GetQuotedIdentifier() {
            string result = "DATE";
            return result;
        }

        public override string GetIdentifierQuote() {
            string result = "DATETIME";
            return result;
        }

        /// <summary>
        /// Fixed keyword for any precision and scale.
        /// </summary>
        public override string GetDecimalTypeName(int precision, int scale) {
            string result = "CURRENCY";
            return result;
        }

        protected internal override int GetMaxPrecision() {
            int result = 31;
            return result;
        }

        public override string GetConnectionKeyword() {
            string result = "DOUBLE";
            return result;
        }

        public override string GetDefaultSchemaName() {
            string result = "LONG";
            return result;
        }

        public override string GetDriverClassName() {
            string result = "LONG";
            return result;
        }

        public override string GetDatabaseTypeName() {
            string result = "BIT";
            return result;
        }

        public override string GetCatalogSeparator() {
            string result = "LONGTEXT";
            return result;
        }

        /// <summary>
        /// Variable-length text over 255 becomes LONGTEXT. For example, (false, 256) gives
        /// LONGTEXT, (false, 255) gives VARCHAR(255) and (true, 1000) gives VARCHAR(1000).
        /// </summary>
        public override string FormatConstant(bool isFixed, int length) {
            string typeName;
            if (!isFixed && length > 255) {
                typeName = "LONGTEXT";
            }
            else {
                typeName = "VARCHAR(" + length + ")";
            }

            return typeName;
        }

        public override string GetDefaultDecimalScale() {
            string result = "DATETIME";
            return result;
        }

        public override string GetDefaultConnectionName() {
            string result = "System.Data.OleDb";
            return result;
        }

        public override string GetQuoteFormat() {
            string result = "[{0}]";
            return result;
        }

        protected internal override DataProviderBase ResolveAdapter() {
            DataProviderBase adapter = new AccessOleDbDialect();
            return adapter;
        }

        /// <summary>
        /// Only a DateTime whose Year is below 1753 is handled specially: with IsConnected() true
        /// it becomes null, otherwise an SQLException-named error carrying the value's text is
        /// thrown. A value in year 1700 is therefore nulled or rejected, while one in 1753 passes.
        /// Every other value, bools included, is returned as is, and base.ConvertParameterValue is
        /// never called.
        /// </summary>
        public override object ConvertParameterValue(object value, DbType type) {
            if (value is DateTime && ((DateTime) value).Year < 1753) {
                if (IsConnected()) {
                    return null;
                }

                throw ErrorFactory.q("SQLException", "Value [{0}] does not fall within the expected range,", new object[] {
                    value.ToString()
                });
            }

            return value;
        }

        public override bool SupportsIdentityInsert() {
            bool result = false;
            return result;
        }

        public override bool SupportsQuotedNames() {
            bool result = true;
            return result;
        }

        public override bool SupportsNamedParameters() {
            bool result = false;
            return result;
        }

        public override string BuildQualifiedName(string tableName, string newName) {
            // Renaming is refused: every call throws the exception from ErrorFactory3.q(404).
            throw ErrorFactory3.q(404);
        }

        public override string RenderCommand(SqlText statement) {
            // Delegates to the static SqlServerDialect2.BuildRowNumberPagingSql, passing this
            // instance's quote options and the inherited dialect options.
            string sql = SqlServerDialect2.BuildRowNumberPagingSql(statement, GetQuoteOptions(), GetSqlDialectOptions());
            return sql;
        }

        public AccessOleDbDialect()
            : base() {
        }
    }

    /// <summary>
    /// Same behavior as AccessOleDbDialect with a different connection name; ResolveAdapter keeps
    /// copies of this class.
    /// </summary>
    internal sealed class JetOledbDialect: AccessOleDbDialect {
        public override string GetDefaultConnectionName() {
            string result = "Microsoft.Jet.OLEDB.4.0";
            return result;
        }

        protected internal override DataProviderBase ResolveAdapter() {
            DataProviderBase adapter = new JetOledbDialect();
            return adapter;
        }

        public JetOledbDialect()
            : base() {
        }
    }

    /// <summary>
    /// Prints commands without any paging wrapper and uses double-quote identifiers with a step for
    /// embedded quotes. It coerces Boolean values and builds INSERT ... ON CONFLICT upserts.
    /// Subclasses mostly change the provider and connection names.
    /// </summary>
    internal class PostgresDialect: DataProviderBase {
        public PostgresDialect(): base() {
            // Starts with an empty provider name. PostgresCDataDialect and RedshiftDialect
            // overwrite it in their own constructors, which run after this one.
            SetProviderName("");
        }

        public override string GetDefaultConnectionName() {
            string result = "Npgsql";
            return result;
        }

        public override SqlDialect2 GetSqlDialectOptions() {
            SqlDialect2 result = DefaultDialect;
            return result;
        }

        public override string GetParameterFormat() {
            string result = "@{0}";
            return result;
        }

        public override string GetQuotedIdentifier() {
            string result = "date";
            return result;
        }

        public override string GetIdentifierQuote() {
            string result = "timestamp";
            return result;
        }

        public override string GetDefaultDecimalScale() {
            string result = "time";
            return result;
        }

        public override string GetConnectionKeyword() {
            string result = "float";
            return result;
        }

        protected internal override int GetMaxPrecision() {
            int result = 31;
            return result;
        }

        public override string GetPrimaryKeyPrefix() {
            string result = "bigint";
            return result;
        }

        public override string GetDefaultSchemaName() {
            string result = "integer";
            return result;
        }

        public override string GetDriverClassName() {
            string result = "smallint";
            return result;
        }

        public override string GetDatabaseTypeName() {
            string result = "boolean";
            return result;
        }

        public override string GetCatalogSeparator() {
            string result = "text";
            return result;
        }

        public override string FormatConstant(bool isFixed, int length) {
            string typeName = "varchar(" + length + ")";
            return typeName;
        }

        public override string GetAutoIncrementSyntax() {
            string result = " SERIAL Primary Key";
            return result;
        }

        public override string GetQuoteFormat() {
            // Double-quote pattern filled by FormatQuotedName, so orders becomes "orders".
            string result = "\"{0}\"";
            return result;
        }

        /// <summary>
        /// Produces the same ALTER TABLE ... RENAME TO text as SqliteDialect4.BuildRenameSql, with
        /// both names inserted as passed.
        /// </summary>
        public override string BuildQualifiedName(string tableName, string newName) {
            TextBuilder builder = new TextBuilder();
            ReplacementTemplate quoteOptions = GetQuoteOptions();
            builder.NV("ALTER TABLE ");
            builder.NV(tableName);
            builder.NV(" RENAME TO ");
            builder.NV(newName);
            string sql = builder.ToString();
            return sql;
        }

        protected internal override DataProviderBase ResolveAdapter() {
            DataProviderBase adapter = new PostgresDialect();
            return adapter;
        }

        /// <summary>
        /// For a Boolean parameter holding something other than a bool, the result is
        /// value.Equals(1), which is true only for a boxed int 1. An int 1 gives true and 0 gives
        /// false, but a long 1L or the string "1" also give false, because Equals needs the same
        /// type. Null returns null, and bools or other declared types go to the base.
        /// </summary>
        public override object ConvertParameterValue(object value, DbType type) {
            object converted;
            if (value == null) {
                converted = null;
            }
            else if (type == DbType.Boolean && !(value is bool)) {
                converted = value.Equals(1);
            }
            else {
                converted = base.ConvertParameterValue(value, type);
            }

            return converted;
        }

        /// <summary>
        /// Prints the statement without any paging rewrite, unlike OracleDialect2.BuildPagingSql.
        /// </summary>
        public override string RenderCommand(SqlText statement) {
            ReplacementTemplate quoteOptions = GetQuoteOptions();
            FormulaPrinter printer = FormulaPrinter.M(GetSqlDialectOptions());
            printer.MM(quoteOptions);
            string sql = printer.MW(statement.B());
            return sql;
        }

        public override bool SupportsIdentityInsert() {
            bool result = true;
            return result;
        }

        public override bool SupportsQuotedNames() {
            bool result = false;
            return result;
        }

        public override bool SupportsNamedParameters() {
            bool result = true;
            return result;
        }

        /// <summary>
        /// The key columns, in keyIndexes order, form the ON CONFLICT target, and the SET list
        /// covers every column, keys included, each taken from excluded, the row whose insert
        /// conflicted. With columns [id, name] and keyIndexes [0], the result ends ON CONFLICT (id)
        /// DO UPDATE SET id=excluded.id,name=excluded.name, with names formatted through
        /// FormatIdentifier.
        /// </summary>
        public override string BuildBulkUpdate(string targetTable, string sourceTable, TypedList<string> columns, int[] keyIndexes) {
            TextBuilder keyColumns = new TextBuilder();
            TextBuilder updateSet = new TextBuilder();
            for (int keyIndex = 0; keyIndex < keyIndexes.Length; keyIndex++) {
                if (keyColumns.k() > 0) {
                    keyColumns.NV(",");
                }

                // Each keyIndexes value is used as a position in columns, and their order sets the
                // order of the conflict columns.
                keyColumns.NV(FormatIdentifier(columns.GetAt(keyIndexes[keyIndex])));
            }

            for (int index = 0; index < columns.CountItems(); index++) {
                string column = columns.GetAt(index);
                if (updateSet.k() > 0) {
                    updateSet.NV(",");
                }

                updateSet.NV(FormatIdentifier(column)).NV("=").NV("excluded.").NV(FormatIdentifier(column));
            }

            // SELECT * inserts by position, so the source's column order has to match the
            // target's. keyColumns is a TextBuilder joined by string concatenation, which calls
            // its ToString().
            string sql = "INSERT INTO " + targetTable + " SELECT * FROM " + sourceTable + " ON CONFLICT (" + keyColumns + ")" + " DO UPDATE SET " + updateSet.ToString();
            return sql;
        }

        public override string GetEscapeSequence() {
            string result = "9.5.0";
            return result;
        }

        /// <summary>
        /// Only a name containing a double quote goes through StringUtil.Fd with the quote and
        /// doubled-quote strings; every name is then wrapped by the "{0}" pattern.
        /// </summary>
        public override string FormatQuotedName(string name) {
            string quoted;
            if (!StringUtil.yv(name) && name.IndexOf('"') != -1) {
                name = StringUtil.Fd(name, "\"", "\"\"");
            }

            string format = GetQuoteFormat();
            quoted = string.Format(format, new object[] {
                name
            });
            return quoted;
        }

        /// <summary>
        /// One PostgresProviderFactory instance, returned by GetSqlDialectOptions for this class
        /// and all its subclasses.
        /// </summary>
        private static SqlDialect2 DefaultDialect = new PostgresProviderFactory();
    }

    /// <summary>
    /// Sets its provider name after the PostgresDialect constructor has set an empty one, and
    /// reports the same name as its connection name.
    /// </summary>
    internal sealed class PostgresCDataDialect: PostgresDialect {
        public PostgresCDataDialect()
            : base() {
            SetProviderName("System.Data.CData.PostgreSQL");
        }

        public override string GetDefaultConnectionName() {
            string result = "System.Data.CData.PostgreSQL";
            return result;
        }

        protected internal override DataProviderBase ResolveAdapter() {
            DataProviderBase adapter = new PostgresCDataDialect();
            return adapter;
        }
    }

    /// <summary>
    /// Same connection name as PostgresDialect, with a ResolveAdapter that keeps copies of this
    /// class; RedshiftDialect derives from it.
    /// </summary>
    internal class NpgsqlDialect: PostgresDialect {
        public override string GetDefaultConnectionName() {
            string result = "Npgsql";
            return result;
        }

        protected internal override DataProviderBase ResolveAdapter() {
            DataProviderBase adapter = new NpgsqlDialect();
            return adapter;
        }

        public NpgsqlDialect()
            : base() {
        }
    }

    /// <summary>
    /// Its constructor runs after the NpgsqlDialect and PostgresDialect constructors, so the
    /// provider name set here replaces their empty one.
    /// </summary>
    internal sealed class RedshiftDialect: NpgsqlDialect {
        public RedshiftDialect()
            : base() {
            SetProviderName("System.Data.CData.Redshift");
        }

        public override string GetDefaultConnectionName() {
            string result = "System.Data.CData.Redshift";
            return result;
        }

        protected internal override DataProviderBase ResolveAdapter() {
            DataProviderBase adapter = new RedshiftDialect();
            return adapter;
        }
    }

    /// <summary>
    /// Takes its connection name from the constructor and returns fixed upper-case type keywords.
    /// It uses bracket quoting and passes parameter types and values through untouched. Rendering
    /// uses a printer obtained by name, because GetSqlDialectOptions returns null here.
    /// </summary>
    internal class ConfiguredDialect: DataProviderBase {
        /// <summary>
        /// Set by the constructor, returned as the connection name and passed to each copy that
        /// ResolveAdapter makes.
        /// </summary>
        private string providerName;

        public ConfiguredDialect(string name): base() {
            providerName = name;
        }

        public override string GetDefaultConnectionName() {
            string result = providerName;
            return result;
        }

        public override string GetDriverClassName() {
            string result = "SMALLINT";
            return result;
        }

        public override string GetDatabaseTypeName() {
            string result = "BIT";
            return result;
        }

        public override string GetDefaultSchemaName() {
            string result = "INTEGER";
            return result;
        }

        public override string GetPrimaryKeyPrefix() {
            string result = "BIGINT";
            return result;
        }

        public override string GetConnectionKeyword() {
            string result = "DOUBLE";
            return result;
        }

        public override string GetDefaultDecimalScale() {
            string result = "TIME";
            return result;
        }

        public override string GetQuotedIdentifier() {
            string result = "DATE";
            return result;
        }

        public override string GetIdentifierQuote() {
            string result = "TIMESTAMP";
            return result;
        }

        public override string GetCatalogSeparator() {
            string result = "BINARY";
            return result;
        }

        /// <summary>
        /// Any length with either isFixed value produces the BINARY pattern. The keyword and the
        /// length as decimal text are handed to StringUtil.mw together with the {0}({1}) pattern.
        /// </summary>
        public override string FormatConstant(bool isFixed, int length) {
            string typeName;
            string format = "{0}({1})";
            string[] values = new string[2];
            values[0] = "BINARY";
            values[1] = length + "";
            typeName = StringUtil.mw(format, values);
            return typeName;
        }

        /// <summary>
        /// Same approach with three slots: DECIMAL, then precision and scale as text, for the
        /// {0}({1}, {2}) pattern.
        /// </summary>
        public override string GetDecimalTypeName(int precision, int scale) {
            string typeName;
            string format = "{0}({1}, {2})";
            string[] values = new string[3];
            values[0] = "DECIMAL";
            values[1] = precision + "";
            values[2] = scale + "";
            typeName = StringUtil.mw(format, values);
            return typeName;
        }

        public override bool SupportsIdentityInsert() {
            bool result = true;
            return result;
        }

        public override bool SupportsQuotedNames() {
            bool result = true;
            return result;
        }

        public override bool SupportsNamedParameters() {
            bool result = true;
            return result;
        }

        public override string GetQuoteFormat() {
            string result = "[{0}]";
            return result;
        }

        public override DbType MapParameterType(DbType type) {
            DbType mapped = type;
            return mapped;
        }

        /// <summary>
        /// Identity conversion with no bool-to-int change, consistent with MapParameterType
        /// returning every type unchanged.
        /// </summary>
        public override object ConvertParameterValue(object value, DbType type) {
            object converted = value;
            return converted;
        }

        public override string RenderCommand(SqlText statement) {
            // The printer comes from FormulaPrinter.B with the name Sqlite, because this class's
            // GetSqlDialectOptions returns null; the quote options still come from this instance.
            FormulaPrinter printer = FormulaPrinter.B("Sqlite");
            printer.MM(GetQuoteOptions());
            string sql = printer.MW(statement.B());
            return sql;
        }

        /// <summary>
        /// Copies carry the same provider name.
        /// </summary>
        protected internal override DataProviderBase ResolveAdapter() {
            DataProviderBase adapter = new ConfiguredDialect(providerName);
            return adapter;
        }

        protected internal override int GetMaxPrecision() {
            int result = 0;
            return result;
        }

        public override string BuildQualifiedName(string tableName, string newName) {
            string sql = null;
            return sql;
        }

        public override SqlDialect2 GetSqlDialectOptions() {
            SqlDialect2 result = null;
            return result;
        }
    }

    /// <summary>
    /// ConfiguredDialect with a fixed provider name passed by both constructors, and backtick
    /// quoting, so orders becomes `orders`.
    /// </summary>
    internal sealed class DatabricksDialect: ConfiguredDialect {
        public DatabricksDialect(): base("System.Data.CData.Databricks") {
        }

        public DatabricksDialect(string name): base("System.Data.CData.Databricks") {
        }

        public override string GetDefaultConnectionName() {
            string result = "System.Data.CData.Databricks";
            return result;
        }

        /// <summary>
        /// The copy receives the same fixed name that the constructors use.
        /// </summary>
        protected internal override DataProviderBase ResolveAdapter() {
            DataProviderBase adapter = new DatabricksDialect("System.Data.CData.Databricks");
            return adapter;
        }

        public override string GetQuoteFormat() {
            string result = "`{0}`";
            return result;
        }
    }

    /// <summary>
    /// Double-quote format with no escaping step of its own, and a MERGE upsert with AS aliases and
    /// a trailing semicolon. Values pass through unconverted, and renaming is refused.
    /// </summary>
    internal class Db2Dialect: DataProviderBase {
        public override SqlDialect2 GetSqlDialectOptions() {
            SqlDialect2 result = DefaultDialect;
            return result;
        }

        public override string GetPrimaryKeyPrefix() {
            string result = "DOUBLE";
            return result;
        }

        public override string GetIdentifierQuote() {
            string result = "DATETIME";
            return result;
        }

        public override string GetDecimalTypeName(int precision, int scale) {
            string result = "DECIMAL";
            return result;
        }

        protected internal override int GetMaxPrecision() {
            int result = 31;
            return result;
        }

        public override string GetConnectionKeyword() {
            string result = "DOUBLE";
            return result;
        }

        public override string GetDefaultSchemaName() {
            string result = "INT";
            return result;
        }

        public override string GetDriverClassName() {
            string result = "SMALLINT";
            return result;
        }

        public override string GetDatabaseTypeName() {
            string result = "BIT";
            return result;
        }

        public override string GetCatalogSeparator() {
            string result = "CLOB";
            return result;
        }

        public override string FormatConstant(bool isFixed, int length) {
            string typeName = "VARCHAR(" + length + ")";
            return typeName;
        }

        public override string GetDefaultDecimalScale() {
            string result = "DATETIME";
            return result;
        }

        public override string GetDefaultConnectionName() {
            string result = "IBM.Data.DB2";
            return result;
        }

        public override string GetQuoteFormat() {
            string result = "\"{0}\"";
            return result;
        }

        protected internal override DataProviderBase ResolveAdapter() {
            DataProviderBase adapter = new Db2Dialect();
            return adapter;
        }

        /// <summary>
        /// Every value, bools included, is returned unchanged, and base.ConvertParameterValue is
        /// never called.
        /// </summary>
        public override object ConvertParameterValue(object value, DbType type) {
            object converted = value;
            return converted;
        }

        public override bool SupportsIdentityInsert() {
            bool result = true;
            return result;
        }

        public override bool SupportsQuotedNames() {
            bool result = false;
            return result;
        }

        public override bool SupportsNamedParameters() {
            bool result = false;
            return result;
        }

        public override string BuildQualifiedName(string tableName, string newName) {
            throw ErrorFactory3.q(404);
        }

        /// <summary>
        /// Prints the statement with the shared Db2Dialect2 options and this instance's quote
        /// options, adding no paging wrapper.
        /// </summary>
        public override string RenderCommand(SqlText statement) {
            FormulaPrinter printer = FormulaPrinter.M(GetSqlDialectOptions());
            printer.MM(GetQuoteOptions());
            string sql = printer.MW(statement.B());
            return sql;
        }

        public override string GetEscapeSequence() {
            string result = "9.7.0";
            return result;
        }

        /// <summary>
        /// Same MERGE shape as OracleDialect2.BuildBulkUpdate, but with AS before the aliases and a
        /// closing semicolon. The key search has no break, so an index listed twice in keyIndexes
        /// adds its equality twice, joined by AND. With columns [ID, NAME] and keyIndexes [0], ON
        /// is (A.ID=B.ID), SET is A.NAME=B.NAME and INSERT lists both columns.
        /// </summary>
        public override string BuildBulkUpdate(string targetTable, string sourceTable, TypedList<string> columns, int[] keyIndexes) {
            TextBuilder keyCondition = new TextBuilder();
            TextBuilder updateSet = new TextBuilder();
            TextBuilder insertColumns = new TextBuilder();
            TextBuilder insertValues = new TextBuilder();
            for (int index = 0; index < columns.CountItems(); index++) {
                string column = columns.GetAt(index);
                if (insertColumns.k() > 0) {
                    insertColumns.NV(",");
                }

                insertColumns.NV(FormatIdentifier(column));
                bool isKey = false;
                for (int keyIndex = 0; keyIndex < keyIndexes.Length; keyIndex++) {
                    if (keyIndexes[keyIndex] == index) {
                        isKey = true;
                        if (keyCondition.k() > 0) {
                            keyCondition.NV(" AND ");
                        }

                        keyCondition.NV("A.").NV(FormatIdentifier(column)).NV("=B.").NV(FormatIdentifier(column));
                    }
                }

                if (!isKey) {
                    if (updateSet.k() > 0) {
                        updateSet.NV(",");
                    }

                    updateSet.NV("A.").NV(FormatIdentifier(column)).NV("=B.").NV(FormatIdentifier(column));
                }

                if (insertValues.k() > 0) {
                    insertValues.NV(",");
                }

                insertValues.NV("B.").NV(FormatIdentifier(column));
            }

            // As in the Oracle version, a column list made only of keys leaves out the WHEN
            // MATCHED clause.
            string sql = "MERGE INTO " + targetTable + " AS A USING " + sourceTable + " AS B ON (" + keyCondition.ToString() + ")" + (updateSet.k() > 0 ? (" WHEN MATCHED THEN UPDATE SET " + updateSet.ToString()) :
            "") + " WHEN NOT MATCHED THEN INSERT (" + insertColumns.ToString() + ") VALUES (" + insertValues.ToString() + ");";
            return sql;
        }

        public Db2Dialect()
            : base() {
        }

        /// <summary>
        /// One Db2Dialect2 instance shared by every Db2Dialect and Db2CDataDialect object;
        /// Db2Dialect2 is a separate type from this class.
        /// </summary>
        private static SqlDialect2 DefaultDialect = new Db2Dialect2();
    }

    /// <summary>
    /// Sets its provider name after the Db2Dialect constructor runs, reports the same name as its
    /// connection name, and keeps copies of this class through ResolveAdapter.
    /// </summary>
    internal sealed class Db2CDataDialect: Db2Dialect {
        public Db2CDataDialect()
            : base() {
            SetProviderName("System.Data.CData.DB2");
        }

        public override string GetDefaultConnectionName() {
            string result = "System.Data.CData.DB2";
            return result;
        }

        protected internal override DataProviderBase ResolveAdapter() {
            DataProviderBase adapter = new Db2CDataDialect();
            return adapter;
        }
    }
}
