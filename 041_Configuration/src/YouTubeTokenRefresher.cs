/*
 * Refreshes the access token from the refresh_token input through hgU.p with hgU.yC, then saves
 * the new tokens with YouTubeOAuthAuthorizer.StoreTokens.
 */
namespace Configuration
{
internal class YouTubeTokenRefresher : IN
{
    public void RefreshAccessToken(hth cmdData)
    {
        hgN config = hgN.nj(cmdData);
        config.p("refresh");
        config.nM(cmdData.YB("refresh_token"));
        hgU.p(config, cmdData, true, hgU.yC);
        YouTubeOAuthAuthorizer.StoreTokens(cmdData, config);
    }
    public string GetDescription()
    {
        string responseString = "";
        return responseString;
    }
}
}
