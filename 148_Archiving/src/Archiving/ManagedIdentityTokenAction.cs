/*
 * Fetches an Azure managed-identity access token with one GET request and stores it on the
 * connection and in the outputs. When both MSI_ENDPOINT and MSI_SECRET are set, it calls the App
 * Service endpoint with a Secret header. Otherwise it calls the fixed instance metadata endpoint
 * with a Metadata header. Either way, the expiry is reported in seconds: read directly from
 * expires_in, or computed from the App Service expires_on time.
 */
using System;

namespace Archiving {
  internal class ManagedIdentityTokenAction : IRequestHandler {
    public void AcquireManagedIdentityToken(IConnectionContext context) {
      IConfigSource settings = context.CreateSettings();
      // Inputs are copied into fresh settings, and a pool key and the connection's verbosity are
      // then added when absent.
      StringUtil.CopySettings(context.GetInputs(), settings, false);
      if (settings.IndexOf("connectionpoolkey") <= 0) {
        settings.Set("connectionpoolkey", "OAuthOputils");
      }
      EvdeFenConnection connection = (EvdeFenConnection)context.GetObject("connection");
      if (settings.IndexOf("verbosity") <= 0) {
        settings.Set("verbosity", string.Concat((object)connection.GetVerbosity()));
      }
      string clientId = connection.GetStringSetting("oauthclientid");
      ResponseSettings request = new ResponseSettings(settings, ConnectionFactory3.GetHttpContext(context));
      string msiEndpoint = System.Environment.GetEnvironmentVariable("MSI_ENDPOINT");
      string msiSecret = System.Environment.GetEnvironmentVariable("MSI_SECRET");
      bool useAppService = !StringUtil.IsBlank(msiEndpoint) && !StringUtil.IsBlank(msiSecret);
      string endpoint = useAppService ? msiEndpoint : "http://169.254.169.254/metadata/identity/oauth2/token";
      ItemList2<NameValue> query = new ItemList2<NameValue>();
      query.Add(new NameValue("api-version", useAppService ? "2017-09-01" : "2018-02-01"));
      // An optional client id is sent as clientid to App Service and as client_id to the metadata
      // endpoint.
      if (!StringUtil.IsBlank(clientId)) {
        query.Add(new NameValue(useAppService ? "clientid" : "client_id", clientId));
      }
      string resource = settings.Get("Resource");
      if (!StringUtil.IsBlank(resource)) {
        query.Add(new NameValue("resource", resource));
      }
      request.SetUrl(endpoint + ConnectionFactory3.BuildQueryString(query));
      request.SetContentType("application/json");
      request.SetAccept("application/json");
      if (useAppService) {
        request.AddHeader("Secret", msiSecret);
      } else {
        request.AddHeader("Metadata", "true");
      }
      request.SetBuffered(true);
      request.SetSensitiveFields("access_token,refresh_token");
      request.SetTracer(connection.GetTracer());
      HttpRequestHandler handler = new HttpRequestHandler(request);
      HttpBodyReader reader = new HttpBodyReader();
      string response = reader.Send(handler, "GET");
      JsonTextParser parser = new JsonTextParser();
      parser.SetEnabled(true);
      string accessToken;
      try {
        parser.ReadAndReset(response);
        parser.SetCurrentTag("/json/access_token");
      } catch (System.Exception ex) {
        throw ExceptionFactory.ConvertException(ex, new ErrorReport.ErrorReportBuilder().SetMessage("Failed to get Managed Identities OAuth Access Token").SetCategory(ErrorCode.Authentication).SetCode(196612).Build());
      }
      // This is read after selecting /json/access_token. The unescaped text is persisted under
      // _persist_oauthaccesstoken and also returned as an output.
      accessToken = StringUtil.Unescape(parser.GetErrorText(), true);
      connection.SetModifiedProperty("_persist_oauthaccesstoken", accessToken);
      string expiresIn;
      if (useAppService) {
        parser.SetCurrentTag("/json/expires_on");
        System.DateTime expiresOn = DateTimeValue.Parse(StringUtil.Unescape(parser.GetErrorText(), true), "MM/dd/yy HH:mm:ss zzzz").ToDateTime();
        // Ticks divided by 10000 give milliseconds, and the difference divided by 1000 gives
        // seconds. For example, an expiry 3600 seconds after now is 36,000,000,000 ticks, which is
        // 3,600,000 ms and then 3600.
        long secondsLeft = (long)((expiresOn.Ticks / 10000L - System.DateTime.Now.Ticks / 10000L) / (long)1000);
        expiresIn = string.Concat((object)secondsLeft);
      } else {
        parser.SetCurrentTag("/json/expires_in");
        expiresIn = StringUtil.Unescape(parser.GetErrorText(), true);
      }
      connection.SetModifiedProperty("_persist_oauthexpiresin", expiresIn);
      context.SetOutput("OAuthAccessToken", accessToken);
      context.SetOutput("ExpiresIn", expiresIn);
      context.Commit();
    }
    public string GetName() {
      string name = null;
      return name;
    }
  }
}
