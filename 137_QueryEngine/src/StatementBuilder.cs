/*
 * Turns command text and a command type into a query command object for a connection.
 * CreateStatement first lets a provider registered in OperationRegistry.OptionMap build the
 * command. Otherwise it may double backslashes, turns text into one or more CommandParameter
 * statements, and passes each to BuildStatement, which calls ChooseStatement. ChooseStatement
 * picks a concrete command class through an ordered chain of checks on the statement and
 * connection options, where the first match wins. Several statements become a StatementBatch, and
 * stored procedure text may be wrapped in braces.
 */
using System;
using NQL;
using evdefen.core.mod.framework;
using evdefen.server;
using evdefen.server.operations;

namespace QueryEngine {
    #region StatementBuilder
    // Command creator class.
    internal class StatementBuilder : IQueryBuilder {
        public QueryCommandBase CreateStatement(DataConnection connection, int commandType, string commandText) {
            QueryCommandBase command = null;
            // A provider command that is not null is returned as is. It skips the backslash
            // rewriting, the error check and the Initialize, CurrentQuery and Position steps at
            // the end.
            IQueryBuilder provider = (IQueryBuilder) OperationRegistry.OptionMap.M(OperationRegistry.PROVIDER_CREATECOMMAND, null);
            if (provider != null) {
                command = provider.CreateStatement(connection, commandType, commandText);
                if (command != null)
                    return command;
            }
            // Offline mode is read here but used only in the stored-error check after the command
            // is built.
            bool offline = connection.IsOfflineMode();
            // EscapedSQL defaults to true, so the rewrite below runs only when the option is
            // explicitly false.
            bool escapedSql = connection.GetBoolOption("EscapedSQL", true);
            if (!escapedSql && commandText != null) {
                SqlBuilder builder = new SqlBuilder();
                // Each backslash goes to builder.Py twice and every other character once; for the
                // text a\b the calls are a, \, \, b.
                for (int index = 0; index < commandText.Length; index++) {
                    char ch = commandText[index];
                    if (ch == '\\') {
                        builder.Py('\\');
                    }
                    builder.Py(ch);
                }
                commandText = builder.ToString();
            }

            CommandParameter statement = null;
            EmptyDialect dialect = connection.GetDriver();
            if (commandType == ICommandType.TEXT) {
                CommandParameter[] statements = null;
                // With autocommit on and ALLOW_UPDATEGRAMS false (default true), the whole text
                // becomes one OperationType.I statement; otherwise the array comes from
                // CommandParameter.U using the connection's dialect.
                if (connection.GetAutoCommitSetting() && !connection.GetOptionBool(cEnumerations.ALLOW_UPDATEGRAMS, true)) {
                    CommandParameter[] single = new CommandParameter[1];
                    single[0] = new CommandParameter(commandText, null, OperationType.I);
                    statements = single;
                } else {
                    statements = CommandParameter.U(commandText, dialect);
                }
                // An empty array matches neither branch, so command stays null and the exception
                // below is thrown.
                if (statements.Length == 1) {
                    statement = statements[0];
                    command = BuildStatement(connection, statements[0]);
                } else if (statements.Length > 1) {
                    // When multistatements and autocommit are both on, the full original text is
                    // sent as a single OperationType.I statement instead of a batch.
                    if (connection.IsFeatureEnabled("multistatements") && connection.GetAutoCommitSetting()) {
                        statement = new CommandParameter(commandText, null, OperationType.I);
                        command = BuildStatement(connection, statement);
                    } else {
                        // In batch mode CurrentQuery is the first statement, while every statement
                        // gets its own command built through BuildStatement.
                        statement = statements[0];
                        QueryCommandBase[] commands = new QueryCommandBase[statements.Length];
                        for (int index = 0; index < commands.Length; index++) {
                            commands[index] = BuildStatement(connection, statements[index]);
                        }
                        command = new StatementBatch(connection, commands);
                    }
                }
            } else if (commandType == ICommandType.STOREDPROCEDURE) {
                // The command class is the same whether or not braces are used; only the statement
                // built for it differs.
                command = new StoredProcedureStatement();

                // ok, allow a stored procedure call to be in the format of
                // {}
                if (commandText != null && commandText.Trim().Length > 2
                            && commandText.Trim().StartsWith("{")
                        && commandText.EndsWith("}")) {
                    string call = LikeMatcher.R(commandText.Trim(), 1, commandText.Trim().Length-1).Trim();
                    statement = CommandParameter.C(call, dialect);
                } else {
                    statement = new CommandParameter(commandText, null, OperationType.V);
                }
            }

            // Reached for a command type that is neither TEXT nor STOREDPROCEDURE, or for an empty
            // statement array.
            if (command == null)
                throw ErrorFactory2.g("EvdeFenStatement", "Invalid statement for the command type specified. " + commandText);

            // Only online and outside autocommit, and when U() is not a ParameterValue, an error
            // held by the statement is thrown, except for OperationType.V statements.
            if (!offline && !connection.GetAutoCommitSetting() && !(statement.U() is ParameterValue)) {
                if (statement != null && statement.C() != null && statement.p() != OperationType.V) {
                    throw statement.C();
                }
            }

            // Initialize runs before the query and Position (set to the command type) are
            // assigned.
            command.Initialize(connection);
            command.CurrentQuery = statement;
            command.Position = commandType;
            return command;
        }

        /// <summary>
        /// forceBind is passed as false, so a ParameterBindStatement comes only from
        /// MatchesBindPattern.
        /// </summary>
        public QueryCommandBase BuildStatement(DataConnection connection, CommandParameter statement) {
            QueryCommandBase command = ChooseStatement(connection, statement, false);
            return command;
        }

        // Get the command for a statement.
        public QueryCommandBase ChooseStatement(DataConnection connection, CommandParameter statement, bool forceBind) {
            // The checks below form a strict priority order: moving a branch changes which class
            // wins for statements that match several tests.
            bool offline = connection.IsOfflineMode();
            // This is the lowercase allowupdategrams option with default false, read separately
            // from the ALLOW_UPDATEGRAMS lookup in CreateStatement.
            bool allowUpdateGrams = connection.GetBoolOption("allowupdategrams", false);

            QueryCommandBase command = null;

            IQueryBuilder provider = (IQueryBuilder) OperationRegistry.OptionMap.M(OperationRegistry.PROVIDER_CREATECOMMAND, null);

            if (provider != null) {
                command = provider.BuildStatement(connection, statement);
                if (command != null) {
                    // Provider commands get a position and a result name refresh here, but no
                    // Initialize or SetQuery.
                    command.SetPosition(1);
                    // RefreshResultName runs when the connection is open or bit 2 of the retry
                    // limit is clear; on a closed connection a limit of 3 skips it and a limit of
                    // 5 runs it.
                    if (connection.IsOpen() || (command.GetRetryLimit() & 2) == 0)
                        command.RefreshResultName();
                    return command;
                }
            }

            if (allowUpdateGrams && statement.By() != null) {
                command = new UpdateGramStatement();
            } else if (statement.O() != null && !connection.GetOptionBool(cEnumerations.ALLOW_ALTERQUERY, false)) {
                command = new ForXmlStatement();
            } else if (statement.BM() != null) {
                command = new ReplicateCommand();
            } else if (statement.Bi() != null) {
                command = new InsertStatement();
            } else if (statement.BE() != null) {
                command = new MetaQueryCommand();
            } else if (statement.BG() != null) {
                command = new UpdateStatement();
            } else if (statement.Br() != null) {
                command = new MergeStatement();
            } else if (statement.Bv() != null) {
                command = new CreateStatement();
            } else if (IsMetadataQuery(connection, statement)) {
                command = new MetadataConnection();
            } else if (offline) {
                command = new SchemaQueryCommand();
            } else if (MatchesCallPattern(statement)) {
                command = new SelectCallStatement();

            } else if (MatchesBindPattern(statement) || forceBind) {
                // forceBind selects parameter binding even when the pattern fails, but only if no
                // earlier branch has matched.
                command = new ParameterBindStatement();
            } else if (statement.BD() != null) {
                command = new CacheStatementExecutor();
            } else if (statement.BS() != null) {
                command = new AlterStatement();

            } else if (statement.S() != null) {
                // SelectRowsStatement when mi() is true; else ScopeIdentityStatement for a
                // SCOPE_IDENTITY query; else SchemaQueryBase when IncludeDualTable is on and
                // MetaHelper.Q accepts the table name; else AutoCacheSelect.
                command = statement.S().mi() ?
                 new SelectRowsStatement() :
                (IsScopeIdentity(statement, statement.S().A()) ?
                new ScopeIdentityStatement() :
                (connection.GetBoolOption("IncludeDualTable", false) && MetaHelper.Q(null, null, statement.S().A()) ?
                new SchemaQueryBase() :
                new AutoCacheSelect()));

            } else if (statement.BB() != null) {
                command = new UpdateCommand();

            } else if (statement.z() != null) {
                command = new InsertCommand();
            } else if (statement.Q() != null) {
                command = new DeleteStatement();
            } else if (statement.BJ() != null) {
                command = new UpsertStatement();
            } else if (statement.BU() != null) {
                command = new PassThroughStatement();
            } else if (statement.BF() != null) {
                command = new SimpleStoredProcedureStatement();
            } else if (statement.Bp() != null) {
                command = new SelectStatement();
            } else if (statement.k() != null) {
                command = new CreateTableStatement();
            } else if (statement.W() != null) {
                DropTableCommand drop = statement.W();
                // A drop whose M() value matches "LOCAL VIEW" through StringUtil.Ay gets
                // UpdateViewStatement; any other drop gets DropTableStatement.
                command = StringUtil.Ay(drop.M(), "LOCAL VIEW") ?
                    command = new UpdateViewStatement() : new DropTableStatement();
            } else if (statement.BX() != null) {
                command = new AlterTableStatement();
            } else if (connection.GetBoolOption("autocache", false)) {
                command = new CacheStatementExecutor();
            } else if (statement.F()) {
                command = new StoredProcedureStatement();
            } else if (statement.L() != null
                         || statement.Ba() != null) {
                command = new UpdateViewStatement();
            } else if (connection.GetAutoCommitSetting() || (statement.U() is ParameterValue)) {
                command = new DirectQueryStatement();
            } else if (statement.Bk() != null) {
                command = new ValueStatement();
            }

            if (command == null) {
                // An error already held by the statement is preferred over the generic message.
                if (statement.D != null)
                    throw statement.D;
                throw ErrorFactory2.g("EvdeFenStatement", "Invalid statement for the command type specified. " + statement.M());
            }
            command.Initialize(connection);
            command.SetQuery(statement);
            command.SetPosition(1);
            if (connection.IsOpen() || (command.GetRetryLimit() & 2) == 0)
                command.RefreshResultName();
            return command;
        }

        /// <summary>
        /// True only when S() gives a table, its name after z() is not rejected by StringUtil.wF,
        /// and MetaHelper.e accepts the table's I() and V() values with that name.
        /// </summary>
        static bool IsMetadataQuery(DataConnection connection, CommandParameter statement) {
            if (statement.S() != null) {
                TableInfo table = statement.S().fu();
                if (table!=null) {
                    table = table.z();

                    string name = table.A();
                    if (!StringUtil.wF(name) && MetaHelper.e(table.I(), table.V(), name))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Requires S() with exactly one term, that term an AggregateTerm whose e() text
        /// upper-cased equals SCOPE_IDENTITY, so scope_identity also matches.
        /// </summary>
        static bool IsScopeIdentity(CommandParameter statement, string tableName) {
            return tableName != null && tableName.Equals("") &&
                statement.S() != null &&
                statement.S().fJ().fv() == 1 &&
                statement.S().fJ().A(0) is AggregateTerm &&
                statement.S().fJ().A(0).e().ToUpper().Equals("SCOPE_IDENTITY");
        }

        /// <summary>
        /// False when U() or its text is null; otherwise IdentifierValidator.F decides. This check
        /// runs before MatchesBindPattern, so text matching both becomes a SelectCallStatement.
        /// </summary>
        static bool MatchesCallPattern(CommandParameter statement) {
            if (statement.U() == null)
                return false;
            else {
                string text = statement.U().A();
                return text != null && IdentifierValidator.F(text);
            }
        }

        /// <summary>
        /// Same null handling as MatchesCallPattern, with IdentifierValidator.M deciding instead.
        /// </summary>
        static bool MatchesBindPattern(CommandParameter statement) {
            if (statement.U() == null)
                return false;
            else {
                string text = statement.U().A();
                return text != null && IdentifierValidator.M(text);
            }
        }
    }
    #endregion
}
