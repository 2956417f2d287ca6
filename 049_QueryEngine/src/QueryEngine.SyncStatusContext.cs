/*
 * Keeps a sync status record per query in a status table. Create picks which provider holds the
 * table and works out the source and destination keys. Load reads matching rows into memory for
 * Advance and the getters to walk, and Upsert writes one row, updating it when its key is found
 * and inserting it otherwise. Each Load and Upsert opens a provider through OpenConnection, checks
 * the table with EnsureStatusTable (only Upsert creates it), and hands the provider back to
 * CloseConnection, all under one lock shared by every instance. Row keys come either from items
 * carried by the command or from hashes of the rendered command and connection settings, and
 * keyColumn decides which column is matched.
 */
using System;
namespace QueryEngine
{
    internal sealed class SyncStatusContext
    {
        /// <summary>
        /// When set, this is the connection's own provider: OpenConnection reuses it and
        /// CloseConnection leaves it open. When null, a separate provider is built from
        /// providerName and connectionString on every open.
        /// </summary>
        private BaseProvider sharedProvider = default;

        private string providerName = default;

        private string connectionString = default;

        private DataConnection connection = default;

        private string sourceKey = default;

        private string destinationKey = default;

        /// <summary>
        /// Name of the status table, built in Create from the connection's catalog and schema.
        /// </summary>
        private QueryField statusTable = default;

        /// <summary>
        /// Static, so Load and Upsert are serialized across every instance, not only within one.
        /// </summary>
        private static object SyncLock = new object();

        private TypedList<SyncStatusContext.SyncStatusRow> rows = default;

        /// <summary>
        /// Index of the current row for the getters. -1 means before the first row, so the first
        /// successful Advance moves it to 0.
        /// </summary>
        private int position = default;

        /// <summary>
        /// Cached columns of the status table. While this is null or empty, EnsureStatusTable
        /// queries the table again on each call.
        /// </summary>
        private ColumnCollection2 statusColumns = null;

        /// <summary>
        /// Column that rows are matched on. Create always overwrites this initial value with
        /// options.fkt.
        /// </summary>
        private string keyColumn = "_id";

        private SyncStatusContext()
        {
            this.position = -1;
        }

        public static SyncStatusContext Create(DataConnection connection, ConnectionOptions options)
        {
            // The constructor is private and sets position to -1, so contexts are built only
            // through Create.
            SyncStatusContext context = new SyncStatusContext();
            context.connection = connection;
            ConnectionOptions2 provider = connection.He(false);
            // Three cases pick the status store. When the yv checks on both options.T and
            // options.g hold, the connection's own provider is shared if CanWriteStatusTable
            // allows it. Otherwise a fixed provider name is used with a file-based connection
            // string from BuildDefaultConnectionString.
            if (StringUtil.yv(options.T) && StringUtil.yv(options.g))
            {
                if (QueryEngine.SyncStatusContext.CanWriteStatusTable(provider))
                {
                    context.sharedProvider = provider;
                }
                else
                {
                    context.providerName = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
                    context.connectionString = QueryEngine.SyncStatusContext.BuildDefaultConnectionString(connection);
                }
            }
            else
            {
                // When options.T passes the Qn check against options.u, and options.g against
                // options.r, the provider's Enabled option decides. Enabled means a separate
                // provider built from options.T and options.g; disabled means the connection's own
                // provider is shared.
                if (StringUtil.Qn(options.T, options.u) && StringUtil.Qn(options.g, options.r))
                {
                    if (provider.rF().Enabled)
                    {
                        context.providerName = options.T;
                        context.connectionString = options.g;
                    }
                    else
                    {
                        context.sharedProvider = provider;
                    }
                }
                else
                {
                    // In the remaining case each setting falls back on its own: options.u stands
                    // in for options.T, and options.r for options.g, when the yv check holds for
                    // them.
                    if (StringUtil.yv(options.T))
                    {
                        context.providerName = options.u;
                    }
                    else
                    {
                        context.providerName = options.T;
                    }

                    if (StringUtil.yv(options.g))
                    {
                        context.connectionString = options.r;
                    }
                    else
                    {
                        context.connectionString = options.g;
                    }
                }
            }

            {
                string catalog = connection.Dl();
                string schema = connection.Da();
                context.sourceKey = QueryEngine.SyncStatusContext.BuildSettingsKey(connection);
                // destinationKey stays null when there is no provider, and also when
                // ComputeSettingsHash finds no alias names.
                if (provider != null)
                {
                    context.destinationKey = QueryEngine.SyncStatusContext.ComputeSettingsHash((IConnectionSettings)connection);
                }

                context.statusTable = new QueryField(catalog, schema, "EVDEFEN_SYNC_STATUS");
            }
            context.keyColumn = options.fkt;
            return context;
        }

        public void Load(SqlCommand command)
        {
            // The row list and position are reset first, so a load that finds no table, or fails
            // before reading, shows no rows from an earlier call.
            this.rows = new TypedList<SyncStatusContext.SyncStatusRow>();
            this.position = -1;
            DbConnection2 reader = null;
            lock (QueryEngine.SyncStatusContext.SyncLock)
            {
                BaseProvider provider = null;
                try
                {
                    provider = this.OpenConnection();
                    // Load never creates the table. When it is missing the method returns with an
                    // empty list, and the finally block still closes the provider.
                    if (!this.EnsureStatusTable(provider, false))
                    {
                        return;
                    }

                    string key = null;
                    string replicateId = null;
                    // With a command, rows are looked up by one key: the command hash when
                    // keyColumn passes the Qn check against "ReplicateId", otherwise the resolved
                    // key. Without a command, all rows for this context's source and destination
                    // keys are read.
                    if (command != null)
                    {
                        replicateId = QueryEngine.SyncStatusContext.ComputeCommandHash(command);
                        key = QueryEngine.SyncStatusContext.ResolveKey(command, replicateId, this.sourceKey, this.destinationKey);
                        if (StringUtil.Qn(this.keyColumn, "ReplicateId"))
                        {
                            reader = this.QueryById(provider, replicateId);
                        }
                        else
                        {
                            reader = this.QueryById(provider, key);
                        }
                    }
                    else
                    {
                        reader = this.QueryBySourceAndDestination(provider, this.sourceKey, this.destinationKey);
                    }

                    // Columns are found by name. Any column the table lacks gets -1 and is skipped
                    // for every row, leaving that field at its default.
                    ColumnCollection2 columns = new ColumnCollection2(reader.GetColumns());
                    int replicateIdIndex = columns.IndexOfColumn("ReplicateId", null);
                    int sourceIndex = columns.IndexOfColumn("Source", null);
                    int destinationIndex = columns.IndexOfColumn("Destination", null);
                    int queryIndex = columns.IndexOfColumn("Query", null);
                    int lastModTimeIndex = columns.IndexOfColumn("LastModTime", null);
                    int lastRunTimeIndex = columns.IndexOfColumn("LastRunTime", null);
                    int infoIndex = columns.IndexOfColumn("Info", null);
                    int statusIndex = columns.IndexOfColumn("Status", null);
                    int affectedRowsIndex = columns.IndexOfColumn("AffectedRows", null);
                    int otherIndex = columns.IndexOfColumn("Other", null);
                    while (reader.MoveNext())

                            {
                                SyncStatusContext.SyncStatusRow row = new SyncStatusContext.SyncStatusRow();
                                if (lastModTimeIndex > -1)
                                {
                                    // Dates and the row count are cast only when the value is
                                    // non-null. String columns are cast straight, so a null value
                                    // stays null.
                                    object value = reader.GetScaledValue(lastModTimeIndex, 6);
                                    if (value != null)
                                    {
                                        row.LastModTime = (DateTimeValue)value;
                                    }
                                }

                                if (lastRunTimeIndex > -1)
                                {
                                    object value = reader.GetScaledValue(lastRunTimeIndex, 6);
                                    if (value != null)
                                    {
                                        row.LastRunTime = (DateTimeValue)value;
                                    }
                                }

                                if (affectedRowsIndex > -1)
                                {
                                    object value = reader.GetScaledValue(affectedRowsIndex, 11);
                                    if (value != null)
                                    {
                                        row.AffectedRows = (int)value;
                                    }
                                }

                                if (infoIndex > -1)
                                {
                                    row.Info = (string)reader.GetScaledValue(infoIndex, 16);
                                }

                                if (statusIndex > -1)
                                {
                                    row.Status = (string)reader.GetScaledValue(statusIndex, 16);
                                }

                                if (replicateIdIndex > -1)
                                {
                                    row.ReplicateId = (string)reader.GetScaledValue(replicateIdIndex, 16);
                                }

                                if (queryIndex > -1)
                                {
                                    row.Query = (string)reader.GetScaledValue(queryIndex, 16);
                                }

                                if (sourceIndex > -1)
                                {
                                    row.Source = (string)reader.GetScaledValue(sourceIndex, 16);
                                }

                                if (destinationIndex > -1)
                                {
                                    row.Destination = (string)reader.GetScaledValue(destinationIndex, 16);
                                }

                                if (otherIndex > -1)
                                {
                                    row.Other = (string)reader.GetScaledValue(otherIndex, 16);
                                }

                                this.rows.Add(row);
                            }
                }
                catch (System.Exception ex)
                {
                    // Any failure while opening, reading or converting is logged through HQ() and
                    // swallowed, so the caller keeps whatever rows were added before the error.
                    // Upsert, by contrast, rethrows.
                    if (this.connection != null && this.connection.HQ() != null)
                    {
                        this.connection.HQ().LogListDetail(2, "[" + this.connection.t() + "|Q-Id]\t[{2}|{3}]", " Loading Sync status DataContext for '{0}' query has failed. Error:{1}", new string[]
                        {
                        QueryEngine.SyncStatusContext.RenderCommand(command),
                        StringUtil.vb(ex),
                        "SQL ",
                        "Transc"
                        }, "SQL ", "Transc");
                    }
                }
                finally
                {
                    // The reader is disposed before the provider is closed, and a failure while
                    // disposing is ignored so CloseConnection still runs.
                    if (reader != null)
                    {
                        try
                        {
                            reader.Dispose();
                        }
                        catch (System.Exception)
                        {
                        }
                    }

                    this.CloseConnection(provider);
                }
            }
        }

        public bool Advance()
        {
            // Returns false until Load has run, then moves forward one row per call. With two rows
            // loaded, successive calls return true, true, then false, and position stays at 1.
            if (this.rows == null)
            {
                return false;
            }
            else if (this.position + 1 < this.rows.CountItems())
            {
                this.position++;
                return true;
            }
            else
            {
                return false;
            }
        }

        public DateTimeValue GetLastModTime()
        {
            // The getters read the row at position, so they have a row to read only after Advance
            // has returned true.
            return this.rows.GetAt(this.position).LastModTime;
        }

        public DateTimeValue GetLastRunTime()
        {
            return this.rows.GetAt(this.position).LastRunTime;
        }

        public string GetStatus()
        {
            return this.rows.GetAt(this.position).Status;
        }

        public string GetInfo()
        {
            return this.rows.GetAt(this.position).Info;
        }

        public int GetAffectedRows()
        {
            return this.rows.GetAt(this.position).AffectedRows;
        }

        public string GetQuery()
        {
            return this.rows.GetAt(this.position).Query;
        }

        public string GetOther()
        {
            return this.rows.GetAt(this.position).Source;
        }

        public string GetDestinationName()
        {
            return this.rows.GetAt(this.position).Destination;
        }

        public string GetReplicateId()
        {
            return this.rows.GetAt(this.position).Other;
        }

        public string GetSourceId()
        {
            return this.rows.GetAt(this.position).ReplicateId;
        }

        public void Upsert(SqlCommand command, DateTimeValue lastModTime, DateTimeValue lastRunTime, string status, string info, int affectedRows, string other)
        {
            // Same static lock as Load, so a write never overlaps a read or another write made
            // through this class.
            lock (QueryEngine.SyncStatusContext.SyncLock)
            {
                BaseProvider provider = null;
                try
                {
                    provider = this.OpenConnection();
                    // Unlike Load, this creates the table when it is missing. A failure there is
                    // rethrown through this method's catch.
                    this.EnsureStatusTable(provider, true);
                    ColumnList<ColumnBase> values = new ColumnList<ColumnBase>();
                    DataValueCollection parameters = new DataValueCollection();
                    IQueryNode statement = null;
                    Expression condition = null;
                    // The Query column text is rendered from a clone that g gives an empty item
                    // list, while the keys below are computed from the original command.
                    SqlCommand commandCopy = command == null ? null : (SqlCommand)command.Clone();
                    if (commandCopy != null)
                    {
                        commandCopy.g(new ColumnList<IContextItem>());
                    }

                    string key = null;
                    string replicateId = null;
                    // With a null command, both key and replicateId stay null, and those nulls are
                    // what gets looked up and written.
                    if (command != null)
                    {
                        replicateId = QueryEngine.SyncStatusContext.ComputeCommandHash(command);
                        key = QueryEngine.SyncStatusContext.ResolveKey(command, replicateId, this.sourceKey, this.destinationKey);
                    }

                    // lookupKey follows keyColumn: the command hash when it passes the Qn check
                    // against "ReplicateId", else the resolved key. RowExists treats any query
                    // failure as no row, which leads to an insert.
                    string lookupKey = StringUtil.Qn(this.keyColumn, "ReplicateId") ? replicateId : key;
                    if (this.RowExists(provider, lookupKey))
                    {
                        // An existing row is rewritten through the statement built from
                        // CollateExpression. Every column but the lookup column is assigned, and
                        // the lookup column goes into the condition. LastModTime is left as it was
                        // when null is passed.
                        statement = new CollateExpression((SqlDialect2)null);
                        statement.SetPrimaryField(this.statusTable);
                        if (lastModTime != null)
                        {
                            QueryEngine.SyncStatusContext.AddParameter(values, parameters, "LastModTime", 6, lastModTime);
                        }

                        QueryEngine.SyncStatusContext.AddParameter(values, parameters, "LastRunTime", 6, lastRunTime);
                        QueryEngine.SyncStatusContext.AddParameter(values, parameters, "Status", 16, status);
                        // info must not be null, since its Length is read. Text over 4000
                        // characters goes through StringUtil2.C(info, 0, 4000), matching the width
                        // of the VARCHAR(4000) Info column the table is created with.
                        if (info.Length > 4000)
                        {
                            info = StringUtil2.C(info, 0, 4000);
                        }

                        QueryEngine.SyncStatusContext.AddParameter(values, parameters, "Info", 16, info);
                        QueryEngine.SyncStatusContext.AddParameter(values, parameters, "AffectedRows", 11, affectedRows);
                        QueryEngine.SyncStatusContext.AddParameter(values, parameters, "Other", 16, other);
                        // Query gets the rendered clone through ShortenLongQuery, so text over
                        // 4000 characters is stored as a marked hash.
                        QueryEngine.SyncStatusContext.AddParameter(values, parameters, "Query", 16, QueryEngine.SyncStatusContext.ShortenLongQuery(QueryEngine.SyncStatusContext.RenderCommand(commandCopy)));
                        QueryEngine.SyncStatusContext.AddParameter(values, parameters, "Source", 16, this.sourceKey);
                        QueryEngine.SyncStatusContext.AddParameter(values, parameters, "Destination", 16, this.destinationKey);
                        if (StringUtil.Qn(this.keyColumn, "ReplicateId"))
                        {
                            QueryEngine.SyncStatusContext.AddParameter(values, parameters, "_id", 16, key);
                            condition = QueryEngine.SyncStatusContext.AppendEqualsCondition(condition, parameters, "ReplicateId", 16, lookupKey);
                        }
                        else
                        {
                            QueryEngine.SyncStatusContext.AddParameter(values, parameters, "ReplicateId", 16, replicateId);
                            condition = QueryEngine.SyncStatusContext.AppendEqualsCondition(condition, parameters, "_id", 16, lookupKey);
                        }
                    }
                    else
                    {
                        // A new row gets both _id and ReplicateId along with the other columns,
                        // and condition stays null because an insert matches nothing.
                        statement = new InsertStatement((SqlDialect2)null);
                        statement.SetPrimaryField(this.statusTable);
                        QueryEngine.SyncStatusContext.AddParameter(values, parameters, "_id", 16, key);
                        QueryEngine.SyncStatusContext.AddParameter(values, parameters, "ReplicateId", 16, replicateId);
                        if (lastModTime != null)
                        {
                            QueryEngine.SyncStatusContext.AddParameter(values, parameters, "LastModTime", 6, lastModTime);
                        }

                        QueryEngine.SyncStatusContext.AddParameter(values, parameters, "LastRunTime", 6, lastRunTime);
                        QueryEngine.SyncStatusContext.AddParameter(values, parameters, "Status", 16, status);
                        if (info.Length > 4000)
                        {
                            info = StringUtil2.C(info, 0, 4000);
                        }

                        QueryEngine.SyncStatusContext.AddParameter(values, parameters, "Info", 16, info);
                        QueryEngine.SyncStatusContext.AddParameter(values, parameters, "Source", 16, this.sourceKey);
                        QueryEngine.SyncStatusContext.AddParameter(values, parameters, "Destination", 16, this.destinationKey);
                        QueryEngine.SyncStatusContext.AddParameter(values, parameters, "Query", 16, QueryEngine.SyncStatusContext.ShortenLongQuery(QueryEngine.SyncStatusContext.RenderCommand(commandCopy)));
                        QueryEngine.SyncStatusContext.AddParameter(values, parameters, "AffectedRows", 11, affectedRows);
                        QueryEngine.SyncStatusContext.AddParameter(values, parameters, "Other", 16, other);
                    }

                    // The assignments and the optional condition go onto whichever statement was
                    // chosen. The printed SQL refers to values only by parameter name, and the
                    // values travel separately in parameters.
                    statement.SetTableSources(values);
                    statement.SetHavingCondition(condition);
                    FormulaPrinter printer = FormulaPrinter.C();
                    printer.g(statement);
                    ConnectionHandle handle = null;
                    DbConnection2 result = null;
                    try
                    {
                        handle = provider.Pj(new SessionContext(SqlText.g(printer.p()), 1));
                        result = provider.yj(handle, parameters, 0);
                    }
                    finally
                    {
                        // The result and handle are released even when execution fails, before the
                        // outer catch logs and rethrows.
                        if (result != null)
                        {
                            result.Dispose();
                        }

                        if (handle != null)
                        {
                            handle.KU();
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    if (this.connection != null && this.connection.HQ() != null)
                    {
                        this.connection.HQ().LogListDetail(2, "[" + this.connection.t() + "|Q-Id]\t[{2}|{3}]", " Upserting Sync status DataContext for '{0}' query has failed. Error:{1}", new string[]
                        {
                        QueryEngine.SyncStatusContext.RenderCommand(command),
                        StringUtil.vb(ex),
                        "SQL ",
                        "Transc"
                        }, "SQL ", "Transc");
                    }

                    // Unlike Load, write failures reach the caller after logging, and the finally
                    // block still closes the provider.
                    throw;
                }
                finally
                {
                    this.CloseConnection(provider);
                }
            }
        }

        public BaseProvider OpenConnection()
        {
            // When no shared provider was chosen, a new provider is built on every call from
            // providerName, connectionString and the connection's t() value, and rr() is called on
            // it before it is returned. The caller must pass it back to CloseConnection.
            if (this.sharedProvider == null)
            {
                HeaderCollection settings = new HeaderCollection();
                settings.C("providername", this.providerName);
                settings.C("connectionstring", this.connectionString);
                settings.C("userconnectionid", this.connection.t());
                BaseProvider provider = new FactoryRegistry(this.connection).CreateFactory(this.providerName, settings);
                provider.rr();
                return provider;
            }
            else
            {
                return this.sharedProvider;
            }
        }

        public void CloseConnection(BaseProvider provider)
        {
            // Reference comparison through object casts. The shared provider is never closed here,
            // while a provider built by OpenConnection is closed, and any failure is logged rather
            // than thrown.
            if ((object)this.sharedProvider != (object)provider)
            {
                try
                {
                    if (provider != null)
                    {
                        provider.rP();
                    }
                }
                catch (System.Exception ex)
                {
                    if (this.connection != null && this.connection.HQ() != null)
                    {
                        this.connection.HQ().LogListDetail(2, "[" + this.connection.t() + "|Q-Id]\t[{1}|{2}]", " Closing Sync status DataContext has failed. Error: {0}", new string[]
                        {
                        StringUtil.vb(ex),
                        "SQL ",
                        "Transc"
                        }, "SQL ", "Transc");
                    }
                }
            }
        }

        public string GetSourceName()
        {
            return this.sourceKey;
        }

        public string GetDestinationValue()
        {
            return this.destinationKey;
        }

        private bool EnsureStatusTable(BaseProvider provider, bool create)
        {
            // A cached non-empty column list short-circuits to true, so the TQ lookup runs only
            // until the table is known to exist.
            if ((this.statusColumns == null) || (this.statusColumns.B() == 0))
            {
                bool exists;
                try
                {
                    ColumnMetadata[] columns = provider.TQ(this.statusTable.GetSchemaName(), this.statusTable.GetTableName(), this.statusTable.GetColumnName());
                    this.statusColumns = new ColumnCollection2(columns);
                    exists = this.statusColumns.B() > 0;
                }
                catch (System.Exception ex)
                {
                    // A failed lookup is logged and treated as a missing table, so with create
                    // false the caller simply gets false.
                    exists = false;
                    if (this.connection != null && this.connection.HQ() != null)
                    {
                        this.connection.HQ().LogListDetail(2, "[" + this.connection.t() + "|Q-Id]\t[{1}|{2}]", "Reading from EVDEFEN_STATUS_TABLE failed. Error:{0}", new string[]
                        {
                        StringUtil.vb(ex),
                        "SQL ",
                        "Transc"
                        }, "SQL ", "Transc");
                    }
                }

                if (create && !exists)
                {
                    // The table name is printed by a printer for the "Sqlite" dialect, and the
                    // column list is fixed text, so a created table always has these eleven
                    // columns.
                    FormulaPrinter printer = FormulaPrinter.B("Sqlite");
                    string sql = "CREATE TABLE " + printer.MR(this.statusTable) + " ([_id] VARCHAR(255), [ReplicateId] VARCHAR(255), [Source] VARCHAR(4000), [Destination] VARCHAR(4000), [Query] VARCHAR(4000), [LastModTime] TIMESTAMP,[LastRunTime] TIMESTAMP, [Status] VARCHAR(1), [Info] VARCHAR(4000), [AffectedRows] INTEGER,[Other] VARCHAR(4000))";
                    ConnectionHandle handle = null;
                    DbConnection2 result = null;
                    try
                    {
                        handle = provider.Pj(new SessionContext(SqlText.g(sql), 1));
                        result = provider.yj(handle, (DataValueCollection)null, 0);
                        // After creation the column list is filled by hand with the same eleven
                        // names, and with type codes matching those Load and AddParameter use for
                        // each column, so later calls skip the lookup.
                        this.statusColumns = new ColumnCollection2();
                        this.statusColumns.M(new ColumnMetadata("_id", 16, 255));
                        this.statusColumns.M(new ColumnMetadata("ReplicateId", 16, 255));
                        this.statusColumns.M(new ColumnMetadata("Source", 16, 4000));
                        this.statusColumns.M(new ColumnMetadata("Destination", 16, 4000));
                        this.statusColumns.M(new ColumnMetadata("Query", 16, 4000));
                        this.statusColumns.M(new ColumnMetadata("LastModTime", 6, 19));
                        this.statusColumns.M(new ColumnMetadata("LastRunTime", 6, 19));
                        this.statusColumns.M(new ColumnMetadata("Status", 16, 1));
                        this.statusColumns.M(new ColumnMetadata("Info", 16, 4000));
                        this.statusColumns.M(new ColumnMetadata("AffectedRows", 11, 10));
                        this.statusColumns.M(new ColumnMetadata("Other", 16, 4000));
                        exists = true;
                    }
                    catch (System.Exception ex)
                    {
                        if (this.connection != null && this.connection.HQ() != null)
                        {
                            this.connection.HQ().LogListDetail(2, "[" + this.connection.t() + "|Q-Id]\t[{1}|{2}]", " Creating EVDEFEN_STATUS_TABLE failed. Error:{0}", new string[]
                            {
                            StringUtil.vb(ex),
                            "SQL ",
                            "Transc"
                            }, "SQL ", "Transc");
                        }

                        // Creation failures are logged and rethrown, and the finally block
                        // releases the result and handle first.
                        throw;
                    }
                    finally
                    {
                        if (result != null)
                        {
                            result.Dispose();
                        }

                        if (handle != null)
                        {
                            handle.KU();
                        }
                    }
                }

                return exists;
            }
            else
            {
                return true;
            }
        }

        private bool RowExists(BaseProvider provider, string key)
        {
            DbConnection2 reader = null;
            try
            {
                // True only when the key query yields at least one row. Any exception, in the
                // query or while moving, gives false.
                reader = this.QueryById(provider, key);
                return reader.MoveNext();
            }
            catch (System.Exception)
            {
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Dispose();
                }
            }
        }

        private DbConnection2 QueryById(BaseProvider provider, string key)
        {
            DataValueCollection parameters = new DataValueCollection();
            ColumnList<ColumnBase> columns = new ColumnList<ColumnBase>();
            columns.Add(new ColumnProjection());
            QueryBlock query = new QueryBlock((SqlDialect2)null);
            query.SetPrimaryField(this.statusTable);
            query.SetTableSources(columns);
            // When the yv check holds for key, no condition is set and the query covers the whole
            // table. The same happens when keyColumn passes neither Qn check, because condition
            // then stays null.
            if (!StringUtil.yv(key))
            {
                Expression condition = null;
                if (StringUtil.Qn(this.keyColumn, "_id"))
                {
                    condition = QueryEngine.SyncStatusContext.AppendEqualsCondition((Expression)null, parameters, "_id", 16, key);
                }
                else if (StringUtil.Qn(this.keyColumn, "ReplicateId"))
                {
                    condition = QueryEngine.SyncStatusContext.AppendEqualsCondition((Expression)null, parameters, "ReplicateId", 16, key);
                }

                query.SetHavingCondition(condition);
            }

            FormulaPrinter printer = FormulaPrinter.C();
            printer.g(query);
            SessionContext session = new SessionContext(SqlText.g(printer.p()), 1);
            // The returned reader belongs to the caller, which must dispose it; Load and RowExists
            // both do.
            DbConnection2 reader = provider.yj(provider.Pj(session), parameters, 0);
            return reader;
        }

        private DbConnection2 QueryBySourceAndDestination(BaseProvider provider, string source, string destination)
        {
            DataValueCollection parameters = new DataValueCollection();
            ColumnList<ColumnBase> columns = new ColumnList<ColumnBase>();
            columns.Add(new ColumnProjection());
            QueryBlock query = new QueryBlock((SqlDialect2)null);
            query.SetPrimaryField(this.statusTable);
            query.SetTableSources(columns);
            // Source and destination each add their own condition only when the yv check does not
            // hold for them. When it holds for both, every row in the table is read.
            if (!StringUtil.yv(source))
            {
                Expression condition = QueryEngine.SyncStatusContext.AppendEqualsCondition((Expression)null, parameters, "Source", 16, source);
                query.AddCondition(condition);
            }

            if (!StringUtil.yv(destination))
            {
                Expression condition = QueryEngine.SyncStatusContext.AppendEqualsCondition((Expression)null, parameters, "Destination", 16, destination);
                query.AddCondition(condition);
            }

            FormulaPrinter printer = FormulaPrinter.C();
            printer.g(query);
            SessionContext session = new SessionContext(SqlText.g(printer.p()), 1);
            DbConnection2 reader = provider.yj(provider.Pj(session), parameters, 0);
            return reader;
        }

        public static string RenderCommand(SqlCommand command)
        {
            string text;
            if (command != null)
            {
                FormulaPrinter printer = FormulaPrinter.C();
                // The printer is given ReplacementTemplate.fea before rendering, the same setting
                // ComputeCommandHash uses, so both render commands alike. A null command gives
                // null.
                printer.MM(ReplacementTemplate.fea);
                string rendered = printer.MW(command);
                text = rendered;
            }
            else
            {
                text = null;
            }

            return text;
        }

        public static string ReadIdValue(ColumnList<IContextItem> items)
        {
            // Returns the value of the first item whose name passes the Qn check against "_id". It
            // returns null when items is null or no item matches, and the enumerator is disposed
            // either way.
            if (items != null)
            {
                ItemSequence<IContextItem> enumerator = items.n();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        IContextItem item = enumerator.Current;
                        if (StringUtil.Qn(item.p(), "_id"))
                        {
                            string value = item.v().be().i(null);
                            return value;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
            }

            return null;
        }

        public static string ResolveKey(SqlCommand command, string replicateId, string source, string destination)
        {
            // An "_id" item in the command wins. Otherwise the key is HashKey over the command
            // hash, source and destination. command must not be null, since hM() is called on it.
            string key = QueryEngine.SyncStatusContext.ReadIdValue(command.hM());
            if (key == null)
            {
                // The command hash is recomputed only when the caller passed null; Load and Upsert
                // pass the value they have just computed.
                key = QueryEngine.SyncStatusContext.HashKey(replicateId == null ? QueryEngine.SyncStatusContext.ComputeCommandHash(command) : replicateId, source, destination);
            }

            return key;
        }

        public static string HashKey(string replicateId, string source, string destination)
        {
            // A null source or destination counts as empty text, and the three parts are joined
            // with no separator before hashing. For replicateId "r1", source null and destination
            // "d", the hashed text is "r1d".
            string hash = StringUtil.GO(ColumnBinder.xi(StringUtil.vO(replicateId + (source == null ? "" : source) + (destination == null ? "" : destination))));
            return hash;
        }

        public static string ReadReplicateIdValue(ColumnList<IContextItem> items)
        {
            // Same search as ReadIdValue, matching "ReplicateId" instead of "_id".
            if (items != null)
            {
                ItemSequence<IContextItem> enumerator = items.n();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        IContextItem item = enumerator.Current;
                        if (StringUtil.Qn(item.p(), "ReplicateId"))
                        {
                            string value = item.v().be().i(null);
                            return value;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
            }

            return null;
        }

        public static string ComputeCommandHash(SqlCommand command)
        {
            string replicateId = null;
            if (command != null)
            {
                // A ReplicateId item carried by the command is returned as it is. Only when there
                // is none is the command rendered and hashed, using a clone given an empty item
                // list through g. A null command gives null.
                replicateId = QueryEngine.SyncStatusContext.ReadReplicateIdValue(command.hM());
                if (replicateId == null)
                {
                    SqlCommand commandCopy = (SqlCommand)command.Clone();
                    commandCopy.g(new ColumnList<IContextItem>());
                    FormulaPrinter printer = FormulaPrinter.C();
                    printer.MM(ReplacementTemplate.fea);
                    string hash = StringUtil.GO(ColumnBinder.xi(StringUtil.vO(printer.MW(commandCopy))));
                    return hash;
                }
            }

            return replicateId;
        }

        public static string ShortenLongQuery(string query)
        {
            // Text of up to 4000 characters, and text for which the yv check holds, passes through
            // unchanged. Longer text becomes the "MD5:" marker followed by the hash of the full
            // text.
            if (!StringUtil.yv(query) && query.Length > 4000)
            {
                return "MD5:" + StringUtil.GO(ColumnBinder.xi(StringUtil.vO(query)));
            }
            else
            {
                return query;
            }
        }

        public static string BuildSettingsKey(IConnectionSettings settings)
        {
            // The property names come from the SyncKeyProperties setting. Values are stored under
            // lower-case names, with Qs supplying "" as the fallback, and BuildKeyString looks
            // them up by the same lower-case names. A null name list makes BuildKeyString return
            // null.
            string[] names = FeatureSwitches.Current2.X(SettingKey.SyncKeyProperties);
            HeaderCollection values = new HeaderCollection();
            if (names != null)
            {
                foreach (string name in names)
                {
                    values.C(name.ToLower(), StringUtil.Qs(settings.Hb(name), ""));
                }
            }

            string key = QueryEngine.SyncStatusContext.BuildKeyString(names, values);
            return key;
        }

        public static string ComputeSettingsHash(IConnectionSettings settings)
        {
            ConnectionOptions2 provider = settings.He(false);
            QueryOptions options = provider.rF();
            // The provider options' Aliases serve as the names and rs() supplies the values. Null
            // Aliases gives null without calling rs().
            string[] names = options.Aliases;
            if (names == null)
            {
                return null;
            }
            else
            {
                HeaderCollection values = provider.rs();
                string key = QueryEngine.SyncStatusContext.BuildKeyString(names, values);
                return key;
            }
        }

        private static string BuildKeyString(string[] names, HeaderCollection values)
        {
            // Null or empty names give null. Names missing from values are skipped: for names Host
            // and Port with only "host" = "h1" present, only host is written.
            if ((names == null) || (names.Length == 0))
            {
                return null;
            }
            else
            {
                names = StringUtil.vx(names);
                ConnectionStringWriter writer = new ConnectionStringWriter();
                foreach (string name in names)
                {
                    string lowerName = name.ToLower();
                    if (values.ContainsKey(lowerName))
                    {
                        string value = (string)values.M(lowerName);
                        writer.AddKeyValue(lowerName, value);
                    }
                }

                string text = writer.ToConnectionString();
                // Key text over 4000 characters is replaced by the decimal text of
                // string.GetHashCode, which stays within the 4000-wide Source and Destination
                // columns.
                if (text.Length > 4000)
                {
                    return "" + text.GetHashCode();
                }
                else
                {
                    return text;
                }
            }
        }

        private static string BuildDefaultConnectionString(DataConnection connection)
        {
            string path = connection.HU().u();
            // When the configured path is an existing directory, FileSource.k() and the status
            // file name are appended to it; otherwise the path is used as given. Either way the
            // result is prefixed with "data source=file:".
            if (System.IO.Directory.Exists(path))
            {
                path = path + FileSource.k() + ReplicationJob.StatusFileName;
            }

            path = "data source=file:" + path;
            return path;
        }

        private static bool CanWriteStatusTable(ConnectionOptions2 provider)
        {
            QueryOptions options = provider.rF();
            // With no Keys list every right is assumed. Otherwise INSERT, UPDATE, DELETE and
            // CREATE must each give a Qg result above -1, and all four are needed before the
            // connection's provider is shared.
            bool canModify = (options.Keys == null) || (((StringUtil.Qg(options.Keys, "INSERT") > -1) && (StringUtil.Qg(options.Keys, "UPDATE") > -1)) && (StringUtil.Qg(options.Keys, "DELETE") > -1));
            bool canCreate = (options.Keys == null) || (StringUtil.Qg(options.Keys, "CREATE") > -1);
            bool result = ((canModify) && (canCreate));
            return result;
        }

        private static void AddParameter(ColumnList<ColumnBase> values, DataValueCollection parameters, string column, int type, object value)
        {
            // The name comes from parameters.C(), read before the add. The "p_" prefix keeps
            // assigned values apart from the "cp_" condition values that share the same
            // collection, and the column is assigned "@" plus that name.
            string name = "p_" + parameters.C();
            values.Add(new ResultColumn(column, new ColumnRef("@" + name)));
            parameters.Add(new DataValue(name, type, value));
        }

        private static Expression AppendEqualsCondition(Expression condition, DataValueCollection parameters, string column, int type, object value)
        {
            // Adds the value under a "cp_" name and compares the column with it, joining the
            // comparison onto an existing condition with And. Every call in this class starts from
            // a null condition, so each result here is a single equality.
            string name = "cp_" + parameters.C();
            parameters.Add(new DataValue(name, type, value));
            Expression result;
            if (condition == null)
            {
                result = new LeafExpression(new ResultColumn(column), AtomKind.Equal, new ColumnRef("@" + name));
            }
            else
            {
                result = new BinaryExpression(condition, Connective.And, new LeafExpression(new ResultColumn(column), AtomKind.Equal, new ColumnRef("@" + name)));
            }

            return result;
        }

        /// <summary>
        /// One status table row as read by Load. Fields for columns the table lacks keep their
        /// defaults.
        /// </summary>
        internal sealed class SyncStatusRow
        {
            public SyncStatusRow()
            {
            }

            public string Source = default;

            public string Destination = default;

            public string Query = default;

            public string Other = default;

            public string ReplicateId = default;

            public DateTimeValue LastModTime = default;

            public DateTimeValue LastRunTime = default;

            public string Status = default;

            public string Info = default;

            public int AffectedRows = default;
        }
    }
}
