/*
 * Obtains a SAML assertion from OneLogin in two HTTP calls that share one HttpRequest2. GetToken
 * first requests an OAuth access token, sending the client id and secret as Basic credentials with
 * a client_credentials grant. It then posts the user name, password, app id and subdomain to the
 * SAML endpoint with that token, and returns the /json/data value. The order matters, because
 * GetSamlAssertion overwrites the Authorization header that GetAccessToken set.
 */
namespace DataProvider{
  internal class OneLoginAuthenticator : ISsoProvider {
    private readonly string samlUrl;
    private readonly string tokenUrl;
    private readonly string user;
    private readonly string password;
    private readonly string subdomain;
    private readonly string appId;
    private readonly string clientId;
    private readonly string clientSecret;
    private readonly ConnectionContext connection;
    public string GetToken(RequestContext context) {
      HttpRequest2 request=this.CreateRequest();
      return GetSamlAssertion(request,this.GetAccessToken(request));
    }
    private HttpRequest2 CreateRequest() {
      HttpRequest2 request=ConnectionHelper.CreateHttpSettings(connection);
      RecordList2<string> sensitive=request.GetSensitiveResponseAttributes();
      // Access and refresh tokens are masked in response logging, and they are encoded according
      // to the two flags set next.
      sensitive.AddAll(StringUtil.AsList(new string[]{"access_token","refresh_token"}));
      request.SetEncodeSensitivePostData(true);
      request.SetEncodeSensitiveAttributes(true);
      ConnectionProperties<string,string[]> errorPaths=new ConnectionProperties<string,string[]>();
      // Each path list holds two candidates, so both a flat message and code and ones nested under
      // status are picked up from error bodies.
      errorPaths.Put("errormessagepath",new string[]{"/json/message","/json/status/message"});
      errorPaths.Put("errorcodepath",new string[]{"/json/statusCode","/json/status/code"});
      request.ApplyRetrySettingsFromMap(errorPaths);
      return request;
    }
    private string GetSamlAssertion(HttpRequest2 request,string accessToken) {
      request.SetUrl(samlUrl);
      request.SetContentType("application/json");
      request.SetAccept("application/json");
      request.SetAuthorization("bearer:"+accessToken);
      HttpRequest http=new HttpRequest(request);
      try {
        JsonBody body=new JsonBody();
        body.SetPretty(false);
        body.Put("/json/username_or_email",user,JsonFieldNames<JsonNode>.StringValue);
        body.Put("/json/password",password,JsonFieldNames<JsonNode>.StringValue);
        body.Put("/json/app_id",appId,JsonFieldNames<JsonNode>.StringValue);
        body.Put("/json/subdomain",subdomain,JsonFieldNames<JsonNode>.StringValue);
        http.SetBody(body.ToString());
        string response=new ReplayListener().SendPost(http);
        JsonDocument json=new JsonDocument();
        json.SetBuildDom(true);
        json.SetInput(response);
        json.Parse();
        json.SetXPath("/json/data");
        return StringUtil.DecodeJsonString(json.GetText(),true);
      } finally {
        http.Reset();
      }
    }
    private string GetAccessToken(HttpRequest2 request) {
      // For example, client id "c" and secret "s" are encoded together as "c:s".
      request.SetAuthorization("Basic "+StringUtil.Base64Encode(this.clientId+":"+clientSecret));
      request.SetContentType("application/json");
      request.SetAccept("application/json");
      request.SetUrl(tokenUrl);
      HttpRequest http=new HttpRequest(request);
      try {
        // A fixed body is sent. The client credentials travel only in the Basic header.
        http.SetBody("{\"grant_type\":\"client_credentials\"}");
        string response=new ReplayListener().SendPost(http);
        JsonDocument json=new JsonDocument();
        json.SetBuildDom(true);
        json.SetInput(response);
        json.Parse();
        json.SetXPath("/json/access_token");
        return StringUtil.DecodeJsonString(json.GetText(),true);
      } finally {
        http.Reset();
      }
    }
  }
}
