/*
 * Signs a user in to an AWS Cognito user pool and exchanges the resulting tokens for temporary AWS
 * credentials. The constructor copies pool, client and user settings from the settings store into
 * m_oProperties. Every later step reads from it, and the SRP steps also use it to pass challenge
 * values between methods. Login picks SRP or password sign-in and stores the tokens;
 * GetCredentials calls Login, resolves an identity id with the id token, then fetches the key id,
 * secret, session token and expiration. RefreshSession reuses a refresh token persisted in the
 * store. Every HTTP call is built by CreateJsonClientForIdentityProvider and sent through
 * HttpCaller.
 */
using System;

namespace Archiving
{
    internal class CognitoAuthenticator
    {
        /// <summary>
        /// Wraps an EvdeFenConnection in a SettingsAdapter, so both constructors share one setup
        /// path.
        /// </summary>
        public CognitoAuthenticator(EvdeFenConnection oConnection)
            : this(new SettingsAdapter(oConnection))
        {
        }

        public CognitoAuthenticator(ISettingsStore connectionContext)
        {
            this.m_connectionContext = connectionContext;
            // m_oProperties is a separate IConfigSource from CreateConnection. Values written into
            // it here and later (resolved region, formatted pool id, secret hash, SRP challenge
            // data) are kept on it rather than on the store.
            this.m_oProperties = ConnectionFactory2.CreateConnection();
            ConnectionFactory3.b(this.m_oProperties, connectionContext.GetStore());
            
            // The region is resolved once and stored as CognitoResolvedRegion; both
            // FormattedUserPoolId and the host names in CreateJsonClientForIdentityProvider are
            // built from it.
            String awsCognitoRegion = SigV4Signer.ResolveRegion(connectionContext.ResolveKey("AwsCognitoRegion"));
            this.m_oProperties.Sl("AwsUserPoolId", connectionContext.ResolveKey("AwsUserPoolId"));
            this.m_oProperties.Sl("AwsUserPoolClientAppId", connectionContext.ResolveKey("AwsUserPoolClientAppId"));
            this.m_oProperties.Sl("AwsUserPoolClientAppSecret", connectionContext.ResolveKey("AwsUserPoolClientAppSecret"));
            this.m_oProperties.Sl("AwsIdentityPoolId", connectionContext.ResolveKey("AwsIdentityPoolId"));
            this.m_oProperties.Sl("user", connectionContext.ResolveKey("user"));
            this.m_oProperties.Sl("password", connectionContext.ResolveKey("password"));
            this.m_oProperties.Sl("CognitoResolvedRegion", awsCognitoRegion);
            this.m_oProperties.Sl("authscheme", connectionContext.ResolveKey("Azure AD"));

            String awsUserPoolId = this.m_oProperties.pi("AwsUserPoolId");
            // The pool id is passed to Wh with "_" as separator, and the result must have at least
            // two pieces. Piece 1 is stored as UserPoolIdWithoutRegion for SRP hashing and
            // signing; if Wh yields us-east-1 and abc for us-east-1_abc, abc is stored.
            // FormattedUserPoolId becomes the key of the Logins map in the identity calls.
            String[] userPoolIdComponents = StringUtil.Wh(awsUserPoolId, true, "_");
            if (userPoolIdComponents.Length >= 2)
            {
                this.m_oProperties.Sl("UserPoolIdWithoutRegion", userPoolIdComponents[1]);
                this.m_oProperties.Sl("FormattedUserPoolId", StringUtil.lk("cognito-idp.{0}/{1}", SigV4Signer.GetDnsSuffix(awsCognitoRegion), awsUserPoolId));
            }
            else {
                // An id with fewer than two pieces fails here with code 327683, before any request
                // is made.
                throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetMessage("User Pool Id must match the following format region_id, for example us-east-1_00000000").SetCode(327683).Build());                
            }

            String awsUserPoolClientAppSecret = this.m_oProperties.pi("AwsUserPoolClientAppSecret");
            // A secret hash is produced only when a client app secret is configured. It comes from
            // ConnectionFactory3.O, given HmacSHA256, the secret's UTF-8 bytes and the UTF-8 bytes
            // of the user name followed by the client app id. The request bodies below add it as
            // SECRET_HASH when present.
            if (!StringUtil.lS(awsUserPoolClientAppSecret))
            {
                this.m_oProperties.Sl("SecretHashBase64Encoded", StringUtil.Sl(ConnectionFactory3.O("HmacSHA256", StringUtil.lR(awsUserPoolClientAppSecret, "utf-8"), StringUtil.lR(this.m_oProperties.pi("user") + this.m_oProperties.pi("AwsUserPoolClientAppId")  , "utf-8"))));
            }                        
        }
        
        /// <summary>
        /// Chooses the flow from the value under authsc: AwsCognitoSrp selects the SRP exchange,
        /// and anything else sends the password directly with USER_PASSWORD_AUTH. The final
        /// response goes to ReadAuthenticationResult with no fallback refresh token.
        /// </summary>
        public void Login()
        {
            String password = this.m_oProperties.pi("password");
            
            String response;

            if (StringUtil.Nu(this.m_oProperties.pi("authsc"), "AwsCognitoSrp"))
            {
                response = this.SRPAuthentication();
            }
            else
            {
                response = this.InitiateAuthRequest("USER_PASSWORD_AUTH", password);
            }
            this.ReadAuthenticationResult(null, response);
        }


        /// <summary>
        /// Login must run first, because both the GetId call and the credentials call send
        /// m_idToken in the Logins map. The four credential fields come from the Credentials object
        /// of the response, and a ClientException while reading it is wrapped with ErrorCode.f8.
        /// </summary>
        public void GetCredentials()
        {
            Login();
            HttpRequestHandler oClient = CreateJsonClientForIdentityProvider("AWSCognitoIdentityService.GetCredentialsForIdentity");
            oClient.SetRequestBodyText("{\"IdentityId\": \"" + GetUserIdentityId() + "\",\"Logins\":{\"" + this.m_oProperties.pi("FormattedUserPoolId") + "\":\"" + this.m_idToken + "\"}}");
            String response = new HttpCaller().j(oClient);
            try
            {
                JsonParserAdapter rsoResponse = GetJsonProcessor(response);

                rsoResponse.SetCurrentTag("/json/Credentials/AccessKeyId");
                this.accessKeyId = rsoResponse.GetErrorText();
                rsoResponse.SetCurrentTag("/json/Credentials/SecretKey");
                this.secretKey = rsoResponse.GetErrorText();
                rsoResponse.SetCurrentTag("/json/Credentials/SessionToken");
                this.sessionToken = rsoResponse.GetErrorText();
                rsoResponse.SetCurrentTag("/json/Credentials/Expiration");
                this.expirationTime = rsoResponse.GetErrorText();
            }
            catch (ClientException e)
            {
                throw ExceptionFactory.WrapWithOption(e, ErrorCode.f8);
            }
        }

        /// <summary>
        /// Builds a REFRESH_TOKEN_AUTH InitiateAuth request from the token GetPersistedRefreshToken
        /// finds; when nothing is persisted, the empty string is sent as REFRESH_TOKEN. The token
        /// is also handed to ReadAuthenticationResult, so it is kept as m_refreshToken when the
        /// response carries none.
        /// </summary>
        public void RefreshSession()
        {
            String refreshToken = this.GetPersistedRefreshToken();

            XPathJsonBuilder ofw = new XPathJsonBuilder();
            ofw.AddXPath("/json/AuthFlow", "REFRESH_TOKEN_AUTH", Vd.h);
            ofw.AddXPath("/json/AuthParameters/REFRESH_TOKEN", refreshToken, Vd.h);
            
            if (!StringUtil.lS(this.m_oProperties.pi("AwsUserPoolClientAppSecret")))
            {
                ofw.AddXPath("/json/AuthParameters/SECRET_HASH", this.m_oProperties.pi("SecretHashBase64Encoded"), Vd.h);
            }
            
            ofw.AddXPath("/json/ClientId", this.m_oProperties.pi("AwsUserPoolClientAppId"), Vd.h);
            
            HttpRequestHandler oClient = CreateJsonClientForIdentityProvider("AWSCognitoIdentityProviderService.InitiateAuth");
            oClient.SetRequestBodyText(ofw.ToString());
            this.ReadAuthenticationResult(refreshToken, new HttpCaller().j(oClient));
        }

        /// <summary>
        /// Reads the access token, expiry and id token from AuthenticationResult. A refresh token
        /// in the response wins; otherwise a non-empty refreshToken argument is kept. With neither
        /// (Login passes null), m_refreshToken keeps whatever it already held.
        /// </summary>
        private void ReadAuthenticationResult(String refreshToken, String response)
        {
            try
            {
                JsonParserAdapter respProc = GetJsonProcessor(response);
                respProc.SetCurrentTag("/json/AuthenticationResult/AccessToken");
                this.m_accessToken = respProc.GetErrorText();
                respProc.SetCurrentTag("/json/AuthenticationResult/ExpiresIn");
                this.m_expiresIn = respProc.GetErrorText();
                respProc.SetCurrentTag("/json/AuthenticationResult/IdToken");
                this.m_idToken = respProc.GetErrorText();

                if (respProc.HasProperty("/json/AuthenticationResult/RefreshToken"))
                {
                    respProc.SetCurrentTag("/json/AuthenticationResult/RefreshToken");
                    this.m_refreshToken = respProc.GetErrorText();
                }
                else if (!StringUtil.lS(refreshToken))
                {
                    this.m_refreshToken = refreshToken;
                }
            }
            catch (ClientException e)
            {
                throw ExceptionFactory.WrapWithOption(e, ErrorCode.f8);
            }
        }

        /// <summary>
        /// authParamKeyValue is sent as PASSWORD for USER_PASSWORD_AUTH or as SRP_A for
        /// USER_SRP_AUTH; any other flow gets only USERNAME, an optional SECRET_HASH and ClientId.
        /// The raw response text is returned for the caller to parse.
        /// </summary>
        private String InitiateAuthRequest(String authFlow, String authParamKeyValue)
        {
            XPathJsonBuilder ofw = new XPathJsonBuilder();
            ofw.AddXPath("/json/AuthFlow", authFlow, Vd.h);
            ofw.AddXPath("/json/AuthParameters/USERNAME", this.m_oProperties.pi("user"), Vd.h);

            if (StringUtil.Nu(authFlow, "USER_PASSWORD_AUTH"))
            {
                ofw.AddXPath("/json/AuthParameters/PASSWORD", authParamKeyValue, Vd.h);
            }
            else if (StringUtil.Nu(authFlow, "USER_SRP_AUTH"))
            {
                ofw.AddXPath("/json/AuthParameters/SRP_A", authParamKeyValue, Vd.h);
            }

            if (!StringUtil.lS(this.m_oProperties.pi("AwsUserPoolClientAppSecret"))) {
                ofw.AddXPath("/json/AuthParameters/SECRET_HASH", this.m_oProperties.pi("SecretHashBase64Encoded"), Vd.h);
            }

            ofw.AddXPath("/json/ClientId", this.m_oProperties.pi("AwsUserPoolClientAppId"), Vd.h);

            HttpRequestHandler oClient = CreateJsonClientForIdentityProvider("AWSCognitoIdentityProviderService.InitiateAuth");
            oClient.SetRequestBodyText(ofw.ToString());
            String response = new HttpCaller().j(oClient);
            return response;
        }

        /// <summary>
        /// Runs the two-round SRP sign-in, and the order of its steps matters.
        /// SRP_Password_Verifier_Step stores the salt, secret block, SRP_B, user id and user name
        /// from the first response into m_oProperties. generateGlobalSecretDerivedKeyBytes and the
        /// signature then read them back. The RespondToAuthChallenge response is returned for Login
        /// to parse.
        /// </summary>
        private String SRPAuthentication()
        {
            int csrpbitLength = 128;

            // smallA is built from eA's bytes and SrpPrime, and bigA from smallA, SrpGenerator and
            // SrpPrime. smallA stays local because the key derivation below needs it again.
            byte[] randomBytes = ConnectionFactory3.eA(csrpbitLength);
            WJi smallA = new WJi(1, randomBytes).vh(SrpPrime);

            WJi bigA = SrpGenerator.So(smallA, SrpPrime);
            // This check runs before the first request, so a rejected A sends nothing.
            if (bigA.vh(SrpPrime).Equals(WJi.j))
            {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetMessage("A % N cannot be zero").Build());
            }

            String response = this.InitiateAuthRequest("USER_SRP_AUTH", bigA.vC(16));
            
            this.SRP_Password_Verifier_Step(response);

            // The same timestamp string is part of the signed data and is sent as TIMESTAMP, so it
            // is formatted once and reused.
            String timestamp = DateTimeValue.j().Rk("ddd MMM d HH:mm:ss UTC yyyy");

            String secretBlock = this.m_oProperties.pi("SecretBlock");
            byte[] derivedKey = generateGlobalSecretDerivedKeyBytes(smallA, bigA);

            // The signed data is, in order, the pool id without region, the challenge's user id,
            // the secret block through Su, and the timestamp. derivedKey is the key material, with
            // HmacSHA256 named as the algorithm.
            byte[] signature = ConnectionFactory3.O("HmacSHA256", derivedKey, StringUtil.Tl(StringUtil.lR(this.m_oProperties.pi("UserPoolIdWithoutRegion"), "utf-8"), StringUtil.lR(this.m_oProperties.pi("UserIdForSrp"), "utf-8"), StringUtil.Su(secretBlock), StringUtil.lR(timestamp, "utf-8")));

            XPathJsonBuilder ofw = new XPathJsonBuilder();
            ofw.AddXPath("/json/ClientId", this.m_oProperties.pi("AwsUserPoolClientAppId"), Vd.h);
            ofw.AddXPath("/json/ChallengeName", "PASSWORD_VERIFIER", Vd.h);
            ofw.AddXPath("/json/ChallengeResponses/PASSWORD_CLAIM_SECRET_BLOCK", secretBlock, Vd.h);
            ofw.AddXPath("/json/ChallengeResponses/PASSWORD_CLAIM_SIGNATURE", StringUtil.Sl(signature), Vd.h);
            ofw.AddXPath("/json/ChallengeResponses/TIMESTAMP", timestamp, Vd.h);
            // USERNAME here is the value stored from the challenge response as Username, not the
            // configured user.
            ofw.AddXPath("/json/ChallengeResponses/USERNAME", this.m_oProperties.pi("Username"), Vd.h);
            // The hash exists only when the constructor found a client app secret.
            if (!StringUtil.lS(this.m_oProperties.pi("SecretHashBase64Encoded")))
            {
                ofw.AddXPath("/json/ChallengeResponses/SECRET_HASH", this.m_oProperties.pi("SecretHashBase64Encoded"), Vd.h);
            }

            HttpRequestHandler oClient = CreateJsonClientForIdentityProvider("AWSCognitoIdentityProviderService.RespondToAuthChallenge");
            oClient.SetRequestBodyText(ofw.ToString());
            String response2 = new HttpCaller().j(oClient);
            return response2;
        }

        /// <summary>
        /// Copies the challenge parameters into m_oProperties for the rest of SRPAuthentication.
        /// SRP_B is checked right after it is stored, before the user id and user name are read, so
        /// a rejected B stops the exchange before any signing.
        /// </summary>
        private void SRP_Password_Verifier_Step(String response)
        {
            try
            {
                JsonParserAdapter rsoResponse = GetJsonProcessor(response);
                rsoResponse.SetCurrentTag("/json/ChallengeParameters/SALT");
                this.m_oProperties.Sl("SaltHex", rsoResponse.GetErrorText());
                rsoResponse.SetCurrentTag("/json/ChallengeParameters/SECRET_BLOCK");
                this.m_oProperties.Sl("SecretBlock", rsoResponse.GetErrorText());
                rsoResponse.SetCurrentTag("/json/ChallengeParameters/SRP_B");
                this.m_oProperties.Sl("SRP_B", rsoResponse.GetErrorText());

                WJi srpB = new WJi(this.m_oProperties.pi("SRP_B"), 16);
                if (srpB.vh(SrpPrime).Equals(WJi.j))
                {
                    throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetMessage("SRP error, B % N cannot be zero").Build());
                }

                rsoResponse.SetCurrentTag("/json/ChallengeParameters/USER_ID_FOR_SRP");
                this.m_oProperties.Sl("UserIdForSrp", rsoResponse.GetErrorText());
                rsoResponse.SetCurrentTag("/json/ChallengeParameters/USERNAME");
                this.m_oProperties.Sl("Username", rsoResponse.GetErrorText());
            }
            catch (ClientException e)
            {
                throw ExceptionFactory.WrapWithOption(e, ErrorCode.f8);
            }
        }

        /// <summary>
        /// Calls GetId with the identity pool id and the id token; the returned IdentityId is used
        /// only in the GetCredentialsForIdentity body. Any exception here, not only
        /// ClientException, is wrapped with ErrorCode.f8.
        /// </summary>
        private String GetUserIdentityId()
        {
            try
            {
                HttpRequestHandler oClient = CreateJsonClientForIdentityProvider("AWSCognitoIdentityService.GetId");
                oClient.SetRequestBodyText("{\"IdentityPoolId\": \"" + this.m_oProperties.pi("AwsIdentityPoolId") + "\",\"Logins\":{\"" + this.m_oProperties.pi("FormattedUserPoolId") + "\":\"" + this.m_idToken + "\"}}");
                String response = new HttpCaller().j(oClient);
                JsonParserAdapter rsoResponse = GetJsonProcessor(response);
                rsoResponse.SetCurrentTag("/json/IdentityId");
                return rsoResponse.GetErrorText();
            }
            catch (Exception e)
            {
                throw ExceptionFactory.WrapWithOption(e, ErrorCode.f8);
            }
        }

        /// <summary>
        /// Derives the 16-byte key for the challenge signature. u (uAi) is derived from A's and B's
        /// bytes with SHA256 as the algorithm argument, and it is rejected when it equals WJi.j. x
        /// (s_xY) is derived from the salt and a hash of the password text. k is derived from
        /// SrpPrime and SrpGenerator. intValue combines srpB, k, SrpGenerator, x, smallA, u and
        /// SrpPrime, and only u and intValue go on to getHkdfResult.
        /// </summary>
        private byte[] generateGlobalSecretDerivedKeyBytes(WJi clientSmallA, WJi clientBigA)
        {
            WJi srpB = new WJi(this.m_oProperties.pi("SRP_B"), 16);

            byte[] hexA = clientBigA.U();
            byte[] hexB = srpB.U();
            byte[] hashOfAB = ConnectionFactory3.X("SHA256", StringUtil.Tl(hexA, hexB));
            WJi uAi = new WJi(1, hashOfAB);
            if (uAi.Equals(WJi.j))
            {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetMessage("Hash of A and B cannot be zero").Build());
            }

            // The hashed text is the pool id without region, the challenge user id, a colon and
            // the password; for abc, u1 and pw it is abcu1:pw.
            byte[] userPasswordHash = ConnectionFactory3.X("SHA256", StringUtil.lR(this.m_oProperties.pi("UserPoolIdWithoutRegion") + this.m_oProperties.pi("UserIdForSrp") + ":" + this.m_oProperties.pi("password"), "utf-8"));
            WJi srpSalt_i = new WJi(this.m_oProperties.pi("SaltHex"), 16);

            byte[] saltedPasswordHash = ConnectionFactory3.X("SHA256", StringUtil.Tl(srpSalt_i.U(), userPasswordHash));
            WJi s_xY = new WJi(1, saltedPasswordHash);

            byte[] k_string = ConnectionFactory3.X("SHA256", StringUtil.Tl(SrpPrime.U(), SrpGenerator.U()));
            WJi k_value = new WJi(1, k_string);
            
            WJi intValue = srpB.vW(k_value.vi(SrpGenerator.So(s_xY, SrpPrime))).So(clientSmallA.vd(uAi.vi(s_xY)), SrpPrime).vh(SrpPrime);
            
            byte[] hkdfResult = getHkdfResult(uAi.U(), intValue.U());
            return hkdfResult;
        }
        
        /// <summary>
        /// prk comes from uAiBigIntHex and uIntegerHex. Each round feeds prk the previous block,
        /// the label text and the counter i, and copies bytes into okmHexString until kdfLen (16)
        /// are filled. If a block is 32 bytes, the first round supplies all 16 and the loop ends
        /// with i at 2.
        /// </summary>
        private byte[] getHkdfResult(byte[] uAiBigIntHex, byte[] uIntegerHex)
        {
            int kdfLen = 16;

            byte[] prkHexString = ConnectionFactory3.O("HmacSHA256", uAiBigIntHex, uIntegerHex);
            byte[] okmHexString = new byte[kdfLen];
            byte[] TResultInBytes = new byte[0];
            int bytesAvailable = 0;
            byte i = 1;

            while (bytesAvailable < kdfLen)
            {

                TResultInBytes = ConnectionFactory3.O("HmacSHA256", prkHexString, StringUtil.Tl(TResultInBytes, StringUtil.lR("Caldera Derived Key", "utf-8"), new byte[] { i }));

                for (int counter = 0; counter < TResultInBytes.Length && bytesAvailable < kdfLen; counter++)
                {
                    okmHexString[bytesAvailable] = TResultInBytes[counter];
                    bytesAvailable++;
                }
                i += 1;
            }

            return okmHexString;
        }                

        /// <summary>
        /// Each response is parsed by a new JsonParserAdapter with StringProcessingOptions=3;
        /// callers then pick values by /json/... paths.
        /// </summary>
        private JsonParserAdapter GetJsonProcessor(String response)
        {
            JsonParserAdapter rsoResponse = new JsonParserAdapter();
            rsoResponse.SetEnabled(true);
            rsoResponse.ResolveReference("StringProcessingOptions=3");
            rsoResponse.SetValue(response);
            rsoResponse.ResetState();

            return rsoResponse;
        }

        /// <summary>
        /// Searches the persisted _persist_credentialstoken value, split at ';', for an entry whose
        /// key before '=' is _refreshToken, and returns the text after '='. For
        /// _refreshToken=r1;other=x the result is r1. An empty persisted value or no matching entry
        /// yields the empty string.
        /// </summary>
        private String GetPersistedRefreshToken()
        {
            String cognitoCredentialsToken = this.m_connectionContext.ResolveKey("_persist_credentialstoken");
            if (cognitoCredentialsToken.Length > 0)
            {
                string[] array = StringUtil.Wk(cognitoCredentialsToken, true, ';');
                foreach (string entry in array)
                {
                    string key = StringHelper.b(entry, 0, entry.IndexOf('='));
                    string value = StringHelper.e(entry, entry.IndexOf('=') + 1);
                    if (StringUtil.Nu(key, "_refreshToken"))
                    {
                        return value;
                    }
                }
            }
            return "";            
        }

        /// <summary>
        /// Only the targets AWSCognitoIdentityService.GetId and GetCredentialsForIdentity go to the
        /// cognito-identity host, after w(null). Every other target, such as InitiateAuth and
        /// RespondToAuthChallenge, goes to cognito-idp. In both cases the host is built from the
        /// resolved region, and the target name is sent as x-amz-target when non-empty.
        /// </summary>
        private HttpRequestHandler CreateJsonClientForIdentityProvider(String httpPost)
        {
            ResponseSettings oHttpReq = new ResponseSettings(this.m_oProperties, this.m_connectionContext.GetStore().GetTracer());
            oHttpReq.Pj("application/x-amz-json-1.1");

            String awsCognitoRegion = this.m_oProperties.pi("CognitoResolvedRegion");
            if (StringUtil.Nu(httpPost, "AWSCognitoIdentityService.GetId") || StringUtil.Nu(httpPost, "AWSCognitoIdentityService.GetCredentialsForIdentity"))
            {
                oHttpReq.w(null);
                oHttpReq.aY(StringUtil.lk("https://cognito-identity.{0}/", SigV4Signer.GetDnsSuffix(awsCognitoRegion)));
            }
            else
            {
                oHttpReq.aY(StringUtil.lk("https://cognito-idp.{0}/", SigV4Signer.GetDnsSuffix(awsCognitoRegion)));
            }

            if (!StringUtil.lS(httpPost))
            {
                oHttpReq.r("x-amz-target", httpPost);
            }

            HttpRequestHandler oClient = new HttpRequestHandler(oHttpReq);
            return oClient;
        }

        public string GetAccessKeyId()
        {
            String mT = this.accessKeyId;
            return mT;
        }
        
        public string GetSecretKey()
        {
            String mT = this.secretKey;
            return mT;
        }
        
        public string GetSessionToken()
        {
            String mT = this.sessionToken;
            return mT;
        }
        
        public string GetExpiration()
        {
            String mT = this.expirationTime;
            return mT;
        }
        
        public string GetAccessToken()
        {
            String mT = this.m_accessToken;
            return mT;
        }
        
        public string GetTokenExpiresIn()
        {
            String mT = this.m_expiresIn;
            return mT;
        }
        
        public string GetIdToken()
        {
            String mT = this.m_idToken;
            return mT;
        }
        
        public string GetRefreshToken()
        {
            String mT = this.m_refreshToken;
            return mT;
        }
        private readonly IConfigSource m_oProperties;
        /// <summary>
        /// Shared by every SRP step: A, B and intValue are checked or computed against it, and k is
        /// derived from it together with SrpGenerator.
        /// </summary>
        private static WJi SrpPrime = new WJi("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A93AD2CAFFFFFFFFFFFFFFFF", 16);
        private static WJi SrpGenerator = WJi.vm(0x0000000000000002L);
        private readonly ISettingsStore m_connectionContext;
        /// <summary>
        /// Set by ReadAuthenticationResult through Login or RefreshSession; the matching getters
        /// return null until that has run.
        /// </summary>
        private string m_accessToken;
        private string m_expiresIn;
        private string m_idToken;
        private string m_refreshToken;
        /// <summary>
        /// These four are set only by GetCredentials.
        /// </summary>
        private string accessKeyId;
        private string secretKey;
        private string sessionToken;
        private string expirationTime;
    }
}
