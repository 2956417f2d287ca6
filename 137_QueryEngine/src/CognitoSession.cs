/*
 * Signs a user in to an Amazon Cognito user pool and exchanges the resulting id token for
 * temporary AWS credentials through the Cognito identity pool. The constructor copies connection
 * options into settingsCollection_, which then acts as shared state: later steps store and read
 * keys such as SaltHex, SecretBlock, SRP_B, UserIdForSrp and Username there. FetchCredentials
 * calls Authenticate first, so the id token exists before GetId and GetCredentialsForIdentity use
 * it. RefreshSession replays a stored refresh token through REFRESH_TOKEN_AUTH. Every HTTP call
 * here gets its endpoint and x-amz-target header from check_for_post_errors, and every JSON reply
 * is read through parse_json.
 */
using System;

namespace QueryEngine {
  /// <summary>
  /// This class handles authorization based on the chosen credentials type. Call FetchCredentials to get the short-lived credentials and token.
  /// </summary>
  internal class CognitoSession {
    /// <summary>
    /// Shared state for the whole session: the copied connection options, the Cognito options and
    /// derived ids from the constructor, and the SRP challenge values stored during sign-in.
    /// </summary>
    private IDocumentNode settingsCollection_;
    private DataConnection authProps_;
    /// <summary>
    /// Tokens from the latest sign-in or refresh reply, set only by update_session_tokens.
    /// </summary>
    private string accessToken_;
    private string expires_in_;
    private string id_token_cognitoidp_;
    private string refreshToken_;
    /// <summary>
    /// Temporary AWS credentials, set only by FetchCredentials.
    /// </summary>
    private string credentialsAccessKeyId;
    private string accessKeySecret;
    private string credentialsSessionToken;
    private string credentialsExpiration;

    public CognitoSession(DataConnection authProps) {
      authProps_ = authProps;
      settingsCollection_ = ResultRowFactory.g();
      DbUtilities.AddConnectionOptions(settingsCollection_, authProps);
      settingsCollection_.DK("AwsUserPoolId", authProps.GetOptionString("AwsUserPoolId"));
      settingsCollection_.DK("AwsUserPoolClientAppId", authProps.GetOptionString("AwsUserPoolClientAppId"));
      settingsCollection_.DK("AwsUserPoolClientAppSecret", authProps.GetOptionString("AwsUserPoolClientAppSecret"));
      settingsCollection_.DK("AwsIdentityPoolId", authProps.GetOptionString("AwsIdentityPoolId"));
      settingsCollection_.DK("user", authProps.GetOptionString("user"));
      settingsCollection_.DK("password", authProps.GetOptionString("password"));
      // This resolved region sets the host of both Cognito endpoints in check_for_post_errors and
      // the provider name in FormattedUserPoolId.
      settingsCollection_.DK("CognitoResolvedRegion", RegionHelper.A(authProps.GetOptionString("AwsCognitoRegion")));
      settingsCollection_.DK("authscheme", authProps.GetOptionString(cXm.AuthScheme_));

      // The pool id must follow the region_id form given in the error. The piece after "_", such
      // as 00000000, becomes UserPoolIdWithoutRegion, which the SRP password hash and signature
      // both use.
      string userPoolId = settingsCollection_.Gq("AwsUserPoolId");
      string[] userPoolIdParts = StringUtil.Tp(userPoolId, true, "_");
      if (userPoolIdParts.Length < 2) {
        throw new CdcException("Connection", "User Pool Id must match the following format region_id, for example us-east-1_00000000");
      }
      settingsCollection_.DK("UserPoolIdWithoutRegion", userPoolIdParts[1]);
      // Used as the provider key in the Logins map of GetId and GetCredentialsForIdentity, e.g.
      // cognito-idp.us-east-1.amazonaws.com/us-east-1_00000000 when the resolved region is
      // us-east-1.
      settingsCollection_.DK("FormattedUserPoolId", StringUtil.wn("cognito-idp.{0}.amazonaws.com/{1}", settingsCollection_.Gq("CognitoResolvedRegion"), userPoolId));
      string secretHash = settingsCollection_.Gq("AwsUserPoolClientAppSecret");
      // With a client secret configured, SECRET_HASH is computed once as HMAC-SHA256 from the
      // secret and the user name followed by the client app id. It is stored under
      // SecretHashBase64Encoded for every auth request.
      if(!StringUtil.wF(secretHash))
        settingsCollection_.DK("SecretHashBase64Encoded", StringUtil.wx(DbUtilities.ComputeHmac("HmacSHA256", StringUtil.wZ(secretHash, "utf-8"), StringUtil.wZ(settingsCollection_.Gq("user") + settingsCollection_.Gq("AwsUserPoolClientAppId"), "utf-8"))));
    }

    // These three are the main entry points into this class.
    /// <summary>
    /// Optionally resolves a session token, depending on the credentials the user chose. Resolves the short lived credentials and token.
    /// </summary>
    public void Authenticate() {
      string password = settingsCollection_.Gq("password");
      // The AwsCognitoSrp scheme takes the SRP challenge path; any other scheme sends the password
      // directly with USER_PASSWORD_AUTH.
      string refresh_token_response = StringUtil.Ay(settingsCollection_.Gq(cXm.AuthScheme_), "AwsCognitoSrp") ? aws_cognito_srp_request_auth_response() : request_session_token("USER_PASSWORD_AUTH", password);
      // Both paths end with a reply holding AuthenticationResult, which fills the token fields;
      // the id token is what FetchCredentials needs next.
      update_session_tokens(null, refresh_token_response);
    }

    public void FetchCredentials() {
      Authenticate();
      // Authenticate must run first because both the identity id lookup and this request send
      // id_token_cognitoidp_ in Logins; get_identity_id makes its own GetId call.
      ScriptRequest request = check_for_post_errors("AWSCognitoIdentityService.GetCredentialsForIdentity");
      request.j("{\"IdentityId\": \"" + get_identity_id() + "\",\"Logins\":{\"" + settingsCollection_.Gq("FormattedUserPoolId") + "\":\"" + id_token_cognitoidp_ + "\"}}");
      string response = new HttpClient2().A(request);
      try {
        // A GiY raised while reading the reply is rethrown through cXi.n as a "500" error carrying
        // its message.
        JsonTokenReader doc = parse_json(response);
        doc.V("/json/Credentials/AccessKeyId");
        credentialsAccessKeyId = doc.B();
        doc.V("/json/Credentials/SecretKey");
        accessKeySecret = doc.B();
        doc.V("/json/Credentials/SessionToken");
        credentialsSessionToken = doc.B();
        doc.V("/json/Credentials/Expiration");
        credentialsExpiration = doc.B();
      } catch (GiY e) { throw cXi.n("500", StringUtil.jE(e), new object[] { }); } 
    }

    public void RefreshSession() {
      // The refresh token comes from the persisted _persist_credentialstoken option, not from
      // refreshToken_; when none is stored, an empty REFRESH_TOKEN is sent.
      string refresh_token = resolve_refresh_token();
      ExpressionBuilder bodyJsonObject = new ExpressionBuilder();
      bodyJsonObject.Y("/json/AuthFlow", "REFRESH_TOKEN_AUTH", AttributeValueType.V);
      bodyJsonObject.Y("/json/AuthParameters/REFRESH_TOKEN", refresh_token, AttributeValueType.V);
      if(!StringUtil.wF(settingsCollection_.Gq("AwsUserPoolClientAppSecret")))
        bodyJsonObject.Y("/json/AuthParameters/SECRET_HASH", settingsCollection_.Gq("SecretHashBase64Encoded"), AttributeValueType.V);
      bodyJsonObject.Y("/json/ClientId", settingsCollection_.Gq("AwsUserPoolClientAppId"), AttributeValueType.V);
      ScriptRequest fetchSessionTokenRequest = check_for_post_errors("AWSCognitoIdentityProviderService.InitiateAuth");
      fetchSessionTokenRequest.j(bodyJsonObject.ToString());
      string fetchSessionTokenResponse = new HttpClient2().A(fetchSessionTokenRequest);
      // Passing the token used lets update_session_tokens keep it as refreshToken_ when this reply
      // carries no new RefreshToken.
      update_session_tokens(refresh_token, fetchSessionTokenResponse);
    }

    // Update the access token and expires_in based on the HTTP response
    private void update_session_tokens(string refresh_token_expected, string session_token_response) {
      try {
        JsonTokenReader doc = parse_json(session_token_response);
        doc.V("/json/AuthenticationResult/AccessToken");
        accessToken_ = doc.B();
        doc.V("/json/AuthenticationResult/ExpiresIn");
        expires_in_ = doc.B();
        // id_token is required for the provider to retrieve credentials
        doc.V("/json/AuthenticationResult/IdToken");
        id_token_cognitoidp_ = doc.B();
        // The refresh token is tested for before reading because it can be absent; the fallback
        // below then keeps the caller's token.
        if (doc.U("/json/AuthenticationResult/RefreshToken")) {
          doc.V("/json/AuthenticationResult/RefreshToken");
          refreshToken_ = doc.B();
        } else if(!StringUtil.wF(refresh_token_expected)) {
          refreshToken_ = refresh_token_expected;
        }
      } catch (GiY e) { throw cXi.n("500", StringUtil.jE(e), new object[] { }); }
    }

    // Request a token using one of the auth flows.
    private string request_session_token(string auth_flow, string param) {
      // Builds an InitiateAuth body: param is the password for USER_PASSWORD_AUTH and the SRP_A
      // value for USER_SRP_AUTH, and is left out for any other flow. The raw reply is returned
      // unparsed.
      ExpressionBuilder jsonReqBody = new ExpressionBuilder();
      jsonReqBody.Y("/json/AuthFlow", auth_flow, AttributeValueType.V);
      jsonReqBody.Y("/json/AuthParameters/USERNAME", this.settingsCollection_.Gq("user"), AttributeValueType.V);
      if (StringUtil.Ay(auth_flow, "USER_PASSWORD_AUTH"))
        jsonReqBody.Y("/json/AuthParameters/PASSWORD", param, AttributeValueType.V);
      else if (StringUtil.Ay(auth_flow, "USER_SRP_AUTH"))
        jsonReqBody.Y("/json/AuthParameters/SRP_A", param, AttributeValueType.V);
      if(!StringUtil.wF(settingsCollection_.Gq("AwsUserPoolClientAppSecret")))
        jsonReqBody.Y("/json/AuthParameters/SECRET_HASH", this.settingsCollection_.Gq("SecretHashBase64Encoded"), AttributeValueType.V);
      jsonReqBody.Y("/json/ClientId", this.settingsCollection_.Gq("AwsUserPoolClientAppId"), AttributeValueType.V);

      ScriptRequest request = check_for_post_errors("AWSCognitoIdentityProviderService.InitiateAuth");
      request.j(jsonReqBody.ToString());
      string ResponseStr = new HttpClient2().A(request);
      return ResponseStr;
    }

    private string aws_cognito_srp_request_auth_response() {
      // The secret a comes from 128 random bytes taken through C(N); A is derived from g, a and N
      // and sent as SRP_A. a stays local and is handed only to compute_challenge_response_hmac,
      // which needs the same value.
      DigitBuffer a = new DigitBuffer(1, DbUtilities.GetRandomBytes(128)).C(N);
      DigitBuffer A = g.O(a, N);
      // As the message states, a public value with A % N equal to zero is refused before anything
      // is sent.
      if (A.C(N).Equals(DigitBuffer.m))
        throw new CdcException("500", "A % N cannot be zero");

      string response = this.request_session_token("USER_SRP_AUTH", A.TR(16));
      // Stores salt, secret block, B, UserIdForSrp and Username in settingsCollection_; everything
      // below reads them back, so this call must come first.
      this.extract_srp_response_vars(response);

      // One timestamp string is both signed and sent as TIMESTAMP, so the two must come from this
      // single value.
      string timestamp = TimeValueBox.I().oK("ddd MMM d HH:mm:ss UTC yyyy");
      string secret_block = settingsCollection_.Gq("SecretBlock");
      byte[] hkdf_key = compute_challenge_response_hmac(a, A);
      // The signed message is the pool id without region, UserIdForSrp, the secret block bytes
      // from StringUtil.jj and the timestamp, joined in that order by StringUtil.mc.
      byte[] signature = DbUtilities.ComputeHmac("HmacSHA256", hkdf_key, StringUtil.mc(
        StringUtil.wZ(settingsCollection_.Gq("UserPoolIdWithoutRegion"), "utf-8"),
        StringUtil.wZ(settingsCollection_.Gq("UserIdForSrp"), "utf-8"),
        StringUtil.jj(secret_block),
        StringUtil.wZ(timestamp, "utf-8")));

      ExpressionBuilder challengeBody = new ExpressionBuilder();
      challengeBody.Y("/json/ClientId", settingsCollection_.Gq("AwsUserPoolClientAppId"), AttributeValueType.V);
      challengeBody.Y("/json/ChallengeName", "PASSWORD_VERIFIER", AttributeValueType.V);
      challengeBody.Y("/json/ChallengeResponses/PASSWORD_CLAIM_SECRET_BLOCK", secret_block, AttributeValueType.V);
      challengeBody.Y("/json/ChallengeResponses/PASSWORD_CLAIM_SIGNATURE", StringUtil.wx(signature), AttributeValueType.V);
      challengeBody.Y("/json/ChallengeResponses/TIMESTAMP", timestamp, AttributeValueType.V);
      // USERNAME is the value returned in the challenge, stored by extract_srp_response_vars,
      // rather than the configured user.
      challengeBody.Y("/json/ChallengeResponses/USERNAME", settingsCollection_.Gq("Username"), AttributeValueType.V);
      if (!StringUtil.wF(settingsCollection_.Gq("SecretHashBase64Encoded")))
        challengeBody.Y("/json/ChallengeResponses/SECRET_HASH", settingsCollection_.Gq("SecretHashBase64Encoded"), AttributeValueType.V);

      ScriptRequest challengeRequest = check_for_post_errors("AWSCognitoIdentityProviderService.RespondToAuthChallenge");
      challengeRequest.j(challengeBody.ToString());
      // The challenge reply is returned unparsed; Authenticate reads its tokens the same way as a
      // password sign-in reply.
      string challengeResponse = new HttpClient2().A(challengeRequest);
      return challengeResponse;
    }

    // Helpers
    private void extract_srp_response_vars(string mutatory_json) {
      try {
        JsonTokenReader doc = parse_json(mutatory_json);
        doc.V("/json/ChallengeParameters/SALT");
        settingsCollection_.DK("SaltHex", doc.B());
        doc.V("/json/ChallengeParameters/SECRET_BLOCK");
        settingsCollection_.DK("SecretBlock", doc.B());
        doc.V("/json/ChallengeParameters/SRP_B");
        settingsCollection_.DK("SRP_B", doc.B());

        // Check that B % N != 0
        var s = new DigitBuffer(settingsCollection_.Gq("SRP_B"), 16);
        if (s.C(N).Equals(DigitBuffer.m))
          throw new CdcException("500", "SRP error, B % N cannot be zero");

        doc.V("/json/ChallengeParameters/USER_ID_FOR_SRP");
        settingsCollection_.DK("UserIdForSrp", doc.B());
        doc.V("/json/ChallengeParameters/USERNAME");
        settingsCollection_.DK("Username", doc.B());

      } catch (GiY e) { throw cXi.n("500", StringUtil.jE(e), new object[] { }); }
    }

    // The identity id is necessary for retrieving user credentials
    private string get_identity_id() {
      try {
        // Unlike the other parsing helpers, this catches every Exception, so HTTP failures from
        // GetId also surface as a "500" error.
        ScriptRequest getIdRequest = check_for_post_errors("AWSCognitoIdentityService.GetId");
        getIdRequest.j("{\"IdentityPoolId\": \"" + settingsCollection_.Gq("AwsIdentityPoolId") + "\",\"Logins\":{\"" + settingsCollection_.Gq("FormattedUserPoolId") + "\":\"" + id_token_cognitoidp_ + "\"}}");
        string getIdResponse = new HttpClient2().A(getIdRequest);

        JsonTokenReader doc = parse_json(getIdResponse);
        doc.V("/json/IdentityId");
        return doc.B();
      } catch (Exception e) { throw cXi.n("500", StringUtil.jE(e), new object[] { }); }
    }

    private byte[] compute_challenge_response_hmac(DigitBuffer a, DigitBuffer A) {
      DigitBuffer B = new DigitBuffer(settingsCollection_.Gq("SRP_B"), 16);
      // u = H(A B)
      byte[] u = DbUtilities.ComputeHash("SHA256", StringUtil.mc(A.k(), B.k()));
      // Verify that u != 0
      DigitBuffer cbigu = new DigitBuffer(1, u);
      if (cbigu.Equals(DigitBuffer.m))
        throw new CdcException("500", "Hash of A and B cannot be zero");

      // The inner hash covers the pool id without region, UserIdForSrp, ":" and the password as
      // one UTF-8 string. For pool id 00000000 the text starts with 00000000 directly followed by
      // UserIdForSrp, with no separator before the ":".
      byte[] x_bytes = DbUtilities.ComputeHash("SHA256", StringUtil.wZ(settingsCollection_.Gq("UserPoolIdWithoutRegion") + settingsCollection_.Gq("UserIdForSrp") + ":" + settingsCollection_.Gq("password"), "utf-8"));
      var saltHex = settingsCollection_.Gq("SaltHex");
      //x = H(salt | x)
      byte[] x = DbUtilities.ComputeHash("SHA256", StringUtil.mc(new DigitBuffer(saltHex, 16).k(), x_bytes));
      var cbigx = new DigitBuffer(1, x);

      // k is the SHA-256 of N's bytes followed by g's bytes; multiplier is another name for the
      // same value.
      byte[] k_byte = DbUtilities.ComputeHash("SHA256", StringUtil.mc(N.k(), g.k()));
      var cbigk = new DigitBuffer(1, k_byte);
      var multiplier = cbigk;
      // s__ is the client's SRP shared secret, combining B, k, x, a and u with N as modulus; u and
      // s__ then feed the key derivation.
      var s__ = B.x(multiplier.I(g.O(cbigx, N))).O(a.T(cbigu.I(cbigx)), N).C(N);

      byte[] mac = this.cognitoHmacVerificationMac(cbigu.k(), s__.k());
      return mac;
    }

    /// <summary>
    /// Derives a 16-byte key HKDF-style: one HMAC-SHA256 over the two inputs gives preHkdf. Blocks
    /// HMAC(preHkdf, previous block | "Caldera Derived Key" | counter) are then appended until 16
    /// bytes exist. Each block is 32 bytes, so the loop runs once with counter 1 and keeps that
    /// block's first 16 bytes.
    /// </summary>
    private byte[] cognitoHmacVerificationMac(byte[] ikm, byte[] salt) {
      int mac_len = 16;
      byte[] mac = new byte[mac_len];
      var preHkdf = DbUtilities.ComputeHmac("HmacSHA256", ikm, salt);
      byte[] t = new byte[0];
      int mi = 0;
      for (byte i = 1; mi < mac_len; i++) {
        t = DbUtilities.ComputeHmac("HmacSHA256", preHkdf, StringUtil.mc(t, StringUtil.wZ("Caldera Derived Key", "utf-8"), new byte[] { i }));
        for (int ti = 0; ti < t.Length && mi < mac_len; ti++, mi++) {
          mac[mi] = t[ti];
        }
      }

      return mac;
    }

    private JsonTokenReader parse_json(string response) {
      var doc = new JsonTokenReader();
      // Every Cognito reply is read through this one reader setup, so changing these options
      // affects all token and credential reads in the class.
      doc.F(true);
      doc.j("StringProcessingOptions=3");
      doc.e(response);
      doc.H();

      return doc;
    }

    private string resolve_refresh_token() {
      string refresh_token = authProps_.GetOptionString("_persist_credentialstoken");

      // If there are multiple tokens, parse out just the refresh token
      if(refresh_token.Length > 0) {
        // stored as a "key=value;key1=value1" string
        string[] tokenOptions = StringUtil.TA(refresh_token, true, ';');
        // Pairs are key=value separated by ';', and the first _refreshToken value wins. For
        // example, "_accessToken=t;_refreshToken=r1" returns "r1", while a string without that key
        // returns "".
        foreach(string option in tokenOptions) {
          var i = option.IndexOf('=');
          var key = LikeMatcher.R(option, 0, i);
          var value = LikeMatcher.F(option, i + 1);
          if(StringUtil.Ay(key, "_refreshToken")) {
            return value;
          }
        }
      }

      return "";
    }

    // Common to all tokens
    private ScriptRequest check_for_post_errors(string xamztarget_header) {
      // Helper to populate the request with content type and endpoint
      HttpRequest uaEndpoint = new HttpRequest(settingsCollection_);
      uaEndpoint.eB("application/x-amz-json-1.1");
      // GetId and GetCredentialsForIdentity go to the cognito-identity host and also get A(null);
      // all other targets go to cognito-idp, both in the resolved Cognito region.
      if (StringUtil.Ay(xamztarget_header, "AWSCognitoIdentityService.GetId") || StringUtil.Ay(xamztarget_header, "AWSCognitoIdentityService.GetCredentialsForIdentity")) {
        uaEndpoint.A(null);
        uaEndpoint.Vs(StringUtil.wn("https://cognito-identity.{0}.amazonaws.com/", settingsCollection_.Gq("CognitoResolvedRegion")));
      } else
        uaEndpoint.Vs(StringUtil.wn("https://cognito-idp.{0}.amazonaws.com/", settingsCollection_.Gq("CognitoResolvedRegion")));

      // x-amz-target names the Cognito operation; every caller in this class passes a non-empty
      // target.
      if(!StringUtil.wF(xamztarget_header))
        uaEndpoint.yu("x-amz-target", xamztarget_header);

      return new ScriptRequest(uaEndpoint);
    }

    /// <summary>
    /// The credential getters return null until FetchCredentials succeeds. The token getters return
    /// null until Authenticate or RefreshSession has parsed a reply.
    /// </summary>
    public string AccessKeyId() { return credentialsAccessKeyId; }
    public string SecretKey() { return accessKeySecret; }
    public string SessionToken() { return credentialsSessionToken; }
    public string Expiration() { return credentialsExpiration; }

    public string AccessToken() { return accessToken_; }
    public string ExpiresIn() { return expires_in_; }
    public string IdToken() { return id_token_cognitoidp_; }
    public string RefreshToken() { return refreshToken_; }

    /// <summary>
    /// Fixed SRP modulus parsed from this hex text, shared with g by every instance and used for
    /// the A and B checks, k and the shared secret.
    /// </summary>
    private static DigitBuffer N = new DigitBuffer("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A93AD2CAFFFFFFFFFFFFFFFF", 16);
    private static DigitBuffer g = DigitBuffer.R(2);
  }
}
