/*
 * Builds a Google OAuth authorization URL. DD validates the connection attributes with
 * AttributeRule checks, h configures the OAuth object, and DD writes the URL returned by WLj.V to
 * the output. WBq also calls h for its APP flow, so the defaults in h must stay consistent with
 * the rules here.
 */
namespace rxo200P {
internal class WBg : qL {
    public string Dx() {
        return null;
    }
    public void DD(iVj context) {
        ValidateAttributes(context.Ky());
        WLq oauth = WLq.AA(context);
        context.Rv("url", U(oauth, context));
        context.KP();
    }
    private static void ValidateAttributes(iBq attributes) {
        // client_id and scope have no default, so they must be present. The other attributes fall
        // back to a default and, when set, must match one of their listed values.
        new WBg.AttributeRule("client_id").Check(attributes);
        new WBg.AttributeRule("scope").Check(attributes);
        new WBg.AttributeRule("response_type", "code", "CODE,TOKEN").Check(attributes);
        new WBg.AttributeRule("access_type", "online", "ONLINE,OFFLINE").Check(attributes);
        new WBg.AttributeRule("prompt", "CONSENT", "NONE,CONSENT,SELECT_ACCOUNT").Check(attributes);
    }
    public static void h(WLq oauth, iVj context) {
        oauth.V("2.0");
        oauth.e("https://accounts.google.com/o/oauth2/auth");
        oauth.t(context.Lu("redirect_uri"));
        // Any response_type other than code selects the implicit flow.
        string responseType = LF.Cp(context.Lu("response_type"), "code");
        if (responseType.ToLower().Equals("code")) {
            oauth.HX("code");
        } else {
            oauth.HX("implicit");
        }
        string scope = context.Lu("scope");
        if (!LF.Sk(scope)) {
            oauth.YM().t("scope", scope);
        }
        // These defaults mirror those in ValidateAttributes and are lower-cased before being added
        // as extra parameters.
        oauth.YM().t("access_type", LF.Cp(context.Lu("access_type"), "online").ToLower());
        oauth.YM().t("prompt", LF.Cp(context.Lu("prompt"), "consent").ToLower());
    }
    public static string U(WLq oauth, iVj context) {
        h(oauth, context);
        return WLj.V(oauth, context, true);
    }
    private sealed class AttributeRule {
        private string name;
        private string defaultValue;
        private string allowedValues;
        public AttributeRule(string name) {
            this.name = name;
        }
        public AttributeRule(string name, string defaultValue, string allowedValues) {
            this.name = name;
            this.defaultValue = defaultValue;
            this.allowedValues = allowedValues;
        }
        /// <summary>
        /// An empty value passes whenever a default exists. For example, prompt set to
        /// SELECT_ACCOUNT passes, while prompt set to LOGIN fails with the list of eligible values.
        /// </summary>
        public void Check(iBq attributes) {
            string value = attributes.bP(name);
            if (LF.Sk(value)) {
                if (LF.Sk(defaultValue)) {
                    throw new HB("300", LF.Dj("The attribute {0} is required by GetOAuthAuthorizationURL.", name));
                }
            } else if (!LF.Sk(allowedValues)) {
                bool found = false;
                // The allowed list is split on commas, and the first match ends the search.
                foreach (string allowed in LF.PR(allowedValues, true, ",")) {
                    if (LF.CY(value, allowed)) {
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    string format = "The operation GetOAuthAuthorizationURL expects one of the following as a value for the attribute '{0}'. The eligible values are: {1}";
                    throw new HB("300", LF.De(format, new string[] { name, allowedValues }));
                }
            }
        }
    }
}
}
