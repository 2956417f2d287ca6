/*
 * Obtains a Google access token by one of three routes and writes the results to the context. With
 * oauth_use_jwt, it signs an RSA-SHA256 JWT with either the raw key-store inputs or a JSON key
 * read by GoogleJsonKeyReader. With the GCPInstanceAccount scheme, it asks the compute metadata
 * server and returns early. Otherwise it runs the authorization code flow, in APP or Web mode,
 * with PKCE under the OAuthPKCE scheme. The non-metadata routes finish by copying the token,
 * refresh token and expiry into authtoken, refresh_token and expires_in.
 */
using System;

namespace dbo230h
{

  internal class OAuthAccessTokenRequest : GoogleAuthOperation, RO
  {

    public String Sp()
    {
      String result = null;
      return result;
    }

    public void ro(hmx context)
    {

      g = context;
      String accessToken, expiresIn;

      bool useJwt = aa.Pg(context.Cq("oauth_use_jwt"), false);

      String AuthScheme = context.Cq("AuthScheme");
      OC connection = (OC)context.Cx("connection");

      bool pKCE = aa.PV(AuthScheme, "OAuthPKCE");

      // Client id and secret are required whenever the JWT route is off.
      bool missingOAuthCreds = aa.SZ(context.Cq("client_id")) || aa.SZ(context.Cq("client_secret"));

      if (missingOAuthCreds && !useJwt)
      {
        throw GoogleAuthMessages.Error("GetOAuthAccessTokenException", "Both the OAuth Client Id and Client Secret must be specified.");
      }

      if (aa.I())
        aa.Rg(context, null);

      KZK oauth = KZK.pl(g);
      oauth.J("2.0");
      oauth.Es("Google Authorization Successful!");
      oauth.EN("Google Authorization Failed!");

      if (aa.Pg(context.Cq("hiderequestfromlogfile"), true))
      {
        oauth.El(true);
      }

      if (useJwt)
      {
        int jwtValidityTime = aa.PP(context.Cq("jwt_validity_time"), 3600);
        oauth.EB(jwtValidityTime);

        oauth.ET(context.Cq("jwt_cert_store_password"));
        oauth.EJ(context.Cq("jwt_cert_subject"));
        oauth.Vz(context.Cq("jwt_subject"));
        oauth.E("https://www.googleapis.com/oauth2/v3/token");
        oauth.EV("https://www.googleapis.com/oauth2/v3/token");
        oauth.Ep("RSA-SHA256");
        oauth.Er(connection.yb("OfflineTestJWTTick", 0));

        String scope = connection.fD("scope");
        if (aa.SZ(scope))
        {
          scope = context.Cq("scope");
        }
        if (!aa.SZ(scope))
        {
          oauth.EE(scope);
        }

        // RunWithKeyType sets use_google_json_key and has already renamed GOOGLEJSON and
        // GOOGLEJSONBLOB to PEMKEY_FILE and PEMKEY_BLOB. PEMKEY_BLOB here means the store input
        // holds the JSON text itself rather than a path.
        bool useGoogleJSONKey = aa.Pg(context.Cq("use_google_json_key"), false);
        if (useGoogleJSONKey)
        {
          bool isJSON = aa.PV(context.Cq("jwt_cert_store_type"), "PEMKEY_BLOB");
          GoogleJsonKeyReader jwtkeyProvider = new GoogleJsonKeyReader(oauth, context.Cq("jwt_cert_store"), isJSON);
          jwtkeyProvider.Apply();
        }
        else
        {
          oauth.Eh(context.Cq("jwt_cert_store_type"));
          oauth.Ex(context.Cq("jwt_cert_store"));
        }

        KmR.A(oauth, context, true);
      }
      else
      {
        if (aa.PV(AuthScheme, "GCPInstanceAccount"))
        {
          Kj metadataRequest = new Kj(context.ax(), jD.TB(context));
          metadataRequest.Nk("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/default/token");
          metadataRequest.tv("application/json");
          metadataRequest.I("application/json");
          // The metadata server expects this Metadata-Flavor header on token requests.
          metadataRequest.F("Metadata-Flavor", "Google");
          metadataRequest.tQ(true);
          metadataRequest.NC("access_token,refresh_token");

          KE metadataConnection = new KE(metadataRequest, true);
          try
          {
            String response = new KD().d(metadataConnection);

            hP json = new hP();
            json.W(true);
            json.a(response);
            json.L();

            json.B("/json/access_token");
            accessToken = aa.BI(json.F(), true);

            json.B("/json/expires_in");
            expiresIn = aa.BI(json.F(), true);

            // The token and expiry go straight to the context and the method returns, so the
            // refresh-token and parameter handling below is skipped on this route.
            context.Dx("authtoken", accessToken);
            context.Dx("expires_in", expiresIn);
            context.Du("Google authentication", null);

            return;
          }
          catch (Nb ex)
          {
            throw;
          }
          catch (Exception ex)
          {
            throw new PP("CoreException", aa.KD(ex));
          }
          finally
          {
            // A failure while closing is swallowed, so it cannot replace the token result or the
            // original error.
            try
            {
              metadataConnection.F();
            }
            catch (Exception) { }
          }
        }
        else
        {
          // Authorization Code Grant path assumed at this point

          oauth.E("https://accounts.google.com/o/oauth2/token");

          // authmode is compared in upper case, so app, App and APP all select the app flow; any
          // other value uses the Web flow.
          String authMode = aa.PJ(context.Cq("authmode"), "Web").ToUpper();
          if (pKCE)
          {
            oauth.VB(true);
            oauth.VT("SHA256");
          }
          if (authMode.Equals("APP"))
          {
            // APP mode reuses the authorization URL settings, then replaces the redirect URI with
            // callback_url, or with a local loopback address when callback_url fails the aa.SZ
            // check.
            GetOAuthAuthorizationUrlOperation.Configure(oauth, context);

            String callbackUrl = context.Cq("callback_url");
            if (aa.SZ(callbackUrl))
            {
              callbackUrl = "http://127.0.0.1/";
            }

            oauth.U(callbackUrl);

            KmR.m(oauth, context, true, 1);
          }
          else
          {
            oauth.T(context.Cq("code"));
            oauth.Ea(context.Cq("refreshToken"));
            oauth.U(context.Cq("redirect_uri"));

            if (pKCE)
            {
              // The verifier has to come from the input, because GetOAuthAuthorizationURL returned
              // it as pkceverifier when it built the URL.
              oauth.VI(context.Cq("PKCEVerifier"));

              if (aa.SZ(oauth.PR()))
              {
                throw GoogleAuthMessages.Error("GetOAuthAccessTokenException", "A PKCEVerifier is required when calling the GetOAuthAccessToken procedure with the OAuthPKCE AuthScheme.");
              }
            }

            KmR.m(oauth, context, true, 0);
          }
        }
      }

      accessToken = oauth.A();
      String refreshToken = oauth.BJ();
      KKq parameters = oauth.Px();

      if (parameters != null && parameters.P() > 0)
      {
        Kht keys = parameters.d();
        while (keys.en())
        {
          String key = ((String)keys.eD());
          // Keys are lowercased before comparison, and only refresh_token and expires_in are
          // copied.
          key = key.ToLower();

          if (key.Equals("refresh_token"))
          {
            context.Dx("refresh_token", (String)parameters.d(key));
          }

          if (key.Equals("expires_in"))
          {
            context.Dx("expires_in", (String)parameters.d(key));
          }
        }
      }

      // A missing token is an error only on the JWT route, where the message lists the requested
      // scopes.
      if (aa.SZ(accessToken) && useJwt)
      {
        throw GoogleAuthMessages.Error("GetOAuthAccessTokenException", "No access token received. Check that your scopes correct and space-separated. Current scopes: '{0}'", oauth.PQ());
      }

      context.Dx("authtoken", accessToken);
      // A refresh token from oauth.BJ overwrites one copied from the parameters above.
      if (!aa.SZ(refreshToken))
      {
        context.Dx("refresh_token", refreshToken);
      }

      context.Du("Google authentication", null);
    }



  }

}
