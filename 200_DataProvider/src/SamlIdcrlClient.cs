/*
 * Obtains a SharePoint Online cookie by posting a security token to an IDCRL endpoint over the
 * inherited HTTP transport, and exposes its settings through GetFeature. GetOnlineCookie builds
 * the request from the application URN, the endpoint path, the token type and the token, sends it,
 * and returns the first cookie received. RecordRequest and RecordResponse append each exchange to
 * rawRequest and rawResponse, which GetFeature can read back. The markup-callback methods do
 * nothing, and the load and save methods always throw.
 */
using System;

namespace DataProvider {
    internal sealed class SamlIdcrlClient : DnsHttpTransportBase, IRssWriter {
        private int state;
        private ItemList items;
        private MarkupParser parser;
        private ComponentOwner owner;

        private bool decryptAssertion;
        private string ssoDomain;

        /// <summary>
        /// Created on first use by RecordRequest and RecordResponse and never cleared here, so each
        /// exchange is appended after the previous ones.
        /// </summary>
        private TextBuilder2 rawRequest;
        private TextBuilder2 rawResponse;
        private int limit = 5;

        private string applicationUrn = "";
        private string value1 = "";

        private string value2 = "";
        private string value3 = "";

        private string value4 = "";
        private string value5 = "";

        private string value6 = "";
        private string value7 = "";

        /// <summary>
        /// Source for the AssertionAudienceCount and AssertionAudienceValue reads in GetFeature.
        /// </summary>
        private StringList audiences = new StringList();
        private string value8 = "";

        private string value9 = "";
        private string value10 = "";

        private string userRealm = "";
        private string value11 = "";
        private string securityToken = "";

        /// <summary>
        /// Defaults for the name claim type and the assertion XPaths; the two XPaths can be
        /// replaced through GetFeature.
        /// </summary>
        private string nameClaimType = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name";
        private string assertionXPath = "/Assertion";
        private string encryptedAssertionXPath = "/EncryptedAssertion";

        private string idcrlType = "";
        private string idcrlEndpoint = "";
        private string idcrlRootDomain = "";
        private string idcrlPolicy = "";

        public SamlIdcrlClient(object aa, object ab)
            : base(aa, ab) {
            // The parser reports markup events back to this object, and it is set to build a DOM.
            parser = new MarkupParser(this, ab);
            parser.SetBuildDom(true);

            // A direct cast, so a first argument that is not a ComponentOwner makes the
            // constructor throw InvalidCastException.
            owner = (ComponentOwner)aa;
            items = new ItemList();
            state = 0;
            // Cookies must be accepted, because GetOnlineCookie reads its result from the cookies
            // of the response.
            this.SetAcceptCookies(true);
        }

        public string GetApplicationUrn() {
            string aa = applicationUrn;
            return aa;
        }

        public string GetUserRealm() {
            string aa = userRealm;
            return aa;
        }

        public void SetUserRealm(string aa) {
            userRealm = aa;
        }

        /// <summary>
        /// Bare keys read a setting and keyed values write it. RawRequest, RawResponse and the
        /// IDCRL_* keys can only be read, so an attempt to set them falls through to return an
        /// empty string without changing anything.
        /// </summary>
        protected internal override string GetFeature(ConfigEntry aa) {
            bool ac = !aa.KeyIs("DecryptAssertion");
            if (!ac) {
                ac = !aa.IsBareKey();
                if (!ac) {
                    // Concatenating a bool gives "True" or "False".
                    return "" + decryptAssertion;
                }
                decryptAssertion = aa.GetBoolean();
            }
            else {
                ac = !aa.KeyIs("RawRequest");
                if (!ac) {
                    ac = !aa.IsBareKey();
                    if (!ac) {
                        // Returns an empty string until the first request has been recorded.
                        return rawRequest == null ? "" : (rawRequest.ToText() ?? "");
                    }
                }
                else {
                    ac = !aa.KeyIs("RawResponse");
                    if (!ac) {
                        ac = !aa.IsBareKey();
                        if (!ac) {
                            return rawResponse == null ? "" : (rawResponse.ToText() ?? "");
                        }
                    }
                    else {
                        ac = !aa.KeyIs("UserRealm");
                        if (!ac) {
                            ac = !aa.IsBareKey();
                            if (!ac) {
                                return GetUserRealm() ?? "";
                            }
                            SetUserRealm(aa.GetRawValue());
                        }
                        else {
                            ac = !aa.KeyIs("SSODomain");
                            if (!ac) {
                                ac = !aa.IsBareKey();
                                if (!ac) {
                                    return this.ssoDomain;
                                }
                                this.ssoDomain = aa.GetRawValue();
                            }
                            else {
                                ac = !aa.KeyIs("IDCRL_Type");
                                if (!ac) {
                                    ac = !aa.IsBareKey();
                                    if (!ac) {
                                        return idcrlType ?? "";
                                    }
                                }
                                else {
                                    ac = !aa.KeyIs("IDCRL_EndPoint");
                                    if (!ac) {
                                        ac = !aa.IsBareKey();
                                        if (!ac) {
                                            return idcrlEndpoint ?? "";
                                        }
                                    }
                                    else {
                                        ac = !aa.KeyIs("IDCRL_RootDomain");
                                        if (!ac) {
                                            ac = !aa.IsBareKey();
                                            if (!ac) {
                                                return idcrlRootDomain ?? "";
                                            }
                                        }
                                        else {
                                            ac = !aa.KeyIs("IDCRL_Policy");
                                            if (!ac) {
                                                ac = !aa.IsBareKey();
                                                if (!ac) {
                                                    return idcrlPolicy ?? "";
                                                }
                                            }
                                            else {
                                                // Any SPOnlineCookie entry, bare or not, sends the
                                                // cookie request at once and returns its result.
                                                ac = !aa.KeyIs("SPOnlineCookie");
                                                if (!ac) {
                                                    return GetOnlineCookie();
                                                }
                                                ac = !aa.KeyIs("AssertionXPath");
                                                if (!ac) {
                                                    ac = !aa.IsBareKey();
                                                    if (!ac) {
                                                        return this.assertionXPath;
                                                    }
                                                    this.assertionXPath = aa.GetRawValue();
                                                }
                                                else {
                                                    ac = !aa.KeyIs("EncryptedAssertionXPath");
                                                    if (!ac) {
                                                        ac = !aa.IsBareKey();
                                                        if (!ac) {
                                                            return encryptedAssertionXPath;
                                                        }
                                                        encryptedAssertionXPath = aa.GetRawValue();
                                                    }
                                                    else {
                                                        ac = !aa.KeyIs("AssertionAudienceCount") || !aa.IsBareKey();
                                                        if (!ac) {
                                                            return "" + this.audiences.Count();
                                                        }
                                                        ac = !aa.KeyIs("AssertionAudienceValue") || !aa.IsBareKey();
                                                        if (!ac) {
                                                            // The index comes from the entry itself; an index
                                                            // outside the list is handled by StringList.GetItem.
                                                            return this.audiences.GetItem(aa.ParseIndex());
                                                        }
                                                        return base.GetFeature(aa);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return "";
        }

        public string GetSecurityToken() {
            string aa = securityToken;
            return aa;
        }

        /// <summary>
        /// Sends one authenticated POST to the application URN plus the endpoint path, and returns
        /// the first response cookie as text, or an empty string when there are none.
        /// </summary>
        private string GetOnlineCookie() {
            string aa = "";
            string ab = GetApplicationUrn();
            string ac, ae;
            int ag;
            string ah, ai;
            // The URN is required because it forms the start of the request address; an empty one
            // throws 602.
            bool aj = !StringHelper.IsEmpty(ab);
            if (!aj) {
                throw new ArchiveException(602, "Application URN must be set.");
            }
            // When no endpoint is configured, the default path "/_vti_bin/idcrl.svc/" is appended
            // to the URN.
            ac = idcrlEndpoint;
            aj = !StringHelper.IsEmpty(ac);
            if (!aj) {
                ac = "/_vti_bin/idcrl.svc/";
            }
            ae = GetSecurityToken();
            // A token wrapped in a BinarySecurityToken element is unwrapped. The position after
            // the first '>' and the index of the last "</" are passed to Substring to keep only
            // the inner text.
            aj = !ae.StartsWith("<wsse:BinarySecurityToken",
                            StringComparison.Ordinal);
            if (!aj) {
                ag = ae.IndexOf('>') + 1;
                ae = StringHelper.Substring(ae,
                            ag,
                            ae.LastIndexOf("</", StringComparison.Ordinal));
            }
            SetPostData(ByteConstants.DefaultKey);
            this.SetRequestMode(1);
            this.SetCharset("utf-8");
            ah = this.idcrlType;
            aj = !StringHelper.IsEmpty(ah);
            if (!aj) {
                ah = "BPOSIDCRL";
            }
            // The Authorization value is the token type, defaulting to "BPOSIDCRL", then a space,
            // then the token.
            this.SetAuthorization(ah + " " + ae);
            this.SetContentType("");
            try {
                SendRequest(ab + ac);
                aj = GetCookieCount() <= 0;
                if (!aj) {
                    aa = this.GetCookie(0).ToString();
                }
            }
            finally {
                // Runs in the finally block, so the exchange is recorded even when SendRequest
                // throws.
                RecordRequest();
                this.RecordResponse();
            }
            ai = aa;
            return ai;
        }

        /// <summary>
        /// Appends the post data, or ByteConstants.DefaultKey when no post data is set, followed by
        /// the request headers and a separator line.
        /// </summary>
        private void RecordRequest() {
            byte[] aa;
            bool ab = !(rawRequest == null);
            if (!ab) {
                rawRequest = new TextBuilder2();
            }
            aa = postData != null ? postData : ByteConstants.DefaultKey;
            rawRequest.Append(StringHelper.BytesToString(aa));
            rawRequest.Append(StringHelper.BytesToString(base.requestHeaders.ToBytes()));
            rawRequest.Append("\r\n====================\r\n");
        }

        /// <summary>
        /// Appends the status line, headers and body of the last response, each separated by CRLF,
        /// then a separator line.
        /// </summary>
        private void RecordResponse() {
            bool ab = !(rawResponse == null);
            if (!ab) {
                rawResponse = new TextBuilder2();
            }
            rawResponse.Append(GetStatusLine());
            rawResponse.Append("\r\n");
            rawResponse.Append(GetResponseHeaders());
            rawResponse.Append("\r\n");
            rawResponse.Append(StringHelper.BytesToString(GetResponseBody()));
            rawResponse.Append("\r\n====================\r\n");
        }

        /// <summary>
        /// The markup callbacks required by IRssWriter have empty bodies, so the parser's events
        /// are ignored here.
        /// </summary>
        public void OnText(string aa) {
        }

        public void OnWhitespaceText(string aa) {
        }

        public void OnElementStart(string aa, string ab, string ac,
                        bool ae) {
        }

        public void OnComment(string aa) {
        }

        public void OnAttributeList(string aa, string[] ab) {
        }

        public void OnDeclaration(string aa) {
        }

        public void OnElementClose(string aa) {
        }

        public void OnDocumentType(string aa) {
        }

        public void OnNamespaceDeclared(string aa, string ab) {
        }

        public void OnElementEnd(string aa, string ab, string ac,
                        bool ae) {
        }

        public void OnInstruction(string aa, string ab) {
        }

        /// <summary>
        /// Only checks the XPath with the parser; nothing is stored here.
        /// </summary>
        public void SetXPath(string aa) {
            parser.ValidateXPath(aa);
        }

        /// <summary>
        /// Load, LoadFile, Save and SaveFile always throw an ArchiveException with code -1.
        /// </summary>
        public void Load(string aa) {
            throw new ArchiveException(-1, "not supported.");
        }

        public void LoadFile(string aa) {
            throw new ArchiveException(-1, "not supported.");
        }

        public void Save(string aa) {
            throw new ArchiveException(-1, "not supported.");
        }

        public void SaveFile(string aa) {
            throw new ArchiveException(-1, "not supported.");
        }
    }
}
