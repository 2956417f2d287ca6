/*
 * Maps a connection-string keyword to the current value of the matching property of this builder,
 * as the override of the DbConnectionStringBuilder lookup. The keyword is tested against a fixed
 * list of lowercase literals one after another, and the first equal literal reads its property
 * into the out parameter and reports success. Matching is exact and case-sensitive, so callers
 * must pass the lowercase, run-together form of a keyword. Anything outside the list leaves the
 * out value null and yields false.
 */
using System;
using zh = System.Data.Common;

namespace EvdeFen.ODBCm.Sql {
  /// <summary>
  /// Provides a set of methods and properties that enable you to easily create valid
  /// connection strings at design time or run time.
  /// </summary>
  internal sealed partial class SqlConnectionStringBuilder : zh.DbConnectionStringBuilder {
    /// <summary>
    /// Answers only from the literals below and never calls the base lookup, so a key held in the
    /// base dictionary under any other spelling is not reported here. A true result means the
    /// keyword is known, not that its property holds a non-empty or non-default value.
    /// </summary>
    public override bool TryGetValue(string keyword, out object value) {
      // Clears the out parameter first so that every path, including the final false, leaves it
      // assigned; a caller that gets false always sees null.
      value = null;
      // properties in alphabetical order
      if (String.Compare(keyword, "applicationintent") == 0) {
        // no type conversion
        value = ApplicationIntent;
        // Returning at once skips the remaining comparisons; since no two literals are equal, at
        // most one branch can match, so the early return saves work rather than choosing between
        // candidates.
        return true;
      }
      // The two-argument String.Compare is case-sensitive, so "ApplicationName" or "Application
      // Name" returns non-zero here and falls through; only the exact lowercase, space-free form
      // selects this property.
      if (String.Compare(keyword, "applicationname") == 0) {
        // no type conversion
        value = ApplicationName;
        return true;
      }
      // A null keyword does not throw in these tests: String.Compare orders null before any string
      // and returns a negative number, so each test fails and control reaches the final return
      // false.
      if (String.Compare(keyword, "authscheme") == 0) {
        // no type conversion
        value = AuthScheme;
        return true;
      }
      // Branches without the conversion note still copy the property straight into value; the note
      // does not change control flow, and whatever the getter yields is stored in the object slot
      // as it is.
      if (String.Compare(keyword, "autocache") == 0) {
        value = AutoCache;
        return true;
      }
      if (String.Compare(keyword, "azureenvironment") == 0) {
        // no type conversion
        value = AzureEnvironment;
        return true;
      }
      if (String.Compare(keyword, "azuretenant") == 0) {
        // no type conversion
        value = AzureTenant;
        return true;
      }
      // Order affects only cost: an unrecognized keyword is compared against every literal in turn
      // before the final false, and a keyword late in the list, such as "views", first passes
      // through every earlier comparison.
      if (String.Compare(keyword, "batchmode") == 0) {
        value = BatchMode;
        return true;
      }
      if (String.Compare(keyword, "batchsize") == 0) {
        value = BatchSize;
        return true;
      }
      if (String.Compare(keyword, "browsableschemas") == 0) {
        // no type conversion
        value = BrowsableSchemas;
        return true;
      }
      if (String.Compare(keyword, "cacheconnection") == 0) {
        // no type conversion
        value = CacheConnection;
        return true;
      }
      if (String.Compare(keyword, "cachedriver") == 0) {
        // no type conversion
        value = CacheDriver;
        return true;
      }
      if (String.Compare(keyword, "cachelocation") == 0) {
        // no type conversion
        value = CacheLocation;
        return true;
      }
      if (String.Compare(keyword, "cachemetadata") == 0) {
        value = CacheMetadata;
        return true;
      }
      if (String.Compare(keyword, "cacheprovider") == 0) {
        // no type conversion
        value = CacheProvider;
        return true;
      }
      if (String.Compare(keyword, "cachetolerance") == 0) {
        value = CacheTolerance;
        return true;
      }
      if (String.Compare(keyword, "callbackurl") == 0) {
        // no type conversion
        value = CallbackURL;
        return true;
      }
      // Because matching is exact, "database" reaches Database here while "initial catalog" or
      // "Database" matches nothing and yields false with value null.
      if (String.Compare(keyword, "database") == 0) {
        // no type conversion
        value = Database;
        return true;
      }
      if (String.Compare(keyword, "defaultdomain") == 0) {
        // no type conversion
        value = DefaultDomain;
        return true;
      }
      if (String.Compare(keyword, "domain") == 0) {
        // no type conversion
        value = Domain;
        return true;
      }
      if (String.Compare(keyword, "enableforeignkeydetection") == 0) {
        value = EnableForeignKeyDetection;
        return true;
      }
      if (String.Compare(keyword, "encrypt") == 0) {
        // no type conversion
        value = Encrypt;
        return true;
      }
      // Keywords that carry secrets are looked up like the rest; the getter's result is handed
      // back directly, and this method applies no masking to it.
      if (String.Compare(keyword, "firewallpassword") == 0) {
        // no type conversion
        value = FirewallPassword;
        return true;
      }
      if (String.Compare(keyword, "firewallport") == 0) {
        value = FirewallPort;
        return true;
      }
      if (String.Compare(keyword, "firewallserver") == 0) {
        // no type conversion
        value = FirewallServer;
        return true;
      }
      if (String.Compare(keyword, "firewalltype") == 0) {
        // no type conversion
        value = FirewallType;
        return true;
      }
      if (String.Compare(keyword, "firewalluser") == 0) {
        // no type conversion
        value = FirewallUser;
        return true;
      }
      if (String.Compare(keyword, "includedualtable") == 0) {
        value = IncludeDualTable;
        return true;
      }
      if (String.Compare(keyword, "includesystemschemas") == 0) {
        value = IncludeSystemSchemas;
        return true;
      }
      if (String.Compare(keyword, "includetabletypes") == 0) {
        value = IncludeTableTypes;
        return true;
      }
      if (String.Compare(keyword, "initiateoauth") == 0) {
        // no type conversion
        value = InitiateOAuth;
        return true;
      }
      // Trace: TryGetValue("integratedsecurity", out v) fails every earlier comparison, matches
      // here, assigns IntegratedSecurity to v and returns true.
      if (String.Compare(keyword, "integratedsecurity") == 0) {
        value = IntegratedSecurity;
        return true;
      }
      if (String.Compare(keyword, "kerberoskdc") == 0) {
        // no type conversion
        value = KerberosKDC;
        return true;
      }
      if (String.Compare(keyword, "kerberoskeytabfile") == 0) {
        // no type conversion
        value = KerberosKeytabFile;
        return true;
      }
      if (String.Compare(keyword, "kerberosrealm") == 0) {
        // no type conversion
        value = KerberosRealm;
        return true;
      }
      if (String.Compare(keyword, "kerberosservicekdc") == 0) {
        // no type conversion
        value = KerberosServiceKDC;
        return true;
      }
      if (String.Compare(keyword, "kerberosservicerealm") == 0) {
        // no type conversion
        value = KerberosServiceRealm;
        return true;
      }
      if (String.Compare(keyword, "kerberosspn") == 0) {
        // no type conversion
        value = KerberosSPN;
        return true;
      }
      if (String.Compare(keyword, "kerberosticketcache") == 0) {
        // no type conversion
        value = KerberosTicketCache;
        return true;
      }
      if (String.Compare(keyword, "kerberosuser") == 0) {
        // no type conversion
        value = KerberosUser;
        return true;
      }
      // Each literal must stay in step with the property it reads; renaming a property leaves the
      // string unchanged, so both sides of a branch have to be edited together.
      if (String.Compare(keyword, "limitkeysize") == 0) {
        value = LimitKeySize;
        return true;
      }
      if (String.Compare(keyword, "location") == 0) {
        // no type conversion
        value = Location;
        return true;
      }
      if (String.Compare(keyword, "logfile") == 0) {
        // no type conversion
        value = LogFile;
        return true;
      }
      if (String.Compare(keyword, "logmodules") == 0) {
        // no type conversion
        value = LogModules;
        return true;
      }
      if (String.Compare(keyword, "mapbiginttovarchar") == 0) {
        value = MapBigIntToVarChar;
        return true;
      }
      if (String.Compare(keyword, "maptoint") == 0) {
        value = MapToInt;
        return true;
      }
      if (String.Compare(keyword, "maptolongvarchar") == 0) {
        // no type conversion
        value = MapToLongVarChar;
        return true;
      }
      if (String.Compare(keyword, "maptowvarchar") == 0) {
        value = MapToWVarChar;
        return true;
      }
      if (String.Compare(keyword, "maximumcolumnsize") == 0) {
        value = MaximumColumnSize;
        return true;
      }
      if (String.Compare(keyword, "maxlogfilecount") == 0) {
        value = MaxLogFileCount;
        return true;
      }
      if (String.Compare(keyword, "maxlogfilesize") == 0) {
        // no type conversion
        value = MaxLogFileSize;
        return true;
      }
      // A new keyword needs its own branch somewhere before the final return; any position gives
      // the same result because the literals are distinct, but it must be written in lowercase
      // with no spaces or it can never match.
      if (String.Compare(keyword, "maxrows") == 0) {
        value = MaxRows;
        return true;
      }
      if (String.Compare(keyword, "ntlmversion") == 0) {
        // no type conversion
        value = NTLMVersion;
        return true;
      }
      if (String.Compare(keyword, "oauthaccesstoken") == 0) {
        // no type conversion
        value = OAuthAccessToken;
        return true;
      }
      if (String.Compare(keyword, "oauthclientid") == 0) {
        // no type conversion
        value = OAuthClientId;
        return true;
      }
      if (String.Compare(keyword, "oauthclientsecret") == 0) {
        // no type conversion
        value = OAuthClientSecret;
        return true;
      }
      if (String.Compare(keyword, "oauthexpiresin") == 0) {
        // no type conversion
        value = OAuthExpiresIn;
        return true;
      }
      if (String.Compare(keyword, "oauthgranttype") == 0) {
        // no type conversion
        value = OAuthGrantType;
        return true;
      }
      if (String.Compare(keyword, "oauthjwtcert") == 0) {
        // no type conversion
        value = OAuthJWTCert;
        return true;
      }
      if (String.Compare(keyword, "oauthjwtcertpassword") == 0) {
        // no type conversion
        value = OAuthJWTCertPassword;
        return true;
      }
      if (String.Compare(keyword, "oauthjwtcertsubject") == 0) {
        // no type conversion
        value = OAuthJWTCertSubject;
        return true;
      }
      if (String.Compare(keyword, "oauthjwtcerttype") == 0) {
        // no type conversion
        value = OAuthJWTCertType;
        return true;
      }
      if (String.Compare(keyword, "oauthrefreshtoken") == 0) {
        // no type conversion
        value = OAuthRefreshToken;
        return true;
      }
      if (String.Compare(keyword, "oauthsettingslocation") == 0) {
        // no type conversion
        value = OAuthSettingsLocation;
        return true;
      }
      if (String.Compare(keyword, "oauthtokentimestamp") == 0) {
        // no type conversion
        value = OAuthTokenTimestamp;
        return true;
      }
      if (String.Compare(keyword, "oauthverifier") == 0) {
        // no type conversion
        value = OAuthVerifier;
        return true;
      }
      if (String.Compare(keyword, "offline") == 0) {
        value = Offline;
        return true;
      }
      if (String.Compare(keyword, "other") == 0) {
        // no type conversion
        value = Other;
        return true;
      }
      // Only the literal "password" reaches this property; a shorter form such as "pwd" is not
      // treated as a synonym and returns false.
      if (String.Compare(keyword, "password") == 0) {
        // no type conversion
        value = Password;
        return true;
      }
      if (String.Compare(keyword, "port") == 0) {
        // no type conversion
        value = Port;
        return true;
      }
      if (String.Compare(keyword, "proxyauthscheme") == 0) {
        // no type conversion
        value = ProxyAuthScheme;
        return true;
      }
      if (String.Compare(keyword, "proxyautodetect") == 0) {
        value = ProxyAutoDetect;
        return true;
      }
      if (String.Compare(keyword, "proxyexceptions") == 0) {
        // no type conversion
        value = ProxyExceptions;
        return true;
      }
      if (String.Compare(keyword, "proxypassword") == 0) {
        // no type conversion
        value = ProxyPassword;
        return true;
      }
      if (String.Compare(keyword, "proxyport") == 0) {
        value = ProxyPort;
        return true;
      }
      if (String.Compare(keyword, "proxyserver") == 0) {
        // no type conversion
        value = ProxyServer;
        return true;
      }
      if (String.Compare(keyword, "proxyssltype") == 0) {
        // no type conversion
        value = ProxySSLType;
        return true;
      }
      if (String.Compare(keyword, "proxyuser") == 0) {
        // no type conversion
        value = ProxyUser;
        return true;
      }
      if (String.Compare(keyword, "querypassthrough") == 0) {
        value = QueryPassthrough;
        return true;
      }
      if (String.Compare(keyword, "readonly") == 0) {
        value = ReadOnly;
        return true;
      }
      // The short literal "rtk" must match in full like every other, so "rt" or "rtkey" does not
      // select RTK.
      if (String.Compare(keyword, "rtk") == 0) {
        // no type conversion
        value = RTK;
        return true;
      }
      if (String.Compare(keyword, "server") == 0) {
        // no type conversion
        value = Server;
        return true;
      }
      if (String.Compare(keyword, "sshauthmode") == 0) {
        // no type conversion
        value = SSHAuthMode;
        return true;
      }
      if (String.Compare(keyword, "sshclientcert") == 0) {
        // no type conversion
        value = SSHClientCert;
        return true;
      }
      if (String.Compare(keyword, "sshclientcertpassword") == 0) {
        // no type conversion
        value = SSHClientCertPassword;
        return true;
      }
      if (String.Compare(keyword, "sshclientcertsubject") == 0) {
        // no type conversion
        value = SSHClientCertSubject;
        return true;
      }
      if (String.Compare(keyword, "sshclientcerttype") == 0) {
        // no type conversion
        value = SSHClientCertType;
        return true;
      }
      if (String.Compare(keyword, "sshpassword") == 0) {
        // no type conversion
        value = SSHPassword;
        return true;
      }
      if (String.Compare(keyword, "sshport") == 0) {
        // no type conversion
        value = SSHPort;
        return true;
      }
      if (String.Compare(keyword, "sshserver") == 0) {
        // no type conversion
        value = SSHServer;
        return true;
      }
      if (String.Compare(keyword, "sshserverfingerprint") == 0) {
        // no type conversion
        value = SSHServerFingerprint;
        return true;
      }
      if (String.Compare(keyword, "sshuser") == 0) {
        // no type conversion
        value = SSHUser;
        return true;
      }
      if (String.Compare(keyword, "sslclientcert") == 0) {
        // no type conversion
        value = SSLClientCert;
        return true;
      }
      if (String.Compare(keyword, "sslclientcertpassword") == 0) {
        // no type conversion
        value = SSLClientCertPassword;
        return true;
      }
      if (String.Compare(keyword, "sslclientcertsubject") == 0) {
        // no type conversion
        value = SSLClientCertSubject;
        return true;
      }
      if (String.Compare(keyword, "sslclientcerttype") == 0) {
        // no type conversion
        value = SSLClientCertType;
        return true;
      }
      if (String.Compare(keyword, "sslservercert") == 0) {
        // no type conversion
        value = SSLServerCert;
        return true;
      }
      // Comparison is of whole strings, not prefixes, so "table" or "tables " with a trailing
      // space does not reach Tables.
      if (String.Compare(keyword, "tables") == 0) {
        // no type conversion
        value = Tables;
        return true;
      }
      if (String.Compare(keyword, "timeout") == 0) {
        value = Timeout;
        return true;
      }
      if (String.Compare(keyword, "uppercaseidentifiers") == 0) {
        value = UppercaseIdentifiers;
        return true;
      }
      if (String.Compare(keyword, "user") == 0) {
        // no type conversion
        value = User;
        return true;
      }
      // Similar keywords such as "usessh" and "sshuser" are kept apart only by exact equality;
      // neither is matched by the other's text.
      if (String.Compare(keyword, "usessh") == 0) {
        value = UseSSH;
        return true;
      }
      if (String.Compare(keyword, "verbosity") == 0) {
        // no type conversion
        value = Verbosity;
        return true;
      }
      if (String.Compare(keyword, "views") == 0) {
        // no type conversion
        value = Views;
        return true;
      }
      // Reached only when no literal equals the keyword, which covers null, empty, differently
      // cased or spaced input; value is still the null set on entry.
      return false;
    }
  }
}
