/*
 * Turns connection settings into request properties for SAP Gateway OData calls.
 * ApplyConnectionSettings checks and copies the url and optional properties. It then calls
 * ResolveServiceUrl to build the final service URL and the derived baseurl, and picks an
 * authentication path: OAuth for the three OAuth procedures, otherwise SetAuthCredentials, which
 * may itself fall through to OAuth. The props row is the shared state, and later steps read what
 * earlier ones wrote, so baseurl must exist before OAuth builds its token URLs.
 * ApplyCustomUrlParams runs separately afterwards and only adds query parameters to the finished
 * url.
 */
using System;

namespace App.ConnectionMetadata
{
  internal class SapConnectionHelper
  {
    /// <summary>
    /// Each name must be non-empty in the settings or ApplyConnectionSettings throws; each one is
    /// copied into props.
    /// </summary>
    public static String[] RequiredProperties = { "url" };
    /// <summary>
    /// Copied into props only when set; unset names are left out of props entirely.
    /// </summary>
    public static String[] OptionalProperties = { "usedisplaynames" };
    /// <summary>
    /// Required only when the url does not already contain an opu/odata path.
    /// </summary>
    public static String[] NamespaceProperties = { "namespace" };
    public static String[] BasicAuthProperties = { "user", "password" };
    public static String[] OAuthProperties = { "oauthclientid", "oauthclientsecret" };

    /// <summary>
    /// Passes a null service name, so ResolveServiceUrl takes the service from props, then from the
    /// service setting, then from the first schema.
    /// </summary>
    public static void PrepareConnection(IRequestContext context, ConnectionSettings settings, IRow props)
    {
      ApplyConnectionSettings(context, settings, null, props);
    }

    public static void ApplyConnectionSettings(IRequestContext context, ConnectionSettings settings, String serviceName, IRow props)
    {
      #region // validation
      // Validation comes first because ResolveServiceUrl reads url from props, not from the
      // settings.
      foreach (String property in SapConnectionHelper.RequiredProperties)
      {
        if (TextUtil.IsEmpty(settings.GetProperty(property)))
        {
          throw ErrorFactory.Create("Connection", "The connection property '{0}' must be specified.", new object[] { property });
        }
        props.Set(property, settings.GetProperty(property));
      }

      foreach (String optionalProperty in SapConnectionHelper.OptionalProperties)
      {
        if (!TextUtil.IsEmpty(settings.GetProperty(optionalProperty)))
        {
          props.Set(optionalProperty, settings.GetProperty(optionalProperty));
        }
      }
      #endregion
      // Must run before authentication, since OAuth derives its token and authorize URLs from the
      // baseurl set here.
      ResolveServiceUrl(settings, serviceName, props);

      String operation = props.Get("Operation");
      // The operation name is matched case-insensitively; for these procedures the name is passed
      // to OAuth, which skips the InitiateOAuth OFF rejection when a command name is given.
      bool isOAuthOperation = TextUtil.InList(new String[] { "GetOAuthAuthorizationURL", "GetOAuthAccessToken", "RefreshOAuthAccessToken" }, operation, true);
      if (isOAuthOperation)
      {
        OAuth(settings, props, props.Get("Operation"));
      }
      else
      {
        SetAuthCredentials(context, settings, props);
      }

      props.Set("keynotfoundmessage", "does not exist");
      // A PageSize that ToInt cannot read falls back to 5000 and passes, while 6000 throws; the
      // check runs last, so props are already filled when it fails.
      if (TextUtil.ToInt(settings.GetProperty("PageSize"), 5000) > 5000)
      {
        throw new ODataOperationException("500", TextUtil.Format("The provided page size ({0}) exceeds the maximum page size supported by SAP Gateway API ({1}).", new String[] { settings.GetProperty("PageSize"), TextUtil.IntToString(5000) }));
      }
    }

    internal static void ResolveServiceUrl(ConnectionSettings settings, IRow props)
    {
      ResolveServiceUrl(settings, null, props);
    }

    /// <summary>
    /// Writes the service URL to props url. A url already containing opu/odata is kept and only
    /// gets a trailing slash; otherwise it is rebuilt, so baseurl B, namespace N and service S give
    /// B/sap/opu/odata/N/S/.
    /// </summary>
    internal static void ResolveServiceUrl(ConnectionSettings settings, String serviceName, IRow props)
    {
      String strUrl = props.Get("url");
      // baseurl is set on every call, even when the url is kept as given, because OAuth needs it.
      props.Set("baseurl", RewriteURL(strUrl));
      if (!TextUtil.Contains(strUrl, "opu/odata", true))
      {
        foreach (String property in SapConnectionHelper.NamespaceProperties)
        {
          if (TextUtil.IsEmpty(settings.GetProperty(property)))
          {
            throw ErrorFactory.Create("Connection", "You must either specify the full URL or the Namespace.", new object[] { property });
          }
          props.Set(property, settings.GetProperty(property));
        }

        // A service already in props wins; RetrieveTableDefinition sets it there for each service
        // it loads.
        String service = props.Get("service");
        if (TextUtil.IsEmpty(service)) {
          String configuredService = settings.GetProperty("service");
          if (!TextUtil.IsEmpty(serviceName)) {
            // The name SAPGateway stands for the configured service setting, taken whole; any
            // other name is used directly as the service.
            service = TextUtil.EqualsIgnoreCase(serviceName, "SAPGateway") ? configuredService : serviceName;
          } else {
            if (!TextUtil.IsEmpty(configuredService))
            {
              // Only the first entry of a comma-separated list is used, so A,B gives A.
              service = TextUtil.Split(configuredService, ",")[0];
            }
            else
            {
              try {
                // Any failure while reading schemas, including an empty schema list, is reported
                // as the same generic exception.
                service = settings.GetSchema(settings.GetSchemas())[0].GetName();
              }
              catch (Exception) {
                throw new Exception("Unable to retrieve Service information!");
              }
            }
          }
        }
        strUrl = TextUtil.Format("{0}/sap/opu/odata/{1}/{2}/", new String[] { props.Get("baseurl"), props.Get("namespace"), service });
      }
      // Ensures the stored url always ends with exactly one added slash when none is present.
      if (!TextUtil.EndsWith(strUrl, "/", false))
      {
        strUrl += "/";
      }
      props.Set("url", strUrl);
    }

    /// <summary>
    /// Cuts the URL back to end at .com: one ending in .com is returned as is, one ending in .com/
    /// loses the slash, and x.com/sap/y becomes x.com. A URL without .com comes back unchanged.
    /// </summary>
    private static String RewriteURL(String url) {
      // Converts URL from System provided URL to homepage URL
      if (TextUtil.EndsWith(url, ".com", true)) {
        return url;
      } else if (TextUtil.EndsWith(url, ".com/", true)) {
        url = StringUtil.Substring(url, 0, url.Length - 1);
      } else if (TextUtil.Contains(url, ".com", true)) {
        url = StringUtil.Substring(url, 0, url.IndexOf(".com") + 4);
      }
      return url;
    }

    /// <summary>
    /// Appends customURLParams, an &amp;-separated list of name=value pairs, to the url. Pairs
    /// without = are skipped, and a name already in the url keeps its existing value, so
    /// a=1&amp;b&amp;c=2 on a url holding a=9 adds only c=2.
    /// </summary>
    protected internal static void ApplyCustomUrlParams(ConnectionSettings settings, IRow props) {
      String customParams = settings.GetProperty("customURLParams");
      if (TextUtil.IsEmpty(customParams)) return;
      String url = props.Get("url");
      UrlQuery lurl = new UrlQuery(url);
      String[] custom = TextUtil.Split(customParams, "&");
      foreach (String custom_param in custom) {
        if (!TextUtil.Contains(custom_param, "=", false)) {
          continue;
        }
        String[] param = TextUtil.Split(custom_param, "=");
        if (!lurl.HasParameter(param[0])) {
          lurl.AddParameter(param[0], param[1]);
        }
      }
      props.Set("url", lurl.ToString());
    }

    private static void SetAuthCredentials(IRequestContext context, ConnectionSettings settings, IRow props)
    {
      String authScheme = settings.GetProperty("");
      // Basic is chosen by the scheme, or implicitly when both user and password are set; the loop
      // below can therefore only fail when the scheme names basic explicitly.
      bool usingBasic = TextUtil.EqualsIgnoreCase("basic", authScheme) || (!TextUtil.IsEmpty(settings.GetProperty("user")) && !TextUtil.IsEmpty(settings.GetProperty("password")));
      if (usingBasic)
      {
        foreach (String credential in SapConnectionHelper.BasicAuthProperties)
        {
          if (TextUtil.IsEmpty(settings.GetProperty(credential)))
          {
            throw ErrorFactory.Create("500", "You must specify the User and Password connection properties for basic authentication.", new object[0]);
          }
          props.Set(credential, settings.GetProperty(credential));
        }
      } 
      else {
        // An APIKey header takes the place of HTTP authentication, so authscheme is set to none.
        if (TextUtil.EqualsIgnoreCase(authScheme, "Token") || !TextUtil.IsEmpty(settings.GetProperty("apikey"))) {
          String apikey = settings.GetProperty("apikey");
          if (TextUtil.IsEmpty(apikey)) {
            throw ErrorFactory.Create("500", "You must specify the APIKey for Token authentication.", new object[0]);
          }
          props.Append("header:name", "APIKey");
          props.Append("header:value", apikey);
          props.Set("authscheme", "none");
        } else if (TextUtil.EqualsIgnoreCase(authScheme, "OAuthPKCE")) {
          props.Set("version", "2.0");
          props.Set("pkceverifier", settings.GetProperty("pkceverifier"));
        } else {
          if (!TextUtil.IsEmpty(settings.GetProperty("SourceAuthenticationHeaders"))) {
            DestinationUtils.ApplyHeaderForwarding(context, props);
          } else {
            // An access token already in props is used as is, with authscheme none, instead of
            // running the OAuth setup.
            if (!TextUtil.IsEmpty(props.Get("oauthaccesstoken"))) {
              props.Set("version", "2.0");
              props.Set("authscheme", "none");
            } else {
              OAuth(settings, props, null);
            }
          }
        }
      }
    }

    /// <summary>
    /// Fills props with the OAuth2 client credentials, endpoint URLs, scope, verifier, callback and
    /// state. oauthCmd is null when called from SetAuthCredentials and holds the procedure name
    /// when called from ApplyConnectionSettings.
    /// </summary>
    private static void OAuth(ConnectionSettings settings, IRow props, String oauthCmd) {
      String authScheme = settings.GetProperty("");
      // Validate the OAuth credentials have been provided
      foreach (String credential in SapConnectionHelper.OAuthProperties)
      {
        // A value already in props takes precedence over the connection setting of the same name.
        String validated = TextUtil.Coalesce(props.Get(credential), settings.GetProperty(credential));
        if (TextUtil.IsEmpty(validated))
        {
          throw ErrorFactory.Create("Connection", "The connection property '{0}' is required when using OAuth2 authentication.", new object[] { credential });
        }
        props.Set(credential, validated);
      }
      bool qbe = TextUtil.EqualsIgnoreCase(settings.GetProperty("AuthScheme"), "OAuthPKCE");
      // OAuthPKCE uses the public token path; the authorize URL below is the same for both cases.
      String oauthTokenUrl = TextUtil.Format((qbe ? "{0}/sap/public/bc/sec/oauth2/token" : "{0}/sap/bc/sec/oauth2/token"), props.Get("baseurl"));
      
      props.Set("scope", TextUtil.Coalesce(props.Get("scope"), settings.GetProperty("scope")));
      props.Set("version", "2.0");
      props.Set("access_token_url", oauthTokenUrl);
      props.Set("request_token_url", oauthTokenUrl);
      props.Set("authorize_url", TextUtil.Format("{0}/sap/bc/sec/oauth2/authorize", props.Get("baseurl")));
      if (TextUtil.IsEmpty(props.Get("pkceverifier"))) {
        props.Set("pkceverifier", settings.GetProperty("pkceverifier"));
      }

      // The verifier is taken from props, then the verifier setting, then the oauthverifier
      // setting.
      String verifier = TextUtil.Coalesce(TextUtil.Coalesce(props.Get("verifier"), settings.GetProperty("verifier")), settings.GetProperty("oauthverifier"));
      props.Set("verifier", verifier);

      // Without a configured callback the local default on port 33333 is used.
      String callbackUrl = TextUtil.Coalesce(TextUtil.Coalesce(props.Get("CallbackUrl"), settings.GetProperty("CallbackUrl")), "http://localhost:33333");
      String state = TextUtil.Coalesce(props.Get("state"), settings.GetProperty("state"));
      if (TextUtil.AreEqual(callbackUrl, "", true)) {
        props.Set("state", callbackUrl);
        props.Set("CallbackUrl", "https://oauth.example/oauth/");
      } else {
        // The state value is stored Base64-encoded.
        props.Set("state", TextUtil.Base64Encode(state));
      }

      String oauth = "initiateoauth";
      // MUST USE GETANDREFRESH
      if (TextUtil.EqualsIgnoreCase("OFF", settings.GetProperty(oauth)) && (oauthCmd == null)) {
        throw ErrorFactory.Create("500", "You must specify User and Password for BASIC authentication, or set InitiateOAuth to 'GETANDREFRESH' for OAuth2 authentication.", new object[0]);
      }
      // REFRESH needs a refresh token already present in props.
      if (TextUtil.EqualsIgnoreCase("REFRESH", settings.GetProperty(oauth))) {
        String rfToken = props.Get("oauthrefreshtoken");
        if (TextUtil.IsEmpty(rfToken)) {
          throw new ODataOperationException("Connection", "RefreshToken is required to refresh the access token.");
        }
      }
    }

  }
}
