/*
 * Prepares an AuthorizationUrlBuilder for the OAuth 2.0 authorize endpoint with a code response
 * type, the callback and an optional state. It returns the URL that OAuthTokenHelper.P produces
 * from that builder.
 */
namespace App.Records {

    internal class OAuthAuthorizationHelper {
        public static string BuildAuthorizationUrl(AuthorizationUrlBuilder builder, RequestContext context) {
            builder.H("2.0");
            builder.s("https://login.mailchimp.com/oauth2/authorize");
            string callbackUrl = context.dc("callbackurl");
            string state;
            string url;
            bool empty;
            empty = PropertyChecker.XE(callbackUrl);
            if (!empty) {
                // The callback is lower-cased before the localhost test, so any casing matches,
                // and K receives the whole callback in lower case. A callback containing localhost
                // is first passed through IT with localhost and 127.0.0.1.
                callbackUrl = callbackUrl.ToLower();
                empty = !(callbackUrl.Contains("localhost"));
                if (!empty) {
                    callbackUrl = PropertyChecker.IT(callbackUrl, "localhost", "127.0.0.1");
                }
            }
            builder.K(callbackUrl);
            builder.pW("code");
            state = context.dc("state");
            empty = PropertyChecker.XE(state);
            if (!empty) {
                // state is added through UC() only when XE does not hold for it.
                builder.UC().o("state", state);
            }
            url = OAuthTokenHelper.P(builder, context, true);
            return url;
        }
    }
}
