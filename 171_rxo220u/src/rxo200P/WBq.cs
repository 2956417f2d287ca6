/*
 * Gets a Google OAuth access token in one of three ways: a signed JWT from a key (a JSON key read
 * by WBA or a cert store), the instance metadata service when AuthScheme is GCPInstanceAccount, or
 * the authorization-code flow in APP or Web mode. The metadata path writes its own values and
 * returns early. The other paths end by writing authtoken and related values, then calling Ru. On
 * code-flow errors, CheckErrorResponse turns the server's JSON error into a readable exception;
 * otherwise the original exception is rethrown.
 */
namespace rxo200P {
internal class WBq : WBT, qL {
    public string Dx() {
        return null;
    }
    public void DD(iVj context) {
        k = context;
        bool useJwt = LF.Cf(context.Lu("oauth_use_jwt"), false);
        string authScheme = context.Lu("AuthScheme");
        if ((LF.Sk(context.Lu("client_id")) || LF.Sk(context.Lu("client_secret"))) && !useJwt) {
            throw WBX.g("GetOAuthAccessTokenException", "Both the OAuth Client Id and Client Secret must be specified.", new object[0]);
        }
        if (LF.B()) {
            LF.hm(context, null);
        }
        WLq oauth = WLq.AA(k);
        oauth.V("2.0");
        oauth.XW("Google Authorization Successful!");
        oauth.XV("Google Authorization Failed!");
        // Xq is set unless hiderequestfromlogfile is explicitly false.
        if (LF.Cf(context.Lu("hiderequestfromlogfile"), true)) {
            oauth.Xq(true);
        }
        if (useJwt) {
            int validity = WRj.k(context.Lu("jwt_validity_time"));
            // A jwt_validity_time of 3600 is accepted, while 3601 throws the expired-token
            // message.
            if (validity > 3600) {
                throw WBX.g("GetOAuthAccessTokenException", "The token is expired. Tokens are valid for 3600 seconds.", new object[0]);
            }
            oauth.XG(validity);
            oauth.Xe(context.Lu("jwt_cert_store_password"));
            oauth.Xi(context.Lu("jwt_cert_subject"));
            oauth.HF(context.Lu("jwt_subject"));
            oauth.X("https://www.googleapis.com/oauth2/v3/token");
            oauth.Hd("https://www.googleapis.com/oauth2/v3/token");
            oauth.Hn("RSA-SHA256");
            oauth.Hm(context.Lu("scope"));
            bool useJsonKey = LF.Cf(context.Lu("use_google_json_key"), false);
            // With a JSON key, WBA parses the file named by jwt_cert_store and loads its key and
            // client email into oauth. Otherwise the store type and store are used as given.
            if (useJsonKey) {
                WBA keyReader = new WBA(k, oauth, context.Lu("jwt_cert_store"));
                keyReader.e();
            } else {
                oauth.XA(context.Lu("jwt_cert_store_type"));
                oauth.XH(context.Lu("jwt_cert_store"));
            }
            WLj.J(oauth, context, true);
        } else {
            if (LF.CY(authScheme, "GCPInstanceAccount")) {
                Wi metadataRequest = new Wi(context.Ky());
                metadataRequest.Av("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/default/token");
                metadataRequest.ld("application/json");
                metadataRequest.n("application/json");
                // The metadata server requires this header on token requests.
                metadataRequest.l("Metadata-Flavor", "Google");
                iP connection = new iP(metadataRequest, true);
                try {
                    string response = new WF().m(connection);
                    iH json = new iH();
                    json.u(true);
                    json.j(response);
                    json.o();
                    json.K("/json/access_token");
                    string instanceToken = LF.Dh(json.V(), true);
                    json.K("/json/expires_in");
                    string expiresIn = LF.Dh(json.V(), true);
                    context.Rv("authtoken", instanceToken);
                    context.Rv("expires_in", expiresIn);
                    // Returns before the generic output below, so only authtoken and expires_in
                    // are written on this path.
                    context.Ru("Google authentication", null);
                    return;
                } catch (Oq) {
                    throw;
                } catch (System.Exception ex) {
                    throw new HB("CoreException", LF.jQ(ex));
                } finally {
                    try {
                        // Errors from closing the connection are ignored, so they cannot mask the
                        // result or the original error.
                        connection.g();
                    } catch (System.Exception) {
                    }
                }
            }
            oauth.X("https://accounts.google.com/o/oauth2/token");
            // authmode defaults to Web and is upper-cased, so app and App also select the APP
            // branch.
            string authMode = LF.Cp(context.Lu("authmode"), "Web").ToUpper();
            try {
                if (authMode.Equals("APP")) {
                    WBg.h(oauth, context);
                    string callbackUrl = context.Lu("callback_url");
                    // An empty callback_url falls back to a local loopback address, and one
                    // specific hosted callback is swapped for a fixed local port.
                    if (LF.Sk(callbackUrl)) {
                        callbackUrl = "http://127.0.0.1/";
                    } else if (LF.CY(callbackUrl, "https://oauth.evdefen.com/oauth/")) {
                        callbackUrl = "http://127.0.0.1:33333/";
                    }
                    oauth.t(callbackUrl);
                    WLj.X(oauth, context, true, 1);
                } else {
                    // Web mode passes the code, refresh token and redirect_uri inputs straight to
                    // oauth.
                    oauth.W(context.Lu("code"));
                    oauth.Xo(context.Lu("refreshToken"));
                    oauth.t(context.Lu("redirect_uri"));
                    WLj.X(oauth, context, true, 0);
                }
            } catch (HB) {
                // The failed reply is inspected only when both its body and its content type are
                // present.
                string responseBody = oauth.YO();
                string contentType = oauth.YI();
                if (!LF.Sk(responseBody) && !LF.Sk(contentType)) {
                    CheckErrorResponse(context, responseBody, contentType);
                }
                throw;
            }
        }
        string accessToken = oauth.YS();
        string refreshToken = oauth.TO();
        iPF parameters = oauth.YM();
        // refresh_token and expires_in are copied from the extra parameters, with keys matched
        // case-insensitively. A non-empty refresh token from TO() is then written again below.
        if (parameters != null && parameters.B() > 0) {
            iTU keys = parameters.A();
            while (keys.NH()) {
                string key = ((string)keys.Nf()).ToLower();
                if (key.Equals("refresh_token")) {
                    context.Rv("refresh_token", (string)parameters.t(key));
                }
                if (key.Equals("expires_in")) {
                    context.Rv("expires_in", (string)parameters.t(key));
                }
            }
        }
        context.Rv("authtoken", accessToken);
        if (!LF.Sk(refreshToken)) {
            context.Rv("refresh_token", refreshToken);
        }
        context.Ru("Google authentication", null);
    }
    private static void CheckErrorResponse(iVj context, string responseBody, string contentType) {
        bool parsed = true;
        ked<iBq> items = null;
        // JSON replies are parsed. XML replies count as parsed but leave items null, so nothing is
        // thrown for them, and any other type is skipped.
        if (contentType.Contains("application/json")) {
            Wg parser = new Wg(context);
            parser.F(responseBody, "/json");
            items = parser.T();
        } else if (!contentType.Contains("application/xml")) {
            parsed = false;
        }
        if (parsed && items != null && items.EL() > 0) {
            iBq item = items.GD(0);
            string message = "";
            // For example, error invalid_grant with description Bad Request gives the message
            // invalid_grant => Bad Request. With no error field the message stays empty and
            // nothing is thrown.
            if (item.bP("error") != null) {
                message += item.bP("error");
                if (item.bP("error_description") != null) {
                    message = message + " => " + item.bP("error_description");
                }
            }
            if (!"".Equals(message)) {
                throw new HB("", message);
            }
        }
    }
}
}
