/*
 * Refresh command. A config from OAuthConfig.Rd gets 'refresh' through Ej and the request's
 * 'refresh_token' through EL. OAuthFlow.c then runs with mode 0, and
 * OAuthLoginOperation.SaveTokens outputs the results.
 */
namespace YouTubeAnalytics
{
  #region OAuthRefreshOperation
  internal class OAuthRefreshOperation : ICommand
  {
      public void Execute(CommandRequest request)
      {
          OAuthConfig config = OAuthConfig.Rd(request);
          config.Ej("refresh");
          config.EL(request.xF("refresh_token"));
          OAuthFlow.c(config, request, true, 0);
          OAuthLoginOperation.SaveTokens(request, config);
      }

    #region ICommand Members
    public string GetDescription() {
      string description = "";

      return description;
    }
    #endregion

  }
  #endregion
}
