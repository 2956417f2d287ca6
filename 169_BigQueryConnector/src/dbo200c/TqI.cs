/*
 * Runs one BigQuery request by choosing an execution path and filling the request with the
 * settings that path needs. A "rows@next" token is decoded first, and a storage continuation
 * returns right away. Otherwise table schemas are gathered and given to eih. The operation then
 * picks the path: a rewritten DML query, a read (direct table read, job polling or default query,
 * each optionally through a storage stream) or an INSERT loaded from a temp table by a streaming
 * or batch loader. The field l carries the job id from token parsing or job results into
 * StartStorageRead.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography;
using System.Threading;
namespace dbo200c
{
    /// <summary>
    /// Overrides Tce.YZ and reads the inherited state it works on (eii, eih, eie, M, v, s, r, f, Y,
    /// eig, base.c). The object chosen for the request is left in r, and r is cleared when a
    /// storage read or a loader handles the request instead.
    /// </summary>
    class TqI : Tce
    {
        /// <summary>
        /// Starts as "noJob" and is replaced by a job id from a page token or from job results.
        /// StartStorageRead treats "noJob" the same as an id that passes DZ.Kn, and either one
        /// turns DirectReadMode on.
        /// </summary>
        internal string l = "noJob";
        /// <summary>
        /// True when NIx.b accepts the name, or when DZ.tn matches it against one of four fixed
        /// names. The Post path tests NIx.b first, so its second branch is reached only for the
        /// four fixed names.
        /// </summary>
        private bool IsSystemTable(string tableName)
        {
            bool isSystem = NIx.b(tableName) || DZ.tn(tableName, "Projects") || DZ.tn(tableName, "Datasets") || DZ.tn(tableName, "PartitionsList") || DZ.tn(tableName, "PartitionsValues");
            return isSystem;
        }
        /// <summary>
        /// Handles the request in order: page-token continuation, schema collection, handing
        /// settings to eih, and then one branch by operation. A DML branch is tried first, then Get
        /// or passthrough reads, then Post inserts. Any other operation throws.
        /// </summary>
        protected internal override void YZ(fvP request)
        {
            Yr logger = M.DR();
            bool passthrough = DZ.th(request.Kf(""), false);
            bool useLegacySql = DZ.th(request.Kf("useLegacySQL"), true);
            string insertStrategy = request.Kf("InsertStrategy");
            fNL<string, eN> schemas = new fNL<string, eN>();
            // The storage path defaults on, but Jx.v(s) can turn it off before any branch reads
            // the flag.
            bool useStorageApi = DZ.th(request.Kf("UseStorageAPI"), true);
            if (Jx.v(s))
            {
                useStorageApi = false;
            }
            // T() runs before the token is inspected, so it applies to continued and fresh
            // requests alike.
            T();
            if (!DZ.Kn(request.Kf("rows@next")))
            {
                string nextPageToken = request.Kf("rows@next");
                // Tokens with the "storage|" prefix continue a stream read. Any other token
                // carries a job id, a page token and a region.
                if (nextPageToken.StartsWith("storage|"))
                {
                    // With no eif, T(nextPageToken) handles the whole token. Otherwise the token
                    // is split and the read resumes from it.
                    if (eif == null)
                    {
                        T(nextPageToken);
                    }
                    else
                    {
                        // The token must split into exactly three parts. For example,
                        // "storage|streamA|500" gives stream streamA and starting row 500, with 0
                        // passed to DZ.tM as its fallback.
                        string[] storageTokenParts = DZ.ht(nextPageToken, '|');
                        if (storageTokenParts.Length != 3)
                        {
                            throw new Bu("GoogleBigQuery", "Invalid Storage API page token: " + nextPageToken);
                        }
                        long startingRow = DZ.tM(storageTokenParts[2], 0);
                        // When eif.ie() holds, H resumes the named stream at the parsed row.
                        // Otherwise w() is called and the row is not used.
                        if (eif.ie())
                        {
                            this.H(storageTokenParts[1], startingRow);
                        }
                        else
                        {
                            this.w();
                        }
                    }
                    // A storage continuation skips schema collection, query translation and branch
                    // selection entirely.
                    return;
                }
                else
                {
                    // The parts are read by position as job id, page token and region, so the
                    // token needs at least three parts.
                    string[] tokenParts = DZ.hM(nextPageToken, "|");
                    l = tokenParts[0];
                    // The job id is also stored in l so that job polling and StartStorageRead see
                    // the continued job.
                    request.OY("jobId", l);
                    request.OY("PageToken", tokenParts[1]);
                    request.OY("Region", tokenParts[2]);
                }
            }
            try
            {
                // For MERGE the target comes from eii.I().k(). For other statements it comes from
                // eii.u().
                bool needsSchema = false;
                NPT targetTable;
                if (eii.T() == NIY.Merge)
                {
                    targetTable = eii.I().k();
                }
                else
                {
                    targetTable = eii.u();
                }
                if (!passthrough && targetTable != null)
                {
                    // A schema is loaded for an NSL target, or for any target when standard SQL is
                    // in use. Passthrough never loads one here.
                    needsSchema = targetTable is NSL || !useLegacySql;
                }
                if (needsSchema)
                {
                    schemas = M.DX(targetTable);
                }
                // For INSERT ... SELECT whose source table name passes the NIx.b check as false,
                // every key of the source's schema map is added to schemas as well, so translation
                // sees both tables.
                bool hasInsertSelect = eii.T() == NIY.Insert && eii.JJ().H() != null;
                NSL sourceSelect = hasInsertSelect ? eii.JJ().H() : null;
                if (sourceSelect != null && sourceSelect.UQ() != null && !NIx.b(sourceSelect.UQ().S()))
                {
                    fNL<string, eN> sourceSchemas = M.DX(eii.JJ().H());
                    fwv keys = sourceSchemas.v();
                    while (keys.sG())
                    {
                        string key = (string)keys.sD();
                        schemas.L(key, sourceSchemas.E(key));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading schemas is wrapped in Du with a fixed prefix, so
                // callers see one error type.
                throw new Du("Get table schema failed, " + foD.r(ex));
            }
            request.OY("TableId", request.Kf("Table"));
            // Project and dataset are filled from the parsed table name only when the request's
            // own values fail the DZ.Kn check and the name parts pass it.
            if (!passthrough && eii.u().UQ() != null)
            {
                NIN tableName = eii.u().UQ().a();
                if (DZ.Kn(request.Kf("ProjectId")) && !DZ.Kn(tableName.v()))
                {
                    request.OY("ProjectID", tableName.v());
                }
                if (DZ.Kn(request.Kf("DatasetId")) && !DZ.Kn(tableName.E()))
                {
                    request.OY("DatasetId", tableName.E());
                }
            }
            // schemas, the InsertPartitionFilter flag (false by default) and eij are handed to eih
            // before any eih translation call below, which depends on them.
            eih.T(schemas);
            eih.E(DZ.th(request.Kf("InsertPartitionFilter"), false));
            eih.y(eij);
            // && binds tighter than ||, so DML needs standard SQL and no passthrough, plus one of:
            // Post with the "dml" strategy, Delete, Merge or Create. For example, Delete under
            // legacy SQL gives false and ends in the Delete branch, which throws.
            bool useDml = !useLegacySql && !passthrough && (insertStrategy.Equals("dml") && eie.Equals("Post") || (eie.Equals("Delete") || eie.Equals("Merge")) || eie.Equals("Create"));
            if (useDml)
            {
                NPT statementTable = eii.u();
                if (statementTable == null)
                {
                    throw THS.c("GoogleBigQueryAdoSysData", "The operation '{0}' is not supported for Google BigQuery.", eie);
                }
                // Only the four listed statement kinds continue; any other kind throws.
                switch (eii.T())
                {
                    case NIY.Insert:
                    case NIY.Delete:
                    case NIY.Update:
                    case NIY.Merge:
                        break;

                    default:
                        throw new Bu("GoogleBigQuery", "Only INSERT, UPDATE and DELETE DML statements are supported");
                }
                // Request values are preferred, and the statement table's name parts are used when
                // DZ.Kn holds for them.
                string projectId = DZ.tE(request.Kf("ProjectId"), "");
                string datasetId = DZ.tE(request.Kf("DatasetId"), "");
                string destinationTable = statementTable.UQ().S();
                if (DZ.Kn(projectId))
                {
                    projectId = statementTable.UQ().v();
                }
                if (DZ.Kn(datasetId))
                {
                    datasetId = statementTable.UQ().E();
                }
                request.OY("ProjectId", projectId);
                request.OY("DatasetId", datasetId);
                request.OY("DestinationTable", destinationTable);
                // eih.a builds the query text. The call is forced to standard SQL and interactive
                // priority, whatever the connection setting.
                request.OY("Query", eih.a(M, v, eii));
                request.OY("useLegacySql", "false");
                request.OY("priority", "INTERACTIVE");
                // f and eig are read from eih only after eih.a has run, so this order must be
                // kept.
                this.f = eih.E();
                eig = eih.m();
                if (logger != null)
                {
                    logger.BD(2, "[BigQuery] ", "Finished translating input query into BigQuery syntax.");
                    logger.Q(2, "[BigQuery] ", "Normalized input query: [{0}].", new string[]
                    {
                        eii.u().ToString()
                    });
                    logger.Q(2, "[BigQuery] ", "Output query: [{0}].", new string[]
                    {
                        request.Kf("Query")
                    });
                }
                r = new THe();
            }
            else if (eie.Equals("Get") || passthrough)
            {
                // eih.c builds the query only when the request's Query passes the DZ.Kn check, so
                // a supplied Query is sent as given.
                if (DZ.Kn(request.Kf("Query")))
                {
                    request.OY("Query", eih.c(M, eii, Tce.a(M), s));
                    if (logger != null)
                    {
                        logger.BD(2, "[BigQuery] ", "Finished translating input query into BigQuery syntax.");
                        // A passthrough statement may have no normalized form, so the raw text
                        // from eii.F() is logged instead.
                        if (eii.u() != null)
                        {
                            logger.Q(2, "[BigQuery] ", "Normalized input query: [{0}].", new string[]
                            {
                                eii.u().ToString()
                            });
                        }
                        else
                        {
                            logger.Q(2, "[BigQuery] ", "Input query - Not normalized: [{0}].", new string[]
                            {
                                eii.F()
                            });
                        }
                        logger.Q(2, "[BigQuery] ", "Output query: [{0}].", new string[]
                        {
                            request.Kf("Query")
                        });
                    }
                }
                // Aliases from eih are written as indexed MappedAliases entries 0, 1, 2 and so on.
                Nkw<string> mappedAliases = eih.L();
                if (mappedAliases != null)
                {
                    for (int index = 0; index < mappedAliases.UK(); index++)
                    {
                        request.DC("MappedAliases", mappedAliases.th(index), index);
                    }
                }
                // Type overrides and key columns from eih are added only when JobId passes the
                // DZ.Kn check.
                if (DZ.Kn(request.Kf("JobId")))
                {
                    fNL<string, string> typeOverrides = eih.b();
                    if (typeOverrides != null)
                    {
                        // One counter indexes both keys, so TypeOverrideAlias and TypeOverrideType
                        // at the same index form a pair. Two overrides give pairs 0 and 1.
                        int index = 0;
                        fwv aliases = typeOverrides.v();
                        while (aliases.sG())
                        {
                            string alias = (string)aliases.sD();
                            request.DC("TypeOverrideAlias", alias, index);
                            request.DC("TypeOverrideType", typeOverrides.E(alias), index);
                            index++;
                        }
                    }
                    // Only the keys of this map are written. Its values are not used.
                    fNL<string, string> keyColumns = eih.H();
                    if (keyColumns != null)
                    {
                        int index = 0;
                        fwv keys = keyColumns.v();
                        while (keys.sG())
                        {
                            string keyColumn = (string)keys.sD();
                            request.DC("KeyColumns", keyColumn, index);
                            index++;
                        }
                    }
                }
                // Lists held by v are copied in at indices 0 to count-1, the same index range used
                // by the eih lists above.
                if (v.KU("MappedAliases") != 0)
                {
                    int count = v.KU("MappedAliases");
                    for (int index = 0; index < count; index++)
                    {
                        request.DC("MappedAliases", v.le("MappedAliases", index), index);
                    }
                }
                if (v.KU("KeyColumns") != 0)
                {
                    int count = v.KU("KeyColumns");
                    for (int index = 0; index < count; index++)
                    {
                        request.DC("KeyColumns", v.le("KeyColumns", index), index);
                    }
                }
                // TypeOverrideType is read with the alias count, so v must hold both lists at
                // equal length.
                if (v.KU("TypeOverrideAlias") != 0)
                {
                    int count = v.KU("TypeOverrideAlias");
                    for (int index = 0; index < count; index++)
                    {
                        request.DC("TypeOverrideAlias", v.le("TypeOverrideAlias", index), index);
                        request.DC("TypeOverrideType", v.le("TypeOverrideType", index), index);
                    }
                }
                if (!DZ.Kn(v.Kj("ColumnKeyIndex")))
                {
                    request.OY("ColumnKeyIndex", request.Kf("ColumnKeyIndex"));
                }
                // eih.J chooses direct reading from the statement and the storage flag. The choice
                // is recorded on eih with H.
                bool useDirectRead = eih.J(eii, useStorageApi);
                eih.H(useDirectRead);
                // For non-passthrough reads without a ColumnKeyIndex, the index is derived from
                // the final query text.
                if (DZ.Kn(request.Kf("ColumnKeyIndex")) && !passthrough)
                {
                    request.OY("ColumnKeyIndex", eih.S(request.Kf("Query")));
                }
                // There are three read paths: a direct table read (no passthrough and JobId passes
                // the DZ.Kn check), a job or destination-table read, and a default query read.
                if (!passthrough && DZ.Kn(request.Kf("JobId")) && useDirectRead)
                {
                    // Schemas are loaded again for eii.x() when none were collected earlier.
                    if (schemas.S() == 0)
                    {
                        try
                        {
                            schemas = M.DX(eii.x());
                        }
                        catch (Exception ex)
                        {
                            throw new Du("Get table schema failed, " + foD.r(ex));
                        }
                    }
                    // Y is taken from the statement when g() is present. StartStorageRead later
                    // sends Y as ReadLimit unless Y is -1.
                    if (eii.x().g() != null)
                    {
                        Y = eii.x().y();
                    }
                    // The schema is looked up by the lowercased m() of the table name. Each column
                    // then writes one set of '#'-suffixed keys, in schema order, with SchemaIndex
                    // taken from a lookup by column name.
                    eN tableSchema = schemas.E(eii.u().UQ().m().ToLower());
                    for (int index = 0; index < tableSchema.r(); index++)
                    {
                        Nwq column = tableSchema.r(index);
                        request.OY("SchemaColumnName#", column.o());
                        request.OY("SchemaType#", column.UQ("other:dataType"));
                        request.OY("SchemaMode#", DZ.tE(column.UQ("other:mode"), ""));
                        request.OY("SchemaIndex#", DZ.KU(tableSchema.I(column.o())));
                        // The ancestors are split on ';', and each is written as SchemaArray#. For
                        // example, "a;a.b" writes "a" and then "a.b".
                        string arrayAncestors = column.UQ("other:arrayAncestors");
                        if (!DZ.Kn(arrayAncestors))
                        {
                            string[] ancestors = DZ.hM(arrayAncestors, ";");
                            foreach (string ancestor in ancestors)
                            {
                                request.OY("SchemaArray#", ancestor);
                            }
                        }
                    }
                    if (!DZ.Kn(eii.u().UQ().E()))
                    {
                        request.OY("DatasetId", eii.u().UQ().E());
                    }
                    request.OY("MaxResults", request.Kf("PageSize"));
                    // The storage path passes false so that StartStorageRead may set ProjectId
                    // from the table. Its return value is not checked here.
                    if (useStorageApi)
                    {
                        StartStorageRead(false);
                        r = null;
                    }
                    else
                    {
                        // For a read without the storage API, ProjectId comes from the table name
                        // when that part passes the DZ.Kn check, and TcD is chosen.
                        if (!DZ.Kn(eii.u().UQ().v()))
                        {
                            request.OY("ProjectId", eii.u().UQ().v());
                        }
                        r = new TcD();
                    }
                }
                else if (!DZ.Kn(request.Kf("DestinationTable")) || DZ.th(request.Kf("NeedsLargeResultSet"), false))
                {
                    // This path is taken when a DestinationTable is set or NeedsLargeResultSet is
                    // true. The three destination ids stay null unless the PageToken check leads
                    // into job polling.
                    string destProjectId = null;
                    string destDatasetId = null;
                    string destTableId = null;
                    if (DZ.Kn(request.Kf("PageToken")))
                    {
                        string region;
                        if (!DZ.Kn(request.Kf("DestinationTable")))
                        {
                            // A DestinationTable job is started by running THL with Table set to
                            // it. The first result must carry a JobId, or the call throws.
                            request.OY("Table", request.Kf("DestinationTable"));
                            fvP[] jobResults = v.lW(new THL(), request);
                            if (!DZ.Kn(jobResults[0].Kf("JobId")))
                            {
                                l = jobResults[0].Kf("JobId");
                            }
                            else
                            {
                                throw new Bu("GoogleBigQuerySysData", "No jobId returned from inserting job. Please check logs for more details.");
                            }
                            region = jobResults[0].Kf("Region");
                            string state = jobResults[0].Kf("status_state");
                            // If the job is already done and fJr.x matches state "DONE", any error
                            // reason throws as "reason:message".
                            if (fJr.x(state, "DONE"))
                            {
                                if (!DZ.Kn(jobResults[0].Kf("status_errorResult_reason")))
                                {
                                    throw new Bu("GoogleBigQuerySysData", "Job failure: " + jobResults[0].Kf("status_errorResult_reason") + ":" + jobResults[0].Kf("status_errorResult_message"));
                                }
                            }
                        }
                        else
                        {
                            // Without a DestinationTable, the job id and region come from the
                            // request, which continues an existing job.
                            l = request.Kf("JobId");
                            region = request.Kf("Region");
                        }
                        bool jobDone = false;
                        request.OY("jobId", l);
                        if (!DZ.Kn(region))
                        {
                            request.OY("region", region);
                        }
                        // DZ.z is given 15 as its fallback. The result is multiplied by 1000
                        // before being passed to Tce.E between polls, so 15 becomes 15000.
                        int pollingInterval = DZ.z(request.Kf("PollingInterval"), 15) * 1000;
                        while (!jobDone)
                        {
                            // Each pass calls M.GB(), then fetches the job with THY and records
                            // its destination table ids. The loop ends only when the state matches
                            // DONE or an exception is thrown.
                            M.GB();
                            fvP[] jobResults = v.lW(new THY(), request);
                            if (jobResults.Length <= 0 || jobResults[0] == null)
                            {
                                throw new Bu("GoogleBigQuerySysData", "Unable to get Job '" + l + "' from Google BigQuery.");
                            }
                            destProjectId = jobResults[0].Kf("configuration_query_destinationTable_projectId");
                            destDatasetId = jobResults[0].Kf("configuration_query_destinationTable_datasetId");
                            destTableId = jobResults[0].Kf("configuration_query_destinationTable_tableId");
                            string state = jobResults[0].Kf("status_state");
                            if (fJr.x(state, "DONE"))
                            {
                                if (!DZ.Kn(jobResults[0].Kf("status_errorResult_reason")))
                                {
                                    throw new Bu("GoogleBigQuerySysData", "Job failure: " + jobResults[0].Kf("status_errorResult_reason") + ":" + jobResults[0].Kf("status_errorResult_message"));
                                }
                                jobDone = true;
                                // jobDone is now true, so continue leaves the loop without
                                // waiting.
                                continue;
                            }
                            try
                            {
                                Tce.E(this, pollingInterval);
                            }
                            catch (Exception ex)
                            {
                                // A failure during the wait between polls is rethrown as Bu with
                                // the exception text.
                                throw new Bu("GoogleBigQuerySysData", "Pooling interval interruped:" + DZ.dO(ex));
                            }
                        }
                    }
                    // The storage read targets the job's destination table, so ProjectId,
                    // DatasetId and TableId are replaced by its ids before the columns are
                    // fetched.
                    if (useStorageApi)
                    {
                        request.OY("ProjectId", destProjectId);
                        request.OY("DatasetId", destDatasetId);
                        request.OY("TableId", destTableId);
                        Nwq[] columns;
                        try
                        {
                            columns = M.AC(destProjectId, destDatasetId, destTableId);
                        }
                        catch (Exception ex)
                        {
                            throw new Bu("BigQuery", DZ.dO(ex), ex);
                        }
                        for (int index = 0; index < columns.Length; index++)
                        {
                            Nwq column = columns[index];
                            request.OY("SchemaColumnName#", column.o());
                            request.OY("SchemaType#", column.UQ("other:dataType"));
                            request.OY("SchemaMode#", DZ.tE(column.UQ("other:mode"), ""));
                            // Here SchemaIndex is the column's position in the fetched list,
                            // unlike the direct-read branch, which looks the position up by name.
                            request.OY("SchemaIndex#", DZ.KU(index));
                            string arrayAncestors = column.UQ("other:arrayAncestors");
                            if (!DZ.Kn(arrayAncestors))
                            {
                                string[] ancestors = DZ.hM(arrayAncestors, ";");
                                foreach (string ancestor in ancestors)
                                {
                                    request.OY("SchemaArray#", ancestor);
                                }
                            }
                        }
                        // Passing true keeps the ProjectId set just above. A false result, which
                        // means the storage format is unsupported, falls back to THg paging with
                        // PageSize.
                        bool storageStarted = StartStorageRead(true);
                        if (storageStarted)
                        {
                            r = null;
                        }
                        else
                        {
                            request.OY("MaxResults", request.Kf("PageSize"));
                            r = new THg();
                        }
                    }
                    else
                    {
                        request.OY("MaxResults", request.Kf("PageSize"));
                        r = new THg();
                    }
                }
                else
                {
                    // On the default path, Table is filled from the name given by eih.a(eii) when
                    // it passes the DZ.Kn check.
                    if (DZ.Kn(request.Kf("Table")))
                    {
                        request.OY("Table", eih.a(eii).S());
                    }
                    if (useStorageApi)
                    {
                        // Storage reads use a 1000 ApiTimeout, ask for async and take MaxResults
                        // from StorageThreshold rather than PageSize.
                        request.OY("ApiTimeout", "1000");
                        request.OY("PreferAsync", "true");
                        request.OY("MaxResults", request.Kf("StorageThreshold"));
                    }
                    else
                    {
                        request.OY("MaxResults", request.Kf("PageSize"));
                    }
                    // THo is chosen when JobId passes the DZ.Kn check, and THg otherwise.
                    if (DZ.Kn(request.Kf("JobId")))
                    {
                        r = new THo();
                    }
                    else
                    {
                        r = new THg();
                    }
                }
            }
            else if (eie.Equals("Post"))
            {
                // This path serves legacy SQL or non-dml strategies, and it accepts INSERT only.
                if (eii.T() != NIY.Insert)
                {
                    throw new Bu("GoogleBigQuery", "Only INSERT is allowed when using UseStreamingInserts or UseLegacySQL");
                }
                AZ tempTables = M.GD();
                // dropTempTable is set only when this method itself creates ViewLoadTable or
                // DataLoadTable. Those are the only tables dropped at the end.
                bool dropTempTable = false;
                string sourceTable = eih.r(eii.u());
                // The source name from eih.r must pass the DZ.Kn check or satisfy IsSystemTable,
                // or the call throws.
                if (!(DZ.Kn(sourceTable) || IsSystemTable(sourceTable)))
                {
                    throw new Bu("GoogleBigQuery", "Using INSERT SELECT in UseStreamingInserts mode requires that you select from a #TEMP table");
                }
                Ac sourceData = null;
                NPv<NPY> sourceColumns = null;
                try
                {
                    if (NIx.b(sourceTable))
                    {
                        // A source accepted by NIx.b is read from the temp tables as it is, and
                        // this branch never sets it for dropping.
                        sourceData = DZ.Kn(sourceTable) ? null : tempTables.v(new NIN(sourceTable));
                    }
                    else if (IsSystemTable(sourceTable))
                    {
                        // For the four fixed names, the rows are first loaded into a temp table
                        // named ViewLoadTable. Its columns come from eih.g.
                        dropTempTable = true;
                        sourceTable = "ViewLoadTable";
                        NIN viewTable = new NIN(sourceTable);
                        try
                        {
                            // An existing ViewLoadTable is passed to L first. Any exception there
                            // is ignored so the load can still go ahead.
                            if (tempTables.c(viewTable))
                            {
                                tempTables.L(viewTable);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        eih.o(M, v, eii, tempTables, viewTable);
                        sourceColumns = eih.g(eii);
                        sourceData = tempTables.v(viewTable);
                    }
                }
                catch (Exception ex)
                {
                    throw new Du(foD.r(ex));
                }
                Tcc loader;
                if (insertStrategy.Equals("streaming"))
                {
                    // The batch size falls back to 2621440 and is kept only within 1 to 10485760.
                    // Any other value, such as 0 or 20000000, becomes 10485760.
                    int batchSize = DZ.z(base.c.Kf("StreamBatchSize"), 2621440);
                    if (!(batchSize <= 10485760 && batchSize > 0))
                    {
                        batchSize = 10485760;
                    }
                    string userConnection = M.DG("_userconnection");
                    // Thread, wait and retry settings come from M.DG, with fallbacks of 5, 2000
                    // and 4.
                    int maxThreads = DZ.z(M.DG("MaxThreads"), 5);
                    int retryWaitTime = DZ.z(M.DG("RetryWaitTime"), 2000);
                    int maxRetries = DZ.z(M.DG("MaximumRequestRetries"), 4);
                    TcZ streamingLoader = new TcZ(v, base.c, this, tempTables, userConnection, maxThreads, retryWaitTime, maxRetries);
                    streamingLoader.L(batchSize);
                    loader = streamingLoader;
                }
                else
                {
                    bool waitForResults = DZ.th(request.Kf("WaitForBatchResults"), false);
                    int timeout = DZ.z(M.DG("Timeout"), 2000);
                    // The batch loader's PollingInterval falls back to 1, unlike the fallback of
                    // 15 on the job-polling path.
                    int batchPollingInterval = DZ.z(request.Kf("PollingInterval"), 1);
                    Tqr batchLoader = new Tqr(v, base.c, tempTables);
                    batchLoader.r(waitForResults);
                    batchLoader.k(timeout);
                    batchLoader.T(batchPollingInterval);
                    loader = batchLoader;
                }
                // The target table's project and dataset parts replace the request values when
                // they pass the DZ.Kn check.
                NIN targetName = eii.u().UQ();
                if (!DZ.Kn(targetName.v()))
                {
                    request.OY("ProjectId", targetName.v());
                }
                if (!DZ.Kn(targetName.E()))
                {
                    request.OY("DatasetId", targetName.E());
                }
                // A source holding rows is loaded directly. Its columns come from the view columns
                // when present, otherwise from the SELECT's list. f is set to true only on this
                // path.
                if (sourceData != null && sourceData.PO() > 0)
                {
                    AH rows = new AH(sourceData, sourceColumns != null ? sourceColumns : eii.JJ().H().UN(), eii.JJ().UN(), eii.JJ().UQ(), M);
                    loader.tl(sourceData, rows);
                    r = null;
                    this.f = true;
                }
                else
                {
                    // With no source rows, including an empty NIx.b source, the INSERT's VALUES
                    // are loaded into a fresh DataLoadTable and sent from there.
                    dropTempTable = true;
                    sourceTable = "DataLoadTable";
                    NIN loadTable = new NIN(sourceTable);
                    try
                    {
                        if (tempTables.c(loadTable))
                        {
                            tempTables.L(loadTable);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    NPv<NPY> columnList;
                    try
                    {
                        NIN tableName = eih.a(eii);
                        // The target's columns are fetched by project, dataset and table name.
                        // They define the temp table's layout.
                        Nwq[] tableColumns = Av.V(M, tableName.v(), tableName.E(), tableName.S());
                        LoadInsertValues(eii, tableColumns, tempTables, loadTable);
                        sourceData = tempTables.v(loadTable);
                        columnList = eii.u().UN();
                        // An INSERT without a column list falls back to every table column, in
                        // table order.
                        if (columnList.E() == 0)
                        {
                            columnList = new NPv<NPY>();
                            foreach (Nwq column in tableColumns)
                            {
                                columnList.Add(new Nxv(column.o()));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Du(foD.r(ex));
                    }
                    AH rows = new AH(sourceData, columnList, columnList, eii.JJ().UQ(), M);
                    loader.tl(sourceData, rows);
                    r = null;
                }
                // By this point sourceTable names ViewLoadTable or DataLoadTable, so a temp table
                // the caller supplied is never dropped.
                if (dropTempTable)
                {
                    try
                    {
                        tempTables.y(sourceTable);
                    }
                    catch (Exception ex)
                    {
                        throw new Du(foD.r(ex));
                    }
                }
            }
            else if (eie.Equals("Delete"))
            {
                // Delete reaches this branch only when the DML condition failed, for example under
                // legacy SQL.
                throw THS.c("GoogleBigQueryAdoSysData", "It doesn't support operation '{0}' in Legacy SQL, please use Standard SQL.", eie);
            }
            else
            {
                // Every other operation that reaches this point throws the same message as Delete.
                throw THS.c("GoogleBigQueryAdoSysData", "It doesn't support operation '{0}' in Legacy SQL, please use Standard SQL.", eie);
            }
        }
        /// <summary>
        /// Copies the literal rows of an INSERT ... VALUES into table. It creates the table with
        /// the given columns and adds one fwx per VALUES row, with slots sized to the column count.
        /// It does nothing when statement.JJ() is null.
        /// </summary>
        private void LoadInsertValues(NSJ statement, Nwq[] columns, AZ tempTables, NIN table)
        {
            if (statement.JJ() == null)
            {
                return;
            }
            tempTables.c(table, columns);
            NPv<NPY> insertColumns = statement.u().UN();
            // statement.u() is cast to NxJ to reach the VALUES rows, so this requires a VALUES
            // insert.
            NPv<NPe[]> valueRows = ((NxJ)statement.u()).S();
            for (int rowIndex = 0; rowIndex < valueRows.E(); rowIndex++)
            {
                NPe[] values = valueRows.u(rowIndex);
                fwx row = new fwx();
                row.r(columns.Length);
                int valueIndex = 0;
                foreach (NPe value in values)
                {
                    NIv literal = value.jB();
                    string text;
                    // NIw.getnull literals become null text. Any other literal is rendered with
                    // r(null).
                    if (literal.d() == NIw.getnull)
                    {
                        text = null;
                    }
                    else
                    {
                        text = literal.r(null);
                    }
                    // With a column list, value i goes to the table column that DZ.tn matches with
                    // insert column i. For INSERT (b, a) VALUES (1, 2) on columns [a, b], slot 1
                    // gets "1" and slot 0 gets "2". A name with no match is dropped.
                    if (insertColumns.E() > 0)
                    {
                        string columnName = insertColumns.u(valueIndex).E();
                        for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++)
                        {
                            if (DZ.tn(columns[columnIndex].o(), columnName))
                            {
                                row.k(columnIndex, text);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Without a column list, values are placed by position.
                        row.k(valueIndex, text);
                    }
                    valueIndex++;
                }
                tempTables.d(table, row);
            }
        }
        /// <summary>
        /// Prepares base.c for a storage read, runs Tcr and feeds its leading schema entries to v.
        /// It then starts the first stream it returns. It returns false only when the error says
        /// the storage format is unsupported. Other Bu errors are rethrown.
        /// </summary>
        private bool StartStorageRead(bool projectSet)
        {
            NIN table = eii.x().UQ();
            bool useLegacySql = DZ.th(base.c.Kf("useLegacySQL"), true);
            // THB.g splits TableId into parts. Index 0 serves as the project fallback and index 1
            // as the dataset fallback.
            string[] tableParts = THB.g(null, null, base.c.Kf("TableId"), useLegacySql);
            // BillingProjectId is taken in order from the request's ProjectId, the table's project
            // and the TableId project part. If none passes the DZ.Kn check, the call throws.
            if (!DZ.Kn(base.c.Kf("ProjectId")))
            {
                base.c.OY("BillingProjectId", base.c.Kf("ProjectId"));
            }
            else if (!DZ.Kn(table.v()))
            {
                base.c.OY("BillingProjectId", table.v());
            }
            else if (!DZ.Kn(tableParts[0]))
            {
                base.c.OY("BillingProjectId", tableParts[0]);
            }
            else
            {
                throw new Bu("BigQuery", "Could not discover billing project. Either ProjectId must be set or the table must contain a project ID");
            }
            // Callers that have already set ProjectId pass true so that it is not replaced.
            if (!projectSet)
            {
                if (!DZ.Kn(table.v()))
                {
                    base.c.OY("ProjectId", table.v());
                }
                else if (!DZ.Kn(tableParts[0]))
                {
                    base.c.OY("ProjectId", tableParts[0]);
                }
            }
            if (DZ.Kn(base.c.Kf("DatasetId")))
            {
                base.c.OY("DatasetId", tableParts[1]);
            }
            if (Y != -1)
            {
                base.c.OY("ReadLimit", Y.ToString());
            }
            // DirectReadMode is true when l passes the DZ.Kn check or still holds "noJob". It is
            // false after a real job id has been stored.
            bool directRead = DZ.Kn(l) || DZ.tn(l, "noJob");
            base.c.OY("DirectReadMode", directRead ? "true" : "false");
            bool started;
            fvP[] results;
            try
            {
                results = v.lW(new Tcr(), base.c);
            } catch (Bu ex) {
                // Only this message turns into a false result, which lets callers fall back to THg
                // paging.
                if (DZ.dO(ex).Contains("the table has a storage format that is not supported"))
                {
                    started = false;
                    return started;
                }
                throw;
            }
            int index;
            bool isSchema;
            // Leading results marked @isschema are passed to v.iO().iA, each followed by v.ij().
            // The loop stops at the first unmarked result.
            for (index = 0; index < results.Length; index++)
            {
                isSchema = !DZ.Kn(results[index].Kf("@isschema"));
                if (!isSchema)
                {
                    break;
                }
                v.iO().iA(results[index]);
                v.ij();
            }
            // The first unmarked result names the stream, which is then opened from row 0. If
            // every result is a schema entry, no stream starts, yet the method still returns true.
            if (index < results.Length)
            {
                string streamName = results[index].Kf("StorageStreamName");
                base.c.OY("StorageStreamName", streamName);
                base.c.OY("StartingRow", "0");
                u(new TcN());
                this.H(streamName, 0L);
            }
            started = true;
            return started;
        }
    }
}
