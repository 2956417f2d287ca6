/*
 * Builds and caches database provider objects chosen from a provider name or a live DbConnection,
 * and also supplies data-access message templates and an in-memory schema result set. GetOrCreate
 * keys its cache on the name plus every connection option sorted by key, so calls with the same
 * settings share one initialized provider until ClearCache closes and drops them all.
 * CreateProviderFromName strips an optional pooling prefix from the connection string and then
 * walks an ordered chain of name tests to pick a provider class. CreateProviderFromConnection
 * derives a name from the connection's type and feeds it into that same chain, bypassing the
 * cache. SchemaTableBuilder fills a RecordReader with one row per type mapping.
 */
using System;
using System.Collections;
using System.IO;
using System.Security;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Web;

namespace DataProvider
{
	/// <summary>
	/// Holds the context handed to every provider it builds and a cache of initialized providers
	/// that is guarded by locking on the cache object itself.
	/// </summary>
	internal class DataContextFactory
	{
		/// <summary>
		/// Parent options source, which each provider receives wrapped in an OptionsProvider
		/// together with the per-call options. CreateProviderFromConnection reads an option from it
		/// before any null check, so it must be set before that method is called.
		/// </summary>
		protected internal IDatabase Context;

		/// <summary>
		/// Keyed by the output of BuildCacheKey. Every read, write and clear happens while holding
		/// a lock on this instance.
		/// </summary>
		private ConnectionProperties<string, ITransactionalDatabase> cache = new ConnectionProperties<string, ITransactionalDatabase>();

		public DataContextFactory(IDatabase a)
		{
			Context = a;
		}

		/// <summary>
		/// Returns the cached provider for this name and option set, or else creates one, runs
		/// Initialize once and stores it. The whole lookup, create and store sequence runs under
		/// one lock, so two threads with the same key never build two providers, but building any
		/// provider blocks all other lookups. If creation or Initialize throws, nothing is cached
		/// and the exception propagates.
		/// </summary>
		public ITransactionalDatabase GetOrCreate(string a, CookieJar c)
		{
			// The key is built before CreateProviderFromName runs because that method can rewrite
			// the connectionstring entry in c. The key therefore reflects the options exactly as
			// the caller passed them.
			string text = BuildCacheKey(a, c);
			lock (cache)
			{
				ITransactionalDatabase created;
				if (cache.ContainsKey(text))
				{
					return cache.Get(text);
				}
				created = CreateProviderFromName(a, c);
				created.Initialize();
				cache.Put(text, created);
				return created;
			}
		}

		/// <summary>
		/// Tests the name against an ordered chain of predicates and takes the first match. A name
		/// that satisfies two tests goes to the earlier branch, so reordering branches changes
		/// which class is used. Names that match nothing go to FallbackProviderFactory when it
		/// accepts them, and otherwise to StandardProvider. This method mutates c: the pooling
		/// prefix rewrites connectionstring, and one branch may add storesuppercaseidentifiers.
		/// </summary>
		public virtual ITransactionalDatabase CreateProviderFromName(string a, CookieJar c)
		{
			string originalName = null;
			string text = (string)c.Get("connectionstring");
			if (StringUtil.StartsWith(text, "pooling://", ignoreCase: true))
			{
				// Keeps the caller's name so it can be applied as the pool name on the finished
				// provider.
				originalName = a;
				int num = text.IndexOf("/", "pooling://".Length);
				if (num > -1)
				{
					a = StringSlicer.Slice(text, "pooling://".Length, num);
					text = StringSlicer.SliceFrom(text, num + 1);
				}
				else
				{
					a = StringSlicer.SliceFrom(text, "pooling://".Length);
				}
				// Written back so the OptionsProvider built below sees the connection string
				// without the pooling part.
				c.Set("connectionstring", text);
			}
			IDatabase database = new OptionsProvider(c, Context);
			DataAccessBase ib;
			if (SqlServerConnector.IsSqlServerProvider(a))
			{
				ib = new SqlServerConnector(database);
			}
			else if (OracleDataProvider.IsRedshift(a))
			{
				// The option is set only when the caller gave no value, so an explicit setting is
				// kept. The OptionsProvider is then rebuilt over the updated options before the
				// provider is constructed.
				if (!c.ContainsKey("storesuppercaseidentifiers"))
				{
					c.Set("storesuppercaseidentifiers", "true");
					database = new OptionsProvider(c, Context);
				}
				ib = new OracleDataProvider(database, a);
			}
			else if (AccessProvider.IsAccessProvider(a))
			{
				ib = new AccessProvider(database);
			}
			else if (MySqlDataAccess.IsMySqlConnection(a))
			{
				ib = new MySqlDataAccess(database);
			}
			else if (PostgreSqlDataAccess.IsPostgreSqlName(a))
			{
				ib = new PostgreSqlDataAccess(database);
			}
			else if (RedshiftDataAccess.IsRedshift(a))
			{
				ib = new RedshiftDataAccess(database);
			}
			else if (Db2DataAccess.IsDb2Name(a))
			{
				ib = new Db2DataAccess(database);
			}
			else if (Db2SchemaProvider.IsDb2ConnectionName(a))
			{
				ib = new Db2SchemaProvider(database);
			}
			else if (DialectProviderE.Matches(a))
			{
				ib = new DialectProviderE(database);
			}
			else if (DialectProviderF.Matches(a))
			{
				ib = new DialectProviderF(database);
			}
			else if (DialectProviderG.Matches(a))
			{
				ib = new DialectProviderG(database);
			}
			else if (FirebirdSchemaReader.IsFirebirdProvider(a))
			{
				ib = new FirebirdSchemaReader(database);
			}
			else if (AccessSchemaProvider.IsOleDbProviderName(a))
			{
				ib = new AccessSchemaProvider(database);
			}
			else if (StringUtil.HasPrefix(a, "System.Data.CData.Snowflake"))
			{
				ib = new SnowflakeProvider(database);
			}
			else if (SingleStoreProvider.IsSingleStoreProvider(a))
			{
				ib = new SingleStoreProvider(database);
			}
			else if (SqliteProvider.IsSqliteName(a))
			{
				ib = new SqliteProvider(database);
			}
			else if (MariaDbAccess.IsMariaDbName(a))
			{
				ib = new MariaDbAccess(database);
			}
			else if (OracleDataAccessor.IsOracleOciProvider(a))
			{
				ib = new OracleDataAccessor(database);
			}
			else if (SqlServerDataAccess.IsSqlServerProvider(a))
			{
				ib = new SqlServerDataAccess(database);
			}
			else if (TeradataDataAccess.IsTeradataConnection(a))
			{
				ib = new TeradataDataAccess(database);
			}
			else if (DatabricksDataAccess.IsDatabricksConnection(a))
			{
				ib = new DatabricksDataAccess(database);
			}
			else if (SalesforceDialect.IsRedshift(a))
			{
				ib = new SalesforceDialect(database);
			}
			else if (SynapseDataAccess.IsSynapseName(a))
			{
				ib = new SynapseDataAccess(database);
			}
			else if (VerticaDataAccess.IsRedshift(a))
			{
				ib = new VerticaDataAccess(database);
			}
			else if (DialectProviderT.Matches(a))
			{
				ib = new DialectProviderT(database);
			}
			else if (KafkaAccess.IsKafkaName(a))
			{
				ib = new KafkaAccess(database);
			}
			else if (GoogleBigQueryAccess.IsGoogleBigQueryName(a))
			{
				ib = new GoogleBigQueryAccess(database);
			}
			else if (AlloyDbProvider.IsPostgreSqlName(a))
			{
				ib = new AlloyDbProvider(database);
			}
			else if (SybaseDataAccess.IsSybaseName(a))
			{
				ib = new SybaseDataAccess(database);
			}
			else if (Dynamics365DataAccess.IsRedshift(a))
			{
				ib = new Dynamics365DataAccess(database);
			}
			else if (CdsDataAccess.IsCdsConnection(a))
			{
				ib = new CdsDataAccess(database);
			}
			else if (DynamicsCrmDataAccess.IsDynamicsCrmName(a))
			{
				ib = new DynamicsCrmDataAccess(database);
			}
			else if (CouchbaseDataAccess.IsCouchbaseName(a))
			{
				ib = new CouchbaseDataAccess(database);
			}
			else if (SapHanaDialect.IsSapHana(a))
			{
				ib = new SapHanaDialect(database);
			}
			else if (HubSpotAccess.IsRedshift(a))
			{
				ib = new HubSpotAccess(database);
			}
			else if (ZohoCrmDataAccess.IsRedshift(a))
			{
				ib = new ZohoCrmDataAccess(database);
			}
			else if (a.StartsWith("System.Data.CData."))
			{
				ib = new CDataDriverAccess(database);
			}
			else if (CsvProvider.IsCsvName(a))
			{
				// The only branch that also passes the raw options c to the constructor.
				ib = new CsvProvider(database, c);
			}
			else
			{
				// The fallback factory is consulted first, and StandardProvider is used only when
				// it declines the name.
				ib = ((!FallbackProviderFactory.CanCreate(a)) ? new StandardProvider(database) : FallbackProviderFactory.Create(database));
			}
			// Set only when the pooling prefix matched, so non-pooled providers never receive a
			// pool name.
			if (originalName != null)
			{
				ib.SetPoolName(originalName);
			}
			return ib;
		}

		/// <summary>
		/// Derives a provider name from a live DbConnection and delegates to CreateProviderFromName
		/// without touching the cache. After logging, it returns null when the connection string or
		/// type can't be read or no name can be derived. On success, c gains connectionstring,
		/// userconnectionid and providername entries.
		/// </summary>
		public virtual IStatementBuilder CreateProviderFromConnection(DbConnection a, CookieJar c)
		{
			string connectionString = null;
			string text = null;
			// This option serves as the prefix of every log entry written below. When it is absent
			// it becomes an empty string, and that absence is itself logged.
			string text2 = Context.GetConnectionOption("_userconnection");
			if (StringUtil.IsNullOrEmpty(text2))
			{
				text2 = "";
				text = "";
				if (Context != null && Context.GetEventLog() != null)
				{
					Context.GetEventLog().Write(2, LogEntry.InfoConnectionLog.WithPrefix(text).WithMessage("RealDbDataContextFactory"), "Retrieving the userConnectionId is failed. ConnectionType:" + text, new object[0]);
				}
			}
			// The reads are wrapped so that a connection that throws, including a null connection,
			// ends in a logged null return rather than an exception. In that case connectionString
			// stays null and the next check returns.
			try
			{
				connectionString = a.ConnectionString;
				text = a.GetType().FullName;
			}
			catch (Exception ex)
			{
				if (Context != null && Context.GetEventLog() != null)
				{
					Context.GetEventLog().Write(2, LogEntry.InfoConnectionLog.WithPrefix(text2).WithMessage("RealDbDataContextFactory"), "Creating the RealDb data context is failed.", new object[0]);
				}
			}
			if (StringUtil.IsNullOrEmpty(connectionString))
			{
				if (Context != null && Context.GetEventLog() != null)
				{
					Context.GetEventLog().Write(2, LogEntry.InfoConnectionLog.WithPrefix(text2).WithMessage("RealDbDataContextFactory"), "The connection string is null or empty.", new object[0]);
				}
				return null;
			}
			if (StringUtil.IsNullOrEmpty(text))
			{
				if (Context != null && Context.GetEventLog() != null)
				{
					Context.GetEventLog().Write(2, LogEntry.InfoConnectionLog.WithPrefix(text2).WithMessage("RealDbDataContextFactory"), "The providerName is not found. Connection Type: " + text, new object[0]);
				}
				return null;
			}
			// Stored before the provider name is resolved, so c keeps this entry even when the
			// method later returns null.
			c.Set("connectionstring", connectionString);
			string text3 = null;
			// Reads the pair table two entries at a time, comparing the type name
			// case-insensitively and stopping at the first match.
			for (int i = 0; i < KnownConnectionTypes.Length; i += 2)
			{
				if (StringUtil.EqualsIgnoreCase(text, KnownConnectionTypes[i]))
				{
					text3 = KnownConnectionTypes[i + 1];
					break;
				}
			}
			// Unlisted types fall back to their namespace; for example, type
			// "Foo.Bar.BazConnection" gives the provider name "Foo.Bar". A type name with no dot,
			// or whose only dot is at index 0, yields nothing, and the method returns null.
			if (StringUtil.IsNullOrEmpty(text3))
			{
				int num = text.LastIndexOf(".");
				if (num > 0)
				{
					text3 = text.Substring(0, num);
				}
			}
			if (StringUtil.IsNullOrEmpty(text3))
			{
				if (Context != null && Context.GetEventLog() != null)
				{
					Context.GetEventLog().Write(2, LogEntry.InfoConnectionLog.WithPrefix(text2).WithMessage("RealDbDataContextFactory"), "Retrieving the ProviderName is failed. ConnectionType:" + text, new object[0]);
				}
				return null;
			}
			// Recorded in c, which CreateProviderFromName wraps in the OptionsProvider it hands to
			// the chosen provider.
			c.Set("userconnectionid", text2);
			c.Set("providername", text3);
			return CreateProviderFromName(text3, c);
		}

		/// <summary>
		/// Closes every cached provider and empties the cache under the same lock GetOrCreate uses,
		/// so no lookup sees a half-cleared cache. A Close that throws is swallowed, so the
		/// remaining entries are still closed and Clear still runs. Clearing happens only after the
		/// loop, so the enumeration is not disturbed.
		/// </summary>
		public void ClearCache()
		{
			lock (cache)
			{
				ConnectionStringEnumerator keys = cache.GetKeyEnumerator();
				while (keys.MoveNext())
				{
					string key = (string)keys.GetCurrent();
					IStatementBuilder entry = cache.Get(key);
					try
					{
						entry.Close();
					}
					catch (Exception ex)
					{
					}
				}
				cache.Clear();
			}
		}

		/// <summary>
		/// The key is the name, a semicolon, then each option as key='value'; with the keys sorted,
		/// so insertion order has no effect. For example, name "P" with options b=2 and a=1 gives
		/// P;a='1';b='2'; before Normalize. An empty name gives just the options, and a null c
		/// gives just the name.
		/// </summary>
		private static string BuildCacheKey(string a, CookieJar c)
		{
			SqlBuilder key = new SqlBuilder();
			if (!StringUtil.IsNullOrEmpty(a))
			{
				key.Append(a);
			}
			SqlBuilder options = new SqlBuilder();
			if (c != null)
			{
				RecordList2<string> names = new RecordList2<string>();
				ConnectionStringEnumerator keys = c.GetKeyEnumerator();
				while (keys.MoveNext())
				{
					names.Add((string)keys.GetCurrent());
				}
				string[] array = StringUtil.SortStrings(names.ToArray());
				foreach (string text in array)
				{
					// Each option value is cast to string, so a non-string value in c makes this
					// throw.
					options.Append(text).Append("='").Append((string)c.Get(text))
						.Append("';");
				}
			}
			if (options.GetLength() > 0)
			{
				if (key.GetLength() > 0)
				{
					key.Append(";");
				}
				key.Append(options.ToString());
			}
			return StringUtil.Normalize(key.ToString());
		}
		/// <summary>
		/// A flat list of pairs: each even index holds a connection type's full name and the
		/// following odd index holds its provider name. The length must stay even, or the i + 1
		/// read runs past the end.
		/// </summary>
		private static readonly string[] KnownConnectionTypes = new string[]
		{
			"System.Data.SqlClient.SqlConnection", "System.Data.SqlClient", "Microsoft.Data.SqlClient.SqlConnection", "Microsoft.Data.SqlClient", "Oracle.DataAccess.Client.OracleConnection", "Oracle.DataAccess.Client", "System.Data.OracleClient.OracleConnection", "System.Data.OracleClient", "Oracle.DataAccess.Client.OracleConnection", "Oracle.DataAccess.Client",
			"Oracle.ManagedDataAccess.Client.OracleConnection", "Oracle.ManagedDataAccess.Client", "System.Data.SQLite.SQLiteConnection", "System.Data.SQLite", "System.Data.CData.MySQL.MySQLConnection", "System.Data.CData.MySQL", "System.Data.CData.MariaDB.MariaDBConnection", "System.Data.CData.MariaDB", "System.Data.CData.AzureSynapse.AzureSynapseConnection", "System.Data.CData.AzureSynapse",
			"System.Data.CData.AlloyDB.AlloyDBConnection", "System.Data.CData.AlloyDB", "System.Data.CData.SingleStore.SingleStoreConnection", "System.Data.CData.SingleStore", "System.Data.CData.PostgreSQL.PostgreSQLConnection", "System.Data.CData.PostgreSQL", "System.Data.CData.Redshift.RedshiftConnection", "System.Data.CData.Redshift", "IBM.Data.DB2.DB2Connection", "IBM.Data.DB2",
			"System.Data.CData.DB2.DB2Connection", "System.Data.CData.DB2", "Vertica.Data.VerticaClient.VerticaConnection", "Vertica.Data.VerticaClient", "Sap.Data.SQLAnywhere.SAConnection", "Sap.Data.SQLAnywhere", "System.Data.CData.ApacheKafka.ApacheKafkaConnection", "System.Data.CData.ApacheKafka", "System.Data.CData.Dynamics365.Dynamics365Connection", "System.Data.CData.Dynamics365",
			"System.Data.CData.HubSpot.HubSpotConnection", "System.Data.CData.HubSpot", "System.Data.CData.ZohoCRM.ZohoCRMConnection", "System.Data.CData.ZohoCRM", "System.Data.CData.CDS.CDSConnection", "System.Data.CData.CDS", "System.Data.CData.GoogleBigQuery.GoogleBigQueryConnection", "System.Data.CData.GoogleBigQuery", "System.Data.CData.DynamicsCRM.DynamicsCRMConnection", "System.Data.CData.DynamicsCRM",
			"System.Data.CData.CouchbaseSync.CouchbaseSyncConnection", "System.Data.CData.CouchbaseSync", "System.Data.CData.SAPHANA.SAPHANAConnection", "System.Data.CData.SAPHANA", "Community.CsharpSqlite.SQLiteClient.SqliteConnection", "Community.CsharpSqlite.SQLiteClient.SqliteConnection"
		};
	}
	internal class ProviderOptions
	{
	}
	/// <summary>
	/// A singleton message table whose keys are the message templates themselves. The stored text
	/// is what Localize returns for the one supported language.
	/// </summary>
	internal class ResourceMessages : SettingsBase
	{
		public static ResourceMessages Instance = new ResourceMessages();

		private ConnectionProperties<string, string> F = null;

		/// <summary>
		/// Each entry maps a template to its displayed text. A template used with Format or
		/// CreateException but absent here is shown unchanged.
		/// </summary>
		protected internal ResourceMessages()
		{
			F = new ConnectionProperties<string, string>();
			F.Put("The '{0}' connection is not opened", "The '{0}' Connection is not opened");
			F.Put("The IDataConnection must be set.", "The IDataConnection must be set.");
			F.Put("The '{0}' connection open failed: {1}", "The '{0}' connection open failed: {1}");
			F.Put("The '{0}' data type is not supported.", "The '{0}' data type is not supported.");
			F.Put("The query string is empty.", "The query string is empty.");
			F.Put("The merge operation is not supported in {0} data base.", "The merge operation is not supported in {0} data base.");
			F.Put("The drop table operation is not supported in {0} data base.", "The drop table operation is not supported in {0} data base.");
			F.Put("The create temp table operation is not supported in {0} data base.", "The create temp table operation is not supported in {0} data base.");
			F.Put("'{0}' operation is not supported in '{1}' database.", "'{0}' operation is not supported in '{1}' database.");
			F.Put("Failed to create the temp table '{0}'. Error message: [{1}].", "Failed to create the temp table '{0}'. Error message: [{1}].");
			F.Put("Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].");
			F.Put("Executed query: DROP TABLE [{0}].", "Executed query: DROP TABLE [{0}].");
			F.Put("Failed to drop table [{0}]. Error message: [{1}].", "Failed to drop table [{0}]. Error message: [{1}].");
			F.Put("The value [{0}] for column [{1}] is not suitable for type: [{2}].", "The value [{0}] for column [{1}] is not suitable for type: [{2}].");
			F.Put("Prepared Parameters: {0}.", "Prepared Parameters: {0}.");
			F.Put("[Parameter Column:{0}, DataType:{1}, Value:{2}]", "[Parameter Column:{0}, DataType:{1}, Value:{2}]");
			F.Put("Started transaction", "Started transaction");
			F.Put("Ended transaction", "Ended transaction");
			F.Put("Executing merge from [{0}] to [{1}]", "Executing merge from [{0}] to [{1}]");
			F.Put("Cache server or cache driver does not support batch operations. Using single statements.", "Cache server or cache driver does not support batch operations. Using single statements.");
			F.Put("Column name '{0}' does not match the name '{1}' found in the cache.", "Column name '{0}' does not match the name '{1}' found in the cache.");
			F.Put("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
			F.Put("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");
			F.Put("Data time [{0}] does not fall within the expected range.", "Data time [{0}] does not fall within the expected range.");
			F.Put("The data type {0} is not supported in DDL statement.", "The data type {0} is not supported in DDL statement.");
			F.Put("Drop Table is not supported in Provider Access. Please use the With Truncate option instead or drop the table from the database.", "Drop Table is not supported in Provider Access. Please use the With Truncate option instead or drop the table from the database.");
			F.Put("The '{0}' system table does not support.", "The '{0}' system table does not support.");
			F.Put("The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.");
			F.Put("Azure Synapse does not support merging with column counts over 1020.", "Azure Synapse does not support merging with column counts over 1020.");
			F.Put("Columns of merge statement cannot be null or empty.", "Columns of merge statement cannot be null or empty.");
			F.Put("Column criteria of merge statement cannot be null or empty", "Column criteria of merge statement cannot be null or empty");
		}

		/// <summary>
		/// Returns c unchanged unless language a equals Messages.SupportedLanguage and the table
		/// has a non-empty entry for c. Equals is called on a, so it must not be null.
		/// </summary>
		public string Localize(string a, string c)
		{
			string text = c;
			if (a.Equals(Messages.SupportedLanguage))
			{
				string text2 = F.Get(c);
				if (!StringUtil.IsNullOrEmpty(text2))
				{
					text = text2;
				}
			}
			return text;
		}

		/// <summary>
		/// Delegates to Messages with this table as the text source.
		/// </summary>
		public static string Format(string a, params object[] c)
		{
			return Messages.GetMessage(Instance, a, c);
		}

		public static DetailedException CreateException(string a, string c, params object[] d)
		{
			return Messages.CreateException(Instance, ToCategory(a), c, d);
		}

		/// <summary>
		/// Appends "DataAccess" to form the category; for example, "Sql" becomes "SqlDataAccess".
		/// </summary>
		private static string ToCategory(string a)
		{
			return a + "DataAccess";
		}
	}
	internal class SchemaTableBuilder
	{
		/// <summary>
		/// The default column layout for a data-type schema table. Size is stored, but
		/// BuildSchemaTable reads only Name and Kind.
		/// </summary>
		public static ColumnDefinition[] ColumnDefinitions = new ColumnDefinition[10]
		{
			new ColumnDefinition("TypeName", 255, 16),
			new ColumnDefinition("ProviderDbType", 255, 11),
			new ColumnDefinition("ColumnSize", 255, 11),
			new ColumnDefinition("CreateFormat", 255, 16),
			new ColumnDefinition("CreateParameters", 255, 16),
			new ColumnDefinition("DataType", 255, 16),
			new ColumnDefinition("IsFixedLength", 255, 3),
			new ColumnDefinition("IsFixedPrecisionScale", 255, 3),
			new ColumnDefinition("MaximumScale", 255, 11),
			new ColumnDefinition("MinimumScale", 255, 11)
		};

		/// <summary>
		/// Creates one column descriptor per definition, using the name for both name fields and
		/// Kind as the type. Each descriptor carries a two-entry list holding "SystemDataType"
		/// followed by that type's name. Each element of c is then added as a row through ToArray,
		/// so every element must itself be a TypeMappingList or the cast throws, and row widths are
		/// not checked against the column count.
		/// </summary>
		public static ResultSet BuildSchemaTable(ColumnDefinition[] a, TypeMappingList c, ValueConverter3 d)
		{
			ExtendedSettings[] array = new ExtendedSettings[a.Length];
			for (int i = 0; i < a.Length; i++)
			{
				RecordList2<string> names = new RecordList2<string>();
				names.Add("SystemDataType");
				names.Add(DataAccessBase.GetTypeName(a[i].Kind));
				array[i] = new ExtendedSettings(-1, "", "", "", "", a[i].Name, a[i].Name, a[i].Kind, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, names);
			}
			RecordReader reader = new RecordReader(array, d);
			System.Collections.IEnumerator enumerator = c.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					object current = enumerator.Current;
					reader.AddRow(((TypeMappingList)current).ToArray());
				}
			}
			finally
			{
				// The enumerator is disposed by hand when it supports IDisposable, matching what a
				// foreach loop would do.
				System.IDisposable disposable = enumerator as System.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			return reader;
		}
	}
	/// <summary>
	/// An in-memory cursor over added rows. The position starts at -1, before the first row, so
	/// MoveNext must succeed before any value, raw value or field count is read.
	/// </summary>
	internal sealed class RecordReader : ResultSet
	{
		private RecordList2<object[]> rows = new RecordList2<object[]>();

		private int position = -1;

		private ConnectionSettings5[] columns;

		private ValueConverter3 converter;

		public RecordReader(ConnectionSettings5[] a, ValueConverter3 c)
		{
			columns = a;
			converter = c;
		}

		public void AddRow(object[] a)
		{
			rows.Add(a);
		}

		/// <summary>
		/// Stops at the first row: from position 0 it returns false and stays there.
		/// </summary>
		public bool MovePrevious()
		{
			if (position == 0)
			{
				return false;
			}
			position--;
			return true;
		}

		/// <summary>
		/// Stops at the last row. With no rows, -1 already equals Length() - 1, so the first call
		/// returns false.
		/// </summary>
		public bool MoveNext()
		{
			if (position == rows.Length() - 1)
			{
				return false;
			}
			position++;
			return true;
		}

		/// <summary>
		/// True only for an index strictly before the current row; at position 3, indexes 0 to 2
		/// are true and 3 is false.
		/// </summary>
		public bool IsBeforeCursor(int a)
		{
			return a >= 0 && a < position;
		}

		/// <summary>
		/// Drops every row as well as rewinding, so rows must be added again before the reader can
		/// be read.
		/// </summary>
		public void Reset()
		{
			position = -1;
			rows = new RecordList2<object[]>();
		}

		public ConnectionSettings5[] GetColumns()
		{
			return columns;
		}

		/// <summary>
		/// Returns the stored value for the current row with no type conversion.
		/// </summary>
		public object GetRawValue(int a)
		{
			object obj = rows.GetAt(position)[a];
			return obj;
		}

		/// <summary>
		/// A null is returned as-is. When the requested type c differs from the column's GetPort()
		/// value, the stored value is turned into a string and reparsed by the converter using the
		/// column's GetPoolSize() as length. Otherwise the stored object is returned unchanged.
		/// </summary>
		public object GetValue(int a, int c)
		{
			object obj = rows.GetAt(position)[a];
			if (obj == null)
			{
				return obj;
			}
			if (c != columns[a].GetPort())
			{
				int length = columns[a].GetPoolSize();
				obj = converter.ReadObject(System.Convert.ToString(obj), c, length);
			}
			return obj;
		}

		/// <summary>
		/// The count comes from the current row's array rather than from the column list, so it
		/// requires a current row and reflects that row's own width.
		/// </summary>
		public int GetFieldCount()
		{
			int num = rows.GetAt(position).Length;
			return num;
		}

		public int GetDepth()
		{
			int num = -1;
			return num;
		}

		public void SetContext(IConnectionHandler handler)
		{
		}
	}
	/// <summary>
	/// Holds a name, maximum size and type code for one schema column, exactly as passed to the
	/// constructor.
	/// </summary>
	internal class ColumnDefinition
	{
		public string Name;
		public int Size;
		public int Kind;

		public ColumnDefinition(string name, int maxSize, int type)
		{
			Name = name;
			Size = maxSize;
			Kind = type;
		}
	}
}
