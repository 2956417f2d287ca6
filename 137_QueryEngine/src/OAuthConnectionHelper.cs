/*
 * Shares connection-level OAuth settings with the OAuth operations. CopyConnectionSettings looks
 * up _connection through the language.service path builder. When it is found, each known OAuth key
 * is copied into the request settings only where wF holds for the request value, so request values
 * win. The method also expands OAuthParams, derives GrantType and UsePKCE from AuthScheme, and
 * copies user credentials for password grants. ApplyScopeParameters merges OAuthParam:* settings,
 * the existing OAuthSettings parameters and scope into one parameter set, which is stored back on
 * the OAuthSettings.
 */
using System;
using System.Net.Mail;

namespace QueryEngine {
  internal class OAuthConnectionHelper {
    /// <summary>
    /// AccessTokenOperation calls this before its validation and AuthorizationUrlOperation after
    /// it, so copied values are checked only in the first case.
    /// </summary>
    public static void CopyConnectionSettings(IDocumentEditor editor, IDocumentNode settings) {
      IPathBuilder pathBuilder = (IPathBuilder) editor.Gy("language.service");
      IDocumentNode connection = pathBuilder.Parse("_connection");
      // When no _connection node is found, nothing changes, and the OAuthVersion fallback below is
      // not applied.
      if (connection != null) {
        // connectionobject is always overwritten, unlike the keys below, which are only filled
        // where wF holds.
        settings.DK("connectionobject", connection.Gq("connectionobject"));
        // OAuthVersion comes from the request, then from the connection, and is 1.0 when wF holds
        // for both.
        if (StringUtil.wF(settings.Gq("OAuthVersion")) && !StringUtil.wF(connection.Gq("OAuthVersion")))
          settings.DK("OAuthVersion", connection.Gq("OAuthVersion"));
        else if (StringUtil.wF(settings.Gq("OAuthVersion")))
          settings.DK("OAuthVersion", "1.0");
        if (StringUtil.wF(settings.Gq("OAuthAccessToken")) && !StringUtil.wF(connection.Gq("OAuthAccessToken")))
          settings.DK("OAuthAccessToken", connection.Gq("OAuthAccessToken"));
        if (StringUtil.wF(settings.Gq("OAuthRefreshToken")) && !StringUtil.wF(connection.Gq("OAuthRefreshToken")))
          settings.DK("OAuthRefreshToken", connection.Gq("OAuthRefreshToken"));
        if (StringUtil.wF(settings.Gq("OAuthAccessTokenSecret")) && !StringUtil.wF(connection.Gq("OAuthAccessTokenSecret")))
          settings.DK("OAuthAccessTokenSecret", connection.Gq("OAuthAccessTokenSecret"));
        if (StringUtil.wF(settings.Gq("OAuthClientId")) && !StringUtil.wF(connection.Gq("OAuthClientId")))
          settings.DK("OAuthClientId", connection.Gq("OAuthClientId"));
        if (StringUtil.wF(settings.Gq("OAuthClientSecret")) && !StringUtil.wF(connection.Gq("OAuthClientSecret")))
          settings.DK("OAuthClientSecret", connection.Gq("OAuthClientSecret"));
        if (StringUtil.wF(settings.Gq("CallbackUrl")) && !StringUtil.wF(connection.Gq("CallbackUrl")))
          settings.DK("CallbackUrl", connection.Gq("CallbackUrl"));
        // The connection's OAuthIncludeCallbackURL value is stored under the different key
        // IncludeCallbackURL.
        if (StringUtil.wF(settings.Gq("IncludeCallbackURL")) && !StringUtil.wF(connection.Gq("OAuthIncludeCallbackURL")))
          settings.DK("IncludeCallbackURL", connection.Gq("OAuthIncludeCallbackURL"));
        if (StringUtil.wF(settings.Gq("OAuthAuthorizationUrl")) && !StringUtil.wF(connection.Gq("OAuthAuthorizationUrl")))
          settings.DK("OAuthAuthorizationUrl", connection.Gq("OAuthAuthorizationUrl"));
        if (StringUtil.wF(settings.Gq("OAuthAccessTokenUrl")) && !StringUtil.wF(connection.Gq("OAuthAccessTokenUrl")))
          settings.DK("OAuthAccessTokenUrl", connection.Gq("OAuthAccessTokenUrl"));
        if (StringUtil.wF(settings.Gq("OAuthRefreshTokenUrl")) && !StringUtil.wF(connection.Gq("OAuthRefreshTokenUrl")))
          settings.DK("OAuthRefreshTokenUrl", connection.Gq("OAuthRefreshTokenUrl"));
        if (StringUtil.wF(settings.Gq("OAuthRequestTokenUrl")) && !StringUtil.wF(connection.Gq("OAuthRequestTokenUrl")))
          settings.DK("OAuthRequestTokenUrl", connection.Gq("OAuthRequestTokenUrl"));
        if (StringUtil.wF(settings.Gq("OAuthJWTAudience")) && !StringUtil.wF(connection.Gq("OAuthJWTAudience")))
          settings.DK("OAuthJWTAudience", connection.Gq("OAuthJWTAudience"));
        if (StringUtil.wF(settings.Gq("OAuthJWTIssuer")) && !StringUtil.wF(connection.Gq("OAuthJWTIssuer")))
          settings.DK("OAuthJWTIssuer", connection.Gq("OAuthJWTIssuer"));
        if (StringUtil.wF(settings.Gq("OAuthJWTSubject")) && !StringUtil.wF(connection.Gq("OAuthJWTSubject")))
          settings.DK("OAuthJWTSubject", connection.Gq("OAuthJWTSubject"));
        if (StringUtil.wF(settings.Gq("OAuthJWTValidityTime")) && !StringUtil.wF(connection.Gq("OAuthJWTValidityTime")))
          settings.DK("OAuthJWTValidityTime", connection.Gq("OAuthJWTValidityTime"));
        if (StringUtil.wF(settings.Gq("OAuthJWTCert")) && !StringUtil.wF(connection.Gq("OAuthJWTCert")))
          settings.DK("OAuthJWTCert", connection.Gq("OAuthJWTCert"));
        if (StringUtil.wF(settings.Gq("OAuthJWTCertType")) && !StringUtil.wF(connection.Gq("OAuthJWTCertType")))
          settings.DK("OAuthJWTCertType", connection.Gq("OAuthJWTCertType"));
        if (StringUtil.wF(settings.Gq("OAuthJWTCertPassword")) && !StringUtil.wF(connection.Gq("OAuthJWTCertPassword")))
          settings.DK("OAuthJWTCertPassword", connection.Gq("OAuthJWTCertPassword"));
        if (StringUtil.wF(settings.Gq("OAuthJWTCertSubject")) && !StringUtil.wF(connection.Gq("OAuthJWTCertSubject")))
          settings.DK("OAuthJWTCertSubject", connection.Gq("OAuthJWTCertSubject"));
        if (StringUtil.wF(settings.Gq("Scope")) && !StringUtil.wF(connection.Gq("Scope")))
          settings.DK("Scope", connection.Gq("Scope"));
        if (StringUtil.wF(settings.Gq("PKCEVerifier")) && !StringUtil.wF(connection.Gq("PKCEVerifier")))
          settings.DK("PKCEVerifier", connection.Gq("PKCEVerifier"));
        // OAuthParams entries are split with wo on commas and each must have the form name=value.
        // For example, prompt=consent becomes OAuthParam:prompt with the value consent.
        if (!StringUtil.wF(connection.Gq("OAuthParams"))) {
          string[] array;
          int index;
          for (array = StringUtil.wo(connection.Gq("OAuthParams"), ","), index = 0; index < array.Length; index++) {
            // An entry with no '=' or with '=' as its last character, such as "a" or "a=", raises
            // CdcException and stops the whole copy.
            if (array[index].IndexOf("=") == -1 || array[index].IndexOf("=") == array[index].Length - 1)
              throw new CdcException("OAuthConnection", "Invalid OAuth parameter. Use the syntax paramname=value.");
            string value = array[index];
            // LikeMatcher.R is given the range from 0 to the first '=' for the name, and from just
            // past that '=' to the end for the value.
            string escapeName = LikeMatcher.R(value, 0, array[index].IndexOf("="));
            string val = LikeMatcher.R(value, array[index].IndexOf("=") + 1, array[index].Length);
            // A request that already has a value for this parameter, one for which wF does not
            // hold, keeps it.
            if (StringUtil.wF(settings.Gq("OAuthParam:" + escapeName)))
              settings.DK("OAuthParam:" + escapeName, val);
          }
        }
        string grantType = settings.Gq("GrantType");
        string authScheme = connection.Gq("AuthScheme");
        // AuthScheme AzureADPKCE or OAuthPKCE sets UsePKCE to true, overwriting any value the
        // request gave.
        if (StringUtil.AH(new string[2] { "AzureADPKCE", "OAuthPKCE" }, authScheme))
          settings.DK("UsePKCE", "true");
        // GrantType is derived only when wF holds for it. OAuthClient gives CLIENT and
        // OAuthPassword gives PASSWORD. Otherwise the connection's OAuthGrantType is upper-cased,
        // so "refresh" becomes REFRESH.
        if (StringUtil.wF(grantType)) {
          if (StringUtil.Ay(authScheme, "OAuthClient"))
            settings.DK("GrantType", "CLIENT");
          else if (StringUtil.Ay(authScheme, "OAuthPassword")) {
            settings.DK("GrantType", "PASSWORD");
          } else {
            if (!StringUtil.wF(connection.Gq("OAuthGrantType"))) {
              grantType = connection.Gq("OAuthGrantType");
              settings.DK("GrantType", grantType.ToUpper());
            }
          }
        }
        // GrantType is read again so that a value derived just above is seen.
        string currentGrantType = settings.Gq("GrantType");
        // User and Password are copied from the connection only for a password grant, and only
        // where wF holds for the request's own values.
        if (!StringUtil.wF(currentGrantType) && LikeMatcher.M(currentGrantType, "PASSWORD")) {
          if (StringUtil.wF(settings.Gq("user")) && !StringUtil.wF(connection.Gq("User")))
            settings.DK("user", connection.Gq("User"));
          if (StringUtil.wF(settings.Gq("password")) && !StringUtil.wF(connection.Gq("Password")))
            settings.DK("password", connection.Gq("Password"));
        }
        if (StringUtil.wF(settings.Gq("otheroptions")) && !StringUtil.wF(connection.Gq("OAuthOptions")))
          settings.DK("otheroptions", connection.Gq("OAuthOptions"));
        // MD runs last, after every individual key has been filled.
        StringUtil.MD(settings, connection);
      }
    }

    /// <summary>
    /// Starts from the Mx result over OAuthParam:* settings and adds current parameters only for
    /// keys it lacks, so settings take priority. Scope is added only when no scope key is present.
    /// If Mx returns null and there are no current parameters and no scope, null is stored.
    /// </summary>
    public static void ApplyScopeParameters(OAuthSettings oauthSettings, IDocumentNode settings) {
      ConnectionContext3 current = oauthSettings.Parameters();
      ConnectionContext3 merged = StringUtil.Mx(settings, "OAuthParam:*");
      KeyEnumerator enumerator = current.e();
      while (enumerator.NN()) {
        // The merge target is created lazily, only when Mx returned null and there is at least one
        // current parameter to copy.
        if (merged == null)
          merged = new ConnectionContext3();
        object key = enumerator.NP();
        if (!merged.ContainsKey(key))
          merged.R(key, current.U(key));
      }
      // The lowercase scope key is used here, and the value is added only when wF does not hold
      // for it.
      string scope = settings.Gq("scope");
      if ((merged == null || !merged.ContainsKey("scope")) && !StringUtil.wF(scope)) {
        if (merged == null)
          merged = new ConnectionContext3();
        merged.R("scope", scope);
      }
      // The merged set replaces the OAuthSettings parameters, so callers read the result through
      // Parameters afterwards.
      oauthSettings.Parameters(merged);
    }
  }
}
