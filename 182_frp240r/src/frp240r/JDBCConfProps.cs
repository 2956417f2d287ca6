/*
 * Fills a settings map with default values for each connection property the caller did not supply,
 * and declares the abstract base for the provider factory. Jq.Q walks a fixed list of property
 * names, in alphabetical order ignoring case. For each name it looks the key up with cJ.DI, and
 * only when that key is absent does it store, under the key produced by cJ.vs, the string form of
 * the matching Jq field. Values already in the map are never overwritten, so caller-supplied
 * settings always take precedence over the field defaults. JN adds nothing to DbProviderFactory
 * except a protected constructor, and RedshiftProviderFactory derives from it.
 */
namespace frp240r
{
    internal sealed partial class Jq : Ji
    {
        /// <summary>
        /// Changes the caller's map in place and returns nothing, so the defaults are visible only
        /// through the same OHF instance. Each check reads only its own field and the map, so one
        /// property's default never depends on the value of another property.
        /// </summary>
        public override void Q(OHF settings)
        {
            // The present flag is reused on every line but recomputed by ContainsKey before each
            // write, so a result from an earlier line never decides a later one. For example, if
            // the caller passed AllowPreparedStatement, the TG call is skipped and the caller's
            // value stays; otherwise the text of field v is stored. If a field is a bool, ToString
            // writes "True" or "False" with a capital first letter.
            bool present = settings.ContainsKey(cJ.DI("AllowPreparedStatement")); if (!present) { settings.TG(cJ.vs("AllowPreparedStatement"), v.ToString()); }
            present = settings.ContainsKey(cJ.DI("AuthScheme")); if (!present) { settings.TG(cJ.vs("AuthScheme"), t.ToString()); }
            present = settings.ContainsKey(cJ.DI("AutoCache")); if (!present) { settings.TG(cJ.vs("AutoCache"), xp.ToString()); }
            present = settings.ContainsKey(cJ.DI("AutoCreate")); if (!present) { settings.TG(cJ.vs("AutoCreate"), f.ToString()); }
            // The six AWS credential properties are checked one by one, so a caller who sets only
            // AWSAccessKey still receives the field defaults for the region, role, principal,
            // secret key and session token.
            present = settings.ContainsKey(cJ.DI("AWSAccessKey")); if (!present) { settings.TG(cJ.vs("AWSAccessKey"), q.ToString()); }
            present = settings.ContainsKey(cJ.DI("AWSPrincipalARN")); if (!present) { settings.TG(cJ.vs("AWSPrincipalARN"), x.ToString()); }
            present = settings.ContainsKey(cJ.DI("AWSRegion")); if (!present) { settings.TG(cJ.vs("AWSRegion"), e.ToString()); }
            present = settings.ContainsKey(cJ.DI("AWSRoleARN")); if (!present) { settings.TG(cJ.vs("AWSRoleARN"), g.ToString()); }
            present = settings.ContainsKey(cJ.DI("AWSSecretKey")); if (!present) { settings.TG(cJ.vs("AWSSecretKey"), o.ToString()); }
            present = settings.ContainsKey(cJ.DI("AWSSessionToken")); if (!present) { settings.TG(cJ.vs("AWSSessionToken"), I.ToString()); }
            present = settings.ContainsKey(cJ.DI("AzureTenant")); if (!present) { settings.TG(cJ.vs("AzureTenant"), xr.ToString()); }
            // The default is stored as text, not as a number. If s were an integer holding 1000,
            // ToString would write "1000", with no group separators.
            present = settings.ContainsKey(cJ.DI("BatchSize")); if (!present) { settings.TG(cJ.vs("BatchSize"), s.ToString()); }
            present = settings.ContainsKey(cJ.DI("BrowsableSchemas")); if (!present) { settings.TG(cJ.vs("BrowsableSchemas"), this.S.ToString()); }
            // The cache properties, from CacheConnection through CacheTolerance, are written only
            // for keys the caller left out, so setting any one of them leaves the remaining cache
            // defaults in place.
            present = settings.ContainsKey(cJ.DI("CacheConnection")); if (!present) { settings.TG(cJ.vs("CacheConnection"), this.Y.ToString()); }
            present = settings.ContainsKey(cJ.DI("CacheDriver")); if (!present) { settings.TG(cJ.vs("CacheDriver"), h.ToString()); }
            present = settings.ContainsKey(cJ.DI("CacheLocation")); if (!present) { settings.TG(cJ.vs("CacheLocation"), xy.ToString()); }
            present = settings.ContainsKey(cJ.DI("CacheMetadata")); if (!present) { settings.TG(cJ.vs("CacheMetadata"), D.ToString()); }
            present = settings.ContainsKey(cJ.DI("CacheProvider")); if (!present) { settings.TG(cJ.vs("CacheProvider"), xz.ToString()); }
            present = settings.ContainsKey(cJ.DI("CacheTolerance")); if (!present) { settings.TG(cJ.vs("CacheTolerance"), y.ToString()); }
            present = settings.ContainsKey(cJ.DI("CallbackURL")); if (!present) { settings.TG(cJ.vs("CallbackURL"), za.ToString()); }
            present = settings.ContainsKey(cJ.DI("COPYConversionParameters")); if (!present) { settings.TG(cJ.vs("COPYConversionParameters"), K.ToString()); }
            // Some fields here are read as this.P and others without a qualifier. This makes no
            // difference to which member is read, because the only locals in Q are settings and
            // present.
            present = settings.ContainsKey(cJ.DI("Database")); if (!present) { settings.TG(cJ.vs("Database"), this.P.ToString()); }
            present = settings.ContainsKey(cJ.DI("DbGroups")); if (!present) { settings.TG(cJ.vs("DbGroups"), this.A.ToString()); }
            present = settings.ContainsKey(cJ.DI("DefaultDomain")); if (!present) { settings.TG(cJ.vs("DefaultDomain"), n.ToString()); }
            present = settings.ContainsKey(cJ.DI("EnableForeignKeyDetection")); if (!present) { settings.TG(cJ.vs("EnableForeignKeyDetection"), p.ToString()); }
            present = settings.ContainsKey(cJ.DI("FetchResultSetMetadata")); if (!present) { settings.TG(cJ.vs("FetchResultSetMetadata"), L.ToString()); }
            // The five Firewall properties are independent checks, so a caller that sets only
            // FirewallServer still gets defaults for FirewallType, FirewallPort, FirewallUser and
            // FirewallPassword.
            present = settings.ContainsKey(cJ.DI("FirewallPassword")); if (!present) { settings.TG(cJ.vs("FirewallPassword"), c.ToString()); }
            present = settings.ContainsKey(cJ.DI("FirewallPort")); if (!present) { settings.TG(cJ.vs("FirewallPort"), this.i.ToString()); }
            present = settings.ContainsKey(cJ.DI("FirewallServer")); if (!present) { settings.TG(cJ.vs("FirewallServer"), R.ToString()); }
            present = settings.ContainsKey(cJ.DI("FirewallType")); if (!present) { settings.TG(cJ.vs("FirewallType"), B.ToString()); }
            present = settings.ContainsKey(cJ.DI("FirewallUser")); if (!present) { settings.TG(cJ.vs("FirewallUser"), zg.ToString()); }
            present = settings.ContainsKey(cJ.DI("IgnoredSchemas")); if (!present) { settings.TG(cJ.vs("IgnoredSchemas"), this.d.ToString()); }
            present = settings.ContainsKey(cJ.DI("IncludeDualTable")); if (!present) { settings.TG(cJ.vs("IncludeDualTable"), zn.ToString()); }
            present = settings.ContainsKey(cJ.DI("IncludeTableTypes")); if (!present) { settings.TG(cJ.vs("IncludeTableTypes"), zs.ToString()); }
            // InitiateOAuth and the OAuth properties that follow it are defaulted separately. A
            // caller supplying OAuthAccessToken does not stop OAuthClientId, OAuthClientSecret or
            // the others from being filled from their fields.
            present = settings.ContainsKey(cJ.DI("InitiateOAuth")); if (!present) { settings.TG(cJ.vs("InitiateOAuth"), zw.ToString()); }
            present = settings.ContainsKey(cJ.DI("InsertMode")); if (!present) { settings.TG(cJ.vs("InsertMode"), u.ToString()); }
            present = settings.ContainsKey(cJ.DI("IsServerless")); if (!present) { settings.TG(cJ.vs("IsServerless"), k.ToString()); }
            present = settings.ContainsKey(cJ.DI("LimitKeySize")); if (!present) { settings.TG(cJ.vs("LimitKeySize"), zx.ToString()); }
            present = settings.ContainsKey(cJ.DI("Location")); if (!present) { settings.TG(cJ.vs("Location"), Z.ToString()); }
            // The logging properties Logfile, LogModules, MaxLogFileCount, MaxLogFileSize and
            // Verbosity are scattered through the list, because the list follows the alphabetical
            // order of property names. Inserting a new property at its alphabetical position keeps
            // that order.
            present = settings.ContainsKey(cJ.DI("Logfile")); if (!present) { settings.TG(cJ.vs("Logfile"), qt.ToString()); }
            present = settings.ContainsKey(cJ.DI("LogModules")); if (!present) { settings.TG(cJ.vs("LogModules"), this.qq.ToString()); }
            present = settings.ContainsKey(cJ.DI("LZ4Compression")); if (!present) { settings.TG(cJ.vs("LZ4Compression"), this.N.ToString()); }
            present = settings.ContainsKey(cJ.DI("MapBigintToVarchar")); if (!present) { settings.TG(cJ.vs("MapBigintToVarchar"), aaa.ToString()); }
            present = settings.ContainsKey(cJ.DI("MapToInt")); if (!present) { settings.TG(cJ.vs("MapToInt"), aab.ToString()); }
            present = settings.ContainsKey(cJ.DI("MapToLongVarchar")); if (!present) { settings.TG(cJ.vs("MapToLongVarchar"), qx.ToString()); }
            present = settings.ContainsKey(cJ.DI("MapToWVarchar")); if (!present) { settings.TG(cJ.vs("MapToWVarchar"), aac.ToString()); }
            present = settings.ContainsKey(cJ.DI("MaximumColumnSize")); if (!present) { settings.TG(cJ.vs("MaximumColumnSize"), aad.ToString()); }
            present = settings.ContainsKey(cJ.DI("MaxLogFileCount")); if (!present) { settings.TG(cJ.vs("MaxLogFileCount"), aae.ToString()); }
            present = settings.ContainsKey(cJ.DI("MaxLogFileSize")); if (!present) { settings.TG(cJ.vs("MaxLogFileSize"), qe.ToString()); }
            present = settings.ContainsKey(cJ.DI("MaxRows")); if (!present) { settings.TG(cJ.vs("MaxRows"), aaf.ToString()); }
            // Each OAuth value comes from its own field (qg, qo, qI, qv, qS, qY, qh). When the
            // caller omits any of them, the map receives that field's text instead.
            present = settings.ContainsKey(cJ.DI("OAuthAccessToken")); if (!present) { settings.TG(cJ.vs("OAuthAccessToken"), qg.ToString()); }
            present = settings.ContainsKey(cJ.DI("OAuthClientId")); if (!present) { settings.TG(cJ.vs("OAuthClientId"), qo.ToString()); }
            present = settings.ContainsKey(cJ.DI("OAuthClientSecret")); if (!present) { settings.TG(cJ.vs("OAuthClientSecret"), qI.ToString()); }
            present = settings.ContainsKey(cJ.DI("OAuthExpiresIn")); if (!present) { settings.TG(cJ.vs("OAuthExpiresIn"), qv.ToString()); }
            present = settings.ContainsKey(cJ.DI("OAuthSettingsLocation")); if (!present) { settings.TG(cJ.vs("OAuthSettingsLocation"), this.qS.ToString()); }
            present = settings.ContainsKey(cJ.DI("OAuthTokenTimestamp")); if (!present) { settings.TG(cJ.vs("OAuthTokenTimestamp"), this.qY.ToString()); }
            present = settings.ContainsKey(cJ.DI("OAuthVerifier")); if (!present) { settings.TG(cJ.vs("OAuthVerifier"), qh.ToString()); }
            present = settings.ContainsKey(cJ.DI("Offline")); if (!present) { settings.TG(cJ.vs("Offline"), this.X.ToString()); }
            present = settings.ContainsKey(cJ.DI("Other")); if (!present) { settings.TG(cJ.vs("Other"), this.ql.ToString()); }
            present = settings.ContainsKey(cJ.DI("Password")); if (!present) { settings.TG(cJ.vs("Password"), qm.ToString()); }
            present = settings.ContainsKey(cJ.DI("PKCEVerifier")); if (!present) { settings.TG(cJ.vs("PKCEVerifier"), qw.ToString()); }
            // When the caller gave Port, the field qK is not read at all. Otherwise its ToString
            // result becomes the stored value, so a numeric port of 5439 would be stored as
            // "5439".
            present = settings.ContainsKey(cJ.DI("Port")); if (!present) { settings.TG(cJ.vs("Port"), this.qK.ToString()); }
            // The eight Proxy properties are checked individually. ProxyAutoDetect does not
            // control whether ProxyServer, ProxyPort or the proxy credentials receive defaults.
            present = settings.ContainsKey(cJ.DI("ProxyAuthScheme")); if (!present) { settings.TG(cJ.vs("ProxyAuthScheme"), this.qP.ToString()); }
            present = settings.ContainsKey(cJ.DI("ProxyAutoDetect")); if (!present) { settings.TG(cJ.vs("ProxyAutoDetect"), aag.ToString()); }
            present = settings.ContainsKey(cJ.DI("ProxyExceptions")); if (!present) { settings.TG(cJ.vs("ProxyExceptions"), this.qA.ToString()); }
            present = settings.ContainsKey(cJ.DI("ProxyPassword")); if (!present) { settings.TG(cJ.vs("ProxyPassword"), qn.ToString()); }
            present = settings.ContainsKey(cJ.DI("ProxyPort")); if (!present) { settings.TG(cJ.vs("ProxyPort"), aah.ToString()); }
            present = settings.ContainsKey(cJ.DI("ProxyServer")); if (!present) { settings.TG(cJ.vs("ProxyServer"), this.qc.ToString()); }
            present = settings.ContainsKey(cJ.DI("ProxySSLType")); if (!present) { settings.TG(cJ.vs("ProxySSLType"), qR.ToString()); }
            present = settings.ContainsKey(cJ.DI("ProxyUser")); if (!present) { settings.TG(cJ.vs("ProxyUser"), qB.ToString()); }
            present = settings.ContainsKey(cJ.DI("Querypushdown")); if (!present) { settings.TG(cJ.vs("Querypushdown"), this.W.ToString()); }
            present = settings.ContainsKey(cJ.DI("Readonly")); if (!present) { settings.TG(cJ.vs("Readonly"), aai.ToString()); }
            present = settings.ContainsKey(cJ.DI("RedshiftToS3RoleARN")); if (!present) { settings.TG(cJ.vs("RedshiftToS3RoleARN"), this.qF.ToString()); }
            present = settings.ContainsKey(cJ.DI("RTK")); if (!present) { settings.TG(cJ.vs("RTK"), this.qd.ToString()); }
            // S3Bucket and S3BucketFolder are defaulted independently of RedshiftToS3RoleARN and
            // of each other, so supplying only the bucket still leaves the folder filled from qu.
            present = settings.ContainsKey(cJ.DI("S3Bucket")); if (!present) { settings.TG(cJ.vs("S3Bucket"), this.qJ.ToString()); }
            present = settings.ContainsKey(cJ.DI("S3BucketFolder")); if (!present) { settings.TG(cJ.vs("S3BucketFolder"), this.qu.ToString()); }
            present = settings.ContainsKey(cJ.DI("Scope")); if (!present) { settings.TG(cJ.vs("Scope"), qZ.ToString()); }
            present = settings.ContainsKey(cJ.DI("Server")); if (!present) { settings.TG(cJ.vs("Server"), xt.ToString()); }
            // The ten SSH properties from here to SSHUser are filled whether or not UseSSH is
            // present. UseSSH is checked separately, further down the list.
            present = settings.ContainsKey(cJ.DI("SSHAuthMode")); if (!present) { settings.TG(cJ.vs("SSHAuthMode"), xq.ToString()); }
            present = settings.ContainsKey(cJ.DI("SSHClientCert")); if (!present) { settings.TG(cJ.vs("SSHClientCert"), xx.ToString()); }
            present = settings.ContainsKey(cJ.DI("SSHClientCertPassword")); if (!present) { settings.TG(cJ.vs("SSHClientCertPassword"), xe.ToString()); }
            present = settings.ContainsKey(cJ.DI("SSHClientCertSubject")); if (!present) { settings.TG(cJ.vs("SSHClientCertSubject"), xg.ToString()); }
            present = settings.ContainsKey(cJ.DI("SSHClientCertType")); if (!present) { settings.TG(cJ.vs("SSHClientCertType"), xo.ToString()); }
            present = settings.ContainsKey(cJ.DI("SSHPassword")); if (!present) { settings.TG(cJ.vs("SSHPassword"), xI.ToString()); }
            present = settings.ContainsKey(cJ.DI("SSHPort")); if (!present) { settings.TG(cJ.vs("SSHPort"), xv.ToString()); }
            present = settings.ContainsKey(cJ.DI("SSHServer")); if (!present) { settings.TG(cJ.vs("SSHServer"), xS.ToString()); }
            present = settings.ContainsKey(cJ.DI("SSHServerFingerprint")); if (!present) { settings.TG(cJ.vs("SSHServerFingerprint"), xY.ToString()); }
            present = settings.ContainsKey(cJ.DI("SSHUser")); if (!present) { settings.TG(cJ.vs("SSHUser"), xh.ToString()); }
            // The five SSL certificate properties are defaulted independently of UseSSL, which is
            // checked later on, so they appear in the map even when SSL is not requested.
            present = settings.ContainsKey(cJ.DI("SSLClientCert")); if (!present) { settings.TG(cJ.vs("SSLClientCert"), xl.ToString()); }
            present = settings.ContainsKey(cJ.DI("SSLClientCertPassword")); if (!present) { settings.TG(cJ.vs("SSLClientCertPassword"), xm.ToString()); }
            present = settings.ContainsKey(cJ.DI("SSLClientCertSubject")); if (!present) { settings.TG(cJ.vs("SSLClientCertSubject"), xw.ToString()); }
            present = settings.ContainsKey(cJ.DI("SSLClientCertType")); if (!present) { settings.TG(cJ.vs("SSLClientCertType"), xK.ToString()); }
            present = settings.ContainsKey(cJ.DI("SSLServerCert")); if (!present) { settings.TG(cJ.vs("SSLServerCert"), xP.ToString()); }
            // SSOExchangeUrl, SSOLoginURL and SSOProperties are three separate checks. Any one the
            // caller supplies keeps its value while the others take the field defaults.
            present = settings.ContainsKey(cJ.DI("SSOExchangeUrl")); if (!present) { settings.TG(cJ.vs("SSOExchangeUrl"), xA.ToString()); }
            present = settings.ContainsKey(cJ.DI("SSOLoginURL")); if (!present) { settings.TG(cJ.vs("SSOLoginURL"), xn.ToString()); }
            present = settings.ContainsKey(cJ.DI("SSOProperties")); if (!present) { settings.TG(cJ.vs("SSOProperties"), xc.ToString()); }
            present = settings.ContainsKey(cJ.DI("StripOutNulls")); if (!present) { settings.TG(cJ.vs("StripOutNulls"), aaj.ToString()); }
            present = settings.ContainsKey(cJ.DI("Tables")); if (!present) { settings.TG(cJ.vs("Tables"), xR.ToString()); }
            // Timeout is stored as the text of field a. An integer value of 0 would be written as
            // "0", not omitted.
            present = settings.ContainsKey(cJ.DI("Timeout")); if (!present) { settings.TG(cJ.vs("Timeout"), a.ToString()); }
            present = settings.ContainsKey(cJ.DI("TimeZone")); if (!present) { settings.TG(cJ.vs("TimeZone"), xB.ToString()); }
            present = settings.ContainsKey(cJ.DI("UpperCaseIdentifiers")); if (!present) { settings.TG(cJ.vs("UpperCaseIdentifiers"), aak.ToString()); }
            present = settings.ContainsKey(cJ.DI("User")); if (!present) { settings.TG(cJ.vs("User"), xF.ToString()); }
            present = settings.ContainsKey(cJ.DI("UseSSH")); if (!present) { settings.TG(cJ.vs("UseSSH"), aal.ToString()); }
            present = settings.ContainsKey(cJ.DI("UseSSL")); if (!present) { settings.TG(cJ.vs("UseSSL"), aam.ToString()); }
            present = settings.ContainsKey(cJ.DI("UseUIDForStaging")); if (!present) { settings.TG(cJ.vs("UseUIDForStaging"), aan.ToString()); }
            present = settings.ContainsKey(cJ.DI("Verbosity")); if (!present) { settings.TG(cJ.vs("Verbosity"), xd.ToString()); }
            present = settings.ContainsKey(cJ.DI("Views")); if (!present) { settings.TG(cJ.vs("Views"), xJ.ToString()); }
            // Visibility is the last property written. Q performs no validation of the resulting
            // combination of values before returning.
            present = settings.ContainsKey(cJ.DI("Visibility")); if (!present) { settings.TG(cJ.vs("Visibility"), xu.ToString()); }
        }
    }

    /// <summary>
    /// Declares only a protected constructor, so every DbProviderFactory member is inherited
    /// unchanged. A derived factory such as RedshiftProviderFactory overrides the Create methods it
    /// supports.
    /// </summary>
    public abstract class JN : System.Data.Common.DbProviderFactory
    {
        protected JN() { }
    }
}
