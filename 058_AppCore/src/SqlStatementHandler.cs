/*
 * Turns parsed SQL commands into reply objects. RunRequest takes the command from a QueryRequest
 * and hands it to DispatchCommand, which picks a private helper by the command's runtime type.
 * Helpers either call abstract hooks that a subclass fills in (tables, columns, indexes,
 * functions, select, DML, drop) and wrap the rows they return in a QueryResult with fixed column
 * definitions, or they answer from session state (variables, databases) and the static charset
 * catalog. Initialize must run before any dispatch, because most helpers read Session. Failures
 * travel as StatementException, and RunRequest turns code 4 into a syntax-error reply and rewraps
 * any other code as code 2.
 */
using System;
namespace App.Core {
	/// <summary>
	/// Subclasses supply the data hooks declared below; the shared dispatch, SHOW handling and
	/// variable handling stay in this base class.
	/// </summary>
	abstract class SqlStatementHandler {
		protected internal ServerState Server;
		/// <summary>
		/// Set by Initialize. GetVariableStore, EvaluateFunction, GetDatabaseNames and most Show
		/// helpers read it, so dispatching before Initialize fails when they run.
		/// </summary>
		protected internal SessionPropertyBag Session;
		public abstract Object ExecuteCommand(String sql, String schema, int options);
		protected internal abstract ResultRows ListTables(ObjectFilter filter, String tableType);
		protected internal abstract ResultRows GetTableFilter(ObjectFilter filter);
		protected internal abstract ResultRows GetColumns(String table, ObjectFilter filter);
		protected internal abstract ResultRows GetIndexes(String table, ObjectFilter filter);
		protected internal abstract ResultRows GetTableColumns(String table, ObjectFilter filter);
		/// <summary>
		/// The returned array is read by position: [0] is the catalog string, [1] the
		/// ColumnDefinition array, and [2] either a CursorHandle or ResultRows. RunFunction rewraps
		/// any cast or index failure as code 2.
		/// </summary>
		protected internal abstract Object[] ExecuteFunction(String sql, FunctionCall call, ParameterSet<ParameterValue> parameters, int options);
		/// <summary>
		/// Read the same way as ExecuteFunction, except that an empty column array at [1] makes
		/// RunShow reply with a bare OkPacket and never reads [2].
		/// </summary>
		protected internal abstract Object[] ExecuteShow(String sql, ShowStatement statement, int options);
		/// <summary>
		/// The returned int is the affected-row count that RunSelect puts into the OkPacket.
		/// </summary>
		protected internal abstract int ExecuteSelect(String sql, SelectCommand command, ParameterSet<ParameterValue> parameters);
		protected internal abstract int ExecuteDml(String sql, DmlCommand command, ParameterSet<ParameterValue> parameters);
		protected internal abstract int ExecuteDrop(String sql, DropCommand command, ParameterSet<ParameterValue> parameters);
		protected internal abstract ResultRows GetProcedures(ObjectFilter filter);
		protected internal abstract ResultRows GetViews(ObjectFilter filter);
		/// <summary>
		/// Only the session is checked: a null session throws code -1, while a null server is
		/// stored as given.
		/// </summary>
		public virtual void Initialize(ServerState server, SessionPropertyBag session) {
			if (session == null) {
				throw (new StatementException(-1, MessageFormatter.Format("The property bag cannot be null.")));
			}
			Server = server;
			Session = session;
		}
		/// <summary>
		/// Parameters are passed as null, so hooks reached through this path get no bound values.
		/// </summary>
		public Object RunRequest(QueryRequest request, int options) {
			String sql = request.GetSql();
			try {
				CommandBase command = request.Command;
				return DispatchCommand(command, request.GetSql(), null, options);
			} catch (StatementException ex) {
				// Code 4 comes from a null SQL text in RunSelect, RunDml or RunDrop, and from
				// every unsupported branch of RunInfoSchema. So an unsupported SHOW reached from
				// here returns a syntax-error result rather than throwing.
				if (ex.GetCode() == 4) {
					return ErrorMessages.SyntaxError.Create(MessageFormatter.Format("There is an error in the SQL syntax; check the manual that corresponds to your '{0}' for the right syntax for SQL '{1}'", ServerKind.ProductName, sql));
				}
				// Any other StatementException code leaves this method as a fresh exception with
				// code 2 and the original message.
				throw (new StatementException(2, ErrorDetails.GetMessage(ex)));
			}
		}
		/// <summary>
		/// Matches the statement type by exact, case-sensitive comparison, so "grant" falls through
		/// to a plain OkPacket. DispatchCommand sends GenericStatement to CreateOkResult, not here.
		/// </summary>
		public Object ExecuteStatement(String sql, GenericStatement statement) {
			String type = statement.GetStatementType();
			if ("CREATE USER".Equals(type)) {
				return ExecuteCreateUser(sql, statement);
			} else if ("DROP USER".Equals(type)) {
				return ExecuteDropUser(sql, statement);
			} else if ("GRANT".Equals(type)) {
				return ExecuteGrant(sql, statement);
			} else {
				return new OkPacket();
			}
		}
		/// <summary>
		/// Skips null entries, trims the rest and drops names that are empty after trimming. For
		/// example, [" db1 ", null, "  "] yields one row with Database = "db1", and a null array
		/// yields no rows.
		/// </summary>
		protected internal virtual ResultRows GetDatabaseNames() {
			ResultRows rows = new ResultRows();
			String[] names = Session.GetDatabases();
			String name;
			for (int i = 0; names != null && i < names.Length; i++) {
				name = names[i];
				if (name != null) {
					name = name.Trim();
					if (name.Length > 0) {
						ResultRow row = new MutableRow();
						try {
							row.SetValue("Database", name);
							rows.Add(row);
						} catch (RowSetException ex) {
							throw (new StatementException(1, ErrorDetails.GetMessage(ex)));
						}
					}
				}
			}
			return rows;
		}
		/// <summary>
		/// The filter is passed to ListTables and then checked again on each row through
		/// RowFilterUtil.Matches against TableName, so a row appears only if both agree.
		/// </summary>
		protected internal virtual ResultRows GetTableSummaries(ObjectFilter filter) {
			ResultRows tables = ListTables(filter, null);
			ResultRows rows = new ResultRows();
			for (int i = 0; i < tables.Count(); i++) {
				ResultRow table = (ResultRow)tables.Get(i);
				ResultRow row = new MutableRow();
				try {
					row.SetValue("NAME", table.GetString("TableName"));
					// Every row reports the same fixed engine and an empty comment, whatever the
					// hook returned.
					row.SetValue("ENGINE", "InnoDB");
					row.SetValue("COMMENT", "");
					if (RowFilterUtil.Matches(filter, table, "TableName")) {
						rows.Add(row);
					}
				} catch (RowSetException ex) {
					throw (new StatementException(2, ErrorDetails.GetMessage(ex)));
				}
			}
			return rows;
		}
		/// <summary>
		/// The filter is applied to the variable names before any value is read. Names whose value
		/// is null are then left out, so the row count can be smaller than the match count.
		/// </summary>
		protected internal virtual ResultRows GetVariables(String scope, ObjectFilter filter) {
			SessionVariableStore store = GetVariableStore(scope);
			String[] names = store.GetNames();
			ResultRows matches = new ResultRows();
			RowFilterUtil.FilterNames(names, filter, matches);
			ResultRows rows = new ResultRows();
			String name;
			for (int i = 0; i < matches.Count(); i++) {
				name = (String)matches.Get(i);
				String value = store.GetValue(name);
				if (value != null) {
					ResultRow row = new MutableRow();
					try {
						row.SetValue("VARIABLE_NAME", name);
						row.SetValue("VALUE", value);
						rows.Add(row);
					} catch (RowSetException ex) {
						throw (new StatementException(1, ErrorDetails.GetMessage(ex)));
					}
				}
			}
			return rows;
		}
		/// <summary>
		/// Builds the DDL text from the rows that GetTableColumns returns, in their order. For
		/// example, id INT with KEY "PRI" and NULL "false", then name VARCHAR with NULL "true",
		/// gives "CREATE TABLE `t` (\n  `id` INT NOT NULL,\n  `name` VARCHAR, \n  PRIMARY
		/// KEY(`id`)\n)  DEFAULT CHARSET=utf8".
		/// </summary>
		protected internal virtual ResultRow BuildCreateTable(String table) {
			MutableRow result = new MutableRow();
			ResultRows columns = GetTableColumns(table, null);
			TextBuilder text = new TextBuilder();
			text.Append("CREATE TABLE `");
			text.Append(table);
			text.Append("` (");
			TextBuilder keys = new TextBuilder();
			String newLine = "\n";
			String indent = "  ";
			for (int i = 0; i < columns.Count(); i++) {
				ResultRow column = (ResultRow)columns.Get(i);
				try {
					String field = column.GetString("FIELD");
					String type = column.GetString("TYPE");
					int size = ValueParser.ParseInt(column.GetString("COLUMNSIZE"), 0);
					String key = column.GetString("KEY");
					// A substring test, so any KEY value containing "PRI" marks the column as part
					// of the primary key.
					bool isPrimary = key.IndexOf("PRI") > -1;
					if (isPrimary && size > 255) {
						size = 255;
					}
					// An unparseable or missing NULL flag falls back to false, so that column is
					// written as NOT NULL.
					String nullable = ValueParser.ParseBool(column.GetString("NULL"), false) ? "" : "NOT NULL";
					String extra = "";
					// The comma goes before every column except the first, which avoids a trailing
					// comma before the key clause.
					if (i > 0) {
						text.Append(",");
					}
					text.Append(newLine).Append(indent).Append("`").Append(field).Append("`");
					text.Append(" ").Append(type);
					if (nullable != "") {
					  text.Append(" ").Append(nullable);
					}
					if (extra != "") {
					  text.Append(" ").Append(extra);
					}
					// Primary-key columns are collected in column order into one composite PRIMARY
					// KEY clause instead of being marked per column.
					if (isPrimary) {
						if (keys.Length() > 0) {
							keys.Append(", ");
						}
						keys.Append("`").Append(field).Append("`");
					}
				} catch (RowSetException ex) {
					throw (new StatementException(1, ErrorDetails.GetMessage(ex)));
				}
			}
			// With no primary-key column the key clause is left out and the closing parenthesis
			// follows the last column directly.
			if (keys.Length() > 0) {
				text.Append(", ").Append(newLine).Append(indent).Append("PRIMARY KEY(").Append(keys.ToString()).Append(")");
			}
			text.Append(newLine).Append(")  DEFAULT CHARSET=utf8");
			try {
				result.SetValue("CREATE_TABLE", text.ToString());
			} catch (RowSetException ex) {
				throw (new StatementException(1, ErrorDetails.GetMessage(ex)));
			}
			return result;
		}
		/// <summary>
		/// The default rejects the statement with code 2. Subclasses override this and the two
		/// methods below to support GRANT, CREATE USER and DROP USER through ExecuteStatement.
		/// </summary>
		protected internal virtual Object ExecuteGrant(String sql, GenericStatement statement) {
			throw (new StatementException(2, MessageFormatter.Format("The SQL statement '{0}' is not supported.", sql)));
		}
		protected internal virtual Object ExecuteCreateUser(String sql, GenericStatement statement) {
			throw (new StatementException(2, MessageFormatter.Format("The SQL statement '{0}' is not supported.", sql)));
		}
		protected internal virtual Object ExecuteDropUser(String sql, GenericStatement statement) {
			throw (new StatementException(2, MessageFormatter.Format("The SQL statement '{0}' is not supported.", sql)));
		}
		/// <summary>
		/// A standalone call to a built-in function is answered locally by EvaluateFunction and
		/// never reaches the ExecuteFunction hook. Everything else, including a null call, goes to
		/// the hook.
		/// </summary>
		private QueryResult RunFunction(String sql, FunctionCall call, ParameterSet<ParameterValue> parameters, int options) {
			if (call != null && call.IsStandalone() && FunctionCatalog.IsBuiltIn(call.FunctionName)) {
				return EvaluateFunction(call.FunctionName);
			}
			Object[] result = ExecuteFunction(sql, call, parameters, options);
			try {
				String catalog = (String)result[0];
				ColumnDefinition[] columns = (ColumnDefinition[])result[1];
				// The third slot chooses the result form: a CursorHandle gives a cursor-backed
				// QueryResult, and anything else is cast to ResultRows.
				if (result[2] is CursorHandle) {
					CursorHandle cursor = (CursorHandle)result[2];
					return new QueryResult(catalog, columns, cursor);
				} else {
					ResultRows rows = (ResultRows)result[2];
					return new QueryResult(catalog, columns, rows);
				}
			} catch (Exception ex) {
				throw (new StatementException(2, ErrorDetails.GetMessage(ex)));
			}
		}
		/// <summary>
		/// A null SQL text throws code 4, which RunRequest turns into the syntax-error reply.
		/// RunDml and RunDrop below follow the same pattern.
		/// </summary>
		private Object RunSelect(String sql, SelectCommand command, ParameterSet<ParameterValue> parameters) {
			if (sql == null) {
				throw (new StatementException(4, MessageFormatter.Format("The SQL text cannot be null.")));
			}
			int affected = ExecuteSelect(sql, command, parameters);
			// Only the affected-row count comes from the hook; the other OkPacket fields are zero
			// or empty.
			return new OkPacket(affected, 0, 0, "");
		}
		private Object RunDml(String sql, DmlCommand command, ParameterSet<ParameterValue> parameters) {
			if (sql == null) {
				throw (new StatementException(4, MessageFormatter.Format("The SQL text cannot be null.")));
			}
			int affected = ExecuteDml(sql, command, parameters);
			return new OkPacket(affected, 0, 0, "");
		}
		private Object RunDrop(String sql, DropCommand command, ParameterSet<ParameterValue> parameters) {
			if (sql == null) {
				throw (new StatementException(4, MessageFormatter.Format("The SQL text cannot be null.")));
			}
			int affected = ExecuteDrop(sql, command, parameters);
			return new OkPacket(affected, 0, 0, "");
		}
		/// <summary>
		/// Dispatches on the numeric kind. Kinds 2, 3, 4, 8, 10, 15, 17, 25 and 32 to 36 have
		/// handlers, and kind 31 has one only for the SESSION modifier. Every other kind, including
		/// values past 36, throws code 4 naming the SQL text.
		/// </summary>
		private QueryResult RunInfoSchema(InfoSchemaCommand command, String sql) {
			switch (command.GetKind()) {
			case 0:
			case 1:
				throw (new StatementException(4, MessageFormatter.Format("The SQL statement '{0}' is not supported.", sql)));
			case 2:
				return ShowCharsets(command.Filter);
			case 3:
				return ShowCollations(command.Filter);
			case 4:
				return ShowColumns(command.GetModifier(), command.TableName, command.Filter);
			case 5:
			case 6:
			case 7:
				throw (new StatementException(4, MessageFormatter.Format("The SQL statement '{0}' is not supported.", sql)));
			case 8:
				return ShowCreateTable(command.TableName);
			case 9:
				throw (new StatementException(4, MessageFormatter.Format("The SQL statement '{0}' is not supported.", sql)));
			case 10:
				return ShowDatabases();
			case 11:
			case 12:
			case 13:
			case 14:
				throw (new StatementException(4, MessageFormatter.Format("The SQL statement '{0}' is not supported.", sql)));
			case 15:
				return ShowViews(command.Filter);
			case 16:
				throw (new StatementException(4, MessageFormatter.Format("The SQL statement '{0}' is not supported.", sql)));
			case 17:
				return ShowIndexes(command.TableName, command.Filter);
			case 18:
			case 19:
			case 20:
			case 21:
			case 22:
			case 23:
			case 24:
				throw (new StatementException(4, MessageFormatter.Format("The SQL statement '{0}' is not supported.", sql)));
			case 25:
				return ShowProcedures(command.Filter);
			case 26:
			case 27:
			case 28:
			case 29:
			case 30:
				throw (new StatementException(4, MessageFormatter.Format("The SQL statement '{0}' is not supported.", sql)));
			case 31:
				// The modifier comparison ignores case, so "session" and "SESSION" both reach
				// ShowSessionStatus.
				if (ValueParser.EqualsIgnoreCase("SESSION", command.GetModifier())) {
					return ShowSessionStatus(command.Filter);
				}
				throw (new StatementException(4, MessageFormatter.Format("The SQL statement '{0}' is not supported.", sql)));
			case 32:
				return ShowTableStatus(command.GetDatabase(), command.GetModifier(), command.Filter);
			case 33:
				return ShowTables(command.GetDatabase(), command.GetModifier(), command.Filter);
			case 34:
				return DescribeColumns(command.TableName, command.Filter);
			case 35:
				return ShowVariables(command.GetModifier(), command.Filter);
			case 36:
				return ShowEmpty();
			}
			throw (new StatementException(4, MessageFormatter.Format("The SQL statement '{0}' is not supported.", sql)));
		}
		private Object RunShow(ShowStatement statement, int options) {
			// The SQL text is taken from the statement itself, not from the sql argument that
			// DispatchCommand received.
			Object[] result = ExecuteShow(statement.GetSql(), statement, options);
			String catalog;
			try {
				catalog = (String)result[0];
				ColumnDefinition[] columns = (ColumnDefinition[])result[1];
				// A hook that returns no columns signals a statement with no result set, which is
				// answered with a bare OkPacket.
				if (columns.Length == 0) {
					return new OkPacket();
				}
				ResultRows rows = (ResultRows)result[2];
				return new QueryResult(catalog, columns, rows);
			} catch (Exception ex) {
				throw (new StatementException(2, ErrorDetails.GetMessage(ex)));
			}
		}
		/// <summary>
		/// Handles an unknown command as a column listing without the FULL modifier. Any exception,
		/// including a StatementException from the hook, is rewrapped with code 2.
		/// </summary>
		private Object RunUnknown(UnknownCommand command, int options) {
			try {
				return ShowColumns(null, command.TableName, command.Filter);
			} catch (Exception ex) {
				throw (new StatementException(2, ErrorDetails.GetMessage(ex)));
			}
		}
		/// <summary>
		/// Applies the assignments in order. If a later one throws, the earlier ones stay applied.
		/// </summary>
		private Object AssignVariables(VariableAssignmentCommand command) {
			for (int i = 0; i < command.Count(); i++) {
				String scope = command.GetScope(i);
				String name = command.GetName(i);
				String value = command.GetValue(i);
				SessionVariableStore store = GetVariableStore(scope);
				// Variables in the "@" scope are stored as given without an existence check, so
				// they can create new names. GetVariableStore returns the session store for this
				// scope.
				if (scope == "@") {
					store.SetValue(name, value);
				} else {
					if (TextUtil.EqualsIgnoreCase(name, "NAMES")) {
						// Splits the value on dots. For example, "utf8.utf8_bin" gives charset
						// "utf8", a single part uses the whole value, and three or more parts
						// leave the charset as "".
						String[] parts = TextUtil.Split(value, ".");
						String charset = "";
						String collation = "";
						if (parts.Length == 1) {
							charset = parts[0];
						} else if (parts.Length == 2) {
							charset = parts[0];
							collation = parts[1];
						}
						store.SetValue(SessionVariableStore.CharacterSetClient, charset);
						store.SetValue(SessionVariableStore.CharacterSetResults, charset);
						store.SetValue(SessionVariableStore.CharacterSetConnection, charset);
					} else if (TextUtil.EqualsIgnoreCase(name, "CHARACTER SET")) {
						String charset = value;
						store.SetValue(SessionVariableStore.CharacterSetClient, charset);
						store.SetValue(SessionVariableStore.CharacterSetResults, charset);
						store.SetValue(SessionVariableStore.CharacterSetConnection, "utf8");
					} else if (TextUtil.EqualsIgnoreCase(name, "TRANSACTION")) {
					} else if (store.Contains(name)) {
						// Other names must already exist in the chosen store. An unknown name
						// throws code 2 and stops the loop.
						store.SetValue(name, value);
					} else {
						throw (new StatementException(2, MessageFormatter.Format("The variable '{0}' cannot be found.", name)));
					}
				}
			}
			return new OkPacket();
		}
		/// <summary>
		/// The column set depends on the variable name. A null value gives a result with columns
		/// and no row, rather than an error.
		/// </summary>
		private QueryResult GetVariableResult(String scope, String name) {
			ColumnDefinition[] columns = ColumnSchemas.ForVariable(name);
			SessionVariableStore store = GetVariableStore(scope);
			String value = store.GetValue(name);
			if (value != null) {
				ResultRow row = new MutableRow();
				try {
					row.SetValue(name, value);
				} catch (RowSetException ex) {
					throw (new StatementException(1, ErrorDetails.GetMessage(ex)));
				}
				return new QueryResult("", columns, row);
			} else {
				return new QueryResult("", columns);
			}
		}
		/// <summary>
		/// The special function gets its own fixed column set, and any other name gets columns
		/// built from the name. A null value from the catalog gives a result with no row.
		/// </summary>
		private QueryResult EvaluateFunction(String name) {
			if (name == null) {
				throw (new StatementException(3, MessageFormatter.Format("The function name cannot be null.")));
			}
			ColumnDefinition[] columns;
			if (ValueParser.EqualsIgnoreCase(FunctionCatalog.SpecialFunction, name)) {
				columns = ColumnSchemas.SpecialFunctionColumns;
			} else {
				columns = ColumnSchemas.ForFunction(name);
			}
			String value = FunctionCatalog.Evaluate(name, Session);
			if (value != null) {
				ResultRow row = new MutableRow();
				try {
					row.SetValue(name, value);
				} catch (RowSetException ex) {
					throw (new StatementException(1, ErrorDetails.GetMessage(ex)));
				}
				return new QueryResult("", columns, row);
			} else {
				return new QueryResult("", columns);
			}
		}
		private QueryResult ShowCharsets(ObjectFilter filter) {
			ColumnDefinition[] columns = ColumnSchemas.Charsets;
			// Collects the catalog's charset names so that the shared name filter can be used,
			// then looks up each surviving name to build its row. Names with no entry are skipped.
			String[] names = new String[CharsetEntry.All.Length];
			for (int i = 0; i < CharsetEntry.All.Length; i++) {
				CharsetEntry entry = CharsetEntry.All[i];
				names[i] = entry.GetCharset();
			}
			ResultRows matches = new ResultRows();
			RowFilterUtil.FilterNames(names, filter, matches);
			ResultRows rows = new ResultRows();
			for (int i = 0; i < matches.Count(); i++) {
				String name = (String)matches.Get(i);
				CharsetEntry entry = CharsetEntry.FindByCharset(name);
				if (entry != null) {
					ResultRow row = new MutableRow();
					try {
						row.SetValue("CHARSET", entry.GetCharset());
						row.SetValue("DESCRIPTION", entry.GetDescription());
						row.SetValue("DEFAULT_COLLATION", entry.GetCollation() ?? "");
						// Numeric fields are turned into text by concatenation, because rows store
						// string values here.
						row.SetValue("MAXLEN", entry.GetMaxLength() + "");
						rows.Add(row);
					} catch (RowSetException ex) {
						throw (new StatementException(1, ErrorDetails.GetMessage(ex)));
					}
				}
			}
			return new QueryResult("INFORMATION_SCHEMA", columns, rows);
		}
		private QueryResult ShowCollations(ObjectFilter filter) {
			ColumnDefinition[] columns = ColumnSchemas.Collations;
			// The same filter-then-lookup pattern as ShowCharsets, keyed on the collation name
			// instead.
			String[] names = new String[CharsetEntry.All.Length];
			for (int i = 0; i < CharsetEntry.All.Length; i++) {
				CharsetEntry entry = CharsetEntry.All[i];
				names[i] = entry.GetCollation();
			}
			ResultRows matches = new ResultRows();
			RowFilterUtil.FilterNames(names, filter, matches);
			ResultRows rows = new ResultRows();
			for (int i = 0; i < matches.Count(); i++) {
				String name = (String)matches.Get(i);
				CharsetEntry entry = CharsetEntry.FindByCollation(name);
				if (entry != null) {
					ResultRow row = new MutableRow();
					try {
						row.SetValue("COLLATION", entry.GetCollation());
						row.SetValue("CHARSET", entry.GetCharset());
						row.SetValue("ID", entry.GetId() + "");
						row.SetValue("DEFAULT", entry.IsDefault() ? "Yes" : "No");
						row.SetValue("COMPILED", entry.IsCompiled() ? "Yes" : "No");
						row.SetValue("SORTLEN", entry.GetSortLength() + "");
						rows.Add(row);
					} catch (RowSetException ex) {
						throw (new StatementException(1, ErrorDetails.GetMessage(ex)));
					}
				}
			}
			return new QueryResult("INFORMATION_SCHEMA", columns, rows);
		}
		private QueryResult ShowColumns(String modifier, String table, ObjectFilter filter) {
			// The FULL modifier, matched without regard to case, selects the wider column set, and
			// a null modifier selects the short one. The rows come from the same GetTableColumns
			// hook in both cases.
			ColumnDefinition[] columns = ColumnSchemas.Columns(modifier != null && TextUtil.EqualsIgnoreCase(modifier, "FULL"));
			ResultRows rows = GetTableColumns(table, filter);
			return new QueryResult(Session.GetCurrentDatabase(), columns, rows);
		}
		private QueryResult ShowIndexes(String table, ObjectFilter filter) {
			ColumnDefinition[] columns = ColumnSchemas.IndexColumns;
			ResultRows rows = GetIndexes(table, filter);
			return new QueryResult(Session.GetCurrentDatabase(), columns, rows);
		}
		private QueryResult DescribeColumns(String table, ObjectFilter filter) {
			ColumnDefinition[] columns = ColumnSchemas.IndexColumns;
			ResultRows rows = GetColumns(table, filter);
			return new QueryResult(Session.GetCurrentDatabase(), columns, rows);
		}
		private QueryResult ShowProcedures(ObjectFilter filter) {
			ColumnDefinition[] columns = ColumnSchemas.Procedures;
			ResultRows rows = GetProcedures(filter);
			return new QueryResult(Session.GetCurrentDatabase(), columns, rows);
		}
		private QueryResult ShowViews(ObjectFilter filter) {
			ColumnDefinition[] columns = ColumnSchemas.Views;
			ResultRows rows = GetViews(filter);
			return new QueryResult(Session.GetCurrentDatabase(), columns, rows);
		}
		private QueryResult ShowDatabases() {
			// A single column named "Database" that matches the key GetDatabaseNames writes into
			// each row.
			ColumnDefinition[] columns = ColumnSchemas.SingleColumn("Database", "Database", "Database");
			ResultRows rows = GetDatabaseNames();
			return new QueryResult("INFORMATION_SCHEMA", columns, rows);
		}
		private QueryResult ShowCreateTable(String table) {
			ColumnDefinition[] columns = ColumnSchemas.CreateTable;
			ResultRow row = BuildCreateTable(table);
			return new QueryResult(Session.GetCurrentDatabase(), columns, row);
		}
		private QueryResult ShowTables(String database, String modifier, ObjectFilter filter) {
			// The header comes from the session's current database. For example, "shop" gives the
			// header "Tables_in_shop".
			String header = "Tables_in_" + Session.GetCurrentDatabase();
			ColumnDefinition[] columns = ColumnSchemas.Tables(modifier != null && TextUtil.EqualsIgnoreCase(modifier, "FULL"), "TableName", header, header);
			ResultRows rows = ListTables(filter, null);
			// Rows from GetTableFilter are appended after the listed tables when it returns any. A
			// null result is tolerated.
			ResultRows extra = GetTableFilter(filter);
			if (extra != null && extra.Count() > 0) {
				rows.AddAll(extra);
			}
			return new QueryResult("INFORMATION_SCHEMA", columns, rows);
		}
		private QueryResult ShowTableStatus(String database, String modifier, ObjectFilter filter) {
			ColumnDefinition[] columns = ColumnSchemas.TableStatus;
			ResultRows rows = GetTableSummaries(filter);
			return new QueryResult("INFORMATION_SCHEMA", columns, rows);
		}
		private QueryResult ShowVariables(String scope, ObjectFilter filter) {
			ColumnDefinition[] columns = ColumnSchemas.Variables;
			ResultRows rows = GetVariables(scope, filter);
			return new QueryResult("INFORMATION_SCHEMA", columns, rows);
		}
		private QueryResult ShowEmpty() {
			ColumnDefinition[] columns = ColumnSchemas.Empty;
			return new QueryResult("", columns, new ResultRows());
		}
		/// <summary>
		/// Always answers with the status column set and no rows.
		/// </summary>
		private QueryResult ShowSessionStatus(ObjectFilter filter) {
			ColumnDefinition[] columns = ColumnSchemas.SessionStatus;
			ResultRows rows = new ResultRows();
			return new QueryResult("INFORMATION_SCHEMA", columns, rows);
		}
		/// <summary>
		/// The first matching type test wins. A null command or an unmatched type gets a plain
		/// OkPacket.
		/// </summary>
		internal Object DispatchCommand(CommandBase command, String sql, ParameterSet<ParameterValue> parameters, int options) {
			if (command is FunctionCall) {
				return RunFunction(sql, (FunctionCall)command, parameters, options);
			} else if (command is SelectCommand) {
				return RunSelect(sql, (SelectCommand)command, parameters);
			} else if (command is DmlCommand) {
				return RunDml(sql, (DmlCommand)command, parameters);
			} else if (command is DropCommand) {
				return RunDrop(sql, (DropCommand)command, parameters);
			} else if (command is InfoSchemaCommand) {
				return RunInfoSchema((InfoSchemaCommand)command, sql);
			} else if (command is VariableAssignmentCommand) {
				return AssignVariables((VariableAssignmentCommand)command);
			} else if (command is CallCommand) {
				CallCommand call = (CallCommand)command;
				return GetVariableResult(call.GetScope(), call.GetName());
			} else if (command is GenericStatement) {
				return CreateOkResult((GenericStatement)command);
			} else if (command is ShowStatement) {
				return RunShow((ShowStatement)command, options);
			} else if (command is UnknownCommand) {
				return RunUnknown((UnknownCommand)command, options);
			}
			return new OkPacket();
		}
		/// <summary>
		/// Subclasses can override this to give generic statements a different reply than the
		/// default OkPacket.
		/// </summary>
		protected internal virtual Object CreateOkResult(GenericStatement statement) {
			return new OkPacket();
		}
		/// <summary>
		/// Only a scope equal to "GLOBAL", ignoring case, selects the global store. Any other
		/// scope, including null, "SESSION" and "@", uses the session store.
		/// </summary>
		private SessionVariableStore GetVariableStore(String scope) {
			SessionVariableStore store = Session.GetSessionVariables();
			if (scope != null && TextUtil.EqualsIgnoreCase(scope, "GLOBAL")) {
				store = Session.GetGlobalVariables();
			}
			return store;
		}
	}
}
