/*
 * Reads a connection-string setting by name for a partial SalesforceConnectionStringBuilder that
 * derives from DbConnectionStringBuilder. TryGetValue first normalizes the requested key with the
 * instance's regex and invariant lowercasing. It then compares the key in turn against a fixed set
 * of lowercase names, each mapped to a property whose current value is returned. Names outside
 * that set fall through to two lazily created stores: a provider list of hidden names, filled once
 * from GetDefaultUndocumentedPropertyList, and the UndocumentedProperties dictionary holding their
 * values and any "_persist_" entries. Unknown names return false with value set to null.
 */
namespace ZenraRa {
  using System;
  using System.Data.Common;

  /// <summary>
  /// A SalesforceConnectionStringBuilder object provides a simple way to create and manage the contents of connection strings used by the SalesforceConnection class.
  /// </summary>
  /// <example>
  /// <code lang="VB.NET" source="VB.NET_Sample.vb" region="connection#" />
  /// <code lang="C#" source="C#_Sample.cs" region="connection#" />
  /// </example>
  public partial class SalesforceConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder {
    /// <summary>
    /// Indicates whether the specified key exists in this SalesforceConnectionStringBuilder object.
    /// </summary>
    /// <param name="key">The key to locate in the SalesforceConnectionStringBuilder.</param>
    /// <param name="value">The value to return if key is within the SalesforceConnectionStringBuilder.</param>
    /// <returns></returns>
    public override bool TryGetValue(string key, out Object value) {
      // The caller's key is rewritten before any comparison: regex matches are removed, then the
      // result is lowercased with the invariant culture, so a name such as APIVersion becomes
      // apiversion. Every later test, including both dictionary and list lookups, sees only this
      // normalized key, never the original spelling.
      key = this.regex.Replace(key, string.Empty).ToLowerInvariant();
      // Set before any branch so the out parameter is null on the false path, and so it stays null
      // wherever a later branch has nothing stored to return.
      value = null;

      // Each block compares against a lowercase literal and returns on the first hit, with
      // _comparer returning 0 meaning a match. The literals all differ from one another, so the
      // order of blocks changes how many comparisons run but not which branch wins.
      if (0 == this._comparer.Compare(key, "allornone")) {
        value = AllOrNone;
        return true;
      }

      if (0 == this._comparer.Compare(key, "apiversion")) {
        value = APIVersion;
        return true;
      }

      if (0 == this._comparer.Compare(key, "archivemode")) {
        value = ArchiveMode;
        return true;
      }

      if (0 == this._comparer.Compare(key, "authscheme")) {
        value = AuthScheme;
        return true;
      }

      if (0 == this._comparer.Compare(key, "autocache")) {
        value = AutoCache;
        return true;
      }

      if (0 == this._comparer.Compare(key, "browsableschemas")) {
        value = BrowsableSchemas;
        return true;
      }

      if (0 == this._comparer.Compare(key, "bulkapiconcurrencymode")) {
        value = BulkAPIConcurrencyMode;
        return true;
      }

      if (0 == this._comparer.Compare(key, "bulkpagesize")) {
        value = BulkPageSize;
        return true;
      }

      if (0 == this._comparer.Compare(key, "bulkpollinginterval")) {
        value = BulkPollingInterval;
        return true;
      }

      if (0 == this._comparer.Compare(key, "bulkquerytimeout")) {
        value = BulkQueryTimeout;
        return true;
      }

      if (0 == this._comparer.Compare(key, "cacheconnection")) {
        value = CacheConnection;
        return true;
      }

      if (0 == this._comparer.Compare(key, "cachelocation")) {
        value = CacheLocation;
        return true;
      }

      if (0 == this._comparer.Compare(key, "cachemetadata")) {
        value = CacheMetadata;
        return true;
      }

      if (0 == this._comparer.Compare(key, "cacheprovider")) {
        value = CacheProvider;
        return true;
      }

      if (0 == this._comparer.Compare(key, "cachetolerance")) {
        value = CacheTolerance;
        return true;
      }

      if (0 == this._comparer.Compare(key, "callbackurl")) {
        value = CallbackURL;
        return true;
      }

      if (0 == this._comparer.Compare(key, "continueonalterexception")) {
        value = ContinueOnAlterException;
        return true;
      }

      if (0 == this._comparer.Compare(key, "credentialslocation")) {
        value = CredentialsLocation;
        return true;
      }

      if (0 == this._comparer.Compare(key, "exposeconceptualentities")) {
        value = ExposeConceptualEntities;
        return true;
      }

      if (0 == this._comparer.Compare(key, "filterscope")) {
        value = FilterScope;
        return true;
      }

      if (0 == this._comparer.Compare(key, "firewallpassword")) {
        value = FirewallPassword;
        return true;
      }

      if (0 == this._comparer.Compare(key, "firewallport")) {
        value = FirewallPort;
        return true;
      }

      if (0 == this._comparer.Compare(key, "firewallserver")) {
        value = FirewallServer;
        return true;
      }

      if (0 == this._comparer.Compare(key, "firewalltype")) {
        value = FirewallType;
        return true;
      }

      if (0 == this._comparer.Compare(key, "firewalluser")) {
        value = FirewallUser;
        return true;
      }

      if (0 == this._comparer.Compare(key, "includemetadatadescription")) {
        value = IncludeMetadataDescription;
        return true;
      }

      if (0 == this._comparer.Compare(key, "initiateoauth")) {
        value = InitiateOAuth;
        return true;
      }

      // The comparison covers the whole normalized key, so keys like cachelocation or
      // credentialslocation reach their own branches and never match this shorter literal.
      if (0 == this._comparer.Compare(key, "location")) {
        value = Location;
        return true;
      }

      if (0 == this._comparer.Compare(key, "logfile")) {
        value = Logfile;
        return true;
      }

      if (0 == this._comparer.Compare(key, "loginurl")) {
        value = LoginURL;
        return true;
      }

      if (0 == this._comparer.Compare(key, "logmodules")) {
        value = LogModules;
        return true;
      }

      if (0 == this._comparer.Compare(key, "maximumcolumnsize")) {
        value = MaximumColumnSize;
        return true;
      }

      if (0 == this._comparer.Compare(key, "maxlogfilecount")) {
        value = MaxLogFileCount;
        return true;
      }

      if (0 == this._comparer.Compare(key, "maxlogfilesize")) {
        value = MaxLogFileSize;
        return true;
      }

      if (0 == this._comparer.Compare(key, "maxrows")) {
        value = MaxRows;
        return true;
      }

      if (0 == this._comparer.Compare(key, "oauthaccesstoken")) {
        value = OAuthAccessToken;
        return true;
      }

      if (0 == this._comparer.Compare(key, "oauthaccesstokenurl")) {
        value = OAuthAccessTokenURL;
        return true;
      }

      if (0 == this._comparer.Compare(key, "oauthauthorizationurl")) {
        value = OAuthAuthorizationURL;
        return true;
      }

      if (0 == this._comparer.Compare(key, "oauthclientid")) {
        value = OAuthClientId;
        return true;
      }

      if (0 == this._comparer.Compare(key, "oauthclientsecret")) {
        value = OAuthClientSecret;
        return true;
      }

      if (0 == this._comparer.Compare(key, "oauthexpiresin")) {
        value = OAuthExpiresIn;
        return true;
      }

      if (0 == this._comparer.Compare(key, "oauthgranttype")) {
        value = OAuthGrantType;
        return true;
      }

      if (0 == this._comparer.Compare(key, "oauthjwtcert")) {
        value = OAuthJWTCert;
        return true;
      }

      if (0 == this._comparer.Compare(key, "oauthjwtcertpassword")) {
        value = OAuthJWTCertPassword;
        return true;
      }

      if (0 == this._comparer.Compare(key, "oauthjwtcertsubject")) {
        value = OAuthJWTCertSubject;
        return true;
      }

      if (0 == this._comparer.Compare(key, "oauthjwtcerttype")) {
        value = OAuthJWTCertType;
        return true;
      }

      if (0 == this._comparer.Compare(key, "oauthjwtissuer")) {
        value = OAuthJWTIssuer;
        return true;
      }

      if (0 == this._comparer.Compare(key, "oauthjwtsubject")) {
        value = OAuthJWTSubject;
        return true;
      }

      if (0 == this._comparer.Compare(key, "oauthrefreshtoken")) {
        value = OAuthRefreshToken;
        return true;
      }

      if (0 == this._comparer.Compare(key, "oauthserverurl")) {
        value = OAuthServerURL;
        return true;
      }

      if (0 == this._comparer.Compare(key, "oauthsettingslocation")) {
        value = OAuthSettingsLocation;
        return true;
      }

      if (0 == this._comparer.Compare(key, "oauthtokentimestamp")) {
        value = OAuthTokenTimestamp;
        return true;
      }

      if (0 == this._comparer.Compare(key, "oauthverifier")) {
        value = OAuthVerifier;
        return true;
      }

      if (0 == this._comparer.Compare(key, "offline")) {
        value = Offline;
        return true;
      }

      if (0 == this._comparer.Compare(key, "other")) {
        value = Other;
        return true;
      }

      // The value comes straight from the property getter; this method applies no masking to
      // password or token settings.
      if (0 == this._comparer.Compare(key, "password")) {
        value = Password;
        return true;
      }

      if (0 == this._comparer.Compare(key, "proxyauthscheme")) {
        value = ProxyAuthScheme;
        return true;
      }

      if (0 == this._comparer.Compare(key, "proxyautodetect")) {
        value = ProxyAutoDetect;
        return true;
      }

      if (0 == this._comparer.Compare(key, "proxyexceptions")) {
        value = ProxyExceptions;
        return true;
      }

      if (0 == this._comparer.Compare(key, "proxypassword")) {
        value = ProxyPassword;
        return true;
      }

      if (0 == this._comparer.Compare(key, "proxyport")) {
        value = ProxyPort;
        return true;
      }

      if (0 == this._comparer.Compare(key, "proxyserver")) {
        value = ProxyServer;
        return true;
      }

      if (0 == this._comparer.Compare(key, "proxyssltype")) {
        value = ProxySSLType;
        return true;
      }

      if (0 == this._comparer.Compare(key, "proxyuser")) {
        value = ProxyUser;
        return true;
      }

      if (0 == this._comparer.Compare(key, "pseudocolumns")) {
        value = PseudoColumns;
        return true;
      }

      if (0 == this._comparer.Compare(key, "querypassthrough")) {
        value = QueryPassthrough;
        return true;
      }

      if (0 == this._comparer.Compare(key, "readonly")) {
        value = Readonly;
        return true;
      }

      if (0 == this._comparer.Compare(key, "replaceinvalidutf8chars")) {
        value = ReplaceInvalidUTF8Chars;
        return true;
      }

      if (0 == this._comparer.Compare(key, "rtk")) {
        value = RTK;
        return true;
      }

      if (0 == this._comparer.Compare(key, "securitytoken")) {
        value = SecurityToken;
        return true;
      }

      if (0 == this._comparer.Compare(key, "serversideaggregation")) {
        value = ServerSideAggregation;
        return true;
      }

      if (0 == this._comparer.Compare(key, "sessiontimeout")) {
        value = SessionTimeout;
        return true;
      }

      if (0 == this._comparer.Compare(key, "skipformulafields")) {
        value = SkipFormulaFields;
        return true;
      }

      if (0 == this._comparer.Compare(key, "sortcolumns")) {
        value = SortColumns;
        return true;
      }

      if (0 == this._comparer.Compare(key, "sslservercert")) {
        value = SSLServerCert;
        return true;
      }

      if (0 == this._comparer.Compare(key, "ssoexchangeurl")) {
        value = SSOExchangeUrl;
        return true;
      }

      if (0 == this._comparer.Compare(key, "ssologinurl")) {
        value = SSOLoginURL;
        return true;
      }

      if (0 == this._comparer.Compare(key, "ssoproperties")) {
        value = SSOProperties;
        return true;
      }

      if (0 == this._comparer.Compare(key, "tables")) {
        value = Tables;
        return true;
      }

      if (0 == this._comparer.Compare(key, "timeout")) {
        value = Timeout;
        return true;
      }

      if (0 == this._comparer.Compare(key, "usebulkapi")) {
        value = UseBulkAPI;
        return true;
      }

      if (0 == this._comparer.Compare(key, "usedisplaynames")) {
        value = UseDisplayNames;
        return true;
      }

      // Because the match is on the whole key, userdefinedviews and usesandbox fall past this
      // branch to their own blocks further down.
      if (0 == this._comparer.Compare(key, "user")) {
        value = User;
        return true;
      }

      if (0 == this._comparer.Compare(key, "userdefinedviews")) {
        value = UserDefinedViews;
        return true;
      }

      if (0 == this._comparer.Compare(key, "usesandbox")) {
        value = UseSandbox;
        return true;
      }

      if (0 == this._comparer.Compare(key, "usetoolingapi")) {
        value = UseToolingAPI;
        return true;
      }

      if (0 == this._comparer.Compare(key, "verbosity")) {
        value = Verbosity;
        return true;
      }

      if (0 == this._comparer.Compare(key, "views")) {
        value = Views;
        return true;
      }

      if (0 == this._comparer.Compare(key, "waitforbulkresults")) {
        value = WaitForBulkResults;
        return true;
      }

      // Reached only when no named setting matched, so a hidden name equal to one of the literals
      // above would never be looked up here. List membership and the dictionary key test below use
      // default string equality, which is case-sensitive, so entries match only if they were
      // stored in the lowercase normalized form.
      if (ProviderUndocumentedPropertyList.Contains(key)) {
        // A listed name with no stored value still reports true, giving null, so callers can tell
        // a recognized but unset hidden name from an unknown one.
        if (UndocumentedProperties.ContainsKey(key)) {
          value = UndocumentedProperties[key];
        } else {
          // default(object) is null, the same result a "_persist_" key gives when nothing is
          // stored for it.
          value = default(object);
        }

        return true;
      }

      // Names with this prefix are accepted on read.
      if (key.StartsWith("_persist_")) {
        // A "_persist_" key returns its stored value, or null when none was stored.
        value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
        // Any key that still begins with "_persist_" after the regex replacement and lowercasing
        // is recognized whether or not the provider list names it. StartsWith(string) here
        // compares using the current culture.
        return true;
      }

      // False is the only signal for an unrecognized name; value is already null from the initial
      // assignment.
      return false;
    }

    /// <summary>
    /// This is created on first access, so readers never see null. It is shared by the hidden-name
    /// lookup and the persisted-name lookup above.
    /// </summary>
    internal System.Collections.Generic.Dictionary<string, string> UndocumentedProperties {
      get {
        if (this._undocumentedProperties == null) {
          // The dictionary uses the default case-sensitive string comparer, so TryGetValue finds
          // an entry only when its key was stored in the lowercase form produced by the
          // normalization step.
          this._undocumentedProperties = new System.Collections.Generic.Dictionary<string, string>();
        }

        // Later reads return this same instance, so entries added through it remain for the
        // builder's lifetime.
        return this._undocumentedProperties;
      }
    }

    /// <summary>
    /// Names the provider treats as hidden settings; TryGetValue accepts each of them and reads its
    /// value from UndocumentedProperties.
    /// </summary>
    private System.Collections.Generic.List<string> ProviderUndocumentedPropertyList {
      get {
        if (this._providerUndocumentedPropertyList == null) {
          // GetDefaultUndocumentedPropertyList runs only on the first read and its list is cached,
          // so later reads return that same list instead of calling the method again.
          this._providerUndocumentedPropertyList = this.GetDefaultUndocumentedPropertyList();
        }

        return this._providerUndocumentedPropertyList;
      }
    }
  }
}
