/*
 * Runs a BigQuery query or table read and pages through its results, either through job result
 * pages or through Storage API read sessions, and resumes that work after an interruption.
 * Initialize loads flags and collaborators, PrepareQuery or PrepareTableRead picks the reader, and
 * StartJob hands off to WaitForJob, which polls the job and then opens a read session or falls
 * back to job result pages. At each stage an Exx record numbered 1 to 6 is stored through ekp, and
 * page tokens pushed to pageProvider let ResumePaging rebuild the state on a later call. The
 * fields, the ekq attributes and the storage reader in base.r are shared by all the methods, so
 * later methods rely on attributes that earlier steps wrote.
 */
namespace dbo230h
{
    using dbo97e;
    using System;
    using zpCSN070;

    /// <summary>
    /// Query and table reader whose methods all read and write the shared attribute set ekq;
    /// Initialize must run first because it sets the logger, the flags and pageProvider.
    /// </summary>
    internal class EWS : Exu
    {
        /// <summary>
        /// May stay null, so every log call checks it first.
        /// </summary>
        internal Px logger;
        /// <summary>
        /// Receives the next-page tokens: "bqretry|n" for retry stages, "storage|stream|page" for
        /// Storage API pages.
        /// </summary>
        protected SEm pageProvider;
        protected bool useStorageApi;
        protected bool queryPassthrough;
        protected bool useLegacySql;
        protected bool unnestData;
        /// <summary>
        /// "noJob" marks that no job has been started; CreateReadSession treats it like an empty id
        /// when it picks the default DirectReadMode.
        /// </summary>
        protected string jobId = "noJob";

        /// <summary>
        /// Splits GoogleBigQueryOptions on commas into key/value pairs. For example
        /// "gbqoA=1,gbqoB=2" gives two entries, while "foo=1" or a part that splits into more or
        /// fewer than two pieces throws.
        /// </summary>
        protected static hlD<string, string> ParseOptions(OC e)
        {
            hlD<string, string> list = new hlD<string, string>();
            string[] valueChars = aa.BR(e.fD("GoogleBigQueryOptions"), ",");
            // An empty first element means no options, so an empty list is returned.
            if ((valueChars != null) && !aa.SZ(valueChars[0]))
            {
                foreach (string text in valueChars)
                {
                    string[] strArray2 = aa.BR(text, "=");
                    if ((strArray2.Length != 2) || !strArray2[0].StartsWith("gbqo"))
                    {
                        throw new PP("GoogleBigQueryConnection", "Invalid Option specified: " + text);
                    }
                    list.k(strArray2[0], strArray2[1]);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns "responseTooLarge" as soon as any error reason equals it; otherwise it returns
        /// the first reason that aa.SZ does not treat as empty. For example reasons [invalid,
        /// responseTooLarge] give responseTooLarge, and [invalid, quotaExceeded] give invalid. It
        /// returns null when there are no reasons.
        /// </summary>
        protected string GetErrorReason(Kqf e)
        {
            string[] strArray = e.CL("status_error*_reason");
            string str = null;
            foreach (string str2 in strArray)
            {
                string reason = e.Ca(str2);
                if (aa.SZ(str))
                {
                    str = reason;
                }
                if ("responseTooLarge".Equals(reason))
                {
                    return reason;
                }
            }
            return str;
        }

        /// <summary>
        /// Passthrough queries, and tables with no xe, get null values; other cases pass xe's Y and
        /// U to Exu.I.
        /// </summary>
        protected void ApplyDefaultDataset()
        {
            SOi xe;
            if (queryPassthrough || (base.x.c().xe() == null))
            {
                Exu.I(ekq, null, null);
            }
            else
            {
                xe = base.x.c().xe().nT();
                Exu.I(ekq, xe.Y(), xe.U());
            }
        }

        /// <summary>
        /// Reads of AWS or Azure regions always end in an exception. The message depends on
        /// useStorageApi.
        /// </summary>
        protected void CheckRegion(string e)
        {
            if (e.StartsWith("aws-") || e.StartsWith("azure-"))
            {
                // Tries the EKj call with the job id and region first and ignores any PP it
                // throws, so that the specific error below is what the caller sees.
                try
                {
                    ekq.nD("JobId", jobId);
                    ekq.nD("Region", e);
                    ekp.Dp(new EKj(), ekq);
                }
                catch (PP)
                {
                }
                if (useStorageApi)
                {
                    throw new PP("GoogleBigQuery", "UseStorageAPI=true is not supported when reading tables stored in AWS or Azure.");
                }
                throw new PP("GoogleBigQuery", "DestinationTable cannot write to a table in an AWS or Azure dataset.");
            }
        }

        /// <summary>
        /// The order matters: queryPassthrough is written back into ekq, and both useLegacySql and
        /// useStorageApi default to true when their attributes are missing.
        /// </summary>
        protected void Initialize()
        {
            this.logger = eks.fa();
            queryPassthrough = jD.Tn(ekp);
            ekq.nD("QueryPassthrough", aa.Sb(queryPassthrough));
            this.useLegacySql = aa.Pg(ekq.Ca("useLegacySQL"), true);
            useStorageApi = aa.Pg(ekq.Ca("UseStorageAPI"), true);
            pageProvider = (SEm)ekp.Cx("PAGEPROVIDER");
        }

        /// <summary>
        /// Returns true when this call has already prepared the reading (or closed it), and false
        /// when the caller must run its normal query path. An empty token or a "bqretry|" token
        /// restores the stored Exx stage; a "storage|" token continues a read session; any other
        /// token is treated as "jobId|pageToken|region|rowPosition".
        /// </summary>
        protected bool ResumePaging()
        {
            string attributeValue = ekq.Ca("rows@next");
            if (aa.SZ(attributeValue) || attributeValue.StartsWith("bqretry|"))
            {
                Exx xx = Exx.W(ekp);
                // There is no stored stage, so the caller starts from scratch.
                if (xx == null)
                {
                    return false;
                }
                xx.T(ekq);
                switch (xx.d())
                {
                    // Stage 1: the job was inserted but not yet finished. The flags are restored
                    // from the record and polling starts again.
                    case 1:
                        useStorageApi = aa.Pg(ekq.Ca("RetryUseStorageAPI"), true);
                        unnestData = aa.Pg(ekq.Ca("RetryUnnestData"), false);
                        jobId = ekq.Ca("JobId");
                        if (this.logger != null)
                        {
                            this.logger.wq(2, "[BigQuery] ", "Resuming interrupted query: waiting for job to complete");
                        }
                        WaitForJob(useStorageApi, unnestData);
                        break;

                    // Stage 2: the session was being created from a finished job's table, so it is
                    // created again with e=true.
                    case 2:
                        unnestData = aa.Pg(ekq.Ca("RetryUnnestData"), false);
                        if (this.logger != null)
                        {
                            this.logger.wq(2, "[BigQuery] ", "Resuming interrupted query: creating new Storage API session");
                        }
                        CreateReadSession(true, unnestData);
                        break;

                    // Stage 3: the session already existed. Its serialized stream list is rebuilt
                    // by StartReadSession from RetrySessionInfo.
                    case 3:
                    {
                        string str2 = ekq.Ca("RetrySessionInfo");
                        if (this.logger != null)
                        {
                            this.logger.wq(2, "[BigQuery] ", "Resuming interrupted query: reading first page of Storage API session");
                        }
                        StartReadSession(null, str2);
                        break;
                    }
                    // Stage 4: fall back to reading job result pages.
                    case 4:
                        if (this.logger != null)
                        {
                            this.logger.wq(2, "[BigQuery] ", "Resuming interrupted query: reading first page of job results");
                        }
                        V = new EKR();
                        break;

                    case 5:
                        if (this.logger != null)
                        {
                            this.logger.wq(2, "[BigQuery] ", "Resuming interrupted query: creating temporary dataset");
                        }
                        CreateTemporaryDestination();
                        break;

                    // Stage 6: a temporary destination was recorded. Returning false makes the
                    // caller run the query again, this time with that DestinationTable.
                    case 6:
                        if (this.logger != null)
                        {
                            this.logger.wq(2, "[BigQuery] ", "Resuming interrupted query: re-executing with DestinationTable");
                        }
                        return false;
                }
                return true;
            }
            if (attributeValue.StartsWith("storage|"))
            {
                // No live reader is left in base.r, so one is opened again at the row in the
                // token.
                if (base.r == null)
                {
                    ResumeStoragePage(attributeValue);
                    return true;
                }
                string[] textArray = aa.Bg(attributeValue, '|');
                if (textArray.Length != 3)
                {
                    throw new PP("GoogleBigQuery", "Invalid Storage API page token: " + attributeValue);
                }
                // The third token part is the page counter, 0 if it can't be parsed. For example
                // "storage|s1|4" continues stream s1 from 4.
                long num = aa.PB(textArray[2], (long)0);
                // Reads the next page while the reader has more; once it has none, the reader is
                // closed.
                if (base.r.ai())
                {
                    ReadStoragePage(textArray[1], num);
                    return true;
                }
                this.CloseStorageReader();
                return true;
            }
            // Job result paging: the four parts fill jobId, PageToken, Region and RowPosition in
            // that order.
            string[] textArray2 = aa.BR(attributeValue, "|");
            jobId = textArray2[0];
            ekq.nD("jobId", jobId);
            ekq.nD("PageToken", textArray2[1]);
            ekq.nD("Region", textArray2[2]);
            ekq.nD("RowPosition", textArray2[3]);
            return false;
        }

        /// <summary>
        /// e selects the Storage API. In that case V is null, because rows come from the session;
        /// otherwise V is an EEv reader over the table's data project.
        /// </summary>
        protected void PrepareTableRead(bool e, bool g)
        {
            if (!aa.SZ(base.x.c().xe().U()))
            {
                ekq.nD("DatasetId", base.x.c().xe().U());
            }
            ekq.nD("MaxResults", ekq.Ca("PageSize"));
            if (e)
            {
                CreateReadSession(false, g);
                V = null;
            }
            else
            {
                if (!aa.SZ(base.x.c().xe().Y()))
                {
                    ekq.nD("DataProjectId", base.x.c().xe().Y());
                }
                V = new EEv();
            }
        }

        /// <summary>
        /// For Storage API queries, MaxResults is StorageThreshold rather than PageSize, and
        /// ApiTimeout and PreferAsync are set. With no JobId V is EEq, otherwise EKR.
        /// </summary>
        protected void PrepareQuery(bool e)
        {
            if (aa.SZ(ekq.Ca("Table")))
            {
                ekq.nD("Table", o.B(base.x).Q());
            }
            if (e)
            {
                ekq.nD("ApiTimeout", "1000");
                ekq.nD("PreferAsync", "true");
                ekq.nD("MaxResults", ekq.Ca("StorageThreshold"));
            }
            else
            {
                ekq.nD("MaxResults", ekq.Ca("PageSize"));
            }
            if (aa.SZ(ekq.Ca("JobId")))
            {
                V = new EEq();
            }
            else
            {
                V = new EKR();
            }
        }

        /// <summary>
        /// Only the first page (no PageToken) inserts or locates the job; later pages go straight
        /// to WaitForJob, which then skips polling.
        /// </summary>
        protected void StartJob(bool e, bool g)
        {
            string statusValue;
            string regionValue;
            if (aa.SZ(ekq.Ca("PageToken")))
            {
                bool flag = aa.Pg(ekq.Ca(""), false);
                string str = ekq.Ca("DestinationTable");
                // A DML flag or a DestinationTable makes the job get inserted here via EKm;
                // otherwise the JobId and Region already in ekq are used.
                if (flag || !aa.SZ(str))
                {
                    if (flag)
                    {
                        ekq.nD("IsDML", "true");
                    }
                    ekq.nD("Table", ekq.Ca("DestinationTable"));
                    Kqf[] fields = ekp.Dp(new EKm(), ekq);
                    // A missing JobId is fatal, because all the later polling needs it.
                    if (!aa.SZ(fields[0].Ca("JobId")))
                    {
                        jobId = fields[0].Ca("JobId");
                    }
                    else
                    {
                        throw new PP("GoogleBigQuerySysData", "No jobId returned from inserting job. Please check logs for more details.");
                    }
                    regionValue = fields[0].Ca("Region");
                    statusValue = fields[0].Ca("status_state");
                    if (KKa.O(statusValue, "DONE"))
                    {
                        string str4 = this.GetErrorReason(fields[0]);
                        // responseTooLarge is handed to Mu through ekw, G and ekx; Mu schedules a
                        // retry with a temporary destination and returns true, so this method
                        // stops there.
                        if ("responseTooLarge".Equals(str4))
                        {
                            ekw = "TooLarge";
                            G = jobId;
                            ekx = regionValue;
                            if (Mu())
                            {
                                return;
                            }
                        }
                        else if (!aa.SZ(str4))
                        {
                            throw new PP("GoogleBigQuerySysData", "Job failure: " + str4 + ":" + fields[0].Ca("status_errorResult_message"));
                        }
                    }
                }
                else
                {
                    jobId = ekq.Ca("JobId");
                    regionValue = ekq.Ca("Region");
                }
                // CheckRegion runs before polling, so AWS or Azure jobs fail before any results
                // are read.
                CheckRegion(regionValue);
                ekq.nD("jobId", jobId);
                if (!aa.SZ(regionValue))
                {
                    ekq.nD("region", regionValue);
                }
            }
            WaitForJob(e, g);
        }

        /// <summary>
        /// e asks for a Storage API read and g for unnested data. On the first page this polls
        /// until the job is DONE, noting its destination table and statement type. Only SELECT and
        /// SCRIPT statements read results, through a session if possible and through EKR pages
        /// otherwise.
        /// </summary>
        protected void WaitForJob(bool e, bool g)
        {
            string projectName = null;
            string schemaName = null;
            string tableName = null;
            // Starts as "SELECT", so later pages, which skip polling, still go on to read results.
            string str5 = "SELECT";
            if (aa.SZ(ekq.Ca("PageToken")))
            {
                // Stage 1 is stored before polling, so an interruption while waiting resumes here
                // with the same flags.
                Exx xx = new Exx(1);
                xx.l(ekq);
                xx.d("RetryUseStorageAPI", e.ToString());
                xx.d("RetryUnnestData", g.ToString());
                xx.U(ekp);
                bool flag = false;
                string str6 = ekq.Ca("JobId");
                string str7 = ekq.Ca("Region");
                // PollingInterval defaults to 15 and is multiplied by 1000, so the default gives
                // 15000 per wait.
                int count = aa.PP(ekq.Ca("PollingInterval"), 15) * 0x3e8;
                while (!flag)
                {
                    eks.qt();
                    Kqf[] fields = ekp.Dp(new EKt(), ekq);
                    if ((fields.Length > 0) && (fields[0] != null))
                    {
                        string text2 = fields[0].Ca("status_state");
                        // A finished job with no error reason ends the loop. Any reason other than
                        // responseTooLarge, or a responseTooLarge that Mu does not take up, throws
                        // a Job failure.
                        if (KKa.O(text2, "DONE"))
                        {
                            string str8 = this.GetErrorReason(fields[0]);
                            if (aa.SZ(str8))
                            {
                                projectName = fields[0].Ca("configuration_query_destinationTable_projectId");
                                schemaName = fields[0].Ca("configuration_query_destinationTable_datasetId");
                                tableName = fields[0].Ca("configuration_query_destinationTable_tableId");
                                str5 = fields[0].Ca("statistics_query_statementType");
                                flag = true;
                            }
                            else
                            {
                                if (str8.Equals("responseTooLarge"))
                                {
                                    ekw = "TooLarge";
                                    G = str6;
                                    ekx = str7;
                                    if (Mu())
                                    {
                                        return;
                                    }
                                }
                                throw new PP("GoogleBigQuerySysData", "Job failure: " + str8 + ":" + fields[0].Ca("status_errorResult_message"));
                            }
                        }
                        else
                        {
                            // The job is not finished, so the code waits by the interval and polls
                            // again; a failed wait becomes a PP.
                            try
                            {
                                Exu.I(this, count);
                                continue;
                            }
                            catch (Exception exception)
                            {
                                throw new PP("GoogleBigQuerySysData", "Polling interval interrupted: " + aa.KD(exception), exception);
                            }
                        }
                    }
                    else
                    {
                        throw new PP("GoogleBigQuerySysData", "Unable to get Job '" + str6 + "' from Google BigQuery.");
                    }
                }
            }
            // Other statement types, such as DML, produce no result rows to read.
            if (!(aa.PV(str5, "select") || aa.PV(str5, "script")))
            {
                return;
            }
            bool flag2 = false;
            // The schema of the job's destination table is fetched through EWu and stored with
            // u=true, so partition column names stay unchanged, before a session is opened on that
            // table.
            if (e)
            {
                ekq.nD("DataProjectId", projectName);
                ekq.nD("DatasetId", schemaName);
                ekq.nD("TableId", tableName);
                Kqf fs2 = ekp.aV();
                aa.KK(ekq, fs2, true);
                fs2.nD("CatalogName", projectName);
                fs2.nD("SchemaName", schemaName);
                fs2.nD("TableName", tableName);
                Kqf[] meta = ekp.Dp(new EWu(), fs2);
                SetSchemaMeta(null, meta, true);
                flag2 = CreateReadSession(true, g);
            }
            // Runs when Storage API is off, or when the table's format cannot be read through a
            // session. Stage 4 is stored with MaxResults so that a resume reads job pages the same
            // way.
            if (!flag2)
            {
                ekq.nD("MaxResults", ekq.Ca("PageSize"));
                Exx xx = new Exx(4);
                xx.l(ekq);
                xx.I(ekq, "MaxResults");
                xx.U(ekp);
                V = new EKR();
            }
        }

        /// <summary>
        /// e=true reads the job's destination table (DatasetId and TableId already set); e=false
        /// reads the connected table and takes DataProjectId from it. Returns false only for the
        /// unsupported storage format error, so that the caller can fall back to job pages.
        /// </summary>
        protected bool CreateReadSession(bool e, bool g)
        {
            if (!e)
            {
                SOi xe = base.x.k().xe();
                if (!aa.SZ(xe.Y()))
                {
                    ekq.nD("DataProjectId", xe.Y());
                }
            }
            if (aa.SZ(ekq.Ca("DirectReadMode")))
            {
                // Unless set explicitly, DirectReadMode is true for unnested reads or when no real
                // job exists; for example jobId "noJob" gives true.
                bool flag = g || (aa.SZ(jobId) || aa.PV(jobId, "noJob"));
                ekq.nD("DirectReadMode", flag ? "true" : "false");
            }
            Kqf[] list = null;
            if (e)
            {
                // Stage 2 keeps what a resume needs to create this session again.
                Exx xx = new Exx(2);
                xx.l(ekq);
                xx.I(ekq, "DirectReadMode");
                xx.I(ekq, "DatasetId");
                xx.I(ekq, "TableId");
                xx.d("RetryUnnestData", g.ToString());
                xx.U(ekp);
            }
            try
            {
                list = ekp.Dp(new EEN(), ekq);
            }
            catch (PP pp)
            {
                if (aa.KD(pp).Contains("the table has a storage format that is not supported"))
                {
                    return false;
                }
                throw;
            }
            StartReadSession(list, null);
            return true;
        }

        /// <summary>
        /// Takes the session rows (e) or, when e is null, rebuilds them from the serialized string
        /// g. Records are split by \0, attributes by \x0001, and name from value by \x0002. Either
        /// way both forms end up available, so stage 3 can store the string.
        /// </summary>
        protected void StartReadSession(Kqf[] e, string g)
        {
            string[] strArray;
            Kqf fs;
            string[] strArray2;
            string str;
            int num2;
            string[] strArray3;
            int num3;
            string str2;
            if (e == null)
            {
                strArray = aa.J(g, false, "\0", false);
                e = new Kqf[strArray.Length];
                for (int i = 0; i < strArray.Length; i++)
                {
                    fs = ekp.aV();
                    strArray3 = aa.J(strArray[i], false, "\x0001", false);
                    for (int k = 0; k < strArray3.Length; k++)
                    {
                        str = strArray3[k];
                        strArray2 = aa.J(str, false, "\x0002", false);
                        fs.nD(strArray2[0], strArray2[1]);
                    }
                    e[i] = fs;
                }
            }
            else
            {
                // Null attribute values are written as "", so the string always splits back into
                // name/value pairs.
                KKl uzi = new KKl();
                for (int j = 0; j < e.Length; j++)
                {
                    if (j > 0)
                    {
                        uzi.at("\0");
                    }
                    bool flag = true;
                    strArray3 = e[j].aL();
                    num3 = 0;
                    while (num3 < strArray3.Length)
                    {
                        str2 = strArray3[num3];
                        if (!flag)
                        {
                            uzi.at("\x0001");
                        }
                        flag = false;
                        string str4 = aa.PJ(e[j].Ca(str2), "");
                        uzi.at(str2).at("\x0002").at(str4);
                        num3++;
                    }
                }
                g = uzi.ToString();
            }
            // Rows marked with @isschema are handed on until the first row without the mark; that
            // row names the stream to read.
            for (num2 = 0; num2 < e.Length; num2++)
            {
                if (aa.SZ(e[num2].Ca("@isschema")))
                {
                    break;
                }
                ekp.au().Co(e[num2]);
                ekp.ap();
            }
            // Stage 3 is stored before reading starts, so a resume can reopen the session without
            // creating a new one.
            Exx xx = new Exx(3);
            xx.l(ekq);
            xx.d("RetrySessionInfo", g);
            xx.U(ekp);
            // If every row was a schema row there is no stream and nothing is read; V is still
            // cleared.
            if (num2 < e.Length)
            {
                string attributeValue = e[num2].Ca("StorageStreamName");
                ekq.nD("StorageStreamName", attributeValue);
                ekq.nD("StartingRow", "0");
                xx.I(ekq, "StorageStreamName");
                xx.I(ekq, "StorageStreamName");
                StartStorageReader(new EEa());
                ReadStoragePage(attributeValue, 0);
            }
            V = null;
        }

        /// <summary>
        /// Names the temporary table project:dataset.table under legacy SQL and
        /// project.dataset.table otherwise, for example p:d.t versus p.d.t. Region defaults to
        /// "US".
        /// </summary>
        private void CreateTemporaryDestination()
        {
            string str = aa.PJ(ekq.Ca("Region"), "US");
            string str2 = ekq.Ca("DataProjectId");
            string str3 = Exu.Y(ekp, ekq, str2, str, true);
            string str4 = Exu.m(ekq, null);
            string str5 = null;
            if (this.useLegacySql)
            {
                str5 = str2 + ":" + str3 + "." + str4;
            }
            else
            {
                str5 = str2 + "." + str3 + "." + str4;
            }
            // Stage 6 clears JobId so that the re-run inserts a new job writing to
            // DestinationTable.
            Exx xx = new Exx(6);
            xx.l(ekq);
            xx.d("DestinationTable", str5);
            xx.d("JobId", "");
            xx.U(ekp);
            pageProvider.yp("bqretry|2");
        }

        /// <summary>
        /// Handles the async action named in ekw. "WaitForJob" stores stage 1 for job G in region
        /// ekx; "TooLarge" requires destination table support and AllowLargeResultSets and stores
        /// stage 5. It pushes the matching token and returns true; any other action throws.
        /// </summary>
        protected override bool Mu()
        {
            Exx xx;
            string token;
            if (!ekw.Equals("WaitForJob"))
            {
                if (!ekw.Equals("TooLarge"))
                {
                    throw new PP("GoogleBigQuery", "Invalid async action requested: " + ekw);
                }
                if (!SupportsDestinationTable())
                {
                    throw new PP("GoogleBigQuery", "Query type does not support destination table. Cannot continue after responseTooLarge error.");
                }
                bool flag = aa.Pg(ekq.Ca("AllowLargeResultSets"), false);
                if (!flag)
                {
                    throw new PP("GoogleBigQuery", "AllowLargeResultSets must be enabled to automatically create a destination table. Cannot continue after responseTooLarge error.");
                }
                xx = new Exx(5);
                xx.l(ekq);
                xx.d("Region", ekx);
                token = "bqretry|1";
            }
            else
            {
                xx = new Exx(1);
                xx.l(ekq);
                xx.d("RetryUseStorageAPI", useStorageApi.ToString());
                xx.d("RetryUnnestData", unnestData.ToString());
                xx.d("JobId", G);
                xx.d("Region", ekx);
                token = "bqretry|3";
                // The region check comes after the stage is built but before it is stored or the
                // token is pushed, so AWS or Azure jobs throw first.
                CheckRegion(ekx);
            }
            xx.U(ekp);
            pageProvider.yp(token);
            return true;
        }

        protected virtual bool SupportsDestinationTable()
        {
            return true;
        }

        /// <summary>
        /// Gets the reader kept in statestore under the id from jD.k and puts it back in base.r;
        /// base.r is left as is when nothing is stored.
        /// </summary>
        protected void RestoreStorageReader()
        {
            Svq svq = (Svq)ekp.Cx("statestore");
            string str = jD.k(ekp, ekq);
            ekq.nD("iteratorid", str);
            SlE item = (SlE)svq.DV(str);
            if (item != null)
            {
                base.r = item.C;
            }
        }

        /// <summary>
        /// Opens the reader, sets it up (the Timeout setting defaults to 60) and registers it in
        /// statestore under iteratorid so that later calls can find it. The page buffer holds
        /// StoragePageSize (default 10000) rows for each key; for example 3 keys give 30000.
        /// </summary>
        protected void StartStorageReader(RO e)
        {
            base.r = ekp.DC(e, ekq);
            base.r.aq(1);
            int num = aa.PP(ekq.Ca("Timeout"), 60);
            base.r.ar(num);
            base.r.af(2);
            Svq svq = (Svq)ekp.Cx("statestore");
            SlE item = new SlE
            {
                C = base.r
            };
            svq.fC(ekq.Ca("iteratorid"), item);
            int num2 = aa.PP(ekq.Ca("StoragePageSize"), 0x2710);
            ekr = (SuE)ekp.Cx("QueryPageBuffer");
            string[] keys = aa.RJ(ekq, "");
            ekr.fp(num2 * keys.Length, keys);
            ekp.Dh("QueryPageBuffer", ekr);
        }

        /// <summary>
        /// Reads one page only while the reader has more, then pushes the token for the next page:
        /// g=0 on stream s pushes "storage|s|1". No token is pushed once the reader is exhausted.
        /// </summary>
        protected void ReadStoragePage(string e, long g)
        {
            if (base.r.ai())
            {
                try
                {
                    base.r.aZ();
                }
                catch (Exception exception)
                {
                    // On Nb or NW failures the stored reader is dropped before rethrowing, so a
                    // resume opens a new one.
                    if ((exception is Nb) || (exception is NW))
                    {
                        DisposeStorageReader();
                    }
                    throw;
                }
                g++;
                ekp.ap();
                string str = "storage|" + e + "|" + g;
                pageProvider.yp(str);
            }
        }

        protected void CloseStorageReader()
        {
            base.r.ew();
        }

        /// <summary>
        /// Closes the stored reader, ignoring any error from closing, and always removes its
        /// statestore entry.
        /// </summary>
        protected void DisposeStorageReader()
        {
            Svq svq = (Svq)ekp.Cx("statestore");
            string str = jD.k(ekp, ekq);
            ekq.nD("iteratorid", str);
            SlE item = (SlE)svq.DV(str);
            if (item != null)
            {
                try
                {
                    item.C.ew();
                }
                catch (Exception)
                {
                }
            }
            svq.Dp(str);
        }

        /// <summary>
        /// Expects exactly "storage|stream|counter", passes the counter as StartingRow and reads on
        /// from there.
        /// </summary>
        protected void ResumeStoragePage(string e)
        {
            long attributeValue;
            string[] arrayVal = aa.Bg(e, '|');
            if (arrayVal.Length != 3)
            {
                throw new PP("GoogleBigQuery", "Invalid Storage API page token: " + e);
            }
            attributeValue = aa.PB(arrayVal[2], (long)0);
            ekq.nD("StorageStreamName", arrayVal[1]);
            ekq.nD("StartingRow", attributeValue.ToString());
            StartStorageReader(new EEa());
            ReadStoragePage(arrayVal[1], attributeValue);
        }

        /// <summary>
        /// Rebuilds the five schema lists in ekq from SZu columns when e is non-null, otherwise
        /// from Kqf rows. u=false renames _PARTITIONTIME and _PARTITIONDATE; a missing mode or
        /// nested schema is stored as "".
        /// </summary>
        protected void SetSchemaMeta(SZu[] e, Kqf[] g, bool u)
        {
            ekq.CM("FieldSchemaMeta");
            ekq.CM("TypeSchemaMeta");
            ekq.CM("ModeSchemaMeta");
            ekq.CM("NestedSchemaMeta");
            ekq.CM("ArraySchemaMeta");
            bool flag = e != null;
            int num = flag ? e.Length : g.Length;
            for (int i = 0; i < num; i++)
            {
                string str3Value;
                string str4Value;
                string str4Value2;
                string str4;
                string[] strArray;
                string[] strArray2;
                int num3;
                SZu nxu = flag ? e[i] : null;
                Kqf fs = flag ? null : g[i];
                string attributeValue = flag ? nxu.O() : fs.Ca("ColumnName");
                if (!u)
                {
                    if (attributeValue.Equals("_PARTITIONTIME"))
                    {
                        attributeValue = "_evdefen_PartitionTime";
                    }
                    else if (attributeValue.Equals("_PARTITIONDATE"))
                    {
                        attributeValue = "_evdefen_PartitionDate";
                    }
                }
                ekq.nn("FieldSchemaMeta", attributeValue);
                str3Value = flag ? nxu.xn("other:dataType") : fs.Ca("other:dataType");
                ekq.nn("TypeSchemaMeta", str3Value);
                str4Value2 = flag ? nxu.xn("other:mode") : fs.Ca("other:mode");
                ekq.nn("ModeSchemaMeta", aa.PJ(str4Value2, ""));
                str4 = flag ? nxu.xn("other:nestedschema") : fs.Ca("other:nestedschema");
                if (str4 == null)
                {
                    str4 = "";
                }
                ekq.nn("NestedSchemaMeta", str4);
                str4Value = flag ? nxu.xn("other:arrayAncestors") : fs.Ca("other:arrayAncestors");
                // Ancestors are separated by ";", for example "a;b" adds two ArraySchemaMeta#
                // entries for this column.
                if (!aa.SZ(str4Value))
                {
                    strArray = aa.BR(str4Value, ";");
                    strArray2 = strArray;
                    num3 = 0;
                    while (num3 < strArray2.Length)
                    {
                        string str8 = strArray2[num3];
                        ekq.nD("ArraySchemaMeta#", str8);
                        num3++;
                    }
                }
            }
        }
    }
}
