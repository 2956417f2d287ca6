/*
 * Streams a BigQuery REST response through a JSON tokenizer and text decoder, and turns the
 * response into driver output. It builds a tree of schema fields and column metadata records, and
 * it sends everything under "rows" to a row writer. It also records the job id, project, location
 * and page token from the top-level properties. Errors raised during streaming are stored in
 * PendingError and not thrown at once, so later events are skipped until Finish or BuildSchema
 * raise them. Connection must be set and Initialize called before any chunk is decoded, and Finish
 * closes the stream. The same handler builds authorized API requests and request JSON fragments; a
 * subclass uses these to create the temporary-table dataset, and a separate listener type ignores
 * every event.
 */
namespace BigQueryConnector
{
    using System;
    using System.Data;
    using System.Data.Odbc;
    
    /// <summary>
    /// Handles unpacking of JSON responses.
    /// </summary>
    internal class QueryResponseHandler : IJsonEventListener, IJsonHandler, ICharWriter
    {
        /// <summary>
        /// Created in Initialize around the caller-supplied handler, so tokenizer events go to that
        /// handler, which need not be this object; WriteText is the only code here that feeds it.
        /// </summary>
        private JsonTokenizer tokenizer;

        /// <summary>
        /// Built in Initialize with "utf-8" and with this object as its ICharWriter; OnDecodeChunk
        /// passes raw bytes to it and Finish calls its b method.
        /// </summary>
        private JsonTextDecoder decoder;

        /// <summary>
        /// Holds the first error seen while streaming. OnErrorCode and OnDecodeChunk overwrite it
        /// only while it is null, OnStartContainer and OnTokenEnd do nothing while it is set, and
        /// BuildSchema throws it.
        /// </summary>
        protected internal BigQueryException PendingError;

        /// <summary>
        /// Must be assigned before Initialize, CreateApiRequest or any Require method runs, because
        /// all of them read settings through it.
        /// </summary>
        protected internal ConnectionContext Connection;

        /// <summary>
        /// Taken from the top-level "projectId" property in OnTokenEnd; with JobId and Location it
        /// decides whether the job is audited.
        /// </summary>
        protected internal string ProjectId;

        /// <summary>
        /// Set from the top-level "jobId" property and used as the first segment of PageToken and
        /// in the incomplete-job row.
        /// </summary>
        protected internal string JobId;

        /// <summary>
        /// Set from the top-level "location" property; auditing happens at that moment, so it only
        /// occurs if jobId and projectId came earlier in the response.
        /// </summary>
        protected internal string Location;

        /// <summary>
        /// Read in Initialize with a fallback of true and passed to SchemaTree.SetTopLevel.
        /// </summary>
        protected internal bool FlattenObjects;

        /// <summary>
        /// True only when the UnnestArrays setting is "data". It selects JsonTableBuilder over
        /// JsonResultParser, forces BuildSchema in Initialize, and switches paging to append the
        /// row position to PageToken.
        /// </summary>
        protected internal bool DataUnnestMode;

        /// <summary>
        /// True for any UnnestArrays value other than "none", including "data"; it is passed to
        /// SchemaTree.SetFlattenRecords.
        /// </summary>
        protected internal bool UnnestArrays;

        /// <summary>
        /// Read in Initialize. BuildSchema looks up each entry by name in the schema, so it needs
        /// at least as many entries as there are FieldSchemaMeta items.
        /// </summary>
        protected internal string[] FieldQueryNames;

        /// <summary>
        /// Output column names indexed by column position. When it is null or empty, AddColumn uses
        /// the schema name instead, and OnStartContainer uses its length to size the page buffer.
        /// </summary>
        protected internal string[] ColumnQueryNames;

        /// <summary>
        /// Table name for each column position. When it is null or empty, AddColumn uses the
        /// connection's "Table" setting for every column.
        /// </summary>
        protected internal string[] TableQueryNames;

        /// <summary>
        /// Names that ColumnIndexes is keyed by, one per column position. When it is null or empty,
        /// AddColumn derives the key from the column name through StringUtils.ho.
        /// </summary>
        protected internal string[] KeyIndexNames;

        /// <summary>
        /// Cursor into the field tree. Schema parsing moves it down with AddChild and back up with
        /// GetParent, so by the time "rows" arrives it should be back at the root that Initialize
        /// created.
        /// </summary>
        protected internal SchemaField2 SchemaTree;

        /// <summary>
        /// Created when the "rows" array opens; until then it is null, which is why Finish checks
        /// it before calling ThrowIfFailed.
        /// </summary>
        protected internal IListWriter RowWriter;

        /// <summary>
        /// While true, value, start and end events are forwarded to RowWriter instead of being read
        /// as schema or job properties.
        /// </summary>
        protected internal bool RowsStarted;

        /// <summary>
        /// Set when an "errorResult" or "errors" container opens; a later "reason" value containing
        /// responseTooLarge is only acted on after this is set.
        /// </summary>
        protected internal bool HasErrorResult;

        /// <summary>
        /// Maps a column's schema name to an override type string. AddColumn uses only the part
        /// before the first ':' as DataTypeName.
        /// </summary>
        protected internal NameMap<string, string> TypeOverrides = new NameMap<string, string>();

        /// <summary>
        /// Used as a set: LoadKeyColumns stores each key name as both key and value, and AddColumn
        /// only tests membership by schema name.
        /// </summary>
        protected internal NameMap<string, string> KeyColumns = new NameMap<string, string>();

        /// <summary>
        /// When false, AddColumn skips the metadata record entirely but still registers the column
        /// position in ColumnIndexes.
        /// </summary>
        protected internal bool ColumnMetadataEnabled = true;

        /// <summary>
        /// Becomes true once the columns have been emitted, or once ReportJobNotComplete has
        /// written its row. This stops the "rows" handling and Finish from emitting the columns a
        /// second time.
        /// </summary>
        protected internal bool SchemaEmitted = false;

        /// <summary>
        /// Starting row count passed to the row writer; after the rows array closes, it holds the
        /// writer's final count.
        /// </summary>
        protected internal int RowPosition;

        /// <summary>
        /// A value of -1 means no limit. Any other value stops data-mode paging once RowPosition
        /// reaches it.
        /// </summary>
        protected internal int ReadLimit = -1;

        /// <summary>
        /// CurrentFieldName, CurrentFieldType and CurrentFieldMode gather one schema field's
        /// properties until a nested "fields" array or the field's closing brace turns them into a
        /// tree node. After that they are reset to null.
        /// </summary>
        protected internal string CurrentFieldName;

        protected internal string CurrentFieldType;

        protected internal string CurrentFieldMode;

        /// <summary>
        /// Last scalar read, with its surrounding quotes removed, or null for JSON null. It is
        /// cleared whenever a container starts, so a property end only sees a value read inside
        /// that property.
        /// </summary>
        public string CurrentValue;

        protected internal JobAuditor AuditLog;

        protected internal PageBuffer PageBuffer;

        /// <summary>
        /// Starts as "json" and is replaced by OnHeader. Any other value makes OnDecodeChunk record
        /// an error instead of decoding.
        /// </summary>
        private string responseContentType = "json";

        /// <summary>
        /// A RANGE field carries a nested element object that has its own "type" property. This
        /// flag keeps that inner type from replacing RANGE, and it makes the element's closing
        /// brace not count as the end of the field.
        /// </summary>
        private bool inRangeType = false;

        public static void ApplyUserAgent(WebRequestInfo request, string applicationName, string edition)
        {
            // The User-Agent is a fixed driver string with the edition placed inside the angle
            // brackets; the application name is appended after a space only when the check on it
            // passes.
            string userAgent = "EvdeFen BigQuery Driver/24.0.9175.0(GPN:EvdeFen; <" + edition + ">)";
            
            if (!StringUtils.bJ(applicationName))
            {
                userAgent = userAgent + " " + applicationName;
            }
            
            request.Bd(userAgent);
        }

        /// <summary>
        /// Return the pre-defined JobID if provided, otherwise return a random JobID
        /// </summary>
        protected internal string ResolveJobId()
        {
            // A FixedJobId setting takes precedence; only when StringUtils.bJ rejects it is
            // StringUtils.G used instead.
            string fixedJobId = Connection.qd("FixedJobId");
            
            string jobId;
            
            if (!StringUtils.bJ(fixedJobId))
            {
                jobId = fixedJobId;
            }
            else
            {
                jobId = StringUtils.G();
            }
            
            return jobId;
        }
        
        /// <summary>
        /// Create a request for the connection.
        /// </summary>
        /// <param name="url">URL to connect to.</param>
        /// <param name="contentType">Content type to send.</param>
        protected internal WebRequestInfo CreateApiRequest(string url, string contentType)
        {
            // This is checked first, so a request is never built without an access token setting.
            this.RequireAccessToken();
            
            string accessToken = StringUtils.BP(Connection.qd("OAuthAccessToken"), "");
            
            WebRequestInfo request = new WebRequestInfo(Connection.Yi(), DbTypeMapper.kr(Connection));
            
            string baseUrl = "https://bigquery.googleapis.com/bigquery/v2/projects/";
            
            string endpointName;
            
            WebRequestInfo result;
            
            // If a private endpoint name is configured, the base host changes: the
            // ".googleapis.com" suffix becomes "-" plus the name plus ".p.googleapis.com". For
            // example, the name "abc" gives the suffix "-abc.p.googleapis.com". The connection
            // object is fetched twice, once for the check and once for the value.
            if (!StringUtils.bJ(((BigQueryConnection)Connection.qM("connection")).Sn("PrivateEndpointName")))
            {
                endpointName = ((BigQueryConnection)Connection.qM("connection")).Sn("PrivateEndpointName");
                
                baseUrl = StringUtils.DH(baseUrl, ".googleapis.com", "-" + endpointName + ".p.googleapis.com");
            }
            
            request.xZ(url.StartsWith("https://") ? url : baseUrl + url);
            request.dw("Bearer " + accessToken);
            
            // The content type is applied only when one was supplied; callers that pass none send
            // no content type through dJ.
            if (!StringUtils.bJ(contentType))
            {
                request.dJ(contentType);
            }
            
            ApplyUserAgent(request, Connection.qd("ApplicationName"), Connection.qd("Edition"));
            result = request;
            return result;
        }

        /// <summary>
        /// Resolves a possibly qualified table name into project, dataset and table, and falls back
        /// to the given projectId and datasetId for any parts that are not qualified.
        /// </summary>
        public static string[] SplitTableName(string projectId, string datasetId, string table, bool useLegacySql)
        {
            string[] split;
            
            string[] result;
            
            string[] parts = new string[3];
            parts[0] = projectId;
            parts[1] = datasetId;
            parts[2] = table;
            
            // Legacy names use ':' between project and dataset. The colon is handled first, so the
            // dot check then runs on what remains in parts[2].
            if (useLegacySql)
            {
                if (parts[2].Contains(":"))
                {
                    split = StringUtils.lv(parts[2], ":");
                    parts[0] = split[0];
                    parts[2] = split[1];
                }
                
                if (parts[2].Contains("."))
                {
                    split = StringUtils.lv(parts[2], ".");
                    parts[1] = split[0];
                    parts[2] = split[1];
                }
            }
            else
            {
                // Standard names use dots only. Two pieces replace the dataset and table, three
                // pieces replace all parts, and any other count raises an exception naming the
                // table.
                if (parts[2].Contains("."))
                {
                    split = StringUtils.lv(parts[2], ".");
                    
                    if (split.Length == 2)
                    {
                        parts[1] = split[0];
                        parts[2] = split[1];
                    }
                    else if (split.Length == 3)
                    {
                        parts[0] = split[0];
                        parts[1] = split[1];
                        parts[2] = split[2];
                    }
                    else
                    {
                        throw new BigQueryException("BigQuery", "Invalid table name " + parts[2] + ".");
                    }
                }
            }
            
            result = parts;
            return result;
        }
        
        /// <summary>
        /// Throws an exception if Access Token is missing.
        /// </summary>
        protected internal void RequireAccessToken()
        {
            if (StringUtils.bJ(Connection.qd("OAuthAccessToken")))
            {
                throw BigQueryMessages.CreateException("GoogleBigQueryCore", "Cannot execute this action without an OAuthAccessToken");
            }
        }

        protected internal void RequireDataProjectId()
        {
            if (StringUtils.bJ(Connection.qd("DataProjectId")))
            {
                throw BigQueryMessages.CreateException("GoogleBigQueryCore", "Could not determine data ProjectId for the operation. Please see the documentation for the ProjectId property.");
            }
        }

        protected internal void RequireBillingProject()
        {
            if (StringUtils.bJ(Connection.qd("BillingProjectId")))
            {
                throw BigQueryMessages.CreateException("GoogleBigQueryCore", "Could not determine ProjectId for the operation. Please see the documentation for the ProjectId property.");
            }
        }

        protected internal void RequireDatasetId()
        {
            if (StringUtils.bJ(Connection.qd("DatasetId")))
            {
                throw BigQueryMessages.CreateException("GoogleBigQueryCore", "Could not determine DatasetId for the operation. Please see the documentation for the DatasetId property.");
            }
        }
        
        /// <summary>
        /// Generate the Query JSON
        /// </summary>
        protected internal void WriteDefaultDataset(string billingProjectId, string projectId, string datasetId, JsonRequestWriter writer)
        {
            bool passthrough;
            
            // When datasetId is rejected, no defaultDataset is written. Queries must then qualify
            // their tables, and passthrough mode refuses a billing project that differs from the
            // data project. This path calls projectId.Equals, so projectId must not be null there.
            if (StringUtils.bJ(datasetId))
            {
                passthrough = StringUtils.Bv(Connection.qd(""), false);
                
                if (passthrough && !projectId.Equals(billingProjectId))
                {
                    throw new BigQueryException("GoogleBigQuery", "Cannot query when QueryPassthrough=true with different BillingProjectId and ProjectId settings. This is only allowed when QueryPassthrough=false because query tables are qualified internally. BillingProjectId must be cleared and all queries must use fully qualified table names.");
                }
            }
            else
            {
                // Writes a nested defaultDataset object with datasetId, plus projectId when
                // present, and closes only that object. The caller must already have an open
                // object to write it into.
                writer.WriteProperty("defaultDataset").WriteStartObject();
                writer.WriteProperty("datasetId").WriteString(datasetId);
                
                if (!StringUtils.bJ(projectId))
                {
                    writer.WriteProperty("projectId").WriteString(projectId);
                }
                
                writer.WriteEnd();
            }
        }
        
        /// <summary>
        /// Generate the destinationTable JSON
        /// </summary>
        protected internal void WriteDestinationTable(string projectId, string datasetId, string tableId, JsonRequestWriter writer)
        {
            // All three identifiers are written as given, without checks, and the object is closed
            // so the writer returns to the enclosing scope.
            writer.WriteProperty("destinationTable").WriteStartObject().WriteProperty("projectId").WriteString(projectId).WriteProperty("datasetId").WriteString(datasetId).WriteProperty("tableId").WriteString(tableId).WriteEnd();
        }
        
        protected internal void LoadKeyColumns()
        {
            // Besides key columns, this also sets QueryPassthrough for the handler.
            QueryPassthrough = StringUtils.Bv(Connection.qd(""), false);
            
            int keyCount = Connection.qB("KeyColumns");
            
            for (int i = 0; i < keyCount; i++)
            {
                // Names rejected by StringUtils.bJ are skipped, so they never mark a column as a
                // key.
                string keyColumn = Connection.Bx("KeyColumns", i);
                
                if (!StringUtils.bJ(keyColumn))
                {
                    KeyColumns.X(keyColumn, keyColumn);
                }
            }
            
            // Aliases and types are paired by index, so the TypeOverrideType list must have at
            // least as many items as TypeOverrideAlias.
            for (int i = 0; i < Connection.qB("TypeOverrideAlias"); i++)
            {
                TypeOverrides.X(Connection.Bx("TypeOverrideAlias", i), Connection.Bx("TypeOverrideType", i));
            }
        }
        
        /// <summary>
        /// Parse user provided schema to prepare for fetching signature
        /// </summary>
        protected internal void LoadNestedSchema()
        {
            for (int i = 0; i < Connection.qB("FieldSchemaMeta"); i++)
            {
                // Every schema entry is added directly under the root. SchemaTree is not
                // reassigned here, so the cursor stays at the root.
                SchemaTree.AddChild(Connection.Bx("FieldSchemaMeta", i), Connection.Bx("TypeSchemaMeta", i), Connection.Bx("ModeSchemaMeta", i));
                
                string nestedSchema = Connection.Bx("NestedSchemaMeta", i);
                
                // Compared with Equals, so the NestedSchemaMeta value for each field must be
                // non-null.
                if (!nestedSchema.Equals(""))
                {
                    string[] entries = StringHelper.r(nestedSchema, ";");
                    
                    ConditionBatch<string> nestedNames = new ConditionBatch<string>();
                    
                    ConditionBatch<string> nestedTypes = new ConditionBatch<string>();
                    
                    NameMap<string, string> flags = new NameMap<string, string>();
                    
                    foreach (string entry in entries)
                    {
                        // Each entry must yield at least three values: values[0] is a type,
                        // values[1] a name, and values[2] a flag. An entry with fewer values
                        // throws IndexOutOfRangeException.
                        string[] values = StringHelper.r(entry, ",");
                        
                        // Entries whose flag is exactly "true" are passed to AddFieldPaths only as
                        // flags keyed by name. All other entries supply the parallel name and type
                        // lists in their original order.
                        if (values[2].Equals("true"))
                        {
                            flags.X(values[1], values[2]);
                        }
                        else
                        {
                            nestedNames.Add(values[1]);
                            nestedTypes.Add(values[0]);
                        }
                    }
                    
                    // Walks to the last sibling among the root's children and attaches the nested
                    // paths to that node; if the root has no children, the root itself is used.
                    SchemaField2 lastField = SchemaTree;
                    
                    if (!(SchemaTree == null || SchemaTree.GetFirstChild() == null))
                    {
                        lastField = SchemaTree.GetFirstChild();
                        
                        while (lastField.GetNextSibling() != null)
                        {
                            lastField = lastField.GetNextSibling();
                        }
                    }
                    
                    SchemaField2.AddFieldPaths(lastField, nestedNames.k(), nestedTypes.k(), flags);
                }
            }
        }

        /// <summary>
        /// Build the column metadata and column indexes from the user provided schema.
        /// </summary>
        protected internal void BuildSchema()
        {
            // With no FieldSchemaMeta entries the method does nothing, and columns come from the
            // response schema instead.
            int fieldCount = Connection.qB("FieldSchemaMeta");
            
            int[] queryIndexes;
            NameMap<string, int> schemaIndexes;
            int i;
            if (fieldCount != 0)
            {
                queryIndexes = new int[fieldCount];
                
                schemaIndexes = new NameMap<string, int>();
                
                for (i = 0; i < fieldCount; i++)
                {
                    // Maps each schema field name to its position so that query names can be
                    // resolved to the matching type and mode settings.
                    schemaIndexes.X(Connection.Bx("FieldSchemaMeta", i), i);
                }
                
                for (i = 0; i < fieldCount; i++)
                {
                    string queryField = Connection.Bx("FieldQueryMeta", i);
                    
                    int index = schemaIndexes.X(queryField);
                    
                    queryIndexes[i] = index;
                }
                
                // Columns are emitted in query order, but each column's type and mode come from
                // the schema position that matches FieldQueryNames[i].
                for (i = 0; i < fieldCount; i++)
                {
                    int schemaIndex = schemaIndexes.X(FieldQueryNames[i]);
                    
                    this.AddColumn(ColumnQueryNames[i], Connection.Bx("TypeSchemaMeta", schemaIndex), Connection.Bx("ModeSchemaMeta", schemaIndex));
                }
                
                SchemaEmitted = true;
                // Clears the positions AddColumn just registered and rebuilds them, so that each
                // KeyIndexNames entry points to the schema position and not to the order in which
                // columns were added.
                ColumnIndexes.Clear();
                
                for (i = 0; i < Connection.qB("FieldSchemaMeta"); i++)
                {
                    ColumnIndexes.h(KeyIndexNames[i], (object)schemaIndexes.X(FieldQueryNames[i]));
                }
                
                // AddColumn stores its failures instead of throwing, so they are raised here after
                // every column has been attempted.
                if (!(PendingError == null))
                {
                    throw PendingError;
                }
            }
        }

        protected internal void EnsureSchemaWritten()
        {
            // Only leaves become columns. Leaves without a full path are skipped, and the walk
            // stops at the first stored error.
            SchemaField2 field = SchemaTree.GetFirstLeaf();
            
            bool hasColumns = false;
            
            while (field != null)
            {
                if (!(PendingError == null))
                {
                    break;
                }
                
                if (!(field.GetFullPath() == null))
                {
                    hasColumns = true;
                    
                    this.AddColumn(field.GetFullPath(), field.GetFieldType(), field.GetMode());
                }
                
                field = field.GetNextLeaf();
            }
            
            // At least one column is always emitted, so a response with no usable fields still
            // yields a valid one-column schema.
            if (!hasColumns)
            {
                this.AddColumn("no_columns_dummy", "STRING", "NULLABLE");
            }
            
            SchemaEmitted = true;
        }

        /// <summary>
        /// Comparisons are case-sensitive, so "timestamp" in lowercase, like any type not listed,
        /// maps to 0. The codes are not in list order: DATE is 2 and TIME is 3.
        /// </summary>
        public static int GetTypeCode(string typeName)
        {
            int code;
            
            if (typeName.Equals("TIMESTAMP"))
            {
                code = 1;
            }
            else if (typeName.Equals("TIME"))
            {
                code = 3;
            }
            else if (typeName.Equals("DATE"))
            {
                code = 2;
            }
            else if (typeName.Equals("DATETIME"))
            {
                code = 4;
            }
            else if (typeName.Equals("NUMERIC"))
            {
                code = 5;
            }
            else if (typeName.Equals("BIGNUMERIC"))
            {
                code = 6;
            }
            else if (typeName.Equals("INTERVAL"))
            {
                code = 7;
            }
            else if (typeName.Equals("RANGE"))
            {
                code = 8;
            }
            else
            {
                code = 0;
            }
            
            return code;
        }

        /// <summary>
        /// Renames legacy type names to standard SQL names and wraps repeated fields. For example,
        /// type "INTEGER" with mode "REPEATED" becomes "ARRAY&lt;INT64&gt;", and "FLOAT" becomes
        /// "FLOAT64".
        /// </summary>
        public static string MapToSqlType(string type, string mode)
        {
            string sqlType = StringUtils.BP(type, "STRING");
            
            string result;
            
            if (sqlType.Equals("INTEGER"))
            {
                sqlType = "INT64";
            }
            else if (sqlType.Equals("FLOAT") || sqlType.Equals("DOUBLE"))
            {
                sqlType = "FLOAT64";
            }
            else if (sqlType.Equals("BOOLEAN"))
            {
                sqlType = "BOOL";
            }
            
            if (StringUtils.BY(mode, "REPEATED"))
            {
                sqlType = "ARRAY<" + sqlType + ">";
            }
            
            result = sqlType;
            return result;
        }
        
        /// <summary>
        /// Use the datatype for Universal EvdeFen schema metadata.
        /// </summary>
        public static void SetDataTypeMetadata(ConfigRecord column, string type, string mode, bool unnestData)
        {
            // Every branch below compares against lowercase names after the type passes through
            // StringUtils.ho.
            type = StringUtils.ho(type);
            
            // A repeated field is reported as string whatever its element type, unless data
            // unnesting is on; in that case the element type decides through the later branches.
            if (StringHelper.I(mode, "repeated") && !unnestData)
            {
                column.dV("DataTypeName", "string");
            }
            else if (type.Equals("string"))
            {
                column.dV("DataTypeName", "string");
            }
            else if (type.Equals("integer") || type.Equals("int64"))
            {
                column.dV("DataTypeName", "long");
            }
            else if (type.Equals("float") || type.Equals("float64"))
            {
                column.dV("DataTypeName", "double");
            }
            else if (type.Equals("boolean") || type.Equals("bool"))
            {
                column.dV("DataTypeName", "boolean");
            }
            else if (type.Equals("timestamp"))
            {
                column.dV("DataTypeName", "datetime");
                column.dV("Scale", "6");
                column.dV("other:timestamp", "True");
            }
            else if (type.Equals("date"))
            {
                column.dV("DataTypeName", "date");
            }
            else if (type.Equals("time"))
            {
                column.dV("Scale", "3");
                column.dV("DataTypeName", "time");
            }
            else if (type.Equals("datetime"))
            {
                column.dV("DataTypeName", "datetime");
                column.dV("Scale", "6");
            }
            else if (type.Equals("numeric"))
            {
                // NUMERIC gets precision 38 and scale 9, and BIGNUMERIC gets 76 and 38;
                // AddColumn's override branch uses the same pairs.
                column.dV("DataTypeName", "decimal");
                column.dV("Precision", "38");
                column.dV("Scale", "9");
            }
            else if (type.Equals("bignumeric"))
            {
                column.dV("DataTypeName", "decimal");
                column.dV("Precision", "76");
                column.dV("Scale", "38");
            }
            else if (type.Equals("bytes"))
            {
                column.dV("DataTypeName", "binary-base64");
            }
            else if (type.Equals("geography"))
            {
                column.dV("DataTypeName", "string");
            }
            else if (type.Equals("json"))
            {
                column.dV("DataTypeName", "string");
            }
            else if (type.Equals("interval") || type.Equals("range"))
            {
                column.dV("DataTypeName", "string");
            }
            else if (type.Equals("struct") || type.Equals("array") || type.Equals("record"))
            {
                column.dV("DataTypeName", "string");
            }
            else
            {
                // Any type not matched above raises an error that includes the type as it was
                // normalized, so a new service type fails loudly instead of defaulting.
                throw BigQueryMessages.CreateException("GoogleBigQueryAdoOps.SysTableColumns", "Invalid data type '{0}' found in Google BigQuery response.", type);
            }
        }
        
        /// <summary>
        /// Add metadata for the schema row
        /// </summary>
        protected internal void AddColumn(string name, string type, string mode)
        {
            // The position comes from ColumnIndexes before this column is registered. The same
            // value indexes the name arrays and becomes this column's ColumnIndexes entry at the
            // end.
            int index = ColumnIndexes.f();
            
            ConfigRecord column;
            
            string columnName;
            
            string tableName;
            
            bool unbounded;
            
            string overrideType;
            
            int separator;
            
            string dataTypeName;
            
            string upperType;
            // For async jobs, records from Connection.YM are collected in PendingColumns and
            // flushed later, when rows start or in Finish. Otherwise the record from Connection.Yu
            // is completed by Connection.YF right away.
            if (ColumnMetadataEnabled)
            {
                if (IsAsyncJob)
                {
                    column = Connection.YM();
                }
                else
                {
                    column = Connection.Yu();
                }
                
                try
                {
                    columnName = ColumnQueryNames == null || ColumnQueryNames.Length == 0 ? name : ColumnQueryNames[index];
                    
                    tableName = TableQueryNames == null || TableQueryNames.Length == 0 ? Connection.qd("Table") : TableQueryNames[index];
                    
                    column.dV("ColumnName", columnName);
                    
                    column.dV("TableName", tableName);
                    
                    // Key membership and type overrides are looked up by the schema name passed
                    // in, not by the output column name chosen above.
                    if (KeyColumns.ContainsKey((object)name))
                    {
                        column.dV("IsKey", "true");
                    }
                    else
                    {
                        column.dV("IsKey", "false");
                    }
                    
                    column.dV("other:mode", mode);
                    column.dV("other:dataType", type);
                    unbounded = StringUtils.Bv(Connection.qd("SupportUnboundedColumns"), false);
                    
                    // When unbounded columns are enabled, STRING and BYTES columns report
                    // int.MaxValue as their size. The type comparison here is case-sensitive,
                    // uppercase only.
                    if (unbounded && (type.Equals("BYTES") || type.Equals("STRING"))) {
                        column.dV("ColumnSize", int.MaxValue+"");
                    }
                    
                    // An override replaces the automatic type mapping. When its type name is
                    // decimal or numeric, precision and scale still follow the BigQuery type, so a
                    // bignumeric column keeps 76 and 38 even under a decimal override.
                    if (TypeOverrides.ContainsKey((object)name))
                    {
                        overrideType = TypeOverrides.X(name);
                        
                        separator = overrideType.IndexOf(':');
                        
                        dataTypeName = null;
                        
                        // Without a colon the whole override string is the type name. With a
                        // colon, StringHelper.m is given the range from 0 to the colon's position.
                        if (separator == -1)
                        {
                            dataTypeName = overrideType;
                        }
                        else
                        {
                            dataTypeName = StringHelper.m(overrideType, 0, separator);
                        }
                        
                        if (!StringUtils.bJ(dataTypeName))
                        {
                            column.dV("DataTypeName", dataTypeName);
                            upperType = dataTypeName.ToUpper();
                            if (upperType.Equals("DECIMAL") || upperType.Equals("NUMERIC"))
                            {
                                bool bignumericType = StringUtils.BY(type, "bignumeric");
                                if (bignumericType)
                                {
                                    column.dV("Precision", "76");
                                    column.dV("Scale", "38");
                                }
                                else
                                {
                                    column.dV("Precision", "38");
                                    column.dV("Scale", "9");
                                }
                            }
                            else if (upperType.Equals("DATETIME") || upperType.Equals("TIMESTAMP"))
                            {
                                column.dV("Scale", "6");
                            }
                            else if (upperType.Equals("TIME"))
                            {
                                column.dV("Scale", "3");
                            }
                        }
                    }
                    else
                    {
                        SetDataTypeMetadata(column, type, mode, DataUnnestMode);
                    }
                    
                    if (StringHelper.I(mode, "Required"))
                    {
                        column.dV("Required", "true");
                    }
                    else
                    {
                        column.dV("Required", "false");
                    }
                    
                    column.dV("IsReadOnly", "false");
                    column.dV("Description", "This is a generated column, no description is available.");
                    column.dV("@isschema", "true");
                    
                    if (IsAsyncJob)
                    {
                        if (PendingColumns == null)
                        {
                            PendingColumns = new ConditionBatch<ConfigRecord>();
                        }
                        
                        PendingColumns.Add(column);
                    }
                    else
                    {
                        Connection.YF();
                    }
                }
                catch (System.Exception ex)
                {
                    PendingError = new BigQueryException("BigQueryOpsBigQueryCore", StringUtils.sA(ex), ex);
                }
            }
            
            // This runs even when metadata is disabled or failed, so column positions stay
            // consistent with the order in which columns were added.
            string indexName = KeyIndexNames == null || KeyIndexNames.Length == 0 ? StringUtils.ho(name) : KeyIndexNames[index];
            ColumnIndexes.h(indexName, (object)index);
        }

        /// <summary>
        /// Writes a single error row carrying the action, region and job id so the caller can
        /// resume or retry the job. It then stores an error that ends processing of the rest of the
        /// response.
        /// </summary>
        private void ReportJobNotComplete(string action)
        {
            Connection.Yu().Yj(false);
            
            try
            {
                Connection.BZ("@iserror", "true");
                Connection.BZ("Action", action);
                Connection.BZ("Region", this.Location);
                Connection.BZ("JobId", JobId);
                Connection.YF();
            }
            catch (BigQueryException)
            {
            }
            
            // Marking the schema as emitted stops Finish from adding placeholder columns after the
            // error row.
            SchemaEmitted = true;
            PendingError = BigQueryMessages.CreateException("GoogleBigQueryCore", "Query did not complete synchronously because it took too long to execute, please set Destination Table and rerun the query.");
        }
                
        /// <summary>
        /// The ICharWriter entry point: decoded characters are passed to the tokenizer, and then
        /// its no-argument q method is called.
        /// </summary>
        public void WriteText(char[] buffer, int offset, int count)
        {
            tokenizer.q(buffer, offset, count);
            tokenizer.q();
        }

        public void OnNamedEvent(int code, string name)
        {
        }

        public void OnMarker(string name, int value, string text)
        {
        }

        public void OnDepth(int depth)
        {
        }

        public void OnStringEvent(int code, string value)
        {
        }

        public void OnErrorCode(int code, string message)
        {
            // Code 0 is ignored, and only the first nonzero code is kept.
            if (code != 0 && PendingError == null)
            {
                PendingError = new BigQueryException(code.ToString(), message);
            }
        }

        public void OnHeader(string name, string value)
        {
            // Any Content-type containing "json" is normalized to "json". Other values are kept as
            // they are so the decode error can show what the server actually sent.
            if (StringUtils.BY(name, "Content-type"))
            {
                if (value.Contains("json"))
                {
                    responseContentType = "json";
                }
                else
                {
                    responseContentType = value;
                }
            }
        }

        public void OnFormat(int code, string name, string value)
        {
        }

        public void OnBoolArray(string name, bool[] flags)
        {
        }

        public void OnBytes(byte[] data, string name, string value, string text, bool[] flags)
        {
        }

        public void OnLabel(string label)
        {
        }

        public void OnEntry(string name, string value, string text, string extra, string detail, bool flag)
        {
        }

        public void OnIntEvent(int value)
        {
        }

        public void OnPairInt(string name, int value, string text)
        {
        }

        public void OnDecodeChunk(int eventType, byte[] buffer, int offset, int count)
        {
            // Only event type 1 is handled, and nothing is decoded once an error is stored.
            if (eventType == 1 && PendingError == null)
            {
                if (!responseContentType.Equals("json"))
                {
                    // A non-JSON body becomes an error with code 500 that includes the received
                    // content type, instead of being fed to the JSON decoder.
                    PendingError = HttpErrorFactory.p("500", "Invalid JSON markup. Expected json, but instead found [{0}].", new object[] { responseContentType });
                }
                else
                {
                    try
                    {
                        decoder.f(buffer, offset, count);
                    }
                    catch (BigQueryException ex)
                    {
                        PendingError = ex;
                    }
                    catch (System.Exception ex)
                    {
                        PendingError = new BigQueryException("", "Error decoding text: " + StringUtils.sA(ex), ex);
                    }
                }
            }
        }

        /// <summary>
        /// Called after the last chunk. Unlike the streaming callbacks, it throws decoding and
        /// row-writer failures directly.
        /// </summary>
        public void Finish()
        {
            BufferPage page;
            
            try
            {
                // The decoder's b method runs before the page buffer and row writer are checked.
                decoder.b();
                
                if (PageBuffer != null)
                {
                    page = PageBuffer.dg();
                    
                    PageBuffer.BV(page);
                }
            }
            catch (BigQueryException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                throw new BigQueryException("GoogleBigQuery", "Error decoding text: " + StringUtils.sA(ex), ex);
            }
            
            if (RowWriter != null)
            {
                RowWriter.ThrowIfFailed();
            }
            
            // If no "rows" array appeared, the schema was never emitted during streaming. Columns
            // are produced now, and async records collected in PendingColumns are completed here.
            if (!SchemaEmitted)
            {
                EnsureSchemaWritten();
                
                if (PendingColumns != null)
                {
                    using (SetCursor<ConfigRecord> cursor = PendingColumns.N())
                    {
                        while (cursor.MoveNext())
                        {
                            ConfigRecord column = cursor.Current;
                            
                            Connection.Yu().Yw(column);
                            
                            Connection.YF();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Must run after Connection is assigned and before any input arrives. It reads the unnest
        /// and flatten settings, the per-column name arrays and the paging settings, then sets up
        /// the tokenizer, decoder and schema root.
        /// </summary>
        public void Initialize(object source, bool auditEnabled, bool schemaFromQuery)
        {
            AuditLog = (JobAuditor)Connection.qM("bigqueryaudit");
            AuditEnabled = auditEnabled;
            
            FlattenObjects = StringUtils.Bv(Connection.qd("FlattenObjects"), true);
            
            // The UnnestArrays setting is normalized by StringUtils.ho with "none" as the
            // fallback. "none" disables unnesting, "data" enables data mode, and any other value
            // only enables record flattening.
            string unnestMode = StringUtils.ho(StringUtils.BP(Connection.qd("UnnestArrays"), "none"));
            
            UnnestArrays = !unnestMode.Equals("none");
            
            DataUnnestMode = unnestMode.Equals("data");
            
            FieldQueryNames = StringUtils.kT(Connection.Yi(), "FieldQueryMeta");
            
            ColumnQueryNames = StringUtils.kT(Connection.Yi(), "ColumnQueryMeta");
            
            TableQueryNames = StringUtils.kT(Connection.Yi(), "TableQueryMeta");
            
            KeyIndexNames = StringUtils.kT(Connection.Yi(), "KeyIndexQueryMeta");
            
            tokenizer = new JsonTokenizer((IJsonHandler)source);
            
            tokenizer.k(false);
            
            tokenizer.O("CacheContent=false");
            
            tokenizer.O("FireEventsOnBrackets=true");
            
            decoder = new JsonTextDecoder("utf-8", this);
            
            SchemaTree = SchemaField2.CreateRoot();
            
            SchemaTree.SetFlattenRecords(UnnestArrays);
            
            SchemaTree.SetTopLevel(FlattenObjects);
            
            // Paging state comes from the connection: the starting row position, and ReadLimit,
            // where -1 means unlimited.
            RowPosition = StringUtils.Bs(Connection.qd("RowPosition"), 0);
            
            ReadLimit = StringUtils.Bs(Connection.qd("ReadLimit"), -1);
            
            // When the schema does not come from the query response, it is built from the
            // FieldSchemaMeta settings. Data unnest mode also needs the column positions from
            // BuildSchema even when the response supplies the schema.
            if (!schemaFromQuery)
            {
                LoadNestedSchema();
            }
            
            if (DataUnnestMode || !schemaFromQuery)
            {
                BuildSchema();
            }
        }

        /// <summary>
        /// Turns a raw JSON literal into a value. The literal "null" becomes null, a literal
        /// wrapped in double quotes goes to StringHelper.m with positions 1 and Length - 1, and
        /// anything else, such as a number or true, is returned unchanged. An empty literal throws,
        /// because literal[0] is read.
        /// </summary>
        public string ParseJsonLiteral(string literal)
        {
            string value;
            
            if (!literal.Equals("null"))
            {
                if (literal[0] == '"' && literal[literal.Length - 1] == '"')
                {
                    value = StringHelper.m(literal, 1, literal.Length - 1);
                }
                else
                {
                    value = literal;
                }
            }
            else
            {
                value = null;
            }
            
            return value;
        }

        public void OnJsonValue(string value)
        {
            // The row writer gets the raw literal, quotes included, while CurrentValue keeps the
            // unquoted form for schema and job properties.
            if (this.RowsStarted)
            {
                RowWriter.OnPrimitive(value);
            }
            
            CurrentValue = this.ParseJsonLiteral(value);
        }

        public void OnStartContainer(string token)
        {
            int pageSize;
            
            if (PendingError == null)
            {
                // The "kind" property marks the start of a response, so the page buffer is
                // prepared here. Its capacity is StoragePageSize times the column count; for
                // example, 10000 with 5 columns gives 50000. ColumnQueryNames must therefore be
                // non-null.
                if (token.Equals("kind"))
                {
                    try
                    {
                        PageBuffer = (PageBuffer)Connection.qM("QueryPageBuffer");
                        
                        if (PageBuffer != null)
                        {
                            pageSize = StringUtils.Bs(Connection.Yi().qV("StoragePageSize"), 10000);
                            
                            PageBuffer.aM(pageSize * ColumnQueryNames.Length, ColumnQueryNames);
                        }
                    }
                    catch (BigQueryException ex)
                    {
                        PendingError = ex;
                    }
                }
                
                // Row containers are forwarded before the token checks below. The "rows" token
                // itself is not forwarded, because RowsStarted becomes true only inside its
                // branch.
                if (this.RowsStarted)
                {
                    RowWriter.OnStartContainer(token);
                }
                
                if (token.Equals("{"))
                {
                    // A new object starts, so the next closing brace that sees RecordOpen false
                    // belongs to a field that has not yet been added to the tree.
                    this.RecordOpen = false;
                }
                else if (token.Equals("fields"))
                {
                    NestingDepth++;
                    
                    // A field whose name came before its nested "fields" array is a record. It
                    // becomes a child, and the cursor moves into it so the nested fields attach
                    // below it.
                    if (CurrentFieldName != null)
                    {
                        SchemaTree = SchemaTree.AddChild(CurrentFieldName, CurrentFieldType, CurrentFieldMode);
                        
                        CurrentFieldName = null;
                        
                        CurrentFieldType = null;
                        
                        CurrentFieldMode = null;
                    }
                }
                else if (token.Equals("rows"))
                {
                    // The schema must be complete before rows are parsed. The tree's column arrays
                    // are built, and the chosen writer receives every structure it needs to map
                    // row values to columns.
                    if (!SchemaEmitted)
                    {
                        EnsureSchemaWritten();
                    }
                    
                    SchemaTree.BuildColumnArrays();
                    
                    if (!DataUnnestMode)
                    {
                        RowWriter = new JsonResultParser();
                    }
                    else
                    {
                        RowWriter = new JsonTableBuilder();
                    }
                    
                    RowWriter.SetConnection(Connection);
                    
                    RowWriter.SetSchema(ColumnIndexes);
                    
                    RowWriter.SetChildCounts(SchemaTree.GetSpans());
                    
                    RowWriter.SetRepeatCounts(SchemaTree.GetRepeatCounts());
                    
                    RowWriter.SetRepeatedFlags(SchemaTree.GetRepeatedFlags());
                    
                    RowWriter.SetColumnNames(SchemaTree.GetNames());
                    
                    RowWriter.SetColumnTypes(SchemaTree.GetTypeCodes());
                    
                    RowWriter.SetRowLimit(ReadLimit);
                    
                    RowWriter.SetRowCount(RowPosition);
                    
                    RowWriter.SetCurrentField(SchemaTree);
                    
                    RowWriter.SetStorage(PageBuffer);
                    
                    this.RowsStarted = true;
                    
                    try
                    {
                        // Async column records were held back in AddColumn; they are completed
                        // now, before any row is produced.
                        if (IsAsyncJob && PendingColumns != null)
                        {
                            using (SetCursor<ConfigRecord> cursor = PendingColumns.N())
                            {
                                while (cursor.MoveNext())
                                {
                                    ConfigRecord column = cursor.Current;
                                    
                                    Connection.Yu().Yw(column);
                                    
                                    Connection.YF();
                                }
                            }
                        }
                    }
                    catch (BigQueryException ex)
                    {
                        PendingError = ex;
                    }
                }
                else if (token.Equals("errorResult") || token.Equals("errors"))
                {
                    HasErrorResult = true;
                }
                
                // Clearing the value means a property end only sees a scalar that appeared inside
                // that property.
                CurrentValue = null;
            }
        }

        public void OnTokenEnd(string token)
        {
            bool limitReached;
            
            IPageProvider pageProvider;
            
            // Once an error is stored, no further end events are processed.
            if (PendingError != null)
            {
            }
            else if (this.RowsStarted)
            {
                RowWriter.OnEndContainer(token);
                
                // The rows section ends when the writer reports it is back at its top level. Until
                // then every end event belongs to row data.
                this.RowsStarted = !RowWriter.IsAtTopLevel();
                
                if (this.RowsStarted)
                {
                    return;
                }
                
                RowPosition = RowWriter.GetRowCount();
                RowWriter.FinishRows();
                
                // Paging stops when ReadLimit is reached or when no page token was seen, so a
                // pageToken must appear before the rows array closes for data-mode paging to
                // continue.
                limitReached = ReadLimit != -1 && RowPosition >= ReadLimit || StringUtils.bJ(PageToken);
                
                if (DataUnnestMode && !limitReached)
                {
                    // In data mode the row position is appended to the "jobId|token|location|"
                    // token, for example "J1|abc|US|" with 500 rows becoming "J1|abc|US|500".
                    // Failures from the page provider are ignored.
                    PageToken = PageToken + RowPosition;
                    
                    try
                    {
                        pageProvider = (IPageProvider)Connection.qM("PAGEPROVIDER");
                        
                        pageProvider.Rl(PageToken);
                    }
                    catch (BigQueryException)
                    {
                    }
                }
            }
            else
            {
                // NestingDepth counts open "fields" arrays. It is decremented before the check, so
                // the end of the top-level fields array is already handled as a top-level
                // property.
                if (token.Equals("fields"))
                {
                    NestingDepth--;
                }
                
                if (NestingDepth > 0)
                {
                    if (token.Equals("name"))
                    {
                        CurrentFieldName = CurrentValue;
                    }
                    else if (token.Equals("type") && !this.inRangeType)
                    {
                        CurrentFieldType = CurrentValue;
                        
                        if (CurrentFieldType.Equals("RANGE"))
                        {
                            this.inRangeType = true;
                        }
                    }
                    else if (token.Equals("mode"))
                    {
                        CurrentFieldMode = CurrentValue;
                    }
                    else if (token.Equals("}"))
                    {
                        // The first brace closed after a RANGE type belongs to its element object,
                        // so it only clears the flag and does not move the cursor.
                        if (this.inRangeType)
                        {
                            this.inRangeType = false;
                        }
                        else
                        {
                            // RecordOpen is false when no object has closed since the last "{",
                            // which means this brace ends a leaf field: the leaf is added, and
                            // GetParent below returns to the same level. For a record, its fields'
                            // braces have already set RecordOpen, so the record's own brace only
                            // moves the cursor up out of it.
                            if (!this.RecordOpen)
                            {
                                if (CurrentFieldName != null)
                                {
                                    SchemaTree = SchemaTree.AddChild(CurrentFieldName, CurrentFieldType, CurrentFieldMode);
                                    
                                    CurrentFieldName = null;
                                    
                                    CurrentFieldType = null;
                                    
                                    CurrentFieldMode = null;
                                    
                                    this.inRangeType = false;
                                }
                                
                                this.RecordOpen = true;
                            }
                            
                            SchemaTree = SchemaTree.GetParent();
                        }
                    }
                }
                else
                {
                    if (token.Equals("pageToken"))
                    {
                        // A page token on an async job means the results are incomplete, so an
                        // error row is written instead of continuing.
                        if (IsAsyncJob)
                        {
                            ReportJobNotComplete("WaitForJob");
                        }
                        else
                        {
                            // The token packs job id, page token and location with '|' after each.
                            // In non-data mode it is handed to the page provider at once, and
                            // provider failures are ignored.
                            PageToken = StringUtils.BP(JobId, "") + "|" + CurrentValue + "|" + StringUtils.BP(this.Location, "") + "|";
                            
                            if (!DataUnnestMode)
                            {
                                try
                                {
                                    pageProvider = (IPageProvider)Connection.qM("PAGEPROVIDER");
                                    
                                    pageProvider.Rl(PageToken);
                                }
                                catch (BigQueryException)
                                {
                                }
                            }
                        }
                    }
                    else
                    {
                        if (token.Equals("jobId"))
                        {
                            JobId = CurrentValue;
                        }
                        else if (token.Equals("projectId"))
                        {
                            ProjectId = CurrentValue;
                        }
                        else if (token.Equals("location"))
                        {
                            this.Location = CurrentValue;
                            
                            // Auditing requires all three identifiers. Because it runs only when
                            // "location" ends, a response that lists location before jobId or
                            // projectId is never audited, and an audit failure becomes the stored
                            // error.
                            if (AuditEnabled && !StringUtils.bJ(JobId) && !StringUtils.bJ(ProjectId) && !StringUtils.bJ(this.Location))
                            {
                                try
                                {
                                    AuditLog.RecordJob(ProjectId, JobId, this.Location);
                                }
                                catch (System.Exception ex)
                                {
                                    PendingError = new BigQueryException("BigQuery", StringUtils.sA(ex), ex);
                                }
                            }
                        }
                        else if (token.Equals("jobComplete") && CurrentValue.Equals("false"))
                        {
                            ReportJobNotComplete("WaitForJob");
                        }
                        else if (HasErrorResult && token.Equals("reason") && CurrentValue.Contains("responseTooLarge"))
                        {
                            ReportJobNotComplete("TooLarge");
                        }
                    }
                }
            }
        }

        public void OnStructureStart(string token)
        {
        }

        public void OnStructureEnd(string token)
        {
        }

        public void OnDocumentEnd()
        {
        }

        public void OnDocumentStart()
        {
        }

        /// <summary>
        /// Async jobs defer column records to PendingColumns and treat a page token as an
        /// incomplete job.
        /// </summary>
        protected internal bool IsAsyncJob = false;

        protected internal ConditionBatch<ConfigRecord> PendingColumns = null;

        protected internal bool AuditEnabled = false;

        /// <summary>
        /// An empty value means no further page; it is filled only by the pageToken property.
        /// </summary>
        public string PageToken = "";

        public IndentBuilder Progress = new IndentBuilder();

        internal bool QueryPassthrough = false;

        internal bool JobStarted = false;

        /// <summary>
        /// Number of "fields" arrays currently open; a value above zero means end events describe
        /// schema fields and not job properties.
        /// </summary>
        internal int NestingDepth = 0;

        internal bool RecordOpen = false;

        /// <summary>
        /// Maps each column's index name to its position. The row writer receives it when rows
        /// start, and BuildSchema rebuilds it from KeyIndexNames.
        /// </summary>
        internal ConnectionProperties ColumnIndexes = new ConnectionProperties();
    }

    /// <summary>
    /// Gives every IJsonEventListener callback an empty body, for callers that need a listener but
    /// do not react to events.
    /// </summary>
    internal sealed class NoOpJsonListener : IJsonEventListener
    {
        public void OnNamedEvent(int code, string name)
        {
        }

        public void OnMarker(string name, int value, string text)
        {
        }

        public void OnErrorCode(int code, string message)
        {
        }

        public void OnDepth(int depth)
        {
        }

        public void OnStringEvent(int code, string value)
        {
        }

        public void OnHeader(string name, string value)
        {
        }

        public void OnFormat(int code, string name, string value)
        {
        }

        public void OnBoolArray(string name, bool[] flags)
        {
        }

        public void OnEntry(string name, string value, string text, string extra, string detail, bool flag)
        {
        }

        public void OnPairInt(string name, int value, string text)
        {
        }

        public void OnDecodeChunk(int eventType, byte[] buffer, int offset, int count)
        {
        }

        public void OnIntEvent(int value)
        {
        }

        public void OnLabel(string label)
        {
        }

        public void OnBytes(byte[] data, string name, string value, string text, bool[] flags)
        {
        }
    }

    /// <summary>
    /// Creates the dataset used for temporary tables in Google BigQuery.
    /// </summary>
    internal class TempDatasetQueryHandler : QueryResponseHandler, IBigQueryActivity
    {
        public string GetResourcePrefix()
        {
            // No prefix is applied; the method always returns an empty string.
            string prefix = "";
            
            return prefix;
        }

        /// <summary>
        /// Creates the configured dataset in the data project. An existing dataset is accepted, and
        /// when expiration is requested, the existing dataset is patched with the same default
        /// expiration. A success row is written at the end.
        /// </summary>
        public void CreateTempDataset(ConnectionContext context)
        {
            Connection = context;
            
            RequireDataProjectId();
            RequireDatasetId();
            
            string projectId = StringUtils.BP(Connection.qd("DataProjectId"), "");
            
            string datasetId = StringUtils.BP(Connection.qd("DatasetId"), "");
            
            string region = StringUtils.BP(Connection.qd("Region"), "");
            
            bool setExpiration = StringUtils.Bv(Connection.qd("SetExpiration"), false);
            
            bool alreadyExists = false;
            
            // The body holds an optional location, a description and a datasetReference.
            // CloseOpenScopes closes both the reference object and the root, so the location must
            // be written before them.
            JsonRequestWriter json = new JsonRequestWriter();
            
            json.WriteStartObject();
            
            if (!StringUtils.bJ(region))
            {
                json.WriteProperty("location").WriteString(region);
            }
            
            json.WriteProperty("description").WriteString("EvdeFen Temporary Table Dataset").WriteProperty("datasetReference").WriteStartObject().WriteProperty("datasetId").WriteString(datasetId);
            
            if (setExpiration)
            {
                // The expiration is written raw, as a JSON number in milliseconds, and not as a
                // string.
                json.WriteProperty("defaultTableExpirationMs").WriteRaw("86400000");
            }
            
            json.CloseOpenScopes();
            
            WebRequestInfo request = CreateApiRequest(StringUtils.bM(projectId) + "/datasets", "application/json");
            
            HttpClientSession session = new HttpClientSession(request);
            
            session.X(json.ToString());
            
            JobRequestSender sender = new JobRequestSender();
            
            try
            {
                try
                {
                    sender.r(session, "POST");
                }
                catch (BigQueryException)
                {
                    // When session.jP() equals 409, the HTTP Conflict status, the dataset is
                    // treated as already existing; every other failure is rethrown after the
                    // session is released.
                    if (session.jP() == 409)
                    {
                        alreadyExists = true;
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            finally
            {
                // The session's Z method runs whether the POST succeeded, conflicted or failed.
                session.Z();
            }
            
            // A dataset created just now already has the expiration from the POST, so only an
            // existing dataset is patched. Failures of the PATCH are ignored, so the method still
            // reports success.
            if (setExpiration && alreadyExists)
            {
                json = new JsonRequestWriter();
                
                json.WriteStartObject().WriteProperty("defaultTableExpirationMs").WriteRaw("86400000").CloseOpenScopes();
                
                request = CreateApiRequest(StringUtils.bM(projectId) + "/datasets/" + StringUtils.bM(datasetId), "application/json");
                
                session = new HttpClientSession(request);
                
                session.X(json.ToString());
                
                try
                {
                    session.s("PATCH");
                }
                catch (System.Exception)
                {
                }
            }
            
            context.BZ("Success", "True");
            
            context.YF();
        }
    }
}
