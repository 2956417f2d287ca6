namespace ceo230G {
  using System;
  using System.Collections.Generic;
  using System.Text;
  using System.Security.Cryptography;
  using System.Security;
  using System.Net;
  using System.IO;
  using System.Security.Cryptography.X509Certificates;




  /// <summary>
  /// data holding helper class for OAuthClient
  /// </summary>
  internal class lmO {

    /// <summary>
    /// Represents the redirect url (oauth_callback / redirect_uri)
    /// </summary>
    private string callbackUrl;

    /// <summary>
    /// Represents the client Id (consumer key)
    /// </summary>
    private string clientId;

    /// <summary>
    /// Represents the client secret (consumer secret key)
    /// </summary>
    private string clientSecret;

    /// <summary>
    /// Represents the collection of OAuth parameters
    /// </summary>
    private llP parameters = new llP();

    /// <summary>
    /// Represents the signature method (0 HMAC-SHA1, 1 RSA-SHA1, 2 PLAINTEXT, 3 HMAC-SHA256)
    /// </summary>
    private int signatureMethod = 0;

    /// <summary>
    /// Send the client id and client secret together with the client assertion
    /// </summary>
    private bool includeClientCredentials;

    /// <summary>
    /// Represents the name of the client assertion parameter
    /// </summary>
    private string assertionParamName;

    /// <summary>
    /// Flag - send the redirect_uri with the request
    /// </summary>
    private bool useRedirectUri;

    /// <summary>
    /// Represents the OAuth token
    /// </summary>
    private string token;

    /// <summary>
    /// Represents the OAuth token secret
    /// </summary>
    private string tokenSecret;

    /// <summary>
    /// Represents the version of the OAuth protocol, OAuth 1.0 (1) or
    ///  OAuth 2.0 (2)
    /// </summary>
    private int oauthVersion = 1;

    /// <summary>
    /// Represents the value of the client assertion parameter
    /// </summary>
    private string assertionValue;

    /// <summary>
    /// Keeps the code challenge value for PKCE
    /// </summary>
    private string codeChallenge;

    /// <summary>
    /// Keeps the code verifier value for PKCE
    /// </summary>
    private string codeVerifier;

    /// <summary>
    /// Parser for JSON responses
    /// </summary>
    private dn jsonParser;

    /// <summary>
    /// Parser for XML responses
    /// </summary>
    private PfJ xmlParser;

    /// <summary>
    /// Flag - use the JWT bearer grant type
    /// </summary>
    private bool useJwtBearer = false;

    /// <summary>
    /// Flag - send a client assertion instead of the client secret
    /// </summary>
    private bool useClientAssertion = false;

    /// <summary>
    /// Represents the location of the JWT token encryption key
    /// </summary>
    private string jwtKeyLocation;

    /// <summary>
    /// Represents the RSA signature of the request (RSA-SHA1)
    /// </summary>
    private byte[] rsaSignature;
    private byte[] generatedSignature;

    /// <summary>
    /// Represents the certificate store type used to sign the request
    /// </summary>
    private string certStoreType;

    /// <summary>
    /// Represents the format of the authorization (0 header, 1 query string)
    /// </summary>
    private int authFormat = 0;

    /// <summary>
    /// Represents the authorization server's grant type
    /// </summary>
    private int grantType = 0;

    /// <summary>
    /// Represents the location of the bearer token (0 header, 1 post body)
    /// </summary>
    private int bearerLocation = 0;

    /// <summary>
    /// Flag - send the grant type with the token request
    /// </summary>
    private bool sendGrantType = true;

    /// <summary>
    /// Certificate store used to sign the request
    /// </summary>
    private string certStore;

    /// <summary>
    /// Certificate store password used to sign the request
    /// </summary>
    private string certStorePassword;

    /// <summary>
    /// Certificate subject used to sign the request
    /// </summary>
    private string certSubject;

    /// <summary>
    /// Keeps the connection settings
    /// </summary>
    private lJY mapping;

    /// <summary>
    /// Represents the additional post data
    /// </summary>
    private string postData;

    /// <summary>
    /// Represents the content type of the additional post data
    /// </summary>
    private string postContentType;

    /// <summary>
    /// Represents the response text of the last token request
    /// </summary>
    private string response;

    /// <summary>
    /// Represents the stream result of the last token request
    /// </summary>
    private string streamResult;

    /// <summary>
    /// The S256 flag - SHA256 challenge in OAuth
    /// </summary>
    private string codeChallengeMethod = "S256";

    private Yt connection;
    private aS logger;

    /// <summary>
    /// Works on a copy of the given settings, so changes made through y(key, value) do not touch
    /// the caller's object.
    /// </summary>
    public lmO(dSv _mapping) {
      jsonParser = new dn();
      xmlParser = new PfJ();

      if (_mapping != null) {
        mapping = _mapping.Jg();
        qd.FE(_mapping.JE(), mapping, false);
        logger = (aS)_mapping.ox("logger");
      }
      SetDefaults();
    }

    public lmO(Yt _conn) {
      jsonParser = new dn();
      xmlParser = new PfJ();
      connection = _conn;
      SetDefaults();
      logger = _conn.FP();
    }

    /// <summary>
    ///  Saves current oauth settings between instances
    /// </summary>
    /// <param name="key">key name</param>
    /// <param name="value">value to put</param>
    public void y(string key, string value) {
      if (mapping != null) {
        mapping.gg(key, value);
      }
    }

    /// <summary>
    /// Consumer key value which is provided by OAuth provider
    /// </summary>
    public string y() {
      return clientId;
    }

    /// <summary>
    /// Consumer key value which is provided by OAuth provider
    /// </summary>
    public void y(string value) {
      clientId = value;
    }

    /// <summary>
    /// Consumer secret key value which is provided by OAuth provider
    /// </summary>
    public string u() {
      return clientSecret;
    }

    /// <summary>
    /// Consumer secret key value which is provided by OAuth provider
    /// </summary>
    public void u(string value) {
      clientSecret = value;
    }

    /// <summary>
    /// Parameters associated with request and OAuth. Additional parameters
    ///  can be added, which will be part of the signature computation
    /// </summary>
    public llP O() {
      return parameters;
    }

    /// <summary>
    /// How many OAuth signuture parameters we have
    /// </summary>
    public int v() {
      return parameters.s();
    }

    /// <summary>
    /// Get the OAuth signature's name
    /// </summary>
    /// <param name="index">ordinate position</param>
    public string O(int index) {
      return ((lGa)parameters.I(index)).Q();
    }

    /// <summary>
    /// Get the OAuth signature's value
    /// </summary>
    /// <param name="index">ordinate position</param>
    public string v(int index) {
      return ((lGa)parameters.I(index)).s();
    }

    /// <summary>
    /// Response text returned by the server for the last token request
    /// </summary>
    public string R() {
      return response;
    }

    /// <summary>
    /// Stream result of the last token request
    /// </summary>
    public string l() {
      return streamResult;
    }

    /// <summary>
    /// Method that we're using for signing the request
    /// </summary>
    public string j() {
      switch (signatureMethod) {
        case 0: return "HMAC-SHA1";
        case 3: return "HMAC-SHA256";
        case 1: return "RSA-SHA1";
        case 2: return "PLAINTEXT";

        default: throw new rq(lGw.y("Unknown signature method.", new object[0]));
      }
    }

    /// <summary>
    /// Set the signing encryption method used to digitally sign content
    /// </summary>
    public void R(int value) {
      signatureMethod = value;
    }

    /// <summary>
    /// The RSA signature of the request; computed when not set
    /// </summary>
    public byte[] K() {
      return rsaSignature;
    }

    /// <summary>
    /// The RSA signature of the request; computed when not set
    /// </summary>
    public void l(byte[] value) {
      rsaSignature = value;
    }

    /// <summary>
    /// Certificate store type used to sign the request
    /// </summary>
    public string w() {
      return certStoreType;
    }

    /// <summary>
    /// Certificate store type used to sign the request
    /// </summary>
    public void j(string value) {
      certStoreType = value;
    }

    /// <summary>
    /// Sets the certificate that we need to use to sign the request
    ///</summary>
    public string ya() {
      return certStore;
    }
    /// <summary>
    /// Sets the certificate that we need to use to sign the request
    ///</summary>
    public void K(string value) {
      certStore = value;
    }

    /// <summary>
    /// Sets the certificate that we need to use to sign the request
    ///</summary>
    public string yy() {
      return certStorePassword;
    }

    /// <summary>
    /// Sets the certificate that we need to use to sign the request
    ///</summary>
    public void w(string value) {
      certStorePassword = value;
    }

    /// <summary>
    /// Sets the certificate that we need to use to sign the request
    ///</summary>
    public string yF() {
      return certSubject;
    }
    /// <summary>
    /// Sets the certificate that we need to use to sign the request
    ///</summary>
    public void ya(string value) {
      certSubject = value;
    }

    /// <summary>
    /// The OAuth token (request or access token)
    /// </summary>
    public string yb() {
      return token;
    }

    /// <summary>
    /// Set the OAuth token (request or access token)
    /// </summary>
    public void yy(string value) {
      token = value;
    }

    /// <summary>
    /// The OAuth token secret
    /// </summary>
    public string yu() {
      return tokenSecret;
    }

    /// <summary>
    /// Set the OAuth token secret
    /// </summary>
    public void yF(string value) {
      tokenSecret = value;
    }

    /// <summary>
    /// Which version of the OAuth protocol is currently being supported
    /// </summary>
    public string yt() {
      return (oauthVersion == 1 ? "1.0" : "2.0");
    }

    /// <summary>
    /// Set the version of the OAuth protocol to use
    /// </summary>
    public void yb(string value) {
      // Any string starting with "1" selects OAuth 1.0; every other value, including "2.1",
      // selects 2.0.
      oauthVersion = (value.StartsWith("1") ? 1 : 2);
    }

    /// <summary>
    /// OAuth 2.0 Flag - use the JWT bearer grant type
    /// </summary>
    public void yu(bool value) {
      this.useJwtBearer = value;
    }

    /// <summary>
    /// OAuth 2.0 Flag - send a client assertion instead of the client secret
    /// </summary>
    public void yt(bool value) {
      this.useClientAssertion = value;
    }

    /// <summary>
    /// OAuth 2.0 - Set the client assertion value
    /// </summary>
    public void yS(string value) {
      assertionValue = value;
    }

    /// <summary>
    /// OAuth 2.0 - The code verifier for PKCE
    /// </summary>
    public void yO(string value) {
      codeVerifier = value;
    }

    /// <summary>
    /// OAuth 2.0 - The code challenge for PKCE
    /// </summary>
    public void yE(string value) {
      codeChallenge = value;
    }

    /// <summary>
    /// OAuth 2.1 - The S256 flag for PKCE
    /// </summary>
    public void yN(string value) {
      codeChallengeMethod = value;
    }

    /// <summary>
    /// Redirect Url used for User Authorizations (oauth_callback / redirect_uri)
    /// </summary>
    public void yP(string value) {
      callbackUrl = value;
    }

    /// <summary>
    /// OAuth 2.0 - Which grant type is being used for authentication.  Whether
    ///   a web server client, user agent, client, username/paswword or refresh request.
    /// </summary>
    public void yv(string value) {
      // Unknown names leave the grant type unchanged.
      value = value.ToLower();

      if (value.Equals("code")) {
        this.grantType = 0;

      } else if (value.Equals("implicit")) {
        this.grantType = 2;

      } else if (value.Equals("password")) {
        this.grantType = 1;

      } else if (value.Equals("client")) {
        this.grantType = 3;

      } else if (value.Equals("refresh")) {
        this.grantType = 4;

      } else if (value.Equals("web_server")) {
        this.grantType = 5;

      } else if (value.Equals("saml_1")) {
        this.grantType = 6;

      } else if (value.Equals("saml_2")) {
        this.grantType = 7;
      }
    }

    public void yH(string value) {
      jwtKeyLocation = value;
    }

    /// <summary>
    /// Boolean value to tell us whether or not to send the grant type with the
    ///  token request.
    /// </summary>
    public bool yS() {
      return sendGrantType;
    }

    /// <summary>
    /// Boolean value to tell us whether or not to send the grant type with the
    ///  token request.
    /// </summary>
    public void yq(bool value) {
      sendGrantType = value;
    }

    public void yR(string value) {
      if (mapping != null) {
        try {
          mapping.gg("logfile", value);
        } catch (System.Exception) {
        }
      }
    }

    public void yl(string value) {
      if (mapping != null) {
        try {
          mapping.gg("verbosity", value);
        } catch (System.Exception) {
        }
      }
    }


    public void ym(bool value) {
      if (mapping != null) {
        try {
          mapping.gg("hiderequestfromlogfile", (value ? "true" : "false"));
        } catch (System.Exception) {
        }
      }
    }

    /// <summary>
    /// Current timestamp in seconds since 1970
    /// </summary>
    public long yO() {
      // Seconds since 1970 in UTC, used as oauth_timestamp.
      return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    public string u(string m, string url) {
      return BuildSignatureBase(m, url);
    }

    #region Private methods

    /// <summary>
    /// Set default values for properties
    /// </summary>
    private void SetDefaults() {
      callbackUrl = "";
      clientId = "";
      clientSecret = "";
      parameters.Clear();
      signatureMethod = 0;
      token = "";
      tokenSecret = "";
      oauthVersion = 1;
      authFormat = 0;
      grantType = 0;
      bearerLocation = 0;
    }

    /// <summary>
    /// Search collection's keys to find a case insensitive match.
    /// </summary>
    /// <param name="key">The key to search for</param>
    /// <param name="flag">The parameter flag that must match</param>
    /// <returns>return a positive integer</returns>
    private int FindParameter(string key, bool flag) {
      // Names are lowercased before an exact compare, so stored names only match when they are
      // themselves lowercase.
      key = key.ToLower();

      for (int index = 0; index < parameters.s(); index++) {
        lGa tod = (lGa)parameters.I(index);

        if ((tod.M() == flag) && (tod.Q().Equals(key)))
          return index;
      }

      return -1;
    }

    /// <summary>
    /// Add the specified parameter item
    /// </summary>
    private void AddParameter(string key, string value) {
      // A parameter is added only once and never with an empty value.
      if (FindParameter(key, true) < 0 && !qd.Ft(value))
        parameters.Add(new lGa(key, value));
    }

    /// <summary>
    /// Sort according to Spec Section 9.2.1 - require for OAuth
    /// </summary>
    private void SortParameters(llP _sl) {
      // Adjacent-swap sort: names compare ordinally first, and only equal names are ordered by
      // value, so "a=2" stays after "a=1" and "B=x" sorts before "a=x".
      int count = _sl.s();
      for (int x1 = 0; x1 < count; x1++)
        for (int j = count - 1; j > x1; j--) {
          string leftItem = (string)_sl.I(j - 1);
          string item2 = (string)_sl.I(j);
          int index = leftItem.IndexOf('=');
          string leftEntry = null;
          string leftValue = null;

          if (index != -1) {
            leftEntry = leftItem.Substring(0, index);
            leftValue = leftItem.Substring(index + 1);

          } else {
            leftEntry = leftItem;
            leftValue = "";
          }

          int index2 = item2.IndexOf('=');
          string rightEntry = null;
          string rightValue = null;

          if (index2 != -1) {
            rightEntry = item2.Substring(0, index2);
            rightValue = item2.Substring(index2 + 1);

          } else {
            rightEntry = item2;
            rightValue = "";
          }

          // Items without '=' are rewritten in place as "name=" so every entry in the sorted list
          // has the same shape as the ones built from parameters.
          if (index == -1) {
            _sl.f(leftItem + "=", j - 1);
          }

          if (index2 == -1) {
            _sl.f(item2 + "=", j);
          }

          if (!leftEntry.Equals(rightEntry)) {
            if (string.CompareOrdinal(leftEntry, rightEntry) > 0) {
              // The swap writes back the original strings, so an item normalized to "name=" just
              // above can be overwritten again by its unnormalized form when a swap follows.
              _sl.f(item2, j - 1);
              _sl.f(leftItem, j);
            }

          } else if (string.CompareOrdinal(leftValue, rightValue) > 0) {
            _sl.f(item2, j - 1);
            _sl.f(leftItem, j);
          }
        }
    }

    /// <summary>
    /// Add parameters from a string to a collection for signature method
    /// </summary>
    /// <param name="source">String containing url encoded parameter list.</param>
    /// <param name="par_chars">Characters that separate parameters.</param>
    /// <param name="dest"> List parameters are added to.</param>
    private void SplitParameters(string source, string par_chars, llP dest) {
      string[] pars = qd.Fv(source, par_chars);

      if (pars != null)
        for (int index = 0; index < pars.Length; index++)
          dest.Add(pars[index]);
    }

    /// <summary>
    /// Create the signature base, a string base on URL
    ///  Normalized Request Parameters, of the form.
    ///  http://sp.example.com/?q1=a&q3=b&oauth_nonce=xxx&oauth_timestamp=yyy ...
    /// </summary>
    private string BuildSignatureBase(string m, string url) {
      lYJ ost = new lYJ();
      ost.Fm(m.ToUpper());
      ost.Fm('&');

      // Is this a full URL or partial URL as per specification in OAuth
      int index = url.IndexOf("://");

      if (index < 0) {
        // Assume http when no scheme is given.
        url = "http://" + url;
        index = 4;
      }

      index += 3;

      // Consider any host between this and the first /
      string proto = lle.R(url, 0, index).ToLower();

      if (!proto.Equals("http://") && !proto.Equals("https://")) {
        throw lGw.T("OAuthException", "Invalid URL.", new object[0]);

      }

      ost.Fm(Encode(proto, oauthVersion));

      url = lle.R(url, index);
      index = url.IndexOf('/');

      if (index < 0) {
        index = url.IndexOf('?');
      }

      if (index < 0) {
        index = url.Length;
      }

      string host = lle.R(url, 0, index).ToLower();

      if (host.Length <= 0) {
        throw lGw.T("OAuthException", "Invalid URL.", new object[0]);
      }

      url = (index < url.Length ? lle.R(url, index) : "");

      index = host.IndexOf(':');

      if (index > 0) {
        if ((proto.Equals("http://") && lle.R(host, index + 1).Equals("80"))
          || (proto.Equals("https://") && lle.R(host, index + 1).Equals("443"))) {
          host = lle.R(host, 0, index);
        }
      }

      // Lower the case of the host name per the HTTP RF (signature base string must be normal-
      //  ized to lower-case).
      ost.Fm(Encode(host, oauthVersion));

      string query = "";

      if (url.Length > 0) {
        index = url.IndexOf('?');

        if (index < 0) {
          ost.Fm(Encode(url, oauthVersion));

        } else {
          // Extract the request parameters
          ost.Fm(Encode(lle.R(url, 0, index), oauthVersion));

          query = lle.R(url, index + 1);
        }
      }

      ost.Fm('&');

      // Sort the parameters into byte order for the SBS string
      llP sl = new llP();

      // Add our current query string or name value object '?name=value&b=1'
      for (int ji = 0; ji < parameters.s(); ji++) {
        // We must exclude the realm
        lGa nameValue = (lGa)parameters.I(ji);

        if (nameValue.M() && !nameValue.Q().Equals("realm")) {
          sl.Add(Encode(nameValue.Q(), oauthVersion) + "=" + Encode(nameValue.s(), oauthVersion));
        }
      }

      // Form body fields are signed only when both post data and its content type are set and the
      // type is form-urlencoded; other bodies are left out of the signature.
      if (!qd.Ft(postData) && !qd.Ft(postContentType)) {
        // Add post body fields to signature
        if (postContentType.ToLower().Equals("application/x-www-form-urlencoded")) {
          if (query.Length > 0) {
            query += "&";
          }

          query += postData;
        }
      }

      // Add query string fields to signature
      if (query.Length > 0) {
        llP pars = new llP();
        SplitParameters(query, "&", pars);

        llP first_eq = new llP();

        //add pars to the couple name/value
        for (int index2 = 0; index2 < pars.s(); ++index2) {
          first_eq.Clear();
          SplitParameters((string)pars.I(index2), "=", first_eq);

          if (first_eq.s() < 1) {
            continue;
          }

          // Query and body pairs are taken as already encoded and added without Encode, unlike the
          // parameters above, so they are not encoded twice before sorting.
          sl.Add((string)first_eq.I(0) + "=" + (first_eq.s() < 2 ? "" : (string)first_eq.I(1)));
        }
      }

      // Sort the request parameters
      if (sl.s() > 0) {
        lYJ ost2 = new lYJ();
        SortParameters(sl);

        for (int zii = 0; zii < sl.s(); zii++) {
          // A '+' left in form data is turned into "%20" so a space is signed in the same form as
          // encoded parameter values.
          ost2.Fm(qd.yC((string)sl.I(zii), "+", "%20"));

          if (zii != sl.s() - 1) {
            ost2.Fm('&');
          }
        }

        // The whole sorted list is encoded once more as a single value, so its '=' and '&' become
        // %3D and %26 inside the base string.
        ost.Fm(Encode(ost2.ToString(), oauthVersion));
      }

      // the return value
      string sst = ost.ToString();
      return sst;
    }

    /// <summary>
    /// Add the signature to our request
    /// </summary>
    /// <param name="m">kind of OAuth request method</param>
    /// <param name="url">the uri that the token will be included in domain</param>
    /// <param name="rt">the return type of the string</param>
    private string BuildAuthorization(string m, string url, int rt) {
      // AddParameter skips names already present and empty values, so a caller-set oauth_token or
      // nonce wins and an empty token adds no oauth_token.
      AddParameter("oauth_token", token);
      AddParameter("oauth_version", yt());
      AddParameter("oauth_signature_method", j());
      AddParameter("oauth_consumer_key", y());
      AddParameter("oauth_timestamp", "" + yO());
      AddParameter("oauth_nonce", qd.R());

      // Build the signature base string and list of parameters
      string ses = yu();
      // The token secret is re-encoded after a '+' is protected as %2B so the '+' is not read as a
      // space while decoding.
      string ses2 = qd.Fy(qd.FO(ses.Replace("+", "%2B")), true);

      // Build the signature string
      if (signatureMethod == 2) {
        // PLAINTEXT
        AddParameter("oauth_signature", u() + "&" + ses2);

      } else {
        // Signature base string bytes
        byte[] baseBytes = qd.bi(BuildSignatureBase(m, url));

        if (signatureMethod == 0) {
          // Hash the signature base string based on the key
          byte[] keyBytes = qd.bi(u() + "&" + ses2);

          try {
            // HMAC key is "clientSecret&tokenSecret"; with no token secret yet (a request token
            // call) it ends in a bare '&'.
            AddParameter("oauth_signature", qd.by(lme.R(HashAlgorithm.Create("SHA1"), lme.X(HashAlgorithm.Create("SHA1"), keyBytes), baseBytes)));

          } catch (System.Exception) {
            throw lGw.T("OAuthException", "Cryptographic packages not available, unable to compute HMAC.", new object[0]);
          }

        } else if (signatureMethod == 3) {
          // Hash the signature base string based on the key
          byte[] bt = qd.bi(u() + "&" + ses2);

          try {
            AddParameter("oauth_signature", qd.by(lme.R(HashAlgorithm.Create("SHA-256"), lme.X(HashAlgorithm.Create("SHA-256"), bt), baseBytes)));

          } catch (System.Exception) {
            throw lGw.T("OAuthException", "Cryptographic packages not available, unable to compute HMAC.", new object[0]);
          }

        } else if (signatureMethod == 1) {
          // Sign the signature base string using the RSA certificate
          if (K() == null || K() == generatedSignature) {
            Ptm signer = new Ptm();
            signer.n(u(m, url));
            signer.B(0);
            signer.B();
            signer.j(w());
            signer.s(ya());
            signer.A(yy());
            signer.f(qd.yq(yF(), "*"));
            signer.h();
            // A computed signature is made again for each request; only one set from outside is
            // reused.
            generatedSignature = signer.X();
            l(generatedSignature);
          }

          try {
            AddParameter("oauth_signature", qd.by(K()));

          } catch (System.Exception) {
            throw lGw.T("OAuthException", "Unable to set the oauth signature.", new object[0]);
          }
        }
      }


      // Build and return the URL
      lYJ ost = new lYJ();
      // Header form writes name="value", pairs; form 1 writes name=value& for a query string.
      string x1 = "=\"";
      string x2 = "\",";

      if (rt == 0) {
        ost.Fm("OAuth ");

      } else if (rt == 1) {
        x1 = "=";
        x2 = "&";
      }

      for (int index = 0; index < parameters.s(); index++) {
        lGa nvp = (lGa)parameters.I(index);

        if (nvp.M()) {
          ost.Fm(nvp.Q());
          ost.Fm(x1);
          ost.Fm(Encode(nvp.s(), oauthVersion));
          ost.Fm(x2);
        }
      }

      // Drops the trailing ',' or '&' left by the loop.
      string retVal = lle.n(ost, 0, ost.X() - 1);
      return retVal;
    }

    /// <summary>
    /// Generate the oauth token request to the server
    /// </summary>
    /// <param name="url">the token service url</param>
    /// <param name="conn">the wrapper for web connection</param>
    /// <param name="strm">the io wrapper for web connection</param>
    private void SendRequest(string url, Yt conn, lO strm) {
      kU excep = null;
      string answer = null;

      Yk client = new Yk();

      try {
        if (oauthVersion == 1) {
          conn.yb(BuildAuthorization("POST", url, 0));
        }

        conn.bd(url);

        answer = client.y(strm, "POST");

      } catch (kU ex) {
        excep = ex;

      } finally {
        // Get a string from the stream
        if (answer == null) {
          // When the request threw before returning, the body is still read from the client so
          // that error details sent by the server can be parsed.
          answer = client.T();
        }

        response = answer;
      }

      lla<string> cl = conn.yu();
      // noHeaders is true when the connection returned no entries; only then are reply fields
      // searched for error text below.
      bool charsNull = (cl == null || cl.B() == 0);

      ParseResponse(excep, answer, charsNull);
    }

    private void ParseResponse(kU excep, string answer, bool noHeaders) {
      // A failed request with an empty body has nothing to parse, so the original exception is
      // rethrown unchanged.
      if (excep != null && qd.Ft(answer))
        throw excep;

      try {
        // Outgoing parameters are dropped here, so after any token request only the parsed reply
        // fields (flag false) remain in the collection.
        parameters.Clear();
        answer = answer.Trim();

        // The reply format is chosen by its first non-blank character: '{' is JSON, '<' is XML,
        // anything else is read as form pairs.
        if (answer.StartsWith("{")) {
          jsonParser.c();
          jsonParser.A(true);
          jsonParser.f("StringProcessingOptions=3");
          jsonParser.N(answer);
          jsonParser.Q("/");

          for (int ncount = 0; ncount < jsonParser.v(); ncount++) {
            jsonParser.Q(jsonParser.D() + "/" + jsonParser.M(ncount));
            string val = jsonParser.j();

            // JSON fields whose value type is NULL are skipped so they do not replace the token
            // with an empty value.
            if (!qd.yx(val, "NULL")) {
              string key = jsonParser.n();
              string value = jsonParser.I();
              parameters.Add(new lGa(key, value, false));
            }

            jsonParser.Q("/");
          }

        } else if (answer.StartsWith("<")) {

          xmlParser.R();
          xmlParser.u(true);
          xmlParser.yS("StringProcessingOptions=1");
          xmlParser.yE(answer);
          xmlParser.yu("/");

          for (int ncount = 0; ncount < xmlParser.A(); ncount++) {
            string key = xmlParser.ya(ncount);
            string value = xmlParser.yb(ncount);

            parameters.Add(new lGa(key, value, false));
          }

        } else {
          // create uri kvp pairs
          llP keys = new llP();
          llP values = new llP();
          qd.q(answer, keys, values, 3);

          for (int ncount = 0; ncount < keys.s(); ncount++) {
            parameters.Add(new lGa((string)keys.I(ncount), (string)values.I(ncount), false));
          }
        }

        // Parse for specific values
        for (int index = 0; index < parameters.s(); index++) {
          lGa NameValuePair = (lGa)parameters.I(index);

          if (!NameValuePair.M()) {
            string key = NameValuePair.Q().ToLower();

            // access_token (OAuth 2.0) and oauth_token (OAuth 1.0) both fill the token; a later
            // field with either name overrides an earlier one.
            if (key.Equals("oauth_token") || key.Equals("access_token")) {
              yy(NameValuePair.s());

            } else if (key.Equals("oauth_token_secret")) {
              yF(NameValuePair.s());
            }
          }
        }

      } catch (System.Exception x1) {
        // A request failure takes precedence over a parse failure; a parse error is reported only
        // when the request itself succeeded.
        if (excep == null) {
          if (x1 is kU) {
            excep = (kU)x1;

          } else {
            excep = new kU("", qd.bC(x1), x1);
          }
        }
      }

      // Report the error with any details found in the response.
      if (excep != null) {
        // tag our exception types specific to where they occurred
        string server_msg = "";
        string url = "";
        string err = "";

        if (noHeaders) {
          for (int index = 0; index < parameters.s(); index++) {
            lGa NameValuePair = (lGa)parameters.I(index);

            if (NameValuePair.M())
              continue;

            string msg_name = NameValuePair.Q().ToLower();
            string msg_val = NameValuePair.s();

            if (qd.Ft(msg_val))
              continue;

            // Field names are matched by substring in this order, so "error_description" counts as
            // a message, not an error code, and "error_uri" as a URL.
            if ((msg_name.Contains("description")) || (msg_name.Contains("message"))) {
              server_msg = server_msg + (server_msg.Length == 0 ? "" : " ") + msg_val;

            } else if ((msg_name.Contains("uri")) || (msg_name.Contains("url")))
              url = url + (url.Length == 0 ? "" : " ") + msg_val;
            else if ((msg_name.Contains("error")) || (msg_name.Contains("code"))) {
              err = err + (err.Length == 0 ? "" : " ") + msg_val;
            }
          }
        }

        lmS.j(excep, err, server_msg, url);
      }
    }

    #endregion Private methods


    #region Public methods

    /// <summary>
    /// Sets single parameter value, and adds the parameter if it doesn't exist in collection.
    /// </summary>
    public void l(string key, string value) {
      // Only one key may exist
      int index = FindParameter(key, true);
      if (index >= 0) {
        ((lGa)parameters.I(index)).D(value);

      } else
        parameters.Add(new lGa(key, value));
    }

    /// <summary>
    /// SHA-256 hashing routine, returns the hash as a hex string
    /// </summary>
    public static string yj(string pwd) {
      string outline = "";
      try {
        // Hex digest of the UTF-8 bytes, two lowercase digits per byte, so a SHA-256 result is
        // always 64 characters; any failure yields an empty string rather than an exception.
        System.Security.Cryptography.SHA256Managed crypt = new System.Security.Cryptography.SHA256Managed();
        byte[] crypto = crypt.ComputeHash(System.Text.Encoding.UTF8.GetBytes(pwd), 0, System.Text.Encoding.UTF8.GetByteCount(pwd));

        // crypto is a byte array
        // convert each byte into hexstring characters
        lYJ hashsg = new lYJ();

        for (int ncount = 0; ncount < crypto.Length; ncount++) {
          string str = crypto[ncount].ToString("x2");

          if (str.Length == 1)
            hashsg.Fm('0');

          hashsg.Fm(str);
        }
        outline = hashsg.ToString();

      } catch (System.Exception) {
        outline = "";
      }

      return outline;
    }

    /// <summary>
    /// Perform the OAuth token authentication
    /// </summary>
    public void H(string url, string code, string rtoken, bool applyHash, bool useBasicAuthorizationHeader, bool addCredentialsToBody, llb headers, llb extParams, llb outgoingParams) {
      Yt client = GetConnection(mapping, connection);

      // These names are passed to the connection before the request is sent, so the credentials
      // and codes this call carries are listed there.
      client.bF().Add("client_secret");
      client.bF().Add("refresh_token");
      client.bF().Add("code");
      // The assertion name must be set with yw before this call when an assertion is used, since
      // it is both listed here and used as the parameter key below.
      client.bF().Add(assertionParamName);
      client.yq(true);
      client.Fi(logger);

      // Allow OAuth Setup to find these values
      if (!client.bb().Contains("access_token")) {
        client.bb().Add("access_token");
      }

      if (!client.bb().Contains("refresh_token")) {
        client.bb().Add("refresh_token");
      }

      client.yR(true);

      lO strm = new lO(client);

      if (useBasicAuthorizationHeader) {
        // Basic credentials are "clientId:clientSecret" in Base64; when this header is used, no
        // client credentials are put in the body below.
        client.yb("Basic " + qd.ba(clientId + ":" + clientSecret));
      }

      strm.A(new lmI());

      if (!qd.Ft(postData)) {
        strm.I(postData);
        client.yH(postContentType);
      }

      if (headers != null) {
        var en = headers.l();
        while (en.Yr()) {
          string name = en.YL().ToString();
          client.O(name, headers.v(name).ToString());
        }
      }

      if (qd.Ft(url)) {
        throw lGw.T("OAuthException", "No access token URL specified.", new object[0]);
      }

      if (oauthVersion == 1) {
        if (!qd.Ft(code)) {
          AddParameter("oauth_verifier", code);
        }

        if (qd.Ft(clientId)) {
          throw lGw.T("OAuthException", "No client Id specified in ClientId property.", new object[0]);
        }

        if (qd.Ft(clientSecret)) {
          throw lGw.T("OAuthException", "No client secret specified in ClientSecret property.", new object[0]);
        }

      } else if (oauthVersion == 2) {
        var ss = new lYJ();

        // An assertion replaces the client secret unless includeClientCredentials asks for both.
        if (this.useClientAssertion || this.useJwtBearer) {
          AddParameter(assertionParamName, assertionValue);

          if (includeClientCredentials) {
            AddParameter("client_id", clientId);
            AddParameter("client_secret", clientSecret);
          }
        }

        if (this.useJwtBearer) {
          AddParameter("grant_type", "urn:ietf:params:oauth:grant-type:jwt-bearer");

        } else {

          // The implicit grant returns its token in the redirect, so no token request is valid for
          // it.
          if (this.grantType == 2) // !!! implicit
            throw lGw.T("OAuthException", "Invalid authorization grant type.", new object[0]);

          if (this.grantType == 0) {
            if (qd.Ft(code))
              throw lGw.T("OAuthException", "No AuthorizationCode specified.", new object[0]);
          }

          // client credentials in the body - either the secret or the Id-Hash
          if (!useBasicAuthorizationHeader) {
            if (addCredentialsToBody) {
              AddParameter("client_id", clientId);
              // With applyHash the secret is never sent; a hash of "secret|code" goes instead, and
              // for refresh the hash of "secret|refreshToken" is added further down.
              if (applyHash) {
                if (this.grantType != 4) // refresh 
                  AddParameter("hash", yj(clientSecret + "|" + code));
              } else {
                if (!this.useClientAssertion)
                  AddParameter("client_secret", clientSecret);
              }
            }
          }

          // Refresh and SAML grants carry a refresh token or assertion instead of a code; all
          // other grants send the code even when it is empty.
          if ((this.grantType == 4) || (this.grantType == 6) || (this.grantType == 7)) {
            // code is not required.

          } else {
            AddParameter("code", code);

            if (this.useRedirectUri) {
              if (qd.Ft(callbackUrl)) {
                // With no callback set, the out-of-band redirect value is sent as the default.
                AddParameter("redirect_uri", "urn:ietf:wg:oauth:2.0:oob"); // default

              } else {
                AddParameter("redirect_uri", callbackUrl);
              }
            }

            // If a code_verifier is being used apply it to the request
            if (!qd.Ft(codeVerifier)) {
              AddParameter("code_verifier", codeVerifier);
            }
          }

          // A refresh token is required for a refresh operation
          if (this.grantType == 4) {
            if (qd.Ft(rtoken)) {
              throw lGw.T("OAuthException", "RefreshToken is required to refresh the access token.", new object[0]);
            }

            AddParameter("refresh_token", rtoken);

            if (applyHash) {
              AddParameter("hash", yj(clientSecret + "|" + rtoken));
            }
          }

          // When sendGrantType is off no grant_type is sent, and for the SAML grants no assertion
          // is sent either, since it is added only here.
          if(yS()) {
            switch (this.grantType) {
              case 0: // AuthorizationCode - !!web!!
                AddParameter("grant_type", "authorization_code");
                break;

              case 1: // Password - !!SetupUI!!
                AddParameter("grant_type", "password");
                break;

              case 3: // client-credentials - !!client!
                AddParameter("grant_type", "client_credentials");
                break;

              case 4: // refresh
                AddParameter("grant_type", "refresh_token");
                break;

              case 5: // web-server
                AddParameter("type", "web_server");
                break;

              case 6: { // SAML v1
                  AddParameter("grant_type", "urn:ietf:params:oauth:grant-type:saml1_1-bearer");
                  // The SAML assertion is the given code, or the mapping's "verifier" setting when
                  // the code is empty.
                  string mcode = qd.yq(code, mapping.Fb("verifier"));
                  AddParameter("assertion", mcode);
                }
                break;

              case 7: // SAML v2 - assertion
                {
                  AddParameter("grant_type", "urn:ietf:params:oauth:grant-type:saml2-bearer");
                  string mcode = qd.yq(code, mapping.Fb("verifier"));
                  AddParameter("assertion", mcode);
                }
                break;
            }
          }
        }

        // Append the additional URL parameters - request parameters we need to send with the id token
        List<string> rm = new List<string>();

        for (int index = 0; index < parameters.s(); index++) {
          lGa NameValuePair = (lGa)parameters.I(index);
          if (NameValuePair.M()) {
            // The lookup key is the encoded name, so an outgoing override must be keyed by its
            // encoded form to replace the parameter's value.
            string key = Encode(NameValuePair.Q(), oauthVersion);

            ss.Fm(key);
            ss.Fm('=');

            string value;
            // Override values are used exactly as given, without encoding, and are recorded so the
            // loop below does not send them a second time.
            if (outgoingParams.ContainsKey(key)) {
              value = (string)outgoingParams.v(key);
              rm.Add(key);

            } else {
              value = Encode(NameValuePair.s(), oauthVersion);
            }

            ss.Fm(value);
            ss.Fm('&');
          }
        }

        // Additional body parameters not added yet

        var en2 = outgoingParams.l();
        while (en2.Yr()) {
          string wp1 = (string)en2.YL();

          // Resolve duplicates (already added)
          if (!rm.Contains(wp1)) {
            ss.Fm(wp1);
            ss.Fm('=').Fm(outgoingParams.v(wp1));
            ss.Fm('&');
          }
        }

        // Drops the trailing '&'; an empty body is still set so a POST goes out without leftover
        // data.
        if (ss.X() > 0) {
          strm.I(lle.n(ss, 0, ss.X() - 1));
        } else {
          strm.I("");
        }

        client.yH("application/x-www-form-urlencoded");
      }

      try {
        SendRequest(url, client, strm);

      } finally {
        streamResult = strm.M();

        // The Authorization header is cleared after a client-credentials request so the Basic
        // credentials are not reused on this connection.
        if (this.grantType == 3) // client
          client.yb("");

        strm.B();
      }
    }

    /// <summary>
    /// Builds our auth header or name value pairs or plaintext.
    /// </summary>
    public string j(string m, string url) {
      // Populate result string...
      lYJ ost = new lYJ();

      // Query format appends the authorization to the URL, adding '?' or '&' depending on whether
      // a query already exists.
      if ((authFormat == 1) && (!qd.Ft(url))) {
        ost.Fm(url);
        ost.Fm((url.IndexOf('?') < 0 ? '?' : '&'));
      }

      // Generate OAuth Authorization header or name value pairs for body
      if (oauthVersion == 1) { // in oauth version 1.x we sign the request
        ost.Fm(BuildAuthorization(m, url, authFormat));

      } else if (oauthVersion == 2) {

        if (authFormat == 1) { // query parameter
          ost.Fm("access_token=");
          ost.Fm(Encode(token, oauthVersion));

        } else if (authFormat == 0) {
          if (bearerLocation == 0) { // auth header
            // Bearer header format throws away the URL prefix, so the result is only "Bearer
            // token".
            ost = new lYJ();
            ost.Fm("Bearer ");
            ost.Fm(token);
          }
        }
      }

      string retVal = ost.ToString();
      return retVal;
    }

    /// <summary>
    /// Obtain a oauth_token from the server. WARNING: ATTEMPTING TO OBTAIN
    ///  RESOURCES THAT YOU DO NOT OWN IS A VIOLATION OF THE OAUTH
    ///  PROTOCOL AND IS CONSIDERED UNETHICAL AND POSSIBLY ILLEGAL.
    /// </summary>
    public void yg(string url) {
      if (qd.Ft(clientId))
        throw lGw.T("OAuthException", "No client Id specified in ClientId property.", new object[0]);

      if (qd.Ft(clientSecret))
        throw lGw.T("OAuthException", "No client secret specified in ClientSecret property.", new object[0]);

      if (qd.Ft(url))
        throw lGw.T("OAuthException", "No request token URL specified.", new object[0]);

      // With no callback set, "oob" is sent, asking for out-of-band verification.
      if (qd.Ft(callbackUrl)) {
        AddParameter("oauth_callback", "oob");
      } else {
        AddParameter("oauth_callback", callbackUrl);
      }

      Yt client = GetConnection(mapping, connection);
      client.Fi(logger);
      lO strm = new lO(client);
      strm.A(new lmI());

      try {
        SendRequest(url, client, strm);

      } finally {
        streamResult = strm.M();
        strm.B();
      }
    }

    /// <summary>
    /// Build the request URL based on any additional parameters sent -
    ///  This method's intent is to call the authorization server's authorization url
    /// 
    /// Build correct response_type for the request based on response_type variable
    ///  Following style of Spring:
    ///   response_type option, where option = code, token or client_credentials mapping
    ///
    ///   Simply scan the parameters to see if there are additional token parameters so we can preserve
    ///   those elsewhere.
    /// </summary>
    public string K(string url, llb pars) {
      if (qd.Ft(url)) {
        throw lGw.T("OAuthException", "No authorization URL specified.", new object[0]);
      }

      lYJ ost = new lYJ();
      ost.Fm(url);
      ost.Fm(url.IndexOf('?') < 0 ? '?' : '&');

      // When the caller gives any parameters, only those are sent; the client id, response_type
      // and PKCE values are then never added.
      if (pars.I() > 0) {
        var en = pars.l();
        while (en.Yr()) {
          object name = en.YL();
          string val = (string)pars.v(name);

          // A value of "fromresponse" for token or oauth_token is replaced with the token kept
          // from the last reply.
          if ((name.Equals("token") || name.Equals("oauth_token")) && val.Equals("fromresponse")) {
            // We may have gone through the back door
            val = token;
          }

          ost.Fm(name + "=");
          ost.Fm(Encode(val, oauthVersion));
          ost.Fm('&');
        }

      } else if (oauthVersion == 1) {
        if (qd.Ft(token)) {
          throw lGw.T("OAuthException", "No token specified in Token property.", new object[0]);
        }

        ost.Fm("oauth_token=");
        ost.Fm(Encode(token, oauthVersion));

      } else if (oauthVersion == 2) {
        if (qd.Ft(clientId)) {
          throw lGw.T("OAuthException", "No client Id specified in ClientId property.", new object[0]);
        }

        // Only the code, implicit and web-server grants use the authorization URL; code asks for
        // "code", the other two for "token".
        if (!((this.grantType == 0) || (this.grantType == 2) || (this.grantType == 5))) {
          throw lGw.T("OAuthException", "Invalid authorization grant type.", new object[0]);
        }

        AddParameter("client_id", clientId);
        AddParameter("response_type", (this.grantType == 0 ? "code" : "token"));

        if (this.useRedirectUri) {
          if (qd.Ft(callbackUrl)) {
            AddParameter("redirect_uri", "urn:ietf:wg:oauth:2.0:oob"); // default

          } else {
            AddParameter("redirect_uri", callbackUrl);
          }
        }

        // PKCE challenge parameters are sent only when a challenge was set; the method defaults to
        // S256.
        if (!qd.Ft(codeChallenge)) {
          AddParameter("code_challenge", codeChallenge);
          AddParameter("code_challenge_method", codeChallengeMethod);
        }

        for (int index = 0; index < parameters.s(); index++) {
          lGa NameValuePair = (lGa)parameters.I(index);

          if (NameValuePair.M()) {
            ost.Fm(Encode(NameValuePair.Q(), oauthVersion));
            ost.Fm('=');
            ost.Fm(Encode(NameValuePair.s(), oauthVersion));
            ost.Fm('&');
          }
        }
      }

      // get rid of extra ampersand.
      if (ost.ToString().EndsWith("&"))
        ost.e(ost.X() - 1);

      string retVal = ost.ToString();
      return retVal;
    }

    /// <summary>
    /// Force execute grant_type=password - !connection only
    /// </summary>
    public void H(string url, string username, string password, string scope, llb headers, bool useBasicAuthorizationHeader) {
      // clear mapping for future passwords
      y("password", null);
      y("user", null);

      Yt client = GetConnection(mapping, connection);
      client.Fi(logger);

      client.bF().Add("client_id");
      client.bF().Add("client_secret");

      client.yq(true);

      // Allow OAuth Setup to find these values
      if (!client.bb().Contains("access_token")) {
        client.bb().Add("access_token");
      }

      if (!client.bb().Contains("refresh_token")) {
        client.bb().Add("refresh_token");
      }

      client.yR(true);

      lO strm = new lO(client);

      lYJ parms = new lYJ();

      // A non-empty scope already in the extra parameters wins over the scope argument; otherwise
      // the argument is sent as the scope.
      bool hasScope = headers != null && headers.ContainsKey("scope") && !qd.Ft((string)headers.v("scope"));

      if (!qd.Ft(scope) && (!hasScope) && headers != null) {
        headers.K("scope", scope);
      }

      // Username and password are encoded the OAuth 2.0 way, the same as Encode with a version
      // other than 1.
      parms.Fm("grant_type=password").Fm("&username=" + qd.FS(username) + "&password=" + qd.FS(password));

      if (useBasicAuthorizationHeader) {
        client.yb("Basic " + qd.ba(clientId + ":" + clientSecret));

      } else {
        if (!qd.Ft(clientId)) {
          parms.Fm("&client_id=").Fm(qd.FS(clientId));
        }

        if (!qd.Ft(clientSecret)) {
          parms.Fm("&client_secret=").Fm(qd.FS(clientSecret));
        }
      }

      if (headers != null) {
        var en = headers.l();
        while (en.Yr()) {
          string name = (string)en.YL();
          parms.Fm("&" + name + "=" + qd.FS((string)headers.v(name)));
        }
      } else if (!qd.Ft(scope)) {
        parms.Fm("&scope=" + qd.FS(scope));
      }

      strm.I(parms.ToString());
      client.yH("application/x-www-form-urlencoded");

      try {
        SendRequest(url, client, strm);

      } finally {
        streamResult = strm.M();
        strm.B();
      }
    }

    /// <summary> Sets initial additional post data required by post type </summary>
    public void yi(string value) {
      postData = value;
    }

    public void yK(string value) {
      postContentType = value;
    }

    public void yd(bool value) {
      includeClientCredentials = value;
    }

    public void yw(string value) {
      assertionParamName = value;
    }

    public void yC(bool value) {
      this.useRedirectUri = value;
    }

    private Yt GetConnection(lJY _mapping, Yt _con) {
      Yt retVal;

      if (_con != null) {
        retVal = _con;

      } else {
        if (_mapping == null) {
          retVal = null;

        } else {
          // A pool key is set only when none exists, so a caller's own pool key is kept.
          if (_mapping.FE("connectionpoolkey") <= 0) {
            _mapping.gg("connectionpoolkey", "OAuthOputils");
          }

          retVal = new Yt(_mapping, logger);
        }
      }

      return retVal;
    }

    /// <summary>
    /// Version 1 uses OAuth 1.0 percent-encoding, any other version uses the OAuth 2.0 form
    /// encoding.
    /// </summary>
    private static string Encode(string s, int oauthVersion) {
      string retVal;

      if (oauthVersion == 1) {
        retVal = qd.FE(s);

      } else {
        retVal = qd.FS(s);
      }

      return retVal;
    }
  }

  #endregion
}
