/*
 * Obtains an OAuth access token for MailChimp and writes it, together with the datacenter, to the
 * RequestContext. Execute validates grant_type and authmode, configures an AuthorizationUrlBuilder
 * with the token endpoint and the result messages, then takes the APP or WEB path into
 * OAuthTokenHelper.U. On failure, CheckErrorResponse may turn a JSON error body into a clearer
 * MailChimpException; otherwise the original is rethrown. On success, the new token is used to
 * fetch the datacenter when none was given.
 */
namespace App.Records {

    internal class OAuthAuthorizeHandler : OAuthAuthorizationHelper, IOperation {
        public void Execute(RequestContext context) {
            AuthorizationUrlBuilder builder;
            string authMode;
            string errorResponse;
            string contentType;
            bool flag;
            // Runs first, so a bad grant_type or authmode fails before any builder or network
            // work.
            ValidateInputs(context);
            builder = AuthorizationUrlBuilder.Nu(context);
            builder.H("2.0");
            builder.fJ("MailChimp Authorization Successful!");
            builder.fK("MailChimp Authorization Failed!");
            builder.o("https://login.mailchimp.com/oauth2/token");
            // The default Web is upper-cased to WEB, the value ValidateInputs accepts. Any value
            // other than APP takes the WEB path.
            authMode = PropertyChecker.Nt(context.dc("authmode"), "Web").ToUpper();
            try {
                flag = !(authMode.Equals("APP"));
                if (!flag) {
                    OAuthAuthorizationHelper.BuildAuthorizationUrl(builder, context);
                    // In APP mode, the callback prepared by BuildAuthorizationUrl is replaced
                    // before the token call. It becomes callbackurl as given, or an empty string
                    // when XE holds for it.
                    flag = PropertyChecker.XE(context.dc("callbackurl"));
                    if (!flag) {
                        builder.K(context.dc("callbackurl"));
                    } else {
                        builder.K("");
                    }
                    OAuthTokenHelper.U(builder, context, true, 1);
                } else {
                    // The WEB path passes the verifier and refreshToken values and calls U with 0
                    // instead of 1.
                    builder.W(context.dc("verifier"));
                    builder.fz(context.dc("refreshToken"));
                    builder.K(context.dc("callbackurl"));
                    OAuthTokenHelper.U(builder, context, true, 0);
                }
            } catch (MailChimpException error) {
                errorResponse = builder.US();
                contentType = builder.UE();
                // CheckErrorResponse runs only when XE holds for neither the error body nor its
                // content type. If it finds no error field, the original exception is rethrown.
                flag = PropertyChecker.XE(errorResponse) || PropertyChecker.XE(contentType);
                if (!flag) {
                    CheckErrorResponse(context, errorResponse, contentType);
                }
                throw error;
            }
            // expires_in is always reported as -1.
            context.Oh("expires_in", "-1");
            context.Oh("oauthtoken", builder.W());
            // A DataCenter that was supplied is echoed back; otherwise GetDataCenter makes one
            // more request using the new token.
            flag = !PropertyChecker.XE(context.dc("DataCenter"));
            if (!flag) {
                context.Oh("DataCenter", MailChimpClientBase.GetDataCenter(context, builder.W()));
            } else {
                context.Oh("DataCenter", context.dc("DataCenter"));
            }
            context.wS();
        }

        /// <summary>
        /// grant_type defaults to CODE and authmode to WEB; both values are checked with NI.
        /// </summary>
        private void ValidateInputs(RequestContext context) {
            string grantType = PropertyChecker.Nt(context.dc("grant_type"), "CODE");
            string authMode;
            bool valid;
            valid = PropertyChecker.NI(grantType, "CODE") || PropertyChecker.NI(grantType, "REFRESH");
            if (!valid) {
                throw new MailChimpException("500", "Allowed values for \"grant_type\" input are CODE and REFRESH.");
            }
            authMode = PropertyChecker.Nt(context.dc("authmode"), "WEB");
            valid = PropertyChecker.NI(authMode, "APP") || PropertyChecker.NI(authMode, "WEB");
            if (!valid) {
                throw new MailChimpException("500", "Allowed values for \"authmode\" input are APP and WEB.");
            }
        }

        /// <summary>
        /// Parses the error body under /json and looks only at the first row.
        /// </summary>
        private static void CheckErrorResponse(RequestContext context, string response, string contentType) {
            ItemList<ParameterCollection> rows = null;
            XmlResponseBuilder builder = new XmlResponseBuilder(context);
            builder.Y(contentType);
            builder.r(response, "/json");
            rows = builder.K();
            ParameterCollection row;
            string message;
            bool empty;
            empty = rows == null || !(rows.jc() > 0);
            if (!empty) {
                row = rows.LL(0);
                message = "";
                // Example: error invalid_grant with error_description bad code gives the message
                // "invalid_grant => bad code". A description without an error field is ignored,
                // and nothing is thrown here.
                empty = row.kR("error") == null;
                if (!empty) {
                    message += row.kR("error");
                    empty = row.kR("error_description") == null;
                    if (!empty) {
                        message = message + " => " + row.kR("error_description");
                    }
                }
                empty = "".Equals(message);
                if (!empty) {
                    throw new MailChimpException("", message);
                }
            }
        }

        public string GetProcessingUrl() {
            string url = null;
            return url;
        }
    }
}
