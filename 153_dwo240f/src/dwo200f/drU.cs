/*
 * Obtains a Google OAuth access token by one of three routes and pushes it as authtoken. With
 * oauth_use_jwt, it signs a JWT from a certificate store or a Google JSON key and exchanges it at
 * the v3 token endpoint. With AuthScheme GCPInstanceAccount, it asks the instance metadata server
 * and returns early. Otherwise it runs the authorization-code or refresh flow, where APP mode uses
 * a local callback. The JWT and code routes share a tail that copies refresh_token and expires_in
 * from the token parameters.
 */
namespace dwo200f
{
  using System;

  using MelmeTro;

  internal class drU : dra, MelmeTro.RSBOperation
  {
    public string Info()
    {
      string result = null;
      return result;
    }

    public void Exec(MelmeTro.RSBContext context)
    {
      // k keeps the context for daE.mO and drk.
      this.k = context;
      bool useJwt = Hv.ol(context.GetInput("oauth_use_jwt"), false);
      string authScheme = context.GetInput("AuthScheme");
      // The client id and secret are both required unless JWT is used.
      if ((Hv.xz(context.GetInput("client_id")) || Hv.xz(context.GetInput("client_secret"))) && (!useJwt))
      {
        throw drr.Y("GetOAuthAccessTokenException", "Both the OAuth Client Id and Client Secret must be specified.", new object[0]);
      }
      if ((Hv.q()))
      {
        Hv.AC(context, null);
      }
      daE token = daE.mO(this.k);
      token.f("2.0");
      token.Jt("Google Authorization Successful!");
      token.Jd("Google Authorization Failed!");
      // hiderequestfromlogfile defaults to true; only an explicit false calls mu(true).
      if ((!Hv.ol(context.GetInput("hiderequestfromlogfile"), true)))
      {
        token.mu(true);
      }
      if ((useJwt))
      {
        // Validity above 3600 seconds is rejected: 3600 passes and 3601 throws.
        int tokenValidity = MelmeTro.RSBUtils.GetAsInt(context.GetInput("jwt_validity_time"));
        if (tokenValidity > 3600)
        {
          throw drr.Y("GetOAuthAccessTokenException", "The token is expired. Tokens are valid for 3600 seconds.", new object[0]);
        }
        token.Jy(tokenValidity);
        token.Jx(context.GetInput("jwt_cert_store_password"));
        token.Jq(context.GetInput("jwt_cert_subject"));
        token.Jp(context.GetInput("jwt_subject"));
        token.h("https://www.googleapis.com/oauth2/v3/token");
        token.JC("https://www.googleapis.com/oauth2/v3/token");
        token.JS("RSA-SHA256");
        token.Jn(context.GetInput("scope"));
        // Either drk loads the JSON key file into the token, or the store type and path are set on
        // the token directly.
        bool useGoogleJsonKey = Hv.ol(context.GetInput("use_google_json_key"), false);
        if ((useGoogleJsonKey))
        {
          drk googleJsonKey = new drk(this.k, token, context.GetInput("jwt_cert_store"));
          googleJsonKey.v();
        }
        else
        {
          token.JO(context.GetInput("jwt_cert_store_type"));
          token.JG(context.GetInput("jwt_cert_store"));
        }
        daS.v(token, context, true);
      }
      else
      {

        if ((Hv.of(authScheme, "GCPInstanceAccount")))
        {
          // Queries the metadata server with the Metadata-Flavor Google header, then reads
          // access_token and expires_in from the JSON reply.
          dp client = new dp(context.GetInputItem());
          client.RL("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/default/token");
          client.Yd("application/json");
          client.c("application/json");
          client.U("Metadata-Flavor", "Google");
          qy http = new qy(client, true);
          try
          {
            string response = new qZ().x(http);
            qj parser = new qj();
            parser.B(true);
            parser.N(response);
            parser.f();
            parser.t("/json/access_token");
            string accessToken = Hv.DH(parser.t(), true);
            parser.t("/json/expires_in");
            string expiresIn = Hv.DH(parser.t(), true);
            context.SetOutput("authtoken", accessToken);
            context.SetOutput("expires_in", expiresIn);

            context.PushItem("Google authentication", null);
            // Returns before the shared tail, so only these two outputs are pushed.
            return;
          }
          catch (Hy)
          {
            throw;
          }
          catch (System.Exception exception)
          {
            throw new RSBException("CoreException", Hv.bi(exception));
          }
          finally
          {
            try
            {
              http.w();
            }
            catch (System.Exception)
            {
              // Ignored
            }
          }
        }
        else
        {
          token.h("https://accounts.google.com/o/oauth2/token");
          // authmode defaults to Web and is upper-cased, so app and APP both select the
          // local-callback flow.
          string authMode = Hv.om(context.GetInput("authmode"), "Web").ToUpper();
          try
          {
            if (authMode.Equals("APP"))
            {
              drc.G(token, context);
              string callbackUrl = context.GetInput("callback_url");
              // An empty callback becomes a local loopback address, and one specific hosted
              // callback is replaced by a fixed local loopback one.
              if ((Hv.xz(callbackUrl)))
              {
                callbackUrl = "http://127.0.0.1/";
              }
              else
              {
                if ((Hv.of(callbackUrl, "https://oauth.evdefen.com/oauth/")))
                {
                  callbackUrl = "http://127.0.0.1:33333/";
                }
              }
              token.E(callbackUrl);
              daS.p(token, context, true, 1);
            }
            else
            {
              token.i(context.GetInput("code"));
              token.mh(context.GetInput("refreshToken"));
              token.E(context.GetInput("redirect_uri"));
              daS.p(token, context, true, 0);
            }
          }
          catch (RSBException e)
          {
            // When the token holds both a response body and a content type, ThrowResponseError may
            // throw a clearer message; otherwise the original exception is rethrown.
            string errorResponse = token.Tb();
            string contentType = token.TI();
            if (!(Hv.xz(errorResponse) || Hv.xz(contentType)))
            {
              ThrowResponseError(context, errorResponse, contentType);
            }
            throw e;
          }
        }
      }
      string authToken = token.TT();
      string refreshToken = token.kb();
      qyj parameters = token.Tl();
      // Parameter names are compared after lower-casing, so Refresh_Token also matches.
      if ((parameters != null) && parameters.E() > 0)
      {
        qoZ keys = parameters.q();
        while (keys.Pn())
        {
          string key = (string)(keys.Py());
          key = key.ToLower();

          if ((key.Equals("refresh_token")))
          {
            context.SetOutput("refresh_token", (string)(parameters.b(key)));
          }
          if ((key.Equals("expires_in")))
          {
            context.SetOutput("expires_in", (string)(parameters.b(key)));
          }
        }
      }
      context.SetOutput("authtoken", authToken);
      // A non-empty kb() value is set after the parameter loop.
      if ((!Hv.xz(refreshToken)))
      {
        context.SetOutput("refresh_token", refreshToken);
      }
      context.PushItem("Google authentication", null);
    }

    /// <summary>
    /// Only JSON bodies are parsed. XML counts as parsed but leaves messages null, so nothing is
    /// thrown, and any other type is skipped. From the first item, error plus error_description
    /// gives, for example, invalid_grant =&gt; Bad Request. An empty message throws nothing and
    /// leaves the caller to rethrow.
    /// </summary>
    private static void ThrowResponseError(MelmeTro.RSBContext context, string response, string contentType)
    {
      bool parsed = true;
      pjk<MelmeTro.RSBItem> messages = null;
      if ((contentType.Contains("application/json")))
      {
        dG reader = new dG(context);
        reader.x(response, "/json");
        messages = reader.O();
      }
      else
      {
        if (!(contentType.Contains("application/xml")))
        {
          parsed = false;
        }
      }
      if (parsed && (messages != null && messages.dP() > 0))
      {
        MelmeTro.RSBItem errorItem = messages.XM(0);

        string message = "";
        if ((errorItem.GetAttr("error") != null))
        {
          message += errorItem.GetAttr("error");
          if ((errorItem.GetAttr("error_description") != null))
          {
            message = message + " => " + errorItem.GetAttr("error_description");
          }
        }

        if ((!"".Equals(message)))
        {
          throw new RSBException("", message);
        }
      }
    }
  }
}
