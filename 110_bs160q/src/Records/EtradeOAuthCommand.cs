/*
 * Runs an OAuth authorization in three steps. CreateOAuthConfig assembles a config from the
 * context's settings, and OAuthFlow.m runs with it. SaveTokens then hands values under
 * OAuthAccessToken, OAuthRefreshToken and ExpiresIn to the context, and OAuthRefreshCommand reuses
 * it.
 */
namespace Records
{
  internal class EtradeOAuthCommand : IOperation
  {
    public string DescribeAuthorize()
    {
      string description = "";
      return description;
    }

    /// <summary>
    /// The config receives the values keyed version, access_token_url, authorize_url and
    /// callbackurl, two fixed status texts, and a ParamMap holding only scope.
    /// </summary>
    public static OAuthConfig CreateOAuthConfig(IOperationContext context)
    {
      OAuthConfig config = OAuthConfig.LO(context);
      config.K(context.qE("version"));
      config.U(context.qE("access_token_url"));
      config.F(context.qE("authorize_url"));
      config.LX("Etrade Authorization Successful!");
      config.LD("Etrade Authorization Failed!");
      config.ML(context.qE("callbackurl"));

      ParamMap extraParams = new ParamMap();
      extraParams.L("scope", context.qE("scope"));

      config.MO(extraParams);
      config.LA("shouldEncryptSecret");

      OAuthConfig result = config;
      return result;
    }

    public static void SaveTokens(IOperationContext context, OAuthConfig config)
    {
      context.wA("OAuthAccessToken", config.AY());
      // Stores an empty value if the token response has no refresh_token value.
      context.wA("OAuthRefreshToken", string.Concat(config.Av().T("refresh_token")));
      context.wA("ExpiresIn", string.Concat(config.Av().T("expires_in")));
      context.qM();
    }

    public void RunAuthorization(IOperationContext context)
    {
      OAuthConfig config = CreateOAuthConfig(context);
      string authMode = context.qE("AuthMode");

      // The last argument is 0 only when Sh is false for AuthMode and Ao tests it equal to WEB.
      // Any other mode, or one that Sh flags, gets 1.
      if (AttributeUtil.Sh(authMode) || !AttributeUtil.Ao(authMode, "WEB"))
      {
        OAuthFlow.m(config, context, true, 1);
      }
      else
      {
        OAuthFlow.m(config, context, true, 0);
      }

      SaveTokens(context, config);
    }
  }
}
