/*
 * Implements a SharePoint SOAP client on top of SoapRequestHandler. Service paths, credentials,
 * the site URL and cookie state live in TextBuilder3 fields. Before each call it builds the method
 * namespace, SOAP action and result path, then posts to the site URL joined with a service path.
 * SendSoapCall first requires a URL, then fetches and installs form-based or SharePoint Online
 * cookies when those modes are on, caching them in FormCookies or SecurityCookies for later calls.
 * Online cookies come from a chain of requests: an IDCRL probe of the site, one or three token
 * requests to a login service, and a final GET that returns the cookies. ReadConfigValue exposes
 * most of this state as named settings and passes unknown keys to the base class.
 */
namespace DataProvider
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    internal partial class SharePointClient : SoapRequestHandler
    {
        /// <summary>
        /// Set to true by Initialize.
        /// </summary>
        protected internal bool IsInitialized;
        /// <summary>
        /// SetAuthScheme2 turns this and IsSpOnlineAuth off before turning the other on, and
        /// GetAuthScheme tests this one first. The SPOnlineAuth and FormBasedAuth settings each
        /// change only their own flag.
        /// </summary>
        protected internal bool IsFormBasedAuth;
        protected internal bool IsSpOnlineAuth;
        /// <summary>
        /// Chooses the federated branch of RefreshOnlineCookies. It is set only through the
        /// SPOnlineSSO setting and reset by Initialize, with no cookie clearing either way.
        /// </summary>
        protected internal bool IsSpOnlineSso;
        /// <summary>
        /// Starts at 4 in the constructor and is read or replaced only through the
        /// SPOnlineADFSAuthScheme setting in this class.
        /// </summary>
        protected internal int AdfsAuthScheme;
        /// <summary>
        /// Read and written only through the ParseCustomResponse setting in this class.
        /// </summary>
        private bool parseCustomResponse;
        /// <summary>
        /// Passed to DateTimeParser.d between formatting the Created and Expires stamps of the
        /// token requests; the constructor fixes it at 5.
        /// </summary>
        private int expiryMinutes;
        /// <summary>
        /// Holds the full long from SetTimeoutTicks; the base SetTimeout only receives it cast to
        /// int.
        /// </summary>
        private long timeoutTicks;

        /// <summary>
        /// On success the out pointer refers to memory allocated by the credential API, which
        /// ReadStoredCredentialUser releases with CredFree after copying what it needs.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredRead(string target, CredentialType type, int flags, out IntPtr credential);

        [DllImport("advapi32.dll", EntryPoint = "CredFree", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void CredFree(IntPtr buffer);

        /// <summary>
        /// Returns non-zero on success; userNameSize carries the buffer capacity in characters on
        /// input.
        /// </summary>
        [DllImport("secur32.dll", EntryPoint = "GetUserNameEx", CharSet = CharSet.Auto)]
        internal static extern int GetUserNameEx(int nameFormat, StringBuilder userName, ref int userNameSize);

        /// <summary>
        /// Token service URL for SharePoint Online. RefreshOnlineCookies fills it from the host
        /// only while it is empty, so a value from the SPOnlineSTS setting or an earlier refresh is
        /// kept.
        /// </summary>
        protected internal TextBuilder3 StsEndpoint = new TextBuilder3();
        /// <summary>
        /// When non-empty, the realm lookup sends "dummy@" plus this domain instead of the user's
        /// login name.
        /// </summary>
        protected internal TextBuilder3 SsoDomain = new TextBuilder3();
        /// <summary>
        /// Read and replaced only through the RecordToString setting; Initialize clears it.
        /// </summary>
        protected internal TextBuilder3 RecordBuffer = new TextBuilder3();
        /// <summary>
        /// Comma-separated field names that AppendViewFields turns into FieldRef elements.
        /// Initialize sets the default Title,ID,Created.
        /// </summary>
        protected internal TextBuilder3 IncludedFields = new TextBuilder3();
        /// <summary>
        /// The service paths are relative with no leading slash, because SiteUrlBase always ends
        /// with "/" and SendSoapCall appends the path directly to it.
        /// </summary>
        protected internal TextBuilder3 ListsServicePath = new TextBuilder3();
        protected internal TextBuilder3 ViewsServicePath = new TextBuilder3();
        protected internal TextBuilder3 WebsServicePath = new TextBuilder3();
        protected internal TextBuilder3 UserGroupServicePath = new TextBuilder3();
        protected internal TextBuilder3 AdminServicePath = new TextBuilder3();
        protected internal TextBuilder3 WorkflowServicePath = new TextBuilder3();
        protected internal TextBuilder3 SpSearchServicePath = new TextBuilder3();
        protected internal TextBuilder3 SearchServicePath = new TextBuilder3();
        protected internal TextBuilder3 CopyServicePath = new TextBuilder3();
        protected internal TextBuilder3 VersionsServicePath = new TextBuilder3();
        protected internal TextBuilder3 PermissionsServicePath = new TextBuilder3();
        protected internal TextBuilder3 AuthenticationServicePath = new TextBuilder3();
        /// <summary>
        /// UserName and Password are only stored here. BuildSoapEnvelope and ReloadCredentials push
        /// them to the base handler, and the token and login bodies read them directly.
        /// </summary>
        protected internal TextBuilder3 UserName = new TextBuilder3();
        protected internal TextBuilder3 Password = new TextBuilder3();
        protected internal TextBuilder3 SiteUrlBase = new TextBuilder3();
        /// <summary>
        /// Full endpoint from the SiteURL setting. When non-empty, SendSoapCall sends to it
        /// unchanged and ignores the service path argument.
        /// </summary>
        protected internal TextBuilder3 SiteUrl = new TextBuilder3();
        /// <summary>
        /// Semicolon-joined name=value pairs built by RefreshOnlineCookies. While it is empty,
        /// EnsureOnlineCookies fetches a new set before the next online call.
        /// </summary>
        protected internal TextBuilder3 SecurityCookies = new TextBuilder3();
        /// <summary>
        /// Expiry text taken from the token response's lifetime.expires, or a freshly formatted
        /// time for offline test requests.
        /// </summary>
        protected internal TextBuilder3 SecurityExpires = new TextBuilder3();
        /// <summary>
        /// A single name=value pair for the cookie that FetchFormCookies finds by the name in the
        /// login response.
        /// </summary>
        protected internal TextBuilder3 FormCookies = new TextBuilder3();
        protected internal TextBuilder3 LastMessage = new TextBuilder3();
        private bool isEnabled = true;

        /// <summary>
        /// Sets AdfsAuthScheme to 4 and the token lifetime argument to 5, with form-based mode off.
        /// The service paths and IncludedFields stay empty until Initialize runs.
        /// </summary>
        public SharePointClient(object owner) : base(owner) {
            this.AdfsAuthScheme = 4;
            this.parseCustomResponse = false;
            this.IsFormBasedAuth = false;
            StsEndpoint.Clear();
            expiryMinutes = 5;
            timeoutTicks = 0L;
        }

        /// <summary>
        /// Turns all three auth flags off and restores the default service paths and fields. Cached
        /// cookies, expiry and the record buffer are cleared, so the next online or form-based call
        /// fetches fresh cookies. The flags are assigned directly rather than through SetOnlineAuth
        /// or SetFormBasedAuth, so the base auth scheme stays as it was. The site URLs,
        /// credentials, StsEndpoint and SsoDomain are left untouched.
        /// </summary>
        public virtual void Initialize() {
            IsInitialized = true;
            IsSpOnlineAuth = false;
            IsSpOnlineSso = false;
            IsFormBasedAuth = false;
            IncludedFields.SetText("Title,ID,Created");
            WebsServicePath.SetText("_vti_bin/Webs.asmx");
            ListsServicePath.SetText("_vti_bin/Lists.asmx");
            ViewsServicePath.SetText("_vti_bin/Views.asmx");
            UserGroupServicePath.SetText("_vti_bin/UserGroup.asmx");
            AdminServicePath.SetText("_vti_adm/Admin.asmx");
            WorkflowServicePath.SetText("_vti_bin/Workflow.asmx");
            SpSearchServicePath.SetText("_vti_bin/spsearch.asmx");
            SearchServicePath.SetText("_vti_bin/search.asmx");
            CopyServicePath.SetText("_vti_bin/copy.asmx");
            VersionsServicePath.SetText("_vti_bin/versions.asmx");
            PermissionsServicePath.SetText("_vti_bin/permissions.asmx");
            AuthenticationServicePath.SetText("_vti_bin/authentication.asmx");
            SecurityCookies.Clear();
            SecurityExpires.Clear();
            FormCookies.Clear();
            RecordBuffer.Clear();
        }

        /// <summary>
        /// Calls ResetRequest first, then pushes the stored user name and password to the base
        /// handler through LoadSetting and ApplyPassword, in that order.
        /// </summary>
        public void ReloadCredentials() {
            ResetRequest();
            LoadSetting(UserName.GetText());
            ApplyPassword(Password.GetText());
        }

        public long GetTimeoutTicks() { return timeoutTicks; }
        
        /// <summary>
        /// Stores the long unchanged for GetTimeoutTicks and hands the int cast of it to the base
        /// SetTimeout.
        /// </summary>
        public void SetTimeoutTicks(long ticks) { timeoutTicks = ticks; SetTimeout((int)ticks); }

        /// <summary>
        /// Stores the text as the user name only; it reaches the base handler at the next
        /// BuildSoapEnvelope or ReloadCredentials.
        /// </summary>
        public void SetMethodNamespace(string userName) { UserName.SetText(userName); }

        /// <summary>
        /// Stores the text as the password only; like the user name, it reaches the base handler
        /// when BuildSoapEnvelope or ReloadCredentials runs.
        /// </summary>
        public void GetFirstCharCode(string password) { Password.SetText(password); }

        public void SetLastMessage(string message) { LastMessage.SetText(message); }

        /// <summary>
        /// Always leaves SiteUrlBase ending with "/", so an empty url is stored as "/".
        /// </summary>
        public void SetSiteUrl(string url) {
            SiteUrlBase.SetText(url);
            if (!SiteUrlBase.EndsWith("/")) {
                SiteUrlBase.Append("/");
            }
        }

        /// <summary>
        /// Value 6 selects form-based auth and 7 SharePoint Online; in each case the other mode is
        /// switched off, and its cookies cleared, before the chosen one is enabled. Any other value
        /// turns both modes off, which sets the base scheme to 4 twice, and then passes the given
        /// number to the base SetAuthScheme.
        /// </summary>
        public void SetAuthScheme2(int scheme) {
            if (scheme == 6) {
                SetOnlineAuth(false);
                SetFormBasedAuth(true);
            } else if (scheme == 7) {
                SetFormBasedAuth(false);
                SetOnlineAuth(true);
            } else {
                SetFormBasedAuth(false);
                SetOnlineAuth(false);
                SetAuthScheme(scheme);
            }
        }

        /// <summary>
        /// Reverses SetAuthScheme2. Form-based is tested first, so if the settings have turned both
        /// flags on, it reports 6.
        /// </summary>
        public int GetAuthScheme() {
            if (IsFormBasedAuth) return 6;
            if (IsSpOnlineAuth) return 7;
            return ParseAuthScheme();
        }

        /// <summary>
        /// Calls base.SetUsername explicitly because this class declares its own SetUsername, which
        /// reads result fields instead of setting a credential.
        /// </summary>
        protected internal void LoadSetting(string value) { base.SetUsername(value); }

        protected internal void ApplyPassword(string value) { SetPassword(value); }

        protected internal void ApplyEndpoint(string value) { SetDomainName(value); }

        /// <summary>
        /// Enabling sets the base scheme to 0. Disabling clears the online cookies and their expiry
        /// and sets the base scheme to 4. IsFormBasedAuth is not touched in either case.
        /// </summary>
        protected internal void SetOnlineAuth(bool enabled) {
            if (enabled) {
                IsSpOnlineAuth = true;
                SetAuthScheme(0);
            } else {
                IsSpOnlineAuth = false;
                SecurityCookies.Clear();
                SecurityExpires.Clear();
                SetAuthScheme(4);
            }
        }

        /// <summary>
        /// Mirrors SetOnlineAuth for form-based mode: enabling sets the base scheme to 0; disabling
        /// clears FormCookies and sets it to 4.
        /// </summary>
        protected internal void SetFormBasedAuth(bool enabled) {
            if (enabled) {
                IsFormBasedAuth = true;
                SetAuthScheme(0);
            } else {
                IsFormBasedAuth = false;
                FormCookies.Clear();
                SetAuthScheme(4);
            }
        }

        internal string GetUserName() { return UserName.GetText(); }

        internal string GetPassword() { return Password.GetText(); }

        internal string GetLastMessage() { return LastMessage.GetText(); }

        /// <summary>
        /// Returns SiteUrlBase, not the SiteUrl override.
        /// </summary>
        internal string GetSiteUrl() { return SiteUrlBase.GetText(); }

        /// <summary>
        /// When StringUtil.vO(text) is true, nothing happens and items keeps its earlier contents.
        /// Otherwise items is cleared, and each token LineTokenizer yields is trimmed and added
        /// unless it is empty.
        /// </summary>
        internal void TokenizeInto(string text, string separators, ValueList items) {
            if (!StringUtil.vO(text)) {
                TextBuilder3 token = new TextBuilder3();
                LineTokenizer tokenizer = new LineTokenizer(text, separators);
                items.ClearItems();
                while (tokenizer.C()) {
                    token.SetText(tokenizer.T());
                    token.Trim();
                    if (token.GetLength() > 0) {
                        items.AddItem(token.GetText());
                    }
                }
            }
        }

        /// <summary>
        /// Either URL is enough. The check runs first in SendSoapCall, so a missing URL raises 905
        /// before any cookie fetch or network call.
        /// </summary>
        protected internal void EnsureSiteUrl() {
            if (SiteUrlBase.GetLength() == 0 && SiteUrl.GetLength() == 0) {
                throw new CodedException(905, "Please provide a URL for the SharePoint server.");
            }
        }

        /// <summary>
        /// Maps six characters to the _xHHHH_ form SharePoint uses in internal field names, with
        /// the character's hex code. For example, "Due Date" becomes Due_x0020_Date and "A-B"
        /// becomes A_x002d_B. Every other character is copied unchanged, and target is cleared
        /// first.
        /// </summary>
        protected internal void EscapeSpecialChars(TextBuilder3 source, TextBuilder3 target) {
            target.Clear();
            for (int index = 0; index < source.GetLength(); index++) {
                if (source.CharAt(index) == ' ') target.Append("_x0020_");
                else if (source.CharAt(index) == '&') target.Append("_x0026_");
                else if (source.CharAt(index) == '\'') target.Append("_x0027_");
                else if (source.CharAt(index) == '-') target.Append("_x002d_");
                else if (source.CharAt(index) == '{') target.Append("_x007b_");
                else if (source.CharAt(index) == '}') target.Append("_x007d_");
                else target.AppendChar(source.CharAt(index));
            }
        }

        /// <summary>
        /// Uses an empty service namespace, so the method sits directly under the base SharePoint
        /// SOAP namespace.
        /// </summary>
        protected internal void BuildSoapRequest(string method, TextBuilder3 resultPath) { BuildSoapEnvelope(method, "", resultPath); }

        /// <summary>
        /// For method GetListItems with an empty serviceNamespace, the SOAP action becomes the
        /// SharePoint SOAP namespace followed by GetListItems. The result path becomes
        /// /soap:Envelope/soap:Body/GetListItemsResponse/GetListItemsResult. A non-empty
        /// serviceNamespace is concatenated directly between the base namespace and the method name
        /// in the action.
        /// </summary>
        protected internal void BuildSoapEnvelope(string method, string serviceNamespace, TextBuilder3 resultPath) {
            TextBuilder3 methodNamespace = new TextBuilder3();
            TextBuilder3 soapAction = new TextBuilder3();
            // This class does not handle the MethodNamespacePrefix key, so the setting with an
            // empty value goes to the base ReadConfigValue.
            ReadConfigValue(new KeyValueSetting("MethodNamespacePrefix="));
            SetMethodName(method);
            methodNamespace.SetText("http://schemas.microsoft.com/sharepoint/soap/");
            methodNamespace.Append(serviceNamespace);
            // Credentials are pushed again on every envelope, so changes made through
            // SetMethodNamespace or GetFirstCharCode apply to the next call.
            ApplyPassword(GetPassword());
            LoadSetting(GetUserName());
            soapAction.SetText("http://schemas.microsoft.com/sharepoint/soap/");
            soapAction.Append(serviceNamespace);
            soapAction.Append(method);
            base.SetMethodNamespace(methodNamespace.GetText());
            SetSoapAction(soapAction.GetText());
            resultPath.SetText("/soap:Envelope/soap:Body/");
            resultPath.Append(method);
            resultPath.Append("Response/");
            resultPath.Append(method);
            resultPath.Append("Result");
        }

        /// <summary>
        /// Fetches cookies only when none are cached. If the fetch leaves them empty, it raises
        /// 909. The cookies are installed through the HttpCookies setting, whose handler below
        /// splits them at ';' and registers each pair with the base settings.
        /// </summary>
        protected internal void EnsureOnlineCookies() {
            if (IsSpOnlineAuth) {
                if (SecurityCookies.GetLength() == 0) RefreshOnlineCookies();
                if (SecurityCookies.GetLength() == 0) throw new CodedException(909, "Failed to get security cookies of SPOnline.");
                KeyValueSetting setting = new KeyValueSetting("HttpCookies=" + SecurityCookies.GetText());
                ReadConfigValue(setting);
            }
        }

        /// <summary>
        /// Same pattern as EnsureOnlineCookies for form-based mode, using FetchFormCookies and
        /// FormCookies.
        /// </summary>
        protected internal void EnsureFormCookies() {
            if (IsFormBasedAuth) {
                if (FormCookies.GetLength() == 0) FetchFormCookies();
                if (FormCookies.GetLength() == 0) throw new CodedException(909, "Failed to get Form-based cookies.");
                KeyValueSetting setting = new KeyValueSetting("HttpCookies=" + FormCookies.GetText());
                ReadConfigValue(setting);
            }
        }

        /// <summary>
        /// Loops while source.U returns a positive count. Only the first count bytes of each
        /// 30720-byte buffer go through DecodeBytes to SetPayload, so a short last chunk adds no
        /// stale bytes. IOException becomes error 901; other exceptions pass through.
        /// </summary>
        protected internal void CopyStream(DataStream source, BinaryPayload payload) {
            byte[] buffer = new byte[30720];
            try {
                int count = source.U(buffer, 0, buffer.Length);
                while (count > 0) {
                    payload.SetPayload(ByteArrayUtil.DecodeBytes(buffer, 0, count));
                    buffer = new byte[30720];
                    count = source.U(buffer, 0, buffer.Length);
                }
            } catch (System.IO.IOException) {
                throw new CodedException(901, "Could not read data from upload stream.");
            }
        }

        /// <summary>
        /// The remaining count starts at file.K() and drops by each chunk of at most 30720. For
        /// example, 70000 gives chunks of 30720, 30720 and 8560, each buffer sized exactly to its
        /// chunk. FileNotFoundException must be caught before IOException, which it derives from.
        /// </summary>
        protected internal void CopyFile(string fileName, BinaryPayload payload) {
            try {
                PathSeparators file = new PathSeparators(fileName);
                FileBody reader = new FileBody(file);
                long remaining = file.K();
                byte[] buffer = null;
                while (remaining > 0) {
                    int count = (int)Math.Min(remaining, 30720);
                    buffer = new byte[count];
                    reader.U(buffer, 0, count);
                    remaining -= count;
                    payload.SetPayload(ByteArrayUtil.DecodeBytes(buffer, 0, count));
                }
                reader.Oe();
            } catch (System.IO.FileNotFoundException) {
                throw new CodedException(901, "The file " + fileName + " could not be found.");
            } catch (System.IO.IOException) {
                throw new CodedException(901, "The file " + fileName + " could not be opened.");
            }
        }

        /// <summary>
        /// Same as SendSoapCall without writing an empty body after the post.
        /// </summary>
        protected internal void SendSoapRequest(string path) { SendSoapCall(path, false); }

        /// <summary>
        /// Each non-empty entry from StringUtil.UX(pathList, ";") is passed to AddAllowedPath. When
        /// StringUtil.vO(pathList) holds, "/" is added instead.
        /// </summary>
        protected internal void SendRequestWithHeaders(string path, string pathList) {
            if (!StringUtil.vO(pathList)) {
                string[] paths = StringUtil.UX(pathList, ";");
                foreach (string allowedPath in paths) {
                    if (!StringUtil.vO(allowedPath)) AddAllowedPath(allowedPath);
                }
            } else {
                AddAllowedPath("/");
            }
            SendSoapCall(path, false);
        }

        protected internal void SendSoapCall(string path, bool sendEmptyBody) {
            TextBuilder3 url = new TextBuilder3();
            TextBuilder3 response = new TextBuilder3();
            TextBuilder3 message = new TextBuilder3();
            try {
                EnsureSiteUrl();
                if (SiteUrl.GetLength() > 0) ApplyEndpoint(SiteUrl.GetText());
                else {
                    url.SetText(SiteUrlBase.GetText());
                    url.Append(path);
                    ApplyEndpoint(url.GetText());
                }
                EnsureFormCookies();
                EnsureOnlineCookies();
                SetEncodingMode(1);
                SendPostRequest();
                if (sendEmptyBody) WriteRequestBytes(SoapRequestHandler.emptyBytes);
            } catch (Exception error) {
                response.SetText(GetRawResponse());
                if (response.IndexOfText("xml") > -1) {
                    message.SetText(StringUtil.xB(error));
                    if (message.Matches("Guid should contain 32 digits with 4 dashes (xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx).")) {
                        message.Append("  Please check the list name.");
                    }
                    throw new CodedException(909, message.GetText());
                } else if (!StringUtil.vO(ReadBufferedText()) && error is CodedException && ((CodedException)error).GetErrorCode() == 201) {
                    throw new CodedException(910, "The response did not contain valid XML.");
                }
                throw;
            }
        }

        /// <summary>
        /// Hides the base SetUsername. It returns pendingResult.Lf(key) and returns empty when
        /// pendingResult is still null. On first use it caches results.Xy(0) in pendingResult if
        /// results.aw() is positive.
        /// </summary>
        public string SetUsername(string key) {
            string value = "";
            if (pendingResult == null && results.aw() > 0) {
                pendingResult = results.Xy(0);
            }
            if (pendingResult != null) {
                value = pendingResult.Lf(key);
            }
            return value;
        }

        protected internal void NormalizeValue(TextBuilder3 value) {
            string normalized = StringUtil.vt(value.GetText());
            value.SetText(normalized);
        }

        /// <summary>
        /// The value goes through NormalizeValue, and so StringUtil.vt, before AddHeader; Execute
        /// passes it unchanged.
        /// </summary>
        protected internal void SendNormalized(string name, string value) {
            TextBuilder3 normalized = new TextBuilder3();
            normalized.SetText(value);
            NormalizeValue(normalized);
            AddHeader(name, normalized.GetText());
        }

        protected internal void WriteBytesTo(string name, byte[] data, int length) {
            AddAttachment(name, data, length);
        }

        protected internal void Execute(string name, string value) {
            AddHeader(name, value);
        }

        /// <summary>
        /// With IncludedFields set to "Title,Due Date" and raw false, this appends
        /// &lt;ViewFields&gt;&lt;FieldRef Name="Title" /&gt;&lt;FieldRef Name="Due_x0020_Date"
        /// /&gt;&lt;/ViewFields&gt;. With raw true, the names go in exactly as tokenized.
        /// </summary>
        protected internal void AppendViewFields(TextBuilder3 query, bool raw) {
            LineTokenizer fields = new LineTokenizer(IncludedFields.GetText(), ",");
            query.Append("<ViewFields>");
            while (fields.C()) {
                string field = fields.T();
                TextBuilder3 escaped = new TextBuilder3();
                if (!raw) {
                    TextBuilder3 original = new TextBuilder3();
                    original.SetText(field);
                    EscapeSpecialChars(original, escaped);
                    field = escaped.GetText();
                }
                query.Append("<FieldRef Name=\"");
                query.Append(field);
                query.Append("\" />");
            }
            query.Append("</ViewFields>");
        }

        /// <summary>
        /// With test file settings both stamps are empty, so the token bodies do not depend on the
        /// clock. Otherwise both use the pattern yyyy-MM-dd'T'HH:mm:ss'Z' from the same
        /// DateTimeParser, with now.d(expiryMinutes) applied between them.
        /// </summary>
        private void GetTimestamps(TextBuilder3 created, TextBuilder3 expires) {
            if (ConnectionHelper.HasTestFileSettings(context)) {
                created.SetText("");
                expires.SetText("");
            } else {
                string format = "yyyy-MM-dd'T'HH:mm:ss'Z'";
                DateTimeParser now = DateTimeParser.E();
                created.SetText(now.A(format, true));
                now.d(expiryMinutes);
                expires.SetText(now.A(format, true));
            }
        }

        /// <summary>
        /// Test file settings get a fixed placeholder for the same reason as GetTimestamps;
        /// otherwise the id is StringUtil.H().
        /// </summary>
        private string NewMessageId() {
            if (ConnectionHelper.HasTestFileSettings(context)) {
                return "XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX";
            }
            return StringUtil.H();
        }

        /// <summary>
        /// Replaces SecurityCookies and SecurityExpires through a chain of requests. A GET of the
        /// site yields the IDCRL parameters. One token request (plain), or a realm lookup, an
        /// assertion request and a token request (SSO), yields a binary token. A GET of the site
        /// root plus the header's ENDPOINT, sent with that token, returns the cookies. Any failure
        /// raises 913 or passes through, leaving the cookies empty.
        /// </summary>
        protected internal void RefreshOnlineCookies() {
            HttpRequest2 httpSettings = CreateHttpSettings();
            httpSettings.SetEncodeSensitivePostData(true);
            HttpRequest request = new HttpRequest(httpSettings);
            TextBuilder3 siteRoot = new TextBuilder3();
            TextBuilder3 cookieUrl = new TextBuilder3();
            TextBuilder3 body = new TextBuilder3();
            TextBuilder3 idcrlType = new TextBuilder3();
            TextBuilder3 policy = new TextBuilder3();
            TextBuilder3 serviceTarget = new TextBuilder3();
            TextBuilder3 endpoint = new TextBuilder3();
            bool found = true;
            httpSettings.SetTimeout(GetStatusFlags());
            httpSettings.SetUrl(SiteUrlBase.GetText());
            httpSettings.SetFollowRedirects(1);
            siteRoot.SetText(SiteUrlBase.GetText());

            // The probe can fail with an HTTP error and still carry the authenticate header. Its
            // exception is therefore kept and reported only if the header proves unusable.
            Exception firstError = null;
            try {
                httpSettings.SetHeader("X-IDCRL_ACCEPTED", "t");
                ProcessResponse("get", request, httpSettings);
            } catch (Exception error) {
                firstError = error;
            }

            // The header is split at ',' into parts and each part at '='. For example, IDCRL
            // Type="BPOSIDCRL" gives the name IDCRL Type and the value BPOSIDCRL once quotes are
            // trimmed. Parts that do not split into exactly two pieces are ignored.
            string authHeader = (string)request.GetResponseHeaders().Y("www-authenticate");
            ValueList headerParts = new ValueList();
            TokenizeInto(authHeader, ",", headerParts);
            
            for (int index = 0; headerParts.GetCount() > 0 && index < headerParts.GetCount(); index++) {
                ValueList pair = new ValueList();
                TokenizeInto(headerParts.GetItem(index), "=", pair);
                if (pair.GetCount() == 2) {
                    TextBuilder3 value = new TextBuilder3();
                    TextBuilder3 name = new TextBuilder3();
                    value.SetText(pair.GetItem(1)); value.TrimChar('"');
                    name.SetText(pair.GetItem(0));
                    if (name.MatchesIgnoreCase("IDCRL TYPE")) idcrlType.Append(value.GetText());
                    else if (name.MatchesIgnoreCase("ENDPOINT")) endpoint.Append(value.GetText());
                    else if (name.MatchesIgnoreCase("ROOTDOMAIN")) serviceTarget.Append(value.GetText());
                    else if (name.MatchesIgnoreCase("POLICY")) policy.Append(value.GetText());
                }
            }

            // All four values are required, and the type must be BPOSIDCRL ignoring case.
            // Otherwise the message lists what was found, plus the probe's error if there was one.
            if (!idcrlType.MatchesIgnoreCase("BPOSIDCRL") || endpoint.GetLength() == 0 || serviceTarget.GetLength() == 0 || policy.GetLength() == 0) {
                TextBuilder3 message = new TextBuilder3();
                message.SetText("Cannot extract required information from IDCRL header. Header=");
                message.Append(authHeader);
                message.Append(", IdcrlType=" + idcrlType.GetText() + ", ServicePolicy=" + policy.GetText() + ", ServiceTarget=" + serviceTarget.GetText() + ", Endpoint=" + endpoint.GetText());
                if (firstError != null) {
                    message.Append(" InnerException:");
                    message.Append(CodedException.GetMessage(firstError));
                }
                throw new CodedException(913, message.GetText());
            }

            UrlParts siteUrl = null;
            try {
                siteUrl = new UrlParts(SiteUrlBase.GetText());
            } catch (Exception error) {
                throw new DetailedException("SPBase", StringUtil.xB(error), error);
            }

            string sitePath = siteUrl.GetPath();
            if (sitePath.Length > 0 && !sitePath.Equals("/")) {
                int pathIndex = siteRoot.IndexOfText(sitePath);
                if (pathIndex > 0) siteRoot.SetSubstring(0, pathIndex);
            }
            if (siteRoot.EndsWith("/")) siteRoot.TrimChar('/');

            cookieUrl.SetText(siteRoot.GetText());
            cookieUrl.Append(endpoint.GetText());

            // Old cookies are cleared before any login request. If a later step throws,
            // SecurityCookies stays empty and the next EnsureOnlineCookies reports 909 instead of
            // reusing stale cookies.
            httpSettings.SetUrl("");
            SecurityCookies.Clear();
            SecurityExpires.Clear();

            // The login hosts are chosen from the site host's suffix. When the three proxy
            // conditions on the base settings hold, the proxy server name is used instead.
            string host = siteUrl.GetHost();
            if (!StringUtil.vO(base.settings.GetProxyServer()) && !StringUtil.tA(base.settings.GetProxySslType(), "TUNNEL") && !StringUtil.vO(base.settings.GetProxyExceptions())) {
                host = base.settings.GetProxyServer();
            }
            string realmUrl = GetUserRealmUrl(host);

            if (StsEndpoint.GetLength() == 0) StsEndpoint.Append(GetStsUrl(host));

            // Plain mode sends one WS-Trust Issue request to the token service, with user name and
            // password in a UsernameToken. The placeholders are replaced only after the whole
            // envelope is assembled.
            if (!IsSpOnlineSso) {
                TextBuilder3 created = new TextBuilder3();
                TextBuilder3 expires = new TextBuilder3();
                GetTimestamps(created, expires);

                body.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                body.Append("\r\n<S:Envelope xmlns:S=\"http://www.w3.org/2003/05/soap-envelope\" ");
                body.Append("\r\n    xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\" ");
                body.Append("\r\n    xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\" ");
                body.Append("\r\n    xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" ");
                body.Append("\r\n    xmlns:wsa=\"http://www.w3.org/2005/08/addressing\" ");
                body.Append("\r\n    xmlns:wst=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">");
                body.Append("\r\n  <S:Header>");
                body.Append("\r\n    <wsa:Action S:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</wsa:Action>");
                body.Append("\r\n    <wsa:To S:mustUnderstand=\"1\">PARAM_STSENDPOINT</wsa:To>");
                body.Append("\r\n    <ps:AuthInfo xmlns:ps=\"http://schemas.microsoft.com/LiveID/SoapServices/v1\" Id=\"PPAuthInfo\">");
                body.Append("\r\n      <ps:BinaryVersion>5</ps:BinaryVersion>");
                body.Append("\r\n      <ps:HostingApp>Managed IDCRL</ps:HostingApp>");
                body.Append("\r\n    </ps:AuthInfo>");
                body.Append("\r\n    <wsse:Security>");
                body.Append("\r\n      <wsse:UsernameToken wsu:Id=\"user\">");
                body.Append("\r\n         <wsse:Username>PARAM_USERNAME</wsse:Username>");
                body.Append("\r\n         <wsse:Password>");
                body.AppendUnquoted(GetPassword());
                body.Append("</wsse:Password>");
                body.Append("\r\n      </wsse:UsernameToken>");
                body.Append("\r\n      <wsu:Timestamp Id=\"Timestamp\">");
                body.Append("\r\n        <wsu:Created>PARAM_CREATEDTIME</wsu:Created>");
                body.Append("\r\n        <wsu:Expires>PARAM_EXPIREDTIME</wsu:Expires>");
                body.Append("\r\n      </wsu:Timestamp>");
                body.Append("\r\n    </wsse:Security>");
                body.Append("\r\n  </S:Header>");
                body.Append("\r\n  <S:Body>");
                body.Append("\r\n    <wst:RequestSecurityToken xmlns:wst=\"http://schemas.xmlsoap.org/ws/2005/02/trust\" Id=\"RST0\">");
                body.Append("\r\n      <wst:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</wst:RequestType>");
                body.Append("\r\n      <wsp:AppliesTo>");
                body.Append("\r\n        <wsa:EndpointReference>");
                body.Append("\r\n          <wsa:Address>PARAM_IDCRL_SERVICE_TARGET</wsa:Address>");
                body.Append("\r\n        </wsa:EndpointReference>");
                body.Append("\r\n      </wsp:AppliesTo>");
                body.Append("\r\n      <wsp:PolicyReference URI=\"PARAM_IDCRL_POLICY\"></wsp:PolicyReference>");
                body.Append("\r\n    </wst:RequestSecurityToken>");
                body.Append("\r\n  </S:Body>");
                body.Append("\r\n</S:Envelope>");

                body.ReplaceText("PARAM_STSENDPOINT", StsEndpoint.GetText());
                body.ReplaceText("PARAM_CREATEDTIME", created.GetText());
                body.ReplaceText("PARAM_EXPIREDTIME", expires.GetText());
                body.ReplaceText("PARAM_USERNAME", GetUserName());
                body.ReplaceText("PARAM_IDCRL_SERVICE_TARGET", serviceTarget.GetText());
                body.ReplaceText("PARAM_IDCRL_POLICY", policy.GetText());

                httpSettings.SetAuthScheme(GetAuthSchemeName(0));
                httpSettings.SetContentType("application/soap+xml; charset=utf-8");
                httpSettings.SetUrl(StsEndpoint.GetText());
                request.SetBody(body.GetText());

                // Response parsing is limited to the RequestSecurityTokenResponse subtree, so the
                // fields read after this branch, such as
                // requestedsecuritytoken.binarysecuritytoken, come from that element.
                SetDeferred(true);
                AddAllowedPath("/Envelope/Body/RequestSecurityTokenResponse/");
                ProcessResponse("post", request, httpSettings);
            }
            else {
                // SSO mode needs a login name, taken from UserName or, when that is empty, from
                // the signed-in Windows user; with neither, it raises 913.
                TextBuilder3 login = new TextBuilder3();
                if (GetUserName().Length == 0) {
                    TextBuilder3 currentUser = new TextBuilder3();
                    GetCurrentUserName(currentUser);
                    if (currentUser.GetLength() == 0) throw new CodedException(913, "Username is empty, please check your credentials.");
                    login.CopyFrom(currentUser);
                } else {
                    login.SetText(GetUserName());
                }

                body.Clear();
                body.Append("login=");
                if (SsoDomain.GetText().Length == 0) {
                    body.AppendUnquoted(login.GetText());
                } else {
                    body.AppendUnquoted("dummy@");
                    body.AppendUnquoted(SsoDomain.GetText());
                }
                body.Append("");

                httpSettings.SetContentType("application/x-www-form-urlencoded");
                httpSettings.SetUrl(realmUrl);
                request.SetBody(body.GetText());
                SetDeferred(true);
                AddAllowedPath("/RealmInfo/");
                ProcessResponse("post", request, httpSettings);

                // The realm response must name an STS auth URL; without one, the flow stops with
                // 913 before any credentials go to the federation service.
                found = !StringUtil.vO(results.Xy(0).Lf("stsauthurl"));
                if (!found) throw new CodedException(913, "Unrecognized response when getting SharePoint online SSO authentication URL, please check your credentials.");

                TextBuilder3 stsAuthUrl = new TextBuilder3();
                stsAuthUrl.SetText(results.Xy(0).Lf("stsauthurl"));

                // Missing credentials are allowed only when Credential Manager holds no entry for
                // the site host, or its user matches login; a different stored user raises 913.
                if (GetUserName().Length == 0 || GetPassword().Length == 0) {
                    TextBuilder3 target = new TextBuilder3();
                    TextBuilder3 storedUser = new TextBuilder3();
                    bool otherUser = false;
                    httpSettings.SetUrl(stsAuthUrl.GetText());
                    target.SetText(siteUrl.GetHost());
                    ReadStoredCredentialUser(target.GetText(), storedUser);
                    if (storedUser.GetLength() != 0) {
                        bool[] sameUser = { false };
                        CompareUsers(login.GetText(), storedUser.GetText(), sameUser);
                        if (!sameUser[0]) otherUser = true;
                    }
                    if (otherUser) throw new CodedException(913, "Found another user in credential manager, please check your credentials.");
                }

                // The second request asks the federation service for a token for
                // urn:federation:MicrosoftOnline. Setting parseResponse to false keeps the
                // response raw for ExtractAssertion.
                httpSettings.SetContentType("application/soap+xml");
                TextBuilder3 created = new TextBuilder3();
                TextBuilder3 expires = new TextBuilder3();
                GetTimestamps(created, expires);

                body.Clear();
                body.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                body.Append("\r\n<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">");
                body.Append("\r\n  <s:Header>");
                body.Append("\r\n    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>");
                body.Append("\r\n    <a:ReplyTo>");
                body.Append("\r\n      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>");
                body.Append("\r\n    </a:ReplyTo>");
                body.Append("\r\n    <a:To s:mustUnderstand=\"1\">TOURL</a:To>");
                body.Append("\r\n    <a:MessageID>urn:uuid:" + NewMessageId() + "</a:MessageID>");
                body.Append("\r\n    <o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">");
                body.Append("\r\n      <u:Timestamp Id=\"Timestamp\">");
                body.Append("\r\n        <u:Created>PARAM_CREATEDTIME</u:Created>");
                body.Append("\r\n        <u:Expires>PARAM_EXPIREDTIME</u:Expires>");
                body.Append("\r\n      </u:Timestamp>");
                body.Append("\r\n      <o:UsernameToken>");
                body.Append("\r\n        <o:Username>USERNAME</o:Username>");
                body.Append("\r\n        <o:Password>");
                body.AppendUnquoted(GetPassword());
                body.Append("</o:Password>");
                body.Append("\r\n      </o:UsernameToken>");
                body.Append("\r\n    </o:Security>");
                body.Append("\r\n  </s:Header>");
                body.Append("\r\n  <s:Body>");
                body.Append("\r\n    <t:RequestSecurityToken xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">");
                body.Append("\r\n      <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">");
                body.Append("\r\n        <a:EndpointReference>");
                body.Append("\r\n          <a:Address>urn:federation:MicrosoftOnline</a:Address>");
                body.Append("\r\n        </a:EndpointReference>");
                body.Append("\r\n      </wsp:AppliesTo>");
                body.Append("\r\n      <t:KeyType>http://schemas.xmlsoap.org/ws/2005/05/identity/NoProofKey</t:KeyType>");
                body.Append("\r\n      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>");
                body.Append("\r\n    </t:RequestSecurityToken>");
                body.Append("\r\n  </s:Body>");
                body.Append("\r\n</s:Envelope>");

                body.ReplaceText("USERNAME", login.GetText());
                body.ReplaceText("TOURL", stsAuthUrl.GetText());
                body.ReplaceText("PARAM_CREATEDTIME", created.GetText());
                body.ReplaceText("PARAM_EXPIREDTIME", expires.GetText());
                request.SetBody(body.GetText());
                httpSettings.SetUrl(stsAuthUrl.GetText());
                parseResponse = false;
                ProcessResponse("post", request, httpSettings);

                string assertion = ExtractAssertion();
                if (StringUtil.vO(assertion)) throw new CodedException(913, "0 Unrecognized response when getting Federated Active Directory authentication, please check your credentials.");

                // The third request matches the plain-mode envelope, except that wsse:Security
                // carries the federation assertion instead of a UsernameToken, and it adds KeyType
                // and TokenType.
                body.Clear();
                body.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                body.Append("\r\n<S:Envelope xmlns:S=\"http://www.w3.org/2003/05/soap-envelope\" ");
                body.Append("\r\n    xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\" ");
                body.Append("\r\n    xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\" ");
                body.Append("\r\n    xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" ");
                body.Append("\r\n    xmlns:wsa=\"http://www.w3.org/2005/08/addressing\" ");
                body.Append("\r\n    xmlns:wst=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">");
                body.Append("\r\n  <S:Header>");
                body.Append("\r\n    <wsa:Action S:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</wsa:Action>");
                body.Append("\r\n    <wsa:To S:mustUnderstand=\"1\">PARAM_STSENDPOINT</wsa:To>");
                body.Append("\r\n    <ps:AuthInfo xmlns:ps=\"http://schemas.microsoft.com/LiveID/SoapServices/v1\" Id=\"PPAuthInfo\">");
                body.Append("\r\n      <ps:BinaryVersion>5</ps:BinaryVersion>");
                body.Append("\r\n      <ps:HostingApp>Managed IDCRL</ps:HostingApp>");
                body.Append("\r\n    </ps:AuthInfo>");
                body.Append("\r\n    <wsse:Security>PARAM_ASSERTION</wsse:Security>");
                body.Append("\r\n  </S:Header>");
                body.Append("\r\n  <S:Body>");
                body.Append("\r\n    <wst:RequestSecurityToken xmlns:wst=\"http://schemas.xmlsoap.org/ws/2005/02/trust\" Id=\"RST0\">");
                body.Append("\r\n      <wst:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</wst:RequestType>");
                body.Append("\r\n      <wsp:AppliesTo>");
                body.Append("\r\n        <wsa:EndpointReference>");
                body.Append("\r\n          <wsa:Address>PARAM_IDCRL_SERVICE_TARGET</wsa:Address>");
                body.Append("\r\n        </wsa:EndpointReference>");
                body.Append("\r\n      </wsp:AppliesTo>");
                body.Append("\r\n      <wsp:PolicyReference URI=\"PARAM_IDCRL_POLICY\"></wsp:PolicyReference>");
                body.Append("\r\n      <wst:KeyType>http://schemas.xmlsoap.org/ws/2005/05/identity/NoProofKey</wst:KeyType>\r\n");
                body.Append("\r\n      <wst:TokenType>urn:oasis:names:tc:SAML:1.0:assertion</wst:TokenType>\r\n");
                body.Append("\r\n    </wst:RequestSecurityToken>");
                body.Append("\r\n  </S:Body>");
                body.Append("\r\n</S:Envelope>");

                body.ReplaceText("PARAM_STSENDPOINT", StsEndpoint.GetText());
                body.ReplaceText("PARAM_ASSERTION", assertion);
                body.ReplaceText("PARAM_IDCRL_SERVICE_TARGET", serviceTarget.GetText());
                body.ReplaceText("PARAM_IDCRL_POLICY", policy.GetText());
                httpSettings.SetAuthScheme(GetAuthSchemeName(0));
                httpSettings.SetContentType("application/soap+xml; charset=utf-8");
                httpSettings.SetUrl(StsEndpoint.GetText());
                request.SetBody(body.GetText());

                SetDeferred(true);
                // allowedPaths is cleared first so that the /RealmInfo/ path added for the realm
                // lookup no longer applies.
                allowedPaths.Clear();
                AddAllowedPath("/Envelope/Body/RequestSecurityTokenResponse/");
                ProcessResponse("post", request, httpSettings);
            }

            // Both modes end here with a binary token in the first result; the Authorization value
            // becomes "BPOSIDCRL " plus that token.
            found = !StringUtil.vO(results.Xy(0).Lf("requestedsecuritytoken.binarysecuritytoken"));
            if (!found) throw new CodedException(913, "Unrecognized response when getting SharePoint online security cookies, please check your credentials.");

            TextBuilder3 authorization = new TextBuilder3();
            authorization.Append("BPOSIDCRL ");
            authorization.Append(results.Xy(0).Lf("requestedsecuritytoken.binarysecuritytoken"));
            
            found = !StringUtil.vO(results.Xy(0).Lf("lifetime.expires"));
            if (found) {
                this.SecurityExpires.Append(results.Xy(0).Lf("lifetime.expires"));
            }

            // For offline test requests, any expiry from the response is replaced by a value
            // formatted from DateTimeParser after n(1).
            if (StringUtil.tX(context.La("isofflinetestrequest"), false)) {
                DateTimeParser expiryTime = DateTimeParser.E();
                expiryTime.n(1);
                this.SecurityExpires.Clear();
                this.SecurityExpires.Append(expiryTime.eJ("yyyy-MM-dd'T'HH:mm:ssZ"));
            }

            // A new request reuses the same settings with the content type cleared and the token
            // as Authorization. Its errors are ignored because only the cookies it receives are
            // used.
            request = new HttpRequest(httpSettings);
            httpSettings.SetContentType("");
            httpSettings.SetAuthorization(authorization.GetText());
            httpSettings.SetUrl(cookieUrl.GetText());
            httpSettings.SetFollowRedirects(this.GetContentLength());
            try { request.Get(); } catch (Exception) { }

            // Cookies are joined as name=value separated by ';'. A value holding ';' after its
            // first character is shortened with StringSlicer.g up to that ';'.
            CookieJar cookies = request.GetRequestCookies();
            ConnectionStringEnumerator keys = cookies.W();
            while (keys.ie()) {
                string key = (string)keys.ib();
                string cookieValue = (string)cookies.Y(key);
                if (cookieValue.IndexOf(";") > 0) cookieValue = StringSlicer.g(cookieValue, 0, cookieValue.IndexOf(";"));
                if (this.SecurityCookies.GetLength() > 0) this.SecurityCookies.Append(";");
                this.SecurityCookies.Append(key); this.SecurityCookies.Append("="); this.SecurityCookies.Append(cookieValue);
            }
            request.Reset();
        }

        /// <summary>
        /// Returns reader.x() after reader.j(path) when reader.W(path) holds for the SAML assertion
        /// path; otherwise it returns null, which RefreshOnlineCookies reports as 913.
        /// </summary>
        private string ExtractAssertion() {
            SslRenegotiationGuard reader = new SslRenegotiationGuard();
            reader.r(true);
            reader.x(responseData.A());
            reader.H();
            string path = "/Envelope/Body/RequestSecurityTokenResponse/RequestedSecurityToken/Assertion";
            if (reader.W(path)) {
                reader.j(path);
                return reader.x();
            }
            return null;
        }

        /// <summary>
        /// The user parts are compared with StringUtil.tV. Only when that holds are both domains
        /// uppercased, and sameUser is set by whether the first domain contains the second. The
        /// result comes back through the one-element array.
        /// </summary>
        private void CompareUsers(string first, string second, bool[] sameUser) {
            TextBuilder3 firstUser = new TextBuilder3();
            TextBuilder3 firstDomain = new TextBuilder3();
            TextBuilder3 secondUser = new TextBuilder3();
            TextBuilder3 secondDomain = new TextBuilder3();
            SplitUserName(first, firstDomain, firstUser);
            SplitUserName(second, secondDomain, secondUser);
            if (!StringUtil.tV(firstUser.GetText(), secondUser.GetText())) {
                sameUser[0] = false;
            } else {
                firstDomain.ToUpperText(); secondDomain.ToUpperText();
                sameUser[0] = firstDomain.IndexOfText(secondDomain.GetText()) != -1;
            }
        }

        /// <summary>
        /// A name with neither "@" nor "\" is copied whole into user and domain is left untouched.
        /// "@" is tested before "\", so a name holding both takes the "@" branch.
        /// </summary>
        private void SplitUserName(string account, TextBuilder3 domain, TextBuilder3 user) {
            TextBuilder3 text = new TextBuilder3();
            text.SetText(account);
            if (text.IndexOfText("@") == -1 && text.IndexOfText("\\") == -1) {
                user.CopyFrom(text);
            } else if (text.IndexOfText("@") != -1) {
                int separator = text.IndexOfText("@");
                domain.CopyFrom(text); user.CopyFrom(text); user.SetSubstring(0, separator); domain.KeepFirst(separator + 1);
            } else {
                int separator = text.IndexOfText("\\");
                domain.CopyFrom(text); user.CopyFrom(text); domain.SetSubstring(0, separator); user.KeepFirst(separator + 1);
            }
        }

        /// <summary>
        /// user is left unchanged when CredRead fails. Marshal.PtrToStructure copies the strings
        /// into managed memory, so UserName stays valid after CredFree.
        /// </summary>
        private void ReadStoredCredentialUser(string target, TextBuilder3 user) {
            IntPtr credentialPointer;
            if (CredRead(target, CredentialType.DomainPassword, 0, out credentialPointer)) {
                CredentialRecord credential = (CredentialRecord)Marshal.PtrToStructure(credentialPointer, typeof(CredentialRecord));
                user.SetText(credential.UserName);
                if (credentialPointer != IntPtr.Zero) {
                    CredFree(credentialPointer);
                }
            }
        }

        /// <summary>
        /// Uses a 512-character buffer, and user is left unchanged when the call returns zero.
        /// </summary>
        private void GetCurrentUserName(TextBuilder3 user) {
            StringBuilder buffer = new StringBuilder(512);
            int size = 512;
            if (0 != GetUserNameEx(8, buffer, ref size)) user.SetText(buffer.ToString());
        }

        protected internal void FetchFormCookies() {
            HttpRequest2 httpSettings = CreateHttpSettings();
            HttpRequest request = new HttpRequest(httpSettings);
            ReplayListener listener = new ReplayListener();
            TextBuilder3 url = new TextBuilder3();
            TextBuilder3 body = new TextBuilder3();
            TextBuilder3 cookieName = new TextBuilder3();
            httpSettings.SetTimeout(GetStatusFlags());
            url.Append(GetSiteUrl());
            body.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            body.Append("<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            body.Append("<soap:Body><Login xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\">");
            body.Append("<username>");
            body.AppendUnquoted(GetUserName());
            body.Append("</username>");
            body.Append("<password>");
            body.AppendUnquoted(GetPassword());
            body.Append("</password>");
            body.Append("</Login></soap:Body></soap:Envelope>");

            if (!url.EndsWith("/")) url.Append("/");
            url.Append(AuthenticationServicePath.GetText());
            httpSettings.SetUrl(url.GetText());
            httpSettings.SetContentType("text/xml; charset='UTF-8'");
            httpSettings.SetHeader("SOAPAction", "http://schemas.microsoft.com/sharepoint/soap/Login");
            request.SetBody(body.GetText());
            string response = listener.ba(request);
            cookieName.SetText(response);
            int start = cookieName.IndexOfText("<CookieName>");
            if (start == -1) throw new CodedException(909, "Failed to get Form-based cookies.");
            int end = cookieName.IndexOfFrom("</CookieName>", start);
            if (end == -1) throw new CodedException(909, "Failed to get Form-based cookies.");
            cookieName.SetSubstring(start + "<CookieName>".Length, end);
            CookieJar cookies = request.GetRequestCookies();
            ConnectionStringEnumerator keys = cookies.W();
            while (keys.ie()) {
                string key = (string)keys.ib();
                if (cookieName.MatchesIgnoreCase(key)) {
                    object stored = cookies.Y(key);
                    // A stored value that is a TypeMappingList gives its q(0) item; any other
                    // value is cast to string directly.
                    string cookieValue = stored is TypeMappingList ? (string)((TypeMappingList)stored).q(0) : (string)stored;
                    FormCookies.Append(key);
                    FormCookies.Append("=");
                    FormCookies.Append(cookieValue);
                    break;
                }
            }
        }

        /// <summary>
        /// A host ending in .us, .de or .cn picks the matching regional login host; an empty or any
        /// other host gets the .com one. GetUserRealmUrl follows the same rule.
        /// </summary>
        private static string GetStsUrl(string host) {
            TextBuilder3 text = new TextBuilder3();
            text.Append(host);
            if (text.GetLength() == 0) return "https://login.microsoftonline.com/rst2.srf";
            if (text.EndsWith(".us")) return "https://login.microsoftonline.us/RST2.srf";
            if (text.EndsWith(".de")) return "https://login.microsoftonline.de/RST2.srf";
            if (text.EndsWith(".cn")) return "https://login.chinacloudapi.cn/RST2.srf";
            return "https://login.microsoftonline.com/rst2.srf";
        }

        private static string GetUserRealmUrl(string host) {
            TextBuilder3 text = new TextBuilder3();
            text.Append(host);
            if (text.GetLength() == 0) return "https://login.microsoftonline.com/GetUserRealm.srf";
            if (text.EndsWith(".us")) return "https://login.microsoftonline.us/GetUserRealm.srf";
            if (text.EndsWith(".de")) return "https://login.microsoftonline.de/GetUserRealm.srf";
            if (text.EndsWith(".cn")) return "https://login.chinacloudapi.cn/GetUserRealm.srf";
            return "https://login.microsoftonline.com/GetUserRealm.srf";
        }

        /// <summary>
        /// A bare key such as "SiteURL" reads a value, and "SiteURL=…" writes one; the result is
        /// whatever ReadConfigValue returns, which is empty after a write.
        /// </summary>
        public string HandleRequest(string command) {
            KeyValueSetting setting = new KeyValueSetting(command);
            return ReadConfigValue(setting);
        }

        /// <summary>
        /// Each handled key reads when bare and otherwise writes, then returns empty. Reading
        /// SPOnlineSecurityCookies or FormBasedCookies fetches fresh cookies first. SPOnlineAuth
        /// and FormBasedAuth writes go through the setters that clear cached cookies. A non-bare
        /// FormBasedCookies matches none of these branches and goes on to the base class.
        /// </summary>
        protected internal override string ReadConfigValue(KeyValueSetting setting) {
            if (setting.KeyEquals("SoapResponse")) {
                if (setting.IsBare()) return GetResultText();
            }
            else if (setting.KeyEquals("SoapRequest")) {
                if (setting.IsBare()) return ReadResponseString();
            }
            else if (setting.KeyEquals("SiteURL")) {
                if (setting.IsBare()) return SiteUrl.GetText();
                SiteUrl.SetText(setting.GetRawValue());
            }
            else if (setting.KeyEquals("IncludedFields")) {
                if (setting.IsBare()) return IncludedFields.GetText();
                IncludedFields.SetText(setting.GetRawValue());
            }
            else if (setting.KeyEquals("SPOnlineSecurityCookies")) {
                if (setting.IsBare()) { RefreshOnlineCookies(); return SecurityCookies.GetText(); }
                SecurityCookies.SetText(setting.GetValue());
            }
            else if (setting.KeyEquals("SPOnlineSecurityExpires")) {
                if (setting.IsBare()) return SecurityExpires.GetText();
                SecurityExpires.SetText(setting.GetValue());
            }
            else if (setting.KeyEquals("SPOnlineAuth")) {
                if (setting.IsBare()) return IsSpOnlineAuth.ToString();
                SetOnlineAuth(setting.ValueAsBool());
            }
            else if (setting.KeyEquals("SPOnlineSSO")) {
                if (setting.IsBare()) return IsSpOnlineSso.ToString();
                IsSpOnlineSso = setting.ValueAsBool();
            }
            else if (setting.KeyEquals("SPOnlineADFSAuthScheme")) {
                if (setting.IsBare()) return AdfsAuthScheme.ToString();
                AdfsAuthScheme = setting.ValueAsInt();
            }
            else if (setting.KeyEquals("ParseCustomResponse")) {
                if (setting.IsBare()) return parseCustomResponse.ToString();
                parseCustomResponse = setting.ValueAsBool();
            }
            else if (setting.KeyEquals("SPOnlineSTS")) {
                if (setting.IsBare()) return StsEndpoint.GetText();
                StsEndpoint.SetText(setting.GetValue());
            }
            else if (setting.KeyEquals("FormBasedAuth")) {
                if (setting.IsBare()) return IsFormBasedAuth.ToString();
                SetFormBasedAuth(setting.ValueAsBool());
            }
            else if (setting.KeyEquals("FormBasedCookies") && setting.IsBare()) {
                FetchFormCookies(); return FormCookies.GetText();
            }
            else if (setting.KeyEquals("SSODomain")) {
                if (setting.IsBare()) return SsoDomain.GetText();
                SsoDomain.SetText(setting.GetValue());
            }
            else if (setting.KeyEquals("RecordToString")) {
                if (setting.IsBare()) return RecordBuffer.ToString();
                RecordBuffer.SetText(setting.GetValue());
            }
            else if (setting.KeyEquals("TransferredDataLimit")) {
                if (setting.IsBare()) return GetStatusCode().ToString();
                SetTimeoutTicks(setting.ValueAsLong());
            }
            else if (setting.KeyEquals("HttpCookies")) {
                // For each ';' entry with '=' after its first character,
                // base.settings.AddResponseHeader receives the text StringSlicer.g gives before
                // the '=' and the text StringSlicer.j gives after it; an entry like "=x" is
                // skipped.
                if (setting.IsBare()) return SecurityCookies.GetText();
                string cookieText = setting.GetRawValue();
                string[] cookies = StringUtil.UX(cookieText, ";");
                foreach (string cookie in cookies) {
                    int separator = cookie.IndexOf('=');
                    if (separator > 0) {
                        base.settings.AddResponseHeader(StringSlicer.g(cookie, 0, separator), StringSlicer.j(cookie, separator + 1));
                    }
                }
            }
            else {
                return base.ReadConfigValue(setting);
            }
            return "";
        }

        public bool GetIsEnabled() { return this.isEnabled; }
        public void SetIsEnabled(bool enabled) { this.isEnabled = enabled; }

        /// <summary>
        /// Mirrors the native credential record field by field. Marshal.PtrToStructure maps it by
        /// position under sequential layout, so the fields must stay in this order even though only
        /// UserName is read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CredentialRecord {
            public int Flags;
            public int Type;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string TargetName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Comment;
            public System.Runtime.InteropServices.FILETIME LastWritten;
            public int CredentialBlobSize;
            public IntPtr CredentialBlob;
            public int Persist;
            public int AttributeCount;
            public IntPtr Attributes;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string TargetAlias;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string UserName;
        }
    }
}
