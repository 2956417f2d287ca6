/*
 * Builds an OAuth authorization URL from the command inputs and writes it back to cmdData as
 * "url". It takes the version and authorize URL from cmdData, adds scope and response_type only
 * when given, then calls cmdData.Ya().
 */
namespace Configuration
{
internal class YouTubeAuthUrlProvider : IN
{
    public void BuildAuthorizationUrl(hth cmdData)
    {
        hgN config = hgN.nj(cmdData);
        config.C(cmdData.YB("version"));
        config.R(cmdData.YB("authorize_url"));
        string scope = cmdData.YB("scope");
        if (!hUd.xU(scope))
        {
            config.xI().y("scope", scope);
        }
        string grant_type = cmdData.YB("grant_type");
        if (!hUd.xU(grant_type))
        {
            // The grant_type input is sent under the parameter name response_type.
            config.xI().y("response_type", grant_type);
        }
        string url = hgU.H(config, cmdData, true);
        cmdData.eM("url", url);
        cmdData.Ya();
    }
    public string GetDescription()
    {
        string responseString = "";
        return responseString;
    }
}
}
