/*
 * Holds OAuth 1.0 client settings and session values in private fields, each read and written
 * through paired getter and setter methods, and adapts them to one service in the subclass oLK.
 * oLK's constructor fills the base fields from an oQY context by looking up keys such as
 * oauth_client_id, callbackurl and authmode. oLK.k then sends a GET or POST through an ovo object.
 * The authorization header for that request comes from oLG.b, which receives the oLK itself, so
 * the constructor's values must be in place before k runs. Most string setters turn null into an
 * empty string; Ro, RR, RA, Rw and Rk store their argument as given.
 */
using System;
using System.Collections;
using System.Net;
using System.Security.Cryptography;
using System.Web;
namespace rno150G
{
    /// <summary>
    /// Each getter returns its backing field unchanged, and no method checks one field against
    /// another. Keeping the URLs, keys and token consistent is left to the callers.
    /// </summary>
    internal class oLA
    {
        public string y()
        {
            string result = this.textValue15;

            return result;
        }

        public string U()
        {
            string result = this.accessTokenUrl;

            return result;
        }

        /// <summary>
        /// Null becomes an empty string, so string building on the access token URL never meets
        /// null. The same guard is used by the setters for the request token URL, authorization
        /// URL, verifier, client id, client secret, callback URL, token, token secret and
        /// textValue11.
        /// </summary>
        public void A(string text)
        {
            bool flag = text == null;

            if (flag)
            {
                text = "";
            }
            this.accessTokenUrl = text;
        }

        public string W()
        {
            string result = this.requestTokenUrl;

            return result;
        }

        public void y(string text)
        {
            bool flag = text == null;

            if (flag)
            {
                text = "";
            }
            this.requestTokenUrl = text;
        }

        public string G()
        {
            string result = this.authorizationUrl;

            return result;
        }

        public void d(string text)
        {
            bool flag = text == null;

            if (flag)
            {
                text = "";
            }
            this.authorizationUrl = text;
        }

        public string j()
        {
            string result = this.verifier;

            return result;
        }

        public void q(string text)
        {
            bool flag = text == null;

            if (flag)
            {
                text = "";
            }
            this.verifier = text;
        }

        /// <summary>
        /// No method writes oauthVersion, so this always returns the "1.0" set in its initializer.
        /// </summary>
        public string S()
        {
            string result = this.oauthVersion;
            
            return result;
        }

        public string b()
        {
            string result = this.clientId;

            return result;
        }

        public void S(string text)
        {
            bool flag = text == null;

            if (flag)
            {
                text = "";
            }
            this.clientId = text;
        }

        public string X()
        {
            string result = this.clientSecret;

            return result;
        }

        public void t(string text)
        {
            bool flag = text == null;

            if (flag)
            {
                text = "";
            }
            this.clientSecret = text;
        }

        public string H()
        {
            string result = this.textValue14;

            return result;
        }

        public string A()
        {
            string result = this.callbackUrl;

            return result;
        }

        public void i(string text)
        {
            bool flag = text == null;

            if (flag)
            {
                text = "";
            }
            this.callbackUrl = text;
        }

        public string Ly()
        {
            string result = this.token;

            return result;
        }

        public void M(string text)
        {
            bool flag = text == null;

            if (flag)
            {
                text = "";
            }
            this.token = text;
        }

        public string LU()
        {
            string result = this.tokenSecret;

            return result;
        }

        public void l(string text)
        {
            bool flag = text == null;

            if (flag)
            {
                text = "";
            }
            this.tokenSecret = text;
        }

        public int LW()
        {
            int result = this.intValue3;

            return result;
        }

        public string LG()
        {
            string result = this.textValue9;

            return result;
        }

        public string Lj()
        {
            string result = this.textValue10;

            return result;
        }

        public odv LS()
        {
            odv result = this.parameters;

            return result;
        }

        /// <summary>
        /// A null argument is replaced by a new empty odv. After any call, LS returns an object
        /// rather than null, which keeps the field's initial non-null state.
        /// </summary>
        public void n(odv valueobject)
        {
            bool flag = valueobject == null;

            if (flag)
            {
                valueobject = new odv();
            }
            this.parameters = valueobject;
        }

        public odv Lb()
        {
            odv result = this.extraParameters;

            return result;
        }

        public string LX()
        {
            string result = this.textValue11;

            return result;
        }

        public void f(string text)
        {
            bool flag = text == null;

            if (flag)
            {
                text = "";
            }
            this.textValue11 = text;
        }

        public bool LH()
        {
            bool result = this.optionFlag;

            return result;
        }

        public string LA()
        {
            string result = this.textValue1;

            return result;
        }

        public string Uy()
        {
            string result = this.textValue2;

            return result;
        }

        public string UL()
        {
            string result = this.textValue3;

            return result;
        }

        public string UU()
        {
            string result = this.textValue4;

            return result;
        }

        public string UW()
        {
            string result = this.textValue8;

            return result;
        }

        public int UR()
        {
            int result = this.intValue2;

            return result;
        }

        public string Up()
        {
            string result = this.textValue5;

            return result;
        }

        public int UG()
        {
            int result = this.intValue1;

            return result;
        }

        public string Uj()
        {
            string result = this.textValue6;

            return result;
        }

        public string UC()
        {
            string result = this.textValue7;

            return result;
        }

        public string US()
        {
            string result = this.successMessage;

            return result;
        }

        /// <summary>
        /// Unlike the guarded setters above, Ro stores null as given, so US can return null after
        /// Ro(null); RR, RA, Rw and Rk behave the same way.
        /// </summary>
        public void Ro(string text)
        {
            this.successMessage = text;
        }

        public string Ub()
        {
            string result = this.failureMessage;

            return result;
        }

        public void RR(string text)
        {
            this.failureMessage = text;
        }

        public string UI()
        {
            string result = this.textValue12;

            return result;
        }

        public string Ue()
        {
            string result = this.textValue13;

            return result;
        }

        public void RA(string text)
        {
            this.textValue13 = text;
        }

        public void RB(int num)
        {
            this.intValue4 = num;
        }

        public string UD()
        {
            string result = this.logFile;

            return result;
        }

        public void Rw(string text)
        {
            this.logFile = text;
        }

        public string UX()
        {
            string result = this.verbosity;

            return result;
        }

        public void Rk(string text)
        {
            this.verbosity = text;
        }

        public bool UT()
        {
            bool result = this.stateFlag;

            return result;
        }

        public byte[] Um()
        {
            byte[] result = this.rawData;

            return result;
        }

        public oQY UV()
        {
            oQY result = this.context;

            return result;
        }

        /// <summary>
        /// oLK's constructor calls this with the same context it keeps in its own d field, so both
        /// fields refer to one context object.
        /// </summary>
        public void RC(oQY contextData)
        {
            this.context = contextData;
        }

        private oQY context;

        private string accessTokenUrl = "";

        private string requestTokenUrl = "";

        private string authorizationUrl = "";

        private string verifier = "";

        /// <summary>
        /// Fixed version string; there is no setter for it.
        /// </summary>
        private string oauthVersion = "1.0";

        private string clientId = "";

        private string clientSecret = "";

        private string callbackUrl = "";

        private string token = "";

        private string tokenSecret = "";

        private bool optionFlag = false;
        
        private byte[] rawData;

        private string textValue1 = "";

        private string textValue2 = "";

        private string textValue3 = "";

        private string textValue4 = "";

        private int intValue1 = 0;

        private string textValue5 = "";

        private string textValue6 = "";

        private string textValue7 = "";

        private string textValue8 = "";

        private int intValue2 = 3600;

        private int intValue3 = 0;

        private string textValue9 = "";

        private string textValue10 = "";

        private odv parameters = new odv();

        private odv extraParameters = new odv();

        private string textValue11 = "";
        
        /// <summary>
        /// Returned by US until Ro replaces it; failureMessage below works the same way through RR
        /// and Ub.
        /// </summary>
        private string successMessage = "OAuth Get Authorization Successful!";

        private string failureMessage = "OAuth Get Authorization Failed!";

        private string textValue12 = "";

        private string textValue13 = "";

        private string logFile = "";

        private string verbosity = "";

        private int intValue4 = -1;

        private string textValue14 = "";

        private bool stateFlag = false;

        private string textValue15 = "";
    }

    /// <summary>
    /// Configures the base settings for one OAuth 1.0 service and sends requests signed through
    /// oLG.b.
    /// </summary>
    internal class oLK : oLA
    {
        
        /// <summary>
        /// Reads every setting from the context once, at construction. Later changes to the context
        /// do not reach this object unless the setters are called again.
        /// </summary>
        internal oLK(oQY context)
        {
            this.d = context;
            
            base.RC(context);
            base.S(context.oD("oauth_client_id"));
            base.t(context.oD("oauth_client_secret"));
            // The access token and request token endpoints are fixed. Only the authorization
            // endpoint can be overridden, through auth_url.
            base.A("https://oauth.intuit.com/oauth/v1/get_access_token");

            String authmode;

            // When oYG.ud is false for auth_url, that value replaces the built-in authorization
            // endpoint; otherwise the built-in one is used.
            if (!oYG.ud(context.oD("auth_url")))
            {
                base.d(context.oD("auth_url"));
            }
            else
            {
                base.d("https://appcenter.intuit.com/Connect/Begin");
            }


            base.y("https://oauth.intuit.com/oauth/v1/get_request_token");
            base.i(context.oD("callbackurl"));
            // The mode is upper-cased before the comparison, so "app", "App" and "APP" all match.
            // "Web" is passed as the second argument to oYG.E.
            authmode = oYG.E(context.oD("authmode"), "Web").ToUpper();

            // In APP mode, token, secret and verifier keep their empty initial values. Any mode
            // other than APP copies them from the token, secret_key and verifier inputs.
            if (!authmode.Equals("APP"))
            {
                base.M(context.oD("token"));
                base.l(context.oD("secret_key"));
                base.q(context.oD("verifier"));
            }
            base.Rw(context.oD("logfile"));
            base.Rk(context.oD("verbosity"));
        }

        /// <summary>
        /// Sends one request and returns the response text from E or X. text is the method, text2
        /// the URL, parameters the query pairs and text4 the body passed to G. text3 is not read
        /// here.
        /// </summary>
        public string k(ovo http, string text, string text2, odv parameters, string text3, string text4)
        {
            http.c("UsePlatformSecurityAPI=true");
            http.c("UserAgent=MelmeTro Data Provider Engine - www.melmetro.com");
            http.S("application/xml");

            string str = "";

            // The query string is built only when parameters is non-null and P() is not zero;
            // otherwise str stays empty and no "?" is added.
            if (parameters != null && parameters.P() != 0)
            {
                ohP modStringBuilder = new ohP();

                // Each entry is appended as key=value&, with no encoding in this method. Values
                // must already be in their final form; oLr passes them through oLG.t before adding
                // them.
                foreach (DictionaryEntry dictionaryEntry in parameters)
                {
                    modStringBuilder.kh(dictionaryEntry.Key.ToString() + "=");
                    modStringBuilder.kh(dictionaryEntry.Value.ToString());
                    modStringBuilder.kh("&");
                }

                // Drops the trailing "&". For {a:1, b:2} the builder holds "a=1&b=2&" (8
                // characters), and the first 7 give "a=1&b=2".
                str = ohs.d(modStringBuilder, 0, modStringBuilder.y() - 1);
            }

            // Upper-casing lets "get" and "post" work. Any other method skips both branches and
            // returns "" without calling E or X, although the header is still computed.
            text = text.ToUpper();
            string result = "";

            if (text.Equals("GET"))
            {
                // For GET, the query is joined to the URL here, so it is part of the URL given
                // both to oLG.b and to E.
                text2 += str.Length > 0 ? "?" + str : "";
            }
            else if (text.Equals("POST"))
            {
                // For POST, only text4 is passed on, through G; the query string built above is
                // not attached.
                http.G(text4);
            }

            // The header is computed only after the URL is final. For GET, moving this line above
            // the query append would give oLG.b a URL without the parameters that are actually
            // sent.
            http.v(oLG.b(this, text, text2));

            if (text.Equals("GET"))
            {
                result = http.E(text2);
            }
            else if (text.Equals("POST"))
            {
                result = http.X(text2);
            }

            return result;
        }

        /// <summary>
        /// The context passed to the constructor; the base class holds the same one through RC.
        /// </summary>
        internal oQY d;
    }
}
