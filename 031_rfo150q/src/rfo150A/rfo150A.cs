/*
 * Sends Salesforce enterprise SOAP requests (login, create, update, upsert, delete, query,
 * getDeleted) and a bulk job-abort call, and runs an OAuth sign-in, pushing what comes back as
 * output records. SalesforceSoapOperation holds the client, session id and server URL.
 * EnsureSession fills the session from inputs or by calling Login, and it must run before a
 * request uses serverUrl. ExecuteAction builds the body through WriteObject or WriteObjects, adds
 * the session headers and parses the reply. The parser calls kh back once per result record, and
 * kh either collects errors or pushes the record. The operation classes check their inputs, set u
 * and hand off to these shared methods.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Net;
using System.Management;
#pragma warning disable 1591
namespace rfo150A {
	/// <summary>
	/// Base for the SOAP operations. It keeps its client, session id and server URL across calls on
	/// one instance, so a second request on the same object reuses the session instead of logging
	/// in again.
	/// </summary>
	internal class SalesforceSoapOperation : aMW, Ze {
		internal aZt soapClient = null;
		internal string reserved = "";
		internal string sessionId = "";
		internal string serverUrl = "";
		/// <summary>
		/// Holds the "code:message. " error text gathered by kh during the latest ExecuteAction. It
		/// is replaced with a fresh instance before each parse.
		/// </summary>
		internal axx errorMessages = new axx();
		/// <summary>
		/// Read from the throwsoaperrors input on each ExecuteAction. kh checks it, so when it is
		/// false error records are pushed like normal records instead of being collected.
		/// </summary>
		internal bool throwSoapErrors = false;
		internal bool hasSoapErrors = false;

		/// <summary>
		/// Each construction sets the shared static SslOutputs to empty, so any iF text built after
		/// this point gets no SSL output entries appended.
		/// </summary>
		public SalesforceSoapOperation() {
			SslOutputs = "";
			base.K(false);
		}

		/// <summary>
		/// Uses the user and password inputs to run the SOAP login, and stores serverUrl and
		/// sessionId from the first parsed result record. Every failure path ends in the single
		/// LoginException thrown at the end, with the message chosen along the way.
		/// </summary>
		internal void Login(aRy b) {
			string error = null;
			if (this.soapClient == null) {
				this.soapClient = new aZt(b);
			}
			string user = b.uN("user");
			string password = b.uN("password");
			// The access token, when given, is appended to the password text rather than sent as a
			// separate field, so the login call carries the password and token joined together.
			if (!aBo.iU(b.uN("accesstoken"))) {
				password += b.uN("accesstoken");
			}
			// Both user and the combined password must pass the check, or no request is made and
			// the "must provide a user and password" error is thrown.
			if (!aBo.iU(user) && !aBo.iU(password)) {
				this.soapClient.l("username", user);
				this.soapClient.l("password", password);
				this.soapClient.s("login");
				this.soapClient.G("urn:enterprise.soap.sforce.com");
				this.soapClient.j(b.uN("loginurl"));
				this.soapClient.V("/soapenv:Envelope/soapenv:Body/loginResponse/result");
				this.soapClient.c();
				string response = this.soapClient.B();

				// The fault paths are mapped next to the success paths, so a SOAP fault still
				// produces a record, with errorcode set, instead of an empty result.
				leH parser = new leH(b);
				aIp mappings = new aIp();
				mappings.B("/soapenv:Envelope/soapenv:Body/loginResponse/result/sessionId", "sessionid");
				mappings.B("/soapenv:Envelope/soapenv:Body/loginResponse/result/serverUrl", "serverUrl");
				mappings.B("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultcode", "errorcode");
				mappings.B("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultstring", "exceptionMessage");
				parser.x(mappings, new aIZ<string>(), false);
				parser.d(response);
				aIZ<aso> records = parser.s();
				// When no record is parsed at all, neither a result nor a fault was found at the
				// mapped paths, and this is reported as a bad login URL.
				if (records.y() > 0) {
					aso record = records.I(0);
					if (record.vS("errorcode") != null) {
						error = record.vS("exceptionMessage");
					} else {
						serverUrl = record.vS("serverurl");
						sessionId = record.vS("sessionid");
					}
				} else {
					error = "Unable to login. Please check the Login Url.";
				}

				// Copies state from the client into the inherited a and l members before calling A
				// on the client. ExecuteAction repeats the same three steps after its own request.
				this.a = this.soapClient.f();
				l = this.soapClient.U();
				this.soapClient.A();
			} else {
				error = "Login failed: You must provide a user and password to login.";
			}
			if (error != null) {
				throw aZW.c("LoginException", error);
			}
		}

		/// <summary>
		/// Dispatches on the exact, case-sensitive action string. Each branch sets the operation
		/// name and the body, and records the result path used later for parsing. An unknown action
		/// throws SoapException before any request is made. Session and AllOrNone headers are added
		/// after the branch, then the request runs and the reply is parsed record by record through
		/// kh.
		/// </summary>
		public void ExecuteAction(aRy b, string action, string objectName) {
			EnsureSession(b);

			this.soapClient.G("urn:enterprise.soap.sforce.com");
			this.soapClient.m("");
			this.soapClient.j(serverUrl);
			string headers;
			string resultPath = null;
			bool multipleRows = false;
			string[] fields;
			// multipleRows becomes true as soon as any new:* field reports a count above zero.
			// That choice decides between the one-row WriteObject and the per-row WriteObjects.
			if (action.Equals("add")) {
				fields = b.uS().vp("new:*");
				for (int r = 0; r < fields.Length; r++) {
					if (b.uM(fields[r]) > 0) {
						multipleRows = true;
						break;
					}
				}
				this.soapClient.s("create");
				if (multipleRows) {
					this.WriteObjects(b, objectName);
				} else {
					WriteObject(b, objectName);
				}
				resultPath = "/soapenv:Envelope/soapenv:Body/createResponse/result";
			} else if (action.Equals("update")) {
				this.soapClient.s("update");
				// Exactly one id takes the single-object path, with the Id written before the
				// fields. Zero or several ids go to WriteObjects, which checks several ids against
				// the row count.
				if (b.uM("id") == 1) {
					this.soapClient.E("<ns:Id>" + b.uN("id") + "</ns:Id>");
					WriteObject(b, objectName);
				} else {
					this.WriteObjects(b, objectName);
				}
				resultPath = "/soapenv:Envelope/soapenv:Body/updateResponse/result";
			} else if (action.Equals("upsert")) {
				fields = b.uS().vp("new:*");
				for (int r = 0; r < fields.Length; r++) {
					if (b.uM(fields[r]) > 0) {
						multipleRows = true;
						break;
					}
				}
				this.soapClient.s("upsert");
				// The upsert key column comes from the externalidcolumn input and is passed to the
				// client with "externalIDFieldName" alongside the body.
				this.soapClient.j("externalIDFieldName", b.uN("externalidcolumn"));
				if (multipleRows) {
					this.WriteObjects(b, objectName);
				} else {
					WriteObject(b, objectName);
				}
				resultPath = "/soapenv:Envelope/soapenv:Body/upsertResponse/result";
			} else if (action.Equals("delete")) {
				this.soapClient.s("delete");
				// Adds one ids parameter per id value, in input order. With no ids the loop adds
				// none and the delete is still sent.
				for (int r = 0; r < b.uM("id"); r++) {
					this.soapClient.l("ids", b.gM("id", r));
				}
				resultPath = "/soapenv:Envelope/soapenv:Body/deleteResponse/result";
			} else if (action.Equals("query")) {
				this.soapClient.s("query");
				// A non-blank batchsize adds a QueryOptions block to the existing headers. The
				// session header is appended later, so both end up in the same header text.
				if (!aBo.iU(b.uN("batchsize"))) {
					headers = this.soapClient.P();
					headers += "<QueryOptions><batchSize>" + b.uN("batchsize") + "</batchSize></QueryOptions>";
					this.soapClient.P(headers);
				}
				this.soapClient.l("queryString", b.uN("query"));
				resultPath = "/soapenv:Envelope/soapenv:Body/queryResponse/result/records";
			} else if (action.Equals("getDeleted")) {
				this.soapClient.s("getDeleted");
				this.soapClient.l("sObjectType", objectName);
				this.soapClient.l("startDate", b.uN("startdate"));
				this.soapClient.l("endDate", b.uN("enddate"));
				resultPath = "/soapenv:Envelope/soapenv:Body/getDeletedResponse/result/deletedRecords";
			} else {
				throw aZW.c("SoapException", "Invalid action type.");
			}
			this.soapClient.d("urn:enterprise.soap.sforce.com");
			headers = this.soapClient.P();
			// The session id is concatenated into the header as is. EnsureSession must already
			// have set sessionId, either from the inputs or from Login.
			headers += "<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" + sessionId + "</sessionId></SessionHeader>";
			// The AllOrNoneHeader is added only when the AllOrNone input is non-blank and
			// aBo.P(..., false) gives true for it. The same call supplies the value written into
			// the element.
			if (!aBo.iU(b.uN("AllOrNone")) && aBo.P(b.uN("AllOrNone"), false)) {
				headers += "<AllOrNoneHeader><allOrNone>" + aBo.P(b.uN("AllOrNone"), false) + "</allOrNone></AllOrNoneHeader>";
			}
			this.soapClient.P(headers);

			this.soapClient.c();
			string response = this.soapClient.B();
			// The error state is reset before parsing because kh adds to errorMessages and sets
			// hasSoapErrors for each failing record.
			errorMessages = new axx();
			hasSoapErrors = false;
			throwSoapErrors = aBo.P(b.uN("throwsoaperrors"), true);
			leH parser = new leH(b);
			// Registers this object with the parser so kh runs for each record found under
			// resultPath.
			parser.c(this);
			parser.I(response, null, resultPath, true);
			// Errors gathered across all records are thrown together as one aBy after parsing
			// ends. With throwsoaperrors false nothing is collected, so nothing is thrown.
			if (hasSoapErrors && throwSoapErrors) {
				throw new aBy(errorMessages.ToString());
			}
			this.a = this.soapClient.f();
			l = this.soapClient.U();
			this.soapClient.A();
		}

		/// <summary>
		/// Per-record callback from the parser. A record with errors_statuscode is folded into
		/// errorMessages instead of being pushed. For example, code CODE with message msg adds
		/// "CODE:msg. ", and code CODE with a blank message adds "CODE. ". Any other record, or
		/// every record when throwSoapErrors is false, is pushed through b.ui().
		/// </summary>
		public void kh(aRy b) {
			aso record = b.ut();
			string statusCode = record.vS("errors_statuscode");
			if (statusCode != null && throwSoapErrors) {
				hasSoapErrors = true;
				errorMessages.vo(statusCode);
				string message = record.vS("errors_message");
				if (!aBo.iU(message)) {
					errorMessages.vo(":").vo(message);
				}
				errorMessages.vo(". ");
			} else {
				b.ui();
			}
		}

		/// <summary>
		/// Writes one sObjects element typed by objectType from the first value of each new:*
		/// input. Blank values go into fieldsToNull, and the other values are written as elements
		/// named after the field.
		/// </summary>
		public void WriteObject(aRy b, string objectType) {
			this.soapClient.x("sObjects", "xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:" + objectType + "' xmlns:ns='urn:sobject.enterprise.soap.sforce.com'>");

			string[] fields = b.uS().vp("new:*");
			for (int j = 0; j < fields.Length; j++) {
				string field = fields[j];
				// 4 is the length of the "new:" prefix, so the element name starts just past it.
				// For example, "new:Phone" gives Phone.
				if (aBo.iU(b.uN(field))) {
					this.soapClient.E("<ns:fieldsToNull>" + aBo.ic(axt.m(field, 4)) + "</ns:fieldsToNull>");
				} else {
					this.soapClient.E("<ns:" + aBo.ic(axt.m(field, 4)) + ">" + aBo.Ls(b.uN(field)) + "</ns:" + aBo.ic(axt.m(field, 4)) + ">");
				}
			}
			// A non-blank fileData is written straight into the Body element. Otherwise the file
			// input, when set, is read and written as base64. With neither set, no Body is
			// written.
			if (aBo.iU(b.uN("fileData"))) {
				if (!aBo.iU(b.uN("file"))) {
					this.soapClient.E("<ns:Body>" + this.ReadFileAsBase64(b, b.uN("file")) + "</ns:Body>");
				}
			} else {
				this.soapClient.E("<ns:Body>" + b.uN("fileData") + "</ns:Body>");
			}
		}

		/// <summary>
		/// Writes one sObjects element per row, where the row count is the largest value count
		/// across the new:* inputs. The last element is left open until after the Body is written,
		/// so Body sits inside it.
		/// </summary>
		public void WriteObjects(aRy b, string objectType) {
			string[] fields = b.uS().vp("new:*");
			int rowCount = 0;
			// Example: new:Name with 3 values and new:Phone with 2 gives rowCount 3. The third row
			// then skips Phone through the check below.
			for (int k = 0; k < fields.Length; k++) {
				if (b.uM(fields[k]) > rowCount) {
					rowCount = b.uM(fields[k]);
				}
			}
			bool writeIds = false;
			// More than one id must match rowCount exactly, or QueryException is thrown. A single
			// id, or none, writes no Id elements here.
			if (b.uM("id") > 1 && b.uM("id") == rowCount) {
				writeIds = true;
			} else if (b.uM("id") > 1 && b.uM("id") != rowCount) {
				throw aZW.c("QueryException", "The number of input rows does not match the number of input id's! Please make sure that there is an id for each updated row.");
			}
			for (int row = 0; row < rowCount; row++) {
				this.soapClient.E("<sObjects xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:" + objectType + "' xmlns:ns='urn:sobject.enterprise.soap.sforce.com'>");
				if (writeIds) {
					this.soapClient.E("<ns:Id>" + b.gM("id", row) + "</ns:Id>");
				}
				for (int k = 0; k < fields.Length; k++) {
					// Skips fields that have fewer values than the current row index needs, so
					// short inputs do not cause out-of-range lookups.
					if (b.uM(fields[k]) <= row) {
						continue;
					}
					string field = fields[k];
					if (aBo.iU(b.gM(field, row))) {
						// A blank value is sent as fieldsToNull only when the matching null:<name>
						// input has a value at this row equal to "true". Otherwise the field is
						// left out of the row.
						if (b.uM("null:" + axt.m(field, 4)) > row && !aBo.iU(b.gM("null:" + axt.m(field, 4), row)) && b.gM("null:" + axt.m(field, 4), row).Equals("true")) {
							this.soapClient.E("<ns:fieldsToNull>" + aBo.ic(axt.m(field, 4)) + "</ns:fieldsToNull>");
						}
					} else {
						this.soapClient.E("<ns:" + aBo.ic(axt.m(field, 4)) + ">" + aBo.Ls(b.gM(field, row)) + "</ns:" + aBo.ic(axt.m(field, 4)) + ">");
					}
				}
				// Every row except the last is closed here. The last one is closed at the end,
				// after the Body.
				if (row < rowCount - 1) {
					this.soapClient.E("</sObjects>");
				}
			}
			if (aBo.iU(b.uN("fileData"))) {
				if (!aBo.iU(b.uN("file"))) {
					this.soapClient.E("<ns:Body>" + this.ReadFileAsBase64(b, b.uN("file")) + "</ns:Body>");
				}
			} else {
				this.soapClient.E("<ns:Body>" + b.uN("fileData") + "</ns:Body>");
			}
			// With zero rows no opening tag was written, so no closing tag is added.
			if (rowCount > 0) {
				this.soapClient.E("</sObjects>");
			}
		}

		/// <summary>
		/// Reads the file through aBo.U and base64-encodes the bytes with Convert.ToBase64String.
		/// This output is what goes into the Body element.
		/// </summary>
		public string ReadFileAsBase64(aRy b, string file) {
			byte[] data = aBo.U(b, file);
			string encoded = System.Convert.ToBase64String(data);
			return encoded;
		}

		/// <summary>
		/// Makes sure sessionId and serverUrl are set before a request. A session already held on
		/// this instance is kept. If not, the sessionid and serverurl inputs are used when both are
		/// non-blank, and Login runs when either is blank.
		/// </summary>
		protected internal void EnsureSession(aRy b) {
			if (this.soapClient == null) {
				this.soapClient = new aZt(b);
			}
			bool hasSession = !aBo.iU(sessionId) && !aBo.iU(serverUrl);
			// Login is chosen whenever either of the sessionid and serverurl inputs fails the
			// blank check. So the else branch runs only when both are given, and its two checks
			// repeat that test after assigning.
			if (!hasSession && (aBo.iU(b.uN("sessionid")) || aBo.iU(b.uN("serverurl")))) {
				Login(b);
			} else if (!hasSession) {
				serverUrl = b.uN("serverurl");
				sessionId = b.uN("sessionid");
				if (aBo.iU(sessionId)) {
					throw aZW.c("LoginException", "Server URL or Session ID are not defined.");
				}
				if (aBo.iU(serverUrl)) {
					throw aZW.c("LoginException", "Server URL or Session ID are not defined.");
				}
			}

			// A is called on the client on every path, including after Login, which has already
			// called it.
			this.soapClient.A();
		}

		protected internal void PushXmlRecords(aRy b, pp xml, string path) {
			this.PushXmlElements(b, xml, path, path, "");
		}

		/// <summary>
		/// Walks the children of path. A child that has its own children is recursed into. A leaf
		/// is pushed as an output field named prefix plus xml.l(). When the walk is back at the
		/// recordPath depth, the fields gathered so far are pushed as one record.
		/// </summary>
		protected internal void PushXmlElements(aRy b, pp xml, string path, string recordPath, string prefix) {
			xml.l(path);
			// nested compares the last-slash position in xml.q() with that in recordPath. When it
			// is true, child prefixes take on the value from xml.l() plus an underscore, so deeper
			// leaves get keys like parent_leaf.
			bool nested = xml.q().LastIndexOf("/") >= recordPath.LastIndexOf("/");
			int childCount = xml.n();
			for (int r = 0; r < childCount; r++) {
				// Children are addressed by 1-based position, as "/[1]", "/[2]" and so on.
				// xml.l(path) runs again after each child so the next lookup starts from the
				// parent.
				xml.l(path + "/[" + (r + 1) + "]");
				if (xml.n() > 0) {
					string childPrefix = prefix;
					if (nested) {
						childPrefix += xml.l() + "_";
					}
					this.PushXmlElements(b, xml, path + "/[" + (r + 1) + "]", recordPath, childPrefix);
				} else {
					b.gN(prefix + xml.l(), xml.O());
				}
				xml.l(path);
			}
			// This fires only when the depth matches recordPath, so inner recursive levels add
			// fields without ending the record.
			if (xml.q().LastIndexOf("/") == recordPath.LastIndexOf("/")) {
				b.ui();
			}
		}

		/// <summary>
		/// Shared text appended to each iF description that uses it, listing the SSL outputs. It is
		/// static, so the constructor's reset affects all subclasses.
		/// </summary>
		public static string SslOutputs = "<output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />";
	}

	/// <summary>
	/// Aborts a bulk job by sending a jobInfo body with state Aborted to the job's async URL. The
	/// job id comes from the id input, and the session header uses sessionId. The returned jobInfo
	/// XML is pushed as one record.
	/// </summary>
	internal class SalesforceAbortJobOperation : SalesforceSoapOperation, va {
		public string iF() {
			// Describes the inputs and outputs of the operation to its host, ending with the
			// shared SSL outputs.
			string info = "<rsb:info desc='Aborts a job. When a job is aborted, no more records are processed. Changes to data may already have been committed and aren&apos;t rolled back.'><ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='id' desc='The id of the job.' required='true' /><output name='done' desc='Boolean that indicates if all of the records have been returned. If false, the querylocator value can be passed to subsequent calls to &apos;salesforceQueryMore&apos;.' /><output name='querylocator' desc='Server-side query identifier for calls to &apos;salesforceQueryMore&apos;. Use this value for the first call to &apos;salesforceQueryMore&apos;.' /><output name='totalrecords' desc='The total number of records matching the query.' /><output name='*' desc='Further output varies dependent upon the query.' />" + SalesforceSoapOperation.SslOutputs + "</rsb:info>";
			return info;
		}

		public void hF(aRy b) {
			if (aBo.c()) {
				aBo.yZ(b, null);
			}
			this.u = b;
			string jobId = this.u.uN("id");
			// Runs after u is set and before the URL is built, because the URL is derived from
			// serverUrl, which EnsureSession fills.
			EnsureSession(b);
			string body = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><jobInfo xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\"><state>Aborted</state></jobInfo>";

			lee http = new lee(b.uS());
			try {
				http.j(body);
				http.y("1.0");
				http.m("application/xml; charset=UTF-8");
				http.w("X-SFDC-Session", sessionId);
				string url = axt.m(serverUrl, 0, serverUrl.IndexOf("/Soap/")) + "/async/" + axt.m(serverUrl, serverUrl.IndexOf("/c/") + 3, serverUrl.LastIndexOf("/")) + "/job/" + jobId;
				string response = http.T(url);
				pp xml = new pp();
				xml.H(response);
				this.PushXmlRecords(b, xml, "/jobInfo");
			}
			finally {
				http.c();
			}
		}
	}

	/// <summary>
	/// Validates that objectname is given, then runs ExecuteAction with the add action. Rows come
	/// from the new:* and null:* inputs, and the results are pushed through kh.
	/// </summary>
	internal class SalesforceAddOperation : SalesforceSoapOperation, va {
		public string iF() {
			string info = "<rsb:info desc='Generic add applicable to all objects in your Salesforce account.'><ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='objectname' desc='Name of the object to be updated (i.e. Account, Campaign, Event, etc.).' required='true'/><input name='new:*' desc='Field values for the new entry.'/><input name='null:*' desc='Null values for new entries. Since these can be input as arrays, we need a separate input for values that are null so that we can distinguish between ones that are being set to empty and ones that are not input in the first place.'/><input name='throwsoaperrors' desc='Boolean indicating if soap errors should be checked for and thrown. It is best to set this to false when multiple entities are added since some may be inserted without error and some may error.' values='true,false'/><input name='allornone' desc='An optional header indicating if you would like all items in the request to fail if even one fails.' default='false'/><output name='id' desc='ID of the object created.' /><output name='success' desc='True if the object was created, false otherwise.' />" + SalesforceSoapOperation.SslOutputs + "</rsb:info>";
			return info;
		}

		public void hF(aRy b) {
			if (aBo.c()) {
				aBo.yZ(b, null);
			}
			// The objectname check runs before u is set and before any session or network work, so
			// a missing name fails fast with QueryException.
			if (aBo.iU(b.uN("objectname"))) {
				throw aZW.c("QueryException", "The 'objectname' input attribute must be specified.");
			}
			this.u = b;
			this.ExecuteAction(b, "add", b.uN("objectname"));
		}
	}

	/// <summary>
	/// Runs the OAuth 2.0 sign-in and pushes the token parameters. It then asks the identity URL
	/// for the enterprise endpoint and pushes it as oauthserverurl, along with an ExpiresIn value
	/// in seconds. It keeps no session state and does not derive from SalesforceSoapOperation.
	/// </summary>
	internal class SalesforceOAuthOperation : va {
		public string iF() {
			// Describes the OAuth inputs. loginurl is read in hF but is not listed here.
			string info = "<rsb:info desc='Authenticate to Salesforce service. Gets the XAuth Token and Secret key associated with the User and Password provided.'><ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/><input name='callbackurl' desc='The callback url of the salesforce app, this must match the value in the Callback URL field in the remote access application definition exactly.' required='true'/><input name='oauth_client_id'     desc='The consumer key for your salesforce app.' required='true'/><input name='oauth_client_secret' desc='The consumer secret key for your salesforce app.' required='true'/><input name='scope'           desc='The specific permissions request from the user. Refer to: http://help.salesforce.com/help/doc/en/remoteaccess_oauth_scopes.htm'/><input name='state'           desc='Any value that you wish to be sent with the callback.'/><input name='api_version'     desc='The version of salesforce api.' default='29.0'/><input name='verifier'        desc='The verifier code.'/><input name='authmode'        desc='The mode to get auth request.' values='APP,WEB' def='APP'/><input name='sessiontimeout'  desc='The Session Timeout defined in the salesforce Security Controls in minutes.' values='15,30,60,120,240,480,720' default='120' /><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/></rsb:info>";
			return info;
		}

		public void hF(aRy b) {
			string loginUrl = b.uN("loginurl");
			aZQ oauth = aZQ.lh(b);
			oauth.c(b.uN("oauth_client_id"));
			oauth.j(b.uN("oauth_client_secret"));
			oauth.G(b.uN("callbackurl"));
			oauth.O("2.0");
			// A loginurl containing test.salesforce.com, checked case-insensitively, selects the
			// test token and authorize endpoints. Anything else, including a blank loginurl, uses
			// the login endpoints.
			if (!aBo.iU(loginUrl) && loginUrl.ToLower().Contains("test.salesforce.com")) {
				oauth.l("https://test.salesforce.com/services/oauth2/token");
				oauth.w("https://test.salesforce.com/services/oauth2/authorize");
			} else {
				oauth.l("https://login.salesforce.com/services/oauth2/token");
				oauth.w("https://login.salesforce.com/services/oauth2/authorize");
			}
			oauth.ld("Salesforce Authorization Successful!");
			oauth.lG("Salesforce Authorization Failed!");
			// The authmode is compared against "web" and "app" through axt.f. scope and state are
			// added only in app mode. A value matching neither skips aZB.s entirely.
			string authMode = aBo.yy(b.uN("authmode"), "App");
			if (axt.f(authMode, "web")) {
				aZB.s(oauth, b, true, 0);
			} else if (axt.f(authMode, "app")) {
				string scope = b.uN("scope");
				if (!aBo.iU(scope)) {
					oauth.c().B("scope", scope);
				}
				string state = b.uN("state");
				if (!aBo.iU(state)) {
					oauth.c().B("state", state);
				}
				aZB.s(oauth, b, true, 1);
			}
			// Each parameter from the exchange is pushed under its own name, except refresh_token,
			// matched case-insensitively, which is pushed as oauthrefreshtoken.
			aIp parameters = oauth.c();
			aIU keys = parameters.m();
			while (keys.uM()) {
				object key = keys.ua();
				if (key.ToString().ToLower().Equals("refresh_token")) {
					b.gN("oauthrefreshtoken", parameters.w(key).ToString());
				} else {
					b.gN(key.ToString(), parameters.w(key).ToString());
				}
			}
			b.gN("oauthaccesstoken", oauth.w());
			lee http = new lee(b.uS());
			try {
				http.w("Authorization", "OAuth " + oauth.w());
				// The "id" parameter must be present after the exchange, because its value is the
				// URL fetched with the OAuth Authorization header.
				string identity = http.B(parameters.w("id").ToString());
				pI json = new pI();
				json.B(true);
				json.x(identity);
				json.R("/json/urls/enterprise");
				string enterpriseUrl = json.U();
				if (!aBo.iU(enterpriseUrl)) {
					// A quoted value is cut to the span inside the quotes. For "abc", the length
					// is 5, so indices 1 and 4 bound abc. A value of two characters or fewer is
					// left as is.
					if (enterpriseUrl.Length > 2 && enterpriseUrl.StartsWith("\"") && enterpriseUrl.EndsWith("\"")) {
						enterpriseUrl = axt.m(enterpriseUrl, 1, enterpriseUrl.Length - 1);
					}
					string apiVersion = b.uN("api_version");
					// A blank api_version falls back to 29.0, and that value replaces the
					// {version} placeholder in the enterprise URL.
					if (aBo.iU(apiVersion)) {
						apiVersion = "29.0";
					}
					enterpriseUrl = enterpriseUrl.Replace("{version}", apiVersion);
					b.gN("oauthserverurl", enterpriseUrl);
				}
				// sessiontimeout is read with 120 as the fallback and converted from minutes to
				// seconds, so 120 becomes 7200 for ExpiresIn. All fields set so far are then
				// pushed as one record.
				int sessionTimeout = aBo.O(b.uN("sessiontimeout"), 120);
				b.gN("ExpiresIn", aBo.iw(sessionTimeout * 60));
				b.ui();
			}
			finally {
				http.c();
			}
		}
	}
}
#pragma warning restore 1591
