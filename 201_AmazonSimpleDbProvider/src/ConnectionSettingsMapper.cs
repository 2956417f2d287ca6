/*
 * Reads the "_connection" state from the language service and passes its connection, cache, proxy,
 * firewall and SSL settings on to target, one key per call to cl. A setting is passed only when
 * StringUtil.Us on its value is false; otherwise no cl call is made for that key. Several keys are
 * renamed on the way, such as FirewallServer to firewall_server and SSLCert to sslCert, and
 * ProxyAutoDetect is upper-cased. Verbosity is the only key that is always written.
 */
using System;
using System.Web;

namespace AmazonSimpleDbProvider {
    internal class ConnectionSettingsMapper {
        public static void MapConnectionSettings(IRequestContext context, IQueryState target) {
            ILanguageService languageService = (ILanguageService)context.lD("language.service");
            IQueryState connection = languageService.kH("_connection");
            if (!StringUtil.Us(connection.lQ("accesskey"))) {
                target.cl("accesskey", connection.lQ("accesskey"));
            }
            if (!StringUtil.Us(connection.lQ("secretkey"))) {
                target.cl("secretkey", connection.lQ("secretkey"));
            }
            if (!StringUtil.Us(connection.lQ("table"))) {
                target.cl("table", connection.lQ("table"));
            }
            if (!StringUtil.Us(connection.lQ("cacheconnection"))) {
                target.cl("cacheconnection", connection.lQ("cacheconnection"));
            }
            if (!StringUtil.Us(connection.lQ("cachelocation"))) {
                target.cl("cachelocation", connection.lQ("cachelocation"));
            }
            if (!StringUtil.Us(connection.lQ("cachemetadata"))) {
                target.cl("cachemetadata", connection.lQ("cachemetadata"));
            }
            if (!StringUtil.Us(connection.lQ("cacheprovider"))) {
                target.cl("cacheprovider", connection.lQ("cacheprovider"));
            }
            if (!StringUtil.Us(connection.lQ("offline"))) {
                target.cl("offline", connection.lQ("offline"));
            }
            if (!StringUtil.Us(connection.lQ("region"))) {
                target.cl("region", connection.lQ("region"));
            }
            if (!StringUtil.Us(connection.lQ("readonly"))) {
                target.cl("readonly", connection.lQ("readonly"));
            }
            if (!StringUtil.Us(connection.lQ("tables"))) {
                target.cl("tables", connection.lQ("tables"));
            }
            // Starts at 1 and is replaced by StringUtil.UL of the connection's verbosity text when
            // one is set. With no verbosity setting, target receives "Verbosity" = "1".
            int verbosity = 1;
            if (!StringUtil.Us(connection.lQ("verbosity"))) {
                verbosity = StringUtil.UL(connection.lQ("verbosity"));
            }
            target.cl("Verbosity", verbosity + "");
            // The log file is passed on only when verbosity is above 1, so with the default of 1 a
            // configured logfile is dropped. The target key is "Logfile", with a capital L.
            if (!StringUtil.Us(connection.lQ("logfile")) && verbosity > 1) {
                target.cl("Logfile", connection.lQ("logfile"));
            }
            // The source key is Timeout but the target key is timeout in lower case. The firewall
            // and proxy keys below are likewise renamed to lower-case forms joined by underscores.
            if (!StringUtil.Us(connection.lQ("Timeout"))) {
                target.cl("timeout", connection.lQ("Timeout"));
            }
            if (!StringUtil.Us(connection.lQ("recordtofile"))) {
                target.cl("recordtofile", connection.lQ("recordtofile"));
            }
            if (!StringUtil.Us(connection.lQ("FirewallServer"))) {
                target.cl("firewall_server", connection.lQ("FirewallServer"));
            }
            if (!StringUtil.Us(connection.lQ("FirewallType"))) {
                target.cl("firewall_type", connection.lQ("FirewallType"));
            }
            if (!StringUtil.Us(connection.lQ("FirewallUser"))) {
                target.cl("firewall_user", connection.lQ("FirewallUser"));
            }
            if (!StringUtil.Us(connection.lQ("FirewallPassword"))) {
                target.cl("firewall_password", connection.lQ("FirewallPassword"));
            }
            if (!StringUtil.Us(connection.lQ("FirewallPort"))) {
                target.cl("firewall_port", connection.lQ("FirewallPort"));
            }
            if (!StringUtil.Us(connection.lQ("ProxyAutoDetect"))) {
                // Upper-cased so the target always gets one case for this flag; for example,
                // "true" becomes "TRUE".
                target.cl("proxy_auto", connection.lQ("ProxyAutoDetect").ToUpper());
            }
            if (!StringUtil.Us(connection.lQ("ProxyServer"))) {
                target.cl("proxy_server", connection.lQ("ProxyServer"));
            }
            if (!StringUtil.Us(connection.lQ("ProxyUser"))) {
                target.cl("proxy_user", connection.lQ("ProxyUser"));
            }
            if (!StringUtil.Us(connection.lQ("ProxyPassword"))) {
                target.cl("proxy_password", connection.lQ("ProxyPassword"));
            }
            if (!StringUtil.Us(connection.lQ("ProxyPort"))) {
                target.cl("proxy_port", connection.lQ("ProxyPort"));
            }
            if (!StringUtil.Us(connection.lQ("ProxyAuthScheme"))) {
                target.cl("proxy_authscheme", connection.lQ("ProxyAuthScheme"));
            }
            if (!StringUtil.Us(connection.lQ("ProxySSLType"))) {
                target.cl("proxy_ssltype", connection.lQ("ProxySSLType"));
            }
            if (!StringUtil.Us(connection.lQ("SSLCert"))) {
                target.cl("sslCert", connection.lQ("SSLCert"));
            }
            if (!StringUtil.Us(connection.lQ("UseManagedSecurityAPI"))) {
                target.cl("usemanagedsecurityapi", connection.lQ("UseManagedSecurityAPI"));
            }
        }
    }
}
