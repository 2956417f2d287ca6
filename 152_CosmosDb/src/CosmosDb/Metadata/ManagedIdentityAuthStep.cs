/*
 * Fetches an OAuth access token from the managed-identity endpoint and stores it. The App Service
 * endpoint is used when both MSI_ENDPOINT and MSI_SECRET are set; otherwise the instance metadata
 * endpoint is used. The two requests differ in parameter names and header. The token and its
 * lifetime in seconds are saved on the connection as persisted values and set on the context
 * before ey is called.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace CosmosDb.Metadata {
  internal class ManagedIdentityAuthStep : IAuthStep {
    public void AcquireManagedIdentityToken(RequestContext context) {
      ConnectionProperties props = context.et();
      ConnectionStringUtil.CX(context.eF(),props,false);
      // A default pool key is set only when connectionpoolkey yields nothing above zero.
      if (!(props.rv("connectionpoolkey") > 0)) {
        props.UN("connectionpoolkey","OAuthOputils");
      }
      ConnectionHandle connection = (ConnectionHandle)context.rN("connection");
      string clientId = connection.dv("oauthclientid");
      HttpRequestBuilder request = new HttpRequestBuilder(props);
      string endpoint = Environment.GetEnvironmentVariable("MSI_ENDPOINT");
      string secret = Environment.GetEnvironmentVariable("MSI_SECRET");
      // Both variables must pass the cI check to pick App Service; either one alone falls back to
      // the metadata endpoint.
      bool appService = !ConnectionStringUtil.cI(endpoint)  &&  !ConnectionStringUtil.cI(secret);
      string url = appService ? endpoint : "http://169.254.169.254/metadata/identity/oauth2/token";
      ResultList<QueryParameter> query = new ResultList<QueryParameter>();
      // The api-version value and the client id parameter name (clientid versus client_id) depend
      // on which endpoint is used.
      query.Add(new QueryParameter("api-version",appService ? "2017-09-01" : "2018-02-01"));
      if (!ConnectionStringUtil.cI(clientId)) {
        query.Add(new QueryParameter(appService ? "clientid" : "client_id",clientId));
      }
      // The resource comes from the Resource property and is sent only when it is set.
      string resource = props.rw("Resource");
      if (!ConnectionStringUtil.cI(resource)) {
        query.Add(new QueryParameter("resource",resource));
      }
      request.iG(url + ConnectionHelper.z(query));
      request.pA("application/json");
      request.O("application/json");
      // App Service authenticates the call with the Secret header; the metadata endpoint requires
      // Metadata set to true.
      if (appService) {
        request.O("Secret",secret);
        
      }else {
        request.O("Metadata","true");
        
      }
      request.pt(true);
      request.ii("access_token,refresh_token");
      HttpRequest httpRequest = new HttpRequest(request);
      HttpExecutor executor = new HttpExecutor();
      string response = executor.B(httpRequest,"GET");
      JsonReader reader = new JsonReader();
      reader.P(true);
      // A parse failure or a missing access_token path becomes a 500 ConnectorException.
      try {
        reader.W(response);
        reader.K("/json/access_token");
        
      }catch (Exception) {
        throw new ConnectorException("500","Failed to get Managed Identities OAuth Access Token");
      }
      string accessToken = ConnectionStringUtil.wP(reader.O(),true);
      connection.ht("_persist_oauthaccesstoken",accessToken);
      string expiresIn;
      // App Service returns an absolute expires_on time, so it is parsed and turned into seconds
      // from now. Ticks divided by 10000 give milliseconds, and the difference divided by 1000
      // gives seconds. Example: a time one hour ahead is 36,000,000,000 ticks, then 3,600,000 ms,
      // then 3600 s.
      if (appService) {
        reader.K("/json/expires_on");
        DateTime expiresOn = DateParser.m(ConnectionStringUtil.wP(reader.O(),true),"MM/dd/yy HH:mm:ss zzzz").ls();
        long seconds = (expiresOn.Ticks / 10000L - DateTime.Now.Ticks / 10000L) / 1000L;
        expiresIn = string.Concat(seconds);
        
      }else {
        // The metadata endpoint already returns expires_in in seconds.
        reader.K("/json/expires_in");
        expiresIn = ConnectionStringUtil.wP(reader.O(),true);
        
      }
      connection.ht("_persist_oauthexpiresin",expiresIn);
      context.XJ("OAuthAccessToken",accessToken);
      context.XJ("ExpiresIn",expiresIn);
      context.ey();
    }
    public string GetLabel() {
      string label = null;
      return label;
    }
    
  }
  
}
