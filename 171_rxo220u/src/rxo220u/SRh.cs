using System;

namespace rxo220u
{
	/// <summary>
	/// AWS Cognito helper used in identity provider authentication.
	/// </summary>
	internal class SRh
	{
		private readonly cOA properties;

		private readonly tB conn;

		private string accessToken = null;

		private string expiresIn = null;

		private string idToken = null;

		private string refreshToken = null;

		private string accessKeyId;

		private string secretAccessKey;

		private string sessionToken;

		private string expiration;

		public SRh(tB conn)
		{
			this.conn = conn;
			properties = JlO.l();
			IV.f(properties, conn);
			properties.NI("AwsUserPoolId", conn.DJ("AwsUserPoolId"));
			properties.NI("AwsUserPoolClientAppId", conn.DJ("AwsUserPoolClientAppId"));
			properties.NI("AwsUserPoolClientAppSecret", conn.DJ("AwsUserPoolClientAppSecret"));
			properties.NI("AwsIdentityPoolId", conn.DJ("AwsIdentityPoolId"));
			properties.NI("user", conn.DJ("user"));
			properties.NI("password", conn.DJ("password"));
			properties.NI("CognitoResolvedRegion", SRV.h(conn.DJ("AwsCognitoRegion")));
			properties.NI("authscheme", conn.DJ("authscheme"));

			// Stores parsed user pool id & if a user pool client app secret is supplied, stores SecretHashBase64Encoded
			// SecretHashBase64Encoded is reused by the later requests, to avoid recalculating it as the algorithm is the same every time.
			string userPoolId = properties.MH("AwsUserPoolId");
			String[] parsedUserPoolId = pO.fg(userPoolId, true, "_");
			if (parsedUserPoolId.Length < 2)
			{
				throw new Af("Connection", "User Pool Id must match the following format region_id, for example us-east-1_00000000");
			}
			properties.NI("UserPoolIdWithoutRegion", parsedUserPoolId[1]);
			properties.NI("FormattedUserPoolId", String.Format("cognito-idp.{0}.amazonaws.com/{1}", properties.MH("CognitoResolvedRegion"), userPoolId));

			string clientAppSecret = properties.MH("AwsUserPoolClientAppSecret");
			if (!pO.YF(clientAppSecret))
			{
				properties.NI("SecretHashBase64Encoded", pO.FY(IV.m("HmacSHA256", (pO.rL(clientAppSecret, "utf-8")), pO.rL(properties.MH("user") + properties.MH("AwsUserPoolClientAppId"), "utf-8"))));
			}
		}

		public void G()
		{
			string pw = properties.MH("password");
			String responseUserAuth = pO.QN(properties.MH("authscheme"), "AwsCognitoSrp") ? SrpAuthenticate() : InitiateAuth("USER_PASSWORD_AUTH", pw);
			ParseAuthenticationResult(null, responseUserAuth);
		}

		public void S()
		{
			G();
			ct accountHttpreq = CreateRequest("AWSCognitoIdentityService.GetCredentialsForIdentity");
			ct awsHttpReq = accountHttpreq;
			awsHttpReq.f("{\"IdentityId\": \"" + GetIdentityId() + "\",\"Logins\":{\"" + properties.MH("FormattedUserPoolId") + "\":\"" + idToken + "\"}}");
			string response = new SW().X(accountHttpreq);
			try
			{
				cB processor = ParseJson(response);
				processor.n("/json/Credentials/AccessKeyId");
				accessKeyId = processor.g();
				processor.n("/json/Credentials/SecretKey");
				secretAccessKey = processor.g();
				processor.n("/json/Credentials/SessionToken");
				sessionToken = processor.g();
				processor.n("/json/Credentials/Expiration");
				expiration = processor.g();
			}
			catch (AtZ e)
			{
				throw SRl.m("500", pO.Fh(e));
			}
		}

		public void T()
		{
			string refreshToken = GetStoredRefreshToken();
			Wd jsonObject = new Wd();
			jsonObject.f("/json/AuthFlow", "REFRESH_TOKEN_AUTH", SG.N);
			jsonObject.f("/json/AuthParameters/REFRESH_TOKEN", refreshToken, SG.N);
			if (!pO.YF(properties.MH("AwsUserPoolClientAppSecret")))
			{
				jsonObject.f("/json/AuthParameters/SECRET_HASH", properties.MH("SecretHashBase64Encoded"), SG.N);
			}
			jsonObject.f("/json/ClientId", properties.MH("AwsUserPoolClientAppId"), SG.N);

			ct Http = CreateRequest("AWSCognitoIdentityProviderService.InitiateAuth");
			Http.f(jsonObject.ToString());

			ParseAuthenticationResult(refreshToken, new SW().X(Http));
		}

		private void ParseAuthenticationResult(string refreshToken, string responseAuthentication)
		{
			try
			{
				cB processor = ParseJson(responseAuthentication);
				processor.n("/json/AuthenticationResult/AccessToken");
				accessToken = processor.g();
				processor.n("/json/AuthenticationResult/ExpiresIn");
				expiresIn = processor.g();
				processor.n("/json/AuthenticationResult/IdToken");
				idToken = processor.g();
				if (processor.v("/json/AuthenticationResult/RefreshToken"))
				{
					processor.n("/json/AuthenticationResult/RefreshToken");
					this.refreshToken = processor.g();
				}
				else if (!pO.YF(refreshToken))
				{
					this.refreshToken = refreshToken;
				}
			}
			catch (AtZ e)
			{
				throw SRl.m("500", pO.Fh(e));
			}
		}

		private string InitiateAuth(string AUTH_FLOW, string secretParameter)
		{
			Wd jsonObject = new Wd();
			jsonObject.f("/json/AuthFlow", AUTH_FLOW, SG.N);
			jsonObject.f("/json/AuthParameters/USERNAME", properties.MH("user"), SG.N);
			if (pO.QN(AUTH_FLOW, "USER_PASSWORD_AUTH"))
			{
				jsonObject.f("/json/AuthParameters/PASSWORD", secretParameter, SG.N);
			}
			else if (pO.QN(AUTH_FLOW, "USER_SRP_AUTH"))
			{
				jsonObject.f("/json/AuthParameters/SRP_A", secretParameter, SG.N);
			}
			if (!pO.YF(properties.MH("AwsUserPoolClientAppSecret")))
			{
				jsonObject.f("/json/AuthParameters/SECRET_HASH", properties.MH("SecretHashBase64Encoded"), SG.N);
			}
			jsonObject.f("/json/ClientId", properties.MH("AwsUserPoolClientAppId"), SG.N);


			ct Http = CreateRequest("AWSCognitoIdentityProviderService.InitiateAuth");
			Http.f(jsonObject.ToString());
			string responseUserAuth = new SW().X(Http);
			return responseUserAuth;
		}

		private string SrpAuthenticate()
		{
			int bits = 128;
			cZl a = new cZl(1, IV.Bf(bits)).G(SRh.SrpModulus);
			cZl A = SRh.SrpGenerator.S(a, SRh.SrpModulus);
			if (A.G(SRh.SrpModulus).Equals(cZl.H))
			{
				throw new Af("500", "A % N cannot be zero");
			}
			string awsSrpResponseUserAuth = InitiateAuth("USER_SRP_AUTH", A.z(16));
			ParseSrpChallenge(awsSrpResponseUserAuth);

			String date = AG.x().sc("ddd MMM d HH:mm:ss UTC yyyy");
			String secretBlock = properties.MH("SecretBlock");

			byte[] hkdf = ComputeHkdfKey(a, A);
			byte[] signatureInput = pO.WL(pO.rL(properties.MH("UserPoolIdWithoutRegion"), "utf-8"), pO.rL(properties.MH("UserIdForSrp"), "utf-8"), pO.FC(secretBlock), pO.rL(date, "utf-8"));
			byte[] signature = IV.m("HmacSHA256", hkdf, signatureInput);

			Wd jsonObject = new Wd();
			jsonObject.f("/json/ClientId", properties.MH("AwsUserPoolClientAppId"), SG.N);
			jsonObject.f("/json/ChallengeName", "PASSWORD_VERIFIER", SG.N);
			jsonObject.f("/json/ChallengeResponses/PASSWORD_CLAIM_SECRET_BLOCK", secretBlock, SG.N);
			jsonObject.f("/json/ChallengeResponses/PASSWORD_CLAIM_SIGNATURE", pO.FY(signature), SG.N);
			jsonObject.f("/json/ChallengeResponses/TIMESTAMP", date, SG.N);
			jsonObject.f("/json/ChallengeResponses/USERNAME", properties.MH("Username"), SG.N);
			if (!pO.YF(properties.MH("SecretHashBase64Encoded")))
			{
				jsonObject.f("/json/ChallengeResponses/SECRET_HASH", properties.MH("SecretHashBase64Encoded"), SG.N);
			}
			ct Http = CreateRequest("AWSCognitoIdentityProviderService.RespondToAuthChallenge");
			Http.f(jsonObject.ToString());
			string awsChallengeResponse = new SW().X(Http);
			return awsChallengeResponse;
		}

		private void ParseSrpChallenge(string responseUserAuth)
		{
			try
			{
				cB processor = ParseJson(responseUserAuth);
				processor.n("/json/ChallengeParameters/SALT");
				properties.NI("SaltHex", processor.g());
				processor.n("/json/ChallengeParameters/SECRET_BLOCK");
				properties.NI("SecretBlock", processor.g());
				processor.n("/json/ChallengeParameters/SRP_B");
				properties.NI("SRP_B", processor.g());
				cZl srpB = new cZl(properties.MH("SRP_B"), 16);
				if (srpB.G(SRh.SrpModulus).Equals(cZl.H))
				{
					throw new Af("500", "SRP error, B % N cannot be zero");
				}
				processor.n("/json/ChallengeParameters/USER_ID_FOR_SRP");
				properties.NI("UserIdForSrp", processor.g());
				processor.n("/json/ChallengeParameters/USERNAME");
				properties.NI("Username", processor.g());

			}
			catch (AtZ e)
			{
				throw SRl.m("500", pO.Fh(e));
			}
		}

		private string GetIdentityId()
		{
			try
			{
				ct awsChallengeResponse = CreateRequest("AWSCognitoIdentityService.GetId");
				ct awsHttpReq = awsChallengeResponse;
				awsHttpReq.f("{\"IdentityPoolId\": \"" + properties.MH("AwsIdentityPoolId") + "\",\"Logins\":{\"" + properties.MH("FormattedUserPoolId") + "\":\"" + idToken + "\"}}");
				string responseIdentityId = new SW().X(awsChallengeResponse);
				cB processor = ParseJson(responseIdentityId);
				processor.n("/json/IdentityId");
				return processor.g();
			}
			catch (System.Exception e)
			{
				throw SRl.m("500", pO.Fh(e));
			}
		}

		private byte[] ComputeHkdfKey(cZl a, cZl A)
		{
			cZl B = new cZl(properties.MH("SRP_B"), 16);
			byte[] uHex = IV.me("SHA256", pO.WL(A.w(), B.w()));
			cZl u = new cZl(1, uHex);
			if (u.Equals(cZl.H))
			{
				throw new Af("500", "Hash of A and B cannot be zero");
			}

			byte[] userIdForSrpAndPasswordHex = IV.me("SHA256", pO.rL(properties.MH("UserPoolIdWithoutRegion") + properties.MH("UserIdForSrp") + ":" + properties.MH("password"), "utf-8"));
			cZl salt = new cZl(properties.MH("SaltHex"), 16);
			byte[] xHex = IV.me("SHA256", pO.WL(salt.w(), userIdForSrpAndPasswordHex));
			cZl x = new cZl(1, xHex);
			byte[] constantHex = IV.me("SHA256", pO.WL(SRh.SrpModulus.w(), SRh.SrpGenerator.w()));
			cZl k = new cZl(1, constantHex);
			cZl s = B.U(k.K(SRh.SrpGenerator.S(x, SRh.SrpModulus))).S(a.b(u.K(x)), SRh.SrpModulus).G(SRh.SrpModulus);
			byte[] hkdf = DeriveKey(u.w(), s.w());

			return hkdf;
		}

		private byte[] DeriveKey(byte[] ikm, byte[] salt)
		{
			int hashOutputBytes = 16;

			byte[] hmacPseudoRandomKey = IV.m("HmacSHA256", ikm, salt);
			byte[] okm = new byte[hashOutputBytes];
			byte[] cariable = new byte[0];
			int availableOkm = 0;
			byte counter = 1;
			while (availableOkm < hashOutputBytes)
			{
				cariable = IV.m("HmacSHA256", hmacPseudoRandomKey, pO.WL(cariable, pO.rL("Caldera Derived Key", "utf-8"), new byte[] { counter }));
				int remainingBytes = cariable.Length;
				for (int index = 0; remainingBytes > 0 && availableOkm < hashOutputBytes; ++index, ++availableOkm, --remainingBytes)
				{
					okm[availableOkm] = cariable[index];
				}
				++counter;
			}
			return okm;
		}

		private cB ParseJson(string response)
		{
			cB processor = new cB();
			processor.b(true);
			processor.t("StringProcessingOptions=3");
			processor.A(response);
			processor.V();
			return processor;
		}

		private string GetStoredRefreshToken()
		{
			string persistedToken = conn.DJ("_persist_credentialstoken");
			if (persistedToken.Length > 0)
			{
				String[] parameters = pO.fV(persistedToken, true, ';');
				foreach (string param in parameters)
				{
					String key = param.Substring(0, (param.IndexOf('=')) - (0));
					String val = param.Substring(param.IndexOf('=') + 1);
					if (pO.QN(key, "_refreshToken"))
					{
						return val;
					}
				}
			}
			return "";
		}

		private ct CreateRequest(string target)
		{
			SB httpProps = new SB(properties);
			ct aws;

			// Entity
			httpProps.dW("application/x-amz-json-1.1");


			// URI
			if (pO.QN(target, "AWSCognitoIdentityService.GetId") || pO.QN(target, "AWSCognitoIdentityService.GetCredentialsForIdentity"))
			{
				httpProps.dI(null);
				httpProps.lx(String.Format("https://cognito-identity.{0}.amazonaws.com/", properties.MH("CognitoResolvedRegion")));
			}
			else
			{
				httpProps.lx(String.Format("https://cognito-idp.{0}.amazonaws.com/", properties.MH("CognitoResolvedRegion")));
			}

			// AWS Target
			if (!pO.YF(target))
			{
				httpProps.q("x-amz-target", target);
			}

			aws = new ct(httpProps);

			return aws;
		}

		// Getters
		public string C()
		{
			return accessKeyId;
		}

		public string R()
		{
			return secretAccessKey;
		}

		public string b()
		{
			return sessionToken;
		}
		public string p()
		{
			return expiration;
		}

		public string h()
		{
			return accessToken;
		}

		public string x()
		{
			return expiresIn;
		}

		public string j()
		{
			return idToken;
		}

		public string WG()
		{
			return refreshToken;
		}

		private static cZl SrpModulus = new cZl("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A93AD2CAFFFFFFFFFFFFFFFF", 16);
		private static cZl SrpGenerator = cZl.i(2L);
	}

}
