/*
 * Creates and later deletes a Databricks personal access token for one workspace host, using an
 * Azure AD access token supplied by the caller. P must run before G on the same instance, because
 * P stores the personal token and its id, which G sends to the token/delete endpoint.
 */
using System;
using System.Net;


namespace lko230y {
  internal class xRZ {
    private wJ connection;
    private String host;
    private String azureToken;
    /// <summary>
    /// Concatenated into the token/create body; e.g. 600 becomes "lifetime_seconds": 600.
    /// </summary>
    private int lifetimeSeconds;
    private String personalToken;
    private String personalTokenId;

    /// <summary>
    /// conn must be non-null for P and G, which call conn.OH() directly.
    /// </summary>
    public xRZ(wJ conn, String hostName, String accessToken, int tokenLifetime) {
      connection = conn;
      host = hostName;
      azureToken = accessToken;
      lifetimeSeconds = tokenLifetime;
    }
    
    /// <summary>
    /// Unlike xFR.X, sends only the bearer token, with no management-token or workspace-resource
    /// headers. The token and its id each keep the first non-empty value found, and only an empty
    /// token throws YO.
    /// </summary>
    public String P() {
      Trace(3, "Begin to create Databricks personal access token");
      JRG settings = FUx.R();
      iG.X(settings, connection);
      JD request = new JD(settings, connection.OH());
      request.Fp(true);
      request.JR().Add("Authorization");
      request.JF().Add("token_value");
      request.adg("https://" + host + "/api/2.0/token/create");
      request.FR("Bearer " + azureToken);
      request.Fa("application/json");

      JJ body = new JJ(request, false);
      body.v("{\"lifetime_seconds\": " + lifetimeSeconds + ", \"comment\": \"This token is created by AzureAD\"}");
      
      JQ client = new JQ();
      String response = client.X(body);

      nJ parser = new nJ(new JGa().I());
      parser.G(response, "/json");
      FUD<JRG> items = parser.e();

      for (int i = 0; i < items.YV(); i++) {
        String tokenValue = items.Lx(i).uV("token_value");
        String tokenInfoId = items.Lx(i).uV("token_info_token_id");

        if (this.personalToken == null && !aE.BF(tokenValue)) {
          this.personalToken = tokenValue;
        }

        if (personalTokenId == null && !aE.BF(tokenInfoId)) {
          personalTokenId = tokenInfoId;
        }
      }

      if (aE.BF(personalToken)) {
        throw new YO("[AzureAD]", "Failed to create Databricks personal access token");
      }

      return personalToken;
    }
    
    /// <summary>
    /// Authenticates with the personal token from P through an explicit Authorization header and
    /// sends its id; the response is traced, not checked.
    /// </summary>
    public void G() {
      JRG settings = FUx.R();
      iG.X(settings, connection);
      JD request = new JD(settings, connection.OH());
      request.adg("https://" + host + "/api/2.0/token/delete");
      request.B("Authorization", "Bearer " + personalToken);
      request.Fa("application/json");

      JJ body = new JJ(request, false);
      body.v("{\"token_id\":\"" + personalTokenId + "\"}");

      JQ client = new JQ();
      String response = client.X(body);
      Trace(3, "Response of token delete request: " + response);
    }

    private void Trace(int level, String message) {
      if (connection != null && connection.OH() != null) {
        connection.OH().EJ(level, "[AzureAD]", message);
      }
    }
  }
}
