/*
 * Client for SharePoint's classic SOAP web services that stores connection settings, chooses an
 * authentication mode and attaches the matching cookies before each service call. Callers fill the
 * shared XmlBuilder fields through setters such as SetSiteUrl, SetUsername and SetAuthMode, or
 * through named string properties routed by HandleRequest. ExecuteServiceRequest then checks the
 * site URL, builds the service address, runs EnsureFormBasedCookies and EnsureSecurityCookies, and
 * hands off to the base class. When cookies are missing, AcquireFormBasedCookies posts a Login
 * SOAP call, while AcquireSecurityTokens runs a token exchange whose final request to the site
 * yields the cookies kept in SecurityCookies. Initialize sets the relative endpoint paths and the
 * default field list and clears all cached cookies.
 */
using System;

namespace XmlDataProvider {
	internal partial class SharePointOnlineClient : SharePointClientBase {
		/// <summary>
		/// Set to true by Initialize.
		/// </summary>
		protected internal bool IsInitialized;
		/// <summary>
		/// SetAuthMode leaves at most one of IsFormBasedAuth and IsOnlineAuth true, but the
		/// "FormBasedAuth" and "SPOnlineAuth" properties can set them independently; GetAuthType
		/// checks the form-based flag first.
		/// </summary>
		protected internal bool IsFormBasedAuth;
		protected internal bool IsOnlineAuth;
		/// <summary>
		/// Chooses the federated branch in AcquireSecurityTokens; it is changed only by the
		/// "SPOnlineSSO" property and cleared by Initialize.
		/// </summary>
		protected internal bool IsSingleSignOn;
		/// <summary>
		/// Defaults to 4 in the constructor and is read and written through the
		/// "SPOnlineADFSAuthScheme" property.
		/// </summary>
		protected internal int AdfsAuthScheme;

		/// <summary>
		/// Cleared in the constructor. When it is still empty at token time, AcquireSecurityTokens
		/// fills it from GetStsUrl by host; once non-empty, that value is reused on later
		/// acquisitions until "SPOnlineSTS" replaces it.
		/// </summary>
		protected internal XmlBuilder StsEndpoint = new XmlBuilder();
		/// <summary>
		/// When non-empty, the realm lookup in the single sign-on branch sends "dummy@" plus this
		/// domain instead of the real user name.
		/// </summary>
		protected internal XmlBuilder SsoDomain = new XmlBuilder();
		protected internal XmlBuilder RecordBuffer = new XmlBuilder();
		/// <summary>
		/// Comma-separated field names, "Title,ID,Created" after Initialize, which BuildViewFields
		/// turns into FieldRef elements.
		/// </summary>
		protected internal XmlBuilder IncludedFields = new XmlBuilder();
		/// <summary>
		/// Paths relative to SiteUrl, set by Initialize; AcquireFormBasedCookies appends
		/// AuthenticationEndpoint to the site URL.
		/// </summary>
		protected internal XmlBuilder ListsEndpoint = new XmlBuilder();
		protected internal XmlBuilder ViewsEndpoint = new XmlBuilder();
		protected internal XmlBuilder WebsEndpoint = new XmlBuilder();
		protected internal XmlBuilder UserGroupEndpoint = new XmlBuilder();
		protected internal XmlBuilder AdminEndpoint = new XmlBuilder();
		protected internal XmlBuilder WorkflowEndpoint = new XmlBuilder();
		protected internal XmlBuilder SpSearchEndpoint = new XmlBuilder();
		protected internal XmlBuilder SearchEndpoint = new XmlBuilder();
		protected internal XmlBuilder CopyEndpoint = new XmlBuilder();
		protected internal XmlBuilder VersionsEndpoint = new XmlBuilder();
		protected internal XmlBuilder PermissionsEndpoint = new XmlBuilder();
		protected internal XmlBuilder AuthenticationEndpoint = new XmlBuilder();
		protected internal XmlBuilder Username = new XmlBuilder();		// username 
		protected internal XmlBuilder Password = new XmlBuilder();		// password 
		protected internal XmlBuilder SiteUrl = new XmlBuilder();		// server url
		/// <summary>
		/// Set through the "SiteURL" property. When non-empty, ExecuteServiceRequest uses it as the
		/// whole request address and ignores the service path.
		/// </summary>
		protected internal XmlBuilder TargetSiteUrl = new XmlBuilder();		// site url
		/// <summary>
		/// Holds name=value pairs joined by ';', rebuilt at the end of AcquireSecurityTokens; an
		/// empty value makes EnsureSecurityCookies start a new acquisition.
		/// </summary>
		protected internal XmlBuilder SecurityCookies = new XmlBuilder();		// SharePoint online cookies
		/// <summary>
		/// Filled from the token response's lifetime.expires value, or replaced under the
		/// "isofflinetestrequest" setting.
		/// </summary>
		protected internal XmlBuilder SecurityCookiesExpires = new XmlBuilder();		// SharePoint online cookies expires time
		/// <summary>
		/// Holds one name=value pair chosen by AcquireFormBasedCookies.
		/// </summary>
		protected internal XmlBuilder FormBasedCookies = new XmlBuilder();		// Form-based cookies 
		protected internal XmlBuilder Realm = new XmlBuilder();
		private bool parseCustomResponse;
		/// <summary>
		/// Passed to sb in GetTokenTimestamps to move the Expires stamp away from the Created
		/// stamp.
		/// </summary>
		private int tokenLifetime;
		/// <summary>
		/// Cached copy of the last value given to SetTransferredDataLimit; the
		/// "TransferredDataLimit" property getter reads eeg from the base instead of this field.
		/// </summary>
		private long transferredDataLimit;

		/// <summary>
		/// Endpoint paths and the field list stay empty here; Initialize fills them.
		/// </summary>
		public SharePointOnlineClient(object owner) : base(owner) {
			AdfsAuthScheme = 4;
			parseCustomResponse = false;
			IsFormBasedAuth = false;
			StsEndpoint.E();
			tokenLifetime = 5;
			transferredDataLimit = 0L;
		}

		/// <summary>
		/// Flags are assigned directly rather than through SetOnlineAuth and SetFormBasedAuth, so
		/// the d calls those setters make do not happen here. Calling it again discards cached
		/// cookies, and the next secured call then has to log in again.
		/// </summary>
		public virtual void Initialize() {
			IsInitialized = true;
			IsOnlineAuth = false;
			IsSingleSignOn = false;
			IsFormBasedAuth = false;
			IncludedFields.w("Title,ID,Created");
			WebsEndpoint.w("_vti_bin/Webs.asmx");
			ListsEndpoint.w("_vti_bin/Lists.asmx");
			ViewsEndpoint.w("_vti_bin/Views.asmx");
			UserGroupEndpoint.w("_vti_bin/UserGroup.asmx");
			AdminEndpoint.w("_vti_adm/Admin.asmx");
			WorkflowEndpoint.w("_vti_bin/Workflow.asmx");
			SpSearchEndpoint.w("_vti_bin/spsearch.asmx");
			SearchEndpoint.w("_vti_bin/search.asmx");
			CopyEndpoint.w("_vti_bin/copy.asmx");
			VersionsEndpoint.w("_vti_bin/versions.asmx");
			PermissionsEndpoint.w("_vti_bin/permissions.asmx");
			AuthenticationEndpoint.w("_vti_bin/authentication.asmx");
			SecurityCookies.E();
			SecurityCookiesExpires.E();
			FormBasedCookies.E();
			RecordBuffer.E();
		}

		/// <summary>
		/// The base eei call comes first; only then are the stored username and password passed
		/// down through SetLoginUser and SetLoginPassword.
		/// </summary>
		public void ApplyCredentials() {
			base.eei();

			SetLoginUser(Username.P());
			SetLoginPassword(Password.P());
		}

		public long GetTransferredDataLimit() {
			long limit = transferredDataLimit;
			return limit;
		}

		/// <summary>
		/// The long is cast to int for R, so a value past the int range wraps in an unchecked
		/// context, for example 2147483648 becomes -2147483648, while the field keeps the full
		/// value.
		/// </summary>
		public void SetTransferredDataLimit(long limit) {
			transferredDataLimit = limit;
			R((int)limit);
		}

		/// <summary>
		/// These setters only store text in the builders. Nothing reaches the base class until
		/// ApplyCredentials or BuildSoapEnvelope passes the values down.
		/// </summary>
		public void SetUsername(string value) {
			Username.w(value);
		}

		public void SetPassword(string value) {
			Password.w(value);
		}

		public void SetRealm(string value) {
			Realm.w(value);
		}

		public void SetSiteUrl(string url) {
			SiteUrl.w(url);
			bool endsWithSlash = SiteUrl.u("/");
			if (!endsWithSlash) {
				SiteUrl.F("/");
			}
		}

		/// <summary>
		/// The flag being switched off is handled first, so for mode 6 the calls run d(4) and then
		/// d(0), and for mode 7 the same, ending on d(0). Any other mode runs d(4) twice and then
		/// d(mode), and it also clears both kinds of cached cookies.
		/// </summary>
		public void SetAuthMode(int mode) {
			if (mode == 6) {
				SetOnlineAuth(false);
				SetFormBasedAuth(true);
			} else if (mode == 7) {
				SetFormBasedAuth(false);
				SetOnlineAuth(true);
			} else {
				SetFormBasedAuth(false);
				SetOnlineAuth(false);
				d(mode);
			}
		}

		/// <summary>
		/// Reverses SetAuthMode. If both flags were set through properties, the result is 6 because
		/// the form-based flag is tested first; with neither set, the base eeo result is returned.
		/// </summary>
		public int GetAuthType() {
			int authType;
			if (IsFormBasedAuth) {
				authType = 6;
			} else if (IsOnlineAuth) {
				authType = 7;
			} else {
				authType = base.eeo();
			}
			return authType;
		}

		/// <summary>
		/// Thin wrappers that forward to the base members u, V and K.
		/// </summary>
		protected internal void SetLoginUser(string user) {
			u(user);
		}

		protected internal void SetLoginPassword(string password) {
			V(password);
		}

		protected internal void SetServiceUrl(string url) {
			K(url);
		}

		/// <summary>
		/// Switching off also clears the security cookies and their expiry, so switching on again
		/// later forces EnsureSecurityCookies to acquire new ones.
		/// </summary>
		protected internal void SetOnlineAuth(bool enabled) {
			if (enabled) {
				IsOnlineAuth = true;
				d(0);
			} else {
				IsOnlineAuth = false;
				SecurityCookies.E();
				SecurityCookiesExpires.E();
				d(4);
			}
		}

		/// <summary>
		/// Switching off discards the form-based cookie, so a later enable makes
		/// EnsureFormBasedCookies call AcquireFormBasedCookies again.
		/// </summary>
		protected internal void SetFormBasedAuth(bool enabled) {
			if (enabled) {
				IsFormBasedAuth = true;
				d(0);
			} else {
				IsFormBasedAuth = false;
				FormBasedCookies.E();
				d(4);
			}
		}

		internal string GetUsername() {
			string value = Username.P();
			return value;
		}

		internal string GetPassword() {
			string value = Password.P();
			return value;
		}

		internal string GetRealm() {
			string value = Realm.P();
			return value;
		}

		internal string GetSiteUrl() {
			string value = SiteUrl.P();
			return value;
		}

		/// <summary>
		/// When StringHelper.LJ is true for text, parts is not touched at all. Otherwise parts.M()
		/// runs first, and each token split on the separator characters goes through part.O(); only
		/// tokens with a non-zero length are added. AcquireSecurityTokens uses it twice: once with
		/// ',' for the header and once with '=' for each piece. A piece whose value itself contains
		/// '=' therefore yields more than two parts and is ignored by the caller's count check.
		/// </summary>
		internal void ParseHeaderParameters(string text, string separator, StringList parts) {
			XmlBuilder part;
			StringTokenizer tokenizer;
			if (!StringHelper.LJ(text)) {
				part = new XmlBuilder();
				tokenizer = new StringTokenizer(text, separator);
				parts.M();
				while (tokenizer.S()) {
					part.w(tokenizer.V());
					part.O();
					if (part.M() > 0) {
						parts.d(part.P());
					}
				}
			}
		}

		/// <summary>
		/// Passes when either SiteUrl or TargetSiteUrl is non-empty; otherwise it throws code 905.
		/// It runs inside ExecuteServiceRequest's try block, so that method's catch sees this error
		/// too.
		/// </summary>
		protected internal void ValidateSiteUrl() {
			bool hasUrl = SiteUrl.M() != 0 || TargetSiteUrl.M() != 0;
			if (!hasUrl) {
				throw new DirectoryException(905, "Please provide a URL for the SharePoint server.");
			}
		}

		/// <summary>
		/// Six characters become _xHHHH_ escapes of their code in hex, for example space (0x20)
		/// gives _x0020_ and '-' gives the lowercase _x002d_. Every other character goes through j
		/// one at a time. For example, "My Field" becomes "My_x0020_Field". The output goes into
		/// encoded, which is reset at the start, so BuildViewFields can pass in a new builder for
		/// each field.
		/// </summary>
		protected internal void EncodeSharePointName(XmlBuilder name, XmlBuilder encoded) {
			encoded.E();
			for (int index = 0; index < name.M(); index++) {
				if (name.O(index) == ' ') {
					encoded.F("_x0020_");
				} else if (name.O(index) == '&') {
					encoded.F("_x0026_");
				} else if (name.O(index) == '\'') {
					encoded.F("_x0027_");
				} else if (name.O(index) == '-') {
					encoded.F("_x002d_");
				} else if (name.O(index) == '{') {
					encoded.F("_x007b_");
				} else if (name.O(index) == '}') {
					encoded.F("_x007d_");
				} else {
					encoded.j(name.O(index));
				}
			}
		}

		/// <summary>
		/// Same as BuildSoapEnvelope with no sub-namespace after the SharePoint SOAP namespace.
		/// </summary>
		protected internal void BuildSoapBody(string method, XmlBuilder resultPath) {
			BuildSoapEnvelope(method, "", resultPath);
		}

		/// <summary>
		/// The method namespace and the SOAPAction share the SharePoint SOAP base plus
		/// subNamespace, and the action also ends with the method name. The credentials are passed
		/// down again on every call, so SetUsername and SetPassword changes made after
		/// ApplyCredentials still apply. For example, method "GetListItems" with no sub-namespace
		/// gives resultPath "/soap:Envelope/soap:Body/GetListItemsResponse/GetListItemsResult".
		/// </summary>
		protected internal void BuildSoapEnvelope(string method, string subNamespace, XmlBuilder resultPath) {
			XmlBuilder methodNamespace = new XmlBuilder();
			XmlBuilder soapAction = new XmlBuilder();
			// No branch in this class's HandleRequest matches "MethodNamespacePrefix", so this
			// empty setting goes straight to base.HandleRequest.
			HandleRequest(new PropertyContext("MethodNamespacePrefix="));
			T(method);
			methodNamespace.w("http://schemas.microsoft.com/sharepoint/soap/");
			methodNamespace.F(subNamespace);
			SetLoginPassword(GetPassword());
			SetLoginUser(GetUsername());
			soapAction.w("http://schemas.microsoft.com/sharepoint/soap/");
			soapAction.F(subNamespace);
			soapAction.F(method);
			w(methodNamespace.P());
			x(soapAction.P());
			resultPath.w("/soap:Envelope/soap:Body/");
			resultPath.F(method);
			resultPath.F("Response/");
			resultPath.F(method);
			resultPath.F("Result");
		}

		/// <summary>
		/// Acquires cookies lazily and only in online mode. One acquisition is tried when the
		/// cookies are empty, and if they are still empty, code 909 is thrown. The cookies are then
		/// sent as an "HttpCookies=" property, which HandleRequest below splits into pairs for
		/// gru.w.
		/// </summary>
		protected internal void EnsureSecurityCookies() {
			PropertyContext cookieProperty;
			if (IsOnlineAuth) {
				if (SecurityCookies.M() == 0) {
					AcquireSecurityTokens();
				}
				if (SecurityCookies.M() == 0) {
					throw new DirectoryException(909, "Failed to get security cookies of SPOnline.");
				}
				cookieProperty = new PropertyContext("HttpCookies=" + SecurityCookies.P());
				HandleRequest(cookieProperty);
			}
		}

		/// <summary>
		/// Same flow as EnsureSecurityCookies, but for form-based mode and FormBasedCookies.
		/// </summary>
		protected internal void EnsureFormBasedCookies() {
			PropertyContext cookieProperty;
			if (IsFormBasedAuth) {
				if (FormBasedCookies.M() == 0) {
					AcquireFormBasedCookies();
				}
				if (FormBasedCookies.M() == 0) {
					throw new DirectoryException(909, "Failed to get Form-based cookies.");
				}
				cookieProperty = new PropertyContext("HttpCookies=" + FormBasedCookies.P());
				HandleRequest(cookieProperty);
			}
		}

		/// <summary>
		/// Reads at most 30720 bytes (30 × 1024) per call to x and stops when x returns zero or
		/// less. Each chunk goes through TextEncoding.B before output.H. An IOException is replaced
		/// by code 901, and the original exception is not attached.
		/// </summary>
		protected internal void CopyUploadStream(IOutputStream input, ResponseWriter output) {
			int count;
			byte[] buffer = new byte[30720];
			try {
				count = input.x(buffer, 0, buffer.Length);
				while (count > 0) {
					output.H(TextEncoding.B(buffer, 0, count));
					buffer = new byte[30720];
					count = input.x(buffer, 0, buffer.Length);
				}
			} catch (System.IO.IOException) {
				throw new DirectoryException(901, "Could not read data from upload stream.");
			}
		}

		/// <summary>
		/// The file length from Zv is sent in chunks of at most 30720 bytes. For example, 70000
		/// bytes go out as 30720, 30720 and 8560, with remaining reaching 0. FileNotFoundException
		/// must be caught before IOException because it derives from it; otherwise the "could not
		/// be found" message would never appear.
		/// </summary>
		protected internal void CopyFileToStream(string path, ResponseWriter output) {
			try {
				FileReader file = new FileReader(path);
				BufferedReader reader = new BufferedReader(file);
				long remaining = file.Zv();
				byte[] buffer = null;
				while (remaining > 0) {
					int chunkSize = (int)(remaining > 30720L ? 30720L : remaining);
					buffer = new byte[chunkSize];
					reader.x(buffer, 0, chunkSize);
					remaining -= chunkSize;
					output.H(TextEncoding.B(buffer, 0, chunkSize));
				}
				reader.Cp();
			} catch (System.IO.FileNotFoundException) {
				throw new DirectoryException(901, "The file " + path + " could not be found.");
			} catch (System.IO.IOException) {
				throw new DirectoryException(901, "The file " + path + " could not be opened.");
			}
		}

		protected internal void CallWebService(string service) {
			ExecuteServiceRequest(service, false);
		}

		/// <summary>
		/// Each ';'-separated entry of paths goes to Hu before the request. For example, "a;b"
		/// calls Hu("a") and then Hu("b"), and empty paths give a single Hu("/").
		/// </summary>
		protected internal void CallWebServiceWithUrls(string service, string paths) {
			string path;
			if (!StringHelper.LJ(paths)) {
				string[] parts = StringHelper.gF(paths, ";");
				for (int index = 0; index < parts.Length; index++) {
					path = parts[index];
					Hu(path);
				}
			} else {
				Hu("/");
			}
			ExecuteServiceRequest(service, false);
		}

		protected internal void ExecuteServiceRequest(string service, bool applyMode) {
			XmlBuilder serviceUrl = new XmlBuilder();
			XmlBuilder response = new XmlBuilder();
			XmlBuilder message = new XmlBuilder();
			try {
				ValidateSiteUrl();
				if (TargetSiteUrl.M() > 0) {
					SetServiceUrl(TargetSiteUrl.P());
				} else {
					serviceUrl.w(SiteUrl.P());
					serviceUrl.F(service);
					SetServiceUrl(serviceUrl.P());
				}
				EnsureFormBasedCookies();
				EnsureSecurityCookies();
				Hf(1);
				base.ees();
				if (applyMode) {
					Hl(SharePointClientBase.I);
				}
			} catch (System.Exception ex) {
				response.w(base.eeJ());
				if (response.G("xml") > -1) {
					message.w(StringHelper.VV(ex));
					if (message.d("Guid should contain 32 digits with 4 dashes (xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx).")) {
						message.F("  Please check the list name.");
					}
					throw new DirectoryException(909, message.P());
				}
				if (!StringHelper.LJ(base.eel()) && ex is DirectoryException && ((DirectoryException)ex).T() == 201) {
					throw new DirectoryException(910, "The response did not contain valid XML.");
				}
				throw;
			}
		}

		/// <summary>
		/// The first entry of m is cached in gsa when gsa is null and m holds entries; nothing in
		/// this method refreshes gsa after that. It returns "" when there is no entry.
		/// </summary>
		public string GetResponseValue(string name) {
			string value = "";
			if (gsa == null && base.m.Ue() > 0) {
				gsa = base.m.fg(0);
			}
			if (gsa != null) {
				value = gsa.YY(name);
			}
			string result = value;
			return result;
		}

		/// <summary>
		/// Replaces the builder's text with the StringHelper.Lx result of its current text.
		/// AddEncodedParameter uses it, while AddParameter passes the value through unchanged.
		/// </summary>
		protected internal void EncodeValue(XmlBuilder value) {
			string encoded = StringHelper.Lx(value.P());
			value.w(encoded);
		}

		protected internal void AddEncodedParameter(string name, string value) {
			XmlBuilder encoded = new XmlBuilder();
			encoded.w(value);
			EncodeValue(encoded);
			x(name, encoded.P());
		}

		protected internal void SendBinaryData(string name, byte[] data, int length) {
			T(name, data, length);
		}

		protected internal void AddParameter(string name, string value) {
			x(name, value);
		}

		/// <summary>
		/// The element is added to whatever xml already holds, because xml is not reset here. For
		/// example, IncludedFields "Title,My Field" with rawNames false adds
		/// &lt;ViewFields&gt;&lt;FieldRef Name="Title" /&gt;&lt;FieldRef Name="My_x0020_Field"
		/// /&gt;&lt;/ViewFields&gt;. With rawNames true, the names are written exactly as listed.
		/// </summary>
		protected internal void BuildViewFields(XmlBuilder xml, bool rawNames) {
			StringTokenizer fields = new StringTokenizer(IncludedFields.P(), ",");
			xml.F("<ViewFields>");
			while (fields.S()) {
				string field = fields.V();
				XmlBuilder encoded = new XmlBuilder();
				if (!rawNames) {
					XmlBuilder name = new XmlBuilder();
					name.w(field);
					this.EncodeSharePointName(name, encoded);
					field = encoded.P();
				}
				xml.F("<FieldRef Name=\"");
				xml.F(field);
				xml.F("\" />");
			}
			xml.F("</ViewFields>");
		}

		/// <summary>
		/// Both stamps come from one formatter instance, and Created is formatted before
		/// sb(tokenLifetime) moves it, so the two stamps differ by that offset. Swapping the steps
		/// would make the two equal.
		/// </summary>
		private void GetTokenTimestamps(XmlBuilder created, XmlBuilder expires) {
			string format = "yyyy-MM-dd'T'HH:mm:ss'Z'";
			TimestampFormatter timestamp = TimestampFormatter.P();
			created.w(timestamp.F(format, true));
			timestamp.sb(tokenLifetime);
			expires.w(timestamp.F(format, true));
		}

		/// <summary>
		/// Obtains the online security cookies. A first GET reads the IDCRL parameters from the
		/// www-authenticate header. Then either one STS request with username and password runs,
		/// or, in single sign-on mode, a realm lookup, an assertion request and an STS request that
		/// carries the assertion. The binary token is then sent in an authorization header to the
		/// site's login URL, and the cookies returned are stored.
		/// </summary>
		protected internal void AcquireSecurityTokens() {
			ClientContext context = base.eet();
			context.Tu(true);
			ScriptContext script = new ScriptContext(context);
			XmlBuilder siteRoot = new XmlBuilder();
			XmlBuilder loginUrl = new XmlBuilder();
			XmlBuilder envelope = new XmlBuilder();
			XmlBuilder idcrlType = new XmlBuilder();
			XmlBuilder servicePolicy = new XmlBuilder();
			XmlBuilder serviceTarget = new XmlBuilder();
			XmlBuilder endpoint = new XmlBuilder();
			bool hasValue = true;
			context.Ai(eeX());
			context.Ay(SiteUrl.P());
			context.Tk(true);
			siteRoot.w(SiteUrl.P());
			System.Exception requestError = null;
			// An error from this GET is kept rather than thrown, because the needed data is read
			// from the response headers either way. The error shows up only in the 913 message
			// when those headers lack the required values.
			try {
				context.x("X-IDCRL_ACCEPTED", "t");
				F("get", script, context);
			} catch (System.Exception ex) {
				requestError = ex;
			}
			string authHeader = (string)script.wJ().H("www-authenticate");
			StringList headerParts = new StringList();
			ParseHeaderParameters(authHeader, ",", headerParts);
			// Each comma piece is split at '=', and only two-part pieces count. The surrounding
			// quotes are removed from the value, which is then stored under IDCRL TYPE, ENDPOINT,
			// ROOTDOMAIN or POLICY. ROOTDOMAIN and POLICY later fill the AppliesTo address and
			// PolicyReference URI.
			if (headerParts.x() > 0) {
				int index = 0;
				while (index < headerParts.x()) {
					StringList pair = new StringList();
					ParseHeaderParameters(headerParts.H(index), "=", pair);
					if (pair.x() == 2) {
						XmlBuilder value = new XmlBuilder();
						XmlBuilder key = new XmlBuilder();
						value.w(pair.H(1));
						value.K('"');
						key.w(pair.H(0));
						if (key.R("IDCRL TYPE")) {
							idcrlType.F(value.P());
						} else if (key.R("ENDPOINT")) {
							endpoint.F(value.P());
						} else if (key.R("ROOTDOMAIN")) {
							serviceTarget.F(value.P());
						} else if (key.R("POLICY")) {
							servicePolicy.F(value.P());
						}
					}
					index++;
				}
			}
			// All four values must be present and the type must match BPOSIDCRL; otherwise code
			// 913 reports the raw header, each extracted value and any error kept from the GET.
			if (!idcrlType.R("BPOSIDCRL") || endpoint.M() == 0 || serviceTarget.M() == 0 || servicePolicy.M() == 0) {
				XmlBuilder message = new XmlBuilder();
				message.w("Cannot extract required information from IDCRL header. Header=");
				message.F(authHeader);
				message.F(", IdcrlType=");
				message.F(idcrlType.P());
				message.F(", ServicePolicy=");
				message.F(servicePolicy.P());
				message.F(", ServiceTarget=");
				message.F(serviceTarget.P());
				message.F(", Endpoint=");
				message.F(endpoint.P());
				if (requestError != null) {
					message.F(" InnerException:");
					message.F(DirectoryException.L(requestError));
				}
				throw new DirectoryException(913, message.P());
			}
			SiteUrlParser siteUrl = null;
			try {
				siteUrl = new SiteUrlParser(SiteUrl.P());
			} catch (System.Exception error) {
				throw new ProviderException("SPBase", StringHelper.VV(error), error);
			}
			string sitePath = siteUrl.P();
			if (sitePath.Length > 0 && !sitePath.Equals("/")) {
				int position = siteRoot.G(sitePath);
				if (position > 0) {
					siteRoot.H(0, position);
				}
			}
			if (siteRoot.u("/")) {
				siteRoot.K('/');
			}
			loginUrl.w(siteRoot.P());
			loginUrl.F(endpoint.P());
			context.Ay("");
			// Old cookies and expiry are cleared before the new exchange, so a failure below
			// leaves them empty and EnsureSecurityCookies then throws 909.
			SecurityCookies.E();
			SecurityCookiesExpires.E();
			// The host, taken from the parsed URL or from gru.Bw() under the three conditions
			// shown, picks both the realm and STS addresses by domain suffix.
			string host = siteUrl.F();
			if (!StringHelper.LJ(gru.Bw()) && !StringHelper.bo(gru.Bl(), "TUNNEL") && StringHelper.LJ(gru.xG())) {
				host = gru.Bw();
			}
			string realmUrl = GetUserRealmUrl(host);
			if (StsEndpoint.M() == 0) {
				StsEndpoint.F(GetStsUrl(host));
			}
			// Every value except the password goes in as a PARAM_ placeholder and is replaced
			// after the envelope is complete; the password is written in place through lK.
			if (!IsSingleSignOn) {
				XmlBuilder created = new XmlBuilder();
				XmlBuilder expires = new XmlBuilder();
				GetTokenTimestamps(created, expires);
				envelope.F("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
				envelope.F("\r\n<S:Envelope xmlns:S=\"http://www.w3.org/2003/05/soap-envelope\" ");
				envelope.F("\r\n    xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\" ");
				envelope.F("\r\n    xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\" ");
				envelope.F("\r\n    xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" ");
				envelope.F("\r\n    xmlns:wsa=\"http://www.w3.org/2005/08/addressing\" ");
				envelope.F("\r\n    xmlns:wst=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">");
				envelope.F("\r\n  <S:Header>");
				envelope.F("\r\n    <wsa:Action S:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</wsa:Action>");
				envelope.F("\r\n    <wsa:To S:mustUnderstand=\"1\">PARAM_STSENDPOINT</wsa:To>");
				envelope.F("\r\n    <ps:AuthInfo xmlns:ps=\"http://schemas.microsoft.com/LiveID/SoapServices/v1\" Id=\"PPAuthInfo\">");
				envelope.F("\r\n      <ps:BinaryVersion>5</ps:BinaryVersion>");
				envelope.F("\r\n      <ps:HostingApp>Managed IDCRL</ps:HostingApp>");
				envelope.F("\r\n    </ps:AuthInfo>");
				envelope.F("\r\n    <wsse:Security>");
				envelope.F("\r\n      <wsse:UsernameToken wsu:Id=\"user\">");
				envelope.F("\r\n         <wsse:Username>PARAM_USERNAME</wsse:Username>");
				envelope.F("\r\n         <wsse:Password>");
				envelope.lK(GetPassword());
				envelope.F("</wsse:Password>");
				envelope.F("\r\n      </wsse:UsernameToken>");
				envelope.F("\r\n      <wsu:Timestamp Id=\"Timestamp\">");
				envelope.F("\r\n        <wsu:Created>PARAM_CREATEDTIME</wsu:Created>");
				envelope.F("\r\n        <wsu:Expires>PARAM_EXPIREDTIME</wsu:Expires>");
				envelope.F("\r\n      </wsu:Timestamp>");
				envelope.F("\r\n    </wsse:Security>");
				envelope.F("\r\n  </S:Header>");
				envelope.F("\r\n  <S:Body>");
				envelope.F("\r\n    <wst:RequestSecurityToken xmlns:wst=\"http://schemas.xmlsoap.org/ws/2005/02/trust\" Id=\"RST0\">");
				envelope.F("\r\n      <wst:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</wst:RequestType>");
				envelope.F("\r\n      <wsp:AppliesTo>");
				envelope.F("\r\n        <wsa:EndpointReference>");
				envelope.F("\r\n          <wsa:Address>PARAM_IDCRL_SERVICE_TARGET</wsa:Address>");
				envelope.F("\r\n        </wsa:EndpointReference>");
				envelope.F("\r\n      </wsp:AppliesTo>");
				envelope.F("\r\n      <wsp:PolicyReference URI=\"PARAM_IDCRL_POLICY\"></wsp:PolicyReference>");
				envelope.F("\r\n    </wst:RequestSecurityToken>");
				envelope.F("\r\n  </S:Body>");
				envelope.F("\r\n</S:Envelope>");
				envelope.V("PARAM_STSENDPOINT", StsEndpoint.P());
				envelope.V("PARAM_CREATEDTIME", created.P());
				envelope.V("PARAM_EXPIREDTIME", expires.P());
				envelope.V("PARAM_USERNAME", GetUsername());
				envelope.V("PARAM_IDCRL_SERVICE_TARGET", serviceTarget.P());
				envelope.V("PARAM_IDCRL_POLICY", servicePolicy.P());
				context.Tr(a(0));
				context.Tj("application/soap+xml; charset=utf-8");
				context.Ay(StsEndpoint.P());
				script.I(envelope.P());
				HY(true);
				Hu("/Envelope/Body/RequestSecurityTokenResponse/");
				F("post", script, context);
			} else {
				XmlBuilder userName = new XmlBuilder();
				if (GetUsername().Length == 0) {
					XmlBuilder currentUser = new XmlBuilder();
					GetCurrentUserName(currentUser);
					if (currentUser.M() == 0) {
						throw new DirectoryException(913, "Username is empty, please check your credentials.");
					}
					userName.x(currentUser);
				} else {
					userName.w(GetUsername());
				}
				// Form-encoded realm lookup with "login=" plus the user name, or plus "dummy@" and
				// SsoDomain. The reply must carry "stsauthurl", which is where the next request
				// goes.
				envelope.E();
				envelope.F("login=");
				if (SsoDomain.P().Length == 0) {
					envelope.lK(userName.P());
				} else {
					envelope.lK("dummy@");
					envelope.lK(SsoDomain.P());
				}
				envelope.F("");
				context.Tj("application/x-www-form-urlencoded");
				context.Ay(realmUrl);
				script.I(envelope.P());
				HY(true);
				Hu("/RealmInfo/");
				F("post", script, context);
				hasValue = !StringHelper.LJ(base.m.fg(0).YY("stsauthurl"));
				if (!hasValue) {
					throw new DirectoryException(913, "Unrecognized response when getting SharePoint online SSO authentication URL, please check your credentials.");
				}
				XmlBuilder stsAuthUrl = new XmlBuilder();
				stsAuthUrl.w(base.m.fg(0).YY("stsauthurl"));
				// Runs only when a username is set without a password. If Credential Manager holds
				// an entry for the site host under a different user, code 913 is thrown; no entry,
				// or a matching one, lets the flow continue.
				if (GetUsername().Length != 0 && GetPassword().Length == 0) {
					XmlBuilder credentialTarget = new XmlBuilder();
					XmlBuilder storedUser = new XmlBuilder();
					bool otherUser = false;
					context.Ay(stsAuthUrl.P());
					credentialTarget.w(siteUrl.F());
					ReadStoredCredentialUser(credentialTarget.P(), storedUser);
					if (storedUser.M() != 0) {
						bool[] sameUser = new bool[]{false};
						MatchUsers(userName.P(), storedUser.P(), sameUser);
						if (!sameUser[0]) {
							otherUser = true;
						}
					}
					if (otherUser) {
						throw new DirectoryException(913, "Found another user in credential manager, please check your credentials.");
					}
				}
				// Second request: the user name and password go in a WS-Trust Issue envelope sent
				// to the stsauthurl address, with a new GUID as the MessageID each time.
				context.Tj("application/soap+xml");
				XmlBuilder created = new XmlBuilder();
				XmlBuilder expires = new XmlBuilder();
				GetTokenTimestamps(created, expires);
				envelope.E();
				envelope.F("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
				envelope.F("\r\n<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">");
				envelope.F("\r\n  <s:Header>");
				envelope.F("\r\n    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>");
				envelope.F("\r\n    <a:ReplyTo>");
				envelope.F("\r\n      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>");
				envelope.F("\r\n    </a:ReplyTo>");
				envelope.F("\r\n    <a:To s:mustUnderstand=\"1\">TOURL</a:To>");
				envelope.F("\r\n    <a:MessageID>urn:uuid:" + System.Guid.NewGuid().ToString() + "</a:MessageID>");
				envelope.F("\r\n    <o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">");
				envelope.F("\r\n      <u:Timestamp Id=\"Timestamp\">");
				envelope.F("\r\n        <u:Created>PARAM_CREATEDTIME</u:Created>");
				envelope.F("\r\n        <u:Expires>PARAM_EXPIREDTIME</u:Expires>");
				envelope.F("\r\n      </u:Timestamp>");
				envelope.F("\r\n      <o:UsernameToken>");
				envelope.F("\r\n        <o:Username>USERNAME</o:Username>");
				envelope.F("\r\n        <o:Password>");
				envelope.lK(GetPassword());
				envelope.F("</o:Password>");
				envelope.F("\r\n      </o:UsernameToken>");
				envelope.F("\r\n    </o:Security>");
				envelope.F("\r\n  </s:Header>");
				envelope.F("\r\n  <s:Body>");
				envelope.F("\r\n    <t:RequestSecurityToken xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">");
				envelope.F("\r\n      <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">");
				envelope.F("\r\n        <a:EndpointReference>");
				envelope.F("\r\n          <a:Address>urn:federation:MicrosoftOnline</a:Address>");
				envelope.F("\r\n        </a:EndpointReference>");
				envelope.F("\r\n      </wsp:AppliesTo>");
				envelope.F("\r\n      <t:KeyType>http://schemas.xmlsoap.org/ws/2005/05/identity/NoProofKey</t:KeyType>");
				envelope.F("\r\n      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>");
				envelope.F("\r\n    </t:RequestSecurityToken>");
				envelope.F("\r\n  </s:Body>");
				envelope.F("\r\n</s:Envelope>");
				envelope.V("USERNAME", userName.P());
				envelope.V("TOURL", stsAuthUrl.P());
				envelope.V("PARAM_CREATEDTIME", created.P());
				envelope.V("PARAM_EXPIREDTIME", expires.P());
				script.I(envelope.P());
				context.Ay(stsAuthUrl.P());
				grs = false;
				F("post", script, context);
				// The assertion is the text between the RequestedSecurityToken tags of the raw
				// reply; 26 is the length of "<t:RequestedSecurityToken>", so the opening tag is
				// skipped. No tag means an empty assertion and code 913.
				string assertion = l.d();
				if (StringHelper.lu(assertion, "<t:RequestedSecurityToken>", true)) {
					assertion = PathComparer.P(assertion, assertion.IndexOf("<t:RequestedSecurityToken>") + 26, assertion.IndexOf("</t:RequestedSecurityToken>"));
				} else {
					assertion = "";
				}
				hasValue = !StringHelper.LJ(assertion);
				if (!hasValue) {
					throw new DirectoryException(913, "0 Unrecognized response when getting Federated Active Directory authentication, please check your credentials.");
				}
				// Third request: it has the same shape as the non-SSO envelope, but the assertion
				// replaces the UsernameToken inside wsse:Security, and it goes to StsEndpoint with
				// the same service target and policy.
				envelope.E();
				envelope.F("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
				envelope.F("\r\n<S:Envelope xmlns:S=\"http://www.w3.org/2003/05/soap-envelope\" ");
				envelope.F("\r\n    xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\" ");
				envelope.F("\r\n    xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\" ");
				envelope.F("\r\n    xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" ");
				envelope.F("\r\n    xmlns:wsa=\"http://www.w3.org/2005/08/addressing\" ");
				envelope.F("\r\n    xmlns:wst=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">");
				envelope.F("\r\n  <S:Header>");
				envelope.F("\r\n    <wsa:Action S:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</wsa:Action>");
				envelope.F("\r\n    <wsa:To S:mustUnderstand=\"1\">PARAM_STSENDPOINT</wsa:To>");
				envelope.F("\r\n    <ps:AuthInfo xmlns:ps=\"http://schemas.microsoft.com/LiveID/SoapServices/v1\" Id=\"PPAuthInfo\">");
				envelope.F("\r\n      <ps:BinaryVersion>5</ps:BinaryVersion>");
				envelope.F("\r\n      <ps:HostingApp>Managed IDCRL</ps:HostingApp>");
				envelope.F("\r\n    </ps:AuthInfo>");
				envelope.F("\r\n    <wsse:Security>PARAM_ASSERTION</wsse:Security>");
				envelope.F("\r\n  </S:Header>");
				envelope.F("\r\n  <S:Body>");
				envelope.F("\r\n    <wst:RequestSecurityToken xmlns:wst=\"http://schemas.xmlsoap.org/ws/2005/02/trust\" Id=\"RST0\">");
				envelope.F("\r\n      <wst:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</wst:RequestType>");
				envelope.F("\r\n      <wsp:AppliesTo>");
				envelope.F("\r\n        <wsa:EndpointReference>");
				envelope.F("\r\n          <wsa:Address>PARAM_IDCRL_SERVICE_TARGET</wsa:Address>");
				envelope.F("\r\n        </wsa:EndpointReference>");
				envelope.F("\r\n      </wsp:AppliesTo>");
				envelope.F("\r\n      <wsp:PolicyReference URI=\"PARAM_IDCRL_POLICY\"></wsp:PolicyReference>");
				envelope.F("\r\n      <wst:KeyType>http://schemas.xmlsoap.org/ws/2005/05/identity/NoProofKey</wst:KeyType>\r\n");
				envelope.F("\r\n      <wst:TokenType>urn:oasis:names:tc:SAML:1.0:assertion</wst:TokenType>\r\n");
				envelope.F("\r\n    </wst:RequestSecurityToken>");
				envelope.F("\r\n  </S:Body>");
				envelope.F("\r\n</S:Envelope>");
				envelope.V("PARAM_STSENDPOINT", StsEndpoint.P());
				envelope.V("PARAM_ASSERTION", assertion);
				envelope.V("PARAM_IDCRL_SERVICE_TARGET", serviceTarget.P());
				envelope.V("PARAM_IDCRL_POLICY", servicePolicy.P());
				context.Tr(a(0));
				context.Tj("application/soap+xml; charset=utf-8");
				context.Ay(StsEndpoint.P());
				script.I(envelope.P());
				HY(true);
				Hu("/Envelope/Body/RequestSecurityTokenResponse/");
				F("post", script, context);
			}
			// Both branches meet here: the reply must carry a binary security token, which becomes
			// the value "BPOSIDCRL <token>" for the final request.
			hasValue = !StringHelper.LJ(base.m.fg(0).YY("requestedsecuritytoken.binarysecuritytoken"));
			if (!hasValue) {
				throw new DirectoryException(913, "Unrecognized response when getting SharePoint online security cookies, please check your credentials.");
			}
			XmlBuilder authorization = new XmlBuilder();
			authorization.F("BPOSIDCRL ");
			authorization.F(base.m.fg(0).YY("requestedsecuritytoken.binarysecuritytoken"));
			hasValue = !StringHelper.LJ(base.m.fg(0).YY("lifetime.expires"));
			if (hasValue) {
				SecurityCookiesExpires.F(base.m.fg(0).YY("lifetime.expires"));
			}
			// When "isofflinetestrequest" reads true, the stored expiry is replaced by the current
			// time after sN(1), in a format with a numeric zone offset instead of a literal Z.
			if (StringHelper.bL(grv.Ys("isofflinetestrequest"), false)) {
				TimestampFormatter now = TimestampFormatter.P();
				now.sN(1);
				SecurityCookiesExpires.E();
				SecurityCookiesExpires.F(now.sr("yyyy-MM-dd'T'HH:mm:ssZ"));
			}
			// Final request: a new script on the same context, with the content type cleared, the
			// authorization value set and the login URL as target. Errors from n() are dropped,
			// and whatever cookies the script collected are still read.
			script = new ScriptContext(context);
			context.Tj("");
			context.TT(authorization.P());
			context.Ay(loginUrl.P());
			context.Tk(eeh());
			try {
				script.n();
			} catch (System.Exception) {
			}
			// Each cookie value is cut at its first ';' when that is past position 0, so
			// attributes such as a path are dropped. Pairs are joined by ';', for example
			// "a=1;b=2". The cookies were cleared earlier, so no old pair remains.
			SeenSet cookies = script.M();
			KeyEnumerator keys = cookies.S();
			while (keys.Zp()) {
				string name = (string)keys.ZQ();
				string cookieValue = (string)cookies.H(name);
				if (cookieValue.IndexOf(";") > 0) {
					cookieValue = PathComparer.P(cookieValue, 0, cookieValue.IndexOf(";"));
				}
				if (SecurityCookies.M() > 0) {
					SecurityCookies.F(";");
				}
				SecurityCookies.F(name);
				SecurityCookies.F("=");
				SecurityCookies.F(cookieValue);
			}
			script.H();
		}

		/// <summary>
		/// The result comes back in result[0]. The user parts must satisfy StringHelper.by. Then,
		/// after q runs on both domains, the first domain must contain the second. For example,
		/// first domain "corp.example" and second "corp" match, but the reverse order does not.
		/// </summary>
		private void MatchUsers(string first, string second, bool[] result) {
			XmlBuilder firstUser = new XmlBuilder();
			XmlBuilder firstDomain = new XmlBuilder();
			XmlBuilder secondUser = new XmlBuilder();
			XmlBuilder secondDomain = new XmlBuilder();
			SplitUserName(first, firstDomain, firstUser);
			SplitUserName(second, secondDomain, secondUser);
			if (!StringHelper.by(firstUser.P(), secondUser.P())) {
				result[0] = false;
			} else {
				firstDomain.q();
				secondDomain.q();
				if (firstDomain.G(secondDomain.P()) == -1) {
					result[0] = false;
				} else {
					result[0] = true;
				}
			}
		}

		/// <summary>
		/// The '@' test comes first, so "bob@corp" gives user "bob" and domain "corp", "CORP\\bob"
		/// gives domain "CORP" and user "bob", and "CORP\\bob@x" gives user "CORP\\bob" and domain
		/// "x". With neither separator, the whole text is the user and domain is left unchanged.
		/// </summary>
		private void SplitUserName(string account, XmlBuilder domain, XmlBuilder user) {
			XmlBuilder text = new XmlBuilder();
			text.w(account);
			int position;
			if (text.G("@") == -1 && text.G("\\") == -1) {
				user.x(text);
			} else if (text.G("@") != -1) {
				position = text.G("@");
				domain.x(text);
				user.x(text);
				user.H(0, position);
				domain.E(position + 1);
			} else {
				position = text.G("\\");
				domain.x(text);
				user.x(text);
				domain.H(0, position);
				user.E(position + 1);
			}
		}

		// https://msdn.microsoft.com/en-us/library/aa374788(v=VS.85).aspx
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		private struct NativeCredential
		{
		  /// <summary>
		  /// Fields follow the native CREDENTIALW layout in order, because the record is read with
		  /// Marshal.PtrToStructure; only UserName is read in this file.
		  /// </summary>
		  public int Flags;
		  public int Type;
		  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
		  public string TargetName;
		  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
		  public string Comment;
		  public System.Runtime.InteropServices.FILETIME LastWritten;
		  public int CredentialBlobSize;
		  public System.IntPtr CredentialBlob;
		  public int Persist;
		  public int AttributeCount;
		  public System.IntPtr Attributes;
		  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
		  public string TargetAlias;
		  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
		  public string UserName;
		}

		/// <summary>
		/// On success, credential points to native memory that the caller hands back through
		/// CredFree.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("advapi32.dll", EntryPoint = "CredReadW", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)]
		private static extern bool CredRead(string target, SharePointOnlineClient.CredentialType type, int flags, out System.IntPtr credential);

		[System.Runtime.InteropServices.DllImport("advapi32.dll", EntryPoint = "CredFree", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
		private static extern void CredFree(System.IntPtr buffer);

		/// <summary>
		/// Looks up a domain-password entry for target. When found, the stored user name is copied
		/// into user and the native buffer is freed; when not found, user stays empty, and the
		/// caller treats that as no conflict.
		/// </summary>
		private void ReadStoredCredentialUser(string target, XmlBuilder user) {
			SharePointOnlineClient.NativeCredential credential;
			System.IntPtr credentialPointer;
			bool found = CredRead(target, SharePointOnlineClient.CredentialType.DomainPassword, 0, out credentialPointer);
			if (found) {
				credential = (SharePointOnlineClient.NativeCredential)System.Runtime.InteropServices.Marshal.PtrToStructure(credentialPointer, typeof(SharePointOnlineClient.NativeCredential));
				user.w(credential.UserName);
				if (!credentialPointer.Equals(System.IntPtr.Zero)) {
					CredFree(credentialPointer);
					credentialPointer = System.IntPtr.Zero;
				}
			}
		}

		/// <summary>
		/// size is in and out: it is passed as the 512-character buffer capacity and updated by the
		/// call. A non-zero return means success.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("secur32.dll", EntryPoint = "GetUserNameEx", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		internal static extern int GetUserNameEx(int nameFormat, System.Text.StringBuilder nameBuffer, ref int size);

		/// <summary>
		/// On failure, user is left empty, and AcquireSecurityTokens then throws code 913.
		/// </summary>
		private void GetCurrentUserName(XmlBuilder user) {
			System.Text.StringBuilder buffer = new System.Text.StringBuilder(512);
			int size = 512;
			if (0 != GetUserNameEx(8, buffer, ref size)) {
				user.w(buffer.ToString());
			}
		}

		/// <summary>
		/// Posts a Login SOAP call to the site URL plus AuthenticationEndpoint, with a slash placed
		/// between them if needed. The reply's CookieName element names the one cookie to keep.
		/// FormBasedCookies is not reset here; Initialize and SetFormBasedAuth(false) clear it.
		/// </summary>
		protected internal void AcquireFormBasedCookies() {
			ClientContext context = base.eet();
			ScriptContext script = new ScriptContext(context);
			CookieCollector collector = new CookieCollector();
			string response = null;
			XmlBuilder loginUrl = new XmlBuilder();
			XmlBuilder envelope = new XmlBuilder();
			XmlBuilder cookieName = new XmlBuilder();
			context.Ai(eeX());
			loginUrl.F(GetSiteUrl());
			envelope.F("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			envelope.F("<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">");
			envelope.F("<soap:Body><Login xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\">");
			envelope.F("<username>");
			envelope.lK(GetUsername());
			envelope.F("</username>");
			envelope.F("<password>");
			envelope.lK(GetPassword());
			envelope.F("</password>");
			envelope.F("</Login></soap:Body></soap:Envelope>");
			if (!loginUrl.u("/")) {
				loginUrl.F("/");
			}
			loginUrl.F(AuthenticationEndpoint.P());
			context.Ay(loginUrl.P());
			context.Tj("text/xml; charset='UTF-8'");
			context.x("SOAPAction", "http://schemas.microsoft.com/sharepoint/soap/Login");
			script.I(envelope.P());
			response = collector.w(script);
			cookieName.w(response);
			// The missing start tag and the missing end tag each throw code 909. For example, a
			// reply with "<CookieName>ABC</CookieName>" leaves cookieName as "ABC".
			int start = cookieName.G("<CookieName>");
			if (start == -1) {
				throw new DirectoryException(909, "Failed to get Form-based cookies.");
			}
			int end = cookieName.n("</CookieName>", start);
			if (end == -1) {
				throw new DirectoryException(909, "Failed to get Form-based cookies.");
			}
			cookieName.H(start + "<CookieName>".Length, end);
			SeenSet cookies = script.M();
			KeyEnumerator keys = cookies.S();
			// Only the first cookie whose name matches is stored. A list value contributes its
			// first item. If no cookie matches, nothing is stored, and EnsureFormBasedCookies then
			// throws 909.
			while (keys.Zp()) {
				string name = (string)keys.ZQ();
				if (cookieName.R(name)) {
					object value = cookies.H(name);
					string text;
					if (value is ItemList) {
						text = (string)((ItemList)value).T(0);
					} else {
						text = (string)value;
					}
					FormBasedCookies.F(name);
					FormBasedCookies.F("=");
					FormBasedCookies.F(text);
					break;
				}
			}
		}

		/// <summary>
		/// Picks the STS by host suffix: ".us", ".de" and ".cn" each have their own login host, and
		/// an empty or any other host gets the global one. GetUserRealmUrl uses the same suffix
		/// table, and the two must stay in step.
		/// </summary>
		private static string GetStsUrl(string host) {
			XmlBuilder hostName = new XmlBuilder();
			hostName.F(host);
			string url;
			if (hostName.M() == 0) {
				url = "https://login.microsoftonline.com/rst2.srf";
			} else if (hostName.u(".us")) {
				url = "https://login.microsoftonline.us/RST2.srf";
			} else if (hostName.u(".de")) {
				url = "https://login.microsoftonline.de/RST2.srf";
			} else if (hostName.u(".cn")) {
				url = "https://login.chinacloudapi.cn/RST2.srf";
			} else {
				url = "https://login.microsoftonline.com/rst2.srf";
			}
			return url;
		}

		private static string GetUserRealmUrl(string host) {
			XmlBuilder hostName = new XmlBuilder();
			hostName.F(host);
			string url;
			if (hostName.M() == 0) {
				url = "https://login.microsoftonline.com/GetUserRealm.srf";
			} else if (hostName.u(".us")) {
				url = "https://login.microsoftonline.us/GetUserRealm.srf";
			} else if (hostName.u(".de")) {
				url = "https://login.microsoftonline.de/GetUserRealm.srf";
			} else if (hostName.u(".cn")) {
				url = "https://login.chinacloudapi.cn/GetUserRealm.srf";
			} else {
				url = "https://login.microsoftonline.com/GetUserRealm.srf";
			}
			return url;
		}

		/// <summary>
		/// Wraps a "Name=value" string in a PropertyContext and returns whatever HandleRequest
		/// returns.
		/// </summary>
		public string HandleRequestString(string request) {
			PropertyContext property = new PropertyContext(request);
			string result = HandleRequest(property);
			return result;
		}

		/// <summary>
		/// For each recognized name, a true property.j() returns the current value; otherwise the
		/// value is stored and "" is returned. Reading "SPOnlineSecurityCookies" or
		/// "FormBasedCookies" starts a fresh acquisition first. Writing "FormBasedCookies", like
		/// any unrecognized name, goes to base.HandleRequest.
		/// </summary>
		protected internal override string HandleRequest(PropertyContext property) {
			string cookieText;
			string[] cookieList;
			if (property.V("SoapResponse")) {
				if (property.j()) {
					return base.eep();
				}
			} else if (property.V("SoapRequest")) {
				if (property.j()) {
					return base.eee();
				}
			} else if (property.V("SiteURL")) {
				if (property.j()) {
					return TargetSiteUrl.P();
				}
				TargetSiteUrl.w(property.R());
			} else if (property.V("IncludedFields")) {
				if (property.j()) {
					return IncludedFields.P();
				}
				IncludedFields.w(property.R());
			} else if (property.V("SPOnlineSecurityCookies")) {
				if (property.j()) {
					AcquireSecurityTokens();
					return SecurityCookies.P();
				}
				SecurityCookies.w(property.u());
			} else if (property.V("SPOnlineSecurityExpires")) {
				if (property.j()) {
					return SecurityCookiesExpires.P();
				}
				SecurityCookiesExpires.w(property.u());
			} else if (property.V("SPOnlineAuth")) {
				if (property.j()) {
					return IsOnlineAuth.ToString();
				}
				// Goes through SetOnlineAuth, so writing false also clears the cached security
				// cookies; "SPOnlineSSO" below sets its flag directly.
				SetOnlineAuth(property.O());
			} else if (property.V("SPOnlineSSO")) {
				if (property.j()) {
					return IsSingleSignOn.ToString();
				}
				IsSingleSignOn = property.O();
			} else if (property.V("SPOnlineADFSAuthScheme")) {
				if (property.j()) {
					return AdfsAuthScheme.ToString();
				}
				AdfsAuthScheme = property.H();
			} else if (property.V("ParseCustomResponse")) {
				if (property.j()) {
					return parseCustomResponse.ToString();
				}
				parseCustomResponse = property.O();
			} else if (property.V("SPOnlineSTS")) {
				if (property.j()) {
					return StsEndpoint.P();
				}
				StsEndpoint.w(property.u());
			} else if (property.V("FormBasedAuth")) {
				if (property.j()) {
					return IsFormBasedAuth.ToString();
				}
				SetFormBasedAuth(property.O());
			} else if (property.V("FormBasedCookies")) {
				if (property.j()) {
					AcquireFormBasedCookies();
					return FormBasedCookies.P();
				}
				return base.HandleRequest(property);
			} else if (property.V("SSODomain")) {
				if (property.j()) {
					return SsoDomain.P();
				}
				SsoDomain.w(property.u());
			} else if (property.V("RecordToString")) {
				if (property.j()) {
					return RecordBuffer.ToString();
				}
				RecordBuffer.w(property.u());
			} else if (property.V("TransferredDataLimit")) {
				if (property.j()) {
					return base.eeg() + "";
				}
				SetTransferredDataLimit(property.E());
			} else if (property.V("HttpCookies")) {
				if (property.j()) {
					return SecurityCookies.P();
				}
				cookieText = property.R();
				cookieList = StringHelper.gF(cookieText, ";");
				foreach (string cookie in cookieList) {
					int separator = cookie.IndexOf('=');
					if (separator > 0) {
						gru.w(PathComparer.P(cookie, 0, separator), PathComparer.P(cookie, separator + 1));
					}
				}
			} else {
				return base.HandleRequest(property);
			}
			return "";
		}

	}
}
