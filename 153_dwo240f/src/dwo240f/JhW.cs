/*
 * Obtains Box OAuth tokens. m prepares a JfC for the authorization-code flow, and Exec switches it
 * to client credentials, a JWT assertion, or a web or app authorization-code exchange. n then
 * writes the access token, the expiry and, only for the code flows, the refresh token as one row.
 */
namespace dwo240f
{
  internal class JhW : MelmeTro.RSBOperation, WW
  {
    public static void n(MelmeTro.RSBContext context, JfC oauth, bool includeRefreshToken)
    {
      context.SetOutput("OAuthAccessToken", oauth.XL());
      // expires_in and refresh_token are read from the JfC's parameter collection after the flow
      // has run.
      string attribute = oauth.XM().S("expires_in").ToString();
      context.SetOutput("ExpiresIn", attribute);
      if (includeRefreshToken)
        context.SetOutput("OAuthRefreshToken", oauth.XM().S("refresh_token").ToString());
      context.PushItem();
    }

    public JfC m(MelmeTro.RSBContext context)
    {
      JfC jfC = JfC.bM(context);
      jfC.i("2.0");
      jfC.JQ("authorization_code");
      jfC.kQ("Box Authorization Successful!");
      jfC.ko("Box Authorization Failed!");
      return jfC;
    }

    public void Exec(MelmeTro.RSBContext context)
    {
      MelmeTro.RSBItem inputCopy = context.CreateItem();
      LA.bP(context.GetInputItem(), inputCopy, false);
      JfC oauth = this.m(context);
      JAC parameters = oauth.XM();
      fk connection = (fk) context.GetObject("connection");
      if (!LA.NL(context.GetInput("ImpersonateUserMode"), "ADMIN"))
        parameters.j("scope", "gcm");
      // Client credentials apply when connection.Wu("") is OAuthClient or GrantType is client.
      // They are checked before JWT, so they win when both are set.
      bool useClientCredentials = LA.NL(connection.Wu(""), "OAuthClient") || LA.NL(context.GetInput("GrantType"), "client");
      bool useJwt = LA.LS(context.GetInput("oauth_use_jwt"), false);
      if (useClientCredentials)
      {
        // The subject type and subject id come from LA.LU over the context object and the
        // connection property of the same name. An empty result adds no parameter.
        string subjectType = LA.LU((string) context.GetObject("SubjectType"), connection.Wu("SubjectType"));
        if (!LA.Gh(subjectType))
          parameters.j("box_subject_type", subjectType);
        string subjectId = LA.LU((string) context.GetObject("SubjectId"), connection.Wu("SubjectId"));
        if (!LA.Gh(subjectId))
          parameters.j("box_subject_id", subjectId);
        oauth.MU(false);
        oauth.JQ("client");
        JfB.G(oauth, context, true);
      }
      else if (useJwt)
      {
        oauth.Mx(true);
        oauth.Mz(30);
        oauth.U("https://api.box.com/oauth2/token");
        oauth.kx(context.GetInput("jwt_cert_store_type"));
        oauth.kl(context.GetInput("jwt_cert_subject"));
        oauth.Jz(true);
        oauth.Mi(context.GetInput("client_id"));
        oauth.Md("https://api.box.com/oauth2/token");
        JAC payload = new JAC();
        JAC header = new JAC();
        payload.j("box_sub_type", LA.LU(context.GetInput("OAuthJWTSubjectType"), ""));
        // jti comes from LA.LU over the OAuthJWTID connection property and LA.F().
        string jwtId = LA.LU(connection.Wu("OAuthJWTID"), LA.F());
        payload.j("jti", jwtId);
        string certStore = LA.LU(context.GetInput("jwt_cert_store"), "");
        // With is_jwt_json, the jwt_cert_store value is handed to JXX, and clientId, clientSecret,
        // privateKey, enterpriseId and publicKeyId are taken from its settings. jwt_subject, when
        // given, overrides enterpriseId.
        if (LA.LS(context.GetInput("is_jwt_json"), false))
        {
          JXX jsonConfig = new JXX(context, certStore);
          DPL<string, string> settings = jsonConfig.S();
          oauth.a(settings.S("clientId"));
          oauth.d(settings.S("clientSecret"));
          oauth.kb(settings.S("privateKey"));
          oauth.ki(settings.S(""));
          if (LA.Gh(context.GetInput("jwt_subject")))
            oauth.Ml(settings.S("enterpriseId"));
          else
            oauth.Ml(context.GetInput("jwt_subject"));
          oauth.Mi(settings.S("clientId"));
          header.j("kid", settings.S("publicKeyId"));
        }
        else
        {
          // Otherwise the key, password, subject, client id and key id are taken directly from the
          // inputs.
          oauth.kb(certStore);
          oauth.ki(context.GetInput("jwt_cert_store_password"));
          oauth.Ml(context.GetInput("jwt_subject"));
          oauth.Mi(context.GetInput("client_id"));
          header.j("kid", LA.LU(context.GetInput("OAuthJWTPublicKeyId"), ""));
        }
        oauth.MQ(payload);
        oauth.Mo(header);
        oauth.MR("RS256");
        oauth.kU(LA.LO(connection.Wu("OAuthJWTIssuedAt"), 0L));
        JfB.G(oauth, context, true);
      }
      else if (LA.LU(context.GetInput("authmode"), "WEB").ToUpper().Equals("APP"))
        JfB.d(oauth, context, true, 1);
      else
        JfB.d(oauth, context, true, 0);
      // The refresh token is output only for the authorization-code paths.
      JhW.n(context, oauth, !useJwt && !useClientCredentials);
    }

    public string Info()
    {
      string str = (string) null;
      return str;
    }

    public void gX(gEA<MelmeTro.RSBItem> items)
    {
    }

    public void gY(MelmeTro.RSBContext context)
    {
    }
  }
}
