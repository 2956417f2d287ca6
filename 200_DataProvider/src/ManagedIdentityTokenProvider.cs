/*
 * Obtains an access token from an Azure managed identity endpoint. When both MSI_ENDPOINT and
 * MSI_SECRET are set it calls that App Service endpoint; otherwise it calls the instance metadata
 * address. It sends a GET with api-version, optional client id and resource, reads the JSON reply,
 * and stores the token and its lifetime in seconds both as connection options and as outputs.
 */
namespace DataProvider {
  internal class ManagedIdentityTokenProvider : IIdentified {
    public void Accept(RequestContext context) {
      AttributeCollection2 settings = context.GetAttributes();
      // Input attributes are copied into the settings first; the pool key and verbosity get
      // defaults only when they are empty.
      StringUtil.CopyAttributes(context.GetInputAttributes(), settings, false);
      if (settings.ValueLength("connectionpoolkey") <= 0) {
        settings.Set("connectionpoolkey", "OAuthOputils");
      }
      ConnectionContext connection = (ConnectionContext) context.GetObject("connection");
      if (settings.ValueLength("verbosity") <= 0) {
        settings.Set("verbosity", string.Concat(connection.GetVerbosity()));
      }
      string clientId = connection.GetConnectionOption("oauthclientid");
      HttpRequest2 request = new HttpRequest2(settings, ConnectionHelper.GetConnectionLogger(context));
      string endpoint = System.Environment.GetEnvironmentVariable("MSI_ENDPOINT");
      string secret = System.Environment.GetEnvironmentVariable("MSI_SECRET");
      // Both variables must be non-empty; if either is missing, the metadata address and its
      // api-version are used.
      bool useAppService = !StringUtil.IsNullOrEmpty(endpoint) && !StringUtil.IsNullOrEmpty(secret);
      string url = useAppService ? endpoint : "http://169.254.169.254/metadata/identity/oauth2/token";
      RecordList2<NameValuePair4> query = new RecordList2<NameValuePair4>();
      query.Add(new NameValuePair4("api-version", useAppService ? "2017-09-01" : "2018-02-01"));
      if (!StringUtil.IsNullOrEmpty(clientId)) {
        // The client id parameter name differs between the two endpoints.
        query.Add(new NameValuePair4(useAppService ? "clientid" : "client_id", clientId));
      }
      string resource = settings.Get("Resource");
      if (!StringUtil.IsNullOrEmpty(resource)) {
        query.Add(new NameValuePair4("resource", resource));
      }
      request.SetUrl(url + ConnectionHelper.BuildQueryString(query));
      request.SetContentType("application/json");
      request.SetAccept("application/json");
      // The App Service endpoint is authenticated with the Secret header, the metadata endpoint
      // with Metadata: true.
      if (useAppService) {
        request.SetHeader("Secret", secret);
      } else {
        request.SetHeader("Metadata", "true");
      }
      request.SetEncodeSensitiveAttributes(true);
      request.SetSensitiveResponseAttributes("access_token,refresh_token");
      request.SetHandler(connection.GetEventLog());
      HttpRequest http = new HttpRequest(request);
      RecordingListener listener = new RecordingListener();
      string response = listener.Send(http, "GET");
      JsonResponseReader reader = new JsonResponseReader();
      reader.SetStrict(true);
      // Any failure to parse the reply or find access_token becomes one generic 500 error.
      try {
        reader.Load(response);
        reader.Select("/json/access_token");
      } catch (System.Exception) {
        throw new DetailedException("500", "Failed to get Managed Identities OAuth Access Token");
      }
      string accessToken = StringUtil.Unquote(reader.GetValue(), true);
      connection.SetConnectionOption("_persist_oauthaccesstoken", accessToken);
      string expiresIn;
      // App Service returns an absolute expiry in "MM/dd/yy HH:mm:ss zzzz" form, turned into
      // remaining seconds through millisecond tick values; an expiry one hour ahead gives "3600".
      // Errors here are not caught by the block above.
      if (useAppService) {
        reader.Select("/json/expires_on");
        System.DateTime expiresOn = DateTimeParser.Parse(StringUtil.Unquote(reader.GetValue(), true), "MM/dd/yy HH:mm:ss zzzz").ToDateTime();
        long seconds = (expiresOn.Ticks / 10000L - System.DateTime.Now.Ticks / 10000L) / 1000L;
        expiresIn = seconds.ToString();
      } else {
        reader.Select("/json/expires_in");
        expiresIn = StringUtil.Unquote(reader.GetValue(), true);
      }
      connection.SetConnectionOption("_persist_oauthexpiresin", expiresIn);
      context.SetOutput("OAuthAccessToken", accessToken);
      context.SetOutput("ExpiresIn", expiresIn);
      // Committed only after the token and expiry are stored and the outputs set.
      context.Commit();
    }

    /// <summary>
    /// Always returns null as the identifier.
    /// </summary>
    public string GetIdentifier() {
      return null;
    }
  }
}
