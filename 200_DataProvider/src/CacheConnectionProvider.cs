/*
 * Supplies the cache connections and cache file locations for a connection context.
 * ValidateSettings reads the cache provider, the cache connection string and the querycache limit
 * from connection options. The memory connection, file connection, BulkStore and
 * DataContextFactory are each created on first request and then returned from their fields.
 * Connections are created through the context factory, with the provider name, connection string
 * and user connection id packed into a CookieJar.
 */
using System;

namespace DataProvider
{
    internal class CacheConnectionProvider
	{
		private ConnectionContext context;
		private DataContextFactory contextFactory;
		private BulkStore store;
		private ConnectionHolder memoryConnection;
		private FileCacheConnection fileConnection;
		public string DatabaseFileName = "cache.db";
		/// <summary>
		/// Stays -1 until ValidateSettings finds a non-empty querycache option.
		/// </summary>
		private int queryCacheLimit = -1;

		public CacheConnectionProvider(ConnectionContext connectionContext)
		{
			context = connectionContext;
		}

		public void ValidateSettings()
		{
			string qs = GetProviderName();
            string df = GetConnectionString();

			if (!StringSlicer.I(qs, GetDefaultProviderName()) && StringUtil.vO(df)) {
				throw ErrorFactory5.d("ConnectionException", "The Cache Connection property was not set.");
			}

			string cs = context.GetConnectionOption("querycache");
			
			if (cs != null && cs.Length > 0) {
				// Set to 0 before parsing, so a value int.Parse rejects leaves 0 behind as well as
				// raising ConnectionException.
				queryCacheLimit = 0;
				try {
					queryCacheLimit = int.Parse(cs);
				} catch (System.Exception) {
                    throw ErrorFactory5.d("ConnectionException", "The QueryCache property requires a numeric value.");
				}
			}
		}

        /// <summary>
        /// Each close is tried separately, so one failure does not stop the rest. The fields are
        /// not reset, so later getters return the same objects. Closing the file connection goes
        /// through OpenConnection, which first runs the 30-minute file refresh.
        /// </summary>
        public void CloseConnections()
        {
            System.Exception exc = null;
            if (memoryConnection != null) {
                try { memoryConnection.GetConnection().Close(); } catch (System.Exception e) { exc = e; }
            }
            if (this.fileConnection != null)
            {
                try { this.fileConnection.OpenConnection().Close(); } catch (System.Exception e) { exc = e; }
            }
			if (store != null) { // QueryCache
                try { store.r(); } catch (System.Exception e) { exc = e; }
			}
			if (contextFactory != null) {
				contextFactory.ClearCache();
			}
        }

		public int GetQueryCacheLimit()
		{
			int c = this.queryCacheLimit;
			
			return c;
		}

		/// <summary>
		/// With create false this returns null until a call with create true has built the
		/// connection. The QueryCacheLocation option selects either the ":memory:" data source or
		/// the option prefixed with "//", and the connection is initialized before it is stored.
		/// </summary>
		public ConnectionHolder GetMemoryConnection(bool create)
		{
			if (memoryConnection == null && create) {

				string cp = context.GetConnectionOption("QueryCacheLocation");

				string cs;

				if (StringUtil.vO(cp)) {
					cs = ":memory:";
				}
				else {
					cs = "//" + cp;
				}

                ITransactionalDatabase conn = CreateConnection("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + cs);

				conn.Initialize();
				
				ConnectionHolder holder = new ConnectionHolder();
				holder.SetConnection(conn);
				
				memoryConnection = holder;
			}

			ConnectionHolder r = memoryConnection;
			
			return r;
		}

		/// <summary>
		/// On first call, RefreshCacheFile runs with no connection before initialization, so a
		/// cache file last accessed more than 30 minutes ago is deleted before the new connection
		/// opens it.
		/// </summary>
		public FileCacheConnection GetFileConnection()
		{
            if (this.fileConnection == null) {
				string cacheLocation = this.GetCacheFilePath();

                ITransactionalDatabase conn = CreateConnection("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + cacheLocation);

				FileCacheConnection c = new FileCacheConnection(cacheLocation);
				c.RefreshCacheFile(null, cacheLocation);				
				conn.Initialize();					
				c.SetConnectionTarget(conn);

				this.fileConnection = c;
			}

            FileCacheConnection r = this.fileConnection;
			
			return r;
		}

		public BulkStore GetStore()
		{
			BulkStore c;
			if (store == null) {
				store = new BulkStore(context, null);
			}
			c = store;
			
			return c;
		}

		/// <summary>
		/// The order is: the local path derived from Location, then the global path derived from
		/// Location, then a probe next to the assembly, then the ApplicationData folder.
		/// </summary>
		public string ResolveDatabasePath()
		{
			string cacheFile = "";

			string osPath = context.GetLocation2();
			string lpath = StringUtil.Sq(osPath);
			string gpath = StringUtil.CP(context.GetLocation2(), false);

			if (!StringUtil.vO(lpath)) {
				return StringUtil.F(lpath, DatabaseFileName);
			}

			if (!StringUtil.vO(gpath)) {
				return StringUtil.F(gpath, DatabaseFileName);
			}

			// The probe runs under createLock, so concurrent callers do not interleave creating
			// and deleting the probe file.
			object syncLock = createLock;
			System.Threading.Monitor.Enter(syncLock);

			string cFile = "cache.db";
			bool assemblyMetadataFound = false;
			bool dbcreated = false;
            System.IO.FileStream fileStream = null;
			try {
				System.Reflection.Assembly c = System.Reflection.Assembly.GetExecutingAssembly();
				
                cFile = c.GetName().Name + ".db";

				// Assemblies loaded from the global assembly cache skip the probe. The probe opens
				// or creates the file named after the assembly with a .db extension, and deletes
				// it again only if this call created it; the path is still returned.
				if (! c.GlobalAssemblyCache) {
					cacheFile = StringUtil.CP(cFile, true);
					dbcreated = !System.IO.File.Exists(cacheFile);
					fileStream = System.IO.File.Open(cacheFile, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
					assemblyMetadataFound = true;
				}
			} catch (System.Exception) {
			} finally {
				if (fileStream != null) {
					fileStream.Close();
					try {
						if (dbcreated) {
							System.IO.File.Delete(cacheFile);
						}
					} catch {
					}
				}
                System.Threading.Monitor.Exit(syncLock);
			}

			// Reached when the probe was skipped or threw. The ApplicationData subfolder is
			// created if it is missing, and any failure yields an empty string.
			if (!assemblyMetadataFound) {
				try {
					string applicationPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
					string databasePath = System.IO.Path.Combine(applicationPath, "EvdeFen");
					cacheFile = System.IO.Path.Combine(databasePath, cFile);

					if (!System.IO.Directory.Exists(databasePath)) {
						System.IO.Directory.CreateDirectory(databasePath);
					}
				} catch (System.Exception) {
					cacheFile = "";
				}
			}

			return cacheFile;
		}

		public string GetProviderName()
		{
			string a = null;
			a = context.GetConnectionOption("cacheprovider");

			if (a == null || a.Length == 0) {
				return GetDefaultProviderName();
			}
			else {
				return a;
			}
		}

		/// <summary>
		/// The cacheconnection option is returned unchanged unless it fails the StringUtil.vO test.
		/// Then, only for the default provider (compared case-insensitively) and a cache location,
		/// the result is "data source=file:" plus the location joined with DatabaseFileName; an
		/// exception from the join leaves the bare location in that string.
		/// </summary>
		public string GetConnectionString()
		{
			string providerName = this.GetProviderName();
			string cs = context.GetConnectionOption("cacheconnection");
			 
			if (StringUtil.vO(cs)) {
				
				string location = this.GetCacheLocation();

				if (providerName.ToLower().Equals(GetDefaultProviderName().ToLower())) { // default cache
					
					if (!StringUtil.vO(location)) {
						try {
							location =  StringUtil.l(location, DatabaseFileName);
						} catch (System.Exception) {
						}

						cs = "data source=file:" + location;
					}
				}
			}

			string r = cs;

			return r;
		}

		private static string GetDefaultProviderName()
		{
			string providerName = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";

            return providerName;
		}

		private string GetCacheLocation()
		{
			string lv = context.GetConnectionOption("cachelocation");
			string el;
			
			if (!StringUtil.vO(lv)) {
				lv = StringUtil.kS(lv);
			}

			el = lv;

			return el;
		}

		private DataContextFactory GetContextFactory()
		{
			DataContextFactory c;

			if (contextFactory == null) {
				contextFactory = new DataContextFactory(context);
			}

			c = contextFactory;
			
			return c;
		}

        private ITransactionalDatabase CreateConnection(string providerName, string connectionString)
		{      
			CookieJar cp = new CookieJar();
			cp.U("providername", providerName);
			cp.U("connectionstring", connectionString);
			cp.U("userconnectionid", context.GetUserConnectionId());

            ITransactionalDatabase ic = GetContextFactory().CreateProviderFromName(providerName, cp);
			return ic;
		}

		/// <summary>
		/// A cachelocation directory is created if missing, and a failure there becomes a
		/// CacheException carrying the IO message. The file name inside the directory is fixed. In
		/// the other branch the raw option value is returned with no file name added.
		/// </summary>
		private string GetCacheFilePath()
		{
			string lv = context.GetConnectionOption("cachelocation");
			string el;
			
			if (!StringUtil.vO(lv)) {
				
				lv = StringUtil.kS(lv);
				
				System.IO.DirectoryInfo device = new System.IO.DirectoryInfo(lv);
				
				if (!device.Exists) {
					try {
						device.Create();
					} catch (System.Exception ex) {
                        throw ErrorFactory5.d("CacheException", "The metadata used for additional design-time integration could not be loaded.", ex.Message);
					}
				}
				
				el = System.IO.Path.Combine(lv, "AmazonS3EFCache.db");
			}
			else {
				el = lv;
			}
			
			return el;
		}

		/// <summary> we need sync the create cache connection.
		/// </summary>
		private static object createLock = ConnectionContext.SharedState;

	}
}
