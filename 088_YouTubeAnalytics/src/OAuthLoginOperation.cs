/*
 * OAuth login command. CreateOAuthSession passes the request's 'version', 'access_token_url',
 * 'authorize_url', a 'scope' JSON parameter, and fixed success and failure messages to a new
 * OAuthConfig. Execute runs OAuthFlow.c with a mode number chosen from 'AuthMode'. SaveTokens then
 * outputs OAuthAccessToken, OAuthRefreshToken and ExpiresIn and calls xb. OAuthRefreshOperation
 * reuses SaveTokens.
 */
using System.Net;

namespace YouTubeAnalytics
{
  #region OAuthLoginOperation
  internal class OAuthLoginOperation : ICommand
  {
    #region ICommand Members
    public string GetDescription() {
      string description = "";

      return description;
    }
    #endregion

    public static OAuthConfig CreateOAuthSession(CommandRequest request) {
      OAuthConfig config = OAuthConfig.Rd(request);
      config.t(request.xF("version"));
      config.c(request.xF("access_token_url"));
      config.j(request.xF("authorize_url"));
      config.Ev("YouTube Authorization Successful!");
      config.EH("YouTube Authorization Failed!");

      JsonObject parameters = new JsonObject();
      parameters.N("scope", request.xF("scope"));

      config.Eb(parameters);

      return config;
      }

    /// <summary>
    /// Takes 'refresh_token' from config.Ht() when present and config.SW() otherwise. 'expires_in'
    /// from the same JSON is output as a string.
    /// </summary>
    public static void SaveTokens(CommandRequest request, OAuthConfig config) {

        request.yH("OAuthAccessToken", config.o());
        JsonObject tokenResponse = config.Ht();
        string refreshToken = "";
        if (tokenResponse.ContainsKey("refresh_token"))
        {
            refreshToken = tokenResponse.p("refresh_token").ToString();
        }
        else
        {
            refreshToken = config.SW();
        }

        request.yH("OAuthRefreshToken", refreshToken);
        request.yH("ExpiresIn", "" + config.Ht().p("expires_in"));
        request.xb();

    }
    public void Execute(CommandRequest request) {
      OAuthConfig config = OAuthLoginOperation.CreateOAuthSession(request);

      string authMode = request.xF("AuthMode");

      // The mode is 0 only when AuthMode is non-empty and StringHelper.Lu matches it with 'WEB'.
      // An empty or other value gives 1.
      if (!(StringHelper.Uf(authMode) || !StringHelper.Lu(authMode, "WEB"))) {
      OAuthFlow.c(config, request, true, 0);
      }
      else {
      OAuthFlow.c(config, request, true, 1);
      }

      		// Both branches end here, so tokens are saved after OAuthFlow.c returns in either
      		// mode.
      		OAuthLoginOperation.SaveTokens(request, config);
	}
  }
  #endregion
}
