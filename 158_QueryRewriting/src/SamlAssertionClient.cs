/*
 * Obtains SAML assertions, turns them into a list of claims and checks their signatures. A token
 * can be requested from a security token service over SOAP, or assertion XML can be supplied
 * directly; both routes end in LoadAssertion. LoadAssertion decrypts an encrypted assertion, reads
 * its header, subject, conditions and statements into claims, then verifies the signature. The
 * shared reader field holds the document being parsed, and each parse helper relies on the earlier
 * ones having loaded it. Request and response text from the exchanges in PostRequest,
 * ReadIdcrlAuthParams and GetSpOnlineCookie is appended to trace logs that are exposed through
 * GetSettingValue.
 */
using System;
using System.Globalization;

namespace QueryRewriting {
    /// <summary>
    /// Acts as its own ISoapCallbacks handler. Every notification method further down has an empty
    /// body, so such callbacks have no effect on the client's state.
    /// </summary>
    internal sealed class SamlAssertionClient : SoapClientBase, ISoapCallbacks {
        /// <summary>
        /// 0 stands for a SAML 1.x assertion and 1 for SAML 2.0. ParseAssertion overwrites it from
        /// the assertion's namespace. Before any assertion is parsed, the value set by the caller
        /// is what goes into outgoing token requests.
        /// </summary>
        private int samlVersion;
        private string version;
        /// <summary>
        /// Mode 0 or 1 fills in the hosted-service endpoint defaults in SetEndpointMode, and mode 1
        /// also turns on URN mapping in GetServiceAudience. Modes 2 and 3 make ResolveStsUrl skip
        /// the realm lookup.
        /// </summary>
        private int endpointMode;
        /// <summary>
        /// ParseAssertion replaces this with a new list on every load. A list obtained earlier from
        /// GetAssertionItems keeps the previous assertion's claims.
        /// </summary>
        private AssertionList claims = null;
        /// <summary>
        /// Passed to the decryptor as its key resolver when the loaded assertion contains encrypted
        /// data.
        /// </summary>
        private CertificateFingerprint clientCertificate;
        /// <summary>
        /// Certificate of the assertion signer. It is either supplied by the caller through
        /// SetSignedXmlResult or captured from the first successful verification.
        /// </summary>
        private CertificateFingerprint signerCertificate;
        /// <summary>
        /// True only when signerCertificate was captured from a verified assertion. LoadAssertion
        /// clears such a certificate so that the next assertion records its own signer. A
        /// certificate set by the caller is kept across loads.
        /// </summary>
        private bool signerCertificateFromAssertion;
        /// <summary>
        /// Offset passed to TimestampFormatter.t when building the expiry timestamp that follows
        /// the creation time in every token request.
        /// </summary>
        private int expirationOffset = 5;
        private string applicationUrn = "";
        /// <summary>
        /// The assertion text exactly as last loaded, before any decryption.
        /// </summary>
        private string assertionXml = "";
        private string assertionId = "";
        private string issueInstant = "";
        private string issuer = "";
        private string notBefore = "";
        private string notOnOrAfter = "";
        private string nameIdentifier = "";
        private string tokenEndpoint = "";
        private string appliesToUri = "";
        private string localStsUrl = "";
        private string userRealmEndpoint = "";
        /// <summary>
        /// The text that is actually parsed and verified. It equals assertionXml when no encrypted
        /// element was found.
        /// </summary>
        private string decryptedAssertion = "";
        private string securityTokenResponse = "";
        private string ssoDomain;
        /// <summary>
        /// In SAML 1.x assertions, the first value of an attribute whose composed type equals this
        /// string becomes the name identifier, as long as none was set before.
        /// </summary>
        private string nameClaimType = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name";
        /// <summary>
        /// Both XPaths can be changed through GetSettingValue. A value other than "/Assertion" also
        /// makes VerifyAssertionSignature canonicalize the selected subtree before verifying it.
        /// </summary>
        private string assertionXPath = "/Assertion";
        private string encryptedAssertionXPath = "/EncryptedAssertion";
        /// <summary>
        /// The four IDCRL fields are cleared and then refilled by each ReadIdcrlAuthParams call.
        /// GetSpOnlineCookie and the second request in RequestIdcrlToken read them.
        /// </summary>
        private string idcrlType = "";
        private string idcrlEndpoint = "";
        private string idcrlRootDomain = "";
        private string idcrlPolicy = "";
        /// <summary>
        /// Lazily created logs. Each traced exchange appends one block to them, ending with a
        /// separator line.
        /// </summary>
        private TraceLog rawRequest = null;
        private TraceLog rawResponse = null;
        /// <summary>
        /// Shared by the parse chain and by the public node-selection methods. It holds whichever
        /// document DecryptIfEncrypted or ParseAssertion loaded last.
        /// </summary>
        private XPathXmlReader reader;
        private HostContext host;
        /// <summary>
        /// Audience values from the last parsed assertion's AudienceRestriction. They can be read
        /// through the AssertionAudienceCount and AssertionAudienceValue settings.
        /// </summary>
        private StringList audiences = new StringList();
        /// <summary>
        /// Chooses whether GetAssertionXml returns the decrypted text or the raw loaded text. Read
        /// and written through the DecryptAssertion setting.
        /// </summary>
        private bool decryptAssertion = false;

        public SamlAssertionClient(object owner, object context) : base(owner, context) {
            reader = new XPathXmlReader(this, context);
            reader.ul(true);
            // The owner must be a HostContext; any other object makes this cast throw
            // InvalidCastException during construction.
            host = (HostContext)owner;
            claims = new AssertionList();
            samlVersion = 0;
            xe(true);
        }

        public string GetApplicationUrn() {
            string r = this.applicationUrn;
            return r;
        }

        public void SetApplicationUrn(string value) {
            this.applicationUrn = value;
        }

        public string GetAssertionXml() {
            string r;

            // For an assertion that was not encrypted, both branches return the same text, because
            // DecryptIfEncrypted copies the raw XML across.
            if (decryptAssertion) {
                r = this.decryptedAssertion;
            } else {
                r = assertionXml;
            }

            return r;
        }

        /// <summary>
        /// Entry point for every assertion, whether supplied by the caller or fetched from an STS.
        /// The steps must run in this order: parsing reads decryptedAssertion, which decryption
        /// produces. Verification builds its processor with the samlVersion that parsing sets. A
        /// missing assertion node makes ParseAssertion throw 606 before any signature work is
        /// attempted.
        /// </summary>
        public void LoadAssertion(string value) {
            assertionXml = value;
            // A signer certificate captured from a previous assertion is dropped here so that the
            // verification below can record this assertion's signer. A certificate set by the
            // caller is left in place.
            if (signerCertificateFromAssertion) {
                signerCertificate = null;
                signerCertificateFromAssertion = false;
            }
            DecryptIfEncrypted();
            ParseAssertion();
            VerifyAssertionSignature();
        }

        public string GetAssertionId() {
            string r = assertionId;
            return r;
        }

        public void SetAssertionId(string value) {
            assertionId = value;
        }

        public string GetIssueInstant() {
            string r = issueInstant;
            return r;
        }

        public void SetIssueInstant(string value) {
            issueInstant = value;
        }

        public string GetIssuer() {
            string r = issuer;
            return r;
        }

        public void SetIssuer(string value) {
            issuer = value;
        }

        public string GetNotBefore() {
            string r = notBefore;
            return r;
        }

        public void SetNotBefore(string value) {
            notBefore = value;
        }

        public string GetNotOnOrAfter() {
            string r = notOnOrAfter;
            return r;
        }

        public void SetNotOnOrAfter(string value) {
            notOnOrAfter = value;
        }

        public string GetNameIdentifier() {
            string r = nameIdentifier;
            return r;
        }

        public int GetSamlVersion() {
            int r = samlVersion;
            return r;
        }

        public void SetSamlVersion(int value) {
            samlVersion = value;
        }

        public int GetEndpointMode() {
            int r = endpointMode;
            return r;
        }

        /// <summary>
        /// Changing the mode overwrites the user-realm endpoint, token endpoint and applies-to URI.
        /// Custom endpoint values must therefore be set after the mode, not before.
        /// </summary>
        public void SetEndpointMode(int value) {
            endpointMode = value;

            switch (endpointMode) {
                // Modes 1 and 0 set identical endpoint defaults; they differ only in how
                // GetServiceAudience derives the audience.
                case 1:
                    SetUserRealmEndpoint("https://login.microsoftonline.com/GetUserRealm.srf");
                    SetTokenEndpoint("https://login.microsoftonline.com/RST2.srf");
                    SetAppliesToUri("urn:federation:MicrosoftOnline");
                    break;
                case 0:
                    SetUserRealmEndpoint("https://login.microsoftonline.com/GetUserRealm.srf");
                    SetTokenEndpoint("https://login.microsoftonline.com/RST2.srf");
                    SetAppliesToUri("urn:federation:MicrosoftOnline");
                    break;
                // Any other mode, 2 and 3 included, clears all three values, so the caller has to
                // supply its own endpoints.
                default:
                    SetUserRealmEndpoint("");
                    SetTokenEndpoint("");
                    SetAppliesToUri("");
                    break;
            }
        }

        public AssertionList GetAssertionItems() {
            AssertionList r = claims;
            return r;
        }

        public CertificateFingerprint GetClientCertificate() {
            CertificateFingerprint r = clientCertificate;
            return r;
        }

        public void SetClientCertificate(CertificateFingerprint value) {
            clientCertificate = value;
        }

        public string GetTokenEndpoint() {
            string r = this.tokenEndpoint;
            return r;
        }

        public void SetTokenEndpoint(string value) {
            this.tokenEndpoint = value;
        }

        public string GetAppliesToUri() {
            string r = appliesToUri;
            return r;
        }

        public void SetAppliesToUri(string value) {
            appliesToUri = value;
        }

        public string GetLocalStsUrl() {
            string r = localStsUrl;
            return r;
        }

        public void SetLocalStsUrl(string value) {
            localStsUrl = value;
        }

        public CertificateFingerprint GetSignedXmlResult() {
            CertificateFingerprint r = signerCertificate;
            return r;
        }

        /// <summary>
        /// Marks the certificate as caller-supplied. LoadAssertion then keeps it, and
        /// VerifyAssertionSignature does not replace it with the certificate found in the
        /// assertion.
        /// </summary>
        public void SetSignedXmlResult(CertificateFingerprint value) {
            signerCertificate = value;
            signerCertificateFromAssertion = false;
        }

        public string GetUserRealmEndpoint() {
            string r = this.userRealmEndpoint;
            return r;
        }

        public void SetUserRealmEndpoint(string value) {
            this.userRealmEndpoint = value;
        }

        /// <summary>
        /// Requests a token and loads the resulting assertion. ResolveStsUrl picks the STS, either
        /// the configured local one or the one found by a realm lookup. The applies-to URI falls
        /// back to the application URN. The STS URL text then selects between the Kerberos-signed
        /// request and a plain RST request.
        /// </summary>
        public void IssueAssertion() {
            ResetTrace();

            string stsurl = ResolveStsUrl();

            // When StringHelper.qE holds for the resolved URL, the call fails with code 603 before
            // any token request is sent. This includes the case where the realm lookup could not
            // be parsed.
            if (StringHelper.qE(stsurl)) {
                throw new As4Exception(603, "Cannot obtain assertion: LocalSTS must be specified.");
            }

            string appliesTo = GetAppliesToUri();

            if (StringHelper.qE(appliesTo)) {
                appliesTo = GetApplicationUrn();
            }

            string requestBody;

            // An STS URL containing "kerberosmixed" is sent a Kerberos-based request that is
            // HMAC-signed with a session key. Every other URL gets the RstBuilder.i request.
            if (stsurl.Contains("kerberosmixed")) {
                this.IssueKerberosAssertion(appliesTo, stsurl);
            } else {
                // Ze() and ZR() are passed in the positions that RequestIdcrlToken names username
                // and password. The last argument carries the SAML version, so it must be set
                // before issuing.
                requestBody = RstBuilder.i(GetCreationExpiration(), Ze(), ZR(), appliesTo, stsurl, GetSamlVersion());
                string xml = this.PostRequest(stsurl, requestBody, "");
                string assertion = ExtractSecurityToken(xml);
                LoadAssertion(assertion);
            }
        }

        /// <summary>
        /// Performs the two-stage token exchange in RequestIdcrlToken. The result is stored as the
        /// security token response, where GetSpOnlineCookie picks it up. Unlike IssueAssertion, the
        /// result is not parsed as an assertion, and an STS URL for which StringHelper.qE holds is
        /// accepted: RequestIdcrlToken then builds the first-stage token locally.
        /// </summary>
        public void IssueWsTrustToken() {
            ResetTrace();

            string stsurl = ResolveStsUrl();
            string appliesTo = GetAppliesToUri();

            if (StringHelper.qE(appliesTo)) {
                appliesTo = GetApplicationUrn();
            }

            string endpoint = GetTokenEndpoint();
            string audience = GetServiceAudience();
            string assertion = this.RequestIdcrlToken(Ze(), ZR(), endpoint, stsurl, audience, appliesTo);
            SetSecurityTokenResponse(assertion);
        }

        public void LoadRawAssertion(string value) {
            LoadAssertion(value);
        }

        public string GetDecryptedAssertion() {
            string r = this.decryptedAssertion;
            return r;
        }

        /// <summary>
        /// Dispatches named settings. For most names, the branch selected by atts.q() returns the
        /// current value as a string. The other branch stores a value taken from atts. Names not
        /// handled here are passed on to the base class.
        /// </summary>
        protected internal override string GetSettingValue(ConfigReader2 atts) {
            string r = "";

            if (atts.k("DecryptAssertion")) {
                if (atts.q()) {
                    r = decryptAssertion.ToString();
                } else {
                    decryptAssertion = atts.W();
                }
            } else if (atts.k("RawRequest")) {
                // RawRequest, RawResponse and the four IDCRL_ settings can only be read: the other
                // branch returns an empty string and changes nothing.
                if (atts.q()) {
                    r = (rawRequest == null || rawRequest.u() == null ? "" : rawRequest.u());
                } else {
                    return "";
                }
            } else if (atts.k("RawResponse")) {
                if (atts.q()) {
                    r = (rawResponse == null || rawResponse.u() == null ? "" : rawResponse.u());
                } else {
                    return "";
                }
            } else if (atts.k("UserRealm")) {
                if (atts.q()) {
                    r = (this.GetUserRealmEndpoint() == null ? "" : this.GetUserRealmEndpoint());
                } else {
                    SetUserRealmEndpoint(atts.P());
                }
            } else if (atts.k("SSODomain")) {
                if (atts.q()) {
                    r = ssoDomain;
                } else {
                    ssoDomain = atts.P();
                }
            } else if (atts.k("IDCRL_Type")) {
                if (atts.q()) {
                    r = (this.idcrlType == null ? "" : this.idcrlType);
                } else {
                    return "";
                }
            } else if (atts.k("IDCRL_EndPoint")) {
                if (atts.q()) {
                    r = (idcrlEndpoint == null ? "" : idcrlEndpoint);
                } else {
                    return "";
                }
            } else if (atts.k("IDCRL_RootDomain")) {
                if (atts.q()) {
                    r = (this.idcrlRootDomain == null ? "" : this.idcrlRootDomain);
                } else {
                    return "";
                }
            } else if (atts.k("IDCRL_Policy")) {
                if (atts.q()) {
                    r = (this.idcrlPolicy == null ? "" : this.idcrlPolicy);
                } else {
                    return "";
                }
            } else if (atts.k("SPOnlineCookie")) {
                r = GetSpOnlineCookie();
            } else if (atts.k("AssertionXPath")) {
                if (atts.q()) {
                    r = this.assertionXPath;
                } else {
                    this.assertionXPath = atts.P();
                }
            } else if (atts.k("EncryptedAssertionXPath")) {
                if (atts.q()) {
                    r = encryptedAssertionXPath;
                } else {
                    encryptedAssertionXPath = atts.P();
                }
            } else if (atts.k("AssertionAudienceCount") && atts.q()) {
                r = audiences.k().ToString();
            } else if (atts.k("AssertionAudienceValue") && atts.q()) {
                r = audiences.E(atts.o());
            } else {
                r = base.GetSettingValue(atts);
            }

            return r;
        }

        public string GetSecurityTokenResponse() {
            string r = this.securityTokenResponse;
            return r;
        }

        public void SetSecurityTokenResponse(string value) {
            this.securityTokenResponse = value;
        }

        /// <summary>
        /// Returns two timestamps in seconds precision with a literal 'Z': the current time first,
        /// then the time shifted by expirationOffset. The Kerberos path builds its own pair with
        /// milliseconds instead.
        /// </summary>
        private string[] GetCreationExpiration() {
            string samlTimeFormat = "yyyy-MM-dd'T'HH:mm:ss'Z'";
            string[] r = {new TimestampFormatter().o(samlTimeFormat), new TimestampFormatter().t(expirationOffset).o(samlTimeFormat)};
            return r;
        }

        /// <summary>
        /// Performs a two-stage token exchange. Stage one obtains a SAML token: it is built locally
        /// by RstBuilder.h when StringHelper.qE holds for stsurl, and otherwise requested from the
        /// STS. Stage two sends that token to the IDCRL endpoint when both the endpoint and the
        /// token pass the qE check. The returned value is extracted from the last POST response.
        /// </summary>
        private string RequestIdcrlToken(string username, string password, string endpoint, string stsurl, string audience, string appliesTo) {
            string[] creationExpiration = GetCreationExpiration();

            string samlXmlContent = "";
            string transferXmlContent = "";

            if (StringHelper.qE(stsurl)) {
                samlXmlContent = RstBuilder.h(username, password, CreateRequestId());
            } else {
                string requestBody = RstBuilder.i(creationExpiration, username, password, appliesTo, stsurl, GetSamlVersion());
                transferXmlContent = this.PostRequest(stsurl, requestBody, "");
                samlXmlContent = ExtractSecurityToken(transferXmlContent);
            }

            if (!StringHelper.qE(endpoint) && !StringHelper.qE(samlXmlContent)) {
                // Probes the audience URL first so that the root domain and policy from its
                // authentication header can shape the second request.
                ReadIdcrlAuthParams(audience);
                // Falls back to the audience when no root domain was advertised, and to the policy
                // "MBI" when no policy was advertised.
                string requestBody = RstBuilder.N(creationExpiration, samlXmlContent, CreateRequestId(), StringHelper.qE(this.idcrlRootDomain) ? audience : this.idcrlRootDomain, endpoint, StringHelper.qE(this.idcrlPolicy) ? "MBI" : this.idcrlPolicy);
                transferXmlContent = this.PostRequest(endpoint, requestBody, "");
            }

            string r = ExtractSecurityToken(transferXmlContent);
            return r;
        }

        /// <summary>
        /// Sends a request to the given URL only to read the authentication parameters out of the
        /// response header. The URL is the service audience, even though the parameter is named
        /// endpoint. Whatever the service advertises is stored in the four IDCRL fields.
        /// </summary>
        private void ReadIdcrlAuthParams(string endpoint) {
            try {
                xk(EmptyArrays.edg);
                uC(1);
                C("utf-8");
                VKa("X-FORMS_BASED_AUTH_ACCEPTED:f\r\nX-IDCRL_ACCEPTED:t");

                // Any failure of the request is swallowed, so an error status still lets the
                // response header be searched below. The trace runs in any case.
                try {
                    this.j(endpoint);
                } catch (Exception) {
                } finally {
                    TraceRequest();
                    TraceResponse();
                }

                string head = this.KY();
                string[] options = new[] {"X-IDCRL_AUTH_PARAMS_V1", "WWW-Authenticate"};
                string auth = "";

                // The header names are tried in order and the first one that has a value wins. For
                // "WWW-Authenticate: IDCRL Type=x\r\n", h moves past the name plus one character
                // (the colon) to the space. j stops at the CR, and the text between them is
                // trimmed.
                for (int i = 0; i < options.Length; i++) {
                    string option = options[i];
                    int h = head.IndexOf(option, StringComparison.Ordinal);

                    if (h < 0) {
                        continue;
                    }

                    h += option.Length + 1;
                    int j = head.IndexOf("\r", h, StringComparison.Ordinal);

                    // Falls back to LF when the header text has no CR after the name.
                    if (j < 0) {
                        j = head.IndexOf("\n", h, StringComparison.Ordinal);
                    }

                    if (j > h) {
                        auth = StringHelper.Lw(head, h, j).Trim();
                        break;
                    }
                }

                // Cleared before parsing, so parameters from an earlier probe never survive a
                // response that lacks them.
                this.idcrlType = "";
                idcrlEndpoint = "";
                this.idcrlRootDomain = "";
                this.idcrlPolicy = "";

                if (!StringHelper.qE(auth)) {
                    string[] splits = StringHelper.o(auth, ",", true, false);

                    for (int i = 0; i < splits.Length; i++) {
                        string[] sp = StringHelper.o(splits[i], "=", true, false);

                        // Only pieces that split into exactly one key and one value are used; any
                        // other piece is skipped.
                        if (sp.Length != 2) {
                            continue;
                        }

                        // Keys are uppercased with the invariant culture, so "Policy" and "POLICY"
                        // both match. Values go through StringHelper.Sj with space and
                        // double-quote characters.
                        string key = sp[0].ToUpper(CultureInfo.InvariantCulture);
                        string value = StringHelper.Sj(sp[1], new[] {' ', '"'});

                        if (key.Equals("IDCRL TYPE")) {
                            this.idcrlType = value;
                        } else if (key.Equals("ENDPOINT")) {
                            idcrlEndpoint = value;
                        } else if (key.Equals("ROOTDOMAIN")) {
                            this.idcrlRootDomain = value;
                        } else if (key.Equals("POLICY")) {
                            this.idcrlPolicy = value;
                        }
                    }
                }
            } catch (Exception e) {
                throw new As4Exception(e.Message);
            }
        }

        /// <summary>
        /// Exchanges the stored security token for the result of a request to the application URN
        /// plus the IDCRL path. The path is the advertised endpoint, or "/_vti_bin/idcrl.svc/" when
        /// none was advertised. IssueWsTrustToken must run first: it stores the token and, through
        /// ReadIdcrlAuthParams, the advertised type and endpoint. The URN is concatenated directly
        /// with the path here.
        /// </summary>
        private string GetSpOnlineCookie() {
            string r = "";
            string endpoint = this.GetApplicationUrn();

            if (StringHelper.qE(endpoint)) {
                throw new As4Exception(602, "Application URN must be set.");
            }

            string uri = idcrlEndpoint;

            if (StringHelper.qE(uri)) {
                uri = "/_vti_bin/idcrl.svc/";
            }

            string securityToken = GetSecurityTokenResponse();

            // A token wrapped in a BinarySecurityToken element is cut down. The positions just
            // after the first '>' and at the last "</" are handed to StringHelper.Lw to take the
            // enclosed text.
            if (securityToken.StartsWith("<wsse:BinarySecurityToken", StringComparison.Ordinal)) {
                int t = securityToken.IndexOf('>') + 1;
                securityToken = StringHelper.Lw(securityToken, t, securityToken.LastIndexOf("</", StringComparison.Ordinal));
            }

            xk(EmptyArrays.edg);
            uC(1);
            C("utf-8");

            string authType = this.idcrlType;

            // The token is sent with the advertised IDCRL type as its scheme prefix, or with
            // "BPOSIDCRL" when no type was advertised. The type and the token are separated by one
            // space.
            if (StringHelper.qE(authType)) {
                authType = "BPOSIDCRL";
            }

            VKm(authType + " " + securityToken);
            VKa("");

            try {
                this.j(endpoint + uri);

                // The result stays empty when KE() reports zero. Otherwise it is the first entry
                // from uB.
                if (KE() > 0) {
                    r = uB(0).ToString();
                }
            } finally {
                TraceRequest();
                TraceResponse();
            }

            return r;
        }

        /// <summary>
        /// Chooses the audience for the second token request. Modes 0 and 2 and above use the
        /// application URN as it stands. Mode 1 accepts a URN unchanged, and otherwise maps a
        /// service URL to a regional URN.
        /// </summary>
        private string GetServiceAudience() {
            int mode = this.GetEndpointMode();

            switch (mode) {
                case 0: {
                    return this.GetApplicationUrn();
                }

                case 1: {
                    // The URN is lowercased and trimmed only for matching. A value that starts
                    // with "urn:" is returned in its original form.
                    string s = this.GetApplicationUrn().ToLower(CultureInfo.InvariantCulture).Trim();

                    if (s.StartsWith("urn:", StringComparison.Ordinal)) {
                        return this.GetApplicationUrn();
                    }

                    // Matched by substring, in order. A host containing the unnumbered pattern
                    // maps to the first URN, and the "crm4" and "crm5" patterns map to the next
                    // two. A URL that matches none of them throws.
                    if (s.IndexOf("crm.dynamics.com", StringComparison.Ordinal) >= 0) {
                        return "urn:crmna:dynamics.com";
                    }

                    if (s.IndexOf("crm4.dynamics.com", StringComparison.Ordinal) >= 0) {
                        return "urn:crmemea:dynamics.com";
                    }

                    if (s.IndexOf("crm5.dynamics.com", StringComparison.Ordinal) >= 0) {
                        return "urn:crmapac:dynamics.com";
                    }

                    throw new As4Exception("Could not get urn address by Dynamics CRM url.");
                }

                default: {
                    return this.GetApplicationUrn();
                }
            }
        }

        /// <summary>
        /// Returns the STS URL as configured when a local STS is set, or when the mode is 2 or 3,
        /// even if the value is empty. Otherwise it posts a form to the user-realm endpoint and
        /// reads /RealmInfo/STSAuthURL from the reply.
        /// </summary>
        private string ResolveStsUrl() {
            string localSts = GetLocalStsUrl();

            if ((!StringHelper.qE(localSts)) || this.GetEndpointMode() == 3 || this.GetEndpointMode() == 2) {
                return GetLocalStsUrl();
            }

            string endpoint = this.GetUserRealmEndpoint();
            // With an SSO domain configured, the realm is looked up for a placeholder account
            // "dummy@" plus the domain, rather than for Ze().
            string username = StringHelper.qE(this.ssoDomain) ? this.Ze() : ("dummy@" + this.ssoDomain);
            string data = PostRequest(endpoint, "login=" + username + "&xml=1", "application/x-www-form-urlencoded");

            // A reply that cannot be parsed yields an empty string, which IssueAssertion rejects
            // with code 603. A failure of the POST itself is not caught here and propagates as an
            // As4Exception.
            try {
                XPathXmlReader realmReader = new XPathXmlReader(null, u());
                realmReader.ul(true);
                realmReader.VnK(data);
                realmReader.ux("/RealmInfo/STSAuthURL");
                return realmReader.jE();
            } catch (Exception) {
                return "";
            }
        }

        /// <summary>
        /// Sends one POST with a UTF-8 body. The content type defaults to "application/soap+xml"
        /// when the caller's value is rejected by StringHelper.qE. Request and response are traced
        /// in the finally block, so a failed exchange is still logged. Every failure is rethrown as
        /// an As4Exception that keeps only the message.
        /// </summary>
        private string PostRequest(string url, string soap, string contentType) {
            string xml = "";

            try {
                uC(1);
                xk(StringHelper.qI(soap));
                C("utf-8");

                if (StringHelper.qE(contentType)) {
                    VKJ("application/soap+xml");
                } else {
                    VKJ(contentType);
                }

                try {
                    t(url);
                    xml = StringHelper.qW(Kx());
                } finally {
                    TraceRequest();
                    TraceResponse();
                }
            } catch (Exception e) {
                throw new As4Exception(e.Message);
            }

            return xml;
        }

        /// <summary>
        /// Pulls the RequestedSecurityToken element out of a WS-Trust response. The collection form
        /// is tried first, then the single-response form. When neither can be read, any SOAP fault
        /// is used to build the error message, and the method always throws code 604.
        /// </summary>
        private string ExtractSecurityToken(string respond) {
            string saml = "";
            XPathXmlReader xe = new XPathXmlReader(null, u());

            try {
                xe.ul(true);
                xe.VnK(respond);

                if (xe.Qx("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken")) {
                    saml = xe.Ms();
                } else {
                    xe.ux("/Envelope/Body/RequestSecurityTokenResponse/RequestedSecurityToken");
                    saml = xe.Ms();
                }
            } catch (Exception e) {
                string error = e.Message;

                // Fault reading happens in its own try block. If this inspection fails, the
                // original exception message is the one that is reported.
                try {
                    if (xe.uu("/Envelope/Body/Fault")) {
                        xe.ux("/Envelope/Body/Fault");
                        error = xe.Mw();

                        // When the fault has a Reason/Text and an internal error text, the message
                        // becomes the reason text, a colon, then the internal error text.
                        if (xe.uu("/Envelope/Body/Fault/Reason/Text")) {
                            xe.ux("/Envelope/Body/Fault/Reason/Text");
                            error = xe.jE();
                        }

                        if (xe.uu("/Envelope/Body/Fault/Detail/error/internalerror/Text")) {
                            xe.ux("/Envelope/Body/Fault/Detail/error/internalerror/Text");
                            error = error + ":" + xe.jE();
                        }
                    } else if (xe.uu("/Envelope/Body")) {
                        xe.ux("/Envelope/Body");
                        error = xe.Mw();
                    }
                } catch (Exception) {
                }

                throw new As4Exception(604, error);
            }

            return saml;
        }

        private static string CreateRequestId() {
            string t = StringHelper.t();
            return t;
        }

        /// <summary>
        /// Reloads the shared reader with the raw assertion and sets decryptedAssertion. If
        /// encryptedAssertionXPath contains an EncryptedData child, that element is decrypted with
        /// the client certificate as key resolver. Otherwise the raw text is copied unchanged.
        /// </summary>
        private void DecryptIfEncrypted() {
            reader.VOy();
            reader.ul(true);
            reader.VnK(assertionXml);

            if (reader.uu(encryptedAssertionXPath + "/EncryptedData")) {
                reader.ux(encryptedAssertionXPath + "/EncryptedData");
                XmlDecryptor ch2 = new XmlDecryptor(null, u());
                ch2.SetKeyResolver(GetClientCertificate());
                ch2.SetInputXml(reader.Mw());
                ch2.GetOutputXml();
                this.decryptedAssertion = ((XmlStreamProcessor)ch2).GetOutputXml();
            } else {
                this.decryptedAssertion = assertionXml;
            }
        }

        /// <summary>
        /// Verifies the assertion signature and records the signer certificate when none is set
        /// yet. Code 606 is always rethrown. For a custom assertionXPath, code 603 leads to one
        /// retry using the selected node's own text, but only if that text differs from the
        /// canonicalized form by StringHelper.St. Any other error is rethrown.
        /// </summary>
        private void VerifyAssertionSignature() {
            AssertionSignatureProcessor saml = new AssertionSignatureProcessor(null, u(), samlVersion);
            saml.SetAssertionSource(this);
            string assertion2 = GetDecryptedAssertion();
            string assertionoriginal = assertion2;

            // A custom XPath means the assertion sits inside a larger document. The selected
            // subtree is canonicalized with exclusive C14N with comments, and the node's Mw() text
            // is kept as the fallback input.
            if (!this.assertionXPath.Equals("/Assertion")) {
                XPathXmlReader xe = new XPathXmlReader(null, new object());
                xe.ul(true);
                xe.Vnd(assertion2);
                xe.ux(this.assertionXPath);
                assertionoriginal = xe.Mw();
                assertion2 = CanonicalizeXml(assertion2, this.assertionXPath, "http://www.w3.org/2001/10/xml-exc-c14n#WithComments", "", true, false, true);
            }

            saml.SetInputXml(assertion2);

            try {
                saml.Verify();

                if (signerCertificate == null) {
                    signerCertificate = saml.GetOutputFile();
                    signerCertificateFromAssertion = true;
                }
            } catch (As4Exception e) {
                // 606 is the code ParseAssertion uses for a missing assertion node, and it is
                // passed through without retry.
                if (e.N() == 606) {
                    throw e;
                }

                if (e.N() == 603 && !StringHelper.St(assertion2, assertionoriginal)) {
                    saml.SetInputXml(assertionoriginal);
                    saml.Verify();

                    if (signerCertificate == null) {
                        signerCertificate = saml.GetOutputFile();
                        signerCertificateFromAssertion = true;
                    }
                } else {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Static and free of instance state. The canonicalization URI goes to G together with a
        /// fresh TextBuffer. The buffer's L(), the XPath and the flags go to r, and the input text
        /// goes to W. The result is whatever B() returns.
        /// </summary>
        public static string CanonicalizeXml(string str, string xpath1, string canonicalization2, string c, bool findc, bool removeC, bool publicOnly) {
            CanonicalWriter rh = new CanonicalWriter();
            TextBuffer mp = new TextBuffer();
            rh.G(canonicalization2, mp);
            rh.r(mp.L(), xpath1, findc, removeC, c, publicOnly);
            rh.W(str, true);
            string nfo = rh.B();
            string r = nfo;
            return r;
        }

        /// <summary>
        /// Reparses decryptedAssertion into the shared reader. The claims, name identifier and
        /// validity bounds are reset first, so nothing from a previous assertion remains in them.
        /// The assertion's namespace decides the version, and the section parsers then run in
        /// order. The header comes first because later claims take the issuer from it.
        /// </summary>
        private void ParseAssertion() {
            reader.VOy();
            reader.ul(true);
            reader.VnK(this.decryptedAssertion);
            claims = new AssertionList();
            nameIdentifier = "";
            notBefore = "";
            notOnOrAfter = "";

            // A missing assertion node fails with 606. VerifyAssertionSignature never retries on
            // this code.
            if (!reader.uu(this.assertionXPath)) {
                throw new As4Exception(606, "Cannot find xpath: " + this.assertionXPath);
            }

            reader.ux(this.assertionXPath);
            string str = GetNamespaceUri();

            // SAML 1.1 assertions also use the 1.0 namespace and are therefore treated as version
            // 0. A namespace other than the 1.0 or 2.0 one fails with 601.
            if (str.Equals("urn:oasis:names:tc:SAML:1.0:assertion")) {
                samlVersion = 0;
            } else {
                if (str.Equals("urn:oasis:names:tc:SAML:2.0:assertion")) {
                    samlVersion = 1;
                } else {
                    throw new As4Exception(601, "Unsupported saml version:" + str);
                }
            }

            ParseHeader();

            // Only SAML 2.0 has a top-level Subject. In SAML 1.x the subject sits inside each
            // statement and is handled by ParseV1Subject.
            if (samlVersion == 1) {
                ParseSubject();
            }

            ParseConditions();
            ParseAdvice();
            ParseStatements();
        }

        /// <summary>
        /// Turns Subject/NameID into a name-identifier claim and sets nameIdentifier to its text.
        /// The Format, qualifier and provided-id attributes become claim properties when they pass
        /// the qE check. Any failure, for example a missing NameID, is swallowed so that the rest
        /// of the assertion still parses.
        /// </summary>
        private void ParseSubject() {
            try {
                reader.ux(this.assertionXPath + "/Subject/NameID");
                string subject = reader.jE();
                nameIdentifier = subject;

                if (!StringHelper.qE(subject)) {
                    SamlClaim c1 = new SamlClaim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", subject, "http://www.w3.org/2001/XMLSchema#string", GetIssuer(), GetIssuer());
                    string format = GetAttribute("Format");

                    if (!StringHelper.qE(format)) {
                        c1.W("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/format", format);
                    }

                    string namequalifier = GetAttribute("NameQualifier");

                    if (!StringHelper.qE(namequalifier)) {
                        c1.W("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/namequalifier", namequalifier);
                    }

                    string spnamequalifier = GetAttribute("SPNameQualifier");

                    if (!StringHelper.qE(spnamequalifier)) {
                        c1.W("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/spnamequalifier", spnamequalifier);
                    }

                    string spprovidedid = GetAttribute("SPProvidedId");

                    if (!StringHelper.qE(spprovidedid)) {
                        c1.W("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/spprovidedid", spprovidedid);
                    }

                    claims.Add(c1);
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Linear search that returns the first claim whose x() equals the name, or null when none
        /// does.
        /// </summary>
        private SamlClaim FindClaim(string name) {
            for (int i = 0; i < claims.Count; i++) {
                SamlClaim c = (SamlClaim) claims[i];

                if (c.x().Equals(name)) {
                    return c;
                }
            }

            return null;
        }

        /// <summary>
        /// Every SAML 1.x statement repeats a Subject. The early return keeps the claim list to a
        /// single name-identifier claim, whichever statement comes first. This path adds only the
        /// claim; it does not set the nameIdentifier field.
        /// </summary>
        private void ParseV1Subject(XmlElementNode tn) {
            if (FindClaim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier") != null) {
                return;
            }

            XmlElementNode sn = tn.fN("Subject");

            if (sn != null) {
                XmlElementNode nin = sn.fN("NameIdentifier");
                string subject = "";

                if (nin != null) {
                    subject = nin.NT();
                }

                if (StringHelper.qE(subject)) {
                    return;
                }

                SamlClaim c = new SamlClaim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", subject, "http://www.w3.org/2001/XMLSchema#string", GetIssuer(), GetIssuer());
                // Format and NameQualifier are looked up on the Subject element sn.
                string format = GetNodeAttribute(sn, "Format");

                if (!StringHelper.qE(format)) {
                    c.W("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/format", format);
                }

                string namequalifier = GetNodeAttribute(sn, "NameQualifier");

                if (!StringHelper.qE(namequalifier)) {
                    c.W("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/namequalifier", namequalifier);
                }

                claims.Add(c);
            }
        }

        private string GetAttribute(string name) {
            string v = FindAttribute(null, name, null);
            return v;
        }

        private string GetNodeAttribute(XmlElementNode tn, string name) {
            string v = this.FindAttribute(tn, name, null);
            return v;
        }

        /// <summary>
        /// Scans reader.hhk when no node is given, otherwise tn.hjz, for an entry whose L() equals
        /// the name. When the namespace is rejected by qE, the first match wins. Otherwise the
        /// entry's G() must equal it; when G() fails qE and N() passes, tn.D(N()) is used in place
        /// of G(), but only when a node was given. Returns "" when nothing matches.
        /// </summary>
        private string FindAttribute(XmlElementNode tn, string name, string ns) {
            AssertionList all = reader.hhk;

            if (tn != null) {
                all = tn.hjz;
            }

            for (int i = 0; i < all.Count; i++) {
                ClaimEntry xa = (ClaimEntry) all[i];

                if (xa.L().Equals(name)) {
                    if (StringHelper.qE(ns)) {
                        return xa.t();
                    }

                    string attrNs = xa.G();

                    if (StringHelper.qE(attrNs) && (!StringHelper.qE(xa.N())) && tn != null) {
                        attrNs = tn.D(xa.N());
                    }

                    if (attrNs.Equals(ns)) {
                        return xa.t();
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// The audience list is cleared before the early returns, so an assertion without
        /// Conditions reports zero audiences. NotBefore and NotOnOrAfter are stored as raw strings;
        /// no time check happens here.
        /// </summary>
        private void ParseConditions() {
            audiences.B();

            if (!reader.uu(this.assertionXPath + "/Conditions")) {
                return;
            }

            reader.ux(this.assertionXPath + "/Conditions");
            SetNotBefore(GetAttribute("NotBefore"));
            SetNotOnOrAfter(GetAttribute("NotOnOrAfter"));

            if (!reader.uu(this.assertionXPath + "/Conditions/AudienceRestriction")) {
                return;
            }

            reader.ux(this.assertionXPath + "/Conditions/AudienceRestriction");
            AssertionList audienceRestriction = reader.Mk();

            // Each entry from reader.Mk() under AudienceRestriction adds its NT() text as one
            // audience.
            for (int i = 0; i < audienceRestriction.Count; i++) {
                audiences.j(((XmlElementNode) audienceRestriction[i]).NT());
            }
        }

        /// <summary>
        /// Only tries to select the Advice node and ignores failure. The reader may be moved from
        /// the assertion node, which is why ParseStatements selects it again.
        /// </summary>
        private void ParseAdvice() {
            try {
                reader.ux(this.assertionXPath + "/Advice");
            } catch (Exception) { }
        }

        /// <summary>
        /// Walks the children of the assertion node and dispatches statements by element name. SAML
        /// 1.x uses "AuthenticationStatement" and "AuthorizationDecisionStatement", while SAML 2.0
        /// uses "AuthnStatement" and "AuthzDecisionStatement". Children with other names are
        /// skipped.
        /// </summary>
        private void ParseStatements() {
            string AssertionMainXPath = this.assertionXPath;
            // Reselects the assertion node, because ParseConditions and ParseAdvice moved the
            // shared reader.
            reader.ux(AssertionMainXPath);
            int count = reader.My();
            string AuthnXPath = "AuthenticationStatement";
            string AuthzXPath = "AuthorizationDecisionStatement";

            if (samlVersion == 1) {
                AuthnXPath = "AuthnStatement";
                AuthzXPath = "AuthzDecisionStatement";
            }

            for (int i = 0; i < count; i++) {
                XmlElementNode n = reader.QN(i);
                string nn = n.x();

                if (nn.Equals("AttributeStatement")) {
                    ParseAttributeStatement(n);
                } else if (nn.Equals(AuthnXPath)) {
                    ParseAuthnStatement(n);
                } else if (nn.Equals(AuthzXPath)) {
                    ParseAuthzDecisionStatement(reader, n);
                }
            }
        }

        /// <summary>
        /// In SAML 1.x this first takes the subject from the statement. Both the Decision and the
        /// Resource attributes are required; a statement without either throws an As4Exception.
        /// </summary>
        private void ParseAuthzDecisionStatement(XPathXmlReader doc, XmlElementNode AuthzDecisionStatement) {
            if (samlVersion == 0) {
                ParseV1Subject(AuthzDecisionStatement);
            }

            string decision = GetNodeAttribute(AuthzDecisionStatement, "Decision");

            if (StringHelper.qE(decision)) {
                throw new As4Exception("Decision node not find.");
            }

            string resource = GetNodeAttribute(AuthzDecisionStatement, "Resource");

            if (StringHelper.qE(resource)) {
                throw new As4Exception("Resource node not find.");
            }

            for (int i = 0; i < AuthzDecisionStatement.Nc(); i++) {
                XmlElementNode lel = AuthzDecisionStatement.fv(i);

                if (lel.x().Equals("Action")) {
                    string action = lel.E();
                    string actionNamespace = lel.NT();
                } else if (lel.x().Equals("Evidence")) {
                    XmlElementNode lel_sub;

                    for (int j = 0; j < lel.Nc(); j++) {
                        lel_sub = lel.fv(j);

                        if (lel_sub.x().Equals("AssertionIDRef")) {
                            string AssertionIDRef = lel_sub.NT();
                        } else if (lel_sub.x().Equals("AssertionURIRef")) {
                            string AssertionURIRef = lel_sub.NT();
                        } else if (lel_sub.x().Equals("Assertion")) {
                            string embeddedXml = doc.F(lel_sub.hkc, lel_sub.hkd);
                        } else if (lel_sub.x().Equals("EncryptedAssertion")) {
                            string encryptedAssertion = doc.F(lel_sub.hkc, lel_sub.hkd);
                        }
                    }
                }
            }
        }

        private void ParseAuthnStatement(XmlElementNode ats) {
            if (samlVersion == 1) {
                ParseV2AuthnStatement(ats);
            } else {
                ParseV1AuthnStatement(ats);
            }
        }

        /// <summary>
        /// Always adds an authentication-method claim and an authentication-instant claim, even
        /// when the attributes fail qE. The method goes through AuthMethodMapper.W with 1, where
        /// the SAML 2.0 path passes 2.
        /// </summary>
        private void ParseV1AuthnStatement(XmlElementNode ats) {
            ParseV1Subject(ats);
            SamlClaim c = new SamlClaim("http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationmethod", AuthMethodMapper.W(GetNodeAttribute(ats, "AuthenticationMethod"), 1), "http://www.w3.org/2001/XMLSchema#string", GetIssuer(), GetIssuer());
            claims.Add(c);
            c = new SamlClaim("http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationinstant", GetNodeAttribute(ats, "AuthenticationInstant"), "http://www.w3.org/2001/XMLSchema#dateTime", GetIssuer(), GetIssuer());
            claims.Add(c);
        }

        /// <summary>
        /// The instant claim is always added. The method claim is added only when
        /// AuthnContext/AuthnContextClassRef exists and its text passes qE.
        /// </summary>
        private void ParseV2AuthnStatement(XmlElementNode ats) {
            string authninstant = GetNodeAttribute(ats, "AuthnInstant");
            SamlClaim c = new SamlClaim("http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationinstant", authninstant, "http://www.w3.org/2001/XMLSchema#dateTime", GetIssuer(), GetIssuer());
            claims.Add(c);
            XmlElementNode authncontext = ats.fN("AuthnContext");

            if (authncontext != null) {
                XmlElementNode authnclassref = authncontext.fN("AuthnContextClassRef");

                if (authnclassref != null) {
                    string authnClassUri = authnclassref.NT();

                    if (!StringHelper.qE(authnClassUri)) {
                        c = new SamlClaim("http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationmethod", AuthMethodMapper.W(authnClassUri, 2), "http://www.w3.org/2001/XMLSchema#string", GetIssuer(), GetIssuer());
                        claims.Add(c);
                    }
                }
            }
        }

        /// <summary>
        /// Each AttributeValue under each Attribute becomes one claim, so a multi-valued attribute
        /// yields several claims of the same type. OriginalIssuer is looked up in two namespaces,
        /// and the assertion issuer is used when neither gives a value.
        /// </summary>
        private void ParseAttributeStatement(XmlElementNode AttributeStatement) {
            if (samlVersion == 0) {
                ParseV1Subject(AttributeStatement);
            }

            for (int i = 0; i < AttributeStatement.Nc(); i++) {
                XmlElementNode at = AttributeStatement.fv(i);

                if (!at.x().Equals("Attribute")) {
                    continue;
                }

                string type = at.x();
                string originalIssuer = this.FindAttribute(at, "OriginalIssuer", "http://schemas.xmlsoap.org/ws/2009/09/identity/claims");

                if (StringHelper.qE(originalIssuer)) {
                    originalIssuer = this.FindAttribute(at, "OriginalIssuer", "http://schemas.microsoft.com/ws/2008/06/identity");
                }

                string name = "";
                string friendlyName = "";

                // In SAML 2.0, Name gives the claim type. NameFormat and FriendlyName become the
                // attribute-name and display-name properties.
                if (samlVersion == 1) {
                    type = GetNodeAttribute(at, "Name");
                    name = GetNodeAttribute(at, "NameFormat");
                    friendlyName = GetNodeAttribute(at, "FriendlyName");
                } else if (samlVersion == 0) {
                    string name1 = GetNodeAttribute(at, "AttributeName");
                    string namespace1 = GetNodeAttribute(at, "AttributeNamespace");

                    if ((!StringHelper.qE(namespace1)) && (!namespace1.EndsWith("/", StringComparison.Ordinal))) {
                        namespace1 += "/";
                    }

                    namespace1 += name1;
                    type = namespace1;
                }

                for (int j = 0; j < at.Nc(); j++) {
                    XmlElementNode atv = at.fv(j);

                    if (!atv.x().Equals("AttributeValue")) {
                        continue;
                    }

                    string attributeNamespace = GetNodeAttribute(atv, "type");
                    string attributeType2 = "";
                    string attributeType = "";

                    // A type attribute "xs:string" has its colon at p = 2. It splits into the
                    // prefix "xs" and the local part "string", and the value type becomes
                    // atv.D("xs") + "#string". Without a usable colon, a value such as "string"
                    // becomes "#string".
                    if (!StringHelper.qE(attributeNamespace)) {
                        int p = attributeNamespace.IndexOf(":", StringComparison.Ordinal);

                        if (p > 0 && p < attributeNamespace.Length - 1) {
                            string s1 = StringHelper.SD(attributeNamespace, p + 1);
                            string s2 = StringHelper.Lw(attributeNamespace, 0, p);
                            attributeType2 = atv.D(s2);
                            attributeNamespace = s1;
                        }

                        attributeType = attributeType2 + "#" + attributeNamespace;
                    }

                    if (StringHelper.qE(originalIssuer)) {
                        originalIssuer = GetIssuer();
                    }

                    string value = atv.NT();
                    SamlClaim c = new SamlClaim(type, value, attributeType, GetIssuer(), originalIssuer);

                    if (samlVersion == 1) {
                        if (!StringHelper.qE(name)) {
                            c.W("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/attributename", name);
                        }

                        if (!StringHelper.qE(friendlyName)) {
                            c.W("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/displayname", friendlyName);
                        }
                    }

                    // In SAML 1.x, the first value of the configured name claim type fills
                    // nameIdentifier if nothing filled it before.
                    if (samlVersion == 0) {
                        if (StringHelper.qE(nameIdentifier) && type.Equals(this.nameClaimType)) {
                            nameIdentifier = value;
                        }
                    }

                    claims.Add(c);
                }
            }
        }

        /// <summary>
        /// Reads identity fields from the assertion node. SAML 1.x takes AssertionID, an Issuer
        /// attribute, and a version joined from its parts, so "1" and "1" give "1.1". SAML 2.0
        /// takes ID and Version, and reads the issuer from an Issuer child element, replacing the
        /// previous issuer only when that element exists.
        /// </summary>
        private void ParseHeader() {
            if (GetSamlVersion() == 0) {
                SetAssertionId(reader.OF("AssertionID"));
                SetIssuer(reader.OF("Issuer"));
                SetIssueInstant(reader.OF("IssueInstant"));
                this.version = reader.OF("MajorVersion") + "." + reader.OF("MinorVersion");
            } else if (GetSamlVersion() == 1) {
                SetAssertionId(reader.OF("ID"));
                SetIssueInstant(reader.OF("IssueInstant"));
                this.version = reader.OF("Version");

                if (reader.uu(this.assertionXPath + "/Issuer")) {
                    reader.ux(this.assertionXPath + "/Issuer");
                    SetIssuer(reader.Ms());
                }
            }
        }

        /// <summary>
        /// Builds a WS-Trust request around a Kerberos token and signs it with an HMAC over the
        /// session key. It then posts the request to the STS and loads the returned assertion. The
        /// SPN is HQ() when that passes qE, otherwise "host/" followed by Ng().
        /// </summary>
        private void IssueKerberosAssertion(string appliesTo, string stsurl) {
            xg(stsurl);
            VVa(Ng());
            ((IProviderHost) this).uk(NT());
            Hx(true);
            HI();
            string spn = StringHelper.qE(this.HQ()) ? ("host/" + Ng()) : this.HQ();
            string innerXmlContent = t("kerberos", "", "", spn, "");
            byte[] sessionKey = tU();
            string[] creationExpiration = new[] {new TimestampFormatter().o("yyyy-MM-dd'T'HH:mm:ss.fff'Z'"), new TimestampFormatter().t(expirationOffset).o("yyyy-MM-dd'T'HH:mm:ss.fff'Z'")};
            string requestData = RstBuilder.L(creationExpiration, innerXmlContent, appliesTo, stsurl);
            // Line breaks and double spaces are removed before signing, so the digested content
            // matches the bytes that are posted. Changing the text after Sign would invalidate the
            // signature.
            requestData = requestData.Replace("\r\n", "").Replace("  ", "");
            SignatureProcessor sh = new SignatureProcessor(null, new object());
            sh.VVU("WSTrustXMlSig=true");
            sh.SetInputXml(requestData);
            // HMAC-SHA1 keyed with the session key from tU(). A single reference with Id "_0"
            // covers the Security header's Timestamp, using exclusive C14N and a SHA1 digest. The
            // signature is written into /Envelope/Header/Security.
            sh.SetMatchers("HMAC-SHA1");
            sh.SetHmacKey(sessionKey);
            sh.SetCanonicalizationMethod(4);
            sh.SetOutputBuffer("/Envelope/Header/Security");
            SignatureReference reference = new SignatureReference();
            reference.SetCanonicalizationMethod("EXC_C14N");
            reference.SetDigestMethod("SHA1");
            reference.SetId("_0");
            reference.SetXPath("/Envelope/Header/Security/Timestamp");
            sh.GetInputFile().Add(reference);
            // Fixed KeyInfo markup that is handed to the signer as a setting string and points at
            // a security token reference.
            string cloud = "<KeyInfo><o:SecurityTokenReference><o:Reference URI=\"#uuid-92c3368e-c9c8-4f9e-8ab9-b75313d0f382-1\"/></o:SecurityTokenReference></KeyInfo>";
            sh.VVU("KeyInfoXML=" + cloud);
            sh.Sign();
            string sr = ((XmlStreamProcessor) sh).GetOutputXml();
            string xml = PostRequest(stsurl, sr, "application/soap+xml;charset=utf-8");
            LoadAssertion(ExtractSecurityToken(xml));
        }

        private void ResetTrace() {
            rawRequest = new TraceLog();
            rawRequest = new TraceLog();
        }

        /// <summary>
        /// Creates the log on first use. It appends the request body bytes, or an empty array when
        /// none were set, then ejm.u(), then a separator, so consecutive exchanges stay
        /// distinguishable.
        /// </summary>
        private void TraceRequest() {
            if (rawRequest == null) {
                rawRequest = new TraceLog();
            }

            byte[] req = (ejl != null) ? ejl : EmptyArrays.edg;
            rawRequest.Vww(StringHelper.qW(req));
            rawRequest.Vww(StringHelper.qW(ejm.u()));
            rawRequest.Vww("\r\n====================\r\n");
        }

        /// <summary>
        /// Appends KB(), KY() and the decoded Kx() bytes on separate lines and closes with the same
        /// separator as the request log. A realm lookup and the STS post within one issue call
        /// therefore appear as separate blocks.
        /// </summary>
        private void TraceResponse() {
            if (rawResponse == null) {
                rawResponse = new TraceLog();
            }

            rawResponse.Vww(this.KB());
            rawResponse.Vww("\r\n");
            rawResponse.Vww(this.KY());
            rawResponse.Vww("\r\n");
            rawResponse.Vww(StringHelper.qW(Kx()));
            rawResponse.Vww("\r\n====================\r\n");
        }

        public void OnWarning(string s) {
        }

        public void OnInfo(string s) {
        }

        public void OnSecurityHeaderAdded(string s1, string s2, string s3, bool b) {
        }

        public void OnDebugMessage(string s) {
        }

        public void OnSoapActionSet(string s, string[] children) {
        }

        public void OnRequestSent(string s) {
        }

        public void OnEndpointChanged(string s) {
        }

        public void OnUserAgentChanged(string s) {
        }

        public void OnCookieAdded(string s1, string s2) {
        }

        public void OnRequestBodyWritten(string s1, string s2, string s3, bool b) {
        }

        public void OnTokenRefreshed(string s1, string s2) {
        }

        /// <summary>
        /// The selection and node accessors below act on the shared reader, so they see whichever
        /// document the last load left there. ParseAssertion relies on GetNamespaceUri to detect
        /// the SAML version.
        /// </summary>
        public void SelectXmlNode(string s) {
            reader.ux(s);
        }

        public string GetSelectedNodeText() {
            string t = reader.jM();
            return t;
        }

        public AssertionList SelectNodeList() {
            AssertionList t = reader.Mo();
            return t;
        }

        public AssertionList GetChildNodeList() {
            AssertionList t = reader.Mk();
            return t;
        }

        public string GetNodeName() {
            string t = reader.MH();
            return t;
        }

        public string GetNamespaceUri() {
            string t = reader.Mt();
            return t;
        }

        public string GetNodeLocalName() {
            string t = reader.Mc();
            return t;
        }

        public string GetNodeInnerXml() {
            string t = reader.MZ();
            return t;
        }

        public string GetNodeOuterXml() {
            string t = reader.Mw();
            return t;
        }

        public string GetNodeText() {
            string t = reader.jE();
            return t;
        }

        /// <summary>
        /// These setters exist only to reject the option: each one throws an As4Exception with code
        /// -1.
        /// </summary>
        public void SetUnsupportedCookie(string value) {
            throw new As4Exception(-1, "not supported.");
        }

        public void SetUnsupportedHeader(string value) {
            throw new As4Exception(-1, "not supported.");
        }

        public void SetUnsupportedProxy(string value) {
            throw new As4Exception(-1, "not supported.");
        }

        public void SetUnsupportedTimeout(string value) {
            throw new As4Exception(-1, "not supported.");
        }
    }
}
