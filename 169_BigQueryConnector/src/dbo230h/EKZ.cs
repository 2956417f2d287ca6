/*
 * Builds BigQuery REST request bodies with the small JSON writer EES and sends them. EKZ writes a
 * load-job body in a fixed order: header, source, destination, format options, then any extra raw
 * properties. It posts that body to the billing project's jobs endpoint and passes the returned
 * job reference to the audit object stored on the connection. EEq builds a query request with
 * resolved project ids and a derived timeout, posts it to the queries endpoint and rethrows any
 * error recorded while the response is read. EES tracks open objects and arrays on a stack plus a
 * flag saying whether the next item needs a comma.
 */
namespace dbo230h
{
    using System;
    using System.Threading;

    internal class EKZ : EKh, RO
    {
        /// <summary>
        /// Even entries are connection property names and odd entries the JSON keys they map to;
        /// the values are inserted as raw JSON text, so each property must already hold valid JSON.
        /// </summary>
        private static string[] propertyMappings = {
            "DestinationTableProperties", "destinationTableProperties", "DestinationTableSchema", "schema",
            "DestinationEncryptionConfiguration", "destinationEncryptionConfiguration", "TimePartitioning",
            "timePartitioning", "RangePartitioning", "rangePartitioning", "Clustering", "clustering",
            "SchemaUpdateOptions", "schemaUpdateOptions", "ParquetOptions", "parquetOptions", "DSBackupProjectionFields",
            "projectionFields", "HivePartitioningOptions", "hivePartitioningOptions", "DecimalTargetTypes",
            "decimalTargetTypes"
        };

        public string Sp()
        {
            string s = "";
            return s;
        }

        /// <summary>
        /// Must run first: it opens the root object, the jobReference object, the configuration
        /// object and the load object, and leaves load open so the later writers add their keys
        /// inside it.
        /// </summary>
        private void WriteJobHeader(EES json)
        {
            var projectId = aa.PJ(this.egw.Cq("BillingProjectId"), "");
            if (aa.SZ(projectId))
            {
                throw EKN.E("GoogleBigQueryCore", "Could not determine ProjectId for the operation. " +
                    "Please see the documentation for the ProjectId property.");
            }

            var region = aa.PJ(this.egw.Cq("Region"), "");
            var dryRun = aa.Pg(this.egw.Cq("DryRun"), false);

            // The job id is kept in the J field as well as written into jobReference below.
            this.J = this.I();

            json.Q().d("kind").c("bigquery#job").d("jobReference").Q().d("projectId").c(projectId);

            if (!aa.SZ(region))
            {
                json.d("location").c(region);
            }
            
            // R() closes jobReference, so configuration becomes a sibling key of jobReference in
            // the root object.
            json.d("jobId").c(this.J).R().d("configuration").Q().d("dryRun").T(dryRun).d("load").Q();
        }


        /// <summary>
        /// The SourceURIs value passed through aa.Bg with a space character gives the URI list; an
        /// empty list or an empty first entry stops the load.
        /// </summary>
        private void WriteSource(EES json)
        {
            var sourceUris = aa.Bg(this.egw.Cq("SourceURIs"), ' ');
            if (sourceUris.Length == 0 || aa.SZ(sourceUris[0]))
            {
                throw new PP("GoogleBigQuery", "At least one entry for SourceURIs is required to perform a load.");
            }

            var sourceFormat = this.egw.Cq("SourceFormat");
            var ignoreUnknownValues = aa.Pg(this.egw.Cq("IgnoreUnknownValues"), false);

            // Opens sourceUris as an array; each URI is written as a string element and R() closes
            // the array before sourceFormat.
            json.d("sourceUris").G();

            foreach (var uri in sourceUris)
                json.c(uri);

            // A missing SourceFormat is written as JSON null, since c writes null for a null
            // string.
            json.R().d("sourceFormat").c(sourceFormat).d("ignoreUnknownValues").T(ignoreUnknownValues);
        }

        /// <summary>
        /// Resolves the destination through EKh.A, so the table name may carry the project and
        /// dataset, then checks that both came out non-empty.
        /// </summary>
        private void WriteDestination(EES json)
        {
            var useLegacySql = aa.Pg(this.egw.Cq("UseLegacySQL"), true);
            var dataProjectId = aa.PJ(this.egw.Cq("DataProjectId"), "");
            var datasetId = aa.PJ(this.egw.Cq("DatasetId"), "");
            var destinationTable = aa.PJ(this.egw.Cq("DestinationTable"), "");
            if (aa.SZ(destinationTable))
            {
                throw new PP("GoogleBigQuery", "A DestinationTable must be provided to perform a load.");
            }

            var parts = EKh.A(dataProjectId, datasetId, destinationTable, useLegacySql);
            dataProjectId = parts[0];
            datasetId = parts[1];
            destinationTable = parts[2];

            if (aa.SZ(dataProjectId))
            {
                throw EKN.E("GoogleBigQueryCore", "Could not determine data ProjectId for the operation. " +
                    "Please see the documentation for the ProjectId property.");
            }

            if (aa.SZ(datasetId))
            {
                throw EKN.E("GoogleBigQueryCore", "Could not determine DatasetId for the operation. " +
                    "Please see the documentation for the DatasetId property.");
            }

            // Without explicit settings the load creates the table when needed and appends to
            // existing rows.
            var createDisposition = aa.PJ(this.egw.Cq("CreateDisposition"), "CREATE_IF_NEEDED");
            var writeDisposition = aa.PJ(this.egw.Cq("WriteDisposition"), "WRITE_APPEND");

            this.c(dataProjectId, datasetId, destinationTable, json);

            json.d("createDisposition").c(createDisposition).d("writeDisposition").c(writeDisposition);
        }

        /// <summary>
        /// Only the options matching the source format are written; any other format, such as
        /// PARQUET, adds nothing here.
        /// </summary>
        private void WriteFormatOptions(EES json)
        {
            var autodetect = aa.Pg(this.egw.Cq("Autodetect"), false);
            var maxBadRecords = aa.PP(this.egw.Cq("MaximumBadRecords"), 0);
            var encoding = aa.PJ(this.egw.Cq("CSVEncoding"), "UTF-8");
            var nullMarker = aa.PJ(this.egw.Cq("CSVNullMarker"), "");
            var fieldDelimiter = aa.PJ(this.egw.Cq("CSVFieldDelimiter"), ",");
            var quote = aa.PJ(this.egw.Cq("CSVQuote"), "\"");
            var skipLeadingRows = this.egw.Cq("CSVSkipLeadingRows");
            var allowQuotedNewlines = aa.Pg(this.egw.Cq("CSVAllowQuotedNewlines"), false);
            var allowJaggedRows = aa.Pg(this.egw.Cq("CSVAllowJaggedRows"), false);
            var useAvroLogicalTypes = aa.Pg(this.egw.Cq("AvroUseLogicalTypes"), true);

            var format = this.egw.Cq("SourceFormat").ToUpper();
            if (format.Equals("NEWLINE_DELIMITED_JSON"))
            {
                // maxBadRecords is written as a bare number, not a quoted string.
                json.d("maxBadRecords").J("" + maxBadRecords).d("autodetect").T(autodetect);
            }
            else if (format.Equals("CSV"))
            {
                json.d("maxBadRecords").J("" + maxBadRecords).d("autodetect").T(autodetect)
                    .d("encoding").c(encoding).d("fieldDelimiter").c(fieldDelimiter).d("quote").c(quote)
                    .d("allowQuotedNewlines").T(allowQuotedNewlines).d("allowJaggedRows").T(allowJaggedRows);
                if (!aa.SZ(skipLeadingRows))
                {
                    // The skip count is written raw, so it must be a numeric literal for the body
                    // to stay valid JSON.
                    json.d("skipLeadingRows").J(skipLeadingRows ?? "");
                }
                if (!aa.SZ(nullMarker))
                {
                    json.d("nullMarker").c(nullMarker);
                }
            }
            else if(format.Equals("AVRO"))
            {
                json.d("useAvroLogicalTypes").T(useAvroLogicalTypes);
            }
        }

        /// <summary>
        /// Assembles the load-job body, posts it and records the created job through the audit
        /// object; the connection is closed even when the post or the parse throws.
        /// </summary>
        public void ro(hmx o)
        {
            this.egw = o;

            var audit = (EKS)o.Cx("bigqueryaudit");
            string billingProjectId = aa.PJ(this.egw.Cq("BillingProjectId"), "");

            var json = new EES();
            this.WriteJobHeader(json);
            this.WriteSource(json);
            this.WriteDestination(json);
            this.WriteFormatOptions(json);

            for (int i = 0; i < propertyMappings.Length; i += 2) // propertyMappings holds pairs of property names and JSON keys
            {
                var value = this.egw.Cq(propertyMappings[i]);
                if (!aa.SZ(value))
                {
                    // Written with J, so the value goes into the load object unquoted and
                    // unescaped.
                    json.d(propertyMappings[i + 1]).J(value);
                }
            }

            // Closes every container still open (load, configuration and the root object) so the
            // body is complete before it is sent.
            json.F();

            var request = this.I(aa.hh(billingProjectId) + "/jobs", "application/json");
            var connection = new KE(request);
            var client = new KD();
            var response = "";
            var parser = new xh(this.egw);
            var mappings = new KKq();
            // jobId and location under jobReference are mapped to the JobId and Region columns;
            // the audit call below reads its values from the first parsed row.
            mappings.k("/json/jobReference/jobId", "JobId");
            mappings.k("/json/jobReference/location", "Region");
            try
            {
                connection.P(json.ToString());
                response = client.E(connection, "POST");
                parser.V(response, mappings, "/", true);

                var row = parser.W().nj(0);
                var projectId = row.Ca("jobReference_projectId");
                var jobId = row.Ca("jobId");
                var region = row.Ca("region");

                audit.Y(projectId, jobId, region);
            }
            finally
            {
                connection.F();
            }
        }
    }

    /// <summary>
    /// Runs a query through the queries endpoint, with the billing project falling back to the data
    /// project and a timeout drawn from ApiTimeout, then Timeout, then a default.
    /// </summary>
    internal class EEq : EKh, RO
    {
        public string Sp()
        {
            string s = "";
            return s;
        }

        public void ro(hmx o)
        {
            this.egw = o;

            // The PreferAsync setting is stored on the instance before the request is built.
            this.eha = aa.Pg(this.egw.Cq("PreferAsync"), false);

            var useLegacySql = aa.Pg(this.egw.Cq("useLegacySql"), true);
            var pageToken = aa.PJ(this.egw.Cq("pageToken"), "");
            var prettyPrint = aa.PJ(this.egw.Cq("prettyPrint"), "");
            var billingProjectId = aa.PJ(this.egw.Cq("BillingProjectId"), "");
            var dataProjectId = aa.PJ(this.egw.Cq("DataProjectId"), "");
            var datasetId = aa.PJ(this.egw.Cq("DatasetId"), "");
            var tableId = this.egw.Cq("TableId");

            // Only with a TableId set does EKh.A resolve project and dataset parts from it.
            if (!aa.SZ(tableId))
            {
                var parts = EKh.A(dataProjectId, datasetId, tableId, useLegacySql);
                dataProjectId = aa.PJ(dataProjectId, parts[0]);
                datasetId = aa.PJ(datasetId, parts[1]);
                tableId = parts[2];
            }

            // With no billing project given, the data project pays for the query.
            if (aa.SZ(billingProjectId))
            {
                billingProjectId = dataProjectId;
            }

            if (aa.SZ(billingProjectId))
            {
                throw EKN.E("GoogleBigQueryCore", "Could not determine ProjectId for the operation. " +
                    "Please see the documentation for the ProjectId property.");
            }

            if (aa.SZ(dataProjectId))
            {
                throw EKN.E("GoogleBigQueryCore", "Could not determine data ProjectId for the operation. " +
                    "Please see the documentation for the ProjectId property.");
            }

            // ApiTimeout is taken as milliseconds, while Timeout is taken as seconds and
            // multiplied by 1000; with neither set the value is 10000, so Timeout "30" gives
            // 30000.
            int timeout;
            var timeoutValue = this.egw.Cq("ApiTimeout");
            if (!aa.SZ(timeoutValue))
            {
                timeout = aa.PP(timeoutValue, -1);
            }
            else
            {
                timeoutValue = this.egw.Cq("Timeout");
                if (!aa.SZ(timeoutValue))
                {
                    timeout = aa.PP(timeoutValue, -1) * 1000;
                }
                else
                {
                    timeout = 10000;
                }
            }

            // A zero timeout is replaced by six hours in milliseconds (21600000).
            if (timeout == 0)
            {
                timeout = 6 * 60 * 60 * 1000; // 6 hours
            }

            var useQueryCache = aa.Pg(this.egw.Cq("UseQueryCache"), true);

            var query = this.egw.Cq("Query");

            if (aa.SZ(query))
            {
                throw new PP("GoogleBigQuery", "Query required to execute query job");
            }

            var json = new EES();
            json.Q().d("kind").c("bigquery#queryRequest").d("query").c(query);

            if (!aa.SZ(this.egw.Cq("MaxResults")))
            {
                // MaxResults is written raw, so it must be a number.
                json.d("maxResults").J("" + this.egw.Cq("MaxResults"));
            }

            this.m(billingProjectId, dataProjectId, datasetId, json);

            // timeoutMs is written as a bare number built from the timeout worked out above.
            json.d("useLegacySql").T(useLegacySql).d("timeoutMs").J("" + timeout).d("useQueryCache").T(useQueryCache);

            json.F();

            var url = new KKl().at(aa.hh(billingProjectId)).at("/queries");

            // The first query parameter gets "?" and any later one "&"; with both set the URL ends
            // "/queries?pageToken=...&prettyPrint=...".
            var hasQuery = false;
            if (!aa.SZ(pageToken))
            {
                url.at(hasQuery ? "&" : "?").at("pageToken=").at(aa.hh(pageToken));
                hasQuery = true;
            }

            if (!aa.SZ(prettyPrint))
            {
                url.at(hasQuery ? "&" : "?").at("prettyPrint=").at(aa.hh(prettyPrint));
                hasQuery = true;
            }

            this.O();
            this.N(this, true, true);

            // A present pageToken sets the e field to false after N has run, so the false value is
            // the one kept.
            if (!aa.SZ(this.egw.Cq("pageToken")))
            {
                this.e = false;
            }
            
            var request = this.I(url.ToString(), "application/json");
            var connection = new KE(request);
            connection.X(this);

            try
            {
                connection.P(json.ToString());
                connection.v();

                // The reply has to be read and handled before checking egv, which holds an error
                // recorded during that handling.
                this.m();

                if (this.egv != null)
                {
                    throw this.egv;
                }
            }
            finally
            {
                connection.F();
            }
        }
    }

    /// <summary>
    /// Append-only JSON writer: every call writes straight into the buffer and returns the writer
    /// for chaining. Keys and values must alternate inside objects, and F closes whatever is still
    /// open.
    /// </summary>
    internal class EES
    {
        /// <summary>
        /// True after a value or a closed container, so the next key or value gets a leading comma;
        /// false after an opening bracket or a key.
        /// </summary>
        private bool needsSeparator;
        private KKl builder = new KKl();
        /// <summary>
        /// Stack of open containers, 1 for an object and 2 for an array, which R reads to pick the
        /// closing bracket.
        /// </summary>
        private PZ containers = new PZ();

        private void WriteSeparator()
        {
            if (this.needsSeparator)
            {
                this.builder.at(",");
            }
        }

        /// <summary>
        /// Example: Q().d("a").c("x").d("b").T(true).R() writes a comma only before the key b,
        /// since opening and keys clear the flag and values set it.
        /// </summary>
        public EES Q()
        {
            this.WriteSeparator();
            this.needsSeparator = false;
            this.containers.G(1);
            this.builder.at("{");
            return this;
        }

        public EES G()
        {
            this.WriteSeparator();
            this.needsSeparator = false;
            this.builder.at("[");
            this.containers.G(2);
            return this;
        }

        public EES R()
        {
            // Pops the innermost container and writes its matching bracket. It sets
            // needsSeparator, so a value written right after a closed container gets a comma
            // before it.
            var kind = this.containers.F();
            if (kind == 1)
            {
                this.builder.at("}");
            }
            else
            {
                this.builder.at("]");
            }
            this.needsSeparator = true;
            return this;
        }

        /// <summary>
        /// A key clears the flag, so the value that follows gets no comma between it and the colon.
        /// </summary>
        public EES d(string s)
        {
            this.WriteSeparator();
            this.needsSeparator = false;
            aa.ER(s, true, this.builder);
            this.builder.at(":");
            return this;
        }

        /// <summary>
        /// A null string is written as the bare literal null; any other string goes through aa.ER.
        /// </summary>
        public EES c(string s)
        {
            this.WriteSeparator();
            this.needsSeparator = true;
            if (s == null)
            {
                this.builder.at("null");
            }
            else
            {
                aa.ER(s, true, this.builder);
            }
            return this;
        }

        public EES T(bool s)
        {
            this.WriteSeparator();
            this.needsSeparator = true;
            this.builder.at(s ? "true" : "false");
            return this;
        }

        /// <summary>
        /// Appends the text with no quoting or escaping, so the caller must pass a valid JSON
        /// literal such as a number or a prebuilt object.
        /// </summary>
        public EES J(string s)
        {
            this.WriteSeparator();
            this.needsSeparator = true;
            this.builder.at(s);
            return this;
        }

        /// <summary>
        /// Closes containers innermost first until the stack is empty; calling it on a finished
        /// document adds nothing.
        /// </summary>
        public void F()
        {
            while (!this.containers.J())
                this.R();
        }

        public override string ToString()
        {
            var s = this.builder.ToString();
            return s;
        }
    }
}
