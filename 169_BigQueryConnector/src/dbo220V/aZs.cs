/*
 * Runs bulk INSERT, UPDATE and DELETE statements against BigQuery by turning their source rows
 * into an insert job. INSERT takes rows from an in-memory table, from a client-side view copied
 * into "ViewLoadTable", or from the statement's VALUES loaded into "DataLoadTable", then hands
 * them to RunInsert. UPDATE and DELETE first load the source rows into a temporary table in the
 * target dataset's region. They then run a MERGE that joins the target to that table, report the
 * outcome and drop the temporary table. The settings object is shared, and the UPDATE and DELETE
 * paths write their "Query" into it. When the upload uses "dml" mode, k must be called first so
 * that the column mappings reach the insert manager and the MERGE builder.
 */
using System;

namespace dbo220V
{
    internal class aZs
    {
        private kqR connector;
        private kdZ settings;
        private vw connection;
        private wjl statement;
        private wpw context;
        /// <summary>
        /// Added to lM().QE() to build the temporary table's expiration value when no
        /// FixedExpirationTime is set.
        /// </summary>
        private static long TempTableLifetime = 86400000L;
        /// <summary>
        /// Compared case-sensitively against "streaming", "upload", "gcsstaging" and "dml" to pick
        /// the insert manager.
        /// </summary>
        private string insertMode;
        /// <summary>
        /// Stays null until k is called, and is passed as is to the dml manager and to
        /// BuildMergeQuery.
        /// </summary>
        private kCw<string, dd> mappings;

        public aZs(kqR connector, kdZ settings, vw connection, wjl statement, wpw context, string insertMode)
        {
            this.connector = connector;
            this.settings = settings;
            this.connection = connection;
            this.statement = statement;
            this.context = context;
            this.insertMode = insertMode;
        }

        /// <summary>
        /// Stores the mappings used later by RunInsert in dml mode and by BuildMergeQuery, so it
        /// should be called before q, f or w.
        /// </summary>
        public void k(kCw<string, dd> mappings)
        {
            this.mappings = mappings;
        }

        /// <summary>
        /// Chooses and configures an aZw subclass for insertMode, then streams rows into target
        /// through it. columnIndexes and columns are parallel arrays giving, for each output field,
        /// the source row column and its target description. When reportResults is false no result
        /// table is fetched, so the manager reports nothing and throws on failure instead.
        /// </summary>
        private void RunInsert(kdZ options, int[] columnIndexes, wxa[] columns, Md rows, wjq target, bool reportResults)
        {
            Mo results = reportResults ? connection.QX() : null;
            aZw manager;
            if (insertMode.Equals("streaming"))
            {
                // StreamBatchSize defaults to 2621440. A value of 0, a negative value or one above
                // 10485760 is replaced by 10485760, so a setting of 20000000 becomes 10485760
                // while 4000000 is kept.
                int batchSize = Uv.Ct(options.nB("StreamBatchSize"), 2621440);
                if (!(batchSize <= 10485760 && batchSize > 0))
                {
                    batchSize = 10485760;
                }
                // Streaming reads its thread and retry limits from connection properties rather
                // than from options, with defaults of 5 threads, 2000 wait and 4 retries.
                string userConnection = connection.Yg("_userconnection");
                int maxThreads = Uv.Ct(connection.Yg("MaxThreads"), 5);
                int retryWaitTime = Uv.Ct(connection.Yg("RetryWaitTime"), 2000);
                int maxRetries = Uv.Ct(connection.Yg("MaximumRequestRetries"), 4);
                manager = new aZe(connector, options, results, userConnection, maxThreads, retryWaitTime, maxRetries);
                ((aZe)manager).l(batchSize);
            }
            else if (insertMode.Equals("upload"))
            {
                bool waitForResults = Uv.Cj(options.nB("WaitForBatchResults"), false);
                // Timeout and PollingInterval are in seconds: aZw.U and aZw.l multiply them by
                // 1000, so the defaults give a 2000 ms timeout and a 1000 ms poll.
                int timeout = Uv.Ct(connection.Yg("Timeout"), 2);
                int pollingInterval = Uv.Ct(options.nB("PollingInterval"), 1);
                manager = new aZl(connector, options, results);
                manager.k(waitForResults);
                manager.U(timeout);
                manager.l(pollingInterval);
            }
            else if (insertMode.Equals("gcsstaging"))
            {
                int pollingInterval = Uv.Ct(options.nB("PollingInterval"), 1);
                int timeout = Uv.Ct(connection.Yg("Timeout"), 2);
                manager = new aZF(connector, options, results);
                manager.U(timeout);
                manager.l(pollingInterval);
            }
            else if (insertMode.Equals("dml"))
            {
                manager = new aZU(connector, options, results, statement.M(), mappings);

            }
            else
            {
                // Any other insertMode value, including a differently cased one, ends here.
                throw new lj("GoogleBigQuery", "Could not initialize " + insertMode + " insert manager");
            }
            // Prepares options for the target's project and dataset before the manager runs.
            aZj.D(options, target.l(), target.f(), true);
            // Must come before Qi, because it decides whether the manager keeps its result sink.
            manager.w(reportResults);
            manager.Qi(rows, columnIndexes, columns);
        }

        /// <summary>
        /// Runs a bulk INSERT whose rows come from a SELECT over an in-memory or client-side
        /// source, or from the statement's own VALUES when no such rows exist. It ends by calling
        /// RunInsert with reporting on. An in-memory table created here is dropped afterwards.
        /// </summary>
        public void q()
        {
            if (statement.k() != wvi.INSERT)
            {
                throw new lj("GoogleBigQuery", "Only INSERT is allowed when using UseLegacySQL");
            }
            Mo results = connection.QX();
            bool dropTable = false;
            wji source = statement.N().U();
            string sourceName = S(source);
            // Accepts an empty source name, which means a VALUES insert, or a name that t
            // recognises. Any other SELECT source is rejected.
            if (!(Uv.QK(sourceName) || t(sourceName)))
            {
                throw new lj("GoogleBigQuery", "Using INSERT SELECT in Upload or Streaming mode requires that you select from a #TEMP table");
            }
            Md rows = null;
            wbw<wbF> viewColumns = null;
            try
            {
                if (wvw.f(sourceName))
                {
                    // An empty name leaves rows null, so control falls through to the VALUES
                    // branch below.
                    rows = Uv.QK(sourceName) ? null : results.N(new wjq(sourceName));


                }
                else if (t(sourceName))
                {
                    // Client-side views are copied into a scratch table named "ViewLoadTable" so
                    // they can be read like any other in-memory table. Any earlier copy is removed
                    // first, and failures while removing it are ignored.
                    dropTable = true;
                    sourceName = "ViewLoadTable";
                    wjq viewTable = new wjq(sourceName);
                    try
                    {
                        if (results.lM(viewTable))
                        {
                            results.lF(viewTable);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    LoadView(results, viewTable);
                    // Replaces each wvH entry in the select list with the view's fixed column
                    // names, so the mapping lines up with the columns LoadView wrote.
                    viewColumns = ExpandViewColumns();
                    rows = results.N(viewTable);
                }
            }
            catch (lj)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new lj("GoogleBigQuery", "Could not get bulk DML source rows: " + Uv.Rx(ex), ex);
            }
            wjq target = statement.M().hT();
            My mapping;
            // Real source rows exist, so they are mapped from the SELECT list onto the INSERT
            // column list.
            if (!(rows == null || rows.uW() <= 0))
            {

                mapping = new My(rows, viewColumns != null ? viewColumns : source.hX(), statement.N().hX(), target, (te)connection);
            }
            else
            {
                // With no source rows, the VALUES of the statement are loaded into "DataLoadTable"
                // and then inserted from there.
                dropTable = true;
                sourceName = "DataLoadTable";
                wjq dataTable = new wjq(sourceName);
                try
                {
                    if (results.lM(dataTable))
                    {
                        results.lF(dataTable);
                    }
                }
                catch (Exception)
                {
                }
                wbw<wbF> insertColumns;
                try
                {
                    wxa[] targetColumns = MF.U((te)connection, target.l(), target.f(), target.U());
                    LoadValues(targetColumns, results, dataTable);
                    rows = results.N(dataTable);
                    insertColumns = statement.N().hX();

                    // With no explicit INSERT column list, every target column in schema order
                    // becomes the column list, matching LoadValues' positional fill.
                    if (insertColumns.p() == 0)
                    {
                        insertColumns = new wbw<wbF>();
                        foreach (wxa column in targetColumns)
                        {
                            insertColumns.Add(new wRk(column.x()));
                        }
                    }
                }
                catch (lj)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new lj("GoogleBigQuery", "Could not load query values into in-memory table: " + Uv.Rx(ex), ex);
                }
                // The same list serves as both source and target columns, because DataLoadTable's
                // column names are those of the target.
                mapping = new My(rows, insertColumns, insertColumns, target, (te)connection);

            }
            RunInsert(settings, mapping.boy, mapping.P, rows, target, true);
            if (dropTable)
            {
                try
                {
                    // Dropped only after RunInsert returns.
                    results.lg(sourceName);
                }
                catch (lj)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new lj("GoogleBigQuery", "Could not drop in-memor table: " + Uv.Rx(ex), ex);
                }
            }
        }

        /// <summary>
        /// Runs a bulk UPDATE in several steps. It loads the source rows into a temporary table,
        /// then issues a MERGE that matches on the primary key columns and sets every non-key
        /// mapped column from the temporary table. The finally block drops the temporary table once
        /// it has been created.
        /// </summary>
        public void f()
        {
            if (insertMode.Equals("streaming"))
            {
                throw new lj("GoogleBigQuery", "InsertMode=Streaming not supported with bulk UPDATE");
            }
            Md rows = GetSourceRows(statement.JI().w());
            wjq target = this.ResolveTargetTable();
            // Maps the rows of the FROM source onto the UPDATE's column list, and each mapped
            // column's Z() flag marks it as a key filter.
            My mapping = new My(rows, statement.JI().w().hX(), statement.JI().hX(), target, (te)connection);
            wxZ[] keys;
            try
            {
                keys = connection.t(target.l(), target.f(), target.U());
            }
            catch (lj)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new lj("GoogleBigQuery", "Could not primary keys for bulk UPDATE: " + Uv.Rx(ex), ex);
            }
            if (keys.Length == 0)
            {
                throw new lj("GoogleBigQuery", "Primary keys must be defined for bulk UPDATE support, either via schemas or PrimaryKeyIdentifiers");
            }
            string region = GetRegion(target);
            // The temporary table uses flattened names, because the source columns may carry
            // dotted names.
            wxa[] tempColumns = new wxa[mapping.P.Length];
            for (int index = 0; index < tempColumns.Length; index++)
            {
                tempColumns[index] = FlattenColumn(mapping.P[index]);
            }
            int keyCount = 0;
            int valueCount = 0;
            foreach (wxa column in mapping.P)
            {
                if (column.Z())
                {
                    keyCount++;
                }
                else
                {
                    valueCount++;
                }
            }
            // Every primary key needs a matching key column. For example, with keys (id, region)
            // but only id mapped, keyCount is 1 against 2, and the error lists `id`,`region`.
            if (keyCount != keys.Length)
            {
                string[] keyNames = new string[keys.Length];
                for (int index = 0; index < keys.Length; index++)
                {
                    keyNames[index] = "`" + keys[index].G() + "`";
                }
                throw new lj("GoogleBigQuery", "Filters must be provided for all primary key columns: " + Uv.Ns(",", keyNames));
            }
            // A MERGE with no SET columns would have nothing to update.
            if (valueCount == 0)
            {
                throw new lj("GoogleBigQuery", "Must set at least one non-key column in a bulk UPDATE");
            }
            string tempDataset = EnsureTempDataset(target.l(), region);
            string tempTable = CreateTempTable(target.l(), tempDataset, target.U(), tempColumns);
            try
            {
                wjq tempTarget = new wjq(target.l(), tempDataset, tempTable);
                // The load uses a copy of settings so the temporary table's dataset and table ids
                // don't leak into the shared settings. WaitForBatchResults makes the load complete
                // before the MERGE reads from the table.
                kdZ loadSettings = connector.gY();
                Uv.sZ(settings, loadSettings, false);
                loadSettings.RV("WaitForBatchResults", "true");
                loadSettings.RV("DatasetId", tempDataset);
                loadSettings.RV("TableId", tempTable);
                loadSettings.RV("DestinationTable", tempTable);
                RunInsert(loadSettings, mapping.boy, tempColumns, rows, tempTarget, false);
                wRd merge = new wRd((be)null);
                merge.Pu(target);
                merge.j(tempTarget);
                // keysOnly is true, so the join uses key columns only and the remaining columns
                // become assignments.
                wbg condition = this.BuildJoinCondition(target, tempTarget, mapping, true);
                merge.p(condition);
                wbw<wRv> actions = new wbw<wRv>();
                wbw<wbF> assignments = new wbw<wbF>();
                foreach (wxa column in mapping.P)
                {
                    if (column.Z())
                    {
                        continue;
                    }
                    // Each assignment sets the target column from the flattened-name column in the
                    // temporary table.
                    wRk tempColumn = new wRk(tempTarget, this.FlattenName(column.x()));
                    wRk targetColumn = new wRk(target, column.x(), (wbl)(tempColumn));
                    assignments.Add(targetColumn);
                }
                actions.Add(new wRx(assignments));
                merge.w(actions);
                // This writes the MERGE into the shared settings, and it stays there after the
                // call.
                settings.RV("Query", BuildMergeQuery(merge, target));
                kdZ[] response = null;
                lj error = null;
                try
                {
                    // A failure here is captured instead of thrown, so ReportResult can record a
                    // failure row and the finally block still drops the temporary table.
                    response = connector.Wi((dl)new aon(), settings);
                }
                catch (lj ex)
                {
                    error = ex;
                }
                ReportResult(response, error, "UPDATED");
            }
            finally
            {
                this.DropTempTable(target.l(), tempDataset, tempTable);
            }
        }
        /// <summary>
        /// Runs a bulk DELETE the same way as f. Source rows go into a temporary table, then a
        /// MERGE with a single wRM action runs over rows that match on every mapped column, not
        /// just the keys. It does not check primary keys or non-key columns.
        /// </summary>
        public void w()
        {
            bool streaming = insertMode.Equals("streaming");
            if (streaming)
            {
                throw new lj("GoogleBigQuery", "InsertMode=Streaming not supported with bulk DELETE");
            }
            Md rows = GetSourceRows(statement.D().y());
            wbw<wbF> columns = statement.D().y().hX();
            wjq target = this.ResolveTargetTable();
            // Source and target column lists are the same here, because the source's columns are
            // the match criteria.
            My mapping = new My(rows, columns, columns, target, (te)connection);
            string region = GetRegion(target);
            wxa[] tempColumns = new wxa[mapping.P.Length];
            for (int index = 0; index < tempColumns.Length; index++)
            {
                tempColumns[index] = FlattenColumn(mapping.P[index]);
            }
            string tempDataset = EnsureTempDataset(target.l(), region);
            string tempTable = CreateTempTable(target.l(), tempDataset, target.U(), tempColumns);
            wjq tempTarget = new wjq(target.l(), tempDataset, tempTable);
            try
            {
                kdZ loadSettings = connector.gY();
                Uv.sZ(settings, loadSettings, false);
                loadSettings.RV("WaitForBatchResults", "true");
                loadSettings.RV("DatasetId", tempDataset);
                loadSettings.RV("TableId", tempTable);
                loadSettings.RV("DestinationTable", tempTable);
                RunInsert(loadSettings, mapping.boy, tempColumns, rows, tempTarget, false);
                wRd merge = new wRd((be)null);
                merge.Pu(target);
                merge.j(tempTarget);
                // keysOnly is false, so all mapped columns take part in the join condition.
                wbg condition = this.BuildJoinCondition(target, tempTarget, mapping, false);
                merge.p(condition);
                wbw<wRv> actions = new wbw<wRv>();
                actions.Add(new wRM());
                merge.w(actions);
                settings.RV("Query", BuildMergeQuery(merge, target));
                kdZ[] response = null;
                lj error = null;
                try
                {
                    response = connector.Wi((dl)new aon(), settings);
                }
                catch (lj ex)
                {
                    error = ex;
                }
                ReportResult(response, error, "DELETED");
            }
            finally
            {
                this.DropTempTable(target.l(), tempDataset, tempTable);
            }
        }

        /// <summary>
        /// Replaces every dot, so "address.city" becomes "address_cdflat_city". The temporary
        /// table, the join and the assignments all use this same form.
        /// </summary>
        private string FlattenName(string name)
        {
            string flattened = name.Replace(".", "_cdflat_");
            return flattened;
        }

        /// <summary>
        /// Copies the column with every attribute unchanged except its name, which is flattened.
        /// </summary>
        private wxa FlattenColumn(wxa column)
        {
            wxa flattened = wxa.O(column, column.k(), column.r(), column.M(), column.H(), column.dX(), this.FlattenName(column.x()), column.dz(), column.o(), column.D(), column.v(), column.G(), column.c(), column.j(), column.p(), column.b(), column.E(), column.N(), column.Z(), column.ku(), column.kk(), column.kr());
            return flattened;
        }

        /// <summary>
        /// Requests that the per-region temporary dataset exist and returns its id without reading
        /// the response. With TempTableDataset "tmp" and region "us-east1", the id is
        /// "tmp_us_east1".
        /// </summary>
        private string EnsureTempDataset(string projectId, string region)
        {
            string datasetId = settings.nB("TempTableDataset") + "_" + region.Replace("-", "_");
            kdZ request = connector.gY();
            Uv.sZ(settings, request, false);
            request.RV("DataProjectId", projectId);
            request.RV("DatasetId", datasetId);
            request.RV("Region", region);
            connector.Wi((dl)new aoH(), request);
            string result = datasetId;
            return result;
        }

        /// <summary>
        /// Creates the temporary table and returns its id. The id comes from FixedTempTableName
        /// when set, otherwise from tableName + "_" + Uv.p(). Each column is sent as an indexed
        /// ColumnName/ColumnType pair, with the type taken from the column's "other:dataType"
        /// attribute.
        /// </summary>
        private string CreateTempTable(string projectId, string datasetId, string tableName, wxa[] columns)
        {
            string tableId = settings.nB("FixedTempTableName");
            if (Uv.QK(tableId))
            {
                tableId = tableName + "_" + Uv.p();
            }
            kdZ request = connector.gY();
            Uv.sZ(settings, request, false);
            request.RV("DataProjectId", projectId);
            request.RV("DatasetId", datasetId);
            request.RV("TableId", tableId);
            string expirationTime = settings.nB("FixedExpirationTime");
            if (Uv.QK(expirationTime))
            {
                // Without a fixed value, expiration is TempTableLifetime past lM().QE().
                expirationTime = (new lM().QE() + TempTableLifetime).ToString();
            }
            request.RV("ExpirationTime", expirationTime ?? "");
            for (int index = 0; index < columns.Length; index++)
            {
                request.QW("ColumnName", this.FlattenName(columns[index].x()), index);
                request.QW("ColumnType", columns[index].hh("other:dataType"), index);
            }
            connector.Wi((dl)new anj(), request);
            string result = tableId;
            return result;
        }

        private void DropTempTable(string projectId, string datasetId, string tableId)
        {
            kdZ request = connector.gY();
            Uv.sZ(settings, request, false);
            request.RV("DataProjectId", projectId);
            request.RV("DatasetId", datasetId);
            request.RV("TableId", tableId);
            connector.Wi((dl)new anq(), request);
        }

        /// <summary>
        /// Builds the select list used to map rows copied from a client-side view. Only the views
        /// datasets, projects, partitionslist and partitionsvalues are known, and the name is
        /// compared in lower case. Any other name throws.
        /// </summary>
        private wbw<wbF> ExpandViewColumns()
        {
            wbw<wbF> columns = new wbw<wbF>();
            wji view = statement.N().U();
            string viewName = view.S().ToLower();
            string[] viewColumns;
            if (viewName.Equals("datasets"))
            {
                viewColumns = new string[] {"Id","Kind","FriendlyName","DatasetReference_ProjectId","DatasetReference_DatasetId"};
            }
            else if (viewName.Equals("projects"))
            {
                viewColumns = new string[] {"Id","Kind","FriendlyName","NumericId","ProjectReference_ProjectId"};
            }
            else if (viewName.Equals("partitionslist"))
            {
                viewColumns = new string[] {"Id","ProjectId","DatasetId","TableName","ColumnName","ColumnType","Kind","RequireFilter"};
            }
            else if (viewName.Equals("partitionsvalues"))
            {
                viewColumns = new string[] {"Id","RangeLow","RangeHigh","RangeInterval"};
            }
            else
            {
                throw new lj("GoogleBigQuery", "Unknown client-side view " + viewName);
            }
            wba<wbF> enumerator = view.hX().I();
            try
            {
                while (enumerator.MoveNext())
                {
                    wbF column = enumerator.Current;
                    // A wvH entry is expanded into the view's full fixed column list, with each
                    // column qualified by the view's table. Other entries are kept as they are.
                    if (column is wvH)
                    {
                        string[] names = viewColumns;
                        foreach (string name in names)
                        {
                            columns.Add(new wRk(view.hT(), name));
                        }
                        continue;
                    }
                    columns.Add(column);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            wbw<wbF> result = columns;
            return result;
        }

        /// <summary>
        /// Creates an in-memory table with the given target columns and fills it with the INSERT's
        /// VALUES rows. Every non-null literal is stored as text. The columns array is changed in
        /// place, so the caller sees the rebuilt entries.
        /// </summary>
        private void LoadValues(wxa[] columns, Mo results, wjq table)
        {
            for (int index = 0; index < columns.Length; index++)
            {
                // Each column whose o() is 1 is rebuilt with 16 in that slot. All its other
                // attributes stay the same.
                if (columns[index].o() == 1)
                {
                    wxa column = columns[index];
                    columns[index] = wxa.O(column, column.k(), column.r(), column.M(), column.H(), column.dX(), column.x(), column.dz(), 16, column.D(), column.v(), column.G(), column.c(), column.j(), column.p(), column.b(), column.E(), column.N(), column.Z(), column.ku(), column.kk(), column.kr());
                }
            }
            results.p(table, columns);
            wbw<wbF> insertColumns = statement.N().hX();
            wbw<wbl[]> valueRows = statement.N().o();
            for (int rowIndex = 0; rowIndex < valueRows.p(); rowIndex++)
            {
                wbl[] values = valueRows.PP(rowIndex);
                kow row = new kow();
                row.y(columns.Length);
                int position = 0;
                foreach (wbl value in values)
                {
                    wvl literal = value.dV();
                    string text;
                    // A literal of kind wvU.h is stored as null, not as text.
                    if (literal.k() == wvU.h)
                    {
                        text = null;
                    }
                    else
                    {
                        text = literal.N((string)(null));
                    }
                    // Without a column list, values fill columns by position. With one, each value
                    // goes to the first target column whose name matches its column under Uv.CF,
                    // and a value whose name matches nothing is dropped.
                    if (insertColumns.p() <= 0)
                    {
                        row.y(position, (object)text);
                    }
                    else
                    {
                        string columnName = insertColumns.PP(position).x();
                        for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++)
                        {
                            if (Uv.CF(columns[columnIndex].x(), columnName))
                            {
                                row.y(columnIndex, (object)text);
                                break;
                            }
                        }
                    }
                    position++;
                }
                results.r(table, row);
            }
        }

        private void LoadView(Mo results, wjq table)
        {
            e(connection, connector, statement, context, results, table);
        }

        /// <summary>
        /// Runs the view's query through the connection and copies its result into a new in-memory
        /// table. It uses the reader's columns as the schema and converts every non-null value to a
        /// string. Nulls stay null.
        /// </summary>
        public static void e(vw connection, kqR connector, wjl statement, wpw context, Mo results, wjq table)
        {

            string query = statement.N().U().ToString();
            ql command = connection.QP().Bu(connection, 1, query);
            Cv reader = command.Vs(context);
            wxa[] columns = reader.Ya();
            results.p(table, columns);
            while (reader.YJ())
            {
                kow row = new kow();
                for (int index = 0; index < columns.Length; index++)
                {
                    object value = reader.YP(index);
                    if (value != null)
                    {
                        value = value.ToString();
                    }
                    row.Add(value);
                }
                results.r(table, row);
            }
        }

        /// <summary>
        /// Reads source rows for UPDATE and DELETE. Only names accepted by wvw.f are allowed, so
        /// client-side views and remote tables are rejected here. lj errors pass through and other
        /// errors are wrapped.
        /// </summary>
        private Md GetSourceRows(wji source)
        {
            Mo results = connection.QX();
            string sourceName = S(source);
            Md rows;
            try
            {
                if(!wvw.f(sourceName))
                {
                    throw new lj("GoogleBigQuery", "DML on local views or remote tables only supported for INSERT");
                }
                rows = results.N(new wjq(sourceName));
            }
            catch (lj)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new lj("GoogleBigQuery", "Could not get bulk DML source rows: " + Uv.Rx(ex), ex);
            }
            return rows;
        }

        /// <summary>
        /// Project and dataset on the statement's table take precedence over the DataProjectId and
        /// DatasetId settings. aoF.q then produces the three parts used for the resolved table.
        /// </summary>
        private wjq ResolveTargetTable()
        {
            wjq table = statement.M().hT();
            string projectId = settings.nB("DataProjectId");
            string datasetId = settings.nB("DatasetId");
            if (!Uv.QK(table.l()))
            {
                projectId = table.l();
            }
            if (!Uv.QK(table.f()))
            {
                datasetId = table.f();
            }
            string[] parts = aoF.q(projectId, datasetId, table.U(), false);
            wjq result = new wjq(parts[0], parts[1], parts[2]);
            return result;
        }

        /// <summary>
        /// Finds the target dataset among the project's datasets by exact, case-sensitive id and
        /// returns its "other:region" attribute. If nothing matches, it throws "Could not find
        /// target dataset".
        /// </summary>
        private string GetRegion(wjq table)
        {
            wpa[] datasets;
            try
            {
                datasets = connection.Ym(table.l());
                foreach (wpa dataset in datasets)
                {
                    if (dataset.k().Equals(table.f()))
                    {
                        return dataset.hh("other:region");
                    }
                }
            }
            catch (lj)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new lj("GoogleBigQuery", "Could not determine region of bulk temporary table: " + Uv.Rx(ex), ex);
            }
            throw new lj("GoogleBigQuery", "Could not find target dataset " + table.f());
        }

        /// <summary>
        /// Builds the MERGE ON clause. Each chosen column compares the target's column with the
        /// temporary table's flattened column, and each comparison is combined with the previous
        /// one. For columns a and b the result is (a cmp a_flat) combined with (b cmp b_flat). It
        /// returns null when no column qualifies.
        /// </summary>
        private wbg BuildJoinCondition(wjq target, wjq tempTarget, My mapping, bool keysOnly)
        {
            wbg condition = null;
            foreach (wxa column in mapping.P)
            {
                if (keysOnly && !column.Z())
                {
                    continue;
                }
                wRk targetColumn = new wRk(target, column.x());
                wRk tempColumn = new wRk(tempTarget, this.FlattenName(column.x()));
                wbR equality = new wbR(targetColumn, wgd.c, tempColumn);
                if (condition == null)
                {
                    condition = equality;
                }
                else
                {
                    condition = new wbt(condition, wRR.m, equality);
                }
            }
            wbg result = condition;
            return result;
        }

        /// <summary>
        /// Turns the MERGE tree into query text with the stored mappings and the target's project
        /// and dataset. Any error is wrapped in an lj.
        /// </summary>
        private string BuildMergeQuery(wRd merge, wjq target)
        {
            try
            {
                esw builder = new esw(wtx.p((be)new ann()));
                builder.I(mappings);
                builder.D(new wMa(connection));
                builder.p(target.l());
                builder.U(target.f());
                builder.E(merge);
                return builder.M();
            }
            catch (Exception ex)
            {
                throw new lj("GoogleBigQuery", "Could not build a MERGE statement: " + Uv.Rx(ex), ex);
            }
        }

        /// <summary>
        /// Writes one result row for the UPDATE or DELETE. It is a failure row when error is set.
        /// Otherwise it is an action row whose count comes from the second response entry's
        /// "affectedrows", or "0" when fewer than two entries came back. The first entry's job id
        /// and location are added when present, otherwise empty strings.
        /// </summary>
        private void ReportResult(kdZ[] response, lj error, string action)
        {
            Mo results = connection.QX();
            string affectedRows = "0";
            string jobId = response != null && response.Length > 0
            ? response[0].nB("jobReference_jobId")
            : "";
            string location = response != null && response.Length > 0
            ? response[0].nB("jobReference_location")
            : "";
            kow row;
            if (error != null)
            {
                row = aZj.w("Bulk operation failed during MERGE over temp table", Uv.Rx(error));
            }
            else
            {
                if (response.Length < 2)
                {
                    row = aZj.l(action, "0");
                }
                else
                {
                    affectedRows = response[1].nB("affectedrows");
                    row = aZj.l(action, affectedRows);
                }
            }
            row.Add(jobId);
            row.Add(location);
            try
            {
                results.r(Mo.u, row);
            }
            catch (Exception ex)
            {
                throw new lj("BigQuery", Uv.Rx(ex), ex);
            }
            // The affected row count is also published as "@affectedrows". It stays "0" on failure
            // or when the count was not returned.
            connector.WR("@affectedrows", affectedRows ?? "");
            connector.gQ();

        }

        /// <summary>
        /// Returns the source's name, or an empty string when there is no source, as for a VALUES
        /// insert.
        /// </summary>
        public static string S(wtq source)
        {
            string name;
            if (source != null)
            {
                name = source.S();
            }
            else
            {
                name = "";
            }
            return name;
        }

        /// <summary>
        /// Accepts names that wvw.f recognises or that aZx.l recognises. q treats the second group
        /// as client-side views.
        /// </summary>
        public static bool t(string name)
        {
            return (wvw.f(name)
            || aZx.l(name));
        }
    }
}
