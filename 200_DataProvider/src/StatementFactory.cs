/*
 * Builds the statement object that will run a command's text on a connection. CreateStatement
 * handles the command type, optional backslash doubling and parsing, then hands each parsed
 * statement to CreateSimpleStatement, which delegates to CreateStatementCore. That method picks a
 * statement class from the first matching shape of the parsed query, attaches it to the connection
 * and may refresh its schema. A custom factory found in the format options is asked first at both
 * levels, and a non-null result from it skips the built-in choices. Several statements from one
 * text are wrapped in a MultiStatementCommand.
 */
using System;
using System.Security.Permissions;

#pragma warning disable

using System.Security.Cryptography;

using System.Data.Common;
using System.Data.SqlTypes;

#pragma warning restore

namespace DataProvider {
    internal class StatementFactory : ISessionFactory {
        /// <summary>
        /// Command type 1 is parsed as SQL text and command type 4 as a stored-procedure call; any
        /// other type leaves the statement null and ends in the invalid-statement error.
        /// </summary>
        public DataStatement CreateStatement(ConnectionContext connection, int commandType, string commandText) {
            DataStatement statement = null;
            // A custom factory that returns null falls through to the built-in handling, with the
            // text not yet escaped.
            ISessionFactory customFactory = (ISessionFactory)OperationRegistry.FormatOptions.GetOption(ConnectionOption.StatementFactory, (object)null);
            if (customFactory != null) {
                statement = customFactory.CreateStatement(connection, commandType, commandText);
                if (statement != null) {
                    return statement;
                }
            }
            // Read before the backslash pass; together with pass-through, it later decides whether
            // parse errors are thrown.
            bool cachingEnabled = connection.IsCachingEnabled();
            bool escapedSql = connection.GetBoolValue("EscapedSQL", true);
            // When EscapedSQL is off, each backslash is doubled before parsing, so the text a\b
            // becomes a\\b; a null text skips this pass.
            if (!escapedSql && commandText != null) {
                SqlBuilder builder = new SqlBuilder();
                for (int i = 0; i < commandText.Length; i++) {
                    char ch = commandText[i];
                    if (ch == '\\') {
                        builder.Append('\\');
                    }
                    builder.Append(ch);
                }
                commandText = builder.ToString();
            }
            ParsedStatement parsed = null;
            SqlDialect dialect = connection.GetSession();
            if (commandType == 1) {
                ParsedStatement[] parsedStatements = null;
                // With pass-through on and ParsePassthroughQueries off, the whole text becomes one
                // unparsed statement of unknown kind.
                if (connection.IsPassthroughEnabled() && !connection.GetBoolSetting(ConnectionOption.ParsePassthroughQueries, true)) {
                    parsedStatements = new ParsedStatement[] {
                        new ParsedStatement(commandText, (ColumnSchemaRow)null, CommandKind.Unknown)
                    };
                }
                else {
                    parsedStatements = ParsedStatement.ParseAllWithEnvironment(commandText, dialect);
                }
                // An empty parse result leaves the statement null, which leads to the
                // invalid-statement error below.
                if (parsedStatements.Length == 1) {
                    parsed = parsedStatements[0];
                    statement = CreateSimpleStatement(connection, parsedStatements[0]);
                    // A metadata provider may hold a reparsed query, so that query replaces the
                    // one stored on the returned statement.
                    if (statement is MetadataSchemaProvider) {
                        parsed = statement.GetQuery();
                    }
                }
                else if (parsedStatements.Length > 1) {
                    // With the multistatements option and pass-through both on, the whole text
                    // goes out as one unparsed statement instead of being split.
                    if (connection.HasOption("multistatements") && connection.IsPassthroughEnabled()) {
                        parsed = new ParsedStatement(commandText, (ColumnSchemaRow)null, CommandKind.Unknown);
                        statement = CreateSimpleStatement(connection, parsed);
                    }
                    else {
                        // Each part gets its own statement, built in text order; the first parsed
                        // part becomes the wrapper's Query.
                        parsed = parsedStatements[0];
                        DataStatement[] statements = new DataStatement[parsedStatements.Length];
                        for (int i = 0; i < statements.Length; i++) {
                            statements[i] = CreateSimpleStatement(connection, parsedStatements[i]);
                        }
                        statement = new MultiStatementCommand(connection, statements);
                    }
                }
            }
            else if (commandType == 4) {
                statement = new StoredProcedureStatement();
                // Call text wrapped in braces, such as {call p(1)}, has its braces stripped and is
                // then parsed. The trim applies only to the start test, so whitespace after the
                // closing brace sends the text to the unparsed branch.
                if (commandText != null && commandText.Length > 2 && commandText.Trim().StartsWith("{") && commandText.EndsWith("}")) {
                    string callText = StringSlicer.Slice(commandText.Trim(), 1, commandText.Trim().Length - 1).Trim();
                    parsed = ParsedStatement.ParseSingleWithEnvironment(callText, dialect);
                }
                else {
                    // Otherwise the raw text is kept unparsed as a stored-procedure query.
                    parsed = new ParsedStatement(commandText, (ColumnSchemaRow)null, CommandKind.StoredProcedure);
                }
            }
            if (statement == null) {
                throw ErrorFactory5.CreateError("EvdeFenStatement", "Invalid statement for the command type specified. " + commandText, new object[0]);
            }
            // Parse errors are raised only when neither caching nor pass-through is on and the
            // node is not raw. parsed is checked for null before it is dereferenced.
            if (!cachingEnabled && !connection.IsPassthroughEnabled() && parsed != null
                && !(parsed.GetNode() is RawStatement)) {
                // Errors on stored-procedure queries are not raised here.
                if (parsed != null && parsed.GetError() != null && parsed.GetKind() != CommandKind.StoredProcedure) {
                    throw parsed.GetError();
                }
            }
            // Connection, query and command type are set only after every error check has passed,
            // so a throwing path hands back no statement at all.
            statement.Attach(connection);
            statement.Query = parsed;
            statement.Options = commandType;
            return statement;
        }

        /// <summary>
        /// Builds a statement for one parsed query without forcing the in-memory path.
        /// </summary>
        public DataStatement CreateSimpleStatement(ConnectionContext connection, ParsedStatement query) {
            DataStatement statement = CreateStatementCore(connection, query, false);
            return statement;
        }

        /// <summary>
        /// The branches are tested in order and the first match wins. For example, a query that
        /// answers AsLimit is never treated as a select, and cachingEnabled takes every query not
        /// matched earlier away from the cache-table, temp-table and later branches. forceMemory
        /// only reaches MemoryDbStatement if no earlier branch matched.
        /// </summary>
        public DataStatement CreateStatementCore(ConnectionContext connection, ParsedStatement query, bool forceMemory) {
            bool cachingEnabled = connection.IsCachingEnabled();
            bool allowUpdategrams = connection.GetBoolValue("allowupdategrams", false);
            DataStatement statement = null;
            ISessionFactory customFactory = (ISessionFactory)OperationRegistry.FormatOptions.GetOption(ConnectionOption.StatementFactory, (object)null);
            if (customFactory != null) {
                statement = customFactory.CreateSimpleStatement(connection, query);
                if (statement != null) {
                    // A custom factory's statement gets the same option value and schema refresh
                    // rule as a built-in one, but it is not attached or given the query here.
                    statement.SetOptions(1);
                    if (connection.IsOpen() || (statement.GetDefaultTimeout() & 2) == 0) {
                        statement.RefreshSchema();
                    }
                    return statement;
                }
            }
            // Updategram handling needs the allowupdategrams option and is checked before every
            // other shape.
            if (allowUpdategrams && query.AsCall() != null) {
                statement = new UpdategramStatement();
            }
            else if (query.AsLimit() != null && !connection.GetBoolSetting(ConnectionOption.DisableCacheSelect, false)) {
                statement = new CacheSelectStatement();
            }
            else if (query.AsUnion() != null && !connection.GetBoolSetting(ConnectionOption.DisableCacheSelect, false)) {
                statement = new CacheSelectAltStatement();
            }
            else if (query.AsDelete() != null) {
                statement = new ReplicateCommand();
            }
            else if (query.AsUpdate() != null) {
                statement = new ClearCacheStatement();
            }
            else if (query.AsIdentifier() != null) {
                statement = new ShowStatement();
            }
            else if (query.AsLiteral() != null) {
                statement = new MemoryQueryStatement();
            }
            else if (query.AsParameter() != null) {
                statement = new LoadMemoryStatement();
            }
            else if (query.AsCreate() != null) {
                statement = new ResetCredentialsStatement();
            }
            else if (IsMetadataQuery(connection, query)) {
                statement = new MetadataSchemaProvider();
                if (connection.GetSession() != null) {
                    query = ParsedStatement.ParseSingle(query.GetText());
                }
            }
            else if (cachingEnabled) {
                statement = new CacheQueryStatement();
            }
            else if (IsCacheTableQuery(query)) {
                statement = new CacheTableStatement();
            }
            else if (IsTempTableQuery(query) || forceMemory) {
                statement = new MemoryDbStatement();
            }
            else if (query.AsInsert() != null) {
                statement = new CacheStatement();
            }
            else if (query.AsAlias() != null) {
                statement = new CheckCacheStatement();
            }
            else if (query.AsSelect() != null) {
                // Within selects, a simple lookup wins over the scope-identity and dual-table
                // checks; any other select becomes a default cache statement.
                if (query.AsSelect().IsSimpleLookup()) {
                    statement = new TableLookupStatement();
                }
                else if (IsScopeIdentityQuery(query, ((ColumnSchemaRow)query.AsSelect()).GetTableName())) {
                    statement = new ScopeIdentityStatement();
                }
                else if (connection.GetBoolValue("IncludeDualTable", false) && DataTypeNames.IsDualTable(null, null, ((ColumnSchemaRow)query.AsSelect()).GetTableName())) {
                    statement = new DualCacheStatement();
                }
                else {
                    statement = new DefaultCacheStatement();
                }
            }
            else if (query.AsCase() != null) {
                statement = new UpdateStatement();
            }
            else if (query.AsWhere() != null) {
                statement = new SqlInsertCommand();
            }
            else if (query.AsFrom() != null) {
                statement = new DeleteStatement();
            }
            else if (query.AsTableRef() != null) {
                statement = new UpsertStatement();
            }
            else if (query.AsMerge() != null) {
                statement = new MergeStatement2();
            }
            else if (query.AsDrop() != null) {
                statement = new DirectProcedureStatement();
            }
            else if (query.AsSubquery() != null) {
                statement = new SelectIntoStatement();
            }
            else if (query.AsJoin() != null) {
                statement = new CreateSchemaStatement();
            }
            else if (query.AsGroupBy() != null) {
                statement = new DropSchemaStatement();
            }
            else if (query.AsHaving() != null) {
                statement = new CreateTableStatement();
            }
            else if (query.AsWindow() != null) {
                TableRequest request = query.AsWindow();
                if (StringUtil.EqualsIgnoreCase(request.GetObjectType(), "LOCAL VIEW")) {
                    statement = new UpdateViewStatement();
                }
                else {
                    statement = new DropTableStatement();
                }
            }
            else if (query.AsAssignment() != null) {
                statement = new AlterTableStatement();
            }
            else if (connection.GetBoolValue("autocache", false)) {
                statement = new CacheStatement();
            }
            else if (query.IsFatal()) {
                statement = new StoredProcedureStatement();
            }
            else if (query.AsOrderBy() != null || query.AsFunction() != null) {
                statement = new UpdateViewStatement();
            }
            else if (query.AsNativeExecute() != null) {
                statement = new LocalStatement();
            }
            else if (connection.IsPassthroughEnabled() || query.GetNode() is RawStatement) {
                statement = new DirectExecuteStatement();
            }
            else if (query.AsExpressionList() != null) {
                statement = new IgnoredQueryStatement();
            }

            // When no branch matched, the query's own parse error is preferred over the generic
            // invalid-statement error.
            if (statement == null) {
                if (query.Error != null) {
                    throw query.Error;
                }
                throw ErrorFactory5.CreateError("EvdeFenStatement", "Invalid statement for the command type specified. " + query.GetText(), new object[0]);
            }
            statement.Attach(connection);
            statement.SetQuery(query);
            statement.SetOptions(1);
            // The schema is refreshed when the connection is open; when it is closed, only if bit
            // 2 of the default timeout is clear. A value of 1 refreshes, while 3 does not.
            if (connection.IsOpen() || (statement.GetDefaultTimeout() & 2) == 0) {
                statement.RefreshSchema();
            }
            return statement;
        }

        /// <summary>
        /// True when the select's source table, followed to its root, has a non-empty name that
        /// DataTypeNames reports as a system table for its catalog and schema.
        /// </summary>
        private static bool IsMetadataQuery(ConnectionContext connection, ParsedStatement query) {
            if (query.AsSelect() != null) {
                QualifiedName table = query.AsSelect().GetSourceTable();
                if (table != null) {
                    table = table.GetRoot();
                    string name = table.GetName();
                    if (!StringUtil.IsNullOrEmpty(name) && DataTypeNames.IsSystemTable(table.GetCatalog(), table.GetSchema(), name)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Requires a non-null but empty table name and exactly one select column that is a
        /// function call named SCOPE_IDENTITY in any letter case.
        /// </summary>
        private static bool IsScopeIdentityQuery(ParsedStatement query, string tableName) {
            bool result = tableName != null && tableName.Equals("") && query.AsSelect() != null && query.AsSelect().GetColumns().GetCount() == 1 && query.AsSelect().GetColumns().GetAt(0) is FunctionCall && StringUtil.EqualsIgnoreCase(query.AsSelect().GetColumns().GetAt(0).GetName(), "SCOPE_IDENTITY");
            return result;
        }

        /// <summary>
        /// A query without a node, or whose node has no table name, is never a cache-table query.
        /// </summary>
        private static bool IsCacheTableQuery(ParsedStatement query) {
            if (query.GetNode() == null) {
                return false;
            }
            string name = query.GetNode().GetTableName();
            return name != null && SqlTypeMapper.IsCacheTable(name);
        }

        /// <summary>
        /// Same test as the cache-table check but against the temp-table rule; in the caller,
        /// forceMemory leads to the same branch.
        /// </summary>
        private static bool IsTempTableQuery(ParsedStatement query) {
            if (query.GetNode() == null) {
                return false;
            }
            string name = query.GetNode().GetTableName();
            return name != null && SqlTypeMapper.IsTempTable(name);
        }
    }
}
