/*
 * Runs OAuthFlow.m with a config given refresh and the context's refresh_token value, then stores
 * the outcome through EtradeOAuthCommand.SaveTokens under the same three keys.
 */
namespace Records
{
  internal class OAuthRefreshCommand : IOperation
  {
    public void RefreshToken(IOperationContext context)
    {
      OAuthConfig config = OAuthConfig.LO(context);

      config.LA("shouldEncryptSecret");
      config.MK("refresh");
      config.LK(context.qE("refresh_token"));
      OAuthFlow.m(config, context, true, 0);

      EtradeOAuthCommand.SaveTokens(context, config);
    }
    public string DescribeRefresh()
    {
      string description = "";
      return description;
    }
  }
}
