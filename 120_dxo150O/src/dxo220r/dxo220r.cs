/*
 * Holds the command classes that send single requests to the accounting, files and projects web
 * APIs and write the outcome back into a DataSet. XeroOpsBase holds the shared state: init must
 * run first, because it stores the DataSet that later calls read parameters from. Each command
 * then builds an XCommand with a UserAgent, a bearer token and a tenant header, sends it through a
 * XeroLink, and on a XeroOpsException passes the response to receiveData, which turns the error
 * body into a thrown exception. A finally block always logs the retry headers and disposes the
 * connection. XeroOpsAuth runs the OAuth flow and stores the access token in the OAuthAccessToken
 * parameter, which getAuthorization later reads.
 */
using System;
using System.Text;
using System.IO;
namespace dxo220r {
    internal partial class XeroOpsBase : XODBase, JSONParseScanner, ZODIntface {
        /// <summary>
        /// Resource name from the Resource parameter, or an empty string when it is unset; the
        /// commands build URL paths from it.
        /// </summary>
        protected internal String resource;
        /// <summary>
        /// DataSet given to init; every parameter lookup in the base methods goes through it.
        /// </summary>
        protected internal DataSet ds;
        /// <summary>
        /// Error row parsed from a failed response; resultDoneHandler sets it while receiveData
        /// parses the body, and receiveData then reads its columns to build the exception message.
        /// </summary>
        protected internal DataRow dr;
        /// <summary>
        /// True only while receiveData parses an error body; the finally block there resets it even
        /// when parsing throws.
        /// </summary>
        protected internal bool inExceptionCapture;
        /// <summary>
        /// When true, receiveData throws for every failed response; when false, a failure whose
        /// status contains "404 Not Found" returns without throwing.
        /// </summary>
        protected internal bool hideLog = false;
        /// <summary>
        /// API family chosen in init from the Schema parameter; commands check it to reject
        /// operations that their schema does not support.
        /// </summary>
        protected internal SchemaType schematype;

        /// <summary>
        /// Must run before any other method, because it stores the DataSet. The schema name is
        /// lower-cased first, so "Files" and "FILES" both give FILES; a missing Schema parameter
        /// counts as "accounting". A name matching none of the five branches leaves schematype at
        /// whatever value it already held.
        /// </summary>
        protected internal void init(DataSet uds) {
            ds = uds;
            this.resource = Util.toString(ds.getParam("Resource"), "");
            String schema = Util.toString(ds.getParam("Schema"), "Accounting").ToLower();
            
            if (schema.Equals("accounting")) {
                this.schematype = SchemaType.ACCOUNTING;
            } else if (schema.Equals("payrollaus")) {
                this.schematype = SchemaType.PAYROLL;
            } else if (schema.Equals("files")) {
                this.schematype = SchemaType.FILES;
            } else if (schema.Equals("assets")) {
                this.schematype = SchemaType.ASSETS;
            } else if (schema.Equals("projects")) {
                this.schematype = SchemaType.PROJECTS;

            }
        }

        /// <summary>
        /// Sets a default UserAgent on the request row only when none is present, so a
        /// caller-supplied value is kept; the text includes client_id, or a placeholder when
        /// client_id is missing.
        /// </summary>
        protected internal void addDefaultRetryHeaders(DataRow echoData) {

            String id = Util.toString(echoData.Get("client_id"), "(unknown consumer token)");
            if (echoData.Get("UserAgent") == null) {
                echoData.Put("UserAgent", "Consumer " + id + " via EvdeFen Provider Engine");
            }
        }

        /// <summary>
        /// Every caller passes onSchema as true; with false the method returns before any check. A
        /// missing TenantId throws before the request is sent. The value "ignore", in any letter
        /// case, passes the check but sends no tenant header.
        /// </summary>
        public void handleConnectionProperties(XCommand cmd, String resource, bool onSchema) {
            if(!onSchema){

				return;

			}
			String baseTenantId = Util.toString(ds.getParam("TenantId"), "");
			if (Util.isEmpty(baseTenantId)) {
				throw new XeroOpsException("XeroOpsCore", "Tenant ID required when querying " + resource + " with OAUTH mode");
			}
			if (!Util.equalsIgnoreCase(baseTenantId, "ignore")) {
				// add the xero-tenant-id header
				cmd.setRequestHeader("Xero-tenant-id", baseTenantId);
			}
		}

        /// <summary>
        /// Builds the bearer header from the OAuthAccessToken parameter, which XeroOpsAuth sets
        /// after a successful authorization.
        /// </summary>
        public String getAuthorization() {
            String accessToken = Util.toString(ds.getParam("OAuthAccessToken"), "");
            return "Bearer " + accessToken;
		}

        /// <summary>
        /// Never returns normally except for a 404 when hideLog is false; in every other case it
        /// throws an exception whose message comes from the response. It picks the body format from
        /// the content-type header, handles rate limits first, then parses the body into this.dr
        /// through the scanner callbacks, and builds the message from the first error field that is
        /// found.
        /// </summary>
        public void receiveData(DataSet ds, XeroOpsException e, XMLRetMeta rm, XHashtable hiddenResponseHeaders) {
            String resType = (string)hiddenResponseHeaders.get("content-type");
            bool isJSON = resType != null && resType.Contains("json");
            bool isXML = resType != null && resType.Contains("xml");
            bool isException = false;
            // Daily-limit failures can be retried only when RetryDailyLimit is true; minute and
            // concurrent limits can always be retried.
            bool dailyLimitRetryEnabled = Util.toBoolean(ds.getParam("RetryDailyLimit"), false);
            XeroOpsLog.logRetryHeaders(ds, hiddenResponseHeaders);

            //If the exception was not raised as a result of an HTTP request (e.g. no internet), do not attempt to parse the response overview
            String data;
            try{
                data = rm.getContents();
            }
            catch(Exception e1){
                data = Util.exceptionToString(e1);
                isException = true;
                isJSON = false;
                isXML = false;
            }

            if (e is XeroRateLimitException) {
                // Special capturing of these
                if(!hiddenResponseHeaders.ContainsKey("x-rate-limit-problem")){
                    throw e;
                }
                int retryWaitTime = 0;
                if (hiddenResponseHeaders.ContainsKey("retry-after")) {
                    // retry-after is in seconds and setRetryAfter takes milliseconds; for example
                    // "5" gives 5000. A missing or non-numeric value gives 0, and then no retry
                    // delay is set.
                    retryWaitTime = Util.toInt((string)hiddenResponseHeaders.get("retry-after"), 0);
                }
                String limitType = (string)hiddenResponseHeaders.get("x-rate-limit-problem");
                if(Util.equalsIgnoreCase(limitType, "minute")){
                    XeroRateLimitException rate = new XeroRateLimitException("XeroReceiveData", "Exceeded minute limit, try increasing RetryWaitTime");
                    if(retryWaitTime > 0)
                        rate.setRetryAfter(retryWaitTime * 1000);
                    throw rate;
                } else if(Util.equalsIgnoreCase(limitType, "concurrent")){
                    XeroRateLimitException rate = new XeroRateLimitException("XeroReceiveData", "Exceeded concurrent limit, try increasing RetryWaitTime");
                    if(retryWaitTime > 0)
                        rate.setRetryAfter(retryWaitTime * 1000);
                    throw rate;
                } else if(dailyLimitRetryEnabled && Util.equalsIgnoreCase(limitType, "day")){
                    XeroRateLimitException rate = new XeroRateLimitException("XeroReceiveData", "Exceeded daily limit, try increasing RetryWaitTime");
                    if(retryWaitTime > 0)
                        rate.setRetryAfter(retryWaitTime * 1000);
                    throw rate;
                } else {
                    throw new XeroOpsException("XeroReceiveData", "Exceeded daily Xero request limit, please see the 'Xero API limits' section in the documentation for advice");
                }
            }

            String status = e.getStatus();

            try {
                inExceptionCapture = true;
                // XML bodies are read as a single table rooted at /ApiException, so the
                // validation-error fields are flattened into column names on this.dr.
                if (isXML) {
                    XMLTableDef dec = new XMLTableDef(ds);
                    dec.associateScanner(this);
                    dec.addTable(null, "/ApiException", true);
                    dec.setSourceXML(data);
                    dec.parseXML();
                } else if (isJSON) {
                    // A JSON body that is only a quoted string has no fields to map, so a row is
                    // built by hand with type "Unknown error" and the cleansed string as detail;
                    // the detail check below then uses it.
                    if(data.StartsWith("\"")){
                        this.dr = ds.NewRow();
                        this.dr.Put("type", "Unknown error");
                        this.dr.Put("detail", Util.cleanseJSON(data, true));
                    } else {
                        JSONTableDef dec = new JSONTableDef(ds);
                        dec.setScanner(this);
                        dec.setDirtyJSON(true);
                        // Record level 1 treats the top-level object as one result row, so
                        // resultDoneHandler fires for it and fills this.dr.
                        dec.setResultRecordLevel(1);
                        dec.rootPath("/");
                        dec.parseJSON(data, "/");
                    }
                }
            } catch (Exception) {
            } finally {
                inExceptionCapture = false;
            }

            // Message order: status plus the raw body when no row was parsed, then the XML
            // validation message, then the first JSON field validation error, then detail with an
            // optional type prefix, and last status plus the body again.
            if (hideLog || !status.Contains("404 Not Found")) {
                String message = data;
                if (!isException) {
                    try {
                        message = Util.formatResponse(message);
                    } catch (Exception) {
                    }
                }
                // An empty body would leave a bare "status: " message, so a pointer to the log is
                // used in its place.
                if (message.Equals("")) {
                    message = "Please refer to the log file for more information.";
                }
                if (this.dr == null) {
                    throw new XeroOpsException("XeroReceiveData", status + ": " + message);
                }
                if (!Util.isEmpty(this.dr.Get("Elements_DataContractBase_ValidationErrors_ValidationError_Message"))) {
                    throw new XeroOpsException("XeroReceiveData", this.dr.Get("ErrorNumber") + ": " + this.dr.Get("Message") + ": " + this.dr.Get("Elements_DataContractBase_ValidationErrors_ValidationError_Message"));
                }
                if (!Util.isEmpty(this.dr.Get("fieldValidationErrors.0.title"))) {
                    throw new XeroOpsException("XeroReceiveData", this.dr.Get("fieldValidationErrors.0.title") + ": " + this.dr.Get("fieldValidationErrors.0.localisedMessage"));
                }
                if (!Util.isEmpty(this.dr.Get("detail"))) {
                    // For example type "ValidationException" and detail "Bad date" give
                    // "ValidationException: Bad date"; with no type only the detail is used.
                    String errorType = this.dr.Get("type");
                    if (Util.isEmpty(errorType)) {
                        errorType = "";
                    } else {
                        errorType += ": ";
                    }
                    throw new XeroOpsException("XeroReceiveData", errorType + this.dr.Get("detail"));
                }
                throw new XeroOpsException("XeroReceiveData", status + ": " + message);
            }
        }

        // HANDLING

        public void postProcessHandler(RCBC<DataRow> readyRC) {
        }

        /// <summary>
        /// Scanner callback that runs when a parsed result is complete; it keeps the DataSet's
        /// current row so receiveData can read the error columns after parsing.
        /// </summary>
        public void resultDoneHandler(DataSet ds) {
            this.dr = ds.CurrentRow();
        }

        /// <summary>
        /// Rejects any value that Util.urlEncode would change, so only identifiers that need no
        /// escaping can be put into a URL path.
        /// </summary>
        protected internal void validateIdentifier(String value) {
            String tempValue = Util.urlEncode(value);
            if (!value.Equals(tempValue)) {
                throw new XeroOpsException("XeroOpsReceiveData", value + " is not a valid resource ID");
            }
        }

        /// <summary>
        /// Keeps only the part after the first '|': "group|abc" gives "abc". With no '|', or with
        /// '|' as the first character (IndexOf returns 0), the whole id is returned.
        /// </summary>
        protected internal String getGroupId(String id) {
            int end = id.IndexOf('|');
            String containerId;
            if (end > 0) {
                containerId = StringUtil.substring(id, end + 1);
            } else {
                containerId = id;
            }
            return containerId;
        }

        /// <summary>
        /// Copies each character from the allowed set unchanged and writes every other character as
        /// its UTF-8 bytes in upper-case hex after '%'. For example a space becomes "%20", and "é"
        /// (bytes C3 A9) becomes "%C3%A9".
        /// </summary>
        protected internal String percentEncode(String value) {
            StringBuilder builder = new StringBuilder();
            for (int k = 0; k < value.Length; k++) {
                char c = value[k];
                if ("!\'()-.,=@;$0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz~".IndexOf(c) >= 0) {
                    builder.Append(c);
                } else {
                    byte[] bytes = null;
                    bytes = Encoding.UTF8.GetBytes("" + c);
                    for (int i = 0; i < bytes.Length; i++) {
                        byte b = bytes[i];
                        builder.Append('%' + Convert.ToString(b>0?b:b+256, 16).ToUpper());
                    }
                }
            }
            String output = builder.ToString();
            return output;
        }
    }

    /// <summary>
    /// Command that applies an amount from a document to an invoice by posting an Allocations XML
    /// body to the document's Allocations endpoint; only the accounting schema is accepted.
    /// </summary>
    internal class XeroOpsAllocate : XeroOpsBase, CommandIntface {

        /// <summary>
        /// Returns an empty description.
        /// </summary>
        public string describeIterator() {
            String desc = "";
            return desc;
        }

        /// <summary>
        /// Checks the schema and the four required parameters before building anything, so no
        /// request is sent with a missing value.
        /// </summary>
        public void execute(DataSet ds) {
            this.init(ds);
            String type = "";
            String documentId = "";
            String invoiceId = "";
            String appliedAmount = "";
            if(schematype != SchemaType.ACCOUNTING){
                throw new XeroOpsException("XeroOpsAllocate", "Allocations are not supported with the Payroll API.");
            }
            type = Util.toString(ds.getParam("Type"), "");
            documentId = Util.toString(ds.getParam("DocumentId"), "");
            invoiceId = Util.toString(ds.getParam("InvoiceId"), "");
            appliedAmount = Util.toString(ds.getParam("AppliedAmount"), "");
            if (Util.isEmpty(type)) {
                throw new XeroOpsException("XeroOpsAllocate", "Type must be set.");
            }
            if (Util.isEmpty(documentId)) {
                throw new XeroOpsException("XeroOpsAllocate", "DocumentId must be set.");
            }
            if (Util.isEmpty(invoiceId)) {
                throw new XeroOpsException("XeroOpsAllocate", "InvoiceId must be set.");
            }
            if (Util.isEmpty(appliedAmount)) {
                throw new XeroOpsException("XeroOpsAllocate", "AppliedAmount must be set.");
            }
            // Both ids may carry a "group|" prefix, which is removed before the ids are put into
            // the URL.
            invoiceId = this.getGroupId(invoiceId);
            documentId = this.getGroupId(documentId);
            XMLWriter xml = new XMLWriter();
            // The XML writer is set to not well-formed mode, then the two fields are written under
            // the Allocations/Allocation path.
            xml.setWellFormed(false);
            xml.writeField("Allocations/Allocation/AppliedAmount", appliedAmount);
            xml.writeField("Allocations/Allocation/Invoice/InvoiceID", invoiceId);
            String xmlString = xml.ToString();
            // Type is placed in the URL path unchecked, so it must be a document collection name
            // that has an Allocations endpoint.
            String apiUrl = "https://api.xero.com/api.xro/2.0/" + type + "/" + documentId + "/Allocations";
            DataRow echoData = ds.NewRow();
            echoData.setColumns(ds.getColumns());
            this.addDefaultRetryHeaders(echoData);
            XCommand cmd = new XCommand(echoData);
            cmd.setUrl(apiUrl);
            cmd.setContentType("application/xml");
            cmd.setEncoding("UTF-8");
            cmd.setAuthorization(getAuthorization());
            cmd.setAccept("application/xml");
            this.handleConnectionProperties(cmd, "AllocateInvoice", true);
            XeroLink con = new XeroLink(cmd);
            con.setBody(Util.toBytes(xmlString.Trim()));
            XMLRetMeta rm = new XMLRetMeta();
            con.result(rm);
            try {
                try {
                    con.execute();
                }  catch (XeroOpsException e) {
                    // hideLog is true here, so receiveData throws for every failure, 404 included,
                    // and the success code below is never reached after an error.
                    this.hideLog = true;
                    this.receiveData(ds, e, rm, con.getReceiveHeaders());
                }
            } finally {
                XeroOpsLog.logRetryHeaders(ds, con.getReceiveHeaders());
                con.dispose();
            }
            ds.setParam("Success", "true");
            XMLTableDef decl = new XMLTableDef(ds);
            decl.setSource(con.getResponse());
            // Parses the response contents as a table at /Response/Attachments/Attachment; the
            // three empty columns are then added to the current row before it is finalized.
            decl.parseTable(rm.getContents(), null, "/Response/Attachments/Attachment", true);
            DataRow rds = ds.CurrentRow();
            rds.AddEmpty("");
            rds.AddEmpty("_*");
            rds.AddEmpty("operation");
            ds.finalizeRow();
        }
    }

    /// <summary>
    /// Command that runs the OAuth authorization or refresh flow against the identity endpoints and
    /// stores the resulting access token, refresh token and expiry in the DataSet.
    /// </summary>
    internal class XeroOpsAuth : CommandIntface {
        /// <summary>
        /// Returns an empty description.
        /// </summary>
        public string describeIterator() {
            String desc = "";
            return desc;
        }

        /// <summary>
        /// Sets up the OAuth helper from the DataSet parameters, runs it, and copies its results
        /// back into parameters that the other commands read.
        /// </summary>
        private void doAuthentication(DataSet ds) {
            OAuthHelper oauth = OAuthHelper.getOAuthHelperFor(ds);
            oauth.setDefaultApiVersion("2.0");
            oauth.setSucceededHTML("Xero Authorization Successful!");
            oauth.setFailedHTML("Xero Authorization Failed!");
            oauth.setTokenEndpoint("https://identity.xero.com/connect/token");
            oauth.setPromptEndpoint("https://login.xero.com/identity/connect/authorize");
            String clientId = oauth.getEffectiveClientId();
            String clientSecret = oauth.getEffectiveClientSecret();
            bool usePKCE = Util.equalsIgnoreCase(ds.getParam("XeroAppAuthentication"), "PKCE");
            bool useClient = Util.equalsIgnoreCase(ds.getParam("XeroAppAuthentication"), "CLIENT");
            String mode = Util.toString(ds.getParam("authmode"), "Web").ToUpper();
            XHashtable clientHeaders = oauth.getTokenRequestHeaders();
            // The token endpoint expects client credentials as HTTP Basic, which is Base64 of
            // "clientId:clientSecret".
            clientHeaders.put("Authorization", "Basic " + Util.encodeBase64(clientId + ":" + clientSecret));
            oauth.setTokenRequestHeaders(clientHeaders);

            bool refresh = Util.equalsIgnoreCase(ds.getParam("grant_type"), "refresh");
            // WEB mode, the default, uses login mode 0 and every other mode uses 1; the
            // client-credentials grant below forces 0.
            int loginMode = (mode.Equals("WEB")) ? 
                0 : 
                1;

            // A refresh sets only the refresh grant and skips the scope and PKCE setup, which a
            // refresh does not use.
            if(!refresh){
                if(useClient){
                    oauth.setGrantType("client");
                    loginMode = 0;
                } else {
                    oauth.setGrantType("code");
                }

                // Scopes are added to the prompt only in APP mode.
                if(mode.Equals("APP")){
                    XHashtable promptOptions = oauth.getPromptParameters();
                    promptOptions.put("scope", XeroOpsCommon.buildScopes(ds));
                    oauth.setPromptParameters(promptOptions);
                }

                oauth.setUsePKCE(usePKCE);
                oauth.setPKCEAlgorithm("SHA256");
                
                // In WEB mode the verifier comes from PKCEVerifier. A non-empty FixedPKCENonce is
                // applied after it, so it overrides that value in any mode.
                if (usePKCE) {
                    // Preload verifier for web authentication
                    if(mode.Equals("WEB")){
                        oauth.setPKCEVerifier(ds.getParam("PKCEVerifier"));
                    }
                    
                    String nonceValue = ds.getParam("FixedPKCENonce");
                    if(!Util.isEmpty(nonceValue)) {
                        oauth.setPKCEVerifier(nonceValue);
                    }
                }
            } else {
                oauth.setGrantType("refresh");
            }
            
            // A stored AuthToken is passed on as the refresh token whenever it is set, for both
            // the refresh grant and the other grants.
            String refreshToken = ds.getParam("AuthToken");
            if (!Util.isEmpty(refreshToken)) {
                oauth.setRefreshToken(refreshToken);
            }

            try {
                OAuthUtils.authorizeVia(oauth, ds, true, loginMode);
            } catch (Exception e) {
                String authMode = oauth.getErrorMode();
                if (Util.isEmpty(authMode)) {
                    if (e is XeroOpsException) {
                        throw;
                    } else {
                        throw new XeroOpsException("XeroOpsAuth", Util.exceptionToString(e), e);
                    }
                } else {
                    throw new XeroOpsException("XeroOpsAuth", "Failure during OAuth: " + authMode, e);
                }
            }
            String actoken = oauth.getOAuthAccessToken();
            // The token response values are read back from the prompt parameters; expiry and
            // refresh token are copied only when present, so earlier values stay when they are
            // absent.
            XHashtable oauthHeaders = oauth.getPromptParameters();
            if(oauthHeaders != null) {
                if(oauthHeaders.ContainsKey("expires_in")){
                    ds.setParam("ExpiresIn", (string)oauthHeaders.get("expires_in"));
                }
                if(oauthHeaders.ContainsKey("refresh_token")){
                    ds.setParam("OAuthRefreshToken", (string)oauthHeaders.get("refresh_token"));
                }
            }
            ds.setParam("OAuthAccessToken", actoken);
            ds.firePropertyChange("Xero authentication", null);
        }

        /// <summary>
        /// Util.DoW runs first, and only when Util.IsInMemoryTarget returns true; authentication
        /// follows in both cases.
        /// </summary>
        public void execute(DataSet ds) {
            if(Util.IsInMemoryTarget()){
                Util.DoW(ds, null);
            }
            doAuthentication(ds);
        }
    }

    /// <summary>
    /// Command that deletes an accounting resource by id, or marks a payment as deleted through an
    /// update request; the payroll schema is rejected.
    /// </summary>
    internal class XeroOpsDeleteData : XeroOpsBase, CommandIntface {

        /// <summary>
        /// Returns an empty description.
        /// </summary>
        public string describeIterator() {
            String desc = "";
            return desc;
        }

        /// <summary>
        /// Builds the URL, picks DELETE or UPDATE from the resource name, and sends one request.
        /// Resources outside the allowed list are rejected before anything is sent.
        /// </summary>
        public void execute(DataSet ds) {
            this.init(ds);
            String xmlRequestPath;
            String operationType = "";
            String id = ds.getParam("ResourceId");
            String apiUrl;
            if (Util.isEmpty(this.resource)) {
                throw new XeroOpsException("XeroOpsDeleteData", "Resource must be set.");
            }
            if(schematype == SchemaType.PAYROLL){
                throw new XeroOpsException("XeroOpsDeleteData", "DELETEs are not supported with the Payroll API.");
            }
            // Removing a contact from a group needs both ids, so this resource uses a nested URL
            // that contains the group id and DeleteContactId.
            if (this.resource.Equals("ContactGroups#Contacts")) {
                String deleteContactId = ds.getParam("DeleteContactId");
                if (Util.isEmpty(deleteContactId)) {
                    throw new XeroOpsException("XeroOpsDeleteData", "DeleteContactId must be set when deleting ContactGroup member.");
                }
                apiUrl = "https://api.xero.com/api.xro/2.0/ContactGroups/" + id + "/Contacts/" + ds.getParam("DeleteContactId");
            } else {
                apiUrl = "https://api.xero.com/api.xro/2.0/" + this.resource;
            }
            XMLWriter xml = new XMLWriter();
            xml.setWellFormed(false);
            // Paths and values must come in pairs; the counts are checked even though only the
            // paths are read below.
            if (ds.countParam("xmlRequestPath") != ds.countParam("xmlRequestPathValue")) {
                throw new XeroOpsException("XeroOpsDeleteData", "You must specify an xmlRequestPath for each xmlRequestPathValue, and vice versa.");
            }
            // The ContactGroups#Contacts URL already has the id, so the id is added only for other
            // resources; an empty id fails for every resource.
            if (!Util.isEmpty(id)) {
                if (!this.resource.Equals("ContactGroups#Contacts")) {
                    apiUrl = apiUrl + "/" + id;
                }
            } else {
                throw new XeroOpsException("XeroOpsDeleteData", "ResourceId must be set.");
            }
            if (this.resource.Equals("Accounts")
                    || this.resource.Equals("Items")
                    || this.resource.Equals("LinkedTransactions")
                    || this.resource.Equals("ContactGroups#Contacts")) {
                operationType = "DELETE";
            } else if (this.resource.Equals("Payments")) {
                operationType = "UPDATE";
            }
            if (Util.isEmpty(operationType)) {
                throw new XeroOpsException("XeroOpsDeleteData", "DELETEs for " + this.resource + "not supported");
            }
            // For Payments, the first xmlRequestPath that contains "Status" gets the value
            // DELETED. A leading "/Response/Payments" is removed, so
            // "/Response/Payments/Payment/Status" becomes "/Payment/Status". With no matching path
            // the body stays empty.
            if (StringUtil.equals(operationType, "UPDATE")) {
                for (int n = 0; n < ds.countParam("xmlRequestPath"); n++) {
                    if (StringUtil.equals(this.resource, "Payments")
                            && ds.getParamAt("xmlRequestPath", n).Contains("Status")) {
                        xmlRequestPath = ds.getParamAt("xmlRequestPath", n);
                        String rootpath = "/Response/" + this.resource;
                        if (xmlRequestPath.StartsWith(rootpath)) {
                            xmlRequestPath = StringUtil.substring(xmlRequestPath, rootpath.Length);
                        }
                        xml.writeField(xmlRequestPath, "DELETED");
                        break;
                    }
                }
            }
            String xmlString = xml.ToString();
            DataRow echoData = ds.NewRow();
            echoData.setColumns(ds.getColumns());
            this.addDefaultRetryHeaders(echoData);
            XCommand cmd = new XCommand(echoData);
            cmd.setUrl(apiUrl);
            cmd.setContentType("application/xml");
            cmd.setEncoding("UTF-8");
            this.handleConnectionProperties(cmd, this.resource, true);
            // Both operation types that can reach this point get the bearer header; the else
            // branch cannot be reached with the values set above.
            if (StringUtil.equals(operationType, "DELETE") || StringUtil.equals(operationType, "UPDATE")) {
                cmd.setAuthorization(getAuthorization());
            } else {
                throw new XeroOpsException("XeroOpsDeleteData", "Invalid operation type specified.");
            }
            XeroLink con = new XeroLink(cmd);
            con.setBody(Util.toBytes(xmlString.Trim()));
            XMLRetMeta rm = new XMLRetMeta();
            con.result(rm);
            try {
                if (StringUtil.equals(operationType, "DELETE")) {
                    con.executeDelete();
                } else if (StringUtil.equals(operationType, "UPDATE")) {
                    con.executePost();
                }
            }  catch (XeroOpsException e) {
                // hideLog is false, so a 404 response returns from receiveData and the command
                // goes on to report success; other failures throw.
                this.hideLog = false;
                this.receiveData(ds, e, rm, con.getReceiveHeaders());
            }  finally {
                XeroOpsLog.logRetryHeaders(ds, con.getReceiveHeaders());
                con.dispose();
            }
            // Reports success and the raw response contents as output parameters, then finalizes
            // the row.
            ds.setParam("success", "true");
            ds.setParam("responseXml", rm.getContents());
            ds.finalizeRow();
        }
    }

    /// <summary>
    /// Command that deletes a file, a file association or a project sub-resource by id on the files
    /// or projects API.
    /// </summary>
    internal class XeroOpsDeleteFile : XeroOpsBase, CommandIntface {
        /// <summary>
        /// Returns an empty description.
        /// </summary>
        public string describeIterator() {
            string desc = "";
            return desc;
        }
        /// <summary>
        /// Requires Resource and ResourceId, then builds the URL from the resource and schema,
        /// checks the schema and validates every id part before the request is sent.
        /// </summary>
        public void execute(DataSet ds) {
            this.init(ds);
            string id = ds.getParam("ResourceId");
            string apiUrl;
            if (Util.isEmpty(this.resource)) {
                throw new XeroOpsException("XeroOpsDeleteData", "Resource must be set.");
            }
            if(Util.isEmpty(id)){
                throw new XeroOpsException("XeroOpsSendData", "ResourceId must be set.");
            }
            // Associations is matched before the schema check, so it always uses the files URL.
            // Its ResourceId must be "fileId/objectId"; any other number of parts returns without
            // a request or any output.
            if (this.resource.Equals("Associations")) {
                string[] ids = Util.split(id, "/");
                if(ids.Length != 2) {
                    return;
                }
                validateIdentifier(ids[0]);
                validateIdentifier(ids[1]);
                apiUrl = "https://api.xero.com/files.xro/1.0/Files/" + ids[0] + "/Associations/" + ids[1];
            } else if (schematype == SchemaType.FILES) {
                validateIdentifier(id);
                apiUrl = "https://api.xero.com/files.xro/1.0/" + this.resource + "/" + id;
            } else if (schematype == SchemaType.PROJECTS) {
                // Projects ids are "projectId/childId"; for example "p1/t9" on resource "tasks"
                // gives ".../projects/p1/tasks/t9". A different part count returns with no
                // request.
                String[] ids = Util.splitOn(id, '/');
                if(ids.Length != 2) {
                    return;
                }
                validateIdentifier(ids[0]);
                validateIdentifier(ids[1]);
                apiUrl = "https://api.xero.com/projects.xro/2.0/projects/" + ids[0] + "/" + this.resource + "/" + ids[1];
            } else {
                throw new XeroOpsException("Xero", "DELETE is not allowed on the " + this.schematype + " schema");
            }
            
            DataRow echoData = ds.NewRow();
            echoData.setColumns(ds.getColumns());
            this.addDefaultRetryHeaders(echoData);
            XCommand cmd = new XCommand(echoData);
            cmd.setUrl(apiUrl);
            cmd.setAuthorization(getAuthorization());
            this.handleConnectionProperties(cmd, this.resource, true);
            XeroLink con = new XeroLink(cmd);
            XMLRetMeta rm = new XMLRetMeta();
            con.result(rm);
            try {
                con.executeDelete();
            }  catch (XeroOpsException e) {
                // As in XeroOpsDeleteData, a 404 is not thrown here, so the command still reports
                // success.
                this.hideLog = false;
                this.receiveData(ds, e, rm, con.getReceiveHeaders());
            }  finally {
                XeroOpsLog.logRetryHeaders(ds, con.getReceiveHeaders());
                con.dispose();
            }
            ds.setParam("success", "true");
            ds.setParam("responseXml", rm.getContents());
            ds.finalizeRow();
        }
    }

    /// <summary>
    /// Command that downloads a file's content from the Files API to a local path, to a caller
    /// stream, or as Base64 in the FileData parameter.
    /// </summary>
    internal class XeroOpsDownloadFile : XeroOpsBase, CommandIntface {

        /// <summary>
        /// Returns an empty description.
        /// </summary>
        public string describeIterator() {
            String desc = "";
            return desc;
        }

        /// <summary>
        /// Picks one of three outputs before the request is made; a non-empty DownloadPath wins
        /// over a FileStream, and Base64 is used only when neither is given.
        /// </summary>
        public void execute(DataSet ds) {
            this.init(ds);
            String fileId, downloadPath;
            XStream fileStream;
            if(schematype != SchemaType.FILES){
                throw new XeroOpsException("Xero", "File downloading is only supported in the Files API");
            }
            fileId = Util.toString(ds.getParam("FileId"), "");
            downloadPath = Util.toString(ds.getParam("DownloadPath"), "");
            fileStream = (XStream)ds.getParamObject("stream:FileStream");
            int mode;
            if (!Util.isEmpty(downloadPath)) {
                mode = 0;
            } else if (fileStream != null) {
                mode = 1;
            } else {
                mode = 2;
            }
            
            // Only the path mode sets the SupressAutoCloseStream option on the DataSet's
            // connection, keyed "DownloadFile".
            if (mode == 0) {
                XConnection link = (XConnection)ds.getParamObject("connection");
                link.setResponseControlOption(RCO.SupressAutoCloseStream, "DownloadFile");
            }

            if (Util.isEmpty(fileId)) {
                throw new XeroOpsException("Xero", "A file ID must be provided to download from");
            }

            DataRow echoData = ds.NewRow();
            echoData.setColumns(ds.getColumns());
            this.addDefaultRetryHeaders(echoData);
            XCommand cmd = new XCommand(echoData);
            // The file id is URL-encoded into the Content endpoint path, so ids with reserved
            // characters still form a single path segment.
            cmd.setUrl("https://api.xero.com/files.xro/1.0/Files/" + Util.urlEncode(fileId) + "/Content");
            cmd.setAuthorization(getAuthorization());
            // In stream mode the response goes straight to the caller's stream, so neither the
            // file write nor FileData is done after the request.
            if(mode == 1){
                cmd.setOutputStream(fileStream);
            }
            this.handleConnectionProperties(cmd, "DownloadFile", true);
            XeroLink con = new XeroLink(cmd);
            XMLRetMeta rm = new XMLRetMeta();
            con.result(rm);
            
            try {
                con.executeGet();
                if (mode == 0) {
                    // The writes run after executeGet inside the try block, so they are skipped
                    // when the request fails.
                    IOUtils.writeFile(ds, rm.getData(), downloadPath, 2);
                } else if (mode == 2) {
                    ds.setParam("FileData", Util.toBase64(rm.getData()));
                }
            }  catch (XeroOpsException e) {
                // hideLog is true, so any failed download throws and Success is never set.
                this.hideLog = true;
                this.receiveData(ds, e, rm, con.getReceiveHeaders());
            }  finally {
                XeroOpsLog.logRetryHeaders(ds, con.getReceiveHeaders());
                con.dispose();
            }
            ds.setParam("Success", "true");
            ds.finalizeRow();
        }
    }

    /// <summary>
    /// Command that uploads one file to the Files API as multipart form data and returns the stored
    /// file's metadata as a result row.
    /// </summary>
    internal class XeroOpsUploadFile : XeroOpsBase, CommandIntface, JSONParseScanner {

        /// <summary>
        /// Returns an empty description.
        /// </summary>
        public string describeIterator() {
            String desc = "";
            return desc;
        }

        /// <summary>
        /// Takes the data from a local file, a caller stream or Base64 FileData, in that order of
        /// priority, then sends one multipart POST and maps the JSON reply to columns.
        /// </summary>
        public void execute(DataSet ds) {
            this.init(ds);
            String name, contentType, filename;
            XStream fileStream;
            if(schematype != SchemaType.FILES){
                throw new XeroOpsException("Xero", "File uploading is only supported in the Files API.");
            }
            name = Util.toString(ds.getParam("Name"), "");
            contentType = Util.toString(ds.getParam("ContentType"), "");
            filename = Util.toString(ds.getParam("Filename"), "");
            // A local file sets the SupressAutoCloseStream option on the connection, keyed
            // "UploadFile", before it is opened; Name defaults to the file name from the path.
            if (!Util.isEmpty(filename)) {
                XConnection link = (XConnection)ds.getParamObject("connection");
                link.setResponseControlOption(RCO.SupressAutoCloseStream, "UploadFile");

                fileStream = (XStream)IOUtils.openFile(ds, filename, 2);

                if (Util.isEmpty(name)) {
                    try {
                        name = Util.getFilenameFromPath(filename);
                    } catch (Exception e) {
                        throw new XeroOpsException("Xero", "Could not get value for Name parameter: " + Util.exceptionToString(e), e);
                    }
                }
            } else if (ds.getParamObject("stream:FileStream") != null) {
                fileStream = (XStream)ds.getParamObject("stream:FileStream");
                if(Util.isEmpty(name)){
                    throw new XeroOpsException("Xero", "Name must be set when using FileStream to provide data.");
                }
            } else {
                String fileData = Util.toString(ds.getParam("FileData"), "");
                byte[] fileBytes;
                // With FileData unset, an empty byte array is uploaded; Name is still required.
                if (Util.isEmpty(fileData)) {
                    fileBytes = new byte[] { };
                } else {
                    fileBytes = Util.decodeBase64(fileData);
                }
                fileStream = new XMemoryStream(fileBytes);
                if(Util.isEmpty(name)){
                    throw new XeroOpsException("Xero", "Name must be set when using FileStream to provide data.");
                }
            }
            // When ContentType is unset, it is guessed from Name's extension after lower-casing,
            // so "Report.PDF" gives "application/pdf".
            if (Util.isEmpty(contentType)) {
                contentType = guessContentType(Util.getFileExtension(name).ToLower());
            }

            String apiUrl;
            apiUrl = "https://api.xero.com/files.xro/1.0/Files";
            
            DataRow echoData = ds.NewRow();
            echoData.setColumns(ds.getColumns());
            this.addDefaultRetryHeaders(echoData);
            XCommand cmd = new XCommand(echoData);
            cmd.setUrl(apiUrl);
            cmd.setAuthorization(getAuthorization());
            this.handleConnectionProperties(cmd, "UploadFile", true);
            String fixedMimeDelim = ds.getParam("FixedMimeDelimiter");

            // Without a fixed delimiter the boundary includes the current tick count, so it
            // differs from call to call; FixedMimeDelimiter gives a repeatable boundary.
            if (Util.isEmpty(fixedMimeDelim)) {
                fixedMimeDelim = "EvdeFen.Xero" + Convert.ToString(DateTime.Now.Ticks) + ".EvdeFen.Xero";
            }
            cmd.setContentType("multipart/form-data;boundary=" + fixedMimeDelim);
            
            // The encoder wraps the file stream with the boundary, name and content type, and is
            // passed as the raw upload body, so the data is read as the request is sent.
            Stream body = new XeroFileMultipartEncoder(fileStream, fixedMimeDelim, name, contentType);
            cmd.setRawUpload(body);
            XeroLink con = new XeroLink(cmd);
            XMLRetMeta rm = new XMLRetMeta();
            con.result(rm);
            try {

                con.executePost();
            }  catch (XeroOpsException e) {
                // hideLog is true, so any failed upload throws and the JSON mapping below runs
                // only on a successful reply.
                this.hideLog = true;
                this.receiveData(ds, e, rm, con.getReceiveHeaders());
            }  finally {
                XeroOpsLog.logRetryHeaders(ds, con.getReceiveHeaders());
                con.dispose();
            }
            // Maps fields of the reply JSON to result columns; for example "/User/Name" becomes
            // User_Name and "/Id" becomes FileId.
            JSONMappedTableDef jdecl = new JSONMappedTableDef(ds);
            XHashtable keys=new XHashtable();
            keys.put("/Id", "FileId");
            keys.put("/Name", "Name");
            keys.put("/FolderId", "FolderId");
            keys.put("/MimeType", "MimeType");
            keys.put("/Size", "Size");
            keys.put("/User/Id", "User_Id");
            keys.put("/User/Name", "User_Name");
            keys.put("/User/FirstName", "User_FirstName");
            keys.put("/User/LastName", "User_LastName");
            keys.put("/User/FullName", "User_FullName");
            keys.put("/UpdatedDateUtc", "Updated");
            keys.put("/CreatedDateUtc", "Created");
            jdecl.addKeyMapping(keys);
            jdecl.setScanner(this);
            jdecl.parseJSON(rm.getContents());
        }

        /// <summary>
        /// Because this class names JSONParseScanner again in its base list, this new method, not
        /// the base one, receives the parser callback. It adds a success column with "true" as the
        /// last value of the row, then finalizes the row.
        /// </summary>
        public new void resultDoneHandler(DataSet ds) {
            DataRow dr = ds.CurrentRow();
            dr.Columns().Add("success", dr.Columns().Count);
            dr.Values().Add("true");
            ds.finalizeRow();
        }

        /// <summary>
        /// Maps a lower-case extension with its leading dot to a MIME type; an empty or unknown
        /// extension, or one without the dot, gives application/octet-stream.
        /// </summary>
        private String guessContentType(String extension) {
            String mime;
                if (Util.isEmpty(extension)) {
                mime = "application/octet-stream";
                } else if (extension.Equals(".bmp")) {
                mime = "image/bmp";
                } else if (extension.Equals(".csv")) {
                mime = "text/csv";
                } else if (extension.Equals(".doc")) {
                mime = "application/msword";
                } else if (extension.Equals(".docx")) {
                mime = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                } else if (extension.Equals(".eml")) {
                mime = "message/rfc822";
                } else if (extension.Equals(".gif")) {
                mime = "image/gif";
                } else if (extension.Equals(".jpeg") || extension.Equals(".jpg")) {
                mime = "image/jpeg";
                } else if (extension.Equals(".keynote")) {
                mime = "application/x-iwork-keynote-sffkey";
                } else if (extension.Equals(".msg")) {
                mime = "application/vnd.ms-outlook";
                } else if (extension.Equals(".numbers")) {
                mime = "application/x-iwork-numbers-sffnumbers";
                } else if (extension.Equals(".odf")) {
                mime = "application/vnd.oasis.opendocument.formula";
                } else if (extension.Equals(".ods")) {
                mime = "application/vnd.oasis.opendocument.spreadsheet";
                } else if (extension.Equals(".odt")) {
                mime = "application/vnd.oasis.opendocument.text";
                } else if (extension.Equals(".pages")) {
                mime = "application/x-iwork-pages-sffpages";
                } else if (extension.Equals(".pdf")) {
                mime = "application/pdf";
                } else if (extension.Equals(".png")) {
                mime = "image/png";
                } else if (extension.Equals(".ppt")) {
                mime = "application/vnd.ms-powerpoint";
                } else if (extension.Equals(".pptx")) {
                mime = "application/vnd.openxmlformats-officedocument.presentationml.presentation";
                } else if (extension.Equals(".rar")) {
                mime = "application/x-rar-compressed";
                } else if (extension.Equals(".rtf")) {
                mime = "application/rtf";
                } else if (extension.Equals(".tif") || extension.Equals(".tiff")) {
                mime = "image/tiff";
                } else if (extension.Equals(".txt")) {
                mime = "text/plain";
                } else if (extension.Equals(".xls")) {
                mime = "application/vnd.ms-excel";
                } else if (extension.Equals(".xlsx")) {
                mime = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                } else if (extension.Equals(".zip")) {
                mime = "application/zip";
                } else {
                mime = "application/octet-stream";
            }
            return mime;
        }
    }
}
