/*
 * Exposes connection metadata as sys_ tables that can be queried only with SELECT.
 * SysTableConnection takes each statement, gets the matching SysTable from its own cache or builds
 * it through one shared, lazily created SysTableFactory, and wraps the table's rows and column
 * metadata in a RowListResultSet. Each SysTable subclass declares a fixed prefix of columns and
 * appends custom columns parsed from a connection option. It builds its rows by calling the
 * DataConnection with filter values taken from the query's conditions or bound parameters. A
 * failed metadata call is either rethrown or logged and turned into an empty row list, depending
 * on the exception type and a connection option.
 */
using System;
using System.Data;
using System.Threading;

namespace QueryEngine {
    /// <summary>
    /// Holds three long constants; MaxUInt32 is 0xFFFFFFFF, that is 4294967295, the largest
    /// unsigned 32-bit value. The fields are public static but not readonly, so any code in the
    /// assembly can reassign them for the whole process.
    /// </summary>
    internal sealed class LongLimits
    {
        public static long ZeroValue = 0L;
        public static long MaxUInt32 = 0xFFFFFFFFL;
        public static long OneValue = 1L;
    }
    /// <summary>
    /// Passes its source label and message straight to CdcException and adds no state of its own.
    /// </summary>
    internal sealed class MetadataException: CdcException {
        public MetadataException (string source, string message) : base (source, message) {
        }
    }
    /// <summary>
    /// Plain mutable set of eight boolean column attributes, all false until assigned; it has no
    /// behaviour.
    /// </summary>
    internal class ColumnFlags {
        public bool IsPrimary;
        public bool IsUnique;
        public bool IsSorted;
        public bool IsEnabled;
        public bool IsGrouped;
        public bool IsTemporary;
        public bool IsExcluded;
        public bool IsNullable;
    }
    internal class ProviderMarker {
    }
    /// <summary>
    /// Serves the built-in sys_ tables over a data connection. Table instances are kept in a cache
    /// per instance.
    /// </summary>
    internal class SysTableConnection : ForwardingBase, ITransactionScope {
        /// <summary>
        /// Shared by every SysTableConnection in the process and created on first use by GetFactory
        /// under factoryLock.
        /// </summary>
        private static SysTableFactory factory;
        /// <summary>
        /// The DataConnection behind every metadata call the tables make; it may be null until the
        /// constructor or SetContext receives a DataConnection, and the tables cast GetContext's
        /// result to DataConnection.
        /// </summary>
        private DataConnection dataConnection;
        /// <summary>
        /// Single options object for this connection. FindOrCreateTable hands this same reference
        /// to each table it creates, so a later ApplyOptions call changes the flags those tables
        /// read, while columns already built keep the identifier casing chosen when they were
        /// built.
        /// </summary>
        private ConnectionOptions3 options = new ConnectionOptions3();

        /// <summary>
        /// Only an ISessionContext source that is a DataConnection becomes the data connection
        /// here; any ISessionContext source supplies the options. Otherwise dataConnection stays
        /// null until SetContext supplies one.
        /// </summary>
        public SysTableConnection (IResultSource source) : base (source, null) {
            if (source is ISessionContext)
            {
                dataConnection = source as DataConnection;
                ApplyOptions ((ISessionContext) source);
            }
        }
        /// <summary>
        /// A source that is not a DataConnection leaves the current dataConnection in place.
        /// Options are then re-read from whichever connection is held, or both reset to false when
        /// none is held.
        /// </summary>
        public void SetContext (IResultSource source) {
            if (source is DataConnection)
            {
                dataConnection = (DataConnection) source;
            }
            ApplyOptions (dataConnection);
        }
        /// <summary>
        /// Wraps the request in a new StateVisitor on each call; nothing is cached or checked here.
        /// </summary>
        public ITransactionState ValidateRequest (DbRequest theRequest) {
            ITransactionState state = new StateVisitor(theRequest);
            return state;
        }
        /// <summary>
        /// Always reports success; the request argument is not read.
        /// </summary>
        public ITransactionState CreateSuccessResult (DbRequest theRequest) {
            ITransactionState state = new ValidationResult(EvaluationMode.Success);
            return state;
        }
        
        /// <summary>
        /// Returns the held data connection typed as IResultSource; the tables' GetRows and
        /// HandleException cast it back to DataConnection.
        /// </summary>
        public IResultSource GetContext (  ) {
            IResultSource context = dataConnection;
            return context;
        }
        
        /// <summary>
        /// Returns the column descriptions of the system table named by tableName, creating and
        /// caching that table if needed; catalog and schema are only passed to the factory, and
        /// filter is not read. An unknown name makes the factory throw CdcException.
        /// </summary>
        public override IColumnInfo[] GetProcedures(string catalog, string schema, string tableName, string filter) {
            SysTable table = FindOrCreateTable(catalog, schema, tableName, options);
            IColumnInfo[] columns = table.GetColumns ();
            return columns;
        }
        
        /// <summary>
        /// Runs a SELECT against one system table. Column metadata is gathered first and keyed by
        /// the statement's lowercased A() value, so the result set carries column descriptions even
        /// when no rows are fetched.
        /// </summary>
        public override DataReader ExecuteReader (IResultCursor cursor, ExecutionContext parameters, int behavior) {
            DbRequest request = cursor.GetTable ();
            CommandParameter command = request.C ();
            // Any command without an S() part is rejected with a 400 error before any table is
            // looked up or created.
            if (command.S () == null)
            {
                throw ErrorFactory.CreateExceptionWithDetail (400, ErrorFactory2.x ("Only SELECT queries can be executed on metadata tables."));
            }
            ColumnSet statement = command.S ();
            TableInfo tableInfo = statement.fu ();
            SyncHashtable<string, ColumnMetadataCollection> metadata = new SyncHashtable<string, ColumnMetadataCollection> ();
            // Metadata is gathered only when a table name is present. Looking it up also creates
            // and caches the table, so an unknown sys_ name fails here with the factory's error,
            // even on the no-rows path below.
            if (tableInfo != null && !StringUtil.wF(tableInfo.A()))
            {
                IColumnInfo[] columns = GetProcedures(tableInfo.I(), tableInfo.V(), tableInfo.A(), null);
                // Nothing is recorded when the statement's A() is empty, so the result set then
                // gets an empty metadata map.
                if (!StringUtil.wF(statement.A()))
                {
                    metadata.Put(statement.A().ToLower(), new ColumnMetadataCollection(columns));
                }
            }
            DataReader reader;
            // When PageOps.M rejects the behavior flags or no table was named, an empty row list
            // is returned, still initialized with the metadata map.
            if (!PageOps.M(behavior) || tableInfo == null)
            {
                RowListResultSet emptyResult = new RowListResultSet (dataConnection, statement, new ItemList<IDocumentNode> ());
                emptyResult.Initialize (metadata);
                reader = emptyResult;
                return reader;
            }
            // Same cache lookup as in GetProcedures, so this returns the instance created above.
            SysTable table = FindOrCreateTable(tableInfo.I(), tableInfo.V(), tableInfo.A(), options);
            // The table receives this connection as its session and casts it back to
            // SysTableConnection to reach the data connection.
            ItemList<IDocumentNode> rows = table.GetRows (this, statement, parameters);
            RowListResultSet result = new RowListResultSet (dataConnection, statement, rows);
            result.Initialize (metadata);
            reader = result;
            return reader;
        }
        /// <summary>
        /// The inner layer gets the first chance to prepare the request. A ConnectionContext2 bound
        /// to the current data connection is created only when there is no inner layer or it
        /// returns null.
        /// </summary>
        public override IResultCursor Prepare (DbRequest theRequest) {
            IResultCursor cursor = null;
            if (innerLayer != null)
            {
                cursor = innerLayer.Prepare (theRequest);
            }
            if (cursor == null)
            {
                cursor = new ConnectionContext2(dataConnection, theRequest);
            }
            return cursor;
        }
        
        /// <summary>
        /// Both flags default to false when the session lacks the option. Example: a session with
        /// UpperCaseIdentifiers set true and no ReportMetadataExceptions entry gives true and
        /// false.
        /// </summary>
        private void ApplyOptions (ISessionContext session) {
            if (session != null)
            {
                options.ReportMetadataExceptions = session.GetBoolOption("ReportMetadataExceptions", false);
                options.UpperCaseIdentifiers = session.GetBoolOption("UpperCaseIdentifiers", false);
            }
            else
            {
                options.ReportMetadataExceptions = false;
                options.UpperCaseIdentifiers = false;
            }
        }
        /// <summary>
        /// Lazily creates the shared factory. The unlocked read returns quickly once the factory
        /// exists; the second null test inside factoryLock keeps two racing threads from each
        /// creating one.
        /// </summary>
        private static SysTableFactory GetFactory () {
            SysTableFactory result;
            if (factory != null)
            {
                result = factory;
                return result;
            }
            lock (factoryLock) {
                if (factory == null)
                {
                    factory = new SysTableFactory ();
                }
            }
            result = factory;
            return result;
        }
        /// <summary>
        /// Returns the cached table for tableName or builds one with the factory. The search and
        /// the create-and-add are repeated inside lock(tableCache), so callers asking at the same
        /// time for the same new name get one instance, added once.
        /// </summary>
        private SysTable FindOrCreateTable (string catalog, string schema, string tableName, ConnectionOptions3 tableOptions) {
            SysTable found = null;
            for (int i = 0; i < tableCache.CountItems (); i++)
            {
                SysTable candidate = tableCache.GetAt (i);
                // Tables are matched by name only; catalog and schema are not compared. The cache
                // belongs to this provider, so a table keeps this provider's options object.
                if (candidate != null && StringUtil.Ay (candidate.TableName, tableName))
                {
                    found = candidate;
                    break;
                }
            }
            lock (tableCache) {
                for (int i = 0; i < tableCache.CountItems (); i++)
                {
                    SysTable candidate = tableCache.GetAt (i);
                    if (candidate != null && StringUtil.Ay (candidate.TableName, tableName))
                    {
                        found = candidate;
                        break;
                    }
                }
                // Reached only when no cached table has this name; a CdcException from CreateTable
                // propagates before Add, leaving the cache unchanged.
                if (found == null)
                {
                    found = GetFactory ().CreateTable (catalog, schema, tableName, tableOptions);
                    tableCache.Add (found);
                }
            }
            return found;
        }
        private static object factoryLock = new object();
        private ItemList<SysTable> tableCache = new ItemList<SysTable> ();
    }
    /// <summary>
    /// Maps a sys_ table name to its SysTable subclass, then configures the new table. Each name
    /// maps to one class, except that two names both map to the connection-properties table. Names
    /// are compared with StringUtil.Ay, with the literal as the first argument.
    /// </summary>
    internal sealed class SysTableFactory {
        public SysTable CreateTable (string catalog, string schema, string tableName, ConnectionOptions3 options) {
            SysTable table;
            if (StringUtil.Ay ("sys_catalogs", tableName))
            {
                table = new CatalogsTable();
            }
            else
                if (StringUtil.Ay ("sys_schemas", tableName))
                {
                    table = new SchemasTable();
                }
                else
                    if (StringUtil.Ay ("sys_tables", tableName))
                    {
                        table = new TablesTable();
                    }
                    else
                        if (StringUtil.Ay ("sys_procedures", tableName))
                        {
                            table = new ProceduresTable();
                        }
                        else
                            if (StringUtil.Ay ("sys_tablecolumns", tableName))
                            {
                                table = new TableColumnsSchema();
                            }
                            else
                                if (StringUtil.Ay ("sys_keycolumns", tableName))
                                {
                                    table = new KeyColumnsSchema();
                                }
                                else
                                    if (StringUtil.Ay ("sys_primarykeys", tableName))
                                    {
                                        table = new PrimaryKeysSchema();
                                    }
                                    else
                                        if (StringUtil.Ay ("sys_foreignkeys", tableName))
                                        {
                                            table = new ForeignKeysSchema();
                                        }
                                        else
                                            if (StringUtil.Ay ("sys_procedureparameters", tableName))
                                            {
                                                table = new ProcedureParametersSchema();
                                            }
                                            else
                                                if (StringUtil.Ay ("sys_indexes", tableName))
                                                {
                                                    table = new IndexesSchema();
                                                }
                                                else
                                                    if (StringUtil.Ay ("sys_connection_properties", tableName) || StringUtil.Ay ("sys_connection_props", tableName))
                                                    {
                                                        table = new ConnectionPropertiesTable();
                                                    }
                                                    else
                                                        if (StringUtil.Ay ("sys_tableTypes", tableName))
                                                        {
                                                            table = new TableTypesTable();
                                                        }
                                                        else
                                                            if (StringUtil.Ay ("sys_sqlinfo", tableName))
                                                            {
                                                                table = new SqlInfoTable();
                                                            }
                                                            else
                                                                if (StringUtil.Ay ("sys_querystats", tableName))
                                                                {
                                                                    table = new QueryStatsTable();
                                                                }
                                                                else
                                                                    if (StringUtil.Ay ("sys_syncstatus", tableName))
                                                                    {
                                                                        table = new SyncStatusTable();
                                                                    }
                                                                    else
                                                                        if (StringUtil.Ay ("sys_identity", tableName))
                                                                        {
                                                                            table = new IdentityTable();
                                                                        }
                                                                        else
                                                                            if (StringUtil.Ay ("sys_options", tableName))
                                                                            {
                                                                                table = new SystemOptionsTable();
                                                                            }
                                                                            else
                                                                                if (StringUtil.Ay ("sys_information", tableName))
                                                                                {
                                                                                    table = new SystemInformationTable();
                                                                                }
                                                                                else
                                                                                    if (StringUtil.Ay ("sys_schema_files", tableName))
                                                                                    {
                                                                                        table = new SchemaFilesTable();
                                                                                    }
                                                                                    else
                                                                                        if (StringUtil.Ay ("sys_connection_hierarchy", tableName))
                                                                                        {
                                                                                            table = new ConnectionHierarchyTable();
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // Any name not matched above ends here with a
                                                                                            // CdcException that names the table.
                                                                                            throw new CdcException ("", ErrorFactory2.x ("The table [{0}] does not exist.", tableName));
                                                                                        }
            // Options must be set before BuildColumns: the column builders read
            // Options.UpperCaseIdentifiers, and ParseColumnDefinitions passes Options to each
            // custom column definition.
            table.SetOptions (options);
            table.BuildColumns ();
            return table;
        }
    }
    /// <summary>
    /// Two flags, both false by default. Each SysTableConnection owns one instance and shares it by
    /// reference with its tables.
    /// </summary>
    internal sealed class ConnectionOptions3 {
        public bool ReportMetadataExceptions = false;
        public bool UpperCaseIdentifiers = false;
    }
    /// <summary>
    /// Base class for the sys_ tables. A subclass's BuildColumns sets FirstColumnIndex, fills
    /// ColumnDefinitions, sizes Columns for both, and writes its fixed columns into the slots below
    /// FirstColumnIndex. It then calls the base BuildColumns, which appends the custom columns and
    /// builds ColumnLookup. GetRows then produces one row per metadata item, in the same column
    /// order.
    /// </summary>
    internal abstract class SysTable
    {
        /// <summary>
        /// Full column list: fixed columns at 0 to FirstColumnIndex-1, custom columns after them.
        /// </summary>
        protected internal IColumnInfo[] Columns;
        /// <summary>
        /// Number of fixed columns, which is also the index of the first custom column.
        /// </summary>
        protected internal int FirstColumnIndex = 0;
        /// <summary>
        /// Custom columns configured through a connection option; the base BuildColumns needs it to
        /// be non-null.
        /// </summary>
        protected internal ColumnDefinition[] ColumnDefinitions;
        /// <summary>
        /// Maps lowercased column names to their index in Columns; each RowSource built in GetRows
        /// receives it.
        /// </summary>
        protected internal ConnectionContext3 ColumnLookup;
        public readonly string TableName;
        /// <summary>
        /// Starts as a private default instance and is replaced through SetOptions with the
        /// connection's shared instance.
        /// </summary>
        protected internal ConnectionOptions3 Options;
        /// <summary>
        /// Builds the result rows for a query. The session must be a SysTableConnection whose
        /// context is a DataConnection, because the implementations cast to both.
        /// </summary>
        public abstract ItemList<IDocumentNode> GetRows (IExecutionSource theSession, ColumnSet theProcedure, ExecutionContext theParams);
        protected internal SysTable (string tableName) {
            this.TableName = tableName;
            this.Options = new ConnectionOptions3();
        }
        /// <summary>
        /// Returns the array itself rather than a copy, so callers share the table's column
        /// objects; it is null until BuildColumns runs.
        /// </summary>
        public virtual IColumnInfo[] GetColumns () {
            IColumnInfo[] columns = this.Columns;
            return columns;
        }
        /// <summary>
        /// Stores the reference it is given, so later changes the connection makes to that object
        /// are seen by this table.
        /// </summary>
        public void SetOptions (ConnectionOptions3 options) {
            this.Options = options;
        }
        /// <summary>
        /// Appends the custom columns after the fixed ones, then indexes all columns. Example:
        /// TablesTable has six fixed columns, so with two custom definitions Columns has length 8
        /// and the custom ones go to ordinals 6 and 7. Columns must already be allocated at that
        /// length, or the write throws IndexOutOfRangeException.
        /// </summary>
        public virtual void BuildColumns () {
            int offset = this.FirstColumnIndex;
            for (int i = 0; i < this.ColumnDefinitions.Length; i++)
            {
                this.Columns[offset + i] = this.ColumnDefinitions[i].CreateColumn (offset + i, this.TableName);
            }
            // Indexing runs only after every slot is filled, because it reads each column's name.
            this.ColumnLookup = this.BuildColumnIndex (this.Columns);
        }
        /// <summary>
        /// Turns the option value into custom column definitions, one per entry, each written as
        /// name=value. Example: in "Owner=ownerField" the first '=' is at index 5, so LikeMatcher.R
        /// gets the range 0 to 5 and LikeMatcher.F gets start 6, and both results are trimmed. A
        /// null entry list gives an empty array, and the table then has only its fixed columns.
        /// </summary>
        protected internal ColumnDefinition[] ParseColumnDefinitions (ConnectionOption theUserConnProps) {
            string[] entries = OperationRegistry.OptionMap.H (theUserConnProps);
            ColumnDefinition[] definitions;
            if (entries == null)
            {
                definitions = new ColumnDefinition[0];
                return definitions;
            }
            definitions = new ColumnDefinition[entries.Length];
            for (int i = 0; i < entries.Length; i++)
            {
                string entry = entries[i];
                int separator = entry.IndexOf ('=');
                // An entry with no '=' aborts the whole parse with a CdcException, so one
                // malformed entry keeps the table from being built.
                if (separator < 0)
                {
                    throw new CdcException ("ParseReference", ErrorFactory2.x ("CustomizedSysTableOrViewColumns value is invalid."));
                }
                string name = LikeMatcher.R (entry, 0, separator).Trim ();
                string value = LikeMatcher.F (entry, separator + 1).Trim ();
                definitions[i] = new ColumnDefinition (name, value);
                // Each definition receives the table's current Options, which is why SetOptions
                // has to come before BuildColumns.
                definitions[i].SetSettings (this.Options);
            }
            return definitions;
        }
        /// <summary>
        /// Writes the custom column values into the slots from FirstColumnIndex up. With a fetched
        /// row, each value is theFetchedRow.Map of the definition's DisplayName; with a null row,
        /// the DisplayName itself is written. Nothing happens when ColumnDefinitions is null.
        /// </summary>
        protected internal void FillRow (JsonArray theRow, IStringMapper theFetchedRow) {
            if (this.ColumnDefinitions != null)
            {
                int offset = this.FirstColumnIndex;
                for (int i = 0; i < this.ColumnDefinitions.Length; i++)
                {
                    ColumnDefinition definition = this.ColumnDefinitions[i];
                    if (theFetchedRow != null)
                    {
                        theRow.F(offset + i, theFetchedRow.Map (definition.DisplayName));
                    }
                    else
                    {
                        theRow.F(offset + i, definition.DisplayName);
                    }
                }
            }
        }
        /// <summary>
        /// Builds a String column that uses size for both length arguments and carries a property
        /// list marking it as a pseudo column. When UpperCaseIdentifiers is set, every identifier,
        /// including the fixed catalog and schema strings, is passed through StringUtil.mY.
        /// </summary>
        protected internal IColumnInfo CreatePseudoColumn (int ordinal, string name, int size) {
            ItemList<string> properties = new ItemList<string> (2);
            properties.Add ("IsPseudoColumn");
            properties.Add ("true");
            if (this.Options.UpperCaseIdentifiers)
            {
                IColumnInfo column = new ColumnDefinition3(ordinal, StringUtil.mY ("EvdeFen"), StringUtil.mY ("AmazonDynamoDB"), StringUtil.mY (this.TableName), StringUtil.mY (this.TableName), StringUtil.mY (name), StringUtil.mY (name), (int) DbType.String, 0, size, size, 0, false, false, false, true, true, false, false, null, null, properties);
                return column;
            }
            else
            {
                IColumnInfo column = new ColumnDefinition3(ordinal, "EvdeFen", "AmazonDynamoDB", this.TableName, this.TableName, name, name, (int) DbType.String, 0, size, size, 0, false, false, false, true, true, false, false, null, null, properties);
                return column;
            }
        }
        /// <summary>
        /// Same as CreatePseudoColumn but without a property list. The subclasses use it for their
        /// text columns: size 255 for names, 512 for descriptions and types.
        /// </summary>
        protected internal IColumnInfo CreateColumn (int ordinal, string name, int size) {
            if (this.Options.UpperCaseIdentifiers)
            {
                IColumnInfo column = new ColumnDefinition3(ordinal, StringUtil.mY ("EvdeFen"), StringUtil.mY ("AmazonDynamoDB"), StringUtil.mY (this.TableName), StringUtil.mY (this.TableName), StringUtil.mY (name), StringUtil.mY (name), (int) DbType.String, 0, size, size, 0, false, false, false, true, true, false, false, null, null, null);
                return column;
            }
            else
            {
                IColumnInfo column = new ColumnDefinition3(ordinal, "EvdeFen", "AmazonDynamoDB", this.TableName, this.TableName, name, name, (int) DbType.String, 0, size, size, 0, false, false, false, true, true, false, false, null, null, null);
                return column;
            }
        }
        /// <summary>
        /// Builds an Int32 column with length 4 and precision 10, applying the same casing rule as
        /// CreateColumn.
        /// </summary>
        protected internal IColumnInfo CreateDateColumn (int ordinal, string name) {
            if (this.Options.UpperCaseIdentifiers)
            {
                IColumnInfo column = new ColumnDefinition3(ordinal, StringUtil.mY ("EvdeFen"), StringUtil.mY ("AmazonDynamoDB"), StringUtil.mY (this.TableName), StringUtil.mY (this.TableName), StringUtil.mY (name), StringUtil.mY (name), (int) DbType.Int32, 0, 4, 10, 0, false, false, false, true, true, false, false, null, null, null);
                return column;
            }
            else
            {
                IColumnInfo column = new ColumnDefinition3(ordinal, "EvdeFen", "AmazonDynamoDB", this.TableName, this.TableName, name, name, (int) DbType.Int32, 0, 4, 10, 0, false, false, false, true, true, false, false, null, null, null);
                return column;
            }
        }
        /// <summary>
        /// Builds an Int16 column with length 2 and precision 5.
        /// </summary>
        protected internal IColumnInfo CreateDecimalColumn (int ordinal, string name) {
            if (this.Options.UpperCaseIdentifiers)
            {
                IColumnInfo column = new ColumnDefinition3(ordinal, StringUtil.mY ("EvdeFen"), StringUtil.mY ("AmazonDynamoDB"), StringUtil.mY (this.TableName), StringUtil.mY (this.TableName), StringUtil.mY (name), StringUtil.mY (name), (int) DbType.Int16, 0, 2, 5, 0, false, false, false, true, true, false, false, null, null, null);
                return column;
            }
            else
            {
                IColumnInfo column = new ColumnDefinition3(ordinal, "EvdeFen", "AmazonDynamoDB", this.TableName, this.TableName, name, name, (int) DbType.Int16, 0, 2, 5, 0, false, false, false, true, true, false, false, null, null, null);
                return column;
            }
        }
        /// <summary>
        /// Builds an Int64 column with length 8 and precision 19.
        /// </summary>
        protected internal IColumnInfo CreateTimeColumn (int ordinal, string name) {
            if (this.Options.UpperCaseIdentifiers)
            {
                IColumnInfo column = new ColumnDefinition3(ordinal, StringUtil.mY ("EvdeFen"), StringUtil.mY ("AmazonDynamoDB"), StringUtil.mY (this.TableName), StringUtil.mY (this.TableName), StringUtil.mY (name), StringUtil.mY (name), (int) DbType.Int64, 0, 8, 19, 0, false, false, false, true, true, false, false, null, null, null);
                return column;
            }
            else
            {
                IColumnInfo column = new ColumnDefinition3(ordinal, "EvdeFen", "AmazonDynamoDB", this.TableName, this.TableName, name, name, (int) DbType.Int64, 0, 8, 19, 0, false, false, false, true, true, false, false, null, null, null);
                return column;
            }
        }
        /// <summary>
        /// A non-pseudo bit column; TablesTable uses it for IsUpdateable, whose rows hold the
        /// strings "true" or "false".
        /// </summary>
        protected internal IColumnInfo CreateBooleanColumn (int ordinal, string name) {
            IColumnInfo column = this.CreateBitColumn (ordinal, name, false);
            return column;
        }
        /// <summary>
        /// Builds a Boolean column with length and precision 1. The IsPseudoColumn/true property
        /// pair is attached only when isPseudo is set; otherwise the property list is null.
        /// </summary>
        protected internal IColumnInfo CreateBitColumn (int ordinal, string name, bool isPseudo) {
            ItemList<string> properties = null;
            if (isPseudo)
            {
                properties = new ItemList<string> ();
                properties.Add ("IsPseudoColumn");
                properties.Add ("true");
            }
            if (this.Options.UpperCaseIdentifiers)
            {
                IColumnInfo column = new ColumnDefinition3(ordinal, StringUtil.mY ("EvdeFen"), StringUtil.mY ("AmazonDynamoDB"), StringUtil.mY (this.TableName), StringUtil.mY (this.TableName), StringUtil.mY (name), StringUtil.mY (name), (int) DbType.Boolean, 0, 1, 1, 0, false, false, false, true, true, false, false, null, null, properties);
                return column;
            }
            else
            {
                IColumnInfo column = new ColumnDefinition3(ordinal, "EvdeFen", "AmazonDynamoDB", this.TableName, this.TableName, name, name, (int) DbType.Boolean, 0, 1, 1, 0, false, false, false, true, true, false, false, null, null, properties);
                return column;
            }
        }
        /// <summary>
        /// Builds a DateTime column with length 8, precision 0 and scale 7.
        /// </summary>
        protected internal IColumnInfo CreateFloatColumn (int ordinal, string name) {
            if (this.Options.UpperCaseIdentifiers)
            {
                IColumnInfo column = new ColumnDefinition3(ordinal, StringUtil.mY ("EvdeFen"), StringUtil.mY ("AmazonDynamoDB"), StringUtil.mY (this.TableName), StringUtil.mY (this.TableName), StringUtil.mY (name), StringUtil.mY (name), (int) DbType.DateTime, 0, 8, 0, 7, false, false, false, true, true, false, false, null, null, null);
                return column;
            }
            else
            {
                IColumnInfo column = new ColumnDefinition3(ordinal, "EvdeFen", "AmazonDynamoDB", this.TableName, this.TableName, name, name, (int) DbType.DateTime, 0, 8, 0, 7, false, false, false, true, true, false, false, null, null, null);
                return column;
            }
        }
        /// <summary>
        /// Maps each column's mf() name, lowercased with ToLower under the current culture, to its
        /// array position; every slot must be non-null.
        /// </summary>
        protected internal ConnectionContext3 BuildColumnIndex (IColumnInfo[] theColumns) {
            ConnectionContext3 lookup = new ConnectionContext3 ();
            for (int i = 0; i < theColumns.Length; i++)
            {
                lookup.R (theColumns[i].mf ().ToLower (), i);
            }
            return lookup;
        }
        /// <summary>
        /// Looks up a filter value for theProp with LIKE escaping enabled. A value that is found is
        /// passed with LikeEscapeChars and a backslash to StringUtil.TS, and the result goes to
        /// StringUtil.MF together with builder. Catalog takes builder's text only when MF returns
        /// false; otherwise it stays null. When no value is found, Catalog falls back to an
        /// unescaped lookup of the same property.
        /// </summary>
        protected internal SysTable.NameParts ResolveName (ColumnSet theProcedure, string theProp, ExecutionContext theParams) {
            SysTable.NameParts parts = new SysTable.NameParts ();
            parts.Name = this.FindMatchingName (theProcedure, theProp, theParams, true);
            SqlBuilder builder = new SqlBuilder ();
            if (parts.Name == null)
            {
                parts.Catalog = this.ResolveNameOnly (theProcedure, theProp, theParams);
            }
            else
            {
                if (!StringUtil.MF(StringUtil.TS(parts.Name, LikeEscapeChars, '\\'), builder))
                {
                    parts.Catalog = builder.ToString ();
                }
            }
            return parts;
        }
        /// <summary>
        /// Unescaped lookup that the tables here use for their catalog, schema, name and type
        /// filters; it returns null when the query has no condition on the property.
        /// </summary>
        protected internal string ResolveNameOnly (ColumnSet theProcedure, string theProp, ExecutionContext theParams) {
            string value = this.FindMatchingName (theProcedure, theProp, theParams, false);
            return value;
        }
        /// <summary>
        /// Scans the statement's fJ().fr() expressions for one whose n() or e() matches theProp by
        /// LikeMatcher.M. On a match, e() is looked up first and n() second. Example: with e()
        /// "CatalogName" and n() "cat", a condition on CatalogName is used, and cat is tried only
        /// if that gives null. With no match, both names stay theProp.
        /// </summary>
        protected internal string FindMatchingName (ColumnSet theProcedure, string theProp, ExecutionContext theParams, bool theEscapeLike) {
            string name = theProp;
            string alias = name;
            IExpressionEnumerator<Expression> enumerator = theProcedure.fJ ().fr ();
            while (enumerator.MoveNext ())
            {
                Expression expression = enumerator.get_Current ();
                if (LikeMatcher.M (theProp, expression.n ()) || LikeMatcher.M (theProp, expression.e ()))
                {
                    name = expression.e ();
                    alias = expression.n ();
                    break;
                }
            }
            string first = this.ResolveValue (theProcedure, name, theParams, theEscapeLike);
            if (first != null || LikeMatcher.M (name, alias))
            {
                return first;
            }
            string second = this.ResolveValue (theProcedure, alias, theParams, theEscapeLike);
            return second;
        }
        /// <summary>
        /// Collects every value given for theProp in the statement's fw() conditions, one array
        /// entry per matching expression, so a filter such as TableType can carry several values.
        /// Returns null rather than an empty array when there is none.
        /// </summary>
        protected internal string[] GetParameterValues (ColumnSet theProcedure, string theProp, ExecutionContext theParams) {
            Expr[] expressions = DbUtilities.FindChildrenOfType (theProcedure.fw (), theProp);
            if (expressions == null || expressions.Length == 0)
            {
                return null;
            }
            string[] values = new string[expressions.Length];
            for (int i = 0; i < expressions.Length; i++)
            {
                // A parameter reference is resolved by name from theParams, and a missing
                // parameter raises a 400 error; a literal is converted with Q(null), and a
                // Null-kind literal becomes a null entry.
                if (SqlParser.U (expressions[i]))
                {
                    IParameterItem parameter = DbUtilities.FindParameterByName (theParams, ((BoolConstant) expressions[i]).S ());
                    if (parameter == null)
                    {
                        throw ErrorFactory.CreateExceptionWithDetail (400, ErrorFactory2.x ("Parameter {0} was not found in the parameter collection.", ((BoolConstant) expressions[i]).S ()));
                    }
                    values[i] = parameter.O ();
                }
                else
                {
                    MarkerStyle value = expressions[i].fr ();
                    if (value.U () == DataKind.Null)
                    {
                        values[i] = null;
                    }
                    else
                    {
                        values[i] = value.Q (null);
                    }
                }
            }
            return values;
        }
        /// <summary>
        /// Decides whether a metadata failure is rethrown: returns true for mmu exceptions and when
        /// the connection's ReportMetadataExceptions option is true. Otherwise the exception is
        /// logged and false is returned, so the caller keeps its null result and returns no rows.
        /// </summary>
        protected internal bool HandleException (IExecutionSource theSession, System.Exception e) {
            if (e is mmu)
            {
                return true;
            }
            // The option is read here from the connection itself, not from this table's Options.
            DataConnection connection = (DataConnection) ((SysTableConnection) theSession).GetContext ();
            if (connection.GetBoolOption ("ReportMetadataExceptions", false))
            {
                return true;
            }
            connection.WriteLog (ExceptionFormatter.k (e), 1, "SQL ", "Transc");
            return false;
        }
        /// <summary>
        /// Maps a DbType value to an integer type code. Example: String gives 12, Int64 gives -5
        /// and DateTime gives 93; Object and any type not listed also give 12.
        /// </summary>
        protected internal int ToJdbcType (int dbType) {
            int v = dbType;
            if (v == (int) DbType.String)
            {
                return 12;
            }
            else if (v == (int) DbType.Boolean)
            {
                return -7;
            }
            else if (v == (int) DbType.Byte)
            {
                return -6;
            }
            else if (v == (int) DbType.Int16)
            {
                return 5;
            }
            else if (v == (int) DbType.Int32)
            {
                return 4;
            }
            else if (v == (int) DbType.Int64)
            {
                return -5;
            }
            else if (v == (int) DbType.Single)
            {
                return 7;
            }
            else if (v == (int) DbType.Double)
            {
                return 8;
            }
            else if (v == (int) DbType.VarNumeric)
            {
                return 2;
            }
            else if (v == (int) DbType.Decimal)
            {
                return 3;
            }
            else if (v == (int) DbType.Binary)
            {
                return -3;
            }
            else if (v == (int) DbType.Time)
            {
                return 92;
            }
            else if (v == (int) DbType.Date)
            {
                return 91;
            }
            else if (v == (int) DbType.DateTime)
            {
                return 93;
            }
            else if (v == (int) DbType.Guid)
            {
                return -11;
            }
            else if (v == (int) DbType.Object)
            {
                return 12;
            }
            else
            {
                return 12;
            }
        }
        /// <summary>
        /// The six characters ResolveName hands to StringUtil.TS together with a backslash.
        /// </summary>
        private static char[] LikeEscapeChars = new char[6] { '%', '_', '^', '[', ']', '\\'};
        /// <summary>
        /// Finds the first condition on theProp in fw(), honouring theEscapeLike, and returns its
        /// value: a bound parameter's O() string, a literal's Q(null) text, or null when there is
        /// no condition or the literal is Null. A parameter named in the query but absent from
        /// theParams raises a 400 error.
        /// </summary>
        private string ResolveValue (ColumnSet theProcedure, string theProp, ExecutionContext theParams, bool theEscapeLike) {
            Expr expression = DbUtilities.FindFirstMatch (theProcedure.fw (), theProp, theEscapeLike);
            if (expression == null)
            {
                return null;
            }
            if (SqlParser.U (expression))
            {
                IParameterItem parameter = DbUtilities.FindParameterByName (theParams, ((BoolConstant) expression).S ());
                if (parameter == null)
                {
                    throw ErrorFactory.CreateExceptionWithDetail (400, ErrorFactory2.x ("Parameter {0} was not found in the parameter collection.", ((BoolConstant) expression).S ()));
                }
                return parameter.O ();
            }
            else
            {
                MarkerStyle value = expression.fr ();
                if (value.U () == DataKind.Null)
                {
                    return null;
                }
                string text = value.Q (null);
                return text;
            }
        }
        /// <summary>
        /// Result of ResolveName: Name is the matched value, and Catalog is its processed form or
        /// the unescaped fallback.
        /// </summary>
        internal sealed class NameParts  {
            public string Name;
            public string Catalog;
        }
    }
    /// <summary>
    /// sys_catalogs: one fixed CatalogName column plus custom columns from SysCatalogsColumns.
    /// Every catalog the connection reports becomes a row; no filter is taken from the query.
    /// </summary>
    internal sealed class CatalogsTable: SysTable {
        public CatalogsTable () : base ("sys_catalogs") {
        }
        
        public override void BuildColumns () {
            // One fixed column, so the custom columns start at ordinal 1.
            this.FirstColumnIndex = 1;
            this.ColumnDefinitions = this.ParseColumnDefinitions (ConnectionOption.SysCatalogsColumns);
            this.Columns = new IColumnInfo[this.FirstColumnIndex + this.ColumnDefinitions.Length];
            this.Columns[CatalogsTable.CatalogNameOrdinal] = this.CreateColumn (CatalogsTable.CatalogNameOrdinal, "CatalogName", 255);
            base.BuildColumns ();
        }
        
        public override ItemList<IDocumentNode> GetRows (IExecutionSource theSession, ColumnSet proc, ExecutionContext theParams) {
            DataTypeEntry[] catalogs = null;
            try
            {
                // Fetched inside the try block: if HandleException swallows a failure, catalogs
                // stays null and an empty list is returned.
                catalogs = ((DataConnection) ((SysTableConnection) theSession).GetContext ()).GetCatalogs ();
            }
            catch (System.Exception e)
            {
                if (this.HandleException (theSession, e))
                {
                    throw;
                }
            }
            ItemList<IDocumentNode> rows = new ItemList<IDocumentNode> ();
            if (catalogs != null)
            {
                for (int i = 0; i < catalogs.Length; i++)
                {
                    DataTypeEntry catalog = catalogs[i];
                    JsonArray row = new JsonArray (this.Columns.Length);
                    // The row is sized for every column before any value is written; FillRow fills
                    // the custom slots afterwards.
                    row.C (this.Columns.Length);
                    row.F(CatalogsTable.CatalogNameOrdinal, catalog.F ());
                    // The catalog entry itself serves as the fetched row, so the custom columns
                    // map its values by display name.
                    this.FillRow (row, catalog);
                    // Every row is wrapped the same way, with an empty name and the shared
                    // ColumnLookup, so values are found by lowercased column name.
                    IDocumentNode node = new RowWrapper(new RowPayload ("", new RowSource(false, this.ColumnLookup, row, null)), true);
                    rows.Add (node);
                }
            }
            return rows;
        }
        public static readonly int CatalogNameOrdinal = 0;
    }
    /// <summary>
    /// sys_schemas: fixed CatalogName and SchemaName columns and no custom columns; the rows can be
    /// limited to one catalog taken from the query.
    /// </summary>
    internal sealed class SchemasTable: SysTable {
        public SchemasTable () : base ("sys_schemas") {
        }
        
        public override void BuildColumns () {
            base.FirstColumnIndex = 2;
            // An empty definitions array keeps the custom-column loops in BuildColumns and FillRow
            // at zero passes.
            this.ColumnDefinitions = new ColumnDefinition[0];
            this.Columns = new IColumnInfo[base.FirstColumnIndex + this.ColumnDefinitions.Length];
            this.Columns[SchemasTable.CatalogColumnOrdinal] = this.CreateColumn (SchemasTable.CatalogColumnOrdinal, "CatalogName", 255);
            this.Columns[SchemasTable.SchemaColumnOrdinal] = this.CreateColumn (SchemasTable.SchemaColumnOrdinal, "SchemaName", 255);
            base.BuildColumns ();
        }
        
        public override ItemList<IDocumentNode> GetRows (IExecutionSource theSession, ColumnSet proc, ExecutionContext theParams) {
            IIndexInfo[] schemas = null;
            try
            {
                // The catalog filter is resolved inside the try block, so a missing bound
                // parameter also goes through HandleException; when it is logged and swallowed,
                // the result is empty.
                string catalog = this.ResolveNameOnly (proc, "CatalogName", theParams);
                schemas = ((DataConnection) ((SysTableConnection) theSession).GetContext ()).GetSchemas (catalog);
            }
            catch (System.Exception e)
            {
                if (this.HandleException (theSession, e))
                {
                    throw;
                }
            }
            ItemList<IDocumentNode> rows = new ItemList<IDocumentNode> ();
            if (schemas != null)
            {
                for (int i = 0; i < schemas.Length; i++)
                {
                    IIndexInfo schema = schemas[i];
                    JsonArray row = new JsonArray (this.Columns.Length);
                    row.C (this.Columns.Length);
                    row.F(SchemasTable.CatalogColumnOrdinal, schema.R ());
                    row.F(SchemasTable.SchemaColumnOrdinal, schema.p ());
                    this.FillRow (row, schema);
                    IDocumentNode node = new RowWrapper(new RowPayload ("", new RowSource(false, this.ColumnLookup, row, null)), true);
                    rows.Add (node);
                }
            }
            return rows;
        }
        public static readonly int CatalogColumnOrdinal = 0;
        public static readonly int SchemaColumnOrdinal = 1;
    }
    /// <summary>
    /// sys_tables: six fixed columns plus custom columns from SysTablesColumns. The rows come from
    /// one connection call filtered by catalog, schema, table name and any number of table types.
    /// </summary>
    internal sealed class TablesTable: SysTable {
        public TablesTable () : base ("sys_tables") {
        }
        
        /// <summary>
        /// Six fixed columns: five text columns of length 255 or 512 and the IsUpdateable bit
        /// column.
        /// </summary>
        public override void BuildColumns () {
            this.FirstColumnIndex = 6;
            this.ColumnDefinitions = this.ParseColumnDefinitions (ConnectionOption.SysTablesColumns);
            this.Columns = new IColumnInfo[this.FirstColumnIndex + this.ColumnDefinitions.Length];
            this.Columns[TablesTable.CatalogColumnOrdinal] = this.CreateColumn (TablesTable.CatalogColumnOrdinal, "CatalogName", 255);
            this.Columns[TablesTable.SchemaColumnOrdinal] = this.CreateColumn (TablesTable.SchemaColumnOrdinal, "SchemaName", 255);
            this.Columns[TablesTable.TableNameOrdinal] = this.CreateColumn (TablesTable.TableNameOrdinal, "TableName", 512);
            this.Columns[TablesTable.TableTypeOrdinal] = this.CreateColumn (TablesTable.TableTypeOrdinal, "TableType", 512);
            this.Columns[TablesTable.DescriptionOrdinal] = this.CreateColumn (TablesTable.DescriptionOrdinal, "Description", 512);
            this.Columns[TablesTable.IsUpdateableOrdinal] = this.CreateBooleanColumn (TablesTable.IsUpdateableOrdinal, "IsUpdateable");
            base.BuildColumns ();
        }
        
        public override ItemList<IDocumentNode> GetRows (IExecutionSource theSession, ColumnSet proc, ExecutionContext theParams) {
            DataConnection connection = (DataConnection) ((SysTableConnection) theSession).GetContext ();
            // These filter lookups run outside the try block, so a missing bound parameter raises
            // its 400 error directly instead of passing through HandleException.
            string catalog = this.ResolveNameOnly (proc, "CatalogName", theParams);
            string schema = this.ResolveNameOnly (proc, "SchemaName", theParams);
            string tableName = this.ResolveNameOnly (proc, "TableName", theParams);
            // TableType may appear in several conditions, so all its values are gathered; the
            // array is null when the query names no TableType.
            string[] tableTypes = this.GetParameterValues (proc, "TableType", theParams);
            MetadataRequest request = new MetadataRequest ();
            // CacheMetadata is read from the connection and IncludeTableDescriptions from
            // OperationRegistry.OptionMap, both defaulting to true; the other request flags are
            // fixed.
            request.V = connection.GetOptionBool (ConnectionOption.CacheMetadata, true);
            request.A = false;
            request.j = true;
            request.r = true;
            request.W = OperationRegistry.OptionMap.I (ConnectionOption.IncludeTableDescriptions, true);
            ITableEntry[] tables = null;
            try
            {
                tables = connection.V (catalog, schema, tableName, tableTypes, request);
            }
            catch (System.Exception e)
            {
                if (this.HandleException (theSession, e))
                {
                    throw;
                }
            }
            // A null result, whether from the connection or from a swallowed exception, gives an
            // empty row list.
            if (tables == null)
            {
                return new ItemList<IDocumentNode> ();
            }
            ItemList<IDocumentNode> rows = new ItemList<IDocumentNode> ();
            for (int i = 0; i < tables.Length; i++)
            {
                ITableEntry table = tables[i];
                JsonArray row = new JsonArray (this.Columns.Length);
                row.C (this.Columns.Length);
                row.F(TablesTable.CatalogColumnOrdinal, table.M ());
                row.F(TablesTable.SchemaColumnOrdinal, table.V ());
                row.F(TablesTable.TableNameOrdinal, table.W ());
                row.F(TablesTable.TableTypeOrdinal, table.B ());
                row.F(TablesTable.DescriptionOrdinal, table.S ());
                // IsUpdateable is worked out per row from the table type and the row's own
                // property.
                row.F(TablesTable.IsUpdateableOrdinal, GetIsUpdateable (table, table.B ()));
                this.FillRow (row, table);
                IDocumentNode node = new RowWrapper(new RowPayload ("", new RowSource(false, this.ColumnLookup, row, null)), true);
                rows.Add (node);
            }
            return rows;
        }
        
        /// <summary>
        /// Returns "true" or "false" as text. The default is false when the type is VIEW by
        /// StringUtil.Ay and true otherwise, and StringUtil.Ax is given that default along with the
        /// row's IsUpdateable property. Example: a VIEW row starts from false and a TABLE row from
        /// true before the property is considered.
        /// </summary>
        static string GetIsUpdateable (ITableEntry theRow, string theType) {
            // An empty type is replaced by the row's own B() value.
            if (StringUtil.wF(theType))
            {
                theType = theRow.B ();
            }
            bool updateableByDefault;
            if (StringUtil.Ay ("VIEW", theType))
            {
                updateableByDefault = false;
            }
            else
            {
                updateableByDefault = true;
            }
            string enabled = (StringUtil.Ax (theRow.cD ("IsUpdateable"), updateableByDefault)) ? "true" : "false";
            return enabled;
        }
        /// <summary>
        /// Fixed ordinals 0 to 5 must stay below FirstColumnIndex (6) so that custom columns never
        /// overwrite them.
        /// </summary>
        public static readonly int CatalogColumnOrdinal = 0;
        public static readonly int SchemaColumnOrdinal = 1;
        public static readonly int TableNameOrdinal = 2;
        public static readonly int TableTypeOrdinal = 3;
        public static readonly int DescriptionOrdinal = 4;
        public static readonly int IsUpdateableOrdinal = 5;
    }
    /// <summary>
    /// sys_procedures: five fixed columns plus custom columns from SysProceduresColumns. Catalog,
    /// schema and name filters go to the connection; the ProcedureType filter is applied here, row
    /// by row.
    /// </summary>
    internal sealed class ProceduresTable: SysTable {
        public ProceduresTable () : base ("sys_procedures") {
        }
        
        /// <summary>
        /// Five text columns: names use length 255, description and type use 512.
        /// </summary>
        public override void BuildColumns () {
            this.FirstColumnIndex = 5;
            this.ColumnDefinitions = this.ParseColumnDefinitions (ConnectionOption.SysProceduresColumns);
            this.Columns = new IColumnInfo[this.FirstColumnIndex + this.ColumnDefinitions.Length];
            this.Columns[ProceduresTable.CatalogColumnOrdinal] = this.CreateColumn (ProceduresTable.CatalogColumnOrdinal, "CatalogName", 255);
            this.Columns[ProceduresTable.SchemaColumnOrdinal] = this.CreateColumn (ProceduresTable.SchemaColumnOrdinal, "SchemaName", 255);
            this.Columns[ProceduresTable.ProcedureNameOrdinal] = this.CreateColumn (ProceduresTable.ProcedureNameOrdinal, "ProcedureName", 255);
            this.Columns[ProceduresTable.DescriptionOrdinal] = this.CreateColumn (ProceduresTable.DescriptionOrdinal, "Description", 512);
            this.Columns[ProceduresTable.ProcedureTypeOrdinal] = this.CreateColumn (ProceduresTable.ProcedureTypeOrdinal, "ProcedureType", 512);
            base.BuildColumns ();
        }
        
        public override ItemList<IDocumentNode> GetRows (IExecutionSource theSession, ColumnSet proc, ExecutionContext theParams) {
            DataConnection connection = (DataConnection) ((SysTableConnection) theSession).GetContext ();
            // All four filter lookups happen before the try block, so parameter errors are not
            // routed through HandleException.
            string catalog = this.ResolveNameOnly (proc, "CatalogName", theParams);
            string schema = this.ResolveNameOnly (proc, "SchemaName", theParams);
            string procedureName = this.ResolveNameOnly (proc, "ProcedureName", theParams);
            string procedureType = this.ResolveNameOnly (proc, "ProcedureType", theParams);
            // CacheMetadata is read from the connection and IncludeProcedureDescriptions from
            // OperationRegistry.OptionMap, both defaulting to true; X and A are fixed.
            msA request = new msA ();
            request.d = connection.GetOptionBool (ConnectionOption.CacheMetadata, true);
            request.X = false;
            request.A = true;
            request.p = OperationRegistry.OptionMap.I (ConnectionOption.IncludeProcedureDescriptions, true);
            IProcedureInfo[] procedures = null;
            try
            {
                procedures = connection.H (catalog, schema, procedureName, request);
            }
            catch (System.Exception e)
            {
                if (this.HandleException (theSession, e))
                {
                    throw;
                }
            }
            // A null result, from the connection or from a swallowed exception, gives an empty row
            // list.
            if (procedures == null)
            {
                return new ItemList<IDocumentNode> ();
            }
            ItemList<IDocumentNode> rows = new ItemList<IDocumentNode> ();
            for (int i = 0; i < procedures.Length; i++)
            {
                IProcedureInfo procedure = procedures[i];
                JsonArray row = new JsonArray (this.Columns.Length);
                row.C (this.Columns.Length);
                // Procedures whose j() type does not match the requested ProcedureType by
                // StringUtil.Ay are skipped; with no ProcedureType condition, every procedure is
                // kept.
                if (procedureType != null && !StringUtil.Ay (procedureType, procedure.j ()))
                {
                    continue;
                }
                row.F(ProceduresTable.CatalogColumnOrdinal, procedure.Q ());
                row.F(ProceduresTable.SchemaColumnOrdinal, procedure.A ());
                row.F(ProceduresTable.ProcedureNameOrdinal, procedure.e ());
                row.F(ProceduresTable.DescriptionOrdinal, procedure.B ());
                row.F(ProceduresTable.ProcedureTypeOrdinal, procedure.j ());
                // The procedure entry serves as the fetched row for the custom columns.
                this.FillRow (row, procedure);
                IDocumentNode node = new RowWrapper(new RowPayload ("", new RowSource(false, this.ColumnLookup, row, null)), true);
                rows.Add (node);
            }
            return rows;
        }
        /// <summary>
        /// Ordinals 0 to 4 fill the five fixed slots; custom columns start at 5.
        /// </summary>
        public static readonly int CatalogColumnOrdinal = 0;
        public static readonly int SchemaColumnOrdinal = 1;
        public static readonly int ProcedureNameOrdinal = 2;
        public static readonly int DescriptionOrdinal = 3;
        public static readonly int ProcedureTypeOrdinal = 4;
    }
    
}
