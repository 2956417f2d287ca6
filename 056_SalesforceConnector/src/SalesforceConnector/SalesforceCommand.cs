/*
 * Builds and runs Salesforce requests for a SQL-style connector. Initialize takes the connection,
 * parsed query and options from the execution context. CreateOperation maps an operation name to a
 * handler, and Execute runs it, retrying once after an INVALID_SESSION_ID failure. DML rows go one
 * of two ways: ExecuteDml and ExecuteBulkDml send SOAP create/update/upsert/delete bodies of up to
 * 200 rows, while ExecuteBulkQuery writes XML or CSV batches into one Bulk API job, limited by
 * MaxThreads and optionally polled until the batches end. Other helpers build report-filter JSON
 * and custom-field metadata XML, translate friendly and internal names, and keep a bulk query
 * iterator in the state store between pages. requestOptions is the channel to each operation, so
 * Initialize must run before the instance methods.
 */
using System;
using System.Collections.Generic;

namespace SalesforceConnector
{
    /// <summary>
    /// Instance methods read the fields set by Initialize (context, connection, query,
    /// requestOptions), so they only make sense after it has run; the static helpers need none of
    /// this state.
    /// </summary>
    internal class SalesforceCommand
    {
        /// <summary>
        /// Paired lookup paths passed to SafeStringUtil.m in Initialize: entry 0 addresses a SOAP
        /// Fault element and entry 1 the first element of a JSON array, so both response styles can
        /// supply a message.
        /// </summary>
        public static string[] FaultMessagePaths = { "/Envelope/Body/Fault/faultstring", "/json/[1]/message" };
        /// <summary>
        /// Same pairing as FaultMessagePaths, but for the error code: SOAP faultcode first, JSON
        /// errorCode second.
        /// </summary>
        public static string[] FaultCodePaths = { "/Envelope/Body/Fault/faultcode", "/json/[1]/errorCode" };
        /// <summary>
        /// Each entry is the SOAP faultcode path; the array is passed to SafeStringUtil.m next to
        /// TransientErrorCodes.
        /// </summary>
        public static string[] FaultCodeRetryPaths = { "/Envelope/Body/Fault/faultcode", "/Envelope/Body/Fault/faultcode", "/Envelope/Body/Fault/faultcode" };
        /// <summary>
        /// Codes handed to SafeStringUtil.m together with the "EQUALS" mode that follows them in
        /// the Initialize call.
        /// </summary>
        public static string[] TransientErrorCodes = { "QUERY_TIMEOUT", "REQUEST_RUNNING_TOO_LONG", "SERVER_UNAVAILABLE" };

        /// <summary>
        /// Row buffer shared with the operations run through Execute. ExecuteBulkDml, CreateJob and
        /// ExecuteBulkQuery clear it before running, and CreateJob reads the new job id from its
        /// first row.
        /// </summary>
        protected internal ResultList resultRows = new ResultList();
        protected internal IExecutionContext context = null;
        /// <summary>
        /// Option bag built in Initialize and handed to every operation. Methods write
        /// request-specific keys into it, such as soapbody, jobid, batchid, contenttype and
        /// iteratorid.
        /// </summary>
        protected internal IOptionBag requestOptions = null;
        /// <summary>
        /// Filled by FormatFieldValue with base64 column entries during ZIP bulk loads; CreateBatch
        /// passes the same list to each BatchCreateOperation.
        /// </summary>
        protected internal ItemList<string> attachmentNames = new ItemList<string>();
        /// <summary>
        /// The parsed statement. Initialize may swap it for the result of ExpandQuery, and
        /// GetDmlAction, GetDmlObjectName and the bulk methods read it.
        /// </summary>
        protected internal ExecutionResult query = null;
        protected internal IConnection connection = null;
        /// <summary>
        /// Built only when a query exists and column expansion is not skipped, so it stays null for
        /// statements with user-supplied columns.
        /// </summary>
        protected internal QueryStatementWrapper queryBuilder = null;
        protected internal string connectionObject = null;

        /// <summary>
        /// Default of 2000 rows, replaced in Initialize by the bulkpagesize option through yk.
        /// </summary>
        protected internal int bulkPageSize = 2000;
        protected internal bool stripCustomSuffix = false;
        protected internal bool useDisplayNames = false;
        protected internal bool useFriendlyNames = false;
        /// <summary>
        /// Set from the aggregatecompoundfields option in Initialize; false unless that option is
        /// on.
        /// </summary>
        protected internal bool aggregateCompoundFields;

        protected internal IMetadataCache metadataCache;

        /// <summary>
        /// The bulk query request being paged. It is set by StartQueryIterator or LoadIterator and
        /// used by FetchNextPage and CloseIterator.
        /// </summary>
        protected internal IBatchRequest currentRequest;

        /// <summary>
        /// Must run before the instance methods. It takes the connection, query and statement from
        /// the context, builds requestOptions and derives the naming flags. The order matters:
        /// connection is read before connectionObject and metadataCache, and the query is expanded
        /// before queryBuilder wraps it.
        /// </summary>
        protected internal void Initialize(IExecutionContext context)
        {
            this.context = context;

            connection = (IConnection)context.Ar("connection");

            connectionObject = connection.sG("connectionobject");

            metadataCache = connection.TM();

            query = (ExecutionResult)this.context.Ar("query");
            IStatement statementObject = (IStatement)context.Ar("statement");
            // skipColumnExpansion is true when the statement's VM() reports user-supplied columns
            // or when the yf test on the connection setting passes. Either case prevents both
            // ExpandQuery and the queryBuilder below.
            bool userSuppliedColumns = false;
            if (statementObject != null)
            {
                userSuppliedColumns = statementObject.VM();
            }
            bool skipColumnExpansion = SafeStringUtil.yf(connection.sG(""), false) ? true : userSuppliedColumns;
            if (query != null && !skipColumnExpansion)
            {
                // Only SELECT statements whose L().d() check passes are expanded; ExpandQuery
                // hands back the unexpanded query if expansion throws.
                if (query.W() == DmlAction.Select && query.L().d())
                {
                    query = ExpandQuery(query);
                }

                queryBuilder = new QueryStatementWrapper(connection, query.i(), false);
            }

            // requestOptions starts as a new bag from the context and is combined with IY()
            // through yz before any option below is read.
            requestOptions = context.Ih();

            SafeStringUtil.yz(context.IY(), requestOptions, false);

            // UseReportAPI optional param
            string bulkContentType = "xml";
            // With UseReportAPI on, the content-type argument of SafeStringUtil.m becomes "json"
            // instead of "xml"; nothing else in the call changes.
            if (SafeStringUtil.yH(context.AX("UseReportAPI"), false))
            {
                bulkContentType = "json";
            }

            // Passes the fault paths, code paths, retry paths, transient codes, the "EQUALS" mode,
            // two null arrays and the content type to SafeStringUtil.m, all with requestOptions.
            SafeStringUtil.m(requestOptions, FaultMessagePaths, FaultCodePaths, FaultCodeRetryPaths, TransientErrorCodes, "EQUALS", (string[])null, (string[])null, bulkContentType);

            // SessionConfigurator.ApplyConnectionSettings also runs in ExecuteWithRetry after a
            // session refresh, so the same call prepares the options both at start-up and before a
            // retry.
            SessionConfigurator.ApplyConnectionSettings(context, requestOptions);

            // BulkPageSize optional param
            bulkPageSize = SafeStringUtil.yk(requestOptions.Gk("bulkpagesize"), bulkPageSize);
            // Either stripcustomsuffix or usedisplaynames turns on useFriendlyNames. For example,
            // stripcustomsuffix=true alone gives stripCustomSuffix=true, useDisplayNames=false and
            // useFriendlyNames=true.
            stripCustomSuffix = SafeStringUtil.yH(requestOptions.Gk("stripcustomsuffix"), false);
            useDisplayNames = SafeStringUtil.yH(requestOptions.Gk("usedisplaynames"), false);
            useFriendlyNames = stripCustomSuffix || useDisplayNames;
            aggregateCompoundFields = SafeStringUtil.yH(requestOptions.Gk("aggregatecompoundfields"), false);

            // PushTableNameAs names an extra option key. The FROM table's value from
            // MetadataHelper.XR is stored under that alias only when a query exists, expansion is
            // not skipped and Pd is true for the TableName option.
            if (!SafeStringUtil.Pd(requestOptions.Gk("PushTableNameAs")))
            {
                string sAlias = requestOptions.Gk("PushTableNameAs");
                if (!(query == null || skipColumnExpansion))
                {
                    // fromClause is null when the query has no select part, and that null is what
                    // MetadataHelper.XR then receives.
                    IQueryTable fromClause = query.i() != null ? query.i().Ph() : null;
                    if (SafeStringUtil.Pd(requestOptions.Gk("TableName")))
                    {
                        requestOptions.Ts(sAlias, MetadataHelper.XR(fromClause, "TableName"));
                    }
                }
            }
        }

        /// <summary>
        /// Maps an operation name to a new handler object using exact, case-sensitive string
        /// comparison. Each call constructs a new instance, so no handler is shared between
        /// executions. A null Name throws NullReferenceException from Equals, and an unmapped name
        /// throws ConfigurationError.
        /// </summary>
        public static IOperation CreateOperation(string Name)
        {
            IOperation thisOp = null;
            if (Name.Equals("salesforceQuery"))
            {
                thisOp = new QueryOperation2();
            }
            else if (Name.Equals("salesforceQueryMore"))
            {
                thisOp = new QueryMoreStep();
            }
            else if (Name.Equals("salesforceQueryBulk"))
            {
                thisOp = new BulkQueryOperation();
            }
            else if (Name.Equals("salesforceUpdateRow"))
            {
                thisOp = new UpdateOperation();
            }
            else if (Name.Equals("salesforceDeleteRow"))
            {
                thisOp = new DeleteRowOperation2();
            }
            else if (Name.Equals("salesforceAddRow"))
            {
                thisOp = new AddRecordStep();
            }
            else if (Name.Equals("salesforceUpsertRow"))
            {
                thisOp = new UpsertOperation();
            }
            else if (Name.Equals("salesforceGetUserInfo"))
            {
                thisOp = new GetUserInfoCommand();
            }
            else if (Name.Equals("salesforceAuth"))
            {
                // salesforceAuth and salesforceRefreshSession both produce an
                // OAuthSessionRefresher.
                thisOp = new OAuthSessionRefresher();
            }
            else if (Name.Equals("salesforceGetCustomReport"))
            {
                thisOp = new CustomReportRouter();
            }
            else if (Name.Equals("salesforceGetUserAuthorizationURL"))
            {
                thisOp = new UserAuthorizationUrlCommand();
            }
            else if (Name.Equals("salesforceAbortJob"))
            {
                thisOp = new AbortJobStep();
            }
            else if (Name.Equals("salesforceCloseJob"))
            {
                thisOp = new CloseJobOperation();
            }
            else if (Name.Equals("salesforceCloseJobV2"))
            {
                thisOp = new SetJobStateOperation();
            }
            else if (Name.Equals("salesforceDeleteJobV2"))
            {
                thisOp = new DeleteJobV2Operation();
            }
            else if (Name.Equals("salesforceCreateBatch"))
            {
                thisOp = new BatchCreateOperation();
            }
            else if (Name.Equals("salesforceCreateJob"))
            {
                thisOp = new CreateJobOperation();
            }
            else if (Name.Equals("salesforceCreateJobV2"))
            {
                thisOp = new CreateJobV2Operation();
            }
            else if (Name.Equals("salesforceUploadJobDataV2"))
            {
                thisOp = new CsvUploadOperation();
            }
            else if (Name.Equals("salesforceJobRecordResultsV2"))
            {
                thisOp = new IngestResultsReader();
            }
            else if (Name.Equals("salesforceGetBatch"))
            {
                thisOp = new GetBatchOperation();
            }
            else if (Name.Equals("salesforceGetBatchResults"))
            {
                thisOp = new BatchResultsFetcher();
            }
            else if (Name.Equals("salesforceGetJob"))
            {
                thisOp = new JobInfoQuery();
            }
            else if (Name.Equals("salesforceRefreshSession"))
            {
                thisOp = new OAuthSessionRefresher();
            }
            else if (Name.Equals("salesforceadoDownloadAttachment"))
            {
                thisOp = new DownloadAttachmentOperation();
            }
            else if (Name.Equals("salesforceDescribeObject"))
            {
                thisOp = new DescribeObjectOperation();
            }
            else if (Name.Equals("salesforceadoQueryBatch"))
            {
                thisOp = new QueryBatchExecutor();
            }
            else if (Name.Equals("salesforceGetJobBatchIds"))
            {
                thisOp = new JobBatchIdsQuery();
            }
            else if (Name.Equals("salesforceConvertLead"))
            {
                thisOp = new LeadConvertOperation();
            }
            else if (Name.Equals("salesforceGetDeleted"))
            {
                thisOp = new DeletedRecordsQuery();
            }
            else if (Name.Equals("salesforceGetUpdated"))
            {
                thisOp = new GetUpdatedCommand();
            }
            else if (Name.Equals("salesforceUploadDocument"))
            {
                thisOp = new DocumentUploader();
            }
            else if (Name.Equals("salesforceMerge"))
            {
                thisOp = new MergeCommand();
            }
            else if (Name.Equals("salesforceUndelete"))
            {
                thisOp = new UndeleteOperation();
            }
            else if (Name.Equals("salesforceGetLimitInfo"))
            {
                thisOp = new LimitInfoWriter();
            }
            else if (Name.Equals("salesforceGetPolymorphicColumnsRelations"))
            {
                thisOp = new ForeignKeyWriter();
            }
            else
            {
                // Because comparisons are case-sensitive, a name such as "SalesforceQuery" with a
                // capital S ends up here.
                throw new ConfigurationError("operation", "The operation [" + Name + "] has not been mapped.");
            }
            return thisOp;
        }

        /// <summary>
        /// Turns an option into the literal text "true" or "false" via yH, with defaultValue as
        /// yH's fallback; the result is lowercase text, not a bool.
        /// </summary>
        public static string GetBoolText(IOptionBag connectionParams, string paramName, bool defaultValue)
        {
            bool passedValue = SafeStringUtil.yH(connectionParams.Gk(paramName), defaultValue);
            string setValue = passedValue ? "true" : "false";
            return setValue;
        }

        /// <summary>
        /// Starts the retry counter at 0, so at most one session-refresh retry happens per call.
        /// </summary>
        public void Execute(IOperation op, IQueryProgress manager)
        {
            this.ExecuteWithRetry(op, manager, 0);
        }

        /// <summary>
        /// Runs op in one of three ways: a bulk query opens a paged iterator and loads the first
        /// page, and any other operation goes through sC without a progress manager or NM with one.
        /// On a ConfigurationError whose text contains INVALID_SESSION_ID, and only at loopCount 0,
        /// it asks SessionConfigurator.EnsureSession for a new session and runs again with
        /// loopCount 1. In every other case the exception is rethrown.
        /// </summary>
        private void ExecuteWithRetry(IOperation op, IQueryProgress manager, int loopCount)
        {
            try
            {
                if (op is BulkQueryOperation)
                {
                    // StartQueryIterator must come first because FetchNextPage reads
                    // currentRequest, which StartQueryIterator sets.
                    StartQueryIterator(op); // create/store the iterator
                    FetchNextPage(0); // provide the initial page
                }
                else if (manager == null)
                {
                    context.sC(op, requestOptions);
                }
                else
                {
                    context.NM(op, requestOptions, manager);
                }
            }
            catch (ConfigurationError ex)
            {
                string errMesg = SafeStringUtil.qP(ex);
                bool retry = false;
                // loopCount < 1 limits the retry to the first attempt: call 0 may retry, and call
                // 1 rethrows whatever it catches.
                if (errMesg.Contains("INVALID_SESSION_ID") && (loopCount < 1))
                {
                    retry = SessionConfigurator.EnsureSession(0, (IConnection)context.Ar("connection"), context, requestOptions);
                    if (retry)
                    {
                        // Settings are applied again so requestOptions reflects the refreshed
                        // session before the repeat run.
                        SessionConfigurator.ApplyConnectionSettings(context, requestOptions);
                        this.ExecuteWithRetry(op, manager, ++loopCount);
                    }
                }
                // retry is true here only after the recursive call returned normally; a false
                // EnsureSession result or a non-session error rethrows the caught exception.
                if (!retry)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Wraps the current select part in a new QueryStatementWrapper and copies each
        /// relationship key/value pair from GetRelationshipValues into requestOptions under "new:"
        /// plus the key. For example, key "Owner" is written as "new:Owner". query must be set, so
        /// Initialize has to have run.
        /// </summary>
        protected internal void WriteNewFieldValues()
        {
            QueryStatementWrapper statementWrapper = new QueryStatementWrapper(connection, query.i(), false);
            ConnectorTypeMap<string, string> newcols = statementWrapper.GetRelationshipValues();
            DictionaryCursor enumerator = newcols.v();
            while (enumerator.oJ())
            {
                string key = (string)enumerator.ow();
                string attrs = newcols.U(key);
                // add new columns based on requested data for this query
                requestOptions.Ts("new:" + key, attrs);
            }
        }

        /// <summary>
        /// For each polymorphic relation from a new QueryStatementWrapper, calls Ge with three
        /// "new:" keys built from CatalogName: the name, the name plus "Type" and the name plus
        /// "ExternalFieldName". It then passes DataType, SchemaName, TableName and ColumnName to TT
        /// under the four polymorphic* keys. The cursor is disposed in finally even when an option
        /// call throws.
        /// </summary>
        protected internal void WritePolymorphicFields()
        {
            QueryStatementWrapper statementWrapper = new QueryStatementWrapper(connection, query.i(), false);
            ItemList<ColumnMapping> polyColsVector = statementWrapper.GetPolymorphicRelations();
            ColumnMapping thisPolyCol;
            ItemCursor<ColumnMapping> enumerator = polyColsVector.S();
            try
            {
                while (enumerator.MoveNext())
                {
                    thisPolyCol = enumerator.Current;
                    requestOptions.Ge("new:" + thisPolyCol.CatalogName);
                    requestOptions.Ge("new:" + thisPolyCol.CatalogName + "Type");
                    requestOptions.Ge("new:" + thisPolyCol.CatalogName + "ExternalFieldName");
                    requestOptions.TT("polymorphicRelationshipName", thisPolyCol.DataType);
                    requestOptions.TT("polymorphicFieldValue", thisPolyCol.SchemaName);
                    requestOptions.TT("polymorphicFieldType", thisPolyCol.TableName);
                    requestOptions.TT("polymorphicExternalFieldName", thisPolyCol.ColumnName);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }

        /// <summary>
        /// Returns true when the statement is an INSERT, UPDATE, DELETE or UPSERT with a table
        /// name, after sending its rows through ExecuteBulkDml; otherwise nothing runs and false is
        /// returned. An INSERT whose SQL text contains "[externalidcolumn]", in any letter case, is
        /// switched to the salesforceUpsertRow operation and sent as an upsert.
        /// </summary>
        public bool ExecuteDml(string Name, IQueryProgress manager)
        {
            bool IsTransactional = false;
            DmlAction sType = GetDmlAction();
            string sTable = GetDmlObjectName();
            // Proceeds only when sType is not None and Pd is false for sTable.
            if (!(sType == DmlAction.None || SafeStringUtil.Pd(sTable)))
            {
                IsTransactional = true;
                if (sType == DmlAction.Insert)
                {
                    string sql = query.y();
                    if ((sql.ToLower().Contains("[externalidcolumn]")))
                    {
                        Name = "salesforceUpsertRow";
                        sType = DmlAction.Upsert;
                    }
                }
                this.ExecuteBulkDml(sTable, sType, Name, manager);
            }
            return IsTransactional;
        }

        /// <summary>
        /// Builds SOAP request bodies from the bound rows and runs operation once per batch of
        /// batchRowLimit rows (200 by default). Each body is an opening element named for the
        /// action, one entry per row, then the closing tag. For example, 450 rows at the default
        /// limit are sent as batches of 200, 200 and 50.
        /// </summary>
        public void ExecuteBulkDml(string sTable, DmlAction sType, string operation, IQueryProgress manager)
        {
            string actionStr = "";
            string jsonAction = "";
            // Insert is sent as the SOAP "create" element, while actionStr keeps "insert" for the
            // AllOrNone message. Any other action leaves both strings empty.
            if (sType == DmlAction.Insert)
            {
                actionStr = "insert";
                jsonAction = "create";
            }
            else if (sType == DmlAction.Update)
            {
                jsonAction = actionStr = "update";
            }
            else if (sType == DmlAction.Upsert)
            {
                jsonAction = actionStr = "upsert";
            }
            else if (sType == DmlAction.Delete)
            {
                jsonAction = actionStr = "delete";
            }
            // Rows come from the bulk session's row set for sTable; any failure opening it is
            // rewrapped as a ConfigurationError carrying ExceptionFormatter.U text.
            IBulkSession aggreg = ((ConfigProvider)connection).Vw();
            IBulkRowSet aggregateResult;
            try
            {
                aggregateResult = aggreg.O(new EntityDefinition(sTable));
            }
            catch (Exception e)
            {
                throw new ConfigurationError("", ExceptionFormatter.U(e));
            }

            // throwSoapErrors follows the allornone connection setting and is also handed to the
            // operation under "throwsoaperrors" as the lowercase text of the bool.
            bool throwSoapErrors = SafeStringUtil.yH(connection.sG("allornone"), false);
            int totalRowsProcessed = 0;
            // A batchsize setting can only lower the limit: values 1 to 199 are taken, while 0,
            // negative values and anything from 200 up keep 200.
            int batchRowLimit = 200; // 200 is the default batchlimit
            if (!SafeStringUtil.Pd(connection.sG("batchsize")))
            {
                int reqSize = SafeStringUtil.Mf(connection.sG("batchsize"));
                if (reqSize > 0 && reqSize < 200)
                {
                    batchRowLimit = reqSize;
                }
            }
            int thisBatchRows = 0;
            requestOptions.Ts("throwsoaperrors", string.Concat(throwSoapErrors).ToLower());
            resultRows.Clear();
            // One operation instance is reused for every batch sent by this call.
            IOperation op = CreateOperation(operation);
            if (aggregateResult.uu() > 0)
            {
                string externalIdColumn = "";

                // BulkRowsBinding maps row-set columns to field names and relationship pairs; its
                // arrays share column indexes with G, dtw and dtx.
                BulkRowsBinding batchColWritesetupHelper = new BulkRowsBinding(aggregateResult, query, connection);

                QueryTextBuilder columnNames = new QueryTextBuilder();
                QueryTextBuilder rows = new QueryTextBuilder();
                // With friendly names on, the object name and id column are translated back to
                // their internal names. With them off, the table name passes through unless the
                // phantom or conceptual settings apply, and the id column is "id".
                string tableNameForJson = ResolveConceptualName(useFriendlyNames, connection, query.i().b());
                string idColName = GetPrimaryKeyName(useFriendlyNames, (ConfigProvider)connection, query.i().b());

                // doneExId makes the externalIDFieldName element appear once per SOAP body; it is
                // reset after each flush so the next body gets its own.
                bool doneExId = false;
                while (aggregateResult.us()) // for each row
                {
                    if (throwSoapErrors && thisBatchRows >= 200)
                    {
                        throw new SalesforceJobException("The AllOrNone connection property cannot be used when " + actionStr + "ing more than 200 records at a time. Please set AllOrNone to false.");
                    }
                    // The external id column is taken from the first row's externalidcolumn value,
                    // and "id" is used when Pd flags that value. Once chosen, it is kept for later
                    // rows.
                    if (sType == DmlAction.Upsert && externalIdColumn.Equals(""))
                    {
                        int idx = aggregateResult.VD("externalidcolumn");
                        string col = null;
                        try
                        {
                            col = aggregateResult.Vq(idx);
                        }
                        catch (Exception e)
                        {
                            throw new ConfigurationError("BulkRowsManger", SafeStringUtil.qP(e), e);
                        }
                        if (!SafeStringUtil.Pd(col))
                        {
                            externalIdColumn = col;
                        }
                        else
                        {
                            externalIdColumn = "id";
                        }
                    }

                    // An empty builder means a new batch, so the action's opening element is
                    // written first. usetoolingapi decides which namespace GetApiNamespace
                    // supplies.
                    if (rows.p() == 0)
                    {
                        rows.GD("<").GD(jsonAction).GD(" xmlns=\"" + SalesforceSoapClient.GetApiNamespace(SafeStringUtil.yH(connection.sG("usetoolingapi"), false)) + "\">");
                    }

                    // Update and delete rows must carry an id value. The first row without one
                    // aborts the call, after any earlier batches have already been sent.
                    if ((actionStr.Equals("update") || actionStr.Equals("delete")))
                    {
                        int idx = aggregateResult.VD(idColName);
                        string value = null;
                        try
                        {
                            value = aggregateResult.Vq(idx);
                        }
                        catch (Exception e)
                        {
                            throw new ConfigurationError("BulkRowsManager", SafeStringUtil.qP(e), e);
                        }
                        if ((SafeStringUtil.Pd(value)))
                        {
                            throw new ConfigurationError("IdNotFound", "The Id column was not specified for all the rows to be updated or deleted.");
                        }
                    }

                    // Delete bodies carry only <ids> elements and no sObjects.
                    if (sType == DmlAction.Delete)
                    {
                        int idx2 = aggregateResult.VD(idColName);
                        string value2;
                        try
                        {
                            value2 = aggregateResult.Vq(idx2);
                        }
                        catch (Exception e)
                        {
                            throw new ConfigurationError("BulkRowsManager", SafeStringUtil.qP(e), e);
                        }
                        rows.GD("<ids>").GD(value2).GD("</ids>");
                    }
                    else
                    {

                        // handle external ids
                        if (!doneExId && sType == DmlAction.Upsert && !externalIdColumn.Equals(""))
                        {
                            // An external id that yA matches to "id" is sent as given; any other
                            // name goes through ResolveInternalName, so friendly names are turned
                            // back into internal ones.
                            rows.GD("<externalIDFieldName>").GD(SafeStringUtil.yA(externalIdColumn, "id") ? externalIdColumn : ResolveInternalName(useFriendlyNames, connection, sTable, externalIdColumn)).GD("</externalIDFieldName>");
                            doneExId = true;
                        }

                        AppendSObjectXml(rows, columnNames, tableNameForJson, aggregateResult, sType, batchColWritesetupHelper);
                    }

                    thisBatchRows++;
                    totalRowsProcessed++;

                    // A full batch is closed, placed under soapbody and executed. The builder is
                    // then truncated to length 0, so the next row writes a new opening element.
                    if ((thisBatchRows == batchRowLimit)) // if the batch has hit the max limit for the batch, send the batch and start a new one
                    {
                        rows.GD("</").GD(jsonAction).GD(">");
                        requestOptions.Ts("soapbody", rows.ToString());
                        Execute(op, manager);
                        rows.n(0);
                        thisBatchRows = 0;
                        doneExId = false;
                    }
                }
                // Handle left over rows
                if ((thisBatchRows > 0))
                {
                    // The last partial batch is closed and executed the same way. When no rows are
                    // left over, or the row set was empty, nothing more is sent.
                    rows.GD("</").GD(jsonAction).GD(">");
                    requestOptions.Ts("soapbody", rows.ToString());
                    Execute(op, manager);
                }
            }
        }

        /// <summary>
        /// Writes one &lt;sObjects&gt; element for the current row. Plain fields become
        /// &lt;ns:Name&gt; elements, and relationship fields become a nested element holding the
        /// related field. Columns whose value Pd flags are collected as &lt;ns:fieldsToNull&gt;
        /// entries and appended after the fields. Value text passes through SafeStringUtil.PS
        /// before it is written.
        /// </summary>
        private static void AppendSObjectXml(QueryTextBuilder rows, QueryTextBuilder localColumnNames, string tableNameForJson, IBulkRowSet aggregateResult, DmlAction sType, BulkRowsBinding batchColWritesetupHelper)
        {
            // localColumnNames is emptied per row so fieldsToNull entries never carry over into
            // the next sObject.
            localColumnNames.n(0);
            rows.GD("<sObjects xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:" + tableNameForJson + "' xmlns:ns='urn:sobject.enterprise.soap.sforce.com'>");

            for (int i = 0; i < batchColWritesetupHelper.G.Length; i++)
            {
                ColumnDescriptor column = batchColWritesetupHelper.dtw[i];
                // A column is written only if all four tests pass: it is bound (a known column or
                // a relationship); for a known column, jO() is false or jr() is true; on insert,
                // its iscreateable flag is true, with a missing flag counting as true; and it is
                // not the externalidcolumn helper column.
                bool writable = (column != null || batchColWritesetupHelper.RelationshipParts[i] != null)
                    && (column == null || !column.jO() || column.jr())
                    && (sType != DmlAction.Insert || column == null || SafeStringUtil.yH(column.FM("iscreateable"), true))
                    && !batchColWritesetupHelper.ColumnNames[i].Equals("externalidcolumn");
                if (!writable)
                {
                    continue;
                }
                string value;
                try
                {
                    value = aggregateResult.Vq(batchColWritesetupHelper.dtx[i]);
                }
                catch (Exception e)
                {
                    throw new ConfigurationError("BulkRowsManager", SafeStringUtil.qP(e), e);
                }
                if (SafeStringUtil.Pd(value))
                {
                    localColumnNames.GD("<ns:fieldsToNull>").GD(batchColWritesetupHelper.ColumnNames[i]).GD("</ns:fieldsToNull>");
                }
                else if (batchColWritesetupHelper.RelationshipParts[i] == null && column != null)
                {
                    rows.GD("<ns:").GD(batchColWritesetupHelper.ColumnNames[i]).GD(">").GD(SafeStringUtil.PS(FormatTimeValue(column, value, null))).GD("").GD(batchColWritesetupHelper.ColumnNames[i]).GD(">");
                }
                else if (batchColWritesetupHelper.RelationshipParts[i] != null)
                {
                    // For example, relationship parts ["Account", "Name"] produce
                    // <ns:Account><Name>…</Name></ns:Account> around the PS-processed value.
                    rows.GD(SafeStringUtil.kB("<ns:{0}><{1}>{2}</{1}></ns:{0}>", new string[] { batchColWritesetupHelper.RelationshipParts[i][0], batchColWritesetupHelper.RelationshipParts[i][1], SafeStringUtil.PS(value) }));
                }
            }
            if (localColumnNames.p() > 0)
            {
                rows.GD(localColumnNames.ToString());
            }
            rows.GD("</sObjects>");
        }

        /// <summary>
        /// Turns each SOAP result record into a seven-value row for the bulk session. The values
        /// are: "True"/"False", status code, message, the result type on success or the status code
        /// on failure, "1"/"0", the result type again, and the record id. The result type follows
        /// the operation name; for upsert it is chosen per record from the created flag, with true
        /// as yH's default.
        /// </summary>
        public void ReadSoapResults(ResultList dataRecords, string operation)
        {
            IBulkSession batcherResultInit = ((ConfigProvider)connection).Vw();
            string resultType = null;
            // An operation outside the four mapped names leaves resultType null, and that null
            // fills both type columns.
            if (SafeStringUtil.yA("salesforceAddRow", operation))
            {
                resultType = "CREATED";
            }
            else if (SafeStringUtil.yA("salesforceUpdateRow", operation))
            {
                resultType = "UPDATED";
            }
            else if (SafeStringUtil.yA("salesforceDeleteRow", operation))
            {
                resultType = "DELETED";
            }
            for (int i = 0; i < dataRecords.j(); i++)
            {
                ResultList batcherMethodRowResult = new ResultList();
                IResultRow batchResultItem = (IResultRow)dataRecords.GG(i);
                if (SafeStringUtil.yA("salesforceUpsertRow", operation))
                {
                    resultType = SafeStringUtil.yH(batchResultItem.L("created"), true) ? "CREATED" : "UPDATED";
                }

                bool success = SafeStringUtil.yH(batchResultItem.L("success"), false);
                string id = batchResultItem.L("id");
                batcherMethodRowResult.Add(success ? "True" : "False"); //always
                batcherMethodRowResult.Add(batchResultItem.L("errors_statuscode")); //always
                batcherMethodRowResult.Add(batchResultItem.L("errors_message")); //always

                if ((success))
                {
                    batcherMethodRowResult.Add(resultType);
                }
                else
                {
                    batcherMethodRowResult.Add(batchResultItem.L("errors_statuscode"));
                }

                batcherMethodRowResult.Add(success ? "1" : "0"); // always

                batcherMethodRowResult.Add(resultType); // always

                batcherMethodRowResult.Add(id); //always

                try
                {
                    // Each row goes to IBulkSession.o. A failure wraps the exception and stops
                    // processing of the remaining records.
                    batcherResultInit.S(IBulkSession.o, batcherMethodRowResult);
                }
                catch (Exception e)
                {
                    throw new ConfigurationError("BulkRowsManager", SafeStringUtil.qP(e), e);
                }
            }
        }

        /// <summary>
        /// Builds a createMetadata SOAP body with one CustomField per definition, each named
        /// entityName + "." + lowercased elm + "__c". For example, entity "Account" and elm
        /// "Region" give "Account.region__c". Names of definitions with eln set are appended to
        /// addedCols so BuildUpdateProfileXml can grant access to them afterwards.
        /// </summary>
        public string BuildCreateMetadataXml(EnumerableList<ICustomFieldDefinition> polyCols, string entityName, ItemList<string> addedCols)
        {
            QueryTextBuilder metadataRequest = new QueryTextBuilder();
            metadataRequest.GD("<createMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
            ItemEnumerator<ICustomFieldDefinition> enumerator = polyCols.n();
            ICustomFieldDefinition thisCol;
            try
            {
                while (enumerator.MoveNext())
                {
                    thisCol = enumerator.Current;
                    metadataRequest.GD("<metadata xsi:type=\"CustomField\">");
                    string newcolname = entityName + "." + thisCol.elm.ToLower() + "__c";
                    if (thisCol.eln)
                    {
                        addedCols.Add(newcolname);
                    }
                    this.AppendCustomFieldXml(newcolname, thisCol, metadataRequest);
                    metadataRequest.GD("</metadata>");
                }
            }
            finally
            {
                // The enumerator is disposed even when AppendCustomFieldXml throws part way
                // through the list.
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            metadataRequest.GD("</createMetadata>");
            string result = metadataRequest.ToString();
            return result;
        }

        /// <summary>
        /// Produces an updateMetadata body for the Admin profile with one editable, readable
        /// fieldPermissions entry per name in addedCols. An empty list yields a profile element
        /// without permissions.
        /// </summary>
        public string BuildUpdateProfileXml(ItemList<string> addedCols)
        {
            QueryTextBuilder metadataRequest = new QueryTextBuilder();
            metadataRequest.GD("<updateMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
            metadataRequest.GD("<metadata xsi:type=\"Profile\">");
            metadataRequest.GD("<fullName>Admin</fullName>");
            ItemCursor<string> enumerator = addedCols.S();
            string newCol;
            try
            {
                while (enumerator.MoveNext())
                {
                    newCol = enumerator.Current;
                    metadataRequest.GD("<fieldPermissions>");
                    metadataRequest.GD("<editable>true</editable>");
                    metadataRequest.GD("<field>" + newCol + "</field>");
                    metadataRequest.GD("<readable>true</readable>");
                    metadataRequest.GD("</fieldPermissions>");
                }
            }
            finally
            {
                if (!(enumerator == null))
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            metadataRequest.GD("</metadata>");
            metadataRequest.GD("</updateMetadata>");
            string result = metadataRequest.ToString();
            return result;
        }

        /// <summary>
        /// Appends fullName, label, type and the optional elements of one field into
        /// metadataRequest, which the caller has already opened with &lt;metadata&gt;. A definition
        /// with r set is rejected before anything is written, and an exception from type mapping is
        /// rewrapped as a ConfigurationError with code "500".
        /// </summary>
        public void AppendCustomFieldXml(string newcolname, ICustomFieldDefinition col, QueryTextBuilder metadataRequest)
        {
            string strField;

            if ((col.r))
            {
                throw new ConfigurationError("500", "You can not deifine a column as Primary Key for a custom object." + "Instead you can use the 'Id column autogenerated by Salesforce.");
            }
            strField = "";
            try
            {
                strField = MapSqlTypeToSalesforce(col.e);
            }
            catch (Exception ex)
            {
                throw new ConfigurationError("500", SafeStringUtil.qP(ex));
            }
            metadataRequest.GD("<fullName>" + newcolname + "</fullName>");
            metadataRequest.GD("<label>" + col.elm + "</label>");
            metadataRequest.GD("<type>" + strField + "</type>");
            // The LongTextArea type gets a fixed 10 visible lines.
            if ((SafeStringUtil.yA(strField, "LongTextArea")))
            { // LongTextArea needs VisibleLines only
                metadataRequest.GD("<visibleLines>10</visibleLines>");
            }

            if ((!SafeStringUtil.Pd(col.g)))
            {
                metadataRequest.GD("<defaultValue>" + col.g + "</defaultValue>");
            }
            // Definitions without eln are marked required; these are also the ones
            // BuildCreateMetadataXml leaves out of addedCols.
            if ((!col.eln))
            {
                metadataRequest.GD("<required>true</required>");
            }
            if ((col.r))
            {
                metadataRequest.GD("<externalId>true</externalId>");
            }

            // For Number fields, precision 18 and scale 0 are both used when Pd flags X; otherwise
            // X supplies the precision and P the scale.
            if ((strField.Equals("Number")))
            {
                string precision = SafeStringUtil.Pd(col.X) ? "18" : col.X;
                string scale = SafeStringUtil.Pd(col.X) ? "0" : col.P;
                metadataRequest.GD("<precision>" + precision + "</precision>");
                metadataRequest.GD("<scale>" + scale + "</scale>");
            }
            else
            {
                // Non-number fields take X as the length when Pd does not flag it. Otherwise a
                // length of 255 is written if yA matches the type to "text".
                if ((!SafeStringUtil.Pd(col.X)))
                {
                    metadataRequest.GD("<length>" + col.X + "</length>");
                }
                else if ((SafeStringUtil.yA(strField, "text")))
                {
                    metadataRequest.GD("<length>255</length>");
                }
            }
        }

        /// <summary>
        /// Maps a SQL type name to a field type through yA comparisons. The integer and
        /// floating-point names become Number; date, time and timestamp/datetime become Date, Time
        /// and DateTime; longtext becomes LongTextArea. Any name matching none of these becomes
        /// Text.
        /// </summary>
        public string MapSqlTypeToSalesforce(string type)
        {
            string strField;
            if (SafeStringUtil.yA(type, "tinyint") ||
                SafeStringUtil.yA(type, "smallint") ||
                SafeStringUtil.yA(type, "int") ||
                SafeStringUtil.yA(type, "integer") ||
                SafeStringUtil.yA(type, "long") ||
                SafeStringUtil.yA(type, "double") ||
                SafeStringUtil.yA(type, "float") ||
                SafeStringUtil.yA(type, "bigint") ||
                SafeStringUtil.yA(type, "decimal") ||
                SafeStringUtil.yA(type, "numeric"))
            {
                strField = "Number";
            }
            else if ((SafeStringUtil.yA(type, "date")))
            {
                strField = "Date";
            }
            else if ((SafeStringUtil.yA(type, "time")))
            {
                strField = "Time";
            }
            else if ((SafeStringUtil.yA(type, "timestamp") || SafeStringUtil.yA(type, "datetime")))
            {
                strField = "DateTime";
            }
            else if ((SafeStringUtil.yA(type, "longtext")))
            {
                strField = "LongTextArea";
            }
            else
            {
                strField = "Text";
            }
            return strField;
        }

        /// <summary>
        /// Same as BuildReportJson without column metadata, so names pass through ResolveFieldName
        /// unchanged.
        /// </summary>
        public string BuildReportQuery(string filter)
        {
            return BuildReportJson(filter, null);
        }

        /// <summary>
        /// Turns a filter clause into report metadata JSON by parsing it behind a dummy "Select *
        /// from foo " prefix, so the text must be something that can follow a FROM. Comparisons
        /// become numbered reportFilters entries combined in reportBooleanFilter, and sort terms
        /// become sortBy entries. Example: a filter with two comparisons joined by AND yields
        /// reportFilters[0] and [1] and a boolean filter of "(1 op 2)", where op is the upper-cased
        /// MetadataHelper.yH text.
        /// </summary>
        public string BuildReportJson(string filter, ColumnListBuilder newColumnObject)
        {
            // ex: /analytics/report  "report": { "filter":"Name='Website Accounts <1M' and State='Washington'" } }
            JsonDocument jsonNode = new JsonDocument();
            QueryTextBuilder booleanFilter = new QueryTextBuilder();

            // The counter goes in as a one-element array so that every recursive
            // AppendReportFilter call shares and advances the same number, starting at 1.
            int filterCount = 1;
            // parse the filter using the query parser
            ExecutionResult qp = ExecutionResult.S("Select * from foo " + filter);

            // A parse with no select part or no L().Ph() expression is reported with the original
            // filter text in the message.
            if ((qp.i() == null ||
                qp.L().Ph() == null))
            {
                throw ErrorMessages.CreateException("500",
                    "Failed to parse report filter [{0}].",
                    new object[] { filter });
            }
            IOffsetExpression qs = qp.L();
            AppendReportFilter(newColumnObject, (IReportFilterNode)qs.Ph(), jsonNode, booleanFilter, new[] { filterCount });

            // Detail rows and the record count are requested whatever the filter contains.
            jsonNode.n("/json/reportMetadata/hasDetailRows", "true", JsonPathKeys<JsonPathOption>.c);
            jsonNode.n("/json/reportMetadata/hasRecordCount", "true", JsonPathKeys<JsonPathOption>.c);
            // handle sort by
            if ((qs.PG().U() > 0))
            {
                EnumerableList<IReportSortItem> sortColumns = qs.PG();
                for (int sortIdx = 0; sortIdx < sortColumns.U(); sortIdx++)
                {
                    // Sort columns go through ResolveFieldName with stripCustom true, so with
                    // metadata present friendly names map to internal ones; the order text comes
                    // from MetadataHelper.yn.
                    jsonNode.n("/json/reportMetadata/sortBy[" + sortIdx + "]/sortColumn", ResolveFieldName(true, newColumnObject, qs.PG().E(sortIdx).U()), JsonPathKeys<JsonPathOption>.A);
                    jsonNode.n("/json/reportMetadata/sortBy[" + sortIdx + "]/sortOrder", MetadataHelper.yn(qs.PG().E(sortIdx).K()), JsonPathKeys<JsonPathOption>.A);
                }
            }

            // With no comparison leaves, the boolean filter is written as an empty string.
            jsonNode.n("/json/reportMetadata/reportBooleanFilter", booleanFilter.ToString(), JsonPathKeys<JsonPathOption>.A);
            string result = jsonNode.ToString();
            return result;
        }

        /// <summary>
        /// Walks the filter tree depth-first. And/Or nodes write "(" left " OP " right ")"; each
        /// comparison leaf writes column, operator and value at index filterCount[0] - 1, appends
        /// the number filterCount[0], then increments it. Example: A OR (B AND C) gives leaves 1, 2
        /// and 3 and the text "(1 OR (2 AND 3))" with the yH operator names. Other boolean
        /// operators add nothing, and a comparison whose S() side is not an IReportValue throws.
        /// </summary>
        protected internal void AppendReportFilter(ColumnListBuilder newColumnObject, IReportFilterNode filterExpr, JsonDocument jsonNode, QueryTextBuilder booleanFilter, int[] filterCount)
        {
            if (filterExpr is IReportBooleanFilter)
            {
                IReportBooleanFilter logOp = (IReportBooleanFilter)filterExpr;
                BooleanOperator op = logOp.m();
                if (op == BooleanOperator.And || op == BooleanOperator.Or)
                {
                    booleanFilter.GD("(");
                    AppendReportFilter(newColumnObject, logOp.i(), jsonNode, booleanFilter, filterCount);
                    booleanFilter.GD(" ").GD(MetadataHelper.yH(logOp).ToUpper()).GD(" ");
                    AppendReportFilter(newColumnObject, logOp.y(), jsonNode, booleanFilter, filterCount);
                    booleanFilter.GD(")");
                }
            }
            else if (filterExpr is IReportFilterItem)
            {
                IReportFilterItem cmpOp = (IReportFilterItem)filterExpr;
                FieldDescriptor filterOp = (FieldDescriptor)cmpOp.t();
                if ((cmpOp.S() is IReportValue))
                {
                    IReportValue leftHs = (IReportValue)cmpOp.S();
                    string reportOp = MapFilterOperator(cmpOp.b());
                    string val = leftHs.PX().S(null);
                    jsonNode.n("/json/reportMetadata/reportFilters[" + (filterCount[0] - 1) + "]/column", GetReportColumnName(newColumnObject, filterOp), JsonPathKeys<JsonPathOption>.A);
                    jsonNode.n("/json/reportMetadata/reportFilters[" + (filterCount[0] - 1) + "]/operator", reportOp, JsonPathKeys<JsonPathOption>.A);
                    // A null value switches the path option from A to N for this entry only.
                    jsonNode.n("/json/reportMetadata/reportFilters[" + (filterCount[0] - 1) + "]/value", val, val == null ? JsonPathKeys<JsonPathOption>.N : JsonPathKeys<JsonPathOption>.A);
                    booleanFilter.GD((object)filterCount[0]);
                    filterCount[0] = filterCount[0] + 1;
                }
                else
                {
                    throw new ConfigurationError("SalesforceReportException", "Invalid filter criteria in ReportFilter parameter. Criteria must be in the format: WHERE ColumnName='value'.");
                }
            }
        }

        /// <summary>
        /// Prefixes the field with its table name and a dot when PC() is present, then resolves the
        /// field with ResolveFieldName. For example, table "Account" and field "Name" give
        /// "Account.Name" when the metadata does not rename the field.
        /// </summary>
        private static string GetReportColumnName(ColumnListBuilder newColumnObject, FieldDescriptor globalColElem)
        {
            QueryTextBuilder joCols = new QueryTextBuilder();
            if (globalColElem.PC() != null)
            {
                joCols.GD(globalColElem.PC().U()).GD(".");
            }
            joCols.GD(ResolveFieldName(true, newColumnObject, globalColElem.j()));
            string result = joCols.ToString();
            return result;
        }

        /// <summary>
        /// Translates the six comparison symbols to report operator names; any other text, such as
        /// "like", comes back unchanged. A null elem throws NullReferenceException from Equals.
        /// </summary>
        protected internal string MapFilterOperator(string elem)
        {
            string val;
            if ((elem.Equals("=")))
            {
                val = "equals";
            }
            else if ((elem.Equals("!=")))
            {
                val = "notEqual";
            }
            else if ((elem.Equals("<")))
            {
                val = "lessThan";
            }
            else if ((elem.Equals(">")))
            {
                val = "greaterThan";
            }
            else if ((elem.Equals("<=")))
            {
                val = "lessOrEqual";
            }
            else if ((elem.Equals(">=")))
            {
                val = "greaterOrEqual";
            }
            else
            {
                val = elem;
            }
            return val;
        }

        /// <summary>
        /// Starts one asynchronous BatchCreateOperation on a new option bag from context.Ih() that
        /// yz combines with requestOptions. That bag carries the job id, batch text, content type,
        /// temp directory and logging id. The returned request gets batchRowLimit through Gu, 1
        /// through GX and the Timeout option (60 by default) through GC. In parallel mode it also
        /// gets a Gs(0) call.
        /// </summary>
        private IBatchRequest CreateBatch(string jobId, string batchData, string contentType, string tempDir, int batchRowLimit, string loggingBatchId, bool parallel)
        {
            IOptionBag thisSoapResult = context.Ih();
            SafeStringUtil.yz(requestOptions, thisSoapResult, true);
            thisSoapResult.Ts("id", jobId);
            thisSoapResult.Ts("aggregate", batchData);
            thisSoapResult.Ts("contenttype", contentType);
            thisSoapResult.Ts("temporarydirectory", tempDir);
            thisSoapResult.Ts("loggingbatchid", loggingBatchId);
            int tofixsecs = SafeStringUtil.yk(requestOptions.Gk("Timeout"), 60);

            IBatchRequest callBatchResult = context.sD((IOperation)new BatchCreateOperation(this.attachmentNames), thisSoapResult);
            callBatchResult.Gu(batchRowLimit);
            callBatchResult.GX(1);
            callBatchResult.GC(tofixsecs);
            if (parallel)
            {
                callBatchResult.Gs(0);
            }
            IBatchRequest result = callBatchResult;
            return result;
        }

        /// <summary>
        /// Runs CreateJobOperation with the object, action, concurrency mode, content type and
        /// external id column written into requestOptions, and returns the "id" of the first result
        /// row. ConcurrencyMode is Serial only when BulkAPIConcurrencyMode is "serial" in any
        /// letter case, and Parallel otherwise. An empty result raises SalesforceJobException.
        /// </summary>
        private string CreateJob(IConnection connectionParams, IQueryProgress manager, string tableName, string action, string contentType, string strRecId)
        {
            string concurrencyMode = "Parallel";
            if (!SafeStringUtil.Pd(connectionParams.sG("BulkAPIConcurrencyMode")) && "serial".Equals(connectionParams.sG("BulkAPIConcurrencyMode").ToLower()))
            {
                concurrencyMode = "Serial";
            }

            // Both the object and the external id column are turned into internal names when
            // friendly names are on, so the job refers to API names rather than display names.
            requestOptions.Ts("ObjectName", ResolveConceptualName(useFriendlyNames, connection, tableName));
            requestOptions.Ts("Action", action);
            requestOptions.Ts("ConcurrencyMode", concurrencyMode);
            requestOptions.Ts("ContentType", contentType);
            requestOptions.Ts("ExternalIdColumn", ResolveInternalName(useFriendlyNames, connection, tableName, strRecId));
            requestOptions.Ts("ReuseJob", "true");
            resultRows.Clear();

            this.Execute((IOperation)new CreateJobOperation(), manager);
            if ((resultRows.j() == 0))
            {
                throw new SalesforceJobException("Unable to create a job for the batch!");
            }
            string jobId = ((IResultRow)resultRows.GA(0)).L("id");
            return jobId;
        }

        /// <summary>
        /// Scans the pending list repeatedly, without pausing, until one batch is done. The first
        /// non-null entry whose Gs(10) call returns true has its result "id" stored at the same
        /// index in batchResultLocations; its slot is then set to null, Iq() is called on it, and
        /// the method returns. ExecuteBulkQuery calls it only while batchCounter counts unfinished
        /// batches.
        /// </summary>
        private void WaitForBatch(ItemList<IBatchRequest> queryResultArr, ItemList<string> batchResultLocations)
        {
            while (true)
            {
                for (int i = 0; i < queryResultArr.Pk(); i++)
                {
                    IBatchRequest callBatch = queryResultArr.lM(i);
                    if (callBatch == null)
                    {
                        continue;
                    }
                    if (!callBatch.Gs(10))
                    {
                        continue;
                    }
                    IOptionBag thisSoapResult2 = callBatch.ID();
                    batchResultLocations.t(i, thisSoapResult2.Gk("id"));
                    queryResultArr.t(i, null);
                    callBatch.Iq();

                    return;
                }
            }
        }

        /// <summary>
        /// Writes the batch, job and table into Info#TEMP. When recordRowResult is set, it also
        /// writes a nine-value summary row to IBulkSession.o: "true", three nulls, the row count,
        /// batch id, job id, table and a final null. ConfigurationError passes through unchanged,
        /// and other exceptions are wrapped.
        /// </summary>
        private void RecordBatchInfo(string batchId, int loggedRows, string jobId, string dstable, IBulkSession batchController, bool recordRowResult)
        {
            try
            {
                IOptionBag batchRec = context.Ih();
                batchRec.Ts("batchid", batchId);
                batchRec.Ts("jobid", jobId);
                batchRec.Ts("TableName", dstable);
                batchController.t("Info#TEMP", batchRec);
                if ((recordRowResult))
                {
                    ResultList batcherJobResultRow = new ResultList();
                    batcherJobResultRow.Add("true");
                    batcherJobResultRow.Add(null);
                    batcherJobResultRow.Add(null);
                    batcherJobResultRow.Add(null);
                    batcherJobResultRow.Add(string.Concat(loggedRows));
                    batcherJobResultRow.Add(batchId);
                    batcherJobResultRow.Add(jobId);
                    batcherJobResultRow.Add(dstable);
                    batcherJobResultRow.Add(null);
                    batchController.S(IBulkSession.o, batcherJobResultRow);
                }
            }
            catch (ConfigurationError)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ConfigurationError("Salesforce", SafeStringUtil.qP(ex), ex);
            }
        }

        /// <summary>
        /// For each batch id, records the id in Info#TEMP, fetches the per-record results with
        /// BatchResultsFetcher, and counts the records whose success yA matches to "true". That
        /// count is returned as the affected-row total; with recordRowResult a nine-value row per
        /// record is also written. Example: two batches of 5 records with 3 and 2 successes return
        /// 5.
        /// </summary>
        private int ReadBatchResults(ItemList<string> resultIdArr, string jobId, string contentType, string jobName, IBulkSession batchController, bool recordRowResult)
        {
            int outcome = 0;

            ItemCursor<string> enumerator = resultIdArr.S();
            try
            {
                while (enumerator.MoveNext())
                {
                    string resultId = enumerator.Current;
                    IOptionBag recordJobResult = context.Ih();
                    recordJobResult.Ts("batchid", resultId);
                    recordJobResult.Ts("jobid", jobId);
                    recordJobResult.Ts("TableName", jobName);
                    batchController.t("Info#TEMP", recordJobResult);

                    requestOptions.Ts("jobid", jobId);
                    requestOptions.Ts("batchid", resultId);
                    requestOptions.Ts("contenttype", contentType);
                    IOptionBag[] jobResult = context.sF((IOperation)new BatchResultsFetcher(), requestOptions);

                    foreach (IOptionBag jobItem in jobResult)
                    {
                        ResultList batcherJobResultRow = new ResultList();

                        // Success is judged from the text of the success field, not parsed as a
                        // bool, so any value yA does not match to "true" counts as a failure.
                        bool success = SafeStringUtil.yA(jobItem.Gk("success"), "true");

                        if ((success))
                        {
                            outcome++;
                        }

                        if ((recordRowResult))
                        {
                            batcherJobResultRow.Add(success ? "true" : "false");
                            batcherJobResultRow.Add(success ? "1" : "0");
                            batcherJobResultRow.Add(jobItem.Gk("errors_statuscode"));
                            batcherJobResultRow.Add(jobItem.Gk("errors_message"));
                            batcherJobResultRow.Add(success ? "1" : "0");
                            batcherJobResultRow.Add(resultId);
                            batcherJobResultRow.Add(jobId);
                            batcherJobResultRow.Add(jobName);
                            batcherJobResultRow.Add(jobItem.Gk("id"));
                            batchController.S(IBulkSession.o, batcherJobResultRow);
                        }
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            return outcome;
        }

        /// <summary>
        /// Returns the decoderReplacementString value from AX, or null when that lookup throws.
        /// </summary>
        public static string GetDecoderReplacement(IExecutionContext cs)
        {
            try
            {
                return cs.AX("decoderReplacementString");
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Loads DML rows through a Bulk API job. Rows are written as XML sObjects or CSV lines,
        /// and each time batchRowLimit rows (10000 by default) build up, the job is created if
        /// needed and a batch is started. At most maxThreads batches are outstanding at once.
        /// Afterwards it either records batch info and reports the rows sent, or, with
        /// WaitForBulkResults, polls the job until the listed batches end and reports the
        /// successful records. Returns true only for DML statements with a table.
        /// </summary>
        protected internal bool ExecuteBulkQuery(IQueryProgress manager)
        {
            bool IsTransactional = false;

            string inputQ = query.y();
            string actionStr = "";
            DmlAction sType = GetDmlAction();
            string sTable = GetDmlObjectName();
            if (!(sType == DmlAction.None || SafeStringUtil.Pd(sTable)))
            {
                // As in ExecuteDml, an INSERT whose SQL mentions "[externalidcolumn]" is sent with
                // the upsert action, although sType stays Insert.
                if (sType == DmlAction.Insert)
                {
                    actionStr = "insert";
                    if ((inputQ.ToLower().Contains("[externalidcolumn]")))
                    {
                        actionStr = "upsert";
                    }
                }
                else if (sType == DmlAction.Update)
                {
                    actionStr = "update";
                }
                else if (sType == DmlAction.Delete)
                {
                    actionStr = "delete";
                }
                else if (sType == DmlAction.Upsert)
                {
                    actionStr = "upsert";
                }

                IConnection connectionProps = (IConnection)this.context.Ar("connection");
                IBulkSession aggreg = ((ConfigProvider)connection).Vw();

                bool recordRowResults;
                try
                {
                    // LastResultInfo decides whether per-batch or per-record result rows are
                    // written to the bulk session; without it only @affectedrows is reported at
                    // the end.
                    recordRowResults = aggreg.x("LastResultInfo");
                }
                catch (Exception e)
                {
                    throw new ConfigurationError("Salesforce", SafeStringUtil.qP(e), e);
                }
                // batchsize values from 1 to 9999 replace the 10000 default; 0, negative values
                // and larger values are ignored.
                int batchRowLimit = 10000; // 10000 is the default batchlimit
                if (!SafeStringUtil.Pd(connectionProps.sG("batchsize")))
                {
                    int reqSize = SafeStringUtil.Mf(connectionProps.sG("batchsize"));
                    if (reqSize > 0 && reqSize < 10000)
                    {
                        batchRowLimit = reqSize;
                    }
                }
                IsTransactional = true;

                string tableNameForJson = query.i().b();
                // For upserts idColName starts as "id" and is replaced by the first
                // externalidcolumn value read in the row loop. It is then passed to CreateJob as
                // the external id column.
                string idColName = "";
                if (actionStr.Equals("upsert"))
                {
                    idColName = "id";
                }

                IBulkRowSet aggregateResult = null;
                try
                {
                    aggregateResult = aggreg.O(new EntityDefinition(sTable));
                }
                catch (Exception e)
                {
                    throw new ConfigurationError("", ExceptionFormatter.U(e));
                }

                BulkRowsBinding batchColWritesetupHelper = new BulkRowsBinding(aggregateResult, this.query, connectionProps);

                QueryTextBuilder headerRow = new QueryTextBuilder();

                // JSONContentType is the content type given to the job and batches, and
                // CSVContentType is the body format written here. Without BulkAPIContentType, or
                // with an unrecognised value, the pair is ZIP_XML with XML bodies. For example,
                // "zip_csv" gives ZIP_CSV with CSV bodies.
                string JSONContentType = "ZIP_XML";
                string CSVContentType = "XML";

                if (!SafeStringUtil.Pd(connectionProps.sG("BulkAPIContentType")))
                {
                    if (connectionProps.sG("BulkAPIContentType").ToLower().Equals("xml"))
                    {
                        JSONContentType = "XML";
                        CSVContentType = "XML";
                    }
                    else if (connectionProps.sG("BulkAPIContentType").ToLower().Equals("zip_xml"))
                    {
                        JSONContentType = "ZIP_XML";
                        CSVContentType = "XML";
                    }
                    else if (connectionProps.sG("BulkAPIContentType").ToLower().Equals("csv"))
                    {
                        JSONContentType = "CSV";
                        CSVContentType = "CSV";
                    }
                    else if (connectionProps.sG("BulkAPIContentType").ToLower().Equals("zip_csv"))
                    {
                        JSONContentType = "ZIP_CSV";
                        CSVContentType = "CSV";
                    }
                }

                bool waitForResults = SafeStringUtil.yH(requestOptions.Gk("WaitForBulkResults"), false);

                QueryTextBuilder headerNames = new QueryTextBuilder();
                // CSV bodies start with a header line. Unbound, pseudo and non-writable columns
                // are left out of it, as are non-createable columns on insert, and the names come
                // from GetFieldLabel so friendly names map back to internal ones.
                if ((CSVContentType.Equals("CSV")))
                {
                    for (int i = 0; i < batchColWritesetupHelper.G.Length; i++)
                    {
                        ColumnDescriptor batchColWritesetupItem = batchColWritesetupHelper.dtw[i];
                        if (batchColWritesetupItem == null && batchColWritesetupHelper.RelationshipParts[i] == null)
                        {
                            continue;
                        }
                        else if (batchColWritesetupItem != null && SafeStringUtil.yH(batchColWritesetupItem.FM("ispseudocolumn"), false))
                        {
                            continue;
                        }
                        else if (batchColWritesetupItem != null && ((batchColWritesetupItem.jO() && !batchColWritesetupItem.jr()) || (sType == DmlAction.Insert && !SafeStringUtil.yH(batchColWritesetupItem.FM("iscreateable"), true))))
                        {
                            continue;
                        }
                        else
                        {
                            // A comma goes before each name except the first one written; the
                            // headerNames length test covers the case where leading columns were
                            // skipped.
                            if (i > 0 && headerNames.p() != 0)
                            {
                                headerNames.GD(",");
                            }
                            headerNames.GD(GetFieldLabel(useFriendlyNames, batchColWritesetupItem, batchColWritesetupHelper.ColumnNames[i]));
                        }
                    }
                    headerRow.GD(headerNames);
                    headerRow.GD("\r\n");
                }

                resultRows.Clear();
                string temporaryDirectory = connectionProps.sG("temporarydirectory");
                string jobId = null;

                ItemList<IBatchRequest> bulkBatches = new ItemList<IBatchRequest>();
                ItemList<string> bulkResultIdArr = new ItemList<string>();
                // The three lists are indexed by batch number and hold the pending request, its
                // result id once it is done, and its row count.
                ItemList<int> batchControl = new ItemList<int>();
                int totalRowsProcessed = 0;
                int totalNumOfBatches = 0;
                // Logging ids are the _userconnection value followed by ":batch-" and the batch
                // number, which starts at 1.
                string logging_batch_prefix = string.Concat(connectionProps.sG("_userconnection"), ":batch-");

                int receivedCounter = 0;
                int batchCounter = 0;
                // MaxThreads limits outstanding batches (5 by default). Serial concurrency forces
                // 1 and passes false as the parallel flag to CreateBatch.
                int maxThreads = SafeStringUtil.yk(connectionProps.sG("MaxThreads"), 5);

                bool doParallelProcessing = true;
                if (!SafeStringUtil.Pd(connectionProps.sG("BulkAPIConcurrencyMode")) && "serial".Equals(connectionProps.sG("BulkAPIConcurrencyMode").ToLower()))
                {
                    doParallelProcessing = false;
                    maxThreads = 1;
                }

                ColumnDescriptor[] lbatch = new ColumnDescriptor[3];
                lbatch[0] = new ColumnDescriptor("BatchId", 16, 30);
                lbatch[1] = new ColumnDescriptor("JobId", 16, 30);
                lbatch[2] = new ColumnDescriptor("TableName", 16, 255);
                // Info#TEMP is the table that RecordBatchInfo and ReadBatchResults write batch ids
                // into, so it must exist before any batch is recorded.
                CreateInfoTable("Info#TEMP", lbatch, aggreg);

                if ((aggregateResult.uu() > 0))
                {
                    int thisBatchRows = 0;
                    if (CSVContentType.Equals("XML"))
                    {
                        headerRow.GD("<?xml version=\"1.0\" encoding=\"UTF-8\"?><sObjects xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
                    }
                    bool rowsWritten = false;
                    // rowWaterMark is the builder length just after a batch header. It is -1 until
                    // the first flush, so the first batch counts as holding rows; the end-of-input
                    // checks send a final batch only if the builder grew past this mark.
                    int rowWaterMark = -1;

                    while ((aggregateResult.us())) // for each row
                    {
                        thisBatchRows++;

                        if ((CSVContentType.Equals("XML")))
                        {
                            headerRow.GD("<sObject>");
                        }

                        for (int i = 0; i < batchColWritesetupHelper.G.Length; i++)
                        {
                            // The externalidcolumn helper column is never sent as data. For
                            // upserts, its value from the first row that reaches this point names
                            // the external id field.
                            if (sType == DmlAction.Upsert && batchColWritesetupHelper.ColumnNames[i] != null && batchColWritesetupHelper.ColumnNames[i].ToLower().Equals("externalidcolumn"))
                            {
                                if ((idColName.Equals("id")))
                                {
                                    idColName = aggregateResult.Vq(aggregateResult.VD("externalidcolumn"));
                                }
                                continue;
                            }

                            if (batchColWritesetupHelper.dtw[i] == null && batchColWritesetupHelper.RelationshipParts[i] == null)
                            {
                                continue;
                            }
                            else if (batchColWritesetupHelper.dtw[i] != null && ((batchColWritesetupHelper.dtw[i].jO() && !batchColWritesetupHelper.dtw[i].jr()) || (sType == DmlAction.Insert && !SafeStringUtil.yH(batchColWritesetupHelper.dtw[i].FM("iscreateable"), true))))
                            {
                                continue;
                            }
                            else
                            {
                                string value = null;
                                try
                                {
                                    value = aggregateResult.Vq(batchColWritesetupHelper.dtx[i]);
                                }
                                catch (Exception e)
                                {
                                    throw new ConfigurationError("BulkRowsManager", SafeStringUtil.qP(e), e);
                                }

                                if ((!SafeStringUtil.Pd(value)))
                                {
                                    // Values Pd does not flag are formatted by column type. For
                                    // ZIP content types, base64 columns are gathered into
                                    // attachmentNames and replaced by "#" file references.
                                    value = JSONContentType.Contains("ZIP") ? FormatTimeValue(batchColWritesetupHelper.dtw[i], value, this.attachmentNames) : FormatTimeValue(batchColWritesetupHelper.dtw[i], value, null);
                                }
                                else
                                {
                                    value = null;
                                }
                                // A relationship-only column without a value is left out of the
                                // row entirely, rather than sent as nil or #N/A.
                                bool skipDefaultCheck = value == null && batchColWritesetupHelper.RelationshipParts[i] != null && batchColWritesetupHelper.dtw[i] == null;
                                if ((skipDefaultCheck))
                                {
                                    continue;
                                }

                                // Nulls are also left out for known columns whose b() is 3 and
                                // whose jE() is false; any other null becomes xsi:nil in XML or
                                // #N/A in CSV.
                                bool skipNullCheckIfNotNullable = value == null && !(batchColWritesetupHelper.dtw[i].jE()) && (batchColWritesetupHelper.dtw[i].b() == 3);
                                if ((skipNullCheckIfNotNullable))
                                {
                                    continue;
                                }

                                if ((CSVContentType.Equals("XML")))
                                {
                                    if ((value == null))
                                    {
                                        headerRow.GD("<").GD(batchColWritesetupHelper.ColumnNames[i]).GD(" xsi:nil=\"true\"/>");
                                    }
                                    else if ((!SafeStringUtil.Pd(value)))
                                    {

                                        if (batchColWritesetupHelper.RelationshipParts[i] != null)
                                        {
                                            // Relationship columns are written as
                                            // <Rel><sObject><Field>value</Field></sObject></Rel>.
                                            headerRow.GD("<").GD(batchColWritesetupHelper.RelationshipParts[i][0]).GD("><sObject><").GD(batchColWritesetupHelper.RelationshipParts[i][1]).GD(">").GD(SafeStringUtil.PS(value)).GD("</").GD(batchColWritesetupHelper.RelationshipParts[i][1]).GD("></sObject></").GD(batchColWritesetupHelper.RelationshipParts[i][0]).GD(">");
                                        }
                                        else
                                        {
                                            string strColName = batchColWritesetupHelper.ColumnNames[i];
                                            headerRow.GD("<").GD(strColName).GD(">").GD(SafeStringUtil.PS(value)).GD("</").GD(strColName).GD(">");
                                        }
                                    }
                                }
                                else if ((CSVContentType.Equals("CSV")))
                                {
                                    // rowsWritten turns true after the first column written in a
                                    // row, so commas go only between written columns; it is reset
                                    // at each line end.
                                    if ((i > 0) && (rowsWritten))
                                    {
                                        headerRow.GD(",");
                                    }
                                    if ((value == null))
                                    {
                                        headerRow.GD("#N/A");
                                    }
                                    else if ((!SafeStringUtil.Pd(value)))
                                    {
                                        headerRow.GD(CsvEscaper.c(value));
                                    }
                                    rowsWritten = true;
                                }
                            }
                        }

                        if ((CSVContentType.Equals("XML")))
                        {
                            headerRow.GD("</sObject>");
                        }
                        else
                        {
                            rowsWritten = false;
                            headerRow.GD("\r\n");
                        }

                        // At batchRowLimit rows the body is closed and sent. The job is created
                        // when the first batch is sent, not before.
                        if ((thisBatchRows == batchRowLimit)) // if the batch has hit the max limit for the batch, send the batch and start a new one
                        {
                            // close out next xml batch
                            if ((CSVContentType.Equals("XML")))
                            {
                                headerRow.GD("</sObjects>");
                            }

                            if ((jobId == null))
                            {
                                jobId = CreateJob(connectionProps, manager, tableNameForJson, actionStr, JSONContentType, idColName);
                            }

                            // With maxThreads batches outstanding, wait for one. Then, unless
                            // WaitForBulkResults is set, record finished batches in submission
                            // order, stopping at the first one not yet done. Example: with
                            // maxThreads 2 and batch 2 finishing before batch 1, nothing is
                            // recorded yet because batch 1's slot is still null.
                            if ((batchCounter == maxThreads))
                            {
                                WaitForBatch(bulkBatches, bulkResultIdArr);
                                batchCounter--;

                                while (!waitForResults && receivedCounter < totalNumOfBatches && bulkResultIdArr.lM(receivedCounter) != null)
                                {
                                    string bulkResultId = bulkResultIdArr.lM(receivedCounter);
                                    this.RecordBatchInfo(bulkResultId, batchControl.lM(receivedCounter), jobId, tableNameForJson, aggreg, recordRowResults);
                                    bulkResultIdArr.t(receivedCounter, null);
                                    receivedCounter++;
                                }
                            }

                            totalNumOfBatches++;

                            // Batch numbers start at 1 because totalNumOfBatches is incremented
                            // before this call.
                            IBatchRequest thisAsyncResult = CreateBatch(jobId, headerRow.ToString(), JSONContentType, temporaryDirectory, batchRowLimit, logging_batch_prefix + totalNumOfBatches, doParallelProcessing);

                            bulkBatches.Add(thisAsyncResult);
                            bulkResultIdArr.Add(null);
                            batchControl.Add(thisBatchRows);
                            totalRowsProcessed += thisBatchRows;
                            batchCounter++;

                            // The builder is emptied and refilled with the XML prologue or the CSV
                            // header, and rowWaterMark records that length.
                            headerRow.n(0);
                            if ((CSVContentType.Equals("XML")))
                            {
                                headerRow.GD("<?xml version=\"1.0\" encoding=\"UTF-8\"?><sObjects xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
                                rowWaterMark = headerRow.p();
                            }
                            else if ((CSVContentType.Equals("CSV")))
                            {
                                headerRow.GD(headerNames).GD("\n");
                                rowWaterMark = headerRow.p();
                            }
                            thisBatchRows = 0;
                        }
                    }

                    // Leftover rows after the loop form one last batch, sent with the same steps
                    // as a full one; the XML branch writes the closing </sObjects> first.
                    if ((CSVContentType.Equals("XML")) && (headerRow.p() > rowWaterMark))
                    {
                        headerRow.GD("</sObjects>");

                        if ((jobId == null))
                        {
                            jobId = CreateJob(connectionProps, manager, tableNameForJson, actionStr, JSONContentType, idColName);
                        }

                        if ((batchCounter == maxThreads))
                        {
                            WaitForBatch(bulkBatches, bulkResultIdArr);
                            batchCounter--;

                            while (!waitForResults && receivedCounter < totalNumOfBatches && bulkResultIdArr.lM(receivedCounter) != null)
                            {
                                string bulkResultId = bulkResultIdArr.lM(receivedCounter);
                                this.RecordBatchInfo(bulkResultId, batchControl.lM(receivedCounter), jobId, tableNameForJson, aggreg, recordRowResults);
                                bulkResultIdArr.t(receivedCounter, null);
                                receivedCounter++;
                            }
                        }

                        totalNumOfBatches++;

                        IBatchRequest thisAsyncResult = CreateBatch(jobId, headerRow.ToString(), JSONContentType, temporaryDirectory, batchRowLimit, logging_batch_prefix + totalNumOfBatches, doParallelProcessing);

                        bulkBatches.Add(thisAsyncResult);
                        bulkResultIdArr.Add(null);
                        batchControl.Add(thisBatchRows);
                        totalRowsProcessed += thisBatchRows;
                        batchCounter++;
                    }
                    else if ((CSVContentType.Equals("CSV")) && (headerRow.p() > rowWaterMark))
                    {

                        // CSV leftovers follow the same job, throttle and batch steps, with no
                        // closing text needed.
                        if ((jobId == null))
                        {
                            jobId = CreateJob(connectionProps, manager, tableNameForJson, actionStr, JSONContentType, idColName);
                        }

                        if ((batchCounter == maxThreads))
                        {
                            WaitForBatch(bulkBatches, bulkResultIdArr);
                            batchCounter--;

                            while (!waitForResults && receivedCounter < totalNumOfBatches && bulkResultIdArr.lM(receivedCounter) != null)
                            {
                                string bulkResultId = bulkResultIdArr.lM(receivedCounter);
                                this.RecordBatchInfo(bulkResultId, batchControl.lM(receivedCounter), jobId, tableNameForJson, aggreg, recordRowResults);
                                bulkResultIdArr.t(receivedCounter, null);
                                receivedCounter++;
                            }
                        }

                        totalNumOfBatches++;

                        IBatchRequest thisAsyncResult = CreateBatch(jobId, headerRow.ToString(), JSONContentType, temporaryDirectory, batchRowLimit, logging_batch_prefix + totalNumOfBatches, doParallelProcessing);

                        bulkBatches.Add(thisAsyncResult);
                        bulkResultIdArr.Add(null);
                        batchControl.Add(thisBatchRows);
                        totalRowsProcessed += thisBatchRows;
                        batchCounter++;
                    }
                }

                // Waits for each outstanding batch so that its bulkResultIdArr slot holds its id
                // before results are recorded or polled.
                while ((batchCounter > 0))
                {
                    WaitForBatch(bulkBatches, bulkResultIdArr);
                    batchCounter--;
                }

                if (!waitForResults)
                {
                    try
                    {
                        // Records, in order, the batches not already recorded during throttling.
                        for (; receivedCounter < bulkResultIdArr.Pk(); receivedCounter++)
                        {
                            string bulkResultId = bulkResultIdArr.lM(receivedCounter);
                            this.RecordBatchInfo(bulkResultId, batchControl.lM(receivedCounter), jobId, tableNameForJson, aggreg, recordRowResults);
                            bulkResultIdArr.t(receivedCounter, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new ConfigurationError("Salesforce", SafeStringUtil.qP(ex), ex);
                    }
                    resultRows.Clear();
                    if (!recordRowResults)
                    {
                        // Here @affectedrows is the number of rows sent, not the number the server
                        // accepted.
                        context.su("@affectedrows", string.Concat(totalRowsProcessed));
                        context.IM();
                    }

                }
                else
                {
                    // BulkPollingInterval (500 by default) is passed to WaitMilliseconds as the
                    // pause between polls of the job's batch list.
                    int nRetries = SafeStringUtil.yk(connectionProps.sG("BulkPollingInterval"), 500);
                    ConnectorTypeMap<string, string> batchesToBeProcessed = new ConnectorTypeMap<string, string>();
                    ItemCursor<string> idEnumerator = bulkResultIdArr.S();
                    try
                    {
                        while (idEnumerator.MoveNext())
                        {
                            string resultId = idEnumerator.Current;
                            batchesToBeProcessed.hA(resultId, resultId);
                        }
                    }
                    finally
                    {
                        if (idEnumerator != null)
                        {
                            ((IDisposable)idEnumerator).Dispose();
                        }
                    }

                    requestOptions.Ts("jobid", jobId);
                    // wait for results
                    while (batchesToBeProcessed.d() > 0)
                    {
                        WaitMilliseconds(nRetries);

                        // Each poll lists the job's batches. Ids not in the pending map are
                        // ignored, and a batch leaves the map once its state is Completed, Failed
                        // or Not Processed.
                        IOptionBag[] jobResult = context.sF((IOperation)new JobBatchIdsQuery(), requestOptions);
                        foreach (IOptionBag jobItem in jobResult)
                        {
                            string infoId = jobItem.Gk("id");
                            if (!(batchesToBeProcessed.ContainsKey(infoId)))
                            {
                                continue;
                            }
                            string state = jobItem.Gk("state");
                            bool finished = state.Equals("Completed") || state.Equals("Failed") || state.Equals("Not Processed");
                            if ((!finished))
                            {
                                continue;
                            }
                            batchesToBeProcessed.K(infoId);
                        }
                    }

                    try
                    {
                        // After polling, the affected rows are the successful records counted by
                        // ReadBatchResults rather than the rows sent.
                        totalRowsProcessed = ReadBatchResults(bulkResultIdArr, jobId, CSVContentType, tableNameForJson, aggreg, recordRowResults);
                    }
                    catch (Exception ex)
                    {
                        throw new ConfigurationError("Salesforce", SafeStringUtil.qP(ex), ex);
                    }
                    resultRows.Clear();
                    if (!recordRowResults)
                    {
                        context.su("@affectedrows", string.Concat(totalRowsProcessed));
                        context.IM();
                    }
                }
            }
            return IsTransactional;
        }

        /// <summary>
        /// Calls c on the bulk session twice, first with the table name alone and then with the
        /// name and column list. Each failure is rewrapped as a ConfigurationError with
        /// ExceptionFormatter.U text.
        /// </summary>
        private static void CreateInfoTable(string vTable, ColumnDescriptor[] columns, IBulkSession batcher)
        {
            try
            {
                batcher.c(vTable);
            }
            catch (Exception e)
            {
                throw new ConfigurationError("", ExceptionFormatter.U(e));
            }
            try
            {
                batcher.c(vTable, columns);
            }
            catch (Exception e)
            {
                throw new ConfigurationError("", ExceptionFormatter.U(e));
            }
        }

        /// <summary>
        /// Detects a related-object column name in two ways. The first needs "__r." after the
        /// start, with the first dot being the one in "__r.", and text after it: "Account__r.Name"
        /// has "__r." at 7, 7 + 3 = 10 equals the dot's index, and length 15 &gt; 11, so it is
        /// true. The second accepts a two-element result from yD whose first element yA does not
        /// match to dbObject. A null name gives false.
        /// </summary>
        public static bool IsRelationshipField(string tableName, string dbObject)
        {
            bool result;
            if ((tableName == null))
            {
                result = false;
            }
            else
            {
                string[] tables = SafeStringUtil.yD(tableName, true, '.');
                bool isRelationship = tableName.IndexOf("__r.") > 0 && (tableName.IndexOf("__r.") + 3 == tableName.IndexOf(".")) && (tableName.Length > tableName.IndexOf(".") + 1);
                isRelationship = isRelationship || (tables.Length == 2 && !SafeStringUtil.yA(tables[0], dbObject));
                result = isRelationship;
            }
            return result;
        }

        /// <summary>
        /// Classifies the query by checking its parts in a fixed order: insert target, delete
        /// target, update target, upsert target. The first part present decides, and None means the
        /// statement is not DML.
        /// </summary>
        protected internal DmlAction GetDmlAction()
        {
            DmlAction value = DmlAction.None;
            if (!(query.d() == null || query.d().H() == null))
            {
                value = DmlAction.Insert;
            }
            else
            {
                if (!(query.H() == null || query.H().g() == null))
                {
                    value = DmlAction.Delete;
                }
                else
                {
                    if (!(query.Mt() == null || query.Mt().a() == null))
                    {
                        value = DmlAction.Update;
                    }
                    else
                    {
                        if (!(query.z() == null || query.z().H() == null))
                        {
                            value = DmlAction.Upsert;
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Returns the table of the part GetDmlAction would pick, checked in the same order, or
        /// null when none is present.
        /// </summary>
        protected internal string GetDmlObjectName()
        {
            string value = null;
            if (!(query.d() == null || query.d().H() == null))
            {
                value = ((IQueryObject)query.d().H()).b();
            }
            else
            {
                if (!(query.H() == null || query.H().g() == null))
                {
                    value = ((IQueryObject)query.H().g()).b();
                }
                else
                {
                    if (!(query.Mt() == null || query.Mt().a() == null))
                    {
                        value = ((IQueryObject)query.Mt().a()).b();
                    }
                    else
                    {
                        if (!(query.z() == null || query.z().H() == null))
                        {
                            value = ((IQueryObject)query.z().H()).b();
                        }
                    }
                }
            }
            return value;
        }

        protected internal string GetConnectionObjectName()
        {
            string value = connection.sG("connectionobject");
            return value;
        }

        /// <summary>
        /// FormatFieldValue with "HH:mm:ss" as the format used for type code 17.
        /// </summary>
        protected internal static string FormatTimeValue(ColumnDescriptor column, string value, ItemList<string> lcoll)
        {
            string returnString = FormatFieldValue(column, value, "HH:mm:ss", lcoll);
            return returnString;
        }

        /// <summary>
        /// Formats a value by the column's b() code: codes 6, 5 and 17 are reparsed through
        /// DateFormatter.m, with 5 written as yyyy-MM-dd and 17 written in dateFormat. When lcoll
        /// is given and int_dstype is "xsd:base64Binary", the value is replaced by a "#" reference
        /// and the source is added to lcoll. A null column returns the value untouched.
        /// </summary>
        protected internal static string FormatFieldValue(ColumnDescriptor column, string value, string dateFormat, ItemList<string> lcoll)
        {
            if (column != null)
            {
                int columnType = column.b();

                if ((columnType == 6))
                {
                    DateFormatter dt = DateFormatter.m(value, false, true);
                    value = dt.ho("");
                }
                else if ((columnType == 5))
                {
                    DateFormatter dt = DateFormatter.m(value, false, true);
                    value = dt.ho("yyyy-MM-dd");
                }
                else if ((columnType == 17))
                {
                    DateFormatter dt = DateFormatter.m(value, false, true);
                    value = dt.ho(dateFormat);
                }
                else if ((lcoll != null) && (column.FM("int_dstype").Equals("xsd:base64Binary")))
                {
                    // If MG accepts the value, the value is stored and its last path segment
                    // becomes the reference: "C:/docs/a.pdf" becomes "#a.pdf". Otherwise a name
                    // "request" + lcoll count + ".txt" is made and stored with "||" and the
                    // content: with 2 entries already present, the reference is "#request2.txt".
                    if ((SafeStringUtil.MG(value)))
                    {
                        lcoll.Add(value);
                        string localPath = value.Replace("/", "\\");
                        value = "#" + localPath.Substring(localPath.LastIndexOf("\\") + 1);
                    }
                    else
                    {
                        SafeStringUtil.GV(value);
                        string reqVar = "request" + lcoll.Pk() + ".txt";
                        lcoll.Add(reqVar + "||" + value);
                        value = "#" + reqVar;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// True only when query.L().Po() exists and its U() count is above 0; a missing L() or Po()
        /// gives false.
        /// </summary>
        protected internal bool HasMoreRecords()
        {
            bool value;
            if ((query.L() == null || query.L().Po() == null || !(query.L().Po().U() > 0)))
            {
                value = false;
            }
            else
            {
                value = true;
            }

            return value;
        }

        /// <summary>
        /// Returns the select part's b() as text only when the part is both an IOffsetExpression
        /// and a DescribeProvider and b() is 0 or more; otherwise it returns the empty string.
        /// </summary>
        protected internal string GetOffsetText()
        {
            string value = "";
            object selectPart = query.i();
            if (selectPart is IOffsetExpression)
            {
                if (selectPart is DescribeProvider && ((IOffsetExpression)selectPart).b() >= 0)
                {
                    value = string.Concat(((IOffsetExpression)selectPart).b());
                }
            }
            return value;
        }

        /// <summary>
        /// Falls back to the "OTHER:"-prefixed attribute when the plain one is null; for example
        /// "label" is retried as "OTHER:label".
        /// </summary>
        public static string GetMetadataAttribute(ColumnDescriptor column, string attribute)
        {
            string value = column.FM(attribute);

            if (value == null)
            {
                value = column.FM("OTHER:" + attribute);
            }

            return value;
        }

        /// <summary>
        /// Any exception during transformation is swallowed and the unexpanded query is returned,
        /// so Initialize continues with the statement as parsed.
        /// </summary>
        private ExecutionResult ExpandQuery(ExecutionResult query)
        {
            ExecutionResult newQuery;
            try
            {
                newQuery = QueryTransformer.S(query, new QueryTransformContext().YA((ConfigProvider)connection, query));
            }
            catch (Exception)
            {
                newQuery = query;
            }
            return newQuery;
        }

        /// <summary>
        /// Repeats SafeStringUtil.S(this, 50, true) until SystemClock.U() reaches its starting
        /// value plus sleepMSecs.
        /// </summary>
        public void WaitMilliseconds(int sleepMSecs)
        {
            long endatms = SystemClock.U() + sleepMSecs;
            while ((SystemClock.U() < endatms))
            {
                SafeStringUtil.S(this, 50, true);
            }
        }

        /// <summary>
        /// Replaces the table name with its "internal" metadata attribute when columnRetrieveMode
        /// is on, when PhantomTables is on and the table is one of PhantomTableProvider's special
        /// tables, or when ExposeConceptualEntities is on. If the description or attribute is
        /// missing, the name comes back unchanged.
        /// </summary>
        public static string ResolveConceptualName(bool columnRetrieveMode, IConnection connectionParamsObj, string tableNameInternal)
        {
            bool exposedEntities = SafeStringUtil.yf(connectionParamsObj.sG("PhantomTables"), false);
            string valueColumn = tableNameInternal;
            if (columnRetrieveMode || (exposedEntities && PhantomTableProvider.IsSpecialTable(tableNameInternal)) || SafeStringUtil.yH(connectionParamsObj.sG("ExposeConceptualEntities"), false))
            {
                IFieldDescription description = MetadataHelper.c(connectionParamsObj, tableNameInternal, true);
                if (description != null && description.FM("internal") != null)
                {
                    valueColumn = description.FM("internal");
                }
            }
            return valueColumn;
        }

        /// <summary>
        /// With stripCustom on and the column found in the entity's metadata, returns the column's
        /// internal name combined with the given name through yi. Otherwise the name passes through
        /// unchanged.
        /// </summary>
        public static string ResolveInternalName(bool stripCustom, IConnection connectionParamsObj, string entity, string columns)
        {
            string expandedname;
            if ((stripCustom))
            {
                ColumnListBuilder meta = MetadataHelper.L(connectionParamsObj, (string)null, (string)null, entity);
                int colIndex = meta.K(columns, null);
                if ((colIndex > -1))
                {
                    expandedname = SafeStringUtil.yi(GetInternalName(meta.E(columns)), columns);
                }
                else
                {
                    expandedname = columns;
                }
            }
            else
            {
                expandedname = columns;
            }
            return expandedname;
        }

        /// <summary>
        /// With stripCustom on, returns the name (Q()) of the first column whose internal name
        /// matches "id"; otherwise, or when no column matches, returns "id".
        /// </summary>
        public static string GetPrimaryKeyName(bool stripCustom, ConfigProvider aggregate, string tableName)
        {
            if ((stripCustom))
            {
                ColumnDescriptor[] cols = MetadataHelper.Xe((IConnection)aggregate, tableName).XY();
                foreach (ColumnDescriptor col in cols)
                {
                    if (IsIdField(col))
                    {
                        return col.Q();
                    }
                }
            }
            return "id";
        }

        /// <summary>
        /// Same search as GetPrimaryKeyName, but over metadata the caller already holds.
        /// </summary>
        public static string GetIdFieldName(bool stripCustom, ColumnListBuilder metadata)
        {
            if ((stripCustom))
            {
                ColumnDescriptor[] cols = metadata.XY();
                foreach (ColumnDescriptor col in cols)
                {
                    if (IsIdField(col))
                    {
                        return col.Q();
                    }
                }
            }
            return "id";
        }

        /// <summary>
        /// Compares the column's internal name, not its display name, to "id" with yA.
        /// </summary>
        public static bool IsIdField(ColumnDescriptor thisColumn)
        {
            bool internalNameIsId = SafeStringUtil.yA(GetInternalName(thisColumn), "id");

            return internalNameIsId;
        }

        /// <summary>
        /// Combines the "internal" attribute with "other:internalname" through yi.
        /// </summary>
        public static string GetInternalName(ColumnDescriptor thisColumn)
        {
            string value = SafeStringUtil.yi(thisColumn.FM("internal"), thisColumn.FM("other:internalname"));
            return value;
        }

        /// <summary>
        /// Like ResolveInternalName, but on column metadata the caller already holds. A null
        /// metadata object or stripCustom false returns colName unchanged.
        /// </summary>
        public static string ResolveFieldName(bool stripCustom, ColumnListBuilder metadata, string colName)
        {
            int valueIndex;
            string value;
            if ((stripCustom && metadata != null))
            {
                valueIndex = metadata.K(colName, null);
                if (valueIndex > -1)
                {
                    value = SafeStringUtil.yi(GetInternalName(metadata.E(colName)), colName);
                }
                else
                {
                    value = colName;
                }
            }
            else
            {
                value = colName;
            }
            return value;
        }

        /// <summary>
        /// Gives the header name for a bulk CSV column: without a descriptor, the row-set name;
        /// with one, Q(), or the internal name combined with Q() through yi when stripCustom is on.
        /// </summary>
        public static string GetFieldLabel(bool stripCustom, ColumnDescriptor thisColumn, string colName)
        {
            string value;
            if ((thisColumn != null))
            {
                if ((stripCustom))
                {
                    value = SafeStringUtil.yi(GetInternalName(thisColumn), thisColumn.Q());
                }
                else
                {
                    value = thisColumn.Q();
                }
            }
            else
            {
                value = colName;
            }
            return value;
        }

        /// <summary>
        /// True when the value ends with "__c", "__s" or "__r" (case-sensitive); null gives false.
        /// </summary>
        public static bool IsCustomSuffixed(string value)
        {
            var customs = new[] { "__c", "__s", "__r" };
            bool matches = false;
            if ((value != null))
            {
                foreach (string custom in customs)
                {
                    if ((value.EndsWith(custom)))
                    {
                        matches = true;
                        break;
                    }
                }
            }
            return matches;
        }

        /// <summary>
        /// Returns "address" only when isaddresscompoundfield is exactly "true"; otherwise returns
        /// the compoundfieldtype attribute, which may be null.
        /// </summary>
        public static string GetCompoundFieldType(ColumnDescriptor thisColumn)
        {
            string isAddCompoundFieldStr = thisColumn.FM("isaddresscompoundfield");
            string cfieldtype;
            if ("true".Equals(isAddCompoundFieldStr))
            {
                cfieldtype = "address";
            }
            else
            {
                cfieldtype = thisColumn.FM("compoundfieldtype");
            }
            return cfieldtype;
        }

        /// <summary>
        /// Uses the new name itself as the alternative name.
        /// </summary>
        public static string MakeUniqueName(ItemList<string> tableColumns, string newColName)
        {
            return MakeUniqueNameWithSuffix(tableColumns, newColName, newColName);
        }

        /// <summary>
        /// Checks names against tableColumns in lowercase, so the list is expected to hold
        /// lowercase names. If newColName is taken, compareColName is tried. While that is taken
        /// too, numbered forms of the original newColName are tried from 1 upward. Example: with
        /// "city" and "billingcity" taken, ("City", "BillingCity") returns "City1".
        /// </summary>
        public static string MakeUniqueNameWithSuffix(ItemList<string> tableColumns, string newColName, string compareColName)
        {
            int newColSuffix = 1;
            string baseColName = newColName;

            if ((tableColumns.Contains(newColName.ToLower())))
            {
                newColName = compareColName;
            }

            while ((tableColumns.Contains(newColName.ToLower())))
            {
                newColName = baseColName + (newColSuffix++).ToString();
            }
            return newColName;
        }

        /// <summary>
        /// Maps each lowercased statement column to the text to send, after ValidateColumn checks
        /// it. Columns where PP() is true map to "". Literal values map to their text; for known
        /// columns with b() 8 or 7 and a non-empty value, FormatNumber supplies the text. Anything
        /// else maps to null.
        /// </summary>
        protected internal ConnectorTypeMap<string, string> BuildFieldMap(IQueryObject q)
        {
            ConnectorTypeMap<string, string> columns = new ConnectorTypeMap<string, string>();

            ColumnListBuilder globalCols = MetadataHelper.Xe(connection, q.b());
            ItemEnumerator<FieldDescriptor> enumerator = q.PB().n();
            try
            {

                while (enumerator.MoveNext())
                {
                    FieldDescriptor colValue = enumerator.Current;
                    string key = colValue.j().ToLower();
                    ValidateColumn(q, globalCols, key);
                    if ((colValue.PP()))
                    {
                        columns.hA(key, "");
                    }
                    else if (colValue.Pl() != null && colValue.Pl().Pu() && globalCols.i(key, ""))
                    {
                        ColumnDescriptor pcol = globalCols.E(key);

                        if ((pcol.b() == 8 || pcol.b() == 7) && (!SafeStringUtil.Pd(colValue.Pl().PX().S(""))))
                        {
                            columns.hA(key, FormatNumber(colValue.Pl().PX()));
                        }
                        else
                        {
                            columns.hA(key, colValue.Pl().PX().S(""));
                        }
                    }
                    else if (colValue.Pl() != null && (colValue.Pl().Pu()))
                    {
                        columns.hA(key, colValue.Pl().PX().S(""));
                    }
                    else
                    {
                        columns.hA(key, null);
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            return columns;
        }

        /// <summary>
        /// With a culture setting, the value is read by SafeStringUtil.n using that culture and
        /// written back with InvariantCulture. Without one, value.f(0d) is written with
        /// InvariantCulture, and a failure becomes "Error parsing double value".
        /// </summary>
        private string FormatNumber(INumericValue value)
        {
            string returnValue;
            if (!SafeStringUtil.Pd(connection.sG("culture")))
            {
                returnValue = SafeStringUtil.n(value.S(""), 0d, CultureHelper.yZ(connection.sG("culture"))).ToString((IFormatProvider)System.Globalization.CultureInfo.InvariantCulture) ?? "";
            }
            else
            {
                try
                {
                    returnValue = value.f(0d).ToString((IFormatProvider)System.Globalization.CultureInfo.InvariantCulture) ?? "";
                }
                catch (Exception)
                {
                    throw new ConfigurationError("", "Error parsing double value '" + value.S("") + "'");
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Rejects an unknown column that has no dot. The externalidcolumn helper is skipped.
        /// Dotted names return without error when they have two parts and the first yA does not
        /// match the table, or when the first matches and the second is a known column. Dotted
        /// names of other shapes reach the end without throwing.
        /// </summary>
        private void ValidateColumn(IQueryObject q, ColumnListBuilder globalCols, string key)
        {
            // skip external ID fields
            if (SafeStringUtil.yA(key, "externalidcolumn"))
                return;

            if (!globalCols.i(key, ""))
            {
                if (key.IndexOf(".") > 0)
                {
                    string[] keyParts = SafeStringUtil.kf(key, ".");
                    if (keyParts.Length == 2 && !SafeStringUtil.yA(keyParts[0], q.b()))
                    {
                        return;
                    }
                    if (keyParts.Length == 2 && SafeStringUtil.yA(keyParts[0], q.b()) && globalCols.i(keyParts[1], ""))
                    {
                        // a child col
                        return;
                    }
                }
                else
                {
                    throw new ConfigurationError("", "Invalid column '" + key + "'.");
                }
            }
        }

        /// <summary>
        /// Collects the id values that a filter asks for into loadColList, descending only through
        /// And nodes, so an Or branch adds nothing. For In and Equal comparisons that are not
        /// column-to-column, only a column named "id" counts; with friendly names, the internal
        /// name is used after ym removes the table prefix. In adds every value from XF(); Equal
        /// adds the pieces kf makes from XX() with ",".
        /// </summary>
        protected internal void CollectFilterFields(ItemList<string> loadColList, string tbl, IReportFilterNode expression)
        {
            if (expression is IReportBooleanFilter)
            {
                IReportBooleanFilter logOp = (IReportBooleanFilter)expression;
                BooleanOperator op = logOp.m();
                if (op == BooleanOperator.And)
                {
                    CollectFilterFields(loadColList, tbl, logOp.i());
                    CollectFilterFields(loadColList, tbl, logOp.y());
                }
            }
            else if (expression is IReportFilterItem)
            {
                IReportFilterItem cmpOp = (IReportFilterItem)expression;
                ReportFilterOperator mdtest = cmpOp.L();
                if (mdtest == ReportFilterOperator.In || mdtest == ReportFilterOperator.Equal)
                {
                    FieldPair lhs = new FieldPair();
                    FieldPair rhs = new FieldPair();
                    bool isColCompare = MetadataHelper.X(cmpOp, lhs, rhs, MetadataHelper.XP(context, tbl), mdtest, "");
                    if (!isColCompare)
                    {
                        string colName = lhs.Xl().Q();
                        if ((useFriendlyNames))
                        {
                            colName = SafeStringUtil.ym(GetInternalName(lhs.Xl()), tbl + " ", "");
                        }
                        if (!(SafeStringUtil.yA(colName, "id")))
                        {
                            return;
                        }
                    }

                    if ((mdtest == ReportFilterOperator.In))
                    {
                        // add matches to list
                        loadColList.a((ICollection<string>)rhs.XF());
                    }
                    else
                    {
                        string[] tableCols = SafeStringUtil.kf(rhs.XX(), ",");
                        if ((loadColList != null) && (tableCols.Length > 0))
                        {
                            SafeStringUtil.kG<string>(loadColList, tableCols);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Derives the iterator id with MetadataHelper.XT and writes it under "iteratorid". If the
        /// state store holds an IteratorHolder for that id, its request becomes currentRequest.
        /// </summary>
        protected internal void LoadIterator()
        {
            IStateStoreReader cache = (IStateStoreReader)context.Ar("statestore");
            string cacheId = MetadataHelper.XT(this.context, this.requestOptions);
            this.requestOptions.Ts("iteratorid", cacheId);
            IteratorHolder thisCache = (IteratorHolder)cache.CV(cacheId);
            if (thisCache != null)
            {
                this.currentRequest = thisCache.Request;
            }
        }

        /// <summary>
        /// Starts the bulk query asynchronously and configures it with 1 (GX), a timeout of
        /// BulkQueryTimeout × 60 (20 × 60 = 1200 by default) through GC, and 15 through Gu. It then
        /// stores an IteratorHolder with the batchdownloaddir value under the "iteratorid" option,
        /// which LoadIterator must have set beforehand.
        /// </summary>
        protected internal void StartQueryIterator(IOperation op)
        {
            string bulkDownloadDir = requestOptions.Gk("batchdownloaddir");

            this.currentRequest = this.context.sD(op, this.requestOptions);
            this.currentRequest.GX(1);
            int ptimeout = SafeStringUtil.yk(requestOptions.Gk("BulkQueryTimeout"), 20) * 60;
            this.currentRequest.GC(ptimeout);
            this.currentRequest.Gu(15);
            IStateStore thisCache = (IStateStoreReader)context.Ar("statestore");

            IteratorHolder cachedValue = new IteratorHolder(this.currentRequest, bulkDownloadDir);
            thisCache.BJ(requestOptions.Gk("iteratorid"), cachedValue);
        }

        /// <summary>
        /// When IP() reports the request, calls ID() on it and then context.IM(). If ID() throws a
        /// ConfigurationError, the iterator is closed and its state-store entry removed, errors
        /// from those two steps are ignored, and the original error is rethrown. Finally the page
        /// provider gets loopCount + 1 as text, so page 0 is reported as "1".
        /// </summary>
        protected internal void FetchNextPage(int loopCount)
        {
            if (this.currentRequest.IP())
            {
                try
                {
                    this.currentRequest.ID();
                }
                catch (ConfigurationError)
                {
                    try
                    {
                        CloseIterator();
                    }
                    catch (ConfigurationError)
                    {
                    }

                    try
                    {
                        string cacheId = requestOptions.Gk("iteratorid");
                        ((IStateStore)context.Ar("statestore")).Cu(cacheId);
                    }
                    catch (ConfigurationError)
                    {
                    }
                    throw;
                }
                context.IM();
            }
            IPageProvider pinfo = (IPageProvider)context.Ar("pageprovider");
            pinfo.Mk(string.Concat(loopCount + 1));
        }

        /// <summary>
        /// Releases the request through its stored IteratorHolder and ignores any exception from
        /// that. Without a stored holder, calls Iq() on currentRequest directly.
        /// </summary>
        protected internal void CloseIterator()
        {
            IStateStore cache = (IStateStoreReader)context.Ar("statestore");
            IteratorHolder thisCache = (IteratorHolder)cache.CV(this.requestOptions.Gk("iteratorid"));
            if (thisCache != null)
            {
                try
                {
                    thisCache.Release();
                }
                catch (Exception)
                {
                }
            }
            else
            {
                this.currentRequest.Iq();
            }
        }

        /// <summary>
        /// Binds bulk row-set columns for writing: each index ends up with a field name, a
        /// relationship pair, or neither. The base class constructor is called with true and the
        /// connection, and ObjectName is the SELECT part's table, used to recognise relationship
        /// names.
        /// </summary>
        private sealed class BulkRowsBinding : BulkRowsBase
        {
            public string[] ColumnNames;
            public string[][] RelationshipParts;
            public string ObjectName;

            public BulkRowsBinding(IBulkRowSet aggregateResult, ExecutionResult sqlQuery, IConnection connectionProps) : base(aggregateResult, sqlQuery, connectionProps, true)
            {
                this.ObjectName = sqlQuery.i().b();
            }

            /// <summary>
            /// Sizes both arrays to the dtw column count, so each column index has one slot in
            /// each.
            /// </summary>
            public override void InitializeColumns()
            {
                this.ColumnNames = new string[this.dtw.Length];
                this.RelationshipParts = new string[this.dtw.Length][];
            }

            /// <summary>
            /// Known columns get their internal name, or the row-set name if Pd flags it.
            /// Relationship names are cut at the first '.': for "Account.Name", part 0 is "Account"
            /// and part 1 is the text after the dot. The externalidcolumn helper keeps its raw
            /// name. Any other column gets neither, which makes the write loops skip it.
            /// </summary>
            public override void BindRow(int colIndex)
            {
                string colName = this.G[colIndex];
                if (dtw[colIndex] != null)
                {
                    this.RelationshipParts[colIndex] = null;
                    this.ColumnNames[colIndex] = !SafeStringUtil.Pd(SalesforceCommand.GetInternalName(dtw[colIndex])) ? SalesforceCommand.GetInternalName(dtw[colIndex]) : colName;
                }
                else if (SalesforceCommand.IsRelationshipField(colName, this.ObjectName))
                {
                    this.RelationshipParts[colIndex] = new string[2];
                    this.RelationshipParts[colIndex][0] = ColumnPathHelper.d(colName, 0, colName.IndexOf('.'));
                    this.RelationshipParts[colIndex][1] = ColumnPathHelper.TP(colName, this.RelationshipParts[colIndex][0].Length + 1);
                    this.ColumnNames[colIndex] = colName;
                }
                else if (colName.ToLower().Equals("externalidcolumn"))
                {
                    this.RelationshipParts[colIndex] = null;
                    this.ColumnNames[colIndex] = colName;
                }
                else
                {
                    this.RelationshipParts[colIndex] = null;
                }
            }
        }

        /// <summary>
        /// Holds a bulk query request in the state store between calls; the second value is
        /// whatever StartQueryIterator passes, the batchdownloaddir option there.
        /// </summary>
        private sealed class IteratorHolder : IteratorBase
        {
            public readonly IBatchRequest Request;
            public readonly string IteratorId;

            public IteratorHolder(IBatchRequest request, string iteratorId)
            {
                this.Request = request;
                this.IteratorId = iteratorId;
            }

            /// <summary>
            /// Calls Iq() on the request and then passes IteratorId to SafeStringUtil.Mt.
            /// </summary>
            public void Release()
            {
                Request.Iq();
                SafeStringUtil.Mt(IteratorId);
            }
        }
    }
}
