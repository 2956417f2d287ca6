/*
 * Prepares NetSuite OAuth authorization requests and saves the resulting tokens, branching on the
 * OAuth version resolved from the connection. ConfigureLogin keeps the request in activeRequest,
 * so it must run before StoreAuthTokens or ThrowDetailedError, which both read that field.
 */
namespace NetSuiteConnector {
internal class OAuthAuthorizationHandler : OAuthBaseCommand {
public override void ConfigureLogin(ConfigSource source, OAuthRequest request) {
    Connection connection = (Connection)source.nB("connection");
    string version = NetSuiteOAuth.ResolveOAuthVersion(connection);
    request.C(version);
    string accountId;
    // For OAuth 1.0 an accountid is required, and its ToEnumName form becomes the realm. Other
    // versions use state and scope instead.
    if (StringUtil.yW(version, "1.0")) {
        accountId = source.nn("accountid");
        if (StringUtil.Ot(accountId)) {
            throw ErrorMessages2.CreateException("", "An account must be specified in order to login to NetSuite.", new object[0]);
        }
        accountId = NetSuiteRequest.ToEnumName(source.nn("accountid"));
        request.OW().J("realm", accountId);
    }
    else {
        // A fixed placeholder state is added only when the caller has not already set one.
        if (!request.OW().ContainsKey("state")) {
            request.OW().J("state", "NetSuite_Required_State_");
        }
        // Without an oauthclientid, the scope is always restlets rest_webservices. With one, the
        // SuiteTalk schema is refused and a scope must come from the input or the connection. The
        // connection's scope is applied only when ValidateScope of the input gives a value for
        // which Ot holds.
        if (StringUtil.Ot(connection.DD("oauthclientid"))) {
            request.x("restlets rest_webservices");
            request.OW().J("scope", "restlets rest_webservices");
        }
        else {
            if (StringUtil.yW(connection.DY(), "SuiteTalk")) {
                throw new ConnectorException2("OAuth", "OAuth 2.0 is not available for the SuiteTalk schema.");
            }
            if (StringUtil.Ot(NetSuiteOAuth.ValidateScope(source.nn("scope")))) {
                if (StringUtil.Ot(NetSuiteOAuth.ValidateScope(connection.DD("scope")))) {
                    throw new ConnectorException2("OAuth", "When using OAuth 2.0, NetSuite requires that a scope be provided. Either specify the scope in the connection properties, or in the input while calling the GetOAuthAuthorizationUrl procedure.");
                }
                request.x(NetSuiteOAuth.ValidateScope(connection.DD("scope")));
                request.OW().J("scope", NetSuiteOAuth.ValidateScope(connection.DD("scope")));
            }
        }
    }
    request.FC("HMAC-SHA256");
    this.activeRequest = request;
}
public override void StoreAuthTokens(ConfigSource source, string data) {
    Connection connection = (Connection)source.nB("connection");
    string version = NetSuiteOAuth.ResolveOAuthVersion(connection);
    this.activeRequest.C(version);
    // For 1.0, the request's hd() value is saved as AuthToken and its hp() value as both
    // AuthSecret and AuthKey, before the base class stores the rest.
    if (StringUtil.yW("1.0", version)) {
        source.qY("AuthToken", this.activeRequest.hd());
        source.qY("AuthSecret", this.activeRequest.hp());
        source.qY("AuthKey", this.activeRequest.hp());
    }
    base.StoreAuthTokens(source, data);
}
public override void ThrowDetailedError(ConnectorException2 error) {
    // When the request holds response text, each entry under /json/error adds its code and message
    // to the error text, keeping the original's r() and y() values. The error is thrown either
    // way.
    string body = this.activeRequest.Oq();
    if (!StringUtil.Ot(body)) {
        JsonDocument json = new JsonDocument(this.activeRequest.CR());
        json.J(this.activeRequest.Oq(), "/json/error");
        PathTracker details = new PathTracker();
        for (int i = 0; i < json.b(); i++) {
            details.FX(json.p().qP(i).Fa("code")).FX(" - ").FX(json.p().qP(i).Fa("message"));
        }
        error = new ConnectorException2(error.r(), error.O() + " " + details, error.y());
    }
    throw error;
}
private OAuthRequest activeRequest = null;
}
}
