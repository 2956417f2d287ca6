/*
 * Runs INSERT from a source table, bulk UPDATE and bulk DELETE against a BigQuery target table.
 * For INSERT, RunInsertSelect gathers the source rows into a reader. The rows come from a source
 * table, from a client-side view copied into "ViewLoadTable", or from literal VALUES loaded into
 * "DataLoadTable". It then builds a StatementPlan and passes the reader to InsertRows, which picks
 * a job class from insertMode. RunBulkUpdate and RunBulkDelete first load the source rows into a
 * staging table, placed in a temporary dataset in the target's region. They then render and run a
 * MERGE that joins the target to that staging table, write one result row, and drop the staging
 * table in a finally block. The schemas map is null until SetRowValues is called, and the dml
 * insert path and BuildMergeQuery both read it.
 */
using System;
using System.CodeDom.Compiler;
using System.Data.Common;
using System.Security;
using System.Security.Cryptography;
using System.Threading;
using System.Timers;
using System.Transactions;
using System.Web;
using System.CodeDom;
using System.ComponentModel.Design;
using System.Data.SqlTypes;
using System.Drawing.Imaging;
using System.Linq;
using System.Management;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;

namespace BigQueryConnector
{
    /// <summary>
    /// Each Run method works on the statement currently held by the parser given at construction,
    /// and uses the connection, context and config passed in with it.
    /// </summary>
    internal class BigQueryWriter
    {
        #region " Fields "
        
        /// <summary>
        /// Supplies fresh settings records through YM and runs operations through dP; every
        /// staging-table, job and MERGE call goes through it.
        /// </summary>
        private ConnectionContext context;
        
        /// <summary>
        /// Shared settings: copied into per-call settings with Wk, and changed in place when the
        /// MERGE text is stored under "Query".
        /// </summary>
        private ConfigRecord config;
        
        private ConnectionCore connection;
        
        private SqlParser parser;
        
        private ParameterSet parameters;
        
        /// <summary>
        /// Compared with Equals against "streaming", "upload", "gcsstaging" and "dml", so the match
        /// is case-sensitive; any other value makes InsertRows throw.
        /// </summary>
        private string insertMode;
        
        /// <summary>
        /// Null until SetRowValues runs; the dml insert path adds an entry to it and
        /// BuildMergeQuery passes it to the query writer.
        /// </summary>
        private NameMap<string, TableSchema> schemas;
        
        #endregion
        #region " Constructors "
        
        /// <summary>
        /// Stores the references only; no argument is checked here.
        /// </summary>
        public BigQueryWriter(ConnectionContext context, ConfigRecord config, ConnectionCore connection, SqlParser parser, ParameterSet parameters, string insertMode)
        {
            this.context = context;
            this.config = config;
            this.connection = connection;
            this.parser = parser;
            this.parameters = parameters;
            this.insertMode = insertMode;
        }
        
        #endregion
        #region " Methods "
        
        /// <summary>
        /// Keeps the caller's map object itself, so later entries added by InsertRows land in that
        /// same map.
        /// </summary>
        public void SetRowValues(NameMap<string, TableSchema> schemas)
        {
            this.schemas = schemas;
        }
        
        /// <summary>
        /// Builds one bulk job for insertMode, configures it from settings and the connection, then
        /// resolves project and dataset for target and runs Execute over the reader.
        /// columnIndexes[i] is the reader column feeding columns[i]. When report is false the job
        /// gets a null Reporter, so, per BulkJobBase.WaitForJob, a failed job throws instead of
        /// writing an error row.
        /// </summary>
        private void InsertRows(ConfigRecord settings, int[] columnIndexes, ColumnRecord[] columns, global::DataReader reader, DatasetReference target, bool report)
        {
            // A null reporter also makes BulkJobBase.ReportCreated return without writing
            // anything.
            BigQueryService reporter = (report ? this.connection.Kw() : null);
            BulkJobBase job;
            int maxBytes, maxRows;
            string userConnection;
            int maxThreads, retryWaitTime, maxRetries;
            bool waitForResults;
            int timeout, pollingInterval;
            ParameterizedQuery query;
            NullDatabase dialect;
            QueryList select;
            ExpressionList<ColumnExpr> selectColumns;
            string[] columnNames;
            int index;
            string tempName;
            ExpressionList<ColumnExpr> insertColumns;
            ColumnRecord column;
            TableSchema schema;
            if (this.insertMode.Equals("streaming"))
            {
                // Both batch limits are capped: a value above 10485760 or at or below zero becomes
                // 10485760.
                maxBytes = StringUtils.Bs(settings.qV("StreamBatchSize"), (2621440));
                if (maxBytes > (10485760) || maxBytes <= 0)
                    maxBytes = (10485760);
                // Same capping with 10000: StreamBatchRows 25000 or 0 becomes 10000, while 500
                // stays 500.
                maxRows = StringUtils.Bs(settings.qV("StreamBatchRows"), (10000));
                if (maxRows > (10000) || maxRows <= 0)
                    maxRows = (10000);
                userConnection = this.connection.Sn("_userconnection");
                maxThreads = StringUtils.Bs(this.connection.Sn("MaxThreads"), (5));
                retryWaitTime = StringUtils.Bs(this.connection.Sn("RetryWaitTime"), (2000));
                maxRetries = StringUtils.Bs(this.connection.Sn("MaximumRequestRetries"), (4));
                // Streaming never calls SetTimeout or SetPollInterval, so the job keeps the base
                // defaults of 60000 ms and 1000 ms.
                job = new StreamingInsertCommand(this.context, settings, reporter, userConnection, maxThreads, retryWaitTime, maxRetries);
                ((StreamingInsertCommand)(job)).SetMaxBytes(maxBytes);
                ((StreamingInsertCommand)(job)).SetMaxRows(maxRows);
            }
            else
            {
                if (this.insertMode.Equals("upload"))
                {
                    waitForResults = StringUtils.Bv(settings.qV("WaitForBatchResults"), false);
                    // Timeout is read from the connection, while PollingInterval and
                    // WaitForBatchResults come from settings. Both timing values are in seconds,
                    // because the BulkJobBase setters multiply by 1000: Timeout 2 becomes 2000 ms.
                    timeout = StringUtils.Bs(this.connection.Sn("Timeout"), (2));
                    pollingInterval = StringUtils.Bs(settings.qV("PollingInterval"), (1));
                    job = new UploadDataCommand(this.context, settings, reporter);
                    job.SetWaitForResults(waitForResults);
                    job.SetTimeout(timeout);
                    job.SetPollInterval(pollingInterval);
                }
                else
                {
                    // gcsstaging sets timing but never calls SetWaitForResults, so WaitForResults
                    // keeps its constructor value of false.
                    if (this.insertMode.Equals("gcsstaging"))
                    {
                        pollingInterval = StringUtils.Bs(settings.qV("PollingInterval"), (1));
                        timeout = StringUtils.Bs(this.connection.Sn("Timeout"), (2));
                        job = new GcsStagedLoadCommand(this.context, settings, reporter);
                        job.SetTimeout(timeout);
                        job.SetPollInterval(pollingInterval);
                    }
                    else
                    {
                        // Any mode other than these four ends in the "Could not initialize ...
                        // insert manager" exception.
                        if (this.insertMode.Equals("dml"))
                        {
                            // A parsed INSERT statement is reused as the DML query as it stands;
                            // any other statement gets a synthesized INSERT ... SELECT.
                            if (this.parser.X() == NodeKind.Insert)
                                query = this.parser.ul();
                            else
                            {
                                // Builds INSERT INTO target (columns[i] names) SELECT (reader
                                // column names chosen by columnIndexes) FROM "dummy#Temp". With
                                // columnIndexes {2,0} and reader names a,b,c, the select list is
                                // c, a.
                                dialect = new BigQueryDialect();
                                select = new QueryList(dialect);
                                selectColumns = new ExpressionList<ColumnExpr>();
                                // columnIndexes must be valid positions in this name array.
                                columnNames = reader.TR();
                                for (int i = 0, count = columnIndexes.Length; i < count; i++)
                                {
                                    index = columnIndexes[i];
                                    selectColumns.Add(new ColumnRef(columnNames[index]));
                                }
                                select.nR(selectColumns);
                                tempName = "dummy" + "#Temp";
                                select.nK(DatasetReference.W(tempName).U());
                                query = new ParameterizedQuery(dialect);
                                query.nK(target);
                                query.t(select);
                                insertColumns = new ExpressionList<ColumnExpr>();
                                for (int i = 0, count = columns.Length; i < count; i++)
                                {
                                    column = columns[i];
                                    insertColumns.Add(new ColumnRef(column.Q()));
                                }
                                query.nR(insertColumns);
                                schema = new TableSchema();
                                schema.t(columns);
                                // Registers a schema built from columns under the target's key, so
                                // DmlInsertCommand and later MERGE rendering can see the target's
                                // columns.
                                this.schemas.X(StringUtils.ho(target.v()), schema);
                            }
                            job = new DmlInsertCommand(this.context, settings, reporter, query, this.schemas);
                        }
                        else
                            throw new BigQueryException("GoogleBigQuery", "Could not initialize " + this.insertMode + " insert manager");
                    }
                }
            }
            // Runs for every mode after the job is built and before Execute, using the target's
            // G() and D() parts.
            BigQueryCommand.ResolveProjectAndDataset(settings, target.G(), target.D(), true);
            job.SetReportEnabled(report);
            job.Execute(reader, columnIndexes, columns);
        }
    
        /// <summary>
        /// Accepts only an INSERT statement. An empty source name, or one IsTempOrViewTable
        /// accepts, is turned into a reader of rows; anything else is rejected at the end.
        /// </summary>
        public void RunInsertSelect()
        {
            if (!(parser.X() == NodeKind.Insert))
                throw new BigQueryException("GoogleBigQuery", "Only INSERT is allowed when using UseLegacySQL");
            BigQueryService service = connection.Kw();
            bool dropTable = false;
            QueryNode source = parser.ul().X();
            // The source name is "" when the INSERT has no query source, which sends the flow down
            // the literal-VALUES path below.
            string tableName = GetQueryText(source);
            if (StringUtils.bJ(tableName) || IsTempOrViewTable(tableName))
            {
                global::DataReader reader = null;
                ExpressionList<ColumnExpr> viewColumns = null;
                try
                {
                    // A name ConditionFactory.G accepts is read directly through service.J, unless
                    // StringUtils.bJ holds for it, in which case the reader stays null.
                    if (ConditionFactory.G(tableName))
                        reader = (StringUtils.bJ(tableName) ? null : service.J(DatasetReference.W(tableName).U()));
                    else
                    {
                        // Reached when G rejects the name, so NativeQueryValidator.IsMetadataTable
                        // accepted it. The view's rows are copied into "ViewLoadTable", and
                        // dropTable marks that table for removal after the insert.
                        if (IsTempOrViewTable(tableName))
                        {
                            dropTable = true;
                            tableName = "ViewLoadTable";
                            DatasetReference viewTable = DatasetReference.W(tableName).U();
                            // Exceptions from the k/BV calls on viewTable are swallowed so the
                            // view load still runs.
                            try
                            {
                                if (service.k(viewTable))
                                    service.BV(viewTable);
                            }
                            catch (System.Exception)
                            {
                            }
                            LoadViewRows(service, viewTable);
                            // The view's fixed column list stands in for the source select list
                            // when the plan is built below.
                            viewColumns = ExpandClientViewColumns();
                            reader = service.J(viewTable);
                        }
                    }
                }
                catch (BigQueryException)
                {
                    // BigQueryException passes through as it is; any other exception is wrapped
                    // with the "source rows" message.
                    throw;
                }
                catch (System.Exception ex)
                {
                    throw new BigQueryException("GoogleBigQuery", "Could not get bulk DML source rows: " + StringUtils.sA(ex), ex);
                }
                DatasetReference target = parser.k().iu();
                StatementPlan plan;
                // A reader is used only when it exists and Ta() is above zero; otherwise the
                // INSERT's literal VALUES are loaded instead.
                if (reader != null && reader.Ta() > 0)
                    plan = new StatementPlan(reader, (viewColumns != null ? viewColumns : source.iH()), parser.ul().iH(), target, (BigQueryConnection)connection);
                else
                {
                    // The literal rows go into "DataLoadTable", which is also removed after the
                    // insert.
                    dropTable = true;
                    tableName = "DataLoadTable";
                    DatasetReference dataTable = DatasetReference.W(tableName).U();
                    try
                    {
                        if (service.k(dataTable))
                            service.BV(dataTable);
                    }
                    catch (System.Exception)
                    {
                    }
                    ExpressionList<ColumnExpr> insertColumns;
                    try
                    {
                        // Target columns come from the catalog, so the load table takes the
                        // target's column layout.
                        ColumnRecord[] tableColumns = DbTypeMapper.ji(connection, target.G(), target.D(), target.v());
                        LoadLiteralRows(tableColumns, service, dataTable);
                        reader = service.J(dataTable);
                        insertColumns = parser.ul().iH();
                        // With no column list in the INSERT, every target column is used in
                        // catalog order. For INSERT INTO t VALUES (1,'x') on t(id,name), the list
                        // becomes id, name.
                        if ((insertColumns.t() == 0))
                        {
                            insertColumns = new ExpressionList<ColumnExpr>();
                            ColumnRecord[] columnList = tableColumns;
                            for (int i = 0, count = columnList.Length; i < count; i++)
                            {
                                ColumnRecord column = columnList[i];
                                insertColumns.Add(new ColumnRef(column.Q()));
                            }
                        }
                    }
                    catch (BigQueryException)
                    {
                        throw;
                    }
                    catch (System.Exception ex)
                    {
                        throw new BigQueryException("GoogleBigQuery", "Could not load query values into in-memory table: " + StringUtils.sA(ex), ex);
                    }
                    // The same list serves as both source and target columns, because the load
                    // table mirrors the target's layout.
                    plan = new StatementPlan(reader, insertColumns, insertColumns, target, (BigQueryConnection)connection);
                }
                // report is true here, so the job writes its outcome row through the connection's
                // service.
                InsertRows(config, plan.d, plan.v, reader, target, true);
                // The load table is dropped only when InsertRows returns normally; drop failures
                // other than BigQueryException are wrapped.
                if (dropTable)
                {
                    try
                    {
                        service.z(tableName);
                    }
                    catch (BigQueryException)
                    {
                        throw;
                    }
                    catch (System.Exception ex)
                    {
                        throw new BigQueryException("GoogleBigQuery", "Could not drop in-memor table: " + StringUtils.sA(ex), ex);
                    }
                }
            }
            else
            {
                throw new BigQueryException("GoogleBigQuery", "Using INSERT SELECT in Upload or Streaming mode requires that you select from a #TEMP table");
            }
        }
        
        /// <summary>
        /// Bulk UPDATE: validates keys, loads the source rows into a staging table, then runs a
        /// MERGE that sets the non-key target columns from matching staging rows. Streaming mode is
        /// rejected before any work is done.
        /// </summary>
        public void RunBulkUpdate()
        {
            if (this.insertMode.Equals("streaming"))
                throw new BigQueryException("GoogleBigQuery", "InsertMode=Streaming not supported with bulk UPDATE");
            // GetSourceRows accepts only sources that ConditionFactory.G accepts.
            global::DataReader reader = this.GetSourceRows(this.parser.uh().k());
            DatasetReference target = ResolveTargetTable();
            StatementPlan plan = new StatementPlan(reader, this.parser.uh().k().iH(), this.parser.uh().iH(), target, (BigQueryConnection)this.connection);
            NameMap<string, string> keys = new NameMap<string, string>();
            // Key names offered by the reader take precedence; only when there are none are the
            // target's primary keys fetched. The map values are empty strings, and only the key
            // set is used.
            string[] keyNames = reader.TP();
            if ((keyNames != null && keyNames.Length > 0))
            {
                foreach (string keyName in keyNames)
                {
                    keys.X(StringUtils.ho(keyName), "");
                }
            }
            else
            {
                PrimaryKeyInfo[] primaryKeys;
                try
                {
                    primaryKeys = this.connection.E(target.G(), target.D(), target.v());
                }
                catch (BigQueryException)
                {
                    throw;
                }
                catch (System.Exception ex)
                {
                    throw new BigQueryException("GoogleBigQuery", "Could not primary keys for bulk UPDATE: " + StringUtils.sA(ex), ex);
                }
                // With no reader keys and no primary keys there is nothing to join on, so the
                // update stops here.
                if (primaryKeys.Length == 0)
                    throw new BigQueryException("GoogleBigQuery", "Primary keys must be defined for bulk UPDATE support, either via schemas or PrimaryKeyIdentifiers");
                foreach (PrimaryKeyInfo primaryKey in primaryKeys)
                {
                    keys.X(StringUtils.ho(primaryKey.m()), "");
                }
            }
            string region = this.GetDatasetRegion(target);
            // Staging columns copy the plan columns with "." in names replaced, as
            // FlattenColumnName does.
            ColumnRecord[] tempColumns = new ColumnRecord[plan.v.Length];
            for (int x = 0; x < tempColumns.Length; x++)
                tempColumns[x] = this.CreateFlattenedColumn(plan.v[x]);
            // Every key must appear among the plan columns and at least one column must be
            // non-key. With keys {id, region} and columns id, name, keyCount is 1, not 2, so the
            // error lists `id`,`region`.
            int keyCount = 0, valueCount = 0;
            foreach (ColumnRecord column in plan.v)
            {
                if (keys.ContainsKey(StringUtils.ho(column.Q())))
                    keyCount++;
                else
                    valueCount++;
            }
            if (keyCount != keys.f())
            {
                string[] keyList = new string[keys.f()];
                DictionaryCursor cursor = StringUtils.Mu<string, string>(keys);
                for (int x = 0; cursor.go(); x++)
                    keyList[x] = ("`" + cursor.gd() + "`");
                throw new BigQueryException("GoogleBigQuery", "Filters must be provided for all primary key columns: " + StringUtils.lm(",", keyList));
            }
            if (valueCount == 0)
            {
                throw new BigQueryException("GoogleBigQuery", "Must set at least one non-key column in a bulk UPDATE");
            }
            // The returned value is used as the dataset id for the staging table, and the target's
            // region is passed so that dataset matches the target's location.
            string tempDataset = BigQueryCommand.CreateTempTable(this.context, this.config, target.G(), region, false);
            string tempTable = this.CreateStagingTable(target.G(), tempDataset, target.v(), tempColumns);
            try
            {
                // The per-call settings are a copy of config, pointed at the staging table with
                // WaitForBatchResults forced to true; config itself is left unchanged by these
                // overrides.
                DatasetReference tempTarget = DatasetReference.b(target.G(), tempDataset, tempTable).U();
                ConfigRecord settings = this.context.YM();
                StringUtils.Wk(this.config, settings, false);
                settings.dV("WaitForBatchResults", "true");
                settings.dV("DatasetId", tempDataset);
                settings.dV("TableId", tempTable);
                settings.dV("DestinationTable", tempTable);
                // report is false, so a failed load throws instead of writing a result row, and
                // the MERGE below never runs.
                this.InsertRows(settings, plan.d, tempColumns, reader, tempTarget, false);
                MergeStatement merge = new MergeStatement(null as NullDatabase);
                merge.nK(target);
                merge.p(tempTarget);
                // The join uses only key columns, comparing target.col with staging.flattened-col
                // and chaining the comparisons with AND.
                Condition condition = this.BuildJoinCondition(target, tempTarget, plan, keys);
                merge.N(condition);
                ExpressionList<MergeAction> actions = new ExpressionList<MergeAction>();
                ExpressionList<ColumnExpr> assignments = new ExpressionList<ColumnExpr>();
                foreach (ColumnRecord column in plan.v)
                {
                    if (keys.ContainsKey(StringUtils.ho(column.Q())))
                        continue;
                    // Assignments pair each non-key target column with its flattened staging
                    // column, for example address.city = staging.address_cdflat_city.
                    ColumnRef source = new ColumnRef(tempTarget, this.FlattenColumnName(column.Q()));
                    ColumnRef assignment = new ColumnRef(target, column.Q(), source);
                    assignments.Add(assignment);
                }
                actions.Add(new MergeUpdateAction(assignments));
                merge.b(actions);
                // The MERGE text is stored in the shared config under "Query", where it stays
                // after this call returns.
                this.config.dV("Query", this.BuildMergeQuery(merge, target));
                ConfigRecord[] results = null;
                BigQueryException error = null;
                try
                {
                    // Only a BigQueryException is captured, so ReportResult can write an error
                    // row; other exceptions propagate.
                    results = this.context.dP(new BigQueryDmlActivity(), this.config);
                }
                catch (BigQueryException ex)
                {
                    error = ex;
                }
                this.ReportResult(results, error, "UPDATED");
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                // Runs on success and on failure, so the staging table is removed either way; the
                // temporary dataset is not touched here.
                this.DropStagingTable(target.G(), tempDataset, tempTable);
            }
        }
        
        /// <summary>
        /// Bulk DELETE follows the same staging-and-MERGE flow as RunBulkUpdate, but needs no key
        /// check. The join compares every plan column, and matches take MergeDeleteAction.
        /// </summary>
        public void RunBulkDelete()
        {
            if (this.insertMode.Equals("streaming"))
                throw new BigQueryException("GoogleBigQuery", "InsertMode=Streaming not supported with bulk DELETE");
            global::DataReader reader = this.GetSourceRows(this.parser.uu().L());
            ExpressionList<ColumnExpr> sourceColumns = this.parser.uu().L().iH();
            DatasetReference target = this.ResolveTargetTable();
            // The source select list serves as both source and target columns.
            StatementPlan plan = new StatementPlan(reader, sourceColumns, sourceColumns, target, (BigQueryConnection)this.connection);
            string region = this.GetDatasetRegion(target);
            ColumnRecord[] tempColumns = new ColumnRecord[plan.v.Length];
            for (int m = 0; m < tempColumns.Length; m++)
                tempColumns[m] = this.CreateFlattenedColumn(plan.v[m]);
            string tempDataset = BigQueryCommand.CreateTempTable(this.context, this.config, target.G(), region, false);
            string tempTable = this.CreateStagingTable(target.G(), tempDataset, target.v(), tempColumns);
            // tempTarget is built before the try, so the finally block below covers only the load
            // and MERGE steps.
            DatasetReference tempTarget = DatasetReference.b(target.G(), tempDataset, tempTable).U();
            try
            {
                ConfigRecord settings = this.context.YM();
                StringUtils.Wk(this.config, settings, false);
                settings.dV("WaitForBatchResults", "true");
                settings.dV("DatasetId", tempDataset);
                settings.dV("TableId", tempTable);
                settings.dV("DestinationTable", tempTable);
                this.InsertRows(settings, plan.d, tempColumns, reader, tempTarget, false);
                MergeStatement merge = new MergeStatement(null as NullDatabase);
                merge.nK(target);
                merge.p(tempTarget);
                // A null keys map makes BuildJoinCondition include every plan column in the join.
                Condition condition = this.BuildJoinCondition(target, tempTarget, plan, null);
                merge.N(condition);
                ExpressionList<MergeAction> actions = new ExpressionList<MergeAction>();
                actions.Add(new MergeDeleteAction());
                merge.b(actions);
                this.config.dV("Query", this.BuildMergeQuery(merge, target));
                ConfigRecord[] results = null;
                BigQueryException error = null;
                try
                {
                    results = this.context.dP(new BigQueryDmlActivity(), this.config);
                }
                catch (BigQueryException ex)
                {
                    error = ex;
                }
                this.ReportResult(results, error, "DELETED");
            }
            finally
            {
                this.DropStagingTable(target.G(), tempDataset, tempTable);
            }
        }
        
        /// <summary>
        /// Replaces every "." with "_cdflat_": "a.b.c" becomes "a_cdflat_b_cdflat_c". Names without
        /// "." come back unchanged.
        /// </summary>
        private string FlattenColumnName(string name)
        {
            string flattened = name.Replace(".", "_cdflat_");
            return flattened;
        }
        
        private ColumnRecord CreateFlattenedColumn(ColumnRecord column)
        {
            // Copies every attribute of column through ColumnRecord.P, changing only the name
            // argument to the flattened name.
            ColumnRecord flattened = ColumnRecord.P(column, column.k(), column.G(), column.c(), column.I(), column.uH(), this.FlattenColumnName(column.Q()), column.uM(), column.U(), column.r(), column.L(), column.N(), column.J(), column.O(), column.p(), column.wM(), column.ww(), column.wY(), column.wk(), column.wx(), column.wG(), column.wc());
            return flattened;
        }
        
        /// <summary>
        /// Creates the staging table through CreateTableOperation, with its name derived from
        /// tableName by GetTempTableName. Each column is passed as indexed ColumnName/ColumnType
        /// entries, with the type taken from "other:dataType". Callers pass already flattened
        /// columns, so flattening them again changes nothing.
        /// </summary>
        private string CreateStagingTable(string projectId, string datasetId, string tableName, ColumnRecord[] columns)
        {
            string tempTable = BigQueryCommand.GetTempTableName(this.config, tableName);
            ConfigRecord settings = this.context.YM();
            StringUtils.Wk(this.config, settings, false);
            settings.dV("DataProjectId", projectId);
            settings.dV("DatasetId", datasetId);
            settings.dV("TableId", tempTable);
            string expiration = this.config.qV("FixedExpirationTime");
            // Without FixedExpirationTime, the expiration is CacheableResult().jv() plus
            // TempTableLifetimeMs (86,400,000).
            if (StringUtils.bJ(expiration))
            {
                expiration = ((new CacheableResult().jv()) + BigQueryWriter.TempTableLifetimeMs).ToString();
            }
            settings.dV("ExpirationTime", expiration != null ? expiration : "");
            for (int n = 0; n < columns.Length; n++)
            {
                settings.SP("ColumnName", this.FlattenColumnName(columns[n].Q()), n);
                settings.SP("ColumnType", columns[n].iK("other:dataType"), n);
            }
            this.context.dP(new CreateTableOperation(), settings);
            string result = tempTable;
            return result;
        }
        
        /// <summary>
        /// Deletes through DeleteTableOperation using a fresh copy of config, so it does not depend
        /// on the settings used for the load.
        /// </summary>
        private void DropStagingTable(string projectId, string datasetId, string tableName)
        {
            ConfigRecord settings = this.context.YM();
            StringUtils.Wk(this.config, settings, false);
            settings.dV("DataProjectId", projectId);
            settings.dV("DatasetId", datasetId);
            settings.dV("TableId", tableName);
            this.context.dP(new DeleteTableOperation(), settings);
        }
        
        /// <summary>
        /// Matches the lowercased source name against four client-side views, each with a fixed
        /// column list; any other name throws. Each ColumnReference in the select list is replaced
        /// by that view's full column list, qualified with the source reference, and other
        /// expressions are kept in place.
        /// </summary>
        private ExpressionList<ColumnExpr> ExpandClientViewColumns()
        {
            ExpressionList<ColumnExpr> result = new ExpressionList<ColumnExpr>();
            QueryNode source = this.parser.ul().X();
            string viewName = source.k().ToLower();
            string[] viewColumns;
            if (viewName.Equals("datasets"))
                viewColumns = new string[] { "Id", "Kind", "FriendlyName", "DatasetReference_ProjectId", "DatasetReference_DatasetId" };
            else
            {
                if (viewName.Equals("projects"))
                    viewColumns = new string[] { "Id", "Kind", "FriendlyName", "NumericId", "ProjectReference_ProjectId" };
                else
                {
                    if (viewName.Equals("partitionslist"))
                        viewColumns = new string[] { "Id", "ProjectId", "DatasetId", "TableName", "ColumnName", "ColumnType", "Kind", "RequireFilter" };
                    else
                    {
                        if (viewName.Equals("partitionsvalues"))
                            viewColumns = new string[] { "Id", "RangeLow", "RangeHigh", "RangeInterval" };
                        else
                            throw new BigQueryException("GoogleBigQuery", "Unknown client-side view " + viewName);
                    }
                }
            }
            // The cursor is disposed in finally, so it is released even when the loop throws.
            Cursor2<ColumnExpr> cursor = source.iH().O();
            try
            {
                while (cursor.MoveNext())
                {
                    ColumnExpr expression = cursor.Current;
                    if ((expression is ColumnReference))
                    {
                        foreach (string columnName in viewColumns)
                        {
                            result.Add(new ColumnRef(source.iu(), columnName));
                        }
                    }
                    else
                        result.Add(expression);
                }
            }
            finally
            {
                if (cursor != null)
                    ((System.IDisposable)(cursor)).Dispose();
            }
            ExpressionList<ColumnExpr> columns = result;
            return columns;
        }
        
        /// <summary>
        /// Creates the load table from the target's columns and inserts one RowValues per VALUES
        /// row of the INSERT. Any column whose U() is 1 gets 16 in that slot, and the caller's
        /// array is changed in place.
        /// </summary>
        private void LoadLiteralRows(ColumnRecord[] columns, BigQueryService service, DatasetReference table)
        {
            for (int i = 0; i < columns.Length; i++)
            {
                if ((columns[i].U() == 1))
                {
                    ColumnRecord column = columns[i];
                    columns[i] = ColumnRecord.P(column, column.k(), column.G(), column.c(), column.I(), column.uH(), column.Q(), column.uM(), (16), column.r(), column.L(), column.N(), column.J(), column.O(), column.p(), column.wM(), column.ww(), column.wY(), column.wk(), column.wx(), column.wG(), column.wc());
                }
            }
            service.h(table, columns);
            ExpressionList<ColumnExpr> insertColumns = this.parser.ul().iH();
            // Each VALUES operand must be a Literal; any other expression aborts with advice to
            // use InsertMode=DML.
            ExpressionList<ConditionOperand[]> rows = this.parser.ul().s();
            for (int row = 0; row < rows.t(); row++)
            {
                ConditionOperand[] values = rows.D(row);
                RowValues rowValues = new RowValues();
                rowValues.E(columns.Length);
                int position = 0;
                foreach (ConditionOperand value in values)
                {
                    if (!(value is Literal))
                        throw new BigQueryException("GoogleBigQuery", "Only simple values can be used in INSERT with the current InsertMode. Please set InsertMode=DML to run this query.");
                    LiteralData literal = value.iY();
                    string text;
                    // A NULL literal is stored as a null value, and any other literal as its text
                    // form.
                    if (literal.D() == LiteralKind.Null)
                    {
                        text = null;
                    }
                    else
                    {
                        text = literal.v((string)(null));
                    }
                    // Without an INSERT column list, the value's position is the table column
                    // index. With a list, the named column's index in columns is used instead. For
                    // INSERT INTO t (name, id) VALUES ('a', 1) on t(id,name), 'a' goes to slot 1
                    // and 1 to slot 0. A name matching no column leaves that slot unset.
                    if (!(insertColumns.t() > 0))
                    {
                        rowValues.t(position, text);
                    }
                    else
                    {
                        string columnName = insertColumns.D(position).p();
                        for (int c = 0; c < columns.Length; c++)
                        {
                            if (StringUtils.BY(columns[c].Q(), columnName))
                            {
                                rowValues.t(c, text);
                                break;
                            }
                        }
                    }
                    position++;
                }
                service.E(table, rowValues);
            }
        }
        
        private void LoadViewRows(BigQueryService service, DatasetReference table)
        {
            BigQueryWriter.CopyRowsInto(connection, context, parser, parameters, service, table);
        }
        
        /// <summary>
        /// Runs the INSERT's source query text with the given parameters. It creates table with the
        /// result's columns, then copies every result row into it, turning each non-null value into
        /// its ToString() text and keeping nulls as null.
        /// </summary>
        public static void CopyRowsInto(ConnectionCore connection, ConnectionContext context, SqlParser parser, ParameterSet parameters, BigQueryService service, DatasetReference table)
        {
            DataReader reader;
            string query = parser.ul().X().ToString();
            IDataStatement statement = connection.Sd().PB(connection, 1, query);
            reader = statement.oC(parameters);
            ColumnRecord[] columns = reader.ax();
            service.h(table, columns);
            while (reader.aV())
            {
                RowValues row = new RowValues();
                for (int u = 0; u < columns.Length; u++)
                {
                    object value = reader.SB(u);
                    if ((value != null))
                        value = value.ToString();
                    row.Add(value);
                }
                service.E(table, row);
            }
        }
        
        /// <summary>
        /// Only sources ConditionFactory.G accepts are allowed for UPDATE and DELETE; others throw,
        /// and non-BigQuery failures are wrapped.
        /// </summary>
        private global::DataReader GetSourceRows(QueryNode source)
        {
            BigQueryService service = connection.Kw();
            string tableName = GetQueryText(source);
            try
            {
                if (!ConditionFactory.G(tableName))
                {
                    throw new BigQueryException("GoogleBigQuery", "DML on local views or remote tables only supported for INSERT");
                }
                global::DataReader rows = service.J(DatasetReference.W(tableName).U());
                return rows;
            }
            catch (BigQueryException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                throw new BigQueryException("GoogleBigQuery", "Could not get bulk DML source rows: " + StringUtils.sA(ex), ex);
            }
        }
        
        /// <summary>
        /// Project and dataset come from DataProjectId and DatasetId in config unless the
        /// statement's table reference gives its own, which then wins. SplitTableName returns the
        /// final project, dataset and table as parts 0, 1 and 2.
        /// </summary>
        private DatasetReference ResolveTargetTable()
        {
            DatasetReference table = parser.k().iu();
            string projectId = config.qV("DataProjectId");
            string datasetId = config.qV("DatasetId");
            if (!(StringUtils.bJ(table.G())))
            {
                projectId = table.G();
            }
            if (!(StringUtils.bJ(table.D())))
            {
                datasetId = table.D();
            }
            string[] parts = QueryResponseHandler.SplitTableName(projectId, datasetId, table.v(), false);
            DatasetReference target = DatasetReference.b(parts[0], parts[1], parts[2]).U();
            return target;
        }
        
        /// <summary>
        /// Returns the "other:region" value of the dataset whose s() equals the target's dataset
        /// id, compared case-sensitively with Equals. When no dataset matches, it throws "Could not
        /// find target dataset".
        /// </summary>
        private string GetDatasetRegion(DatasetReference target)
        {
            DatasetInfo[] datasets;
            try
            {
                datasets = this.connection.Si(target.G());
                foreach (DatasetInfo dataset in datasets)
                {
                    if (dataset.s().Equals(target.D()))
                    {
                        string region = dataset.iK("other:region");
                        return region;
                    }
                }
            }
            catch (BigQueryException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                throw new BigQueryException("GoogleBigQuery", "Could not determine region of bulk temporary table: " + StringUtils.sA(ex), ex);
            }
            throw new BigQueryException("GoogleBigQuery", "Could not find target dataset " + target.D());
        }
        
        /// <summary>
        /// With keys null every plan column is joined; otherwise only columns whose lowercased name
        /// is a key. Comparisons nest to the left: id and region give (t.id = s.id) AND (t.region =
        /// s.region). With no column selected the result is null.
        /// </summary>
        private Condition BuildJoinCondition(DatasetReference target, DatasetReference tempTarget, StatementPlan plan, NameMap<string, string> keys)
        {
            Condition condition = null;
            foreach (ColumnRecord column in plan.v)
            {
                if ((keys != null) && !keys.ContainsKey((column.Q().ToLower())))
                {
                    continue;
                }
                ColumnRef targetColumn = new ColumnRef(target, column.Q());
                ColumnRef tempColumn = new ColumnRef(tempTarget, this.FlattenColumnName(column.Q()));
                Comparison comparison = new Comparison(targetColumn, ComparisonOp.Equal, tempColumn);
                if (condition == null)
                {
                    condition = comparison;
                }
                else
                {
                    condition = new CompositeCondition(condition, LogicalOperator.And, comparison);
                }
            }
            Condition result = condition;
            return result;
        }
        
        /// <summary>
        /// Renders the MERGE in the BigQuery dialect, using the schemas map and a schema reader
        /// over the connection. The target's project and dataset are the defaults for unqualified
        /// names. Every exception, BigQueryException included, is wrapped.
        /// </summary>
        private string BuildMergeQuery(MergeStatement merge, DatasetReference target)
        {
            try
            {
                BigQueryQueryWriter writer = new BigQueryQueryWriter(SqlDialect.E(new BigQueryDialect()));
                writer.SetSchemas(this.schemas);
                writer.SetSchemaReader(new ConnectionAdapter(connection));
                writer.SetDefaultCatalog(target.G());
                writer.SetDefaultSchema(target.D());
                writer.E(merge);
                return writer.A();
            }
            catch (System.Exception ex)
            {
                throw new BigQueryException("GoogleBigQuery", "Could not build a MERGE statement: " + StringUtils.sA(ex), ex);
            }
        }
        
        private void ReportResult(ConfigRecord[] results, BigQueryException error, string action)
        {
            BigQueryService service = connection.Kw();
            string affectedRows = "0";
            string jobId = (results != null && results.Length > 0 ? results[0].qV("jobReference_jobId") : "");
            string location = (results != null && results.Length > 0 ? results[0].qV("jobReference_location") : "");
            RowValues row;
            if (error != null)
            {
                row = BigQueryCommand.CreateErrorRow("Bulk operation failed during MERGE over temp table", StringUtils.sA(error));
            }
            else
            {
                if ((results.Length < 2))
                {
                    row = BigQueryCommand.CreateSuccessRow(action, "0");
                }
                else
                {
                    affectedRows = results[1].qV("affectedrows");
                    row = BigQueryCommand.CreateSuccessRow(action, affectedRows);
                }
            }
            row.Add(jobId);
            row.Add(location);
            try
            {
                service.E(BigQueryService.d, row);
            }
            catch (System.Exception ex)
            {
                throw new BigQueryException("BigQuery", StringUtils.sA(ex), ex);
            }
            // affectedRows stays "0" on error, and a missing "affectedrows" value is replaced by
            // "".
            context.BZ("@affectedrows", affectedRows ?? "");
            context.YF();
        }
        
        /// <summary>
        /// Returns "" for a null source, so callers can test the name without a null check.
        /// </summary>
        public static string GetQueryText(CommandSource source)
        {
            string text;
            if (source != null)
            {
                text = source.k();
            }
            else
            {
                text = "";
            }
            return text;
        }
        
        /// <summary>
        /// True when ConditionFactory.G accepts the name or NativeQueryValidator.IsMetadataTable
        /// does.
        /// </summary>
        public static bool IsTempOrViewTable(string name)
        {
            bool result = ConditionFactory.G(name) || NativeQueryValidator.IsMetadataTable(name);
            return result;
        }
        
        /// <summary>
        /// 24 * 60 * 60 * 1000 = 86,400,000, added to the current value in CreateStagingTable.
        /// </summary>
        private static long TempTableLifetimeMs = 24L * 60L * 60L * 1000L;
        
        #endregion
    }
}
