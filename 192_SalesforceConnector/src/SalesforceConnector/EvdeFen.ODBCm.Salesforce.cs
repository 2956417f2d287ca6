/*
 * Sends single requests to Salesforce APIs and turns each reply into committed result rows,
 * covering SOAP getUpdated, getUserInfo, metadata, describeGlobal and merge calls plus a bulk
 * upload path. The SOAP operations share one sequence: validate inputs, configure a
 * SoapServiceClient with namespace, operation name and session header, execute with a buffered
 * reply, then hand the XML to a SoapClient parser that calls back HandleResult for each matched
 * element. HandleResult either commits rows directly or records values and faults that Execute
 * acts on once parsing ends. BulkUploadOperation loads a staged table and streams it as
 * caret-delimited CSV through BulkCsvStream and BulkCsvBatchWriter in size-limited pieces, each
 * becoming a job that is created, uploaded, closed and optionally polled before batch and
 * per-record results are written. ApiRequestBuilder separately prepares HTTP requests that carry
 * the session id and an optional chunking header.
 */
using SalesforceConnector;
namespace SalesforceConnector {
    /// <summary>
    /// Requests the ids of records of one object type changed within a start and end date window,
    /// and emits one output row per returned id.
    /// </summary>
    internal class GetUpdatedRecords:SoapRequestBase, IOperation, IResultHandler {
        /// <summary>
        /// Always null, because the ids are delivered as committed rows rather than as a single
        /// result value.
        /// </summary>
        public string ReadResult() {
            return null;
        }
        public void Execute(IStatementContext context) {
            // All three inputs are checked before any network traffic, so a missing one fails fast
            // with a QueryException and no request is sent.
            if(DataUtils.IsNullOrEmpty(context.GetInput("objecttype"))) {
                throw ErrorMessages.CreateException("QueryException","The \'objecttype\' input attribute must be specified.");
            }
            if(DataUtils.IsNullOrEmpty(context.GetInput("startdate"))) {
                throw ErrorMessages.CreateException("QueryException","The \'startdate\' input attribute must be specified.");
            }
            if(DataUtils.IsNullOrEmpty(context.GetInput("enddate"))) {
                throw ErrorMessages.CreateException("QueryException","The \'enddate\' input attribute must be specified.");
            }
            Context=context;
            SoapServiceClient client=new SoapServiceClient(context);
            // Buffering keeps the whole reply in the client, which is what lets
            // GetBufferedResponse hand it to the parser after Execute returns.
            client.SetBufferResponses(true);
            client.SetSoapNamespace(SoapRequestBase.GetApiNamespace(context));
            client.SetOperationName("getUpdated");
            client.SetHeaderText(SoapRequestBase.GetSessionHeader(context));
            SoapRequestBase.WriteHeader(context,client,context.GetInput("calloptionsclient"));
            SqlBuilder body=new SqlBuilder();
            body.Append("<sObjectType>");
            // The object type is XML-escaped because the body is added as raw text below, so a
            // character such as < or & would otherwise break the envelope.
            body.Append(System.Security.SecurityElement.Escape(context.GetInput("objecttype")));
            body.Append("</sObjectType>");
            body.Append("<startDate>");
            // The input is parsed, shifted to UTC and written with a literal T and a Z zone
            // designator; an input given two hours ahead of UTC comes out two hours earlier.
            body.Append(DateFormatter.Parse(context.GetInput("startDate")).ToUniversalTime().Format("yyyy-MM-dd\'T\'HH:mm:ssZ"));
            body.Append("</startDate>");
            body.Append("<endDate>");
            body.Append(DateFormatter.Parse(context.GetInput("endDate")).ToUniversalTime().Format("yyyy-MM-dd\'T\'HH:mm:ssZ"));
            body.Append("</endDate>");
            // The body goes in as a raw fragment inside the getUpdated element, so the manual
            // escaping above is the only escaping it gets.
            client.AddRawBodyPart(body.ToString());
            client.Execute();
            SoapClient parser=new SoapClient(context);
            parser.SetContentType("text/xml; charset=utf-8");
            // With this instance as handler, the parser calls HandleResult for each ids element,
            // so updatedIds is complete before the loop below reads it.
            parser.SetHandler(this);
            string response=client.GetBufferedResponse();
            parser.ParseValues(response,"/soapenv:Envelope/soapenv:Body/getUpdatedResponse/result/ids");
            // Clearing every value of the current row keeps input or parsed values from being
            // carried into the Id rows committed next.
            context.GetCurrentRow().RemoveValues("*");
            // One committed row per collected id, each holding only Id; an empty reply commits no
            // rows at all.
            foreach(string id in updatedIds) {
                context.SetOutput("Id",id);
                context.CommitRow();
            }
        }
        public void HandleResult(IStatementContext context) {
            // Takes the element text the parser placed under the "_" key for the ids path and
            // queues it for Execute.
            string id=context.GetCurrentRow().GetValue("_");
            updatedIds.Add((object)id);
        }
        /// <summary>
        /// Instance state filled during parsing, so a second Execute on the same instance would
        /// also emit the ids of the first call.
        /// </summary>
        private SortableList<string> updatedIds=new SortableList<string>();
    }
    /// <summary>
    /// Returns the organization and session details of the current login, from cached connection
    /// values when only basic info is asked for and both are present, otherwise from a getUserInfo
    /// SOAP call.
    /// </summary>
    internal class GetUserInfoOperation:SoapRequestBase, IOperation, IResultHandler {
        private string organizationId;
        private string organizationName;
        private string sessionId;
        private string serverUrl;
        private string sandbox;
        /// <summary>
        /// Chooses between the five-column row written by ApplySessionHeaders (true) and the full
        /// GetUserInformation row built in HandleResult (false); it defaults to false.
        /// </summary>
        private bool basicInfoOnly;
        public string ReadResult() {
            return null;
        }
        public void Execute(IStatementContext context) {
            Context=context;
            sessionId=SoapRequestBase.GetSessionId(context);
            serverUrl=SoapRequestBase.GetServerUrl(context);
            sandbox=context.GetInput("sandbox");
            // Only the server URL is required here; a missing session id is not checked at this
            // point.
            if(DataUtils.IsNullOrEmpty(serverUrl)) {
                throw ErrorMessages.CreateException("LoginException","Login failed: LoginUrl is required.");
            }
            basicInfoOnly=DataUtils.ToBool(context.GetInput("BasicInfoOnly"),false);
            // Cache path: when organization id and name are both cached on the connection handle,
            // the row is emitted from them and the SOAP call is skipped; if either is empty,
            // control falls through to the request below.
            if(basicInfoOnly) {
                global::ConnectionHandle handle=((ConnectionHandle)context.GetObject("connection")).GetHandle();
                this.organizationId=(string)QueryMetadata.GetCachedValue(handle,"_sforganizationid");
                this.organizationName=(string)QueryMetadata.GetCachedValue(handle,"_sforganizationname");
                if(!DataUtils.IsNullOrEmpty(this.organizationId)&&!DataUtils.IsNullOrEmpty(this.organizationName)) {
                    ApplySessionHeaders(context);
                    return;
                }
            }
            SoapServiceClient client=new SoapServiceClient(context);
            client.SetBufferResponses(true);
            client.SetSoapNamespace(SoapRequestBase.GetApiNamespace(context));
            client.SetRequestTag("");
            client.SetOperationName("getUserInfo");
            client.SetHeaderText(SoapRequestBase.GetSessionHeader(context));
            SoapRequestBase.WriteHeader(context,client,context.GetInput("calloptionsclient"));
            client.Execute();
            string response=client.GetBufferedResponse();
            // The URL reported by the client after the call is kept for the full-info row, while
            // the basic row uses the URL read from the session before the call.
            this.responseServerUrl=client.GetServerUrl();
            SoapClient parser=new SoapClient(context);
            parser.SetContentType("text/xml; charset=utf-8");
            PropertyCollection paths=new PropertyCollection();
            // Mapping fault code and fault string to errorcode and exceptionMessage makes a SOAP
            // fault reach HandleResult as a row, which is how errorCode gets set.
            paths.Add("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultcode","errorcode");
            paths.Add("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultstring","exceptionMessage");
            parser.SetHandler(this);
            parser.Parse(response,paths,"/soapenv:Envelope/soapenv:Body/getUserInfoResponse/result",true);
            // errorCode is set only in HandleResult's fault branch, so the exception is raised
            // after parsing has finished rather than from inside the callback.
            if(errorCode!=null) {
                throw new SoapFaultException("GetUserInformation",this.errorMessage);
            }
        }
        /// <summary>
        /// Clears the current row and commits exactly one row with organization name and id,
        /// session id, server URL and sandbox flag; it is reached either from the cache path in
        /// Execute or from HandleResult in basic mode.
        /// </summary>
        public void ApplySessionHeaders(IStatementContext context) {
            context.GetCurrentRow().RemoveValues("*");
            context.SetOutput("OrganizationName",this.organizationName);
            context.SetOutput("OrganizationId",this.organizationId);
            context.SetOutput("SessionID",sessionId);
            context.SetOutput("ServerURL",serverUrl);
            context.SetOutput("Sandbox",sandbox);
            context.CommitRow();
        }
        public void ProcessResults(ObjectList<IResultRow> results) {
        }
        /// <summary>
        /// A row without errorcode is a getUserInfo result; a row with it is the fault mapped by
        /// the paths in Execute.
        /// </summary>
        public void HandleResult(IStatementContext context) {
            IResultRow row=context.GetCurrentRow();
            if(row.GetValue("errorcode")==null) {
                if(basicInfoOnly) {
                    this.organizationId=row.GetValue("organizationId");
                    this.organizationName=row.GetValue("organizationName");
                    ApplySessionHeaders(context);
                }
                else {
                    // Full mode calls ListProcedureParameters for GetUserInformation on the
                    // current context, then adds the session fields to the parsed row and commits
                    // it.
                    SoapRequestBase.ListProcedureParameters(context,(ConnectionHandle)null,"GetUserInformation");
                    row.SetValue("SessionID",sessionId);
                    row.SetValue("ServerURL",this.responseServerUrl);
                    row.SetValue("Sandbox",sandbox);
                    context.CommitRow();
                }
            }
            else {
                errorCode=row.GetValue("errorcode");
                this.errorMessage=row.GetValue("exceptionMessage");
                // A fault without a message still yields readable text, for example code X gives a
                // message ending in "Error Code: X".
                if(DataUtils.IsNullOrEmpty(this.errorMessage)) {
                    this.errorMessage="Could not get UserInformation from Salesforce. Error Code: "+errorCode;
                }
            }
        }
        /// <summary>
        /// Written by HandleResult and read by Execute after parsing; responseServerUrl is set only
        /// when the SOAP call runs.
        /// </summary>
        private string errorCode=null, errorMessage=null, responseServerUrl=null;
    }
    /// <summary>
    /// Sends a caller-named metadata API method with a caller-supplied body, collects per-item
    /// errors from create or delete results and returns the raw reply XML when there are none.
    /// </summary>
    internal class MetadataOperation:SoapRequestBase, IOperation, IResultHandler {
        public void Execute(IStatementContext context) {
            Context=context;
            SoapServiceClient client=new SoapServiceClient(context);
            client.SetBufferResponses(true);
            // Declaring the xsi prefix on the envelope lets a supplied body use xsi:type
            // attributes without declaring the namespace itself.
            client.AddEnvelopeNamespace("xsi","http://www.w3.org/2001/XMLSchema-instance");
            client.SetSoapNamespace("http://soap.sforce.com/2006/04/metadata");
            client.SetOperationName(context.GetInput("method"));
            // The header is a template with a {0} slot inside sessionId, in the metadata namespace
            // rather than the one used by GetSessionHeader.
            client.SetHeaderText("<SessionHeader xmlns=\"http://soap.sforce.com/2006/04/metadata\"><sessionId>{0}</sessionId></SessionHeader>");
            // The body is passed through unchanged, so the caller has to supply well-formed XML
            // for the chosen method.
            client.SetBodyXml(context.GetInput("soapbody"));
            client.Execute();
            string response=client.GetBufferedResponse();
            SoapClient parser=new SoapClient(context);
            parser.SetContentType("text/xml; charset=utf-8");
            PropertyCollection paths=new PropertyCollection();
            parser.SetHandler(this);
            // Parsing twice covers both create and delete replies; only the path that matches the
            // reply produces HandleResult calls, and other methods produce none, leaving errors
            // empty.
            parser.Parse(response,paths,"/soapenv:Envelope/soapenv:Body/createMetadataResponse/result",true);
            parser.Parse(response,paths,"/soapenv:Envelope/soapenv:Body/deleteMetadataResponse/result",true);
            // Any collected error aborts the call, so RawResponse is output only when every item
            // succeeded.
            if(errors.Length()>0) {
                throw new SoapFaultException("",errors.ToString());
            }
            context.SetOutput("RawResponse",response);
            context.CommitRow();
        }
        public void ProcessResults(ObjectList<IResultRow> results) {
        }
        public void HandleResult(IStatementContext context) {
            IResultRow row=context.GetCurrentRow();
            if(row.GetValue("errors_statuscode")!=null) {
                // Each error is appended as code, " : ", the bracketed full name and the message,
                // for example code X, name A.B and message m give "X : [A.B] m"; several errors
                // are joined with no separator.
                errors.Append(row.GetValue("errors_statuscode")).Append(" : ").Append("[").Append(row.GetValue("fullname")).Append("]").Append(" ").Append(row.GetValue("errors_message"));
            }
        }
        public string ReadResult() {
            return "";
        }
        /// <summary>
        /// Shared by both Parse calls, so errors from create and delete results accumulate in one
        /// message.
        /// </summary>
        private SqlBuilder errors=new SqlBuilder();
    }
    /// <summary>
    /// Builds HTTP requests carrying the session id in X-SFDC-Session and, when enabled, a
    /// primary-key chunking header, and wraps each in a ServiceQueryRunner bound to the connection
    /// settings.
    /// </summary>
    internal class ApiRequestBuilder {
        public ApiRequestBuilder(IStatementContext context) {
            this.context=context;
            this.sessionId=SoapRequestBase.GetSessionId(this.context);
            requestFlag=DataUtils.ToBool(context.GetInput(""),false);
        }
        /// <summary>
        /// A null chunk size falls back to 100000, giving the header value "chunkSize=100000".
        /// </summary>
        public ApiRequestBuilder(IStatementContext context, bool enableChunking, string chunkSize) : this(context) {
            this.enableChunking=enableChunking;
            chunkingOption="chunkSize="+DataUtils.Coalesce(chunkSize,"100000");
        }
        public bool IsChunkingEnabled() {
            return this.enableChunking;
        }
        /// <summary>
        /// Each overload fills in one default before calling the next: settings from the context,
        /// then the logger from QueryMetadata, then an application/xml content type.
        /// </summary>
        public ServiceQueryRunner SendQuery(string url) {
            return SendRequest(url,context.GetSettings());
        }
        public ServiceQueryRunner SendRequest(string url, IResultRow settings) {
            return SendSoapRequest(url,settings,QueryMetadata.GetLogger(context));
        }
        public ServiceQueryRunner SendSoapRequest(string url, IResultRow settings, ILogger logger) {
            return this.BuildAndSend(url,"application/xml; charset=UTF-8",settings,logger);
        }
        public ServiceQueryRunner BuildAndSend(string url, string contentType, IResultRow settings, ILogger logger) {
            HttpRequestBuilder request=new HttpRequestBuilder(settings,logger);
            request.SetUrl(url);
            request.SetRequestFlag(requestFlag);
            // An empty content type leaves the request without a Content-Type set here.
            if(!DataUtils.IsNullOrEmpty(contentType)) {
                request.SetContentType(contentType);
            }
            request.SetHeader("X-SFDC-Session",this.sessionId);
            // chunkingOption is assigned only by the chunking constructor, which is also the only
            // place enableChunking can become true, so the header always has a value when sent.
            if(this.enableChunking) {
                request.SetHeader("Sforce-Enable-PKChunking",chunkingOption);
            }
            return SendMessage(request);
        }
        public ServiceQueryRunner SendMessage(HttpRequestBuilder request) {
            // Pairs the connection settings from the context with the built request; the runner is
            // returned to the caller for execution.
            return new ServiceQueryRunner((ConnectionSettings)context.GetObject("connection"),request);
        }
        private string sessionId;
        private bool requestFlag;
        private string chunkingOption;
        private bool enableChunking=false;
        private IStatementContext context;
    }
    /// <summary>
    /// Performs an insert, update, upsert or delete through bulk ingest jobs, feeding rows from a
    /// staged table and reporting either per-record results or a total affected count.
    /// </summary>
    internal class BulkUploadOperation:SalesforceDataLoader, IOperation {
        private BulkApiClient bulkClient;
        private RowSource rows;
        private string objectName;
        private string targetName;
        public string ReadResult() {
            return "";
        }
        public void Execute(IStatementContext context) {
            // Initialize runs first because queryDefinition, connectionInfo and the other
            // inherited fields read below are used after it.
            Initialize(context);
            objectName=queryDefinition.GetTable().GetName();
            targetName=this.GetTargetObjectName();
            this.bulkClient=((ConnectionHandle)(object)connectionInfo).GetBulkClient();
            try {
                // LoadBulkTable yields null for a missing or empty table; any exception it lets
                // through is turned into a 500 error.
                rows=LoadBulkTable(this.bulkClient,targetName);
            }
            catch(System.Exception) {
                throw ErrorMessages.CreateException("500","Bulk data couldn\'t be retrieved.");
            }
            UploadBatches(context);
        }
        private void UploadBatches(IStatementContext context) {
            // WaitForBulkResults decides whether each job is polled to completion and per-record
            // outcomes fetched; it defaults to false.
            bool waitForResults=DataUtils.ToBool(this.requestSettings.GetValue("WaitForBulkResults"),false);
            bool hasResultTable;
            try {
                // Whether a LastResultInfo table exists decides between writing result rows into
                // the bulk client and outputting a single @affectedrows row.
                hasResultTable=this.bulkClient.HasTable("LastResultInfo");
            }
            catch(System.Exception) {
                throw ErrorMessages.CreateException("500","Table for bulk data couldn\'t be found.");
            }
            ObjectMetadata metadata=QueryMetadata.GetObjectMetadata(connectionInfo,queryDefinition.GetTable().GetName(),false);
            string internalName=metadata.GetAttribute("internal");
            IResultRow jobSettings=context.NewRow();
            // The job settings start as a copy of the current row plus connection properties; the
            // same row is then mutated by every job call for every batch.
            DataUtils.CopyValues(context.GetCurrentRow(),jobSettings,false);
            ConnectionConfigurator.BuildConnectionProperties(context,jobSettings);
            // Must run before the writer is created, because it consumes the first row and then
            // replaces rows with a freshly loaded table that the writer reads from its start.
            ReadExternalIdColumn();
            int affectedRows=0;
            // The upload limit is in megabytes, defaulting to 100, and caps how much CSV one job
            // receives.
            int uploadLimit=DataUtils.ToInt(connectionInfo.GetProperty("BulkUploadLimit"),100);
            BulkCsvBatchWriter writer=new BulkCsvBatchWriter(serviceContext,rows);
            BulkCsvStream stream=new BulkCsvStream(writer,uploadLimit);
            ObjectList<BulkBatchInfo> batches=new ObjectList<BulkBatchInfo>();
            // Each pass is one job: ResetBatch makes the header be written again and restarts the
            // record count, the stream delivers CSV until the size limit, then the job is closed.
            // With a 100 MB limit and about 250 MB of CSV this runs three times.
            while(writer.HasPendingData()) {
                writer.ResetBatch();
                IResultRow job=this.CreateJob(context,jobSettings,internalName);
                string jobId=job.GetValue("id");
                this.UploadContent(context,jobSettings,job.GetValue("contenturl"),(ContentStream)(System.IO.Stream)stream);
                // The byte counter is reset only after the upload has drained the stream, so the
                // next job gets a fresh size allowance.
                stream.ResetBatchCount();
                CloseJob(context,jobSettings,jobId);
                // When waiting, a job that reports an ErrorMessage stops the whole upload, and
                // processed counts from successive jobs are summed.
                if(waitForResults) {
                    IResultRow jobInfo=WaitForJob(context,jobSettings,jobId);
                    if(jobInfo!=null&&!DataUtils.IsNullOrEmpty(jobInfo.GetValue("ErrorMessage"))) {
                        throw ErrorMessages.CreateException("500",jobInfo.GetValue("ErrorMessage"));
                    }
                    if(jobInfo!=null) {
                        affectedRows+=DataUtils.ToInt(jobInfo.GetValue("NumberRecordsProcessed"),0);
                    }
                }
                // The job id is stored as the batch id along with the rows read for this job, used
                // later for the Info table and result rows.
                batches.Add(new BulkBatchInfo(jobId,writer.GetRecordCount()));
            }
            this.WriteResults(batches,internalName,hasResultTable,waitForResults);
            if(!waitForResults) {
                // Without polling there are no processed counts, so the total row count of the
                // source is reported instead.
                affectedRows=rows.GetRowCount();
            }
            // A result table receives its own rows from WriteResults, so the count row is output
            // only when none exists.
            if(!hasResultTable) {
                serviceContext.SetOutput("@affectedrows",DataUtils.ToText(affectedRows));
                serviceContext.CommitRow();
            }
        }
        private IResultRow CreateJob(IStatementContext context, IResultRow jobSettings, string internalName) {
            OperationKind kind=queryDefinition.GetOperationKind();
            // Any external id column other than id (compared without case) turns the job into an
            // upsert whatever the statement kind; for example column Ext__c on an insert gives
            // action upsert with that column.
            if(!DataUtils.EqualsIgnoreCase(externalIdColumn,"id")) {
                kind=OperationKind.Upsert;
            }
            jobSettings.SetValue("ObjectName",internalName);
            // A kind outside these four leaves Action as it already was on the shared settings
            // row.
            if(kind==OperationKind.Insert) {
                jobSettings.SetValue("Action","insert");
            }
            else if(kind==OperationKind.Update) {
                jobSettings.SetValue("Action","update");
            }
            else if(kind==OperationKind.Upsert) {
                jobSettings.SetValue("Action","upsert");
                jobSettings.SetValue("externalIdColumn",externalIdColumn);
            }
            else if(kind==OperationKind.Delete) {
                jobSettings.SetValue("Action","delete");
            }
            // CARET and CRLF must match the "^" separator and "\r\n" line ends written by
            // BulkCsvBatchWriter.
            jobSettings.SetValue("ColumnDelimiter","CARET");
            jobSettings.SetValue("LineEnding","CRLF");
            // The caller reads id and contenturl from the returned row, so a missing row is
            // treated as a failed job creation.
            IResultRow job=InvokeOperation(context,new CreateJobV2Operation(),jobSettings);
            if(job==null) {
                throw ErrorMessages.CreateException("500","Job couldn\'t be created");
            }
            return job;
        }
        private void UploadContent(IStatementContext context, IResultRow jobSettings, string contentUrl, ContentStream content) {
            jobSettings.SetValue("ContentUrl",contentUrl);
            // The CSV stream is handed over as a context object, with the upload target given by
            // ContentUrl on the settings row.
            context.SetObject("stream:content",content);
            InvokeOperation(context,new BulkUploadOperation2(),jobSettings);
        }
        private void CloseJob(IStatementContext context, IResultRow jobSettings, string jobId) {
            jobSettings.SetValue("JobId",jobId);
            // Setting the state to UploadComplete tells the bulk API that the data for this job is
            // complete and processing can start.
            jobSettings.SetValue("State","UploadComplete");
            jobSettings.SetValue("JobType","Ingest");
            InvokeOperation(context,new UpdateJobStateOperation(),jobSettings);
        }
        private IResultRow GetJobInfo(IStatementContext context, IResultRow jobSettings, string jobId) {
            jobSettings.SetValue("JobId",jobId);
            jobSettings.SetValue("JobType","Ingest");
            // Returns the first row from UpdateJobAction for the given job; an empty reply is
            // raised as a 500 error rather than returned as null.
            IResultRow jobInfo=InvokeOperation(context,new UpdateJobAction(),jobSettings);
            if(jobInfo==null) {
                throw ErrorMessages.CreateException("500","Job info couldn\'t be retrieved");
            }
            return jobInfo;
        }
        private IResultRow WaitForJob(IStatementContext context, IResultRow jobSettings, string jobId) {
            // The interval defaults to 500 and is passed as is to WaitSeconds.
            int pollingInterval=DataUtils.ToInt(connectionInfo.GetProperty("BulkPollingInterval"),500);
            IResultRow jobInfo=null;
            string state="UNKNOWN";
            string[] finalStates=new string[]{"JobComplete","Failed"};
            // Starting from UNKNOWN forces at least one wait and poll. JobComplete or Failed (any
            // case) ends the loop and returns the last job info, so the caller's ErrorMessage
            // check handles a failed job; a null state also ends it; Aborted throws at the next
            // check.
            while(state!=null&&!DataUtils.Contains(finalStates,state,true)) {
                if(string.Equals(state,"aborted",System.StringComparison.OrdinalIgnoreCase)||string.Equals(state,"failed",System.StringComparison.OrdinalIgnoreCase)) {
                    throw ErrorMessages.CreateException("500",DataUtils.Format("Bulk statement failed with state: [{0}]",state));
                }
                WaitSeconds(pollingInterval);
                jobInfo=this.GetJobInfo(context,jobSettings,jobId);
                state=jobInfo.GetValue("State");
            }
            return jobInfo;
        }
        private void ReadExternalIdColumn() {
            // Only the first row is consulted; an empty value keeps the default of id, so every
            // row is assumed to share the same external id column.
            rows.Read();
            int ordinal=rows.GetOrdinal("externalidcolumn");
            string column=rows.GetString(ordinal);
            if(!DataUtils.IsNullOrEmpty(column)) {
                externalIdColumn=column;
            }
            try {
                // The table is reloaded because the read above moved the cursor past the first
                // row, which the CSV writer still needs.
                rows=LoadBulkTable(this.bulkClient,targetName);
            }
            catch(System.Exception) {
                throw ErrorMessages.CreateException("500","Bulk data couldn\'t be retrieved.");
            }
        }
        private void WriteResults(ObjectList<BulkBatchInfo> batches, string tableName, bool hasResultTable, bool waitForResults) {
            FieldDescriptor2[] infoColumns=new FieldDescriptor2[3];
            infoColumns[0]=new FieldDescriptor2("BatchId",16,30);
            infoColumns[1]=new FieldDescriptor2("JobId",16,30);
            infoColumns[2]=new FieldDescriptor2("TableName",16,255);
            // Info#TEMP is rebuilt on each call with BatchId, JobId and TableName columns.
            SalesforceDataLoader.RecreateTable("Info#TEMP",infoColumns,this.bulkClient);
            // With display names, polling and a result table, the result schema gets one extra id
            // column, matching the extra value each record row adds below.
            if(hasResultTable&&waitForResults&&useDisplayNames) {
                ObjectList<FieldDescriptor2> resultColumns=this.bulkClient.GetResultColumns();
                string idColumn=SalesforceDataLoader.FindIdColumnName(useDisplayNames,(ConnectionHandle)(object)connectionInfo,objectName);
                resultColumns.Add(new FieldDescriptor2(idColumn,16,255));
                ColumnSchema schema=this.bulkClient.GetResultSchema();
                schema.SetColumns(resultColumns.ToArray(typeof(FieldDescriptor2)));
            }
            try {
                IFieldEnumerator<BulkBatchInfo> batchEnumerator=batches.Enumerate();
                try {
                    while(batchEnumerator.MoveNext()) {
                        BulkBatchInfo batch=batchEnumerator.Current;
                        IResultRow infoRow=serviceContext.NewRow();
                        infoRow.SetValue("BatchId",batch.GetBatchId());
                        // The batch id holds the job id, so both columns take the same value.
                        infoRow.SetValue("JobId",batch.GetBatchId());
                        infoRow.SetValue("TableName",tableName);
                        this.bulkClient.InsertRow("Info#TEMP",infoRow);
                    }
                }
                finally {
                    if(batchEnumerator!=null) {
                        ((System.IDisposable)batchEnumerator).Dispose();
                    }
                }
                if(hasResultTable) {
                    if(waitForResults) {
                        // States run in order successful then failed, each as one query over all
                        // job ids of this upload.
                        foreach(string recordState in recordStates) {
                            string sql=string.Concat("SELECT * FROM [JobRecordResultsV2] WHERE JobId IN (",JoinBatchIds(batches),") AND RecordState=\'",recordState,"\' AND ColumnDelimiter=\'CARET\'");
                            IResultRow[] records=ContextStore.ExecuteQuery(sql,(ConnectionHandle)(object)connectionInfo);
                            bool successful=DataUtils.EqualsIgnoreCase(recordState,"successful");
                            foreach(IResultRow record in records) {
                                try {
                                    // Values follow the result schema: success flag, error count,
                                    // two error texts, record count, two job ids, table name and
                                    // then the id or the original CSV row; a successful record
                                    // gives true, 0, empty, empty, 1, while a failed one gives
                                    // false, 1 and the Error text or id.
                                    ResultList result=new ResultList();
                                    result.Add((object)(successful?"true":"false"));
                                    result.Add((object)(successful?"0":"1"));
                                    result.Add((object)(successful?"":DataUtils.Coalesce(record.GetValue("Error"),record.GetValue("id"))));
                                    result.Add((object)(successful?"":DataUtils.Coalesce(record.GetValue("Error"),record.GetValue("id"))));
                                    result.Add((object)(successful?"1":"0"));
                                    result.Add((object)record.GetValue("JobId"));
                                    result.Add((object)record.GetValue("JobId"));
                                    result.Add((object)tableName);
                                    result.Add((object)(successful?record.GetValue("id"):record.GetValue("RowFromOriginalCSV")));
                                    if(useDisplayNames) {
                                        result.Add((object)record.GetValue("id"));
                                    }
                                    // An exception while adding one record is swallowed, so that
                                    // record is skipped and the remaining ones are still written.
                                    this.bulkClient.AddResultRow(BulkApiClient.ResultTableName,result);
                                }
                                catch(System.Exception) {
                                }
                            }
                        }
                    }
                    else  {
                        // Without polling, one summary row per job is written, flagged true with
                        // its record count and no per-record details.
                        batchEnumerator=batches.Enumerate();
                        try {
                            while(batchEnumerator.MoveNext()) {
                                BulkBatchInfo batch=batchEnumerator.Current;
                                ResultList result=new ResultList();
                                result.Add((object)"true");
                                result.Add((object)null);
                                result.Add((object)null);
                                result.Add((object)null);
                                result.Add((object)DataUtils.ToText(batch.GetRecordCount()));
                                result.Add((object)batch.GetBatchId());
                                result.Add((object)batch.GetBatchId());
                                result.Add((object)tableName);
                                result.Add((object)null);
                                this.bulkClient.AddResultRow(BulkApiClient.ResultTableName,result);
                            }
                        }
                        finally {
                            if(batchEnumerator!=null) {
                                ((System.IDisposable)batchEnumerator).Dispose();
                            }
                        }
                    }
                }
            }
            catch(System.Exception) {
                // Any failure in the block, including insert into Info#TEMP, surfaces as a single
                // 500 error.
                throw ErrorMessages.CreateException("500","Couldn\'t retrieve bulk data results");
            }
        }
        /// <summary>
        /// Returns the first row produced by the operation or null when it produced none; each
        /// caller decides whether null is an error.
        /// </summary>
        private IResultRow InvokeOperation(IStatementContext context, IOperation operation, IResultRow jobSettings) {
            IResultRow[] results=context.Invoke(operation,jobSettings);
            if(results.Length>0) {
                return results[0];
            }
            return null;
        }
        /// <summary>
        /// Any failure, such as a missing query object or one of another type, is reported as not
        /// bulk compatible rather than thrown.
        /// </summary>
        public static bool IsBulkCompatible(IStatementContext context) {
            try {
                OrderSource query=(OrderSource)context.GetObject("query");
                return QueryMetadata.IsBulkQuery(query.GetTable());
            }
            catch(System.Exception) {
                return false;
            }
        }
        /// <summary>
        /// The table name is passed through EventEntity.Parse and only its name part is looked up;
        /// a missing table, an empty one or any exception all give null.
        /// </summary>
        public static RowSource LoadBulkTable(BulkApiClient client, string tableName) {
            try {
                RowSource table=client.GetTable(EventEntity.Parse(tableName).GetName());
                if(table!=null&&table.GetRowCount()>0) {
                    return table;
                }
            }
            catch(System.Exception) {
            }
            return null;
        }
        /// <summary>
        /// Produces a quoted, comma-separated list for an IN clause; ids a and b'c give 'a','b''c'.
        /// </summary>
        private string JoinBatchIds(ObjectList<BulkBatchInfo> batches) {
            SqlBuilder ids=new SqlBuilder();
            for(int index=0;index<batches.Size();index++) {
                ids.Append("\'").Append(EscapeSqlLiteral(batches.Get(index).GetBatchId())).Append("\'");
                if(index<batches.Size()-1) {
                    ids.Append(",");
                }
            }
            return ids.ToString();
        }
        private static string EscapeSqlLiteral(string value) {
            return value==null?null:value.Replace("\'","\'\'");
        }
        private string externalIdColumn="id";
        /// <summary>
        /// Order matters only for the order of written rows: successful records come before failed
        /// ones.
        /// </summary>
        private static string[] recordStates=new string[]{"successful","failed"};
    }
    /// <summary>
    /// Presents the writer's CSV as a readable stream that stops once a batch would reach
    /// limitMegabytes, so one upload body never crosses that size.
    /// </summary>
    internal sealed class BulkCsvStream:StreamBase {
        public BulkCsvStream(BulkCsvBatchWriter writer, int limitMegabytes) {
            this.writer=writer;
            this.limitMegabytes=limitMegabytes;
        }
        public override int Read(byte[] buffer, int offset, int count) {
            if(buffer==null) {
                throw new System.NullReferenceException();
            }
            // Arguments are rejected when the offset or count is negative or the range exceeds the
            // buffer.
            if(offset<0||count<0||count>buffer.Length-offset) {
                throw new System.Exception();
            }
            if(count==0) {
                return 0;
            }
            int read=0;
            try {
                // Copying continues while the batch is under its limit and the writer still has
                // queued lines or unread rows.
                while(this.ToMegabytes(bytesInBatch)<this.limitMegabytes&&count-read>=0&&this.writer.HasPendingData()) {
                    int remaining=count-read;
                    byte[] chunk=this.writer.NextCsvBytes();
                    // A line that would make the batch reach the limit is not copied; it stays
                    // queued in the writer and is returned first on the next batch. With a 100 MB
                    // limit and 99.5 MB sent, a 0.6 MB line stops the batch; stopping also happens
                    // when the caller's buffer is full.
                    if(remaining<=0||!(ToMegabytes(chunk)+this.ToMegabytes(bytesInBatch)<this.limitMegabytes)) {
                        break;
                    }
                    // A line larger than the free buffer space is split: with a 10-byte line and 4
                    // free bytes, 4 are copied and TrimBuffer keeps the other 6 for the next Read.
                    int length=System.Math.Min(chunk.Length,remaining);
                    Clock.CopyBytes(chunk,0,buffer,offset+read,length);
                    read+=length;
                    bytesInBatch+=length;
                    if(chunk.Length==length) {
                        this.writer.DiscardBuffer();
                    }
                    else {
                        this.writer.TrimBuffer(length);
                    }
                }
            }
            catch(System.Exception) {
                throw new System.IO.IOException("Bytes couldn\'t be read");
            }
            // Returning 0 tells the reader that this batch's content has ended, even if the writer
            // still holds data for the next job.
            return read>0?read:0;
        }
        public void ResetBatchCount() {
            bytesInBatch=0;
        }
        private double ToMegabytes(byte[] bytes) {
            return this.ToMegabytes(bytes.Length);
        }
        private double ToMegabytes(int byteCount) {
            return byteCount/1024d/1024d;
        }
        private readonly BulkCsvBatchWriter writer;
        private int limitMegabytes=100, bytesInBatch=0;
    }
    /// <summary>
    /// Turns rows of the source into caret-delimited CSV lines one at a time, writing a header at
    /// the start of each batch and keeping each produced line queued until the stream has fully
    /// consumed it.
    /// </summary>
    internal sealed class BulkCsvBatchWriter {
        public BulkCsvBatchWriter(IStatementContext context, RowSource rows) {
            this.context=context;
            this.rows=rows;
            OrderSource query=(OrderSource)context.GetObject("query");
            ConnectionHandle connection=(ConnectionHandle)context.GetObject("connection");
            columnMapper=new ColumnMapper(this.rows,query,connection);
            columns=BuildColumnList(query);
            // With IgnoreEmptyValue, empty values are written as empty fields; otherwise they
            // become #N/A, which the bulk API reads as a null for that field.
            ignoreEmptyValues=DataUtils.EqualsIgnoreCase(connection.GetProperty("EmptyValueBehavior"),"IgnoreEmptyValue");
        }
        /// <summary>
        /// Columns without a field or relationship are only validated and skipped, pseudo columns
        /// are skipped, read-only columns for this operation kind throw, and the rest keep source
        /// order.
        /// </summary>
        private ObjectList<string> BuildColumnList(OrderSource query) {
            ObjectList<string> result=new ObjectList<string>();
            string tableName=query.GetTable().GetName();
            FieldTable fieldTable=QueryMetadata.GetFieldTable(this.context,tableName);
            OperationKind kind=query.GetOperationKind();
            for(int index=0;index<columnMapper.columnNames.Length;index++) {
                FieldDescriptor2 field=columnMapper.fields[index];
                if(field==null&&columnMapper.relationParts[index]==null) {
                    SalesforceDataLoader.ValidateColumn(tableName,fieldTable,columnMapper.columnNames[index]);
                    continue;
                }
                if(field!=null&&DataUtils.ToBool(field.GetAttribute("IsPseudoColumn"),false)) {
                    continue;
                }
                if(SalesforceDataLoader.IsReadOnlyColumn(field,kind)) {
                    throw ErrorMessages.CreateException("500","The column \'{0}\' is readonly or not createable.",new object[]{field.GetName()});
                }
                result.Add(columnMapper.columnNames[index]);
            }
            return result;
        }
        public bool HasPendingData() {
            try {
                // Data is pending while a line is queued or rows remain unread; a
                // SoapFaultException while counting rows is treated as no more data.
                return pendingBuffers.GetCount()>0||this.rows.GetRowCount()>0&&rowsRead<this.rows.GetRowCount();
            }
            catch(SoapFaultException) {
                return false;
            }
        }
        public byte[] NextCsvBytes() {
            try {
                ByteBuffer2 line=new ByteBuffer2();
                // The first call after ResetBatch returns the header line and consumes no row.
                if(!headerWritten) {
                    for(int index=0;index<columns.Size();index++) {
                        line.Append(columns.Get(index));
                        if(index<columns.Size()-1) {
                            line.Append("^");
                        }
                    }
                    headerWritten=true;
                }
                else {
                    // A queued line, whether partly sent or deferred at the size limit, is
                    // returned again instead of reading a new row, so no row is lost between Read
                    // calls or batches.
                    if(pendingBuffers.GetCount()>0) {
                        return pendingBuffers.Peek().ToArray();
                    }
                    this.rows.Read();
                    rowsRead++;
                    // rowsRead tracks the position across all batches, while batchRecordCount
                    // counts only rows of the current job.
                    batchRecordCount++;
                    for(int index=0;index<columns.Size();index++) {
                        int ordinal=this.rows.GetOrdinal(columns.Get(index));
                        string value=this.rows.GetString(ordinal);
                        if(!DataUtils.IsNullOrEmpty(value)) {
                            FieldDescriptor2 field=columnMapper.fields[ordinal];
                            value=SalesforceDataLoader.FormatFieldValue(field,value,(ObjectList<string>)null);
                            // Non-empty values are formatted for their field type and have the "^"
                            // delimiter escaped before being quoted.
                            value=DataUtils.EscapeDelimiter(value,"^",false);
                        }
                        else if(!ignoreEmptyValues) {
                            value=DataUtils.NormalizeText("#N/A");
                        }
                        // Every value is wrapped in double quotes, including empty ones.
                        line.Append("\""+value+"\"");
                        if(index<columns.Size()-1) {
                            line.Append("^");
                        }
                    }
                }
                line.Append("\r\n");
                // The line is queued before being returned so the stream can trim or discard it
                // once it knows how much it copied.
                pendingBuffers.Enqueue(line);
                return line.ToArray();
            }
            catch(SoapFaultException exception) {
                throw new System.IO.IOException(DataUtils.GetMessage(exception));
            }
        }
        public int GetRecordCount() {
            return batchRecordCount;
        }
        public void TrimBuffer(int consumed) {
            if(pendingBuffers.GetCount()>0) {
                // Keeps the bytes from the consumed count onward; consuming 4 of a 10-byte line
                // leaves the last 6.
                pendingBuffers.Peek().SetBytes(pendingBuffers.Peek().GetBytesFrom(consumed));
            }
        }
        public void DiscardBuffer() {
            pendingBuffers.Dequeue();
        }
        /// <summary>
        /// Row position and queued lines are left untouched, so the next batch continues where the
        /// previous one stopped.
        /// </summary>
        public void ResetBatch() {
            headerWritten=false;
            batchRecordCount=0;
        }
        private readonly IStatementContext context;
        private readonly RowSource rows;
        private readonly ColumnMapper columnMapper;
        private readonly ObjectList<string> columns;
        private readonly bool ignoreEmptyValues;
        private bool headerWritten=false;
        private int rowsRead=0, batchRecordCount=0;
        private readonly BufferQueue<ByteBuffer2> pendingBuffers=new BufferQueue<ByteBuffer2>();
    }
    /// <summary>
    /// Immutable pair of a job id and the number of rows sent in that job.
    /// </summary>
    internal sealed class BulkBatchInfo {
        public BulkBatchInfo(string batchId, int recordCount) {
            this.batchId=batchId;
            this.recordCount=recordCount;
        }
        public string GetBatchId() {
            return batchId;
        }
        public int GetRecordCount() {
            return recordCount;
        }
        private readonly string batchId;
        private readonly int recordCount;
    }
    /// <summary>
    /// Lists the objects returned by describeGlobal as one committed row each, with name, labels,
    /// key prefix and flags.
    /// </summary>
    internal class DescribeGlobalOperation:SoapRequestBase, IOperation, IResultHandler {
        public string ReadResult() {
            return null;
        }
        public void Execute(IStatementContext context) {
            Context=context;
            // Fault state is cleared at the start so an instance used again does not raise a fault
            // from an earlier call.
            errorCode=null;
            errorMessage=null;
            SoapServiceClient client=new SoapServiceClient(context);
            client.SetBufferResponses(true);
            client.SetSoapNamespace(SoapRequestBase.GetApiNamespace(context));
            client.SetOperationName("describeGlobal");
            client.SetHeaderText(SoapRequestBase.GetSessionHeader(context));
            SoapRequestBase.WriteHeader(context,client,context.GetInput("calloptionsclient"));
            client.Execute();
            string response=client.GetBufferedResponse();
            SoapClient parser=new SoapClient(context);
            parser.SetContentType("text/xml; charset=utf-8");
            PropertyCollection paths=new PropertyCollection();
            paths.Add("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultcode","errorcode");
            paths.Add("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultstring","exceptionMessage");
            // Each child of an sobjects entry maps to an output column; replicateable is reported
            // under supportgetdeleted.
            paths.Add("/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result/sobjects/name","tablename");
            paths.Add("/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result/sobjects/label","label");
            paths.Add("/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result/sobjects/labelPlural","labelPlural");
            paths.Add("/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result/sobjects/keyPrefix","keyPrefix");
            paths.Add("/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result/sobjects/queryable","queryable");
            paths.Add("/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result/sobjects/replicateable","supportgetdeleted");
            parser.SetHandler(this);
            parser.Parse(response,paths,"/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result/sobjects",false);
            // Raw responses and byte counts are stored on the base before the fault check, so they
            // are set even when the call then throws.
            this.RawResponses=client.GetRawResponses();
            this.ResponseBytes=client.GetResponseBytes();
            if(errorCode!=null) {
                throw new SoapFaultException("ListObjects",this.errorMessage);
            }
        }
        public void ProcessResults(ObjectList<IResultRow> results) {
        }
        public void HandleResult(IStatementContext context) {
            IResultRow row=context.GetCurrentRow();
            if(row.GetValue("errorcode")==null) {
                // ContentDocument and ContentVersion are always marked as supporting deleted
                // records, whatever replicateable said.
                if(DataUtils.EqualsIgnoreCase(context.GetCurrentRow().GetValue("tablename"),"contentdocument")||DataUtils.EqualsIgnoreCase(context.GetCurrentRow().GetValue("tablename"),"contentversion")) {
                    context.SetOutput("supportgetdeleted","true");
                }
                context.CommitRow();
            }
            else {
                errorCode=row.GetValue("errorcode");
                this.errorMessage=row.GetValue("exceptionMessage");
                if(DataUtils.IsNullOrEmpty(this.errorMessage)) {
                    this.errorMessage="Could not get the list of tables from Salesforce. Error Code: "+errorCode;
                }
            }
        }
        private object errorCode;
        private string errorMessage;
    }
    /// <summary>
    /// Merges one or more records into a master record of a given object type through the SOAP
    /// merge call and writes the single result.
    /// </summary>
    internal class MergeRecordsOperation:SoapRequestBase, IOperation {
        public string ReadResult() {
            return null;
        }
        public void Execute(IStatementContext context) {
            if(DataUtils.IsNullOrEmpty(context.GetInput("objecttype"))) {
                throw ErrorMessages.CreateException("QueryException","The \'objecttype\' input attribute must be specified.");
            }
            if(DataUtils.IsNullOrEmpty(context.GetInput("masterrecordid"))) {
                throw ErrorMessages.CreateException("QueryException","The \'masterrecordid\' input attribute must be specified.");
            }
            if(DataUtils.IsNullOrEmpty(context.GetInput("recordtomergeids"))) {
                throw ErrorMessages.CreateException("QueryException","The \'recordtomergeids\' input attribute must be specified.");
            }
            Context=context;
            SoapServiceClient client=new SoapServiceClient(context);
            client.SetBufferResponses(true);
            client.SetSoapNamespace(SoapRequestBase.GetApiNamespace(context));
            client.SetOperationName("merge");
            client.SetHeaderText(SoapRequestBase.GetSessionHeader(context));
            SoapRequestBase.WriteHeader(context,client,context.GetInput("calloptionsclient"));
            // The id list is split on commas and each part becomes its own recordToMergeIds
            // element, so "a,b" gives two elements.
            string[] mergeIds=DataUtils.Split(context.GetCurrentRow().GetValue("recordToMergeIds"),",");
            SqlBuilder body=new SqlBuilder();
            body.Append("<request>");
            // The object type becomes the xsi:type of masterRecord and is XML-escaped like every
            // value placed in the raw body.
            body.Append("<masterRecord xsi:type=\"");
            body.Append(System.Security.SecurityElement.Escape(context.GetInput("objectType")));
            body.Append("\">");
            body.Append("<Id>");
            body.Append(System.Security.SecurityElement.Escape(context.GetInput("masterRecordId")));
            body.Append("</Id>");
            body.Append("</masterRecord>");
            foreach(string mergeId in mergeIds) {
                body.Append("<recordToMergeIds>");
                body.Append(System.Security.SecurityElement.Escape(mergeId));
                body.Append("</recordToMergeIds>");
            }
            body.Append("</request>");
            client.AddRawBodyPart(body.ToString());
            client.Execute();
            string response=client.GetBufferedResponse();
            MergeResponseParser parser=new MergeResponseParser();
            parser.Load(response);
            // The result element of the merge reply is written by WriteSingle through the merge
            // response parser loaded above.
            this.WriteSingle(context,parser,"/soapenv:Envelope/soapenv:Body/mergeResponse/result");
        }
    }
}
