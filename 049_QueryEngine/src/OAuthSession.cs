/*
 * Runs OAuth 1.0 and 2.0 token exchanges by collecting request parameters in one shared list,
 * signing or form-encoding them, posting them through an HttpRequest and reading the reply back
 * into the same list. Callers configure credentials, version, grant type and signature options
 * through the setters, then call RequestRequestToken, BuildAuthorizationUrl, RequestAccessToken or
 * RequestPasswordAccessToken. For version 1, SendRequest asks BuildOAuthHeader for an
 * Authorization value, and BuildOAuthHeader builds the signature base string from the URL, the
 * active parameters and any form body. Each reply goes through ParseResponse, which clears the
 * parameter list, refills it from JSON, XML or form text, and copies token values into
 * _TokenSecret and _RequestUrl for the next step. Parameters added for one request stay in the
 * list until ParseResponse clears it.
 */
using System;

namespace QueryEngine
{
	/// <summary>
	/// State lives in fields between calls, so call order matters: token values parsed from one
	/// reply feed the header, signing key or authorization URL of the next call.
	/// </summary>
	internal class OAuthSession
    {
        private string _RedirectURI;
        private string _ClientId = "";
        private string _ClientSecret = "";
        /// <summary>
        /// Read only by RequestAccessToken for version 2, and only when _SendClientSecret or
        /// _UseJwtBearer is set. It then adds client_id and client_secret ahead of the
        /// grant-specific parameters.
        /// </summary>
        private bool _IncludeClientCredentials;
        /// <summary>
        /// Name under which _VerifierValue is sent in version 2. RequestAccessToken also adds this
        /// name to the connection's aZ() list next to client_id and client_secret.
        /// </summary>
        private string _VerifierParamName;
        /// <summary>
        /// When set, version 2 code requests and authorization URLs carry redirect_uri, falling
        /// back to urn:ietf:wg:oauth:2.0:oob when _RedirectURI is empty.
        /// </summary>
        private bool _SendRedirectUri;
        /// <summary>
        /// Filled by ParseResponse from an oauth_token or access_token reply field.
        /// BuildOAuthHeader sends it as oauth_token, and BuildAuthorizationUrl puts it in the URL
        /// for version 1 or in place of a "fromresponse" token value.
        /// </summary>
        private string _TokenSecret;
        /// <summary>
        /// Despite the name, ParseResponse stores the reply's oauth_token_secret here.
        /// BuildOAuthHeader uses it as the part after '&amp;' in the PLAINTEXT signature and in the
        /// HMAC key.
        /// </summary>
        private string _RequestUrl;
        private string _VerifierValue;
        private string _CodeChallenge;
        private string _CodeVerifier;
        private TextRequestChannel _JsonParser;
        private XmlFlattener _XmlParser;
        private string _UserAgent;
        /// <summary>
        /// Either bytes a caller passed to SetSignatureBytes or the RSA-SHA1 result that
        /// BuildOAuthHeader last produced.
        /// </summary>
        private byte[] _SignatureBytes;
        /// <summary>
        /// Keeps the reference of the last RSA-SHA1 result, so BuildOAuthHeader can tell its own
        /// bytes apart from caller-supplied bytes by reference comparison.
        /// </summary>
        private byte[] _GeneratedSignatureBytes;
        private string _HttpMethod;
        private string _Payload;
        private string _RequestPath;
        private string _RequestParams;
        /// <summary>
        /// Null when the session was built from an HttpRequest or from a null context. The setting
        /// setters then do nothing, and GetConnection depends on _Connection alone.
        /// </summary>
        private ColumnSpec2 _Settings;
        /// <summary>
        /// Used in two places: BuildSignatureBase folds it into the signed parameters when
        /// _ContentType is application/x-www-form-urlencoded, and RequestAccessToken sends it as
        /// the body. For version 2 that body is later replaced by the generated form.
        /// </summary>
        private string _RequestBody;
        private string _ContentType;
        private string _Response;
        /// <summary>
        /// Receives the request handler's GetContentType() result in the finally block of each
        /// request method, so it is updated even when the request throws.
        /// </summary>
        private string _TokenResponse;
        private HttpRequest _Connection;
        /// <summary>
        /// Shared by request building and reply parsing. Pairs added by AddParameter or
        /// SetParameter go out in headers, bodies and URLs. ParseResponse clears it and refills it
        /// with pairs built with a false third argument.
        /// </summary>
        private CellBatch _Params = new CellBatch();
        /// <summary>
        /// Codes read by GetSignatureMethodName and BuildOAuthHeader: 0 HMAC-SHA1, 1 RSA-SHA1, 2
        /// PLAINTEXT, 3 HMAC-SHA256. Any other value throws once a header is built.
        /// </summary>
        private int _SignatureMethod = 0;
        /// <summary>
        /// Only 1 or 2 through SetVersion. It picks between OAuth 1 header signing and OAuth 2 form
        /// bodies, and it chooses the encoder in EncodeValue.
        /// </summary>
        private int _Version = 1;
        private bool _UseJwtBearer = false;
        private bool _SendClientSecret = false;
        private int _State = 0;
        /// <summary>
        /// Codes set by SetGrantType: 0 code, 1 password, 2 implicit, 3 client, 4 refresh, 5
        /// web_server, 6 saml_1.
        /// </summary>
        private int _GrantType = 0;
        /// <summary>
        /// Sent as code_challenge_method only when a code challenge is set, so this default applies
        /// only if SetCodeChallengeMethod was not called.
        /// </summary>
        private string _CodeChallengeMethod = "S256";
        private int _Counter = 0;

        /// <summary>
        /// The settings come from the context and are passed on to StringUtil.Sj before ResetState.
        /// A null context leaves _Settings null, so GetConnection returns null unless a connection
        /// exists.
        /// </summary>
        public OAuthSession(RequestContext2 context)
        {
            _JsonParser = new TextRequestChannel();
            _XmlParser = new XmlFlattener();
            bool bRet = (context == null);
            if (!bRet)
            {
                _Settings = context.Nx();
                StringUtil.Sj(context.Nm(), _Settings, false);
            }
            // Runs after the parsers are created. ResetState clears _Params and restores the
            // default version, signature method and grant type.
            ResetState();
        }

        /// <summary>
        /// Uses the given connection for every request; no settings object exists, so SetSetting,
        /// SetLogFile, SetVerbosity and SetHideRequestFromLog have no effect.
        /// </summary>
        public OAuthSession(HttpRequest connection)
        {
            _JsonParser = new TextRequestChannel();
            _XmlParser = new XmlFlattener();
            _Connection = connection;
            ResetState();
        }

        /// <summary>
        /// Does nothing without settings. The value goes straight to _Settings.HU, and exceptions
        /// are not caught here, unlike the logging setters below.
        /// </summary>
        public void SetSetting(string name, string value)
        {
            bool bRet = (_Settings == null);
            if (!bRet)
            {
                _Settings.HU(name, value);
            }
        }

        public string GetConsumerKey()
        {
            string hiHi = this._ClientId;
            return hiHi;
        }

        public void SetConsumerKey(string address)
        {
            this._ClientId = address;
        }

        public string GetConsumerSecret()
        {
            string hiHi = this._ClientSecret;
            return hiHi;
        }

        public void SetConsumerSecret(string address)
        {
            this._ClientSecret = address;
        }

        public CellBatch GetParameters()
        {
            CellBatch hiHi = this._Params;
            return hiHi;
        }

        /// <summary>
        /// Counts response pairs as well as request pairs, since both kinds live in _Params.
        /// </summary>
        public int GetParameterCount()
        {
            var hiHi = this._Params.u();
            return hiHi;
        }

        /// <summary>
        /// Casts the entry to NameValuePair, so the index must address an entry of _Params; range
        /// checks are left to _Params.k.
        /// </summary>
        public string GetParameterName(int num)
        {
            object hiHi = this._Params.k(num);
            NameValuePair _ParamsItem = (NameValuePair)hiHi;
            hiHi = _ParamsItem.GetKey();
            var results = (string)hiHi;
            return results;
        }

        public string GetParameterValue(int num)
        {
            object ak = this._Params.k(num);
            NameValuePair _ParamsItem = (NameValuePair)ak;
            ak = _ParamsItem.GetValue();
            var results = (string)ak;
            return results;
        }

        public string GetResponse()
        {
            string result = this._Response;
            return result;
        }

        public string GetTokenResponse()
        {
            string result = this._TokenResponse;
            return result;
        }

        /// <summary>
        /// The numeric code maps to the name sent as oauth_signature_method. For example, 3 yields
        /// "HMAC-SHA256", and 7 throws TimeParseException.
        /// </summary>
        public string GetSignatureMethodName()
        {
            string results;
            switch (this._SignatureMethod)
            {
                case 0:
                    results = "HMAC-SHA1";
                    break;
                case 3:
                    results = "HMAC-SHA256";
                    break;
                case 1:
                    results = "RSA-SHA1";
                    break;
                case 2:
                    results = "PLAINTEXT";
                    break;
                default:
                    throw new TimeParseException(ErrorMessages2.FormatMessage("Unknown signature method.", new object[0]));
            }
            return results;
        }

        /// <summary>
        /// Stores any integer without checking it; an unknown code only fails when
        /// GetSignatureMethodName runs during header building.
        /// </summary>
        public void SetSignatureMethod(int val)
        {
            this._SignatureMethod = val;
        }

        public byte[] GetSignatureBytes()
        {
            var results = this._SignatureBytes;
            return results;
        }

        public void SetSignatureBytes(byte[] hiHi)
        {
            this._SignatureBytes = hiHi;
        }

        public string GetHttpMethod()
        {
            string result = this._HttpMethod;
            return result;
        }

        public void SetHttpMethod(string address)
        {
            this._HttpMethod = address;
        }

        public string GetPayload()
        {
            string result = this._Payload;
            return result;
        }

        public void SetPayload(string address)
        {
            this._Payload = address;
        }

        public string GetRequestPath()
        {
            string result = this._RequestPath;
            return result;
        }

        public void SetRequestPath(string address)
        {
            this._RequestPath = address;
        }

        public string GetRequestParams()
        {
            string result = this._RequestParams;
            return result;
        }

        public void SetRequestParams(string address)
        {
            this._RequestParams = address;
        }

        public string GetTokenSecret()
        {
            string result = _TokenSecret;
            return result;
        }

        public void SetTokenSecret(string address)
        {
            _TokenSecret = address;
        }

        public string GetRequestUrl()
        {
            string result = _RequestUrl;
            return result;
        }

        public void SetRequestUrl(string address)
        {
            _RequestUrl = address;
        }

        /// <summary>
        /// Any _Version other than 1 reports "2.0".
        /// </summary>
        public string GetVersion()
        {
            string results = this._Version == 1 ? "1.0" : "2.0";
            return results;
        }

        /// <summary>
        /// Only the first character matters: "1.0a" and "10" give 1, while "2.0" or "v1" give 2. A
        /// null argument throws when StartsWith is called.
        /// </summary>
        public void SetVersion(string address)
        {
            this._Version = address.StartsWith("1") ? 1 : 2;
        }

        public void SetJwtBearer(bool Body)
        {
            this._UseJwtBearer = Body;
        }

        public void SetSendClientSecret(bool wideString)
        {
            this._SendClientSecret = wideString;
        }

        public void SetVerifierValue(string hold)
        {
            this._VerifierValue = hold;
        }

        public void SetCodeVerifier(string nodeId)
        {
            this._CodeVerifier = nodeId;
        }

        public void SetCodeChallenge(string f)
        {
            this._CodeChallenge = f;
        }

        public void SetCodeChallengeMethod(string fieldName)
        {
            this._CodeChallengeMethod = fieldName;
        }

        public void SetRedirectUri(string arrayLen)
        {
            this._RedirectURI = arrayLen;
        }

        /// <summary>
        /// The match ignores case, since the input is lowercased first. A name not in the list
        /// leaves the previous grant type unchanged, and a null argument throws at ToLower.
        /// </summary>
        public void SetGrantType(string arrayLen)
        {
            arrayLen = arrayLen.ToLower();
            if (arrayLen.Equals("code"))
            {
                this._GrantType = 0;
            }
            else if (arrayLen.Equals("implicit"))
            {
                this._GrantType = 2;
            }
            else if (arrayLen.Equals("password"))
            {
                this._GrantType = 1;
            }
            else if (arrayLen.Equals("client"))
            {
                this._GrantType = 3;
            }
            else if (arrayLen.Equals("refresh"))
            {
                this._GrantType = 4;
            }
            else if (arrayLen.Equals("web_server"))
            {
                this._GrantType = 5;
            }
            else if (arrayLen.Equals("saml_1"))
            {
                this._GrantType = 6;
            }
        }

        public void SetUserAgent(string str1)
        {
            this._UserAgent = str1;
        }

        /// <summary>
        /// Without settings, this call and the two setters after it do nothing. With settings,
        /// exceptions thrown by HU are caught and ignored.
        /// </summary>
        public void SetLogFile(string lvl)
        {
            bool bRet = (_Settings == null);
            if (!bRet)
            {
                try
                {
                    _Settings.HU("logfile", lvl);
                }
                catch (System.Exception)
                {
                }
            }
        }

        public void SetVerbosity(string lvl)
        {
            bool bRet = (_Settings == null);
            if (!bRet)
            {
                try
                {
                    _Settings.HU("verbosity", lvl);
                }
                catch (System.Exception)
                {
                }
            }
        }

        public void SetHideRequestFromLog(bool bf)
        {
            bool bRet = (_Settings == null);
            if (!bRet)
            {
                try
                {
                    // The flag is stored as the text "true" or "false".
                    _Settings.HU("hiderequestfromlogfile", bf ? "true" : "false");
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Whole seconds since 1970-01-01, taken from UtcNow and cut toward zero by the cast; 1.7
        /// elapsed seconds would give 1. Used for oauth_timestamp.
        /// </summary>
        public long GetUnixTimestamp()
        {
            double timestamp = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            long results = (long)timestamp;
            return results;
        }

        /// <summary>
        /// Public access to BuildSignatureBase. BuildOAuthHeader also calls it to feed the RSA
        /// signer.
        /// </summary>
        public string GetSignatureBaseString(string key, string value)
        {
            string results = this.BuildSignatureBase(key, value);
            return results;
        }

        /// <summary>
        /// Fields outside this list, such as the request body, content type, code verifier and
        /// signature bytes, keep their values.
        /// </summary>
        private void ResetState()
        {
            _RedirectURI = "";
            _ClientId = "";
            _ClientSecret = "";
            _Params.Clear();
            _SignatureMethod = 0;
            _TokenSecret = "";
            _RequestUrl = "";
            _Version = 1;
            _State = 0;
            _GrantType = 0;
            _Counter = 0;
        }

        /// <summary>
        /// Returns the index of the first entry whose IsActive() equals cw and whose key equals the
        /// lowercased key, or -1 when the loop runs past the end. Stored keys are compared as
        /// stored, so a key kept with upper-case letters never matches.
        /// </summary>
        private int FindParameter(string key, bool cw)
        {
            key = key.ToLower();
            int results = 0;

            while (results < this._Params.u())
            {
                var item = this._Params.k(results);
                NameValuePair _ParamsItem = (NameValuePair)item;

                if (_ParamsItem.IsActive() == cw && _ParamsItem.GetKey().Equals(key))
                {
                    break;
                }
                results++;
            }
            // After a full pass without a match, results equals the count and is turned into -1.
            return results == this._Params.u() ? -1 : results;
        }

        /// <summary>
        /// The first value wins: a key already present among active entries is not added again, and
        /// a value for which StringUtil.yv holds is skipped. Calling BuildOAuthHeader twice on the
        /// same list therefore keeps the first oauth_timestamp, oauth_nonce and oauth_signature.
        /// </summary>
        private void AddParameter(string attName, string value)
        {
            bool bRet = (FindParameter(attName, true) >= 0 || StringUtil.yv(value));
            if (!bRet)
            {
                this._Params.Add(new NameValuePair(attName, value));
            }
        }

        /// <summary>
        /// Bubble sort over "name=value" strings. Each pass walks j from the end down to index + 1
        /// and compares neighbours by name with ordinal order, falling back to the value when names
        /// match. For example, ["b=1", "a=2", "a=1"] ends as ["a=1", "a=2", "b=1"].
        /// </summary>
        private void SortParameters(CellBatch listToSort)
        {
            int count = listToSort.u();
            int index = 0;
            while (index < count)
            {
                int j = count - 1;

                while (j > index)
                {
                    string param1 = (string)listToSort.k(j - 1);
                    string param2 = (string)listToSort.k(j);
                    // An entry without '=' is treated as that name with an empty value, and E is
                    // called with the entry plus "=" at its position before the comparison.
                    int nameAtIndex = param1.IndexOf('=');
                    string name1;
                    string value1;
                    if (nameAtIndex != -1)
                    {
                        name1 = StringUtil2.C(param1, 0, nameAtIndex);
                        value1 = StringUtil2.S(param1, nameAtIndex + 1);
                    }
                    else
                    {
                        name1 = param1;
                        value1 = "";
                    }
                    int nameAtIndex2 = param2.IndexOf('=');
                    string name2;
                    string value2;
                    if (nameAtIndex2 != -1)
                    {
                        name2 = StringUtil2.C(param2, 0, nameAtIndex2);
                        value2 = StringUtil2.S(param2, nameAtIndex2 + 1);
                    }
                    else
                    {
                        name2 = param2;
                        value2 = "";
                    }
                    if (nameAtIndex == -1)
                        listToSort.E(param1 + "=", j - 1);
                    if (nameAtIndex2 == -1)
                        listToSort.E(param2 + "=", j);
                    // Ordinal comparison makes upper-case letters sort before lower-case ones,
                    // e.g. "Z" before "a".
                    if (!name1.Equals(name2))
                    {
                        bool sRet = (string.CompareOrdinal(name1, name2) > 0);
                        if (sRet)
                        {
                            listToSort.E(param2, j - 1);
                            listToSort.E(param1, j);
                        }
                    }
                    else
                    {
                        var s3 = string.CompareOrdinal(value1, value2) > 0;
                        if (s3)
                        {
                            listToSort.E(param2, j - 1);
                            listToSort.E(param1, j);
                        }
                    }
                    j--;
                }
                index++;
            }
        }

        /// <summary>
        /// The pieces from StringUtil.Af are appended in order to a1; a null result adds nothing.
        /// </summary>
        private void SplitInto(string s, string token, CellBatch a1)
        {
            string[] results = StringUtil.Af(s, token);
            if (results != null)
            {
                int index = 0;
                while (index < results.Length)
                {
                    a1.Add(results[index]);
                    index++;
                }
            }
        }

        private string BuildSignatureBase(string method, string curURL)
        {
            TextBuilder normalized = new TextBuilder();
            normalized.NV(method.ToUpper());
            normalized.NV('&');
            int copySplitIt = curURL.IndexOf("://");
            if (copySplitIt < 0)
            {
                curURL = "http://" + curURL;
                copySplitIt = 4;
            }
            copySplitIt += 3;
            string schemeHostPort = StringUtil2.C(curURL, 0, copySplitIt).ToLower();
            if (!schemeHostPort.Equals("http://") && !schemeHostPort.Equals("https://"))
            {
                throw ErrorMessages2.CreateException("OAuthException", "Invalid URL.", new object[0]);
            }
            normalized.NV(EncodeValue(schemeHostPort, this._Version));
            curURL = StringUtil2.S(curURL, copySplitIt);
            copySplitIt = curURL.IndexOf('/');
            if (copySplitIt < 0)
            {
                copySplitIt = curURL.IndexOf('?');
            }
            if (copySplitIt < 0)
            {
                copySplitIt = curURL.Length;
            }
            string host = StringUtil2.C(curURL, 0, copySplitIt).ToLower();
            if (host.Length <= 0)
            {
                throw ErrorMessages2.CreateException("OAuthException", "Invalid URL.", new object[0]);
            }
            curURL = copySplitIt < curURL.Length ? StringUtil2.S(curURL, copySplitIt) : "";
            copySplitIt = host.IndexOf(':');
            if (copySplitIt > 0 && ((schemeHostPort.Equals("http://") && StringUtil2.S(host, copySplitIt + 1).Equals("80")) || (schemeHostPort.Equals("https://") && StringUtil2.S(host, copySplitIt + 1).Equals("443"))))
            {
                host = StringUtil2.C(host, 0, copySplitIt);
            }
            normalized.NV(EncodeValue(host, this._Version));
            // Despite its name, this variable holds the text after the first '?' of the path. The
            // part before '?' is encoded and appended.
            string path = "";
            if (curURL.Length > 0)
            {
                copySplitIt = curURL.IndexOf('?');
                if (copySplitIt < 0)
                {
                    normalized.NV(EncodeValue(curURL, this._Version));
                }
                else
                {
                    normalized.NV(EncodeValue(StringUtil2.C(curURL, 0, copySplitIt), this._Version));
                    path = StringUtil2.S(curURL, copySplitIt + 1);
                }
            }
            normalized.NV('&');
            CellBatch copySplitIt1 = new CellBatch();
            int index = 0;
            while (index < this._Params.u())
            {
                NameValuePair _ParamsItem = (NameValuePair)this._Params.k(index);
                // realm is left out of the signature even though BuildOAuthHeader still puts it in
                // the header.
                if (_ParamsItem.IsActive() && !_ParamsItem.GetKey().Equals("realm"))
                {
                    copySplitIt1.Add(EncodeValue(_ParamsItem.GetKey(), this._Version) + "=" + EncodeValue(_ParamsItem.GetValue(), this._Version));
                }
                index++;
            }
            // A form-urlencoded body is signed like query parameters, joined to the query with
            // '&'. The content type check ignores case.
            if (!StringUtil.yv(this._RequestBody) && !StringUtil.yv(this._ContentType) && this._ContentType.ToLower().Equals("application/x-www-form-urlencoded"))
            {
                if (path.Length > 0)
                {
                    path = path + "&";
                }
                path = path + this._RequestBody;
            }
            if (path.Length > 0)
            {
                CellBatch paramsToAdd = new CellBatch();
                SplitInto(path, "&", paramsToAdd);
                CellBatch similarParams = new CellBatch();
                index = 0;
                while (index < paramsToAdd.u())
                {
                    similarParams.Clear();
                    // Each query piece is split at '='; only the first two parts are kept, and a
                    // missing value becomes empty. These name and value strings are added as they
                    // appear in the URL, without EncodeValue, unlike the _Params entries above.
                    SplitInto((string)paramsToAdd.k(index), "=", similarParams);
                    if (similarParams.u() >= 1)
                    {
                        copySplitIt1.Add((string)similarParams.k(0) + "=" + (similarParams.u() < 2 ? "" : (string)similarParams.k(1)));
                    }
                    index++;
                }
            }
            // With no parameters, the base string ends with the '&' appended after the URL part.
            if (copySplitIt1.u() > 0)
            {
                TextBuilder queryString = new TextBuilder();
                SortParameters(copySplitIt1);
                index = 0;
                while (index < copySplitIt1.u())
                {
                    // Each sorted pair goes through StringUtil.Fd with "+" and "%20" before the
                    // pairs are joined with '&'. The joined text is encoded once more as a whole.
                    queryString.NV(StringUtil.Fd((string)copySplitIt1.k(index), "+", "%20"));
                    if (index < copySplitIt1.u() - 1)
                    {
                        queryString.NV('&');
                    }
                    index++;
                }
                normalized.NV(EncodeValue(queryString.ToString(), this._Version));
            }
            string results = normalized.ToString();
            return results;
        }

        /// <summary>
        /// Adds the oauth_* protocol parameters, computes oauth_signature for the chosen method and
        /// renders all active parameters. A retType of 0 gives the `OAuth key="value",` form, 1
        /// gives `key=value&amp;`, and any other value gives the quoted form without the "OAuth "
        /// prefix.
        /// </summary>
        private string BuildOAuthHeader(string method, string url2Secur, int retType)
        {
            // These values only take effect when the keys are not already active in _Params,
            // because AddParameter never replaces an existing key.
            this.AddParameter("oauth_token", this._TokenSecret);
            this.AddParameter("oauth_version", this.GetVersion());
            this.AddParameter("oauth_signature_method", this.GetSignatureMethodName());
            this.AddParameter("oauth_consumer_key", this.GetConsumerKey());
            this.AddParameter("oauth_timestamp", "" + this.GetUnixTimestamp());
            this.AddParameter("oauth_nonce", StringUtil.W());
            string _OAuthString = this.GetRequestUrl();
            // "+" is turned into "%2B" before the value goes through StringUtil.yO and
            // StringUtil.QZ. The result is the part after '&' in the signing key.
            string _OAuthString2 = StringUtil.QZ(StringUtil.yO(_OAuthString.Replace("+", "%2B")), true);
            // PLAINTEXT sends the key itself as the signature: the consumer secret, '&', and the
            // value derived from _RequestUrl.
            if (this._SignatureMethod == 2)
            {
                this.AddParameter("oauth_signature", this.GetConsumerSecret() + "&" + _OAuthString2);
            }
            else
            {
                // The signature base is rebuilt here from the method and URL passed in, and it
                // includes any oauth_* values added just above.
                byte[] text = StringUtil.vO(this.BuildSignatureBase(method, url2Secur));
                if (this._SignatureMethod == 0)
                {
                    // The HMAC key is the consumer secret, '&' and the value derived from
                    // _RequestUrl. Any exception from creating the hash or computing the HMAC
                    // turns into OAuthException.
                    byte[] key = StringUtil.vO(this.GetConsumerSecret() + "&" + _OAuthString2);
                    try
                    {
                        this.AddParameter("oauth_signature", StringUtil.GO(HmacHasher.W(System.Security.Cryptography.HashAlgorithm.Create("SHA1"), HmacHasher.u(System.Security.Cryptography.HashAlgorithm.Create("SHA1"), key), text)));
                    }
                    catch (System.Exception)
                    {
                        throw ErrorMessages2.CreateException("OAuthException", "Cryptographic packages not available, unable to compute HMAC.", new object[0]);
                    }
                }
                else if (this._SignatureMethod == 3)
                {
                    byte[] key = StringUtil.vO(this.GetConsumerSecret() + "&" + _OAuthString2);
                    try
                    {
                        this.AddParameter("oauth_signature", StringUtil.GO(HmacHasher.W(System.Security.Cryptography.HashAlgorithm.Create("SHA-256"), HmacHasher.u(System.Security.Cryptography.HashAlgorithm.Create("SHA-256"), key), text)));
                    }
                    catch (System.Exception)
                    {
                        throw ErrorMessages2.CreateException("OAuthException", "Cryptographic packages not available, unable to compute HMAC.", new object[0]);
                    }
                }
                else if (this._SignatureMethod == 1)
                {
                    // Bytes supplied through SetSignatureBytes are reused. Otherwise the RSA
                    // signature is computed again for each request.
                    if (this.GetSignatureBytes() == null || this.GetSignatureBytes() == this._GeneratedSignatureBytes)
                    {
                        // The signer receives the signature base string together with the HTTP
                        // method, payload, request path and request parameters from the matching
                        // setters. Its result is stored in both fields, so the reference check
                        // above treats it as generated the next time.
                        SignatureBaseBuilder rsaSigner = new SignatureBaseBuilder();
                        rsaSigner.t(this.GetSignatureBaseString(method, url2Secur));
                        rsaSigner.u(0);
                        rsaSigner.i();
                        rsaSigner.a(this.GetHttpMethod());
                        rsaSigner.C(this.GetPayload());
                        rsaSigner.B(this.GetRequestPath());
                        rsaSigner.R(StringUtil.Qs(this.GetRequestParams(), "*"));
                        rsaSigner.M();
                        this._GeneratedSignatureBytes = rsaSigner.h();
                        this.SetSignatureBytes(this._GeneratedSignatureBytes);
                    }
                    try
                    {
                        this.AddParameter("oauth_signature", StringUtil.GO(this.GetSignatureBytes()));
                    }
                    catch (System.Exception)
                    {
                        throw ErrorMessages2.CreateException("OAuthException", "Unable to set the oauth signature.", new object[0]);
                    }
                }
            }
            TextBuilder header = new TextBuilder();
            string blockEnd = "=\"";
            string blockStart = "\",";
            if (retType == 0)
            {
                header.NV("OAuth ");
            }
            else if (retType == 1)
            {
                blockEnd = "=";
                blockStart = "&";
            }
            // Every active entry is rendered, including realm and any caller parameters, each
            // value passed through EncodeValue. Each entry is followed by the closing separator.
            for (int n2 = 0; n2 < this._Params.u(); ++n2)
            {
                NameValuePair _ParamsItem = (NameValuePair)this._Params.k(n2);
                if (_ParamsItem.IsActive())
                {
                    header.NV(_ParamsItem.GetKey());
                    header.NV(blockEnd);
                    header.NV(EncodeValue(_ParamsItem.GetValue(), this._Version));
                    header.NV(blockStart);
                }
            }
            var comments = StringUtil2.t(header, 0, header.k() - 1);
            return comments;
        }

        /// <summary>
        /// Posts to str1 and always records the reply text in _Response, even when the post throws
        /// SinkException. The reply is then passed with any error to ParseResponse, which decides
        /// whether to rethrow. For version 1, the Authorization value goes to a1.hB before the
        /// post.
        /// </summary>
        private void SendRequest(string str1, HttpRequest a1, HttpRequestHandler2 handler)
        {
            SinkException error = null;
            string str2 = null;
            ByteWriter writer = new ByteWriter();
            try
            {
                if (this._Version == 1)
                {
                    a1.hB(this.BuildOAuthHeader("POST", str1, 0));
                }

                a1.BF(str1);
                str2 = writer.L(handler, "POST");
            }
            catch (SinkException ar)
            {
                error = ar;
            }
            finally
            {
                // When writer.L did not return text, for example after an exception, the text from
                // writer.O() is used instead.
                if (str2 == null)
                {
                    str2 = writer.O();
                }
                this._Response = str2;
            }
            ParseResponse(error, str2);
        }

        /// <summary>
        /// With an error and a reply for which StringUtil.yv holds, the error is rethrown at once.
        /// Otherwise the reply is parsed first, and the finally block rethrows the error
        /// afterwards, so an error reply still fills _Params and the token fields.
        /// </summary>
        private void ParseResponse(SinkException error, string str2)
        {
            if (error != null && StringUtil.yv(str2))
            {
                throw error;
            }
            try
            {
                try
                {
                    // Clearing drops every request parameter, so later requests start from an
                    // empty list.
                    this._Params.Clear();
                    str2 = str2.Trim();
                    // The first character after trimming picks the format: '{' for JSON, '<' for
                    // XML, and anything else for form text.
                    if (str2.StartsWith("{"))
                    {
                        _JsonParser.k();
                        _JsonParser.i(true);
                        _JsonParser.h("StringProcessingOptions=3");
                        _JsonParser.SendText(str2);
                        _JsonParser.f("/");
                        for (int n2 = 0; n2 < _JsonParser.R(); n2++)
                        {
                            // The path is rebuilt from the root for each child index and reset to
                            // "/" afterwards, so each lookup starts from the same place. Children
                            // for which StringUtil.Qn(value, "NULL") holds are skipped.
                            _JsonParser.f(_JsonParser.t() + "/" + _JsonParser.n(n2));
                            string valueAtPath = _JsonParser.O();
                            if (!StringUtil.Qn(valueAtPath, "NULL"))
                            {
                                string nodeName = _JsonParser.E();
                                string value = _JsonParser.J();
                                this._Params.Add(new NameValuePair(nodeName, value, false));
                            }
                            _JsonParser.f("/");
                        }
                    }
                    else if (str2.StartsWith("<"))
                    {
                        _XmlParser.n();
                        _XmlParser.u(true);
                        _XmlParser.GE("StringProcessingOptions=1");
                        _XmlParser.GR(str2);
                        _XmlParser.Gq("/");
                        for (int n2 = 0; n2 < _XmlParser.S(); n2++)
                        {
                            // Each index below S() adds one pair from B and Gu at the root path.
                            string nodeName = _XmlParser.B(n2);
                            string value = _XmlParser.Gu(n2);
                            this._Params.Add(new NameValuePair(nodeName, value, false));
                        }
                    }
                    else
                    {
                        str2 = StringUtil.yO(str2);
                        CellBatch copySplitIt = new CellBatch();
                        this.SplitInto(str2, "&", copySplitIt);
                        CellBatch r0 = new CellBatch();
                        for (int n2 = 0; n2 < copySplitIt.u(); n2++)
                        {
                            r0.Clear();
                            string text = (string)copySplitIt.k(n2);
                            // Pieces are split at the first '=' only when it is neither the first
                            // nor the last character. For example, "a=1" gives ("a", "1"), while
                            // "b=" and "=c" keep the whole piece as the name with an empty value,
                            // unless StringUtil.yv holds for it.
                            if (text.IndexOf('=') > 0 && text.IndexOf('=') < text.Length - 1)
                            {
                                string name = StringUtil2.C(text, 0, text.IndexOf('='));
                                string value = StringUtil2.S(text, text.IndexOf('=') + 1);
                                r0.Add(name);
                                r0.Add(value);
                            }
                            else if (!StringUtil.yv(text))
                            {
                                r0.Add(text);
                                r0.Add("");
                            }
                            else
                            {
                                r0.Add("");
                                r0.Add("");
                            }
                            this._Params.Add(new NameValuePair((string)r0.k(0), (string)r0.k(1), false));
                        }
                    }
                    // Only the pairs built from the reply (IsActive() false) are inspected. The
                    // key check ignores case, and when a key repeats, the later pair wins.
                    for (int n2 = 0; n2 < this._Params.u(); n2++)
                    {
                        object jv1 = this._Params.k(n2);
                        NameValuePair _ParamsItem = (NameValuePair)jv1;
                        if (!_ParamsItem.IsActive())
                        {
                            string key = _ParamsItem.GetKey().ToLower();
                            if (key.Equals("oauth_token") || key.Equals("access_token"))
                            {
                                this.SetTokenSecret(_ParamsItem.GetValue());
                            }
                            else if (key.Equals("oauth_token_secret"))
                            {
                                // The token secret is stored through SetRequestUrl, where
                                // BuildOAuthHeader later reads it for the signing key.
                                this.SetRequestUrl(_ParamsItem.GetValue());
                            }
                        }
                    }
                }
                catch (SinkException)
                {
                    if (error == null)
                    {
                        throw;
                    }
                }
            }
            finally
            {
                if (error != null)
                {
                    throw error;
                }
            }
        }

        /// <summary>
        /// Replaces the value of the first active entry with this key, or adds a new entry. Unlike
        /// AddParameter, this also adds values for which StringUtil.yv holds.
        /// </summary>
        public void SetParameter(string key, string value)
        {
            int j = this.FindParameter(key, true);
            bool bRet = j < 0;
            if (!bRet)
            {
                ((NameValuePair)this._Params.k(j)).SetValue(value);
            }
            else
            {
                this._Params.Add(new NameValuePair(key, value));
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the input with SHA-256 and writes each of the 32 bytes as two
        /// lower-case hex digits, giving 64 characters. Any exception yields an empty string.
        /// RequestAccessToken uses it for the hash parameter, computed from secret|verifier or
        /// secret|refresh token.
        /// </summary>
        public static string ComputeSha256Hex(string a0)
        {
            string creationDate;
            try
            {
                System.Security.Cryptography.SHA256Managed cS2S = new System.Security.Cryptography.SHA256Managed();
                byte[] hashBytes = cS2S.ComputeHash(System.Text.Encoding.UTF8.GetBytes(a0), 0, System.Text.Encoding.UTF8.GetByteCount(a0));
                TextBuilder creationDateStr = new TextBuilder();
                string hexByte = "";
                for (int retVal = 0; retVal < hashBytes.Length; retVal++)
                {
                    hexByte = hashBytes[retVal].ToString("x2");
                    if (hexByte.Length == 1)
                    {
                        creationDateStr.NV('0');
                    }
                    creationDateStr.NV(hexByte);
                }
                creationDate = creationDateStr.ToString();
            }
            catch (System.Exception)
            {
                creationDate = "";
            }

            return creationDate;
        }

        /// <summary>
        /// Requires a connection or settings, because GetConnection returns null when both are
        /// missing. Version 1 relies on the signed header from SendRequest, while version 2 builds
        /// a form body from the active parameters, merged with the parameters map. The parameters
        /// map must not be null for version 2.
        /// </summary>
        public void RequestAccessToken(string accessTokenUrl, string verifier, string refreshToken, bool hashToken, bool authHeader, bool includeClientId, HeaderCollection headers, HeaderCollection options, HeaderCollection parameters)
        {
            HttpRequest conn = GetConnection(_Settings, _Connection);
            // These names are added on every call without a check, while the two names added to
            // ji() below are first checked with Contains, so repeated calls do not add them twice.
            conn.aZ().Add("client_id");
            conn.aZ().Add("client_secret");
            conn.aZ().Add("refresh_token");
            conn.aZ().Add("code");
            conn.aZ().Add(_VerifierParamName);
            conn.hT(true);

            if (!conn.ji().Contains("access_token"))
            {
                conn.ji().Add("access_token");
            }
            if (!conn.ji().Contains("refresh_token"))
            {
                conn.ji().Add("refresh_token");
            }
            conn.hy(true);

            HttpRequestHandler2 ahP = new HttpRequestHandler2(conn);
            if (authHeader)
            {
                // Basic credentials are built from "ClientId:ClientSecret" through StringUtil.Gf.
                // With this flag set, version 2 does not put the client id or secret in the body
                // through the includeClientId path.
                conn.hB("Basic " + StringUtil.Gf(this._ClientId + ":" + this._ClientSecret));
            }
            ahP.SetPrimaryListener(new FormUrlEncodedFormatter());
            // For version 2, the body set here is overwritten below by the generated form and its
            // content type.
            if (!StringUtil.yv(_RequestBody))
            {
                ahP.SetRequestBody(_RequestBody);
                conn.hF(_ContentType);
            }

            if (headers != null)
            {
                AttributeEnumerator copySplitHash = headers.t();
                while (copySplitHash.UK())
                {
                    string hName = copySplitHash.UH().ToString();
                    conn.f(hName, headers.M(hName).ToString());
                }
            }

            // The URL is checked only after the connection and headers are configured, so those
            // changes stay in place even when this throws.
            if (StringUtil.yv(accessTokenUrl))
            {
                throw ErrorMessages2.CreateException("OAuthException", "No access token URL specified.", new object[0]);
            }
            if (this._Version == 1)
            {
                if (!StringUtil.yv(verifier))
                {
                    this.AddParameter("oauth_verifier", verifier);
                }
                if (StringUtil.yv(_ClientId))
                {
                    throw ErrorMessages2.CreateException("OAuthException", "No client Id specified in ClientId property.", new object[0]);
                }
                if (StringUtil.yv(_ClientSecret))
                {
                    throw ErrorMessages2.CreateException("OAuthException", "No client secret specified in ClientSecret property.", new object[0]);
                }
            }
            else if (this._Version == 2)
            {
                TextBuilder b2 = new TextBuilder();
                // Adds the verifier value under the configurable name. Because AddParameter keeps
                // the first value, client_id added here is not duplicated by the includeClientId
                // path below.
                if (this._SendClientSecret || this._UseJwtBearer)
                {
                    this.AddParameter(_VerifierParamName, this._VerifierValue);
                    if (this._IncludeClientCredentials)
                    {
                        this.AddParameter("client_id", this._ClientId);
                        this.AddParameter("client_secret", this._ClientSecret);
                    }
                }
                // JWT bearer skips all grant-type checks and grant-specific parameters; only
                // grant_type and what was added above are sent.
                if (this._UseJwtBearer)
                {
                    this.AddParameter("grant_type", "urn:ietf:params:oauth:grant-type:jwt-bearer");
                }
                else
                {
                    if (this._GrantType == 2)
                    {
                        throw ErrorMessages2.CreateException("OAuthException", "Invalid authorization grant type.", new object[0]);
                    }
                    if (this._GrantType == 0)
                    {
                        if (StringUtil.yv(verifier))
                        {
                            throw ErrorMessages2.CreateException("OAuthException", "No AuthorizationCode specified.", new object[0]);
                        }
                    }
                    if (!authHeader)
                    {
                        if (includeClientId)
                        {
                            this.AddParameter("client_id", this._ClientId);
                            if (hashToken)
                            {
                                // A refresh request gets its hash below from the refresh token
                                // instead of the verifier. Either way, a hash is sent in place of
                                // client_secret.
                                if (this._GrantType != 4)
                                {
                                    this.AddParameter("hash", ComputeSha256Hex(this._ClientSecret + "|" + verifier));
                                }
                            }
                            else if (!this._SendClientSecret)
                            {
                                this.AddParameter("client_secret", this._ClientSecret);
                            }
                        }
                    }
                    // Every grant type except refresh (4) and saml_1 (6) reaches this branch,
                    // including password, client and web_server, so each of them sends code with
                    // the verifier.
                    if (this._GrantType != 4 && this._GrantType != 6)
                    {
                        this.AddParameter("code", verifier);
                        if (this._SendRedirectUri)
                        {
                            if (StringUtil.yv(this._RedirectURI))
                            {
                                this.AddParameter("redirect_uri", "urn:ietf:wg:oauth:2.0:oob");
                            }
                            else
                            {
                                this.AddParameter("redirect_uri", this._RedirectURI);
                            }
                        }
                        if (!StringUtil.yv(this._CodeVerifier))
                        {
                            this.AddParameter("code_verifier", this._CodeVerifier);
                        }
                    }
                    else if (this._GrantType == 4)
                    {
                        if (StringUtil.yv(refreshToken))
                        {
                            throw ErrorMessages2.CreateException("OAuthException", "RefreshToken is required to refresh the access token.", new object[0]);
                        }
                        this.AddParameter("refresh_token", refreshToken);
                        if (hashToken)
                        {
                            this.AddParameter("hash", ComputeSha256Hex(this._ClientSecret + "|" + refreshToken));
                        }
                    }

                    // web_server (5) sends type=web_server instead of grant_type. saml_1 takes its
                    // assertion from the settings value named "verifier", not from the verifier
                    // argument.
                    if (this._GrantType == 0)
                    {
                        this.AddParameter("grant_type", "authorization_code");
                    }
                    else if (this._GrantType == 1)
                    {
                        this.AddParameter("grant_type", "password");
                    }
                    else if (this._GrantType == 3)
                    {
                        this.AddParameter("grant_type", "client_credentials");
                    }
                    else if (this._GrantType == 4)
                    {
                        this.AddParameter("grant_type", "refresh_token");
                    }
                    else if (this._GrantType == 5)
                    {
                        this.AddParameter("type", "web_server");
                    }
                    else if (this._GrantType == 6)
                    {
                        this.AddParameter("grant_type", "urn:ietf:params:oauth:grant-type:saml1_1-bearer");
                        this.AddParameter("assertion", this._Settings.eo("verifier"));
                    }
                }
                // Pairs are written as the encoded key, '=', and either the encoded value or, when
                // parameters holds that encoded key, the map value as given, without encoding. Map
                // keys that matched no pair are appended afterwards with their values unencoded.
                ValueList<string> overridden = new ValueList<string>();
                for (int kai = 0; kai < this._Params.u(); ++kai)
                {
                    NameValuePair _ParamsItem = (NameValuePair)this._Params.k(kai);
                    if (_ParamsItem.IsActive())
                    {
                        string key2 = EncodeValue(_ParamsItem.GetKey(), this._Version);
                        b2.NV(key2);
                        b2.NV('=');
                        string key;
                        if (parameters.ContainsKey(key2))
                        {
                            key = (string)parameters.M(key2);
                            overridden.Add(key2);
                        }
                        else
                        {
                            key = EncodeValue(_ParamsItem.GetValue(), this._Version);
                        }
                        b2.NV(key);
                        b2.NV('&');
                    }
                }
                AttributeEnumerator indexEnd = parameters.t();
                while (indexEnd.UK())
                {
                    string key3 = (string)indexEnd.UH();
                    if (!overridden.Contains(key3))
                    {
                        b2.NV(key3);
                        b2.NV('=');
                        b2.NV(parameters.M(key3));
                        b2.NV('&');
                    }
                }
                if (b2.k() > 0)
                {
                    ahP.SetRequestBody(StringUtil2.t(b2, 0, b2.k() - 1));
                }
                else
                {
                    ahP.SetRequestBody("");
                }
                conn.hF("application/x-www-form-urlencoded");
            }
            try
            {
                this.SendRequest(accessTokenUrl, conn, ahP);
            }
            finally
            {
                // Runs whether or not SendRequest throws. After a client grant (3), conn.hB is
                // called with an empty string, and the handler is always reset.
                this._TokenResponse = ahP.GetContentType();
                if (this._GrantType == 3)
                {
                    conn.hB("");
                }
                ahP.Reset();
            }
        }

        /// <summary>
        /// OAuth 1 first leg: requires client id, secret and URL, and sends oauth_callback set to
        /// the redirect URI or "oob". The signed header is added only when _Version is 1. The
        /// reply's oauth_token and oauth_token_secret are stored by ParseResponse.
        /// </summary>
        public void RequestRequestToken(string requestTokenUrl)
        {
            if (StringUtil.yv(this._ClientId))
            {
                throw ErrorMessages2.CreateException("OAuthException", "No client Id specified in ClientId property.", new object[0]);
            }
            if (StringUtil.yv(this._ClientSecret))
            {
                throw ErrorMessages2.CreateException("OAuthException", "No client secret specified in ClientSecret property.", new object[0]);
            }
            if (StringUtil.yv(requestTokenUrl))
            {
                throw ErrorMessages2.CreateException("OAuthException", "No request token URL specified.", new object[0]);
            }
            if (StringUtil.yv(this._RedirectURI))
            {
                this.AddParameter("oauth_callback", "oob");
            }
            else
            {
                this.AddParameter("oauth_callback", _RedirectURI);
            }
            HttpRequest con3 = GetConnection(_Settings, this._Connection);
            HttpRequestHandler2 ahP = new HttpRequestHandler2(con3);
            ahP.SetPrimaryListener(new FormUrlEncodedFormatter());
            try
            {
                this.SendRequest(requestTokenUrl, con3, ahP);
            }
            finally
            {
                this._TokenResponse = ahP.GetContentType();
                ahP.Reset();
            }
        }

        /// <summary>
        /// Returns the authorize URL with parameters appended after '?' or, when the URL already
        /// has a query, after '&amp;'. A non-empty parameter map replaces all built-in parameters.
        /// Otherwise version 1 adds oauth_token, and version 2 adds client_id, response_type,
        /// redirect and PKCE fields plus every other active entry.
        /// </summary>
        public string BuildAuthorizationUrl(string authorizeUrl, HeaderCollection parameter)
        {
            if (StringUtil.yv(authorizeUrl))
            {
                throw ErrorMessages2.CreateException("OAuthException", "No authorization URL specified.", new object[0]);
            }
            TextBuilder newURL = new TextBuilder();
            newURL.NV(authorizeUrl);
            newURL.NV(authorizeUrl.IndexOf('?') >= 0 ? '&' : '?');
            if (parameter.M() > 0)
            {
                var count = parameter.t();
                while (count.UK())
                {
                    object paramKey = count.UH();
                    string paramValue = (string)parameter.M(paramKey);
                    // Keys are written without encoding, while values go through EncodeValue. The
                    // literal value "fromresponse" for token or oauth_token is swapped for the
                    // token stored from the last reply.
                    if (paramKey.Equals("token") || paramKey.Equals("oauth_token"))
                    {
                        if (paramValue.Equals("fromresponse"))
                        {
                            paramValue = this._TokenSecret;
                        }
                    }
                    newURL.NV(paramKey + "=");
                    newURL.NV(EncodeValue(paramValue, this._Version));
                    newURL.NV('&');
                }
            }
            else
            {
                if (this._Version == 1)
                {
                    if (StringUtil.yv(this._TokenSecret))
                    {
                        throw ErrorMessages2.CreateException("OAuthException", "No token specified in Token property.", new object[0]);
                    }
                    newURL.NV("oauth_token=");
                    newURL.NV(EncodeValue(this._TokenSecret, this._Version));
                }
                else if (this._Version == 2)
                {
                    if (StringUtil.yv(this._ClientId))
                    {
                        throw ErrorMessages2.CreateException("OAuthException", "No client Id specified in ClientId property.", new object[0]);
                    }
                    // Only code, implicit and web_server can build an authorization URL. Code asks
                    // for response_type=code; implicit and web_server both ask for token.
                    if (this._GrantType != 0 && this._GrantType != 2 && this._GrantType != 5)
                    {
                        throw ErrorMessages2.CreateException("OAuthException", "Invalid authorization grant type.", new object[0]);
                    }
                    this.AddParameter("client_id", this._ClientId);
                    this.AddParameter("response_type", (this._GrantType == 0) ? "code" : "token");
                    if (this._SendRedirectUri)
                    {
                        if (!StringUtil.yv(this._RedirectURI))
                        {
                            this.AddParameter("redirect_uri", this._RedirectURI);
                        }
                        else
                        {
                            this.AddParameter("redirect_uri", "urn:ietf:wg:oauth:2.0:oob");
                        }
                    }
                    if (!StringUtil.yv(this._CodeChallenge))
                    {
                        this.AddParameter("code_challenge", this._CodeChallenge);
                        this.AddParameter("code_challenge_method", this._CodeChallengeMethod);
                    }
                    // Emits every active entry, not only those added just above, so parameters
                    // left from earlier calls also appear in the URL.
                    for (int n2 = 0; n2 < this._Params.u(); ++n2)
                    {
                        object jv2 = this._Params.k(n2);
                        NameValuePair _ParamsItem = (NameValuePair)jv2;
                        if (_ParamsItem.IsActive())
                        {
                            newURL.NV(EncodeValue(_ParamsItem.GetKey(), this._Version));
                            newURL.NV('=');
                            newURL.NV(EncodeValue(_ParamsItem.GetValue(), this._Version));
                            newURL.NV('&');
                        }
                    }
                }
            }
            // Removes the separator left after the last pair. This also applies when nothing was
            // appended after the '&' chosen for a URL that already had a query.
            if (newURL.ToString().EndsWith("&"))
            {
                newURL.f(newURL.k() - 1);
            }
            var returnString = newURL.ToString();
            return returnString;
        }

        /// <summary>
        /// Builds its form body directly and leaves _Params and _GrantType untouched. Username,
        /// password, scope and extra parameter values go through StringUtil.yf, while extra
        /// parameter names do not. The parameters map must not be null. When _Version is 1,
        /// SendRequest still adds the signed header.
        /// </summary>
        public void RequestPasswordAccessToken(string accessTokenUrl, string username, string password, string scope, HeaderCollection parameters, bool isClientBasic)
        {
            // The password and user settings are passed null before the connection is built from
            // the settings.
            SetSetting("password", null);
            SetSetting("user", null);
            HttpRequest conn = GetConnection(_Settings, _Connection);
            conn.aZ().Add("client_id");
            conn.aZ().Add("client_secret");
            conn.hT(true);
            if (!conn.ji().Contains("access_token"))
            {
                conn.ji().Add("access_token");
            }
            if (!conn.ji().Contains("refresh_token"))
            {
                conn.ji().Add("refresh_token");
            }
            conn.hy(true);
            HttpRequestHandler2 ahP = new HttpRequestHandler2(conn);
            TextBuilder postBody = new TextBuilder();
            // Scope is added only when StringUtil.yv does not hold for it.
            postBody.NV("grant_type=password&username=" + StringUtil.yf(username) + "&password=" + StringUtil.yf(password) + (StringUtil.yv(scope) ? "" : "&scope=" + StringUtil.yf(scope)));

            // With Basic credentials, neither client_id nor client_secret appears in the body;
            // without them, each is added only when it is set.
            if (isClientBasic)
            {
                conn.hB("Basic " + StringUtil.Gf(this._ClientId + ":" + this._ClientSecret));
            }
            else
            {
                if (!StringUtil.yv(this._ClientId))
                {
                    postBody.NV("&client_id=").NV(StringUtil.yf(_ClientId));
                }
                if (!StringUtil.yv(this._ClientSecret))
                {
                    postBody.NV("&client_secret=").NV(StringUtil.yf(_ClientSecret));
                }
            }
            AttributeEnumerator copySplitHash = parameters.t();
            while (copySplitHash.UK())
            {
                var jt = copySplitHash.UH();
                string name = (string)jt;
                postBody.NV("&" + name + "=" + StringUtil.yf((string)parameters.M(jt)));
            }
            ahP.SetRequestBody(postBody.ToString());
            conn.hF("application/x-www-form-urlencoded");
            try
            {
                this.SendRequest(accessTokenUrl, conn, ahP);
            }
            finally
            {
                this._TokenResponse = ahP.GetContentType();
                ahP.Reset();
            }
        }

        public void SetRequestBody(string requestBody)
        {
            this._RequestBody = requestBody;
        }

        public void SetContentType(string contentType)
        {
            this._ContentType = contentType;
        }

        public void SetIncludeClientCredentials(bool bool1)
        {
            this._IncludeClientCredentials = bool1;
        }

        public void SetVerifierParamName(string str2)
        {
            this._VerifierParamName = str2;
        }

        public void SetSendRedirectUri(bool bool2)
        {
            this._SendRedirectUri = bool2;
        }

        /// <summary>
        /// A connection given to the constructor always wins. Without one, a null settings object
        /// yields null, and each call otherwise creates a new HttpRequest from the settings, first
        /// storing "OAuthOputils" as connectionpoolkey when settings.em reports no value above
        /// zero. That write changes the shared settings object.
        /// </summary>
        private static HttpRequest GetConnection(ColumnSpec2 settings, HttpRequest _Connection)
        {
            HttpRequest results;
            if (_Connection != null)
            {
                results = _Connection;
            }
            else if (settings == null)
            {
                results = null;
            }
            else
            {
                if (settings.em("connectionpoolkey") <= 0)
                {
                    settings.HU("connectionpoolkey", "OAuthOputils");
                }
                results = new HttpRequest(settings);
            }
            return results;
        }

        /// <summary>
        /// Version 1 goes through StringUtil.yp and any other version through StringUtil.yf, so the
        /// same value may encode differently between the two protocols.
        /// </summary>
        private static string EncodeValue(string value, int _Version)
        {
            string results;
            if (_Version == 1)
            {
                results = StringUtil.yp(value);
            }
            else
            {
                results = StringUtil.yf(value);
            }
            return results;
        }
    }
}
