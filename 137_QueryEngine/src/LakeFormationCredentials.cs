/*
 * Exchanges a SAML assertion for temporary AWS credentials by posting RoleArn, PrincipalArn and
 * SAMLAssertion to the Lake Formation AssumeDecoratedRoleWithSAML endpoint of the configured
 * region. Authenticate builds the JSON body and headers, sends the request, and stores the access
 * key, secret key, session token and expiration. The private H helper turns any missing field into
 * a CdcException naming it. The getters expose those stored values and return null until
 * Authenticate succeeds.
 */
namespace QueryEngine {
  /// <summary>
  /// This class handles retrieving AWS temporary credentials via Lake Formation using SAML
  /// </summary>
  internal class LakeFormationCredentials: SamlAssertionBase {

    public void Authenticate(IResultSource log, IDocumentNode settingsCollection) {
      var assertion = settingsCollection.Gq("SamlAssertion");
      var roleArn = settingsCollection.Gq("RoleARN");
      var principalArn = settingsCollection.Gq("PrincipalARN");
      IDocumentNode headers = ResultRowFactory.g();
      StringUtil.TV(headers, cXu.Y, new string[] {});

      HttpRequest uae = new HttpRequest(settingsCollection);
      uae.C("application/json");
      uae.eB("application/json");
      uae.ek(headers);

      // prepare the JSON body and send it as part of the request
      ExpressionBuilder jsonReqBody = new ExpressionBuilder();
      jsonReqBody.M(true);
      jsonReqBody.Y("/json/RoleArn", roleArn, TypeMap<TypeKind>.k);
      jsonReqBody.Y("/json/PrincipalArn", principalArn, TypeMap<TypeKind>.k);
      jsonReqBody.Y("/json/SAMLAssertion", assertion, TypeMap<TypeKind>.k);

      ScriptRequest req = new ScriptRequest(uae);
      try {
        req.j(jsonReqBody.ToString());

        // date for headers
        uae.yu("x-amz-date", TimeValueBox.I().oK(""));
        string region = settingsCollection.Gq("Region");

        // When RegionHelper.C yields nothing for the configured region, RegionHelper.A supplies
        // the region used instead; RegionHelper.V's result then follows "lakeformation." in the
        // host.
        if(StringUtil.wF(RegionHelper.C(region)))
          region = RegionHelper.A(region);

        string getCredentialsEndpoint = "https://lakeformation." + RegionHelper.V(region) + "/AssumeDecoratedRoleWithSAML";

        uae.Vs(getCredentialsEndpoint);
        string responseStr = new HttpClient2().R(req, "POST");
        JsonTokenReader responseDoc = new JsonTokenReader();
        responseDoc.F(true);
        responseDoc.e(responseStr);
        responseDoc.H();

        // Extract the credentials from the response
        accessKeyId_ = H(responseDoc, "/json/AccessKeyId", "Unable to retrieve the AccessKeyID from AWS Lake Formation.");
        secretAccessKey_ = H(responseDoc, "/json/SecretAccessKey", "Unable to retrieve the SecretAccessKey from AWS Lake Formation.");
        sessionToken_ = H(responseDoc, "/json/SessionToken", "Unable to retrieve the SessionToken from AWS Lake Formation.");

        // Expiration is parsed as a double and truncated to long, so "12.9" becomes 12, before
        // TimeValueBox.I wraps it and its text form is stored.
        TimeValueBox expiration = TimeValueBox.I((long)double.Parse(H(responseDoc, "/json/Expiration", "Unable to retrieve the Expiration time from AWS Lake Formation.")), true);
        expiration_ = expiration.ToString();
      } finally {
        // Runs whether the exchange succeeds or throws, including when H reports a missing field.
        req.T();
      }
    }

    // Extract a value from the responseDoc
    private string H(JsonTokenReader responseDoc, string jsonPtr, string error) {
      // Returns the value at jsonPtr after StringUtil.wq, or throws CdcException "500" with the
      // caller's message when the path is absent, so each field gets its own error text.
      if(responseDoc.n(jsonPtr)) {
        responseDoc.V(jsonPtr);
        return StringUtil.wq(responseDoc.B(), true);
      } else
        throw new CdcException("500", error);
    }

    // These getters are used to supply the driver with credentials
    public string GetAccessKeyId() { return accessKeyId_; }
    public string GetSecretAccessKey() { return secretAccessKey_; }
    public string GetSessionToken() { return sessionToken_; }
    public string GetExpiration() { return expiration_; }

    private string accessKeyId_ = null;
    private string secretAccessKey_ = null;
    private string sessionToken_ = null;
    private string expiration_ = null;
  }
}
