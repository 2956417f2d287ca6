/*
 * Turns SQL text and a command type into a configured QueryCommandBase. In both entry points, a
 * builder stored on the connection under ConnectionFlag.QueryBuilder gets the first chance, and
 * the built-in logic runs only when it returns null. CreateStatement handles backslash doubling,
 * statement splitting, stored-procedure call syntax and parse-error reporting, and hands each
 * parsed statement to CreateExecutor. CreateExecutor chooses a command class from an ordered chain
 * of checks, then attaches the connection and query and sets up capture.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;

namespace QueryRewriting
{
	/// <summary>
	/// Creates query commands for SQL statements.
	/// </summary>
	class StatementFactory : IQueryBuilder
	{
		public QueryCommandBase CreateStatement(DataConnection context, int commandType, string sql)
		{
			QueryCommandBase queryParserBase = null;

			// A null result from the connection's builder falls through to the default handling
			// below rather than being returned.
			IQueryBuilder queryCommandBaseAppDomainState = (IQueryBuilder)context.ReadRawProperty(ConnectionFlag.QueryBuilder);
			if (queryCommandBaseAppDomainState != null)
			{
				queryParserBase = queryCommandBaseAppDomainState.CreateStatement(context, commandType, sql);
				
				if (queryParserBase != null)
				{
					return queryParserBase;
				}
			}

			bool noSQLEscaping = context.IsNoSqlEscaping();
			bool escapedSql = context.GetBoolSetting("EscapedSQL", true);

			// With EscapedSQL off, each backslash is doubled before parsing, so a\b becomes a\\b.
			if (!escapedSql && sql != null)
			{
				StringBuilder replaced = new StringBuilder();
				for (int i = 0; i < sql.Length; i++)
				{
					char curChar = sql[i];
					if (curChar == '\\')
						replaced.Append('\\');
					replaced.Append(curChar);
				}
				sql = replaced.ToString();
			}

			QueryDefinition statement = null;

			SqlDialect dialect = context.GetActiveStore(); 
			if (commandType == (int)CommandType.Text)
			{
				QueryDefinition[] commands = null;
				// Passthrough with ParsePassthrough turned off keeps the whole text as one
				// unparsed definition with no operation type; otherwise the active dialect splits
				// it.
				if (context.IsQueryPassthrough() && !context.GetBoolProperty(ConnectionFlag.ParsePassthrough, true))
				{
					commands = new QueryDefinition[] { new QueryDefinition(sql, (DbObject)null, OperationType.None) };
				}
				else
					commands = QueryDefinition.Split(sql, dialect);

				if (commands.Length == 1)
				{
					statement = commands[0];
					queryParserBase = CreateFromParsed(context, commands[0]);
					// A metadata command may reparse its statement in CreateExecutor, so the query
					// it holds replaces the split result used below.
					if (queryParserBase is SqlMetadataCommand)
					{
						statement = queryParserBase.GetQuery();
					}
				}
				else if (commands.Length > 1)
				{
					// With the multistatements keyword and passthrough, the full text runs as one
					// statement. Otherwise each part gets its own command under MultiStatement,
					// and the first part is the one checked for parse errors.
					if (context.IsBulkKeyword("multistatements") && context.IsQueryPassthrough())
					{
						statement = new QueryDefinition(sql, (DbObject)null, OperationType.None);
						queryParserBase = CreateFromParsed(context, statement);
					}
					else
					{
						statement = commands[0];
						QueryCommandBase[] nested = new QueryCommandBase[commands.Length];
						for (int i=0; i<nested.Length;i++)
						{
							nested[i] = CreateFromParsed(context, commands[i]);
						}
						queryParserBase = new MultiStatement(context, nested);
					}
				}
			}
			else if (commandType == (int)CommandType.StoredProcedure)
			{
				queryParserBase = new StoredProcedureQuery();
				// Text wrapped in braces, the ODBC call escape form, is parsed as a call once the
				// braces are stripped; anything else is kept as a raw OdbcCall definition.
				if (sql != null && sql.Length > 2 && sql.Trim().StartsWith("{") && sql.EndsWith("}"))
				{
					string inner = StringSlice.Slice(sql.Trim(), 1, sql.Trim().Length - 1).Trim();
					statement = QueryDefinition.ParseCall(inner, dialect);
				}
				else
				{
					statement = new QueryDefinition(sql, (DbObject)null, OperationType.OdbcCall);
				}
			}

			// Reached for command types other than Text and StoredProcedure, and for text that
			// split into no statements.
			if (queryParserBase == null)
			{
				throw CacheErrorFactory.CreateError(ErrorCode.InvalidCommandType, "Invalid statement for the command type specified. " + sql, new object[0]);
			}

			if (!noSQLEscaping && !context.IsQueryPassthrough() && !(statement.GetRoot() is ValueExpression))
			{
				// A parse error is raised only when SQL escaping is on, the query is not
				// passthrough, the root is not a ValueExpression and the statement is not an ODBC
				// call.
				bool _needValidate = statement != null && statement.GetParseError() != null && statement.GetOperationType() != OperationType.OdbcCall;
				if (_needValidate)
				{
					throw statement.GetParseError();
				}
			}
			
			queryParserBase.SetConnection(context);
			queryParserBase.CurrentQuery = statement;
			queryParserBase.Timeout = commandType;
			
			return queryParserBase;
		}

		/// <summary>
		/// Create a query command for a statement that has already been parsed
		/// </summary>
		public QueryCommandBase CreateFromParsed(DataConnection context, QueryDefinition statement)
		{
			// CreateFromParsed passes false for callSupport, so on this path DataSourceDdlCommand
			// is chosen only for temporary-table targets.
			return CreateExecutor(context, statement, false);
		}

		/// <summary>
		/// Create a query command for a statement that has already been parsed
		/// </summary>
		public QueryCommandBase CreateExecutor(DataConnection context, QueryDefinition statement, bool callSupport)
		{
			bool noSQLEscaping = context.IsNoSqlEscaping();
			bool allowUpdategrams = context.GetBoolSetting("allowupdategrams", false);

			QueryCommandBase queryParserBase = null;

			IQueryBuilder queryCommandBaseAppDomainState = (IQueryBuilder)context.ReadRawProperty(ConnectionFlag.QueryBuilder);
			if (queryCommandBaseAppDomainState != null)
			{
				// The connection's builder gets the first chance here too. Its command receives
				// the same timeout and capture setup as a built-in one, but not SetConnection or
				// SetQuery.
				queryParserBase = queryCommandBaseAppDomainState.CreateFromParsed(context, statement);
				
				if (queryParserBase != null)
				{
					queryParserBase.SetTimeout(1);
					if (context.ShouldCaptureTarget() || (queryParserBase.GetRetryLimit() & 2) == 0)
					{
						queryParserBase.CaptureTarget();
					}
					return queryParserBase;
				}
			}

			// The branches are tried in order and the first match wins, so moving one changes
			// which class handles statements that fit several. For example, an updategram with
			// allowupdategrams on is handled before any select-list check.
			if (allowUpdategrams && statement.GetUpdateGram() != null)
			{
				queryParserBase = new UpdateGramStatement();
			}
			else if (statement.GetSelectList() != null && !context.GetBoolProperty(ConnectionFlag.JsonSql2012, false))
			{
				// The JsonSql2012 flag keeps select-list and insert statements out of these two
				// classes, leaving them to later branches.
				queryParserBase = new SelectListStatement();
			}
			else if (statement.GetInsertStatement() != null && !context.GetBoolProperty(ConnectionFlag.JsonSql2012, false))
			{
				queryParserBase = new InsertStatement();
			}
			else if (statement.GetDeleteStatement() != null)
			{
				queryParserBase = new DeleteStatement2();
			}
			else if (statement.GetReplace() != null)
			{
				queryParserBase = new ReplaceStatement();
			}
			else if (statement.GetMerge() != null)
			{
				queryParserBase = new MergeStatement();
			}
			else if (statement.GetTruncateStatement() != null)
			{
				queryParserBase = new TruncateStatement();
			}
			else if (statement.GetCreateTableStatement() != null)
			{
				queryParserBase = new CreateTableStatement();
			}
			else if (statement.GetExplain() != null)
			{
				queryParserBase = new ExplainStatement();
			}
			else if (statement.GetOAuthReset() != null)
			{
				queryParserBase = new OAuthResetQuery();
			}
			else if (IsMetadataQuery(context, statement))
			{
				queryParserBase = new SqlMetadataCommand();
				if (context.GetActiveStore() != null)
				{
					// With an active store, the metadata query is reparsed from its text, and that
					// new definition is the one attached below.
					statement = QueryDefinition.Parse(statement.GetText());
				}
			}
			else if (noSQLEscaping)
			{
				// With SQL escaping off, any statement not matched above becomes a ShowStatement,
				// so none of the later branches are reached.
				queryParserBase = new ShowStatement();
			}
			else if (TargetsCacheTable(statement))
				queryParserBase = new SetStatement();
			else if (TargetsTempTable(statement) || callSupport)
				queryParserBase = new DataSourceDdlCommand();
			else if (statement.GetCache() != null)
				queryParserBase = new CacheStatement();
			else if (statement.GetExplainPlan() != null)
				queryParserBase = new ExplainStatement2();
			else if (statement.GetSelect() != null)
			{
				if (statement.GetSelect().IsSelectInto())
					queryParserBase = new InsertCommand3();
				else if (SqlHelpers.IsIdentityQuery(statement))
				{
				    queryParserBase = new IdentityRetrievalCommand();
				}
				else if (context.GetBoolSetting("IncludeDualTable", false) && DefaultValues2.IsDualTable(null, null, statement.GetSelect().GetKeyword()))
				{
				    queryParserBase = new DualTableStatement();
				}
				else
					queryParserBase = new SelectCommand2();
			}
			else if (statement.GetUpdate() != null)
				queryParserBase = new UpdateCommand2();
			else if (statement.GetInsert() != null)
			{
				if (statement.GetInsert().GetSubquery() != null)
					queryParserBase = new BulkInsertCommand();
				else
					queryParserBase = new InsertCommand2();
			}
			else if (statement.GetDelete() != null)
				queryParserBase = new DeleteStatement();
			else if (statement.GetRollback() != null)
				queryParserBase = new RollbackStatement();
			else if (statement.GetUpsert() != null)
				queryParserBase = new UpsertCommand();
			else if (statement.GetCustomProcedure() != null)
				queryParserBase = new CustomProcedureQuery();
			else if (statement.GetSelectStatement() != null)
				queryParserBase = new SelectStatement();
			else if (statement.GetCreateSchema() != null)
				queryParserBase = new CreateSchemaCommand();
			else if (statement.GetDropSchema() != null)
				queryParserBase = new DropSchemaCommand();
			else if (statement.GetCreateTable() != null)
				queryParserBase = new CreateTableCommand();
			else if (statement.GetDropTable() != null)
			{
				CreateTableStatement2 dropStatement = statement.GetDropTable();
				// A drop whose column names equal LOCAL VIEW, ignoring case, goes to
				// LocalViewCommand rather than DropTableCommand.
				if (StringUtil.EqualsIgnoreCase(dropStatement.GetColumnNames(), "LOCAL VIEW"))
				    queryParserBase = new LocalViewCommand();
				else
				    queryParserBase = new DropTableCommand();
			}

			else if (statement.GetAlterTable() != null)
				queryParserBase = new AlterTableCommand();
			else if (statement.GetTruncate() != null)
				queryParserBase = new TruncateQuery();
			else if (context.GetBoolSetting("autocache", false))
			{
				// With autocache on, every statement that reaches this point becomes a
				// CacheStatement, so the procedure, view, analyze, passthrough and compound
				// branches below are skipped.
				queryParserBase = new CacheStatement();
			}
			else if (statement.IsProcedureCall())
			{
				queryParserBase = new StoredProcedureQuery();
			}
			else if (statement.GetCreateView() != null || statement.GetDropView() != null)
			{
				queryParserBase = new LocalViewCommand();
			}
			else if (statement.GetAnalyze() != null)
				queryParserBase = new AnalyzeStatement();
			else if (context.IsQueryPassthrough() || statement.GetRoot() is ValueExpression)
				queryParserBase = new DerivedSelectCommand();
			else if (statement.GetCompound() != null)
			{
				queryParserBase = new CompoundStatement();
			}

			if (queryParserBase == null)
			{
				// A parse error held by the statement is reported in place of the generic
				// invalid-command error.
				if (statement.PendingError != null)
					throw statement.PendingError;
				throw CacheErrorFactory.CreateError(ErrorCode.InvalidCommandType, "Invalid statement for the command type specified. " + statement.GetText(), new object[0]);
			}

			queryParserBase.SetConnection(context);
			queryParserBase.SetQuery(statement);
			queryParserBase.SetTimeout(1);
			// Capture runs when the connection requests it or when the bit with value 2 in the
			// retry limit is clear.
			if (context.ShouldCaptureTarget() || (queryParserBase.GetRetryLimit() & 2) == 0)
			{
				queryParserBase.CaptureTarget();
			}

			return queryParserBase;
		}

		static bool IsMetadataQuery(DataConnection context, QueryDefinition statement)
		{
			if (statement.GetSelect() != null)
			{
				MappingSpec table = statement.GetSelect().GetIdentifier();
				if (table != null)
				{
					// The identifier is resolved before its catalog, schema and name are checked
					// against the metadata tables.
					table = table.Resolve();
					string type = table.GetName();
					if (!StringUtil.IsNullOrEmpty(type) && DefaultValues2.IsMetadataTable(table.GetCatalog(), table.GetSchema(), type))
					{
					    return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Return true iff the statement targets a cache table.
		/// </summary>
		static bool TargetsCacheTable(QueryDefinition statement)
		{
			// A statement without a root cannot target a cache table; otherwise the root's keyword
			// decides.
			if (statement.GetRoot() == null)
				return false;

			string type = statement.GetRoot().GetKeyword();
			return type != null && SqlHelpers.IsCacheTable(type);
		}

		/// <summary>
		/// Return true iff the statement targets a temporary table.
		/// </summary>
		static bool TargetsTempTable(QueryDefinition statement)
		{
			// Same rule as TargetsCacheTable, using the temporary-table check on the root keyword.
			if (statement.GetRoot() == null)
				return false;

			string type = statement.GetRoot().GetKeyword();
			return type != null && SqlHelpers.IsTempTable(type);
		}
	}
}
