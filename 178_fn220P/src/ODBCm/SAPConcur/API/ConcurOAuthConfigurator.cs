/*
 * Builds the OAuth and REST request parameters for a SAP Concur connection from the connection
 * properties. Request is the single entry point. It stores the parameter map in
 * _requestParameters, derives the sandbox and OAuth-version flags, resolves the URL prefix and
 * instance URL, and checks the credentials for the chosen grant. It then calls AssignOAuthUrls,
 * which reads the Region and flags that Request has already written. GetOAuthUrlPrefix and
 * AssignOAuthUrls both write through _requestParameters, so they only work after Request has
 * assigned it.
 */
using System;
using System.Data;
using System.Data.Common;

using ODBCm.Schema;

namespace ODBCm.SAPConcur.API {
  class ConcurOAuthConfigurator {

    /// <summary>
    /// Set from UseSandbox in Request, default false; only AssignOAuthUrls reads it, and only when
    /// the new OAuth version is on.
    /// </summary>
    private bool _useSandbox = false;
    /// <summary>
    /// Root URL of the Concur instance; BaseUrl is this value followed by "/api/".
    /// </summary>
    private string _concurInstanceUrl;
    /// <summary>
    /// Defaults to true when UseNewOAuthVersion is absent or unparseable; chooses the regional
    /// endpoints over the fixed prefix-based ones.
    /// </summary>
    private bool _newOAuthVersion = false;

    /// <summary>
    /// Host used for the legacy OAuth URLs and for RefreshTokenUrl; with the new version it holds
    /// the GeoLocation value.
    /// </summary>
    private string _oAuthUrlPrefix;

    /// <summary>
    /// Kept so the private helpers write into the same map that Request received.
    /// </summary>
    private IResultMap _requestParameters;

    /// <summary>
    /// Fills requestParameters in place. Throws when the credential properties do not fit the auth
    /// scheme, or when a sandbox region is neither US nor EU.
    /// </summary>
    protected internal void Request(IResultMap requestParameters, IConnectionProperties connectionProperties) {
      // Must be assigned before GetOAuthUrlPrefix runs below, because that method writes
      // GeoLocation through this field.
      _requestParameters = requestParameters;

      DriverUtilities.LoadConnectionPropertiesIntoRequest(requestParameters, connectionProperties);

      // SAP Concur needs 'id_token' in the response to establish a connection
      requestParameters.SetValue("version", "2.0");
      requestParameters.SetValue("Region", connectionProperties.GetValue("Region"));
      // Appends rather than replaces, so a caller list such as "refresh_token" becomes
      // "refresh_token,id_token"; an empty or whitespace list becomes just "id_token".
      string sensitiveResponseAttributes = evdeFen.Common.StringUtilities.Nvl(requestParameters.GetValue("sensitiveresponseattributes"), "");
      if (evdeFen.Common.StringUtilities.IsNullOrWhitespace(sensitiveResponseAttributes))
        requestParameters.SetValue("sensitiveresponseattributes", "id_token");
      else
        requestParameters.SetValue("sensitiveresponseattributes", sensitiveResponseAttributes + ",id_token");

      _useSandbox = evdeFen.Common.StringUtilities.ParseBool(connectionProperties.GetValue("UseSandbox"), false);
      _newOAuthVersion = evdeFen.Common.StringUtilities.ParseBool(connectionProperties.GetValue("UseNewOAuthVersion"), true);

      // With the new version this also stores GeoLocation in the request, defaulting to the US2
      // API host.
      _oAuthUrlPrefix = GetOAuthUrlPrefix(connectionProperties, _newOAuthVersion);

      // Example: with no ConcurInstanceUrl and the new version, the instance URL equals the
      // GeoLocation value, so BaseUrl becomes that host followed by "/api/".
      _concurInstanceUrl = evdeFen.Common.StringUtilities.Nvl(connectionProperties.GetValue("ConcurInstanceUrl"), _oAuthUrlPrefix);
      try {
        // Only a host of exactly concursolutions.com, in any case, is rewritten to the www host;
        // subdomains stay as given. A string the Uri constructor rejects is kept unchanged by the
        // catch below.
        Uri newUri = new Uri(_concurInstanceUrl);
        if (evdeFen.Common.StringUtilities.EqualsIgnoreCase(newUri.Host, "concursolutions.com")) {
          _concurInstanceUrl = "https://www.concursolutions.com";
        }
      } catch (Exception) {
        // ConcurInstanceUrl is not provided, already set to the default value of _oAuthUrlPrefix
      }

      // Written as text so that downstream code sees "true" when the property is missing, matching
      // the parsed default above.
      requestParameters.SetValue("UseNewOAuthVersion", evdeFen.Common.StringUtilities.Nvl(connectionProperties.GetValue("UseNewOAuthVersion"), "true"));
      requestParameters.SetValue("BaseUrl", _concurInstanceUrl + "/api/");

      // All grant and credential checks apply only to the new OAuth version; the legacy path skips
      // them.
      if (_newOAuthVersion) {
        string grantType = connectionProperties.GetValue("oauthgranttype");
        string authScheme = connectionProperties.GetValue("");
        string companyId  = connectionProperties.GetValue("CompanyId");
        string companyRequestToken  = connectionProperties.GetValue("CompanyRequestToken");

        string username = connectionProperties.GetValue("Username");
        string password = connectionProperties.GetValue("password");

        // OAuthPassword and CompanyLevelAuth override any configured grant type. An empty grant
        // with the OAuth scheme falls back to the Code grant. Any other combination keeps the
        // configured grant.
        if (evdeFen.Common.StringUtilities.EqualsIgnoreCase(authScheme, "OAuthPassword") || evdeFen.Common.StringUtilities.EqualsIgnoreCase(authScheme, "CompanyLevelAuth")) {
          grantType = "Password";
        } else if (evdeFen.Common.StringUtilities.IsNullOrWhitespace(grantType) && evdeFen.Common.StringUtilities.EqualsIgnoreCase(authScheme, "OAuth")) {
          grantType = "Code";
        }

        requestParameters.SetValue("grant_type", grantType);
        requestParameters.SetValue("authscheme", authScheme);

        // Decision table: a Password grant with CompanyLevelAuth needs CompanyId and
        // CompanyRequestToken. Any other Password grant needs Username and password. The OAuth
        // scheme or a Code grant must have neither Username nor password. Everything else is
        // rejected.
        if (evdeFen.Common.StringUtilities.EqualsIgnoreCase(grantType, "Password")) {
          if (evdeFen.Common.StringUtilities.EqualsIgnoreCase(authScheme, "CompanyLevelAuth")) {
            if (evdeFen.Common.StringUtilities.IsNullOrWhitespace(companyId) || evdeFen.Common.StringUtilities.IsNullOrWhitespace(companyRequestToken)) {
              throw ExceptionFactory.Create("500", "CompanyId and CompanyRequestToken must be provided to setup a connection with CompanyLevelAuth.");
            }

            requestParameters.SetValue("CompanyId", companyId);
            requestParameters.SetValue("CompanyRequestToken", companyRequestToken);
          } else {
            if (evdeFen.Common.StringUtilities.IsNullOrWhitespace(username) || evdeFen.Common.StringUtilities.IsNullOrWhitespace(password)) {
              throw ExceptionFactory.Create("500", "Username and Password must be provided to setup a connection.");
            }

            requestParameters.SetValue("Username", username);
            requestParameters.SetValue("password", password);
          }
        } else if (evdeFen.Common.StringUtilities.EqualsIgnoreCase(authScheme, "OAuth") || evdeFen.Common.StringUtilities.EqualsIgnoreCase(grantType, "Code")) {
          if (!evdeFen.Common.StringUtilities.IsNullOrWhitespace(username) || !evdeFen.Common.StringUtilities.IsNullOrWhitespace(password)) {
            throw ExceptionFactory.Create("500", "Username and Password connection properties are not allowed when using the 'OAuth' AuthScheme.");
          }
        } else {
          throw ExceptionFactory.Create("500", "The only valid AuthScheme options are OAuth, OAuthPassword, and CompanyLevelAuth.");
        }
      }

      // An explicit access token wins over the persisted one; if both are blank, no AccessToken is
      // set.
      if (!evdeFen.Common.StringUtilities.IsNullOrWhitespace(connectionProperties.GetValue("oauthaccesstoken"))) {
        requestParameters.SetValue("AccessToken", connectionProperties.GetValue("oauthaccesstoken"));
      } else if (!evdeFen.Common.StringUtilities.IsNullOrWhitespace(connectionProperties.GetValue("_persist_oauthaccesstoken"))) {
        requestParameters.SetValue("AccessToken", connectionProperties.GetValue("_persist_oauthaccesstoken"));
      }

      // the default callback url will be used
      if (!evdeFen.Common.StringUtilities.IsNullOrWhitespace(requestParameters.GetValue("CallbackURL"))) {
        requestParameters.SetValue("callback_url", requestParameters.GetValue("CallbackURL"));
      } else if (!evdeFen.Common.StringUtilities.IsNullOrWhitespace(connectionProperties.GetValue("CallbackURL"))) {
        requestParameters.SetValue("callback_url", connectionProperties.GetValue("CallbackURL"));
      } else {
        requestParameters.SetValue("callback_url", "http://localhost:33333");
      }

      // Client id and secret are copied only when present, so values already in the map are not
      // blanked.
      if (!evdeFen.Common.StringUtilities.IsNullOrWhitespace(connectionProperties.GetValue("oauthclientid"))) {
        requestParameters.SetValue("client_id", connectionProperties.GetValue("oauthclientid"));
      }
      if (!evdeFen.Common.StringUtilities.IsNullOrWhitespace(connectionProperties.GetValue("oauthclientsecret"))) {
        requestParameters.SetValue("client_secret", connectionProperties.GetValue("oauthclientsecret"));
      }

      // Must run after Region and both flags are set, since it reads all three.
      AssignOAuthUrls();

      // Uses _oAuthUrlPrefix for both OAuth versions, so with the new version it points at the
      // GeoLocation host.
      requestParameters.SetValue("RefreshTokenUrl", _oAuthUrlPrefix + "/net2/oauth2/getaccesstoken.ashx");

      // A LoginId already in the request takes precedence over the connection property.
      if (evdeFen.Common.StringUtilities.IsNullOrWhitespace(requestParameters.GetValue("LoginId")) && !evdeFen.Common.StringUtilities.IsNullOrWhitespace(connectionProperties.GetValue("LoginId"))) {
        requestParameters.SetValue("LoginId", connectionProperties.GetValue("LoginId"));
      }
    }

    /// <summary>
    /// Chooses authorize_url and access_token_url from the version, the sandbox flag and Region.
    /// Sandbox accepts only US or EU and throws for any other value, including an empty one.
    /// Production handles US, EU and CN and leaves both URLs unset for any other region. The legacy
    /// version ignores Region and builds both URLs from _oAuthUrlPrefix.
    /// </summary>
    private void AssignOAuthUrls() {
      string regionSetting = _requestParameters.GetValue("Region");

      if (_newOAuthVersion) {
        if (_useSandbox) {
          if (evdeFen.Common.StringUtilities.EqualsIgnoreCase(regionSetting, "US")) {
            _requestParameters.SetValue("access_token_url", evdeFen.Common.StringUtilities.Format("https://{0}-impl.api.concursolutions.com/oauth2/v0/token", "us"));
            _requestParameters.SetValue("authorize_url", evdeFen.Common.StringUtilities.Format("https://www-{0}-impl.api.concursolutions.com/oauth2/v0/authorize", "us"));
          } else if (evdeFen.Common.StringUtilities.EqualsIgnoreCase(regionSetting, "EU")) {
            _requestParameters.SetValue("access_token_url", evdeFen.Common.StringUtilities.Format("https://{0}-impl.api.concursolutions.com/oauth2/v0/token", "emea"));
            _requestParameters.SetValue("authorize_url", evdeFen.Common.StringUtilities.Format("https://www-{0}-impl.api.concursolutions.com/oauth2/v0/authorize", "emea"));
          } else {
            throw new ODBCException("500", "CN region is not supported in Sandbox environment.");
          }
        } else {
          if (evdeFen.Common.StringUtilities.EqualsIgnoreCase(regionSetting, "US")) {
            _requestParameters.SetValue("authorize_url", evdeFen.Common.StringUtilities.Format("https://www-{0}.api.concursolutions.com/oauth2/v0/authorize", "us2"));
            _requestParameters.SetValue("access_token_url", evdeFen.Common.StringUtilities.Format("https://{0}.api.concursolutions.com/oauth2/v0/token", "us2"));
          } else if (evdeFen.Common.StringUtilities.EqualsIgnoreCase(regionSetting, "EU")) {
            _requestParameters.SetValue("authorize_url", evdeFen.Common.StringUtilities.Format("https://www-{0}.api.concursolutions.com/oauth2/v0/authorize", "eu2"));
            _requestParameters.SetValue("access_token_url", evdeFen.Common.StringUtilities.Format("https://{0}.api.concursolutions.com/oauth2/v0/token", "eu2"));
          } else if (evdeFen.Common.StringUtilities.EqualsIgnoreCase(regionSetting, "CN")) {
            _requestParameters.SetValue("authorize_url", "https://www-cn.api.concurcdc.cn/oauth2/v0/authorize");
            _requestParameters.SetValue("access_token_url", "https://cn.api.concurcdc.cn/oauth2/v0/token");
          }
        }
      } else {
        _requestParameters.SetValue("authorize_url", _oAuthUrlPrefix + "/net2/oauth2/Login.aspx");
        _requestParameters.SetValue("access_token_url", _oAuthUrlPrefix + "/net2/oauth2/GetAccessToken.ashx");
      }
    }

    /// <summary>
    /// For the legacy version, returns the fixed www host. For the new version, stores GeoLocation
    /// in the request (the connection value, or else the US2 API host) and returns what the map
    /// then holds.
    /// </summary>
    private string GetOAuthUrlPrefix(IConnectionProperties connectionProperties, bool newOAuthVersion) {
      string oAuthUrlPrefix;
      if (newOAuthVersion) {
        if (!evdeFen.Common.StringUtilities.IsNullOrWhitespace(connectionProperties.GetValue("GeoLocation"))) {
          _requestParameters.SetValue("GeoLocation", connectionProperties.GetValue("GeoLocation"));
        } else {
          _requestParameters.SetValue("GeoLocation", "https://us2.api.concursolutions.com");
        }
        oAuthUrlPrefix = _requestParameters.GetValue("GeoLocation");
      } else {
        oAuthUrlPrefix = "https://www.concursolutions.com";
      }

      return oAuthUrlPrefix;
    }
  }
}
