/*
 * Fills in NetSuite OAuth token requests before login, saves the returned tokens and adds detail
 * to OAuth errors. ApplyLoginParameters branches on the resolved OAuth version. Version 1.0 needs
 * an account realm and a key or secret. Later versions take either the JWT client-assertion setup
 * in ConfigureJwt or a basic-auth flow whose state and scope depend on AuthMode and on whether the
 * connection has its own oauthclientid. Both paths end by passing any authtoken and HMAC-SHA256 to
 * the request.
 */
using System.Collections.Generic;

namespace NetSuiteConnector {
internal class OAuthLoginHandler : OAuthBaseHandler {
public override void ApplyLoginParameters(ConfigSource source, OAuthRequest request) {
    Connection connection = (Connection)source.nB("connection");
    string version = NetSuiteOAuth.ResolveOAuthVersion(connection);
    request.C(version);
    // accountId is read before the version check, so the APP-mode requirement further down tests
    // the raw accountid input.
    string accountId = source.nn("accountid");
    bool useJwt = StringUtil.yV(source.nn("oauth_use_jwt"), false);
    if (StringUtil.yW(version, "1.0")) {
        if (StringUtil.Ot(accountId)) {
            throw ErrorMessages2.CreateException("", "An account must be specified in order to login to NetSuite.", new object[0]);
        }
        accountId = NetSuiteRequest.ToEnumName(source.nn("accountid"));
        request.OW().J("realm", accountId);
        request.OW().J("realm", accountId);
        // AuthKey takes precedence over AuthSecret; if neither is set, FT is not called.
        if (!StringUtil.Ot(source.nn("AuthKey"))) {
            request.FT(source.nn("AuthKey"));
        }
        else if (!StringUtil.Ot(source.nn("AuthSecret"))) {
            request.FT(source.nn("AuthSecret"));
        }
    }
    else {
        if (StringUtil.yW(connection.DY(), "SuiteTalk")) {
            throw new ConnectorException2("OAuth", "OAuth 2.0 is not available for the SuiteTalk schema.");
        }
        // When oauth_use_jwt is set, ConfigureJwt replaces the whole basic-auth setup below.
        if (useJwt) {
            ConfigureJwt(source, request);
        }
        else {
            request.Mg("useBasicAuthToGetToken");
            if (StringUtil.Ot(connection.DD("oauthclientid"))) {
                request.FM("https://oauth.broker.example/oauth/");
            }
            // In APP mode without an oauthclientid, state carries the connection's CallbackURL or
            // a fixed local value. With an oauthclientid, a placeholder state is added only if
            // none exists. Outside APP mode any existing state is removed.
            if (StringUtil.yW(source.nn("AuthMode"), "APP")) {
                if (StringUtil.Ot(connection.DD("oauthclientid"))) {
                    request.FM("https://oauth.broker.example/oauth/");
                    if (!StringUtil.Ot(connection.DD("CallbackURL"))) {
                        request.OW().J("state", connection.DD("CallbackURL"));
                    }
                    else {
                        request.OW().J("state", "http://localhost:33333");
                    }
                }
                else if (!request.OW().ContainsKey("state")) {
                    request.OW().J("state", "NetSuite_Required_State_");
                }
                // Without an oauthclientid the scope is fixed to restlets rest_webservices.
                // Otherwise, when the input scope gives an Ot result from ValidateScope, the
                // connection's scope is required and used.
                if (StringUtil.Ot(connection.DD("oauthclientid"))) {
                    request.x("restlets rest_webservices");
                    request.OW().J("scope", "restlets rest_webservices");
                }
                else if (StringUtil.Ot(NetSuiteOAuth.ValidateScope(source.nn("scope"))) && StringUtil.yW("APP", source.nn("AuthMode"))) {
                    if (StringUtil.Ot(NetSuiteOAuth.ValidateScope(connection.DD("scope")))) {
                        throw new ConnectorException2("OAuth", "When using OAuth 2.0, NetSuite requires that a scope be provided. Either specify the scope in the connection properties, or in the input while calling the GetOAuthAccessToken procedure.");
                    }
                    request.x(NetSuiteOAuth.ValidateScope(connection.DD("scope")));
                    request.OW().J("scope", NetSuiteOAuth.ValidateScope(connection.DD("scope")));
                }
                // An AccountID is mandatory in APP mode; the check comes after state and scope are
                // set.
                if (StringUtil.Ot(accountId)) {
                    throw new ConnectorException2("OAuth", "When using OAuth 2.0, NetSuite requires that an AccountID be provided.");
                }
            }
            else if (request.OW().ContainsKey("state")) {
                request.OW().Remove("state");
            }
        }
    }
    if (!StringUtil.Ot(source.nn("authtoken"))) {
        request.Fb(source.nn("authtoken"));
    }
    request.FC("HMAC-SHA256");
}
/// <summary>
/// Sets up a client_credentials grant that sends a jwt-bearer client_assertion to access_token_url
/// and carries no state.
/// </summary>
private static void ConfigureJwt(ConfigSource source, OAuthRequest request) {
    long tick;
    string scope;
    ConnectionStringDictionary headerParams, tokenParams;
    // When OfflineTestsJWTTick is present, it fixes the tick through Mv; StringUtil.yN gets -1 as
    // its fallback argument.
    if (!StringUtil.Ot(source.nn("OfflineTestsJWTTick"))) {
        tick = StringUtil.yN(source.nn("OfflineTestsJWTTick"), -1L);
        request.Mv(tick);
    }
    scope = source.nn("JWTScope");
    request.MT(scope);
    headerParams = new ConnectionStringDictionary();
    // One extra header parameter is added only when both its name and its value are present;
    // otherwise an empty dictionary is passed to Mb.
    if (!(StringUtil.Ot(source.nn("jwt_extraHeaderParams")) || StringUtil.Ot(source.nn("jwt_extraHeaderParamsValue")))) {
        headerParams.J(source.nn("jwt_extraHeaderParams"), source.nn("jwt_extraHeaderParamsValue"));
    }
    request.Mb(headerParams);
    request.Mg("notIncludeCredentials");
    request.FK("client");
    request.MD("*");
    request.MF("client_assertion");
    request.M(source.nn("access_token_url"));
    request.MU(source.nn("access_token_url"));
    request.OW().Remove("state");
    tokenParams = new ConnectionStringDictionary();
    tokenParams.J("client_assertion_type", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
    tokenParams.J("grant_type", "client_credentials");
    request.FZ(tokenParams);
}
/// <summary>
/// hp() is saved as OAuthAccessTokenSecret and kC() as OAuthRefreshToken before the base class
/// saves its own values.
/// </summary>
public override void SaveTokens(ConfigSource source, OAuthRequest request) {
    source.qY("OAuthAccessTokenSecret", request.hp());
    source.qY("OAuthRefreshToken", request.kC());
    base.SaveTokens(source, request);
}
public override void AppendErrorDetails(ConnectorException2 error) {
    // If U.Oq() gives text, each /json/error entry's code and message are appended to the error
    // message. The enriched error then goes to the base class rather than being thrown here.
    string body = U.Oq();
    if (!StringUtil.Ot(body)) {
        JsonDocument json = new JsonDocument(U.CR());
        json.J(U.Oq(), "/json/error");
        PathTracker details = new PathTracker();
        for (int i = 0; i < json.b(); i++) {
            details.FX(json.p().qP(i).Fa("code")).FX(" - ").FX(json.p().qP(i).Fa("message"));
        }
        error = new ConnectorException2(error.r(), error.O() + " " + details, error.y());
    }
    base.AppendErrorDetails(error);
}
}
}
