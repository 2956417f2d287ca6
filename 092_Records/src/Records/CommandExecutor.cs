/*
 * Runs one parsed statement against an open source connection and turns the outcome into a
 * QueryResult. Execute sends CREATE TABLE and DROP TABLE to the sys_tables.rsd script,
 * stored-procedure commands to ExecuteProcedure plus a ProcedureResult, and everything else to
 * ExecuteQuery. ExecuteProcedure is the shared engine: it resolves a script name, fills a
 * ColumnMap from the statement (CollectValues → AddConditionValues/AddColumnValue → PutValue) or
 * from bound parameters (LoadParameters), and runs either the script or a registered handler. Call
 * SetCommandType, then SetCommand and SetConnection, before Execute; tableName, mappedIndex and
 * commandType are shared state read across these methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Records
{
	/// <summary>
	/// Represents a DynamoDB statement.
	/// </summary>
	internal class CommandExecutor
	{
		/// <summary>
		/// The parsed statement that every Execute path reads; SetCommandType clears it.
		/// </summary>
		private QueryStatement statement;
		/// <summary>
		/// Stays null until SetConnection; CheckConnection rejects both null and a closed
		/// connection before any use.
		/// </summary>
		private SourceConnection connection = null;
		/// <summary>
		/// Counter behind the generated "mappedname" keys when UseMappedInput is on;
		/// ExecuteProcedure resets it to 1 and PutValue post-increments it, so keys run
		/// mappedname1, mappedname2, … within one execution.
		/// </summary>
		private int mappedIndex = 0;
		/// <summary>
		/// Defaults to 1. Value 1 without a procedure call makes ExecuteProcedure treat the source
		/// as a table; value 4 makes the procedure name the source and may switch the script to
		/// sys_call.rsd.
		/// </summary>
		private int commandType = 1;
		/// <summary>
		/// Recomputed by GetTableName at the start of every Execute; ExecuteProcedure and
		/// ExecuteQuery read it, and it is "" when the statement names no table.
		/// </summary>
		private string tableName = null;


		/// <summary>
		/// Initializes a new instance of the CommandExecutor class.
		/// </summary>
		public CommandExecutor()
		{
		}


		public void SetCommand(QueryStatement command)
		{
			statement = command;
		}


		public int GetCommandType()
		{
			int type = commandType;
			return type;
		}


		/// <summary>
		/// Setting the type also drops the current statement, so SetCommand must come after this
		/// call; Execute dereferences statement on every path.
		/// </summary>
		public void SetCommandType(int type)
		{
			this.commandType = type;
			statement = null;
		}


		public void SetConnection(SourceConnection conn)
		{
			connection = conn;
		}


		/// <summary>
		/// Executes the current statement with the given options.
		/// </summary>
		/// <param name="opt"> Options for executing the statement. </param>
		/// <param name="parameters"> List of parameters required by the query. </param>
		/// <param name="outNumRows"> The number of rows that has been added, updated, or deleted. </param>
		public QueryResult Execute(int opt, ItemCollection<NamedValue> parameters, int[] outNumRows)
		{
			// Validates the connection first, so a missing or closed connection fails before the
			// access time or the statement is touched.
			CheckConnection();
			// The access time is stamped even when the read-only check below then throws.
			connection.LastAccessTime = ArrayHelper.GetTimestamp();
			ItemCollection<ColumnMetadata> rows;
			string procedureName;
			QueryResult result;

			// A read-only datasource accepts only statements that have a SELECT part, unless the
			// connection is schema-only; for example readonly=true with an INSERT throws here.
			if (connection.GetBool("readonly", false) && !connection.IsSchemaOnly() && statement.GetSelect() == null)
			{
				throw ErrorFactory.Create("ExecuteException", "The read-only datasource supports only SELECT queries.", new object[0]);
			}

			// Must be computed before any branch, because ExecuteProcedure and ExecuteQuery read
			// the field rather than recomputing it.
			tableName = GetTableName();
			// The caller passes a one-element array as an out value; it is reset here so DDL paths
			// report 0.
			outNumRows[0] = 0;
			bool isSchemaOnly = false;

			// Bit 8 of opt selects schema-only handling; opt=10 sets it, opt=2 does not.
			if ((opt & 8) != 0)
			{
				isSchemaOnly = true;
			}

			// DDL-related queries, CREATE TABLE
			if (statement.GetCreateTable() != null)
			{
				// CREATE TABLE returns a NonQueryResult without a count, leaving outNumRows[0] at
				// 0.
				CreateTable();
				result = new NonQueryResult();
			}

			// DDL-related queries, DROP TABLE
			else if (statement.GetDropTable() != null)
			{
				// DROP TABLE is handled like CREATE TABLE and also reports no count.
				DropTable();
				result = new NonQueryResult();
			}

			// Non-DML queries
			else
			{
				// support stored procedures
				if (statement.IsCommand() && DynamoDbRegistry.Properties.GetBool("SPResultsIncludeSchema", false) == false)
				{
					// The procedure branch is taken only when the statement is a command and
					// SPResultsIncludeSchema is off; with that setting on, commands go through
					// ExecuteQuery instead.
					rows = ExecuteProcedure(isSchemaOnly, opt, parameters);
					outNumRows[0] = -1;
					procedureName = GetProcedureName();
					// The result's columns come from the procedure's output parameters (see
					// GetProcedureColumns), not from the returned rows; outNumRows was set to -1
					// rather than to a row count.
					result = new ProcedureResult(procedureName, GetProcedureColumns(procedureName), rows, connection);
				}
				else
				{
					// ExecuteQuery writes outNumRows itself on each of its paths.
					result = ExecuteQuery(isSchemaOnly, opt, parameters, outNumRows);
				}
			}

			return result;
		}

		/// <summary>
		/// Needs sys_tables.rsd on disk or in the script store, otherwise it throws. It passes the
		/// table name and full statement text to the script with action 1.
		/// </summary>
		private void CreateTable()
		{
			string scriptName = "sys_tables.rsd";
			string scriptPath = EncodingHelper.CombinePath(connection.GetScriptDirectory(), scriptName);

			if (!new PathChecker(scriptPath).Exists() && !connection.GetScriptStore().HasScript(scriptName))
			{
				throw ErrorFactory.Create("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.", new object[0]);
			}

			CreateTableTarget target = statement.GetCreateTable();
			ColumnMap values = new ColumnMap();
			values.Set("table", target.TableName);
			values.Set("query", statement.GetText());

			// When SupportDDL is on, neither the method list nor the table's existence is checked
			// and the script runs directly.
			if (DynamoDbRegistry.Properties.GetBool("SupportDDL") == false)
			{
				ColumnMetadata info = connection.GetScriptInfo(scriptName, true).Get(0);
				string methods = info.GetAttr("info:methods");

				// The check is a lowercase substring test; e.g. info:methods "GET,POST" passes,
				// while a missing attribute or "GET" throws.
				if (methods == null || methods.ToLower().Contains("post") == false)
				{
					throw ErrorFactory.Create("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.", new object[0]);
				}

				// Only an existing table with the same name blocks creation; the lookup uses
				// TableScope.ByName.
				ItemCollection<ColumnMetadata> tables = connection.GetTables(TableScope.ByName, target.TableName);

				if (tables.Size() > 0)
				{
					if (!target.IfNotExists)
					{
						throw ErrorFactory.Create("ExecuteException", "The table [{0}] already exists.", new object[] { target.TableName });
					}

					// An existing table with IF NOT EXISTS is a silent no-op: nothing is executed.
					return;
				}
			}

			IQueryHandler handler = null;

			// A handler registered in ResultTypes under the script name replaces running the
			// script, and receives the same values and action.
			if (DynamoDbRegistry.ResultTypes != null && DynamoDbRegistry.ResultTypes.ContainsKey(scriptName))
			{
				handler = (IQueryHandler)(CacheHelper.Resolve(DynamoDbRegistry.ResultTypes.Get(scriptName)));
			}

			if (handler == null)
			{
				connection.ExecuteScript(scriptName, values, 1, ExecuteFlags.Standard);
			}
			else
			{
				connection.ExecuteHandler(handler, values, 1, ExecuteFlags.Standard);
			}
		}


		/// <summary>
		/// Mirrors CreateTable: requires sys_tables.rsd, needs "delete" in info:methods when
		/// SupportDDL is off, and runs with action 3.
		/// </summary>
		private void DropTable()
		{
			string scriptName = "sys_tables.rsd";
			string scriptPath = EncodingHelper.CombinePath(connection.GetScriptDirectory(), scriptName);

			if (!new PathChecker(scriptPath).Exists() && !connection.GetScriptStore().HasScript(scriptName))
			{
				throw ErrorFactory.Create("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.", new object[0]);
			}

			DropTableTarget target = statement.GetDropTable();
			ColumnMap values = new ColumnMap();
			values.Set("table", target.TableName);
			values.Set("query", statement.GetText());

			if (DynamoDbRegistry.Properties.GetBool("SupportDDL") == false)
			{
				ColumnMetadata info = connection.GetScriptInfo(scriptName, true).Get(0);
				string methods = info.GetAttr("info:methods");

				if (methods == null || methods.ToLower().Contains("delete") == false)
				{
					throw ErrorFactory.Create("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.", new object[0]);
				}

				// Unlike CreateTable, the failure case here is a missing table, which throws
				// unless IF EXISTS was given.
				ItemCollection<ColumnMetadata> tables = connection.GetTables(TableScope.ByName, target.TableName);

				if (tables.Size() <= 0)
				{
					if (!target.IfExists)
					{
						throw ErrorFactory.Create("ExecuteException", "The table [{0}] does not exist.", new object[] { target.TableName });
					}

					// A missing table with IF EXISTS returns without executing anything.
					return;
				}
			}

			IQueryHandler handler = null;

			if (DynamoDbRegistry.ResultTypes != null && DynamoDbRegistry.ResultTypes.ContainsKey(scriptName))
			{
				handler = (IQueryHandler)(CacheHelper.Resolve(DynamoDbRegistry.ResultTypes.Get(scriptName)));
			}

			if (handler == null)
			{
				// Action 3 is what distinguishes a drop from a create for the same script.
				connection.ExecuteScript(scriptName, values, 3, ExecuteFlags.Standard);
			}
			else
			{
				connection.ExecuteHandler(handler, values, 3, ExecuteFlags.Standard);
			}
		}


		/// <summary>
		/// Executes the statement through its script or handler and returns the rows.
		/// </summary>
		/// <param name="isSchemaOnly"> Schema-only query or not. </param>
		/// <param name="opt"> Options for executing the statement. </param>
		/// <param name="parameters"> List of parameters required by the query. </param>
		private ItemCollection<ColumnMetadata> ExecuteProcedure(bool isSchemaOnly, int opt, ItemCollection<NamedValue> parameters)
		{
			// Local alias of the connection field; both names are used below and refer to the same
			// object.
			SourceConnection conn = connection;
			// Restart mapped-name numbering so the keys PutValue generates for this execution
			// begin at mappedname1.
			mappedIndex = 1;
			conn.MarkBusy();
			ExecuteFlags flags = ExecuteFlags.Standard;
			// With command type 4 the script is looked up by procedure name, otherwise by table
			// name; surrounding quotes are removed first.
			string source = commandType == 4 ? GetProcedureName() : tableName;

			if (MetadataHelper.IsQuoted(source))
			{
				source = MetadataHelper.Unquote(source);
			}

			string script = source;
			// isTable asks ResolveScript to resolve a table only for command type 1 with no
			// procedure call; isTableResult is a one-element out array read below to decide
			// whether a "Table" value is passed.
			bool isTable = commandType == 1 && statement.GetProcedureCall() == null;
			bool[] isTableResult = new bool[1];
			script = conn.ResolveScript(source, isTable, isTableResult);

			ItemCollection<ColumnMetadata> rows = null;
			ColumnMap values = new ColumnMap();
			// Action stays 0 for plain queries. The branches below map Update→2, Delete and
			// Truncate→1, Insert→3, Upsert→4, BulkDelete→1 and BulkInsert→3.
			int action = 0;

			// query with command
			if (commandType != 4 && !statement.IsCommand())
			{
				// Without a command kind the statement cannot be mapped to an action, so it is
				// rejected here.
				if (statement.GetCommandKind() == QueryStatement.CommandKind.None)
				{
					throw ErrorFactory.Create("ConnectionException", "Invalid statement for the command type specified.", new object[0]);
				}

				// The "Table" value is passed only when the source resolved as a table.
				if (isTableResult[0])
				{
					values.Set("Table", source);
				}

				// Bulk kinds below clear this flag, so their column and WHERE values are not
				// collected from the statement.
				bool loadValues = true;

				if (statement.GetCommandKind() == QueryStatement.CommandKind.Update)	// update
				{
					action = 2;
				}
				else if (statement.GetCommandKind() == QueryStatement.CommandKind.Delete || statement.GetCommandKind() == QueryStatement.CommandKind.Truncate) // delete
				{
					action = 1;
				}
				else if (statement.GetCommandKind() == QueryStatement.CommandKind.Insert) // insert
				{
					action = 3;
				}
				else if (statement.GetCommandKind() == QueryStatement.CommandKind.Upsert) // upsert/merge
				{
					action = 4;
				}
				else if (statement.GetCommandKind() == QueryStatement.CommandKind.BulkDelete)
				{
					action = 1;
					loadValues = false;
				}
				else if (statement.GetCommandKind() == QueryStatement.CommandKind.BulkInsert)
				{
					action = 3;
					loadValues = false;
				}

				// CollectValues adds SET/insert columns and WHERE comparisons from the statement's
				// table context into values.
				if (statement.Table != null && loadValues)
				{
					CollectValues(values, statement.Table, parameters, action);
				}
			}
			// query with parameter 
			else
			{
				// For a procedure call the argument list is rebuilt from the call's own columns
				// and then replaces the caller's parameter list entirely.
				if (statement.GetProcedureCall() != null)
				{
					ItemCollection<NamedValue> bound = new ItemCollection<NamedValue>();
					ItemEnumerator<ColumnExpression> columns = statement.GetProcedureCall().Columns.GetIterator();

					try
					{
						while (columns.MoveNext())
						{
							ColumnExpression column = columns.Current;
							string name = column.Name;
							// A literal argument passes its text; a parameter reference is swapped
							// for the caller's bound value below.
							object value = column.Value.Text;

							// A leading '@' is dropped, so "@id" is bound as "id".
							if (name.StartsWith("@"))
							{
								name = TextUtil.Substring(name, 1);
							}

							// An argument that refers to a parameter the caller did not supply
							// throws instead of binding null.
							if (column.Value.IsParameter())
							{
								// get the value of the parameter
								NamedValue parameter = ParameterResolver.Find(parameters, column.Value.Text);

								if (parameter == null)
								{
									throw ErrorFactory.Create("CommandException", "Unable to bind the parameter: {0}.", new object[] { column.Value.Text });
								}

								value = parameter.Value;
							}

							// Bound pairs keep the argument order of the call.
							bound.Add(new NamedValue(name, value));

						}
					}
					finally
					{
						if (columns != null)
						{
							((System.IDisposable)columns).Dispose();
						}
					}

					// add back all parameters.
					parameters = bound;
				}

				// The procedure's declared parameters drive the positional renaming below.
				ItemCollection<ColumnMetadata> procedureParameters = connection.GetProcedureParameters(source);

				// mapping for parameters; use the real column name to replace index value.
				ItemEnumerator<NamedValue> items = parameters.GetIterator();

				try
				{
					while (items.MoveNext())
					{
						NamedValue item = items.Current;
						string paramName = item.Name;

						// Unnamed parameters are left as they are.
						if (paramName != null && paramName.Length > 0)
						{
							// remove the starting '@'
							if (paramName.StartsWith("@"))
							{
								paramName = TextUtil.Substring(paramName, 1);
							}

							int index = -1;

							// Names starting with 1–9 are read as positions into the declared
							// parameter list; e.g. "@2" becomes index 2 and takes the info:name of
							// the third declared entry. A name beginning with 0 is never renamed,
							// and a failed parse or an out-of-range index keeps the original name.
							if (paramName.Length > 0 && (paramName[0] >= '1' && paramName[0] <= '9'))
							{
								try
								{
									index = int.Parse(paramName);

									if (index < procedureParameters.Size())
									{
										item.Name = procedureParameters.Get(index).GetAttr("info:name");
									}
								}
								catch (System.Exception)
								{
								}
							}
						}

					}
				}
				finally
				{
					if (items != null)
					{
						((System.IDisposable)items).Dispose();
					}
				}

				// This branch replaces values outright; only named, non-null parameters end up in
				// the map.
				values = LoadParameters(parameters);
			}

			// Command type 4 runs through sys_call.rsd when that script exists on disk or in the
			// store, replacing the resolved script with the full path.
			if (commandType == 4)
			{
				string callScript = "sys_call.rsd";

				// use sys_call if exists
				if (EncodingHelper.FileExists(EncodingHelper.CombinePath(conn.GetScriptDirectory(), callScript)) || conn.GetScriptStore().HasScript(callScript))
				{
					script = EncodingHelper.CombinePath(conn.GetScriptDirectory(), callScript);
				}
			}

			// Offline connections return an empty row list without running anything or updating
			// the affected-row count.
			if (connection.IsOffline)
			{
				rows = new ItemCollection<ColumnMetadata>();
			}
			else
			{
				IQueryHandler handler = null;

				// The handler lookup uses the resolved script name, so sys_call.rsd and table
				// scripts can each register their own handler.
				if (DynamoDbRegistry.ResultTypes != null && DynamoDbRegistry.ResultTypes.ContainsKey(script))
				{
					handler = (IQueryHandler)(CacheHelper.Resolve(DynamoDbRegistry.ResultTypes.Get(script)));
				}

				if (handler == null)
				{
					rows = conn.ExecuteScript(script, values, action, flags);
				}
				else
				{
					rows = conn.ExecuteHandler(handler, values, action, flags);
				}

				// For queries and upserts (action 0 or 4) that return rows, the last row is handed
				// to SaveIdentity together with the input values and the connection's identity
				// columns.
				if (rows.Size() > 0 && flags != 0 && (action == 0 || action == 4))
				{
					ColumnMetadata lastRow = rows.Get(rows.Size() - 1);
					conn.SaveIdentity(lastRow, values, script, conn.IdentityColumns);
				}

				// The affected-row count recorded on the connection is simply the number of
				// returned rows.
				conn.SetAffectedRows(opt, rows.Size());

				// Schema-only runs keep just the first row; e.g. 5 returned rows become 1.
				if (isSchemaOnly && rows.Size() > 1)
				{
					ItemCollection<ColumnMetadata> firstRow = new ItemCollection<ColumnMetadata>();
					firstRow.Add(rows.Get(0));
					rows = firstRow;
				}
			}

			return rows;
		}

		/// <summary>
		/// Loads a list of name-value pairs into a ColumnMap object.
		/// </summary>
		/// <param name="parameters"> Pairs to load. </param>
		private ColumnMap LoadParameters(ItemCollection<NamedValue> parameters)
		{
			// Pairs with a null name or null value are skipped; every other value is converted to
			// text using the connection's culture.
			ColumnMap values = new ColumnMap();
			int index = 0;

			while (index < parameters.Size())
			{
				NamedValue parameter = parameters.Get(index);

				if (parameter.Name == null || parameter.Value == null)
				{
					index++;
					continue;
				}

				values.Set(parameter.Name, EncodingHelper.ToString(parameter.Value, connection.GetCulture()));
				index++;
			}

			ColumnMap result = values;
			return result;
		}


		/// <summary>
		/// Fills values from one table context: SET or insert columns, then WHERE comparisons,
		/// enforcing key rules for updates and inserts.
		/// </summary>
		private void CollectValues(ColumnMap values, ExpressionContext context, ItemCollection<NamedValue> parameters, int action)
		{
			// A context carrying a filter, join or sort command contributes no values at all.
			bool isFilterCommand = context is FilterExpression && ((FilterExpression)context).GetCommand() != null;
			bool isJoinCommand = context is JoinExpression && ((JoinExpression)context).GetCommand() != null;
			bool isSortCommand = context is SortExpression && ((SortExpression)context).GetCommand() != null;

			if (isFilterCommand || isJoinCommand || isSortCommand)
			{
				return;
			}

			// Both maps are keyed by lowercase table name and hold the main table plus each joined
			// table.
			KeyValueStore<string, ItemCollection<ColumnMetadata>> schemas = new KeyValueStore<string, ItemCollection<ColumnMetadata>>();
			KeyValueStore<string, ItemCollection<ColumnMetadata>> types = new KeyValueStore<string, ItemCollection<ColumnMetadata>>();
			// getschemainops skips loading schemas here, leaving both maps empty.
			bool flexibleSchema = DynamoDbRegistry.Properties.GetBool("flexibleschema");
			bool schemaInOps = DynamoDbRegistry.Properties.GetBool("getschemainops");

			// load the table schemas
			if (schemaInOps == false)
			{
				// With flexibleschema on, a failed schema load is swallowed and collection
				// continues without schemas; otherwise the exception is rethrown.
				try
				{
					schemas.Put(context.TableName.ToLower(), connection.GetColumns(context.TableName, SchemaReader.SchemaReadMode.Default, false, false));
					types.Put(context.TableName.ToLower(), connection.GetColumnTypes(context.TableName));

					if (context.Joins.Size() > 0)
					{
						ItemEnumerator<TableReference> joins = context.Joins.GetIterator();

						try
						{
							while (joins.MoveNext())
							{
								TableReference join = joins.Current;
								schemas.Put(join.TableName.ToLower(), connection.GetColumns(join.TableName, SchemaReader.SchemaReadMode.Default, false, false));
								types.Put(join.TableName.ToLower(), connection.GetColumnTypes(join.TableName));
							}
						}
						finally
						{
							if (joins != null)
							{
								((System.IDisposable)joins).Dispose();
							}
						}
					}
				}
				catch (System.Exception ex)
				{
					if (!flexibleSchema)
					{
						throw ex;
					}
				}
			}

			// update set statement
			if (context.Columns != null && action != 0)
			{
				// Columns are collected only when an action is set; updates (action 2) first check
				// that the column is not read-only unless the schema is flexible.
				ItemEnumerator<ColumnExpression> columns = context.Columns.GetIterator();

				try
				{
					while (columns.MoveNext())
					{
						ColumnExpression column = columns.Current;

						if (action == 2 && !flexibleSchema)
						{
							CheckReadOnlyColumn(column, schemas.Get(context.TableName.ToLower()));
						}

						// Only direct column references with a non-null value are taken, and
						// allowMultiple lets a column listed twice accumulate both values.
						if (column.Value.Text != null && column.Kind == ReferenceKind.Direct)
						{
							AddColumnValue(values, column.Name, false, column.Value, parameters, schemas, types, true);
						}
					}
				}
				finally
				{
					if (columns != null)
					{
						((System.IDisposable)columns).Dispose();
					}
				}
			}

			// check the column has key
			PropertyBag properties = DynamoDbRegistry.Properties;

			string allowNoKey = "AllowUpdateWithoutKey";
			// When this property is off, updates and inserts must locate rows by key (checked
			// below).
			bool allowUpdateWithoutKey = properties.GetBool(allowNoKey);

			if (context.Where != null)
			{
				if (action == 2 || action == 3)
				{
					string allowNonKey = "AllowNonKeyColumnInWhereClause";
					// keysOnly is on when AllowNonKeyColumnInWhereClause is empty or false, so
					// non-key comparisons are then left out of values.
					bool keysOnly = properties.GetString(allowNonKey).Equals("") || !properties.GetBool(allowNonKey);

					KeyValueStore<string, int> keyColumns = new KeyValueStore<string, int>();
					// keyColumns collects each distinct key column the WHERE clause compares,
					// lowercased.
					AddConditionValues(values, context.Where, parameters, schemas, types, keysOnly, keyColumns);

					if (flexibleSchema == false)
					{
						ItemCollection<ColumnMetadata> schema = schemas.Get(context.TableName.ToLower());
						int keyCount = 0;

						// Counts the key columns declared in the main table's schema via the IsKey
						// attribute.
						ItemEnumerator<ColumnMetadata> rows = schema.GetIterator();

						try
						{
							while (rows.MoveNext())
							{
								ColumnMetadata row = rows.Current;

								if (EncodingHelper.ToBoolean(row.GetAttr("IsKey"), false) == true)
								{
									keyCount++;
								}

							}
						}
						finally
						{
							if (rows != null)
							{
								((System.IDisposable)rows).Dispose();
							}
						}

						// Every declared key must appear in the WHERE clause: with keys id and
						// sort, "WHERE id = 1" gives 1 ≠ 2 and throws error 405; a table with no
						// declared keys also throws, since keyColumns is then empty.
						if (allowUpdateWithoutKey == false && (keyColumns.Size() == 0 || keyColumns.Size() != keyCount))
						{
							// can't locate the data to update, throw an exception instead
							throw ErrorCodes.Create(405);
						}
					}
				}
				else
				{
					// Other actions add every comparison and track no keys.
					AddConditionValues(values, context.Where, parameters, schemas, types);
				}
			}
			else if (allowUpdateWithoutKey == false && (action == 2 || action == 3))
			{
				// An update or insert without a WHERE clause is refused unless
				// AllowUpdateWithoutKey is set.
				throw ErrorCodes.Create(405);
			}
		}

		/// <summary>
		/// Scans the schema for the first row whose ColumnName matches case-insensitively; a name
		/// not found in the schema passes without error.
		/// </summary>
		private void CheckReadOnlyColumn(ColumnExpression column, ItemCollection<ColumnMetadata> schema)
		{
			// The connection property allowreadonlycolumnsinupdate lets read-only columns be
			// updated.
			bool allowReadOnly = connection.GetBool("allowreadonlycolumnsinupdate", false);
			ItemEnumerator<ColumnMetadata> rows = schema.GetIterator();

			try
			{
				while (rows.MoveNext())
				{
					ColumnMetadata row = rows.Current;
					string name = row.GetAttr("ColumnName");
					string readOnlyText = row.GetAttr("ISREADONLY");
					bool isReadOnly = false;

					// A missing or empty ISREADONLY counts as writable.
					if (readOnlyText != null && readOnlyText.Length > 0)
					{
						isReadOnly = BoolConverter.ToBoolean(readOnlyText);
					}

					// The first match decides and the scan stops, so a later duplicate row is
					// never consulted.
					if (EncodingHelper.EqualsIgnoreCase(column.Name, name))
					{
						if (isReadOnly && !allowReadOnly)
						{
							throw ErrorFactory.Create("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", new object[] { column.Name });
						}

						break;
					}
				}
			}
			finally
			{
				if (rows != null)
				{
					((System.IDisposable)rows).Dispose();
				}
			}
		}

		/// <summary>
		/// Convenience overload that walks the condition without key filtering or key tracking.
		/// </summary>
		private void AddConditionValues(ColumnMap values, Condition condition, ItemCollection<NamedValue> parameters, KeyValueStore<string, ItemCollection<ColumnMetadata>> schemas, KeyValueStore<string, ItemCollection<ColumnMetadata>> types)
		{
			AddConditionValues(values, condition, parameters, schemas, types, false, (KeyValueStore<string, int>)null);
		}

		/// <summary>
		/// Walks a condition tree recursively: logical nodes recurse into both sides, comparisons
		/// contribute one column value each.
		/// </summary>
		private void AddConditionValues(ColumnMap values, Condition condition, ItemCollection<NamedValue> parameters, KeyValueStore<string, ItemCollection<ColumnMetadata>> schemas, KeyValueStore<string, ItemCollection<ColumnMetadata>> types, bool keysOnly, KeyValueStore<string, int> keyColumns)
		{
			// flexibleschema turns off key tracking and the keysOnly filter below.
			bool flexibleSchema = DynamoDbRegistry.Properties.GetBool("flexibleschema");

			if (condition is ComparisonCondition)
			{
				ComparisonCondition comparison = (ComparisonCondition)condition;

				// Only comparisons whose left side is a column and that carry no extra expression
				// contribute.
				if (comparison.Left.Kind != ValueKind.Column || comparison.Expression != null)
				{
					return;
				}

				// parameter
				if (comparison.Left.IsParameter())
				{
					// A parameter on the left side is replaced in the condition tree itself by a
					// literal node (null, number, boolean or quoted string), so the statement
					// keeps the bound value afterwards; a missing parameter throws.
					NamedValue parameter = FindParameter(parameters, comparison.Left.Text);

					if (parameter == null)
					{
						throw ErrorFactory.Create("CommandException", "Unable to bind the parameter: {0}.", new object[] { comparison.Left.Text });
					}
					if (parameter.Value == null)
					{
						comparison.Left = ValueNode.Null;
					}
					else if (ParameterResolver.IsNumeric(parameter.Value))
					{
						comparison.Left = new ValueNode(parameter.Value.ToString(), ValueKind.Number);
					}
					else if (parameter.Value is bool)
					{
						comparison.Left = new ValueNode(parameter.Value.ToString(), ValueKind.Boolean);
					}
					else
					{
						comparison.Left = new ValueNode(parameter.Value.ToString(), true, ValueKind.String);
					}
				}

				// collect the key columns used in the condition
				if (flexibleSchema == false && keyColumns != null)
				{
					// Key detection looks at the statement's main table schema even when the
					// condition belongs to a join.
					ItemCollection<ColumnMetadata> schema = schemas.Get(statement.Table.TableName.ToLower());
					bool isKey = false;

					ItemEnumerator<ColumnMetadata> rows = schema.GetIterator();

					try
					{
						while (rows.MoveNext())
						{
							ColumnMetadata row = rows.Current;
							string columnName = MetadataHelper.GetColumnName(row);

							// Only the first schema column that matches is checked; a matching key
							// is recorded under its lowercase name, so comparing the same key
							// twice still counts once.
							if (comparison.Left.Equals(columnName))
							{
								isKey = MetadataHelper.IsKey(row);

								if (isKey)
								{
									keyColumns.Put(columnName.ToLower(), 1);
								}

								break;
							}
						}
					}
					finally
					{
						if (rows != null)
						{
							((System.IDisposable)rows).Dispose();
						}
					}

					// In keysOnly mode a comparison on a non-key column is dropped silently rather
					// than rejected.
					if (keysOnly && isKey == false)
					{
						return;
					}
				}

				// The right-hand side becomes the value stored under the left column;
				// allowMultiple is false here, so a repeated column keeps one value.
				if (comparison.Left.Kind == ValueKind.Column)
				{
					AddColumnValue(values, comparison.Left.Text, comparison.Left.IsQuoted, comparison.Right, parameters, schemas, types, false);
				}

				return;
			}
			else
			{
				// contained columns nodes
				LogicalCondition logical = (LogicalCondition)condition;
				// Any condition that is not a comparison is cast to LogicalCondition, and both
				// branches add to the same values and keyColumns.
				AddConditionValues(values, logical.Left, parameters, schemas, types, keysOnly, keyColumns);
				AddConditionValues(values, logical.Right, parameters, schemas, types, keysOnly, keyColumns);
				return;
			}
		}



		/// <summary>
		/// Check which columns will go to insert/update/upsert statement later, so we could filter out 
		/// the more should be ignored later.
		/// </summary>
		/// <param name="values"> The collected column values. </param>
		/// <param name="columnName"> The name of the column. </param>
		/// <param name="isQuoted"> Whether the column name is quoted. </param>
		/// <param name="value"> The value of the column. </param>
		/// <param name="parameters"> List of parameters required by the query. </param>
		/// <param name="schemas"> The column schemas by table. </param>
		/// <param name="types"> The column types by table. </param>
		/// <param name="allowMultiple"> Whether a column may take several values. </param>
		private void AddColumnValue(ColumnMap values, string columnName, bool isQuoted, ValueNode value, ItemCollection<NamedValue> parameters, KeyValueStore<string, ItemCollection<ColumnMetadata>> schemas, KeyValueStore<string, ItemCollection<ColumnMetadata>> types, bool allowMultiple)
		{
			// build the schema with all required columns
			string table = statement.Table.TableName.ToLower();
			// With a flexible schema, neither column validation nor number normalisation is done.
			bool flexibleSchema = DynamoDbRegistry.Properties.GetBool("flexibleschema");

			ItemCollection<ColumnMetadata> schema = null;
			ItemCollection<ColumnMetadata> columnTypes = null;

			// Starts from the main table's schema and types; a dotted name can switch them to
			// another table below.
			if (flexibleSchema == false)
			{
				schema = schemas.Get(table);
				columnTypes = types.Get(table);

				// get right schema for properties
				int dot = columnName.IndexOf('.');

				// A dot means either a hierarchy path or a table/alias qualifier.
				if (dot > -1)
				{
					// Quoted dotted names with SupportHierarchyColumns keep only the lowercase
					// root; e.g. "Address.City" becomes "address".
					if (isQuoted && DynamoDbRegistry.Properties.GetBool("SupportHierarchyColumns", false))
					{
						columnName = columnName.ToLower().Substring(0, dot);
					}
					else
					{
						// Otherwise the prefix is a table or alias; e.g. "o.total" with alias o
						// for Orders switches schema lookups to "orders". An unmatched prefix is
						// used as a table name itself.
						table = columnName.ToLower().Substring(0, dot);
						KeyEnumerator aliases = statement.Table.Aliases.GetKeys();

						while (aliases.MoveNext())
						{
							string alias = (string)aliases.GetKey();

							if (TextUtil.EqualsIgnoreCase(alias, table))
							{
								string aliasTable = statement.Table.Aliases.Get(alias);
								table = aliasTable.ToLower();
								break;
							}

						}

						schema = schemas.Get(table);
						columnTypes = types.Get(table);
					}
				}

				// ValidateColumn receives the name as it is at this point, so a qualified name
				// like "o.total" keeps its prefix.
				MetadataHelper.ValidateColumn(columnName, schema, columnTypes, table);
			}

			// The key written to values defaults to the column name as written in the statement.
			string sourceName = columnName;

			// find the internal name from the source
			if (DynamoDbRegistry.Properties.GetBool("UseInternalName"))
			{
				// UseInternalName maps the column to its InternalColumnName from the extended
				// schema, comparing after any "#type" suffix is removed; an empty internal name
				// falls back to the written name.
				ItemCollection<ColumnMetadata> columns = connection.GetSchema(table, SchemaReader.SchemaReadMode.Extended);
				string plainName = RemoveTypeInfo(columnName);

				ItemEnumerator<ColumnMetadata> rows = columns.GetIterator();

				try
				{
					while (rows.MoveNext())
					{
						ColumnMetadata row = rows.Current;

						if (EncodingHelper.EqualsIgnoreCase(plainName, MetadataHelper.GetColumnName(row)) == true)
						{
							sourceName = row.GetAttr("InternalColumnName");

							if (sourceName == null || sourceName.Length == 0)
							{
								sourceName = columnName;
							}

							break;
						}
					}
				}
				finally
				{
					if (rows != null)
					{
						((System.IDisposable)rows).Dispose();
					}
				}
			}

			// Parameter values are added only when the parameter exists and is non-null; unlike
			// AddConditionValues, a missing parameter is skipped here rather than thrown.
			if (value.IsParameter())
			{
				NamedValue parameter = FindParameter(parameters, value.Text);

				if (parameter != null && parameter.Value != null && !values.ContainsKey(columnName))
				{
					PutValue(values, sourceName, EncodingHelper.ToString(parameter.Value, connection.GetCulture()), allowMultiple);
				}
			}
			else if (value.Kind != ValueKind.Null)    // skip null
			{
				// normalize numeric values
				if (flexibleSchema == false)
				{
					// Literal numbers are re-formatted per the column's type, and the node's text
					// is overwritten with the result.
					value.Text = NormalizeNumber(schema, columnName, value.Text);
				}

				PutValue(values, sourceName, value.Text, allowMultiple);
			}
		}


		/// <summary>
		/// Re-formats literals of double or decimal columns with the connection's culture; any
		/// other type, an empty value, an empty schema or a parse failure returns the text
		/// unchanged.
		/// </summary>
		private string NormalizeNumber(ItemCollection<ColumnMetadata> schema, string columnName, string text)
		{
			// Empty text or no schema skips the lookup entirely.
			if (text == null || text.Length <= 0 || schema == null || schema.Size() <= 0)
			{
				return text;
			}

			// GetColumnAttribute returns "" when no column matches, and "" matches neither type
			// below.
			string dataType = GetColumnAttribute(schema, columnName, "SystemDataType");
			string result = text;

			// double.Parse uses the current culture; if parsing fails the original text is kept.
			if ("double".Equals(dataType))
			{
				try
				{
					double number = double.Parse(result);
					result = EncodingHelper.ToString(number, connection.GetCulture());
				}
				catch (System.Exception)
				{
				}
			}
			else if ("decimal".Equals(dataType))
			{
				try
				{
					decimal number = decimal.Parse(result);
					result = EncodingHelper.ToString(number, connection.GetCulture());
				}
				catch (System.Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Returns an attribute of the first schema column matching the name case-insensitively;
		/// any exception or missing column yields "".
		/// </summary>
		private string GetColumnAttribute(ItemCollection<ColumnMetadata> schema, string columnName, string attribute)
		{
			try
			{
				// The qualifier before the first dot is removed; e.g. "o.total" is looked up as
				// "total".
				int dot = columnName.IndexOf('.');

				if (dot > -1)
				{
					columnName = TextUtil.Substring(columnName, dot + 1);
				}

				ItemEnumerator<ColumnMetadata> rows = schema.GetIterator();

				try
				{
					while (rows.MoveNext())
					{
						ColumnMetadata row = rows.Current;
						string name = MetadataHelper.GetColumnName(row);

						if (TextUtil.EqualsIgnoreCase(columnName, name))
						{
							// Returns at the first match, so duplicate schema rows never override
							// it.
							return row.GetAttr(attribute);
						}
					}
				}
				finally
				{
					if (rows != null)
					{
						((System.IDisposable)rows).Dispose();
					}
				}
			}
			catch (System.Exception)
			{
			}

			return "";
		}


		/// <summary>
		/// Writes one column value into the map, applying type-suffix removal, optional name
		/// mapping and multi-value merging.
		/// </summary>
		private void PutValue(ColumnMap values, string columnName, string value, bool allowMultiple)
		{
			// The "#type" suffix is removed unless the schema is flexible.
			string name = DynamoDbRegistry.Properties.GetBool("flexibleschema") ? columnName : RemoveTypeInfo(columnName);

			// With UseMappedInput the real name goes under "map:mappednameN" and the value under
			// "mappednameN"; e.g. with mappedIndex 1, "price" is recorded as map:mappedname1 and
			// the value stored as mappedname1, then the counter becomes 2. Each call gets a fresh
			// key, so merging below does not occur in this mode.
			if (DynamoDbRegistry.Properties.GetBool("UseMappedInput"))
			{
				values.Set("map:mappedname" + mappedIndex, name);
				name = "mappedname" + mappedIndex++;
			}

			// Merging happens only when allowMultiple is set and the key is already present.
			if (values.ContainsKey(name) && allowMultiple)
			{
				object existing = values.Get(name);

				if (existing is ItemCollection<string>)
				{
					((ItemCollection<string>)existing).Add(value);
				}
				else
				{
					// A first repeat turns the stored string into a list; e.g. values "a" then "b"
					// for one column end up as a list [a, b], and later repeats are appended.
					string first = (string)existing;
					values.Remove(name);

					ItemCollection<string> list = new ItemCollection<string>();
					list.Add(first);
					list.Add(value);
					values.Set(name, list);
				}
			}
			else
			{
				// Without allowMultiple the value is stored with Set under the name.
				values.Set(name, value);
			}

		}

		/// <summary>
		/// Remove the type info if existing 
		/// </summary>
		/// <param name="varName"> The name with optional type info. </param>
		/// <returns> The name without type info. </returns>
		private string RemoveTypeInfo(string varName)
		{
			string result;

			// Cuts at the first '#'; e.g. "price#decimal" becomes "price", and names without '#'
			// are returned as they are.
			if (varName.Contains("#"))
			{
				result = TextUtil.Substring(varName, 0, varName.IndexOf('#'));
			}
			else
			{
				result = varName;
			}

			return result;
		}


		private NamedValue FindParameter(ItemCollection<NamedValue> parameters, string name)
		{
			// Looks up the bound parameter by name; AddConditionValues and AddColumnValue use a
			// null result to mean not found.
			NamedValue parameter = ParameterResolver.Find(parameters, name);
			return parameter;
		}

		/// <summary>
		/// Checks whether the schema of the result must be resolved before the query runs.
		/// </summary>
		public bool ShouldReturnSchema()
		{
			SchemaSource schemaOps;
			bool returnSchema;
			// The checks run in a fixed order and the first match decides the result.
			bool schemaInOps = connection.HasSchemaInOperations();

			// When the connection reports schema in operations, the result is always false.
			if (schemaInOps)
			{
				returnSchema = false;
			}
			else if (EncodingHelper.IsNullOrEmpty(DynamoDbRegistry.Properties.GetString("ResultsIncludeSchema")) ||
				DynamoDbRegistry.Properties.GetString("ResultsIncludeSchema").ToLower().Equals("false") == true)
			{
				// An empty ResultsIncludeSchema, or "false", gives true before any table checks
				// are made.
				returnSchema = true;
			}
			else if (statement.Table == null)
			{
				// Statements without a table context return false.
				returnSchema = false;
			}
			else if (statement.Table.TableName.Equals(""))
			{
				// For a table-less SELECT, true requires a first column named SCOPE_IDENTITY or
				// _LAST_ (case-insensitive), or ResultsIncludeSchema set to "columnsonly"; the
				// select must have at least one column.
				if ((statement.GetSelect() != null && (((ExpressionContext)statement.GetSelect()).Columns.Get(0).Name.ToUpper().Equals("SCOPE_IDENTITY") || ((ExpressionContext)statement.GetSelect()).Columns.Get(0).Name.ToUpper().Equals("_LAST_"))) || DynamoDbRegistry.Properties.GetString("ResultsIncludeSchema").ToLower().Equals("columnsonly"))
				{
					returnSchema = true;
				}
				else
				{
					returnSchema = false;
				}
			}
			else
			{
				// SELECT * always gives true; other selects and non-selects depend on the table's
				// schema source.
				if (statement.GetSelect() != null && statement.GetSelect().SelectAll) // SELECT * FROM table
				{
					returnSchema = true;
				}
				else
				{
					// Only a schema source of Results gives true.
					schemaOps = MetadataHelper.GetSchemaSource(connection.GetScriptDirectory(), connection.GetScriptStore(), statement.Table.TableName);

					if (schemaOps == SchemaSource.Results)
					{
						returnSchema = true;
					}
					else
					{
						returnSchema = false;
					}
				}
			}

			return returnSchema;
		}

		public bool IsStatementProcessingRequired()
		{
			// The setting defaults to true when absent.
			bool required = DynamoDbRegistry.Properties.GetBool("RequiresStatementProcessing", true);
			return required;
		}

		/// <summary>
		/// Executes a query and builds its result.
		/// </summary>
		/// <param name="isSchemaOnly"> Schema-only query or not. </param>
		/// <param name="opt"> Options for executing the statement. </param>
		/// <param name="parameters"> List of parameters required by the query. </param>
		/// <param name="outNumRows"> The number of rows that has been added, updated, or deleted. </param>
		private QueryResult ExecuteQuery(bool isSchemaOnly, int opt, ItemCollection<NamedValue> parameters, int[] outNumRows)
		{
			// ExecuteQuery has two main paths chosen by ShouldReturnSchema: a false result runs
			// the statement and builds rows or a non-query result, a true result first loads table
			// schemas.
			QueryResult result = null;

			// we decide to have an output schema information to the resultset, so we can skip manual parsing query here
			if (!ShouldReturnSchema())
			{
				// opt 2 on a SELECT returns an empty TableResult holding only the main and joined
				// table schemas, without executing anything.
				if (opt == 2 && statement.GetSelect() != null)
				{
					// Schemas are keyed by lowercase table name, matching how TableResult receives
					// them.
					KeyValueStore<string, ItemCollection<ColumnMetadata>> schemas = new KeyValueStore<string, ItemCollection<ColumnMetadata>>();

					if (tableName != null && tableName.Length > 0)
					{
						schemas.Put(tableName.ToLower(), connection.GetTableSchema(tableName, 0));

						if (statement.GetSelect() != null && statement.GetSelect().Joins.Size() > 0)
						{
							ItemEnumerator<TableReference> joins = statement.GetSelect().Joins.GetIterator();

							try
							{
								while (joins.MoveNext())
								{
									TableReference join = joins.Current;
									schemas.Put(join.TableName.ToLower(), connection.GetTableSchema(join.TableName, 0));
								}
							}
							finally
							{
								if (joins != null)
								{
									((System.IDisposable)joins).Dispose();
								}
							}
						}
					}

					// The row list is empty; only the schemas carry information here.
					result = new TableResult(new ItemCollection<ColumnMetadata>(), schemas, statement.Table, connection);
				}
				else
				{
					// Anything else is executed through ExecuteProcedure.
					ItemCollection<ColumnMetadata> rows = ExecuteProcedure(isSchemaOnly, opt, parameters);

					// A first row flagged "@isnonquery" marks a non-query; its "affectedrows"
					// attribute becomes the reported count and the rows are stored on the
					// connection under the table name.
					if (rows.Size() > 0 && rows.Get(0).GetAttr("@isnonquery") != null)
					{
						connection.StoreResult(tableName, rows);
						outNumRows[0] = BoolConverter.ToInt32(rows.Get(0).GetAttr("affectedrows"));
						result = new NonQueryResult(outNumRows[0]);
					}
					else
					{
						if (opt == 2)
						{
							// With opt 2 only the leading schema rows are kept (see
							// GetSchemaRows).
							rows = GetSchemaRows(rows);
						}

						// The result takes the connection's result options.
						result = new RowSetResult(rows, statement, connection);
						result.Options = connection.ResultOptions;
					}
				}
			}
			else
			{
				if (statement.GetSelect() != null || statement.GetDelete() != null)
				{
					// Both lists start empty, so a statement without a table still reaches
					// TableResult with empty schemas.
					ItemCollection<ColumnMetadata> schema = new ItemCollection<ColumnMetadata>();
					ItemCollection<ColumnMetadata> rows = new ItemCollection<ColumnMetadata>();

					KeyValueStore<string, ItemCollection<ColumnMetadata>> schemas = new KeyValueStore<string, ItemCollection<ColumnMetadata>>();

					if (tableName != null && tableName.Length > 0)
					{
						// The main table's schema is kept separately because numeric bindings and
						// BuildSelectByKey below read it.
						schema = connection.GetTableSchema(tableName, 0);
						schemas.Put(tableName.ToLower(), schema);

						if (statement.GetSelect() != null && statement.GetSelect().Joins.Size() > 0)
						{
							ItemEnumerator<TableReference> joins = statement.GetSelect().Joins.GetIterator();

							try
							{
								while (joins.MoveNext())
								{
									TableReference join = joins.Current;
									schemas.Put(join.TableName.ToLower(), connection.GetTableSchema(join.TableName, 0));
								}
							}
							finally
							{
								if (joins != null)
								{
									((System.IDisposable)joins).Dispose();
								}
							}
						}
					}

					// A table-less SELECT whose single column is an ExpressionList named
					// SCOPE_IDENTITY returns the connection's stored identity rows without
					// executing anything.
					if (tableName.Equals("") && statement.GetSelect() != null && ((ExpressionContext)statement.GetSelect()).Columns.Size() == 1 && ((ExpressionContext)statement.GetSelect()).Columns.Get(0) is ExpressionList && ((ExpressionContext)statement.GetSelect()).Columns.Get(0).Name.ToUpper().Equals("SCOPE_IDENTITY"))
					{
						// A null identity result produces a NonQueryResult instead of a table.
						rows = connection.GetScopeIdentity();

						if (rows == null)
						{
							return new NonQueryResult();
						}

					}
					else if (statement.GetDelete() != null)
					{
						// DELETE executes first; the delete statement is then extended with key
						// columns reported by the first returned row.
						rows = ExecuteProcedure(isSchemaOnly, opt, parameters);

						DeleteStatement delete = statement.GetDelete();

						if (rows.Size() > 0)
						{
							// DELETEBY is a comma-separated column list; e.g. "id,sortkey" adds
							// two columns to the delete statement in place.
							string deleteBy = rows.Get(0).GetAttr("DELETEBY");

							if (deleteBy != null && deleteBy.Length > 0)
							{
								string[] keys = EncodingHelper.Split(deleteBy, true, ',');

								foreach (string key in keys)
								{
									((ExpressionContext)delete).Columns.Add(new ColumnExpression(key));
								}
							}
						}
					}
					else if (opt != 2 || schema.Size() == 0)
					{
						// For a single "*" column, numeric bindings are 1-based positions into the
						// table schema; e.g. binding 2 against columns [a, b, c] becomes "b",
						// while 0 or 4 throws with the range 1 to 3.
						if (statement.GetSelect() != null && ((ExpressionContext)statement.GetSelect()).Columns.Size() == 1)
						{
							// only works with 1 column
							ColumnExpression column = ((ExpressionContext)statement.GetSelect()).Columns.Get(0);

							// The select's column name must be "*"; any other single column leaves
							// bindings unchanged.
							if (column.Name != null && column.Name.Equals("*"))
							{
								ItemEnumerator<ColumnBinding> bindings = ((ExpressionContext)statement.GetSelect()).Bindings.GetIterator();

								try
								{
									while (bindings.MoveNext())
									{
										ColumnBinding binding = bindings.Current;

										// Only numeric bindings are remapped; a non-numeric text
										// parses as 0 and would fall outside the range.
										if (binding.Value != null && binding.Value.Kind == ValueKind.Number)
										{
											int index = EncodingHelper.ToInt(binding.Value.Text, 0);

											// The range check uses the main table's schema size,
											// which is why schema was loaded above.
											if (index > 0 && index <= schema.Size())
											{
												binding.ColumnName = schema.Get(index - 1).GetAttr("columnname");
											}
											else
											{
												throw ErrorFactory.Create("ExecuteException", "Index out of range: The index must be between 1 and {0}.", new object[] { schema.Size() });
											}
										}
									}
								}
								finally
								{
									if (bindings != null)
									{
										((System.IDisposable)bindings).Dispose();
									}
								}
							}
						}

						// SELECT * reuses the rows the connection last stored for this table, and
						// re-queries by key only when a selected column is missing from the first
						// stored row.
						if (statement.GetSelect().SelectAll)
						{
							// If nothing was stored the cached value is used as is and no query
							// runs.
							rows = connection.GetLastRows(tableName);

							if (rows != null && rows.Size() > 0)
							{
								bool missing = false;
								ColumnMetadata lastRow = rows.Get(0);

								ItemEnumerator<ColumnExpression> columns = ((ExpressionContext)statement.GetSelect()).Columns.GetIterator();

								try
								{
									while (columns.MoveNext())
									{
										ColumnExpression column = columns.Current;

										// A column is missing when the first stored row has no
										// attribute under that name.
										if (lastRow.GetAttr(column.Name) == null)
										{
											missing = true;
											break;
										}
									}
								}
								finally
								{
									if (columns != null)
									{
										((System.IDisposable)columns).Dispose();
									}
								}

								// The re-query runs only once, using the key values found in the
								// first stored row.
								if (missing)
								{
									// SelectAll is cleared permanently on this statement, so a
									// later Execute takes the non-cached branch.
									statement.GetSelect().SelectAll = false; // reset
									// BuildSelectByKey throws when the table schema declares no
									// keys.
									QueryStatement keyQuery = BuildSelectByKey(tableName, schema, lastRow);
									// Only the WHERE clause of the generated query is grafted onto
									// the current select; its other parts stay as parsed.
									statement.GetSelect().Where = keyQuery.GetSelect().Where;
									rows = ExecuteProcedure(isSchemaOnly, opt, parameters);
								}
							}
						}
						else
						{
							if (statement.GetSelect().TableName.Equals(""))
							{
								// A SELECT without a table returns one placeholder row with
								// attribute X="X" and executes nothing.
								rows = new ItemCollection<ColumnMetadata>();
								ColumnMetadata row = RecordFactory.Create();
								row.SetAttr("X", "X");
								rows.Add(row);
							}
							else
							{
								// Ordinary selects run through ExecuteProcedure.
								rows = ExecuteProcedure(isSchemaOnly, opt, parameters);
							}
						}
					}

					// Every branch that did not return early ends here with the collected rows and
					// schemas.
					result = new TableResult(rows, schemas, statement.Table, connection);
					result.Options = connection.ResultOptions;
				}
				else
				{
					// CALL Procedure(), SELECT * FROM Procedure()
					ItemCollection<ColumnMetadata> rows = ExecuteProcedure(isSchemaOnly, opt, parameters);

					// The table name is reported to the tracker when one is attached.
					if (connection.Tracker != null)
					{
						connection.Tracker.Track(tableName);
					}

					// The rows are stored on the connection under the table name, where a later
					// SELECT * can read them through GetLastRows.
					connection.StoreResult(tableName, rows);
					// The count defaults to 1 and is replaced only when a built-in command reports
					// its own count.
					outNumRows[0] = 1;

					bool hasCommand;

					// hasCommand is true when any filter, search, join or sort part carries a
					// command.
					if ((statement.GetFilter() == null || statement.GetFilter().GetCommand() == null)
						&& (statement.GetSearch() == null || statement.GetSearch().GetCommand() == null)
						&& (statement.GetJoin() == null || statement.GetJoin().GetCommand() == null)
						&& (statement.GetSort() == null || statement.GetSort().GetCommand() == null))
					{
						hasCommand = false;
					}
					else
					{
						hasCommand = true;
					}

					// build-in commands
					if (hasCommand)
					{
						// A single ResultInfoWatcher is handed to the connection's callbacks when
						// they are invoked.
						ResultWatcher[] watchers = new ResultWatcher[1] { new ResultInfoWatcher(connection) };

						// invoke callback method
						connection.Callbacks.Invoke(watchers);

						// The collected callback results are queried for LastResultInfo rows with
						// Success = 1.
						SystemQuery query = new SystemQuery(connection.Callbacks.GetResults());
						// The query returns one row holding the count of successful entries.
						ColumnMetadata[] info = query.Select("LastResultInfo", "Success = 1", "Count(*) AS count", false);

						if (info != null && info.Length > 0)
						{
							// An unparsable count falls back to 1.
							outNumRows[0] = EncodingHelper.ToInt(info[0].GetAttr("count"), 1);
						}

						// Callbacks are cleared after reading, so the next execution starts with
						// none.
						connection.Callbacks.Clear();

					}

					// The result carries the count in outNumRows[0], whether the default or the
					// callback count.
					result = new NonQueryResult(outNumRows[0]);
				}

			}

			return result;
		}

		private ItemCollection<ColumnMetadata> GetSchemaRows(ItemCollection<ColumnMetadata> rows)
		{
			// Keeps only the run of schema rows at the start of the list.
			ItemCollection<ColumnMetadata> schemaRows = new ItemCollection<ColumnMetadata>();

			foreach (ColumnMetadata row in rows)
			{
				// Rows flagged "@isschema" are copied in order.
				if (row.GetAttr("@isschema") != null)
				{
					schemaRows.Add(row);
				}
				else
				{
					// The first non-schema row ends the scan; e.g. [schema, schema, data, schema]
					// yields the first two only.
					break;
				}
			}

			ItemCollection<ColumnMetadata> result = schemaRows;
			return result;
		}


		private QueryStatement BuildSelectByKey(string table, ItemCollection<ColumnMetadata> schema, ColumnMetadata row)
		{
			// Builds a SELECT * query that finds one row by its key columns, joined with AND in
			// schema order.
			StringBuilder query = new StringBuilder();

			// The table name is bracketed as given, without escaping.
			query.Append("SELECT * FROM [").Append(table).Append("] WHERE ");
			bool isFirst = true;

			foreach (ColumnMetadata column in schema)
			{
				if (MetadataHelper.IsKey(column))
				{
					if (!isFirst)
					{
						query.Append(" AND ");
					}

					string columnName = MetadataHelper.GetColumnName(column);

					query.Append("[").Append(columnName).Append("] = ");

					Type type = ParameterResolver.ResolveType(column.GetAttr("systemdatatype"));

					// int and long keys are written bare; every other type is single-quoted.
					if (type != null && (type == typeof(int) || type == typeof(long)))
					{
						query.Append(row.GetAttr(columnName));
					}
					else
					{
						string value = row.GetAttr(columnName);
						// Single quotes are doubled, so a value a'b is written as 'a''b'; e.g.
						// keys id (int) = 7 and name = "x" give "[id] = 7 AND [name] = 'x'".
						query.Append("'").Append(value == null ? null : value.Replace("'", "''")).Append("'");
					}

					isFirst = false;
				}
			}

			// isFirst still true means no key column was found, so no row can be located.
			if (isFirst)
			{
				throw ErrorFactory.Create("ExecuteException", "Unable to retrieve the inserted keys for table '{0}', the data source does not support this functionality.", new object[] { table });
			}

			// The text is parsed again into a statement; ExecuteQuery takes only its WHERE clause.
			return QueryStatement.Parse(query.ToString());
		}


		/// <summary>
		/// Gets the output columns of a procedure.
		/// </summary>
		private ItemCollection<ColumnMetadata> GetProcedureColumns(string procedure)
		{
			// Output parameters become string columns in declaration order, with ordinals from 0.
			ItemCollection<ColumnMetadata> procedureParameters;
			ItemCollection<ColumnMetadata> columns = new ItemCollection<ColumnMetadata>();
			// The same parameter metadata ExecuteProcedure uses for positional renaming.
			procedureParameters = connection.GetProcedureParameters(procedure);
			int ordinal = 0;

			foreach (ColumnMetadata parameter in procedureParameters)
			{
				string type = parameter.GetAttr("info:type");

				// Parameters whose info:type is not "output" (case-insensitive) are skipped.
				if (TextUtil.EqualsIgnoreCase(type, "output") == true)
				{
					string name = parameter.GetAttr("info:name");

					// An output named "*" discards any columns collected so far and returns an
					// empty list.
					if (name.Equals("*"))
					{
						return new ItemCollection<ColumnMetadata>();
					}

					// A trailing '#' is dropped; e.g. "total#" becomes "total".
					if (name.EndsWith("#"))
					{
						name = TextUtil.Substring(name, 0, name.Length - 1); // get rid of the '#'
					}

					string columnSize = parameter.GetAttr("info:columnsize");

					if (columnSize == null || columnSize.Length <= 0)
					{
						// A missing or empty column size defaults to "2000".
						columnSize = "2000";
					}

					// Catalog and schema names come from the connection; the procedure name stands
					// in for the table.
					columns.Add(MetadataHelper.CreateColumn(connection.GetCatalog(), connection.GetSchemaName(), procedure, name, columnSize, ordinal++, "string", false, true, null, "", "", ""));
				}
			}

			return columns;
		}



		/// <summary>
		/// Gets the name of the table the statement works on.
		/// </summary>
		private string GetTableName()
		{
			// Chooses the table name that ExecuteProcedure and ExecuteQuery use for this
			// statement.
			string name;

			// Schema-only connections return the context's table or "" without checking the
			// command type.
			if (connection.IsSchemaOnly())
			{
				if (statement.Table != null)
				{
					name = statement.Table.TableName;
				}
				else
				{
					name = "";
				}
			}
			else if (commandType == 1 || statement.GetProcedureCall() != null)
			{
				// Command type 1 and procedure calls read the table context; statement.Table must
				// be set in these branches.
				name = statement.Table.TableName;
			}
			else if (statement.GetExecStatement() != null)
			{
				name = statement.Table.TableName;
			}
			else
			{
				// Any other statement gets "", which ExecuteQuery treats as table-less.
				name = "";
			}

			return name;
		}

		private string GetProcedureName()
		{
			string name;

			// Falls back from the procedure call name to the EXEC name and then to the raw
			// statement text.
			if (statement.GetProcedureCall() != null)
			{
				name = statement.GetProcedureCall().Name;
			}
			else if (statement.GetExecStatement() != null)
			{
				name = statement.GetExecStatement().GetName();
			}
			else
			{
				// The raw text is used unchanged, so unquoting and script resolution then apply to
				// the whole statement.
				name = statement.GetText();
			}

			return name;
		}

		private void CheckConnection()
		{
			// A missing connection raises error 240.
			if (connection == null)
			{
				throw ErrorCodes.Create(240);
			}

			// A closed connection raises error 201.
			if (!connection.IsOpen())
			{
				throw ErrorCodes.Create(201);
			}
		}

	}

}
