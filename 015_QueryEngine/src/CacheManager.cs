/*
 * Creates and caches database provider contexts. GetDataContext builds a key from the provider
 * type and connection properties. Under a lock it returns the cached context for that key, or
 * creates one through CreateDataContext, which picks the first provider class whose check accepts
 * the type and falls back to GenericContext. A second CreateDataContext overload derives a
 * provider name from a live DbConnection's runtime type and hands it to the first overload without
 * using the cache. ClearCache takes the same lock, calls Savepoint on each cached context, then
 * empties the cache.
 */
namespace QueryEngine {
	using System.Data.Common;
	using System;

	/// <summary>
	/// @exclude 
	/// </summary>
	internal class CacheManager {

		/// <summary>
		/// Passed into every SettingsWrapper built here and used for logging; it may be null, so
		/// each logging site checks it and its logger first.
		/// </summary>
		protected internal IConnectionContext Services;

		public CacheManager(IConnectionContext services) {
		  Services = services;
		}

		/// <summary>
		/// Contexts keyed by the BuildCacheKey string; the map object itself is the lock shared by
		/// GetDataContext and ClearCache.
		/// </summary>
		private AliasMap<string,ITransaction> dataContexts = new AliasMap<string,ITransaction>();


		public ITransaction GetDataContext(string providerType,ConnectionParams connectionInfo) {
		 // The lock covers lookup, creation and registration, so two callers with the same key
		 // cannot both create a context, but callers with other keys also wait while a context is
		 // being built.
		 lock(dataContexts) {
		  string key = BuildCacheKey(providerType,connectionInfo);

		  // 동일하는 key로 등록된 factory가 있으면 가져옴
		  bool found = dataContexts.ContainsKey(key);
		  if(found) {
			return dataContexts.Get(key);
		  }

		  // Rollback runs only on a newly created context before it is cached; a cache hit returns
		  // the context without calling it again.
		  ITransaction context = CreateDataContext(providerType, connectionInfo);
		  context.Rollback();

		  // 등록함
		  dataContexts.Replace(key,context);
		  return context;
		 }
		}

		public virtual ITransaction CreateDataContext(string providerType, ConnectionParams connectionInfo) {
			// 중복 쿼리 실행을 막기 위한 설정
			connectionInfo.S("ignorequeryafterupdate","true");

			IConnectionContext settings = new SettingsWrapper(connectionInfo,this.Services);

			// Checks run in a fixed order and the first match wins, so SqliteContext takes any
			// provider type SqliteSchemaProvider would also accept, and the CData prefix test only
			// sees types every check above it rejected.
			bool matched = SqlServerContext.d(providerType);
			if(matched) {
				return new SqlServerContext(settings);
			}

			matched = OracleSchemaProvider.IsOracleProvider(providerType);
			if(matched) {
				// When the caller has not supplied storesuppercaseidentifiers, the entry is passed
				// to S and settings is rebuilt after that call, so the Oracle provider gets a
				// wrapper constructed from connectionInfo as it stands afterwards; a
				// caller-supplied value is left alone.
				matched = !connectionInfo.ContainsKey("storesuppercaseidentifiers");
				if(matched) {
					connectionInfo.S("storesuppercaseidentifiers", "true");
					settings = new SettingsWrapper(connectionInfo, this.Services);
				}
				return new OracleSchemaProvider(settings, providerType);
			}

			matched = SqliteContext.q(providerType);
			if (matched) {
				return new SqliteContext(settings);
			}

			matched = MySqlSchemaProvider.IsMySqlProvider(providerType);
			if (matched) {
				return new MySqlSchemaProvider(settings);
			}

			matched = PostgreSqlContext.p(providerType);
			if (matched) {
				return new PostgreSqlContext(settings);
			}

			matched = Db2Context.B(providerType);
			if (matched) {
				return new Db2Context(settings);
			}

			matched = RedshiftContext.p(providerType);
			if (matched) {
				return new RedshiftContext(settings);
			}

			matched = AccessContext.W(providerType);
			if (matched) {
				return new AccessContext(settings);
			}

			matched = ExcelContext.W(providerType);
			if (matched) {
				return new ExcelContext(settings);
			}

			matched = SqliteSchemaProvider.IsSqliteConnection(providerType);
			if (matched) {
				return new SqliteSchemaProvider(settings);
			}

			// CData.
			matched = providerType.StartsWith("System.Data.CData.");
			if (matched) {
				return new CDataSchemaProvider(settings);
			}

			// 일반적인 provider 처리
			return new GenericContext(settings);
		}

		// ODBC, OLE DB 일 경우등에 ConnectionString 으로 생성한다.
		public virtual ITransaction CreateDataContext(DbConnection conn, ConnectionParams connectionInfo) {
			string connectionString = null;
			string connectionType = null;

			// If reading either property throws, the failure is logged and the value not yet read
			// stays null for the checks below.
			try {
				connectionString = conn.ConnectionString;
				connectionType = conn.GetType().FullName;
			} catch(Exception) {
				if(Services != null && Services.CreateLogger() != null) {
					Services.CreateLogger().LogText(2, "RealDbDataContextFactory", "Creating the RealDb data context is failed.");
				}
			}

			bool isEmpty = StringHelper.Ev(connectionString);
			if(isEmpty) {
				if(Services != null && Services.CreateLogger() != null) {
					Services.CreateLogger().LogText(2, "RealDbDataContextFactory", "The connection string is null or empty.");
				}
				return null;
			}

			isEmpty = StringHelper.Ev(connectionType);
			if(isEmpty) {
				if(Services != null && Services.CreateLogger() != null) {
					Services.CreateLogger().LogText(2, "RealDbDataContextFactory", "The providerName is not found. Connection Type: " + connectionType);
				}
				return null;
			}

			connectionInfo.S("connectionstring", connectionString);

			string providerName = null;

			// ProviderNames holds pairs: a connection type name at each even index and its
			// provider name at the next odd index. The first pair whose type entry mK accepts
			// wins, e.g. System.Data.SQLite.SQLiteConnection gives System.Data.SQLite.
			for (int i = 0; i < ProviderNames.Length; i += 2) {
				if (StringHelper.mK(connectionType, ProviderNames[i])) {
					providerName = ProviderNames[i + 1];
					break;
				}
			}

			// ODBC 의 경우 "System.Data.Odbc.OdbcConnection"으로 되는데 이게 들어오면 빼준다.
			isEmpty = StringHelper.Ev(providerName);
			if(isEmpty) {
				// Fallback drops the last dotted segment, e.g. System.Data.Odbc.OdbcConnection
				// becomes System.Data.Odbc; a name with no dot, or only a leading one, leaves
				// providerName unset.
				int pos = connectionType.LastIndexOf(".");
				if(pos > 0) {
					providerName = connectionType.Substring(0, pos);
				}
			}

			// 찾아도 결국에  null 이면..
			isEmpty = StringHelper.Ev(providerName);
			if(isEmpty) {
				if(Services != null && Services.CreateLogger() != null) {
					Services.CreateLogger().LogText(2, "RealDbDataContextFactory", "Retrieving the ProviderName is failed. ConnectionType:" + connectionType);
				}
				return null;
			}

			connectionInfo.S("providername", providerName);

			// Goes straight to the provider-type overload, so contexts built from a DbConnection
			// are never cached.
			return CreateDataContext(providerName, connectionInfo);
		}


		public void ClearCache() {
		 lock(dataContexts) {
		  IValueHolder keys = dataContexts.GetKeyList();
		  // Savepoint errors are swallowed per context, so one failing context neither stops the
		  // rest from being processed nor keeps the map from being cleared.
		  while(keys.YK()) {
			string key = (string)keys.Yg();
			ITransaction context = dataContexts.Get(key);
			try {
				context.Savepoint();
			} catch(Exception) {
			}
		  }
		  dataContexts.Clear();
		 }
		}


		private static readonly string[] ProviderNames = {
			"System.Data.SqlClient.SqlConnection",
			"System.Data.SqlClient",

			"Oracle.DataAccess.Client.OracleConnection",
			"Oracle.DataAccess.Client",

			"System.Data.OracleClient.OracleConnection",
			"System.Data.OracleClient",

			"Oracle.DataAccess.Client.OracleConnection",
			"Oracle.DataAccess.Client",

			"System.Data.SQLite.SQLiteConnection",
			"System.Data.SQLite",

			"System.Data.CData.MySQL.MySQLConnection",
			"System.Data.CData.MySQL",

			"System.Data.CData.PostgreSQL.PostgreSQLConnection",
			"System.Data.CData.PostgreSQL",

			"System.Data.CData.Redshift.RedshiftConnection",
			"System.Data.CData.Redshift",

			"IBM.Data.DB2.DB2Connection",
			"IBM.Data.DB2",

			"Community.CsharpSqlite.SQLiteClient.SqliteConnection",
			"Community.CsharpSqlite.SQLiteClient.SqliteConnection"
		};

		/// <summary>
		/// Key layout before EY: the provider type, a ';' only when both parts are present, then
		/// each connection entry as name='value'; in the order CK returns. For example, provider
		/// System.Data.SqlClient with one entry server=db1 gives
		/// System.Data.SqlClient;server='db1';. A null connectionInfo yields the provider part
		/// alone.
		/// </summary>
		private static string BuildCacheKey(string providerType,ConnectionParams connectionInfo) {
			TextBuilder keyBuilder = new TextBuilder();
			
			bool condition = StringHelper.Ev(providerType);
			if(!condition) {
				keyBuilder.Ys(providerType);
			}

			TextBuilder propertiesBuilder = new TextBuilder();
			condition = connectionInfo != null;
			if(condition) {
				Off<string> names = new Off<string>();
				IValueHolder keys = connectionInfo.H();
				while(keys.YK()) {
					names.Add((string)keys.Yg());
				}

				string[] sortedNames = StringHelper.CK(names.p());

				foreach( string key in sortedNames ) {
					propertiesBuilder.Ys(key).Ys("='").Ys((string)connectionInfo.S(key)).Ys("';");
				}
			}

			condition = propertiesBuilder.p() > 0;
			if(condition) {
				condition = keyBuilder.p() > 0;
				if(condition) {
					keyBuilder.Ys(";");
				}
				keyBuilder.Ys(propertiesBuilder.ToString());
			}

			string cacheKey = StringHelper.EY(keyBuilder.ToString());
			return cacheKey;
		}
	}
}
