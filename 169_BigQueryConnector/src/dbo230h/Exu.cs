/*
 * Picks a handler object from the "Operation" setting, runs it against the connection held in the
 * context, and turns what comes back into state and result rows. ro reads the connection, query,
 * parameters and behavior from the context and builds settings through B, which also stores an
 * audit object. It then chooses V, fills DatasetId from the connection when needed, calls the Mx
 * hook and passes V, the settings and this instance to ekp.fp. SM takes rows and either captures
 * error fields, drops rows that Lo rejects, or records job ids and affected rows. The static
 * helpers page through project, dataset, table and routine listings, fill project defaults, and
 * build temp names and success or failure rows.
 */
using System;

namespace dbo230h
{
    internal class Exu : RO, Sqm
    {
        /// <summary>
        /// Receives q through o.c right after ro builds q from the connection.
        /// </summary>
        protected internal Exl o = new Exl();
        protected internal OC eks = null;
        protected internal Kqf ekq;

        protected internal KqD r;
        protected internal SuE ekr;

        protected internal mv q;
        protected internal SOE x;
        /// <summary>
        /// Set to true by ro for the token, authorization URL, table delete and job insert, load,
        /// cancel and get operations; nothing in this class reads it.
        /// </summary>
        protected internal bool C = false;
        protected internal hqa t;
        protected internal int ekt;
        /// <summary>
        /// When true, SM stores each row's job reference and affected-row count before calling
        /// ekp.ap.
        /// </summary>
        protected internal bool eku = false;
        /// <summary>
        /// When true, ro records a failed run in a batch result row through T instead of throwing.
        /// </summary>
        protected internal bool ekv = false;

        /// <summary>
        /// Handler chosen by ro. It stays null for an empty operation and for a delegated unmapped
        /// one, so ro then skips the run unless Mx assigns it.
        /// </summary>
        public RO V;
        public string eko;
        public hmx ekp;
        /// <summary>
        /// The only table types AllowedTableTypes may name. E(Kqf) throws when aa.PS returns -1 for
        /// an upper-cased entry.
        /// </summary>
        public static string[] ekn = new string[5]
        {
            "TABLE",
            "EXTERNAL",
            "SNAPSHOT",
            "VIEW",
            "MATERIALIZED_VIEW"
        };


        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string Sp()
        {
            string i = "";
            return i;
        }

        /// <summary>
        /// Affected-row count stored by SM; T puts it in the success row.
        /// </summary>
        protected internal string p;
        /// <summary>
        /// b and k hold the job id and location stored by SM; T appends them to the result row
        /// unless InsertStrategy is "streaming".
        /// </summary>
        protected internal string b;
        protected internal string k;
        protected internal string ekw;
        protected internal string ekx;
        protected internal string G;
        /// <summary>
        /// Builds an audit object from the connection, the AuditMode setting and the AuditLimit
        /// value passed to aa.PP with 1000. It logs the query text, or "QUERY UNKNOWN" when query
        /// is null, and stores the object under "bigqueryaudit". B calls this each time it builds
        /// settings.
        /// </summary>
        public static void E(OC connection, hmx context, Kqf settings, SOE query)
        {
            int auditLimit = aa.PP(settings.Ca("AuditLimit"), 1000);
            EKS audit = new EKS(connection.qx() , settings.Ca("AuditMode"), auditLimit);
            bool hasQuery = !(query == null);
            if (!hasQuery)
            {
                audit.G("QUERY UNKNOWN");
            }
            else
            {
                audit.G(query.v());
            }
            context.Dh("bigqueryaudit", audit);
        }

        /// <summary>
        /// Looks the connection up again through ekp, so it works only after ro has assigned ekp.
        /// </summary>
        private void RegisterOperation(string name, string category)
        {
            OC connection = (OC)ekp.Cx("connection");
            connection.v(category, name);
        }

        /// <summary>
        /// ekp must be assigned first because RegisterOperation, the dataset fan-out and the run
        /// all go through it.
        /// </summary>
        public void ro(hmx context)
        {
            ekp = context;
            eks = (OC)context.Cx("connection");
            q = new mY(eks);
            o.c(q);
            this.x = (SOE)context.Cx("query");
            this.t = (hqa)context.Cx("parameters");
            ekt = (int)context.Cx("behavior");
            // Settings come from B with overrides applied, so context overrides are merged and the
            // audit object is registered before any operation is chosen.
            ekq = B(context, true);
            bool delegated = jD.Tn(ekp);
            string operation = aa.PJ(ekq.Ca("Operation"), "");
            // The branch chain below picks V by calling KKa.O with the operation and each mapped
            // name in turn. For the dataset list, project list and partition list and values
            // operations, a true delegated flag makes the branch fail, so those operations fall
            // through to the delegation path near the end.
            bool condition = !KKa.O(operation, "googleauthGetOAuthAccessToken");
            if (!condition)
            {
                I(ekq, null, null);
                V = new KZG();
                C = true;
            }
            else
            {
                condition = !KKa.O(operation, "googleauthGetUserAuthorizationURL");
                if (!condition)
                {
                    I(ekq, null, null);
                    V = new KZC();
                    C = true;
                }
                else
                {
                    condition = delegated || !KKa.O(operation, "googlebigqueryDatasetsList");
                    if (!condition)
                    {
                        I(ekq, null, null);
                        V = new EKx();
                        // When aa.SZ returns true for DataProjectId, V runs once for each project
                        // returned by N, with DataProjectId set to that project and All set to
                        // "true".
                        condition = !aa.SZ(ekq.Ca("DataProjectId"));
                        if (!condition)
                        {
                            checked
                            {
                                // N is given ekq itself, so it also leaves PageToken and "all"
                                // changed on ekq before the loop overwrites DataProjectId.
                                KKh<ExC> enumerator = N(ekp, ekq).R();
                                try
                                {
                                    while (enumerator.MoveNext())
                                    {
                                        ExC project = enumerator.Current;
                                        ekq.nD("DataProjectId", project.P);
                                        ekq.nD("All", "true");
                                        ekp.fp(V, ekq, this);
                                    }
                                }
                                finally
                                {
                                    // The finally block disposes the enumerator even when a run
                                    // throws.
                                    condition = enumerator == null;
                                    if (!condition)
                                    {
                                        ((IDisposable)enumerator).Dispose();
                                    }
                                }
                            }
                            // Returns before the common tail, so this fan-out gets no DatasetId
                            // fill, no Mx call, no Exx.G call and none of the batch error
                            // handling.
                            return;
                        }
                    }
                    else
                    {
                        condition = delegated || !KKa.O(operation, "googlebigqueryProjectsList");
                        if (!condition)
                        {
                            I(ekq, null, null);
                            V = new EEK();
                        }
                        else
                        {
                            condition = !KKa.O(operation, "googlebigqueryTablesList");
                            if (!condition)
                            {
                                I(ekq, null, null);
                                V = new EEi();
                            }
                            else
                            {
                                condition = delegated || !KKa.O(operation, "googlebigqueryPartitionsList");
                                if (!condition)
                                {
                                    // The partition operations are the only mapped ones that skip
                                    // I, so their project defaults are not filled here.
                                    V = new Exm();
                                }
                                else
                                {
                                    condition = delegated || !KKa.O(operation, "googlebigqueryPartitionsValues");
                                    if (!condition)
                                    {
                                        V = new ExZ();
                                    }
                                    else
                                    {
                                        condition = !KKa.O(operation, "googlebigqueryTablesDelete");
                                        if (!condition)
                                        {
                                            I(ekq, null, null);
                                            RegisterOperation("DeleteTable", Zq.bks);
                                            V = new EEY();
                                            C = true;
                                        }
                                        else
                                        {
                                            condition = !KKa.O(operation, "googlebigqueryJobsInsert");
                                            if (!condition)
                                            {
                                                I(ekq, null, null);
                                                RegisterOperation("InsertJob", Zq.h);
                                                V = new EKm();
                                                C = true;
                                            }
                                            else
                                            {
                                                condition = !KKa.O(operation, "googlebigqueryJobsInsertLoad");
                                                if (!condition)
                                                {
                                                    I(ekq, null, null);
                                                    RegisterOperation("InsertLoadJob", Zq.h);
                                                    V = new EKZ();
                                                    C = true;
                                                }
                                                else
                                                {
                                                    condition = !KKa.O(operation, "googlebigqueryJobsCancel");
                                                    if (!condition)
                                                    {
                                                        I(ekq, null, null);
                                                        RegisterOperation("CancelJob", Zq.x);
                                                        V = new EKj();
                                                        C = true;
                                                    }
                                                    else
                                                    {
                                                        condition = !KKa.O(operation, "googlebigqueryJobsGet");
                                                        if (!condition)
                                                        {
                                                            I(ekq, null, null);
                                                            V = new EKt();
                                                            C = true;
                                                        }
                                                        else
                                                        {
                                                            // A delegated, non-empty unmapped operation clears
                                                            // Operation and passes the settings to ekp.Dj with a
                                                            // new EWP. V stays null, so the run block below is
                                                            // skipped.
                                                            condition = !delegated || operation.Equals("");
                                                            if (!condition)
                                                            {
                                                                ekq.nD("Operation", "");
                                                                ekp.Dj(new EWP(), ekq);
                                                            }
                                                            else
                                                            {
                                                                // An empty operation falls through with V null. A
                                                                // non-empty operation that is not delegated and
                                                                // matches no branch throws.
                                                                condition = operation.Equals("");
                                                                if (!condition)
                                                                {
                                                                    throw EKN.E("GoogleBigQueryAdoCore", "The operation {0} has not been mapped.", new object[]
                                                                    {
                                                                operation
                                                                    });
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            eko = aa.PJ(ekq.Ca("Action"), "");
            // DatasetId is copied from the connection's eks.fp() only when aa.SZ is true for the
            // setting and false for the connection value.
            condition = !aa.SZ(ekq.Ca("DatasetId")) || aa.SZ(eks.fp());
            if (!condition)
            {
                ekq.nD("DatasetId", eks.fp());
            }
            // The hook runs after all settings are final and before V is run.
            Mx();
            condition = V == null;
            if (!condition)
            {
                bool batchFailed = false;
                string startFailedErrorMessage = null;
                checked
                {
                    // If the run throws and aa.SZ is false for ekw, Mu decides whether to swallow
                    // the error. A swallowed error returns early and skips Exx.G and T. With the
                    // base Mu, which returns false, nothing is swallowed.
                    try
                    {
                        ekp.fp(V, ekq, this);
                    }
                    catch (Exception ex)
                    {
                        condition = aa.SZ(ekw);
                        if (!condition)
                        {
                            condition = !Mu();
                            if (!condition)
                            {
                                return;
                            }
                        }
                        // With ekv set, the failure is kept for T's failure row. Otherwise a PP is
                        // rethrown as is, and any other exception is wrapped in a PP whose message
                        // includes aa.KD of it.
                        condition = !ekv;
                        if (!condition)
                        {
                            batchFailed = true;
                            startFailedErrorMessage = aa.KD(ex);
                        }
                        else
                        {
                            condition = !(ex is PP);
                            if (!condition)
                            {
                                throw;
                            }
                            throw new PP("GoogleBigQuery", "Could not execute query: " + aa.KD(ex), ex);
                        }
                    }
                    // Runs after a successful run and after a recorded batch failure, before T
                    // writes the batch row.
                    Exx.G(ekp);
                    condition = !ekv;
                    if (!condition)
                    {
                        T(batchFailed, startFailedErrorMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Starts from context.aV() and, when applyOverrides is true, applies context.ax() through
        /// Co. It then hands the two error path arrays to aa.ED, calls ExW.R, and registers the
        /// audit object through E, in that order.
        /// </summary>
        public static Kqf B(hmx context, bool applyOverrides)
        {
            Kqf settings = context.aV();
            bool flag = !applyOverrides;
            if (!flag)
            {
                settings.Co(context.ax());
            }
            aa.ED(settings, errorMessagePaths, errorCodePaths);
            ExW.R(context, settings);
            E((OC)context.Cx("connection"), context, settings, (SOE)context.Cx("query"));
            return settings;
        }

        /// <summary>
        /// Returns null when aa.SZ is true for AllowedTableTypes; l and Q read null as no
        /// restriction. Otherwise each comma-separated entry is upper-cased and checked against
        /// ekn. For example, "table,view" gives the keys TABLE and VIEW, each mapped to itself, and
        /// "index" throws.
        /// </summary>
        public static hlD<string, string> E(Kqf settings)
        {
            string text = settings.Ca("AllowedTableTypes");
            bool flag = aa.SZ(text);
            hlD<string, string> result;
            if (!flag)
            {
                hlD<string, string> allowedTypes = new hlD<string, string>();
                string[] array = aa.BR(text, ",");
                int i = 0;
                checked
                {
                    while (i < array.Length)
                    {
                        string entry = array[i];
                        string tableType = entry.ToUpper();
                        flag = (aa.PS(ekn, tableType) == -1);
                        if (flag)
                        {
                            throw new PP("GoogleBigQuery", "Table type " + tableType + " is invalid or not supported.");
                        }
                        allowedTypes.k(tableType, tableType);
                        i++;
                    }
                    return allowedTypes;
                }
            }
            result = null;
            return result;
        }



        /// <summary>
        /// Passed with errorCodePaths to aa.ED by B, listed in matching order.
        /// </summary>
        private static string[] errorMessagePaths = new string[2]
        {
            "/json/error/message",
            "/json/error_description"
        };


        private static string[] errorCodePaths = new string[2]
        {
            "/json/error/code",
            "/json/error"
        };


        /// <summary>
        /// Non-overwriting form of Q, used by ro before most handlers.
        /// </summary>
        public static void I(Kqf settings, string projectId, string datasetId)
        {
            Q(settings, projectId, datasetId, false);
        }

        /// <summary>
        /// Reads all three settings first, and billingMissing and dataMissing are fixed from the
        /// original values. With overwrite, DataProjectId and DatasetId go through aa.PJ with the
        /// arguments. Without it, a missing data project takes the billing project, or projectId
        /// when both are missing. DatasetId takes datasetId only when aa.SZ is true for the current
        /// value and false for the argument. Billing then takes projectId if the data project was
        /// missing, else the data project. For example, data "p1" with no billing gives billing
        /// "p1".
        /// </summary>
        public static void Q(Kqf settings, string projectId, string datasetId, bool overwrite)
        {
            string dataProjectId = settings.Ca("DataProjectId");
            string billingProjectId = settings.Ca("BillingProjectId");
            string currentDatasetId = settings.Ca("DatasetId");
            bool billingMissing = aa.SZ(billingProjectId);
            bool dataMissing = aa.SZ(dataProjectId);
            bool condition = !overwrite;
            if (!condition)
            {
                dataProjectId = aa.PJ(projectId, dataProjectId);
                currentDatasetId = aa.PJ(datasetId, currentDatasetId);
            }
            else
            {
                condition = !dataMissing;
                if (!condition)
                {
                    dataProjectId = (billingMissing ? projectId : billingProjectId);
                }
                condition = (!aa.SZ(currentDatasetId) || aa.SZ(datasetId));
                if (!condition)
                {
                    currentDatasetId = datasetId;
                }
            }
            condition = !billingMissing;
            if (!condition)
            {
                billingProjectId = (dataMissing ? projectId : dataProjectId);
            }
            settings.nD("DataProjectId", dataProjectId);
            settings.nD("BillingProjectId", billingProjectId);
            settings.nD("DatasetId", currentDatasetId);
        }

        /// <summary>
        /// Error rows win only while ekw is null. Any other row goes to Lo first: rejected rows get
        /// row.CM(null), and accepted rows are recorded and passed to ekp.ap.
        /// </summary>
        public void SM(Kqf row)
        {
            bool flag = ekw != null || !aa.Pg(row.Ca("@iserror"), false);
            if (!flag)
            {
                ekw = row.Ca("Action");
                ekx = row.Ca("Region");
                G = row.Ca("JobId");
            }
            else
            {
                flag = Lo(row);
                if (!flag)
                {
                    row.CM(null);
                }
                else
                {
                    flag = !eku;
                    if (!flag)
                    {
                        // The job id and location replace b and k only when aa.SZ is false for the
                        // job id, so an earlier id is kept.
                        string jobId = row.Ca("jobReference_jobId");
                        string location = row.Ca("jobReference_location");
                        flag = aa.SZ(jobId);
                        if (!flag)
                        {
                            b = jobId;
                            k = location;
                        }
                        string affectedRows = row.Ca("AffectedRows");
                        // When aa.SZ is true for AffectedRows, the method returns before ekp.ap,
                        // so that row is not passed on.
                        flag = !aa.SZ(affectedRows);
                        if (!flag)
                        {
                            return;
                        }
                        p = affectedRows;
                        ekp.Dx("@affectedrows", affectedRows);
                    }
                    ekp.ap();
                }
            }
        }

        /// <summary>
        /// Base filter that accepts every row; subclasses can override it to have SM drop rows
        /// through row.CM(null).
        /// </summary>
        protected internal virtual bool Lo(Kqf row)
        {
            bool result = true;
            return result;
        }

        /// <summary>
        /// Empty hook called by ro once settings are final and before V runs.
        /// </summary>
        protected internal virtual void Mx()
        {
        }


        /// <summary>
        /// Keeps calling aa.E with waitObject, 50 and true until KhY.Y() reaches its first reading
        /// plus milliseconds.
        /// </summary>
        public static void I(object waitObject, int milliseconds)
        {
            long deadline = KhY.Y() + milliseconds;
            checked
            {
                while (KhY.Y() < deadline)
                {
                    aa.E(waitObject, 50, true);
                }
            }
        }

        /// <summary>
        /// Calls results.d before adding the row, and wraps errors from both calls in a PP labelled
        /// "BulkRowsManager". The five columns from J or s get one empty value when InsertStrategy
        /// is "streaming", otherwise the stored job id b and location k, so the row has six or
        /// seven values.
        /// </summary>
        public void T(bool failed, string errorMessage)
        {
            ba results = eks.qx();
            checked
            {
                try
                {
                    results.d();
                }
                catch (Exception ex)
                {
                    throw new PP("BulkRowsManager", aa.KD(ex), ex);
                }
                KhD row = failed ? s("Batch DML insert failed", errorMessage) : J("CREATED", p);
                bool flag = !"streaming".Equals(ekq.Ca("InsertStrategy"));
                if (!flag)
                {
                    row.Add("");
                }
                else
                {
                    row.Add(this.b);
                    row.Add(k);
                }
                try
                {
                    results.X(ba.r, row);
                }
                catch (Exception ex)
                {
                    throw new PP("BulkRowsManager", aa.KD(ex), ex);
                }
            }
        }

        /// <summary>
        /// Base answer is false, so ro never swallows a run error unless a subclass overrides this.
        /// </summary>
        protected internal virtual bool Mu()
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Success row of five values: "True", "0", "Success", the status and the affected-row
        /// count.
        /// </summary>
        public static KhD J(string status, string affectedRows)
        {
            KhD row = new KhD();
            row.Add("True");
            row.Add("0");
            row.Add("Success");
            row.Add(status);
            row.Add(affectedRows);
            return row;
        }

        /// <summary>
        /// Failure row that matches J's five-column shape, with "False", "400", the message, the
        /// detail, and "0" in the affected-row column.
        /// </summary>
        public static KhD s(string message, string detail)
        {
            KhD row = new KhD();
            row.Add("False");
            row.Add("400");
            row.Add(message);
            row.Add(detail);
            row.Add("0");
            return row;
        }

        /// <summary>
        /// Lists projects page by page through context.Dp with a new EEK. The next token is read
        /// from the first row only when rows came back and aa.SZ is true for PerformConnectionTest,
        /// so setting that value stops after one page. The loop ends once aa.SZ is true for the
        /// token. PageToken and "all" stay changed on settings afterwards.
        /// </summary>
        internal static SlR<ExC> N(hmx context, Kqf settings)
        {
            string pageToken = null;
            SlR<ExC> projects = new SlR<ExC>();
            string connectionTest = settings.Ca("PerformConnectionTest");
            checked
            {
                Kqf[] rows;
                do
                {
                    settings.nD("PageToken", pageToken);
                    settings.nD("all", "false");
                    rows = context.Dp(new EEK(), settings);
                    bool flag = rows.Length > 0 && aa.SZ(connectionTest);
                    if (flag)
                    {
                        pageToken = rows[0].Ca("List_NextPageToken");
                    }
                    else
                    {
                        pageToken = null;
                    }
                    for (int i = 0; i < rows.Length; i++)
                    {
                        Kqf row = rows[i];
                        projects.Add(new ExC(row.Ca("ProjectReference_ProjectId"), row));
                    }
                }
                while (!aa.SZ(pageToken));
                return projects;
            }
        }

        /// <summary>
        /// Same paging as N for datasets through EKx. It also writes DataProjectId into the
        /// caller's settings on every page.
        /// </summary>
        internal static SlR<ExC> P(hmx context, Kqf settings, string projectId)
        {
            string pageToken = null;
            SlR<ExC> datasets = new SlR<ExC>();
            string connectionTest = settings.Ca("PerformConnectionTest");
            checked
            {
                Kqf[] rows;
                do
                {
                    settings.nD("PageToken", pageToken);
                    settings.nD("all", "false");
                    settings.nD("DataProjectId", projectId);
                    rows = context.Dp(new EKx(), settings);
                    bool flag = rows.Length > 0 && aa.SZ(connectionTest);
                    if (flag)
                    {
                        pageToken = rows[0].Ca("List_NextPageToken");
                    }
                    else
                    {
                        pageToken = null;
                    }
                    for (int i = 0; i < rows.Length; i++)
                    {
                        Kqf row = rows[i];
                        datasets.Add(new ExC(row.Ca("datasetReference_datasetId"), row));
                    }
                }
                while (!aa.SZ(pageToken));
                return datasets;
            }
        }

        /// <summary>
        /// Pages tables through EEi with the same stop rule as N, then filters each row by type.
        /// For example, with UseLegacySQL true, a VIEW row is kept only when aa.Pg of
        /// view_useLegacySql, with true as fallback, is also true. A MATERIALIZED_VIEW row is kept
        /// only when UseLegacySQL is false. The call to E(settings) first, which can throw, means
        /// an invalid AllowedTableTypes fails before any listing.
        /// </summary>
        internal static SlR<ExC> E(hmx context, Kqf settings, string projectId, string datasetId, bool includeTables, bool includeViews)
        {
            hlD<string, string> allowedTypes = E(settings);
            string pageToken = null;
            SlR<ExC> tables = new SlR<ExC>();
            bool useLegacySql = aa.Pg(settings.Ca("UseLegacySQL"), false);
            string connectionTest = settings.Ca("PerformConnectionTest");
            checked
            {
                Kqf[] rows;
                do
                {
                    settings.nD("DataProjectID", projectId);
                    settings.nD("DatasetId", datasetId);
                    settings.nD("PageToken", pageToken);
                    rows = context.Dp(new EEi(), settings);
                    bool hasNextPage = rows.Length > 0 && aa.SZ(connectionTest);
                    if (hasNextPage)
                    {
                        pageToken = rows[0].Ca("List_NextPageToken");
                    }
                    else
                    {
                        pageToken = null;
                    }
                    for (int i = 0; i < rows.Length; i++)
                    {
                        Kqf row = rows[i];
                        string tableType = row.Ca("type");
                        bool isView = Q(tableType, allowedTypes);
                        bool include = (includeTables && l(tableType, allowedTypes)) || (includeViews && isView);
                        if (include && isView)
                        {
                            include = ("VIEW".Equals(tableType) ? (useLegacySql == aa.Pg(row.Ca("view_useLegacySql"), true)) : (!useLegacySql));
                        }
                        if (include)
                        {
                            tables.Add(new ExC(row.Ca("tableReference_tableId"), row));
                        }
                    }
                }
                while (!aa.SZ(pageToken));
                return tables;
            }
        }

        /// <summary>
        /// Lists routines filtered to procedures through EEx. Unlike the other listings, it follows
        /// the page token whenever rows come back, whatever PerformConnectionTest holds.
        /// </summary>
        internal static SlR<ExC> H(hmx context, Kqf settings, string projectId, string datasetId)
        {
            string pageToken = null;
            SlR<ExC> procedures = new SlR<ExC>();
            checked
            {
                Kqf[] rows;
                do
                {
                    settings.nD("DataProjectID", projectId);
                    settings.nD("DatasetId", datasetId);
                    settings.nD("PageToken", pageToken);
                    settings.nD("Filter", "routineType:PROCEDURE");
                    rows = context.Dp(new EEx(), settings);
                    bool flag = rows.Length > 0;
                    if (flag)
                    {
                        pageToken = rows[0].Ca("List_NextPageToken");
                    }
                    else
                    {
                        pageToken = null;
                    }
                    for (int i = 0; i < rows.Length; i++)
                    {
                        Kqf row = rows[i];
                        procedures.Add(new ExC(row.Ca("routineReference_routineId"), row));
                    }
                }
                while (!aa.SZ(pageToken));
                return procedures;
            }
        }

        /// <summary>
        /// The name joins TempTableDataset and the region with hyphens replaced: "tmp" and
        /// "us-east1" give "tmp_us_east1". Settings are copied into a fresh set from context.aV()
        /// through aa.KK, so the caller's settings are not changed. The rows returned by the EKE
        /// call are ignored. A null region throws on Replace.
        /// </summary>
        public static string Y(hmx context, Kqf settings, string projectId, string region, bool setExpiration)
        {
            string datasetName = settings.Ca("TempTableDataset") + "_" + region.Replace("-", "_");
            Kqf datasetSettings = context.aV();
            aa.KK(settings, datasetSettings, false);
            datasetSettings.nD("DataProjectId", projectId);
            datasetSettings.nD("DatasetId", datasetName);
            datasetSettings.nD("Region", region);
            bool flag = !setExpiration;
            if (!flag)
            {
                datasetSettings.nD("SetExpiration", "true");
            }
            context.Dp(new EKE(), datasetSettings);
            return datasetName;
        }

        /// <summary>
        /// FixedTempTableName is returned unchanged when aa.SZ is false for it. Otherwise the name
        /// is the prefix passed through aa.PJ with "", then "_", then aa.J().
        /// </summary>
        public static string m(Kqf settings, string prefix)
        {
            string text = settings.Ca("FixedTempTableName");
            bool flag = aa.SZ(text);
            string result;
            if (!flag)
            {
                result = text;
            }
            else
            {
                result = aa.PJ(prefix, "") + "_" + aa.J();
            }
            return result;
        }

        /// <summary>
        /// Builds an Sxv from the data project and dataset settings and passes
        /// PrimaryKeyIdentifiers to its m.
        /// </summary>
        public static Sxv T(Kqf settings)
        {
            Sxv tableInfo = new Sxv(settings.Ca("DataProjectId"), settings.Ca("DatasetId"));
            tableInfo.m(settings.Ca("PrimaryKeyIdentifiers"));
            return tableInfo;
        }

        /// <summary>
        /// True only for TABLE, EXTERNAL or SNAPSHOT, using case-sensitive matches, and only when
        /// allowedTypes is null or contains the type. A null tableType throws.
        /// </summary>
        public static bool l(string tableType, hlD<string, string> allowedTypes)
        {
            bool result = (tableType.Equals("TABLE") || tableType.Equals("EXTERNAL") || tableType.Equals("SNAPSHOT")) && (allowedTypes == null || allowedTypes.ContainsKey(tableType));
            return result;
        }

        /// <summary>
        /// View counterpart of l, covering VIEW and MATERIALIZED_VIEW under the same allowedTypes
        /// rule.
        /// </summary>
        public static bool Q(string tableType, hlD<string, string> allowedTypes)
        {
            bool result = (tableType.Equals("VIEW") || tableType.Equals("MATERIALIZED_VIEW")) && (allowedTypes == null || allowedTypes.ContainsKey(tableType));
            return result;
        }

        /// <summary>
        /// False only for VIEW, MATERIALIZED_VIEW and EXTERNAL. TABLE, SNAPSHOT and any unlisted
        /// type give true, and allowedTypes is not consulted.
        /// </summary>
        public static bool F(string tableType)
        {
            bool result = !tableType.Equals("VIEW") && !tableType.Equals("MATERIALIZED_VIEW") && !tableType.Equals("EXTERNAL");
            return result;
        }
    }
    /// <summary>
    /// Pairs a listed name with the row it came from. N, P, E and H build lists of these, and ro
    /// uses P as each project's DataProjectId.
    /// </summary>
    internal sealed class ExC
    {
        public ExC(string name, Kqf row)
        {
            this.P = name;
            this.y = row;
        }

        public readonly string P;
        public readonly Kqf y;
    }
}
