/*
 * Owns the cache-side resources for one ConnectionBase: a primary SQLite connection, a file-backed
 * connection, the CachedTableStore, and the factory that creates connections. All settings are
 * read through connection.ResolveConnection. ValidateSettings turns querycache into the limit that
 * QueryCache uses for expiry. Each accessor creates its object on first use and returns the same
 * one afterwards, though GetPrimaryConnection creates only when forceCreate is true.
 * CloseConnections calls Savepoint on both connections, clears the store's tables, then calls U on
 * the factory, carrying on past a failure in any of the first three steps.
 */
using System;
using System.IO;
using System.Reflection;


namespace QueryEngine
{
    /// <summary>
    /// Stores schema information and backs the SQLite cache data store.
    /// </summary>
    internal class CacheConnectionManager
    {
        /// <summary>
        /// Create new <code>CacheConnectionManager</code> object.
        /// </summary>
        public CacheConnectionManager(ConnectionBase connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// The name of the metadata cache database file.
        /// </summary>
        public string CacheFileName = "cache.db";

        private ConnectionBase connection = null;

        /// <summary>
        /// Store the query results in the cache for this amount of time.
        /// </summary>
        private int queryCache = -1;

        /// <summary>
        /// Created lazily by GetProviderFactory; every cache connection is produced through it.
        /// </summary>
        private CacheManager helper;

        private CachedTableStore cacheStore;

        /// <summary>
        /// This is the process-wide ConnectionBase.DefaultLock, not a private object. Holding it in
        /// ResolveCacheFilePath therefore also blocks other code that locks the same object.
        /// </summary>
        private static object syncLock = ConnectionBase.DefaultLock;

        #region private members

        /// <summary>
        /// Set only by GetPrimaryConnection with forceCreate true, so it stays null until such a
        /// call.
        /// </summary>
        private CacheConnectionHolder cacheTable;
        /// <summary>
        /// Set by GetFileConnection on first call.
        /// </summary>
        private CacheFileConnection lobCacheConnectionBuilder;

        #endregion // private members



        #region public interface

        /// <summary>
        /// Validate the connection properties.
        /// </summary>
        public void ValidateSettings()
        {
            // A connection string is required only when the provider differs, by TextUtil.e, from
            // the default SQLite provider. With the default provider, a blank connection string
            // passes.
            string CacheProvider = GetProviderName();
            string CacheConnection = GetConnectionString();
            
            if(!TextUtil.e(CacheProvider, "Community.CsharpSqlite.SQLiteClient.SqliteConnection") 
                && StringHelper.Ev(CacheConnection))
            {
                throw ErrorFactory.q("ConnectionException", "The Cache Connection property was not set.", new object[0]);
            }
         
            // An absent or empty querycache keeps the limit at -1, which QueryCacheEntry treats as
            // never expiring. A value like "60" sets it to 60, while "abc" raises a
            // ConnectionException.
            String propertyQueryCache = connection.ResolveConnection("querycache");
            if (propertyQueryCache != null && propertyQueryCache.Length > 0)
            {
                this.queryCache = 0;
                try
                {
                    this.queryCache = Int32.Parse(propertyQueryCache);
                }
                catch (Exception)
                {
                    throw ErrorFactory.q("ConnectionException", "The QueryCache property requires a numeric value.", new object[0]);
                }
            }

            
        }

        /// <summary>
        /// Close the cache connections.
        /// </summary>
        public void CloseConnections()
        {
            // Each of the first three steps runs in its own try block. A failure in one is caught
            // and does not stop the others, and none is rethrown.
            Exception e;
           
            if (cacheTable != null)
            {
                try
                {
                    cacheTable.GetConnection().Savepoint();
                }
                catch (Exception x)
                {
                    e = x;
                }
            }

            if (lobCacheConnectionBuilder != null)
            {
                try
                {
                    // Going through RefreshAndGetConnection runs the file age check first. That
                    // check can delete a cache file not accessed for more than 30 minutes before
                    // Savepoint is called.
                    lobCacheConnectionBuilder.RefreshAndGetConnection().Savepoint();
                }
                catch (Exception x)
                {
                    e = x;
                }
            }
            if (cacheStore != null)
            {
                try
                {
                    cacheStore.ClearTables();
                }
                catch (Exception x)
                {
                    e = x;
                }
            }

            if(helper != null)
            {
                // This call is outside any try block, so an exception from U reaches the caller.
                helper.U();
            }
        }

        /// <summary>
        /// Return the queryCache property.
        /// </summary>
        public int GetQueryCacheLimit()
        {
            return this.queryCache;
        }

        /// <summary>
        /// Return a SQLite database schema cache.
        /// </summary>
        public CacheConnectionHolder GetPrimaryConnection(bool forceCreate)
        {
            if (cacheTable == null && forceCreate)
            {
                String location = connection.ResolveConnection("QueryCacheLocation");
                if (StringHelper.Ev(location))
                {
                    location = ":memory:";
                }
                else
                {
                    location = "//" + location;
                }

                BaseSchemaProvider con = GetConnection("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + location);
                con.Rollback();

                CacheConnectionHolder cTable = new CacheConnectionHolder();
                cTable.SetConnection(con);
                
                cacheTable = cTable;
            }
            return cacheTable;
        }

        /// <summary>
        /// Return a DataCache based on a separate SQLite database file.
        /// </summary>
        public CacheFileConnection GetFileConnection()
        {
            // Built on first call from the path GetFileCacheLocation returns. RefreshFile is
            // called with a null connection, so a file older than 30 minutes can be deleted
            // without any Savepoint or Rollback call. The connection is attached afterwards.
            if (lobCacheConnectionBuilder == null)
            {
                String location = GetFileCacheLocation();
                BaseSchemaProvider con = GetConnection("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + location);

                CacheFileConnection lobBuilder = new CacheFileConnection(location);
                lobBuilder.RefreshFile(null, location);
                con.Rollback();

                lobBuilder.SetConnection(con);

                lobCacheConnectionBuilder = lobBuilder;
            }
            return lobCacheConnectionBuilder;
        }

        /// <summary>
        /// Get the current cache store.
        /// </summary>
        public CachedTableStore GetCacheStore()
        {
            if (cacheStore == null)
            {
                // Created once with this manager's connection and a null second argument.
                // BulkRowsTable reaches this instance through GetCacheSettings.
                cacheStore = new CachedTableStore(connection, null);
            }
            return cacheStore;
        }

        /// <summary>
        ///  Return the cache file location. A configured cache location takes precedence.
        ///  Otherwise a file named after the executing assembly is probed; if it cannot be
        ///  used, the path under the application data folder is returned.
        /// </summary>
        public string ResolveCacheFilePath()
        {
            // Sources are tried in order. First StringHelper.EC of the local location, then
            // StringHelper.rm of it, each joined with CacheFileName through StringHelper.F. Next a
            // probe of a file named after the executing assembly. Last, a path under the user's
            // application data folder.
            String path = "";
            String cacheLocation = connection.GetLocalLocation();
            String ODBCPath = StringHelper.EC(cacheLocation);
            // This value is used only when the CacheLocation path is empty.
            String xmlPath = StringHelper.rm(connection.GetLocalLocation(), false);

            /* first check if the optional connection string, CacheLocation, is supplied. 
             *
             * If that connection string is available, it overrides all other settings.
             */
            if (!StringHelper.Ev(ODBCPath))
            {
                return StringHelper.F((ODBCPath), CacheFileName);
            }
            else if (!StringHelper.Ev(xmlPath))
            {
                return StringHelper.F((xmlPath), CacheFileName);
            }

            /* cache file location is not found yet, so proceed with the following */
            String name       = "cache.db";
            
            // valid starts false, so the assembly probe always runs whenever both configured paths
            // are blank.
            bool valid		      = false;
            bool createdForThread = false;
            FileStream fs	      = null;
            bool newFile	      = false;
            bool globallyCached   = false;

       

            if(!valid)
            {
                Assembly jarPrefs = Assembly.GetExecutingAssembly();
                // The assembly's simple name plus ".db" replaces the default, so an assembly named
                // Engine gives Engine.db. This name is also used by the fallback below.
                name = jarPrefs.GetName().Name + ".db";
                globallyCached = jarPrefs.GlobalAssemblyCache;

                // Assemblies loaded from the global assembly cache skip the probe entirely,
                // leaving valid false.
                if(!globallyCached)
                {
                    try
                    {
                        // The lock is held for the whole probe, so two threads cannot both create
                        // and then delete the probe file at the same time.
                        System.Threading.Monitor.Enter(syncLock);
                        createdForThread = true;
                        try
                        {
                            path = StringHelper.rm(name, true);
                            String tempPath = path;
                            // newFile records whether the probe itself is about to create the
                            // file. Opening with OpenOrCreate and read-write access proves the
                            // location is writable.
                            newFile   = !System.IO.File.Exists(path);
                            fs 	     = System.IO.File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                            valid 	     = true;
                        }
                        catch(Exception e)
                        {}
                        finally
                        {
                            if(fs != null)
                            {
                                fs.Close();
                                try
                                {
                                    // A file created only by the probe is deleted again, so
                                    // probing leaves nothing behind, while an existing file is
                                    // kept. An open that fails leaves valid false, and delete
                                    // errors are swallowed.
                                    if(newFile)
                                    {
                                        System.IO.File.Delete(path);
                                    }
                                }
                                catch{}
                            }
                        }
                    }
                    finally
                    {
                        if (createdForThread)
                        {
                            System.Threading.Monitor.Exit(syncLock);
                        }
                    }
                }
            }

            if(!valid)
            {
                try
                {
                    // The fallback joins the application data folder with a fixed subfolder and
                    // creates the folder if it is missing. The cache file inside it is not created
                    // here.
                    string dirPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "EvdeFen");
                    path = System.IO.Path.Combine(dirPath, name);

                    if (!System.IO.Directory.Exists(dirPath))
                    {
                        System.IO.Directory.CreateDirectory(dirPath);
                    }
                }
                catch (Exception e)
                {
                    // Any failure while building or creating the fallback path makes the method
                    // return an empty string.
                    path = "";								// we can't do anything with this anyway
                }
            }

            return path;
        }

        /// <summary>
        /// Get the name of the cache database connection 
        /// </summary>
        public string GetProviderName()
        {
            string CacheProviderName = null;
            string DefaultCacheProviderName = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
            CacheProviderName = connection.ResolveConnection("cacheprovider");
            
            // Null and empty both count as unset, and either falls back to the SQLite provider
            // name.
            if ((CacheProviderName == null) || (CacheProviderName.Length <= 0))
            {
                return DefaultCacheProviderName;
            }
            else
            {
                return CacheProviderName;
            }
        }

        /// <summary>
        /// Get the connection to the cache database
        /// </summary>
        public string GetConnectionString()
        {
            // Default is SQLite, so the connection is just
            // "data source=file:" followed by the path.
            string cacheProvider           = GetProviderName();
            // An explicit cacheconnection value is returned as-is. Otherwise, for the SQLite
            // provider (compared after ToLower), a non-blank cachelocation becomes "data
            // source=file:" plus that location combined with CacheFileName. Any other provider, or
            // a blank location, returns the unset value.
            string cacheConnectionProperty = connection.ResolveConnection("cacheconnection");

            if (StringHelper.Ev(cacheConnectionProperty))
            {
                String defaultCacheLocation = GetDefaultCacheLocation();

                if (cacheProvider.ToLower().Equals("Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToLower()))
                {
                    if(!StringHelper.Ev(defaultCacheLocation))
                    {
                        try 
                        {
                            // If StringHelper.W throws, the error is swallowed and the expanded
                            // location alone goes into the connection string.
                            defaultCacheLocation = StringHelper.W(defaultCacheLocation, CacheFileName);
                        }
                        catch(Exception e)
                        {}
                   
                        cacheConnectionProperty = "data source=file:" + defaultCacheLocation;
                    }
                }
            }
            return cacheConnectionProperty;
        }
        #endregion // public interface



        #region private methods

        /// <summary>
        ///  Return the configured cache location, expanded.
        /// </summary>
        private string GetDefaultCacheLocation() 
        {
            string cacheLocationProperty = connection.ResolveConnection("cachelocation");

            // StringHelper.KM is applied only to a non-blank value; a blank value is returned
            // unchanged.
            if(!StringHelper.Ev(cacheLocationProperty)) 
            {
                cacheLocationProperty = StringHelper.KM(cacheLocationProperty);
            }
            
            return cacheLocationProperty;
        }

        /// <summary>
        /// Return the ProviderFactory object.
        /// </summary>
        private CacheManager GetProviderFactory()
        {
            if (helper == null)
                helper = new CacheManager(connection);

            return helper;
        }

        /// <summary>
        /// Return a new connection to the cache database.
        /// </summary>
        private BaseSchemaProvider GetConnection(String provider, String uri)
        {
            // Every call creates a new connection through the factory's IE, passing providername
            // and connectionstring entries. The cast means a provider yielding any other type
            // throws InvalidCastException.
            ConnectionParams connectionInfo = new ConnectionParams();
            connectionInfo.S("providername", provider);
            connectionInfo.S("connectionstring", uri);
            // using the connection factory to create connection objects
            BaseSchemaProvider jvt = (BaseSchemaProvider)GetProviderFactory().IE(provider, connectionInfo);
            return jvt;
        }
        
        /// <summary>
        /// Return the path of the file cache, creating its folder when needed.
        /// </summary>
        private string GetFileCacheLocation()
        {
            // When cachelocation is set, the folder is expanded with StringHelper.KM, created if
            // absent, and a fixed file name is appended. A failure to create the folder raises
            // CacheException carrying the underlying message. When the setting is blank, the blank
            // value is returned as-is.
            string propCacheLocation = connection.ResolveConnection("cachelocation");
            if (!StringHelper.Ev(propCacheLocation))
            {
                propCacheLocation = StringHelper.KM(propCacheLocation);
                System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(propCacheLocation);
                if (!dir.Exists)
                {
                    try
                    {
                        dir.Create();
                    }
                    catch (Exception e)
                    {
                        throw ErrorFactory.q("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[1] { e.Message });  
                    }
                }
                return System.IO.Path.Combine(propCacheLocation, "GaroonEFCache.db");
            }
            else
            {
                return propCacheLocation;
            }            
        }

        

        #endregion // private methods
    }
}
