/*
 * Shared base for BigQuery operations that builds authorized requests and turns JSON responses
 * into schema columns and rows. Subclasses assign dzd, call the checks x, N, t and j as needed,
 * and get requests from o, which prefixes relative paths with the projects endpoint and adds a
 * bearer token and a user agent. E prepares a parse: it reads the flatten, unnest and
 * query-metadata settings, creates the connection and a Ut parser bound to this object, and may
 * emit the schema up front. Incoming bytes go from F to the parser, a, m and g track schema
 * fields, job details and page tokens, and the name rows hands later events to a row parser in
 * dzs. Errors met while streaming are kept in S instead of being thrown, and w finishes the parse.
 */
using System;
namespace dbo220V 
{
    internal class aoF : kn, kC, FH
    {
        public aoF() { }
        /// <summary>
        /// Created in E from the source object; K hands it every buffer it receives.
        /// </summary>
        private kk connection;
        /// <summary>
        /// Created in E with utf-8 and this object; F feeds it response bytes and w calls its l
        /// method at the end.
        /// </summary>
        private Ut parser;
        /// <summary>
        /// Must be assigned before o, the checks, p, I, q, E or the column writer run, since each
        /// of them reads it.
        /// </summary>
        protected internal kqR dzd;
        /// <summary>
        /// dze, dzf and dzg hold the projectId, jobId and location values captured in m; dzf and
        /// dzg also go into the page token string and the incomplete-query error row.
        /// </summary>
        protected internal string dze;
        protected internal string dzf;
        protected internal string dzg;
        /// <summary>
        /// dzh comes from FlattenObjects, dzj is true when UnnestArrays is anything but none, and
        /// dzi only when it is data; dzi selects the aop row parser and governs when paging state
        /// is reported.
        /// </summary>
        protected internal bool dzh;
        protected internal bool dzi;
        protected internal bool dzj;
        /// <summary>
        /// Pending error. Once set, a and m ignore events, F stops feeding the parser, o stops
        /// walking fields and s keeps it rather than recording a later status; q throws it.
        /// </summary>
        protected internal lj S = null;
        /// <summary>
        /// When true, columns are built through dzd.gY and held in dzl until flushed at rows or in
        /// w; when false, each column goes through dzd.gF and dzd.gQ as it is built. In m it also
        /// turns a pageToken into the incomplete-query failure.
        /// </summary>
        protected internal bool dzk = false;
        protected internal wia<kdZ> dzl = null;
        /// <summary>
        /// Audit switch set by E; m calls W.r with the project, job and location only while it is
        /// true.
        /// </summary>
        protected internal bool c = false;
        /// <summary>
        /// Stays json unless a Content-type header without json arrives in n; F rejects the body
        /// for any other value.
        /// </summary>
        private string contentType = "json";
        /// <summary>
        /// When false, the column writer skips building columns but still records each key index in
        /// ear.
        /// </summary>
        protected internal bool dzn = true;
        /// <summary>
        /// Set once schema columns have been emitted, by q, o or the incomplete-query path, so a
        /// and w do not emit them again.
        /// </summary>
        protected internal bool dzo = false;
        /// <summary>
        /// dzp, dzq, V and G are the FieldQueryMeta, ColumnQueryMeta, TableQueryMeta and
        /// KeyIndexQueryMeta lists read in E; the column writer indexes dzq, V and G by the
        /// position ear.p() returns, and uses the field name or the Table value when a list is null
        /// or empty.
        /// </summary>
        protected internal string[] dzp;
        protected internal string[] dzq;
        protected internal string[] V;
        protected internal string[] G;
        /// <summary>
        /// X maps a TypeOverrideAlias to its TypeOverrideType and T holds KeyColumns; both are
        /// filled only by p, so p has to run before columns are written for overrides and key flags
        /// to apply.
        /// </summary>
        protected internal kCw<string, string> X = new kCw<string, string>();
        protected internal kCw<string, string> T = new kCw<string, string>();
        /// <summary>
        /// dzr is the field tree node that schema fields are attached to and walked from; dzs is
        /// the row parser installed at rows, and dzt is true while it should receive events.
        /// </summary>
        protected internal aoi dzr;
        protected internal aoy dzs;
        protected internal bool dzt;
        /// <summary>
        /// dzu is the row position, starting from RowPosition and replaced by dzs.Jg() when the row
        /// parser finishes; dzv is ReadLimit, and at -1 the limit term of the check in m is never
        /// true.
        /// </summary>
        protected internal int dzu;
        protected internal int dzv = -1;
        /// <summary>
        /// Name, type and mode of the schema field being read, collected in m and turned into a dzr
        /// child when the next fields list opens or the field's object closes.
        /// </summary>
        protected internal string dzw;
        protected internal string dzx;
        protected internal string dzy;
        /// <summary>
        /// Last scalar value seen by g after conversion by r; m reads it when a name closes and a
        /// clears it after each opening name.
        /// </summary>
        public string H;
        /// <summary>
        /// Paging state passed to the PAGEPROVIDER object: job id, page token and location each
        /// followed by a bar, with the row position appended when unnesting as data.
        /// </summary>
        public string U = "";
        public kop dzz = new kop();
        /// <summary>
        /// Audit object taken from dzd under bigqueryaudit in E and called from m.
        /// </summary>
        protected internal aol W;
        internal bool eac = false;
        internal bool eaf = false;
        /// <summary>
        /// eah counts open fields lists, so schema handling in m applies only while it is above
        /// zero; eam marks that the pending field of the current object was already added, and a
        /// resets it on each opening brace.
        /// </summary>
        internal int eah = 0;
        internal bool eam = false;
        /// <summary>
        /// Maps each column key, from G or the lowercased field name, to its column index; handed
        /// to the row parser at rows.
        /// </summary>
        internal koC ear = new koC();
        public static long dyx = 62135596800000000L;
        public static long M = 62135596800L;
        public static long dyy = 719162L;
        public static long R = 864000000000L;
        public static long dyz = 10L;
        public static long l = 10000L;
        public static long dza = 10000000L;
        public static long Y = 1000000L;
        /// <summary>
        /// Builds the user agent from a fixed driver string with the edition inside angle brackets,
        /// adding a space and the application name on the branch where Uv.QK(applicationName) is
        /// false.
        /// </summary>
        public static void y(aw request, string applicationName, string edition)
        {
            string userAgent = "EvdeFen BigQuery Driver/22.0.8322.0(GPN:EvdeFen; <" + edition + ">)";
            bool noApplicationName = Uv.QK(applicationName);
            if (!noApplicationName)
            {
                userAgent = userAgent + " " + applicationName;
            }
            request.fX(userAgent);
        }
        protected internal aw o (string path, string requestContentType)
        {
            // The token check runs first, so no request is built when OAuthAccessToken fails it.
            this.x ();
            string accessToken = Uv.Cs(dzd.ee("OAuthAccessToken"), "");
            aw request = new aw(dzd.gL());
            request.fj((path.StartsWith("https://") ? path : "https://bigquery.googleapis.com/bigquery/v2/projects/" + path));
            request.q("Bearer " + accessToken);
            // The content type is set only when one is passed; aoC passes null here.
            bool noContentType = Uv.QK(requestContentType);
            if (!noContentType)
            {
                request.Z(requestContentType);
            }
            y(request, dzd.ee("ApplicationName"), dzd.ee("Edition"));
            return request;
        }
        /// <summary>
        /// Resolves project, dataset and table for a table reference, starting from the three
        /// arguments and overwriting parts from the pieces Uv.Nu returns for tableName. With
        /// legacySyntax, a colon sets project and table, then a dot sets dataset and table, with no
        /// piece count check. Otherwise a dotted name with two pieces sets dataset and table, three
        /// pieces set all three, and any other count throws Invalid table name; a name without a
        /// dot leaves the arguments unchanged.
        /// </summary>
        public static string[] q (string projectId, string datasetId, string tableName, bool legacySyntax)
        {
            string[] parts = new string[]{projectId,datasetId,tableName};
            bool flag = !legacySyntax;
            if (!flag)
            {
                flag = !parts[2].Contains(":");
                if (!flag)
                {
                    string[] split = Uv.Nu(parts[2], ":");
                    parts[0] = split[0];
                    parts[2] = split[1];
                }
                // The dot check runs on the table part left by the colon split, so both separators
                // apply within one legacy reference.
                flag = !parts[2].Contains(".");
                if (!flag)
                {
                    string[] split = Uv.Nu(parts[2], ".");
                    parts[1] = split[0];
                    parts[2] = split[1];
                }
            }
            else
            {
                flag = !parts[2].Contains(".");
                if (!flag)
                {
                    string[] split = Uv.Nu(parts[2], ".");
                    flag = !(split.Length == 2);
                    if (!flag)
                    {
                        parts[1] = split[0];
                        parts[2] = split[1];
                    }
                    else
                    {
                        flag = !(split.Length == 3);
                        if (!flag)
                        {
                            parts[0] = split[0];
                            parts[1] = split[1];
                            parts[2] = split[2];
                        }
                        else
                        {
                            throw new lj ("BigQuery", "Invalid table name " + parts[2] + ".");
                        }
                    }
                }
            }
            return parts;
        }
        /// <summary>
        /// x, N, t and j each throw a fixed aog.D message when Uv.QK returns true for
        /// OAuthAccessToken, DataProjectId, BillingProjectId or DatasetId respectively; o calls x
        /// itself.
        /// </summary>
        protected internal void x ()
        {
            bool hasToken = !Uv.QK(dzd.ee("OAuthAccessToken"));
            if (!hasToken)
            {
                throw aog.D ("GoogleBigQueryCore", "Cannot execute this action without an OAuthAccessToken", new object[0]);
            }
        }
        protected internal void N ()
        {
            bool hasProject = !Uv.QK(dzd.ee("DataProjectId"));
            if (!hasProject)
            {
                throw aog.D ("GoogleBigQueryCore", "DataProjectId must either be set in the connection or specified as the catalog of the table.", new object[0]);
            }
        }
        protected internal void t ()
        {
            bool hasProject = !Uv.QK(dzd.ee("BillingProjectId"));
            if (!hasProject)
            {
                throw aog.D ("GoogleBigQueryCore", "ProjectId must either be set in the connection or specified as the catalog of the table.", new object[0]);
            }
        }
        protected internal void j ()
        {
            bool hasDataset = !Uv.QK(dzd.ee("DatasetId"));
            if (!hasDataset)
            {
                throw aog.D ("GoogleBigQueryCore", "DatasetId must either be set in the connection or specified as the schema of the table.", new object[0]);
            }
        }
        /// <summary>
        /// Adds defaultDataset to a query body on the branch where Uv.QK(datasetId) is false,
        /// including projectId only when Uv.QK(projectId) is false. On the other branch nothing is
        /// written, but a boolean setting is read and, when it is true while projectId differs from
        /// billingProjectId, the call throws.
        /// </summary>
        protected internal void f (string billingProjectId, string projectId, string datasetId, ane body)
        {
            bool passthrough;
            bool flag = !Uv.QK(datasetId);
            if (!flag)
            {
                passthrough = Uv.Cj(dzd.ee(""), false);
                flag = !passthrough || projectId.Equals(billingProjectId);
                if (!flag)
                {
                    throw new lj("GoogleBigQuery", "Cannot query when QueryPassthrough=true with different BillingProjectId and ProjectId settings. This is only allowed when QueryPassthrough=false because query tables are qualified internally. BillingProjectId must be cleared and all queries must use fully qualified table names.");
                }
            }
            else
            {
                body.o("defaultDataset").w();
                body.o("datasetId").y(datasetId);
                flag = Uv.QK(projectId);
                if (!flag)
                {
                    body.o("projectId").y(projectId);
                }
                body.M();
            }
        }
        /// <summary>
        /// Writes destinationTable with the three given ids.
        /// </summary>
        protected internal void w (string projectId, string datasetId, string tableId, ane body)
        {
            body.o("destinationTable").w().o("projectId").y(projectId).o("datasetId").y(datasetId).o("tableId").y(tableId).M();
        }
        /// <summary>
        /// Loads key columns and type overrides from dzd; each KeyColumns entry for which Uv.QK is
        /// false is added to T as both key and value.
        /// </summary>
        protected internal void p ()
        {
            eac = Uv.Cj(dzd.ee(""), false);
            int keyCount = dzd.es("KeyColumns");
            for (int i = 0; i < keyCount; i++)
            {
                string key = dzd.WW("KeyColumns", i);
                bool isEmpty = Uv.QK(key);
                if (!isEmpty)
                {
                    T.w(key, key);
                }
            }
            // TypeOverrideType is read at the same index as its alias, so the two lists are paired
            // by position.
            for (int i = 0; i < dzd.es("TypeOverrideAlias"); i++)
            {
                X.w(dzd.WW("TypeOverrideAlias", i), dzd.WW("TypeOverrideType", i));
            }
        }
        /// <summary>
        /// Seeds the field tree from the FieldSchemaMeta, TypeSchemaMeta and ModeSchemaMeta lists
        /// read at the same index; dzr must already exist, which E ensures by creating it first.
        /// </summary>
        protected internal void I ()
        {
            for (int i = 0; i < dzd.es("FieldSchemaMeta"); i++)
            {
                dzr.x (dzd.WW("FieldSchemaMeta", i), dzd.WW("TypeSchemaMeta", i), dzd.WW("ModeSchemaMeta", i));
            }
        }
        /// <summary>
        /// Emits schema columns from stored metadata rather than from a response. schemaIndexes
        /// maps each FieldSchemaMeta name to its position; for each query field dzp[i] it finds
        /// that position and writes column dzq[i] with that schema entry's type and mode, so dzp
        /// and dzq need at least as many entries as FieldSchemaMeta.
        /// </summary>
        protected internal void q ()
        {
            int fieldCount = dzd.es("FieldSchemaMeta");
            int[] queryIndexes = new int[fieldCount];
            kCw<string, int> schemaIndexes = new kCw<string, int>();
            for (int i = 0; i < fieldCount; i++)
            {
                schemaIndexes.w(dzd.WW("FieldSchemaMeta", i), i);
            }
            for (int i = 0; i < fieldCount; i++)
            {
                string field = dzd.WW("FieldQueryMeta", i);
                int index = schemaIndexes.w(field);
                queryIndexes[i] = index;
            }
            for (int i = 0; i < fieldCount; i++)
            {
                int index = schemaIndexes.w(dzp[i]);
                w(dzq[i], dzd.WW("TypeSchemaMeta", index), dzd.WW("ModeSchemaMeta", index));
            }
            dzo = true;
            // The column writer puts its own keys into ear, so ear is cleared afterwards and
            // refilled with G[i] mapped to the schema position of dzp[i]; if query field 0 is the
            // schema entry at position 2, key G[0] maps to 2.
            ear.Clear();
            for (int i = 0; i < dzd.es("FieldSchemaMeta"); i++)
            {
                ear.M(G[i], schemaIndexes.w(dzp[i]));
            }
            // The column writer stores failures in S rather than throwing, so they surface here.
            bool noError = S == null;
            if (!noError)
            {
                throw S;
            }
        }
        /// <summary>
        /// Emits columns from the field tree built while parsing, following fb from the node
        /// dzr.fm() returns and skipping nodes whose f() is null.
        /// </summary>
        protected internal void o ()
        {
            aoi field = dzr.fm();
            bool hasColumns = false;
            while (field != null)
            {
                bool noError = S == null;
                if (!noError)
                {
                    break;
                }
                bool noName = field.f() == null;
                if (!noName)
                {
                    hasColumns = true;
                    w(field.f(), field.b(), field.G());
                }
                field = field.fb();
            }
            // A STRING NULLABLE no_columns_dummy column is written whenever no column was written,
            // including when the walk stopped at once because S was set.
            if (!hasColumns)
            {
                w("no_columns_dummy", "STRING", "NULLABLE");
            }
            dzo = true;
        }
        /// <summary>
        /// Returns a code per type name: TIMESTAMP 1, DATE 2, TIME 3, DATETIME 4, NUMERIC 5,
        /// BIGNUMERIC 6, and 0 for anything else; matching is exact and case-sensitive.
        /// </summary>
        public static int k(string type)
        {
            int result;
            bool flag = !type.Equals("TIMESTAMP");
            if (!flag)
            {
                result = 1;
            }
            else
            {
                flag = !type.Equals("TIME");
                if (!flag)
                {
                    result = 3;
                }
                else
                {
                    flag = !type.Equals("DATE");
                    if (!flag)
                    {
                        result = 2;
                    }
                    else
                    {
                        flag = !type.Equals("DATETIME");
                        if (!flag)
                        {
                            result = 4;
                        }
                        else
                        {
                            flag = !type.Equals("NUMERIC");
                            if (!flag)
                            {
                                result = 5;
                            }
                            else
                            {
                                flag = !type.Equals("BIGNUMERIC");
                                if (!flag)
                                {
                                    result = 6;
                                }
                                else
                                {
                                    result = 0;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Converts a type name to its standard SQL spelling: INTEGER to INT64, FLOAT or DOUBLE to
        /// FLOAT64, BOOLEAN to BOOL, others unchanged, with STRING given to Uv.Cs alongside the
        /// type. When Uv.CF(mode, "REPEATED") holds the result is wrapped, so INTEGER with that
        /// mode gives ARRAY&lt;INT64&gt;.
        /// </summary>
        public static string A(string type, string mode)
        {
            string result = Uv.Cs(type, "STRING");
            bool flag = !result.Equals("INTEGER");
            if (!flag)
            {
                result = "INT64";
            }
            else
            {
                flag = !result.Equals("FLOAT") && !result.Equals("DOUBLE");
                if (!flag)
                {
                    result = "FLOAT64";
                }
                else
                {
                    flag = !result.Equals("BOOLEAN");
                    if (!flag)
                    {
                        result = "BOOL";
                    }
                }
            }
            flag = !Uv.CF(mode, "REPEATED");
            if (!flag)
            {
                result = "ARRAY<" + result + ">";
            }
            return result;
        }
        /// <summary>
        /// Sets DataTypeName, and for some types Precision and Scale, from the lowercased BigQuery
        /// type. A mode that koq.r matches to repeated makes the column string unless unnestData is
        /// true. Legacy and standard names are both accepted; timestamp also gets other:timestamp,
        /// numeric gets 38 and 9, bignumeric 76 and 38, bytes becomes binary-base64, and geography,
        /// struct, array and record become string. Any other type throws an Invalid data type
        /// error.
        /// </summary>
        public static void b(kdZ column, string type, string mode, bool unnestData)
        {
            type = type.ToLower();
            bool flag = !koq.r(mode, "repeated") ? true : unnestData;
            if (!flag)
            {
                column.RV("DataTypeName", "string");
            }
            else
            {
                flag = !type.Equals("string");
                if (!flag)
                {
                    column.RV("DataTypeName", "string");
                }
                else
                {
                    flag = !type.Equals("integer") && !type.Equals("int64");
                    if (!flag)
                    {
                        column.RV("DataTypeName", "long");
                    }
                    else
                    {
                        flag = !type.Equals("float") && !type.Equals("float64");
                        if (!flag)
                        {
                            column.RV("DataTypeName", "double");
                        }
                        else
                        {
                            flag = !type.Equals("boolean") && !type.Equals("bool");
                            if (!flag)
                            {
                                column.RV("DataTypeName", "boolean");
                            }
                            else
                            {
                                flag = !type.Equals("timestamp");
                                if (!flag)
                                {
                                    column.RV("DataTypeName", "datetime");
                                    column.RV("Scale", "6");
                                    column.RV("other:timestamp", "True");
                                }
                                else
                                {
                                    flag = !type.Equals("date");
                                    if (!flag)
                                    {
                                        column.RV("DataTypeName", "date");
                                    }
                                    else
                                    {
                                        flag = !type.Equals("time");
                                        if (!flag)
                                        {
                                            column.RV("Scale", "3");
                                            column.RV("DataTypeName", "time");
                                        }
                                        else
                                        {
                                            flag = !type.Equals("datetime");
                                            if (!flag)
                                            {
                                                column.RV("DataTypeName", "datetime");
                                                column.RV("Scale", "6");
                                            }
                                            else
                                            {
                                                flag = !type.Equals("numeric");
                                                if (!flag)
                                                {
                                                    column.RV("DataTypeName", "decimal");
                                                    column.RV("Precision", "38");
                                                    column.RV("Scale", "9");
                                                }
                                                else
                                                {
                                                    flag = !type.Equals("bignumeric");
                                                    if (!flag)
                                                    {
                                                        column.RV("DataTypeName", "decimal");
                                                        column.RV("Precision", "76");
                                                        column.RV("Scale", "38");
                                                    }
                                                    else
                                                    {
                                                        flag = !type.Equals("bytes");
                                                        if (!flag)
                                                        {
                                                            column.RV("DataTypeName", "binary-base64");
                                                        }
                                                        else
                                                        {
                                                            flag = !type.Equals("geography");
                                                            if (!flag)
                                                            {
                                                                column.RV("DataTypeName", "string");
                                                            }
                                                            else
                                                            {
                                                                flag = !type.Equals("struct") && !type.Equals("array") && !type.Equals("record");
                                                                if (!flag)
                                                                {
                                                                    column.RV("DataTypeName", "string");
                                                                }
                                                                else
                                                                {
                                                                    string source = "GoogleBigQueryAdoOps.SysTableColumns";
                                                                    string message = "Invalid data type '{0}' found in Google BigQuery response.";
                                                                    object[] args = new object[]{type};
                                                                    throw aog.D (source, message, args);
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
        }
        /// <summary>
        /// Writes one schema column and records its key. The index comes from ear.p() before this
        /// call's key is added and selects the column name, table and key entries from dzq, V and G
        /// when those lists are present.
        /// </summary>
        protected internal void w (string name, string type, string mode)
        {
            int index = ear.p();
            bool flag = !dzn;
            if (!flag)
            {
                kdZ column;
                flag = !dzk;
                if (!flag)
                {
                    column = dzd.gY();
                }
                else
                {
                    column = dzd.gF();
                }
                try
                {
                    string columnName = dzq == null || dzq.Length == 0 ? name : dzq[index];
                    string tableName = V == null || V.Length == 0 ? dzd.ee("Table") : V[index];
                    column.RV("ColumnName", columnName);
                    column.RV("TableName", tableName);
                    // T and X are looked up by name, not by the column name that may come from
                    // dzq.
                    flag = !T.ContainsKey(name);
                    if (!flag)
                    {
                        column.RV("IsKey", "true");
                    }
                    else
                    {
                        column.RV("IsKey", "false");
                    }
                    column.RV("other:mode", mode);
                    column.RV("other:dataType", type);
                    // An override has the form type or type:format, and only the part before the
                    // colon becomes DataTypeName. For an override such as datetime with no colon,
                    // the whole string is the type and its upper form DATETIME sets Scale 6;
                    // DECIMAL or NUMERIC take 76 and 38 when Uv.CF matches the source type to
                    // bignumeric and 38 and 9 otherwise, and TIME takes Scale 3.
                    flag = !X.ContainsKey(name);
                    if (!flag)
                    {
                        string typeOverride = X.w(name);
                        int colon = typeOverride.IndexOf(':');
                        string overrideType = null;
                        string overrideFormat = null;
                        flag = !(colon == -1);
                        if (!flag)
                        {
                            overrideType = typeOverride;
                        }
                        else
                        {
                            overrideType = koq.r(typeOverride, 0, colon);
                            overrideFormat = koq.w(typeOverride, colon + 1);
                        }
                        flag = Uv.QK(overrideType);
                        if (!flag)
                        {
                            column.RV("DataTypeName", overrideType);
                            string upperType = overrideType.ToUpper();
                            flag = !upperType.Equals("DECIMAL") && !upperType.Equals("NUMERIC");
                            if (!flag)
                            {
                                bool isBigNumeric = Uv.CF(type, "bignumeric");
                                flag = !isBigNumeric;
                                if (!flag)
                                {
                                    column.RV("Precision", "76");
                                    column.RV("Scale", "38");
                                }
                                else
                                {
                                    column.RV("Precision", "38");
                                    column.RV("Scale", "9");
                                }
                            }
                            else
                            {
                                flag = !upperType.Equals("DATETIME") && !upperType.Equals("TIMESTAMP");
                                if (!flag)
                                {
                                    column.RV("Scale", "6");
                                }
                                else
                                {
                                    flag = !upperType.Equals("TIME");
                                    if (!flag)
                                    {
                                        column.RV("Scale", "3");
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without an override, b derives the type; dzi is passed so repeated
                        // columns keep their element type only when arrays are unnested as data.
                        b(column, type, mode, dzi);
                    }
                    // Required is true only when koq.r matches the mode against Required.
                    flag = !koq.r(mode, "Required");
                    if (!flag)
                    {
                        column.RV("Required", "true");
                    }
                    else
                    {
                        column.RV("Required", "false");
                    }
                    column.RV("IsReadOnly", "false");
                    column.RV("Description", "This is a generated column, no description is available.");
                    column.RV("@isschema", "true");
                    // Buffered columns wait in dzl, created on first use; unbuffered ones go
                    // through dzd.gQ at once.
                    flag = !dzk;
                    if (!flag)
                    {
                        flag = !(dzl == null);
                        if (!flag)
                        {
                            dzl = new wia<kdZ>();
                        }
                        dzl.Add(column);
                    }
                    else
                    {
                        dzd.gQ();
                    }
                }
                catch (Exception ex)
                {
                    S = new lj ("BigQueryOpsBigQueryCore", Uv.Rx(ex), ex);
                }
            }
            // The key is recorded even when dzn is false or building failed, keeping ear in step
            // with every column considered; without G it is the lowercased name.
            string key = G == null || G.Length == 0 ? name.ToLower() : G[index];
            ear.M(key, index);
        }
        private void FailIncompleteQuery()
        {
            dzd.gF ().nW(false);
            try
            {
                dzd.WR("@iserror", "true");
                dzd.WR("Region", dzg);
                dzd.WR("JobId", dzf);
                dzd.gQ();
            }
            catch (lj )
            {
            }
            dzo = true;
            S = aog.D ("GoogleBigQueryCore", "Query did not complete synchronously because it took too long to execute, please set Destination Table and rerun the query.", new object[0]);
        }
        /// <summary>
        /// Passes each received buffer to the connection and then calls its p method.
        /// </summary>
        public void K (char[] buffer, int offset, int length)
        {
            connection.n(buffer, offset, length);
            connection.p();
        }
        public void O(int code, string text)
        {
        }
        public void P(string name, int code, string text)
        {
        }
        public void i(int code)
        {
        }
        public void e(int code, string text)
        {
        }
        /// <summary>
        /// Records a non-zero status as an lj whose first argument is the status number as text,
        /// unless an error is already pending.
        /// </summary>
        public void s(int status, string description)
        {
            bool flag = status == 0 || S != null;
            if (!flag)
            {
                S = new lj(status + "", description);
            }
        }
        /// <summary>
        /// Tracks the Content-type header: a value containing json is stored as json, anything else
        /// is kept as given and makes F reject the body.
        /// </summary>
        public void n(string header, string value)
        {
            bool flag = !Uv.CF(header, "Content-type");
            if (!flag)
            {
                flag = !value.Contains("json");
                if (!flag)
                {
                    contentType = "json";
                }
                else
                {
                    contentType = value;
                }
            }
        }
        public void h(int code, string name, string value)
        {
        }
        public void g(string text, bool[] flags)
        {
        }
        public void F(byte[] data, string name, string type, string value, bool[] flags)
        {
        }
        public void O(string text)
        {
        }
        public void B(string name, string value, string domain, string path, string expires, bool flag)
        {
        }
        public void s(int code)
        {
        }
        public void d(string name, int code, string text)
        {
        }
        /// <summary>
        /// Feeds body data to the parser only for kind 1 and while no error is pending. A non-json
        /// content type becomes a 500 error in S; parser failures go to S, lj as is and others
        /// wrapped with Error decoding text.
        /// </summary>
        public void F(int kind, byte[] data, int offset, int length)
        {
            bool flag = kind != 1 || S != null;
            if (!flag)
            {
                flag = contentType.Equals("json");
                if (!flag)
                {
                    string code = "500";
                    string message = "Invalid JSON markup. Expected json, but instead found [{0}].";
                    object[] args = new object[]{contentType};
                    S = ee.w (code, message, args);
                }
                else
                {
                    try
                    {
                        parser.x(data, offset, length);
                    }
                    catch (lj ex)
                    {
                        S = ex;
                    }
                    catch (Exception ex)
                    {
                        S = new lj ("", "Error decoding text: " + Uv.Rx(ex), ex);
                    }
                }
            }
        }
        /// <summary>
        /// Completes a parse. Unlike the streaming handlers, failures from the parser's final step
        /// are thrown, lj unchanged and others wrapped.
        /// </summary>
        public void w()
        {
            try
            {
                parser.l();
            }
            catch (lj )
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new lj("GoogleBigQuery", "Error decoding text: " + Uv.Rx(ex), ex);
            }
            // Lets an installed row parser finish through JJ.
            bool flag = dzs == null;
            if (!flag)
            {
                dzs.JJ();
            }
            // When no rows element was seen the schema has not been emitted yet, so it is written
            // from the field tree here and any buffered columns are flushed.
            flag = dzo;
            if (!flag)
            {
                this.o();
                flag = dzl == null;
                if (!flag)
                {
                    kog<kdZ> rows = dzl.v();
                    try
                    {
                        while (rows.MoveNext())
                        {
                            kdZ row = rows.Current;
                            dzd.gF().nu(row);
                            dzd.gQ();
                        }
                    }
                    finally
                    {
                        flag = rows == null;
                        if (!flag)
                        {
                            ((IDisposable)rows).Dispose();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Prepares a response parse; dzd must already be set. It takes the audit object and the
        /// flatten and unnest settings, loads the four query-metadata lists, configures a kk
        /// connection over source, creates the parser with this object and a fresh field tree, and
        /// reads RowPosition and ReadLimit.
        /// </summary>
        public void E(object source, bool audit, bool lazySchema)
        {
            W = (aol)dzd.ea("bigqueryaudit");
            c = audit;
            dzh = Uv.Cj(dzd.ee("FlattenObjects"), true);
            string unnest = Uv.Cs(dzd.ee("UnnestArrays"), "none").ToLower();
            dzj = !unnest.Equals("none");
            dzi = unnest.Equals("data");
            dzp = Uv.es(dzd.gL(), "FieldQueryMeta");
            dzq = Uv.es(dzd.gL(), "ColumnQueryMeta");
            V = Uv.es(dzd.gL(), "TableQueryMeta");
            G = Uv.es(dzd.gL(), "KeyIndexQueryMeta");
            connection = new kk((kC)source);
            connection.T(false);
            connection.w("CacheContent=false");
            connection.w("FireEventsOnBrackets=true");
            parser = new Ut("utf-8", this);
            dzr = aoi.r();
            dzr.t(dzj);
            dzr.N(dzh);
            dzu = Uv.Ct(dzd.ee("RowPosition"), 0);
            dzv = Uv.Ct(dzd.ee("ReadLimit"), -1);
            bool flag = lazySchema;
            if (!flag)
            {
                I();
            }
            flag = dzi ? false : lazySchema;
            if (!flag)
            {
                this.q();
            }
        }
        /// <summary>
        /// Converts a raw token: the literal null gives null, a value starting and ending with a
        /// double quote goes through koq.r(value, 1, value.Length - 1), and anything else, such as
        /// 42 or true, is returned unchanged.
        /// </summary>
        public string r(string value)
        {
            string result;
            bool flag = !value.Equals("null");
            if (!flag)
            {
                result = null;
            }
            else
            {
                flag = value[0] != '"' || !(value[value.Length - 1] == '"');
                if (!flag)
                {
                    result = koq.r(value, 1, value.Length - 1);
                }
                else
                {
                    result = value;
                }
            }
            return result;
        }
        /// <summary>
        /// Forwards the value to the row parser while it is active and keeps the converted value in
        /// H for m.
        /// </summary>
        public void g(string value)
        {
            bool flag = !dzt;
            if (!flag)
            {
                dzs.g(value);
            }
            H = r(value);
        }
        /// <summary>
        /// Handles an opening name while no error is pending. While the row parser is active the
        /// name is forwarded to it first; the rows name itself is not, since dzt only becomes true
        /// while handling it.
        /// </summary>
        public void a(string name)
        {
            kdZ row;
            bool flag = S == null;
            if (!flag)
            {
            }
            else
            {
                flag = !dzt;
                if (!flag)
                {
                    dzs.a(name);
                }
                flag = !name.Equals("{");
                if (!flag)
                {
                    eam = false;
                }
                // A fields list opens under the pending field, so that field is added to dzr first
                // and dzr takes the returned node; eah counts the depth.
                flag = !name.Equals("fields");
                if (!flag)
                {
                    eah++;
                    flag = dzw == null;
                    if (!flag)
                    {
                        dzr = dzr.x(dzw, dzx, dzy);
                        dzw = null;
                        dzx = null;
                        dzy = null;
                    }
                }
                else
                {
                    // At rows the schema is emitted if still pending, the field tree is finished
                    // with ff, and a row parser is installed, aop for data unnesting and aod
                    // otherwise. It receives dzd, ear, values from dzr, the read limit and the row
                    // position.
                    flag = !name.Equals("rows");
                    if (!flag)
                    {
                        flag = dzo;
                        if (!flag)
                        {
                            this.o();
                        }
                        dzr.ff();
                        aoy rowParser;
                        if (!dzi)
                        {
                            rowParser = new aod();
                        }
                        else
                        {
                            rowParser = new aop();
                        }
                        dzs = rowParser;
                        dzs.JL(dzd);
                        dzs.JF(ear);
                        dzs.JB(dzr.c());
                        dzs.JY(dzr.w());
                        dzs.JQ(dzr.x());
                        dzs.JV(dzr.o());
                        dzs.Ju(dzr.fr());
                        dzs.mz(dzv);
                        dzs.mX(dzu);
                        dzt = true;
                        try
                        {
                            // Buffered columns are flushed before any row, and an lj from that
                            // flush is kept in S.
                            flag = !dzk || dzl == null;
                            if (!flag)
                            {
                                kog<kdZ> rows = dzl.v();
                                try
                                {
                                    while (rows.MoveNext())
                                    {
                                        row = rows.Current;
                                        dzd.gF().nu(row);
                                        dzd.gQ();
                                    }
                                }
                                finally
                                {
                                    flag = rows == null;
                                    if (!flag)
                                    {
                                        ((IDisposable)rows).Dispose();
                                    }
                                }
                            }
                        }
                        catch (lj ex)
                        {
                            S = ex;
                        }
                    }
                }
                // H is cleared so a scalar seen before this name is not taken for a later one.
                H = null;
            }
        }
        /// <summary>
        /// Handles a closing name while no error is pending. While the row parser is active it
        /// receives the name and stops receiving events once dzs.Jm() returns true.
        /// </summary>
        public void m(string name)
        {
            bool limitReached;
            bool flag = S == null;
            if (!flag)
            {
            }
            else
            {
                flag = !dzt;
                if (!flag)
                {
                    dzs.m(name);
                    dzt = !dzs.Jm();
                    flag = !dzt;
                    if (!flag)
                    {
                        return;
                    }
                    // After rows finish, the position is read back. With data unnesting, while the
                    // limit is not reached and Uv.QK(U) is false, the position is appended to U
                    // and passed to the PAGEPROVIDER object, so U j1|t2|EU| with position 500
                    // becomes j1|t2|EU|500; lj failures from the provider are ignored.
                    dzu = dzs.Jg();
                    limitReached = dzv != -1 && dzu >= dzv || Uv.QK(this.U);
                    flag = !dzi ? true : limitReached;
                    if (!flag)
                    {
                        this.U = this.U + dzu;
                        try
                        {
                            wwi provider = (wwi)dzd.ea ("PAGEPROVIDER");
                            provider.Fa (this.U);
                        }
                        catch (lj )
                        {
                        }
                    }
                }
                else
                {
                    flag = !name.Equals("fields");
                    if (!flag)
                    {
                        eah--;
                    }
                    // Inside a fields list, name, type and mode values are collected, and a
                    // closing brace adds the pending field once per object, guarded by eam, then
                    // moves dzr to dzr.fP().
                    flag = eah <= 0;
                    if (!flag)
                    {
                        flag = !name.Equals("name");
                        if (!flag)
                        {
                            dzw = H;
                        }
                        else
                        {
                            flag = !name.Equals("type");
                            if (!flag)
                            {
                                dzx = H;
                            }
                            else
                            {
                                flag = !name.Equals("mode");
                                if (!flag)
                                {
                                    dzy = H;
                                }
                                else
                                {
                                    flag = !name.Equals("}");
                                    if (!flag)
                                    {
                                        flag = eam;
                                        if (!flag)
                                        {
                                            flag = dzw == null;
                                            if (!flag)
                                            {
                                                dzr = dzr.x(dzw, dzx, dzy);
                                                dzw = null;
                                                dzx = null;
                                                dzy = null;
                                            }
                                            eam = true;
                                        }
                                        dzr = dzr.fP();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // In buffered mode a pageToken is handled as an incomplete query.
                        // Otherwise U is built from the job id, the token and the location, each
                        // followed by a bar, and handed to the PAGEPROVIDER object at once unless
                        // unnesting as data, where m first appends the row position.
                        flag = !name.Equals("pageToken");
                        if (!flag)
                        {
                            flag = !dzk;
                            if (!flag)
                            {
                                this.FailIncompleteQuery();
                            }
                            else
                            {
                                this.U = Uv.Cs(dzf, "") + "|" + H + "|" + Uv.Cs(dzg, "") + "|";
                                flag = dzi;
                                if (!flag)
                                {
                                    try
                                    {
                                        wwi provider = (wwi)dzd.ea ("PAGEPROVIDER");
                                        provider.Fa (this.U);
                                    }
                                    catch (lj )
                                    {
                                    }
                                }
                            }
                        }
                        else
                        {
                            flag = !name.Equals("jobId");
                            if (!flag)
                            {
                                dzf = H;
                            }
                            else
                            {
                                flag = !name.Equals("projectId");
                                if (!flag)
                                {
                                    dze = H;
                                }
                                else
                                {
                                    // Audit runs when location closes, so jobId and projectId must
                                    // close before it to be included; the call needs the audit
                                    // flag and all three values, and its failures go to S.
                                    flag = !name.Equals("location");
                                    if (!flag)
                                    {
                                        dzg = H;
                                        flag = !c || Uv.QK(dzf) || Uv.QK(dze) || Uv.QK(dzg);
                                        if (!flag)
                                        {
                                            try
                                            {
                                                W.r(dze, dzf, dzg);
                                            }
                                            catch (Exception ex)
                                            {
                                                S = new lj ("BigQuery", Uv.Rx(ex), ex);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A jobComplete value of false fails the query through the
                                        // incomplete-query path.
                                        flag = !name.Equals("jobComplete") || !H.Equals("false");
                                        if (!flag)
                                        {
                                            this.FailIncompleteQuery();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        public void J(string text)
        {
        }
        public void C(string text)
        {
        }
        public void e()
        {
        }
        public void s()
        {
        }
    }
    /// <summary>
    /// Implements kn with every handler empty, so it can be passed where a kn is required and all
    /// events are discarded.
    /// </summary>
    internal sealed class aoU : kn
    {
        public aoU ()
        {
        }
        public void O(int code, string text)
        {
        }
        public void P(string name, int code, string text)
        {
        }
        public void s(int status, string description)
        {
        }
        public void i(int code)
        {
        }
        public void e(int code, string text)
        {
        }
        public void n(string header, string value)
        {
        }
        public void h(int code, string name, string value)
        {
        }
        public void g(string text, bool[] flags)
        {
        }
        public void B(string name, string value, string domain, string path, string expires, bool flag)
        {
        }
        public void d(string name, int code, string text)
        {
        }
        public void F(int kind, byte[] data, int offset, int length)
        {
        }
        public void s(int code)
        {
        }
        public void O(string text)
        {
        }
        public void F(byte[] data, string name, string type, string value, bool[] flags)
        {
        }
    }
}
