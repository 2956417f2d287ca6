/*
 * Obtains temporary AWS credentials for the role attached to an EC2 instance from the instance
 * metadata service. Fetch first requests an IMDSv2 session token. It then finds the role name,
 * falling back to the instance profile ARN when the role listing fails. Finally it reads
 * AccessKeyId, SecretAccessKey, Token and Expiration from the role's credential document. One
 * HttpRequest and ScriptRequest are reused for these GET calls, so the token header set once stays
 * on all of them.
 */
using System;
using System.Windows.Forms;

namespace QueryEngine {
  /// <summary>
  /// Get an IAM role for Amazon EC2 from the instance metadata service.
  /// </summary>
  internal class Ec2MetadataCredentials {
    private DataConnection authProps_;
    /// <summary>
    /// Sent with the token PUT, requesting a 300-second token lifetime.
    /// </summary>
    private readonly string TokenTTLHeader = "X-aws-ec2-metadata-token-ttl-seconds";
    private readonly string TokenHeader = "X-aws-ec2-metadata-token";
    private string accessKeyId_ = null;
    private string secretKey_ = null;
    private string sessionToken_ = null;
    private string expiration_ = null;

    public Ec2MetadataCredentials(DataConnection authProps) {
      authProps_ = authProps;
    }

    public void Fetch(IDocumentNode settingsCollection) {
      HttpRequest uae = new HttpRequest(settingsCollection);
      ScriptRequest req = new ScriptRequest(uae);
      uae.eq(true);
      uae.eI(true);
      uae.Rn().Add(TokenHeader);
      // fetchImdsv2Token returns null instead of throwing when its PUT raises a CdcException.
      string imdsv2Token = fetchImdsv2Token(settingsCollection);

      if(!StringUtil.wF(imdsv2Token)) {
        uae.yu(TokenHeader, imdsv2Token.Trim());
      }

      string roleName, jsonResponse;
      try {
        uae.Vs("http://169.254.169.254/latest/meta-data/iam/security-credentials");
        // The listing body is used unchanged as the role name.
        roleName = new HttpClient2().R(req, "GET");
      } catch (Exception e) {
        // Fallback: read iam/info and derive the role name from InstanceProfileArn; any failure
        // there ends with the configure-a-Role error.
        try {
          uae.Vs("http://169.254.169.254/latest/meta-data/iam/info");
          jsonResponse = new HttpClient2().R(req, "GET");
        } catch (Exception e2) {
          throw cXi.n("500", cXi.R("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.", new object[] { }), new object[] { });
        }

        // A reply that does not start with "{" after trimming is rejected with the same error as a
        // failed request; the credential document below gets the same test.
        if(StringUtil.wF(jsonResponse) || !jsonResponse.Trim().StartsWith("{")) {
          throw cXi.n("500", cXi.R("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.", new object[] { }), new object[] { });
        }

        var doc = new JsonTokenReader();
        doc.e(jsonResponse);
        doc.H();

        if (doc.n("/json/InstanceProfileArn")) {
          roleName = StringUtil.wq(doc.B(), true);
          // Keeps the text after the last '/', so an ARN ending in instance-profile/web yields
          // web.
          roleName = LikeMatcher.F(roleName, roleName.LastIndexOf('/') + 1);
        } else {
            throw cXi.n("500", cXi.R("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.", new object[] { }), new object[] { });
        }
      }

      // Every failure fetching the role's credentials surfaces as the same "500" configure-a-Role
      // error.
      try {
        uae.eu(true);
        uae.Vs("http://169.254.169.254/latest/meta-data/iam/security-credentials/" + StringUtil.jc(roleName));
        jsonResponse = new HttpClient2().R(req, "GET");
      } catch (Exception e) {
        throw cXi.n("500", cXi.R("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.", new object[] { }), new object[] { });
      }

      if(StringUtil.wF(jsonResponse) || !jsonResponse.Trim().StartsWith("{")) {
        throw cXi.n("500", cXi.R("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.", new object[] { }), new object[] { });
      }

      var doc_ = new JsonTokenReader();
      doc_.F(true);
      doc_.e(jsonResponse);
      doc_.H();

      doc_.V("/json/AccessKeyId");
      accessKeyId_ = StringUtil.wq(doc_.B(), true);
      doc_.V("/json/SecretAccessKey");
      secretKey_ = StringUtil.wq(doc_.B(), true);
      doc_.V("/json/Token");
      sessionToken_ = StringUtil.wq(doc_.B(), true);
      doc_.V("/json/Expiration");
      expiration_ = StringUtil.wq(doc_.B(), true);
    }

    /// <summary>
    /// PUTs with a 300-second TTL header. Only CdcException is caught; it is logged through the
    /// connection's logger when there is one and turned into null.
    /// </summary>
    private string fetchImdsv2Token(IDocumentNode settingsCollection) {
      try {
        HttpRequest uae = new HttpRequest(settingsCollection);
        uae.yu(TokenTTLHeader, "300");
        uae.eu(true);
        uae.Vs("");

        ScriptRequest req = new ScriptRequest(uae);
        string token = new HttpClient2().R(req, "PUT");
        return token;
      } catch(CdcException e) {
        if(authProps_.GetLogger() != null) authProps_.GetLogger().yZ(1, "", "Error getting IMDSv2 Metadata Token: " + StringUtil.jE(e));
        return null;
      }
    }

    /// <summary>
    /// All four return null until Fetch completes.
    /// </summary>
    public string AccessKeyId() { return accessKeyId_; }
    public string SecretAccessKey() { return secretKey_; }
    public string SessionToken() { return sessionToken_; }
    public string Expiration() { return expiration_; }
  }
}
