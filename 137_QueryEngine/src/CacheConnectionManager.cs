/*
 * Creates and holds the cache-side sessions and database for one DataConnection, and turns that
 * connection's options into a provider name, a connection string and file paths. The memory
 * holder, file connection, CommandBuilder and ConnectionFactory are each made on first request and
 * kept in a field, and every session is made by CreateSession through that single factory.
 * ValidateSettings checks the provider and connection string and parses the querycache option into
 * the value GetQueryCacheSize returns. CloseConnections calls oh() on both sessions, R() on the
 * database and Y() on the factory.
 */
using System;
using System.IO;
using System.Reflection;

namespace QueryEngine {
    internal class CacheConnectionManager {
        private DataConnection connection;

        private ConnectionFactory connectionFactory;

        private CommandBuilder database;

        private ConnectionHolder memoryConnection;

        private CacheFileConnection fileConnection;

        public string DefaultFileName = "cache.db";

        /// <summary>
        /// Stays -1 until ValidateSettings finds a non-empty querycache option; QueryResultCache
        /// uses this value as its entry timeout.
        /// </summary>
        private int queryCacheSize = -1;

        public CacheConnectionManager(DataConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Fails when the provider differs from the default one and StringUtil.wF holds for the
        /// connection string. The default provider passes without a connection string.
        /// </summary>
        public void ValidateSettings()
        {
            string providerName = GetProviderName();

            string connectionString = GetConnectionString();

            if (!LikeMatcher.M(providerName, GetDefaultProvider()) && StringUtil.wF(connectionString)) {
                throw ErrorFactory2.g("ConnectionException", "The Cache Connection property was not set.", new object[0]);
            }

            string queryCache = connection.GetOptionString("querycache");

            // For example, querycache "30" sets the size to 30, and "abc" throws, leaving the size
            // at the 0 set before parsing. An absent or empty option keeps -1.
            if (queryCache != null && queryCache.Length > 0) {
                queryCacheSize = 0;
                try {
                    queryCacheSize = int.Parse(queryCache);
                } catch (Exception) {
                    throw ErrorFactory2.g("ConnectionException", "The QueryCache property requires a numeric value.", new object[0]);
                }
            }
        }

        /// <summary>
        /// Each resource is released inside its own try, so one failure does not stop the rest. The
        /// file session is reached through GetRefreshedConnection, which first runs the 30-minute
        /// expiry check on the cache file.
        /// </summary>
        public void CloseConnections()
        {
            if (memoryConnection != null) {
                try {
                    memoryConnection.GetConnection().oh();
                } catch (Exception) {
                }
            }

            if (fileConnection != null) {
                try {
                    fileConnection.GetRefreshedConnection().oh();
                } catch (Exception) {
                }
            }

            if (database != null) {
                try {
                    database.R();
                } catch (Exception) {
                }
            }

            if (connectionFactory != null) {
                connectionFactory.Y();
            }
        }

        public int GetQueryCacheSize()
        {
            return queryCacheSize;
        }

        public ConnectionHolder GetConnectionHolder(bool create)
        {
            if (memoryConnection == null && create) {
                string location = connection.GetOptionString("QueryCacheLocation");

                if (StringUtil.wF(location)) {
                    location = ":memory:";
                } else {
                    location = "//" + location;
                }

                DbSession session = CreateSession("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + location);

                // os() runs before the holder is stored, so if it throws, memoryConnection stays
                // null and the next creating call tries again.
                session.os();

                ConnectionHolder holder = new ConnectionHolder();

                holder.SetConnection(session);

                memoryConnection = holder;
            }

            return memoryConnection;
        }

        public CacheFileConnection GetFileConnection()
        {
            if (fileConnection == null) {
                string path = GetCacheFilePath();

                DbSession session = CreateSession("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + path);

                CacheFileConnection file = new CacheFileConnection(path);

                // The expiry check runs with a null session, so it only deletes or touches the
                // file, and it runs before os() is called on the newly made session.
                file.RefreshFile(null, path);

                session.os();

                file.AssignConnection(session);

                fileConnection = file;
            }

            return fileConnection;
        }

        public CommandBuilder GetDatabase()
        {
            if (database == null) {
                database = new CommandBuilder(connection, null);
            }

            return database;
        }

        /// <summary>
        /// Prefers the directory from StringUtil.md of the location, then StringUtil.Mr of it,
        /// joining either with DefaultFileName.
        /// </summary>
        public string ResolveCacheFilePath()
        {
            string path = "";

            string location = connection.GetLocation();

            string directory = StringUtil.md(location);

            string fallback = StringUtil.Mr(connection.GetLocation(), false);

            if (!StringUtil.wF(directory)) {
                return StringUtil.H(directory, DefaultFileName);
            }

            // The fallback path is used only when the directory is absent.
            if (!StringUtil.wF(fallback)) {
                return StringUtil.H(fallback, DefaultFileName);
            }

            string fileName = "cache.db";

            bool writable = false;

            bool created = false;

            FileStream stream = null;

            // Under the shared lock, probes whether a file named after the executing assembly,
            // such as QueryEngine.db, opens for read and write at the path Mr gives. The probe is
            // skipped for an assembly in the global assembly cache.
            lock (syncRoot) {
                try {
                    Assembly assembly = Assembly.GetExecutingAssembly();

                    fileName = assembly.GetName().Name + ".db";
                    if (!assembly.GlobalAssemblyCache) {
                        path = StringUtil.Mr(fileName, true);

                        created = !File.Exists(path);

                        stream = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);

                        writable = true;
                    }
                } catch (Exception) {
                } finally {
                    // Only a file that the probe itself created is deleted again; an existing file
                    // is left in place, and deletion errors are ignored.
                    if (stream != null) {
                        stream.Close();
                        try {
                            if (created) {
                                File.Delete(path);
                            }
                        } catch {
                        }
                    }
                }
            }

            // A failed or skipped probe moves the file into a fixed subfolder of the user's
            // application-data folder, created if missing; any failure there yields an empty path.
            if (!writable) {
                try {
                    string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvdeFen");

                    path = Path.Combine(folder, fileName);

                    if (!Directory.Exists(folder)) {
                        Directory.CreateDirectory(folder);
                    }
                } catch (Exception) {
                    path = "";
                }
            }

            return path;
        }

        /// <summary>
        /// An absent or empty cacheprovider option falls back to the default SQLite provider name.
        /// </summary>
        public string GetProviderName()
        {
            string providerName = connection.GetOptionString("cacheprovider");

            if (providerName != null && providerName.Length > 0) {
                return providerName;
            }

            return GetDefaultProvider();
        }

        /// <summary>
        /// An explicit cacheconnection option wins whenever StringUtil.wF does not hold for it.
        /// Otherwise a string is built only for the default provider, compared through ToLower, and
        /// only when a cache location is set. The string is data source=file: plus StringUtil.C of
        /// the location and DefaultFileName, or the bare location if C throws. In all other cases
        /// the option value is returned as read.
        /// </summary>
        public string GetConnectionString()
        {
            string providerName = GetProviderName();

            string connectionString = connection.GetOptionString("cacheconnection");

            if (StringUtil.wF(connectionString)) {
                string location = GetCacheLocation();

                if (providerName.ToLower().Equals(GetDefaultProvider().ToLower())) {
                    if (!StringUtil.wF(location)) {
                        try {
                            location = StringUtil.C(location, DefaultFileName);
                        } catch (Exception) {
                        }
                        connectionString = "data source=file:" + location;
                    }
                }
            }

            return connectionString;
        }

        private static string GetDefaultProvider()
        {
            return "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
        }

        private string GetCacheLocation()
        {
            string location = connection.GetOptionString("cachelocation");

            if (!StringUtil.wF(location)) {
                location = StringUtil.Iv(location);
            }

            return location;
        }

        private ConnectionFactory GetConnectionFactory()
        {
            if (connectionFactory == null) {
                connectionFactory = new ConnectionFactory(connection);
            }

            return connectionFactory;
        }

        private DbSession CreateSession(string providerName, string connectionString)
        {
            ConnectionContext3 properties = new ConnectionContext3();
            properties.R("providername", providerName);
            properties.R("connectionstring", connectionString);
            properties.R("userconnectionid", connection.GetConnectionId());

            return GetConnectionFactory().iv(providerName, properties);
        }

        /// <summary>
        /// Returns the option unchanged when StringUtil.wF holds for it. Otherwise the location
        /// goes through StringUtil.Iv, and its directory is created if missing, with any failure
        /// raised as a CacheException carrying the original message. A fixed file name is then
        /// joined onto the location.
        /// </summary>
        private string GetCacheFilePath()
        {
            string location = connection.GetOptionString("cachelocation");

            if (StringUtil.wF(location)) {
                return location;
            }

            location = StringUtil.Iv(location);

            DirectoryInfo directory = new DirectoryInfo(location);

            if (!directory.Exists) {
                try {
                    directory.Create();
                } catch (Exception ex) {
                    throw ErrorFactory2.g("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[] { ex.Message });
                }
            }

            return Path.Combine(location, "AmazonDynamoDBEFCache.db");
        }

        /// <summary>
        /// This is the DataConnection's shared lock, so the probe in ResolveCacheFilePath runs one
        /// at a time with every other section that locks that object.
        /// </summary>
        private static object syncRoot = DataConnection.sharedLock;
    }
}
