/*
 * Runs the OAuth flow for the connection and saves the resulting tokens into cmdData.
 * CreateAuthRequest fills a config from the cmdData inputs (version, token and authorize URLs,
 * callback URL, scope) plus fixed success and failure texts. ExecuteAuthorization passes that
 * config through hgU.p and then calls StoreTokens, which writes the access token, refresh token
 * and expiry back and calls cmdData.Ya(). The token refresher also calls StoreTokens after its own
 * hgU.p call.
 */
namespace Configuration
{
internal class YouTubeOAuthAuthorizer : IN
{
    public static hgN CreateAuthRequest(hth cmdData)
    {
        hgN config = hgN.nj(cmdData);
        config.C(cmdData.YB("version"));
        config.u(cmdData.YB("access_token_url"));
        config.R(cmdData.YB("authorize_url"));
        config.na("YouTube Authorization Successful!");
        config.nE("YouTube Authorization Failed!");
        config.o(cmdData.YB("callbackurl"));
        hOs authParams = new hOs();
        authParams.y("scope", cmdData.YB("scope"));
        config.nn(authParams);
        return config;
    }
    // Store OAuth access and refresh tokens.
    public static void StoreTokens(hth cmdData, hgN config)
    {
        cmdData.eM("OAuthAccessToken", config.xx());
        hOs tokenObj = config.xI();
        string refresh_token = "";
        // The refresh token is taken from the response parameters when present, otherwise from
        // config.xR().
        if (tokenObj.ContainsKey("refresh_token"))
            refresh_token = tokenObj.A("refresh_token").ToString();
        else
            refresh_token = config.xR();
        cmdData.eM("OAuthRefreshToken", refresh_token);
        cmdData.eM("ExpiresIn", "" + config.xI().A("expires_in"));
        cmdData.Ya();
    }
    public void ExecuteAuthorization(hth cmdData)
    {
        hgN config = CreateAuthRequest(cmdData);
        string auth_mode = cmdData.YB("AuthMode");
        // hgU.yC is chosen only when hUd.xU returns false for auth_mode and hUd.Ed matches it
        // against "WEB"; every other case, including a missing mode, uses hgU.zZ.
        if (hUd.xU(auth_mode) || !hUd.Ed(auth_mode, "WEB"))
            hgU.p(config, cmdData, true, hgU.zZ);
        else
            hgU.p(config, cmdData, true, hgU.yC);
        StoreTokens(cmdData, config);
    }
    public string GetDescription()
    {
        string responseString = "";
        return responseString;
    }
}
}
