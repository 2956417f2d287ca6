/*
 * Implements an OAuth 1.0 and 2.0 client that builds signed Authorization headers, authorization
 * URLs and token request bodies, sends them and pulls tokens out of the reply. Settings are held
 * in fields behind paired getter and setter methods. Entries to send and fields parsed from the
 * reply share one parameter collection and are told apart by each entry's IsEnabled flag. The
 * token request methods get a connection from GetConnection, prepare it with ConfigureRequest or
 * ConfigureRequestDefaults, fill the body or header and call SendRequest, which hands the reply to
 * ParseResponse. WaitForAccessToken instead repeats its own call until a token appears or the time
 * runs out. ParseResponse clears the collection before filling it, so entries added for one
 * request last only until the next reply is parsed.
 */
namespace Archiving {
    using System;
    using System.Text;
    using System.Collections.Generic;
    /// <summary>
    /// Every call reads and changes the fields below, so the order of calls on one instance
    /// matters.
    /// </summary>
    internal class OAuthClient {
        /// <summary>
        /// Holds ConnectionCredentials entries for both directions. Entries to send are the ones
        /// FindParameter(key, true) and the header and body builders match through IsEnabled, while
        /// ParseResponse adds reply fields with false as the third constructor argument. It is
        /// emptied at the start of each parse.
        /// </summary>
        CookieCollection parameters = new CookieCollection();
        /// <summary>
        /// Code read by SignatureMethodName: 0 HMAC-SHA1, 1 RSA-SHA1, 2 PLAINTEXT, 3 HMAC-SHA256;
        /// any other value makes SignatureMethodName throw.
        /// </summary>
        int signatureMethod = 0;
        /// <summary>
        /// 1 for OAuth 1.0, 2 otherwise; it picks the request flow and the encoder used by Encode.
        /// </summary>
        int version = 1;
        string redirectUri;
        string clientId;
        string clientSecret;
        bool useJwtBearerGrant = false;
        /// <summary>
        /// With useJwtBearerGrant, this makes RequestAccessToken send the assertion; in the body
        /// credentials path it also keeps client_secret out.
        /// </summary>
        bool includeClientSecret = false;
        int requestStage = 0;
        /// <summary>
        /// When set together with includeClientSecret or useJwtBearerGrant, RequestAccessToken adds
        /// client_id and client_secret next to the assertion.
        /// </summary>
        bool sendClientCredentials;
        /// <summary>
        /// Name under which the assertion is sent in version 2; RequestAccessToken also passes it
        /// to ConfigureRequest as the extra VT name.
        /// </summary>
        string assertionParameterName;
        /// <summary>
        /// Gates redirect_uri in both RequestAccessToken and BuildAuthorizationUrl.
        /// </summary>
        bool useRedirectUri;
        string accessToken;
        string tokenSecret;
        string assertion;
        string codeChallenge;
        string codeChallengeMethod = "S256";
        string codeVerifier;
        /// <summary>
        /// Code set by GrantType: 0 code, 1 password, 2 implicit, 3 client, 4 refresh, 5
        /// web_server, 6 saml_1, 7 saml_2.
        /// </summary>
        int grantType = 0;
        int pollStage = 0;
        JsonTextParser jsonParser;
        InterchangeReader xmlReader;
        string scope;
        byte[] signatureBytes;
        /// <summary>
        /// Remembers the array this class computed for RSA-SHA1, so BuildAuthorizationHeader can
        /// tell it apart, by reference, from one set through SignatureBytes.
        /// </summary>
        byte[] generatedSignatureBytes;
        string certificateFile;
        string certificatePassword;
        string certificateAlias;
        string certificateSubject;
        /// <summary>
        /// Set through ContentType and RequestBody; a form-encoded body also feeds the version 1
        /// signature base string.
        /// </summary>
        string contentType;
        string requestBody;
        IConfigSource config;
        bool includeGrantType = true;
        /// <summary>
        /// Raw reply text of the last send or poll, set even when the request failed.
        /// </summary>
        string lastResponse;
        string lastRequestBody;
        /// <summary>
        /// Seconds WaitForAccessToken keeps polling before it reports a timeout.
        /// </summary>
        int pollTimeoutSeconds = 120;
        ResponseSettings connection;
        ConnectionLogger logger;
        bool allowInsecureConnections;
        /// <summary>
        /// Without a context, config stays null. The config-backed setters then do nothing, and
        /// GetConnection can only return null, because this constructor leaves connection unset.
        /// </summary>
        public OAuthClient(IConnectionContext om_connection) {
            jsonParser = new JsonTextParser();
            xmlReader = new InterchangeReader();
            if (om_connection != null) {
                config = om_connection.YQ();
                StringUtil.Wz(om_connection.YS(), this.config, false);
                this.logger = (ConnectionLogger)om_connection.oo("logger");
            }
            this.Reset();
        }
        /// <summary>
        /// This form reuses the given connection for every request, since GetConnection returns it
        /// whenever it is not null; config stays null here.
        /// </summary>
        public OAuthClient(ResponseSettings httpconnection) {
            jsonParser = new JsonTextParser();
            xmlReader = new InterchangeReader();
            connection = httpconnection;
            this.Reset();
            // The logger is taken from the connection after Reset, which does not touch it.
            this.logger = httpconnection.TY();
        }
        /// <summary>
        /// Does nothing when the client was built without a config source.
        /// </summary>
        public void SetConnectionProperty(string name, string value) {
            if (config != null) {
                config.Sl(name, value);
            }
        }
        public string ClientId() {
            return clientId;
        }
        public void ClientId(string value) {
            clientId = value;
        }
        public string ClientSecret() {
            return this.clientSecret;
        }
        public void ClientSecret(string value) {
            clientSecret = value;
        }
        /// <summary>
        /// Gives out the live collection, so outside changes affect the next request and are lost
        /// when the next reply is parsed.
        /// </summary>
        public CookieCollection Parameters() {
            return this.parameters;
        }
        public int ParameterCount() {
            return parameters.aR();
        }
        /// <summary>
        /// ParameterName and ParameterValue index the same collection, reply entries included, so
        /// index i refers to whatever the last request or parse left there.
        /// </summary>
        public string ParameterName(int i) {
            return ((ConnectionCredentials)this.parameters.V(i)).GetKey();
        }
        public string ParameterValue(int i) {
            return ((ConnectionCredentials)parameters.V(i)).GetSecret();
        }
        public string LastResponse() {
            return lastResponse;
        }
        public string LastRequestBody() {
            return lastRequestBody;
        }
        /// <summary>
        /// BuildAuthorizationHeader calls this for oauth_signature_method. SignatureMethod does not
        /// check its value, so a bad code is only caught when a version 1 header is first built.
        /// </summary>
        public string SignatureMethodName() {
            string r;
            switch (signatureMethod) {
                case 0:
                    r = "HMAC-SHA1";
                    break;

                case 3:
                    r = "HMAC-SHA256";
                    break;

                case 1:
                    r = "RSA-SHA1";
                    break;

                case 2:
                    r = "PLAINTEXT";
                    break;

                default:
                    throw OAuthResources.CreateAuthError("Unknown signature method.");
            }
            return r;
        }
        public void SignatureMethod(int method) {
            signatureMethod = method;
        }
        public byte[] SignatureBytes() {
            return signatureBytes;
        }
        public void SignatureBytes(byte[] value) {
            signatureBytes = value;
        }
        public string CertificateFile() {
            return certificateFile;
        }
        public void CertificateFile(string value) {
            this.certificateFile = value;
        }
        public string CertificatePassword() {
            return this.certificatePassword;
        }
        public void CertificatePassword(string value) {
            certificatePassword = value;
        }
        public string CertificateAlias() {
            return certificateAlias;
        }
        public void CertificateAlias(string value) {
            certificateAlias = value;
        }
        public string CertificateSubject() {
            return certificateSubject;
        }
        public void CertificateSubject(string value) {
            certificateSubject = value;
        }
        public string AccessToken() {
            return accessToken;
        }
        /// <summary>
        /// ParseResponse also sets this from the reply, and BuildAuthorizationUrl puts it in place
        /// of a "fromresponse" token value.
        /// </summary>
        public void AccessToken(string value) {
            accessToken = value;
        }
        public string TokenSecret() {
            return this.tokenSecret;
        }
        public void TokenSecret(string value) {
            tokenSecret = value;
        }
        public string Version() {
            // Any value other than 1 reads as "2.0".
            return version == 1 ? "1.0" : "2.0";
        }
        public void Version(string value) {
            // Only the first character counts: "1.0" and "1.0a" give 1, while "2.0", "3" or ""
            // give 2. A null value throws from StartsWith.
            version = value.StartsWith("1") ? 1 : 2;
        }
        public void UseJwtBearerGrant(bool value) {
            useJwtBearerGrant = value;
        }
        public void IncludeClientSecret(bool value) {
            includeClientSecret = value;
        }
        public void Assertion(string value) {
            assertion = value;
        }
        public void CodeVerifier(string value) {
            codeVerifier = value;
        }
        public void CodeChallenge(string value) {
            codeChallenge = value;
        }
        public void CodeChallengeMethod(string method) {
            codeChallengeMethod = method;
        }
        public void RedirectUri(string value) {
            redirectUri = value;
        }
        public void GrantType(string value) {
            // The value is matched after lowering, so "CODE" selects 0. An unknown word leaves the
            // previous grant type unchanged, and null throws from ToLower.
            value = value.ToLower();
            if (value.Equals("code")) {
                this.grantType = 0;
            }
            else if (value.Equals("implicit")) {
                this.grantType = 2;
            }
            else if (value.Equals("password")) {
                this.grantType = 1;
            }
            else if (value.Equals("client")) {
                this.grantType = 3;
            }
            else if (value.Equals("refresh")) {
                this.grantType = 4;
            }
            else if (value.Equals("web_server")) {
                this.grantType = 5;
            }
            else if (value.Equals("saml_1")) {
                this.grantType = 6;
            }
            else if (value.Equals("saml_2")) {
                this.grantType = 7;
            }
        }
        public void Scope(string value) {
            scope = value;
        }
        public bool IncludeGrantType() {
            return includeGrantType;
        }
        public void IncludeGrantType(bool value) {
            includeGrantType = value;
        }
        public void LogFile(string logfile) {
            if (config != null) {
                // Failures from the config source are swallowed, so a rejected setting leaves no
                // trace here; the two setters below behave the same way.
                try {
                    config.Sl("logfile", logfile);
                }
                catch (Exception) {
                }
            }
        }
        public void Verbosity(string verbosity) {
            if (config != null) {
                try {
                    config.Sl("verbosity", verbosity);
                }
                catch (Exception) {
                }
            }
        }
        public void HideRequestFromLogFile(bool value) {
            if (config != null) {
                try {
                    // The flag is stored as the text "true" or "false".
                    config.Sl("hiderequestfromlogfile", (value ? "true" : "false"));
                }
                catch (Exception) {
                }
            }
        }
        public long UnixTimestamp() {
            // Gives whole seconds since the Unix epoch, truncated by the cast; it is used for
            // oauth_timestamp.
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }
        /// <summary>
        /// Public access to the same base string that BuildAuthorizationHeader signs, built from
        /// the current parameters, request body and content type.
        /// </summary>
        public string GetSignatureBaseString(string method, string URL) {
            return BuildSignatureBaseString(method, URL);
        }
        /// <summary>
        /// Restores the credentials, tokens, parameters and numeric codes to their starting values.
        /// Fields such as scope, codeVerifier, codeChallenge, requestBody and the certificate
        /// settings are left as they are.
        /// </summary>
        void Reset() {
            redirectUri = "";
            clientId = "";
            clientSecret = "";
            parameters.Clear();
            signatureMethod = 0;
            accessToken = "";
            tokenSecret = "";
            version = 1;
            requestStage = 0;
            grantType = 0;
            pollStage = 0;
        }
        /// <summary>
        /// Returns the index of the first entry whose IsEnabled equals outputparameter and whose
        /// key equals the lowered key exactly, or -1 when none does. Passing true limits the search
        /// to entries to send, so a reply field of the same name is never matched.
        /// </summary>
        int FindParameter(string key, bool outputparameter) {
            key = key.ToLower();
            int r = 0;
            while (r < this.parameters.aR()) {
                ConnectionCredentials par = (ConnectionCredentials)this.parameters.V(r);
                if ((par.IsEnabled() == outputparameter) && par.GetKey().Equals(key)) {
                    return r;
                }
                r++;
            }
            return -1;
        }
        void AddParameter(string key, string value) {
            // Keeps the first value. When an enabled entry with this key already exists, the new
            // value is dropped, and a value that passes the lS test is not added at all.
            // SetParameter is the way to overwrite a value.
            if (((FindParameter(key, true) < 0) && !StringUtil.lS(value))) {
                this.parameters.Add(new ConnectionCredentials(key, value));
            }
        }
        /// <summary>
        /// Orders "name=value" strings for the signature base string, by ordinal name and, for
        /// equal names, by ordinal value. Each outer pass compares neighbours from the end and
        /// carries the smallest remaining entry back to index r. Example: [b=1, a=2, a=1] becomes
        /// [a=1, a=2, b=1]. Ordinal order puts "Z" before "a".
        /// </summary>
        void SortParameters(CookieCollection parameters) {
            int num = parameters.aR();
            for (int r = 0; r < num; r++) {
                int rb = num - 1;
                while (rb > r) {
                    string a1 = (string)parameters.V((rb - 1));
                    string a2 = (string)parameters.V(rb);
                    int u1 = a1.IndexOf('=');
                    string name1;
                    string value1;
                    // A string without '=' is compared as a name with an empty value.
                    if (u1 != -1) {
                        name1 = StringHelper.b(a1, 0, u1);
                        value1 = StringHelper.e(a1, (u1 + 1));
                    }
                    else {
                        name1 = a1;
                        value1 = "";
                    }
                    int u2 = a2.IndexOf('=');
                    string name2;
                    string value2;
                    if (u2 != -1) {
                        name2 = StringHelper.b(a2, 0, u2);
                        value2 = StringHelper.e(a2, (u2 + 1));
                    }
                    else {
                        name2 = a2;
                        value2 = "";
                    }
                    if ((u1 == -1)) {
                        parameters.V((a1 + '='), (rb - 1));
                    }
                    if ((u2 == -1)) {
                        parameters.V((a2 + '='), rb);
                    }
                    // A swap happens only when the left entry is strictly greater, so equal pairs
                    // keep their order.
                    if (!name1.Equals(name2)) {
                        bool ret = (string.CompareOrdinal(name1, name2) > 0);
                        if (ret) {
                            parameters.V(a2, (rb - 1));
                            parameters.V(a1, rb);
                        }
                    }
                    else {
                        bool ret = (string.CompareOrdinal(value1, value2) > 0);
                        if (ret) {
                            parameters.V(a2, (rb - 1));
                            parameters.V(a1, rb);
                        }
                    }
                    rb--;
                }
            }
        }
        /// <summary>
        /// Adds each piece that StringUtil.WI returns for value and delimiter; a null result leaves
        /// list unchanged.
        /// </summary>
        void SplitInto(string value, string delimiter, CookieCollection list) {
            string[] lsar = StringUtil.WI(value, delimiter);
            if ((lsar != null)) {
                for (int r = 0; r < lsar.Length; r++) {
                    list.Add(lsar[r]);
                }
            }
        }
        string BuildSignatureBaseString(string method, string URL) {
            HtmlWriter sb = new HtmlWriter();
            sb.pF(method.ToUpper());
            sb.pF('&');
            int u = URL.IndexOf("://");
            if ((u < 0)) {
                URL = ("http://" + URL);
                u = 4;
            }
            u += 3;
            string schm = StringHelper.b(URL, 0, u).ToLower();
            if ((!schm.Equals("http://") && !schm.Equals("https://"))) {
                throw OAuthResources.CreateError("Invalid URL.");
            }
            sb.pF(Encode(schm, version));
            URL = StringHelper.e(URL, u);
            // The authority ends at the first '/', or failing that at the first '?', or else at
            // the end of the string; an empty authority is rejected.
            u = URL.IndexOf('/');
            if ((u < 0)) {
                u = URL.IndexOf('?');
            }
            if ((u < 0)) {
                u = URL.Length;
            }
            string auth = StringHelper.b(URL, 0, u).ToLower();
            if ((auth.Length <= 0)) {
                throw OAuthResources.CreateError("Invalid URL.");
            }
            URL = ((u < URL.Length) ? StringHelper.e(URL, u) : "");
            u = auth.IndexOf(':');
            // A port is dropped only when it is the scheme's default, 80 for http or 443 for
            // https, so "host:8080" keeps its port. An authority that begins with ':' (u of 0) is
            // left unchanged.
            if ((u > 0)) {
                bool ret;
                if ((((ret = schm.Equals("http://")) && auth.Substring((u + 1)).Equals("80")) || ((ret = schm.Equals("https://")) && auth.Substring((u + 1)).Equals("443")))) {
                    auth = StringHelper.b(auth, 0, u);
                }
            }
            sb.pF(Encode(auth, version));
            String nURL = "";
            // Whatever follows the authority is split at the first '?': the part before is the
            // path, and the part after becomes nURL, the raw query.
            if ((URL.Length > 0)) {
                u = URL.IndexOf('?');
                if ((u < 0)) {
                    sb.pF(Encode(URL, version));
                }
                else {
                    sb.pF(Encode(StringHelper.b(URL, 0, u), version));
                    nURL = StringHelper.e(URL, (u + 1));
                }
            }
            sb.pF('&');
            CookieCollection lst = new CookieCollection();
            for (int r = 0; (r < this.parameters.aR()); r++) {
                ConnectionCredentials pr = (ConnectionCredentials)this.parameters.V(r);
                // Enabled entries are encoded and included, except realm, which still goes into
                // the header written by BuildAuthorizationHeader.
                if ((pr.IsEnabled() && !pr.GetKey().Equals("realm"))) {
                    lst.Add((Encode(pr.GetKey(), version) + ('=' + Encode(pr.GetSecret(), version))));
                }
            }
            // A form-encoded request body counts as extra parameters: its pairs are joined to the
            // query with '&' and handled the same way. The content type is compared
            // case-insensitively, and a body of any other type is left out of the signature.
            if ((!StringUtil.lS(requestBody) && !StringUtil.lS(contentType))) {
                bool ret;
                if ((ret = contentType.ToLower().Equals("application/x-www-form-urlencoded"))) {
                    if ((nURL.Length > 0)) {
                        nURL = (nURL + '&');
                    }
                    nURL = (nURL + requestBody);
                }
            }
            // Query and body pairs are taken as already encoded and are not passed through Encode.
            // A pair that splits into a single piece, such as "flag", is written as "flag=".
            if ((nURL.Length > 0)) {
                CookieCollection pList = new CookieCollection();
                SplitInto(nURL, "&", pList);
                CookieCollection nvList = new CookieCollection();
                for (int r = 0; r < pList.aR(); r++) {
                    nvList.Clear();
                    SplitInto((string)pList.V(r), "=", nvList);
                    if ((nvList.aR() < 1)) {
                        continue;
                    }
                    lst.Add(((string)nvList.V(0) + ("=" + ((nvList.aR() < 2) ? "" : (string)nvList.V(1)))));
                }
            }
            // Only when there is at least one pair does the third part get content; otherwise the
            // result ends with the second '&'.
            if ((lst.aR() > 0)) {
                HtmlWriter sbp = new HtmlWriter();
                this.SortParameters(lst);
                for (int r = 0; (r < lst.aR()); r++) {
                    // Each sorted pair passes through StringUtil.WE with "+" and "%20" before
                    // joining, and the joined text is encoded once more as a whole.
                    sbp.pF(StringUtil.WE(((string)lst.V(r)), "+", "%20"));
                    if ((r != (lst.aR() - 1))) {
                        sbp.pF('&');
                    }
                }
                sb.pF(Encode(sbp.ToString(), version));
            }
            return sb.ToString();
        }
        /// <summary>
        /// Adds the OAuth 1.0 protocol entries, signs them and writes every enabled entry as header
        /// text. Because AddParameter keeps earlier values, any of these names already set through
        /// SetParameter is used as given. _type 0 gives OAuth k="v",k2="v2"; _type 1 gives
        /// k=v&amp;k2=v2; other values give the quoted form without the "OAuth " prefix.
        /// </summary>
        string BuildAuthorizationHeader(string _method, string URL, int _type) {
            AddParameter("oauth_token", accessToken);
            AddParameter("oauth_version", Version());
            AddParameter("oauth_signature_method", SignatureMethodName());
            AddParameter("oauth_consumer_key", ClientId());
            AddParameter("oauth_timestamp", UnixTimestamp().ToString());
            AddParameter("oauth_nonce", StringUtil.WQ());
            string sb = TokenSecret();
            // The signing key is ClientSecret and '&', followed by the token secret after '+' is
            // replaced by "%2B" and the result has passed through StringUtil.lN and StringUtil.Wx.
            string param = StringUtil.Wx(StringUtil.lN(sb.Replace("+", "%2B")), true);
            // PLAINTEXT sends the key itself as oauth_signature. In every branch oauth_signature
            // is added only after the base string has been built from the other entries, so the
            // signature is not part of what it signs.
            if ((signatureMethod == 2)) {
                AddParameter("oauth_signature", (ClientSecret() + ('&' + param)));
            }
            else {
                byte[] burl = StringUtil.Bh(BuildSignatureBaseString(_method, URL));
                // HMAC-SHA1 over the base-string bytes, keyed by bsig, through HmacSigner; any
                // failure is rethrown as the error about missing cryptographic packages.
                if ((signatureMethod == 0)) {
                    byte[] bsig = StringUtil.Bh((ClientSecret() + ('&' + param)));
                    try {
                        AddParameter("oauth_signature", StringUtil.Sl(HmacSigner.j(System.Security.Cryptography.HashAlgorithm.Create("SHA1"), HmacSigner.V(System.Security.Cryptography.HashAlgorithm.Create("SHA1"), bsig), burl)));
                    }
                    catch (Exception ex) {
                        throw ExceptionFactory.ConvertException(ex, OAuthResources.BuildMessage("Cryptographic packages not available, unable to compute HMAC.").f());
                    }
                }
                else if ((signatureMethod == 3)) {
                    byte[] bsig = StringUtil.Bh((ClientSecret() + ('&' + param)));
                    try {
                        AddParameter("oauth_signature", StringUtil.Sl(HmacSigner.j(System.Security.Cryptography.HashAlgorithm.Create("SHA-256"), HmacSigner.V(System.Security.Cryptography.HashAlgorithm.Create("SHA-256"), bsig), burl)));
                    }
                    catch (Exception ex) {
                        throw ExceptionFactory.ConvertException(ex, OAuthResources.BuildMessage("Cryptographic packages not available, unable to compute HMAC.").f());
                    }
                }
                else if ((signatureMethod == 1)) {
                    // An RSA signature set from outside is reused; one computed here is made again
                    // for each request.
                    if ((this.SignatureBytes() == null || this.SignatureBytes() == generatedSignatureBytes)) {
                        // Reuse is decided by reference, so an array passed in through
                        // SignatureBytes is never replaced, even if its contents are equal. The
                        // CryptoClient gets the base string, hash algorithm 0, the certificate
                        // settings and CertificateSubject and "*" passed through StringUtil.No,
                        // and its digest becomes the signature.
                        CryptoClient rsa = new CryptoClient();
                        rsa.SetNonceText(BuildSignatureBaseString(_method, URL));
                        rsa.SetHashAlgorithm(0);
                        rsa.LoadEmpty();
                        rsa.SetKeyRaw(CertificateFile());
                        rsa.SetKeyStoreType(CertificatePassword());
                        rsa.SetKeyAlias(this.CertificateAlias());
                        rsa.SetKeyCommonName((StringUtil.No(this.CertificateSubject(), "*")));
                        rsa.Close();
                        generatedSignatureBytes = rsa.GetDigest();
                        SignatureBytes(generatedSignatureBytes);
                    }
                    try {
                        AddParameter("oauth_signature", StringUtil.Sl(this.SignatureBytes()));
                    }
                    catch (Exception ex) {
                        throw ExceptionFactory.ConvertException(ex, OAuthResources.BuildMessage("Unable to set the oauth signature.").f());
                    }
                }
            }
            HtmlWriter headerText = new HtmlWriter();
            String separator1 = "=\"";
            String separator2 = "\",";
            if ((_type == 0)) {
                headerText.pF("OAuth ");
            }
            else if ((_type == 1)) {
                separator1 = "=";
                separator2 = "&";
            }
            // Every enabled entry goes out, realm and caller-added entries included; values pass
            // through Encode, while keys are written as they are.
            for (int r = 0; (r < this.parameters.aR()); r++) {
                ConnectionCredentials par = (ConnectionCredentials)this.parameters.V(r);
                if (par.IsEnabled()) {
                    headerText.pF(par.GetKey());
                    headerText.pF(separator1);
                    headerText.pF(Encode(par.GetSecret(), version));
                    headerText.pF(separator2);
                }
            }
            // Taking the text up to al() - 1 leaves off the last character, the ',' or '&' after
            // the final pair, so the quoted form ends with its closing quote.
            string ret = StringHelper.V(headerText, 0, (headerText.al() - 1));
            return ret;
        }
        /// <summary>
        /// Sends qry to URL on conn and hands the outcome to ParseResponse. For version 1 the
        /// header is built before aY receives the URL, so each send signs the entries present at
        /// that moment. A LogException is held rather than thrown, and when no text came back the
        /// no-argument f() call supplies it, so the error reply can still be parsed for details.
        /// Other exceptions pass through once lastResponse is set.
        /// </summary>
        void SendRequest(string URL, ResponseSettings conn, HttpRequestHandler qry) {
            LogException e1 = null;
            string results = null;
            HttpBodyReader doWebRequest = new HttpBodyReader();
            try {
                if ((version == 1)) {
                    conn.w(BuildAuthorizationHeader("POST", URL, 0));
                }
                conn.aY(URL);
                results = doWebRequest.f(qry, "POST");
            }
            catch (LogException e) {
                e1 = e;
            }
            finally {
                if ((results == null)) {
                    results = doWebRequest.f();
                }
                lastResponse = results;
            }
            // checkresponse is true when gb() gives null or a list whose n() is 0; only then does
            // ParseResponse collect error fields from the reply.
            ValueList<string> tlist = conn.gb();
            ParseResponse(e1, qry, results, ((tlist == null) || (tlist.n() == 0)));
        }
        /// <summary>
        /// Rethrows the request error unchanged when the lS test on the reply text holds. Otherwise
        /// the reply is read by its first non-blank character: '{' as JSON, '&lt;' as XML, and
        /// anything else through StringUtil.dS as key and value text. Each field becomes an entry
        /// added with false.
        /// </summary>
        void ParseResponse(LogException e1, HttpRequestHandler qry, string xret, bool checkresponse) {
            if (((e1 != null) && StringUtil.lS(xret))) {
                throw e1;
            }
            try {
                // Clearing here also discards the entries sent with the request, so a value set
                // with SetParameter must be set again before the next request.
                parameters.Clear();
                // A null reply with no request error throws here and is wrapped by the catch
                // below.
                xret = xret.Trim();
                if (!(xret.StartsWith("{"))) {
                    if (!(xret.StartsWith("<"))) {
                        CookieCollection keys = new CookieCollection();
                        CookieCollection values = new CookieCollection();
                        StringUtil.dS(xret, keys, values, 3);
                        for (int r = 0; (r < keys.aR()); r++) {
                            parameters.Add(new ConnectionCredentials((string)keys.V(r), (string)values.V(r), false));
                        }
                    }
                    else {
                        // XML sections are read with '/' as delimiter, and each section's name and
                        // description become a reply entry.
                        xmlReader.CloseReader();
                        xmlReader.SetTrimEnabled(true);
                        xmlReader.DecodeValue("StringProcessingOptions=1");
                        xmlReader.RemoveKey(xret);
                        xmlReader.SetDelimiter("/");
                        for (int r = 0; (r < xmlReader.GetSectionCount()); r++) {
                            string key = xmlReader.GetSectionName(r);
                            string val = xmlReader.GetSectionDescription(r);
                            parameters.Add(new ConnectionCredentials(key, val, false));
                        }
                    }
                }
                else {
                    // Only the top-level members of the JSON object are read: the tag is reset to
                    // "/" before the loop and after each item. Members whose type name matches
                    // "NULL" under StringUtil.Nu are skipped.
                    jsonParser.EndObject();
                    jsonParser.SetEnabled(true);
                    jsonParser.ResolveReference("StringProcessingOptions=3");
                    jsonParser.ReadAndReset(xret);
                    jsonParser.SetCurrentTag("/");
                    for (int r = 0; (r < jsonParser.GetItemCount()); r++) {
                        jsonParser.SetCurrentTag(jsonParser.GetNodeValue() + ('/' + jsonParser.GetItemKey(r)));
                        string path = jsonParser.GetTokenTypeName();
                        if ((!StringUtil.Nu(path, "NULL"))) {
                            string key = jsonParser.GetPath();
                            string val = jsonParser.GetErrorText();
                            parameters.Add(new ConnectionCredentials(key, val, false));
                        }
                        jsonParser.SetCurrentTag("/");
                    }
                }
                // Token fields are picked out of reply entries case-insensitively. oauth_token,
                // access_token and token all feed AccessToken, so when several are present the
                // last one wins; for example access_token=A followed by token=B leaves B. This
                // step runs even when the request failed.
                for (int r = 0; (r < this.parameters.aR()); r++) {
                    ConnectionCredentials par = (ConnectionCredentials)this.parameters.V(r);
                    if ((!par.IsEnabled())) {
                        String key = par.GetKey().ToLower();
                        if ((key.Equals("oauth_token") || key.Equals("access_token") || key.Equals("token"))) {
                            this.AccessToken(par.GetSecret());
                        }
                        else if ((key.Equals("oauth_token_secret"))) {
                            this.TokenSecret(par.GetSecret());
                        }
                    }
                }
            }
            catch (Exception ex) {
                // A parse failure is reported only when the request itself succeeded; after a
                // failed request the request error below takes priority.
                if ((e1 == null)) {
                    throw ExceptionFactory.WrapException(ex);
                }
            }
            if (!(e1 == null)) {
                String _error = "";
                String _error_description = "";
                String _error_url = "";
                // Error details are collected by substring of the lowered key, tested in this
                // order: description or message, then uri or url, then error or code. So
                // error_description feeds the description, error_uri the URL, and error the error
                // code. Several matches in one group are joined with spaces, and entries whose
                // values pass the lS test are skipped.
                if ((checkresponse == true)) {
                    for (int r = 0; r < parameters.aR(); r++) {
                        ConnectionCredentials par = (ConnectionCredentials)parameters.V(r);
                        if (par.IsEnabled()) {
                            continue;
                        }
                        String key = par.GetKey().ToLower();
                        String val = par.GetSecret();
                        if (StringUtil.lS(val)) {
                            continue;
                        }
                        if (key.Contains("description") || key.Contains("message")) {
                            _error_description = (_error_description + (((_error_description.Length == 0) ? "" : " ") + val));
                        }
                        else if (key.Contains("uri") || key.Contains("url")) {
                            _error_url = (_error_url + (((_error_url.Length == 0) ? "" : " ") + val));
                        }
                        else if (key.Contains("error") || key.Contains("code")) {
                            _error = (_error + (((_error.Length == 0) ? "" : " ") + val));
                        }
                    }
                }
                // OAuthFlow.ThrowOAuthError receives whatever was collected, which is all empty
                // when checkresponse was false.
                OAuthFlow.ThrowOAuthError(e1, qry, _error, _error_description, _error_url);
            }
        }
        /// <summary>
        /// Overwrites the value of the first enabled entry with this name, matched after the name
        /// is lowered; otherwise adds a new entry under the name as given. Unlike AddParameter, it
        /// applies no value test. The entry lasts until the next reply is parsed.
        /// </summary>
        public void SetParameter(string name, string value) {
            int idx = FindParameter(name, true);
            if ((idx >= 0)) {
                ConnectionCredentials parr = (ConnectionCredentials)parameters.V(idx);
                parr.SetSecret(value);
            }
            else {
                parameters.Add(new ConnectionCredentials(name, value));
            }
        }
        /// <summary>
        /// Gives the lower-case hex SHA-256 of the UTF-8 bytes of data, always 64 characters
        /// because "x2" pads each byte to two digits. It is used for the hash parameter, for
        /// example over clientSecret|code. Any exception, such as one from null data, yields an
        /// empty string.
        /// </summary>
        public static string ComputeSha256Hex(string data) {
            try {
                System.Security.Cryptography.SHA256Managed sha256 = new System.Security.Cryptography.SHA256Managed();
                byte[] hashValue = sha256.ComputeHash(Encoding.UTF8.GetBytes(data), 0, Encoding.UTF8.GetByteCount(data));
                HtmlWriter sb = new HtmlWriter();
                for (int r = 0; (r < hashValue.Length); r++) {
                    string hex = hashValue[r].ToString("x2");
                    if ((hex.Length == 1)) {
                        sb.pF('0');
                    }
                    sb.pF(hex);
                }
                return sb.ToString();
            }
            catch (Exception) {
                return "";
            }
        }
        /// <summary>
        /// Exchanges a code, refresh token, password or assertion for a token. The connection,
        /// Basic header, body and extra headers from method are set up before URL is checked.
        /// Version 1 adds oauth_verifier, requires a client id and secret, and leaves signing to
        /// SendRequest. Version 2 builds a form body from the enabled parameters plus httpParams
        /// and passes it to SetRequestBodyText after any RequestBody text. Tokens reach AccessToken
        /// and TokenSecret through ParseResponse.
        /// </summary>
        public void RequestAccessToken(string URL, string authorizationCode, string refreshToken, bool bHash, bool clientPassword, bool useReqBody, ConnectionSettings method, ConnectionSettings httpParams, ConnectionSettings nvrParams) {
            ResponseSettings conn = GetConnection(config, connection);
            ConfigureRequest(conn, assertionParameterName);
            HttpRequestHandler qry = new HttpRequestHandler(conn);
            if ((clientPassword == true)) {
                // Client credentials go in a Basic header made from clientId, ':' and clientSecret
                // through StringUtil.ST; version 2 then skips the useReqBody credentials branch.
                conn.w((("Basic " + StringUtil.ST(((clientId + (":" + clientSecret)))))));
            }
            qry.UsePrimarySink(new OAuthHandler());
            if (!(StringUtil.lS(requestBody))) {
                qry.SetRequestBodyText(requestBody);
                conn.Pj(contentType);
            }
            if ((method != null)) {
                // Each key of method is passed with its value to conn.r.
                ParamEnumerator iterator = method.aS();
                while ((iterator.aT())) {
                    String rm = iterator.aR().ToString();
                    conn.r(rm, method.O(rm).ToString());
                }
            }
            if ((StringUtil.lS(URL))) {
                throw OAuthResources.CreateTimeoutError("No access token URL specified.");
            }
            if ((version == 1)) {
                if ((!(StringUtil.lS(authorizationCode)))) {
                    AddParameter("oauth_verifier", authorizationCode);
                }
                if ((StringUtil.lS(clientId))) {
                    throw OAuthResources.CreateProtocolError("No client Id specified in ClientId property.");
                }
                if ((StringUtil.lS(this.clientSecret))) {
                    throw OAuthResources.CreateProtocolError("No client secret specified in ClientSecret property.");
                }
            }
            else if ((version == 2)) {
                HtmlWriter xparam = new HtmlWriter();
                if ((includeClientSecret || useJwtBearerGrant)) {
                    // The assertion goes under assertionParameterName, and AddParameter drops it
                    // when its value fails the test.
                    AddParameter(assertionParameterName, assertion);
                    if ((sendClientCredentials)) {
                        AddParameter("client_id", clientId);
                        AddParameter("client_secret", clientSecret);
                    }
                }
                if ((useJwtBearerGrant)) {
                    AddParameter("grant_type", "urn:ietf:params:oauth:grant-type:jwt-bearer");
                }
                else {
                    // The implicit grant (2) is refused here, and the code grant (0) requires
                    // authorizationCode.
                    if ((grantType == 2)) {
                        throw OAuthResources.CreateAuthError("Invalid authorization grant type.");
                    }
                    if ((grantType == 0)) {
                        if ((StringUtil.lS(authorizationCode))) {
                            throw OAuthResources.CreateTimeoutError("No AuthorizationCode specified.");
                        }
                    }
                    // Body credentials are sent only without a Basic header and with useReqBody.
                    // With bHash, a hash of clientSecret|authorizationCode is sent instead of
                    // client_secret, except for refresh, which hashes the refresh token below.
                    // Without bHash, client_secret is sent unless includeClientSecret is set.
                    // Example: secret s and code c give hash = ComputeSha256Hex("s|c").
                    if ((!clientPassword)) {
                        if ((useReqBody)) {
                            AddParameter("client_id", clientId);
                            if ((bHash)) {
                                if ((grantType != 4)) {
                                    AddParameter("hash", ComputeSha256Hex((clientSecret + ('|' + authorizationCode))));
                                }
                            }
                            else if ((!(includeClientSecret))) {
                                AddParameter("client_secret", clientSecret);
                            }
                        }
                    }
                    // Refresh needs refreshToken, and the SAML grants take their assertion in the
                    // switch below. Every other grant, password and client included, reaches the
                    // code branch, where AddParameter leaves out a code that fails its value test.
                    if ((grantType == 4) || (grantType == 6) || (grantType == 7)) {
                        if ((grantType == 4)) {
                            if ((!(StringUtil.lS(refreshToken)))) {
                                AddParameter("refresh_token", refreshToken);
                                if ((bHash)) {
                                    AddParameter("hash", ComputeSha256Hex((clientSecret + ('|' + refreshToken))));
                                }
                            }
                            else {
                                throw OAuthResources.CreateTimeoutError("RefreshToken is required to refresh the access token.");
                            }
                        }
                    }
                    else {
                        AddParameter("code", authorizationCode);
                        // Without a redirectUri value the out-of-band URN is sent. code_verifier
                        // is sent whenever one was set through CodeVerifier.
                        if ((useRedirectUri)) {
                            if ((!(StringUtil.lS(redirectUri)))) {
                                AddParameter("redirect_uri", redirectUri);
                            }
                            else {
                                AddParameter("redirect_uri", "urn:ietf:wg:oauth:2.0:oob");
                            }
                        }
                        if ((!(StringUtil.lS(this.codeVerifier)))) {
                            AddParameter("code_verifier", this.codeVerifier);
                        }
                    }
                    if ((IncludeGrantType())) {
                        // web_server (5) is sent as type=web_server rather than as grant_type. The
                        // SAML grants send authorizationCode and the config's "verifier" value
                        // passed through StringUtil.No, or "" in place of the latter when there is
                        // no config. Implicit never reaches this switch, having been refused
                        // above.
                        switch (grantType)
                        {
                            case 0:
                                AddParameter("grant_type", "authorization_code");
                                break;
                            case 1:
                                AddParameter("grant_type", "password");
                                break;
                            case 3:
                                AddParameter("grant_type", "client_credentials");
                                break;
                            case 4:
                                AddParameter("grant_type", "refresh_token");
                                break;
                            case 5:
                                AddParameter("type", "web_server");
                            break;
                            case 6: {
                                AddParameter("grant_type", "urn:ietf:params:oauth:grant-type:saml1_1-bearer");
                                String assertion = StringUtil.No(authorizationCode, ((config != null) ? config.pi("verifier") : ""));
                                AddParameter("assertion", assertion);
                            } break;
                            case 7: {
                                AddParameter("grant_type", "urn:ietf:params:oauth:grant-type:saml2-bearer");
                                String assertion = StringUtil.No(authorizationCode, ((config != null) ? config.pi("verifier") : ""));
                                AddParameter("assertion", assertion);
                            } break;
                        }
                    }
                }
                // Body pairs use encoded keys. When httpParams holds the encoded key, its value is
                // used as given, without encoding, and the key is recorded in lst so the second
                // loop does not repeat it. The remaining httpParams pairs follow, also unencoded.
                // Example: entries code and state with httpParams {code: R, extra: 1} give
                // code=R&state=...&extra=1.
                ValueList<string> lst = new ValueList<string>();
                for (int r = 0; (r < this.parameters.aR()); r++) {
                    ConnectionCredentials par = (ConnectionCredentials)this.parameters.V(r);
                    if (par.IsEnabled()) {
                        string name = Encode(par.GetKey(), version);
                        xparam.pF(name);
                        xparam.pF('=');
                        string value = "";
                        if ((httpParams.ContainsKey(name))) {
                            value = ((string)httpParams.O(name));
                            lst.Add(name);
                        }
                        else {
                            value = Encode(par.GetSecret(), version);
                        }
                        xparam.pF(value);
                        xparam.pF('&');
                    }
                }
                ParamEnumerator iterator = httpParams.aS();
                while ((iterator.aT())) {
                    String rm = ((string)iterator.aR());
                    if (!(lst.Contains(rm))) {
                        xparam.pF(rm);
                        xparam.pF('=');
                        xparam.pF(httpParams.O(rm));
                        xparam.pF('&');
                    }
                }
                // Taking xparam up to al() - 1 leaves off the trailing '&'; with no pairs at all
                // the body is empty.
                if ((xparam.al() > 0)) {
                    qry.SetRequestBodyText((StringHelper.V(xparam, 0, (xparam.al() - 1))));
                }
                else {
                    qry.SetRequestBodyText((""));
                }
                // Version 2 always sends form encoding, whatever ContentType held.
                conn.Pj("application/x-www-form-urlencoded");
            }
            // lastRequestBody is filled and the handler reset even when the send throws; for the
            // client credentials grant conn.w is also given an empty string.
            try {
                SendRequest(URL, conn, qry);
            }
            finally {
                lastRequestBody = qry.GetContentType();
                if ((grantType == 3)) {
                    conn.w("");
                }
                qry.ResetState();
            }
        }
        /// <summary>
        /// Polls accessTokenURL, sleeping 500 ms between attempts, until ParseResponse leaves a
        /// value in AccessToken or pollTimeoutSeconds pass. AccessToken is not cleared first, so a
        /// token already present ends the loop after one attempt. Each reply or error goes through
        /// ParseResponse like any other request.
        /// </summary>
        public void WaitForAccessToken(string accessTokenURL) {
            if ((StringUtil.lS(accessTokenURL))) {
                throw OAuthResources.CreateTimeoutError("No access token URL specified.");
            }
            ResponseSettings conn = GetConnection(config, connection);
            ConfigureRequestDefaults(conn);
            conn.aY(accessTokenURL);
            HttpRequestHandler qry = new HttpRequestHandler(conn);
            // xtime is derived once from StringUtil.WS() and pollTimeoutSeconds through
            // StringUtil.lT, and after each attempt WS() is compared with it.
            DateTime xtime = StringUtil.lT(StringUtil.WS(), pollTimeoutSeconds);
            bool bTimeout = false;
            while ((true)) {
                LogException e1 = null;
                HttpCaller doWebRequest = new HttpCaller();
                try {
                    lastResponse = doWebRequest.O(qry);
                }
                catch (LogException e) {
                    e1 = e;
                }
                bTimeout = (StringUtil.lS(StringUtil.WS(), xtime) == 1);
                ValueList<string> tlist = conn.gb();
                ParseResponse(e1, qry, lastResponse, ((tlist == null) || (tlist.n() == 0)));
                if ((StringUtil.lS(accessToken) && !(bTimeout))) {
                    try {
                        System.Threading.Thread.Sleep(500);
                    }
                    catch (Exception) {
                    }
                    continue;
                }
                break;
            }
            // The flag comes from the last attempt and is only checked after the loop.
            if ((bTimeout)) {
                throw ExceptionFactory.CreateDefaultError(OAuthResources.BuildMessage("Timeout. Please try again.").b(327681).f());
            }
        }
        /// <summary>
        /// First step of the OAuth 1.0 flow. It checks the client id, secret and URL, adds
        /// oauth_callback with redirectUri or "oob", and sends through SendRequest, which signs
        /// when Version is 1. The reply's oauth_token and oauth_token_secret end up in AccessToken
        /// and TokenSecret.
        /// </summary>
        public void RequestTemporaryToken(string requestTokenURL) {
            if ((StringUtil.lS(clientId))) {
                throw OAuthResources.CreateProtocolError("No client Id specified in ClientId property.");
            }
            if ((StringUtil.lS(this.clientSecret))) {
                throw OAuthResources.CreateProtocolError("No client secret specified in ClientSecret property.");
            }
            if ((StringUtil.lS(requestTokenURL))) {
                throw OAuthResources.CreateTimeoutError("No request token URL specified.");
            }
            if ((!(StringUtil.lS(redirectUri)))) {
                AddParameter("oauth_callback", redirectUri);
            }
            else {
                AddParameter("oauth_callback", "oob");
            }
            ResponseSettings conn = GetConnection(config, connection);
            conn.eT(logger);
            ConfigureRequestDefaults(conn);
            HttpRequestHandler qry = new HttpRequestHandler(conn);
            qry.UsePrimarySink(new OAuthHandler());
            try {
                SendRequest(requestTokenURL, conn, qry);
            }
            finally {
                lastRequestBody = qry.GetContentType();
                qry.ResetState();
            }
        }
        /// <summary>
        /// Builds the authorization URL. When queryParams has entries, only those are written, with
        /// keys as given and values encoded, and a "fromresponse" value for token or oauth_token is
        /// replaced by AccessToken. Otherwise version 1 writes oauth_token, and version 2 adds
        /// client_id, response_type, the redirect parameter and the code challenge pair to the
        /// parameter list and writes every enabled entry.
        /// </summary>
        public string BuildAuthorizationUrl(OAuthSettings template, String baseURL, ConnectionSettings queryParams) {
            if ((StringUtil.lS(baseURL))) {
                throw OAuthResources.CreateTimeoutError("No authorization URL specified.");
            }
            HtmlWriter sb = new HtmlWriter();
            sb.pF(baseURL);
            // A base URL that already has a query is continued with '&', so "host/auth?x=1" gets
            // "&" and then the new pairs.
            sb.pF((baseURL.IndexOf('?') < 0) ? '?' : '&');
            if ((queryParams.al() > 0)) {
                ParamEnumerator iterator = queryParams.aS();
                while ((iterator.aT())) {
                    Object key = iterator.aR();
                    string val = ((string)queryParams.O(key));
                    if ((key.Equals("token") || key.Equals("oauth_token"))) {
                        if ((val.Equals("fromresponse"))) {
                            val = accessToken;
                        }
                    }
                    sb.pF(key + "=");
                    sb.pF(Encode(val, version));
                    sb.pF('&');
                }
            }
            else if ((version == 1)) {
                if ((!(StringUtil.lS(accessToken)))) {
                    sb.pF("oauth_token=");
                    sb.pF(Encode(accessToken, version));
                }
                else {
                    throw OAuthResources.CreateTimeoutError("No token specified in Token property.");
                }
            }
            else if ((version == 2)) {
                if ((StringUtil.lS(clientId))) {
                    throw OAuthResources.CreateProtocolError("No client Id specified in ClientId property.");
                }
                else if ((grantType != 0 && grantType != 2 && grantType != 5)) {
                    throw OAuthResources.CreateAuthError("Invalid authorization grant type.");
                }
                else {
                    AddParameter("client_id", clientId);
                    // The code grant (0) asks for "code"; implicit and web_server both ask for
                    // "token".
                    AddParameter("response_type", (grantType == 0) ? "code" : "token");
                    if ((useRedirectUri)) {
                        // An entry keyed CallbackUrlKey, matched exactly and whatever its
                        // IsEnabled, renames the redirect parameter: its value becomes the name,
                        // and the entry is removed so it is not written. Example:
                        // CallbackUrlKey=callback sends callback= followed by the redirect URI.
                        String name = "redirect_uri";
                        for (int r = 0; (r < parameters.aR()); r++) {
                            ConnectionCredentials par = (ConnectionCredentials)parameters.V(r);
                            if ((par.GetKey().Equals(CallbackUrlKey))) {
                                name = par.GetSecret();
                                parameters.Remove(par);
                                break;
                            }
                        }
                        if ((!(StringUtil.lS(redirectUri)))) {
                            AddParameter(name, redirectUri);
                        }
                        else {
                            AddParameter(name, "urn:ietf:wg:oauth:2.0:oob");
                        }
                    }
                    // code_challenge_method is S256 unless it was changed through
                    // CodeChallengeMethod.
                    if ((!(StringUtil.lS(codeChallenge)))) {
                        AddParameter("code_challenge", codeChallenge);
                        AddParameter("code_challenge_method", codeChallengeMethod);
                    }
                    // These added entries stay in the parameter list until a reply is parsed, so a
                    // request built before then still sees them.
                    for (int r = 0; (r < parameters.aR()); r++) {
                        ConnectionCredentials par = (ConnectionCredentials)parameters.V(r);
                        if ((par.IsEnabled())) {
                            sb.pF(Encode(par.GetKey(), version));
                            sb.pF('=');
                            sb.pF(Encode(par.GetSecret(), version));
                            sb.pF('&');
                        }
                    }
                }
            }
            // When the text ends in '&', sb.pv is given the index of that character; a trailing
            // '?' is not checked.
            if ((sb.ToString().EndsWith("&"))) {
                sb.pv((sb.al() - 1));
            }
            string ret = sb.ToString();
            return ret;
        }
        /// <summary>
        /// Password grant with a hand-built body: grant_type=password with username and password
        /// through StringUtil.lB, then client credentials either in a Basic header or as body
        /// pairs, then every httpParams pair. The parameter list is not used for the body. The
        /// scope argument, not the field, is copied into httpParams only when httpParams has no
        /// scope or its scope passes the lS test.
        /// </summary>
        public void RequestTokenWithPassword(string baseURL, string user, string password, string scope, ConnectionSettings httpParams, bool useBasicAuth) {
            if ((config != null)) {
                // The config's password and user settings are set to null before a connection is
                // made from config.
                config.Sl("password", null);
                config.Sl("user", null);
            }
            ResponseSettings conn = GetConnection(config, connection);
            conn.eT(logger);
            // VT receives client_id and client_secret here and VV the token names, a smaller set
            // than ConfigureRequest uses.
            conn.VT().Add("client_id");
            conn.VT().Add("client_secret");
            conn.PL(true);
            if ((!(conn.VV().Contains("access_token")))) {
                conn.VV().Add("access_token");
            }
            if ((!(conn.VV().Contains("id_token")))) {
                conn.VV().Add("id_token");
            }
            if ((!(conn.VV().Contains("refresh_token")))) {
                conn.VV().Add("refresh_token");
            }
            conn.PX(true);
            HttpRequestHandler qry = new HttpRequestHandler(conn);
            HtmlWriter post = new HtmlWriter();
            if ((!StringUtil.lS(scope) && (!httpParams.ContainsKey("scope") || StringUtil.lS((string)httpParams.O("scope"))))) {
                httpParams.V("scope", scope);
            }
            post.pF(("grant_type=password&username=" + (StringUtil.lB(user) + ("&password=" + StringUtil.lB(password)))));
            if ((useBasicAuth)) {
                conn.w((("Basic " + StringUtil.ST(((clientId + (":" + clientSecret)))))));
            }
            else {
                if ((!(StringUtil.lS(clientId)))) {
                    post.pF('&').pF(("client_id=" + StringUtil.lB(clientId)));
                }
                if ((!(StringUtil.lS(clientSecret)))) {
                    post.pF('&').pF(("client_secret=" + StringUtil.lB(clientSecret)));
                }
            }
            ParamEnumerator iterator = httpParams.aS();
            while ((iterator.aT())) {
                // Keys from httpParams are written as given, and only their values go through
                // StringUtil.lB.
                String name = ((string)iterator.aR());
                post.pF(('&' + (name + ('=' + StringUtil.lB((string)httpParams.O(name))))));
            }
            qry.SetRequestBodyText(post.ToString());
            conn.Pj("application/x-www-form-urlencoded");
            try {
                SendRequest(baseURL, conn, qry);
            }
            finally {
                lastRequestBody = qry.GetContentType();
                qry.ResetState();
            }
        }
        /// <summary>
        /// ConfigureRequest with no extra name.
        /// </summary>
        public void ConfigureRequestDefaults(ResponseSettings conn) {
            ConfigureRequest(conn, null);
        }
        /// <summary>
        /// Prepares conn for a token call. Names that carry secrets go into VT, plus callback when
        /// it is not null, token names go into VV, and logger is attached through eT. VV names are
        /// added only when missing, but VT names are added on every call, so repeated calls on a
        /// shared connection add them again.
        /// </summary>
        public void ConfigureRequest(ResponseSettings conn, string callback) {
            conn.VT().Add("client_secret");
            conn.VT().Add("refresh_token");
            conn.VT().Add("code");
            conn.VT().Add("assertion");
            conn.PL(true);
            conn.eT(logger);
            if ((callback != null)) {
                conn.VT().Add(callback);
            }
            if ((!(conn.VV().Contains("access_token")))) {
                conn.VV().Add("access_token");
            }
            if ((!(conn.VV().Contains("token")))) {
                conn.VV().Add("token");
            }
            if ((!(conn.VV().Contains("id_token")))) {
                conn.VV().Add("id_token");
            }
            if ((!(conn.VV().Contains("refresh_token")))) {
                conn.VV().Add("refresh_token");
            }
            if ((!(conn.VV().Contains("oauth_token")))) {
                conn.VV().Add("oauth_token");
            }
            if ((!(conn.VV().Contains("oauth_token_secret")))) {
                conn.VV().Add("oauth_token_secret");
            }
            conn.PX(true);
        }
        public void RequestBody(string body) {
            requestBody = body;
        }
        public void ContentType(string mimeType) {
            contentType = mimeType;
        }
        public void SendClientCredentials(bool useBasicAuth) {
            // Stores the flag RequestAccessToken reads to add client_id and client_secret next to
            // the assertion.
            sendClientCredentials = useBasicAuth;
        }
        public void AssertionParameterName(string callback) {
            assertionParameterName = callback;
        }
        public void UseRedirectUri(bool url) {
            useRedirectUri = url;
        }
        public void AllowInsecureConnections(bool useStaticResponse) {
            this.allowInsecureConnections = useStaticResponse;
        }
        public void PollTimeoutSeconds(int timeout) {
            pollTimeoutSeconds = timeout;
        }
        /// <summary>
        /// Returns the connection from the second constructor when there is one. Otherwise it makes
        /// a new one from the config source, first setting connectionpoolkey to "OAuthOputils" when
        /// cm.pg gives zero or less, and returns null when there is no config either.
        /// </summary>
        ResponseSettings GetConnection(IConfigSource cm, ResponseSettings conn) {
            ResponseSettings nconn;
            if ((conn != null)) {
                nconn = conn;
            }
            else if ((cm == null)) {
                nconn = null;
            }
            else {
                if ((cm.pg("connectionpoolkey") <= 0)) {
                    cm.Sl("connectionpoolkey", "OAuthOputils");
                }
                nconn = new ResponseSettings(cm, logger);
            }
            return nconn;
        }
        /// <summary>
        /// Version 1 text goes through StringUtil.lE and any other version through StringUtil.lB,
        /// so changing Version switches the encoder every builder here uses.
        /// </summary>
        static string Encode(string data, int version) {
            string response;
            if ((version == 1)) {
                response = StringUtil.lE(data);
            }
            else {
                response = StringUtil.lB(data);
            }
            return response;
        }
        /// <summary>
        /// Key whose entry, in BuildAuthorizationUrl, supplies the name of the redirect parameter.
        /// It is a public static field, so a change affects every instance.
        /// </summary>
        public static string CallbackUrlKey = "CallbackUrlKey";
    }
}
