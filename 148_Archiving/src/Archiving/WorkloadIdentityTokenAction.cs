/*
 * Exchanges an Azure workload-identity federated token for an access token through the v2.0 token
 * endpoint and stores it on the connection. The client id, tenant, token file path and authority
 * host all come from AZURE_ environment variables. The file's content is sent as a JWT client
 * assertion in a client-credentials POST. Results go only to the connection's persisted
 * properties; this method sets no outputs.
 */
using System;
using System.Security.Cryptography;

namespace Archiving {
  internal class WorkloadIdentityTokenAction : IRequestHandler {
    public void AcquireWorkloadIdentityToken(IConnectionContext context) {
      IConfigSource settings = context.CreateSettings();
      StringUtil.CopySettings(context.GetInputs(), settings, false);
      if (settings.IndexOf("connectionpoolkey") <= 0) {
        settings.Set("connectionpoolkey", "OAuthOputils");
      }
      EvdeFenConnection connection = (EvdeFenConnection)context.GetObject("connection");
      ConnectionFactory3.ApplyConnectionSettings(settings, (DbConnection2)connection);
      if (settings.IndexOf("verbosity") <= 0) {
        settings.Set("verbosity", string.Concat((object)connection.GetVerbosity()));
      }
      string clientId = System.Environment.GetEnvironmentVariable("AZURE_CLIENT_ID");
      string tenantId = System.Environment.GetEnvironmentVariable("AZURE_TENANT_ID");
      string tokenFile = System.Environment.GetEnvironmentVariable("AZURE_FEDERATED_TOKEN_FILE");
      string authorityHost = System.Environment.GetEnvironmentVariable("AZURE_AUTHORITY_HOST");
      string assertion;
      // A missing or unreadable token file is reported as an authentication error rather than the
      // raw exception.
      try {
        assertion = StringUtil.ReadFile(tokenFile, "utf-8");
      } catch (System.Exception ex) {
        throw ExceptionFactory.ConvertException(ex, new ErrorReport.ErrorReportBuilder().SetMessage("Failed to read the content of the AZURE_FEDERATED_TOKEN_FILE file!").SetCategory(ErrorCode.Authentication).SetCode(196612).Build());
      }
      // This is plain concatenation, so the authority host must end with a slash. For example, a
      // host ending in / and tenant t1 give that host followed by t1/oauth2/v2.0/token.
      string tokenUrl = authorityHost + tenantId + "/oauth2/v2.0/token";
      ResponseSettings request = new ResponseSettings(settings, ConnectionFactory3.GetHttpContext(context));
      request.SetUrl(tokenUrl);
      request.SetContentType("application/x-www-form-urlencoded");
      request.SetBuffered(true);
      request.SetSensitiveFields("access_token,refresh_token");
      request.SetTracer(connection.GetTracer());
      HttpRequestHandler handler = new HttpRequestHandler(request);
      handler.SetRequestBodyText(BuildRequestBody(clientId, assertion));
      HttpBodyReader reader = new HttpBodyReader();
      string response = reader.Send(handler, "POST");
      JsonTextParser parser = new JsonTextParser();
      parser.SetEnabled(true);
      string accessToken;
      try {
        parser.ReadAndReset(response);
        parser.SetCurrentTag("/json/access_token");
      } catch (System.Exception ex) {
        throw ExceptionFactory.ConvertException(ex, new ErrorReport.ErrorReportBuilder().SetMessage("Failed to get Managed Identities OAuth Access Token!").SetCategory(ErrorCode.Authentication).SetCode(196612).Build());
      }
      accessToken = StringUtil.Unescape(parser.GetErrorText(), true);
      connection.SetModifiedProperty("_persist_oauthaccesstoken", accessToken);
      // expires_in is stored as returned, with no conversion to a time.
      parser.SetCurrentTag("/json/expires_in");
      string expiresIn;
      expiresIn = StringUtil.Unescape(parser.GetErrorText(), true);
      connection.SetModifiedProperty("_persist_oauthexpiresin", expiresIn);
    }
    public string GetName() {
      string name = null;
      return name;
    }
    private string BuildRequestBody(string clientId, string assertion) {
      // Builds a form body in which only the assertion type and the scope are URL-encoded; the
      // client id and the assertion are appended as they are. The scope asks for the database
      // resource's .default permissions.
      HtmlWriter body = new HtmlWriter();
      body.Append("client_id=").Append(clientId);
      body.Append("&client_assertion_type=").Append(StringUtil.UrlEncode("urn:ietf:params:oauth:client-assertion-type:jwt-bearer"));
      body.Append("&client_assertion=").Append(assertion);
      body.Append("&scope=").Append(StringUtil.UrlEncode("https://database.windows.net//.default"));
      body.Append("&grant_type=client_credentials");
      string result = body.ToString();
      return result;
    }
  }
}
