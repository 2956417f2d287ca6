/*
 * Builds an authorization URL. The request's 'version' and 'authorize_url' go to the config, and
 * non-empty 'scope' and 'grant_type' are added to config.Ht(). The result of OAuthFlow.V is output
 * as 'url' before xb.
 */
using System.Web;

namespace YouTubeAnalytics
{
  #region OAuthUrlOperation
  internal class OAuthUrlOperation : ICommand
  {
    #region ICommand Members
    public string GetDescription() {
      string description = "";

      return description;
    }
    public void Execute(CommandRequest request) {
      OAuthConfig config = OAuthConfig.Rd(request);
      config.t(request.xF("version"));
      config.j(request.xF("authorize_url"));

      if (!StringHelper.Uf(request.xF("scope"))) {
      config.Ht().N("scope", request.xF("scope"));
      }

      // The 'grant_type' input is stored under the 'response_type' name. An empty value adds
      // nothing.
      if (!StringHelper.Uf(request.xF("grant_type"))) {
      config.Ht().N("response_type", request.xF("grant_type"));
      }

      string url = OAuthFlow.V(config, request, true);
      request.yH("url", url);
      request.xb();
      }
  #endregion
  }
  #endregion

}
