/*
 * Runs the Xero OAuth 2.0 exchange and stores the resulting tokens in the operation context.
 * Execute may first run a NameEncoder step, then ConfigureOAuth sets endpoints and a Basic client
 * header on an OAuthClientBuilder. It picks the grant from the context: refresh, client
 * credentials, or authorization code with optional PKCE. Finally it hands the builder to
 * OAuthFlowRunner and copies the token values back into the context.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace ProviderSettings
{
  internal class OAuthAuthenticationOperation : IOperation
  {
    /// <summary>
    /// Kept between calls: once filled from XeroOAuthAuthorizer.GetScope in APP mode, it is reused
    /// as long as it is non-empty.
    /// </summary>
    protected internal string scope;
    public string GetOperationName() {
      string name = "";
      return name;
    }

    protected internal virtual void ConfigureOAuth(OperationContext ctx) {
      OAuthClientBuilder builder = OAuthClientBuilder.vT(ctx);

      builder.ll("2.0");

      builder.kb("Xero Authorization Successful!");

      builder.kF("Xero Authorization Failed!");

      builder.lr("https://identity.xero.com/connect/token");

      builder.lN("https://login.xero.com/identity/connect/authorize");

      string clientId = builder.kx();

      string clientSecret = builder.kS();

      bool usePkce = NameEncoder.OT(ctx.Na("XeroAppAuthentication"), "PKCE");

      bool useClientCredentials = NameEncoder.OT(ctx.Na("XeroAppAuthentication"), "CLIENT");

      string authMode = NameEncoder.cQ(ctx.Na("authmode"), "Web").ToUpper();

      HeaderCollection requestHeaders = builder.ki();

      HeaderCollection parameters = builder.kl();

      requestHeaders.g("Authorization", "Basic " + NameEncoder.Fh(clientId + ":" + clientSecret));

      bool isRefresh = NameEncoder.OT(ctx.Na("grant_type"), "refresh");

      // WEB gives flow mode 0 and every other auth mode gives 1; the client-credentials branch
      // below forces 0 regardless.
      int flowMode = authMode.Equals("WEB") ? 0 : 1;
      if (!isRefresh)
      {
        if (useClientCredentials)
        {
          builder.iD("client");
          flowMode = 0;
        }
        else
        {
          builder.iD("code");
        }
        // APP mode sends a scope; all other modes, and the refresh branch, remove the state
        // parameter instead.
        if (authMode.Equals("APP"))
        {
          if (NameEncoder.br(scope))
          {
            scope = XeroOAuthAuthorizer.GetScope(ctx);
          }
          parameters.g("scope", scope);
        }
        else
        {
          parameters.Remove("state");
        }
        builder.iF(usePkce);
        builder.iS("SHA256");
        if (usePkce)
        {
          if (authMode.Equals("WEB"))
          {
            builder.ix(ctx.Na("PKCEVerifier"));
          }
          // This is checked after the WEB verifier, so when both apply, the FixedPKCENonce value
          // is passed to ix after PKCEVerifier.
          string fixedNonce = ctx.Na("FixedPKCENonce");
          if (!NameEncoder.br(fixedNonce))
          {
            builder.ix(fixedNonce);
          }
        }
      }
      else
      {
        builder.iD("refresh");
        parameters.Remove("state");
      }
      string authToken = ctx.Na("AuthToken");
      if (!NameEncoder.br(authToken))
      {
        builder.ic(authToken);
      }
      try
      {
        OAuthFlowRunner.B(builder, ctx, true, flowMode);
      }
      catch (Exception ex)
      {
        // Without an error message from the builder, a XeroException is rethrown unchanged and any
        // other exception is wrapped with its own text. With a message, the exception is wrapped
        // as "Failure during OAuth: " followed by that message.
        string errorMessage = builder.kU();
        if (NameEncoder.br(errorMessage))
        {
          if (ex is XeroException)
          {
            throw;
          }
          throw new XeroException("XeroOpsAuth", NameEncoder.xe(ex), ex);
        }
        throw new XeroException("XeroOpsAuth", "Failure during OAuth: " + errorMessage, ex);
      }
      string accessToken = builder.kG();
      HeaderCollection responseValues = builder.kl();
      // ExpiresIn and OAuthRefreshToken are written only when those keys are present in the
      // values, while OAuthAccessToken is always written.
      if (responseValues != null)
      {
        if (responseValues.ContainsKey("expires_in"))
        {
          ctx.ey("ExpiresIn", (string)responseValues.A("expires_in"));
        }
        if (responseValues.ContainsKey("refresh_token"))
        {
          ctx.ey("OAuthRefreshToken", (string)responseValues.A("refresh_token"));
        }
      }
      ctx.ey("OAuthAccessToken", accessToken);
      ctx.eT("Xero authentication", null);
    }

    public void Execute(OperationContext ctx) {
      if (NameEncoder.cG())
      {
        NameEncoder.bZ(ctx, (string[])null);
      }
      ConfigureOAuth(ctx);
    }
  }
}

#pragma warning restore 1591
