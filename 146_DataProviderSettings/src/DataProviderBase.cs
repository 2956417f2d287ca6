/*
 * Base for data providers: subclasses supply the metadata, query, counting and transaction
 * members, and this class turns a command request into a row set through script execution.
 * ExecuteCommand maps the statement kind to an action code, applies API-call columns and
 * optionally splits the request into buckets. It then gets an IResultState from CreateResultState,
 * which picks a paged, single-page, buffered, streamed or parallel state from connection options.
 * CreateRowSet reads rows, errors, affected counts and schema rows from that state and builds a
 * plan, mapper and row set. Cursor creation, result lookup and release go to the parent provider
 * when there is one. The script engine, type registry and ignored-type list are built on first use
 * and cached in fields.
 */
using System;

namespace DataProviderSettings
{
	internal abstract class DataProviderBase : ProviderContext, IWriterSink
	{
		internal static OperationInfo OperationCode = new OperationInfo(1, "GenerateSchemaFiles");

		/// <summary>
		/// Null means the "ignoretypes" setting has not been read yet. FilterIgnoredTypes fills it
		/// on first call and it is never re-read afterwards.
		/// </summary>
		private RowList<string> ignoredTypes;

		private ScriptEngine scriptEngine;

		protected internal ProviderContext parentProvider;

		protected internal ISession factory;

		protected internal SageConnection connection;

		private ScriptRegistry scriptRegistry;

		// Constructor
		protected internal DataProviderBase(ISession session, ProviderContext parent) : base()
		{
			// The connection comes from the session here; SetConnection can later replace it.
			ignoredTypes = null;
			scriptEngine = null;
			factory = session;
			connection = session.GetSelf();
			parentProvider = parent;
		}

		public abstract bool IsReady();

		public abstract void SetReady(bool ready);

		public abstract void Reset();

		public abstract void Open();

		public abstract void Close();

		public abstract int GetCount();

		public abstract void SetCount(int count);

		public abstract void Flush();

		public abstract CatalogInfo[] GetTables();

		public abstract SchemaInfo2[] GetColumns(string catalog);

		public abstract TableInfo[] GetTableInfos(string catalog, string schema, string table, string[] types);

		public abstract ColumnInfo[] GetColumnInfos(string catalog, string schema, string table);

		public abstract ForeignKeyInfo[] GetForeignKeyInfos(string catalog, string schema, string table, int kind);

		public abstract IndexInfo[] GetKeys(string catalog, string schema, string table);

		public abstract ProcedureInfo[] GetForeignKeys(string catalog, string schema, string table);

		public abstract ProcedureParameterInfo[] GetProcedures(string catalog, string schema, string procedure);

		public abstract IRowSet ExecuteQuery(IDocumentContext document, ColumnBinder parameters, int flags);

		public abstract void BeginTransaction();

		public abstract void CommitTransaction();

		public abstract void RollbackTransaction();

		// Method SetConnection
		public virtual void SetConnection(IDataSource source)
		{
			connection = (SageConnection)source;
		}

		// Method GetParent
		public ProviderContext GetParent()
		{
			ProviderContext result = parentProvider;
			return result;
		}

		// Method CreateCursor
		public virtual IDocumentContext CreateCursor(CommandRequest request)
		{
			// The parent's cursor is preferred. A DefaultCursor over this connection is built when
			// there is no parent or the parent returns null.
			IDocumentContext document = null;
			if (parentProvider != null)
			{
				document = parentProvider.CreateCursor(request);
			}
			if (document == null)
			{
				document = new DefaultCursor(connection, request);
			}
			IDocumentContext result = document;
			return result;
		}

		// Method GetResultFor
		public virtual PreparedStatement GetResultFor(IDocumentContext document)
		{
			// Returns null when there is no parent provider.
			PreparedStatement result;
			if (parentProvider != null)
			{
				result = parentProvider.GetResultFor(document);
			}
			else
			{
				result = null;
			}
			return result;
		}

		// Method ProcessRecord
		public virtual void ProcessRecord(object record)
		{
			// Only a PageResult with a non-null state is handled: its next-page token is copied
			// into the plan's paging info. Any other record is ignored.
			if (record is PageResult)
			{
				PageResult page = (PageResult)record;
				IResultState state = page.GetState();
				if (state != null)
				{
					IValueTree paging = RowFactory.Create();
					paging.Add("NextPageToken", state.GetNextPageToken());
					((ResultPlan)page.GetPlan()).SetPagingInfo(paging);
				}
			}
		}

		// Method HandleMessage
		public void HandleMessage(StatusMessage message)
		{
		}

		// Method ReadScriptInfo
		public RowList<IValueTree> ReadScriptInfo(string script, bool isSchema)
		{
			// Runs the script in info mode ("@info" = "1") and returns the items it adds to a
			// fresh collection. If the engine finds no script for the target, nothing runs and the
			// collection's items are returned as they are.
			ConfigSection settings = new ConfigSection();
			settings.Set("@info", "1");
			string path = ResolveScriptPath(script, isSchema);
			ScriptCall call = ScriptCall.FromPath(path, settings);
			ScriptEngine engine = GetOperations();
			ColumnCollection2 items = new ColumnCollection2();
			ScriptDefinition definition = engine.FindScript((string)call.GetTarget());
			if (definition != null)
			{
				IEntryTree entries = engine.CreateEntries(call, items);
				engine.Run(entries, definition);
			}
			RowList<IValueTree> result = items.TakeItems();
			return result;
		}

		// Method GetDatabase
		public IDataSource GetDatabase()
		{
			IDataSource result = connection;
			return result;
		}

		// Method Release
		public void Release(IDocumentContext document)
		{
			if (parentProvider != null)
			{
				parentProvider.Release(document);
			}
		}

		// Method ResolveScriptPath
		protected internal string ResolveScriptPath(string script, bool isSchema)
		{
			// A name containing a dot is used as given. Otherwise an extension is added: for
			// example, "Orders" gives ".../Orders.rsd" when isSchema is true and ".../Orders.rsb"
			// when it is false, while "Orders.rsd" stays as is.
			string path;
			if (script.IndexOf('.') >= 0)
			{
				path = CombinePath(connection.GetLogFileLocation(), script);
			}
			else
			{
				path = CombinePath(connection.GetLogFileLocation(), script) + (isSchema ? ".rsd" : ".rsb");
			}
			return path;
		}

		// Method GetTargetName
		protected internal static string GetTargetName(ParsedStatement statement, int commandType)
		{
			// For command type 4 the name comes from an alter or drop model, else from the third
			// part of the parsed source identifier, with "" when there are fewer than three parts.
			// Other command types use the statement's table name, or "" when there is no
			// statement.
			string result;
			if (commandType == 4)
			{
				if (statement.AsAlterModel() != null)
				{
					result = statement.AsAlterModel().GetTableName();
				}
				else if (statement.AsDropModel() != null)
				{
					result = statement.AsDropModel().GetTableName();
				}
				else
				{
					string[] parts = SqlParser.ParseIdentifier(new CommandParser(statement.GetSourceText()));
					if (parts.Length >= 3)
					{
						result = parts[2];
					}
					else
					{
						result = "";
					}
				}
			}
			else if (statement.GetStatement() != null)
			{
				result = statement.GetStatement().GetTableName();
			}
			else
			{
				result = "";
			}
			return result;
		}

		// Method FilterIgnoredTypes
		protected internal string FilterIgnoredTypes(string type)
		{
			// Returns null to drop a type and the input unchanged to keep it. The setting is
			// lowercased and split on commas once. For example, "Blob,Clob" drops "BLOB" because
			// the type is lowercased before the lookup, and "*" drops every type. An empty or
			// missing setting leaves the list empty, so every type is kept.
			string filtered = type;
			if (ignoredTypes == null)
			{
				ignoredTypes = new RowList<string>();
				string setting = connection.GetStringSetting("ignoretypes");
				if (setting != null && !setting.Equals(""))
				{
					setting = setting.ToLower();
					try
					{
						string[] types = KeywordHelper.Split(setting, ',');
						for (int i = 0; i < types.Length; i++)
						{
							ignoredTypes.Add(types[i]);
						}
					}
					catch (Exception ex)
					{
						// A split failure is reported as an invalid connection property that
						// quotes the lowercased setting.
						throw ErrorFactory.Wrap("InvalidConnectionProperty", "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].", ex, new object[]
						{
							setting
						});
					}
				}
			}
			if (ignoredTypes.GetCount() > 0 && (ignoredTypes.Contains("*") || ignoredTypes.Contains(type.ToLower())))
			{
				filtered = null;
			}
			string result = filtered;
			return result;
		}

		// Method GetTypeMapper
		protected internal ScriptRegistry GetTypeMapper()
		{
			if (scriptRegistry == null)
			{
				string plataform;
				// The registry is picked once; it falls back to "GaltaLor" when default scripts
				// are forced or the connection schema is empty.
				if (connection.IsOptionEnabled(CacheFeature.UseDefaultScripts))
				{
					plataform = "GaltaLor";
				}
				else
				{
					plataform = connection.GetSchema();
					if (KeywordHelper.IsNullOrEmpty(plataform))
					{
						plataform = "GaltaLor";
					}
				}
				scriptRegistry = ScriptRegistry.GetForProduct(plataform);
			}
			ScriptRegistry result = scriptRegistry;
			return result;
		}

		// Method BuildParameters
		protected internal ConfigSection BuildParameters(CommandRequest request, ColumnBinder parameters)
		{
			// Values are built only for command type 4 or retryable statements; any other request
			// gets an empty section. The target table comes from an alter or drop model, or from a
			// three-part parsed identifier. If parsing throws or yields fewer than three parts,
			// the whole source text is used as the table name.
			ParsedStatement statement = request.GetStatement();
			ConfigSection values = new ConfigSection();
			if (request.GetCommandType() == 4 || statement.IsRetryable())
			{
				ValueConverter formatter = connection.GetNumberFormatter();
				ValueConverter parser = connection.GetDateFormatter();
				ClientInfo table = null;
				if (statement.AsAlterModel() != null || statement.AsDropModel() != null)
				{
					table = statement.GetStatement().GetTableIdentifier();
				}
				else
				{
					string[] parts = null;
					try
					{
						parts = SqlParser.ParseIdentifier(new CommandParser(statement.GetSourceText()));
					}
					catch (Exception)
					{
						table = new ClientInfo(statement.GetSourceText());
					}
					if (table == null && parts.Length >= 3)
					{
						table = new ClientInfo(parts[0], parts[1], parts[2]);
					}
					else if (table == null)
					{
						table = new ClientInfo(statement.GetSourceText());
					}
				}
				ProcedureParameterInfo[] found = new ProcedureParameterInfo[0];
				ProcedureParameterList inputs = new ProcedureParameterList();
				try
				{
					// A lookup failure is logged and leaves no known inputs, so every parameter
					// then uses the default data type 16 and length 255.
					found = connection.GetSpecialColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
				}
				catch (Exception ex)
				{
					connection.LogException(ex, 0);
				}
				ProcedureParameterInfo[] candidates = found;
				for (int i = 0; i < candidates.Length; i++)
				{
					ProcedureParameterInfo candidate = candidates[i];
					// Only special columns with parameter type 1 or 2 are kept as inputs for the
					// type lookup.
					if (1 == candidate.GetParameterType() || 2 == candidate.GetParameterType())
					{
						inputs.Add(candidate);
					}
				}
				for (int j = 0; parameters != null && j < parameters.GetCount(); j++)
				{
					ColumnValue parameter = parameters.GetAt(j);
					if (parameter.GetName() != null && parameter.GetValue() != null)
					{
						// Parameters with a null name or value are skipped. The lookup uses the
						// part before '#', so "Id#2" takes its type from input "Id" but is stored
						// under "Id#2".
						int hashIndex = parameter.GetName().IndexOf('#');
						string name = (hashIndex > -1) ? parameter.GetName().Substring(0, hashIndex) : parameter.GetName();
						int inputIndex = inputs.IndexOf(name);
						int dataType = 16;
						int length = 255;
						if (inputIndex > -1)
						{
							ProcedureParameterInfo input = inputs.Get(inputIndex);
							dataType = input.GetDataType();
							length = input.GetLength();
						}
						object value = parameter.GetValue();
						string text = value.ToString();
						if (value is string)
						{
							// For these data types the string is parsed by the date converter and
							// re-rendered by the number converter. If parsing or formatting
							// throws, the text stays the original string.
							if (7 == dataType || 8 == dataType || 15 == dataType || 6 == dataType)
							{
								try
								{
									object parsed = parser.Parse((string)value, dataType, length);
									text = formatter.Format(parsed);
								}
								catch (Exception)
								{
								}
							}
							else
							{
								text = (string)value;
							}
							values.Set(parameter.GetName(), text);
						}
						else if (value is IValueTree)
						{
							// Array values expand to one entry per element under the '#'-stripped
							// name. For example, a parameter "Ids" with 3 array_value entries sets
							// Ids#1, Ids#2 and Ids#3.
							IValueTree tree = (IValueTree)value;
							int count = tree.GetCount("array_value");
							for (int k = 0; k < count; k++)
							{
								values.Set(string.Concat(new object[]
								{
									name,
									"#",
									k + 1
								}), tree.GetValue("array_value", k));
							}
						}
						else
						{
							text = formatter.Format(parameter.GetValue());
							values.Set(parameter.GetName(), text);
						}
					}
				}
			}
			ConfigSection result = values;
			return result;
		}

		// Method ExecuteCommand
		protected virtual IRowSet ExecuteCommand(IDocumentContext document, CommandRequest request, ColumnBinder parameters, int flags, string script, ConfigSection settings)
		{
			// Action stays 0 for command type 4 and retryable statements. Otherwise update and
			// update-select map to 2, insert and insert-select to 1, delete to 3, upsert to 4, and
			// any other kind to 0.
			int action = 0;
			int commandType = request.GetCommandType();
			ParsedStatement statement = request.GetStatement();
			if (commandType != 4 && !statement.IsRetryable())
			{
				if (statement.GetKind() == ParameterKind.Update || statement.GetKind() == ParameterKind.UpdateSelect)
				{
					action = 2;
				}
				else if (statement.GetKind() == ParameterKind.Insert || statement.GetKind() == ParameterKind.InsertSelect)
				{
					action = 1;
				}
				else if (statement.GetKind() == ParameterKind.Delete)
				{
					action = 3;
				}
				else if (statement.GetKind() == ParameterKind.Upsert)
				{
					action = 4;
				}
			}
			IResultState state = null;
			try
			{
				ColumnSet columns = connection.GetApiCallColumns();
				CommandRequest rewritten = ConnectionParser.ApplyColumns(request, columns);
				// A bucket source is created anew on each call from the type stored in the
				// connection option. With no type, or when expansion returns null or no buckets,
				// one plain result state is used.
				Type type = (Type)connection.GetOption(CacheFeature.BucketSourceType);
				IBucketSource bucketSource = (type == null) ? null : ((IBucketSource)Activator.CreateInstance(type));
				if (bucketSource == null)
				{
					state = CreateResultState(document, rewritten, parameters, flags, action, script, settings);
				}
				else
				{
					CommandRequest[] buckets = bucketSource.Expand(connection, rewritten);
					if (buckets != null && buckets.Length > 0)
					{
						state = new BucketResultState(this, document, buckets, parameters, flags, action, script, settings);
					}
					else
					{
						state = CreateResultState(document, rewritten, parameters, flags, action, script, settings);
					}
				}
				IRowSet result = CreateRowSet(request, flags, state);
				return result;
			}
			catch (Exception)
			{
				// If anything fails after the state was created, including CreateRowSet, the state
				// is closed before the exception is rethrown.
				if (state != null)
				{
					state.Close();
				}
				throw;
			}
		}

		// Method CreateRowSet
		protected internal IRowSet CreateRowSet(CommandRequest request, int flags, IResultState state)
		{
			ParsedStatement statement = request.GetStatement();
			// Schema queries skip everything below and return a started reader over the state.
			if (ConnectionParser.IsSchemaQuery(request, connection))
			{
				SchemaQueryReader reader = new SchemaQueryReader(connection, state, statement);
				reader.Start();
				return reader;
			}
			ClientInfo table = GetTableIdentifier(statement, request.GetCommandType());
			int affectedRows = -1;
			if (table == null)
			{
				table = new ClientInfo("DUMMY");
			}
			RowList<IValueTree> rows = null;
			IPartInfo parts = null;
			// A store reader supplies part info, and only when it has parts; rows then stays null.
			// Other states supply their rows directly.
			if (state is IStoreReader)
			{
				if (state.HasParts())
				{
					parts = ((IStoreReader)state).GetPartInfo();
				}
			}
			else
			{
				rows = state.GetRows();
			}
			// On a state error the rows become an empty list. Affected rows becomes 0 for
			// procedure, query or load statements and stays -1 otherwise.
			Exception error = state.GetError();
			if (error != null)
			{
				rows = new RowList<IValueTree>();
				if (statement.GetStatement() != null && (statement.AsProcedureModel() != null || statement.AsQueryStatement() != null || statement.AsLoadStatement() != null))
				{
					affectedRows = 0;
				}
			}
			// A last-result query returns its own plan with a summed count, bypassing all row
			// mapping below.
			SelectPlan lastResult = GetLastResultInfo(statement.GetStatement(), table, request.GetScriptName());
			if (lastResult != null)
			{
				return lastResult;
			}
			RowList<IValueTree> schemaRows = state.GetSchemaRows();
			// A first row with "@affectedrows" holds metadata rather than data. For example, "5"
			// sets affectedRows to 5 and the row is removed; a value that does not parse falls
			// back to -1.
			if (rows != null && rows.GetCount() > 0)
			{
				string text = rows.Get(0).GetString("@affectedrows");
				if (!KeywordHelper.IsNullOrEmpty(text))
				{
					affectedRows = KeywordHelper.ParseInt(text, -1);
					rows.RemoveAt(0);
				}
			}
			ColumnMap<string, ColumnSet> columnMap = null;
			bool keyColumnsOnly = connection.GetBoolOption(CacheFeature.UseKeyColumnsOnly, false);
			RestrictionBag select;
			RowMapper mapper;
			// Schema rows from the state take precedence: columns and the select are derived from
			// them instead of from the statement.
			if (schemaRows != null && schemaRows.GetCount() > 0)
			{
				ColumnInfo[] columns = SchemaBuilder.GetColumnInfos(connection, table.GetName(), schemaRows);
				select = SchemaBuilder.BuildSelect(columns, table, false, statement.GetStatement());
				mapper = new SchemaRowMapper(select.GetColumnNames(), columns);
			}
			else
			{
				if (statement.AsSelectModel() != null)
				{
					columnMap = connection.GetMetadataMap(statement.GetStatement());
					if (statement.AsSelectModel().IsSelectAll())
					{
						select = SelectExpander.Expand(statement, columnMap, null).AsSelectModel();
					}
					else
					{
						select = statement.AsSelectModel();
					}
				}
				else if (statement.AsTableModel() != null)
				{
					keyColumnsOnly = true;
					columnMap = connection.GetMetadataMap(statement.GetStatement());
					StringBuffer deleteBy = new StringBuffer();
					// rows is null when the reader returned parts; then no DELETEBY columns are read.
					if (rows != null && rows.GetCount() > 0)
					{
						string text = rows.Get(0).GetString("DELETEBY");
						if (!KeywordHelper.IsNullOrEmpty(text))
						{
							string[] keyColumns = KeywordHelper.SplitTrimmed(text, true, ',');
							for (int i = 0; i < keyColumns.Length; i++)
							{
								string keyColumn = keyColumns[i];
								if (deleteBy.GetLength() > 0)
								{
									deleteBy.Append(", ");
								}
								deleteBy.Append("[").Append(keyColumn).Append("]");
							}
						}
					}
					string tableName = table.GetName();
					if (deleteBy.GetLength() > 0)
					{
						select = ParsedStatement.Parse("SELECT " + deleteBy.ToString() + " FROM [" + tableName + "]").AsSelectModel();
					}
					else
					{
						select = SchemaBuilder.BuildTableSelect(columnMap.Get(tableName.ToLower()), tableName, true, statement.GetStatement()).AsSelectModel();
					}
				}
				else
				{
					// Any other statement records its rows and count in the metadata cache and
					// returns an empty plan carrying only the affected-row count.
					UpdateMetadata(table, rows, affectedRows, request.GetScriptName());
					select = null;
					rows = null;
					SelectPlan emptyPlan = new SelectPlan(connection, select, rows);
					emptyPlan.SetAffectedRows(affectedRows);
					return emptyPlan;
				}
				mapper = new StatementRowMapper(connection, select, columnMap, keyColumnsOnly);
			}
			ResultPlan plan;
			if (parts != null)
			{
				// Parts give a paged plan. Rows give a select plan with strict types off and type
				// conversion on by default, and DISTINCT taken from the statement.
				plan = new PagedSelectPlan(connection, select, parts);
			}
			else
			{
				SelectPlan selectPlan = new SelectPlan(connection, select, rows);
				bool strictTypes = connection.GetBoolOption(CacheFeature.StrictColumnTypes, false);
				bool convertTypes = connection.GetBoolOption(CacheFeature.ConvertColumnTypes, true);
				selectPlan.SetStrict(strictTypes);
				selectPlan.SetConvertTypes(convertTypes);
				selectPlan.SetDistinct(statement.GetStatement() != null && statement.GetStatement().IsDistinct());
				plan = selectPlan;
			}
			plan.SetMapper(mapper);
			plan.SetAffectedRows(affectedRows);
			plan.SetIgnoreTypeErrors(connection.GetStringSetting("ignoretypeerrors"));
			plan.SetColumnMap(columnMap);
			// Prefetch stays -1 unless the flags allow it, in which case the PrefetchCount option
			// is used with a default of 5.
			int prefetch = -1;
			if (ExecutionFlags.SupportsPrefetch(flags))
			{
				prefetch = connection.GetIntOption(CacheFeature.PrefetchCount, 5);
			}
			IRowSet rowSet = new ResultBuilder(connection, plan).WithSource(state, prefetch).Build();
			rowSet.SetState(this);
			return rowSet;
		}

		// Method GetLastResultInfo
		private SelectPlan GetLastResultInfo(CommandBase node, ClientInfo table, string scriptName)
		{
			// Reads the LastResultInfo table and sums the AffectedRows value of each row that has
			// an integer there. Rows without one count 1 when Success is true. For example, rows
			// with 3 and 2 give 5, and with no AffectedRows column, two true and one false Success
			// give 2.
			SelectPlan result;
			if (ConnectionParser.IsLastResultQuery(node))
			{
				DbSession session = connection.GetCommandBuilder();
				ClientInfo lastResultTable = new ClientInfo("LastResultInfo");
				IDocumentContext document = null;
				IRowSet rowSet = null;
				int affectedRows = 0;
				try
				{
					document = session.CreateDocument(lastResultTable);
					rowSet = session.GetProvider(lastResultTable).ExecuteQuery(document, null, 0);
					ColumnSet columns = new ColumnSet(rowSet.GetColumns());
					int successIndex = columns.IndexOf("Success", (string)null);
					int affectedIndex = columns.IndexOf("AffectedRows", (string)null);
					while (rowSet.MoveNext())
					{
						// A plain object is a placeholder that is never an int, so rows without an
						// AffectedRows column fall through to the Success check.
						object affected = new object();
						if (affectedIndex >= 0)
						{
							affected = rowSet.GetValueAs(affectedIndex, 11);
						}
						if (affected is int)
						{
							affectedRows += (int)affected;
						}
						else if (successIndex >= 0)
						{
							object success = rowSet.GetValueAs(successIndex, 3);
							if (success is bool && (bool)success)
							{
								affectedRows++;
							}
						}
					}
				}
				finally
				{
					// The row set is closed and the document detached even when the query fails.
					if (rowSet != null)
					{
						rowSet.CloseSource();
					}
					if (document != null)
					{
						document.Detach();
					}
				}
				SelectPlan plan = new SelectPlan(connection, null, null);
				plan.SetAffectedRows(affectedRows);
				UpdateMetadata(table, null, affectedRows, scriptName);
				result = plan;
			}
			else
			{
				result = null;
			}
			return result;
		}

		// Method GetTableIdentifier
		private ClientInfo GetTableIdentifier(ParsedStatement statement, int commandType)
		{
			// Resolves the table the same way as GetTargetName but returns a ClientInfo, using
			// "DUMMY" where that method returns an empty string.
			ClientInfo result;
			if (commandType == 4)
			{
				string[] parts = SqlParser.ParseIdentifier(new CommandParser(statement.GetSourceText()));
				if (parts.Length >= 3)
				{
					result = new ClientInfo(parts[2]);
				}
				else
				{
					result = new ClientInfo("DUMMY");
				}
			}
			else if (statement.GetStatement() != null)
			{
				result = statement.GetStatement().GetTableIdentifier();
			}
			else
			{
				result = new ClientInfo("DUMMY");
			}
			return result;
		}

		// Method UpdateMetadata
		private void UpdateMetadata(ClientInfo table, RowList<IValueTree> rows, int affectedRows, string scriptName)
		{
			IMetadataStore store = connection.GetMetadataCache();
			store.Update(table, scriptName, rows, affectedRows);
		}

		// Method ExecuteScript
		protected internal RowList<IValueTree> ExecuteScript(IDocumentContext document, CommandRequest request, ColumnBinder parameters, int flags, object target, ConfigSection settings, int action, ScriptMode mode)
		{
			// Runs the script through a retrying reader over the part queue. The first collected
			// error is thrown; otherwise the queue's rows are returned.
			ColumnCollection2 items = new ColumnCollection2();
			ScriptCall call = new ScriptCall(document, request, parameters, flags, target, action, mode, settings);
			IEntryTree entries = GetOperations().CreateEntries(call, items);
			IPartQueue queue = CreatePartQueue(entries, target, settings);
			RetryingReader reader = new RetryingReader(connection, queue);
			reader.Execute();
			RowList<RetryException> errors = reader.GetErrors();
			if (errors.GetCount() > 0)
			{
				throw errors.Get(0);
			}
			RowList<IValueTree> result = queue.ReadRows();
			return result;
		}

		// Method GetDefaultCatalog
		protected internal string GetDefaultCatalog(string catalog)
		{
			// Only null falls back to the connection's catalog; an empty string is returned as is.
			string result;
			if (catalog == null)
			{
				catalog = connection.GetCatalog();
			}
			result = catalog;
			return result;
		}

		// Method GetDefaultSchema
		protected internal string GetDefaultSchema(string schema)
		{
			// Only null falls back to the connection's schema; an empty string is returned as is.
			string result;
			if (schema == null)
			{
				schema = connection.GetSchema();
			}
			result = schema;
			return result;
		}

		// Method CombinePath
		protected internal static string CombinePath(string basePath, string relativePath)
		{
			// Drops one trailing "/" and then a trailing "db.rsc" from the base before joining.
			// For example, ("/data/", "Orders.rsd") gives "/data/Orders.rsd", a relative path
			// starting with "/" is appended directly, and an empty base returns the relative path.
			if (basePath.EndsWith("/"))
			{
				basePath = basePath.Substring(0, basePath.Length - 1);
			}
			if (basePath.EndsWith("db.rsc"))
			{
				basePath = basePath.Substring(0, basePath.Length - "db.rsc".Length);
			}
			string result;
			if (relativePath.StartsWith("/"))
			{
				result = basePath + relativePath;
			}
			else if (!KeywordHelper.IsNullOrEmpty(basePath))
			{
				result = basePath + "/" + relativePath;
			}
			else
			{
				result = relativePath;
			}
			return result;
		}

		// Method SetMapping
		protected internal static void SetMapping(RowList<string> mappings, string key, string value)
		{
			// Mappings are a flat list of key/value pairs. An empty key or value is ignored. An
			// existing key, matched case-insensitively, has its value replaced at index + 1;
			// otherwise the pair is appended.
			if (KeywordHelper.IsNullOrEmpty(key) || KeywordHelper.IsNullOrEmpty(value))
			{
				return;
			}
			if (mappings == null)
			{
				mappings = new RowList<string>();
			}
			int index = IndexOfMapping(mappings, key);
			if (index > -1)
			{
				mappings.Set(index + 1, value);
			}
			else
			{
				mappings.Add(key);
				mappings.Add(value);
			}
		}

		// Method IndexOfMapping
		protected internal static int IndexOfMapping(RowList<string> mappings, string key)
		{
			// Steps by two so only keys are compared. For example, ["a","1","b","2"] with key "B"
			// returns 2, and a missing key returns -1.
			int count = mappings.GetCount();
			int i = 0;
			while (i < count)
			{
				string text = mappings.Get(i);
				if (key.Equals(text, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
				i += 2;
			}
			return -1;
		}

		// Method CreatePartQueue
		public virtual IPartQueue CreatePartQueue(IEntryTree entries, object target, ConfigSection settings)
		{
			// Default queue reads parts directly; subclasses can override it to change how parts
			// are fetched.
			IPartQueue result = new DirectReader(GetOperations(), entries, target, settings);
			return result;
		}

		// Method CreatePagedPartQueue
		internal virtual IPartQueue CreatePagedPartQueue(IEntryTree entries, object target, CommandRequest request, ConfigSection settings, PageOptions options)
		{
			// The UseStreamingReader option, off by default, selects a streaming reader; otherwise
			// a paged reader that also receives the request is used.
			IPartQueue result;
			if (connection.GetBoolOption(CacheFeature.UseStreamingReader, false))
			{
				result = new StreamingReader(GetOperations(), entries, target, settings, options);
			}
			else
			{
				result = new PagedReader(GetOperations(), entries, target, settings, request, options);
			}
			return result;
		}

		// Method CreatePagedState
		internal IResultState CreatePagedState(CommandRequest request, ScriptCall call)
		{
			// The strategy option falls back to PagingStrategy.Default. Single-page states get
			// entries with no item collection, while buffered and streamed states each get a fresh
			// one.
			PagingStrategy strategy = (PagingStrategy)connection.GetOptionOrDefault(CacheFeature.PagingStrategy, (object)PagingStrategy.Default);
			int mode = strategy.Select(connection, request);
			IEntryTree entries;
			IResultState result;
			if (mode == PagingStrategy.SinglePage)
			{
				entries = GetOperations().CreateEntries(call, null);
				result = new SinglePageState(this, connection, entries, call.GetDocument(), call.GetRequest(), call.GetParameters(), call.GetTarget(), call.GetSettings());
			}
			else if (mode == PagingStrategy.Buffered)
			{
				ColumnCollection2 items = new ColumnCollection2();
				entries = GetOperations().CreateEntries(call, items);
				result = new BufferedPageState(this, connection, entries, call.GetDocument(), call.GetRequest(), call.GetParameters(), call.GetTarget(), call.GetSettings());
			}
			else
			{
				ColumnCollection2 items = new ColumnCollection2();
				entries = GetOperations().CreateEntries(call, items);
				result = new StreamedPageState(this, connection, entries, call.GetDocument(), call.GetRequest(), call.GetParameters(), call.GetTarget(), call.GetSettings());
			}
			return result;
		}

		// Method CreateResultState
		internal IResultState CreateResultState(IDocumentContext document, CommandRequest request, ColumnBinder parameters, int flags, int action, string script, ConfigSection settings)
		{
			// With SplitPagedQueries on, a select with restrictions uses only the paged state. Any
			// other request combines a paged state with a single-page state. With it off, a
			// ParallelPageCount above 0 together with a ParallelLevel above 1 gives a parallel
			// state; otherwise a plain paged state is used.
			ScriptCall call = new ScriptCall(document, request, parameters, flags, script, action, ScriptMode.Query, settings);
			if (connection.IsOptionEnabled(CacheFeature.SplitPagedQueries))
			{
				RestrictionBag select = request.GetStatement().AsSelectModel();
				if (select != null && select.GetCount() > 0)
				{
					return CreatePagedState(request, call);
				}
				PageState pagedState = (PageState)CreatePagedState(request, call);
				IEntryTree entries = GetOperations().CreateEntries(call, null);
				PageState singleState = new SinglePageState(this, connection, entries, call.GetDocument(), call.GetRequest(), call.GetParameters(), call.GetTarget(), call.GetSettings());
				return new PagedDataProvider(connection, pagedState, singleState);
			}
			else
			{
				if (connection.GetIntOption(CacheFeature.ParallelPageCount, 0) > 0 && (connection.GetIntSetting("ParallelLevel", 0) > 1))
				{
					IEntryTree entries = GetOperations().CreateEntries(call, null);
					return new ParallelPageState(this, connection, entries, call.GetDocument(), call.GetRequest(), call.GetParameters(), call.GetAction(), call.GetTarget(), call.GetSettings(), call.GetMode());
				}
				return CreatePagedState(request, call);
			}
		}

		// Method GetOperations
		internal ScriptEngine GetOperations()
		{
			// The engine is created on the first call and reused for the provider's lifetime.
			if (scriptEngine == null)
			{
				scriptEngine = new ScriptEngine(factory, this);
			}
			ScriptEngine result = scriptEngine;
			return result;
		}
	}
}
