/*
 * Builds a Salesforce OAuth 2.0 authorization URL from the client id, the callback URL and an
 * optional scope and state, and returns it as the single output field url.
 */
namespace rfo150A {

internal class brareTec : va {
    /// <summary>
    /// Override of va interface.
    /// Return default rsbscript connector info.
    /// </summary>
    public string iF()
    {
        axx sb = new axx();
        sb.vo("<rsb:info desc='Generate user authorization url.'>");
        sb.vo("<ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/>");
        sb.vo("<input name='callbackurl' desc='The callback url of the salesforce app, this must match the value in the Callback URL field in the remote access application definition exactly.' required='true'/>");
        sb.vo("<input name='oauth_client_id' desc='The client id.' required='true'/>");
        sb.vo("<input name='callbackurl' desc='The place to return the user after authorization is complete.'/>");
        sb.vo("<input name='scope' desc='The specific permissions request from the user. Refer to: http://help.salesforce.com/help/doc/en/remoteaccess_oauth_scopes.htm'/>");
        sb.vo("<input name='state' desc='Any value that you wish to be sent with the callback.'/>");
        sb.vo("<input name='grant_type' values='Code,Implicit' default='Code' desc='Authorization grant type.'/>");
        sb.vo("<output name='url' desc='The URL used to be user authorization.'/>");
        sb.vo("</rsb:info>");
        return sb.ToString();
    }
    
    public void hF(aRy rs) {
        aZQ oauth = aZQ.lh(rs);
        oauth.O("2.0");
        // The authorization endpoint is the fixed login.salesforce.com address; no input changes
        // it.
        oauth.w("https://login.salesforce.com/services/oauth2/authorize");
        oauth.c(rs.uN("oauth_client_id"));
        oauth.G(rs.uN("callbackurl"));
        string scope = rs.uN("scope");
        // scope and state are added through oauth.c().B only when the aBo.iU test on them is
        // false.
        if (!aBo.iU(scope))
        {
            oauth.c().B("scope", scope);
        }
        string state = rs.uN("state");
        if (!aBo.iU(state))
        {
            oauth.c().B("state", state);
        }
        // aZB.P gets the prepared oauth object, rs and true, and its result is passed to rs under
        // url before rs.ui().
        rs.gN("url", aZB.P(oauth, rs, true));
        rs.ui();
    }
}
}
