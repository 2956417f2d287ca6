/*
 * Builds and sends OAuth 1.0 and 2.0 token requests, builds authorization URLs, and parses the
 * token responses. Callers set credentials, grant type, signature method and flags through the
 * setters, then call BuildAuthorizationUrl, RequestToken, RequestAccessToken or
 * RequestPasswordToken. Request parameters collect in the shared parameters list. For version 1
 * they are signed through BuildSignatureBaseString and BuildAuthorizationHeader; for version 2
 * they are written into a form body. Each request goes through SendRequest, which posts, stores
 * lastResponse and hands the text to ParseResponse. ParseResponse clears parameters, refills it
 * from the JSON, XML or name/value response and copies token values into token and tokenSecret.
 */
using System;
using System.Data;

namespace QueryEngine
{
  /// <summary>
  /// Keeps all per-client OAuth state in fields, so one instance serves one flow at a time: the
  /// methods that build requests and parse responses read and overwrite the same fields and the
  /// same parameter list.
  /// </summary>
  internal class OAuthClient
  {
    private String callbackUrl;
    private String clientId;
    private String clientSecret;
    /// <summary>
    /// Read only when a client assertion or JWT bearer request is used; it then adds client_id and
    /// client_secret alongside the assertion.
    /// </summary>
    private bool sendClientCredentials;
    /// <summary>
    /// Name under which RequestAccessToken posts the assertion, also added to the connection's Rn()
    /// list; it has no default and stays null until SetAssertionParamName is called.
    /// </summary>
    private String assertionParamName;
    /// <summary>
    /// Defaults to false, so redirect_uri is sent only after SetSendRedirectUri(true).
    /// </summary>
    private bool sendRedirectUri;
    private String token;
    private String tokenSecret;
    private String assertion;
    private String codeChallenge;
    private String codeVerifier;
    /// <summary>
    /// Both parsers are created once per instance and reused by ParseResponse for every JSON or XML
    /// response.
    /// </summary>
    private ProviderSession jsonParser;
    private SamlDocument xmlParser;
    private String auxiliaryValue;
    /// <summary>
    /// signature holds the RSA-SHA1 value used for oauth_signature. generatedSignature remembers
    /// the array this class produced last, so BuildAuthorizationHeader can tell its own signature
    /// apart from one a caller set.
    /// </summary>
    private byte[] signature;
    private byte[] generatedSignature;
    private String certificateStoreType;
    private String certificateStore;
    private String certificatePassword;
    private String certificateSubject;
    /// <summary>
    /// Null when the instance is built from an HttpRequest or from a null connection;
    /// SetConnectionProperty and the logging setters then do nothing, while the SAML grant branches
    /// of RequestAccessToken read from it.
    /// </summary>
    private IDocumentNode connectionProperties;
    /// <summary>
    /// postData becomes the request body when set; when postContentType is form-urlencoded, its
    /// pairs also enter the version 1 signature base string.
    /// </summary>
    private String postData;
    private String postContentType;
    private String lastResponse;
    private String lastRequestInfo;
    /// <summary>
    /// When set, CreateHttpRequest returns this same object for every request instead of creating a
    /// new one.
    /// </summary>
    private HttpRequest httpExecutor;

    /// <summary>
    /// Shared list for outgoing parameters and, after ParseResponse, for the parsed response
    /// fields. Code that builds requests reads only entries whose IsEncoded() is true, while
    /// ParseResponse adds entries with false as the third constructor argument.
    /// </summary>
    private JsonArray parameters = new JsonArray();
    /// <summary>
    /// Codes as read by GetSignatureMethod: 0 HMAC-SHA1, 1 RSA-SHA1, 2 PLAINTEXT, 3 HMAC-SHA256.
    /// </summary>
    private int signatureMethod = 0;
    /// <summary>
    /// 1 means OAuth 1.0; GetOAuthVersion reports any other value as 2.0, and SetOAuthVersion
    /// stores only 1 or 2.
    /// </summary>
    private int oauthVersion = 1;
    private bool jwtBearerRequest = false;
    private bool useClientAssertion = false;
    /// <summary>
    /// Codes as set by SetGrantType: 0 code, 1 password, 2 implicit, 3 client, 4 refresh, 5
    /// web_server, 6 saml_1, 7 saml_2.
    /// </summary>
    private int grantType = 0;
    /// <summary>
    /// Sent with code_challenge only when a challenge is set.
    /// </summary>
    private String codeChallengeMethod = "S256";
    /// <summary>
    /// When false, RequestAccessToken posts no grant_type (or type) entry for the grants other than
    /// JWT bearer.
    /// </summary>
    private bool includeGrantType = true;

    /// <summary>
    /// Takes connectionProperties from connection.Ny() when a connection is given. httpExecutor
    /// stays null, so each request gets a new HttpRequest built from those properties. With a null
    /// connection both stay null, and CreateHttpRequest then returns null.
    /// </summary>
    public OAuthClient(IDocumentEditor connection)
    {
      jsonParser = new ProviderSession();
      xmlParser = new SamlDocument();
      if (connection != null)
      {
        connectionProperties = connection.Ny();
        StringUtil.Tj(connection.Na(), connectionProperties, false);
      }
      // Reset empties parameters and restores defaults; it leaves connectionProperties and
      // httpExecutor untouched.
      Reset();
    }

    /// <summary>
    /// Every request this instance makes goes through pHttpExecutor. connectionProperties stays
    /// null, so SetConnectionProperty and the logging setters do nothing.
    /// </summary>
    public OAuthClient(HttpRequest pHttpExecutor)
    {
      jsonParser = new ProviderSession();
      xmlParser = new SamlDocument();
      httpExecutor = pHttpExecutor;
      Reset();
    }

    public void SetConnectionProperty(string name, string value)
    {
      if (connectionProperties != null)
        connectionProperties.DK(name, value);
    }

    public String GetClientId()
    {
      return clientId;
    }

    public void SetClientId(String pClientId)
    {
      clientId = pClientId;
    }

    public String GetClientSecret()
    {
      return clientSecret;
    }

    public void SetClientSecret(String pClientSecret)
    {
      clientSecret = pClientSecret;
    }
 
    /// <summary>
    /// Returns the field itself, so changes the caller makes to it affect the next request.
    /// </summary>
    public JsonArray GetParameters()
    {
        return parameters;
    }

    public int GetParameterCount()
    {
      return parameters.Y();
    }

    /// <summary>
    /// pIndex counts over the whole list, including response entries; the cast expects every entry
    /// to be an OAuthParameter.
    /// </summary>
    public String GetParameterName(int pIndex)
    {
      return ((OAuthParameter)parameters.Q(pIndex)).Name();
    }

    public String GetParameterValue(int pIndex)
    {
      return ((OAuthParameter)parameters.Q(pIndex)).Value();
    }

    public String GetLastResponse()
    {
      return lastResponse;
    }

    public String GetLastRequestInfo()
    {
      return lastRequestInfo;
    }

    /// <summary>
    /// Maps the numeric code to the name sent as oauth_signature_method. An unknown code such as 4
    /// throws, so BuildAuthorizationHeader fails before any signing.
    /// </summary>
    public String GetSignatureMethod()
    {
      String result;
      switch (signatureMethod)
      {
        case 0:
          result = "HMAC-SHA1";
          break;
        case 3:
          result = "HMAC-SHA256";
          break;
        case 1:
          result = "RSA-SHA1";
          break;
        case 2:
          result = "PLAINTEXT";
          break;
        default:
          throw new WrappedException(ErrorMessages.Format("Unknown signature method.", new object[0]));
      }
      return result;
    }

    /// <summary>
    /// Takes the numeric code, not the name. Nothing is checked here; an invalid code only fails
    /// later in GetSignatureMethod.
    /// </summary>
    public void SetSignatureMethod(int pSignatureMethod)
    {
      signatureMethod = pSignatureMethod;
    }

    public byte[] GetSignature()
    {
      return signature;
    }

    public void SetSignature(byte[] pSignature)
    {
      signature = pSignature;
    }

    public String GetCertificateStoreType()
    {
      return certificateStoreType;
    }

    public void SetCertificateStoreType(String pCertificateStoreType)
    {
      certificateStoreType = pCertificateStoreType;
    }

    public String GetCertificateStore()
    {
      return certificateStore;
    }

    public void SetCertificateStore(String pCertificateStore)
    {
      certificateStore = pCertificateStore;
    }

    public String GetCertificatePassword()
    {
      return certificatePassword;
    }

    public void SetCertificatePassword(String pCertificatePassword)
    {
      certificatePassword = pCertificatePassword;
    }

    public String GetCertificateSubject()
    {
      return certificateSubject;
    }

    public void SetCertificateSubject(String pCertificateSubject)
    {
      certificateSubject = pCertificateSubject;
    }

    public String GetToken()
    {
      return token;
    }

    public void SetToken(String pToken)
    {
      token = pToken;
    }

    public String GetTokenSecret()
    {
      return tokenSecret;
    }

    public void SetTokenSecret(String pTokenSecret)
    {
      tokenSecret = pTokenSecret;
    }

    /// <summary>
    /// Any stored value other than 1 reports as 2.0.
    /// </summary>
    public String GetOAuthVersion()
    {
      String result = oauthVersion == 1 ? "1.0" : "2.0";
      return result;
    }

    /// <summary>
    /// Only the first character matters: "1.0" and "1" give 1, while "2.0", "" or "v1" give 2. A
    /// null argument throws.
    /// </summary>
    public void SetOAuthVersion(String pOAuthVersion)
    {
      oauthVersion = pOAuthVersion.StartsWith("1") ? 1 : 2;
    }

    public void SetJwtBearerRequest(bool pJwtBearerRequest)
    {
      jwtBearerRequest = pJwtBearerRequest;
    }

    public void SetUseClientAssertion(bool pUseClientAssertion)
    {
      useClientAssertion = pUseClientAssertion;
    }

    public void SetAssertion(String pAssertion)
    {
      assertion = pAssertion;
    }

    public void SetCodeVerifier(String pCodeVerifier)
    {
      codeVerifier = pCodeVerifier;
    }

    public void SetCodeChallenge(String pCodeChallenge)
    {
      codeChallenge = pCodeChallenge;
    }

    public void SetCodeChallengeMethod(String pCodeChallengeMethod)
    {
      codeChallengeMethod = pCodeChallengeMethod;
    }

    public void SetCallbackUrl(String pCallbackUrl)
    {
      callbackUrl = pCallbackUrl;
    }

    /// <summary>
    /// Matching ignores case, so "Refresh" gives 4. An unknown name leaves grantType unchanged
    /// instead of throwing, and a null argument throws.
    /// </summary>
    public void SetGrantType(string grant)
    {
      grant = grant.ToLower();
      
      if (grant.Equals("code"))
        grantType = 0;
      else if (grant.Equals("implicit"))
        grantType = 2;
      else if (grant.Equals("password"))
        grantType = 1;
      else if (grant.Equals("client"))
        grantType = 3;
      else if (grant.Equals("refresh"))
        grantType = 4;
      else if (grant.Equals("web_server"))
        grantType = 5;
      else if (grant.Equals("saml_1"))
        grantType = 6;
      else if (grant.Equals("saml_2"))
        grantType = 7;
    }

    public void SetAuxiliaryValue(string value)
    {
      auxiliaryValue = value;
    }

    public bool GetIncludeGrantType()
    {
      return includeGrantType;
    }

    public void SetIncludeGrantType(bool value)
    {
      includeGrantType = value;
    }

    /// <summary>
    /// Writes to connectionProperties, so it has no effect on an instance built from an
    /// HttpRequest; any exception from DK is dropped.
    /// </summary>
    public void SetLogFile(string logFile)
    {
      if (connectionProperties == null)
        return;

      try
      {
        connectionProperties.DK("logfile", logFile);
      }
      catch (Exception)
      {

      }
    }

    public void SetVerbosity(string verbosity)
    {
      if (connectionProperties == null)
        return;

      try
      {
        connectionProperties.DK("verbosity", verbosity);
      }
      catch (Exception)
      {
 
      }
    }

    public void SetHideRequestFromLogFile(bool hide)
    {
      if (connectionProperties == null)
        return;

      try
      {
        connectionProperties.DK("hiderequestfromlogfile", hide ? "true" : "false");
      }
      catch (Exception)
      {

      }
    }

    /// <summary>
    /// Seconds since the Unix epoch in UTC, truncated toward zero by the cast; used for
    /// oauth_timestamp.
    /// </summary>
    public long GetTimestamp()
    {
      TimeSpan span = DateTime.UtcNow - new DateTime(1970, 1, 1);
      return (long)span.TotalSeconds;
    }

    /// <summary>
    /// Gives the version 1 base string for the current parameters, postData and URL; the RSA branch
    /// of BuildAuthorizationHeader signs this same string.
    /// </summary>
    public string GetSignatureBaseString(String pMethod, String pTargetURL)
    {
      return (BuildSignatureBaseString(pMethod, pTargetURL));
    }

    /// <summary>
    /// Restores credentials, version, grant type and signature method and empties parameters.
    /// Flags, postData, signatures and codeChallengeMethod keep their values.
    /// </summary>
    private void Reset()
    {
      callbackUrl = "";
      clientId = "";
      clientSecret = "";
      parameters.Clear();
      signatureMethod = 0;
      token = "";
      tokenSecret = "";
      oauthVersion = 1;
      grantType = 0;
    }

    /// <summary>
    /// Returns the index of the first entry whose IsEncoded() equals bHeader and whose Name()
    /// equals the lowercased name, or -1 when there is none. Only the argument is lowercased;
    /// Name() is compared as stored.
    /// </summary>
    private int FindParameter(String name, bool bHeader)
    {
      int i;

      name = name.ToLower();

      for (i = 0; i < parameters.Y(); i++)
      {
        OAuthParameter param = ((OAuthParameter)parameters.Q(i));
        if ((param.IsEncoded() == bHeader) && (param.Name().Equals(name)))
          return i;
      }
      return -1;
    }

    /// <summary>
    /// Adds a request entry only if no entry with that name exists and StringUtil.wF(v) is false.
    /// An existing value is never replaced, so calling it twice with one name keeps the first
    /// value; SetParameter is the way to overwrite.
    /// </summary>
    private void AddParameter(String n, String v)
    {
      if ((FindParameter(n, true) < 0) && !StringUtil.wF(v))
      {
        parameters.Add(new OAuthParameter(n, v));
      }
    }

    /// <summary>
    /// Orders entries in place with an exchange sort: for each i, j walks from the end down to i+1,
    /// comparing entries j-1 and j. Each entry is split at its first '='. An entry without '='
    /// counts as a name with an empty value and is rewritten with '=' appended. Names are compared
    /// in ordinal order, and equal names fall back to the ordinal order of their values.
    /// </summary>
    private void SortParameters(JsonArray u)
    {
      int count = u.Y();
      int i;
      int j;

      for (i = 0; i < count; i++)
      {
        for (j = count - 1; j > i; j--)
        {
          String n1;
          String v1;

          String l1 = (String)u.Q(j - 1);
          String l1b = (String)u.Q(j);

          int k = l1.IndexOf('=');
          if (k != -1)
          {
            n1 = LikeMatcher.R(l1, 0, k);
            v1 = LikeMatcher.F(l1, k + 1);
          }
          else
          {
            n1 = l1;
            v1 = "";
          }

          String n2;
          String v2;

          int k1 = l1b.IndexOf('=');
          if (k1 != -1)
          {
            n2 = LikeMatcher.R(l1b, 0, k1);
            v2 = LikeMatcher.F(l1b, k1 + 1);
          }
          else
          {
            n2 = l1b;
            v2 = "";
          }

          if (k == -1)
          {
            u.M(l1 + "=", j - 1);
          }

          if (k1 == -1)
          {
            u.M(l1b + "=", j);
          }

          // Example: "b=1" and "a=2" differ in name and 'b' > 'a', so they swap. "a=2" and "a=10"
          // share a name, and '2' > '1' ordinally, so "a=10" ends up first.
          if (n1.Equals(n2))
          {
            if (String.CompareOrdinal(v1, v2) > 0)
            {
              u.M(l1b, j - 1);
              u.M(l1, j);
            }
          }
          else
          {
            if (String.CompareOrdinal(n1, n2) > 0)
            {
              u.M(l1b, j - 1);
              u.M(l1, j);
            }
          }
        }
      }
    }

    /// <summary>
    /// Appends each piece from StringUtil.wo to tokens without clearing the list, and adds nothing
    /// when the result is null; callers that reuse a list clear it first.
    /// </summary>
    private void Split(String s, String sep, JsonArray tokens)
    {
      String[] splits = StringUtil.wo(s, sep);

      if (splits != null)
      {
        for (int i = 0; i < splits.Length; i++)
        {
          tokens.Add(splits[i]);
        }
      }
    }

    /// <summary>
    /// Writes the method, '&amp;', the encoded scheme, authority and path, '&amp;', then the
    /// encoded, sorted parameter string. The parameter part draws on the request entries except
    /// realm, the query string of targetURL and form-urlencoded postData.
    /// </summary>
    private String BuildSignatureBaseString(string method, string targetURL)
    {
      String result;

      SqlBuilder baseString = new SqlBuilder();
      // The method is upper-cased, so "post" and "POST" give the same base string.
      baseString.Py(method.ToUpper());
      baseString.Py('&');

      int i = targetURL.IndexOf("://");

      if (i < 0)
      {
        targetURL = "http://" + targetURL;
        i = 4;        
      }

      i += 3;

      String scheme = LikeMatcher.R(targetURL, 0, i).ToLower();
      if (!scheme.Equals("http://") && !scheme.Equals("https://"))
      {
        throw ErrorMessages.CreateException("OAuthException", "Invalid URL.", new object[0]);
      }
      baseString.Py(Encode(scheme, oauthVersion));

      targetURL = LikeMatcher.F(targetURL, i);

      i = targetURL.IndexOf('/');

      if (i < 0)
      {
        i = targetURL.IndexOf('?');
      }

      if (i < 0)
      {
        i = targetURL.Length;
      }

      String authority = LikeMatcher.R(targetURL, 0, i).ToLower();

      if (authority.Length <= 0)
      {
        throw ErrorMessages.CreateException("OAuthException", "Invalid URL.", new object[0]);
      }

      targetURL = i < targetURL.Length ? LikeMatcher.F(targetURL, i) : "";

      i = authority.IndexOf(':');
      if (i > 0) 
      {
        if ((scheme.Equals("http://") && LikeMatcher.F(authority, i + 1).Equals("80")) ||
            (scheme.Equals("https://") && LikeMatcher.F(authority, i + 1).Equals("443")))
        {
          authority = LikeMatcher.R(authority, 0, i);
        }
      }

      baseString.Py(Encode(authority, oauthVersion));

      String paramStr = "";

      if (targetURL.Length > 0) 
      {
        i = targetURL.IndexOf('?');
        if (i < 0)
        {
          baseString.Py(Encode(targetURL, oauthVersion));
        }
        else
        {
          baseString.Py(Encode(LikeMatcher.R(targetURL, 0, i), oauthVersion));
          paramStr = LikeMatcher.F(targetURL, i + 1);
        }
      }

      // This '&' is written even when there are no parameters, so a base string without parameters
      // ends in '&'.
      baseString.Py('&');

      JsonArray sortedParameters = new JsonArray();

      for (i = 0; i < parameters.Y(); i++)
      {
        OAuthParameter param = (OAuthParameter)parameters.Q(i);

        // realm stays out of the signature. Names and values of request entries are encoded here,
        // while the query and post pairs below are taken as written.
        if (param.IsEncoded() && !param.Name().Equals("realm"))
        {
          sortedParameters.Add(Encode(param.Name(), oauthVersion) + "=" + Encode(param.Value(), oauthVersion));
        }
      }

      // postData joins the signed parameters only when both it and its content type are set and
      // the type equals application/x-www-form-urlencoded, ignoring case.
      if (!StringUtil.wF(postData) && !StringUtil.wF(postContentType))
      {
        if (postContentType.ToLower().Equals("application/x-www-form-urlencoded"))
        {
          if (paramStr.Length > 0)
            paramStr += "&";
          paramStr += postData;
        }
      }

      if (paramStr.Length > 0)
      {
        JsonArray ncExplodeExtValues = new JsonArray();
        Split(paramStr, "&", ncExplodeExtValues);
        JsonArray ncExplodeExtValuesInner = new JsonArray();

        for (i = 0; i < ncExplodeExtValues.Y(); i++) 
        {
          ncExplodeExtValuesInner.Clear();

          // Only the first and second pieces of a pair are used. A single piece gets an empty
          // value, and an empty result is skipped.
          Split((String)ncExplodeExtValues.Q(i), "=", ncExplodeExtValuesInner);

          if (ncExplodeExtValuesInner.Y() < 1)
          {
            continue;  // Parameter must have a name
          }

          sortedParameters.Add(((String)ncExplodeExtValuesInner.Q(0)) + "=" + (ncExplodeExtValuesInner.Y() < 2 ? "" : ((String)ncExplodeExtValuesInner.Q(1))));
        }
      }

      if (sortedParameters.Y() > 0)
      {
        SqlBuilder param = new SqlBuilder();

        // Sorting runs after all sources are merged, so query, post and header parameters
        // interleave by name and then by value.
        SortParameters(sortedParameters);

        for (i = 0; i < sortedParameters.Y(); i++)
        {
          param.Py(StringUtil.Td((String)sortedParameters.Q(i), "+", "%20"));
          if (i < sortedParameters.Y() - 1)
            param.Py('&');
        }

        baseString.Py(Encode(param.ToString(), oauthVersion));
      }

      result = baseString.ToString();
      return result;
    }

    /// <summary>
    /// Adds the oauth_* entries, computes oauth_signature over the base string, then writes every
    /// request entry as header or query text. The order matters: oauth_signature is added only
    /// after the base string is built, so it is not part of what it signs.
    /// </summary>
    private String BuildAuthorizationHeader(string pMethod, string pTargetURL, int pOutputFormat)
    {
      // AddParameter skips names already present and values for which wF holds, so values set in
      // advance win and an empty token is left out.
      AddParameter("oauth_token", token);
      AddParameter("oauth_version", GetOAuthVersion());
      AddParameter("oauth_signature_method", GetSignatureMethod());
      AddParameter("oauth_consumer_key", GetClientId());
      AddParameter("oauth_timestamp", GetTimestamp().ToString());
      AddParameter("oauth_nonce", StringUtil.M());
      String secret = GetTokenSecret();
      // The processed token secret is joined after the client secret and '&'. PLAINTEXT uses that
      // joined text itself as oauth_signature, and the HMAC branches use its bytes as the key.
      String encodedSecret = StringUtil.Al(StringUtil.ww(secret.Replace("+", "%2B")), true);

      if (signatureMethod == 2)
      {
        AddParameter("oauth_signature", GetClientSecret() + "&" + encodedSecret);
      }
      else
      {
        byte[] @base = StringUtil.jb(BuildSignatureBaseString(pMethod, pTargetURL));
        // The two HMAC branches differ only in the hash algorithm name: SHA1 for code 0 and
        // SHA-256 for code 3. Any exception in either becomes the same OAuthException.
        if (signatureMethod == 0)
        {
          byte[] key = StringUtil.jb(GetClientSecret() + "&" + encodedSecret);
          try
          {

            AddParameter("oauth_signature", StringUtil.wx(cKc.T(System.Security.Cryptography.HashAlgorithm.Create("SHA1"), cKc.d(System.Security.Cryptography.HashAlgorithm.Create("SHA1"), key), @base)));
          }
          catch (Exception e)
          {
            throw ErrorMessages.CreateException("OAuthException", "Cryptographic packages not available, unable to compute HMAC.", new object[0]);
          }
        }
        else if (signatureMethod == 3)
        {
          byte[] key = StringUtil.jb(GetClientSecret() + "&" + encodedSecret);
          try
          {
            AddParameter("oauth_signature", StringUtil.wx(cKc.T(System.Security.Cryptography.HashAlgorithm.Create("SHA-256"), cKc.d(System.Security.Cryptography.HashAlgorithm.Create("SHA-256"), key), @base)));
          }
          catch (Exception e)
          {
            throw ErrorMessages.CreateException("OAuthException", "Cryptographic packages not available, unable to compute HMAC.", new object[0]);
          }
        }
        else if (signatureMethod == 1)
        {
          // A stored RSA signature is reused, so a caller can supply one ready-made. Otherwise one
          // is made from the certificate for each request.
          if (GetSignature() == null || GetSignature() == generatedSignature)
          {
            // The signer gets the base string and the certificate store settings. Its result is
            // stored as both signature and generatedSignature, so the next call signs again.
            JwtSigner rSABase64Signer = new JwtSigner();
            rSABase64Signer.V(GetSignatureBaseString(pMethod, pTargetURL));
            rSABase64Signer.M(0);
            rSABase64Signer.T();
            rSABase64Signer.H(GetCertificateStoreType());
            rSABase64Signer.I(GetCertificateStore());
            rSABase64Signer.T(GetCertificatePassword());
            rSABase64Signer.e(StringUtil.AS(GetCertificateSubject(), "*"));
            rSABase64Signer.Y();          
            generatedSignature = rSABase64Signer.e();
            SetSignature(generatedSignature);            
          }
          try
          {
            AddParameter("oauth_signature", StringUtil.wx(GetSignature()));
          }
          catch (Exception)
          {
            throw ErrorMessages.CreateException("OAuthException", "Unable to set the oauth signature.", new object[0]);
          }
        }
      }

      SqlBuilder result = new SqlBuilder();

      String q = "=\"";
      String delim = "\",";

      // Format 0 gives an Authorization header, OAuth name="value",...; format 1 gives
      // name=value&... for a query or body. Other values give the quoted form without the "OAuth "
      // prefix. In the quoted form the delimiter "\"," both closes one value and separates it from
      // the next.
      if (pOutputFormat == 0)
      {
        result.Py("OAuth ");
      }
      else if (pOutputFormat == 1)
      {
        q = "=";
        delim = "&";
      }

      for (int i = 0; i < parameters.Y(); i++)
      {
        OAuthParameter param = (OAuthParameter)parameters.Q(i);
        // Only request entries are written, including realm, which the base string left out.
        // Values are encoded, and names are written as stored.
        if (param.IsEncoded())
        {
          result.Py(param.Name());
          result.Py(q);
          result.Py(Encode(param.Value(), oauthVersion));
          result.Py(delim);
        }
      }

      String output = LikeMatcher.e(result, 0, result.C() - 1);

      return output;
    }

    /// <summary>
    /// Posts the prepared request to pTargetURL and hands the outcome to ParseResponse. Only
    /// CdcException is caught; other exceptions pass through, though the finally block still
    /// records lastResponse. For version 1 the Authorization header is built here, so it signs the
    /// parameters present at send time, always with the POST method.
    /// </summary>
    private void SendRequest(String pTargetURL, HttpRequest httpConnection, ScriptRequest httpQuery)
    {
      CdcException ex = null;
      String text = null;

      HttpClient exhaustive = new HttpClient();
      try
      {
        if (oauthVersion == 1)
          httpConnection.A(BuildAuthorizationHeader("POST", pTargetURL, 0));

        httpConnection.Vs(pTargetURL);

        text = exhaustive.R(httpQuery, "POST");

      }
      catch(CdcException xe) 
      {
        ex = xe;
      }
      finally
      {
        // text falls back to exhaustive.F() when the request threw or returned null, so
        // ParseResponse may still get a body along with the exception.
        if (text == null)
          text = exhaustive.F();

        lastResponse = text;
      }

      // noHeaders is true when the connection's eg() result is null or its O() is 0. Only in that
      // case does ParseResponse collect error fields from the body.
      JsonColumnList<string> headers = httpConnection.eg();
      bool isEmpty = headers == null || headers.O() == 0;

      ParseResponse(ex, text, isEmpty);
    }

    /// <summary>
    /// Rethrows ex unchanged when the body fails the wF check. Otherwise it parses the body, keeps
    /// the token fields, and reports any error with fields gathered from the body.
    /// </summary>
    private void ParseResponse(CdcException ex, String text, bool noHeaders)
    {
      int i;

      if (ex != null && StringUtil.wF(text))
        throw ex;

      try
      {
        // Clearing here drops the request entries too, so after any request the list holds only
        // response fields, and the next request starts from an empty list plus what it adds.
        parameters.Clear();

        text = text.Trim();

        // After trimming, the first character picks the format: '{' JSON, '<' XML, and anything
        // else the name/value form read by StringUtil.Ef.
        if (text.StartsWith("{"))
        {
          jsonParser.Y();
          jsonParser.F(true);
          jsonParser.j("StringProcessingOptions=3");
          jsonParser.ExecuteScript(text);
          jsonParser.V("/");
          // Each top-level child is visited by moving to it and back to "/"; children for which
          // StringUtil.Ay(name, "NULL") holds are skipped.
          for (i = 0; i < jsonParser.d(); i++)
          {
            jsonParser.V(jsonParser.C() + "/" + jsonParser.k(i));
            String name = jsonParser.j();
            if (!StringUtil.Ay(name, "NULL"))
            {
              String n = jsonParser.L();
              String v = jsonParser.B();
              parameters.Add(new OAuthParameter(n, v, false));
            }
            jsonParser.V("/");
          }
        }
        else if (text.StartsWith("<"))
        {
          xmlParser.tq();
          xmlParser.W(true);
          xmlParser.WC("StringProcessingOptions=1");
          xmlParser.Wh(text);
          xmlParser.p("/");

          for (i = 0; i < xmlParser.ty(); i++)
          {
            String n = xmlParser.x(i);
            String v = xmlParser.I(i);
            parameters.Add(new OAuthParameter(n, v, false));
          }
        }
        else
        {
          JsonArray names = new JsonArray();
          JsonArray values = new JsonArray();
          StringUtil.Ef(text, names, values, 3);

          for (i = 0; i < names.Y(); i++)
          {
            parameters.Add(new OAuthParameter((string)names.Q(i), (string)values.Q(i), false));
          }
        }

        // Names are compared ignoring case: oauth_token or access_token sets token, and
        // oauth_token_secret sets tokenSecret. If both token names appear, the later entry wins.
        for (i = 0; i < parameters.Y(); i++)
        {
          OAuthParameter param = (OAuthParameter)parameters.Q(i);
          if (!param.IsEncoded())
          {
            String name = param.Name().ToLower();
            if (name.Equals("oauth_token") || name.Equals("access_token"))
            {
              SetToken(param.Value());
            }
            else if (name.Equals("oauth_token_secret"))
            {
              SetTokenSecret(param.Value());
            }
          }
        }
      }
      catch(Exception e)
      {
        // A parse failure replaces ex only when the request itself did not fail, so the original
        // request error is kept; exceptions that are not CdcException are wrapped with the cause
        // attached.
        if (ex == null)
        {
          if (e is CdcException)
            ex = (CdcException)e;
          else
            ex = new CdcException("", StringUtil.jE(e), e);
        }
      }

      if (ex != null) 
      {
        String error = "";
        String error_description = "";
        String error_uri = "";

        // Field names are matched by substring in this order: description or message, then uri or
        // url, then error or code. So "error_description" goes to the description and "error_uri"
        // to the uri, even though both contain "error". Repeated matches are joined with spaces,
        // and empty values are skipped.
        if ((noHeaders))
        {
          for (i = 0; i < parameters.Y(); i++)
          {
            OAuthParameter param = (OAuthParameter)parameters.Q(i);
            if (param.IsEncoded())
              continue;

            String name = param.Name().ToLower();
            String value = param.Value();

            if (StringUtil.wF(value))
              continue;

            if (name.Contains("description") || name.Contains("message"))
            {
              error_description += (error_description.Length == 0 ? "" : " ") + value;
            }
            else if (name.Contains("uri") || name.Contains("url"))
            {
              error_uri += (error_uri.Length == 0 ? "" : " ") + value;
            }
            else if (name.Contains("error") || name.Contains("code"))
            {
              error += (error.Length == 0 ? "" : " ") + value;
            }
          }
        }

        // ex and the three collected strings are passed on together; the strings stay empty when
        // headers were present.
        OAuthRequestBuilder.Q(ex, error, error_description, error_uri);
      }
    }

    /// <summary>
    /// Unlike AddParameter, it overwrites the value of an existing request entry with that name and
    /// also adds empty values.
    /// </summary>
    public void SetParameter(string name, string value)
    {
      int i = FindParameter(name, true);

      if (i >= 0)
      {
        OAuthParameter param = (OAuthParameter)parameters.Q(i);
        param.SetValue(value);
      }
      else
      {
        parameters.Add(new OAuthParameter(name, value));
      }
    }

    /// <summary>
    /// Returns the SHA-256 of the UTF-8 bytes of s as lowercase hex, two characters per byte, 64 in
    /// all. Any exception, including the one from a null s, yields "" instead.
    /// </summary>
    public static String Sha256Hex(String s)
    {
      try
      {
        System.Security.Cryptography.SHA256Managed hashString = new System.Security.Cryptography.SHA256Managed();
        Byte[] b = hashString.ComputeHash(System.Text.Encoding.UTF8.GetBytes(s), 0, System.Text.Encoding.UTF8.GetByteCount(s));

        SqlBuilder sb = new SqlBuilder();
        for (int i = 0; i < b.Length; i++)
        {
          String s1 = b[i].ToString("x2");
          if (s1.Length == 1)
            sb.Py('0');
          sb.Py(s1);
        }

        return sb.ToString();
      }
      catch(Exception e)
      {
        return "";
      }
    }

    /// <summary>
    /// Builds a token request for the current version and grant type, then sends it. Version 1
    /// posts with an Authorization header built from the collected oauth_* entries; version 2
    /// writes all request entries and pExtraParams into a form body. It needs either an executor or
    /// connection properties, because otherwise httpConnection is null.
    /// </summary>
    public void RequestAccessToken(String pAccessTokenURL, String pVerifier, String pRefreshToken, bool pUseHash, bool pBasicAuth, bool pSendClientId, ConnectionContext3 pHeaders, ConnectionContext3 pReserved, ConnectionContext3 pExtraParams)
    {
      HttpRequest httpConnection = CreateHttpRequest(connectionProperties, httpExecutor);
      // These names, and below access_token and refresh_token, go on the connection's Rn() and
      // RA() lists; assertionParamName is added even when it is null.
      httpConnection.Rn().Add("client_id");
      httpConnection.Rn().Add("client_secret");
      httpConnection.Rn().Add("refresh_token");
      httpConnection.Rn().Add("code");
      httpConnection.Rn().Add(assertionParamName);
      httpConnection.eI(true);

      if (!httpConnection.RA().Contains("access_token"))
      {
        httpConnection.RA().Add("access_token");
      }
      if (!httpConnection.RA().Contains("refresh_token"))
      {
        httpConnection.RA().Add("refresh_token");
      }
      httpConnection.eq(true);

      ScriptRequest httpQuery = new ScriptRequest(httpConnection);

      // With pBasicAuth the connection gets a Basic value built from clientId:clientSecret, and
      // the non-JWT version 2 path then skips its own client_id and client_secret step.
      if (pBasicAuth)
      {
        httpConnection.A("Basic " + StringUtil.wQ(clientId + ":" + clientSecret));
      }

      httpQuery.F(new cKu());

      // postData set through SetPostData is passed to httpQuery.j here; in version 2, httpQuery.j
      // is called again later with the form body.
      if (!StringUtil.wF(postData))
      {
        httpQuery.j(postData);
        httpConnection.eB(postContentType);
      }

      if (pHeaders != null)
      {
        KeyEnumerator enum1 = pHeaders.e();
        while (enum1.NN())
        {
          object elemKey = enum1.NP();
          String elemKeyStr = elemKey.ToString();
          httpConnection.yu(elemKeyStr, pHeaders.U(elemKeyStr).ToString());
        }
      }

      // The URL is checked after headers and credentials are applied but before any parameter is
      // added.
      if (StringUtil.wF(pAccessTokenURL))
        throw ErrorMessages.CreateException("OAuthException", "No access token URL specified.", new object[0]);

      // Version 1 only adds oauth_verifier and checks the credentials; the signed header is built
      // in SendRequest.
      if (oauthVersion == 1)
      {
        if (!StringUtil.wF(pVerifier))
        {
          AddParameter("oauth_verifier", pVerifier);
        }
        if (StringUtil.wF(clientId))
          throw ErrorMessages.CreateException("OAuthException", "No client Id specified in ClientId property.", new object[0]);
        if (StringUtil.wF(clientSecret))
          throw ErrorMessages.CreateException("OAuthException", "No client secret specified in ClientSecret property.", new object[0]);
      }
      else if (oauthVersion == 2)
      {
        SqlBuilder postBuffer = new SqlBuilder();

        // The assertion goes under assertionParamName for both client assertion and JWT bearer;
        // client_id and client_secret follow only when sendClientCredentials is set.
        if (useClientAssertion || jwtBearerRequest)
        {
          AddParameter(assertionParamName, assertion);

          if (sendClientCredentials)
          {
            AddParameter("client_id", clientId);
            AddParameter("client_secret", clientSecret);            
          }
        }

        if (jwtBearerRequest)
        {
          AddParameter("grant_type", "urn:ietf:params:oauth:grant-type:jwt-bearer");
        }
        else
        {
          // The implicit grant (2) is rejected here, and the code grant (0) needs pVerifier as the
          // authorization code.
          if(grantType == 2)
            throw ErrorMessages.CreateException("OAuthException", "Invalid authorization grant type.", new object[0]);

          if (grantType == 0)
          {
            if (StringUtil.wF(pVerifier))
              throw ErrorMessages.CreateException("OAuthException", "No AuthorizationCode specified.", new object[0]);
          }

          // Client authentication in the body: client_id, then either a hash of
          // clientSecret|pVerifier when pUseHash is set (except for refresh, which hashes the
          // refresh token below), or client_secret unless a client assertion is used.
          if (!pBasicAuth)
          {
            if (pSendClientId)
            {
              AddParameter("client_id", clientId);
              if (pUseHash)
              {
                if (grantType != 4)
                {
                  AddParameter("hash", Sha256Hex(clientSecret + "|" + pVerifier));
                }
              }
              else
              {
                if (!useClientAssertion)
                {
                  AddParameter("client_secret", clientSecret);
                }
              }
            }
          }

          // Every grant except refresh and the SAML grants gets code, an optional redirect_uri and
          // code_verifier. code is left out when StringUtil.wF(pVerifier) holds, as for password
          // or client grants without a verifier. Without a callback URL, redirect_uri is
          // urn:ietf:wg:oauth:2.0:oob.
          if (grantType != 4 && grantType != 6 && grantType != 7)
          {
            AddParameter("code", pVerifier);
            if (sendRedirectUri)
            {
              if (StringUtil.wF(callbackUrl))
              {
                AddParameter("redirect_uri", "urn:ietf:wg:oauth:2.0:oob");              
              }
              else
              {
                AddParameter("redirect_uri", callbackUrl);
              }
            }
            if (!StringUtil.wF(codeVerifier))
            {
              AddParameter("code_verifier", codeVerifier);
            }            
          }
          else if(grantType == 4)
          {
            if (StringUtil.wF(pRefreshToken))
              throw ErrorMessages.CreateException("OAuthException", "RefreshToken is required to refresh the access token.", new object[0]);

            AddParameter("refresh_token", pRefreshToken);
            if (pUseHash)
            {
              AddParameter("hash", Sha256Hex(clientSecret + "|" + pRefreshToken));
            }
          }

          // web_server (5) is sent as type rather than grant_type, and implicit never reaches this
          // switch. The SAML cases build the assertion from pVerifier and the connection's
          // "verifier" property, so they need connectionProperties.
          if (GetIncludeGrantType())
          {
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
              case 6:
                AddParameter("grant_type", "urn:ietf:params:oauth:grant-type:saml1_1-bearer");
                String sToken = StringUtil.AS(pVerifier, connectionProperties.Gq("verifier"));
                AddParameter("assertion", sToken);
                break;
              case 7:
                AddParameter("grant_type", "urn:ietf:params:oauth:grant-type:saml2-bearer");
                String sToken1 = StringUtil.AS(pVerifier, connectionProperties.Gq("verifier"));
                AddParameter("assertion", sToken1);
                  break;
              }
          }
        }

        // Writes name=value& for each request entry. A value in pExtraParams under the encoded
        // name replaces the entry's value and is written unencoded; the name then goes into
        // ignoreSet so the second loop skips it. pExtraParams must not be null here.
        JsonColumnList<String> ignoreSet = new JsonColumnList<String>();

        int i;
        for (i = 0; i < parameters.Y(); i++)
        {
          OAuthParameter param = (OAuthParameter)parameters.Q(i);
          if (param.IsEncoded())
          {
            String keyName = Encode(param.Name(), oauthVersion);
            postBuffer.Py(keyName);
            postBuffer.Py('=');
            String keyVal;
            if (pExtraParams.ContainsKey(keyName))
            {
              keyVal = (String)pExtraParams.U(keyName);
              ignoreSet.Add(keyName);
            }
            else
            { 
               keyVal = Encode(param.Value(), oauthVersion);
            }
            postBuffer.Py(keyVal);
            postBuffer.Py('&');
          }
        }

        // The remaining extra parameters are appended as given, with neither name nor value
        // encoded. Example: an entry client_id=abc and extras {scope: x} give
        // "client_id=abc&scope=x&".
        KeyEnumerator enum2 = pExtraParams.e();
        while (enum2.NN())
        {
          String keyName = (String)enum2.NP();
          if(!ignoreSet.Contains(keyName))
          {
            postBuffer.Py(keyName);
            postBuffer.Py('=');
            postBuffer.Py(pExtraParams.U(keyName));
            postBuffer.Py('&');
          }
        }

        // postBuffer.C() > 0 tells apart the case where at least one pair was written, each ending
        // in '&', from an empty body.
        if (postBuffer.C() > 0) 
        {
          httpQuery.j(LikeMatcher.e(postBuffer, 0, postBuffer.C() - 1));
        }
        else
        {
          httpQuery.j("");
        }

        httpConnection.eB("application/x-www-form-urlencoded");
      }

      // lastRequestInfo is read in finally, so it is set even when the send throws.
      try 
      {
        SendRequest(pAccessTokenURL, httpConnection, httpQuery);
      } 
      finally 
      {
        lastRequestInfo = httpQuery.I();

        // After a client credentials request, httpConnection.A is called with ""; with a shared
        // executor, this acts on the same object later requests use.
        if (grantType == 3)
          httpConnection.A("");

        httpQuery.T();
      }
    }

    /// <summary>
    /// OAuth 1.0 request-token step: checks the credentials and URL, adds oauth_callback ("oob"
    /// when there is no callback URL) and posts. No body is set here; the parameters go out in the
    /// Authorization header built in SendRequest when oauthVersion is 1.
    /// </summary>
    public void RequestToken(String requestTokenURL)
    {
      if (StringUtil.wF(clientId))
        throw ErrorMessages.CreateException("OAuthException", "No client Id specified in ClientId property.", new object[0]);
      if (StringUtil.wF(clientSecret))
        throw ErrorMessages.CreateException("OAuthException", "No client secret specified in ClientSecret property.", new object[0]);
      if (StringUtil.wF(requestTokenURL))
        throw ErrorMessages.CreateException("OAuthException", "No request token URL specified.", new object[0]);

      if (StringUtil.wF(callbackUrl))
      {
        AddParameter("oauth_callback", "oob");
      }
      else
      {
        AddParameter("oauth_callback", callbackUrl);      
      }

      HttpRequest httpConnection = CreateHttpRequest(connectionProperties, httpExecutor);

      ScriptRequest httpQuery = new ScriptRequest(httpConnection);

      httpQuery.F(new cKu());
      try
      {
        SendRequest(requestTokenURL, httpConnection, httpQuery);
      }
      finally
      {
        lastRequestInfo = httpQuery.I();
        httpQuery.T();
      }
    }

    /// <summary>
    /// Returns the authorization URL without sending anything. When pParams.g() is positive, only
    /// those pairs are written and the version-specific branch below is skipped.
    /// </summary>
    public string BuildAuthorizationUrl(String pAuthorizationURL, ConnectionContext3 pParams)
    {
      if (StringUtil.wF(pAuthorizationURL))
        throw ErrorMessages.CreateException("OAuthException", "No authorization URL specified.", new object[0]);

      SqlBuilder buffer = new SqlBuilder();  

      buffer.Py(pAuthorizationURL);
      buffer.Py(pAuthorizationURL.IndexOf('?') < 0 ? '?' : '&');

      if (pParams.g() > 0)
      {
        KeyEnumerator en = pParams.e();
        while(en.NN())
        {
          Object key = en.NP();
          String value = (String)pParams.U(key);

          // The literal value "fromresponse" for token or oauth_token is replaced by the token
          // field, which ParseResponse fills. Keys are written as given, and only values are
          // encoded.
          if ((key.Equals("token") || key.Equals("oauth_token")) && value.Equals("fromresponse"))
          {
            value = token;
          }

          buffer.Py(key + "=");
          buffer.Py(Encode(value, oauthVersion));
          buffer.Py('&');
        }
      }
      else
      {
        if (oauthVersion == 1)
        {
          if (StringUtil.wF(token))
            throw ErrorMessages.CreateException("OAuthException", "No token specified in Token property.", new object[0]);
          buffer.Py("oauth_token=");
          buffer.Py(Encode(token, oauthVersion));
        }
        else if (oauthVersion == 2)
        {
          if (StringUtil.wF(clientId))
            throw ErrorMessages.CreateException("OAuthException", "No client Id specified in ClientId property.", new object[0]);
          // Only the code, implicit and web_server grants pass. response_type is "code" for the
          // code grant and "token" for both implicit and web_server.
          if (!(grantType == 0 || grantType == 2 || grantType == 5))
            throw ErrorMessages.CreateException("OAuthException", "Invalid authorization grant type.", new object[0]);

          AddParameter("client_id", clientId);
          AddParameter("response_type", grantType == 0 ? "code" : "token");
          if (sendRedirectUri)
          {
            if (StringUtil.wF(callbackUrl))
              AddParameter("redirect_uri", "urn:ietf:wg:oauth:2.0:oob");
            else
              AddParameter("redirect_uri", callbackUrl);            
          }
          if(!StringUtil.wF(codeChallenge))
          {
            AddParameter("code_challenge", codeChallenge);
            AddParameter("code_challenge_method", codeChallengeMethod);
          }
          
          // Every request entry present is written, including any left from earlier calls on this
          // instance, since only Reset and ParseResponse clear the list.
          for (int i = 0; i < parameters.Y(); i++)
          {
            OAuthParameter param = (OAuthParameter)parameters.Q(i);
            if (param.IsEncoded())
            {
              buffer.Py(Encode(param.Name(), oauthVersion));
              buffer.Py('=');
              buffer.Py(Encode(param.Value(), oauthVersion));
              buffer.Py('&');
            }
          }
        }
      }

      // A trailing '&' comes from the last pair, or, when no pair followed, from the separator
      // itself if the URL already contained '?'.
      if (buffer.ToString().EndsWith("&"))
        buffer.W(buffer.C() - 1);

      String result = buffer.ToString();

      return result;
    }

    /// <summary>
    /// Resource owner password grant: posts grant_type=password with username and password, the
    /// client credentials by Basic header or in the body, then every entry of otherParams. It does
    /// not use the parameters list, but ParseResponse still replaces its contents.
    /// </summary>
    public void RequestPasswordToken(string requestTokenURL, string username, string password, string scope, ConnectionContext3 otherParams, bool BasicAuth)
    {
      // Sets the connection's password and user properties to null before the connection is
      // created; this has no effect without connectionProperties.
      SetConnectionProperty("password", (String)null);
      SetConnectionProperty("user", (String)null);

      HttpRequest httpConnection = CreateHttpRequest(connectionProperties, httpExecutor);

      httpConnection.Rn().Add("client_id");
      httpConnection.Rn().Add("client_secret");
      httpConnection.eI(true);

      if (!httpConnection.RA().Contains("access_token"))
      {
        httpConnection.RA().Add("access_token");
      }
      if (!httpConnection.RA().Contains("refresh_token"))
      {
        httpConnection.RA().Add("refresh_token");
      }
      httpConnection.eq(true);

      ScriptRequest httpQuery = new ScriptRequest(httpConnection);

      SqlBuilder postBuffer = new SqlBuilder();

      // scope is put into otherParams, the caller's own collection, only when otherParams lacks a
      // non-empty scope and StringUtil.wF(scope) is false, so a scope already in otherParams wins.
      bool addScope = !otherParams.ContainsKey("scope") || StringUtil.wF((String)otherParams.U("scope"));

      if (!(StringUtil.wF(scope)) && addScope)
      {
        otherParams.R("scope", scope);
      }


      postBuffer.Py("grant_type=password&username=" + StringUtil.wm(username) + "&password=" + StringUtil.wm(password));

      if (BasicAuth)
      {
        httpConnection.A("Basic " + StringUtil.wQ(clientId + ":" + clientSecret));
      }
      else
      {
        if (!StringUtil.wF(clientId))
          postBuffer.Py("&client_id=").Py(StringUtil.wm(clientId));

        if (!StringUtil.wF(clientSecret))
          postBuffer.Py("&client_secret=").Py(StringUtil.wm(clientSecret));
      }

      // Keys are written as given, and values go through the same StringUtil.wm as username and
      // password; otherParams must not be null.
      KeyEnumerator en = otherParams.e();
      while(en.NN())
      {
        String key = (String)en.NP();
        postBuffer.Py("&" + key + "=" + StringUtil.wm((String)otherParams.U(key)));
      }

      httpQuery.j(postBuffer.ToString());

      httpConnection.eB("application/x-www-form-urlencoded");

      try
      {
        SendRequest(requestTokenURL, httpConnection, httpQuery);
      }
      finally
      {
        lastRequestInfo = httpQuery.I();
        httpQuery.T();
      }
    }

    public void SetPostData(string value)
    {
      postData = value;
    }

    public void SetPostContentType(string value)
    {
      postContentType = value;
    }

    public void SetSendClientCredentials(bool value)
    {
      sendClientCredentials = value;
    }

    public void SetAssertionParamName(string value)
    {
      assertionParamName = value;
    }

    public void SetSendRedirectUri(bool value)
    {
      sendRedirectUri = value;
    }

    /// <summary>
    /// Prefers the shared executor. Otherwise it builds a new HttpRequest from the connection
    /// properties, first writing connectionpoolkey "OAuthOputils" when ncCnxLogger.Gu returns zero
    /// or less. With neither, it returns null and callers fail on first use.
    /// </summary>
    private static HttpRequest CreateHttpRequest(IDocumentNode ncCnxLogger, HttpRequest pHttpExecutor)
    {
      HttpRequest httpConnection;

      if (pHttpExecutor != null)
      {
        httpConnection = pHttpExecutor;
      }
      else
      {
        if (ncCnxLogger == null)
          httpConnection = null;
        else
        {
          if (ncCnxLogger.Gu("connectionpoolkey") <= 0)
            ncCnxLogger.DK("connectionpoolkey", "OAuthOputils");

          httpConnection = new HttpRequest(ncCnxLogger);
        }
      }

      return httpConnection;
    }

    /// <summary>
    /// The encoder follows the version at call time: StringUtil.wj for 1 and StringUtil.wm for any
    /// other value, for base string pieces, headers, URLs and bodies alike.
    /// </summary>
    private static string Encode(string enc, int nc_oauthversion)
    {
      String result;
      if (nc_oauthversion == 1)
        result = StringUtil.wj(enc);
      else
        result = StringUtil.wm(enc);
      return result;
    }  
  }
}
