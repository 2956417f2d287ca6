/*
 * Provides the operations of a table-style REST connector and the helpers they share.
 * UpdateOperation turns a parsed UPDATE statement into a PATCH call, and the other operations
 * (cart, order, attachment upload and download, schema generation) build their URLs and bodies
 * from request inputs before sending them through ServiceNowRequest. ServiceNowRequest applies
 * credentials, maps HTTP failures to typed exceptions and records the X-Total-Count header.
 * OperationRegistry maps operation names to types, layers the connection pipeline and fills the
 * default capability settings, which SchemaMetadataOperation reuses for each metadata stage. The
 * file also holds value parsers, a table-driven CRC accumulator and a sliding-window byte buffer
 * for match finding.
 */
using System;
namespace QueryRewriting {
    using Microsoft.Win32;
    /// <summary>
    /// Runs an UPDATE statement as a single PATCH request and collects the returned rows through
    /// AddRow, which the dispatcher calls because this instance is passed as the record processor.
    /// </summary>
    internal class UpdateOperation : CommandBase, IRestTask, IRecordProcessor {
        public void Execute(ImportRequest request) {
            // Initialize must run first because it populates Query, Request and Context, which
            // every later step reads.
            Initialize(request);
            if (Query == null) {
                throw ServiceNowErrorFactory.Create("500", "The SQL statement must not be empty.");
            }
            // Only UPDATE statements are accepted here; any other statement kind is reported with
            // the statement text in the message.
            if (Query.i() != ImportOption.Update) {
                throw ServiceNowErrorFactory.Create("500", "The SQL statement '{0}' is not supported.", Query.j());
            }
            string table = Query.lj().m().ToLower();
            // The id column is named by display name or by field name to match the column naming
            // mode, because the condition value is looked up under that name.
            string idColumn = UseDisplayColumnNames ? "Sys ID" : "sys_id";
            // The record URL is the base URL, the resolved table name, a slash and a value derived
            // from the statement's condition for the id column, so the PATCH targets exactly one
            // record.
            string url = Request.pq("BaseUrl") + ResolveColumnName(table, false) + '/' + DbTypeConverter.re((Condition)Query.lj().VV(), idColumn);
            // These keys are read back by ServiceNowRequest: requesttype in HandleError and
            // jsonPath in BuildRequestContext, so they must be set before the request is
            // dispatched.
            Request.tY("url", url);
            Request.tY("jsonPath", "/json/result");
            Request.tY("postdata", BuildSelectJson(table));
            Request.tY("requesttype", "PATCH");
            // Dispatch sends the request and feeds each parsed result row to AddRow on this
            // instance.
            Context.dY((IRestTask)new ServiceNowRequest(Context), Request, (IRecordProcessor)this);
            // Changes are committed only after dispatch returns, so Results already holds every
            // returned row.
            CommitChanges();
        }
        public string GetPath() {
            return null;
        }
        public void AddRow(ImportRecord record) {
            Results.Add(record);
        }
    }
    internal class OperationRegistry {
        /// <summary>
        /// Maps fully qualified operation names to the type that implements them; filled once in
        /// the static constructor.
        /// </summary>
        public static ContextVariableDictionary<string, Type> OperationTypes;
        public static ContextVariableDictionary<string, Type> DefaultTypes;
        /// <summary>
        /// Process-wide capability settings, filled by ApplyDefaults when the class is first used.
        /// </summary>
        public static ConnectorSettingsStore ConnectorSettings;
        /// <summary>
        /// Builds the connection chain from the inside out, each layer wrapping the previous one,
        /// so calls enter at the outermost layer and pass down to the innermost. The authentication
        /// layer sits outside the filter rewriter, which sits outside the query layer.
        /// </summary>
        public static IBaseConnection BuildPipeline(IClusterContext context, PipelineMode mode) {
            IBaseConnection baseConnection = new AgN(context, null);
            IBaseConnection cachedConnection = new Agb(context, baseConnection);
            // In mode P an extra layer is inserted between the cached connection and the query
            // layer; in any other mode the query layer wraps the cached connection directly.
            IBaseConnection queryConnection = new AhF(context, mode == PipelineMode.P ? new hyu(context, cachedConnection) : cachedConnection);
            IBaseConnection filterConnection = new FilterRewriter(context, queryConnection);
            IBaseConnection authConnection = new ZX(context, filterConnection, new OktaAuthenticationPolicy());
            IBaseConnection connection = new AbV(context, authConnection);
            return connection;
        }
        /// <summary>
        /// Registration order does not matter; each operation name maps to one type, and names are
        /// upper-case dotted identifiers.
        /// </summary>
        static OperationRegistry() {
            OperationTypes = new ContextVariableDictionary<string, Type>();
            DefaultTypes = null;
            ConnectorSettings = new ConnectorSettingsStore();
            // Defaults are applied before the operation types are registered, so settings exist
            // whenever the registry is first touched.
            ApplyDefaults(ConnectorSettings);
            OperationTypes.D("MELMETRO.SERVICENOWADOOPS.SELECT", typeof(ColumnImporter));
            OperationTypes.D("MELMETRO.SERVICENOWADOOPS.INSERT", typeof(PostCommand));
            OperationTypes.D("MELMETRO.SERVICENOWADOOPS.UPDATE", typeof(UpdateOperation));
            OperationTypes.D("MELMETRO.SERVICENOWADOOPS.DELETE", typeof(DeleteCommand2));
            OperationTypes.D("MELMETRO.SERVICENOWADOOPS.GETDELETED", typeof(AuditCommand));
            OperationTypes.D("MELMETRO.SERVICENOWADOOPS.EXECUTEOPERATION", typeof(AuthCommand));
            OperationTypes.D("MELMETRO.SERVICENOWADOOPS.LISTCOLUMNS", typeof(TableSchemaReader));
            OperationTypes.D("MELMETRO.SERVICENOWADOOPS.LISTTABLES", typeof(TableImporter));
            OperationTypes.D("MELMETRO.SERVICENOWADOOPS.TESTCONNECTION", typeof(DatabaseObjectProbe));
            OperationTypes.D("COREOPS.CREATESCHEMA", typeof(SchemaOperationBase));
        }
        /// <summary>
        /// Writes every default capability into the given store. It is called on the shared store
        /// and again on fresh stores per metadata stage, so each caller gets its own values rather
        /// than sharing one instance.
        /// </summary>
        public static void ApplyDefaults(ConnectorSettingsStore settings) {
            settings.L(ConnectionFeature.ConnectionOptions, (object)IConnectionOptions.clh);
            // Dates are parsed with a time-zone offset suffix, for example
            // 2024-01-31T10:00:00+01:00.
            settings.L(ConnectionFeature.DateTimeFormats, (object)new string[] { "yyyy-MM-dd'T'HH:mm:sszzzz" });
            settings.L(ConnectionFeature.WildcardCharacter, (object)"*");
            settings.L(ConnectionFeature.SupportsTransactions, (object)false);
            settings.L(ConnectionFeature.SupportsBatchOperations, (object)false);
            // Incremental sync compares the sys_updated_on column, set just below.
            settings.L(ConnectionFeature.SupportsIncrementalSync, (object)true);
            settings.L(ConnectionFeature.IncrementalCheckColumns, (object)new string[] { "sys_updated_on" });
            settings.L(ConnectionFeature.SupportsServerSidePaging, (object)true);
            settings.L(ConnectionFeature.QueryProcessorType, (object)typeof(QueryProcessor));
            settings.L(ConnectionFeature.JoinSupport, (object)Ahl.N);
            // Only these five aggregate names are advertised as supported.
            settings.L(ConnectionFeature.SupportedAggregates, (object)new string[] { "avg", "min", "max", "count", "sum" });
            settings.L(ConnectionFeature.OperatorPrecedence, (object)"WithPrecedence");
            settings.L(ConnectionFeature.PseudoColumns, (object)new string[] { "url" });
            settings.L(ConnectionFeature.UpdateMode, (object)AFX.d);
            settings.L(ConnectionFeature.ScriptParameters, (object)new string[] { "SupportGetDeleted=SupportGetDeleted" });
            settings.L(ConnectionFeature.SchemaScripts, (object)new string[] { "CreateSchema.RSB" });
            settings.L(ConnectionFeature.MetadataOperationType, (object)typeof(SchemaMetadataOperation));
            settings.L(ConnectionFeature.SupportsCreateSchema, (object)true);
        }
    }
    /// <summary>
    /// Defines two metadata stages, OnStart and OnUse, each with its own copy of the default
    /// settings, and picks one per connection.
    /// </summary>
    internal sealed class SchemaMetadataOperation : MetadataOperationBase {
        public override void Configure() {
            ConnectorSettingsStore startSettings = new ConnectorSettingsStore();
            OperationRegistry.ApplyDefaults(startSettings);
            // Only the OnStart stage caches table, view and column metadata; OnUse keeps the plain
            // defaults.
            startSettings.L(ConnectionFeature.CachedMetadataTypes, (object)new string[] { "Tables", "Views", "Columns" });
            L("OnStart", startSettings);
            ConnectorSettingsStore useSettings = new ConnectorSettingsStore();
            OperationRegistry.ApplyDefaults(useSettings);
            L("OnUse", useSettings);
        }
        /// <summary>
        /// Returns OnUse only when the GetColumnsMetadata property matches "OnUse"; any other or
        /// missing value selects OnStart.
        /// </summary>
        protected internal override string SelectStage() {
            if (ImportHelpers.Cr(rW().MM("GetColumnsMetadata"), "OnUse")) {
                return "OnUse";
            }
            return "OnStart";
        }
    }
    /// <summary>
    /// Adds a catalog item to the cart by POSTing a quantity to the item's add_to_cart endpoint and
    /// reports success.
    /// </summary>
    internal class AddToCartOperation : CommandBase, IRestTask {
        public void Execute(ImportRequest request) {
            string instanceUrl = request.BM().pq("InstanceUrl");
            // The item id is lower-cased before it is placed into the URL path.
            string itemId = request.WG("ID").ToLower();
            string url = instanceUrl + "/api/sn_sc/servicecatalog/items/" + itemId + "/add_to_cart";
            ColumnWriterBase writer = new Nyg(request, true);
            writer.q.Add("/json");
            ServiceNowRequest serviceRequest = new ServiceNowRequest(request, writer);
            JsonRequestBody body = new JsonRequestBody();
            // The quantity is written as the sysparm_quantity field of the JSON body, also
            // lower-cased.
            body.Ef("/json/sysparm_quantity", request.WG("Quantity").ToLower(), uS<uW>.r);
            serviceRequest.K(body.ToString(), url);
            serviceRequest.b("post");
            // Success is set once the POST call returns; failures surface as exceptions from that
            // call instead.
            request.tu("Success", "true");
            request.Bt();
        }
        public string GetPath() {
            return null;
        }
    }
    /// <summary>
    /// Generates a schema for a table and delivers it in one of three ways, chosen in order:
    /// written to FileName when given, written to the FileStream output stream when present, or
    /// else returned in FileData.
    /// </summary>
    internal class CreateSchemaOperation : SchemaOperationBase, IRestTask {
        public void Execute(ImportRequest request) {
            string schema = GenerateSchema(request);
            string fileName = request.WG("FileName");
            BinaryStreamWrapper output = (BinaryStreamWrapper)request.Wl("stream:FileStream");
            // FileData stays empty unless neither a file name nor an output stream was supplied.
            string fileData = "";
            if (!ImportHelpers.dG(fileName)) {
                AbO.h(request, schema, fileName, 2, false);
            } else if (output == null) {
                // With no destination, the schema text is passed through ImportHelpers.MV, the
                // same helper ApplyAuthentication applies to credentials, and returned inline.
                fileData = ImportHelpers.MV(schema);
            } else {
                try {
                    // Write failures on a caller-supplied stream are ignored, so the operation
                    // still reports success.
                    output.Wt(ImportHelpers.@or(schema));
                } catch (System.IO.IOException) {
                }
            }
            request.tu("result", "success");
            request.tu("FileData", fileData);
            request.Bt();
        }
        /// <summary>
        /// Gathers table info and column info, adds the generated-table marker and the target file,
        /// copies rsdattr:* request inputs as extra attributes, and hands everything to
        /// DbTypeConverter.L to build the schema text.
        /// </summary>
        private string GenerateSchema(ImportRequest request) {
            ConnectionCore connection = (ConnectionCore)request.Wl("connection");
            connection.i(RS.G, "CreateSchema");
            string tableName = request.WG("TableName");
            string fileName = request.WG("FileName");
            if (!ImportHelpers.dG(fileName)) {
                // An extra connection call is made only when the schema is going to a file.
                connection.i(RS.bql, "CreateSchema");
            }
            try {
                // The ignore flag is set to true around both metadata lookups and reset to false
                // after them; failures to set either value are ignored so schema generation
                // continues.
                connection.qz("_ignore_generateschemafiles", "true");
            } catch (Exception) {
            }
            IndexInfo schema = DbTypeConverter.e(request, tableName, true);
            schema = AddAttribute(schema, "other:isGeneratedTable", "true");
            schema = g(schema, fileName);
            ProcedureInfo[] columns = DbTypeConverter.A((IClusterContext)connection, tableName);
            try {
                connection.qz("_ignore_generateschemafiles", "false");
            } catch (Exception) {
            }
            ImportRecord attributes = request.Br();
            // Each rsdattr:-prefixed input becomes an attribute named by the text after the
            // eight-character prefix, so rsdattr:title becomes title.
            foreach (string key in request.BM().pd("rsdattr:*")) {
                attributes.tY(StringHelper.g(key, "rsdattr:".Length), request.WG(key));
            }
            // Simple names are used only when both the request's SimplifyNames and the
            // connection's UseSimpleNames are true, each defaulting to true when not set.
            bool simplifyNames = ImportHelpers.CN(request.WG("SimplifyNames"), true);
            if (simplifyNames) {
                simplifyNames = ImportHelpers.CN(connection.MM("UseSimpleNames"), true);
            }
            return DbTypeConverter.L(schema, columns, attributes, request.WG("GetOp"), request.WG("PostOp"), request.WG("MergeOp"), request.WG("DeleteOp"), request.WG("GetDeletedOp"), simplifyNames);
        }
        /// <summary>
        /// Returns a copy of the schema with one more attribute. Existing attributes are copied as
        /// name and value pairs with names lower-cased, then the new pair is appended; if the name
        /// already exists, both entries are kept. All other schema fields are passed through
        /// unchanged.
        /// </summary>
        private static IndexInfo AddAttribute(IndexInfo schema, string name, string value) {
            ItemList<string> attributes = new ItemList<string>();
            foreach (string key in schema.ao()) {
                string attributeValue = schema.NV(key);
                attributes.Add(key.ToLower());
                attributes.Add(attributeValue);
            }
            attributes.Add(name);
            attributes.Add(value);
            return new IndexInfo(schema.i(), schema.L(), schema.S(), schema.K(), schema.y(), schema.F(), schema.Q(), attributes);
        }
    }
    /// <summary>
    /// Authentication policy that asks for an SSO login only for the MFA case and supplies the
    /// handler that stores the session credentials.
    /// </summary>
    internal class OktaAuthenticationPolicy : AqT {
        /// <summary>
        /// Returns true only when the connection's unnamed property matches "okta", SSOProperties
        /// is not empty and one of its pairs is named MFAPassCode. A parse failure in SSOProperties
        /// yields false.
        /// </summary>
        public bool RequiresSsoLogin(IClusterContext context) {
            if (ImportHelpers.Cr(context.MM(""), "okta") && !ImportHelpers.dG(context.MM("SSOProperties"))) {
                try {
                    ConnectionStringReader reader = new ConnectionStringReader(context.MM("SSOProperties"));
                    ConnectionStringPair pair;
                    // Pairs are read until the reader returns null; the first MFAPassCode key ends
                    // the search.
                    while ((pair = reader.A()) != null) {
                        if (ImportHelpers.Cr(pair.r, "MFAPassCode")) {
                            return true;
                        }
                    }
                } catch (Exception) {
                }
            }
            return false;
        }
        public IRestTask GetInitialHandler() {
            return null;
        }
        public IRestTask CreateSessionHandler() {
            return new OktaAuthenticationPolicy.SessionTokenProvider();
        }
        /// <summary>
        /// After authentication, reads the session cookie and user token from the response and
        /// persists them as one credentials string on the connection.
        /// </summary>
        private sealed class SessionTokenProvider : IRestTask {
            public string GetPath() {
                return null;
            }
            public void Execute(ImportRequest request) {
                ConnectionCore connection = (ConnectionCore)request.Wl("connection");
                ImportRecord record = request.Br();
                // Request inputs are copied into the record before the authenticator fills it with
                // response headers and cookies.
                ImportHelpers.pr(request.BM(), record, false);
                ConnectionAuthenticator.Configure(request, record);
                string userToken = "";
                string sessionId = "";
                // The first X-UserToken header wins; if none is present the token stays empty.
                for (int index = 0; index < record.pf("header:name"); index++) {
                    if (ImportHelpers.Cr(record.tH("header:name", index), "X-UserToken")) {
                        userToken = record.tH("header:value", index);
                        break;
                    }
                }
                // The first JSESSIONID cookie wins; a missing cookie leaves the session id empty.
                for (int index = 0; index < record.pf("cookiename"); index++) {
                    if (ImportHelpers.Cr(record.tH("cookiename", index), "JSESSIONID")) {
                        sessionId = record.tH("cookievalue", index);
                        break;
                    }
                }
                connection.qz("_persist_expiresin", expiresIn);
                // For session abc and token xyz this stores "_jsessionid=abc;_usertoken=xyz;".
                // ServiceNowRequest.HandleError clears the _usertoken and _jsessionid values on a
                // 401 under the OKTA scheme.
                connection.qz("_persist_credentialstoken", ImportHelpers.PS(credentialsFormat, new string[] { sessionId, userToken }));
            }
            private readonly string credentialsFormat = "_jsessionid={0};_usertoken={1};";
            /// <summary>
            /// An expiry of -1 is persisted as the session lifetime.
            /// </summary>
            private readonly string expiresIn = "-1";
        }
    }
    /// <summary>
    /// Downloads an attachment by sys id, streaming it to a local file, to a caller-supplied
    /// stream, or into the FileData output when neither is given.
    /// </summary>
    internal class DownloadAttachmentOperation : IRestTask {
        public void Execute(ImportRequest request) {
            string sysId = request.WG("SysId");
            if (ImportHelpers.dG(sysId)) {
                throw ServiceNowErrorFactory.Create("", ImportHelpers.PP("{0} is required.", "SysId"));
            }
            string localPath = request.WG("LocalPath");
            BinaryStreamWrapper output = (BinaryStreamWrapper)request.Wl("stream:FileStream");
            // Marks whether this method opened the stream itself, so only that stream is closed at
            // the end.
            bool ownsStream = false;
            ConnectionCore connection = (ConnectionCore)request.Wl("connection");
            if (!ImportHelpers.dG(localPath)) {
                connection.i(RS.bql, "DownloadAttachment");
                try {
                    // If neither check on LocalPath succeeds, LocalFileSource is called on the
                    // path before the output stream is opened.
                    if (!(ImportHelpers.fB(localPath) || ImportHelpers.fs(localPath))) {
                        new LocalFileSource(localPath).c();
                    }
                    output = (BinaryStreamWrapper)AbO.n(request, localPath, 2, false);
                    ownsStream = true;
                } catch (Exception) {
                    throw ServiceNowErrorFactory.Create("", "LocalPath must be an absolute path that includes the file name.");
                }
            }
            string url = request.WG("BaseUrl");
            // The attachment URL reuses everything before "/table" in BaseUrl, so
            // base/api/now/table becomes base/api/now/attachment/ID/file.
            url = StringHelper.i(url, 0, url.IndexOf("/table")) + "/attachment/" + sysId + "/file";
            ServiceNowRequest serviceRequest = new ServiceNowRequest(request);
            serviceRequest.h(url);
            if (output != null) {
                // When an output stream exists the response body is written to it; otherwise the
                // collector below is the only consumer of the body.
                serviceRequest.eal.fU(output);
            }
            serviceRequest.L = new ChannelHost(serviceRequest.eal);
            ChannelWrapper collector = new ChannelWrapper();
            serviceRequest.L.K((IStreamObserver)collector);
            serviceRequest.L.T();
            // Without an output stream the collected bytes are converted by ImportHelpers.Ma and
            // returned as FileData.
            if (output == null) {
                request.tu("FileData", ImportHelpers.Ma(collector.Y()));
            }
            request.tu("Success", ImportHelpers.ds(true));
            request.Bt();
            if (ownsStream) {
                // Closing the locally opened file ignores errors, since the download already
                // succeeded.
                try {
                    output.Bf();
                } catch (Exception) {
                }
            }
        }
        public string GetPath() {
            return null;
        }
    }
    /// <summary>
    /// REST request used by all operations here: it chooses the authorization header, configures
    /// the JSON reader from request values, converts HTTP failures to typed exceptions and keeps
    /// the X-Total-Count header value.
    /// </summary>
    internal class ServiceNowRequest : ServiceRequestBase {
        private ILogger logger;
        /// <summary>
        /// Stays 0 until an X-Total-Count header is parsed.
        /// </summary>
        private int totalCount = 0;
        public ServiceNowRequest(ImportRequest request) {
            ((NyA)this).L = request;
        }
        public ServiceNowRequest(ImportRequest request, ColumnWriterBase writer) : base(request, writer) {
        }
        public override void Initialize(ImportRequest request) {
            // The logger is captured before base initialization so LogError has it for any headers
            // read later.
            logger = (ILogger)request.Wl("logger");
            base.Initialize(request);
        }
        /// <summary>
        /// Error mapping applies in order: for GET, 404 or a "No Record found" body, then 401
        /// handling; then an unparseable-JSON message; then a server-side inner error; anything
        /// else goes to the base handler.
        /// </summary>
        public override void HandleError(Exception error) {
            string requestType = ((NyA)this).L.WG("requesttype");
            string response = eao.b();
            if (requestType != null && requestType.Equals("GET")) {
                if (base.L.h() == 404 || (response != null && response.Contains("No Record found"))) {
                    throw new ADu("No Record found");
                }
                if (base.L.h() == 401) {
                    ConnectionCore connection = (ConnectionCore)((NyA)this).L.Wl("connection");
                    // A 401 with an access token and initiateOauth set to refresh or getandrefresh
                    // raises IR instead of a plain failure.
                    if (!ImportHelpers.dG(((NyA)this).L.WG("token")) && ImportHelpers.bw(new string[] { "refresh", "getandrefresh" }, connection.MM("initiateOauth"), true)) {
                        throw new IR("401", ImportHelpers.oV(error));
                    }
                    // Under the OKTA scheme a 401 clears the stored user token, session id and
                    // cookies, so the next attempt starts a fresh login.
                    if (ImportHelpers.Cr("OKTA", connection.MM("AuthScheme"))) {
                        connection.qz("_usertoken", "");
                        connection.qz("_jsessionid", "");
                        if (ObjectProperties.L(((NyA)this).L, "Cookies") != null) {
                            ObjectProperties.L(((NyA)this).L, "Cookies", (object)null);
                        }
                        throw new AuthFailureException("401", ImportHelpers.oV(error));
                    }
                    throw new ImportException("401", ImportHelpers.oV(error));
                }
            }
            if (error != null) {
                string message = ImportHelpers.oV(error);
                // An invalid JSON response is reported as a possibly hibernated instance rather
                // than as a parse error.
                if (message.Contains(ImportHelpers.PP("{0} Expected json, but could not parse the response.", "Invalid JSON markup."))) {
                    throw new ImportException("500", "Your instance may be hibernated or there is a problem with the server response. Sign in to the Developer Site to activate the instance or check the logfile for further information.");
                }
            } else if (eam.eac != null) {
                Exception innerError = eam.eac.j();
                if (innerError != null) {
                    string message = ImportHelpers.oV(innerError);
                    // A cancelled-transaction timeout is turned into advice to lower Pagesize or
                    // raise the server timeout.
                    if (ImportHelpers.be(message, "Transaction cancelled: maximum execution time exceeded", true)) {
                        throw new RequestException("ExecuteRequest", message + "Lower the value of Pagesize connection property or increase the server timeout to resolve the problem.");
                    }
                    throw new ImportException("ExecuteRequest", message);
                }
            }
            base.HandleError(error);
        }
        /// <summary>
        /// Picks credentials by precedence: an access token gives a Bearer header; SSO with an
        /// X-UserToken header already present sets no scheme; a user and password give a Basic
        /// header; otherwise it throws. A request with both token and user uses Bearer.
        /// </summary>
        public override void ApplyAuthentication() {
            string token = ((NyA)this).L.WG("token");
            string user = ((NyA)this).L.WG("user");
            string password = ((NyA)this).L.WG("password");
            if (!ImportHelpers.dG(token)) {
                eal.rL("Bearer " + token);
            } else if (ImportHelpers.CN(((NyA)this).L.WG("usesso"), false) && eal.rq().ContainsKey((object)"X-UserToken")) {
                eal.D("none");
            } else if (!ImportHelpers.dG(user) && !ImportHelpers.dG(password)) {
                eal.rL("Basic " + ImportHelpers.MV(user + ":" + password));
            } else {
                throw NyD.y("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
            }
        }
        /// <summary>
        /// Configures the JSON reader: rows come from the request's jsonPath, an error detail at
        /// /json/error/detail is tagged ServerTimeOutError, and aggregate columns are registered
        /// before the reader is finalized.
        /// </summary>
        public override ColumnWriterBase BuildRequestContext() {
            Nyg writer = new Nyg(((NyA)this).L, false);
            writer.M.j(true);
            writer.M.A((uN)this);
            writer.q.Add(((NyA)this).L.WG("jsonPath"));
            writer.eaa.L((object)"/json/error/detail", (object)"ServerTimeOutError");
            AddAggregates(writer);
            writer.lr();
            writer.lt();
            return writer;
        }
        /// <summary>
        /// Pairs each aggregatexpaths entry with the aggregatenames entry at the same index, both
        /// lower-cased; the count comes from the paths list.
        /// </summary>
        private void AddAggregates(Nyg writer) {
            ProviderEventArgs aggregates = new ProviderEventArgs();
            for (int index = 0; index < ((NyA)this).L.Wx("aggregatexpaths"); index++) {
                aggregates.L((object)((NyA)this).L.rz("aggregatexpaths", index).ToLower(), (object)((NyA)this).L.rz("aggregatenames", index).ToLower());
            }
            writer.M.D(aggregates);
        }
        /// <summary>
        /// Only X-Total-Count is handled; a value that fails to parse is logged and the previous
        /// total is kept.
        /// </summary>
        public override void ReadHeader(string name, string value) {
            try {
                if (ImportHelpers.Cr(name, "X-Total-Count")) {
                    totalCount = ImportHelpers.dE(value);
                }
            } catch (ImportException error) {
                LogError(error);
            }
        }
        private void LogError(Exception error) {
            // Logging is skipped when no logger was supplied during Initialize.
            if (logger != null) {
                logger.EM(1, LogCategories.NQ, error);
            }
        }
        public int GetTotalCount() {
            return totalCount;
        }
    }
    /// <summary>
    /// Builds localized ImportException instances through a shared singleton, with a per-message
    /// translation table for one language.
    /// </summary>
    internal class ServiceNowErrorFactory : ProviderBase {
        private ContextVariableDictionary<string, string> messages = null;
        protected internal ServiceNowErrorFactory() {
            messages = new ContextVariableDictionary<string, string>();
            messages.D("Column {0} is required", "");
            messages.D("Operator {0} not supported", "");
        }
        /// <summary>
        /// Returns the translation only when the language equals Localizer.r and a non-empty
        /// translation exists; otherwise the original message is returned.
        /// </summary>
        public string TranslateMessage(string language, string message) {
            string result = message;
            if (language.Equals(Localizer.r)) {
                string translated = messages.m(message);
                if (!ImportHelpers.dG(translated)) {
                    result = translated;
                }
            }
            return result;
        }
        public static ImportException Create(string code, string message, params object[] args) {
            // Localizer.L uses Instance as the provider, so TranslateMessage is applied to the
            // message.
            return Localizer.L((ProviderBase)Instance, code, message, args);
        }
        public static ServiceNowErrorFactory Instance = new ServiceNowErrorFactory();
    }
    /// <summary>
    /// Submits the current cart as an order by POSTing an empty body to the cart submit_order
    /// endpoint and reports success.
    /// </summary>
    internal class SubmitOrderOperation : CommandBase, IRestTask {
        public void Execute(ImportRequest request) {
            string instanceUrl = request.BM().pq("InstanceUrl");
            string url = instanceUrl + "/api/sn_sc/servicecatalog/cart/submit_order";
            ColumnWriterBase writer = new Nyg(request, true);
            writer.q.Add("/json");
            ServiceNowRequest serviceRequest = new ServiceNowRequest(request, writer);
            serviceRequest.K("", url);
            serviceRequest.b("post");
            request.tu("Success", "true");
            request.Bt();
        }
        public string GetPath() {
            return null;
        }
    }
    /// <summary>
    /// Uploads a file as an attachment to one record, sending table name, record sys id and file
    /// content as a multipart form and mapping the returned fields to outputs.
    /// </summary>
    internal class UploadAttachmentOperation : IRestTask {
        public void Execute(ImportRequest request) {
            string tableName = request.WG("TableName");
            string tableSysId = request.WG("TableSysId");
            if (ImportHelpers.dG(tableName) || ImportHelpers.dG(tableSysId)) {
                throw ServiceNowErrorFactory.Create("", ImportHelpers.PP("The following inputs are required: {0}", "TableName, TableSysId."));
            }
            string localPath = request.WG("LocalPath");
            BinaryStreamWrapper content = (BinaryStreamWrapper)request.Wl("stream:content");
            ConnectionCore connection = (ConnectionCore)request.Wl("connection");
            if (!ImportHelpers.dG(localPath)) {
                connection.i(RS.bql, "UploadAttachment");
            }
            // The file name comes from FileName, or is derived from LocalPath when FileName is
            // empty; an empty result is an error.
            string fileName = ResolveFileName(request.WG("FileName"), localPath);
            if (ImportHelpers.dG(fileName)) {
                throw ServiceNowErrorFactory.Create("", ImportHelpers.PP("{0} is required.", "FileName"));
            }
            DN form = new DN();
            string url = request.WG("BaseUrl");
            // The upload URL is built the same way as the download URL: everything before "/table"
            // plus /attachment/upload.
            url = StringHelper.i(url, 0, url.IndexOf("/table")) + "/attachment/upload";
            form.EV(tableName).h("table_name");
            form.EV(tableSysId).h("table_sys_id");
            // LocalPath takes precedence over the Content stream when both are supplied; neither
            // is an error.
            if (!ImportHelpers.dG(localPath)) {
                form.EN(localPath).b("uploadFile", fileName);
            } else if (content != null) {
                form.Es(content).b("uploadFile", fileName);
            } else {
                throw ServiceNowErrorFactory.Create("", ImportHelpers.PP("One of the following inputs is required: {0}", "LocalPath, Content."));
            }
            UploadResponseMap responseMap = new UploadResponseMap();
            responseMap.K("/json/result");
            MapResponseFields(responseMap);
            // The response mapping is stored as OpSettings before the request is sent, so the
            // reply can be read into those outputs.
            request.tM("OpSettings", responseMap);
            ServiceNowRequest serviceRequest = new ServiceNowRequest(request, new Nyg(request, true));
            serviceRequest.K("", url);
            // The form is attached after the URL is set and before the POST is sent.
            form.Ea(serviceRequest.eal);
            serviceRequest.b("post");
        }
        /// <summary>
        /// A failure while deriving the name from LocalPath is ignored and leaves the name empty,
        /// which the caller then reports as missing.
        /// </summary>
        private string ResolveFileName(string fileName, string localPath) {
            if (ImportHelpers.dG(fileName) && !ImportHelpers.dG(localPath)) {
                try {
                    fileName = ImportHelpers.fu(localPath);
                } catch (Exception) {
                }
            }
            return fileName;
        }
        /// <summary>
        /// Maps each output name to its field under /json/result, for example SysId to
        /// /json/result/sys_id.
        /// </summary>
        private void MapResponseFields(UploadResponseMap responseMap) {
            string prefix = "/json/result/";
            responseMap.m("SysId", prefix + "sys_id");
            responseMap.m("FileName", prefix + "file_name");
            responseMap.m("TableSysId", prefix + "table_sys_id");
            responseMap.m("TableName", prefix + "table_name");
            responseMap.m("DownloadLink", prefix + "download_link");
            responseMap.m("ContentType", prefix + "content_type");
            responseMap.m("SizeBytes", prefix + "size_bytes");
            responseMap.m("ChunkSizeBytes", prefix + "chunk_size_bytes");
            responseMap.m("Compressed", prefix + "compressed");
            responseMap.m("SizeCompressed", prefix + "size_compressed");
            responseMap.m("SysTags", prefix + "sys_tags");
            responseMap.m("ImageHeight", prefix + "image_height");
            responseMap.m("ImageWidth", prefix + "image_width");
            responseMap.m("AverageImageColor", prefix + "average_image_color");
            responseMap.m("SysModCount", prefix + "sys_mod_count");
            responseMap.m("Hash", prefix + "hash");
            responseMap.m("State", prefix + "state");
            responseMap.m("SysUpdatedBy", prefix + "sys_updated_by");
            responseMap.m("SysUpdatedOn", prefix + "sys_updated_on");
            responseMap.m("SysCreatedBy", prefix + "sys_created_by");
            responseMap.m("SysCreatedOn", prefix + "sys_created_on");
        }
        public string GetPath() {
            return null;
        }
    }
    internal class CancellationFlag {
        /// <summary>
        /// Volatile, so a write from one thread is visible to readers on other threads without a
        /// lock.
        /// </summary>
        private volatile bool cancelled = false;
        public void SetCancelled() {
            cancelled = true;
        }
    }
    internal class ValueParser {
        /// <summary>
        /// Trims before parsing, so " 42 " gives 42; null gives 0, and any text that does not parse
        /// throws ImportException with the value in the message.
        /// </summary>
        public static int ParseInt(string value) {
            if (value == null) {
                return 0;
            }
            try {
                return Int32.Parse(value.Trim());
            } catch (Exception) {
                throw new ImportException("rsb:StrFormat", "Error parsing integer value [" + value + "]");
            }
        }
        /// <summary>
        /// Accepts 1, yes or true as true and 0, no or false as false, with words case-insensitive
        /// after trimming; null gives false and anything else throws.
        /// </summary>
        public static bool ParseBool(string value) {
            if (value == null) {
                return false;
            }
            value = value.Trim();
            if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true")) {
                return true;
            }
            if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false")) {
                return false;
            }
            throw new ImportException("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
        }
    }
    /// <summary>
    /// Table-driven, bit-reflected checksum accumulator: Reset sets all bits, Update and
    /// UpdateSegment fold bytes in, and Finish inverts the register. Feeding no bytes after Reset
    /// gives 0 from Finish.
    /// </summary>
    internal sealed class Crc32Calculator {
        public void Reset() {
            crc = UInt32.MaxValue;
        }
        public void Update(byte[] data, uint offset, uint count) {
            for (uint index = 0u; index < count; index++) {
                // Each byte is XORed into the low eight bits of the register to pick a table
                // entry, which is XORed with the register shifted right by eight.
                crc = CrcTable[(byte)crc ^ data[offset + index]] ^ crc >> 8;
            }
        }
        /// <summary>
        /// Same loop as Update but takes signed offset and count and widens the offset to long for
        /// indexing.
        /// </summary>
        public void UpdateSegment(byte[] data, int offset, int count) {
            for (uint index = 0u; index < count; index++) {
                crc = CrcTable[(byte)crc ^ data[offset + (long)index]] ^ crc >> 8;
            }
        }
        public uint Finish() {
            // Finish does not reset the register, so more updates continue from the same state.
            return crc ^ UInt32.MaxValue;
        }
        public static readonly uint[] CrcTable;
        private uint crc = 4294967295u;
        /// <summary>
        /// Each table entry is its index shifted right eight times, XORed with the constant
        /// whenever the bit shifted out is set.
        /// </summary>
        static Crc32Calculator() {
            CrcTable = new uint[256];
            for (uint index = 0u; index < 256u; index++) {
                uint entry = index;
                for (int bit = 0; bit < 8; bit++) {
                    if ((entry & 1u) != 0u) {
                        entry = entry >> 1 ^ 3988292384u;
                    } else {
                        entry >>= 1;
                    }
                }
                CrcTable[index] = entry;
            }
        }
    }
    /// <summary>
    /// Sliding window over an input stream for match finding: it keeps keepSizeBefore bytes behind
    /// the current position and keepSizeAfter bytes ahead of it, refilling from the stream and
    /// shifting data to the front when the window nears the end.
    /// </summary>
    internal class LzMatchFinder {
        public byte[] buffer = null;
        private System.IO.Stream stream;
        private uint positionLimit;
        private bool streamEnded;
        /// <summary>
        /// Highest buffer index at which the current position may sit before the window must shift:
        /// bufferSize minus keepSizeAfter.
        /// </summary>
        private uint lastSafePosition;
        public uint bufferOffset;
        public uint bufferSize;
        public uint position;
        private uint keepSizeBefore;
        private uint keepSizeAfter;
        /// <summary>
        /// Count of valid bytes measured from bufferOffset, not from the start of the array.
        /// </summary>
        public uint filled;
        /// <summary>
        /// Moves the retained bytes, starting one byte before the keepSizeBefore history when
        /// possible, to the start of the array and lowers bufferOffset by the same amount, so
        /// bufferOffset plus position still addresses the same byte.
        /// </summary>
        public void ShiftBuffer() {
            uint offset = bufferOffset + position - keepSizeBefore;
            if (offset != 0u) {
                offset--;
            }
            uint byteCount = bufferOffset + filled - offset;
            for (uint index = 0u; index < byteCount; index++) {
                buffer[index] = buffer[offset + index];
            }
            bufferOffset -= offset;
        }
        /// <summary>
        /// Reads into the free space after the filled bytes until the buffer is full or the stream
        /// ends. While data keeps coming, positionLimit trails filled by keepSizeAfter so
        /// look-ahead is always available.
        /// </summary>
        public virtual void ReadBlock() {
            if (streamEnded) {
                return;
            }
            while (true) {
                int size = 0 - (int)bufferOffset + (int)bufferSize - (int)filled;
                if (size == 0) {
                    return;
                }
                int bytesRead = stream.Read(buffer, (int)(bufferOffset + filled), size);
                // At end of stream every remaining byte may be visited, but positionLimit is
                // capped so the position never passes lastSafePosition.
                if (bytesRead == 0) {
                    positionLimit = filled;
                    uint endPosition = bufferOffset + positionLimit;
                    if (endPosition > lastSafePosition) {
                        positionLimit = lastSafePosition - bufferOffset;
                    }
                    streamEnded = true;
                    return;
                }
                filled += (uint)bytesRead;
                if (filled >= position + keepSizeAfter) {
                    positionLimit = filled - keepSizeAfter;
                }
            }
        }
        private void FreeBuffer() {
            buffer = null;
        }
        /// <summary>
        /// Allocates a new array only when the required size changes. With sizeBefore 4096,
        /// sizeAfter 273 and reserve 0 the buffer holds 4369 bytes and lastSafePosition is 4096.
        /// </summary>
        public void Initialize(uint sizeBefore, uint sizeAfter, uint reserve) {
            keepSizeBefore = sizeBefore;
            keepSizeAfter = sizeAfter;
            uint blockSize = sizeBefore + sizeAfter + reserve;
            if (!(buffer != null && bufferSize == blockSize)) {
                FreeBuffer();
                bufferSize = blockSize;
                buffer = new byte[(long)bufferSize];
            }
            lastSafePosition = bufferSize - sizeAfter;
        }
        public void SetStream(System.IO.Stream input) {
            stream = input;
        }
        public void ReleaseStream() {
            stream = null;
        }
        /// <summary>
        /// Must follow SetStream, because it starts reading from the stream straight away.
        /// </summary>
        public void Reset() {
            bufferOffset = 0u;
            position = 0u;
            filled = 0u;
            streamEnded = false;
            this.ReadBlock();
        }
        /// <summary>
        /// Refills only after passing positionLimit, and shifts first when the position has run
        /// past lastSafePosition so the read has room.
        /// </summary>
        public void MoveNext() {
            position++;
            if (position > positionLimit) {
                if (bufferOffset + position > lastSafePosition) {
                    ShiftBuffer();
                }
                this.ReadBlock();
            }
        }
        public byte GetByte(int index) {
            return buffer[(long)(bufferOffset + position) + index];
        }
        /// <summary>
        /// Counts equal bytes between the current position plus index and the data distance + 1
        /// bytes earlier, so distance 0 compares with the byte just before. After end of stream the
        /// limit is cut to the bytes actually present.
        /// </summary>
        public uint GetMatchLength(int index, uint distance, uint limit) {
            if (streamEnded && (long)position + index + (long)limit > (long)filled) {
                limit = filled - (uint)((long)position + index);
            }
            distance++;
            uint start = bufferOffset + position + (uint)index;
            uint length = 0u;
            while (length < limit && buffer[start + length] == buffer[start + length - distance]) {
                length++;
            }
            return length;
        }
        public uint GetAvailable() {
            return filled - position;
        }
        /// <summary>
        /// Moves bufferOffset forward by amount and lowers position, positionLimit and filled by
        /// the same amount, so bufferOffset plus position and bufferOffset plus filled are
        /// unchanged.
        /// </summary>
        public void Skip(int amount) {
            bufferOffset += (uint)amount;
            positionLimit -= (uint)amount;
            position -= (uint)amount;
            filled -= (uint)amount;
        }
    }
}
