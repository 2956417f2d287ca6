/*
 * Obtains a Databricks personal access token for a service principal. Two client-credentials
 * requests to login.microsoftonline.com (one with a scope, one for the management resource) supply
 * the credentials for a token/create call on the workspace host, and a later token/delete call
 * revokes the token that call created. The constructor checks the identity properties, and R must
 * supply the connection before any request method runs. The personal token and its id are kept in
 * fields so gu can delete the token that X created on the same instance.
 */
using System;
using System.Net;





namespace lko230y {
  internal class xFR {
    private wJ connection;
    private String host;
    private String tenantId;
    private String clientId;
    private String clientSecret;
    private String subscriptionId;
    private String resourceGroup;
    private String workspace;
    /// <summary>
    /// Concatenated into the token/create body as lifetime_seconds; e.g. 3600 is written as
    /// "lifetime_seconds": 3600.
    /// </summary>
    private int tokenLifetime;
    /// <summary>
    /// Set by X from the first response item with a non-empty token_value and kept afterwards; gu
    /// sends it as its bearer credential.
    /// </summary>
    private String personalToken;
    /// <summary>
    /// Set by X from token_info_token_id; it can still be null after X if no item carries one, and
    /// gu sends it as token_id.
    /// </summary>
    private String personalTokenId;

    /// <summary>
    /// Checks run in argument order, so the first property failing aE.BF is the one named in the
    /// Bps; hostName and tokenLifetime are stored as given.
    /// </summary>
    public xFR(String hostName, String tenantId, String clientId, String clientSecret, String subscriptionId, 
               String resourceGroup, String workspace, int tokenLifetime)
    {
      host = hostName;
      this.tenantId = tenantId;
      
      if (aE.BF(this.tenantId)) {
        throw new Bps("[AzureServicePrincipal]", "The connection property AzureTenantId cannot be empty");
      }

      this.clientId = clientId;
      
      if (aE.BF(this.clientId)) {
        throw new Bps("[AzureServicePrincipal]", "The connection property AzureClientId cannot be empty");
      }

      this.clientSecret = clientSecret;
      
      if (aE.BF(this.clientSecret)) {
        throw new Bps("[AzureServicePrincipal]", "The connection property AzureClientSecret cannot be empty");
      }
      
      this.subscriptionId = subscriptionId;

      if (aE.BF(this.subscriptionId)) {
        throw new Bps("[AzureServicePrincipal]", "The connection property AzureSubscriptionId cannot be empty");
      }
      
      this.resourceGroup = resourceGroup;

      if (aE.BF(this.resourceGroup)) {
        throw new Bps("[AzureServicePrincipal]", "The connection property AzureResourceGroup cannot be empty");
      }
      this.workspace = workspace;

      if (aE.BF(this.workspace)) {
        throw new Bps("[AzureServicePrincipal]", "The connection property AzureWorkspace cannot be empty");
      }
      
      this.tokenLifetime = tokenLifetime;
    }

    /// <summary>
    /// Must be called before gW, gu, gC, gH or X, which all call connection.OH() and would throw
    /// NullReferenceException on a null connection; only Trace tolerates null.
    /// </summary>
    public void R(wJ conn) {
      connection = conn;
    }

    /// <summary>
    /// Both Azure AD tokens are fetched first because X sends them as the bearer and
    /// management-token headers; any of the three steps throws YO when its response yields no
    /// usable value.
    /// </summary>
    public String gW() {
      String token = gC();
      String managementToken = gH();
      String accessToken = X(token, managementToken);
      return accessToken;
    }

    /// <summary>
    /// Relies on X having run on this instance: it authenticates with personalToken itself and
    /// sends personalTokenId in a token_id body; the response is only traced at level 3, not
    /// inspected.
    /// </summary>
    public void gu() {
      JRG settings = FUx.R();
      iG.X(settings, connection);
      JD request = new JD(settings, connection.OH());
      request.adg("https://" + host + "/api/2.0/token/delete");
      request.FR("Bearer " + personalToken);
      request.Fa("application/json");

      JJ body = new JJ(request, false);
      body.v("{\"token_id\":\"" + personalTokenId + "\"}");

      JQ client = new JQ();
      String response = client.X(body);
      Trace(3, "Response of token delete request: " + response);
    }

    /// <summary>
    /// Uses the v2.0 endpoint with a fixed scope ending in /.default; returns access_token from the
    /// first parsed item where it passes the aE.BF check, and throws YO if none does.
    /// </summary>
    public String gC() {
      Trace(3, "Begin to create Azure AD access token");
      JRG settings = FUx.R();
      iG.X(settings, connection);
      JD request = new JD(settings, connection.OH());
      request.FE(true);
      request.Fp(true);
      request.JR().Add("client_secret");
      request.JF().Add("access_token");
      request.adg("https://login.microsoftonline.com/" + tenantId + "/oauth2/v2.0/token");
      request.Fa("application/x-www-form-urlencoded");

      JJ body = new JJ(request, false);
      body.U("client_id", clientId);
      body.U("client_secret", clientSecret);
      body.U("scope", "2ff814a6-3304-4ab8-85cb-cd0e6f879c1d/.default");
      body.U("grant_type", "client_credentials");
      
      JQ client = new JQ();
      String response = client.X(body);

      nJ parser = new nJ(new JGa().I());
      parser.G(response, "/json");
      FUD<JRG> items = parser.e();

      for (int i = 0; i < items.YV(); i++) {
        String accessToken = items.Lx(i).uV("access_token");
        
        if (!aE.BF(accessToken)) {
          return accessToken;
        }
      }

      throw new YO("[AzureServicePrincipal]", "Failed to create access token");
    }

    /// <summary>
    /// Unlike gC, targets the v1 /oauth2/token endpoint and names the management resource instead
    /// of a scope; X sends the result in X-Databricks-Azure-SP-Management-Token.
    /// </summary>
    public String gH() {
      Trace(3, "Begin to create Azure AD management endpoint access token");
      JRG settings = FUx.R();
      iG.X(settings, connection);
      JD request = new JD(settings, connection.OH());
      request.FE(true);
      request.Fp(true);
      request.JR().Add("client_secret");
      request.JF().Add("access_token");
      request.adg("https://login.microsoftonline.com/" + tenantId + "/oauth2/token");
      request.Fa("application/x-www-form-urlencoded");

      JJ body = new JJ(request, false);
      body.U("client_id", clientId);
      body.U("client_secret", clientSecret);
      body.U("resource", "https://management.core.windows.net/");
      body.U("grant_type", "client_credentials");
      
      JQ client = new JQ();
      String response = client.X(body);

      nJ parser = new nJ(new JGa().I());
      parser.G(response, "/json");
      FUD<JRG> items = parser.e();

      for (int i = 0; i < items.YV(); i++) {
        String accessToken = items.Lx(i).uV("access_token");

        if (!aE.BF(accessToken)) {
          return accessToken; 
        }
      }

      throw new YO("[AzureServicePrincipal]", "Failed to create Azure AD access token");
    }

    /// <summary>
    /// token goes in the bearer header and accessToken in the management-token header; the
    /// workspace resource path template gets subscriptionId, resourceGroup and workspace as its
    /// {0}, {1} and {2} arguments.
    /// </summary>
    public String X(String token, String accessToken) {
      Trace(3, "Begin to create Databricks personal access token");
      JRG settings = FUx.R();
      iG.X(settings, connection);
      JD request = new JD(settings, connection.OH());
      request.Fp(true);
      request.JR().Add("Authorization");
      request.JR().Add("X-Databricks-Azure-SP-Management-Token");
      request.JF().Add("token_value");
      request.adg("https://" + host + "/api/2.0/token/create");
      request.FR("Bearer " + token);
      request.B("X-Databricks-Azure-SP-Management-Token", accessToken);
      request.B("X-Databricks-Azure-Workspace-Resource-Id", 
        aE.BZ("/subscriptions/{0}/resourceGroups/{1}/providers/Microsoft.Databricks/workspaces/{2}", subscriptionId, resourceGroup, workspace));
      request.Fa("application/json");

      JJ body = new JJ(request, false);
      body.v("{\"lifetime_seconds\": " + tokenLifetime + ", \"comment\": \"This token is created by Azure Service Principal\"}");

      JQ client = new JQ();
      String response = client.X(body);

      nJ parser = new nJ(new JGa().I());
      parser.G(response, "/json");
      FUD<JRG> items = parser.e();

      // Each field takes the first non-empty value seen across items and is never overwritten once
      // set, so a second X on this instance returns the token from the first call.
      for (int i = 0; i < items.YV(); i++) {
        String tokenValue = items.Lx(i).uV("token_value");
        String tokenInfoId = items.Lx(i).uV("token_info_token_id");

        if (personalToken == null && !aE.BF(tokenValue)) {
          personalToken = tokenValue;
        }

        if (personalTokenId == null && !aE.BF(tokenInfoId)) {
          personalTokenId = tokenInfoId;
        }

      }

      // Only the token is required here; personalTokenId may still be null when this returns.
      if (aE.BF(personalToken)) {
        throw new YO("[AzureServicePrincipal]", "Failed to create Databricks personal access token");
      }

      return personalToken;
    }

    /// <summary>
    /// Skips logging when connection or connection.OH() is null, so it can be called before R
    /// without throwing.
    /// </summary>
    private void Trace(int level, String message) {
      if (connection != null && connection.OH() != null) {
        connection.OH().EJ(level, "[AzureServicePrincipal]", message);
      }
    }
  }
}
