/*
 * Gathers every setting for one OAuth exchange into a single object: endpoint URLs, client
 * credentials, tokens, signature and JWT options, plus log, proxy and firewall values. The static
 * factories build it. nw reads through an Iol's NN and keeps that Iol; nJ reads an IMg and also
 * fills the JWT extra headers, extra claims and assertion name. Both run setters in a set order,
 * and s must follow Ju because s adds a "state" entry to the collection Ju installs. The URL,
 * credential and JWT setters turn null into "", while the log, proxy and firewall setters store
 * values as given.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using System.Web;

namespace ue240u {
    internal class IHo {
        /// <summary>
        /// The Iol this instance was built from when nw is used. It is set through nq and read
        /// through hC.
        /// </summary>
        private Iol connectionProps;
        /// <summary>
        /// This field and the six below are exposed read-only through jx, jT, jr, jb, jZ, jq and
        /// hf. This class gives them no setter.
        /// </summary>
        private byte[] responseBody;
        private string nonce;
        private string signature;
        private string timestamp;
        private string normalizedUrl;
        private kM requestClient;
        private IHC listener;

        public string C() {
            return accessToken;
        }

        public string j() {
            return accessTokenUrl;
        }
        /// <summary>
        /// Null becomes "", as in the other URL and credential setters, so j does not return null
        /// after this call.
        /// </summary>
        public void q(string value) {
            if (value == null) {
                value = "";
            }
            accessTokenUrl = value;
        }

        public string f() {
            return requestTokenUrl;
        }
        public void n(string value) {
            if (value == null) {
                value = "";
            }
            requestTokenUrl = value;
        }

        public string y() {
            return authorizationUrl;
        }
        public void X(string value) {
            if (value == null) {
                value = "";
            }
            authorizationUrl = value;
        }

        public string L() {
            return verifier;
        }
        public void t(string value) {
            if (value == null) {
                value = "";
            }
            verifier = value;
        }

        public string I() {
            string name;
            bool flag = verifierParamName.Equals("");
            if (!flag) {
                name = verifierParamName;
            } else {
                flag = version.Equals("1.0");
                if (flag) {
                    name = "oauth_verifier";
                } else {
                    name = "code";
                }
            }
            return name;
        }

        public string g() {
            return version;
        }
        public void D(string value) {
            if (value == null) {
                value = "1.0";
            }
            version = value;
        }

        public void e(string value) {
            if (value == null) {
                value = "";
            }
            user = value;
        }
        public string q() {
            return user;
        }

        public void v(string value) {
            if (value == null) {
                value = "";
            }
            password = value;
        }
        public string AC() {
            return password;
        }

        public void g(string value) {
            if (value == null) {
                value = "";
            }
            scope = value;
        }
        public string Aj() {
            return scope;
        }

        public string Af() {
            return clientId;
        }
        public void m(string value) {
            if (value == null) {
                value = "";
            }
            clientId = value;
        }

        public string Ay() {
            return clientSecret;
        }
        public void P(string value) {
            if (value == null) {
                value = "";
            }
            clientSecret = value;
        }

        public string AL() {
            return launchBrowserCommand;
        }
        public void B(string value) {
            if (value == null) {
                value = "";
            }
            launchBrowserCommand = value;
        }

        public string AI() {
            return callbackUrl;
        }
        public void f(string value) {
            if (value == null) {
                value = "";
            }
            callbackUrl = value;
        }

        /// <summary>
        /// Reads callback_url and state from settings and stores them as callbackUrl and a "state"
        /// entry in parameters. This writes into whatever collection Ju installed last, so the
        /// factories call Ju first.
        /// </summary>
        public void s(IMg settings) {
            // Inside this class the bare name jj refers to the method jj(), so the helper type is
            // reached through its full name ue240u.jj.
            string text = ue240u.jj.lv(settings.Gd("callback_url"), "");
            string text2 = ue240u.jj.lv(settings.Gd("state"), "");
            bool flag = ue240u.jj.lE(settings.Gd("EvdeFenApp"), "CloudHub");
            // Taken when jj.lE holds for the EvdeFenApp setting and "CloudHub", and does not hold
            // for the callback and the fixed redirect address. In that branch a callback that
            // passes the jj.Yd check is moved into the "state" parameter and callbackUrl is forced
            // to the fixed address. The "state" setting read into text2 is then not used.
            if (flag && !ue240u.jj.lE(text, "https://oauth.vendor.example/oauth/")) {
                flag = !ue240u.jj.Yd(text);
                if (flag) {
                    parameters.t("state", text);
                }
                // Assigned directly rather than through f; the value is a non-null literal, so f's
                // null handling would change nothing.
                callbackUrl = "https://oauth.vendor.example/oauth/";
            } else {
                // Otherwise the callback is stored as given, and a state setting that passes the
                // jj.Yd check becomes the "state" parameter.
                f(text);
                flag = !ue240u.jj.Yd(text2);
                if (flag) {
                    parameters.t("state", text2);
                }
            }
        }

        public string Ag() {
            return token;
        }
        public void Jw(string value) {
            if (value == null) {
                value = "";
            }
            token = value;
        }

        public string Aq() {
            return tokenSecret;
        }
        public void JJ(string value) {
            if (value == null) {
                value = "";
            }
            tokenSecret = value;
        }

        public string Co() {
            return realm;
        }

        public int CA() {
            return signatureMethod;
        }

        /// <summary>
        /// Null is first turned into "". A value for which jj.Yd holds leaves signatureMethod as it
        /// was. Otherwise the value is upper-cased and matched against four names. For example,
        /// "hmac-sha256" becomes "HMAC-SHA256" and sets 3, while an unmatched name such as
        /// "RSA-SHA512" keeps the previous code, 0 on a fresh instance.
        /// </summary>
        public void Jq(string value) {
            if (value == null) {
                value = "";
            }
            bool flag = ue240u.jj.Yd(value);
            if (!flag) {
                value = value.ToUpper();
                bool flag2 = value.Equals("HMAC-SHA1");
                if (flag2) {
                    signatureMethod = 0;
                } else {
                    flag2 = value.Equals("HMAC-SHA256");
                    if (flag2) {
                        signatureMethod = 3;
                    } else {
                        flag2 = value.Equals("RSA-SHA1");
                        if (flag2) {
                            signatureMethod = 1;
                        } else {
                            flag2 = value.Equals("PLAINTEXT");
                            if (flag2) {
                                signatureMethod = 2;
                            }
                        }
                    }
                }
            }
        }

        public bool CC() {
            return useOAuthHeader;
        }
        public void Jn(bool value) {
            useOAuthHeader = value;
        }

        public string Cw() {
            return scheme;
        }
        /// <summary>
        /// Unlike most setters here, null is stored as is, so Cw can return null.
        /// </summary>
        public void Jo(string value) {
            scheme = value;
        }

        public int Cj() {
            return schemeType;
        }

        public string Ch() {
            return grantType;
        }
        public void JY(string value) {
            if (value == null) {
                value = "";
            }
            grantType = value;
        }

        public string CE() {
            return postData;
        }
        public void JX(string value) {
            if (value == null) {
                value = "";
            }
            postData = value;
        }

        public void Ji(string value) {
            if (value == null) {
                value = "";
            }
            accessTokenAuthorization = value;
        }

        public void Jr(string value) {
            if (value == null) {
                value = "";
            }
            proxyAuthorization = value;
        }

        public Ier Ck() {
            return parameters;
        }
        /// <summary>
        /// A null collection is swapped for a new empty Ier, so parameters is never null. s depends
        /// on this when it adds the "state" entry.
        /// </summary>
        public void Ju(Ier value) {
            if (value == null) {
                value = new Ier();
            }
            parameters = value;
        }

        public Ier Cf() {
            return internalParameters;
        }

        public Ier Cy() {
            return postDataParameters;
        }
        public void Jt(Ier value) {
            if (value == null) {
                value = new Ier();
            }
            postDataParameters = value;
        }

        /// <summary>
        /// Stores the value as given. nJ calls this only when the jwt_assertion_name setting passes
        /// the jj.Yd check; otherwise the field keeps "assertion".
        /// </summary>
        public void JD(string value) {
            assertionName = value;
        }
        public string Cp() {
            return assertionName;
        }

        public bool Cd() {
            return useEmptyClientSecret;
        }

        public void Je(bool value) {
            includeCallbackUrl = value;
        }
        public bool CL() {
            return includeCallbackUrl;
        }

        public Ier CS() {
            return urlParameters;
        }
        public void Jv(Ier value) {
            if (value == null) {
                value = new Ier();
            }
            urlParameters = value;
        }

        public string CI() {
            return requestTokenParamName;
        }
        public void Jc(string value) {
            if (value == null) {
                value = "";
            }
            requestTokenParamName = value;
        }

        public bool Cu() {
            return useJwt;
        }
        public void Jg(bool value) {
            useJwt = value;
        }

        public string CM() {
            return jwtIssuer;
        }
        public void Jm(string value) {
            if (value == null) {
                value = "";
            }
            jwtIssuer = value;
        }

        public string Cg() {
            return jwtSubject;
        }
        public void JP(string value) {
            if (value == null) {
                value = "";
            }
            jwtSubject = value;
        }

        public Ier CN() {
            return jwtExtraClaims;
        }
        public void Jh(Ier value) {
            if (value == null) {
                value = new Ier();
            }
            jwtExtraClaims = value;
        }

        public Ier Cq() {
            return jwtExtraHeaders;
        }
        public void JB(Ier value) {
            if (value == null) {
                value = new Ier();
            }
            jwtExtraHeaders = value;
        }

        public bool CV() {
            return jwtUseCertStore;
        }
        public void Jf(bool value) {
            jwtUseCertStore = value;
        }

        public string Cx() {
            return jwtAudience;
        }
        public void Jk(string value) {
            if (value == null) {
                value = "";
            }
            jwtAudience = value;
        }

        public string CT() {
            return jwtScope;
        }
        public void Js(string value) {
            if (value == null) {
                value = "";
            }
            jwtScope = value;
        }

        public string Cr() {
            return jwtSignatureAlgorithm;
        }
        /// <summary>
        /// Upper-cases the value and maps "RSA-SHA256" to "RS256". Any other name is stored
        /// upper-cased, so "rsa-sha256" gives "RS256", "rs384" gives "RS384" and null gives "".
        /// </summary>
        public void Jl(string value) {
            if (value == null) {
                value = "";
            }
            value = value.ToUpper();
            bool flag = value.Equals("RSA-SHA256");
            if (flag) {
                jwtSignatureAlgorithm = "RS256";
            } else {
                jwtSignatureAlgorithm = value;
            }
        }

        public string Cb() {
            return jwtSignatureKey;
        }
        public void JA(string value) {
            if (value == null) {
                value = "";
            }
            jwtSignatureKey = value;
        }

        public int CZ() {
            return jwtValidityTime;
        }
        public void JZ(int value) {
            jwtValidityTime = value;
        }

        public long wC() {
            return jwtTokenTime;
        }

        public string wj() {
            return jwtCertStore;
        }
        public void qw(string value) {
            if (value == null) {
                value = "";
            }
            jwtCertStore = value;
        }

        public int wf() {
            return jwtCertStoreType;
        }
        public void qJ(int value) {
            jwtCertStoreType = value;
        }

        /// <summary>
        /// Turns a text store type into a number through jj.Ig. A result of -1 throws; any other
        /// result is stored through qJ.
        /// </summary>
        public void qq(string value) {
            int type = ue240u.jj.Ig(value);
            // jj.Ig runs before this check, so it also receives null. A null value then leaves
            // jwtCertStoreType unchanged.
            if (value != null) {
                bool flag = type == -1;
                if (flag) {
                    // Builds the error through IHk.s with code "OAuthContextException" and embeds
                    // the caller's raw value in the message.
                    throw IHk.s("OAuthContextException", "The OAuthJWTCertType value '" + value + "' is invalid.", new object[0]);
                }
                qJ(type);
            }
        }

        public string wy() {
            return jwtCertStorePassword;
        }
        public void qn(string value) {
            if (value == null) {
                value = "";
            }
            jwtCertStorePassword = value;
        }

        public string wL() {
            return jwtCertSubject;
        }
        public void qo(string value) {
            if (value == null) {
                value = "";
            }
            jwtCertSubject = value;
        }

        public string wI() {
            return authorizationInstructions;
        }

        public string wg() {
            return failureInstructions;
        }

        public string wq() {
            return otherOptions;
        }
        /// <summary>
        /// This setter and the log, proxy, firewall and record setters below store null as given,
        /// unlike the URL and credential setters above.
        /// </summary>
        public void qY(string value) {
            otherOptions = value;
        }

        public string jo() {
            return refreshToken;
        }
        public void qX(string value) {
            refreshToken = value;
        }

        public void qi(int value) {
            kind = value;
        }

        public string jA() {
            return logFile;
        }
        public void qr(string value) {
            logFile = value;
        }

        public string jC() {
            return verbosity;
        }
        public void qu(string value) {
            verbosity = value;
        }

        public bool jw() {
            return hideRequestFromLogFile;
        }
        public void qt(bool value) {
            hideRequestFromLogFile = value;
        }

        /// <summary>
        /// Because this method is named jj, the bare name jj inside this class means this method
        /// rather than the helper type.
        /// </summary>
        public int jj() {
            return webServerTimeout;
        }
        public void qD(int value) {
            webServerTimeout = value;
        }

        public string jh() {
            return sslCert;
        }
        public void qe(string value) {
            sslCert = value;
        }

        public string jE() {
            return firewallServer;
        }
        public void qv(string value) {
            firewallServer = value;
        }

        public string jk() {
            return firewallType;
        }
        public void qc(string value) {
            firewallType = value;
        }

        public string jf() {
            return firewallUser;
        }
        public void qg(string value) {
            firewallUser = value;
        }

        public string jy() {
            return firewallPassword;
        }
        public void qm(string value) {
            firewallPassword = value;
        }

        public string jp() {
            return firewallPort;
        }
        public void qP(string value) {
            firewallPort = value;
        }

        public string jd() {
            return proxyAutoDetect;
        }
        public void qh(string value) {
            proxyAutoDetect = value;
        }

        public string jL() {
            return proxyExceptions;
        }
        public void qB(string value) {
            proxyExceptions = value;
        }

        public string jS() {
            return proxySslType;
        }
        public void qf(string value) {
            proxySslType = value;
        }

        public string jI() {
            return proxyServer;
        }
        public void qk(string value) {
            proxyServer = value;
        }

        public string ju() {
            return proxyUser;
        }
        public void qs(string value) {
            proxyUser = value;
        }

        public string jM() {
            return proxyPassword;
        }
        public void ql(string value) {
            proxyPassword = value;
        }

        public string jg() {
            return proxyPort;
        }
        public void qA(string value) {
            proxyPort = value;
        }

        public string jN() {
            return recordToFile;
        }
        public void qZ(string value) {
            recordToFile = value;
        }

        public kM jq() {
            return requestClient;
        }

        public bool jV() {
            return launchBrowser;
        }

        /// <summary>
        /// Builds an instance from an Iol. Single values are read through NN; the parameter groups
        /// and the callback/state handling use the IMg returned by props.Mu(). Finally props is
        /// kept through nq.
        /// </summary>
        public static IHo nw(Iol props) {
            IHo rm = new IHo();
            rm.q(props.NN("access_token_url"));
            rm.t(props.NN("verifier"));
            rm.D(props.NN("version"));
            rm.e(props.NN("user"));
            rm.v(props.NN("password"));
            rm.g(props.NN("scope"));
            rm.m(props.NN("client_id"));
            rm.P(props.NN("client_secret"));
            rm.B(props.NN("launch_browser_cmd"));
            // include_callback_url is passed to jj.ls with true, which matches
            // includeCallbackUrl's initial value. The other jj.ls calls pass false, which matches
            // their fields' initial values.
            rm.Je(ue240u.jj.ls(props.NN("include_callback_url"), true));
            rm.Jw(props.NN("token"));
            rm.JJ(props.NN("token_secret"));
            rm.Jq(props.NN("sign_method"));
            rm.JY(props.NN("grant_type"));
            rm.JX(props.NN("post_data"));
            // The three groups are read with the prefixes "param:*", "postdataparam:*" and
            // "urlparam:*". Ju must run before s below, or the "state" entry s adds would be
            // dropped when Ju replaces the collection.
            rm.Ju(ue240u.jj.Iu(props.Mu(), "param:*"));
            rm.Jt(ue240u.jj.Iu(props.Mu(), "postdataparam:*"));
            rm.Jv(ue240u.jj.Iu(props.Mu(), "urlparam:*"));
            // Reads callback_url, state and EvdeFenApp from the same props.Mu() source to set
            // callbackUrl and possibly a "state" parameter.
            rm.s(props.Mu());
            rm.X(props.NN("authorize_url"));
            rm.n(props.NN("request_token_url"));
            rm.qY(props.NN("other_options"));
            rm.qX(props.NN("refresh_token"));
            rm.qr(props.NN("logfile"));
            rm.qu(props.NN("verbosity"));
            rm.qt(ue240u.jj.ls(props.NN("hiderequestfromlogfile"), false));
            rm.Jg(ue240u.jj.ls(props.NN("oauth_use_jwt"), false));
            rm.Jm(props.NN("jwt_issuer"));
            rm.JP(props.NN("jwt_subject"));
            rm.Jk(props.NN("jwt_audience"));
            rm.Js(props.NN("jwt_scope"));
            rm.Jl(props.NN("jwt_signature_algorithm"));
            rm.JA(props.NN("jwt_signature_key"));
            // Unlike nJ, the raw store type text goes straight to qq, so any value for which jj.Ig
            // gives -1 throws from here.
            rm.qq(props.NN("jwt_cert_store_type"));
            rm.qw(props.NN("jwt_cert_store"));
            rm.Jf(ue240u.jj.ls(props.NN("oauth_use_jwt_cert_store"), false));
            rm.qn(props.NN("jwt_cert_store_password"));
            rm.qo(props.NN("jwt_cert_subject"));
            // The 3600 and 120 passed to jj.lp match the jwtValidityTime and webServerTimeout
            // initializers.
            rm.JZ(ue240u.jj.lp(props.NN("jwt_validity_time"), 3600));
            rm.qD(ue240u.jj.lp(props.NN("webservertimeout"), 120));
            rm.qe(props.NN("SSLCert"));
            rm.qv(props.NN("firewall_server"));
            rm.qc(props.NN("firewall_type"));
            rm.qg(props.NN("firewall_user"));
            rm.qm(props.NN("firewall_password"));
            rm.qP(props.NN("firewall_port"));
            rm.qh(props.NN("proxy_auto"));
            rm.qB(props.NN(""));
            rm.qf(props.NN("proxy_ssltype"));
            rm.qk(props.NN("proxy_server"));
            rm.qs(props.NN("proxy_user"));
            rm.ql(props.NN("proxy_password"));
            rm.qA(props.NN("proxy_port"));
            rm.qZ(props.NN("recordtofile"));
            rm.nn(ue240u.jj.ls(props.NN("iscdataapp"), false));
            // Keeps props so hC can return the source later. nJ has no Iol and never calls nq, so
            // its instances return null from hC.
            rm.nq(props);
            return rm;
        }

        /// <summary>
        /// Builds an instance from an IMg with the same keys and order as nw. It adds the assertion
        /// name, the JWT extra headers and claims, and a numeric path for the cert store type.
        /// </summary>
        public static IHo nJ(IMg settings) {
            IHo rm = new IHo();
            rm.q(settings.Gd("access_token_url"));
            rm.t(settings.Gd("verifier"));
            rm.D(settings.Gd("version"));
            rm.e(settings.Gd("user"));
            rm.v(settings.Gd("password"));
            rm.g(settings.Gd("scope"));
            rm.m(settings.Gd("client_id"));
            rm.P(settings.Gd("client_secret"));
            rm.B(settings.Gd("launch_browser_cmd"));
            rm.Je(ue240u.jj.ls(settings.Gd("include_callback_url"), true));
            rm.Jw(settings.Gd("token"));
            rm.JJ(settings.Gd("token_secret"));
            rm.Jq(settings.Gd("sign_method"));
            rm.JY(settings.Gd("grant_type"));
            rm.JX(settings.Gd("post_data"));
            rm.Ju(ue240u.jj.Iu(settings, "param:*"));
            rm.Jt(ue240u.jj.Iu(settings, "postdataparam:*"));
            rm.Jv(ue240u.jj.Iu(settings, "urlparam:*"));
            rm.s(settings);
            rm.X(settings.Gd("authorize_url"));
            rm.n(settings.Gd("request_token_url"));
            rm.qY(settings.Gd("other_options"));
            rm.qX(settings.Gd("refresh_token"));
            rm.qr(settings.Gd("logfile"));
            rm.qu(settings.Gd("verbosity"));
            rm.qt(ue240u.jj.ls(settings.Gd("hiderequestfromlogfile"), false));
            rm.Jg(ue240u.jj.ls(settings.Gd("oauth_use_jwt"), false));
            rm.Jm(settings.Gd("jwt_issuer"));
            rm.JP(settings.Gd("jwt_subject"));
            rm.Jk(settings.Gd("jwt_audience"));
            rm.Js(settings.Gd("jwt_scope"));
            rm.Jl(settings.Gd("jwt_signature_algorithm"));
            rm.JA(settings.Gd("jwt_signature_key"));
            // The assertion name is set only when the setting passes the jj.Yd check, so otherwise
            // the "assertion" initializer stays.
            bool flag = !ue240u.jj.Yd(settings.Gd("jwt_assertion_name"));
            if (flag) {
                rm.JD(settings.Gd("jwt_assertion_name"));
            }
            // Extra headers come from two parallel lists matched by position. The name at index i
            // in jwt_extraHeaderParams pairs with the value at index i in
            // jwt_extraHeaderParamsValue. For example, a count of 2 from GS adds two pairs, at
            // indexes 0 and 1.
            Ier headers = new Ier();
            for (int index = 0; index < settings.GS("jwt_extraHeaderParams"); index++) {
                string name = settings.oJ("jwt_extraHeaderParams", index);
                string value = settings.oJ("jwt_extraHeaderParamsValue", index);
                headers.t(name, value);
            }
            rm.JB(headers);
            Ier claims = new Ier();
            // Claims follow the same positional pairing, using jwt_extraClaimParams and
            // jwt_extraClaimParamsValue.
            for (int index = 0; index < settings.GS("jwt_extraClaimParams"); index++) {
                string name = settings.oJ("jwt_extraClaimParams", index);
                string value = settings.oJ("jwt_extraClaimParamsValue", index);
                claims.t(name, value);
            }
            rm.Jh(claims);
            // The setting is read with "0" as the jj.lv fallback. When jj.XT holds, the text is
            // converted through jj.lp with 0 and stored through qJ. Otherwise it goes to qq, which
            // throws when jj.Ig gives -1. So "0" stores 0, and unrecognised text throws.
            string certStoreType = ue240u.jj.lv(settings.Gd("jwt_cert_store_type"), "0");
            flag = ue240u.jj.XT(certStoreType);
            if (flag) {
                rm.qJ(ue240u.jj.lp(certStoreType, 0));
            } else {
                rm.qq(certStoreType);
            }
            rm.qw(settings.Gd("jwt_cert_store"));
            rm.Jf(ue240u.jj.ls(settings.Gd("oauth_use_jwt_cert_store"), false));
            rm.qn(settings.Gd("jwt_cert_store_password"));
            rm.qo(settings.Gd("jwt_cert_subject"));
            rm.JZ(ue240u.jj.lp(settings.Gd("jwt_validity_time"), 3600));
            rm.qD(ue240u.jj.lp(settings.Gd("webservertimeout"), 120));
            rm.qe(settings.Gd("SSLCert"));
            rm.qv(settings.Gd("firewall_server"));
            rm.qc(settings.Gd("firewall_type"));
            rm.qg(settings.Gd("firewall_user"));
            rm.qm(settings.Gd("firewall_password"));
            rm.qP(settings.Gd("firewall_port"));
            rm.qh(settings.Gd("proxy_auto"));
            rm.qB(settings.Gd(""));
            rm.qf(settings.Gd("proxy_ssltype"));
            rm.qk(settings.Gd("proxy_server"));
            rm.qs(settings.Gd("proxy_user"));
            rm.ql(settings.Gd("proxy_password"));
            rm.qA(settings.Gd("proxy_port"));
            rm.qZ(settings.Gd("recordtofile"));
            rm.nn(ue240u.jj.ls(settings.Gd("iscdataapp"), false));
            return rm;
        }

        public byte[] jx() {
            return responseBody;
        }

        public string jT() {
            return nonce;
        }

        public string jr() {
            return signature;
        }

        public string jb() {
            return timestamp;
        }

        public string jZ() {
            return normalizedUrl;
        }

        public Iol hC() {
            return connectionProps;
        }

        public void nq(Iol value) {
            connectionProps = value;
        }

        public bool hj() {
            return oauthAuthorized;
        }

        public IHC hf() {
            return listener;
        }

        public bool hy() {
            return isHostedApp;
        }

        public void nn(bool value) {
            isHostedApp = value;
        }

        public void no(string value) {
            if (value == null) {
                value = "";
            }
            accessTokenHost = value;
        }

        public string hL() {
            return accessTokenHost;
        }

        public void nY(string value) {
            if (value == null) {
                value = "";
            }
            accessTokenEndpoint = value;
        }

        public string hI() {
            return accessTokenEndpoint;
        }

        public void nX(string value) {
            if (value == null) {
                value = "";
            }
            accessTokenDatabasePrefix = value;
        }

        public string hg() {
            return accessTokenDatabasePrefix;
        }

        /// <summary>
        /// These initial values are what the getters return until a setter runs.
        /// </summary>
        private string accessTokenUrl = "";
        private string requestTokenUrl = "";
        private string authorizationUrl = "";
        private string verifier = "";
        private string verifierParamName = "";
        private string version = "1.0";
        private string user = "";
        private string password = "";
        private string scope = "";
        private string clientId = "";
        private string clientSecret = "";
        private string callbackUrl = "";
        private string token = "";
        private string tokenSecret = "";
        /// <summary>
        /// Starts null and has no setter here, so Co returns null.
        /// </summary>
        private string realm = null;
        private bool useJwt = false;
        private bool jwtUseCertStore = false;
        /// <summary>
        /// Starts true and has only the getter hj in this class.
        /// </summary>
        private bool oauthAuthorized = true;
        private bool isHostedApp = false;
        private string jwtIssuer = "";
        private string jwtSubject = "";
        private string jwtAudience = "";
        private string jwtScope = "";
        private int jwtCertStoreType = 0;
        private string jwtCertStore = "";
        private string jwtCertStorePassword = "";
        private string jwtCertSubject = "";
        private string jwtSignatureKey = "";
        private string jwtSignatureAlgorithm = "";
        private int jwtValidityTime = 3600;
        private long jwtTokenTime = 0L;
        /// <summary>
        /// Code set by Jq: 0 for HMAC-SHA1, 1 for RSA-SHA1, 2 for PLAINTEXT and 3 for HMAC-SHA256.
        /// It starts at 0.
        /// </summary>
        private int signatureMethod = 0;
        private string scheme = "";
        private int schemeType = 1;
        private bool useOAuthHeader = false;
        private string grantType = "";
        private string postData = "";
        private Ier parameters = new Ier();
        private Ier internalParameters = new Ier();
        private Ier postDataParameters = new Ier();
        private Ier jwtExtraClaims = new Ier();
        private Ier jwtExtraHeaders = new Ier();
        private Ier urlParameters = new Ier();
        private string requestTokenParamName = "";
        /// <summary>
        /// These two texts are read only through wI and wg and have no setters here.
        /// </summary>
        private string authorizationInstructions = "OAuth Authorization Successful!";
        private string failureInstructions = "OAuth Authorization Failed!";
        private string otherOptions = "";
        private string refreshToken = "";
        private string logFile = "";
        private string verbosity = "";
        /// <summary>
        /// Starts at -1 and is written only by qi. This class has no getter for it.
        /// </summary>
        private int kind = -1;
        private string launchBrowserCommand = "";
        private bool hideRequestFromLogFile = false;
        private string accessToken = "";
        private string accessTokenAuthorization = "";
        private string proxyAuthorization = "";
        private int webServerTimeout = 120;
        /// <summary>
        /// Starts true and is read only through jV. No setter changes it here.
        /// </summary>
        private bool launchBrowser = true;
        private string sslCert = "";
        private string firewallServer = "";
        private string firewallType = "";
        private string firewallUser = "";
        private string firewallPassword = "";
        private string firewallPort = "";
        private string proxyAutoDetect = "";
        private string proxyExceptions = "";
        private string proxySslType = "";
        private string proxyServer = "";
        private string proxyUser = "";
        private string proxyPassword = "";
        private string proxyPort = "";
        private string recordToFile = "";
        private bool useEmptyClientSecret = false;
        private bool includeCallbackUrl = true;
        private string assertionName = "assertion";
        private string accessTokenHost = "";
        private string accessTokenEndpoint = "";
        private string accessTokenDatabasePrefix = "";
    }
}
