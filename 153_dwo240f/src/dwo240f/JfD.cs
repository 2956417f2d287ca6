/*
 * Fetches an access token from the host's managed identity endpoint and returns it. App Service
 * mode is used when both MSI_ENDPOINT and MSI_SECRET are set; otherwise the instance metadata
 * endpoint is called. The two modes differ in API version, client id parameter name, auth header
 * and expiry field.
 */
using MelmeTro;
using System;
using System.IO.Compression;
using System.Security.Cryptography;
using dsr023G;
using Evdefen.JWT;
using CDP;
using CDPKEY;
using dw8m;
namespace dwo240f {
  internal class  JfD : MelmeTro.RSBOperation {
    public void Exec(MelmeTro.RSBContext context) {
      MelmeTro.RSBItem item = context.CreateItem();
      LA.bP(context.GetInputItem(), item, false);
      bool skip;
      // These defaults apply only when the input item did not supply the attributes.
      skip = item.GetAttrCount("connectionpoolkey") > 0;
      if (!skip) {
        item.SetAttr("connectionpoolkey", "OAuthOputils");
      }
      fk connection = (fk)context.GetObject("connection");
      skip = item.GetAttrCount("verbosity") > 0;
      if (!skip) {
        item.SetAttr("verbosity", "" + connection.Bt());
      }
      string clientId = connection.Wu("oauthclientid");
      VJ request = new VJ(item, IO.cQ(context));
      string endpoint = System.Environment.GetEnvironmentVariable("MSI_ENDPOINT");
      string secret = System.Environment.GetEnvironmentVariable("MSI_SECRET");
      bool useAppService = !LA.Gh(endpoint) && !LA.Gh(secret);
      string url = useAppService ? endpoint : "http://169.254.169.254/metadata/identity/oauth2/token";
      gEA<LV> parameters = new gEA<LV>();
      parameters.Add(new LV("api-version", useAppService ? "2017-09-01" : "2018-02-01"));
      skip = LA.Gh(clientId);
      if (!skip) {
        parameters.Add(new LV(useAppService ? "clientid" : "client_id", clientId));
      }
      string resource = item.GetAttr("Resource");
      skip = LA.Gh(resource);
      if (!skip) {
        parameters.Add(new LV("resource", resource));
      }
      request.jQ(url + IO.QV(parameters));
      request.Wv("application/json");
      request.H("application/json");
      skip = !useAppService;
      if (!skip) {
        request.G("Secret", secret);
      }
      else {
        request.G("Metadata", "true");
      }
      request.WL(true);
      request.jy("access_token,refresh_token");
      request.iP(connection.WO());
      Ju transport = new Ju(request);
      JZ caller = new JZ();
      // A response that fails to parse or lacks access_token becomes a single generic 500 error.
      string response = caller.o(transport, "GET");
      Dk json = new Dk();
      json.f(true);
      try {
        json.f(response);
        json.C("/json/access_token");
      }
      catch (System.Exception) {
        throw new MelmeTro.RSBException("500", "Failed to get Managed Identities OAuth Access Token");
      }
      string accessToken = LA.NI(json.T(), true);
      // The token and its expiry are stored on the connection under _persist_ keys and are also
      // returned as outputs.
      connection.Js("_persist_oauthaccesstoken", accessToken);
      skip = !useAppService;
      string expiresIn;
      if (!skip) {
        json.C("/json/expires_on");
        // App Service returns an absolute expiry, which is turned into seconds from now. Ticks
        // divided by 10000 give milliseconds, and the difference divided by 1000 gives seconds, so
        // an expiry one hour ahead yields 3600.
        System.DateTime expiresOn = Af.w(LA.NI(json.T(), true), "MM/dd/yy HH:mm:ss zzzz").DN();
        long seconds = (expiresOn.Ticks / 10000L - System.DateTime.Now.Ticks / 10000L) / 1000L;
        expiresIn = "" + seconds;
      }
      else {
        json.C("/json/expires_in");
        expiresIn = LA.NI(json.T(), true);
      }
      connection.Js("_persist_oauthexpiresin", expiresIn);
      context.SetOutput("OAuthAccessToken", accessToken);
      context.SetOutput("ExpiresIn", expiresIn);
      context.PushItem();
    }
    public string Info() {
      string info = null;
      return info;
    }
  }

}
