/*
 * Runs bulk INSERT, UPDATE and DELETE statements against BigQuery through the insert managers
 * derived from EER, choosing one by insertMode. INSERT takes its rows from a local temp table,
 * from a client-side view copied into ViewLoadTable, or from literal VALUES copied into
 * DataLoadTable, and sends them straight to the target. UPDATE and DELETE first load the source
 * temp-table rows into a new temporary table in a dataset in the target's region. They then build
 * a MERGE joining target and temporary table, run it, record the result and drop the temporary
 * table in a finally block. tableMetadata must be supplied through k(metadata) before dml mode or
 * a MERGE needs it.
 */
using System;
using System.Security.Principal;
namespace dbo230h
{
    internal class EEt
    {
        private hmx provider;
        private Kqf settings;
        private OC connection;
        private SOE statement;
        private hqa parameters;
        /// <summary>
        /// Compared case-sensitively against streaming, upload, gcsstaging and dml; any other value
        /// makes RunInsertManager throw.
        /// </summary>
        private string insertMode;
        /// <summary>
        /// Keyed by lowercased table name; the dml branch adds the target's column metadata here,
        /// and BuildMergeQuery hands the whole map to the builder.
        /// </summary>
        private hlD<string, ma> tableMetadata;
        public EEt(hmx provider, Kqf settings, OC connection, SOE statement, hqa parameters, string insertMode)
        {
            this.provider = provider;
            this.settings = settings;
            this.connection = connection;
            this.statement = statement;
            this.parameters = parameters;
            this.insertMode = insertMode;
        }
        public void k(hlD<string, ma> metadata)
        {
            tableMetadata = metadata;
        }
        /// <summary>
        /// Builds and configures the manager for insertMode, then runs it over rows. Results are
        /// written only when reportResults is set; UPDATE and DELETE pass false so that only the
        /// MERGE outcome is reported.
        /// </summary>
        private void RunInsertManager(Kqf options, int[] columnIndexes, SZu[] columns, bW rows, SOi target, bool reportResults)
        {
            ba results = reportResults ? connection.qx() : null;
            EER manager;
            if (insertMode.Equals("streaming"))
            {
                int batchSize = aa.PP(options.Ca("StreamBatchSize"), 2621440);
                // A value above 10485760 or not positive becomes 10485760, not the default. So
                // 20000000 and 0 both end up as 10485760.
                if (batchSize > 10485760 || batchSize <= 0)
                {
                    batchSize = 10485760;
                }
                int batchRows = aa.PP(options.Ca("StreamBatchRows"), 10000);
                if (batchRows > 10000 || batchRows <= 0)
                {
                    batchRows = 10000;
                }
                string userConnection = connection.fD("_userconnection");
                int maxThreads = aa.PP(connection.fD("MaxThreads"), 5);
                int retryWaitTime = aa.PP(connection.fD("RetryWaitTime"), 2000);
                int maxRetries = aa.PP(connection.fD("MaximumRequestRetries"), 4);
                manager = new Exq(provider, options, results, userConnection, maxThreads, retryWaitTime, maxRetries);
                ((Exq)manager).d(batchSize);
                ((Exq)manager).Q(batchRows);
            }
            else if (insertMode.Equals("upload"))
            {
                bool waitForResults = aa.Pg(options.Ca("WaitForBatchResults"), false);
                // The Timeout setting is in seconds, and E turns the default 2 into 2000 ms. A
                // Timeout of 0 gives the manager no polling bound.
                int timeout = aa.PP(connection.fD("Timeout"), 2);
                int pollingInterval = aa.PP(options.Ca("PollingInterval"), 1);
                manager = new ExS(provider, options, results);
                manager.c(waitForResults);
                manager.E(timeout);
                manager.v(pollingInterval);
            }
            else if (insertMode.Equals("gcsstaging"))
            {
                int pollingInterval = aa.PP(options.Ca("PollingInterval"), 1);
                int timeout = aa.PP(connection.fD("Timeout"), 2);
                manager = new Exh(provider, options, results);
                manager.E(timeout);
                manager.v(pollingInterval);
            }
            else if (insertMode.Equals("dml"))
            {
                SDE insert;
                // An INSERT statement is reused as is. Otherwise an INSERT ... SELECT is built
                // that reads the source names picked by columnIndexes from dummy#Temp into the
                // target columns.
                if (statement.E() == Sja.Insert)
                {
                    insert = statement.wE();
                }
                else
                {
                    YZ dialect = new EEj();
                    SOC select = new SOC(dialect);
                    SfR<Sih> selectColumns = new SfR<Sih>();
                    string[] sourceNames = rows.ro();
                    foreach (int index in columnIndexes)
                    {
                        selectColumns.Add(new SDS(sourceNames[index]));
                    }
                    select.tg(selectColumns);
                    select.tf(new SOi("dummy#Temp"));
                    insert = new SDE(dialect);
                    insert.tf(target);
                    insert.O(select);
                    SfR<Sih> insertColumns = new SfR<Sih>();
                    foreach (SZu column in columns)
                    {
                        insertColumns.Add(new SDS(column.O()));
                    }
                    insert.tg(insertColumns);
                    ma metadata = new ma();
                    metadata.v(columns);
                    // Registers the target's columns under its lowercased name, so the DML manager
                    // can resolve the table without a lookup.
                    tableMetadata.k(target.Q().ToLower(), metadata);
                }
                manager = new ExK(provider, options, results, insert, tableMetadata);
            }
            else
            {
                throw new PP("GoogleBigQuery", "Could not initialize " + insertMode + " insert manager");
            }
            // Called after the manager is built and before it runs, with the target's project and
            // dataset ids.
            Exu.Q(options, target.Y(), target.U(), true);
            manager.X(reportResults);
            manager.qw(rows, columnIndexes, columns);
        }
        /// <summary>
        /// INSERT path. A named source must be a local temp table or pass Exf.E. A temp table's
        /// rows are used directly, while a client-side view is first copied into ViewLoadTable.
        /// With no rows at all, the statement's VALUES are loaded into DataLoadTable.
        /// </summary>
        public void k()
        {
            if (statement.E() != Sja.Insert)
            {
                throw new PP("GoogleBigQuery", "Only INSERT is allowed when using UseLegacySQL");
            }
            ba cache = connection.qx();
            bool dropTable = false;
            SOa source = statement.wE().R();
            string sourceName = O(source);
            // An empty source name means a plain INSERT ... VALUES, which skips this check.
            if (!aa.SZ(sourceName) && !U(sourceName))
            {
                throw new PP("GoogleBigQuery", "Using INSERT SELECT in Upload or Streaming mode requires that you select from a #TEMP table");
            }
            bW rows = null;
            SfR<Sih> sourceColumns = null;
            try
            {
                if (Sjq.A(sourceName))
                {
                    rows = aa.SZ(sourceName) ? null : cache.U(new SOi(sourceName));
                }
                else if (U(sourceName))
                {
                    dropTable = true;
                    sourceName = "ViewLoadTable";
                    SOi viewTable = new SOi(sourceName);
                    try
                    {
                        // A ViewLoadTable left from an earlier run is dropped first. Errors from
                        // that check or drop are ignored, so a failed cleanup does not stop the
                        // load.
                        if (cache.N(viewTable))
                        {
                            cache.aa(viewTable);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                    LoadView(cache, viewTable);
                    sourceColumns = this.GetViewColumns();
                    rows = cache.U(viewTable);
                }
            }
            catch (PP)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                throw new PP("GoogleBigQuery", "Could not get bulk DML source rows: " + aa.KD(ex), ex);
            }
            SOi target = statement.c().xe();
            bx mapping;
            // A temp-table source with zero rows also falls through to the VALUES branch below,
            // just like a missing source.
            if (rows != null && rows.ri() > 0)
            {
                mapping = new bx(rows, sourceColumns != null ? sourceColumns : source.xL(), statement.wE().xL(), target, connection);
            }
            else
            {
                dropTable = true;
                sourceName = "DataLoadTable";
                SOi dataTable = new SOi(sourceName);
                try
                {
                    if (cache.N(dataTable))
                    {
                        cache.aa(dataTable);
                    }
                }
                catch (System.Exception)
                {
                }
                SfR<Sih> insertColumns;
                try
                {
                    SZu[] targetColumns = jD.P(connection, target.Y(), target.U(), target.Q());
                    LoadInsertValues(targetColumns, cache, dataTable);
                    rows = cache.U(dataTable);
                    insertColumns = statement.wE().xL();
                    // An INSERT without a column list maps its values onto every target column in
                    // table order.
                    if (insertColumns.B() == 0)
                    {
                        insertColumns = new SfR<Sih>();
                        foreach (SZu column in targetColumns)
                        {
                            insertColumns.Add(new SDS(column.O()));
                        }
                    }
                }
                catch (PP)
                {
                    throw;
                }
                catch (System.Exception ex)
                {
                    throw new PP("GoogleBigQuery", "Could not load query values into in-memory table: " + aa.KD(ex), ex);
                }
                mapping = new bx(rows, insertColumns, insertColumns, target, connection);
            }
            RunInsertManager(settings, mapping.bho, mapping.V, rows, target, true);
            // Only the helper tables this method created are dropped; a user's own temp table is
            // left in place.
            if (dropTable)
            {
                try
                {
                    cache.ag(sourceName);
                }
                catch (PP)
                {
                    throw;
                }
                catch (System.Exception ex)
                {
                    throw new PP("GoogleBigQuery", "Could not drop in-memor table: " + aa.KD(ex), ex);
                }
            }
        }
        /// <summary>
        /// UPDATE path. The key columns must all be filtered and at least one other column must be
        /// set. The source rows are then staged and a MERGE is run that copies the non-key values
        /// onto target rows with matching keys.
        /// </summary>
        public void Q()
        {
            if (insertMode.Equals("streaming"))
            {
                throw new PP("GoogleBigQuery", "InsertMode=Streaming not supported with bulk UPDATE");
            }
            bW rows = this.GetSourceRows(statement.wI().E());
            SOi target = GetTargetTable();
            bx mapping = new bx(rows, statement.wI().E().xL(), statement.wI().xL(), target, connection);
            hlD<string, string> keys = new hlD<string, string>();
            string[] keyNames = rows.rb();
            // Key names reported by the source rows take precedence; the target's primary keys are
            // used only when none are reported.
            if (keyNames != null && keyNames.Length > 0)
            {
                foreach (string keyName in keyNames)
                {
                    keys.k(keyName.ToLower(), "");
                }
            }
            else
            {
                hqP[] primaryKeys;
                try
                {
                    primaryKeys = connection.ya(target.Y(), target.U(), target.Q());
                }
                catch (PP)
                {
                    throw;
                }
                catch (System.Exception ex)
                {
                    throw new PP("GoogleBigQuery", "Could not primary keys for bulk UPDATE: " + aa.KD(ex), ex);
                }
                if (primaryKeys.Length == 0)
                {
                    throw new PP("GoogleBigQuery", "Primary keys must be defined for bulk UPDATE support, either via schemas or PrimaryKeyIdentifiers");
                }
                foreach (hqP primaryKey in primaryKeys)
                {
                    keys.k(primaryKey.I().ToLower(), "");
                }
            }
            string region = GetDatasetRegion(target);
            // Staging column names have dots replaced, because the temporary table is created with
            // those flattened names.
            SZu[] tempColumns = new SZu[mapping.V.Length];
            for (int index = 0; index < tempColumns.Length; index++)
            {
                tempColumns[index] = FlattenColumn(mapping.V[index]);
            }
            int keyCount = 0;
            int valueCount = 0;
            foreach (SZu column in mapping.V)
            {
                if (keys.ContainsKey(column.O().ToLower()))
                {
                    keyCount++;
                }
                else
                {
                    valueCount++;
                }
            }
            // Every key must appear among the mapped columns. With keys id and region but only id
            // mapped, keyCount is 1 against 2 and the error lists `id`,`region`.
            if (keyCount != keys.Y())
            {
                string[] keyList = new string[keys.Y()];
                Kht keyIterator = aa.EK<string, string>(keys);
                int index = 0;
                while (keyIterator.en())
                {
                    keyList[index] = "`" + keyIterator.eD() + "`";
                    index++;
                }
                throw new PP("GoogleBigQuery", "Filters must be provided for all primary key columns: " + aa.Bx(",", keyList));
            }
            if (valueCount == 0)
            {
                throw new PP("GoogleBigQuery", "Must set at least one non-key column in a bulk UPDATE");
            }
            // The temporary dataset is resolved for the target's region, since the MERGE joins the
            // target with the staging table.
            string tempDataset = Exu.Y(provider, settings, target.Y(), region, false);
            // The temporary table is created before the try block, so the finally block only drops
            // a table that actually exists.
            string tempTable = CreateTempTable(target.Y(), tempDataset, target.Q(), tempColumns);
            try
            {
                SOi staging = new SOi(target.Y(), tempDataset, tempTable);
                // Staging settings are a copy of settings pointed at the temporary table, with
                // WaitForBatchResults forced to true so that upload mode waits for the load before
                // the MERGE runs.
                Kqf stagingSettings = provider.aV();
                aa.KK(settings, stagingSettings, false);
                stagingSettings.nD("WaitForBatchResults", "true");
                stagingSettings.nD("DatasetId", tempDataset);
                stagingSettings.nD("TableId", tempTable);
                stagingSettings.nD("DestinationTable", tempTable);
                RunInsertManager(stagingSettings, mapping.bho, tempColumns, rows, staging, false);
                SDO merge = new SDO((YZ)null);
                merge.tf(target);
                merge.Q(staging);
                SiN condition = BuildJoinCondition(target, staging, mapping, keys);
                merge.A(condition);
                SfR<SDY> actions = new SfR<SDY>();
                SfR<Sih> assignments = new SfR<Sih>();
                foreach (SZu column in mapping.V)
                {
                    // Key columns drive only the join, so only non-key columns get an assignment
                    // from the staging table's flattened column.
                    if (keys.ContainsKey(column.O().ToLower()))
                    {
                        continue;
                    }
                    else
                    {
                        SDS stagedValue = new SDS(staging, FlattenName(column.O()));
                        SDS assignment = new SDS(target, column.O(), stagedValue);
                        assignments.Add(assignment);
                    }
                }
                actions.Add(new SDj(assignments));
                merge.G(actions);
                // The MERGE text is written into the shared settings, which stay changed after the
                // call.
                settings.nD("Query", BuildMergeQuery(merge, target));
                Kqf[] response = null;
                PP failure = null;
                try
                {
                    // A PP from the query is kept rather than thrown, so the result row can record
                    // the failure. The finally block still drops the temporary table.
                    response = provider.Dp(new EKb(), settings);
                }
                catch (PP ex)
                {
                    failure = ex;
                }
                ReportResult(response, failure, "UPDATED");
            }
            finally
            {
                DropTempTable(target.Y(), tempDataset, tempTable);
            }
        }
        /// <summary>
        /// DELETE path. Stages the source rows as UPDATE does, then runs a MERGE whose only action
        /// is SDf. The join compares every mapped column, because null keys are passed to
        /// BuildJoinCondition.
        /// </summary>
        public void G()
        {
            if (insertMode.Equals("streaming"))
            {
                throw new PP("GoogleBigQuery", "InsertMode=Streaming not supported with bulk DELETE");
            }
            bW rows = this.GetSourceRows(statement.wv().N());
            SfR<Sih> sourceColumns = statement.wv().N().xL();
            SOi target = GetTargetTable();
            bx mapping = new bx(rows, sourceColumns, sourceColumns, target, connection);
            string region = GetDatasetRegion(target);
            SZu[] tempColumns = new SZu[mapping.V.Length];
            for (int index = 0; index < tempColumns.Length; index++)
            {
                tempColumns[index] = FlattenColumn(mapping.V[index]);
            }
            string tempDataset = Exu.Y(provider, settings, target.Y(), region, false);
            string tempTable = CreateTempTable(target.Y(), tempDataset, target.Q(), tempColumns);
            SOi staging = new SOi(target.Y(), tempDataset, tempTable);
            try
            {
                Kqf stagingSettings = provider.aV();
                aa.KK(settings, stagingSettings, false);
                stagingSettings.nD("WaitForBatchResults", "true");
                stagingSettings.nD("DatasetId", tempDataset);
                stagingSettings.nD("TableId", tempTable);
                stagingSettings.nD("DestinationTable", tempTable);
                RunInsertManager(stagingSettings, mapping.bho, tempColumns, rows, staging, false);
                SDO merge = new SDO((YZ)null);
                merge.tf(target);
                merge.Q(staging);
                SiN condition = BuildJoinCondition(target, staging, mapping, null);
                merge.A(condition);
                SfR<SDY> actions = new SfR<SDY>();
                actions.Add(new SDf());
                merge.G(actions);
                settings.nD("Query", BuildMergeQuery(merge, target));
                Kqf[] response = null;
                PP failure = null;
                try
                {
                    response = provider.Dp(new EKb(), settings);
                }
                catch (PP ex)
                {
                    failure = ex;
                }
                ReportResult(response, failure, "DELETED");
            }
            finally
            {
                DropTempTable(target.Y(), tempDataset, tempTable);
            }
        }
        private string FlattenName(string name)
        {
            // Column a.b becomes a_cdflat_b. Names without a dot are returned unchanged, so
            // flattening twice is harmless.
            string flattened = name.Replace(".", "_cdflat_");
            return flattened;
        }
        private SZu FlattenColumn(SZu column)
        {
            // Copies every property of the column and replaces only its name with the flattened
            // form.
            SZu flattened = SZu.A(column, column.X(), column.c(), column.v(), column.E(), column.uL(), FlattenName(column.O()), column.uM(), column.I(), column.k(), column.s(), column.N(), column.H(), column.wX(), column.wc(), column.wv(), column.wE(), column.wO(), column.wI(), column.wk(), column.ws(), column.wN());
            return flattened;
        }
        /// <summary>
        /// Creates the temporary table through EEC with the name from Exu.m and returns that name.
        /// Column names are flattened and column types are taken from other:dataType.
        /// </summary>
        private string CreateTempTable(string projectId, string datasetId, string tableName, SZu[] columns)
        {
            string tempTable = Exu.m(settings, tableName);
            Kqf request = provider.aV();
            aa.KK(settings, request, false);
            request.nD("DataProjectId", projectId);
            request.nD("DatasetId", datasetId);
            request.nD("TableId", tempTable);
            string expiration = settings.Ca("FixedExpirationTime");
            if (aa.SZ(expiration))
            {
                expiration = new Pa().SY() + TempTableLifetime + "";
            }
            request.nD("ExpirationTime", expiration ?? "");
            for (int index = 0; index < columns.Length; index++)
            {
                request.fL("ColumnName", FlattenName(columns[index].O()), index);
                request.fL("ColumnType", columns[index].xn("other:dataType"), index);
            }
            provider.Dp(new EEC(), request);
            return tempTable;
        }
        private void DropTempTable(string projectId, string datasetId, string tableId)
        {
            Kqf request = provider.aV();
            aa.KK(settings, request, false);
            request.nD("DataProjectId", projectId);
            request.nD("DatasetId", datasetId);
            request.nD("TableId", tableId);
            provider.Dp(new EEY(), request);
        }
        /// <summary>
        /// Gives the columns for the supported client-side views. Each SjP entry in the select list
        /// is replaced by that view's fixed column list qualified by the view, and other entries
        /// are kept as written.
        /// </summary>
        private SfR<Sih> GetViewColumns()
        {
            SfR<Sih> columns = new SfR<Sih>();
            SOa view = statement.wE().R();
            string viewName = view.Q().ToLower();
            string[] viewColumns;
            if (viewName.Equals("datasets"))
            {
                viewColumns = new string[] { "Id", "Kind", "FriendlyName", "DatasetReference_ProjectId", "DatasetReference_DatasetId" };
            }
            else if (viewName.Equals("projects"))
            {
                viewColumns = new string[] { "Id", "Kind", "FriendlyName", "NumericId", "ProjectReference_ProjectId" };
            }
            else if (viewName.Equals("partitionslist"))
            {
                viewColumns = new string[] { "Id", "ProjectId", "DatasetId", "TableName", "ColumnName", "ColumnType", "Kind", "RequireFilter" };
            }
            else if (viewName.Equals("partitionsvalues"))
            {
                viewColumns = new string[] { "Id", "RangeLow", "RangeHigh", "RangeInterval" };
            }
            else
            {
                // Only datasets, projects, partitionslist and partitionsvalues are known here; any
                // other view name throws.
                throw new PP("GoogleBigQuery", "Unknown client-side view " + viewName);
            }
            SfZ<Sih> enumerator = view.xL().P();
            try
            {
                while (enumerator.MoveNext())
                {
                    Sih column = enumerator.Current;
                    if (column is SjP)
                    {
                        foreach (string name in viewColumns)
                        {
                            columns.Add(new SDS(view.xe(), name));
                        }
                    }
                    else
                    {
                        columns.Add(column);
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
            return columns;
        }
        /// <summary>
        /// Creates the table from columns and adds one row per VALUES tuple. Only Sjx values are
        /// accepted.
        /// </summary>
        private void LoadInsertValues(SZu[] columns, ba cache, SOi table)
        {
            for (int index = 0; index < columns.Length; index++)
            {
                // Columns with I() equal to 1 are rebuilt with 16 in that position. The array is
                // changed in place, so the caller's targetColumns sees the change.
                if (columns[index].I() == 1)
                {
                    SZu column = columns[index];
                    columns[index] = SZu.A(column, column.X(), column.c(), column.v(), column.E(), column.uL(), column.O(), column.uM(), 16, column.k(), column.s(), column.N(), column.H(), column.wX(), column.wc(), column.wv(), column.wE(), column.wO(), column.wI(), column.wk(), column.ws(), column.wN());
                }
            }
            cache.U(table, columns);
            SfR<Sih> insertColumns = statement.wE().xL();
            SfR<SiS[]> valueRows = statement.wE().k();
            for (int rowIndex = 0; rowIndex < valueRows.B(); rowIndex++)
            {
                SiS[] values = valueRows.P(rowIndex);
                KhD row = new KhD();
                row.Y(columns.Length);
                int position = 0;
                foreach (SiS value in values)
                {
                    if (!(value is Sjx))
                    {
                        throw new PP("GoogleBigQuery", "Only simple values can be used in INSERT with the current InsertMode. Please set InsertMode=DML to run this query.");
                    }
                    SjE literal = value.uw();
                    string text;
                    if (literal.k() == SjW.Null)
                    {
                        text = null;
                    }
                    else
                    {
                        text = literal.m(null);
                    }
                    // With no column list, values are placed by position. With a list, each value
                    // goes to the column whose name matches the listed name at that position; a
                    // name matching no column leaves its value unplaced.
                    if (insertColumns.B() <= 0)
                    {
                        row.T(position, text);
                    }
                    else
                    {
                        string columnName = insertColumns.P(position).A();
                        for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++)
                        {
                            if (aa.PV(columns[columnIndex].O(), columnName))
                            {
                                row.T(columnIndex, text);
                                break;
                            }
                        }
                    }
                    position++;
                }
                cache.X(table, row);
            }
        }
        private void LoadView(ba cache, SOi table)
        {
            p(connection, provider, statement, parameters, cache, table);
        }
        /// <summary>
        /// Runs the view's source text as a query and copies every result row into table. Non-null
        /// values are stored as strings, and the table takes the reader's column layout.
        /// </summary>
        public static void p(OC connection, hmx provider, SOE statement, hqa parameters, ba cache, SOi table)
        {
            ub reader;
            string query = statement.wE().R().ToString();
            bi command = connection.fo().ya(connection, 1, query);
            reader = command.rx(parameters);
            SZu[] columns = reader.fx();
            cache.U(table, columns);
            while (reader.fn())
            {
                KhD row = new KhD();
                for (int index = 0; index < columns.Length; index++)
                {
                    object value = reader.fq(index);
                    if (value != null)
                    {
                        value = value.ToString();
                    }
                    row.Add(value);
                }
                cache.X(table, row);
            }
        }
        private bW GetSourceRows(SOa source)
        {
            ba cache = connection.qx();
            string sourceName = O(source);
            bW rows;
            try
            {
                // UPDATE and DELETE accept only local temp-table sources.
                if (!Sjq.A(sourceName))
                {
                    throw new PP("GoogleBigQuery", "DML on local views or remote tables only supported for INSERT");
                }
                rows = cache.U(new SOi(sourceName));
            }
            catch (PP)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                throw new PP("GoogleBigQuery", "Could not get bulk DML source rows: " + aa.KD(ex), ex);
            }
            return rows;
        }
        /// <summary>
        /// Uses the project and dataset written on the statement when present, and otherwise falls
        /// back to DataProjectId and DatasetId from settings. EKh.A then yields the three name
        /// parts.
        /// </summary>
        private SOi GetTargetTable()
        {
            SOi table = statement.c().xe();
            string projectId = settings.Ca("DataProjectId");
            string datasetId = settings.Ca("DatasetId");
            if (!aa.SZ(table.Y()))
            {
                projectId = table.Y();
            }
            if (!aa.SZ(table.U()))
            {
                datasetId = table.U();
            }
            string[] parts = EKh.A(projectId, datasetId, table.Q(), false);
            SOi target = new SOi(parts[0], parts[1], parts[2]);
            return target;
        }
        /// <summary>
        /// Returns other:region of the dataset whose id equals the target's dataset id, compared
        /// case-sensitively. Throws when no dataset in the project matches.
        /// </summary>
        private string GetDatasetRegion(SOi table)
        {
            try
            {
                hqu[] datasets = connection.fn(table.Y());
                foreach (hqu dataset in datasets)
                {
                    if (dataset.c().Equals(table.U()))
                    {
                        return dataset.xn("other:region");
                    }
                }
            }
            catch (PP)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                throw new PP("GoogleBigQuery", "Could not determine region of bulk temporary table: " + aa.KD(ex), ex);
            }
            throw new PP("GoogleBigQuery", "Could not find target dataset " + table.U());
        }
        /// <summary>
        /// Chains equality tests between target columns and flattened staging columns with AND.
        /// With keys id and region this gives target.id = staging.id_flat AND target.region =
        /// staging.region_flat. Returns null when no column qualifies.
        /// </summary>
        private SiN BuildJoinCondition(SOi target, SOi staging, bx mapping, hlD<string, string> keys)
        {
            SiN condition = null;
            foreach (SZu column in mapping.V)
            {
                // A null keys map means every mapped column takes part in the join.
                if (keys != null && !keys.ContainsKey(column.O().ToLower()))
                {
                    continue;
                }
                SDS targetColumn = new SDS(target, column.O());
                SDS stagingColumn = new SDS(staging, FlattenName(column.O()));
                Siu comparison = new Siu(targetColumn, SYf.Equal, stagingColumn);
                if (condition == null)
                {
                    condition = comparison;
                }
                else
                {
                    condition = new Sia(condition, SDl.And, comparison);
                }
            }
            return condition;
        }
        private string BuildMergeQuery(SDO merge, SOi target)
        {
            try
            {
                EWh builder = new EWh(Sfi.Q(new EEj()));
                builder.d(tableMetadata);
                builder.m(new mY(connection));
                builder.N(target.Y());
                builder.k(target.U());
                builder.X(merge);
                return builder.v();
            }
            catch (System.Exception ex)
            {
                throw new PP("GoogleBigQuery", "Could not build a MERGE statement: " + aa.KD(ex), ex);
            }
        }
        private void ReportResult(Kqf[] response, PP failure, string action)
        {
            ba cache = connection.qx();
            string affectedRows = "0";
            string jobId = response != null && response.Length > 0 ? response[0].Ca("jobReference_jobId") : "";
            string location = response != null && response.Length > 0 ? response[0].Ca("jobReference_location") : "";
            KhD result;
            // A failure reports 0 affected rows. A response with fewer than two entries also
            // reports 0, and otherwise the affectedrows value of the second entry is used.
            if (failure != null)
            {
                result = Exu.s("Bulk operation failed during MERGE over temp table", aa.KD(failure));
            }
            else if (response.Length < 2)
            {
                result = Exu.J(action, "0");
            }
            else
            {
                affectedRows = response[1].Ca("affectedrows");
                result = Exu.J(action, affectedRows);
            }
            result.Add(jobId);
            result.Add(location);
            try
            {
                cache.X(ba.r, result);
            }
            catch (System.Exception ex)
            {
                throw new PP("BigQuery", aa.KD(ex), ex);
            }
            this.provider.Dx("@affectedrows", affectedRows ?? "");
            this.provider.ap();
        }
        public static string O(Sfv source)
        {
            string name;
            if (source != null)
            {
                name = source.Q();
            }
            else
            {
                name = "";
            }
            return name;
        }
        public static bool U(string name)
        {
            // True for a local temp-table name or any name accepted by Exf.E.
            bool isLocal = Sjq.A(name) || Exf.E(name);
            return isLocal;
        }
        private static long TempTableLifetime = 86400000L;
    }
}
