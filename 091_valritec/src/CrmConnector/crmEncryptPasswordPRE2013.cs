/*
 * Four IConnectorOperation classes that each log in to a CRM server in a different way and save
 * the result into the execution context. Every Authenticate method follows the same path: it calls
 * Initialize, requires the URL, user and password attributes (throwing CoreException when one is
 * null or empty), and builds ServiceUrl. It then seeds UserName from SoapHelper.GetTimestamps and
 * runs its own login step. Last, it copies ServiceId, TokenSecret, UserName, EncryptedToken and
 * TokenValue into the context and calls Save. SpnegoLoginProvider reads a semicolon-separated
 * token, CrmTicketLogin asks a discovery service for a ticket, FederatedLogin sends a WS-Trust
 * Issue request, and DirectCrmLogin has no login step between validation and saving.
 */
namespace CrmConnector {
	using System;
	using System.Security;
	internal class SpnegoLoginProvider:ConnectorBase,IConnectorOperation {
		/// <summary>
		/// Gets the SPNEGO token into EncryptedToken and sets UserName to its fourth field. The
		/// token must split into exactly five ';'-separated fields. Any exception in the try block
		/// is rethrown as a CoreException prefixed "Failed to login CRM Server:". That includes the
		/// format error thrown inside it, so its message ends up nested in the outer one.
		/// </summary>
		void LoginWithSpnego(IExecutionContext context,string user,string password) {
			// Starts as null so the finally block closes the connection only if it was actually
			// constructed.
			SoapConnection connection=null;
			try {
				var serviceUrl=ServiceUrl + "/XRMServices/2011/Organization.svc";
				var logFile=context.GetAttribute(AttributeName.LogFile);
				var verbosity=AttributeHelper.ParseInt(context.GetAttribute(AttributeName.Verbosity),0);
				var settings=context.CreateAttributes();
				// The user, password and authscheme overrides below go on this new settings
				// object, not on the context's own attributes.
				AttributeHelper.CopyAttributes(context.GetAttributes(),settings,false);
				settings.SetAttr("user",user);
				settings.SetAttr("password",password);
				settings.SetAttr("authscheme","none");
				connection=new SoapConnection(settings);
				connection.SetContentType("application/soap+xml");
				connection.SetUrl(serviceUrl);
				// Each internalconfig value is applied in index order, before the connection is
				// read back for SpnegoSecurityData on the next branch.
				for(var i=0;
				    i < context.GetCount("internalconfig");
				    i++) {
					connection.Config(context.GetValue("internalconfig",i));
				}
				if(AttributeHelper.IsNullOrEmpty(context.GetAttribute(""))) {
					EncryptedToken=connection.Config("SpnegoSecurityData");
				} else {
					// The probe is built from the context's attributes, not from settings, so the
					// user, password and authscheme overrides do not apply to it.
					var probe=new SoapConnection(context.GetAttributes());
					probe.Open();
					EncryptedToken=probe.GetSecurityData();
					probe.Close();
				}
				var recordFile=context.GetAttribute("RecordToFile");
				if(!AttributeHelper.IsNullOrEmpty(recordFile)) {
					// The token is written before the field-count check, so a malformed response
					// is still recorded.
					AttributeHelper.WriteToFile(EncryptedToken,recordFile);
				}
				// Verbosity falls back to the 0 passed to ParseInt, so this message needs an
				// explicit level of 3 or more and a log file.
				if(verbosity >= 3 && logFile != null) {
					var connectionId=context.GetAttribute("connectionid");
					TraceLogger.GetLogger(logFile).Log(3,"[Connection: " + connectionId + "] SPNEGO DATA received.");
				}
				// Example: "a;b;c;d;e" gives five parts and UserName becomes "d". "a;b;c;d" gives
				// four parts and fails the check.
				var parts=AttributeHelper.Split(EncryptedToken,";");
				if(parts.Length != 5) {
					throw ErrorFactory.Create("CoreException","Failed to login CRM Server: unexpected SPNEGO response. This can be caused by invalid connection settings.",new object[0]);
				}
				UserName=parts[3];
			} catch(Exception ex) {
				throw ErrorFactory.Create("CoreException","Failed to login CRM Server: {0}",new object[] { AttributeHelper.GetMessage(ex) });
			} finally {
				if(connection != null) {
					connection.Close();
				}
			}
		}
		/// <summary>
		/// Unlike the other three classes, the organization name goes into ServiceUrl here.
		/// LoginWithSpnego then appends the 2011 Organization.svc path to it.
		/// </summary>
		public void Authenticate(IExecutionContext context) {
			Initialize(context);
			var url=context.GetAttribute(AttributeName.Url);
			if(AttributeHelper.IsNullOrEmpty(url)) {
				throw ErrorFactory.Create("CoreException","The URL attribute is null or empty.",new object[0]);
			}
			ServiceUrl=ConnectorBase.BuildServiceUrl(ConnectorBase.GetOrganizationName(context.GetAttribute(AttributeName.Url),context.GetAttribute(AttributeName.Organization)),url);
			var user=context.GetAttribute(AttributeName.User);
			var password=context.GetAttribute(AttributeName.Password);
			if(AttributeHelper.IsNullOrEmpty(user)) {
				throw ErrorFactory.Create("CoreException","The user attribute is null or empty",new object[0]);
			}
			if(AttributeHelper.IsNullOrEmpty(password)) {
				throw ErrorFactory.Create("CoreException","The password attribute is null or empty",new object[0]);
			}
			var timestamps=SoapHelper.GetTimestamps();
			// This placeholder value is replaced by the token's fourth field when LoginWithSpnego
			// succeeds. If the login fails, its exception ends Authenticate before anything is
			// written or saved.
			UserName=timestamps[1];
			LoginWithSpnego(context,user,password);
			// These writes and Save run only after the login step returns, so a failed login
			// leaves the context unsaved.
			context.SetAttribute(AttributeName.ServiceId,ServiceId);
			context.SetAttribute(AttributeName.TokenSecret,TokenSecret);
			context.SetAttribute(AttributeName.UserName,UserName);
			context.SetAttribute(AttributeName.EncryptedToken,EncryptedToken);
			context.SetAttribute(AttributeName.TokenValue,TokenValue);
			context.Save();
		}
		public SpnegoLoginProvider() {
		}
	}
	internal class DirectCrmLogin:ConnectorBase,IConnectorOperation {
		public void Authenticate(IExecutionContext context) {
			Initialize(context);
			var url=context.GetAttribute(AttributeName.Url);
			if(AttributeHelper.IsNullOrEmpty(url)) {
				throw ErrorFactory.Create("CoreException","The URL attribute is null or empty.",new object[0]);
			}
			// Passing null means no organization name goes into the service URL.
			ServiceUrl=ConnectorBase.BuildServiceUrl(null,url);
			var user=context.GetAttribute(AttributeName.User);
			var password=context.GetAttribute(AttributeName.Password);
			if(AttributeHelper.IsNullOrEmpty(user)) {
				throw ErrorFactory.Create("CoreException","The user attribute is null or empty",new object[0]);
			}
			if(AttributeHelper.IsNullOrEmpty(password)) {
				throw ErrorFactory.Create("CoreException","The password attribute is null or empty",new object[0]);
			}
			// No request is sent between here and Save. The stored values are whatever the base
			// members hold after Initialize, plus this UserName.
			var timestamps=SoapHelper.GetTimestamps();
			UserName=timestamps[1];
			context.SetAttribute(AttributeName.ServiceId,ServiceId);
			context.SetAttribute(AttributeName.TokenSecret,TokenSecret);
			context.SetAttribute(AttributeName.UserName,UserName);
			context.SetAttribute(AttributeName.EncryptedToken,EncryptedToken);
			context.SetAttribute(AttributeName.TokenValue,TokenValue);
			context.Save();
		}
		public DirectCrmLogin() {
		}
	}
	internal class CrmTicketLogin:ConnectorBase,IConnectorOperation {
		/// <summary>
		/// Placeholder {0} is the user, {1} the password and {2} the organization name. Callers
		/// must XML-escape all three before formatting.
		/// </summary>
		static string TicketRequestTemplate="\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\n   <soap:Body>\n      <Execute xmlns=\"http://schemas.microsoft.com/crm/2007/CrmDiscoveryService\">\n         <Request xsi:type=\"RetrieveCrmTicketRequest\">\n            <OrganizationName>{2}</OrganizationName>\n            <UserId>{0}</UserId>\n            <Password>{1}</Password>\n         </Request>\n      </Execute>\n   </soap:Body>\n</soap:Envelope>";
		string GetDiscoveryUrl(string baseUrl) {
			if(!baseUrl.EndsWith("/")) {
				baseUrl=baseUrl + "/";
			}
			var discoveryUrl=baseUrl + "mscrmservices/2007/SPLA/CrmDiscoveryService.asmx";
			return discoveryUrl;
		}
		void RetrieveTicket(string user,string password,string organization) {
			// SecurityElement.Escape turns characters such as <, & and quotes into entities, so
			// credentials cannot break the XML envelope. The body is posted as text/xml to the
			// discovery URL.
			var response=SoapHelper.Post(Settings,null,GetDiscoveryUrl(ServiceUrl),string.Format(TicketRequestTemplate,SecurityElement.Escape(user),SecurityElement.Escape(password),SecurityElement.Escape(organization)),"text/xml");
			var reader=new XPathSecurityReader();
			// The path is registered before Load, and GetValue reads it afterwards. The CrmTicket
			// text is kept as ServiceId.
			reader.AddPath("/Envelope/Body/ExecuteResponse/Response/CrmTicket");
			reader.Load(response);
			ServiceId=reader.GetValue("/Envelope/Body/ExecuteResponse/Response/CrmTicket");
		}
		public void Authenticate(IExecutionContext context) {
			Initialize(context);
			var url=context.GetAttribute(AttributeName.Url);
			if(AttributeHelper.IsNullOrEmpty(url)) {
				throw ErrorFactory.Create("CoreException","The URL attribute is null or empty.",new object[0]);
			}
			ServiceUrl=ConnectorBase.BuildServiceUrl(null,url);
			var user=context.GetAttribute(AttributeName.User);
			var password=context.GetAttribute(AttributeName.Password);
			if(AttributeHelper.IsNullOrEmpty(user)) {
				throw ErrorFactory.Create("CoreException","The user attribute is null or empty",new object[0]);
			}
			if(AttributeHelper.IsNullOrEmpty(password)) {
				throw ErrorFactory.Create("CoreException","The password attribute is null or empty",new object[0]);
			}
			var timestamps=SoapHelper.GetTimestamps();
			UserName=timestamps[1];
			// The organization name is resolved here for the ticket request rather than built into
			// ServiceUrl.
			RetrieveTicket(user,password,ConnectorBase.GetOrganizationName(context.GetAttribute(AttributeName.Url),context.GetAttribute(AttributeName.Organization)));
			context.SetAttribute(AttributeName.ServiceId,ServiceId);
			context.SetAttribute(AttributeName.TokenSecret,TokenSecret);
			context.SetAttribute(AttributeName.UserName,UserName);
			context.SetAttribute(AttributeName.EncryptedToken,EncryptedToken);
			context.SetAttribute(AttributeName.TokenValue,TokenValue);
			context.Save();
		}
		public CrmTicketLogin() {
		}
	}
	internal class FederatedLogin:ConnectorBase,IConnectorOperation {
		/// <summary>
		/// {0} is the escaped username and {1} the escaped password. The formatted fragment becomes
		/// placeholder {2} of the Issue request.
		/// </summary>
		static string UsernameTokenTemplate="\n            <o:UsernameToken u:Id=\"uuid-14bed392-2320-44ae-859d-fa4ec83df57a-1\">\n                <o:Username>{0}</o:Username>\n                <o:Password\n                    Type=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText\">{1}</o:Password>\n            </o:UsernameToken>";
		/// <summary>
		/// Placeholders: {0} and {1} are the Created and Expires timestamps, with "Z" appended by
		/// the template. {2} is the security token XML, {3} a new GUID for the MessageID, {4} the
		/// AppliesTo address (HostUrl) and {5} the To address (the STS URL).
		/// </summary>
		static string IssueRequestTemplate="\n<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\"\n    xmlns:a=\"http://www.w3.org/2005/08/addressing\"\n    xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">\n    <soap:Header>\n        <a:Action soap:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue\n        </a:Action>\n        <a:MessageID>urn:uuid:{3}\n        </a:MessageID>\n        <a:ReplyTo>\n            <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>\n        </a:ReplyTo>\n        <a:To soap:mustUnderstand=\"1\">{5}\n        </a:To>\n        <o:Security soap:mustUnderstand=\"1\"\n            xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">\n            <u:Timestamp u:Id=\"_0\">\n                <u:Created>{0}Z</u:Created>\n                <u:Expires>{1}Z</u:Expires>\n            </u:Timestamp>{2}\n        </o:Security>\n    </soap:Header>\n    <soap:Body>\n        <t:RequestSecurityToken xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">\n            <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">\n                <a:EndpointReference>\n                    <a:Address>{4}</a:Address>\n                </a:EndpointReference>\n            </wsp:AppliesTo>\n            <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue\n            </t:RequestType>\n        </t:RequestSecurityToken>\n    </soap:Body>\n</soap:Envelope>";
		/// <summary>
		/// An empty federationEndpoint sends the username and password straight to the STS inside a
		/// UsernameToken. Otherwise the credentials first go to the federation endpoint, and the
		/// token it returns is embedded instead. ParseSecurityToken then reads the STS response.
		/// </summary>
		void RequestToken(string user,string password,string stsUrl,string federationEndpoint) {
			var timestamps=SoapHelper.GetTimestamps();
			var securityToken="";
			if(AttributeHelper.IsNullOrEmpty(federationEndpoint)) {
				securityToken=string.Format(UsernameTokenTemplate,SecurityElement.Escape(user),SecurityElement.Escape(password));
			} else {
				var trustRequest=new WsTrustRequest();
				// The federation token is requested for the fixed "urn:federation:MicrosoftOnline"
				// scope. Whatever ParseResponse leaves in Token is what the Issue request carries.
				var requestBody=trustRequest.BuildRequest(user,password,"urn:federation:MicrosoftOnline",federationEndpoint);
				var federationResponse=SoapHelper.PostSoap(Settings,null,federationEndpoint,requestBody);
				trustRequest.ParseResponse(federationResponse);
				securityToken=trustRequest.Token;
			}
			var response=SoapHelper.PostSoap(Settings,null,stsUrl,string.Format(IssueRequestTemplate,timestamps[0],timestamps[1],securityToken,Guid.NewGuid().ToString(),HostUrl,stsUrl));
			ParseSecurityToken(response);
		}
		void Login(IExecutionContext context,string user,string password) {
			// The StsEndpoint attribute overrides the default STS, and an empty value falls back
			// to the fixed RST2.srf URL.
			EndpointUrl=context.GetAttribute(AttributeName.StsEndpoint);
			if(AttributeHelper.IsNullOrEmpty(EndpointUrl)) {
				EndpointUrl="https://login.microsoftonline.com/RST2.srf";
			}
			// A HostUrl already taken from UrnAddress in Authenticate is kept. Only when it is
			// still empty is it derived from ServiceUrl.
			if(AttributeHelper.IsNullOrEmpty(HostUrl)) {
				HostUrl=ConnectorBase.GetUrnForCrmUrl(ServiceUrl);
			}
			if(AttributeHelper.IsNullOrEmpty(HostUrl) || AttributeHelper.IsNullOrEmpty(EndpointUrl)) {
				throw ErrorFactory.Create("CoreException","The urnAddress or stsEndpoint could not be obtained.",new object[0]);
			}
			// This is a case-insensitive prefix match. Any endpoint starting with the default URL
			// is used directly as the STS. Any other endpoint is treated as the federation
			// endpoint, and the default URL is then used as the STS.
			if(EndpointUrl.ToLower().StartsWith("https://login.microsoftonline.com/RST2.srf".ToLower())) {
				RequestToken(user,password,EndpointUrl,"");
			} else {
				RequestToken(user,password,"https://login.microsoftonline.com/RST2.srf",EndpointUrl);
			}
		}
		public void Authenticate(IExecutionContext context) {
			Initialize(context);
			var url=context.GetAttribute(AttributeName.Url);
			if(AttributeHelper.IsNullOrEmpty(url)) {
				throw ErrorFactory.Create("CoreException","The URL attribute is null or empty.",new object[0]);
			}
			ServiceUrl=ConnectorBase.BuildServiceUrl(null,url);
			var user=context.GetAttribute(AttributeName.User);
			var password=context.GetAttribute(AttributeName.Password);
			if(AttributeHelper.IsNullOrEmpty(user)) {
				throw ErrorFactory.Create("CoreException","The user attribute is null or empty",new object[0]);
			}
			if(AttributeHelper.IsNullOrEmpty(password)) {
				throw ErrorFactory.Create("CoreException","The password attribute is null or empty",new object[0]);
			}
			var timestamps=SoapHelper.GetTimestamps();
			UserName=timestamps[1];
			// UrnAddress is used only when HostUrl is still empty after Initialize, so a value set
			// by Initialize wins.
			if(AttributeHelper.IsNullOrEmpty(HostUrl) && !AttributeHelper.IsNullOrEmpty(context.GetAttribute(AttributeName.UrnAddress))) {
				HostUrl=context.GetAttribute(AttributeName.UrnAddress);
			}
			Login(context,user,password);
			context.SetAttribute(AttributeName.ServiceId,ServiceId);
			context.SetAttribute(AttributeName.TokenSecret,TokenSecret);
			context.SetAttribute(AttributeName.UserName,UserName);
			context.SetAttribute(AttributeName.EncryptedToken,EncryptedToken);
			context.SetAttribute(AttributeName.TokenValue,TokenValue);
			context.Save();
		}
		public FederatedLogin() {
		}
	}
}
