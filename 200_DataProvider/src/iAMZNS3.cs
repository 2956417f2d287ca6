/*
 * Wraps an OAuth token manager for an HTTP transport and defines plain state holders used around
 * it. OAuthClient keeps persisted token values in an OAuthParams2 record. Before each token
 * request it copies them into the inherited manager, and afterwards it writes the refreshed values
 * back, so the record always carries the state for the next call. Named configuration entries
 * reach the client through ApplyParam: a bare key reads a value, and a key with a value writes it.
 * Keys the client does not handle fall through to the base manager. The remaining classes
 * (request, response, cache, buffer and read state, plus environment constants) are field bags
 * whose constructors call Reset and whose Clone is a shallow MemberwiseClone.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
namespace DataProvider
{
    /// <summary>
    /// Adds token persistence, "Bearer " prefixing, a configuration-key dispatcher and
    /// "[OAuth]"-tagged logging on top of the inherited OAuth manager.
    /// </summary>
    internal sealed class OAuthClient : OAuthManager
    {
        /// <summary>
        /// Stays null when the constructor receives anything other than a DnsHttpTransportBase,
        /// including null; every Log overload then discards its message.
        /// </summary>
        DnsHttpTransportBase transport;
        /// <summary>
        /// Token and credential values that survive between fetches; FetchAccessToken reads them in
        /// before the request and writes the new tokens back after it.
        /// </summary>
        OAuthParams2 parameters;
        /// <summary>
        /// Holds the last token from FetchAccessToken, always with the "Bearer " prefix once a
        /// fetch succeeds; Reset clears it to an empty string.
        /// </summary>
        string accessToken;
        /// <summary>
        /// Read through IsEnabled and the OAuthAutomaticRefresh key; Reset sets it back to true.
        /// </summary>
        bool automaticRefresh = true;
        /// <summary>
        /// Passed to RequestAccessToken on every fetch; Reset sets it to false.
        /// </summary>
        bool forceNewToken = false;
        /// <summary>
        /// The four certificate fields below are staged one by one through ApplyParam and are
        /// combined only when OAuthWebServerCertSubject is written, so set type, store and password
        /// before the subject.
        /// </summary>
        int certStoreType = 0;
        /// <summary>
        /// Starts as ByteConstants.DefaultKey until an OAuthWebServerCertStore entry replaces it
        /// with bytes converted from the entry's string.
        /// </summary>
        byte[] certStore = ByteConstants.DefaultKey;
        string certStorePassword = "";
        string certSubject = "";

        /// <summary>
        /// The transport arrives as an object and is kept only when it is a DnsHttpTransportBase.
        /// The parameter record is created with this client as its owner before any token work can
        /// run.
        /// </summary>
        public OAuthClient(object owner, object settings, object transport)
            : base(owner, settings)
        {
            if (transport is DnsHttpTransportBase)
            {
                this.transport = (DnsHttpTransportBase)transport;
            }
            accessToken = "";
            parameters = new OAuthParams2(this);
            automaticRefresh = true;
        }

        /// <summary>
        /// Reset runs first, so any earlier access token, refresh token, expiry and client settings
        /// are discarded before the three new values are stored. Calling this on a working client
        /// forces the next fetch to start from scratch.
        /// </summary>
        public void SetAuthParams(string clientId, string clientSecret, string tokenUrl)
        {
            this.Reset();
            parameters.SetClientId(clientId);
            parameters.SetClientSecret(clientSecret);
            parameters.SetTokenUrl(tokenUrl);
        }

        /// <summary>
        /// The result depends only on whether the stored verifier is non-empty; the access token
        /// and its expiry are not examined.
        /// </summary>
        public bool HasValidToken()
        {
            bool result = !StringHelper.IsNullOrEmpty(parameters.GetVerifier());
            return result;
        }

        /// <summary>
        /// Returns the automaticRefresh flag as currently set, true unless an OAuthAutomaticRefresh
        /// entry turned it off.
        /// </summary>
        public bool IsEnabled()
        {
            bool result = automaticRefresh;
            return result;
        }

        /// <summary>
        /// Returns the cached token string, which is empty until FetchAccessToken succeeds and
        /// again after Reset.
        /// </summary>
        public string GetAccessToken()
        {
            string result = accessToken;
            return result;
        }

        /// <summary>
        /// Local state is cleared before base.Reset. PKCE is then switched on with challenge
        /// encoding 2 after the base reset, so these two settings win over whatever defaults the
        /// base restores. Moving them above base.Reset would let the base overwrite them.
        /// </summary>
        public override void Reset()
        {
            parameters.Reset();
            automaticRefresh = true;
            forceNewToken = false;
            accessToken = "";
            base.Reset();
            SetUsePkce(true);
            SetPkceChallengeEncoding(2);
        }

        /// <summary>
        /// Copies every persisted value into the inherited manager, asks it for a token, then
        /// stores the refreshed tokens back into parameters. The interactive flag is set first
        /// because it also decides how a failure code is reported below.
        /// </summary>
        public void FetchAccessToken(bool interactive)
        {
            this.SetInteractive(interactive);
            SetOAuthAccessToken(parameters.GetAccessToken());
            this.SetTokenUrl(parameters.GetTokenUrl());
            this.SetVerifier(parameters.GetVerifier());
            this.SetScope(parameters.GetScope());
            base.SetGrantType(parameters.GetGrantType());
            this.SetClientProfile(parameters.GetClientProfile());
            this.SetExpiresIn(parameters.GetExpiresIn());
            this.SetState(parameters.GetState());
            // Client credentials are pushed on every fetch, so changes made through SetAuthParams
            // take effect on the next call without further steps.
            SetClientId(parameters.GetClientId());
            SetClientSecret(parameters.GetClientSecret());
            // The stored refresh token is handed to the manager only when grant type 1 is
            // selected; for other grant types the manager keeps whatever refresh token it already
            // has.
            if (this.GetGrantType() == 1)
            {
                SetRefreshToken(parameters.GetRefreshToken());
            }
            try
            {
                // The manager may throw ArchiveException; on success its result replaces the
                // cached token.
                accessToken = this.RequestAccessToken(forceNewToken);
            }
            catch (ArchiveException ex)
            {
                // A non-interactive call that fails with code 816 is reported as code 701 with a
                // fixed message. For example, a background fetch with no usable token yields 701,
                // while an interactive fetch rethrows the original 816 error.
                if (!interactive && ex.GetCode() == 816)
                {
                    throw new ArchiveException(701, "Access token is not set or expired.");
                }
                throw ex;
            }
            // The comparison is ordinal and case-sensitive. For example, "abc" becomes "Bearer
            // abc", "Bearer abc" is left unchanged, and "bearer abc" becomes "Bearer bearer abc".
            if (!accessToken.StartsWith("Bearer ", StringComparison.Ordinal))
            {
                accessToken = "Bearer " + accessToken;
            }
            // Writes back the manager's refresh token, its unprefixed access token and its expiry,
            // turned into a string, so the next FetchAccessToken starts from these values.
            parameters.SetRefreshToken(this.GetRefreshToken());
            parameters.SetAccessToken(this.GetOAuthAccessToken());
            parameters.SetExpiresIn(this.GetExpiresIn().ToString());
        }

        /// <summary>
        /// Returns true for the same 32 keys that ApplyParam handles in its own branches; keep both
        /// lists in step when adding or removing a key. Any other key yields false.
        /// </summary>
        public bool IsUnsupportedParam(ConfigEntry entry)
        {
            bool result;
            if (entry.KeyIs("OAuthAccessTokenExpiration") || entry.KeyIs("OAuthAuthorizationTokenType") || entry.KeyIs("OAuthAutomaticRefresh") || entry.KeyIs("OAuthBrowserResponseTimeout") || entry.KeyIs("OAuthIncludeEmptyRedirectURI") || entry.KeyIs("OAuthJWTPayload") || entry.KeyIs("OAuthJWTXPath") || entry.KeyIs("OAuthJWTXText") || entry.KeyIs("OAuthJWTXChildCount") || entry.KeyIs("OAuthJWTXChildName") || entry.KeyIs("OAuthJWTXChildXText") || entry.KeyIs("OAuthJWTXElement") || entry.KeyIs("OAuthJWTXParent") || entry.KeyIs("OAuthJWTXSubTree") || entry.KeyIs("OAuthParamCount") || entry.KeyIs("OAuthParamName") || entry.KeyIs("OAuthParamValue") || entry.KeyIs("OAuthPasswordGrantUsername") || entry.KeyIs("OAuthPKCEChallengeEncoding") || entry.KeyIs("OAuthReUseWebServer") || entry.KeyIs("OAuthUsePKCE") || entry.KeyIs("OAuthWebServerFailedResponse") || entry.KeyIs("OAuthWebServerHost") || entry.KeyIs("OAuthWebServerPort") || entry.KeyIs("OAuthWebServerResponse") || entry.KeyIs("OAuthWebServerCertStore") || entry.KeyIs("OAuthWebServerCertStorePassword") || entry.KeyIs("OAuthWebServerCertStoreType") || entry.KeyIs("OAuthWebServerCertSubject") || entry.KeyIs("OAuthWebServerSSLEnabled") || entry.KeyIs("OAuthWebServerActive") || entry.KeyIs("OAuthSSLProvider"))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// A bare key is a read that returns the current value as a string, with booleans as "True"
        /// or "False". A key with a value is a write that returns "". Read-only keys such as
        /// OAuthJWTPayload ignore any supplied value and return "". Keys matched by no branch go to
        /// base.ApplyConfigParam, and its result is returned unchanged.
        /// </summary>
        public string ApplyParam(ConfigEntry entry)
        {
            int index;
            int count;
            string result = "";
            // Only the bare read is handled here. A write to OAuthAccessTokenExpiration matches
            // none of the later branches and ends up in base.ApplyConfigParam.
            if (entry.KeyIs("OAuthAccessTokenExpiration") && entry.IsBareKey())
            {
                result = this.GetAccessTokenExpiration().ToString();
            }
            else if (entry.KeyIs("OAuthAuthorizationTokenType"))
            {
                if (entry.IsBareKey())
                {
                    result = this.GetAuthorizationTokenType();
                }
                else
                {
                    SetAuthorizationTokenType(entry.GetValue());
                }
            }
            else if (entry.KeyIs("OAuthAutomaticRefresh"))
            {
                if (entry.IsBareKey())
                {
                    result = this.automaticRefresh ? "True" : "False";
                }
                else
                {
                    // Only the local flag changes here; nothing else is notified of the new value.
                    automaticRefresh = entry.GetBoolean();
                }
            }
            else if (entry.KeyIs("OAuthBrowserResponseTimeout"))
            {
                if (entry.IsBareKey())
                {
                    result = this.GetBrowserResponseTimeout().ToString();
                }
                else
                {
                    this.SetBrowserResponseTimeout(entry.GetInt());
                }
            }
            else if (entry.KeyIs("OAuthIncludeEmptyRedirectURI"))
            {
                if (entry.IsBareKey())
                {
                    result = (this.GetIncludeEmptyRedirectUri() ? "True" : "False");
                }
                else
                {
                    this.SetIncludeEmptyRedirectUri(entry.GetBoolean());
                }
            }
            else if (entry.KeyIs("OAuthJWTPayload"))
            {
                if (entry.IsBareKey())
                {
                    result = this.GetJwtPayload();
                }
            }
            else if (entry.KeyIs("OAuthJWTXPath"))
            {
                if (entry.IsBareKey())
                {
                    result = this.GetJwtXPath();
                }
                else
                {
                    this.SetJwtXPath(entry.GetValue());
                }
            }
            else if (entry.KeyIs("OAuthJWTXText"))
            {
                if (entry.IsBareKey())
                {
                    result = this.GetJwtXText();
                }
            }
            else if (entry.KeyIs("OAuthJWTXChildCount"))
            {
                if (entry.IsBareKey())
                {
                    result = this.GetJwtXChildCount().ToString();
                }
            }
            else if (entry.KeyIs("OAuthJWTXChildName"))
            {
                if (entry.IsBareKey())
                {
                    // An index outside the child range yields "" instead of an error. For example,
                    // with 2 children, indexes 0 and 1 return names, while 2 or -1 return "".
                    index = entry.ParseIndex();
                    if (index >= 0 && index < this.GetJwtXChildCount())
                    {
                        result = this.GetJwtXChildName(index);
                    }
                }
            }
            else if (entry.KeyIs("OAuthJWTXChildXText"))
            {
                if (entry.IsBareKey())
                {
                    // Uses the same range check as OAuthJWTXChildName, so an out-of-range index
                    // reads as "".
                    index = entry.ParseIndex();
                    if (index >= 0 && index < this.GetJwtXChildCount())
                    {
                        result = this.GetJwtXChildXText(index);
                    }
                }
            }
            else if (entry.KeyIs("OAuthJWTXElement"))
            {
                if (entry.IsBareKey())
                {
                    result = this.GetJwtXElement();
                }
            }
            else if (entry.KeyIs("OAuthJWTXParent"))
            {
                if (entry.IsBareKey())
                {
                    result = this.GetJwtXParent();
                }
            }
            else if (entry.KeyIs("OAuthJWTXSubTree"))
            {
                if (entry.IsBareKey())
                {
                    result = this.GetJwtXSubTree();
                }
            }
            else if (entry.KeyIs("OAuthParamCount"))
            {
                if (entry.IsBareKey())
                {
                    result = this.GetParams().Count.ToString();
                }
                else
                {
                    // A write can only grow the list, by padding it with empty pairs. For example,
                    // a count of 3 with 1 existing pair adds 2 pairs. A count of 0, a negative
                    // count or a count below the current size leaves the list unchanged.
                    count = entry.GetInt();
                    for (; count > 0 && this.GetParams().Count < count; )
                        this.GetParams().Add(new NameValuePair());
                }
            }
            else if (entry.KeyIs("OAuthParamName"))
            {
                // Only the upper bound is checked. An index at or beyond Count returns "" for a
                // read and drops a write, so grow the list through OAuthParamCount first; for
                // example, with 2 pairs, index 2 is ignored.
                index = entry.ParseIndex();
                if (index < this.GetParams().Count)
                {
                    if (entry.IsBareKey())
                    {
                        result = ((NameValuePair)this.GetParams()[index]).GetName();
                    }
                    else
                    {
                        ((NameValuePair)this.GetParams()[index]).SetName(entry.GetValue());
                    }
                }
                else
                {
                    result = "";
                }
            }
            else if (entry.KeyIs("OAuthParamValue"))
            {
                // Same rule as OAuthParamName: the pair must already exist, or the read returns ""
                // and the write is dropped.
                index = entry.ParseIndex();
                if (index < this.GetParams().Count)
                {
                    if (entry.IsBareKey())
                    {
                        result = ((NameValuePair)this.GetParams()[index]).GetValue();
                    }
                    else
                    {
                        ((NameValuePair)this.GetParams()[index]).SetValue(entry.GetValue());
                    }
                }
                else
                {
                    result = "";
                }
            }
            else if (entry.KeyIs("OAuthPasswordGrantUsername"))
            {
                if (entry.IsBareKey())
                {
                    result = this.GetPasswordGrantUsername();
                }
                else
                {
                    this.SetPasswordGrantUsername(entry.GetValue());
                }
            }
            else if (entry.KeyIs("OAuthPKCEChallengeEncoding"))
            {
                if (entry.IsBareKey())
                {
                    result = this.GetPkceChallengeEncoding().ToString();
                }
                else
                {
                    // The value is stored as given, but Reset sets it back to encoding 2.
                    this.SetPkceChallengeEncoding(entry.GetInt());
                }
            }
            else if (entry.KeyIs("OAuthReUseWebServer"))
            {
                if (entry.IsBareKey())
                {
                    result = this.GetReuseWebServer() ? "True" : "False";
                }
                else
                {
                    this.SetReuseWebServer(entry.GetBoolean());
                }
            }
            else if (entry.KeyIs("OAuthUsePKCE"))
            {
                if (entry.IsBareKey())
                {
                    result = this.GetUsePkce() ? "True" : "False";
                }
                else
                {
                    this.SetUsePkce(entry.GetBoolean());
                }
            }
            else if (entry.KeyIs("OAuthWebServerFailedResponse"))
            {
                if (entry.IsBareKey())
                {
                    result = this.GetWebServerFailedResponse();
                }
                else
                {
                    this.SetWebServerFailedResponse(entry.GetValue());
                }
            }
            else if (entry.KeyIs("OAuthWebServerHost"))
            {
                if (entry.IsBareKey())
                {
                    result = this.GetWebServerHost();
                }
                else
                {
                    this.SetWebServerHost(entry.GetValue());
                }
            }
            else if (entry.KeyIs("OAuthWebServerPort"))
            {
                if (entry.IsBareKey())
                {
                    result = this.GetWebServerPort().ToString();
                }
                else
                {
                    this.SetWebServerPort(entry.GetInt());
                }
            }
            else if (entry.KeyIs("OAuthWebServerResponse"))
            {
                if (entry.IsBareKey())
                {
                    result = this.GetWebServerResponse();
                }
                else
                {
                    this.SetWebServerResponse(entry.GetValue());
                }
            }
            else if (entry.KeyIs("OAuthWebServerCertStore"))
            {
                if (entry.IsBareKey())
                {
                    // Reads convert the stored bytes to a string with StringHelper, and writes
                    // convert back with StringToBytes, so the store round-trips through its string
                    // form.
                    result = StringHelper.BytesToString(certStore);
                }
                else
                {
                    certStore = StringHelper.StringToBytes(entry.GetValue());
                }
            }
            else if (entry.KeyIs("OAuthWebServerCertStorePassword"))
            {
                if (entry.IsBareKey())
                {
                    result = certStorePassword;
                }
                else
                {
                    // Only the local field changes; the web server certificate is rebuilt only
                    // when the subject is written.
                    certStorePassword = entry.GetValue();
                }
            }
            else if (entry.KeyIs("OAuthWebServerCertStoreType"))
            {
                if (entry.IsBareKey())
                {
                    result = this.certStoreType.ToString();
                }
                else
                {
                    this.certStoreType = entry.GetInt();
                }
            }
            else if (entry.KeyIs("OAuthWebServerCertSubject"))
            {
                if (entry.IsBareKey())
                {
                    result = certSubject;
                }
                else
                {
                    // The certificate settings are built from the type, store and password as they
                    // stand at this moment. Changing any of them afterwards has no effect until
                    // the subject is written again.
                    certSubject = entry.GetValue();
                    this.SetWebServerCertificate(new CertStoreSettings(certStoreType, certStore, certStorePassword, certSubject));
                }
            }
            else if (entry.KeyIs("OAuthWebServerSSLEnabled"))
            {
                if (entry.IsBareKey())
                {
                    result = (this.GetWebServerSslEnabled() ? "True" : "False");
                }
                else
                {
                    this.SetWebServerSslEnabled(entry.GetBoolean());
                }
            }
            else if (entry.KeyIs("OAuthWebServerActive"))
            {
                // Writing true starts the embedded web server and writing false stops it; a read
                // reports whether it is running.
                if (entry.IsBareKey())
                {
                    result = (this.IsWebServerActive() ? "True" : "False");
                }
                else if (entry.GetBoolean())
                {
                    this.StartWebServer();
                }
                else
                {
                    this.StopWebServer();
                }
            }
            else if (entry.KeyIs("OAuthSSLProvider"))
            {
                if (entry.IsBareKey())
                {
                    result = this.GetSslProvider().ToString();
                }
                else
                {
                    this.SetSslProvider(entry.GetInt());
                }
            }
            else
            {
                // Keys not handled above are delegated to the base, whose return value becomes
                // this method's result.
                result = base.ApplyConfigParam(entry);
            }
            return result;
        }

        /// <summary>
        /// Each Log overload adds the "[OAuth] " prefix to the message and forwards it to the
        /// transport, or does nothing when no transport was supplied.
        /// </summary>
        public override void Log(int level, string message, string data)
        {
            if (transport != null)
            {
                transport.Log(level, "[OAuth] " + message, data);
            }
        }

        public override void Log(int level, string message)
        {
            if (transport != null)
            {
                transport.Log(level, "[OAuth] " + message);
            }
        }

        public override void Log(string message)
        {
            if (transport != null)
            {
                transport.Log("[OAuth] " + message);
            }
        }
    }

    /// <summary>
    /// Holds timing, size, status and token fields of a response. Only the code, state and scope
    /// are readable here, and Reset brings numbers to 0 and empties every builder.
    /// </summary>
    internal sealed class ResponseData : System.ICloneable
    {
        long startTime;
        long endTime;
        long contentLength;
        int statusCode;
        long elapsed;
        TextBuilder accessToken = new TextBuilder();
        TextBuilder refreshToken = new TextBuilder();
        TextBuilder tokenType = new TextBuilder();
        TextBuilder idToken = new TextBuilder();
        TextBuilder code = new TextBuilder();
        TextBuilder state = new TextBuilder();
        TextBuilder error = new TextBuilder();
        TextBuilder errorDescription = new TextBuilder();
        TextBuilder scope = new TextBuilder();
        TextBuilder redirectUri = new TextBuilder();
        TextBuilder rawResponse = new TextBuilder();
        TextBuilder expiresIn = new TextBuilder();
        public ResponseData()
        {
            // Calling Reset from the constructor gives a new instance the same state as a reused
            // one after Reset.
            Reset();
        }

        public void Reset()
        {
            startTime = 0L;
            endTime = 0L;
            contentLength = 0L;
            statusCode = 0;
            elapsed = 0L;
            accessToken.Clear();
            refreshToken.Clear();
            tokenType.Clear();
            idToken.Clear();
            code.Clear();
            state.Clear();
            error.Clear();
            errorDescription.Clear();
            scope.Clear();
            redirectUri.Clear();
            rawResponse.Clear();
            expiresIn.Clear();
        }

        public string GetCode()
        {
            string result = this.code.GetValue();
            return result;
        }

        public string GetState()
        {
            string result = state.GetValue();
            return result;
        }

        public string GetScope()
        {
            string result = scope.GetValue();
            return result;
        }

        /// <summary>
        /// MemberwiseClone copies fields shallowly, so any reference-typed member is shared with
        /// the original rather than duplicated.
        /// </summary>
        public object Clone()
        {
            object copy = MemberwiseClone();
            return copy;
        }
    }

    /// <summary>
    /// Collects the settings of one token request: endpoint, method, body, client credentials,
    /// grant, timeout and retry count. Each field has its own getter and setter.
    /// </summary>
    internal sealed class TokenRequest : System.ICloneable
    {
        int requestType;
        bool useBasicAuth;
        long timeout;
        int retryCount;
        TextBuilder url = new TextBuilder();
        TextBuilder httpMethod = new TextBuilder();
        TextBuilder contentType = new TextBuilder();
        TextBuilder body = new TextBuilder();
        TextBuilder clientId = new TextBuilder();
        TextBuilder clientSecret = new TextBuilder();
        TextBuilder scope = new TextBuilder();
        TextBuilder redirectUri = new TextBuilder();
        TextBuilder grantType = new TextBuilder();
        TextBuilder code = new TextBuilder();
        public TokenRequest()
        {
            Reset();
        }

        /// <summary>
        /// Numbers go back to 0, the basic-auth flag to false and every text field to empty; the
        /// constructor relies on this for its initial state.
        /// </summary>
        public void Reset()
        {
            requestType = 0;
            useBasicAuth = false;
            timeout = 0L;
            retryCount = 0;
            url.Clear();
            httpMethod.Clear();
            contentType.Clear();
            body.Clear();
            clientId.Clear();
            clientSecret.Clear();
            scope.Clear();
            redirectUri.Clear();
            grantType.Clear();
            code.Clear();
        }

        public int GetRequestType()
        {
            int result = requestType;
            return result;
        }

        public void SetRequestType(int value)
        {
            requestType = value;
        }

        public string GetUrl()
        {
            string result = url.GetValue();
            return result;
        }

        public void SetUrl(string value)
        {
            url.SetValue(value);
        }

        public bool GetUseBasicAuth()
        {
            bool result = useBasicAuth;
            return result;
        }

        public void SetUseBasicAuth(bool value)
        {
            useBasicAuth = value;
        }

        public string GetHttpMethod()
        {
            string result = httpMethod.GetValue();
            return result;
        }

        public void SetHttpMethod(string value)
        {
            httpMethod.SetValue(value);
        }

        public string GetContentType()
        {
            string result = contentType.GetValue();
            return result;
        }

        public void SetContentType(string value)
        {
            contentType.SetValue(value);
        }

        public string GetBody()
        {
            string result = body.GetValue();
            return result;
        }

        public void SetBody(string value)
        {
            body.SetValue(value);
        }

        public string GetClientId()
        {
            string result = clientId.GetValue();
            return result;
        }

        public void SetClientId(string value)
        {
            clientId.SetValue(value);
        }

        public string GetClientSecret()
        {
            string result = clientSecret.GetValue();
            return result;
        }

        public void SetClientSecret(string value)
        {
            clientSecret.SetValue(value);
        }

        public string GetScope()
        {
            string result = scope.GetValue();
            return result;
        }

        public void SetScope(string value)
        {
            scope.SetValue(value);
        }

        public string GetRedirectUri()
        {
            string result = redirectUri.GetValue();
            return result;
        }

        public void SetRedirectUri(string value)
        {
            redirectUri.SetValue(value);
        }

        public string GetGrantType()
        {
            string result = grantType.GetValue();
            return result;
        }

        public void SetGrantType(string value)
        {
            grantType.SetValue(value);
        }

        public string GetCode()
        {
            string result = code.GetValue();
            return result;
        }

        public void SetCode(string value)
        {
            code.SetValue(value);
        }

        public long GetTimeout()
        {
            long result = timeout;
            return result;
        }

        public void SetTimeout(long value)
        {
            timeout = value;
        }

        public int GetRetryCount()
        {
            int result = retryCount;
            return result;
        }

        public void SetRetryCount(int value)
        {
            retryCount = value;
        }

        /// <summary>
        /// MemberwiseClone copies fields shallowly, so reference-typed members are shared with the
        /// original; use CopyFrom to copy values into a separate instance.
        /// </summary>
        public object Clone()
        {
            object copy = MemberwiseClone();
            return copy;
        }

        /// <summary>
        /// Copies value by value through getters and setters, so this instance keeps its own
        /// builders and later edits to other do not show up here. Every field that Reset clears is
        /// copied.
        /// </summary>
        public void CopyFrom(TokenRequest other)
        {
            SetRequestType(other.GetRequestType());
            SetUrl(other.GetUrl());
            SetUseBasicAuth(other.GetUseBasicAuth());
            this.SetHttpMethod(other.GetHttpMethod());
            SetContentType(other.GetContentType());
            this.SetBody(other.GetBody());
            SetClientId(other.GetClientId());
            SetClientSecret(other.GetClientSecret());
            SetScope(other.GetScope());
            SetRedirectUri(other.GetRedirectUri());
            SetGrantType(other.GetGrantType());
            SetCode(other.GetCode());
            SetTimeout(other.GetTimeout());
            SetRetryCount(other.GetRetryCount());
        }
    }

    /// <summary>
    /// Tracks whether an item is cached, plus its size, timestamps, key, entity tag and path.
    /// </summary>
    internal sealed class CacheState : System.ICloneable
    {
        bool cached;
        long size;
        long created;
        long modified;
        long expires;
        TextBuilder key = new TextBuilder();
        TextBuilder etag = new TextBuilder();
        TextBuilder path = new TextBuilder();

        public CacheState()
        {
            this.Reset();
        }

        public void Reset()
        {
            cached = false;
            // The chained assignment sets size, created, modified and expires to -1 together,
            // while the cached flag is false, so -1 is the starting value for every numeric field
            // here.
            size = created = modified = expires = -1L;
            key.Clear();
            etag.Clear();
            path.Clear();
        }

        public object Clone()
        {
            object copy = MemberwiseClone();
            return copy;
        }
    }

    /// <summary>
    /// Holds the values of an authorization step: URL, client, redirect, scope, state, PKCE
    /// challenge and verifier, the returned code and any error. Reset clears every flag, number and
    /// text field.
    /// </summary>
    internal sealed class AuthorizationParams : System.ICloneable
    {
        bool authorized;
        long expiresAt;
        bool usePkce;
        bool includeEmptyRedirectUri;
        int challengeEncoding;
        bool offline;
        TextBuilder authorizationUrl = new TextBuilder();
        TextBuilder clientId = new TextBuilder();
        TextBuilder redirectUri = new TextBuilder();
        TextBuilder scope = new TextBuilder();
        TextBuilder state = new TextBuilder();
        TextBuilder prompt = new TextBuilder();
        TextBuilder responseType = new TextBuilder();
        TextBuilder codeChallenge = new TextBuilder();
        TextBuilder codeVerifier = new TextBuilder();
        TextBuilder loginHint = new TextBuilder();
        TextBuilder accessType = new TextBuilder();
        TextBuilder nonce = new TextBuilder();
        TextBuilder authorizationCode = new TextBuilder();
        TextBuilder error = new TextBuilder();
        TextBuilder errorDescription = new TextBuilder();
        TextBuilder display = new TextBuilder();

        public AuthorizationParams()
        {
            Reset();
        }

        public void Reset()
        {
            authorized = false;
            expiresAt = 0L;
            usePkce = false;
            includeEmptyRedirectUri = false;
            // Starts at 0 here, unlike OAuthClient.Reset, which selects encoding 2 on its own
            // manager.
            challengeEncoding = 0;
            offline = false;
            authorizationUrl.Clear();
            clientId.Clear();
            redirectUri.Clear();
            scope.Clear();
            state.Clear();
            prompt.Clear();
            responseType.Clear();
            codeChallenge.Clear();
            codeVerifier.Clear();
            loginHint.Clear();
            accessType.Clear();
            nonce.Clear();
            authorizationCode.Clear();
            error.Clear();
            errorDescription.Clear();
            display.Clear();
        }

        public bool IsAuthorized()
        {
            bool result = authorized;
            return result;
        }

        public void SetAuthorized(bool value)
        {
            authorized = value;
        }

        public string GetAuthorizationUrl()
        {
            string result = authorizationUrl.GetValue();
            return result;
        }

        public void SetAuthorizationUrl(string value)
        {
            authorizationUrl.SetValue(value);
        }

        public string GetClientId()
        {
            string result = clientId.GetValue();
            return result;
        }

        public void SetClientId(string value)
        {
            clientId.SetValue(value);
        }

        public string GetRedirectUri()
        {
            string result = redirectUri.GetValue();
            return result;
        }

        public void SetRedirectUri(string value)
        {
            redirectUri.SetValue(value);
        }

        public string GetScope()
        {
            string result = scope.GetValue();
            return result;
        }

        public void SetScope(string value)
        {
            scope.SetValue(value);
        }

        public string GetState()
        {
            string result = state.GetValue();
            return result;
        }

        public void SetState(string value)
        {
            state.SetValue(value);
        }

        public void SetPrompt(string value)
        {
            prompt.SetValue(value);
        }

        public string GetResponseType()
        {
            string result = responseType.GetValue();
            return result;
        }

        public void SetResponseType(string value)
        {
            responseType.SetValue(value);
        }

        public string GetCodeChallenge()
        {
            string result = codeChallenge.GetValue();
            return result;
        }

        public void SetCodeChallenge(string value)
        {
            codeChallenge.SetValue(value);
        }

        public string GetCodeVerifier()
        {
            string result = codeVerifier.GetValue();
            return result;
        }

        public void SetCodeVerifier(string value)
        {
            codeVerifier.SetValue(value);
        }

        public void SetLoginHint(string value)
        {
            loginHint.SetValue(value);
        }

        public void SetAccessType(string value)
        {
            accessType.SetValue(value);
        }

        public void SetNonce(string value)
        {
            nonce.SetValue(value);
        }

        public string GetAuthorizationCode()
        {
            string result = authorizationCode.GetValue();
            return result;
        }

        public void SetAuthorizationCode(string value)
        {
            authorizationCode.SetValue(value);
        }

        public string GetError()
        {
            string result = error.GetValue();
            return result;
        }

        public void SetError(string value)
        {
            error.SetValue(value);
        }

        public long GetExpiresAt()
        {
            long result = expiresAt;
            return result;
        }

        public void SetExpiresAt(long value)
        {
            expiresAt = value;
        }

        public bool GetUsePkce()
        {
            bool result = usePkce;
            return result;
        }

        public void SetUsePkce(bool value)
        {
            usePkce = value;
        }

        public string GetErrorDescription()
        {
            string result = errorDescription.GetValue();
            return result;
        }

        public void SetErrorDescription(string value)
        {
            errorDescription.SetValue(value);
        }

        public bool GetIncludeEmptyRedirectUri()
        {
            bool result = includeEmptyRedirectUri;
            return result;
        }

        public void SetIncludeEmptyRedirectUri(bool value)
        {
            includeEmptyRedirectUri = value;
        }

        public int GetChallengeEncoding()
        {
            int result = challengeEncoding;
            return result;
        }

        public void SetChallengeEncoding(int value)
        {
            challengeEncoding = value;
        }

        public void SetOffline(bool value)
        {
            offline = value;
        }

        public void SetDisplay(string value)
        {
            display.SetValue(value);
        }

        /// <summary>
        /// Shallow copy: reference-typed members are shared with the original instance.
        /// </summary>
        public object Clone()
        {
            object copy = MemberwiseClone();
            return copy;
        }
    }

    /// <summary>
    /// Tracks position, byte counts, a range and per-entry offsets, names and lengths.
    /// </summary>
    internal sealed class BufferState : System.ICloneable
    {
        long position;
        long bytesRead;
        long rangeStart;
        long chunkCount;
        long rangeEnd;
        long totalBytes;
        int currentIndex;
        LongBuffer offsets = new LongBuffer();
        StringList names = new StringList();
        LongBuffer lengths = new LongBuffer();

        public BufferState()
        {
            Reset();
        }

        public void Reset()
        {
            position = 0L;
            bytesRead = 0L;
            // The range bounds and the current index start at -1, while counters and positions
            // start at 0.
            rangeStart = -1L;
            chunkCount = 0L;
            rangeEnd = -1L;
            totalBytes = 0L;
            currentIndex = -1;
            // The three lists are emptied in place rather than replaced, so the same list objects
            // are kept across resets.
            names.Clear();
            offsets.Reset();
            lengths.Reset();
        }

        public object Clone()
        {
            object copy = MemberwiseClone();
            return copy;
        }
    }

    /// <summary>
    /// Groups the options of one request: byte range, timeout, content type and length, prefix and
    /// suffix, value, encoding, mode, last-modified time, entity tag and flags.
    /// </summary>
    internal sealed class RequestOptions : System.ICloneable
    {
        long startOffset;
        long endOffset;
        long timeout;
        long contentLength;
        int mode;
        long lastModified;
        int flags;
        TextBuilder contentType = new TextBuilder();
        TextBuilder suffix = new TextBuilder();
        TextBuilder prefix = new TextBuilder();
        TextBuilder value = new TextBuilder();
        TextBuilder encoding = new TextBuilder();
        TextBuilder etag = new TextBuilder();

        public RequestOptions()
        {
            this.Reset();
        }

        public void Reset()
        {
            startOffset = 0L;
            endOffset = 0L;
            timeout = 0L;
            contentLength = 0L;
            mode = 0;
            lastModified = 0L;
            flags = 0;
            contentType.Clear();
            suffix.Clear();
            prefix.Clear();
            value.Clear();
            encoding.Clear();
            etag.Clear();
        }

        public long GetStartOffset()
        {
            long result = startOffset;
            return result;
        }

        public void SetStartOffset(long newValue)
        {
            startOffset = newValue;
        }

        public long GetEndOffset()
        {
            long result = endOffset;
            return result;
        }

        public void SetEndOffset(long newValue)
        {
            endOffset = newValue;
        }

        public long GetTimeout()
        {
            long result = timeout;
            return result;
        }

        public void SetTimeout(long newValue)
        {
            timeout = newValue;
        }

        public string GetContentType()
        {
            string result = contentType.GetValue();
            return result;
        }

        public void SetContentType(string newValue)
        {
            contentType.SetValue(newValue);
        }

        public long GetContentLength()
        {
            long result = contentLength;
            return result;
        }

        public void SetContentLength(long newValue)
        {
            contentLength = newValue;
        }

        public string GetSuffix()
        {
            string result = suffix.GetValue();
            return result;
        }

        public void SetSuffix(string newValue)
        {
            suffix.SetValue(newValue);
        }

        public string GetPrefix()
        {
            string result = prefix.GetValue();
            return result;
        }

        public void SetPrefix(string newValue)
        {
            prefix.SetValue(newValue);
        }

        public string GetValue()
        {
            string result = value.GetValue();
            return result;
        }

        public void SetValue(string newValue)
        {
            value.SetValue(newValue);
        }

        /// <summary>
        /// Does nothing when no suffix is set, so value keeps its earlier content. Otherwise value
        /// becomes newValue followed by the suffix; for example, a suffix of ".tmp" and newValue
        /// "a" give "a.tmp".
        /// </summary>
        internal void AddUniqueValue(string newValue)
        {
            if (suffix.GetLength() == 0)
            {
                return;
            }
            value.SetValue(newValue);
            value.Append(suffix.GetValue());
        }

        public string GetEncoding()
        {
            string result = encoding.GetValue();
            return result;
        }

        public void SetEncoding(string newValue)
        {
            encoding.SetValue(newValue);
        }

        public int GetMode()
        {
            int result = mode;
            return result;
        }

        public void SetMode(int newValue)
        {
            mode = newValue;
        }

        public long GetLastModified()
        {
            long result = lastModified;
            return result;
        }

        public void SetLastModified(long newValue)
        {
            lastModified = newValue;
        }

        public string GetETag()
        {
            string result = etag.GetValue();
            return result;
        }

        public void SetETag(string newValue)
        {
            etag.SetValue(newValue);
        }

        public int GetFlags()
        {
            int result = flags;
            return result;
        }

        public void SetFlags(int newValue)
        {
            flags = newValue;
        }

        public object Clone()
        {
            object copy = MemberwiseClone();
            return copy;
        }

        /// <summary>
        /// Copies every field through getters and setters, so this instance's builders are refilled
        /// and not shared with other, unlike Clone.
        /// </summary>
        public void CopyFrom(RequestOptions other)
        {
            SetStartOffset(other.GetStartOffset());
            SetEndOffset(other.GetEndOffset());
            SetTimeout(other.GetTimeout());
            SetContentType(other.GetContentType());
            SetContentLength(other.GetContentLength());
            SetSuffix(other.GetSuffix());
            SetPrefix(other.GetPrefix());
            SetValue(other.GetValue());
            SetEncoding(other.GetEncoding());
            SetMode(other.GetMode());
            SetLastModified(other.GetLastModified());
            SetETag(other.GetETag());
            SetFlags(other.GetFlags());
        }
    }

    /// <summary>
    /// Static text and byte constants for line endings and separators, plus small runtime and OS
    /// queries.
    /// </summary>
    class EnvironmentInfo
    {
        public static byte[] EmptyBytes = new byte[0];
        public static char[] EmptyChars = new char[0];
        public static string CarriageReturn = "\r";
        public static string LineFeed = "\n";
        public static string Colon = ":";
        /// <summary>
        /// Static initializers run in textual order, so CrLf must stay below CarriageReturn and
        /// LineFeed; placed above them it would join two nulls into an empty string.
        /// </summary>
        public static string CrLf = CarriageReturn + LineFeed;
        public static byte[] CarriageReturnBytes = new byte[]
        {
            13
        };
        public static byte[] LineFeedBytes = new byte[]
        {
            10
        };
        public static byte[] SpaceBytes = new byte[]
        {
            32
        };
        public static byte[] TabBytes = new byte[]
        {
            9
        };
        public static byte[] CrLfBytes = new byte[]
        {
            13,
            10
        };
        public static byte[] DoubleCrLfBytes = new byte[]
        {
            13,
            10,
            13,
            10
        };
        /// <summary>
        /// NewLine comes from IsEnabled, which returns Environment.NewLine. NewLineBytes must stay
        /// after it because it converts NewLine to bytes when the class is first used.
        /// </summary>
        public static string NewLine = IsEnabled();
        public static byte[] NewLineBytes = StringHelper.GetBytes(NewLine);
        public static string RuntimeTag = GetText();

        /// <summary>
        /// Returns the platform line separator, for example "\r\n" on Windows and "\n" on Unix-like
        /// systems.
        /// </summary>
        public static string IsEnabled()
        {
            string result = Environment.NewLine;
            return result;
        }

        /// <summary>
        /// Builds "DN" followed by the runtime's major version; for example, a runtime whose major
        /// version is 4 yields "DN4".
        /// </summary>
        public static string GetText()
        {
            string result = "DN" + Environment.Version.Major;
            return result;
        }

        /// <summary>
        /// Returns the fixed text ".NET 4.0", whatever runtime is actually loaded.
        /// </summary>
        public static string GetPath()
        {
            string result = ".NET 4.0";
            return result;
        }

        /// <summary>
        /// Returns only the major part of the operating system version reported by
        /// Environment.OSVersion.
        /// </summary>
        public static int GetIsDirectory()
        {
            int result = Environment.OSVersion.Version.Major;
            return result;
        }

        /// <summary>
        /// Runs after all static field initializers. It asks the configuration system for the
        /// section named by the decoded string, and any exception is swallowed so that type
        /// initialization cannot fail and make the class unusable.
        /// </summary>
        static EnvironmentInfo()
        {
            try
            {
                System.Configuration.ConfigurationSettings.GetConfig(StringHelper.DecodeString(36775 / 13));
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Base for cloneable components. Clone is a virtual shallow copy, Equals and GetHashCode keep
    /// object identity semantics, and GetCharset and CopyFrom are overridable defaults that return
    /// null and do nothing.
    /// </summary>
    internal abstract class BaseComponent : EnvironmentInfo, System.ICloneable
    {
        public virtual object Clone()
        {
            object copy = MemberwiseClone();
            return copy;
        }

        /// <summary>
        /// EnvironmentInfo does not override Equals, so two instances are equal only when they are
        /// the same object.
        /// </summary>
        public override bool Equals(object other)
        {
            bool result = base.Equals(other);
            return result;
        }

        public override int GetHashCode()
        {
            int result = base.GetHashCode();
            return result;
        }

        public virtual string GetCharset()
        {
            string result = null;
            return result;
        }

        public virtual void CopyFrom(BaseComponent other)
        {
        }
    }

    /// <summary>
    /// Plain storage for the token and credential values that OAuthClient carries between fetches.
    /// Every string field starts empty and every integer starts at 0.
    /// </summary>
    internal sealed class OAuthParams2 : BaseComponent
    {
        string accessToken = "";
        string refreshToken = "";
        string tokenUrl = "";
        string verifier = "";
        string scope = "";

        int grantType = 0;
        int clientProfile = 0;
        string expiresIn = "";
        string state = "";
        string clientId = "";
        string clientSecret = "";
        /// <summary>
        /// Set only through the second constructor; the parameterless constructor leaves it null.
        /// </summary>
        OAuthClient owner = null;

        public OAuthParams2()
        {

        }

        public OAuthParams2(OAuthClient owner)
        {
            this.owner = owner;
        }

        public string GetAccessToken()
        {
            string result = accessToken;
            return result;
        }

        public string GetRefreshToken()
        {
            string result = refreshToken;
            return result;
        }

        public string GetTokenUrl()
        {
            string result = tokenUrl;
            return result;
        }

        public string GetVerifier()
        {
            string result = verifier;
            return result;
        }

        public string GetScope()
        {
            string result = scope;
            return result;
        }

        public int GetGrantType()
        {
            int result = grantType;
            return result;
        }

        public int GetClientProfile()
        {
            int result = clientProfile;
            return result;
        }

        public string GetExpiresIn()
        {
            string result = expiresIn;
            return result;
        }

        public string GetState()
        {
            string result = state;
            return result;
        }

        public string GetClientId()
        {
            string result = clientId;
            return result;
        }

        public string GetClientSecret()
        {
            string result = clientSecret;
            return result;
        }

        public void SetAccessToken(string value)
        {
            accessToken = value;
        }

        public void SetRefreshToken(string value)
        {
            refreshToken = value;
        }

        public void SetTokenUrl(string value)
        {
            tokenUrl = value;
        }

        public void SetExpiresIn(string value)
        {
            expiresIn = value;
        }

        public void SetClientId(string value)
        {
            clientId = value;
        }

        public void SetClientSecret(string value)
        {
            clientSecret = value;
        }

        /// <summary>
        /// Puts every token and credential field back to the same empty or zero values as its
        /// initializers, while the owner reference is kept.
        /// </summary>
        public void Reset()
        {
            accessToken = "";
            refreshToken = "";
            tokenUrl = "";
            verifier = "";
            scope = "";
            grantType = 0;
            clientProfile = 0;
            expiresIn = "";
            state = "";
            clientId = "";
            clientSecret = "";
        }
    }

    /// <summary>
    /// Holds the progress and metadata of one read: offset, length, status, size, retries,
    /// last-modified time, bucket, key, entity tag, content type and version id.
    /// </summary>
    internal sealed class ReadState : System.ICloneable
    {
        long offset;
        long length;
        int status;
        long size;
        int retries;
        long lastModified;
        TextBuilder bucket = new TextBuilder();
        TextBuilder key = new TextBuilder();
        TextBuilder etag = new TextBuilder();
        TextBuilder contentType = new TextBuilder();
        TextBuilder versionId = new TextBuilder();
        public ReadState()
        {
            Reset();
        }

        /// <summary>
        /// Numbers go back to 0 and text fields are emptied; the constructor calls this so new and
        /// reset instances match.
        /// </summary>
        public void Reset()
        {
            offset = 0L;
            length = 0L;
            status = 0;
            size = 0L;
            retries = 0;
            lastModified = 0L;
            bucket.Clear();
            key.Clear();
            etag.Clear();
            contentType.Clear();
            versionId.Clear();
        }

        public object Clone()
        {
            object copy = MemberwiseClone();
            return copy;
        }
    }
}
