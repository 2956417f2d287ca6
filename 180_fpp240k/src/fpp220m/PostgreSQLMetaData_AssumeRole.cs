/*
 * Requests temporary credentials from the AWS Security Token Service in three ways. Bev and BeK
 * build a GET query URL for AssumeRole or GetSessionToken, set an x-amz-date header, attach an
 * authorization value computed from the access key, secret key, timestamp and region, send the
 * request and hand the XML reply to a So parser rooted at the Credentials element. Beg instead
 * posts an AssumeRoleWithSAML form and keeps the four returned credential strings in fields read
 * through its accessors. BeT holds one static instance filled once.
 */
using System;

namespace fpp220m {
    /// <summary>
    /// Assumes a role through STS AssumeRole, with an optional external ID and MFA serial and token
    /// taken from the context settings.
    /// </summary>
    internal class Bev : eT {

        public String cu() { String result = ""; return result; }

        public void qt(XmB context) {
            Bl http = new Bl(context.NZ());
            Xu request = new Xu(http);
            Xyw output = context.lb();
            ve.Gf(output, BmP.T, BmP.I);
            http.Ns(output);
            String region;
            if ( ve.gF(Bma.D(context.yu("Region")))) {
                region = Bma.M(context.yu("Region")) ;
            } else {
                region = context.yu("Region");
            }
            String externalId = context.yu("AwsExternalId");
            // The fallback value has already gone through ve.kc, so the URL below appends
            // roleSessionName directly, unlike ExternalId, RoleArn, MfaSerial and MfaToken.
            String roleSessionName = ve.kH(context.yu("_role_session_name"), ve.kc("EvdeFen_" + ve.W() , true)) ;
            // Parameters are appended in alphabetical order of name, and each optional one is left
            // out entirely rather than sent with no value. DurationSeconds is 3600 (one hour) when
            // the Duration setting passes the ve.gF test, and otherwise goes through ve.gz.
            String url = "https://sts." + Bma.E(region) + "/?Action=AssumeRole&DurationSeconds=" + (ve.gF(context.yu("Duration")) ? "" + 3600 : ve.gz(context.yu("Duration"))) + (ve.gF(externalId) ? "" : "&ExternalId=" + ve.kc(externalId, true)) + "&RoleArn=" + ve.kc(context.yu("RoleArn"), true) + "&RoleSessionName=" + roleSessionName + (ve.gF(context.yu("MfaSerial"))? "" : "&SerialNumber=" + ve.kc(context.yu("MfaSerial"),true)) + (ve.gF(context.yu("MfaToken"))? "" : "&TokenCode=" + ve.kc(context.yu("MfaToken"),true)) + "&Version=2011-06-15";
            // The same timestamp object feeds the x-amz-date header and the authorization
            // computation, so both carry one instant. The header is set first, before http.Ny() is
            // passed to that computation.
            ly date = ly.C();
            http.D("x-amz-date", date.iS(""));
            // The inputs are the service name "sts", the key pair, the timestamp, the region, the
            // method "GET", the full URL, an empty body and the connection's current headers.
            String authorization = Bma.O("sts", context.yu("AccessKey"), context.yu("SecretKey"), date, region, "GET", url, "", http.Ny());
            http.R(authorization);
            http.Ex(url);
            // The security token header is added only after the authorization value has been
            // computed.
            if ( ! ve.gF(context.yu("SecurityToken"))) {
                http.D("x-amz-security-token", context.yu("SecurityToken"));
            }
            // GET here must match the method string given to the authorization computation.
            String response = new BB().k( request, "GET");
            So parser = new So(context);
            parser.G(false);
            parser.X(false);
            parser.T(new Xnz(), "/AssumeRoleResponse/AssumeRoleResult/Credentials", true);
            parser.D(response);
            parser.G();
        }
    }


    /// <summary>
    /// Exchanges a SAML assertion for temporary credentials via STS AssumeRoleWithSAML and keeps
    /// the results for the accessors C, R, B and n.
    /// </summary>
    internal class Beg {
        private String accessKeyId = null;
        private String secretAccessKey = null;
        private String sessionToken = null;
        private String expiration = null;

        public void E(dg settings, Xyw connection) {
            String samlAssertion = connection.rV("SamlAssertion");
            String roleArn = connection.rV("RoleARN");
            String principalArn = connection.rV("PrincipalARN");
            // With no Duration setting, the request asks for 3600 seconds.
            String duration = ( !ve.gF(connection.rV("Duration")) ? connection.rV("Duration") : 3600 + "" );
            Xyw output = JhS.n();
            ve.Gf(output, BmP.T, BmP.I);
            Bl http = new Bl(connection);
            http.T("application/xml");
            http.NU("application/x-www-form-urlencoded; charset=utf-8");
            http.Ns(output);
            Xu request = new Xu(http);
            // request.N() in the finally block runs whether sending or parsing succeeds or throws.
            try {
                request.H("Action", "AssumeRoleWithSAML");
                request.H("DurationSeconds", duration);
                request.H("Version", "2011-06-15");
                request.H("RoleArn", roleArn);
                request.H("PrincipalArn", principalArn);
                request.H("SAMLAssertion", samlAssertion);
                // Policy comes from the settings object rather than the connection, and is sent
                // only when present.
                String policy = settings.xN("Policy");
                if ( !ve.gF(policy)) {
                    request.H("Policy", policy);
                }
                ly date = ly.C();
                http.D("x-amz-date", date.iS(""));
                String region = connection.rV("Region");
                if ( ve.gF(Bma.D(region))) {
                    region = Bma.M(region);
                }
                // The URL has no query string: parameters travel in the POST body via request.H,
                // and no authorization value is computed in this method.
                String url = "https://sts." + Bma.E(region) + "/";
                http.Ex(url);
                String response = new BB().k( request, "POST");
                Srh xml = new Srh();
                xml.B(true);
                xml.FT(response);
                // Each credential is read by moving to its full path and taking the node value.
                // Because the fields are assigned one at a time, an exception part way leaves
                // earlier fields updated and later ones unchanged (null on a new instance).
                xml.Fk("/AssumeRoleWithSAMLResponse/AssumeRoleWithSAMLResult/Credentials/AccessKeyId");
                this.accessKeyId = ve.XU(xml.Q(), true);
                xml.Fk("/AssumeRoleWithSAMLResponse/AssumeRoleWithSAMLResult/Credentials/SecretAccessKey");
                this.secretAccessKey = ve.XU(xml.Q(), true);
                xml.Fk("/AssumeRoleWithSAMLResponse/AssumeRoleWithSAMLResult/Credentials/SessionToken");
                this.sessionToken = ve.XU(xml.Q(), true);
                xml.Fk("/AssumeRoleWithSAMLResponse/AssumeRoleWithSAMLResult/Credentials/Expiration");
                this.expiration = ve.XU(xml.Q(), true);
            } finally {
                request.N();
            }
        }

        /// <summary>
        /// These accessors return null until E has reached the matching assignment.
        /// </summary>
        public String C() { String result = accessKeyId; return result; }
        public String R() { String result = secretAccessKey; return result; }
        public String B() { String result = sessionToken; return result; }
        public String n() { String result = expiration; return result; }
    }


    /// <summary>
    /// Requests a session token through STS GetSessionToken. It works like Bev but has no role,
    /// external ID or session name parameters and no x-amz-security-token header.
    /// </summary>
    internal class BeK : eT {

        public String cu() { String result = ""; return result; }

        public void qt(XmB context) {
            Bl http = new Bl(context.NZ());
            Xu request = new Xu(http);
            Xyw output = context.lb();
            ve.Gf(output, BmP.T, BmP.I);
            http.Ns(output);
            String region;
            if ( ve.gF(Bma.D(context.yu("Region")))) {
                region = Bma.M(context.yu("Region")) ;
            } else {
                region = context.yu("Region");
            }
            // Names stay in alphabetical order; only SerialNumber and TokenCode are optional, and
            // DurationSeconds falls back to 3600.
            String url = "https://sts." + Bma.E(region) + "/?Action=GetSessionToken&DurationSeconds=" + (ve.gF(context.yu("Duration")) ? "" + 3600 : ve.gz(context.yu("Duration"))) + (ve.gF(context.yu("MfaSerial"))? "" : "&SerialNumber=" + ve.kc(context.yu("MfaSerial"),true)) + (ve.gF(context.yu("MfaToken"))? "" : "&TokenCode=" + ve.kc(context.yu("MfaToken"),true)) + "&Version=2011-06-15";
            ly date = ly.C();
            http.D("x-amz-date", date.iS(""));
            String authorization = Bma.O("sts", context.yu("AccessKey"), context.yu("SecretKey"), date, region, "GET", url, "", http.Ny());
            http.R(authorization);
            http.Ex(url);
            String response = new BB().k( request, "GET");
            So parser = new So(context);
            parser.G(false);
            parser.X(false);
            parser.T(new Xnz(), "/GetSessionTokenResponse/GetSessionTokenResult/Credentials", true);
            parser.D(response);
            parser.G();
        }
    }


    internal class Beh {
    }


    /// <summary>
    /// m is created once by the static constructor, before BeT is first used, with doa, g and u set
    /// to "a", "b" and "c". The fields are public, so later code can reassign them.
    /// </summary>
    internal class BeT {
        public static BeT m;
        public string doa;
        public string g;
        public string u;

        static BeT() {
            m = new BeT();
            m.doa = "a";
            m.g = "b";
            m.u = "c";
        }
    }

    internal class Bed {
        internal static int[] c = null;
    }
}
