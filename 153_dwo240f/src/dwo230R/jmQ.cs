/*
 * Signs in to an Amazon Cognito user pool and exchanges the resulting id token for temporary AWS
 * credentials through a Cognito identity pool. The constructor copies the connection settings into
 * mData, which then holds every setting and the SRP challenge values that the private helpers
 * share. T authenticates by password or SRP and stores the tokens, and N renews them with a
 * persisted refresh token. A runs T, then GetId and GetCredentialsForIdentity, to fill the
 * credential fields; every call is built by CreateRequest.
 */
using System;
using System.Security.Cryptography;
using MelmeTro;

namespace dwo230R {
	internal class jmQ
	{
		private readonly RSBItem mData;
		private readonly sG mConnection;
		private string mAccessToken;
		private string mExpiresIn;
		private string mTokenId;
		private string mRefreshToken;
		private string mAccessKeyId;
		private string mSecretAccessKey;
		private string mSessionToken;
		private string mExpiration;

		public jmQ(sG oConnection) {
			mConnection = oConnection;
			mData = BIZ.g();
			Wa.E(mData, oConnection);
			mData.SetAttr("AwsUserPoolId", oConnection.OP("AwsUserPoolId"));
			mData.SetAttr("AwsUserPoolClientAppId", oConnection.OP("AwsUserPoolClientAppId"));
			mData.SetAttr("AwsUserPoolClientAppSecret", oConnection.OP("AwsUserPoolClientAppSecret"));
			mData.SetAttr("AwsIdentityPoolId", oConnection.OP("AwsIdentityPoolId"));
			mData.SetAttr("user", oConnection.OP("user"));
			mData.SetAttr("password", oConnection.OP("password"));
			mData.SetAttr("CognitoResolvedRegion", jmN.o(oConnection.OP("AwsCognitoRegion")));
			mData.SetAttr("authscheme", oConnection.OP(""));
			string userPoolId = mData.GetAttr("AwsUserPoolId");
			// The id must give at least two pieces from KK.mV on "_"; for "us-east-1_00000000" the
			// second piece, "00000000", is kept as UserPoolIdWithoutRegion for the SRP hashes.
			string[] userPoolRegion = KK.mV(userPoolId, true, "_");
			if (userPoolRegion.Length < 2)
			{
				throw new RSBException("Connection", "User Pool Id must match the following format region_id, for example us-east-1_00000000");
			}
			mData.SetAttr("UserPoolIdWithoutRegion", userPoolRegion[1]);
			mData.SetAttr("FormattedUserPoolId", KK.Ch("cognito-idp.{0}.amazonaws.com/{1}", mData.GetAttr("CognitoResolvedRegion"), userPoolId));
			string tksecret = mData.GetAttr("AwsUserPoolClientAppSecret");
			if (!KK.aG(tksecret))
			{
				// SECRET_HASH is an HMAC-SHA256 keyed by the client app secret over the user
				// followed by the client app id, encoded by KK.CG; it is computed only when a
				// secret is set and is reused by each InitiateAuth and challenge request.
				mData.SetAttr("SecretHashBase64Encoded", KK.CG(Wa.rn("HmacSHA256", KK.Ci(tksecret, "utf-8"), KK.Ci(mData.GetAttr("user") + mData.GetAttr("AwsUserPoolClientAppId"), "utf-8"))));
			}
		}
		public void T()
		{
			string password = mData.GetAttr("password");

			// SRP is used only when authscheme matches AwsCognitoSrp under KK.Rd; any other scheme
			// sends the plain password with USER_PASSWORD_AUTH.
			string @in = KK.Rd(mData.GetAttr("authscheme"), "AwsCognitoSrp") ? SrpAuthenticate() : LoginToken("USER_PASSWORD_AUTH", password);

			ParseAuthenticationResult(null, @in);
		}
		public void A()
		{
			// T must run first because GetId and GetCredentialsForIdentity both send mTokenId in
			// their Logins map.
			T();
			jQ req = CreateRequest("AWSCognitoIdentityService.GetCredentialsForIdentity");
			req.Q("{\"IdentityId\": \"" + GetIdentityId() + "\",\"Logins\":{\"" + mData.GetAttr("FormattedUserPoolId") + "\":\"" + mTokenId + "\"}}");
			string @in = new js().g(req);
			try
			{
				Nd nr = NewJSONParser(@in);
				nr.s("/json/Credentials/AccessKeyId");
				mAccessKeyId = nr.n();

				nr.s("/json/Credentials/SecretKey");
				mSecretAccessKey = nr.n();

				nr.s("/json/Credentials/SessionToken");
				mSessionToken = nr.n();

				nr.s("/json/Credentials/Expiration");
				mExpiration = nr.n();
			}
			catch (Tsm ex)
			{
				throw jml.o("500", KK.BG(ex), new object[0]);
			}
		}
		public void N()
		{
			// The refresh token comes from the _persist_credentialstoken setting; when none is
			// found, "" is still sent.
			String refreshToken = RefreshToken();

			Gs json = new Gs();
			json.I("/json/AuthFlow", "REFRESH_TOKEN_AUTH", GQ.x);
			json.I("/json/AuthParameters/REFRESH_TOKEN", refreshToken, GQ.x);

			string tksecret = mData.GetAttr("AwsUserPoolClientAppSecret");
			if (!KK.aG(tksecret))
			{
				json.I("/json/AuthParameters/SECRET_HASH", mData.GetAttr("SecretHashBase64Encoded"), GQ.x);
			}

			json.I("/json/ClientId", mData.GetAttr("AwsUserPoolClientAppId"), GQ.x);

			jQ req = CreateRequest("AWSCognitoIdentityProviderService.InitiateAuth");
			req.Q(json.ToString());

			ParseAuthenticationResult(refreshToken, new js().g(req));
		}
		private void ParseAuthenticationResult(string refreshToken, String response)
		{
			try
			{
				Nd nr = NewJSONParser(response);

				nr.s("/json/AuthenticationResult/AccessToken");
				mAccessToken = nr.n();

				nr.s("/json/AuthenticationResult/ExpiresIn");
				mExpiresIn = nr.n();

				nr.s("/json/AuthenticationResult/IdToken");
				mTokenId = nr.n();

				// A refresh token in the reply replaces the stored one; otherwise a non-empty
				// argument is kept, and when both are missing the previous field value stays.
				if (nr.n("/json/AuthenticationResult/RefreshToken"))
				{
					nr.s("/json/AuthenticationResult/RefreshToken");
					mRefreshToken = nr.n();
				}
				else if (!KK.aG(refreshToken))
				{
					mRefreshToken = refreshToken;
				}
			}
			catch (Tsm ex)
			{
				throw jml.o("500", KK.BG(ex), new object[0]);
			}
		}

		private string LoginToken(string authFlow, string password)
		{
			Gs json = new Gs();
			json.I("/json/AuthFlow", authFlow, GQ.x);
			json.I("/json/AuthParameters/USERNAME", mData.GetAttr("user"), GQ.x);

			if (KK.Rd(authFlow, "USER_PASSWORD_AUTH"))
			{
				json.I("/json/AuthParameters/PASSWORD", password, GQ.x);
			}
			else if (KK.Rd(authFlow, "USER_SRP_AUTH"))
			{
				// For USER_SRP_AUTH the password argument carries the hex public value A, not a
				// password.
				json.I("/json/AuthParameters/SRP_A", password, GQ.x);
			}

			string tksecret = mData.GetAttr("AwsUserPoolClientAppSecret");
			if (!KK.aG(tksecret))
			{
				json.I("/json/AuthParameters/SECRET_HASH", mData.GetAttr("SecretHashBase64Encoded"), GQ.x);
			}

			json.I("/json/ClientId", mData.GetAttr("AwsUserPoolClientAppId"), GQ.x);

			jQ req = CreateRequest("AWSCognitoIdentityProviderService.InitiateAuth");
			req.Q(json.ToString());

			string to = new js().g(req);
			return to;
		}
		private string SrpAuthenticate()
		{
			int RANDOM_LENGTH_IN_BITS = 128;

			// The secret a is built from 128 random bits; an A for which T(LargePrime) equals
			// jQj.dcr is refused, as the thrown message states, before anything is sent.
			jQj a = new jQj(1, Wa.br(RANDOM_LENGTH_IN_BITS)).T(LargePrime);

			jQj A = Generator.Y(a, LargePrime);

			if (A.T(LargePrime).Equals(jQj.dcr)) {
				throw new RSBException("500", "A % N cannot be zero");
			}

			// A is sent as base-16 text; the challenge reply fills SaltHex, SecretBlock, SRP_B,
			// UserIdForSrp and Username in mData, which the steps below read, so ParseChallenge
			// must come first.
			string in1 = LoginToken("USER_SRP_AUTH", A.QW(16));

			ParseChallenge(in1);

			// This one string is both signed into msg and sent as TIMESTAMP, so it is formatted
			// once.
			string strDate = dK.p().yn("ddd MMM d HH:mm:ss UTC yyyy");

			string secretBlock = mData.GetAttr("SecretBlock");

			byte[] key = GetPasswordAuthenticationKey(a, A);

			// The signed message is the pool id without region, the SRP user id, the secret block
			// through KK.Ck and the timestamp, joined by KK.RG in that order.
			byte[] msg = KK.RG(KK.Ci(mData.GetAttr("UserPoolIdWithoutRegion"), "utf-8"), KK.Ci(mData.GetAttr("UserIdForSrp"), "utf-8"), KK.Ck(secretBlock), KK.Ci(strDate, "utf-8"));

			byte[] exchange = Wa.rn("HmacSHA256", key, msg);

			Gs verification = new Gs();
			verification.I("/json/ClientId", mData.GetAttr("AwsUserPoolClientAppId"), GQ.x);
			verification.I("/json/ChallengeName", "PASSWORD_VERIFIER", GQ.x);
			verification.I("/json/ChallengeResponses/PASSWORD_CLAIM_SECRET_BLOCK", secretBlock, GQ.x);
			verification.I("/json/ChallengeResponses/PASSWORD_CLAIM_SIGNATURE", KK.CG(exchange), GQ.x);
			verification.I("/json/ChallengeResponses/TIMESTAMP", strDate, GQ.x);
			// USERNAME here is the value from the challenge reply, not the configured user
			// setting.
			verification.I("/json/ChallengeResponses/USERNAME", mData.GetAttr("Username"), GQ.x);
			if (!KK.aG(mData.GetAttr("SecretHashBase64Encoded")))
			{
				verification.I("/json/ChallengeResponses/SECRET_HASH", mData.GetAttr("SecretHashBase64Encoded"), GQ.x);
			}
			jQ ch = CreateRequest("AWSCognitoIdentityProviderService.RespondToAuthChallenge");

			ch.Q(verification.ToString());

			string @in = new js().g(ch);
			return @in;
		}

		/// <summary>
		/// Besides storing the challenge values, refuses a server B whose T(LargePrime) equals
		/// jQj.dcr.
		/// </summary>
		private void ParseChallenge(string o)
		{
			try
			{
				Nd nr = NewJSONParser(o);

				nr.s("/json/ChallengeParameters/SALT");
				mData.SetAttr("SaltHex", nr.n());

				nr.s("/json/ChallengeParameters/SECRET_BLOCK");
				mData.SetAttr("SecretBlock", nr.n());

				nr.s("/json/ChallengeParameters/SRP_B");
				mData.SetAttr("SRP_B", nr.n());
				jQj crazyNumber = new jQj(mData.GetAttr("SRP_B"), 16);

				if (crazyNumber.T(LargePrime).Equals(jQj.dcr))
				{
					throw new RSBException("500", "SRP error, B % N cannot be zero");
				}

				nr.s("/json/ChallengeParameters/USER_ID_FOR_SRP");
				mData.SetAttr("UserIdForSrp", nr.n());

				nr.s("/json/ChallengeParameters/USERNAME");
				mData.SetAttr("Username", nr.n());
			}
			catch (Tsm ex)
			{
				throw jml.o("500", KK.BG(ex), new object[0]);
			}
		}

		private string GetIdentityId()
		{
			try
			{
				jQ req = CreateRequest("AWSCognitoIdentityService.GetId");
				req.Q("{\"IdentityPoolId\": \"" + mData.GetAttr("AwsIdentityPoolId") + "\",\"Logins\":{\"" + mData.GetAttr("FormattedUserPoolId") + "\":\"" + mTokenId + "\"}}");
				string @in = new js().g(req);
				Nd nr = NewJSONParser(@in);
				nr.s("/json/IdentityId");
				string ret = nr.n();

				return ret;
			}
			catch (Exception ex)
			{
				throw jml.o("500", KK.BG(ex), new object[0]);
			}
		}

		/// <summary>
		/// u is a SHA-256 of A's and B's bytes and must not equal zero. x hashes the salt bytes
		/// with a SHA-256 of the pool id without region, the SRP user id, ':' and the password.
		/// multiplier hashes the bytes of LargePrime and Generator. S combines these with B and the
		/// secret a against LargePrime, and its bytes become the key material, salted with u's
		/// bytes.
		/// </summary>
		private byte[] GetPasswordAuthenticationKey(jQj a, jQj A)
		{
			jQj B = new jQj(mData.GetAttr("SRP_B"), 16);

			byte[] partialU = Wa.OQ("SHA256", KK.RG(A.o(), B.o()));
			jQj u = new jQj(1, partialU);

			if (u.Equals(jQj.dcr))
			{
				throw new RSBException("500", "Hash of A and B cannot be zero");
			}

			byte[] usernamePasswordHash = Wa.OQ("SHA256", KK.Ci(mData.GetAttr("UserPoolIdWithoutRegion") + mData.GetAttr("UserIdForSrp") + ":" + mData.GetAttr("password"), "utf-8"));

			jQj salt = new jQj(mData.GetAttr("SaltHex"), 16);

			byte[] prehkdfin = Wa.OQ("SHA256", KK.RG(salt.o(), usernamePasswordHash));
			jQj x = new jQj(1, prehkdfin);

			byte[] multiplierHash = Wa.OQ("SHA256", KK.RG(LargePrime.o(), Generator.o()));
			jQj multiplier = new jQj(1, multiplierHash);

			jQj S = B.W(multiplier.R(Generator.Y(x, LargePrime))).Y(a.I(u.R(x)), LargePrime).T(LargePrime);

			return DeriveKey(u.o(), S.o());
		}

		/// <summary>
		/// Follows the HKDF extract-then-expand pattern with HMAC-SHA256 and a fixed info string:
		/// prk is keyed by salt over ikm, then each block hashes the previous block, the info and a
		/// counter byte. With dkLen 16 and a 32-byte HMAC, one pass (i = 1) copies the first 16
		/// bytes and j reaches 16.
		/// </summary>
		private byte[] DeriveKey(byte[] salt, byte[] ikm)
		{
			int dkLen = 16;
			byte[] prk = Wa.rn("HmacSHA256", salt, ikm);
			byte[] ki = new byte[dkLen];

			byte[] t = new byte[0];
			int j = 0;
			for (byte i = 1; j < dkLen; i++)
			{
				t = Wa.rn("HmacSHA256", prk, KK.RG(t, KK.Ci("Caldera Derived Key", "utf-8"), new byte[] { i }));

				for (int k = 0; k < t.Length && j < dkLen; k++)
				{
					ki[j] = t[k];
					j++;
				}
			}

			return ki;
		}

		private Nd NewJSONParser(string strJSON)
		{
			Nd nr = new Nd();
			nr.v(true);
			nr.b("StringProcessingOptions=3");
			nr.t(strJSON);
			nr.v();

			return nr;
		}

		/// <summary>
		/// Splits the persisted block on ';' into name=value parts and returns what follows the
		/// first '=' of the part named _refreshToken, so "a=1;_refreshToken=xyz" gives "xyz";
		/// returns "" for an empty block or when no part matches.
		/// </summary>
		private string RefreshToken()
		{
			string refreshTokenBlock = mConnection.OP("_persist_credentialstoken");

			if (refreshTokenBlock.Length > 0)
			{
				String[] vparts = KK.mj(refreshTokenBlock, true, ';');
				foreach (String vpart in vparts)
				{
					String name = jNR.L(vpart, 0, vpart.IndexOf('='));
					String value = jNR.C(vpart, vpart.IndexOf('=') + 1);

					if (KK.Rd(name, "_refreshToken"))
					{
						return value;
					}
				}
			}

			return "";
		}

		private jQ CreateRequest(string awsService)
		{
			jO httpProps = new jO(mData, mConnection.Of());

			httpProps.VN("application/x-amz-json-1.1");

			// The two identity-service targets go to the cognito-identity endpoint with
			// httpProps.X given null; every other target goes to cognito-idp, and both use the
			// resolved Cognito region.
			if (KK.Rd(awsService, "AWSCognitoIdentityService.GetId") || KK.Rd(awsService, "AWSCognitoIdentityService.GetCredentialsForIdentity"))
			{
				httpProps.X(null);
				httpProps.FW(KK.Ch("https://cognito-identity.{0}.amazonaws.com/", mData.GetAttr("CognitoResolvedRegion")));
			}
			else
			{
				httpProps.FW(KK.Ch("https://cognito-idp.{0}.amazonaws.com/", mData.GetAttr("CognitoResolvedRegion")));
			}

			if (!KK.aG(awsService))
			{
				httpProps.C("x-amz-target", awsService);
			}

			jQ conn = new jQ(httpProps);
			return conn;
		}

		/// <summary>
		/// E, p, R and z return the credentials that A fills, and uT, uA, uN and uk return the
		/// tokens that T or N fill; each stays null until then.
		/// </summary>
		public string E()
		{
			string @in = mAccessKeyId;
			return @in;
		}
		public string p()
		{
			string @in = mSecretAccessKey;
			return @in;
		}
		public string R()
		{
			string @in = mSessionToken;
			return @in;
		}
		public string z()
		{
			string @in = mExpiration;
			return @in;
		}
		public string uT()
		{
			string @in = mAccessToken;
			return @in;
		}
		public string uA()
		{
			string @in = mExpiresIn;
			return @in;
		}
		public string uN()
		{
			string @in = mTokenId;
			return @in;
		}
		public string uk()
		{
			string @in = mRefreshToken;
			return @in;
		}

		/// <summary>
		/// The fixed SRP group, used to build A, to check A and B, and in the multiplier hash.
		/// </summary>
		private static jQj LargePrime = new jQj("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A93AD2CAFFFFFFFFFFFFFFFF", 16);
		private static jQj Generator = jQj.Q(2L);
	}
}
