/*
 * Turns a provider name, or a live DbConnection, into a provider object for the matching database,
 * and caches opened providers under a key built from the name and the sorted settings.
 * GetOrCreateFactory is the cached path: while holding a lock on the cache table it builds the
 * key, returns a hit, or calls CreateFactory, opens the result and stores it, and ClearCache
 * closes and drops every entry under the same lock. The DbConnection overload of CreateFactory
 * works out a provider name from the connection's runtime type, writes it into the properties and
 * then calls the string overload. The file also holds a singleton error-message catalog, an
 * in-memory result set used for schema tables, and DbQueryResultSet, which wraps an IDataReader
 * and turns each value it reads into the requested type code.
 */
using System;
using System.Data;
using System.Data.Common;

namespace QueryEngine {
	/// <summary>
	/// Keeps the shared adapter settings and one cache of opened providers, and uses that cache
	/// table as its own lock object.
	/// </summary>
	class FactoryRegistry {

		/// <summary>
		/// A flat list of pairs: each even index holds a full connection type name and the next odd
		/// index holds the provider name used for it. The lookup in the DbConnection overload steps
		/// by two and reads index i + 1, so the array length must stay even. When two entries share
		/// a type name, the first one wins. A type that is not listed falls back to its namespace.
		/// </summary>
		private static readonly String[] ConnectionTypeProviders = {
		 "System.Data.SqlClient.SqlConnection", "System.Data.SqlClient", 
		 "Microsoft.Data.SqlClient.SqlConnection", "Microsoft.Data.SqlClient", 
		 "Oracle.DataAccess.Client.OracleConnection", "Oracle.DataAccess.Client", 
		 "System.Data.OracleClient.OracleConnection", "System.Data.OracleClient", 
		 "Oracle.DataAccess.Client.OracleConnection", "Oracle.DataAccess.Client", 
		 "Oracle.ManagedDataAccess.Client.OracleConnection", "Oracle.ManagedDataAccess.Client", 
		 "System.Data.SQLite.SQLiteConnection", "System.Data.SQLite", 
		 "System.Data.CData.MySQL.MySQLConnection", "System.Data.CData.MySQL", 
		 "System.Data.CData.MariaDB.MariaDBConnection", "System.Data.CData.MariaDB", 
		 "System.Data.CData.AzureSynapse.AzureSynapseConnection", "System.Data.CData.AzureSynapse", 
		 "System.Data.CData.SingleStore.SingleStoreConnection", "System.Data.CData.SingleStore", 
		 "System.Data.CData.PostgreSQL.PostgreSQLConnection", "System.Data.CData.PostgreSQL", 
		 "System.Data.CData.Redshift.RedshiftConnection", "System.Data.CData.Redshift", 
		 "IBM.Data.DB2.DB2Connection", "IBM.Data.DB2", 
		 "System.Data.CData.DB2.DB2Connection", "System.Data.CData.DB2", 
		 "Vertica.Data.VerticaClient.VerticaConnection", "Vertica.Data.VerticaClient", 
		 "Sap.Data.SQLAnywhere.SAConnection", "Sap.Data.SQLAnywhere", 
		 "Community.CsharpSqlite.SQLiteClient.SqliteConnection", "Community.CsharpSqlite.SQLiteClient.SqliteConnection",
		 };

		/// <summary>
		/// The parent settings for every DriverSettings this registry builds. It is also the source
		/// of the logger and of the "_userconnection" setting.
		/// </summary>
		protected internal AdapterOptions Context;

		/// <summary>
		/// Maps BuildCacheKey output to providers that GetOrCreateFactory has already opened. It is
		/// also locked by GetOrCreateFactory and ClearCache, so their work on it never interleaves.
		/// </summary>
		private SynchronizedTable<String, ConnectionOptions2> contexts = new SynchronizedTable<String, ConnectionOptions2>();

		public FactoryRegistry(AdapterOptions options) {
			this.Context = options;
		}

		/// <summary>
		/// The whole check, create, open and store sequence runs inside one lock, so two callers
		/// with the same key cannot both create a provider. The cost is that Open for one key
		/// blocks lookups for every other key. The key is built before CreateFactory runs, so a
		/// setting that CreateFactory adds to properties, such as the default
		/// "storesuppercaseidentifiers" in the OracleSchemaProvider branch, is not part of the key.
		/// A later call with the same original properties therefore produces the same key and gets
		/// the cached provider.
		/// </summary>
		public ConnectionOptions2 GetOrCreateFactory(String providerName, HeaderCollection properties)  {
			SynchronizedTable<String, ConnectionOptions2> syncRoot = this.contexts;
			lock (syncRoot){
				String key = BuildCacheKey(providerName, properties);
				bool isCached = this.contexts.ContainsKey(key);
				if (isCached) {
					ConnectionOptions2 existing = this.contexts.GetItem(key);
					return existing;
				}
				// Open runs before the provider is stored, so the table only ever holds opened
				// providers. If Open throws, nothing is stored and the exception reaches the
				// caller.
				ConnectionOptions2 created = this.CreateFactory(providerName, properties);

				created.Open();
				this.contexts.Swap(key, created);
				return created;
			}
		}

		/// <summary>
		/// Runs each provider class's name test in a fixed order and returns a new, unopened
		/// instance for the first test that accepts the name. Because of that order, a name
		/// accepted by two tests goes to the earlier one. Names no test accepts reach the prefix
		/// check near the end, then the TestDataAccess check, and finally StandardDataProvider.
		/// Nothing here is cached or opened; GetOrCreateFactory does both.
		/// </summary>
		public virtual ConnectionOptions2 CreateFactory(String providerName, HeaderCollection properties)  {
			// Built from the properties as they are at this moment. The OracleSchemaProvider
			// branch builds a fresh one after changing properties, so the instance it hands on is
			// made from the updated values.
			AdapterOptions settings = new DriverSettings(properties, this.Context);
			bool isSqlServer = SqlServerDataAccess.IsSqlServerProvider(providerName);
			if (isSqlServer) {
				SqlServerDataAccess sqlServer = new SqlServerDataAccess(settings);
				return sqlServer;
			}
			bool isOracle = OracleSchemaProvider.IsOracleConnection(providerName);
			if (isOracle) {
				// Sets "storesuppercaseidentifiers" to "true" only when the caller left it out. An
				// explicit value, even "false", is kept. The caller's own HeaderCollection is
				// changed here, so the added entry is still there after the call returns.
				bool hasUpperCaseSetting = properties.ContainsKey("storesuppercaseidentifiers");
				if (!hasUpperCaseSetting) {
					properties.SetValue("storesuppercaseidentifiers", "true");
					settings = new DriverSettings(properties, this.Context);
				}
				OracleSchemaProvider oracle = new OracleSchemaProvider(settings, providerName);
				return oracle;
			}
			bool isSqlite = SqliteMetaDataProvider.IsSqliteName(providerName);
			if (isSqlite) {
				SqliteMetaDataProvider sqlite = new SqliteMetaDataProvider(settings);
				return sqlite;
			}
			bool isMySql = MySqlDataProvider.IsMySqlConnection(providerName);
			if (isMySql) {
				MySqlDataProvider mySql = new MySqlDataProvider(settings);
				return mySql;
			}
			bool isPostgreSql = PostgreSqlProvider.IsPostgreSqlName(providerName);
			if (isPostgreSql) {
				PostgreSqlProvider postgreSql = new PostgreSqlProvider(settings);
				return postgreSql;
			}
			bool isRedshift = RedshiftDriver.IsRedshift(providerName);
			if (isRedshift) {
				RedshiftDriver redshift = new RedshiftDriver(settings);
				return redshift;
			}
			bool isDb2Metadata = Db2MetadataProvider.IsDb2Provider(providerName);
			if (isDb2Metadata) {
				Db2MetadataProvider db2Metadata = new Db2MetadataProvider(settings);
				return db2Metadata;
			}
			bool isDb2Schema = Db2SchemaProvider.IsDb2Provider(providerName);
			if (isDb2Schema) {
				Db2SchemaProvider db2Schema = new Db2SchemaProvider(settings);
				return db2Schema;
			}
			bool isOdbc = OdbcSchemaProvider.CreateException(providerName);
			if (isOdbc) {
				OdbcSchemaProvider odbc = new OdbcSchemaProvider(settings);
				return odbc;
			}
			bool isSqlServerMetaData = SqlServerMetaDataAccess.GetConnectionSetting(providerName);
			if (isSqlServerMetaData) {
				SqlServerMetaDataAccess sqlServerMetaData = new SqlServerMetaDataAccess(settings);
				return sqlServerMetaData;
			}
			bool isFileMaker = FileMakerSchemaProvider.GetParameterDirection(providerName);
			if (isFileMaker) {
				FileMakerSchemaProvider fileMaker = new FileMakerSchemaProvider(settings);
				return fileMaker;
			}
			bool isFirebird = FirebirdSchemaProvider.IsFirebirdProvider(providerName);
			if (isFirebird) {
				FirebirdSchemaProvider firebird = new FirebirdSchemaProvider(settings);
				return firebird;
			}
			bool isAccess = AccessSchemaProvider.IsSystemDataTypeTable(providerName);
			if (isAccess) {
				AccessSchemaProvider access = new AccessSchemaProvider(settings);
				return access;
			}
			// Unlike the class-based tests around it, this check is an inline, case-insensitive
			// prefix match, and the object it returns is an OracleSyncDialect.
			bool isSnowflake = StringUtil.StartsWithIgnoreCase(providerName, "System.Data.CData.Snowflake");
			if (isSnowflake) {
				OracleSyncDialect snowflake = new OracleSyncDialect(settings);
				return snowflake;
			}
			bool isSingleStore = SingleStoreDialect.IsSingleStoreDriver(providerName);
			if (isSingleStore) {
				SingleStoreDialect singleStore = new SingleStoreDialect(settings);
				return singleStore;
			}
			bool isSqliteDialect = SqliteDialect.IsSqliteConnection(providerName);
			if (isSqliteDialect) {
				SqliteDialect sqliteDialect = new SqliteDialect(settings);
				return sqliteDialect;
			}
			bool isMariaDb = MariaDbDataAccess.IsMariaDbName(providerName);
			if (isMariaDb) {
				MariaDbDataAccess mariaDb = new MariaDbDataAccess(settings);
				return mariaDb;
			}
			bool isOracleAdapter = OracleAdapter.QuoteIdentifier(providerName);
			if (isOracleAdapter) {
				OracleAdapter oracleAdapter = new OracleAdapter(settings);
				return oracleAdapter;
			}
			bool isSqlServerConnector = SqlServerConnector.GetDirectionCode(providerName);
			if (isSqlServerConnector) {
				SqlServerConnector sqlServerConnector = new SqlServerConnector(settings);
				return sqlServerConnector;
			}
			bool isTeradata = TeradataConnector.GetDirectionCode(providerName);
			if (isTeradata) {
				TeradataConnector teradata = new TeradataConnector(settings);
				return teradata;
			}
			bool isDatabricks = DatabricksSqlDialect.IsDatabricksProvider(providerName);
			if (isDatabricks) {
				DatabricksSqlDialect databricks = new DatabricksSqlDialect(settings);
				return databricks;
			}
			bool isSynapse = SynapseConnector.IsSynapseProvider(providerName);
			if (isSynapse) {
				SynapseConnector synapse = new SynapseConnector(settings);
				return synapse;
			}
			bool isVertica = VerticaMetaData.IsVerticaConnection(providerName);
			if (isVertica) {
				VerticaMetaData vertica = new VerticaMetaData(settings);
				return vertica;
			}
			bool isSqlAnywhere = SqlAnywhereDataProvider.IsSqlAnywhereDriver(providerName);
			if (isSqlAnywhere) {
				SqlAnywhereDataProvider sqlAnywhere = new SqlAnywhereDataProvider(settings);
				return sqlAnywhere;
			}
			// This is a case-sensitive prefix match. Every name with this prefix that no earlier
			// test accepted goes to SqlSyncSchemaDriver, so only names without the prefix reach
			// the TestDataAccess check.
			bool isOwnDriver = providerName.StartsWith("System.Data.CData.");
			if (isOwnDriver) {
				SqlSyncSchemaDriver syncDriver = new SqlSyncSchemaDriver(settings);
				return syncDriver;
			} else {
				bool isTest = TestDataAccess.IsTestProvider(providerName);
				if (isTest) {
					return TestDataAccess.Create(settings);
				}
			}
			// The fallback for any name that none of the tests above accepted.
			StandardDataProvider standard = new StandardDataProvider(settings);
			return standard;
		}

		/// <summary>
		/// Reads the connection string and runtime type name from an existing connection, and
		/// writes "connectionstring", "userconnectionid" and "providername" into properties before
		/// calling the string overload. It returns null, logging at level 2 when a logger exists,
		/// in three cases: the connection string is empty, the type name is empty, or no provider
		/// name can be found. Like the string overload, it neither caches nor opens the provider.
		/// Context is read before any null test, so it must be set.
		/// </summary>
		public virtual BaseProvider CreateFactory(DbConnection connection, HeaderCollection properties)  {
			String connectionString = null;
			String connectionType = null;
			String userConnectionId = this.Context.GetSetting("_userconnection");
			bool noUserConnection = StringUtil.IsNullOrEmpty(userConnectionId);
			// A missing user connection id becomes an empty string, so the log prefixes read
			// "[|Q-Id]".
			if (noUserConnection) {
				userConnectionId = "";
				bool canLog = this.Context != null && this.Context.GetLogger() != null;
				if (canLog) {
					this.Context.GetLogger().LogDetail(2, "[" + userConnectionId + "|Q-Id]\t[INFO|Connec] " + "RealDbDataContextFactory", 
					 "Retrieving the userConnectionId is failed. " + "ConnectionType:" + connectionType, 
					 "INFO", "Connec");
				}
			}
			// A null connection, or one whose ConnectionString getter throws, lands in this catch
			// with connectionString still null. The check that follows then returns null instead
			// of letting the exception out.
			try {
				connectionString = connection.ConnectionString;
				connectionType = connection.GetType().FullName;
			} catch (Exception) {
				bool canLog = this.Context != null && this.Context.GetLogger() != null;
				if (canLog) {
					this.Context.GetLogger().LogDetail(2, "[" + userConnectionId + "|Q-Id]\t[INFO|Connec] " + "RealDbDataContextFactory", 
					 "Creating the RealDb data context is failed.", 
					 "INFO", "Connec");
				}
			}
			bool noConnectionString = StringUtil.IsNullOrEmpty(connectionString);
			if (noConnectionString) {
				bool canLog = this.Context != null && this.Context.GetLogger() != null;
				if (canLog) {
					this.Context.GetLogger().LogDetail(2, "[" + userConnectionId + "|Q-Id]\t[INFO|Connec] " + "RealDbDataContextFactory", 
					 "The connection string is null or empty.", 
					 "INFO", "Connec");
				}
				return null;
			}
			bool noConnectionType = StringUtil.IsNullOrEmpty(connectionType);
			if (noConnectionType) {
				bool canLog = this.Context != null && this.Context.GetLogger() != null;
				if (canLog) {
					this.Context.GetLogger().LogDetail(2, "[" + userConnectionId + "|Q-Id]\t[INFO|Connec] " + "RealDbDataContextFactory", 
					 "The providerName is not found. " + "Connection Type: " + connectionType, 
					 "INFO", "Connec");
				}
				return null;
			}
			// The connection string goes into properties before provider resolution, so it stays
			// set even when a later step returns null.
			properties.SetValue("connectionstring", connectionString);
			String providerName = null;
			for (int i = 0; i < FactoryRegistry.ConnectionTypeProviders.Length; i += 2) {
				bool matches = StringUtil.EqualsIgnoreCase(connectionType, ConnectionTypeProviders[i]);
				if (matches) {
					providerName = ConnectionTypeProviders[i + 1];
					break;
				}
			}
			// When the type is not in the table, everything before the last dot is used as the
			// provider name; for example, "Foo.Data.FooConnection" gives "Foo.Data". A type name
			// with no dot, or with its only dot at position 0, leaves the name null and leads to
			// the null return below.
			bool notMapped = StringUtil.IsNullOrEmpty(providerName);
			if (notMapped) {
				int lastDot = connectionType.LastIndexOf(".");
				bool hasNamespace = lastDot > 0;
				if (hasNamespace) {
					providerName = connectionType.Substring(0, lastDot);
				}
			}
			bool providerMissing = StringUtil.IsNullOrEmpty(providerName);
			if (providerMissing) {
				bool canLog = this.Context != null && this.Context.GetLogger() != null;
				if (canLog) {
					this.Context.GetLogger().LogDetail(2, "[" + userConnectionId + "|Q-Id]\t[INFO|Connec] " + "RealDbDataContextFactory", 
					 "Retrieving the ProviderName is failed. " + "ConnectionType:" + connectionType, 
					 "INFO", "Connec");
				}
				return null;
			}
			// These entries are written just before the call, so the DriverSettings built inside
			// the string overload carry them.
			properties.SetValue("userconnectionid", userConnectionId);
			properties.SetValue("providername", providerName);
			BaseProvider provider = this.CreateFactory(providerName, properties);
			return provider;
		}


		/// <summary>
		/// Closes each cached provider, then empties the table. An exception from one Close is
		/// swallowed so that the remaining providers are still closed. Providers handed out earlier
		/// are closed too, even while callers still hold references to them.
		/// </summary>
		public void ClearCache()  {
			SynchronizedTable<String, ConnectionOptions2> syncRoot = this.contexts;
			lock (syncRoot){
				AttributeEnumerator keys = this.contexts.GetKeyList();
				while (keys.MoveNext()) {
					String key = (String) keys.GetCurrent();
					BaseProvider context = this.contexts.GetItem(key);
					try {
						context.Close();
					} catch (Exception) {
					}
				}
				this.contexts.Clear();
			}
		}

		/// <summary>
		/// Builds the key as the provider name, then ";", then one name='value'; pair per property
		/// in sorted name order. Sorting makes two collections with the same entries give the same
		/// key whatever order they were filled in. For example, provider "P" with db=x and user=a
		/// gives "P;db='x';user='a';" before normalization. Each value is cast to String, so every
		/// property value must be a string or null.
		/// </summary>
		private static String BuildCacheKey(String providerName, HeaderCollection properties)  {
			TextBuilder key = new TextBuilder();
			bool noProvider = StringUtil.IsNullOrEmpty(providerName);
			if (!noProvider) {
				key.Append(providerName);
			}
			TextBuilder settings = new TextBuilder();
			bool hasProperties = properties != null;
			if (hasProperties) {
				TypedList<String> names = new TypedList<String>();
				AttributeEnumerator enumerator = properties.GetKeyEnumerator();
				while (enumerator.MoveNext()) {
					names.Add((String) enumerator.GetCurrent());
				}
				String[] sortedNames = StringUtil.SortStrings(names.ToArray());
				foreach (String name in sortedNames) {
					settings.Append(name).Append("='").Append((String) properties.GetValue(name)).Append("';");
				}
			}
			// The ";" separator is added only when both parts are present. A null provider name
			// therefore gives just the settings text, and no properties gives just the name.
			bool hasSettings = settings.GetLength() > 0;
			if (hasSettings) {
				bool hasKey = key.GetLength() > 0;
				if (hasKey) {
					key.Append(";");
				}
				key.Append(settings.ToString());
			}
			String result = StringUtil.Normalize(key.ToString());
			return result;
		}
	}

	/// <summary>
	/// A plain field holder. The constructor sets IsEnabled and IsVisible to true, and every other
	/// field keeps its language default of null or 0.
	/// </summary>
	class ConnectionOptions {
		public String Name;
		public int Length;
		public int Scale;
		public String DefaultValue;
		public String Caption;
		public String Description;
		public String Format;
		public String Category;
		public String[] Tags;
		public bool IsEnabled;
		public bool IsVisible;
		public ConnectionOptions() {
			this.IsEnabled = true;
			this.IsVisible = true;
		}
	}

	class ProviderDefaults {
		public ProviderDefaults() {
        }
    }

	/// <summary>
	/// A single shared instance, created by the static constructor, serves both Format and
	/// CreateException. Its table is looked up only for the culture that Localize checks.
	/// </summary>
	class ErrorMessages: ErrorCatalogBase {
		public static ErrorMessages Instance;
		static ErrorMessages() {
			Instance = new ErrorMessages();
		}

		/// <summary>
		/// The keys are exact message strings, placeholders included. A message that differs by
		/// even one character is not found, and Localize then returns its input unchanged.
		/// </summary>
		private SynchronizedTable<String, String> translations = null;

		protected internal ErrorMessages() {
			this.translations = new SynchronizedTable<String, String>();
			this.translations.Swap("The '{0}' connection is not opened", "The '{0}' Connection is not opened");
			this.translations.Swap("The IDataConnection must be set.", "The IDataConnection must be set.");
			this.translations.Swap("The '{0}' connection open failed: {1}", "The '{0}' connection open failed: {1}");
			this.translations.Swap("The '{0}' data type is not supported.", "The '{0}' data type is not supported.");
			this.translations.Swap("The query string is empty.", "The query string is empty.");
			this.translations.Swap("The merge operation is not supported in {0} data base.", "The merge operation is not supported in {0} data base.");
			this.translations.Swap("The drop table operation is not supported in {0} data base.", "The drop table operation is not supported in {0} data base.");
			this.translations.Swap("The create temp table operation is not supported in {0} data base.", "The create temp table operation is not supported in {0} data base.");
			this.translations.Swap("'{0}' operation is not supported in '{1}' database.", "'{0}' operation is not supported in '{1}' database.");
			this.translations.Swap("Failed to create the temp table '{0}'. Error message: [{1}].", "Failed to create the temp table '{0}'. Error message: [{1}].");
			this.translations.Swap("Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].");
			this.translations.Swap("Executed query: DROP TABLE [{0}].", "Executed query: DROP TABLE [{0}].");
			this.translations.Swap("Failed to drop table [{0}]. Error message: [{1}].", "Failed to drop table [{0}]. Error message: [{1}].");
			this.translations.Swap("The value [{0}] for column [{1}] is not suitable for type: [{2}].", "The value [{0}] for column [{1}] is not suitable for type: [{2}].");
			this.translations.Swap("Prepared Parameters: {0}.", "Prepared Parameters: {0}.");
			this.translations.Swap("[Parameter Column:{0}, DataType:{1}, Value:{2}]", "[Parameter Column:{0}, DataType:{1}, Value:{2}]");
			this.translations.Swap("Started transaction", "Started transaction");
			this.translations.Swap("Ended transaction", "Ended transaction");
			this.translations.Swap("Executing merge from [{0}] to [{1}]", "Executing merge from [{0}] to [{1}]");
			this.translations.Swap("Cache server or cache driver does not support batch operations. Using single statements.", "Cache server or cache driver does not support batch operations. Using single statements.");
			this.translations.Swap("Column name '{0}' does not match the name '{1}' found in the cache.", "Column name '{0}' does not match the name '{1}' found in the cache.");
			this.translations.Swap("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
			this.translations.Swap("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");
			this.translations.Swap("Data time [{0}] does not fall within the expected range.", "Data time [{0}] does not fall within the expected range.");
			this.translations.Swap("The data type {0} is not supported in DDL statement.", "The data type {0} is not supported in DDL statement.");
			this.translations.Swap("Drop Table is not supported in Provider Access. Please use the With Truncate option instead or drop the table from the database.", "Drop Table is not supported in Provider Access. Please use the With Truncate option instead or drop the table from the database."); 
			this.translations.Swap("The '{0}' system table does not support.", "The '{0}' system table does not support.");
			this.translations.Swap("The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.");
        }

		/// <summary>
		/// Returns message unchanged unless culture equals Localization.JapaneseCulture and the
		/// table has a non-empty entry for it. Culture must not be null, because Equals is called
		/// on it.
		/// </summary>
		public String Localize(String culture, String message) {
			String result = message;
			bool isJapanese = culture.Equals(Localization.JapaneseCulture);
			if (isJapanese) {
				String translated = this.translations.GetItem(message);
				bool isMissing = StringUtil.IsNullOrEmpty(translated);
				if (!isMissing) {
					result = translated;
				}
			}
			return result;
		}

		public static String Format(String message, params Object[] args) {
			return Localization.GetLocalizedMessage(ErrorMessages.Instance, message, args);

		}

		/// <summary>
		/// The code gets "DataAccess" added to its end before the error is built; for example, "X"
		/// becomes "XDataAccess".
		/// </summary>
		public static SinkException CreateException(String code, String message, params Object[] args){
			return Localization.CreateError(ErrorMessages.Instance, AppendCategory(code), message, args);
		}

		private static String AppendCategory(String code) {
			String result = code + "DataAccess";
			return result;
		}
	}

	class SchemaTableBuilder {
		public SchemaTableBuilder() {
		}

		/// <summary>
		/// Ten column definitions for a type-listing schema table. BuildSchemaTable uses only Name
		/// and Size, and Size is passed on as each column's type code; ProviderType is not read
		/// there.
		/// </summary>
		public static ColumnDefinition3[] ColumnDefinitions = {
			new ColumnDefinition3("TypeName", 255, 16), 
			new ColumnDefinition3("ProviderDbType", 255, 11), 
			new ColumnDefinition3("ColumnSize", 255, 11), 
			new ColumnDefinition3("CreateFormat", 255, 16), 
			new ColumnDefinition3("CreateParameters", 255, 16), 
			new ColumnDefinition3("DataType", 255, 16), 
			new ColumnDefinition3("IsFixedLength", 255, 3), 
			new ColumnDefinition3("IsFixedPrecisionScale", 255, 3), 
			new ColumnDefinition3("MaximumScale", 255, 11), 
			new ColumnDefinition3("MinimumScale", 255, 11)
		};
		/// <summary>
		/// Creates one ExtendedDescriptor per definition, tagged "SystemDataType" plus the type
		/// name that RealDbConnectionBase gives for the definition's Size code. Each element of
		/// rows must itself be a CellBatch; its array becomes one row, and rows keep their order.
		/// The result starts positioned before the first row.
		/// </summary>
		public static DbConnection2 BuildSchemaTable(ColumnDefinition3[] definitions, CellBatch rows) {
			ColumnMetadata[] columns = new ColumnMetadata[definitions.Length];
			for (int i = 0; i < definitions.Length; i++) {
				TypedList<String> tags = new TypedList<String>();
				tags.Add("SystemDataType");
				tags.Add(RealDbConnectionBase.GetTypeNameForCode(definitions[i].Size));
				columns[i] = new ExtendedDescriptor(-1, "", "", "", "", definitions[i].Name, definitions[i].Name, definitions[i].Size, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, tags);
			}
			InMemoryResultSet resultSet = new InMemoryResultSet(columns);
			foreach (Object row in rows) {
				resultSet.AddRow(((CellBatch) row).ToArray());
			}
			DbConnection2 result = resultSet;
			return result;
		}
	}

	/// <summary>
	/// A forward and backward cursor over rows held in memory. Position starts at -1, before the
	/// first row, and GetValue reads the row at the current position, so MoveNext must succeed
	/// before any read.
	/// </summary>
	sealed class InMemoryResultSet: DbConnection2 {
		private ColumnMetadata[] columns;
		private DataValueConverter converter;
		private TypedList<Object[]> rows = new TypedList<Object[]>();
		private int position = -1;
		public InMemoryResultSet(ColumnMetadata[] columns) {
			this.columns = columns;
			this.converter = DataValueConverter.Default;
        }
		public void AddRow(Object[] row) {
			this.rows.Add(row);
		}
		public bool MovePrevious() {
			bool moved;
			bool atStart = (this.position == 0);
			if (atStart) {
				moved = false;
			} else {
				--this.position;
				moved = true;
			}
			return moved;
		}
		/// <summary>
		/// MoveNext stops when the position reaches the last index. With two rows the position goes
		/// -1, 0, 1, and the third call sees 1 == 2 - 1 and returns false. With no rows, -1 already
		/// equals 0 - 1, so the first call returns false.
		/// </summary>
		public bool MoveNext() {
			bool moved;
			bool atEnd = (this.position == this.rows.CountItems() - 1);
			if (atEnd) {
				moved = false;
			} else {
				++this.position;
				moved = true;
			}
			return moved;
		}
		public bool IsInRange(int index) {
			bool inRange = index >= 0 && index < this.position;
			return inRange;
		}
		/// <summary>
		/// Drops all rows as well as resetting the cursor, so afterwards the set is empty rather
		/// than rewound, and rows must be added again.
		/// </summary>
		public void Reset() {
			this.position = -1;
			this.rows = new TypedList<Object[]>();
		}
		public ColumnMetadata[] GetColumns() {
			ColumnMetadata[] result = this.columns;
			return result;
		}
		public Object GetValue(int index) {
			Object value = this.rows.GetAt(this.position)[index];
			return value;
		}

		/// <summary>
		/// A null value is returned as it is. When the requested code differs from the column's
		/// GetPrecision value, the value is turned into a string and converted with the column's
		/// GetStoreIndex as the scale; otherwise the stored object is returned unchanged.
		/// </summary>
		public Object GetConvertedValue(int index, int typeCode) {
			Object value = this.rows.GetAt(this.position)[index];
			bool isNull = (value == null);
			if (isNull) {
				return value;
			}
			bool needsConversion = typeCode != this.columns[index].GetPrecision();
			if (needsConversion) {
				int scale = this.columns[index].GetStoreIndex();
				Object converted = this.converter.ConvertValue(System.Convert.ToString(value), typeCode, scale);
				return converted;
			}
			return value;
		}
		public int GetColumnCount() {
			int count = this.columns.Length;
			return count;
		}
		public int GetDepth() {
			int depth = -1;
			return depth;
		}
		public void SetFilter(IStateSink sink) {
		}
	}

	class ColumnDefinition3 {
		public String Name;
		public int ProviderType;
		public int Size;

		public ColumnDefinition3(String name, int providerType, int size) {
			this.Name = name;
			this.ProviderType = providerType;
			this.Size = size;
		}
	}

	/// <summary>
	/// A plain option holder. The Mode constants run from 0 to 3, and ModeAll equals ModeRead |
	/// ModeWrite (1 | 2). The constructor sets Aliases to an empty array but leaves Keys, Filters,
	/// Columns and Hints null, so callers must check those for null.
	/// </summary>
	sealed class QueryOptions {
		public bool Enabled;
		public String[] Keys;
		public bool Cached;
		public bool Ignored;
		public bool Strict;
		public String[] Aliases;
		public bool Quoted;
		public bool Escaped;
		public bool Trimmed;
		public String[] Filters;
		public String Prefix;
		public String Suffix;
		public String Separator;
		public String Terminator;
		public String Quote;
		public String[] Columns;
		public bool Nullable;
		public String[] Hints;
		public bool Verbose;
		public bool Debug;
		public bool Trace;
		public bool Sealed;
		public int Mode;
		public bool Logged;
		public static int ModeNone = 0;
		public static int ModeRead = 1;
		public static int ModeWrite = 2;
		public static int ModeAll = 3;
		public QueryOptions() {
			this.Enabled = true;
			this.Keys = null;
			this.Aliases = new String[0];
			this.Ignored = false;
			this.Strict = false;
			this.Quoted = false;
			this.Escaped = false;
			this.Trimmed = false;
			this.Filters = null;
			this.Prefix = null;
			this.Suffix = null;
			this.Separator = null;
			this.Terminator = null;
			this.Quote = null;
			this.Columns = null;
			this.Nullable = false;
			this.Hints = null;
			this.Verbose = false;
			this.Debug = false;
			this.Trace = false;
			this.Sealed = false;
			this.Mode = QueryOptions.ModeNone;
			this.Logged = false;
		}
	}

	/// <summary>
	/// Wraps one command and its data reader as a forward-only cursor, and owns both: Close closes
	/// the reader and disposes the command. Column metadata is loaded on first use and discarded
	/// when NextResultSet moves to the next result.
	/// </summary>
	class DbQueryResultSet: DbConnection2, IBatchAdvancer {
		private System.Data.IDataReader reader = null;
		private int resultIndex = -1;
		private int rowIndex = -1;
		private bool convertValues = true;
		private ColumnMetadata[] columns = null;
		private RealDbConnectionBase connection;
		private DataValueConverter converter;
		/// <summary>
		/// Null means no "ignoretypeerrors" setting. An empty array means every type is ignored.
		/// Otherwise it holds the codes whose conversion failures ConvertValueAt turns into null
		/// instead of throwing.
		/// </summary>
		private int[] ignoredTypeCodes;
		private IQueryNode queryNode;
		private System.Data.Common.DbCommand command;
		public DbQueryResultSet(System.Data.Common.DbCommand command, System.Data.IDataReader reader, int resultIndex, RealDbConnectionBase connection): this(command, reader, (IQueryNode) null, resultIndex, connection) {

		}

		/// <summary>
		/// The converter comes from the DriverSettings date-time settings when the connection's
		/// info is a DriverSettings, and is the default converter otherwise. The "ignoretypeerrors"
		/// value is split on commas and each name is mapped through SchemaHelper.GetTypeCode. A "*"
		/// anywhere in the list replaces the array with an empty one and stops the loop, so "a,*"
		/// ignores all types.
		/// </summary>
		public DbQueryResultSet(System.Data.Common.DbCommand command, System.Data.IDataReader reader, IQueryNode queryNode, int resultIndex, RealDbConnectionBase connection) {
			this.reader = reader;
			this.resultIndex = resultIndex;
			this.rowIndex = -1;
			this.connection = connection;
			this.ignoredTypeCodes = null;
			this.queryNode = queryNode;
			this.columns = null;
			this.command = command;
			bool hasConnection = this.connection != null;
			if (hasConnection) {
				bool isDriverSettings = this.connection.connectionInfo is DriverSettings;
				if (isDriverSettings) {
					this.converter = ((DriverSettings) this.connection.connectionInfo).GetDateTimeSettings();
				} else {
					this.converter = DataValueConverter.Default;
				}
				String ignoreSetting = this.connection.connectionInfo.GetSetting("ignoretypeerrors");
				bool noIgnoreSetting = StringUtil.IsNullOrEmpty(ignoreSetting);
				if (!noIgnoreSetting) {
					String[] typeNames = StringUtil.Split(ignoreSetting, ',');
					this.ignoredTypeCodes = new int[typeNames.Length];
					for (int index = 0; index < typeNames.Length; index++) {
						String typeName = typeNames[index];
						bool isWildcard = typeName.Equals("*");
						if (isWildcard) {
							this.ignoredTypeCodes = new int[0];
							break;
						}
						this.ignoredTypeCodes[index] = SchemaHelper.GetTypeCode(typeName);
					}
				}
			} else {
				this.converter = DataValueConverter.Default;
			}
		}
		public void SetConvertValues(bool convert) {
			this.convertValues = convert;
		}
		public bool MovePrevious() {
			ErrorFactory.CreateException("RealDbQueryResultSet", "Moving previous is not supported by current cursor.", new Object[0]);
			bool moved = false;
			return moved;
		}
		/// <summary>
		/// The row counter moves only when Read returns true. A null reader reports no row. Any
		/// exception from the reader is wrapped in a SinkException that carries its message.
		/// </summary>
		public bool MoveNext() {
			try {
				bool hasRow = this.reader != null && this.reader.Read();
				bool result = hasRow;
				bool noRow = !hasRow;
				if (!noRow) {
					++this.rowIndex;
				}
				return result;
			} catch (Exception ex) {
				throw new SinkException("RealDbQueryResultSet", ExceptionFormatter.GetMessage(ex), ex);
			}
		}
		public bool MoveToAbsolute(int position) {
			throw new SinkException("RealDbQueryResultSet", ErrorFactory.FormatMessage("Moving absolute is not supported by current cursor.", new Object[0]));
		}
		/// <summary>
		/// The reader field is cleared in a finally block even if Close throws, but that exception
		/// then leaves the method before the command is disposed. Exceptions from disposing the
		/// command are swallowed, and the field is cleared afterwards.
		/// </summary>
		public void Close() {
			try {
				bool hasReader = this.reader != null;
				if (hasReader) {
					this.reader.Close();
				}
			} finally {
				this.reader = null;
			}
			try {
				bool hasCommand = this.command != null;
				if (hasCommand) {
					this.command.Dispose();
				}
			} catch (Exception) {
			}
			this.command = null;
		}
		
		/// <summary>
		/// Loaded once and then cached until ResetResult. With no reader the result is an empty
		/// array. With a connection, the connection builds the descriptors from the reader and
		/// query node; without one, BuildSchemaColumns reads the reader's schema table.
		/// </summary>
		public ColumnMetadata[] GetColumns() {
			bool notLoaded = this.columns == null;
			if (notLoaded) {
				bool noReader = this.reader == null;
				TypedList<ExtendedDescriptor> descriptors;
				if (noReader) {
					descriptors = new TypedList<ExtendedDescriptor>();
				} else {
					bool noConnection = this.connection == null;
					if (noConnection) {
						descriptors = DbQueryResultSet.BuildSchemaColumns(this.reader, this.queryNode);
					} else {
						descriptors = this.connection.GetSchemaColumns(this.reader, this.queryNode);
					}
				}
				this.columns = descriptors.ToTypedArray(typeof(ExtendedDescriptor));
			}
			ColumnMetadata[] result = this.columns;
			return result;
		}
		public Object GetValue(int index) {
			Object value = this.GetRawValue(index);
			return value;
		}

		public Object GetValueConverted(int index, int typeCode) {
			Object value = this.GetTypedValue(index, typeCode);
			return value;
		}
		/// <summary>
		/// Any exception while loading the columns is swallowed and the count reported is 0.
		/// </summary>
		public int GetColumnCount() {
			int count = 0;
			try {
				count = this.GetColumns().Length;
			} catch (Exception) {
			}
			int result = count;
			return result;
		}
		public int GetResultIndex() {
			int index = this.resultIndex;
			return index;
		}
		public void SetFilter(IStateSink sink) {
		}
		/// <summary>
		/// -99 is the code ConvertValueAt treats as "return as read", so only the date and time
		/// wrapping is applied.
		/// </summary>
		private Object GetRawValue(int index) {
			Object value = this.ConvertValueAt(index, -99, 0);
			return value;
		}
		/// <summary>
		/// For codes 7, 8 and 15, the scale comes from the column's GetStoreIndex; every other
		/// code, and any index outside the column array, uses scale 0.
		/// </summary>
		private Object GetTypedValue(int index, int typeCode) {
			int scale = 0;
			ColumnMetadata[] metadata = this.GetColumns();
			bool validIndex = index > -1 && metadata != null && index < metadata.Length;
			if (validIndex) {
				int code = typeCode;
				switch (code) {
				case 7:
				case 8:
				case 15:
					scale = metadata[index].GetStoreIndex();
					break;
				}
			}
			Object value = this.ConvertValueAt(index, typeCode, scale);
			return value;
		}

		/// <summary>
		/// Reads the value first. A DateTime becomes a DateTimeValue whose kind follows the
		/// column's GetPrecision: 17 gives kind 2 and 5 gives kind 1. A TimeSpan becomes a
		/// DateTimeValue of its ticks plus SchemaHelper.EpochTicks with kind 2, so a one-hour span
		/// gives a point one hour after that epoch. A DateTimeOffset becomes its UTC time. Only the
		/// conversion steps below are inside the try, so read errors are never suppressed by the
		/// ignore list.
		/// </summary>
		private Object ConvertValueAt(int index, int typeCode, int scale) {
			Object value = this.ReadValueInternal(index, typeCode);
			bool isDateTime = value is DateTime;
			if (isDateTime) {
				DateTimeValue dateValue = new DateTimeValue((DateTime) value);
				ColumnMetadata column = this.GetColumns()[index];
				bool isTime = column.GetPrecision() == 17;
				if (isTime) {
					dateValue.SetTimeKind(2);
				} else {
					bool isDate = column.GetPrecision() == 5;
					if (isDate) {
						dateValue.SetTimeKind(1);
					}
				}
				value = dateValue;
			} else {
				bool isTimeSpan = value is TimeSpan;
				if (isTimeSpan) {
					DateTimeValue timeValue = new DateTimeValue(((TimeSpan) value).Ticks + SchemaHelper.EpochTicks, false, false);
					timeValue.SetTimeKind(2);
					value = timeValue;
				}
			}
			bool isDateTimeOffset = value is DateTimeOffset;
			if (isDateTimeOffset) {
				value = new DateTimeValue(((DateTimeOffset) value).UtcDateTime);
			}
			// The wrapping above happens before these checks, so a date or time value requested as
			// 17, 5 or 6 is already a DateTimeValue and passes straight through.
			try {
				bool asString = typeCode == 16;
				if (asString) {
					Object formatted = this.converter.FormatValue(value);
					return formatted;
				}
				bool passThrough = typeCode == 1 || typeCode == 1 || typeCode == 1;
				if (passThrough) {
					return value;
				}
				bool isRaw = typeCode == -99;
				if (isRaw) {
					return value;
				}
				bool isDateValue = (typeCode == 17 || typeCode == 5 || typeCode == 6) && value is DateTimeValue;
				if (isDateValue) {
					return value;
				}
				bool isTimeValue = typeCode == 17 && value is TimeValue;
				if (isTimeValue) {
					return value;
				}
				bool isGuid = value is Guid;
				if (isGuid) {
					return value;
				}
				bool isBinary = typeCode == 1002;
				if (isBinary) {
					return value;
				}
				bool isDecimal = typeCode == 7 && value is Decimal;
				if (isDecimal) {
					return value;
				}
				// The final path formats the value to text with the default converter, not the
				// instance's converter, and parses that text into the requested code with the
				// given scale.
				String text = DataValueConverter.Default.FormatValue(value);
				Object converted = DataValueConverter.Default.ConvertValue(text, typeCode, scale);
				return converted;
			} catch (Exception ex) {
				bool isIgnored = this.IsIgnoredType(typeCode);
				if (isIgnored) {
					bool hasConnectionInfo = this.connection.connectionInfo != null;
					if (hasConnectionInfo) {
						ILogSink logger = this.connection.connectionInfo.GetLogger();
						bool hasLogger = logger != null;
						if (hasLogger) {
							logger.LogText(0, "", ExceptionFormatter.GetMessage(ex));
						}
					}
					return null;
				}
				throw;
			}
		}

		/// <summary>
		/// A database null becomes null. Values are read through the connection when one exists, so
		/// it can apply its own handling. The two marker strings become booleans before any other
		/// rule, even when conversion is turned off. After that, conversion uses this.columns
		/// directly rather than GetColumns, so the column-based rules apply only once the columns
		/// have already been loaded.
		/// </summary>
		private Object ReadValueInternal(int index, int typeCode) {
			Object value;
			try {
				bool isNull = this.reader.IsDBNull(index);
				if (isNull) {
					return null;
				}
				bool noConnection = this.connection == null;
				if (noConnection) {
					value = this.reader.GetValue(index);
				} else {
					value = this.connection.ReadValue(this.reader, index, typeCode);
				}
				String text = value is String ? (String) value : (String) null;
				bool isFalseMarker = text != null && text.Equals("__0_false__");
				if (isFalseMarker) {
					return false;
				}
				bool isTrueMarker = text != null && text.Equals("__1_true__");
				if (isTrueMarker) {
					return true;
				}
				bool skipConversion = !this.convertValues;
				if (skipConversion) {
					return value;
				}
				bool hasMetadata = value != null && this.columns != null;
				if (hasMetadata) {
					ColumnMetadata column = this.columns[index];
					bool isBoolean = column.GetPrecision() == 3;
					if (isBoolean) {
						bool isText = text != null;
						if (isText) {
							// The comparison is exact: "true", "1" and the true marker give true,
							// and every other text, including "True", gives false.
							bool isNotTrue = !(text == "true") && !(text == "1") && !(text == "__1_true__");
							if (!isNotTrue) {
								value = true;
							} else {
								value = false;
							}
						} else {
							value = System.Convert.ToBoolean(value);
						}
					} else {
						// Text in a non-boolean column is parsed into the column's own
						// GetPrecision code and GetStoreIndex scale, except when the caller asked
						// for code 16.
						bool convertText = value is String && typeCode != 16;
						if (convertText) {
							Object converted = this.converter.ConvertValue((String) value, column.GetPrecision(), column.GetStoreIndex());
							return converted;
						}
					}
				}
				return value;
			} catch (Exception ex) {
				bool hasConnection = this.connection != null;
				if (hasConnection) {
					this.connection.LogFormatted(RealDbConnectionBase.DefaultLogLevel, "RealDbQueryResultSet.getObjectInternal is failed.. Error: {0}, Trace: {1}", new String[]{
						ExceptionFormatter.GetMessage(ex),
						StringUtil.GetStackTrace(ex)
					});
				}
				throw new SinkException("RealDbQueryResultSet", ExceptionFormatter.GetMessage(ex) + " ColumnIndex: " + index + ".", ex);
			}
		}
		/// <summary>
		/// Returns false with no setting, true for the wildcard empty array, and otherwise true
		/// only when typeCode appears in the list.
		/// </summary>
		private bool IsIgnoredType(int typeCode) {
			bool noSetting = this.ignoredTypeCodes == null;
			if (noSetting) {
				return false;
			}
			bool ignoreAll = this.ignoredTypeCodes.Length == 0;
			if (ignoreAll) {
				return true;
			}
			int[] codes = this.ignoredTypeCodes;
			for (int i = 0; i < codes.Length; i++) {
				int code = codes[i];
				bool matches = code == typeCode;
				if (matches) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Builds one descriptor per field from row i of the reader's schema table. The rows
		/// "DataType", "BaseSchemaName" and "ColumnName" are read without guards, so the schema
		/// table must contain them. Optional columns are read only when present, and otherwise fall
		/// back to: ordinal i, size, precision and scale 0, not read-only, not auto-increment, and
		/// nullable unless the column is a key.
		/// </summary>
		private static TypedList<ExtendedDescriptor> BuildSchemaColumns(System.Data.IDataReader reader, IQueryNode queryNode) {
			System.Data.DataTable schema = reader.GetSchemaTable();
			int fieldCount = reader.FieldCount;
			TypedList<ExtendedDescriptor> result = new TypedList<ExtendedDescriptor>();
			for (int i = 0; i < fieldCount; i++) {
				int ordinal = i;
				System.Data.DataRow row = schema.Rows[ordinal];
				System.Type dataType = (System.Type) row["DataType"];
				String catalogName = null;
				try {
					catalogName = row["BaseCatalogName"] as String;
				} catch (Exception) {
				}
				String schemaName = row["BaseSchemaName"] as String;
				String tableName = null;
				// The query node's names are used only when its select list has exactly as many
				// entries as the reader has fields, so that positions line up one to one.
				bool fieldsMatch = queryNode != null && queryNode.GetSelectColumns() != null && queryNode.GetSelectColumns().GetCount() == fieldCount;
				if (fieldsMatch) {
					QueryField field = RealDbConnectionBase.GetTableAt(queryNode, i);
					bool hasField = field != null;
					if (hasField) {
						tableName = field.GetColumnName();
					}
				}
				bool noTableName = tableName == null;
				if (noTableName) {
					// A DataRow indexer throws for a column the table lacks, so "BaseTableName" is
					// tried first and "TableName" second. If both fail, the table name stays null.
					try {
						tableName = row["BaseTableName"] as String;
					} catch {
						try {
							tableName = row["TableName"] as String;
						} catch {
						}
					}
				}
				String columnName = row["ColumnName"] as String;
				bool isKey = false;
				bool keyValue;
				if (schema.Columns.IndexOf("IsKey") > -1) {
					keyValue = RealDbConnectionBase.ToBoolOrDefault(row["IsKey"], false);
				} else {
					keyValue = false;
				}
				isKey = keyValue;
				int typeCode = (int) ColumnBinder.ToDbType(dataType);
				String typeName = ColumnBinder.GetTypeName((System.Data.DbType) typeCode);
				bool isExtendedReader = reader is ExtendedDataReader;
				// For an ExtendedDataReader, the native names tinyint, integer, bigint, double and
				// decimal (matched without regard to case) replace both the type name and the code
				// taken from the CLR type. Any other native name keeps the mapped values.
				if (isExtendedReader) {
					ExtendedDataReader extendedReader = (ExtendedDataReader) reader;
					String nativeTypeName = extendedReader.GetDataTypeName(ordinal);
					bool isTinyInt = StringUtil.EqualsIgnoreCase("tinyint", nativeTypeName);
					if (isTinyInt) {
						typeName = nativeTypeName;
						typeCode = 2;
					} else {
						bool isInteger = StringUtil.EqualsIgnoreCase("integer", nativeTypeName);
						if (isInteger) {
							typeName = nativeTypeName;
							typeCode = 11;
						} else {
							bool isBigInt = StringUtil.EqualsIgnoreCase("bigint", nativeTypeName);
							if (isBigInt) {
								typeName = nativeTypeName;
								typeCode = 12;
							} else {
								bool isDouble = StringUtil.EqualsIgnoreCase("double", nativeTypeName);
								if (isDouble) {
									typeName = nativeTypeName;
									typeCode = 8;
								} else {
									bool isDecimal = StringUtil.EqualsIgnoreCase("decimal", nativeTypeName);
									if (isDecimal) {
										typeName = nativeTypeName;
										typeCode = 7;
									}
								}
							}
						}
					}
				}
				TypedList<String> tags = new TypedList<String>();
				tags.Add("SystemDataType");
				tags.Add(typeName);
				result.Add(new ExtendedDescriptor((schema.Columns.IndexOf("Ordinal") > -1 ? RealDbConnectionBase.ToIntOrDefault(row["Ordinal"], ordinal) : ordinal), catalogName, schemaName, tableName, tableName, columnName, columnName, typeCode, 0, (schema.Columns.IndexOf("ColumnSize") > -1 ? RealDbConnectionBase.ToIntOrDefault(row["ColumnSize"], 0) : 0), (schema.Columns.IndexOf("NumericPrecision") > -1 ? RealDbConnectionBase.ToIntOrDefault(row["NumericPrecision"], 0) : 0), (schema.Columns.IndexOf("NumericScale") > -1 ? RealDbConnectionBase.ToIntOrDefault(row["NumericScale"], 0) : 0), false, false, false, (schema.Columns.IndexOf("IsNullable") > -1 ? RealDbConnectionBase.ToBoolOrDefault(row["IsNullable"], !isKey) : !isKey), (schema.Columns.IndexOf("IsReadOnly") > -1 ? RealDbConnectionBase.ToBoolOrDefault(row["IsReadOnly"], false) : false), isKey, (schema.Columns.IndexOf("IsAutoIncrement") > -1 ? RealDbConnectionBase.ToBoolOrDefault(row["IsAutoIncrement"], false) : false), null, null, tags));
			}
			return result;
		}
		/// <summary>
		/// ResetResult runs before NextResult, so the next GetColumns call reloads metadata for the
		/// new result. The result index is also set to -1, which is what GetResultIndex reports
		/// afterwards.
		/// </summary>
		public bool NextResultSet() {
			bool hasNext;
			bool noReader = this.reader == null;
			if (noReader) {
				hasNext = false;
			} else {
				this.ResetResult();
				hasNext = this.reader.NextResult();
			}
			return hasNext;
		}
		public bool IsClosed() {
			bool closed = false;
			return closed;
		}
		private void ResetResult() {
			this.columns = null;
			this.rowIndex = -1;
			this.resultIndex = -1;
        }
    }
}
