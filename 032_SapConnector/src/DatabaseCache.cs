using System;
using System.Data;
using System.Data.Common;

namespace SapConnector
{

    /// <summary>
    /// Manages the cache database: table schemas, cached rows and the system catalog tables.
    /// </summary>
    internal class DatabaseCache
    {

        #region Constructors

        public DatabaseCache(string driver, string connectionString) : this(driver, connectionString, CacheBehavior.Default, new CacheSettings())
        {
        }

        #endregion
        #region Vars
        /// <summary>
        /// Status messages carry a level. Higher numbers in this class mark more detailed output.
        /// </summary>
        public IRowCounter Notifier; //Receives status messages
        private bool cacheActive; //True while a caching operation is in progress
        private string connectionDescription = null; //A text representation of the connection for debugging
        private int connectionCount = 0; //Counter to track the opening and closing of the connection to the database
        private bool manageConnection = false; //The cache should manage database open/close calls when true, false when not
        private int busyTimeout = 5000;
        private string changeSetName = null; //Name of the current cache change set
        public bool autoReconnect = true;
        private KeyValueMap<string, ItemList3<string>> specialColumns = new KeyValueMap<string, ItemList3<string>>();
        private CacheRequest dbManager; //Internal connection, command, transaction manager
        private CacheSettings settings = new CacheSettings(); //Cache options
        private bool ensureSchema; //Indicates whether or not ensure schema was active for the most recent cache operation
        private int commandCount = 0; //Count of commands executed so far in the current transaction
        private ITableEditor tableEditor; //Caching events
        internal bool suppressTransaction = false; //Suppresses transaction handling when true
        internal CacheTarget currentRequest; //The target of the current caching operation
        private CommandFactory commandFactory; //Builds the cache sql statements
        /// <summary>
        /// The lock is shared by all instances so DDL on the cache database never runs at the same
        /// time from different caches.
        /// </summary>
        private static object ddlLock = new object(); //For thread safety in cache DDL
        #endregion


        #region Constructors

        public DatabaseCache(string driver, string connectionString, CacheBehavior behavior, CacheSettings options)
        {
            // Both the driver and the connection string are required. Either one missing stops
            // construction before any connection object is built.
            if (driver == null || driver.Length == 0)
            {
                throw Localizer.CreateException("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.");
            }
            if (connectionString == null || connectionString.Length == 0)
            {
                throw Localizer.CreateException("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.");
            }
            //
            //Build the dbManager object
            //
            dbManager = new CacheRequest(driver, connectionString, behavior, options);
            //
            //Save the options
            //
            ApplySettings(options);
            //
            //Build the sql cache
            //
            commandFactory = new CommandFactory(this);
        }

        #endregion
        #region Public Members

        /// <summary>
        /// Indicates the beginning of a changeset. After this method is called, any number of inserts or updates
        /// can be made until EndCache is called.
        /// </summary>
        /// <param name="name">An identifier for the change set</param>
        /// <exception cref="CacheException" />
        public void BeginCache(string name, CacheTarget target, bool enforceSchema, bool ensure, ITableEditor editor)
        {
            // Only one change set may be active at a time. The flag is cleared only by EndCache.
            if (cacheActive)
                throw Localizer.CreateException("CacheException", "Cannot cache until the previous caching operation has completed.");
            //
            //Set change set name
            //
            changeSetName = name;
            //
            //Set caching interface
            //
            tableEditor = editor;
            //
            //Open connection
            //
            Connect();
            //
            //Sync the cache with the service describe
            //
            EnsureTable(name, target, enforceSchema);
            //
            //Begin a transaction unless transactions are suppressed
            //
            if (!suppressTransaction)
                dbManager.BeginTransaction(false);
            //
            //Caching is now in progress
            //
            cacheActive = true;
            //
            //Reload the sql cache
            //
            commandFactory = new CommandFactory(this);
            //
            //Set caching target
            //
            currentRequest = target;
            //
            //Keep track of whether the schema is being asserted or not for this submit
            //
            ensureSchema = ensure;
        }

        /// <summary>
        /// Populates the cache manager's options
        /// </summary>
        /// <param name="options"></param>
        internal void ApplySettings(CacheSettings options)
        {
            // The settings are kept even when they set no behavior flags.
            settings = options;
            bool flag;
            //
            //Setup write mode
            //
            if (settings.HasBehavior(CacheBehavior.Write))
            {
                flag = settings.IsWriteEnabled();
                dbManager.GetDialect().GetOptions().SetWriteEnabled(flag);
            }
            //
            //Setup sorting
            //
            if (settings.HasBehavior(CacheBehavior.Sorted))
            {
                flag = settings.IsSorted();
                dbManager.GetDialect().GetOptions().SetSorted(flag);
            }
            //
            //Setup authtoken
            //
            dbManager.GetDialect().SetAuthToken(settings.GetAuthToken());
        }

        /// <summary>
        /// Gets the manager's options object
        /// </summary>
        /// <returns></returns>
        internal CacheSettings GetSettings()
        {
            return settings;
        }

        /// <summary>
        /// Gets the name of the current caching change set
        /// </summary>
        /// <returns></returns>
        public string GetCacheName()
        {
            return changeSetName;
        }

        /// <summary>
        /// Indicates the end of a changeset. All calls within the previous change set are now applied.
        /// </summary>
        /// <param name="transact">Indicates that changes should be committed as a transaction.</param>
        /// <exception cref="CacheException" />
        public void EndCache(bool transact)
        {
            try
            {
                // The change set name is cleared first, so EnsureChangeSet rejects further DML
                // even if the commit below throws.
                changeSetName = null;
                //if changes were attempted to be written
                if (cacheActive && !suppressTransaction)
                {
                    // A change set run with schema assertion is always committed as a transaction,
                    // even when transact is false. Otherwise only pending SQL is submitted.
                    if (transact || ensureSchema)
                    {
                        //commit the enclosing transaction
                        dbManager.Commit();
                    }
                    else
                    {
                        //submit any partial sql pending, not within a transaction
                        dbManager.SubmitPending();
                    }
                }
            }
            finally
            {
                // Resetting the command factory must not hide an exception from the commit, so its
                // own failure is swallowed.
                if (commandFactory != null)
                {
                    try
                    {
                        commandFactory.Reset();
                    }
                    catch (Exception)
                    {
                    }
                }
                // The state is cleared in finally so a failed commit still leaves the cache ready
                // for a new BeginCache.
                cacheActive = false;
                currentRequest = null;
                tableEditor = null;
                //
                //Always attempt to close the connection
                //
                ReleaseConnection();
            }
        }

        /// <summary>
        /// Establishes the database connection
        /// </summary>
        /// <exception cref="CacheException" />
        public virtual void Connect()
        {
            //
            //if the connection was closed, open it
            //
            if (dbManager.IsClosed())
            {
                dbManager.Open();
                // The connection string is masked before it is kept, because connectionDescription
                // goes into status messages.
                connectionDescription = dbManager.GetDialect().GetName() + "[" + CommonHelpers.MaskSensitiveSettings(dbManager.GetConnectionString()) + "]";
                NotifyStatus(CommonHelpers.FormatWithArgs("Opening connection: {0}.", new string[] { connectionDescription }), 4);
                //
                //Reset counter
                //
                connectionCount = 0;
            }
            //
            //Increment counter
            //
            connectionCount++;
        }

        /// <summary>
        /// Attempts to close the database connection if necessary
        /// </summary>
        /// <exception cref="CacheException" />
        public virtual void ReleaseConnection()
        {
            //
            //if the connection is open
            //
            if (!dbManager.IsClosed())
            {
                //close the connection when necessary
                if (manageConnection && (connectionCount = connectionCount - 1) <= 0)
                {
                    dbManager.Close();
                    NotifyStatus(CommonHelpers.FormatWithArgs("Releasing connection: {0}.", new string[] { connectionDescription }), 4);
                }
            }
        }

        /// <summary>
        /// Forcefully closes the database connection
        /// </summary>
        /// <exception cref="CacheException" />
        public virtual void CloseConnection()
        {
            //
            //if the connection is active
            //
            if (dbManager != null && !dbManager.IsClosed())
            {
                //close the connection
                NotifyStatus(CommonHelpers.FormatWithArgs("Closing connection: {0}.", new string[] { connectionDescription }), 2);
                // The counter is reset so that pending ReleaseConnection calls cannot go negative
                // against a connection that was closed by force.
                connectionCount = 0;
                dbManager.Close();
            }
        }

        /// <summary>
        /// Returns the data access manager. Call Connect() and ReleaseConnection() if you need a connection to the db.
        /// </summary>
        /// <returns></returns>
        internal CacheRequest GetDriver()
        {
            return dbManager;
        }

        /// <summary>
        /// Executes straight SQL against the cache db
        /// </summary>
        /// <param name="sql">Straight SQL to return query results</param>
        /// <returns>An open DataReader</returns>
        public virtual IDataReader ExecuteReader(string sql, CommandBehavior behavior, ItemList3<CacheParameter> args)
        {
            return ExecuteReaderTimed(sql, behavior, args, 2);
        }

        /// <summary>
        /// Executes straight SQL against the cache db
        /// </summary>
        /// <param name="sql">Straight SQL to return query results</param>
        /// <param name="logLevel">The level at which to log</param>
        /// <returns>An open DataReader</returns>
        public virtual IDataReader ExecuteReaderTimed(string sql, CommandBehavior behavior, ItemList3<CacheParameter> args, int logLevel)
        {
            return OpenReader(sql, behavior, ConvertParameters(args), logLevel);
        }

        /// <summary>
        /// Executes straight SQL against the cache db
        /// </summary>
        /// <param name="sql">Straight SQL to return query results</param>
        /// <returns>An open DataReader</returns>
        private IDataReader OpenReader(string sql, CommandBehavior behavior, ItemList3<QueryParameter> parameters, int logLevel)
        {
            PrepareQuery(sql, behavior, parameters, logLevel);
            return dbManager.GetReader();
        }

        /// <summary>
        /// Executes straight SQL against the cache db
        /// </summary>
        /// <param name="sql">Straight SQL to return query results</param>
        /// <returns>An open DataReader</returns>
        public virtual IDataReader CacheQueryResults(string sql, CommandBehavior behavior, ItemList3<CacheParameter> args)
        {
            ItemList3<QueryParameter> parameters = ConvertParameters(args);
            NotifyStatus(BuildLogMessage(sql, parameters), 2);
            if (dbManager.IsClosed())
                throw new Exception("You must first connect.");
            dbManager.SetCommandText(sql);
            dbManager.SetCommandBehavior(behavior);
            foreach (QueryParameter parameter in parameters)
                dbManager.AddParameter(parameter);
            dbManager.ExecuteQuery();
            return dbManager.GetReader();
        }

        /// <summary>
        /// Executes straight SQL against the cache db
        /// </summary>
        /// <param name="sql">Straight SQL to execute</param>
        /// <param name="args">The query parameters if any are applicable</param>
        /// <returns>The number of records affected</returns>
        public virtual int ExecuteNonQuery(string sql, ItemList3<CacheParameter> args)
        {
            return ExecuteCommand(sql, ConvertParameters(args));
        }

        /// <summary>
        /// Converts all query args to data layer query params
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private ItemList3<QueryParameter> ConvertParameters(ItemList3<CacheParameter> args)
        {
            ItemList3<QueryParameter> converted = new ItemList3<QueryParameter>();
            // A null argument list becomes an empty list, so the readers that loop over it without
            // a check still work.
            if (args == null)
                return converted;
            foreach (CacheParameter arg in args)
            {
                // The CLR type name is first resolved to a type, then mapped to a DbType.
                QueryParameter parameter = new QueryParameter(GetDbType(arg.TypeName), arg.Value);
                parameter.SetName(arg.Name);
                converted.Add(parameter);
            }
            return converted;
        }

        /// <summary>
        /// Converts system type to data layer db type
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        protected internal DbType GetDbType(string typeName)
        {
            return ValueConverter.ToDbType(ValueConverter.ResolveType(typeName));
        }

        /// <summary>
        /// Executes straight SQL against the cache db
        /// </summary>
        /// <param name="sql">Straight SQL to execute</param>
        /// <param name="parameters">The query parameters if any are applicable</param>
        /// <returns>The number of records affected</returns>
        private int ExecuteCommand(string sql, ItemList3<QueryParameter> parameters)
        {
            return ExecuteCommandLogged(sql, parameters, 4);
        }

        /// <summary>
        /// Executes straight SQL against the cache db
        /// </summary>
        /// <param name="sql">Straight SQL to execute</param>
        /// <param name="parameters">The query parameters if any are applicable</param>
        /// <param name="logLevel">The level at which to log</param>
        /// <returns>The number of records affected</returns>
        private int ExecuteCommandLogged(string sql, ItemList3<QueryParameter> parameters, int logLevel)
        {
            NotifyStatus(BuildLogMessage(sql, parameters), logLevel);
            if (dbManager.IsClosed())
                throw Localizer.CreateException("ExecuteException", "You must first connect.");
            dbManager.PrepareCommand(sql, false);
            if (parameters != null)
            {
                foreach (QueryParameter parameter in parameters)
                    dbManager.AddParameter(parameter);
            }
            dbManager.ExecuteUpdate();
            return dbManager.GetRowsAffected();
        }

        /// <summary>
        /// Executes a prepared command against the cache db
        /// </summary>
        /// <param name="command">The command to execute</param>
        /// <param name="sql">The SQL of the command, for logging</param>
        /// <param name="parameters">The query parameters if any are applicable</param>
        /// <returns>The number of records affected</returns>
        private int ExecutePrepared(DbCommand command, string sql, ItemList3<QueryParameter> parameters)
        {
            NotifyStatus(BuildLogMessage(sql, parameters), 4);
            if (dbManager.IsClosed())
                throw Localizer.CreateException("ExecuteException", "You must first connect.");
            dbManager.SetCommand(command);
            if (parameters != null)
            {
                foreach (QueryParameter parameter in parameters)
                    dbManager.AddParameter(parameter);
            }
            dbManager.ExecuteUpdate();
            return dbManager.GetRowsAffected();
        }

        /// <summary>
        /// Executes a prepared query against the cache db
        /// </summary>
        /// <param name="command">The command to execute</param>
        /// <param name="sql">The SQL of the command, for logging</param>
        /// <param name="parameters">The query parameters if any are applicable</param>
        private void PrepareReader(DbCommand command, string sql, CommandBehavior behavior, ItemList3<QueryParameter> parameters, int logLevel)
        {
            NotifyStatus(BuildLogMessage(sql, parameters), logLevel);
            if (dbManager.IsClosed())
                throw Localizer.CreateException("ExecuteException", "You must first connect.");
            dbManager.SetCommand(command);
            dbManager.SetCommandBehavior(behavior);
            // parameters must not be null here, because unlike ExecutePrepared there is no null
            // check.
            foreach (QueryParameter parameter in parameters)
                dbManager.AddParameter(parameter);
            dbManager.ExecuteQuery();
        }

        /// <summary>
        /// Executes a prepared query against the cache db
        /// </summary>
        /// <param name="command">The command to execute</param>
        /// <param name="sql">The SQL of the command, for logging</param>
        /// <param name="parameters">The query parameters if any are applicable</param>
        private void PrepareReader(DbCommand command, string sql, CommandBehavior behavior, ItemList3<QueryParameter> parameters)
        {
            PrepareReader(command, sql, behavior, parameters, 2);
        }

        /// <summary>
        /// Return the rows affected from the last ad hoc sql statement
        /// </summary>
        /// <returns></returns>
        public int GetRowsAffected()
        {
            return dbManager.GetRowsAffected();
        }

        /// <summary>
        /// Executes straight SQL against the cache db
        /// </summary>
        /// <param name="sql">Straight SQL to execute</param>
        /// <param name="parameters">The query parameters if any are applicable</param>
        private void PrepareQuery(string sql, CommandBehavior behavior, ItemList3<QueryParameter> parameters, int logLevel)
        {
            NotifyStatus(BuildLogMessage(sql, parameters), logLevel);
            if (dbManager.IsClosed())
                throw Localizer.CreateException("ExecuteException", "You must first connect.");
            dbManager.PrepareCommand(sql, false);
            dbManager.SetCommandBehavior(behavior);
            // parameters must not be null here. OpenReader always passes the list built by
            // ConvertParameters.
            foreach (QueryParameter parameter in parameters)
                dbManager.AddParameter(parameter);
            dbManager.ExecuteQuery();
        }

        /// <summary>
        /// Builds up the log string for the query
        /// </summary>
        /// <param name="sql">Straight SQL to return query results</param>
        /// <param name="parameters">The query parameters if any are applicable</param>
        /// <returns>The logging info for this query</returns>
        private string BuildLogMessage(string sql, ItemList3<QueryParameter> parameters)
        {
            TextBuilder message = new TextBuilder();
            message.Append("Executing cache query: [").Append(sql).Append("] ");
            // Parameters without a name are labelled by their 1-based position. For example, two
            // unnamed parameters with values 5 and null are logged as Args: [p1='5',p2='NULL'].
            if (parameters != null && parameters.GetCount() > 0)
            {
                message.Append("Args: [");
                bool first = true;
                for (int index = 1; index <= parameters.GetCount(); index++)
                {
                    if (!first)
                        message.Append(",");
                    QueryParameter parameter = parameters.Get(index - 1);
                    string name = parameter.GetName() == null ? "p" + index : parameter.GetName();
                    string value = parameter.GetValue() == null ? "NULL" : parameter.GetValue().ToString();
                    message.Append(name).Append("=").Append("'").Append(value).Append("'");
                    first = false;
                }
                message.Append("]");
            }
            string result = message.ToString();
            return result;
        }

        /// <summary>
        /// Determines if the table is already known to the cache, or if we should create it
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="target"></param>
        /// <param name="enforceSchema"></param>
        private void EnsureTable(string tableName, CacheTarget target, bool enforceSchema)
        {
            // When the target's schema carries an error, the table is neither created nor altered.
            if (target.GetSchema().GetError() != null)
            {
                return;
            }
            /*Does the table exist in the database already
            * If not, create it and return
            * If so, see if the schema(s) match
            */
            if (!TableExists(tableName))
                this.CreateTable(tableName, target);
            else
                AssertTableSchema(tableName, target, enforceSchema);//Determine if there are any changes, and if there are perform a series of DDLs to adjust the table schema
        }

        /// <summary>
        /// Determines if the table exists already
        /// </summary>
        /// <param name="tableName">The table to check</param>
        /// <returns>True if the table exists, false otherwise</returns>
        public bool TableExists(string tableName)
        {
            IDataReader reader = null;
            bool exists = false;
            try
            {
                Connect();
                SqlDialect dialect = GetDriver().GetDialect();
                // WHERE 0=1 returns no rows, so the query only tests whether the table can be
                // read.
                string sql = dialect.Render(CacheQuery.Parse("SELECT * FROM [" + tableName + "] WHERE 0=1", true));
                reader = ExecuteReaderTimed(sql, CommandBehavior.Default, null, 4);
                exists = true;
            }
            catch (Exception)
            {
                exists = false;
            }
            finally
            {
                try
                {
                    // Errors during cleanup are ignored so the result above is still returned.
                    ReleaseConnection();
                }
                catch (Exception)
                {
                }
                if (reader != null)
                {
                    try
                    {
                        reader.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return exists;
        }

        /// <summary>
        /// Builds and executes the ddl to create the table
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="target"></param>
        /// <exception cref="CacheException" />
        private void CreateTable(string tableName, CacheTarget target)
        {
            Connect();
            TextBuilder sql = new TextBuilder();
            TextBuilder keys = new TextBuilder();
            sql.Append("CREATE TABLE ").Append(dbManager.QuoteIdentifier(tableName)).Append(" (");
            bool first = true;
            try
            {
                foreach (ColumnDefinition column in target.Columns)
                {
                    if (!first)
                        sql.Append(", ");
                    string columnName = column.GetName();
                    string columnType = dbManager.GetColumnType(column);
                    sql.Append(dbManager.QuoteIdentifier(columnName)).Append(" ").Append(columnType);
                    //Track anything that's a pk for the pk constraint
                    if (column.IsPrimaryKey())
                    {
                        // A comma is written only between key names, never before the first one.
                        if (keys.GetLength() > 0)
                            keys.Append(", ");
                        keys.Append(dbManager.QuoteIdentifier(columnName));
                    }
                    first = false;
                }
                // The PRIMARY KEY clause is added only when at least one column is a key and the
                // settings allow keys. For example, key columns A and B give: CREATE TABLE [T]
                // ([A] type, [B] type, PRIMARY KEY ([A], [B])).
                if (keys.GetLength() > 0 && settings.UsePrimaryKeys())
                    sql.Append(", PRIMARY KEY (").Append(keys).Append("))");
                else
                    sql.Append(")");
                LogEvent(3, sql.ToString());
                // The CREATE statement is logged to the table editor at level 3 and run with an
                // empty parameter list.
                ExecuteCommandLogged(sql.ToString(), new ItemList3<QueryParameter>(), 2);
            }
            finally
            {
                ReleaseConnection();
            }
        }

        /// <summary>
        /// Assert that the current table definition is correct
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="target"></param>
        /// <param name="enforceSchema">Whether schema was being enforced for this operation.</param>
        /// <exception cref="CacheException" />
        private void AssertTableSchema(string tableName, CacheTarget target, bool enforceSchema)
        {
            ItemList3<ColumnDefinition> addedColumns = new ItemList3<ColumnDefinition>();
            ItemList3<string> removedColumns = new ItemList3<string>();
            //Determines if there are any columns in the schema that are not in the table,
            //or columns in the table that are no longer in the schema
            CompareSchema(tableName, target, addedColumns, removedColumns);
            //Determine if any renames were attempted on columns
            foreach (ColumnDefinition column in addedColumns)
            {
                foreach (string removedName in removedColumns)
                {
                    if (column.GetLabel().ToLower().Equals(removedName.ToLower()))
                    {
                        LogEvent(4, "Possible renaming of columns was detected. Columns have been added and removed from the table. Column: [" + column.GetLabel() + "].");
                        break;
                    }
                }
            }

            try
            {
                if (addedColumns.GetCount() > 0)
                {
                    // New columns may only be added when schema enforcement was asked for and the
                    // dialect supports ALTER TABLE. Otherwise caching stops, because the table no
                    // longer matches the source.
                    if (!(enforceSchema && dbManager.CanAlterTable()))
                        throw Localizer.CreateException("EnsureSchemaException", "Unable to cache data. The table schema has been modified.");
                    //
                    //Columns were added, run alters to add those columns
                    //
                    foreach (ColumnDefinition column in addedColumns)
                    {
                        string columnType = dbManager.GetColumnType(column);
                        AddColumn(tableName, column.GetName(), columnType);
                    }
                }
                // "Dropping" a column goes through AlterColumn, which only logs the missing column
                // and leaves it in the table.
                if (removedColumns.GetCount() > 0 && dbManager.CanDropColumns())
                {
                    //
                    //Columns were removed from the schema
                    //
                    foreach (string removedName in removedColumns)
                    {
                        DropColumn(tableName, removedName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure here, including the schema-modified exception above, is rethrown
                // as EnsureSchemaException with the inner message.
                throw Localizer.CreateException("EnsureSchemaException", "Unable to alter the table schema. Error: {0}", CommonHelpers.GetExceptionMessage(ex));
            }
        }

        /// <summary>
        /// Determines any differences in the table, between the schema and the database table
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="target"></param>
        /// <param name="addedColumns"></param>
        /// <param name="removedColumns"></param>
        /// <returns>1 if columns should be added, -1 if columns should be dropped, 0 if in sync</returns>
        /// <exception cref="CacheException" />
        internal int CompareSchema(string tableName, CacheTarget target, ItemList3<ColumnDefinition> addedColumns, ItemList3<string> removedColumns)
        {
            Connect();
            string sql;
            IDataReader reader;
            ItemList3<string> tableColumns;
            int fieldCount;
            string columnName;
            bool found;
            int index;
            int result;
            try
            {
                //
                //Query the table for columns
                //
                sql = "SELECT * FROM " + dbManager.QuoteIdentifier(tableName) + " WHERE 0=1";
                reader = ExecuteReaderTimed(sql, CommandBehavior.SchemaOnly, null, 4);
                //
                //Track the table columns
                //
                tableColumns = new ItemList3<string>();
                fieldCount = reader.FieldCount;
                for (index = 0; index < fieldCount; index++)
                {
                    tableColumns.Add(reader.GetName(index));
                }
                reader.Close();
                //
                //Determine any columns in the table schema that are not in the current db table
                //
                foreach (ColumnDefinition column in target.Columns)
                {
                    //
                    //Track the column name
                    //
                    columnName = column.GetName();
                    //
                    //Look for the column name in the table
                    //
                    found = false;
                    // Names are compared without case, so "Name" and "NAME" count as the same
                    // column and cause no add or drop.
                    for (index = 0; index < tableColumns.GetCount(); index++)
                    {
                        //
                        //Does the table contain this column?
                        //
                        if (CommonHelpers.EqualsIgnoreCase(tableColumns.Get(index), columnName))
                        {
                            found = true;
                            break;
                        }
                    } //for
                    //
                    //If we didn't find the column, it may be a candidate to add
                    //
                    if (!found)
                        addedColumns.Add(column);
                }//for
                //
                //Determine any columns that are in the table, but not in the current schema
                //
                foreach (string tableColumn in tableColumns)
                {
                    //
                    //Look for the column name in the schema
                    //
                    found = false;
                    foreach (ColumnDefinition column in target.Columns)
                    {
                        //
                        //Does the schema contain this column?
                        //
                        if (CommonHelpers.EqualsIgnoreCase(tableColumn, column.GetName()))
                        {
                            found = true;
                            break;
                        }
                    }
                    //
                    //If we didn't find the column, it may be a candidate to drop
                    //
                    if (!found)
                        removedColumns.Add(tableColumn);
                }
            }
            finally
            {
                ReleaseConnection();
            }
            //
            //Determine if there were any differences
            //
            if (addedColumns.GetCount() > 0)
            {
                //
                //Table should be altered by adding columns
                //
                result = 1;
            }
            else if (removedColumns.GetCount() > 0)
            {
                //
                //Table columns should be dropped
                //
                result = -1;
            }
            else
            {
                //
                //Table is in sync with the defined schema
                //
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Drops the column from the table
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <exception cref="CacheException" />
        private void DropColumn(string tableName, string columnName)
        {
            AlterColumn(tableName, columnName, null, true);
        }

        /// <summary>
        /// Adds the column to the table
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <param name="columnType"></param>
        /// <exception cref="CacheException" />
        private void AddColumn(string tableName, string columnName, string columnType)
        {
            AlterColumn(tableName, columnName, columnType, false);
        }

        /// <summary>
        /// Wrapper around the call to alter a table
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <param name="columnType"></param>
        /// <param name="drop"></param>
        /// <exception cref="CacheException" />
        private void AlterColumn(string tableName, string columnName, string columnType, bool drop)
        {
            // Drops are never carried out. Columns that are no longer in the schema stay in the
            // database table and are only logged.
            if (drop)
            {
                LogEvent(4, "Column '" + columnName + "' is missing. This column will not be dropped from the database.");
                return;
            }
            string sql = "ALTER TABLE " + dbManager.QuoteIdentifier(tableName) + " ADD " + dbManager.QuoteIdentifier(columnName) + " " + columnType;
            LogEvent(3, sql);
            bool lockTaken = false;
            try
            {
                // The lock is static, so DDL from every DatabaseCache instance in the process is
                // serialized. lockTaken makes sure Exit runs only if Enter succeeded.
                System.Threading.Monitor.Enter(ddlLock, ref lockTaken);
                Connect();
                try
                {
                    ExecuteCommand(sql, null);
                }
                finally
                {
                    ReleaseConnection();
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(ddlLock);
            }
        }

        /// <summary>
        /// Passes the message at the specified level to the caching events
        /// </summary>
        /// <param name="level">The log level</param>
        /// <param name="message">The message to log</param>
        private void LogEvent(int level, string message)
        {
            // Events are passed on only while a table editor is set, which is from BeginCache
            // until EndCache.
            if (tableEditor != null)
                tableEditor.EditIndexed(level, message);
        }

        /// <summary>
        /// Clears the entire cache table of the current change set
        /// </summary>
        /// <exception cref="CacheException" />
        public void ClearTable()
        {
            EnsureChangeSet();
            string sql;
            // The table emptied is the one named after the current change set, so this only works
            // between BeginCache and EndCache.
            sql = CommonHelpers.FormatWithArgs("DELETE FROM {0}", new string[] { dbManager.QuoteIdentifier(changeSetName) });
            ExecuteCommand(sql, new ItemList3<QueryParameter>());
        }

        /// <summary>
        /// Attempts to remove the table from the database if it exists
        /// </summary>
        /// <param name="tableName">The table of the cache</param>
        /// <exception cref="CacheException" />
        public void DropTable(string tableName)
        {
            bool lockTaken = false;
            try
            {
                // The same static lock as AlterColumn, so a drop never overlaps an ALTER from
                // another instance.
                System.Threading.Monitor.Enter(ddlLock, ref lockTaken);
                Connect();
                try
                {
                    // The existence check lets the drop quietly do nothing for a table that is
                    // absent.
                    if (TableExists(tableName))
                        ExecuteCommand("DROP TABLE " + dbManager.QuoteIdentifier(tableName), null);
                }
                finally
                {
                    ReleaseConnection();
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(ddlLock);
            }
        }

        /// <summary>
        /// Determines if the cache may be modified.
        /// </summary>
        /// <exception cref="CacheException" />
        private void EnsureChangeSet()
        {
            // A null or empty change set name means no change set is active, and all DML is
            // refused.
            if (CommonHelpers.IsNullOrEmpty(changeSetName))
                throw Localizer.CreateException("EnsureChangeSetException", "Can only modify cache while in a change set that is active");
        }

        /// <summary>
        /// Monitors when to do a transaction commit between DML calls.
        /// </summary>
        /// <exception cref="CacheException" />
        private void MonitorTransaction()
        {
            // A batch size of zero or less, or suppressed transactions, turns off intermediate
            // commits, so all DML stays in the one transaction opened by BeginCache.
            if (!suppressTransaction && settings.GetBatchSize() > 0)
            {
                // Each transaction holds at most GetBatchSize() commands. With a batch size of 3,
                // commands 1 to 3 raise the count to 3; before command 4 the count is 3, so the
                // work is committed, a new transaction begins, and the count restarts at 1.
                if (commandCount >= settings.GetBatchSize())
                {
                    //
                    //Commit the commands executed so far and start a new transaction,
                    //so that the transaction does not grow too big.
                    //
                    dbManager.Commit();
                    NotifyStatus("Submitting Transaction: ", 2);
                    // A new transaction is opened right after the commit so later DML in this
                    // change set is still transactional and EndCache still has something to
                    // commit.
                    dbManager.BeginTransaction(false);
                    commandCount = 0;
                }
                // The count is raised before the command runs, so it includes the command about to
                // execute.
                commandCount++;
            }
        }

        /// <summary>
        /// Performs an insert into the cache database
        /// </summary>
        /// <param name="row">The row to add to the cache</param>
        /// <exception cref="CacheException" />
        public void InsertRecord(ITableData row)
        {
            if (tableEditor != null)
                tableEditor.ReplaceTableData(changeSetName, row);
            EnsureChangeSet();
            //
            //monitor when to do a transaction commit between DML calls
            //
            MonitorTransaction();
            //
            //Build the insert
            //
            DbCommand command = commandFactory.CreateInsertCommand(row);
            ItemList3<QueryParameter> parameters = commandFactory.GetParameters();
            //
            //Execute it
            //
            ExecutePrepared(command, commandFactory.GetInsertSql(), parameters);
        }

        /// <summary>
        /// Performs an update to the cache database
        /// </summary>
        /// <param name="row">The row with updated values to the cache</param>
        /// <exception cref="CacheException" />
        public void UpdateRecord(ITableData row)
        {
            if (tableEditor != null)
                tableEditor.AppendTableData(changeSetName, row);
            EnsureChangeSet();
            //
            //monitor when to do a transaction commit between DML calls
            //
            MonitorTransaction();
            //
            //Build the update
            //
            DbCommand command = commandFactory.CreateUpdateCommand(row);
            ItemList3<QueryParameter> parameters = commandFactory.GetParameters();
            //
            //Execute it
            //
            ExecutePrepared(command, commandFactory.GetUpdateSql(), parameters);
        }

        /// <summary>
        /// Determines if the specified row exists in the cache.
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        /// <exception cref="CacheException" />
        private bool RecordExists(ITableData row)
        {
            // A null exists command means the row can't be looked up, for example because it has
            // no key. Such rows are always inserted.
            DbCommand command = commandFactory.CreateExistsCommand(row);
            //
            //Without a command the row is treated as not existing
            //
            if (command == null)
                return false;
            ItemList3<QueryParameter> parameters = commandFactory.GetParameters();
            // Lookups are logged at level 5, more verbose than the level 4 used for DML.
            PrepareReader(command, commandFactory.GetExistsSql(), CommandBehavior.Default, parameters, 5);
            try
            {
                return dbManager.ReadNext();
            }
            finally
            {
                // The reader is closed here so the next command on the shared manager can run.
                dbManager.CloseReader();
            }
        }

        /// <summary>
        /// Applies a row that already exists in the cache
        /// </summary>
        /// <param name="row">The row to apply to the cache</param>
        /// <exception cref="CacheException" />
        private int ApplyExistingRecord(ITableData row)
        {
            if (tableEditor != null)
                tableEditor.InsertTableData(changeSetName, row);
            EnsureChangeSet();
            //
            //monitor when to do a transaction commit between DML calls
            //
            MonitorTransaction();
            //
            //Build the command
            //
            DbCommand command = commandFactory.CreateMergeCommand(row);
            ItemList3<QueryParameter> parameters = commandFactory.GetParameters();
            // Some dialects produce the merge as a query. In that case the result is 1 when a row
            // came back and 0 otherwise, in place of a row count.
            if (commandFactory.IsQuery())
            {
                //
                //Run it as a query
                //
                PrepareReader(command, commandFactory.GetMergeSql(), CommandBehavior.Default, parameters);
                bool found = dbManager.ReadNext();
                // The reader is closed here so the next command on the shared manager can run.
                dbManager.CloseReader();
                return found ? 1 : 0;
            }
            else
            {
                //
                //Execute it
                //
                return ExecutePrepared(command, commandFactory.GetMergeSql(), parameters);
            }
        }

        /// <summary>
        /// Renders a query for the cache database
        /// </summary>
        /// <param name="query">The query to render</param>
        /// <exception cref="CacheException" />
        public virtual string RenderStatement(CacheQuery query)
        {
            return dbManager.RenderQuery(query);
        }

        /// <summary>
        /// Performs an ad hoc, straight sql DML query
        /// </summary>
        /// <param name="name"></param>
        /// <param name="script"></param>
        /// <exception cref="CacheException" />
        public void RunScript(string name, string script)
        {
            Connect();
            try
            {
                string sql = dbManager.BuildScript(name, script);
                ExecuteCommand(sql, null);
            }
            finally
            {
                ReleaseConnection();
            }
        }

        /// <summary>
        /// Applies the row to the cache database, inserting it if it is not in the cache
        /// </summary>
        /// <param name="row">The row to save into the cache</param>
        /// <exception cref="CacheException" />
        public void SaveRecord(ITableData row)
        {
            EnsureChangeSet();
            //We need to know if the row is already in the cache
            if (RecordExists(row))
                ApplyExistingRecord(row);
            else
                InsertRecord(row);
        }

        /// <summary>
        /// Determines whether the system catalog tables are present in the cache database
        /// </summary>
        /// <returns>True when the catalog tables are found, false otherwise</returns>
        public bool HasUserTables()
        {
            // Any failure while listing tables is swallowed and reported as false, so a database
            // that can't be read looks like one without a catalog.
            try
            {
                Connect();
                string[] tableNames = dbManager.GetTableNames();
                int count = 0;
                for (int index = 0; index < tableNames.Length; index++)
                {
                    string tableName = tableNames[index];
                    // The match is on a lowercase prefix, so names differing only in case are
                    // counted too.
                    if (tableName.ToLower().StartsWith("asys_table"))
                        count++;
                }
                // Both counted names must be present. For example, finding only asys_tables gives
                // a count of 1 and the catalog is treated as missing.
                if (count >= 2)
                    return true;
            }
            catch (Exception)
            {
            }
            finally
            {
                ReleaseConnection();
            }
            return false;
        }

        /// <summary>
        /// Creates all tables of the system catalog.
        /// </summary>
        /// <exception cref="CacheException" />
        public void CreateSystemTables()
        {
            Connect();
            try
            {
                // Each catalog table is created on its own. A failure partway leaves the earlier
                // ones in place, replaced and empty.
                CreateTablesTable();
                CreateTableColumnsTable();
                CreateProceduresTable();
                CreateProcedureParametersTable();
                CreateConstraintsTable();
                CreateConstraintColumnsTable();
            }
            finally
            {
                ReleaseConnection();
            }
        }

        /// <summary>
        /// Creates a system table, dropping it first if it already exists.
        /// </summary>
        /// <param name="tableName">the name of the table to create.</param>
        /// <param name="columnNameTypes">a String array where the even numbered entries ([0],[2],...) are the column
        /// names, and the odd numbered entries are the column types.</param>
        /// <param name="primaryKey">the name of the column that will be the primary key.</param>
        /// <exception cref="CacheException" />
        private void CreateSystemTable(string tableName, string[] columnNameTypes, string primaryKey)
        {
            Connect();
            try
            {
                ItemList3<QueryParameter> parameters = new ItemList3<QueryParameter>();
                //Drop the table if it already exists
                if (TableExists(tableName))
                    ExecuteCommand("DROP TABLE " + dbManager.QuoteIdentifier(tableName), parameters);
                TextBuilder sql = new TextBuilder("CREATE TABLE ");
                sql.Append(dbManager.QuoteIdentifier(tableName)).Append(" (");
                // columnNameTypes holds name and type pairs, so it must have an even length. An
                // odd length makes index + 1 run past the end.
                for (int index = 0; index < columnNameTypes.Length; index += 2)
                {
                    if (index > 0)
                        sql.Append(", ");
                    sql.Append(dbManager.QuoteIdentifier(columnNameTypes[index])).Append(" ").Append(columnNameTypes[index + 1]);
                }
                // The key is always a single column, given by primaryKey.
                sql.Append(", PRIMARY KEY (").Append(dbManager.QuoteIdentifier(primaryKey)).Append("))");
                NotifyStatus("Running command: " + sql.ToString(), 2);
                ExecuteCommand(sql.ToString(), parameters);
                NotifyStatus("Command completed successfully: " + sql.ToString(), 2);
            }
            finally
            {
                ReleaseConnection();
            }
        }

        /// <summary>
        /// Creates the constraintcolumns system table.
        /// </summary>
        /// <exception cref="CacheException" />
        private void CreateConstraintColumnsTable()
        {
            string stringType = dbManager.GetNativeType("string", 200);
            CreateSystemTable("asys_constraintcolumns",
                new string[]
                {
                    "Id", stringType,
                    "ConstraintId", stringType,
                    "ColumnId", stringType
                },
                "ConstraintId");
        }

        /// <summary>
        /// Creates the constraints system table.
        /// </summary>
        /// <exception cref="CacheException" />
        private void CreateConstraintsTable()
        {
            string stringType = dbManager.GetNativeType("string", 200);
            string shortStringType = dbManager.GetNativeType("string", 40);
            CreateSystemTable("asys_constraints",
                new string[]
                {
                    "Id", stringType,
                    "TableName", stringType,
                    "ConstraintName", stringType,
                    "ConstraintType", shortStringType,
                },
                "Id");
        }

        /// <summary>
        /// Creates the procedureparameters system table.
        /// </summary>
        /// <exception cref="CacheException" />
        private void CreateProcedureParametersTable()
        {
            string stringType = dbManager.GetNativeType("string", 200);
            string shortStringType = dbManager.GetNativeType("string", 10);
            string intType = dbManager.GetNativeType("int", 0);
            CreateSystemTable("asys_procedureparameters",
                new string[]
                {
                    "Id", stringType,
                    "ProcedureName", stringType,
                    "ParameterName", stringType,
                    "Ordinal", intType,
                    "Direction", shortStringType,
                    "DataType", stringType,
                    "Scale", intType,
                },
                "Id");
        }

        /// <summary>
        /// Creates the procedures system table.
        /// </summary>
        /// <exception cref="CacheException" />
        private void CreateProceduresTable()
        {
            string stringType = dbManager.GetNativeType("string", 200);
            CreateSystemTable("asys_procedures",
                new string[]
				{
					"Id", stringType,
					"ProcedureName", stringType,
					"ProcedureType", stringType,
                },
                "Id");
        }

        /// <summary>
        /// Creates the tablecolumns system table.
        /// </summary>
        /// <exception cref="CacheException" />
        private void CreateTableColumnsTable()
        {
            string stringType = dbManager.GetNativeType("string", 200);
            string intType = dbManager.GetNativeType("int", 0);
            CreateSystemTable("asys_tablecolumns",
                new string[]
                {
                    "Id", stringType,
                    "TableName", stringType,
                    "ColumnName", stringType,
                    "Ordinal", intType,
                    "IsNullable", intType,
                    "DataType", stringType,
                    "IsDbGenerated", intType,
                    "IsOwnedByDB", intType,
                    "Scale", intType,
                },
                "Id");
        }

        /// <summary>
        /// Creates the tables system table.
        /// </summary>
        /// <exception cref="CacheException" />
        private void CreateTablesTable()
        {
            string stringType = dbManager.GetNativeType("string", 200);
            CreateSystemTable("asys_tables",
                new string[]
				{
					"Id", stringType,
					"TableName", stringType,
					"TableType", stringType,
					"CatalogName", stringType,
					"SchemaName", stringType,
                },
                "Id");
        }

        /// <summary>
        /// Stores schema table in the cache.
        /// </summary>
        /// <param name="tableName">the name of the table being cached.</param>
        /// <param name="isView">true if the table is a view, false if it is a table.</param>
        /// <param name="schemaRows">Result from a schemarows call.</param>
        /// <exception cref="CacheException" />
        public void CreateSchemaObject(string tableName, bool isView, ItemList3<ColumnInfo2> schemaRows)
        {
            try
            {
                Connect();
                //
                //Insert an entry for this table into the tables specifying its type.
                //
                InsertTable(tableName, isView ? "VIEW" : "TABLE");
                //
                //Iterate over each schema row.
                //
                foreach (ColumnInfo2 schemaRow in schemaRows)
                {
                    //
                    //Insert an entry for this column
                    //
                    InsertColumn(tableName, schemaRow);
                }

                //
                //Setup constraints
                //
                InsertConstraints(tableName, schemaRows);
            }
            finally
            {
                ReleaseConnection();
            }
        }

        /// <summary>
        /// Builds the parameter name used in a dml statement
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private string GetParameterName(string name)
        {
            // The prefix comes from the dialect, so the placeholder names match the driver's
            // parameter syntax.
            string prefix = dbManager.GetParameterPrefix();
            string result = prefix + name;
            return result;
        }

        /// <summary>
        /// Stores primary key constraint info for the table.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="schemaRows"></param>
        /// <exception cref="CacheException" />
        private void InsertConstraints(string tableName, ItemList3<ColumnInfo2> schemaRows)
        {
            Connect();
            try
            {
                ItemList3<ColumnInfo2> keyColumns = new ItemList3<ColumnInfo2>();
                foreach (ColumnInfo2 schemaRow in schemaRows)
                {
                    if (ColumnFactory.IsPrimaryKey(schemaRow))
                        keyColumns.Add(schemaRow);
                }
                if (keyColumns.GetCount() > 0)
                {
                    foreach (ColumnInfo2 keyColumn in keyColumns)
                    {
                        string columnName = ColumnFactory.GetColumnName(keyColumn);
                        // The constraint type is written as a literal, so each entry is a primary
                        // key.
                        string sql = string.Concat("INSERT INTO asys_constraints VALUES (", GetParameterName("p1"), ",", GetParameterName("p2"), ",", GetParameterName("p3"), ",'PRIMARY KEY')");
                        ItemList3<QueryParameter> parameters = new ItemList3<QueryParameter>();
                        //
                        //Insert pk entry into the asys_constraints table
                        //
                        string constraintName = "pk_" + tableName + "_" + columnName;
                        parameters.Add(new QueryParameter(CacheRequest.StringDbType, constraintName));
                        parameters.Add(new QueryParameter(CacheRequest.StringDbType, tableName));
                        parameters.Add(new QueryParameter(CacheRequest.StringDbType, constraintName));
                        ExecuteCommand(sql, parameters);
                        parameters.Clear();
                        //
                        //Insert pk entry into the asys_constraintcolumns table
                        //
                        sql = string.Concat("INSERT INTO asys_constraintcolumns VALUES (", GetParameterName("p1"), ",", GetParameterName("p2"), ",", GetParameterName("p3"), ")");
                        // The constraint name links this entry to the matching asys_constraints
                        // entry, and the third value is the column's id.
                        parameters.Add(new QueryParameter(CacheRequest.StringDbType, constraintName));
                        parameters.Add(new QueryParameter(CacheRequest.StringDbType, constraintName));
                        parameters.Add(new QueryParameter(CacheRequest.StringDbType, ColumnFactory.GetId(keyColumn)));
                        ExecuteCommand(sql, parameters);
                    }
                }
            }
            finally
            {
                ReleaseConnection();
            }
        }

        /// <summary>
        /// Caches a column of a schema row.
        /// </summary>
        /// <param name="tableName">the schema table name.</param>
        /// <param name="schemaRow">one schema row.</param>
        /// <exception cref="CacheException" />
        private void InsertColumn(string tableName, ColumnInfo2 schemaRow)
        {
            Connect();
            try
            {
                //
                //Cache the column.
                //
                string sql = "INSERT INTO asys_tablecolumns VALUES (" + GetParameterName("p1") + "," + GetParameterName("p2") + "," + GetParameterName("p3") +
                            "," + GetParameterName("p4") + "," + GetParameterName("p5") + "," + GetParameterName("p6") + "," + GetParameterName("p7") + "," + GetParameterName("p8") + "," + GetParameterName("p9") + ")";

                string dataType = ColumnFactory.GetDataType(schemaRow);
                // The comparisons use the lowercase copy, so "Bool" and "DECIMAL" are mapped too.
                string lowerType = dataType.ToLower();

                if (lowerType.Equals("bool"))
                    dataType = "boolean";
                // Decimal is stored as double in the catalog, as noted below. Types other than
                // bool and decimal keep their original spelling and case.
                if (lowerType.Equals("decimal"))
                    //Stored as double, since not every database
                    //supports decimal in its DDL/DML/functions.
                    dataType = "double";

                ItemList3<QueryParameter> parameters = new ItemList3<QueryParameter>();
                parameters.Add(new QueryParameter(CacheRequest.StringDbType, ColumnFactory.GetId(schemaRow)));
                parameters.Add(new QueryParameter(CacheRequest.StringDbType, tableName));
                parameters.Add(new QueryParameter(CacheRequest.StringDbType, ColumnFactory.GetColumnName(schemaRow)));
                parameters.Add(new QueryParameter(CacheRequest.IntDbType, ColumnFactory.GetOrdinal(schemaRow)));
                parameters.Add(new QueryParameter(CacheRequest.IntDbType, ColumnFactory.GetIsNullable(schemaRow)));
                parameters.Add(new QueryParameter(CacheRequest.StringDbType, dataType));
                parameters.Add(new QueryParameter(CacheRequest.IntDbType, ColumnFactory.GetIsDbGenerated(schemaRow)));
                parameters.Add(new QueryParameter(CacheRequest.IntDbType, ColumnFactory.GetIsOwnedByDb(schemaRow)));
                parameters.Add(new QueryParameter(CacheRequest.IntDbType, ColumnFactory.GetScale(schemaRow)));
                ExecuteCommand(sql, parameters);
            }
            finally
            {
                ReleaseConnection();
            }
        }

        /// <summary>
        /// Stores table in the cache.
        /// </summary>
        /// <param name="tableName">the name of the table being cached.</param>
        /// <param name="tableType">indicates the type of the table.</param>
        /// <exception cref="CacheException" />
        private void InsertTable(string tableName, string tableType)
        {
            Connect();
            try
            {
                // The five placeholders follow the column order of asys_tables: Id, TableName,
                // TableType, CatalogName, SchemaName.
                string sql = "INSERT INTO asys_tables VALUES (" + GetParameterName("p1") + "," + GetParameterName("p2") + "," + GetParameterName("p3") +
                            "," + GetParameterName("p4") + "," + GetParameterName("p5") + ")";
                ItemList3<QueryParameter> parameters = new ItemList3<QueryParameter>();
                // The table name fills both the Id and TableName columns, so each table can be
                // catalogued only once under the primary key on Id.
                parameters.Add(new QueryParameter(CacheRequest.StringDbType, tableName));
                parameters.Add(new QueryParameter(CacheRequest.StringDbType, tableName));
                parameters.Add(new QueryParameter(CacheRequest.StringDbType, tableType));
                parameters.Add(new QueryParameter(CacheRequest.StringDbType, "EvdeFen"));
                parameters.Add(new QueryParameter(CacheRequest.StringDbType, "SAP"));
                ExecuteCommand(sql, parameters);
            }
            finally
            {
                ReleaseConnection();
            }
        }

        /// <summary>
        /// Stores procedure params in the cache.
        /// </summary>
        /// <param name="procedureName">the name of the procedure.</param>
        /// <param name="parameterRows">the parameters and their data.</param>
        /// <exception cref="CacheException" />
        public void InsertProcedures(string procedureName, ItemList3<ColumnInfo2> parameterRows)
        {
            Connect();
            try
            {
                //
                //Insert an entry for this procedure specifying its type.
                //
                InsertProcedure(procedureName, "PROCEDURE");
                //
                //Iterate over each parameter row.
                //
                foreach (ColumnInfo2 parameterRow in parameterRows)
                {
                    //
                    //Insert an entry for this param
                    //
                    InsertProcedureParameter(procedureName, parameterRow);
                }
            }
            finally
            {
                ReleaseConnection();
            }
        }

        /// <summary>
        /// Stores a procedure parameter in the cache.
        /// </summary>
        /// <param name="procedureName">the procedure's name.</param>
        /// <param name="parameterRow">one procedure parameter.</param>
        /// <exception cref="CacheException" />
        private void InsertProcedureParameter(string procedureName, ColumnInfo2 parameterRow)
        {
            Connect();
            try
            {
                // The values are read by column name from the parameter row and bound in the
                // column order of asys_procedureparameters.
                string sql = "INSERT INTO asys_procedureparameters VALUES (" + GetParameterName("p1") + "," + GetParameterName("p2") + "," +
                            GetParameterName("p3") + "," + GetParameterName("p4") + "," + GetParameterName("p5") + "," + GetParameterName("p6") + "," + GetParameterName("p7") + ")";
                ItemList3<QueryParameter> parameters = new ItemList3<QueryParameter>();
                parameters.Add(new QueryParameter(CacheRequest.StringDbType, parameterRow.GetValue("Id")));
                parameters.Add(new QueryParameter(CacheRequest.StringDbType, parameterRow.GetValue("ProcedureName")));
                parameters.Add(new QueryParameter(CacheRequest.StringDbType, parameterRow.GetValue("ParameterName")));
                parameters.Add(new QueryParameter(CacheRequest.IntDbType, parameterRow.GetValue("Ordinal")));
                parameters.Add(new QueryParameter(CacheRequest.StringDbType, parameterRow.GetValue("Direction")));
                parameters.Add(new QueryParameter(CacheRequest.StringDbType, parameterRow.GetValue("DataType")));
                parameters.Add(new QueryParameter(CacheRequest.IntDbType, parameterRow.GetValue("Scale")));
                ExecuteCommand(sql, parameters);
            }
            finally
            {
                ReleaseConnection();
            }
        }

        /// <summary>
        /// Stores procedure in the cache.
        /// </summary>
        /// <param name="procedureName">the name of the procedure.</param>
        /// <param name="procedureType">indicates the type of the procedure.</param>
        /// <exception cref="CacheException" />
        private void InsertProcedure(string procedureName, string procedureType)
        {
            Connect();
            try
            {
                string sql = "INSERT INTO asys_procedures VALUES (" + GetParameterName("p1") + "," + GetParameterName("p2") + "," + GetParameterName("p3") + ")";
                ItemList3<QueryParameter> parameters = new ItemList3<QueryParameter>();
                // The procedure name fills both the Id and ProcedureName columns, so each
                // procedure can be catalogued only once.
                parameters.Add(new QueryParameter(CacheRequest.StringDbType, procedureName));
                parameters.Add(new QueryParameter(CacheRequest.StringDbType, procedureName));
                parameters.Add(new QueryParameter(CacheRequest.StringDbType, procedureType));
                ExecuteCommand(sql, parameters);
            }
            finally
            {
                ReleaseConnection();
            }
        }

        /// <summary>
        /// Passes a status message at the specified level to the notifier
        /// </summary>
        /// <param name="message">The thing to log</param>
        /// <param name="level">The level to log it</param>
        public void NotifyStatus(string message, int level)
        {
            if (Notifier != null)
                Notifier.CountRows(message, level);
        }
        #endregion

    }
}
