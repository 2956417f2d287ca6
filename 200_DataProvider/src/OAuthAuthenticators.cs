/*
 * Obtains OAuth access tokens by several routes and hands them back to the request context.
 * OAuthSamlAuthenticator and OAuthTokenCommand start a token request through a nested step,
 * receive the token attributes back through Track, and can wrap the returned assertion in a SAML
 * 2.0 Response. OAuthAuthenticator and OAuthClientGrantHandler turn connection options and request
 * attributes, gathered by an AuthParamsBuilder, into parameters for an OAuth provider whose
 * OAuthSettingsBase flow validates them and dispatches them. MfaLoginAuthenticator runs a
 * multi-factor login over JSON, keeps the session cookie in a SessionCookieCache stored in the
 * connection's row cache, and then fetches a SAML response with that cookie.
 */
using System;

namespace DataProvider {
  /// <summary>
  /// Acts as the event sink for its own token request. RequestAccessToken must run first because it
  /// sets connection, which BuildSamlResponse reads when Track fires during a.Rf.
  /// </summary>
  internal class OAuthSamlAuthenticator : ISsoProvider, IEventSink
  {
    private string accessToken;
    private string refreshToken;
    private string expiresIn;
    private AttributeCollection2 parameters;
    private IDatabase connection;
    /// <summary>
    /// Only the constructor assigns this, and it sets it to true, so Track always passes the token
    /// through BuildSamlResponse.
    /// </summary>
    private readonly bool wrapAssertion;
    public OAuthSamlAuthenticator()
    {
      this.wrapAssertion = true;
    }

    /// <summary>
    /// Returns whatever accessToken holds after a.Rf returns. Track is the only writer, so the
    /// value comes from this call only if Rf invoked Track on this sink; otherwise it is the
    /// earlier value or null.
    /// </summary>
    public string RequestAccessToken(RequestContext a)
    {
      connection = (IDatabase) a.Lk("connection");
      // Passes on the parameters field when it is non-null and a.OR() otherwise, with this object
      // as the sink that receives the result.
      a.Rf((IIdentified) new OAuthSamlAuthenticator.TokenRequestStep(), this.parameters != null ? this.parameters : a.OR(), (IEventSink) this);

      string result = accessToken;

      return result;
    }

    /// <summary>
    /// Only the access token is rewritten here, so GetRefreshToken and GetExpiresIn return the raw
    /// attribute values while the access token may be a built SAML Response.
    /// </summary>
    public void Track(AttributeCollection2 a)
    {
      string c = a.Lf("oauthaccesstoken");
      this.accessToken = this.wrapAssertion ? this.BuildSamlResponse(c) : c;
      this.refreshToken = a.Lf("oauthrefreshtoken");
      this.expiresIn = a.Lf("expiresin");
    }

    public string GetRefreshToken()
    {
      string a = this.refreshToken;
      return a;
    }

    public string GetExpiresIn()
    {
      string a = this.expiresIn;
      return a;
    }

    /// <summary>
    /// The input passes through StringUtil.IE and is loaded into an XmlNavigator, which yields
    /// three values: the Issuer text, the Recipient on SubjectConfirmationData and the IssueInstant
    /// on the Assertion root. These become the Response's Issuer, Destination and IssueInstant. The
    /// assertion is embedded after a Success status, and the whole string goes through
    /// StringUtil.IO.
    /// </summary>
    private string BuildSamlResponse(string a)
    {
      string c = StringUtil.IE(a);

      XmlNavigator d = new XmlNavigator();
      d.A(true);
      d.Al(c);

      // Each z call moves the navigator, so every read below applies to the element selected just
      // before it.
      d.z("/Assertion/Issuer");
      string f = d.Y();

      d.z("/Assertion/Subject/SubjectConfirmation/SubjectConfirmationData");
      string g = GetAttributeValue(d, "Recipient");

      d.z("/Assertion");
      string i = OAuthSamlAuthenticator.GetAttributeValue(d, "IssueInstant");

      // j is the negation of the StringUtil.vO test on HTTPTestFile. When j is true the Response
      // ID is the fixed "_guid"; otherwise it is "_" followed by the value from StringUtil.H().
      bool j = !StringUtil.vO(this.connection.GetConnectionOption("HTTPTestFile"));
      string l = j ? "guid" : StringUtil.H();

      string n, o;
      // c, the processed assertion text, is inserted verbatim between the status block and the
      // closing Response tag.
      n = string.Concat(new string[] { "<samlp:Response ID=\"_", l, "\" Version=\"2.0\" IssueInstant=\"", i, "\" Destination=\"", g, "\" xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\"><Issuer xmlns=\"urn:oasis:names:tc:SAML:2.0:assertion\">", f, "</Issuer><samlp:Status><samlp:StatusCode Value=\"urn:oasis:names:tc:SAML:2.0:status:Success\"/></samlp:Status>", c, "</samlp:Response>" });
      o = StringUtil.IO(n);

      return o;
    }

    /// <summary>
    /// Walks index d from 0 while it is below a.A(), compares the wanted name with a.I(d) through
    /// StringUtil.tA, and returns a.U(d) for the first match. Returns the empty string when nothing
    /// matches.
    /// </summary>
    private static string GetAttributeValue(XmlNavigator a, string c)
    {
      int d = 0;

      while (d < a.A())
      {
        if (StringUtil.tA(c, a.I(d)))
          return a.U(d);

        ++d;
      }

      return "";
    }

    /// <summary>
    /// The step handed to a.Rf. Its Accept runs the shared OAuthAuthenticator path with a
    /// RefreshParamsBuilder, so that builder's grant_type and refresh-token handling applies.
    /// </summary>
    private sealed class TokenRequestStep : OAuthAuthenticator
    {
      public override void Accept(RequestContext a)
      {
        this.RunAuthentication(a, new RefreshParamsBuilder());
      }

      public TokenRequestStep()
      {
      }
    }
  }
  
  internal class OAuthAuthenticator : IIdentified
  {
    /// <summary>
    /// Builds the parameters before asking for the resource name. With RefreshParamsBuilder this
    /// order matters, because GetResourceName reads the context that BuildParams stores. The value
    /// i is then compared against scheme names to choose between the managed identity provider and
    /// the OAuth provider path.
    /// </summary>
    public void RunAuthentication(RequestContext a, AuthParamsBuilder c)
    {
      AttributeCollection2 d = c.BuildParams(a);
      IDatabase f = (IDatabase) a.Lk("connection");
      string g = this.GetResourceName(f, c);
      string i = f.GetConnectionOption("");

      // This branch only adds Resource and dispatches through a.Xu. None of the grant-type, prompt
      // or JWT handling below runs for it.
      if (StringUtil.tA(i, "AzureMSI"))
      {
        d.XP("Resource", g);
        a.Xu((IIdentified) new ManagedIdentityTokenProvider(), d);
      }
      else
      {
        // Both service principal schemes need the tenant option before anything else. The message
        // names the scheme value i and the tenant key.
        if ((StringUtil.tA("AzureServicePrincipal", i) || StringUtil.tA("AzureServicePrincipalCert", i)) && StringUtil.vO(f.GetConnectionOption(AzureOAuthProvider.AzureTenantKey)))
        {
          string s = "500";

          string[] q = new string[5];
          q[0] = "When connecting with ";
          q[1] = i;
          q[2] = " Authentication, the ";
          q[3] = AzureOAuthProvider.AzureTenantKey;
          q[4] = " must be specified!";

          throw new DetailedException(s, string.Concat(q));
        }

        // The grant type comes from the built parameters first and falls back to the
        // OAuthGrantType connection option.
        string j = d.Lf("GrantType");
        if (StringUtil.vO(j))
          j = f.GetConnectionOption("OAuthGrantType");

        // Any grant type other than REFRESH gets a lowercased param:prompt, with select_account as
        // the default. For example, a prompt of "Consent" is sent as "consent".
        if (!StringUtil.tA(j, "REFRESH"))
        {
          string l = d.Lf("prompt");

          if (StringUtil.vO(l))
            l = "select_account";

          d.XP("param:prompt", l.ToLower());
        }

        if (StringUtil.tA(j, "CLIENT") && StringUtil.vO(f.GetConnectionOption(AzureOAuthProvider.AzureTenantKey)))
          throw new DetailedException("", "When using CLIENT OAuthGrantType, the " + AzureOAuthProvider.AzureTenantKey + " must be specified!");

        AzureOAuthProvider n = new AzureOAuthProvider(g, d);

        // Client id and secret come from the builder unless the grant is CLIENT, SAML_1 or
        // password. AuthParamsBuilder returns null from both getters, and RefreshParamsBuilder
        // does not override them. For SAML_1 or password, GetOAuthClientId fills oauthclientid
        // only when neither the parameters nor the connection pass a value.
        if (StringUtil.vO(j) || !StringUtil.tA(j, "CLIENT") && !StringUtil.tA(j, "SAML_1") && !StringUtil.tA(j, "password"))
        {
          n.configuredClientId = c.GetClientId();
          n.configuredClientSecret = c.GetClientSecret();
        }
        else if ((StringUtil.tA(j, "SAML_1") || StringUtil.tA(j, "password")) && StringUtil.vO(d.Lf("oauthclientid")) && StringUtil.vO(f.GetConnectionOption("oauthclientid")))
          d.XP("oauthclientid", c.GetOAuthClientId());

        // The first argument to tX is one attribute. The second is the result of tX on
        // UseEvdeFenCallback with false as its fallback.
        n.isEvdeFenApp = StringUtil.tX(d.Lf("iscdataapp"), StringUtil.tX(d.Lf("UseEvdeFenCallback"), false));

        // For SAML_1, user and password are copied from the connection only where the parameters
        // lack them. SxU.l receives the completed set. Its result raises WSTrustAuth if it fails
        // the vO test; otherwise it passes through StringUtil.IO and becomes the verifier
        // parameter.
        if (StringUtil.tA(j, "SAML_1"))
        {
          if (StringUtil.vO(d.Lf("user")) && !StringUtil.vO(f.GetConnectionOption("user")))
            d.XP("user", f.GetConnectionOption("user"));

          if (StringUtil.vO(d.Lf("password")) && !StringUtil.vO(f.GetConnectionOption("password")))
            d.XP("password", f.GetConnectionOption("password"));

          string o = SxU.l(d, d, f);

          if (StringUtil.vO(o))
            throw new DetailedException("WSTrustAuth", "Failed to get ws-trust assertion.");

          d.XP("verifier", StringUtil.IO(o));
        }

        // These three time options are copied for every scheme on this path. In test mode
        // ApplyJwtClientAssertion reads OAuthJWTNotBeforeTime back from the parameters, so this
        // copy must come first.
        d.XP("OAuthJWTNotBeforeTime", f.GetConnectionOption("OAuthJWTNotBeforeTime"));
        d.XP("OAuthJWTIssuedAt", f.GetConnectionOption("OAuthJWTIssuedAt"));
        d.XP("OAuthJWTExpiration", f.GetConnectionOption("OAuthJWTExpiration"));

        // The JWT client assertion is added for the OAUTHJWT and certificate schemes. For the five
        // listed schemes it is added only when the extra option read here fails the vO test.
        if (StringUtil.tA(i, "OAUTHJWT") || StringUtil.tA(i, "AzureServicePrincipalCert") || (StringUtil.tm(new string[] { "AzureServicePrincipal", "AzureAd", "oauth", "auto", "AzureADOpenID" }, i) && !StringUtil.vO(f.GetConnectionOption(""))))
          OAuthAuthenticator.ApplyJwtClientAssertion(f, d);

        n.RunAuthorizationFlow(a, d);
      }
    }

    /// <summary>
    /// Fills every parameter a JWT bearer client assertion needs: algorithm, an x5t header from
    /// BuildJwtAssertion, the nbf, jti and sub claims, issuer, client id, assertion type, grant
    /// type and the token endpoint as audience. It throws for the CODE grant and when the tenant
    /// option is missing.
    /// </summary>
    private static void ApplyJwtClientAssertion(IDatabase a, AttributeCollection2 c)
    {
      // The issuer also serves as the sub claim and as client_id. StringUtil.tQ combines it from
      // OAuthJWTIssuer and oauthclientid.
      string d = StringUtil.tQ(a.GetConnectionOption("OAuthJWTIssuer"), a.GetConnectionOption("oauthclientid"));
      string f = a.GetConnectionOption("");
      // Test mode is on when either HTTPTestFile or GenerateHTTPTestFile fails the vO test. It
      // replaces the current time and the generated jti with fixed values.
      bool g = !StringUtil.vO(a.GetConnectionOption("HTTPTestFile")) || !StringUtil.vO(a.GetConnectionOption("GenerateHTTPTestFile"));

      c.XP("jwt_signature_algorithm", "RS256");
      c.XP("jwt_extraHeaderParams", "x5t");
      c.XP("jwt_extraHeaderParamsValue", AuthParamsBuilder.BuildJwtAssertion(a));

      string i = g ? c.Lf("OAuthJWTNotBeforeTime") : DateTimeParser.E().EF().ToString();

      // Claim names and values are parallel lists written by index with Ve. nbf, jti and sub must
      // keep the same index, 0, 1 and 2, in both lists.
      c.Ve("jwt_extraClaimParams", "nbf", 0);
      c.Ve("jwt_extraClaimParamsValue", i, 0);

      string j = g ? "offline-test-guid" : StringUtil.H();

      c.Ve("jwt_extraClaimParams", "jti", 1);
      c.Ve("jwt_extraClaimParamsValue", j, 1);

      c.Ve("jwt_extraClaimParams", "sub", 2);
      c.Ve("jwt_extraClaimParamsValue", d, 2);

      c.XP("jwt_assertion_name", "client_assertion");
      c.XP("jwt_cert_subject", StringUtil.tQ(a.GetConnectionOption("OAuthJWTSubject"), "*"));
      c.XP("jwt_issuer", d);
      c.XP("param:client_id", d);
      c.XP("param:client_assertion_type", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer");

      string l = StringUtil.tQ(c.Lf("GrantType"), a.GetConnectionOption("oauthgranttype"));
      // Client credentials is chosen for the CLIENT grant or for the three listed schemes. Any
      // other grant except CODE leaves param:grant_type untouched.
      if (StringUtil.tA(l, "CLIENT") || StringUtil.tm(new string[] { "AzureServicePrincipal", "AzureServicePrincipalCert", "OAuthJWT" }, f))
        c.XP("param:grant_type", "client_credentials");
      else if (StringUtil.tA(l, "CODE"))
        throw new DetailedException("300", "Azure AD certificate authentication is not supported for Authorization Code grant type. Set AuthScheme to AzureServicePrincipalCert to use certificate authentication with the Client Credentials grant type.");

      string n = a.GetConnectionOption(AzureOAuthProvider.AzureTenantKey);
      if (StringUtil.vO(n))
        throw new DetailedException("300", "When connecting with Azure AD Certificate Authentication, the AzureTenant must be specified!");

      string o = StringUtil.tQ(a.GetConnectionOption("AzureEnvironment"), "GLOBAL");
      // The endpoint version is 2 only when OAuthEndpointVersion matches "2.0". "1.0", an empty
      // value or anything else gives 1, which selects the token URL form used as the audience.
      int p = StringUtil.tA(c.Lf("OAuthEndpointVersion"), "2.0") ? 2 : 1;
      string q = OAuthUrlBuilder.BuildTokenUrl(o, n, p);

      c.XP("jwt_audience", q);
    }

    /// <summary>
    /// Virtual hook that defaults to the builder's own resource name.
    /// </summary>
    public virtual string GetResourceName(IDatabase a, AuthParamsBuilder c)
    {
      string d = c.GetResourceName();
      return d;
    }

    public virtual void Accept(RequestContext a)
    {
    }

    public string GetIdentifier()
    {
      string a = "";
      return a;
    }

    public OAuthAuthenticator()
    {
    }
  }
  
  /// <summary>
  /// Collects request attributes and connection-derived defaults into one attribute set. Subclasses
  /// override BuildParams and the credential getters, which all return null here.
  /// </summary>
  internal class AuthParamsBuilder
  {
    private static string[] errorDescriptionPaths;
    private static string[] errorCodePaths;
    /// <summary>
    /// Starts from a.OQ(), copies a.OR() into it through Uk with true, then runs ApplyDefaults on
    /// that same collection.
    /// </summary>
    public virtual AttributeCollection2 BuildParams(RequestContext a)
    {
      AttributeCollection2 f = a.OQ();
      StringUtil.Uk(a.OR(), f, true);
      AttributeCollection2 g = this.ApplyDefaults(a, f);
      return g;
    }

    /// <summary>
    /// The steps run in a fixed order: environment, connection properties, error paths, the SAML
    /// fallback that may set GrantType, then the OIDC scope check. The input collection is modified
    /// and returned, not copied.
    /// </summary>
    public virtual AttributeCollection2 ApplyDefaults(RequestContext a, AttributeCollection2 f)
    {
      IDatabase g = (IDatabase) a.Lk("connection");
      string i = StringUtil.tQ(g.GetConnectionOption("AzureEnvironment"), "GLOBAL");
      f.XP("AzureEnvironment", i);

      ConnectionHelper.BuildConnectionProperties(f, g);
      StringUtil.tV(f, AuthParamsBuilder.errorDescriptionPaths, AuthParamsBuilder.errorCodePaths);
      this.ApplySamlFallback(a, f);
      this.ValidateOidcScope(g, f);

      AttributeCollection2 j = f;
      return j;
    }

    public virtual string GetResourceName()
    {
      string a = null;
      return a;
    }

    public virtual string GetClientId()
    {
      string a = null;
      return a;
    }

    public virtual string GetClientSecret()
    {
      string a = null;
      return a;
    }

    public virtual string GetOAuthClientId()
    {
      string a = null;
      return a;
    }

    /// <summary>
    /// For the AzurePassword scheme, probes SxU.q with a separate collection holding the connection
    /// properties and user. On true, GrantType becomes saml_1 and the probe's output collection is
    /// merged into f through Uk with false; otherwise GrantType becomes password. Other schemes
    /// leave f unchanged.
    /// </summary>
    public void ApplySamlFallback(RequestContext a, AttributeCollection2 f)
    {
      IDatabase g = (IDatabase) a.Lk("connection");

      if (StringUtil.tA(g.GetConnectionOption(""), "AzurePassword"))
      {
        AttributeCollection2 i = a.OQ();
        AttributeCollection2 j = a.OQ();

        ConnectionHelper.BuildConnectionProperties(j, g);
        j.XP("user", g.GetConnectionOption("user"));

        if (SxU.q(j, i, g))
        {
          f.XP("GrantType", "saml_1");
          StringUtil.Uk(i, f, false);
        }
        else
          f.XP("GrantType", "password");
      }
    }

    public void ValidateOidcScope(IDatabase a, AttributeCollection2 f)
    {
      string g = StringUtil.tQ(f.Lf(""), a.GetConnectionOption(""));
      bool i = StringUtil.tF(f.Lf("UseOIDCProtocol"), false);

      // && binds tighter than ||, so AzureADOpenID always qualifies, while AzureAD qualifies only
      // when tF reads UseOIDCProtocol as true.
      if (StringUtil.tA(g, "AzureADOpenID") || StringUtil.tA(g, "AzureAD") && i)
      {
        if (StringUtil.vO(a.GetConnectionOption(AzureOAuthProvider.AzureTenantKey)))
          throw new DetailedException("300", "When connecting using the AzureAD OpenID Authentication, the AzureTenant must be specified!");

        string j = a.GetConnectionOption("scope");

        // The scope falls back through tQ to "openid offline_access", and the endpoint version is
        // forced to 2.0.
        f.XP("scope", StringUtil.tQ(j, "openid offline_access"));
        f.XP("oauthendpointversion", "2.0");
      }
    }

    /// <summary>
    /// Reads the certificate type, certificate, password and subject; the subject is combined with
    /// "*" by tQ. Throws a scheme-specific message when the certificate value fails the vO test.
    /// Otherwise it feeds the values to a CertificateSigner and passes its p() result through xI,
    /// vZ and Ik in that order.
    /// </summary>
    public static string BuildJwtAssertion(IDatabase a)
    {
      int f = StringUtil.xA(a.GetConnectionOption("OAuthJWTCertType"));
      string g = a.GetConnectionOption("");
      string i = a.GetConnectionOption("OAuthJWTCertPassword");
      string j = StringUtil.tQ(a.GetConnectionOption("OAuthJWTSubject"), "*");

      if (StringUtil.vO(g))
      {
        if (StringUtil.tA(a.GetConnectionOption(""), "AzureServicePrincipalCert"))
          throw new DetailedException("300", "The OAuthJWTCert connection property is required to connect with the AzureServicePrincipalCert auth scheme.");

        throw new DetailedException("300", "To connect with Azure AD Certificate Authentication, JWT connection properties are required.");
      }

      string result = null;
      CertificateSigner l = new CertificateSigner((CertificateSource) null, new object());
      l.H(2);
      l.U(f, g, i, j);
      result = l.p();

      string n = StringUtil.Ik(StringUtil.vZ(StringUtil.xI(result)));

      string o = n;
      return o;
    }
    public AuthParamsBuilder()
    {
    }

    /// <summary>
    /// These JSON paths are handed to tV in ApplyDefaults on every build.
    /// </summary>
    static AuthParamsBuilder()
    {
      AuthParamsBuilder.errorDescriptionPaths = new string[1]{ "/json/error_description" };
      AuthParamsBuilder.errorCodePaths = new string[1]{ "/json/error_codes" };
    }
  }

  /// <summary>
  /// Adds refresh-token or SAML token-type parameters on top of the base set and remembers the
  /// request context for GetResourceName.
  /// </summary>
  internal class RefreshParamsBuilder : AuthParamsBuilder
  {
    private RequestContext context;

    public override AttributeCollection2 BuildParams(RequestContext a)
    {
      // Stored before the base build so that GetResourceName, which RunAuthentication calls after
      // BuildParams, can read it. Calling GetResourceName first would dereference a null context.
      this.context = a;

      AttributeCollection2 f = base.BuildParams(a);
      string g = f.Lf("grant_type");

      // A REFRESH grant_type needs refresh_token or oauthrefreshtoken, combined with tQ, and
      // throws the Core error when the result fails the vO test. Any other grant type requests the
      // SAML 2 token type instead.
      if (StringUtil.tA(g, "REFRESH"))
      {
        string i = StringUtil.tQ(f.Lf("refresh_token"), f.Lf("oauthrefreshtoken"));

        if (StringUtil.vO(i))
        {
          throw new DetailedException("Core", "Refresh token is required when grant_type is refresh_token.");
        }

        f.XP("param:refresh_token", i);
      }
      else
      {
        f.XP("param:requested_token_type", "urn:ietf:params:oauth:token-type:saml2");
      }

      AttributeCollection2 j = f;
      return j;
    }

    /// <summary>
    /// A DetailedException while looking up Resource yields null instead of failing the
    /// authentication.
    /// </summary>
    public override string GetResourceName()
    {
      try
      {
        return this.context.La("Resource");
      }
      catch (DetailedException)
      {
        return null;
      }
    }

    public RefreshParamsBuilder()
    {
    }
  }

  
  /// <summary>
  /// Runs one OAuthSamlAuthenticator request and publishes its access token, refresh token and
  /// expiry into a.OV() before calling a.Oh().
  /// </summary>
  internal class OAuthTokenCommand : IIdentified
  {
    private readonly bool useShortExpiry;
    public OAuthTokenCommand(bool a)
    {
      this.useShortExpiry = a;
    }

    public void Accept(RequestContext a)
    {
      OAuthSamlAuthenticator c = new OAuthSamlAuthenticator();
      string d = c.RequestAccessToken(a);

      a.OV().XP("oauthaccesstoken", d);
      a.OV().XP("oauthrefreshtoken", c.GetRefreshToken());

      string f = c.GetExpiresIn();
      // When useShortExpiry is set at construction, the published expiresin is replaced by the
      // fixed "300", whatever the token response held.
      if (this.useShortExpiry)
      {
        f = "300";
      }

      a.OV().XP("expiresin", f);
      a.Oh();
    }

    public string GetIdentifier()
    {
      string a = null;
      return a;
    }
  }

  /// <summary>
  /// Client-grant counterpart of OAuthAuthenticator. It has no scheme branching, JWT or SAML steps,
  /// and it ends in RunRequestTokenFlow rather than RunAuthorizationFlow.
  /// </summary>
  internal class OAuthClientGrantHandler : IIdentified
  {
    public void RunAuthentication(RequestContext a, AuthParamsBuilder c)
    {
      AttributeCollection2 d = c.BuildParams(a);
      IDatabase f = (IDatabase) a.Lk("connection");

      AzureOAuthProvider g = new AzureOAuthProvider(this.GetResourceName(f, c), d);

      // Builder credentials are used unless the OAuthGrantType connection option is CLIENT. Only
      // the connection option is consulted here, not a GrantType parameter.
      if (StringUtil.vO(f.GetConnectionOption("OAuthGrantType")) || !StringUtil.tA(f.GetConnectionOption("OAuthGrantType"), "CLIENT"))
      {
        g.configuredClientId = c.GetClientId();
        g.configuredClientSecret = c.GetClientSecret();
      }

      g.isEvdeFenApp = StringUtil.tX(d.Lf("iscdataapp"), StringUtil.tX(d.Lf("UseEvdeFenCallback"), false));

      // The prompt is set here for every grant type, lowercased, with select_account as the
      // default.
      string i = d.Lf("prompt");
      if (StringUtil.vO(i))
        i = "select_account";

      d.XP("param:prompt", i.ToLower());

      g.RunRequestTokenFlow(a, d);
    }

    public virtual string GetResourceName(IDatabase a, AuthParamsBuilder c)
    {
      string d = c.GetResourceName();
      return d;
    }

    public virtual void Accept(RequestContext a)
    {
    }

    public string GetIdentifier()
    {
      string a = "";
      return a;
    }

    public OAuthClientGrantHandler()
    {
    }
  }
   
  /// <summary>
  /// Its Accept runs the client-grant path with a RefreshParamsBuilder.
  /// </summary>
  internal class ClientGrantAuthenticator : OAuthClientGrantHandler, IIdentified
  {
    public override void Accept(RequestContext a)
    {
      this.RunAuthentication(a, new RefreshParamsBuilder());
    }

    public ClientGrantAuthenticator()
    {
    }
  }
  
  /// <summary>
  /// Logs in through a JSON StartAuthentication and AdvanceAuthentication exchange, answering
  /// password, passcode or out-of-band challenges, then uses the session cookie to fetch a SAML
  /// response. The cookie cache lives in the connection's row cache between calls, so a cookie that
  /// ClearIfExpired keeps skips the login.
  /// </summary>
  internal class MfaLoginAuthenticator : ISsoProvider
  {
    /// <summary>
    /// Static, so every instance passes the same lock object to StringUtil.C while polling.
    /// </summary>
    private static object pollLock = new object();
    private ConnectionContext connection;
    private SessionCookieCache tokenCache;
    public MfaLoginAuthenticator()
    {
    }

    public string RequestAccessToken(RequestContext a)
    {
      this.connection = (ConnectionContext) a.Lk("connection");
      ICacheEntry d = this.connection.GetRowCache2();
      // May be null on the first call. It is created below and stored back only after the SAML
      // fetch, so a failure before Store leaves a newly created cache unsaved.
      this.tokenCache = (SessionCookieCache) d.Fetch("CyberArkToken");

      ConnectionSettings2 f = new ConnectionSettings2((IDatabase) this.connection);
      string i = f.GetLoginUrl(SsoScheme.CyberArk);
      string l = f.GetUserName();
      string n = f.GetPassword();
      string o = f.GetValue("MFAType");
      string p = f.GetMfaPassCode();
      // MFATimeout, with 60 as the tk fallback argument, is floored at 0 and multiplied by 1000.
      // For example, 30 gives 30000 and -5 gives 0.
      long q = System.Math.Max(StringUtil.tk(f.GetValue("MFATimeout"), 60), 0) * 1000L;

      if (StringUtil.vO(i))
      {
        string ae = "CyberArk";
        string af = "'{0}' connection property is required.";

        object[] ac = new object[1];
        ac[0] = "SSOLoginUrl";

        throw ErrorMessages.CreateError(ae, af, ac);
      }

      if (StringUtil.vO(l))
      {
        string ag = "CyberArk";
        string ah = "'{0}' connection property is required.";

        object[] ac = new object[1];
        ac[0] = "user";

        throw ErrorMessages.CreateError(ag, ah, ac);
      }

      UrlParts t;

      try
      {
        t = new UrlParts(i);
      }
      catch (System.Exception u)
      {
        throw new ParseException(u);
      }

      // Only the scheme and authority are kept, as the base for the JSON API calls and the cache.
      string w = t.GetScheme() + "://" + t.GetAuthority();
      if (this.tokenCache == null)
        this.tokenCache = new SessionCookieCache(this.connection, w);

      // ClearIfExpired returns true when there is no cookie or it is past its adjusted expiry.
      // Only then does the full login run.
      if (this.tokenCache.ClearIfExpired())
      {
        this.Authenticate(w, l, n, o, p, q);
      }

      string z = this.FetchSamlResponse(i);

      d.Store("CyberArkToken", (IResettable) this.tokenCache);

      string aa = z;
      return aa;
    }

    /// <summary>
    /// Starts a session, then handles each challenge in order. A mechanism named UP is answered
    /// with the password. Otherwise the chosen mechanism is answered with the passcode or run out
    /// of band with polling. A challenge offering neither raises an error.
    /// </summary>
    private void Authenticate(string a, string d, string f, string i, string l, long n)
    {
      JsonDocument o = this.StartAuthentication(a, d);

      string p = MfaLoginAuthenticator.GetJsonValue(o, "$['Result']['TenantId']");
      string q = MfaLoginAuthenticator.GetJsonValue(o, "$['Result']['SessionId']");

      o.l("$['Result']['Challenges']");
      int t = o.P();

      for (int u = 0; u < t; ++u)
      {
        string w = null;
        string z = null;
        string aa = null;

        o.l("$['Result']['Challenges'][" + u + "]['Mechanisms']");
        int ab = o.P();

        for (int ac = 0; ac < ab; ++ac)
        {
          JsonDocument @as = o;
          object[] aq = new object[5];
          aq[0] = "$['Result']['Challenges'][";
          aq[1] = u;
          aq[2] = "]['Mechanisms'][";
          aq[3] = ac;
          aq[4] = "]['Name']";
          string ae = MfaLoginAuthenticator.GetJsonValue(@as, string.Concat(aq));
          JsonDocument at = o;
          aq = new object[5];
          aq[0] = "$['Result']['Challenges'][";
          aq[1] = u;
          aq[2] = "]['Mechanisms'][";
          aq[3] = ac;
          aq[4] = "]['MechanismId']";
          string af = MfaLoginAuthenticator.GetJsonValue(at, string.Concat(aq));

          // The vO fallback takes the first non-UP mechanism, and any later one whose name matches
          // MFAType replaces it, so among several matches the last one wins.
          if (StringUtil.tA(ae, "UP"))
            w = af;
          else if (StringUtil.tA(ae, i) || StringUtil.vO(aa))
          {
            aa = af;
            z = ae;
          }
        }

        if (w != null)
        {
          this.AdvanceAuthentication(a, "Answer", f, w, q, p);
        }
        else if (aa != null)
        {
          // A passcode failure is logged and the whole login restarts with a null passcode, so the
          // retry goes out of band. The return stops this loop from continuing with the old
          // session.
          if (!StringUtil.vO(l))
          {
            try
            {
              this.AdvanceAuthentication(a, "Answer", l, aa, q, p);
            }
            catch (System.Exception ag)
            {
              this.connection.GetEventLog().bV(1, LogEntry.AuthLog, ag);
              this.Authenticate(a, d, f, i, null, n);
              return;
            }
          }
          else
          {
            this.connection.GetEventLog().a(2, LogEntry.AuthLog, StringUtil.ro("Initiating out-of-band mechanism '{0}'.", z), new object[0]);

            // At least one poll runs even with a timeout of 0, because the deadline check follows
            // the do block. Success is a Poll summary of StartNextChallenge or a cookie captured
            // by SendRequest. ClearIfExpired already nulled the cookie, so any cookie seen here
            // came from this login.
            bool ah = false;

            this.AdvanceAuthentication(a, "StartOOB", null, aa, q, p);

            this.connection.WriteLog(2, LogEntry.AuthLog, "Polling API until the challenge is completed through user interaction or the value specified for MFATimeout is exceeded.", new object[0]);

            // The deadline is Clock.r() plus the scaled timeout. Each iteration passes 5000 and
            // the shared lock to StringUtil.C before it polls.
            long ai = Clock.r() + n;
            int aj = 5000;

            do
            {
              StringUtil.C(MfaLoginAuthenticator.pollLock, aj);
              string ak = this.AdvanceAuthentication(a, "Poll", null, aa, q, p);

              if (StringUtil.tA(ak, "StartNextChallenge") || this.tokenCache.GetCookie() != null)
              {
                ah = true;
                break;
              }
            }
            while (Clock.r() < ai);

            if (!ah)
              throw ErrorMessages.CreateError("CyberArk", "Failed to authenticate with specified MFAType.", new object[0]);
          }
        }
        else
          throw ErrorMessages.CreateError("CyberArk", "Failed to resolve a supported mechanism for a challenge. Verify mechanisms enabled for all configured challenges. If you have configured MFA, specify the name of the enabled mechanism as the value of MFAType.", new object[0]);
      }
    }

    /// <summary>
    /// Posts Version 1.0 and the user name. ParseResponse throws unless the success check passes.
    /// </summary>
    private JsonDocument StartAuthentication(string a, string d)
    {
      HttpRequest2 f = MfaLoginAuthenticator.CreateSession(this.connection);

      f.SetUrl(a + "/Security/StartAuthentication");

      JsonBody i = new JsonBody();
      i.U("$['json']['Version']", "1.0", JsonNodeKind.c);
      i.U("$['json']['User']", d, JsonNodeKind.c);

      string l = MfaLoginAuthenticator.SendRequest(this.connection, f, "POST", i.ToString(), this.tokenCache);
      JsonDocument n = MfaLoginAuthenticator.ParseResponse(l);

      return n;
    }

    /// <summary>
    /// Answer is sent only when f fails the vO test, so StartOOB and Poll send just the action, the
    /// mechanism, session and tenant ids, and PersistentLogin. Returns the Result Summary, or null
    /// when it is absent.
    /// </summary>
    private string AdvanceAuthentication(string a, string d, string f, string i, string l, string n)
    {
      HttpRequest2 o = MfaLoginAuthenticator.CreateSession(this.connection);

      o.SetUrl(a + "/Security/AdvanceAuthentication");

      JsonBody p = new JsonBody();
      p.U("$['json']['Action']", d, JsonNodeKind.c);

      if (!StringUtil.vO(f))
        p.U("$['json']['Answer']", f, JsonNodeKind.c);

      p.U("$['json']['MechanismId']", i, JsonNodeKind.c);
      p.U("$['json']['SessionId']", l, JsonNodeKind.c);
      p.U("$['json']['TenantId']", n, JsonNodeKind.c);
      p.U("$['json']['PersistentLogin']", StringUtil.vI(true), JsonNodeKind.I);

      string q = MfaLoginAuthenticator.SendRequest(this.connection, o, "POST", p.ToString(), this.tokenCache);
      JsonDocument t = MfaLoginAuthenticator.ParseResponse(q);

      string u = MfaLoginAuthenticator.GetJsonValue(t, "$['Result']['Summary']");

      return u;
    }

    /// <summary>
    /// Requests the login URL with the cached cookie and with redirects turned off. An exception
    /// whose xB text matches "302" through tC becomes a FatalException asking for a restart; any
    /// other exception propagates unchanged.
    /// </summary>
    private string FetchSamlResponse(string a)
    {
      HttpRequest2 d = MfaLoginAuthenticator.CreateSession(this.connection);

      d.SetUrl(a);
      d.AddResponseHeader(".ASPXAUTH", this.tokenCache.GetCookie());
      d.SetFollowRedirects(0);

      try
      {
        string f = MfaLoginAuthenticator.SendRequest(this.connection, d, "GET", null, this.tokenCache);
        return SchemeFactory.ExtractSamlResponse(f);
      }
      catch (System.Exception i)
      {
        if (!StringUtil.tC(StringUtil.xB(i), "302", true))
          throw;

        throw new FatalException("CyberArk", ErrorMessages.FormatMessage("Failed to authenticate. Verify credentials and restart the authentication.", new object[0]));
      }
    }

    /// <summary>
    /// Builds request settings with no auth scheme and a JSON content type. Registers Answer, Auth
    /// and value in both sensitive lists and turns on encoding of sensitive post data and
    /// attributes.
    /// </summary>
    protected internal static HttpRequest2 CreateSession(ConnectionContext a)
    {
      HttpRequest2 d = ConnectionHelper.BuildHttpSettings(a, false);

      d.SetAuthScheme("None");
      d.SetContentType("application/json");

      string[] f = new string[3];
      f[0] = "Answer";
      f[1] = "Auth";
      f[2] = "value";
      string[] dU = f;

      StringUtil.rr<string>(d.GetSensitiveResponseAttributes(), dU);
      StringUtil.rr<string>(d.GetSensitiveUrlParams(), dU);

      d.SetEncodeSensitivePostData(true);
      d.SetEncodeSensitiveAttributes(true);

      HttpRequest2 i = d;
      return i;
    }

    /// <summary>
    /// Sends through ReplayListener.A with the given method, then copies any .ASPXAUTH request
    /// cookie and its expiry into l. Among these methods, this is the only path that gives the
    /// cache a cookie, and the polling loop relies on it. Reset runs in finally and its own failure
    /// is only logged, so the send result or exception still comes through.
    /// </summary>
    protected internal static string SendRequest(ConnectionContext a, HttpRequest2 d, string f, string i, SessionCookieCache l)
    {
      HttpRequest n = new HttpRequest(d, true);
      n.SetBody(i);

      string o, p;

      try
      {
        o = new ReplayListener().A(n, f);

        if (n.GetRequestCookies() != null)
        {
          p = (string) n.GetRequestCookies().Y(".ASPXAUTH");

          if (!StringUtil.vO(p))
          {
            Cookie q = Cookie.Parse(".ASPXAUTH=" + p);

            if (q != null && !StringUtil.vO(q.GetValue()))
              l.SetCookie(q.GetValue(), q.GetExpires());
          }
        }
      }
      finally
      {
        try
        {
          n.Reset();
        }
        catch (System.Exception t)
        {
          a.GetEventLog().bV(1, LogEntry.AuthLog, t);
        }
      }

      return o;
    }

    /// <summary>
    /// Loads the text into a new JsonDocument after p(true), calls H(), then applies EnsureSuccess.
    /// </summary>
    private static JsonDocument ParseResponse(string a)
    {
      JsonDocument d = new JsonDocument();
      d.p(true);
      d.m(a);
      d.H();

      MfaLoginAuthenticator.EnsureSuccess(d);

      JsonDocument f = d;
      return f;
    }

    /// <summary>
    /// When tX, given true as its fallback, does not yield true for success, throws a
    /// DetailedException. Its code is ErrorCode, or the fallback string through tQ, and its message
    /// is Message.
    /// </summary>
    private static void EnsureSuccess(JsonDocument a)
    {
      if (!StringUtil.tX(MfaLoginAuthenticator.GetJsonValue(a, "$['success']"), true))
      {
        string d = StringUtil.tQ(MfaLoginAuthenticator.GetJsonValue(a, "$['ErrorCode']"), "CyberArk");
        string f = MfaLoginAuthenticator.GetJsonValue(a, "$['Message']");

        throw new DetailedException(d, f);
      }
    }

    /// <summary>
    /// Returns null when a.r(d) is false. Otherwise it selects the path with l and returns o()
    /// passed through UE with true.
    /// </summary>
    private static string GetJsonValue(JsonDocument a, string d)
    {
      string f;

      if (a.r(d))
      {
        a.l(d);
        f = StringUtil.UE(a.o(), true);
      }
      else
        f = null;

      return f;
    }
  }
  
  /// <summary>
  /// Holds one session cookie and its adjusted expiry for one base URL. As an IResettable, its
  /// ClearValue posts a logout for the held cookie.
  /// </summary>
  internal class SessionCookieCache : IResettable
  {
    private readonly ConnectionContext connection;
    private readonly string baseUrl;
    private string cookieValue;
    private long expiresAt;

    public SessionCookieCache(ConnectionContext a, string d)
    {
      connection = a;
      baseUrl = d;
    }

    /// <summary>
    /// A missing expiry uses DateTimeParser.E() with n(1); otherwise the cookie date format is
    /// parsed. 60 is subtracted from the EF() value: if EF() gives 1000, expiresAt is 940, and
    /// ClearIfExpired clears once the current EF() exceeds 940.
    /// </summary>
    public void SetCookie(string a, string d)
    {
      cookieValue = a;

      DateTimeParser f;
      if (StringUtil.vO(d))
      {
        f = DateTimeParser.E();
        f.n(1);
      }
      else
        f = DateTimeParser.T(d, "EEE, dd-MMM-yyyy HH:mm:ss z");

      int g = 60;
      expiresAt = f.EF() - g;
    }

    /// <summary>
    /// Clearing also sets expiresAt to -1. A true result makes RequestAccessToken log in again.
    /// </summary>
    public bool ClearIfExpired()
    {
      bool a;
      if (cookieValue == null || DateTimeParser.E().EF() > expiresAt)
      {
        cookieValue = null;
        expiresAt = -1L;
        a = true;
      }
      else
        a = false;

      return a;
    }

    public string GetCookie()
    {
      string a = cookieValue;
      return a;
    }

    /// <summary>
    /// Failures are logged and swallowed. This cache is passed to SendRequest, so a cookie in the
    /// logout exchange would be stored back into it.
    /// </summary>
    public void ClearValue()
    {
      try
      {
        HttpRequest2 a = MfaLoginAuthenticator.CreateSession(this.connection);

        a.SetUrl(this.baseUrl + "/Security/Logout");
        a.SetAuthorization("Bearer " + cookieValue);

        MfaLoginAuthenticator.SendRequest(this.connection, a, "POST", null, this);
      }
      catch (System.Exception d)
      {
        this.connection.GetEventLog().bV(1, LogEntry.AuthLog, d);
      }
    }
  }

  
  /// <summary>
  /// Holds shared OAuth flow state. LoadOAuthSettings reads URLs and the grant type from the
  /// connection. ApplyOAuthParams fills the parameters and reads client values back. The two Run
  /// methods validate the result and dispatch it to a handler through c.Xu. Callers such as
  /// RunAuthentication set the public fields before a flow starts.
  /// </summary>
  internal class OAuthSettingsBase
  {
    public void RunAuthorizationFlow(RequestContext c, AttributeCollection2 d)
    {
      // Both entry points set PushExtraOAuthParams to false. This one sends RefreshHandler through
      // the callback variant; the other sends ExchangeHandler through the handler variant.
      d.XP("PushExtraOAuthParams", "false");
      this.RunTokenFlowWithCallback(c, d, new RefreshHandler());
    }

    public void RunRequestTokenFlow(RequestContext c, AttributeCollection2 d)
    {
      d.XP("PushExtraOAuthParams", "false");
      this.RunTokenFlowWithHandler(c, d, new ExchangeHandler());
    }

    /// <summary>
    /// Each URL option replaces its field only when !vO holds. The grant type comes from the scheme
    /// value first; OAuthGrantType applies only when none of the listed schemes matched.
    /// </summary>
    protected internal virtual void LoadOAuthSettings(RequestContext c, AttributeCollection2 d)
    {
      IDatabase f = (IDatabase) c.Lk("connection");

      if (!StringUtil.vO(f.GetConnectionOption("OAuthVersion")))
        this.oauthVersion = f.GetConnectionOption("OAuthVersion");
      if (!StringUtil.vO(f.GetConnectionOption("OAuthAuthorizationUrl")))
        this.authorizationUrl = f.GetConnectionOption("OAuthAuthorizationUrl");
      if (!StringUtil.vO(f.GetConnectionOption("OAuthAccessTokenUrl")))
        this.accessTokenUrl = f.GetConnectionOption("OAuthAccessTokenUrl");
      if (!StringUtil.vO(f.GetConnectionOption("OAuthRequestTokenUrl")))
        this.requestTokenUrl = f.GetConnectionOption("OAuthRequestTokenUrl");
      if (!StringUtil.vO(f.GetConnectionOption("OAuthRefreshTokenURL")))
        this.refreshTokenUrl = f.GetConnectionOption("OAuthRefreshTokenURL");

      if (!StringUtil.vO(f.GetConnectionOption("")) && (StringUtil.tA("AzurePassword", f.GetConnectionOption("")) || StringUtil.tA("OAuthPassword", f.GetConnectionOption(""))))
        this.grantType = "Password";
      else if (!StringUtil.vO(f.GetConnectionOption("")) && StringUtil.tA("OAuthClient", f.GetConnectionOption("")))
        this.grantType = "Client";
      else if (!StringUtil.vO(f.GetConnectionOption("")) && StringUtil.tA("OAuthImplicit", f.GetConnectionOption("")))
        this.grantType = "Implicit";
      else if (!StringUtil.vO(f.GetConnectionOption("")) && StringUtil.tA("OAuthSAML1", f.GetConnectionOption("")))
        this.grantType = "SAML_1";
      else if (!StringUtil.vO(f.GetConnectionOption("")) && StringUtil.tA("OAuthSAML2", f.GetConnectionOption("")))
        this.grantType = "SAML_2";
      else if (!StringUtil.vO(f.GetConnectionOption("OAuthGrantType")))
        this.grantType = f.GetConnectionOption("OAuthGrantType");

      if (!StringUtil.vO(f.GetConnectionOption("")))
        this.altCredential = f.GetConnectionOption("");
    }

    /// <summary>
    /// Runs after LoadOAuthSettings, so a granttype from the request, or else from the parameters,
    /// replaces the connection-derived grant type. callback_url is copied back under callbackurl.
    /// </summary>
    protected internal virtual void ApplyOAuthParams(RequestContext c, AttributeCollection2 d)
    {
      d.XP("version", this.oauthVersion);
      d.XP("OAuthAuthorizationUrl", this.authorizationUrl);
      d.XP("OAuthAccessTokenUrl", this.accessTokenUrl);
      d.XP("oauthversion", this.oauthVersion);
      // bool.ToString writes "True" or "False".
      d.XP("useEvdeFenCallback", this.isEvdeFenApp.ToString());

      OAuthParams.ApplyOAuth2Connection((IDatabase) c.Lk("connection"), d, this.configuredClientId, this.configuredClientSecret, this.scope);

      this.clientId = d.Lf("client_id");
      this.clientSecret = d.Lf("client_secret");
      this.callbackUrl = d.Lf("callback_url");
      d.XP("callbackurl", this.callbackUrl);

      if (!StringUtil.vO(c.La("granttype")))
        this.grantType = c.La("granttype");
      else if (!StringUtil.vO(d.Lf("granttype")))
        this.grantType = d.Lf("granttype");
    }

    /// <summary>
    /// Settings are loaded and applied before granttype is written and before the URL checks, so
    /// the checks see the replaced values. OAuth 1.0 requires a request token URL, an access token
    /// URL is always required, and a REFRESH grant with a refresh URL replaces OAuthAccessTokenUrl.
    /// </summary>
    protected internal void RunTokenFlowWithHandler(RequestContext c, AttributeCollection2 d, IIdentified f)
    {
      this.LoadOAuthSettings(c, d);
      this.ApplyOAuthParams(c, d);
      d.XP("granttype", this.grantType);

      if (!StringUtil.vO(this.oauthVersion) && this.oauthVersion.Equals("1.0") && StringUtil.vO(this.requestTokenUrl))
        throw ValidationHelper.q("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[0]);
      if (StringUtil.vO(this.accessTokenUrl))
        throw ValidationHelper.q("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", new object[0]);
      if (StringUtil.tA("REFRESH", this.grantType) && !StringUtil.vO(this.refreshTokenUrl))
        d.XP("OAuthAccessTokenUrl", this.refreshTokenUrl);
      if (!StringUtil.vO(c.La("AuthToken")))
        d.XP("AuthToken", c.La("AuthToken"));
      if (!StringUtil.vO(c.La("AuthSecret")))
        d.XP("AuthSecret", c.La("AuthSecret"));
      if (!StringUtil.vO(c.La("OAuthVersion")))
        d.XP("OAuthVersion", c.La("OAuthVersion"));

      this.ValidateClientCredentials();
      c.Xu(f, d);
    }

    protected internal void RunTokenFlowWithCallback(RequestContext c, AttributeCollection2 d, IIdentified f)
    {
      this.LoadOAuthSettings(c, d);
      this.ApplyOAuthParams(c, d);
      d.XP("granttype", this.grantType);

      if (!StringUtil.vO(this.oauthVersion) && this.oauthVersion.Equals("1.0") && StringUtil.vO(this.requestTokenUrl))
        throw ValidationHelper.q("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[0]);
      if (StringUtil.vO(this.accessTokenUrl))
        throw ValidationHelper.q("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", new object[0]);
      // Here the REFRESH test uses string.Equals, which is exact and case-sensitive, while the
      // handler variant uses tA.
      if ("REFRESH".Equals(this.grantType) && !StringUtil.vO(this.refreshTokenUrl))
        d.XP("OAuthAccessTokenUrl", this.refreshTokenUrl);

      if (!StringUtil.vO(c.La("authmode")))
      {
        string g = c.La("authmode");

        // "web" in any case becomes Web; any other value, such as "desktop", becomes App.
        if (g.ToLower().Equals("web"))
          d.XP("authmode", "Web");
        else
          d.XP("authmode", "App");
      }

      if (!StringUtil.vO(c.La("Verifier")))
        d.XP("verifier", c.La("Verifier"));
      if (!StringUtil.vO(c.La("AuthToken")))
        d.XP("AuthToken", c.La("AuthToken"));
      if (!StringUtil.vO(c.La("AuthSecret")))
        d.XP("AuthSecret", c.La("AuthSecret"));
      if (!StringUtil.vO(c.La("State")))
        d.XP("State", c.La("State"));
      if (!StringUtil.vO(c.La("OAuthVersion")))
        d.XP("OAuthVersion", c.La("OAuthVersion"));

      this.ValidateClientCredentials();
      c.Xu(f, d);
    }

    /// <summary>
    /// Throws when altCredential fails the vO test, the grant is neither PASSWORD nor SAML_1 under
    /// tA, and the client id or the secret also fails the vO test.
    /// </summary>
    protected internal virtual void ValidateClientCredentials()
    {
      if (StringUtil.vO(this.altCredential) && !StringUtil.tA(this.grantType, "PASSWORD") && !StringUtil.tA(this.grantType, "SAML_1") && (StringUtil.vO(this.clientId) || StringUtil.vO(this.clientSecret)))
        throw ValidationHelper.q("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", new object[0]);
    }

    public string callbackUrl = null;
    public string clientId = null;
    public string clientSecret = null;
    public string grantType = null;
    public string oauthVersion = null;
    public string authorizationUrl = null;
    public string accessTokenUrl = null;
    public string requestTokenUrl = null;
    public string refreshTokenUrl = null;
    /// <summary>
    /// RunAuthentication or the client-grant RunAuthentication sets this from the builder, and it
    /// is passed to ApplyOAuth2Connection.
    /// </summary>
    public string configuredClientSecret = null;
    public string configuredClientId = null;
    /// <summary>
    /// Starts as OAuthParams.DefaultCallbackUrl and is passed as the scope argument of
    /// ApplyOAuth2Connection.
    /// </summary>
    public string scope = OAuthParams.DefaultCallbackUrl;
    public string altCredential = null;
    public bool isEvdeFenApp = false;
  }
}
