/*
 * Implements a provider layer over a MongoConnection that runs SQL-like commands and turns their
 * rows into cached result sets, plus the helpers around it. ProviderBase2 resolves schema file
 * paths, column types and the dialect from connection settings and caches them lazily. It runs
 * commands through retrying command contexts or page readers, and it climbs an owner chain to find
 * the statement that issued the request. The other types supply a flush-on-overflow batch queue,
 * SQL dialect builders with type-format parsing, statements that answer queries against a DUAL
 * table or a system-table provider, an always-empty result set, and an operation that runs a query
 * and writes column metadata and rows into a document.
 */
using System;

namespace DataProvider
{
    /// <summary>
    /// Base for concrete providers, which implement the abstract connection and metadata members;
    /// the helpers here assume SetConnection has been called, because nearly all of them
    /// dereference Connection.
    /// </summary>
    internal abstract class ProviderBase2 : Database, IMetaDataListener, IQueryRunner
    {
		/// <summary>
		/// Optional wrapped database: when it is set, connection changes and ExecuteRequest are
		/// forwarded to it, and the constructor registers this instance as its owner.
		/// </summary>
		protected internal Database Parent;
		/// <summary>
		/// Next link in the owner chain that FindStatement climbs to find the issuing statement.
		/// </summary>
		protected internal IMetaDataListener Owner;
		/// <summary>
		/// Assigned only through SetConnection; the settings, logging and path helpers below throw
		/// NullReferenceException until then.
		/// </summary>
		protected internal MongoConnection Connection;
		/// <summary>
		/// Built on the first GetDialect call and reused for the lifetime of this instance.
		/// </summary>
		private DialectFactory dialectFactory;
		private IDataSession session;
		/// <summary>
		/// -1 means the "maxprecision" setting has not been read yet, and 0 means it is unset or
		/// unusable; only positive values override precision.
		/// </summary>
		private int maxPrecision = -1;
		/// <summary>
		/// Stays null until MapIgnoredType first reads the "ignoretypes" setting. After that it
		/// holds the lowercased entries, or no entries at all.
		/// </summary>
		private ItemList<string> ignoredTypes = null;
		public abstract bool IsConnected();
		public abstract void SetReadOnly(bool readOnly);
		public abstract void Connect();
		public abstract void Disconnect();
		public abstract void Commit();
		public abstract int GetTimeout();
		public abstract void SetTimeout(int timeout);
		public abstract void Rollback();
		public abstract string[] GetTableNames();
		public abstract SchemaInfo[] GetTables(string catalog);
		public abstract TableInfo[] GetColumns(string catalog, string schema, string table);
		public abstract TableInfo[] GetIndexes(string catalog, string schema, string table);
		public abstract ColumnInfo[] GetColumnSchema(string catalog, string schema, string table);
		public abstract IndexInfo[] GetPrimaryKeys(string catalog, string schema, string table);
		public abstract ProcedureInfo[] GetStatistics(string catalog, string schema, string procedure);
		public abstract ParameterInfo2[] GetProcedures(string catalog, string schema, string procedure);
		public abstract IRecordCursor ExecuteQuery(CommandRequest request, QueryParameters parameters, int offset);
		public abstract void ClearCache();
		public abstract void Initialize();
		public abstract void Verify();
		/// <summary>
		/// Registering this instance as the parent's owner lets a provider that receives a request
		/// walk from the parent up through this instance to the statement.
		/// </summary>
		protected internal ProviderBase2(Database parent)
		{
			Parent = parent;
			bool flag = Parent == null;
			if (!flag)
			{
				Parent.SetOwner(this);
			}
		}
		public void SetOwner(IMetaDataListener owner)
		{
			Owner = owner;
		}
		public IMetaDataListener GetOwner()
		{
			IMetaDataListener result = Owner;
			return result;
		}
		/// <summary>
		/// The cast makes any source that is not a MongoConnection throw InvalidCastException
		/// before the parent is updated; the parent receives the same source, so both layers share
		/// one connection.
		/// </summary>
		public virtual void SetConnection(IDataSource source)
		{
			Connection = (MongoConnection)source;
			bool flag = Parent == null;
			if (!flag)
			{
				Parent.SetConnection(source);
			}
		}
		/// <summary>
		/// CreateResultSet reads the schema mode from these options, so a connection must be
		/// present.
		/// </summary>
		public ProviderOptions2 GetConnectionInfo()
		{
			ProviderOptions2 result = Connection.GetNativeDriver();
			return result;
		}
		public Database GetParent()
		{
			Database result = Parent;
			return result;
		}
		/// <summary>
		/// Without a parent there is nothing to delegate to, and null is returned instead of a
		/// cursor.
		/// </summary>
		public virtual IRecordCursor ExecuteRequest(CommandRequest request)
		{
			IRecordCursor result;
			bool flag = Parent == null;
			if (!flag)
			{
				result = Parent.ExecuteRequest(request);
			}
			else
			{
				result = null;
			}
			return result;
		}
		public ItemList<IPropertyBag> ExecuteFile(string name, bool isScript)
		{
			ColumnConverter options = new ColumnConverter();
			options.f("@info", "1");
			string path = ResolveSchemaPath(name, isScript);
			ItemList<IPropertyBag> rows = this.ExecuteCommand(null, null, 0, path, options, 1, ExecutionMode.Script);
			return rows;
		}
		/// <summary>
		/// Same execution path as ExecuteFile, but the command text is passed through as is instead
		/// of being resolved to a file path.
		/// </summary>
		public ItemList<IPropertyBag> ExecuteSql(string command)
		{
			ColumnConverter options = new ColumnConverter();
			options.f("@info", "1");
			ItemList<IPropertyBag> rows = this.ExecuteCommand(null, null, 0, command, options, 1, ExecutionMode.Script);
			return rows;
		}
		/// <summary>
		/// Bulk work bypasses the command contexts and goes straight to the runner the connection
		/// hands back from GetErrorHandler.
		/// </summary>
		public IMetadataSource ExecuteBulk(CommandRequest request)
		{
			IQueryRunner runner = Connection.GetErrorHandler();
			IMetadataSource result = runner.ExecuteBulk(request);
			return result;
		}
		public IDataSource GetConnection()
		{
			IDataSource result = Connection;
			return result;
		}
		/// <summary>
		/// A name that already contains a dot keeps its own extension. Otherwise ".rsd" is appended
		/// for scripts and ".rsb" for everything else, so "orders" run as a script resolves to
		/// "orders.rsd" under the schema location.
		/// </summary>
		protected internal string ResolveSchemaPath(string name, bool isScript)
		{
			string path;
			bool flag = name.IndexOf('.') < 0;
			if (!flag)
			{
				path = CombinePath(Connection.GetSchemaLocation(), name);
			}
			else
			{
				path = CombinePath(Connection.GetSchemaLocation(), name) + (isScript ? ".rsd" : ".rsb");
			}
			return path;
		}
		/// <summary>
		/// Request type 4 takes the table from by(), then bE(), then the third dotted part of the
		/// statement text, and gives "" when fewer than three parts exist. Every other request type
		/// uses K(), or gives "" when K() is null.
		/// </summary>
		protected internal static string ResolveTableName(CommandText statement, int requestType)
		{
			IdentifierInput input;
			string[] parts;
			string result;
			bool flag = !(requestType == 4);
			if (!flag)
			{
				flag = statement.by() == null;
				if (!flag)
				{
					result = statement.by().iS();
				}
				else
				{
					flag = statement.bE() == null;
					if (!flag)
					{
						result = statement.bE().I();
					}
					else
					{
						input = new IdentifierInput(statement.q());
						parts = IdentifierParser.I(input);
						flag = parts.Length >= 3;
						if (!flag)
						{
							result = "";
						}
						else
						{
							result = parts[2];
						}
					}
				}
			}
			else
			{
				flag = statement.K() != null;
				if (!flag)
				{
					result = "";
				}
				else
				{
					result = statement.K().I();
				}
			}
			return result;
		}
		/// <summary>
		/// Gives the size string to report for a column. A missing or non-positive size becomes the
		/// connection's default column size when ColumnDefinitionBuilder.W(typeName, "string")
		/// holds. A positive maxprecision setting then overrides the result for decimal, double and
		/// float, whatever the column's own size.
		/// </summary>
		protected internal string FormatPrecision(string size, string typeName)
		{
			string result = size;
			int parsed;
			string setting, formatted;
			bool flag;
			try
			{
				parsed = 0;
				// A non-numeric size makes int.Parse throw, which the empty catch swallows, so the
				// original size is kept and the max-precision step below still runs.
				flag = size == null || !(size.Length > 0);
				if (!flag)
				{
					parsed = int.Parse(result);
				}
				flag = parsed > 0 || !ColumnDefinitionBuilder.W(typeName, "string");
				if (!flag)
				{
					result = "" + Connection.GetDefaultColumnSize();
				}
			}
			catch (Exception)
			{
			}
			flag = !(maxPrecision == -1);
			if (!flag)
			{
				setting = Connection.GetSetting("maxprecision");
				// Storing 0 before parsing means a bad setting throws only on the first call;
				// later calls see 0 and skip both the read and the override.
				maxPrecision = 0;
				flag = setting == null || setting.Equals("");
				if (!flag)
				{
					try
					{
						maxPrecision = NumberParser.s(setting);
					}
					catch (Exception)
					{
						string code = "InvalidConnectionProperty";
						string message = "Incorrect value for the connection property Max Precision. It requires an integer. The following value was provided: {0}.";
						object[] args = new object[1];
						args[0] = (object)setting;
						throw CacheErrors.W(code, message, args);
					}
				}
			}
			// With maxprecision=38, a "Decimal" column of size "10" is lowercased to "decimal" and
			// reported as "38", while a "string" column keeps "10".
			flag = maxPrecision <= 0;
			if (!flag)
			{
				typeName = typeName.ToLower();
				flag = !typeName.Equals("decimal") && !typeName.Equals("double") && !typeName.Equals("float");
				if (!flag)
				{
					result = "" + maxPrecision;
				}
			}
			formatted = result;
			return formatted;
		}
		/// <summary>
		/// Maps a column type to "string" when the "ignoretypes" setting lists it, and returns any
		/// other type unchanged; a null type comes back as "string".
		/// </summary>
		protected internal string MapIgnoredType(string typeName)
		{
			string result = typeName;
			string setting;
			string[] types;
			int index;
			string mapped;
			bool flag = !(ignoredTypes == null);
			if (!flag)
			{
				// The list is created before the setting is read, so an empty or missing setting
				// is still read only once per instance.
				ignoredTypes = new ItemList<string>();
				setting = Connection.GetSetting("ignoretypes");
				flag = setting == null || setting.Equals("");
				if (!flag)
				{
					setting = setting.ToLower();
					try
					{
						// Entries come from NameUtil.Tg over the lowercased setting with a comma
						// separator; any failure there is reported as an invalid Ignore Types
						// property that carries the raw value.
						types = NameUtil.Tg(setting, ',');
						for (index = 0; index < types.Length; index++)
						{
							ignoredTypes.Add(types[index]);
						}
					}
					catch (Exception)
					{
						string code = "InvalidConnectionProperty";
						string message = "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].";
						object[] args = new object[1];
						args[0] = (object)setting;
						throw CacheErrors.W(code, message, args);
					}
				}
			}
			flag = ignoredTypes.G() <= 0;
			if (!flag)
			{
				// A "*" entry maps every type, including null, to "string"; otherwise the type's
				// lowercase form must appear in the list. With "int,date" set, "Date" maps to
				// "string" and "long" is kept.
				flag = !ignoredTypes.Contains("*") && (typeName == null || !ignoredTypes.Contains(typeName.ToLower()));
				if (!flag)
				{
					result = "string";
				}
			}
			flag = result != null;
			if (!flag)
			{
				result = "string";
			}
			mapped = result;
			return mapped;
		}
		/// <summary>
		/// The "MongoDB" dialect is used when the UseDefaultDialect bootstrap setting is on, or
		/// when NameUtil.qp holds for the connection's database name; otherwise the database name
		/// selects the dialect. The choice is made once and cached.
		/// </summary>
		protected internal DialectFactory GetDialect()
		{
			string name;
			DialectFactory result;
			bool flag = !(dialectFactory == null);
			if (!flag)
			{
				flag = !ProviderBootstrap.Settings.f(ConfigKey.UseDefaultDialect);
				if (!flag)
				{
					name = "MongoDB";
				}
				else
				{
					name = Connection.GetDatabaseName();
					flag = !NameUtil.qp(name);
					if (!flag)
					{
						name = "MongoDB";
					}
				}
				dialectFactory = DialectFactory.X(name);
			}
			result = dialectFactory;
			return result;
		}
		/// <summary>
		/// Classifies the statement, logs it when it differs from the owning statement's request,
		/// builds one row provider or a chained one per split part, and wraps the provider through
		/// CreateResultSet.
		/// </summary>
		protected virtual IRecordCursor ExecuteWithOptions(CommandRequest request, QueryParameters parameters, int offset, string command, ColumnConverter options)
		{
			int operation = 0;
			int requestType = request.f();
			CommandText statement = request.j();
			StatementBase owner;
			IRowProvider provider;
			RequestSplitter splitter;
			CommandRequest[] parts;
			IRecordCursor result;
			// Operation codes passed to the page readers: 2 for Delete, 1 for Update or Upsert, 3
			// for Insert, 4 for Merge, and 0 for anything else. Request type 4, or a statement
			// whose C() holds, always keeps 0.
			bool flag = requestType == 4 || statement.C();
			if (!flag)
			{
				flag = !(statement.E() == SqlTypeCode.Delete);
				if (!flag)
				{
					operation = 2;
				}
				else
				{
					flag = statement.E() != SqlTypeCode.Update && !(statement.E() == SqlTypeCode.Upsert);
					if (!flag)
					{
						operation = 1;
					}
					else
					{
						flag = !(statement.E() == SqlTypeCode.Insert);
						if (!flag)
						{
							operation = 3;
						}
						else
						{
							flag = !(statement.E() == SqlTypeCode.Merge);
							if (!flag)
							{
								operation = 4;
							}
						}
					}
				}
			}
			// The log entry at level 2 is written only when an owning statement exists and
			// NameUtil.TF rejects its request text paired with this statement's text.
			owner = this.FindStatement();
			flag = owner == null || statement == null;
			if (!flag)
			{
				flag = NameUtil.TF(owner.GetRequest().q(), statement.q());
				if (!flag)
				{
					MongoConnection connection = Connection;
					string format = "Executing query: [{0}].";
					object[] args = new object[1];
					args[0] = statement.q();
					connection.Log(MessageFormatter.j(format, args), 2);
				}
			}
			// A configured splitter may break the request into several requests. A null or empty
			// split, or no splitter, falls back to a single executor from CreateExecutor.
			splitter = (RequestSplitter)ProviderBootstrap.Settings.E(ConfigKey.RequestSplitter);
			flag = splitter != null;
			if (!flag)
			{
				provider = CreateExecutor(request, parameters, offset, operation, command, options);
			}
			else
			{
				parts = splitter.S(Connection, request);
				flag = parts == null || !(parts.Length > 0);
				if (!flag)
				{
					provider = new ChainedCursor(this, parts, parameters, offset, operation, command, options);
				}
				else
				{
					provider = CreateExecutor(request, parameters, offset, operation, command, options);
				}
			}
			// The request's statement, not the local variable, is passed so that CreateResultSet
			// sees the same CommandText the request carries.
			result = this.CreateResultSet(owner, request.j(), requestType, offset, provider);
			return result;
		}
		/// <summary>
		/// Builds the result set for a row provider. Query-like commands get column metadata, from
		/// the provider's columns, the connection's table map, a DELETEBY key list or a full
		/// query-metadata schema, and a rewritten statement that a schema visitor walks. Non-query
		/// commands become an affected-row result.
		/// </summary>
		protected internal CachedResultBase CreateResultSet(StatementBase statement, CommandText command, int requestType, int behavior, IRowProvider provider)
		{
			TableRef table = null;
			IdentifierInput input;
			string[] parts;
			ItemList<IPropertyBag> rows;
			bool fullSchema, needsMetadata;
			CommandText rewritten;
			IVisitor visitor;
			ItemList<IPropertyBag> schemaRows;
			string schemaMode;
			TypedHashtable<string, ScriptText> tables;
			ScriptText columns;
			TextBuilder keyList;
			string deleteBy, keyColumn, tableName;
			SchemaBuilder schemaBuilder;
			bool cacheResults, streamResults;
			int affected;
			SchemaUpdater updater;
			CachedResultBase result;
			// The table comes from the statement's K(), or for request type 4 from the third
			// dotted part of its text; when neither gives one, the placeholder "DUMMY" keeps later
			// table lookups from failing on null.
			bool flag = command.K() == null;
			if (!flag)
			{
				table = command.K().ic();
			}
			else
			{
				flag = !(requestType == 4);
				if (!flag)
				{
					input = new IdentifierInput(command.q());
					parts = IdentifierParser.I(input);
					flag = parts.Length < 3;
					if (!flag)
					{
						table = new TableRef(parts[2]);
					}
				}
			}
			flag = !(table == null);
			if (!flag)
			{
				table = new TableRef("DUMMY");
			}
			rows = provider.Rw();
			// A full schema is requested only for request type 1 when NameUtil.TT reads the
			// PropertyNames.L connection setting as true, with false as the default.
			fullSchema = requestType == 1 && NameUtil.TT(Connection.GetSetting(PropertyNames.L), false);
			needsMetadata = !fullSchema && (command.bE() != null || command.by() != null || command.K() == null);
			// Commands with no T(), bd() or bh() part, and that need neither metadata nor the full
			// schema, take the non-query path at the bottom.
			flag = command.T() == null && command.bd() == null && command.bh() == null && !needsMetadata && !fullSchema;
			if (!flag)
			{
				visitor = null;
				schemaRows = provider.RQ();
				// The schema mode defaults to the driver options. When the full schema is asked
				// for, or NameUtil.qp rejects that mode, missing provider schema rows clear the
				// mode to null, and present rows switch a full-schema request to "FullSchema".
				schemaMode = GetConnectionInfo().G();
				flag = NameUtil.qp(schemaMode) && !fullSchema;
				if (!flag)
				{
					flag = schemaRows != null;
					if (!flag)
					{
						schemaMode = null;
					}
					else
					{
						flag = !fullSchema;
						if (!flag)
						{
							schemaMode = "FullSchema";
						}
					}
				}
				flag = !NameUtil.qp(schemaMode);
				if (!flag)
				{
					flag = !needsMetadata;
					if (!flag)
					{
						// With no columns from the provider there is nothing to describe, so an
						// empty result with a count of 0 is returned early.
						columns = provider.Ry();
						flag = !(columns.s() == 0);
						if (!flag)
						{
							result = new CacheResult(0);
							return result;
						}
						tables = new TypedHashtable<string, ScriptText>();
						tables.Replace(table.A().ToLower(), columns);
						rewritten = SchemaUpdater.D(columns, table.A(), false);
					}
					else
					{
						// Without a metadata need the table map comes from the connection. A T()
						// that passes K() is rewritten with aliases, and a bd() part is rewritten
						// from the DELETEBY keys or the table's columns.
						tables = Connection.E(command.K());
						flag = command.T() == null || !command.T().K();
						if (!flag)
						{
							rewritten = SqlQueryRewriter.RewriteWithAliases(command, tables, null);
						}
						else
						{
							flag = command.bd() == null;
							if (!flag)
							{
								keyList = new TextBuilder();
								flag = rows.G() <= 0;
								if (!flag)
								{
									deleteBy = rows.iJ(0).cg("DELETEBY");
									flag = NameUtil.qp(deleteBy);
									if (!flag)
									{
										// Each key returned for the first row's DELETEBY value is
										// bracketed and joined with ", ". Keys Id and Name on
										// table Orders give SELECT [Id], [Name] FROM [Orders].
										string[] keys = NameUtil.m(deleteBy, true, ',');
										int index = 0;
										for (index = 0; index < keys.Length; index++)
										{
											keyColumn = keys[index];
											flag = keyList.f() <= 0;
											if (!flag)
											{
												keyList.tx(", ");
											}
											keyList.tx("[").tx(keyColumn).tx("]");
										}
									}
								}
								tableName = table.A();
								flag = keyList.f() <= 0;
								if (!flag)
								{
									string[] sqlParts = new string[5];
									sqlParts[0] = "SELECT ";
									sqlParts[1] = keyList.ToString();
									sqlParts[2] = " FROM [";
									sqlParts[3] = tableName;
									sqlParts[4] = "]";
									rewritten = CommandText.r(string.Join("", sqlParts));
								}
								else
								{
									// With no rows or no DELETEBY value, the statement is rebuilt
									// from the cached columns for the lowercased table name.
									rewritten = SchemaUpdater.j(tables.Lookup(tableName.ToLower()), tableName, true, command.K());
								}
							}
							else
							{
								rewritten = command;
							}
						}
					}
					// The schema builder is primed with the original command, and the updater that
					// visits the rewritten statement uses the table map chosen above.
					schemaBuilder = new SchemaBuilder(Connection);
					schemaBuilder.K(command, null);
					visitor = new SchemaUpdater(Connection, (ColumnCacheBase)schemaBuilder, table.D(), table.q(), table.A(), tables);
				}
				else
				{
					// Only "FullSchema" is accepted at this point. Any other mode that reaches
					// here is reported as an unsupported keyword that includes the mode text.
					flag = !ColumnDefinitionBuilder.W(schemaMode, "FullSchema");
					if (!flag)
					{
						visitor = new QueryMetadataSchema(Connection, table.A(), rows, schemaRows);
						rewritten = SchemaUpdater.j(((QueryMetadataSchema)visitor).GetSchema(), table.A(), false, command.K());
					}
					else
					{
						string code = "";
						string format = "Keyword not supported: '{0}'";
						object[] args = new object[1];
						args[0] = (object)schemaMode;
						throw new DataAccessException(code, CacheErrors.T(format, args));
					}
				}
				flag = rewritten.T() == null;
				if (!flag)
				{
					rewritten.T().Rt(visitor);
				}
				// Result caching defaults to off and streaming to on, unless the bootstrap
				// settings say otherwise.
				cacheResults = ProviderBootstrap.Settings.o(ConfigKey.CacheResults, false);
				streamResults = ProviderBootstrap.Settings.o(ConfigKey.StreamResults, true);
				result = new CachedResultSet(provider, rewritten.K(), Connection, statement, -1, HandleFactory.T(behavior), cacheResults, streamResults);
			}
			else
			{
				// The affected count defaults to 1 and is replaced by the first row's
				// "affectedrows" only when that row carries "@isnonquery"; with no rows at all, a
				// bare result with the default count is returned.
				affected = 1;
				flag = rows == null || !(rows.G() > 0);
				if (!flag)
				{
					flag = rows.iJ(0).cg("@isnonquery") == null;
					if (!flag)
					{
						affected = NameUtil.l(rows.iJ(0).cg("affectedrows"), 1);
					}
					rewritten = SchemaUpdater.f(rows.iJ(0), table);
					tables = Connection.E(rewritten.K());
					updater = new SchemaUpdater(Connection, (ColumnCacheBase)null, table.D(), table.q(), table.A(), tables);
					rewritten.K().Rt(updater);
					result = new CachedResultSet(rows, rewritten.K(), Connection, statement, affected, HandleFactory.T(behavior), false, true);
				}
				else
				{
					result = new CacheResult(affected);
				}
			}
			return result;
		}
		/// <summary>
		/// Runs a command context under RetryingExecutor. The first collected error is thrown
		/// before any rows are read, so ExecuteReader runs only after the retries finished without
		/// errors.
		/// </summary>
		protected internal ItemList<IPropertyBag> ExecuteCommand(CommandRequest request, QueryParameters parameters, int offset, object command, ColumnConverter options, int pageSize, ExecutionMode mode)
		{
			CommandBase2 context = CreateCommandContext(request, parameters, pageSize, offset, command, options, mode);
			RetryingExecutor executor = new RetryingExecutor(context.GetContext(), context);
			executor.ExecuteWithRetry();
			ItemList<ErrorItem> errors = executor.GetErrors();
			ItemList<IPropertyBag> rows;
			bool flag = errors.G() <= 0;
			if (!flag)
			{
				throw errors.iJ(0);
			}
			rows = context.ExecuteReader();
			return rows;
		}
		/// <summary>
		/// Looks for DLLs first in the connection's location and then in its "bin" subfolder, using
		/// NameUtil.q with the "*.dll" pattern. Any failure during the search is swallowed, and the
		/// session is then built with a null library path.
		/// </summary>
		public static IDataSession CreateSchemaLocator(MongoConnection connection)
		{
			string libraryPath = null;
			string location, binPath;
			IDataSession result;
			try
			{
				location = NameUtil.B(connection.GetLocation());
				bool flag = NameUtil.qp(location);
				if (!flag)
				{
					binPath = NameUtil.Y(location, "bin");
					flag = NameUtil.q(location, "*.dll").Length == 0;
					if (!flag)
					{
						libraryPath = location;
					}
					else
					{
						flag = !NameUtil.N(binPath) || NameUtil.q(binPath, "*.dll").Length == 0;
						if (!flag)
						{
							libraryPath = binPath;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			result = new IDataSession(null, libraryPath, GetLogger());
			return result;
		}
		/// <summary>
		/// A null schema falls back to the connection's data source name. An empty string is kept
		/// as given.
		/// </summary>
		protected internal string DefaultSchema(string schema)
		{
			string result;
			bool flag = !(schema == null);
			if (!flag)
			{
				schema = Connection.GetDataSourceName();
			}
			result = schema;
			return result;
		}
		/// <summary>
		/// A null catalog falls back to the connection's database name. Like DefaultSchema, it
		/// replaces only null.
		/// </summary>
		protected internal string DefaultCatalog(string catalog)
		{
			string result;
			bool flag = !(catalog == null);
			if (!flag)
			{
				catalog = Connection.GetDatabaseName();
			}
			result = catalog;
			return result;
		}
		/// <summary>
		/// A trailing "/" and then a trailing "db.rsc" are cut from the base path before the name
		/// is joined on.
		/// </summary>
		protected internal static string CombinePath(string basePath, string name)
		{
			string result;
			bool flag = !basePath.EndsWith("/");
			if (!flag)
			{
				basePath = ColumnDefinitionBuilder.W(basePath, 0, basePath.Length - 1);
			}
			flag = !basePath.EndsWith("db.rsc");
			if (!flag)
			{
				basePath = ColumnDefinitionBuilder.W(basePath, 0, basePath.Length - "db.rsc".Length);
			}
			// A name that starts with "/" is appended directly. Otherwise a "/" separator is
			// inserted, unless NameUtil.qp holds for the base path, in which case the name alone
			// is used; "C:/schemas/" with "orders" gives "C:/schemas/orders".
			flag = !name.StartsWith("/");
			if (!flag)
			{
				result = basePath + name;
			}
			else
			{
				flag = NameUtil.qp(basePath);
				if (!flag)
				{
					result = basePath + "/" + name;
				}
				else
				{
					result = name;
				}
			}
			return result;
		}
		/// <summary>
		/// Returns a scale only for decimal, double and float when both scale and size are
		/// non-empty. A scale larger than the size is clamped to the size minus one, so scale "5"
		/// with size "3" gives "2", while scale "2" with size "10" stays "2". Non-numeric values
		/// throw an invalid-configuration error.
		/// </summary>
		protected internal static string ComputeNumericSpec(string size, string scale, string typeName)
		{
			int scaleValue, sizeValue;
			string result;
			bool flag = scale != null && !scale.Equals("") && size != null && !size.Equals("");
			if (!flag)
			{
				result = null;
			}
			else
			{
				typeName = typeName.ToLower();
				flag = !typeName.Equals("decimal") && !typeName.Equals("double") && !typeName.Equals("float");
				if (!flag)
				{
					try
					{
						scaleValue = NumberParser.s(scale);
						sizeValue = NumberParser.s(size);
						flag = scaleValue <= sizeValue;
						if (!flag)
						{
							result = "" + (sizeValue - 1);
						}
						else
						{
							result = scale ?? "";
						}
					}
					catch (Exception)
					{
						throw CacheErrors.W("InvalidConnectionProperty", "Invalid schema configuration: The scale and size (precision) must be numeric.", new object[0]);
					}
				}
				else
				{
					result = null;
				}
			}
			return result;
		}
		private static Logger GetLogger()
		{
			Logger result = TypeResolver.GetInstance();
			return result;
		}
		/// <summary>
		/// Every call builds a new DirectCommand from the cached session and dialect and the
		/// current owning statement; subclasses may override it to supply another context type.
		/// </summary>
		public virtual CommandBase2 CreateCommandContext(CommandRequest request, QueryParameters parameters, int pageSize, int offset, object command, ColumnConverter options, ExecutionMode mode)
		{
			CommandBase2 context = new DirectCommand(GetSession(), Connection, this.FindStatement(), GetDialect(), request, parameters, offset, command, pageSize, mode, options, this);
			return context;
		}
		/// <summary>
		/// Same inputs as CreateCommandContext plus an async handler, wrapped in a
		/// ThrottledIteratorCommand instead of a DirectCommand.
		/// </summary>
		internal virtual CommandBase2 CreateCustomCommandContext(CommandRequest request, QueryParameters parameters, int pageSize, int offset, object command, ColumnConverter options, ExecutionMode mode, IAsyncHandler handler)
		{
			CommandBase2 context = new ThrottledIteratorCommand(GetSession(), Connection, this.FindStatement(), GetDialect(), request, parameters, offset, command, pageSize, mode, options, handler, this);
			return context;
		}
		/// <summary>
		/// ContinuationPageReader is the default. PagedQueryReader is chosen only when
		/// ParallelPaging is on, MaxThreads (default 5, with non-positive values treated as 1) is
		/// not 1, and NameUtil.qp holds for the HTTPTestFile setting.
		/// </summary>
		internal MetaQueryStatementBase CreateExecutor(CommandRequest request, QueryParameters parameters, int offset, int operation, string command, ColumnConverter options)
		{
			int maxThreads;
			MetaQueryStatementBase executor;
			bool flag = !ProviderBootstrap.Settings.o(ConfigKey.ParallelPaging, false);
			if (!flag)
			{
				maxThreads = Connection.GetIntSetting("MaxThreads", 5);
				flag = maxThreads > 0;
				if (!flag)
				{
					maxThreads = 1;
				}
				flag = maxThreads != 1 && NameUtil.qp(Connection.GetSetting("HTTPTestFile"));
				if (!flag)
				{
					executor = new ContinuationPageReader(this, Connection, this.FindStatement(), request, parameters, offset, command, operation, ExecutionMode.Query, options);
				}
				else
				{
					executor = new PagedQueryReader(this, Connection, this.FindStatement(), request, parameters, offset, command, operation, ExecutionMode.Query, options);
				}
			}
			else
			{
				executor = new ContinuationPageReader(this, Connection, this.FindStatement(), request, parameters, offset, command, operation, ExecutionMode.Query, options);
			}
			return executor;
		}
		/// <summary>
		/// The walk starts at this instance's owner rather than at this instance and returns the
		/// first StatementBase it meets, or null when the chain ends without one.
		/// </summary>
		private StatementBase FindStatement()
		{
			IMetaDataListener current = this;
			while (current.GetOwner() != null)
			{
				current = current.GetOwner();
				bool flag = current is StatementBase;
				if (flag)
				{
					return (StatementBase)current;
				}
			}
			return null;
		}
		/// <summary>
		/// The first call creates the session through CreateSchemaLocator; each later call invokes
		/// q() on the existing session before returning it.
		/// </summary>
		private IDataSession GetSession()
		{
			IDataSession result;
			bool flag = !(session == null);
			if (!flag)
			{
				session = CreateSchemaLocator(Connection);
			}
			else
			{
				session.q();
			}
			result = session;
			return result;
		}
		internal static SettingDefinition GenerateSchemaFiles = new SettingDefinition(1, "GenerateSchemaFiles");
    }
    /// <summary>
    /// Keeps every enqueued item, and flushes the oldest unflushed ones so that at most batchSize
    /// items after the last flushed one remain unflushed.
    /// </summary>
    internal sealed class BatchQueue
    {
		private ItemList<BatchItem> items;
		private int batchSize;
		private int processedCount;
		public BatchQueue()
		{
			// The starting size comes from the BatchSize bootstrap setting, with 5 as the default.
			batchSize = ProviderBootstrap.Settings.X(ConfigKey.BatchSize, 5);
			items = new ItemList<BatchItem>();
			processedCount = 0;
		}
		/// <summary>
		/// Returns how many items have already been flushed, counting from the front of the queue.
		/// </summary>
		public int GetPendingCount()
		{
			int result = processedCount;
			return result;
		}
		/// <summary>
		/// Changing the size takes effect immediately, so shrinking it can flush items during this
		/// call.
		/// </summary>
		public void SetBatchSize(int size)
		{
			batchSize = size;
			FlushOverflow();
		}
		public int GetBatchSize()
		{
			int result = batchSize;
			return result;
		}
		public void Enqueue(BatchItem item)
		{
			items.Add(item);
			FlushOverflow();
		}
		public BatchItem GetItemAt(int index)
		{
			BatchItem result = items.iJ(index);
			return result;
		}
		public int GetCount()
		{
			int result = items.G();
			return result;
		}
		/// <summary>
		/// Flushing starts at the first unflushed index, and processedCount advances after each
		/// Flush, so no item is flushed twice. With a batch size of 5, 7 items and none flushed,
		/// items 0 and 1 are flushed and processedCount becomes 2. A non-positive size turns
		/// flushing off.
		/// </summary>
		private void FlushOverflow()
		{
			int index;
			bool flag = batchSize <= 0;
			if (!flag)
			{
				for (index = processedCount; index < GetCount() - batchSize; index++)
				{
					items.iJ(index).Flush();
					processedCount = index + 1;
				}
			}
		}
    }
    /// <summary>
    /// Unit of work held by BatchQueue, whose overflow handling calls Flush on it.
    /// </summary>
    internal abstract class BatchItem
    {
		public abstract void Flush();
		public abstract int GetPriority();
		protected BatchItem()
		{
		}
    }
    /// <summary>
    /// Type name and its parenthesized arguments as ParseTypeFormat read them; ParseColumnSpec
    /// takes the first argument as precision and the second as scale.
    /// </summary>
    internal sealed class TypeSpec
    {
		private string typeName;
		private string[] arguments;
		public TypeSpec(string name, string[] args)
		{
			typeName = name;
			arguments = args;
		}
		public string GetTypeName()
		{
			string result = typeName;
			return result;
		}
		public string[] GetArguments()
		{
			string[] result = arguments;
			return result;
		}
    }
    /// <summary>
    /// Dialect base that owns a SqlBuilder2 and an optional type mapper. The Apply and Build
    /// methods delegate to the builder, so a dialect's output depends on the profile its
    /// constructor applies.
    /// </summary>
    internal abstract class SqlDialect2
    {
		protected DialectOptions Mapper;
		/// <summary>
		/// The builder is constructed with this dialect, so each dialect instance has its own
		/// builder and its own builder state.
		/// </summary>
		protected SqlBuilder2 Builder;
		public abstract SqlDialect2 CreateNew();
		protected SqlDialect2(DialectOptions mapper)
		{
			Builder = new SqlBuilder2(this);
			Mapper = mapper;
		}
		/// <summary>
		/// Subclasses override this; the base returns "Sqlite".
		/// </summary>
		public virtual string GetName()
		{
			string result = "Sqlite";
			return result;
		}
		public static SqlDialect2 CreateDefault()
		{
			SqlDialect2 result = ForName("Sqlite");
			return result;
		}
		/// <summary>
		/// The name is uppercased, and a null name becomes "". A registered prototype's CreateNew
		/// supplies a fresh instance, and any name that is not registered falls back to the
		/// "Sqlite" lookup.
		/// </summary>
		public static SqlDialect2 ForName(string name)
		{
			string key = name != null ? name.ToUpper() : "";
			SqlDialect2 prototype, result;
			bool flag = !SqlBuilder2.B.ContainsKey((object)key);
			if (!flag)
			{
				prototype = SqlBuilder2.B.Lookup(key);
				result = prototype.CreateNew();
			}
			else
			{
				result = ForName("Sqlite");
			}
			return result;
		}
		/// <summary>
		/// A null mapper is replaced by CommandText.N() before the JN dialect is constructed.
		/// </summary>
		public static SqlDialect2 CreateWithMapper(DialectOptions mapper)
		{
			SqlDialect2 result;
			bool flag = !(null == mapper);
			if (!flag)
			{
				mapper = CommandText.N();
			}
			result = new JN(mapper);
			return result;
		}
		public void ApplyTableNames(Collection<TableRef> tables)
		{
			Builder.C(tables);
		}
		public void ApplyTableReference(CacheScope reference)
		{
			Builder.j(reference);
		}
		public void ApplySelect(CreateStatement statement)
		{
			Builder.Qs(statement);
		}
		public void ApplyClause(QueryNode2 clause)
		{
			Builder.Qk(clause);
		}
		public void ApplyTableDefinition(SourceNode2 source)
		{
			Builder.QP(source);
		}
		public void ApplyColumnPair(TableSource left, TableSource right)
		{
			Builder.s(left, right);
		}
		public void ApplyIndex(JoinBase index)
		{
			Builder.QE(index);
		}
		public void ApplyColumns(Collection<ColumnDefinition> columns)
		{
			Builder.Qm(columns);
		}
		public void ApplyKeyColumns(Collection<ColumnDefinition> columns)
		{
			Builder.QX(columns);
		}
		public void ApplyColumnSpecs(Collection<ColumnSpec> columns)
		{
			Builder.QL(columns);
		}
		public void ApplyUniqueColumns(Collection<ColumnDefinition> columns)
		{
			Builder.QA(columns);
		}
		public void ApplyTableName(TableRef table)
		{
			Builder.QZ(table);
		}
		public void ApplyProfile(SqlDialect profile)
		{
			Builder.sQ(profile);
		}
		public string BuildColumnList(Collection<ColumnDefinition> columns)
		{
			string result = Builder.sw(columns);
			return result;
		}
		public string BuildIndex(JoinBase index)
		{
			string result = Builder.Ur(index);
			return result;
		}
		public string BuildColumnReference(TableSource column)
		{
			string result = Builder.sG(column);
			return result;
		}
		public string BuildTableName(TableRef table)
		{
			string result = Builder.UX(table);
			return result;
		}
		public string BuildExpressions(Collection<FilterNode> expressions)
		{
			string result = Builder.sP(expressions);
			return result;
		}
		public string BuildColumnReferences(Collection<TableSource> columns)
		{
			string result = Builder.sV(columns);
			return result;
		}
		public string GetStatement()
		{
			string result = Builder.dL();
			return result;
		}
		public string BuildTableReference(CacheScope reference)
		{
			string result = Builder.ss(reference);
			return result;
		}
		public DialectOptions GetTypeMapper()
		{
			DialectOptions result = Mapper;
			return result;
		}
    }
    /// <summary>
    /// Passes no type mapper, so ResolveColumnName falls back to raw token text for columns parsed
    /// with this dialect's mapper.
    /// </summary>
    internal sealed class SqliteDialect : SqlDialect2
    {
		public override string GetName()
		{
			string result = "Sqlite";
			return result;
		}
		public override SqlDialect2 CreateNew()
		{
			SqlDialect2 result = new SqliteDialect();
			return result;
		}
		public SqliteDialect() : base(null)
		{
			Builder.sQ(SqlDialect.k.G());
		}
    }
    /// <summary>
    /// MySQL and Oracle dialects differ from Sqlite only in their type mapper and in the SqlDialect
    /// profile applied to their builder.
    /// </summary>
    internal sealed class MySqlDialect : SqlDialect2
    {
		public override string GetName()
		{
			string result = "MySQL";
			return result;
		}
		public override SqlDialect2 CreateNew()
		{
			SqlDialect2 result = new MySqlDialect();
			return result;
		}
		public MySqlDialect() : base(new MySqlTypeMapper())
		{
			Builder.sQ(SqlDialect.h.G());
		}
    }
    internal sealed class OracleDialect : SqlDialect2
    {
		public override string GetName()
		{
			string result = "Oracle";
			return result;
		}
		public override SqlDialect2 CreateNew()
		{
			SqlDialect2 result = new OracleDialect();
			return result;
		}
		public OracleDialect() : base((DialectOptions)new OracleTypeMapper())
		{
			Builder.sQ(SqlDialect.azs.G());
		}
    }
    internal sealed class DialectUtilities
    {
		/// <summary>
		/// Reads a type name from the token stream. With no formats, the first token's text is the
		/// type. Otherwise a two-word format that matches the token and the following token wins,
		/// consumes both and ends the search, while a one-word match is kept only if no pair
		/// matches later. No match throws.
		/// </summary>
		public static TypeSpec ParseTypeFormat(IdentifierInput input, string[] formats)
		{
			SqlToken token = input.W();
			string typeName = null;
			SqlToken next;
			string singleMatch, pairMatch;
			int index;
			string format;
			ItemList<string> arguments;
			TypeSpec result;
			bool flag = !(formats == null);
			if (!flag)
			{
				typeName = token.bbb;
			}
			else
			{
				next = input.K();
				singleMatch = null;
				pairMatch = null;
				for (index = 0; index < formats.Length; index++)
				{
					format = formats[index];
					// Formats that contain a space after their first character are treated as
					// two-word types such as "double precision"; all other formats are compared
					// with the single token.
					flag = format.IndexOf(" ") <= 0;
					if (!flag)
					{
						flag = !NameUtil.TF(format, "" + token.bbb + " " + next.bbb);
						if (!flag)
						{
							pairMatch = format;
							input.W();
							break;
						}
					}
					else
					{
						flag = !NameUtil.TF(token.bbb, format);
						if (!flag)
						{
							singleMatch = format;
						}
					}
				}
				flag = pairMatch == null && singleMatch == null;
				if (!flag)
				{
					typeName = pairMatch != null ? pairMatch : singleMatch;
				}
			}
			flag = typeName != null;
			if (!flag)
			{
				throw new DataAccessException("DialectUtilities", "Invalid data type formatter.");
			}
			// A following "(" starts an argument list. Commas are skipped, ")" ends the list, and
			// running out of input throws, so "(10,2)" yields the arguments "10" and "2".
			token = input.K();
			arguments = new ItemList<string>();
			flag = !token.Equals((object)"(");
			if (!flag)
			{
				input.W();
				while (!input.u())
				{
					token = input.W();
					flag = !(token.L == TokenType.EndOfInput);
					if (!flag)
					{
						throw new DataAccessException("DialectUtilities", "Invalid data type formatter.");
					}
					flag = !token.Equals((object)",");
					if (!flag)
					{
						token = input.W();
					}
					flag = !token.Equals((object)")");
					if (!flag)
					{
						break;
					}
					arguments.Add(token.bbb);
				}
			}
			result = new TypeSpec(typeName, arguments.M(typeof(string)));
			return result;
		}
		/// <summary>
		/// When NameUtil.qp holds for the precision, the bare type name is returned. When it holds
		/// only for the scale, the precision alone is written. Otherwise both are written, so
		/// decimal, 10, 2 gives decimal(10,2).
		/// </summary>
		public static string FormatTypeWithPrecision(string typeName, string precision, string scale)
		{
			string result;
			bool flag = !NameUtil.qp(precision);
			if (!flag)
			{
				result = typeName;
			}
			else
			{
				flag = !NameUtil.qp(scale);
				if (!flag)
				{
					result = typeName + "(" + precision + ")";
				}
				else
				{
					string[] parts = new string[6];
					parts[0] = typeName;
					parts[1] = "(";
					parts[2] = precision;
					parts[3] = ",";
					parts[4] = scale;
					parts[5] = ")";
					result = string.Join("", parts);
				}
			}
			return result;
		}
		/// <summary>
		/// The fragment starts with a space. It holds the quoted column name from bai, the type
		/// with the precision and scale stored by ParseColumnSpec, and " PRIMARY KEY" when the k
		/// flag is set.
		/// </summary>
		public static string BuildColumnDefinition(ColumnSpec column, SqlDialect dialect)
		{
			TextBuilder builder = new TextBuilder();
			builder.tx(" ").tx(dialect.Y(SqlBuilder2.W(column.bai, dialect)));
			builder.tx(" ").tx(FormatTypeWithPrecision(column.S, column.baj, column.i));
			string result;
			bool flag = !column.k;
			if (!flag)
			{
				builder.tx(" PRIMARY KEY");
			}
			result = builder.ToString();
			return result;
		}
		/// <summary>
		/// Consumes the column name token, the type with its optional arguments, and an optional
		/// PRIMARY KEY suffix; a third type argument, if any, is ignored.
		/// </summary>
		public static ColumnSpec ParseColumnSpec(IdentifierInput input, string[] formats, DialectOptions mapper)
		{
			SqlToken token = input.W();
			ColumnSpec column = new ColumnSpec();
			column.bai = ResolveColumnName(token, mapper);
			TypeSpec type = ParseTypeFormat(input, formats);
			column.S = type.GetTypeName();
			ColumnSpec result;
			bool flag = type.GetArguments().Length < 1;
			if (!flag)
			{
				column.baj = type.GetArguments()[0];
			}
			flag = type.GetArguments().Length < 2;
			if (!flag)
			{
				column.i = type.GetArguments()[1];
			}
			token = input.K();
			flag = !token.Equals((object)"PRIMARY");
			if (!flag)
			{
				input.W();
				input.E("KEY");
				column.k = true;
			}
			result = column;
			return result;
		}
		/// <summary>
		/// The mapper's name is used unless NameUtil.qp holds for it, or there is no mapper; in
		/// those cases the token's own text is the column name.
		/// </summary>
		public static string ResolveColumnName(SqlToken token, DialectOptions mapper)
		{
			string mapped = null;
			string result;
			bool flag = mapper == null;
			if (!flag)
			{
				mapped = mapper.aL(token);
			}
			flag = !NameUtil.qp(mapped);
			if (!flag)
			{
				result = token.bbb;
			}
			else
			{
				result = mapped;
			}
			return result;
		}
		/// <summary>
		/// Same quoting as BuildColumnDefinition applies to column names, so names built here and
		/// there match.
		/// </summary>
		public static string QuoteIdentifier(string name, SqlDialect dialect)
		{
			string result = dialect.Y(SqlBuilder2.W(name, dialect));
			return result;
		}
    }
    /// <summary>
    /// Statement that answers queries on a DUAL table with one row whose DUMMY column holds "X",
    /// built without querying the connection.
    /// </summary>
    internal class DualTableProcessor : StatementBase
    {
		protected internal TableRef Table;
		private SchemaBuilder schemaBuilder;
		/// <summary>
		/// Shared by all instances and built once under SyncRoot; the catalog, schema and table of
		/// the first caller are the ones stored in the column info.
		/// </summary>
		private static ItemList<ColumnInfo> dualColumns;
		protected internal static object SyncRoot = new object();
		public DualTableProcessor()
		{
		}
		/// <summary>
		/// The request is rewritten only when it has a T() part and NameUtil.qp rejects the table
		/// name. The schema updater then visits the current request, so it sees the rewritten form
		/// when one was made.
		/// </summary>
		protected internal override void PrepareCache()
		{
			base.PrepareCache();
			Table = ComputeCacheKey();
			ColumnMap = BuildSchema("", "", Table.A(), null);
			schemaBuilder = new SchemaBuilder(Session);
			schemaBuilder.K(Request, ColumnMap);
			SchemaUpdater updater;
			bool flag = NameUtil.qp(Table.A()) || Request.T() == null;
			if (!flag)
			{
				this.SetRequest(SqlQueryRewriter.RewriteStatement(Request, (StatementBase)this));
			}
			updater = new SchemaUpdater(Session, (ColumnCacheBase)schemaBuilder, Table.D(), Table.q(), Table.A(), ColumnMap);
			Request.T().Rt(updater);
		}
		/// <summary>
		/// Connects the session and returns one fixed row. Nothing is read from the data source.
		/// </summary>
		protected internal override IRecordCursor CreateResult()
		{
			SourceNode2 source = Request.T();
			Session.Connect();
			ItemList<IPropertyBag> rows = new ItemList<IPropertyBag>();
			IPropertyBag row = RowFactory.C();
			row.ac("DUMMY", "X");
			rows.Add(row);
			IRecordCursor result = new CachedResultSet(rows, (CacheScope)source, Session, (StatementBase)this);
			return result;
		}
		/// <summary>
		/// Only a table named DUAL, checked through ColumnDefinitionBuilder.W, gets columns; any
		/// other name yields an empty map.
		/// </summary>
		protected internal virtual TypedHashtable<string, ScriptText> BuildSchema(string catalog, string schema, string table, ItemList<JoinClause> joins)
		{
			TypedHashtable<string, ScriptText> map = new TypedHashtable<string, ScriptText>();
			TypedHashtable<string, ScriptText> result;
			bool flag = !ColumnDefinitionBuilder.W(table, "DUAL");
			if (!flag)
			{
				map.Replace(table.ToLower(), CreateDualColumns(catalog, schema, table.ToLower()));
			}
			result = map;
			return result;
		}
		/// <summary>
		/// Holding the lock while building the list prevents two threads from each creating and
		/// assigning their own list.
		/// </summary>
		private ScriptText CreateDualColumns(string catalog, string schema, string table)
		{
			int ordinal;
			ScriptText result;
			object syncObject;
			System.Threading.Monitor.Enter(syncObject = SyncRoot);
			try
			{
				bool flag = !(dualColumns == null);
				if (!flag)
				{
					dualColumns = new ItemList<ColumnInfo>();
					ordinal = 0;
					dualColumns.Add(ResultMapper2.C(catalog, schema, table, "DUMMY", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(syncObject);
			}
			result = new ScriptText(dualColumns.M(typeof(ColumnInfo)));
			return result;
		}
    }
    /// <summary>
    /// DUAL-style statement whose schema and rows come from a system-table provider instead of the
    /// fixed DUMMY row.
    /// </summary>
    internal sealed class DualTableWrapper : DualTableProcessor
    {
		private Database innerDatabase;
		private bool useExecutionModel;
		public DualTableWrapper(bool useModel)
		{
			useExecutionModel = useModel;
		}
		public DualTableWrapper() : this(true)
		{
		}
		/// <summary>
		/// Columns are fetched before the table name is checked, and the map stays empty when
		/// NameUtil.qp holds for that name.
		/// </summary>
		protected internal override TypedHashtable<string, ScriptText> BuildSchema(string catalog, string schema, string table, ItemList<JoinClause> joins)
		{
			ColumnInfo[] columns = GetDatabase().GetColumnSchema(catalog, schema, table);
			TypedHashtable<string, ScriptText> map = new TypedHashtable<string, ScriptText>();
			TypedHashtable<string, ScriptText> result;
			bool flag = NameUtil.qp(table);
			if (!flag)
			{
				map.Replace(table.ToLower(), new ScriptText(columns));
			}
			result = map;
			return result;
		}
		/// <summary>
		/// Runs the statement's request with its execution mode, arguments and offset against the
		/// lazily created inner database.
		/// </summary>
		protected internal override IRecordCursor CreateResult()
		{
			CommandRequest request = new CommandRequest(Request, ExecutionMode);
			IRecordCursor result = GetDatabase().ExecuteQuery(request, Arguments, Offset);
			return result;
		}
		private Database GetDatabase()
		{
			Database result;
			bool flag = !(innerDatabase == null);
			if (!flag)
			{
				innerDatabase = CreateDatabase();
			}
			result = innerDatabase;
			return result;
		}
		/// <summary>
		/// With the execution model, the system-table provider is wrapped twice and initialized,
		/// and initialization errors are swallowed. Without it, the bare provider is used with the
		/// session as its connection.
		/// </summary>
		private Database CreateDatabase()
		{
			Database database, result;
			bool flag = !useExecutionModel;
			if (!flag)
			{
				database = new ExecutionModel((Database)new SystemTableProvider());
				database = new ProviderDecorator(database);
				database.SetConnection(Session);
				try
				{
					database.Initialize();
				}
				catch (Exception)
				{
				}
			}
			else
			{
				database = new SystemTableProvider();
				database.SetConnection(Session);
			}
			// Making this statement the owner lets the provider's FindStatement reach it through
			// the owner chain.
			database.SetOwner(this);
			result = database;
			return result;
		}
    }
    /// <summary>
    /// Result with no rows: every move reports false and the depth is 0.
    /// </summary>
    internal class EmptyResultSet2 : CachedResultBase
    {
		public EmptyResultSet2()
		{
		}
		public override bool MovePrevious()
		{
			bool result = false;
			return result;
		}
		public override bool MoveNext()
		{
			bool result = false;
			return result;
		}
		public override bool MoveAbsolute(int position)
		{
			bool result = false;
			return result;
		}
		public override int GetDepth()
		{
			int result = 0;
			return result;
		}
		/// <summary>
		/// CopyTo carries the base state into the new empty instance, so a clone keeps whatever the
		/// base class copies.
		/// </summary>
		public override CachedResultBase Clone()
		{
			EmptyResultSet2 copy = new EmptyResultSet2();
			CopyTo(copy);
			CachedResultBase result = copy;
			return result;
		}
		public override void SetOptions(FilterSpec options)
		{
		}
    }
    /// <summary>
    /// Document operation that runs one query through the "dataaccess" database object and writes
    /// its schema and rows into the document.
    /// </summary>
    internal sealed class ExecOperation : IIdentity
    {
		/// <summary>
		/// Describes the inputs: the required query text and optional positional "param#" values.
		/// </summary>
		public string GetDescription()
		{
			string result = "<rsb:info title=\"ExecOperation\" desc=\"Execute a query by IDataAccess mode.\">\r\n  <input name=\"query\"       desc=\"The query content.\" required=\"True\"/>\r\n  <input name=\"param#\"      desc=\"The parameter.\"/>\r\n  <output name=\"*\"      \r\n</rsb:info>";
			return result;
		}
		/// <summary>
		/// Returns without output when NameUtil.qp holds for the query or the parsed statement has
		/// no K(). Each binding is filled from the input, dates in parameters are handled with the
		/// ISO-style format shown, and the query runs against the database's parent when one
		/// exists.
		/// </summary>
		public void Execute(IDocumentModel document)
		{
			string query = document.ce("query");
			CommandText statement;
			IPropertyBag input;
			Collection<BindingExpression> bindings;
			QueryParameters parameters;
			int index;
			BindingExpression binding;
			string name, value, key;
			QueryParameter parameter;
			int requestType;
			CommandRequest request;
			Database database, parent;
			IRecordCursor cursor;
			bool flag = !NameUtil.qp(query);
			if (!flag)
			{
				return;
			}
			statement = CommandText.r(query);
			flag = !(null == statement.K());
			if (!flag)
			{
				return;
			}
			input = document.ti();
			bindings = statement.K().v();
			parameters = new QueryParameters();
			for (index = 0; index < bindings.B(); index++)
			{
				binding = bindings.X(index);
				name = binding.M();
				key = name;
				// A binding named with a leading "@" is looked up through
				// ColumnDefinitionBuilder.E(name, 1); other names are used as they are.
				flag = !name.StartsWith("@");
				if (!flag)
				{
					key = ColumnDefinitionBuilder.E(name, 1);
				}
				value = input.cg(key);
				// When the named input gives no value, the positional "param" input at the
				// binding's index is used instead.
				flag = !NameUtil.qp(value);
				if (!flag)
				{
					value = input.ae("param", index);
				}
				parameter = new QueryParameter(name, (object)value);
				parameters.Add(parameter);
			}
			// Request type 4 is used when the statement's C() holds, and type 1 otherwise; the
			// providers above treat type 4 differently when resolving tables.
			requestType = 1;
			flag = !statement.C();
			if (!flag)
			{
				requestType = 4;
			}
			request = new CommandRequest(statement, requestType);
			database = (Database)document.cm("dataaccess");
			try
			{
				BulkInserter.H(statement, parameters, "yyyy-MM-dd'T'HH:mm:ss.fffzzz");
				parent = database.GetParent();
				flag = parent != null;
				if (!flag)
				{
					cursor = database.ExecuteQuery(request, parameters, 0);
				}
				else
				{
					cursor = parent.ExecuteQuery(request, parameters, 0);
				}
				WriteColumnMetadata(document, cursor);
			}
			catch (Exception ex)
			{
				// Every failure, including errors from the provider, is rethrown as a
				// DataAccessException built from NameUtil.Ag of the original exception.
				throw new DataAccessException("ExecOperation", NameUtil.Ag(ex));
			}
		}
		public static void WriteColumnMetadata(IDocumentModel document, IRecordCursor cursor)
		{
			ColumnConverter ordinals = new ColumnConverter();
			ColumnInfo[] columns = cursor.GetColumns();
			for (int index = 0; index < columns.Length; index++)
			{
				ColumnInfo column = columns[index];
				string name = column.C();
				document.Lx("Ordinal", "" + index);
				document.Lx("@isschema", "true");
				document.Lx("IsKey", column.bT() ? "true" : "false");
				document.Lx("NumericScale", "" + column.v());
				document.Lb("NumericPrecision", "" + column.j());
				document.Lx("ColumnSize", "" + column.f());
				document.Lx("SystemDataType", ResultMapper2.X(column.p()));
				document.Lx("Description", column.bl());
				document.Lx("IsAutoIncrement", column.be() ? "true" : "false");
				document.Lx("BaseCatalogName", column.T());
				document.Lx("BaseSchemaName", column.l());
				document.Lx("BaseTableName", column.I());
				document.Lx("TableName", column.G());
				document.Lx("BaseColumnName", column.X());
				document.Lx("ColumnName", name);
				document.tt();
				// A later column whose lowercase name matches an earlier one is added under that
				// same key, so two columns can share an ordinal name.
				ordinals.f(name.ToLower(), index);
			}
			IPropertyBag row;
			row = document.td();
			row.tF(true);
			NodeList values;
			string value;
			while (cursor.MoveNext())
			{
				values = new NodeList();
				for (int index = 0; index < columns.Length; index++)
				{
					// Each value is requested with type code 16 and cast to string, in column
					// order, so the values line up with the ordinals recorded above.
					value = (string)cursor.GetTypedValue(index, 16);
					values.Add((object)value);
				}
				row.tV(ordinals);
				row.tU(values);
				document.tt();
			}
		}
    }
}
