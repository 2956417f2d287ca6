/*
 * Fills a PUQ query object from a connection context's settings. Each setting is read from the
 * connection's "_connection" section through con.T("_connection").g and passed to querydata.of
 * under its own key. A setting is forwarded only when PgY.rj returns false for it, so a setting
 * that fails that check adds no key at all. The impersonation user and type may come from the
 * per-call context instead, and the context's value takes priority there. Credentials are
 * forwarded in pairs, verbosity always gets a value, and the auth scheme is normalised before it
 * is passed on.
 */
namespace brarenex {
    using System;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Holds only the static s and keeps no state, so each call works only from the two objects
    /// passed in.
    /// </summary>
    internal class PjI {
        // Methods
        public static void s(brarenex.PVI connectioncontext, brarenex.PUQ querydata) {
            // The cast goes through object, so a context that is not a PVM throws
            // InvalidCastException here, before any key is written.
            brarenex.PVM iVI = (brarenex.PVM)(object)connectioncontext;
            brarenex.PUI con = iVI.l();
            string strServer = con.T("_connection").g("Server");
            if (!brarenex.PgY.rj(strServer)) {
                querydata.of("server", strServer);
            }
            
            string strPlatform = con.T("_connection").g("Platform");
            if (!brarenex.PgY.rj(strPlatform)) {
                querydata.of("platform", strPlatform);
            }

            // The context's value wins, and the connection's setting is used only when PgY.rj
            // returns true for the context's value. Example: a context user "a" and a connection
            // user "b" give impersonationuser "a".
            if (!brarenex.PgY.rj(connectioncontext.vt("ImpersonationUser"))) {
                querydata.of("impersonationuser", connectioncontext.vt("ImpersonationUser"));
            } else if (!brarenex.PgY.rj(con.T("_connection").g("ImpersonationUser"))) {
                querydata.of("impersonationuser", con.T("_connection").g("ImpersonationUser"));
            }

            // Same priority as for the impersonation user: the context first, then the connection.
            if (!brarenex.PgY.rj(connectioncontext.vt("ImpersonationType"))) {
                querydata.of("impersonationtype", connectioncontext.vt("ImpersonationType"));
            } else if (!brarenex.PgY.rj(con.T("_connection").g("Impersonationtype"))) {
                querydata.of("impersonationtype", con.T("_connection").g("Impersonationtype"));
            }
            
            // An access token also sets version to "2.0". With no token, this step adds no version
            // key.
            string strToken = con.T("_connection").g("OAuthAccessToken");
            if(!brarenex.PgY.rj(strToken)) {
                querydata.of("token", strToken);
                querydata.of("version", "2.0");
            }

            string strClientID = con.T("_connection").g("OAuthClientID");
            string strClientSecret = con.T("_connection").g("OAuthClientSecret");
            // Client ID and secret are sent only as a pair. If either is missing, both are dropped
            // and user and password are tried instead, also only as a pair. Example: ID set,
            // secret empty, user and password set gives user and password but no client_id.
            if (!brarenex.PgY.rj(strClientID) && !brarenex.PgY.rj(strClientSecret)) {
                querydata.of("client_id", strClientID);
                querydata.of("client_secret", strClientSecret);
            } else {
                string strUser = con.T("_connection").g("User");
                string strPwd = con.T("_connection").g("Password");
                if (!brarenex.PgY.rj(strUser) && !brarenex.PgY.rj(strPwd)) {
                    querydata.of("user", strUser);
                    querydata.of("password", strPwd);
                }
            }

            // Firewall and proxy settings are forwarded one at a time, so any subset of them can
            // end up in the query.
            string strFWServer = con.T("_connection").g("FirewallServer");
            if (!brarenex.PgY.rj(strFWServer)) {
                querydata.of("firewall_server", strFWServer);
            }

            string strFWType = con.T("_connection").g("FirewallType");
            if (!brarenex.PgY.rj(strFWType)) {
                querydata.of("firewall_type", strFWType);
            }

            string strFWUser = con.T("_connection").g("FirewallUser");
            if (!brarenex.PgY.rj(strFWUser)) {
                querydata.of("firewall_user", strFWUser);
            }

            string strFWPassword = con.T("_connection").g("FirewallPassword");
            if (!brarenex.PgY.rj(strFWPassword)) {
                querydata.of("firewall_password", strFWPassword);
            }

            string strFWPort = con.T("_connection").g("FirewallPort");
            if (!brarenex.PgY.rj(strFWPort)) {
                querydata.of("firewall_port", strFWPort);
            }
            
            string strPxServer = con.T("_connection").g("ProxyServer");
            if (!brarenex.PgY.rj(strPxServer)) {
                querydata.of("proxy_server", strPxServer);
            }

            string strPxUser = con.T("_connection").g("ProxyUser");
            if (!brarenex.PgY.rj(strPxUser)) {
                querydata.of("proxy_user", strPxUser);
            }

            string strPxPassword = con.T("_connection").g("ProxyPassword");
            if (!brarenex.PgY.rj(strPxPassword)) {
                querydata.of("proxy_password", strPxPassword);
            }

            string strPxPort = con.T("_connection").g("ProxyPort");
            if (!brarenex.PgY.rj(strPxPort)) {
                querydata.of("proxy_port", strPxPort);
            }
            
            string strPxSSLType = con.T("_connection").g("ProxySSLType");
            if (!brarenex.PgY.rj(strPxSSLType)) {
                querydata.of("proxy_ssltype", strPxSSLType);
            }

            string strSSLCert = con.T("_connection").g("SSLCert");
            if (!brarenex.PgY.rj(strSSLCert)) {
                querydata.of("sslcert", con.T("_connection").g("sslcert"));
            }

            string strTimeOut = con.T("_connection").g("Timeout");
            if (!brarenex.PgY.rj(strTimeOut)) {
                querydata.of("timeout", con.T("_connection").g("timeout"));
            }
            
            // Verbosity is written on every call. It defaults to 1 and, when set, is replaced by
            // the value PgY.rU returns for it.
            int intVerbosity = 1;
            if (!brarenex.PgY.rj(con.T("_connection").g("Verbosity"))) {
                intVerbosity = brarenex.PgY.rU(con.T("_connection").g("verbosity"));
            }
            querydata.of("Verbosity", intVerbosity.ToString());

            string strLogFile = con.T("_connection").g("Logfile");
            // A log file is forwarded only above verbosity 1. Example: Logfile set and Verbosity
            // unset gives Verbosity "1" and no Logfile key.
            if (!brarenex.PgY.rj(strLogFile) && intVerbosity > 1) {
                querydata.of("Logfile", con.T("_connection").g("logfile"));
            }
            
            string bRecord = con.T("_connection").g("recordtofile");
            if (!brarenex.PgY.rj(bRecord)) {        
                querydata.of("recordtofile", con.T("_connection").g("recordtofile"));
            }

            string strCustomUrlParams = con.T("_connection").g("CustomUrlParams");
            if (!brarenex.PgY.rj(strCustomUrlParams)) {
                querydata.of("customurlparams", con.T("_connection").g("CustomUrlParams"));
            }

            string strCustomHeaders = con.T("_connection").g("CustomHeaders");
            if (!brarenex.PgY.rj(strCustomHeaders)) {
                querydata.of("customheaders", con.T("_connection").g("CustomHeaders"));
            }
            
            string strContentType = con.T("_connection").g("ContentType");
            if (!brarenex.PgY.rj(strContentType)) {
                querydata.of("contenttype", con.T("_connection").g("ContentType"));
            }

            string strAuthScheme = con.T("_connection").g("AuthScheme");
            if (!brarenex.PgY.rj(strAuthScheme)) {
                // The scheme is upper-cased before the comparison, so any casing of
                // KerberosDelegation matches and is sent as PROPRIETARY. Any other scheme, e.g.
                // "ntlm", is sent upper-cased as "NTLM".
                string strTempAuthScheme = con.T("_connection").g("AuthScheme").ToUpper();
                if (strTempAuthScheme.Equals("KERBEROSDELEGATION")) {
                    strTempAuthScheme = "PROPRIETARY";
                }
                querydata.of("", strTempAuthScheme);
            }
        }
    }
}
