/*
 * Signs a user in to an AWS Cognito user pool and can exchange the resulting id token for
 * temporary AWS credentials from a Cognito identity pool. The constructor copies connection
 * options into a private settings collection and derives the pool id pieces and the secret hash,
 * and every later step reads from that collection. Authenticate picks either the plain password
 * flow or SRP. For SRP, AuthenticateSrp sends A, ParseChallenge stores the server's challenge
 * values in settings, and ComputePasswordKey and DeriveKey turn them into the key that signs the
 * reply. FetchIdentityCredentials authenticates first, then calls GetId and
 * GetCredentialsForIdentity with the id token, and the getters expose the results.
 */
namespace DataProvider
{
	using System;
	/// <summary>
	/// Instances hold state: each Authenticate or RefreshAccessToken call overwrites the token
	/// fields, and each FetchIdentityCredentials call overwrites the credential fields.
	/// </summary>
	internal class CognitoAuthenticator
	{
		/// <summary>
		/// Private working set built by the constructor; ParseChallenge adds the SRP challenge
		/// values here, so the later SRP steps depend on it having run.
		/// </summary>
		private readonly AttributeCollection2 settings;

		private readonly IPropertyStore propertyStore;

		private string accessToken;

		private string expiresIn;

		private string idToken;

		/// <summary>
		/// Taken from the latest auth response, or carried over from the previous token when a
		/// response has no RefreshToken.
		/// </summary>
		private string refreshToken;

		private string accessKeyId;

		private string secretKey;

		private string sessionToken;

		private string expiration;

		/// <summary>
		/// SRP modulus N, used in every SRP calculation and in the checks on A and B.
		/// </summary>
		private static BigNumber Prime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74" + "020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374" + "FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE" + "386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598D" + "A48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED5" + "29077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E7" + "72C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497" + "CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521AB" + "DF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CD" + "B0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC" + "86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5" + "AB3143DB5BFCE0FD108E4B82D120A93AD2CAFFFFFFFFFFFFFFFF", 16);

		/// <summary>
		/// SRP generator g; ComputePasswordKey hashes it together with N to get the multiplier.
		/// </summary>
		private static BigNumber Generator = BigNumber.U(2L);

		/// <summary>
		/// Wraps the connection in a SettingsAccessor so that both constructors share one setup
		/// path.
		/// </summary>
		public CognitoAuthenticator(ConnectionContext connection) : this(new SettingsAccessor(connection))
		{
		}

		public CognitoAuthenticator(IPropertyStore store) : base()
		{
			this.propertyStore = store;
			this.settings = ReaderFactory.Create();
			ConnectionHelper.BuildConnectionProperties(this.settings, store.GetConnection());
			// The region is resolved once and stored as CognitoResolvedRegion, which CreateRequest
			// later turns into the endpoint host.
			string region = SigV4Signer.GetRegionDomain(this.propertyStore.GetOption("AwsCognitoRegion"));
			// Options are copied under the same keys that later methods pass to Lf, so renaming a
			// key here needs the same change at every reader.
			this.settings.XP("AwsUserPoolId", this.propertyStore.GetOption("AwsUserPoolId"));
			this.settings.XP("AwsUserPoolClientAppId", this.propertyStore.GetOption("AwsUserPoolClientAppId"));
			this.settings.XP("AwsUserPoolClientAppSecret", this.propertyStore.GetOption("AwsUserPoolClientAppSecret"));
			this.settings.XP("AwsIdentityPoolId", this.propertyStore.GetOption("AwsIdentityPoolId"));
			this.settings.XP("user", this.propertyStore.GetOption("user"));
			this.settings.XP("password", this.propertyStore.GetOption("password"));
			this.settings.XP("CognitoResolvedRegion", region);
			this.settings.XP("authscheme", this.propertyStore.GetOption(""));
			string userPoolId = this.settings.Lf("AwsUserPoolId");
			// The pool id must yield at least two parts when StringUtil.ti splits it on '_'.
			// parts[1] becomes UserPoolIdWithoutRegion, which both the SRP password hash and the
			// claim signature include.
			string[] parts = StringUtil.ti(userPoolId, true, "_");
			bool isValid = parts.Length >= 2;

			if (!isValid)
			{
				throw new DetailedException("Connection", "User Pool Id must match the following format region_id, for example us-east-1_00000000");
			}
			this.settings.XP("UserPoolIdWithoutRegion", parts[1]);
			// FormattedUserPoolId is the provider name used as the Logins key in both
			// identity-pool requests.
			this.settings.XP("FormattedUserPoolId", StringUtil.rb("cognito-idp.{0}/{1}", new string[] { SigV4Signer.GetRegionEndpoint(region), userPoolId }));
			string clientSecret = this.settings.Lf("AwsUserPoolClientAppSecret");
			// The secret hash is computed only when StringUtil.vO returns false for the client
			// secret; otherwise SecretHashBase64Encoded is never set.
			isValid = StringUtil.vO(clientSecret);
			if (!isValid)
			{
				// HMAC-SHA256 over the user name followed by the client app id, with the client
				// secret as the other input; StringUtil.IB encodes the result.
				this.settings.XP("SecretHashBase64Encoded", StringUtil.IB(ConnectionHelper.ComputeHmac("HmacSHA256", StringUtil.rk(clientSecret, "utf-8"), StringUtil.rk(string.Concat(this.settings.Lf("user"), this.settings.Lf("AwsUserPoolClientAppId")), "utf-8"))));
			}
		}

		/// <summary>
		/// Passes null as the previous refresh token, so a response without RefreshToken leaves the
		/// refreshToken field as it was.
		/// </summary>
		public void Authenticate()
		{
			string password = this.settings.Lf("password");
			// SRP is chosen when the setting read here matches AwsCognitoSrp under StringUtil.tA;
			// any other value uses USER_PASSWORD_AUTH, which sends the password itself.
			this.ParseAuthResult(null, (StringUtil.tA(this.settings.Lf(""), "AwsCognitoSrp") ? this.AuthenticateSrp() : this.InitiateAuth("USER_PASSWORD_AUTH", password)));
		}

		/// <summary>
		/// Always re-authenticates first because both identity calls need the idToken, so each call
		/// makes three requests, or four with SRP.
		/// </summary>
		public void FetchIdentityCredentials()
		{
			this.Authenticate();
			HttpRequest request = this.CreateRequest("AWSCognitoIdentityService.GetCredentialsForIdentity");
			// The body is built by concatenation: the IdentityId from GetId, then a Logins map
			// with FormattedUserPoolId as the key and the id token as the value.
			string[] bodyParts = new string[] { "{\"IdentityId\": \"", this.GetIdentityId(), "\",\"Logins\":{\"", this.settings.Lf("FormattedUserPoolId"), "\":\"", this.idToken, "\"}}" };
			request.SetBody(string.Concat(bodyParts));
			string response = (new ReplayListener()).ba(request);

			// Only an AbortException becomes a localized 500 error; other exceptions from parsing
			// propagate unchanged.
			try
			{
				JsonDocument json = this.ParseJson(response);
				json.l("/json/Credentials/AccessKeyId");
				this.accessKeyId = json.o();
				json.l("/json/Credentials/SecretKey");
				this.secretKey = json.o();
				json.l("/json/Credentials/SessionToken");
				this.sessionToken = json.o();
				json.l("/json/Credentials/Expiration");
				this.expiration = json.o();
			}
			catch (AbortException ex)
			{
				throw LocalizedErrors.CreateError("500", StringUtil.xB(ex), new object[0]);
			}
		}

		/// <summary>
		/// Sends the refresh token persisted in the connection options, not the refreshToken field;
		/// an empty result from GetPersistedRefreshToken is still sent.
		/// </summary>
		public void RefreshAccessToken()
		{
			string storedRefreshToken = this.GetPersistedRefreshToken();
			JsonBody body = new JsonBody();
			body.U("/json/AuthFlow", "REFRESH_TOKEN_AUTH", JsonNodeKind.c);
			body.U("/json/AuthParameters/REFRESH_TOKEN", storedRefreshToken, JsonNodeKind.c);
			bool noSecret = StringUtil.vO(this.settings.Lf("AwsUserPoolClientAppSecret"));
			if (!noSecret)
			{
				body.U("/json/AuthParameters/SECRET_HASH", this.settings.Lf("SecretHashBase64Encoded"), JsonNodeKind.c);
			}
			body.U("/json/ClientId", this.settings.Lf("AwsUserPoolClientAppId"), JsonNodeKind.c);
			HttpRequest request = this.CreateRequest("AWSCognitoIdentityProviderService.InitiateAuth");
			request.SetBody(body.ToString());
			// The stored token is passed on so that it is kept when the response carries no new
			// RefreshToken.
			this.ParseAuthResult(storedRefreshToken, (new ReplayListener()).ba(request));
		}

		/// <summary>
		/// AccessToken, ExpiresIn and IdToken are always read. RefreshToken is optional: without it
		/// the field takes previousRefreshToken when StringUtil.vO returns false for that value,
		/// and otherwise keeps its earlier value.
		/// </summary>
		private void ParseAuthResult(string previousRefreshToken, string response)
		{
			try
			{
				JsonDocument json = this.ParseJson(response);
				json.l("/json/AuthenticationResult/AccessToken");
				this.accessToken = json.o();
				json.l("/json/AuthenticationResult/ExpiresIn");
				this.expiresIn = json.o();
				json.l("/json/AuthenticationResult/IdToken");
				this.idToken = json.o();
				bool noRefreshToken = !json.r("/json/AuthenticationResult/RefreshToken");
				if (!noRefreshToken)
				{
					json.l("/json/AuthenticationResult/RefreshToken");
					this.refreshToken = json.o();
				}
				else
				{
					noRefreshToken = StringUtil.vO(previousRefreshToken);
					if (!noRefreshToken)
					{
						this.refreshToken = previousRefreshToken;
					}
				}
			}
			catch (AbortException ex)
			{
				throw LocalizedErrors.CreateError("500", StringUtil.xB(ex), new object[0]);
			}
		}

		/// <summary>
		/// The meaning of secret depends on authFlow: it is the password for USER_PASSWORD_AUTH and
		/// the hex A value for USER_SRP_AUTH, and it is not sent for any other flow. Returns the
		/// raw response text for the caller to parse.
		/// </summary>
		private string InitiateAuth(string authFlow, string secret)
		{
			JsonBody body = new JsonBody();
			body.U("/json/AuthFlow", authFlow, JsonNodeKind.c);
			body.U("/json/AuthParameters/USERNAME", this.settings.Lf("user"), JsonNodeKind.c);
			bool isOther = !StringUtil.tA(authFlow, "USER_PASSWORD_AUTH");
			if (!isOther)
			{
				body.U("/json/AuthParameters/PASSWORD", secret, JsonNodeKind.c);
			}
			else
			{
				isOther = !StringUtil.tA(authFlow, "USER_SRP_AUTH");
				if (!isOther)
				{
					body.U("/json/AuthParameters/SRP_A", secret, JsonNodeKind.c);
				}
			}
			// Uses the same client-secret test as the constructor, so SECRET_HASH is added exactly
			// when the hash was computed.
			isOther = StringUtil.vO(this.settings.Lf("AwsUserPoolClientAppSecret"));
			if (!isOther)
			{
				body.U("/json/AuthParameters/SECRET_HASH", this.settings.Lf("SecretHashBase64Encoded"), JsonNodeKind.c);
			}
			body.U("/json/ClientId", this.settings.Lf("AwsUserPoolClientAppId"), JsonNodeKind.c);
			HttpRequest request = this.CreateRequest("AWSCognitoIdentityProviderService.InitiateAuth");
			request.SetBody(body.ToString());
			string response = (new ReplayListener()).ba(request);
			return response;
		}

		/// <summary>
		/// Runs both SRP round trips: USER_SRP_AUTH with A, then RespondToAuthChallenge with the
		/// PASSWORD_VERIFIER claim. It returns the second response, which Authenticate parses as
		/// the auth result.
		/// </summary>
		private string AuthenticateSrp()
		{
			int size = 128;
			// a is 128 random bytes read as a positive number (sign 1) and brought into N's range.
			BigNumber smallA = (new BigNumber(1, ConnectionHelper.GenerateRandomBytes(size))).E(CognitoAuthenticator.Prime);
			BigNumber largeA = CognitoAuthenticator.Generator.v(smallA, CognitoAuthenticator.Prime);
			// Rejects an A that is zero modulo N; the comparison is against BigNumber.dqb, as the
			// error message states.
			bool isValid = !largeA.E(CognitoAuthenticator.Prime).Equals(BigNumber.dqb);
			if (!isValid)
			{
				throw new DetailedException("500", "A % N cannot be zero");
			}
			// A goes to the service as a hex string (radix 16).
			string challenge = this.InitiateAuth("USER_SRP_AUTH", largeA.to(16));
			// ParseChallenge must run before ComputePasswordKey and the reads below, because it
			// stores SRP_B, SaltHex, SecretBlock, UserIdForSrp and Username in settings.
			this.ParseChallenge(challenge);
			// Pattern: abbreviated day and month names, unpadded day of month, 24-hour time, a
			// literal UTC and a four-digit year. The same string is both signed and sent as
			// TIMESTAMP.
			string timestamp = DateTimeParser.j().eJ("ddd MMM d HH:mm:ss UTC yyyy");
			string secretBlock = this.settings.Lf("SecretBlock");
			byte[] passwordKey = this.ComputePasswordKey(smallA, largeA);
			string algorithm = "HmacSHA256";
			// The signed message is the pool id without region, UserIdForSrp, the secret block as
			// converted by StringUtil.Iq, and the timestamp, in that order; changing the order
			// changes the signature.
			byte[][] messageParts = new byte[4][];
			messageParts[0] = StringUtil.rk(this.settings.Lf("UserPoolIdWithoutRegion"), "utf-8");
			messageParts[1] = StringUtil.rk(this.settings.Lf("UserIdForSrp"), "utf-8");
			messageParts[2] = StringUtil.Iq(secretBlock);
			messageParts[3] = StringUtil.rk(timestamp, "utf-8");
			byte[] signature = ConnectionHelper.ComputeHmac(algorithm, passwordKey, StringUtil.SO(messageParts));
			JsonBody body = new JsonBody();
			body.U("/json/ClientId", this.settings.Lf("AwsUserPoolClientAppId"), JsonNodeKind.c);
			body.U("/json/ChallengeName", "PASSWORD_VERIFIER", JsonNodeKind.c);
			body.U("/json/ChallengeResponses/PASSWORD_CLAIM_SECRET_BLOCK", secretBlock, JsonNodeKind.c);
			body.U("/json/ChallengeResponses/PASSWORD_CLAIM_SIGNATURE", StringUtil.IB(signature), JsonNodeKind.c);
			body.U("/json/ChallengeResponses/TIMESTAMP", timestamp, JsonNodeKind.c);
			// USERNAME comes from the challenge's USERNAME, not from the configured user.
			body.U("/json/ChallengeResponses/USERNAME", this.settings.Lf("Username"), JsonNodeKind.c);
			// Here the test is on SecretHashBase64Encoded itself, which the constructor sets only
			// when the client-secret test passes.
			isValid = StringUtil.vO(this.settings.Lf("SecretHashBase64Encoded"));
			if (!isValid)
			{
				body.U("/json/ChallengeResponses/SECRET_HASH", this.settings.Lf("SecretHashBase64Encoded"), JsonNodeKind.c);
			}
			HttpRequest request = this.CreateRequest("AWSCognitoIdentityProviderService.RespondToAuthChallenge");
			request.SetBody(body.ToString());
			string response = (new ReplayListener()).ba(request);
			return response;
		}

		/// <summary>
		/// Copies the challenge values into settings for the later SRP steps and rejects a B that
		/// is zero modulo N before any key is derived.
		/// </summary>
		private void ParseChallenge(string response)
		{
			try
			{
				JsonDocument json = this.ParseJson(response);
				json.l("/json/ChallengeParameters/SALT");
				this.settings.XP("SaltHex", json.o());
				json.l("/json/ChallengeParameters/SECRET_BLOCK");
				this.settings.XP("SecretBlock", json.o());
				json.l("/json/ChallengeParameters/SRP_B");
				this.settings.XP("SRP_B", json.o());
				BigNumber largeB = new BigNumber(this.settings.Lf("SRP_B"), 16);
				bool isValid = !largeB.E(CognitoAuthenticator.Prime).Equals(BigNumber.dqb);
				if (!isValid)
				{
					throw new DetailedException("500", "SRP error, B % N cannot be zero");
				}
				json.l("/json/ChallengeParameters/USER_ID_FOR_SRP");
				this.settings.XP("UserIdForSrp", json.o());
				json.l("/json/ChallengeParameters/USERNAME");
				this.settings.XP("Username", json.o());
			}
			catch (AbortException ex)
			{
				throw LocalizedErrors.CreateError("500", StringUtil.xB(ex), new object[0]);
			}
		}

		/// <summary>
		/// Unlike the other parsers, this one turns any exception, including request failures, into
		/// a localized 500 error.
		/// </summary>
		private string GetIdentityId()
		{
			string identityId;
			try
			{
				HttpRequest request = this.CreateRequest("AWSCognitoIdentityService.GetId");
				string[] bodyParts = new string[] { "{\"IdentityPoolId\": \"", this.settings.Lf("AwsIdentityPoolId"), "\",\"Logins\":{\"", this.settings.Lf("FormattedUserPoolId"), "\":\"", this.idToken, "\"}}" };
				request.SetBody(string.Concat(bodyParts));
				string response = (new ReplayListener()).ba(request);
				JsonDocument json = this.ParseJson(response);
				json.l("/json/IdentityId");
				identityId = json.o();
			}
			catch (Exception exception)
			{
				throw LocalizedErrors.CreateError("500", StringUtil.xB(exception), new object[0]);
			}
			return identityId;
		}

		/// <summary>
		/// Derives the client key from three values. The scrambler u is SHA-256 of A's bytes then
		/// B's. The private value x is SHA-256 of the salt and of a SHA-256 over the pool id
		/// without region, UserIdForSrp, ':' and the password. The multiplier k is SHA-256 of N
		/// then g.
		/// </summary>
		private byte[] ComputePasswordKey(BigNumber smallA, BigNumber largeA)
		{
			BigNumber largeB = new BigNumber(this.settings.Lf("SRP_B"), 16);
			byte[] scramblerHash = ConnectionHelper.ComputeHash("SHA256", StringUtil.SO(new byte[][] { largeA.E(), largeB.E() }));
			BigNumber scrambler = new BigNumber(1, scramblerHash);
			// A zero scrambler is rejected, checked against BigNumber.dqb as in the checks on A
			// and B.
			bool isValid = !scrambler.Equals(BigNumber.dqb);
			if (!isValid)
			{
				throw new DetailedException("500", "Hash of A and B cannot be zero");
			}
			// The inner hash input is one concatenated string: pool 00000000, user id u1 and
			// password pw give 00000000u1:pw, which is passed to StringUtil.rk with utf-8.
			byte[] userHash = ConnectionHelper.ComputeHash("SHA256", StringUtil.rk(string.Concat(new string[] { this.settings.Lf("UserPoolIdWithoutRegion"), this.settings.Lf("UserIdForSrp"), ":", this.settings.Lf("password") }), "utf-8"));
			BigNumber salt = new BigNumber(this.settings.Lf("SaltHex"), 16);
			string algorithm = "SHA256";
			byte[][] saltedParts = new byte[2][];
			saltedParts[0] = salt.E();
			saltedParts[1] = userHash;
			BigNumber privateKey = new BigNumber(1, ConnectionHelper.ComputeHash(algorithm, StringUtil.SO(saltedParts)));
			byte[] multiplierHash = ConnectionHelper.ComputeHash("SHA256", StringUtil.SO(new byte[][] { CognitoAuthenticator.Prime.E(), CognitoAuthenticator.Generator.E() }));
			BigNumber multiplier = new BigNumber(1, multiplierHash);
			// Combines B, k, g raised with x, a, u and N into the SRP shared secret, which
			// DeriveKey then uses together with u's bytes.
			BigNumber sharedSecret = largeB.C(multiplier.g(CognitoAuthenticator.Generator.v(privateKey, CognitoAuthenticator.Prime))).v(smallA.r(scrambler.g(privateKey)), CognitoAuthenticator.Prime).E(CognitoAuthenticator.Prime);
			byte[] key = this.DeriveKey(scrambler.E(), sharedSecret.E());
			return key;
		}

		/// <summary>
		/// HKDF-style derivation with HMAC-SHA256: the first HMAC mixes salt and inputKey into a
		/// pseudo-random key. Each block then chains the previous block, the info text and a
		/// one-byte counter until 16 bytes are filled.
		/// </summary>
		private byte[] DeriveKey(byte[] salt, byte[] inputKey)
		{
			// One HMAC-SHA256 block is 32 bytes, so with length 16 the loop runs once with counter
			// 1 and keeps the first 16 bytes. The first input is only the info text plus the
			// counter, because block starts empty.
			int length = 16;
			byte[] pseudoRandomKey = ConnectionHelper.ComputeHmac("HmacSHA256", salt, inputKey);
			byte[] result = new byte[length];
			byte[] block = new byte[0];
			int written = 0;
			byte counter = 1;
			while (written < length)
			{
				string algorithm = "HmacSHA256";
				byte[][] blockParts = new byte[3][];
				blockParts[0] = block;
				blockParts[1] = StringUtil.rk("Caldera Derived Key", "utf-8");
				blockParts[2] = new byte[] { counter };
				block = ConnectionHelper.ComputeHmac(algorithm, pseudoRandomKey, StringUtil.SO(blockParts));
				for (int i = 0; i < block.Length && written < length; i++)
				{
					result[written] = block[i];
					written++;
				}
				counter++;
			}
			return result;
		}

		/// <summary>
		/// Every Cognito response in this class goes through this one parser setup, so a change
		/// here affects all of them.
		/// </summary>
		private JsonDocument ParseJson(string text)
		{
			JsonDocument json = new JsonDocument();
			json.p(true);
			json.C("StringProcessingOptions=3");
			json.m(text);
			json.H();
			return json;
		}

		/// <summary>
		/// Treats the persisted option as ';'-separated key=value entries split at the first '='
		/// and returns the value of the first _refreshToken entry, so a=1;_refreshToken=xyz gives
		/// xyz. Returns an empty string when the option is empty or has no such entry.
		/// </summary>
		private string GetPersistedRefreshToken()
		{
			string persisted = this.propertyStore.GetOption("_persist_credentialstoken");
			bool isEmpty = persisted.Length <= 0;
			if (!isEmpty)
			{
				string[] entries = StringUtil.tQ(persisted, true, ';');
				foreach (string entry in entries)
				{
					string key = StringSlicer.g(entry, 0, entry.IndexOf('='));
					string value = StringSlicer.j(entry, entry.IndexOf('=') + 1);
					if (StringUtil.tA(key, "_refreshToken"))
					{
						return value;
					}
				}
			}
			return "";
		}

		/// <summary>
		/// GetId and GetCredentialsForIdentity go to the cognito-identity host with authorization
		/// cleared, and every other target goes to cognito-idp. The x-amz-target header is added
		/// only when StringUtil.vO returns false for target.
		/// </summary>
		private HttpRequest CreateRequest(string target)
		{
			HttpRequest2 request = new HttpRequest2(this.settings, this.propertyStore.GetConnection().GetEventLog());
			request.SetContentType("application/x-amz-json-1.1");
			string region = this.settings.Lf("CognitoResolvedRegion");
			bool isProvider = !StringUtil.tA(target, "AWSCognitoIdentityService.GetId") && !StringUtil.tA(target, "AWSCognitoIdentityService.GetCredentialsForIdentity");
			if (!isProvider)
			{
				request.SetAuthorization(null);
				request.SetUrl(StringUtil.rb("https://cognito-identity.{0}/", new string[] { SigV4Signer.GetRegionEndpoint(region) }));
			}
			else
			{
				request.SetUrl(StringUtil.rb("https://cognito-idp.{0}/", new string[] { SigV4Signer.GetRegionEndpoint(region) }));
			}
			isProvider = StringUtil.vO(target);
			if (!isProvider)
			{
				request.SetHeader("x-amz-target", target);
			}
			HttpRequest httpRequest = new HttpRequest(request);
			return httpRequest;
		}

		/// <summary>
		/// These four credential values stay null until FetchIdentityCredentials succeeds.
		/// </summary>
		public string GetAccessKeyId()
		{
			return this.accessKeyId;
		}

		public string GetSecretKey()
		{
			return this.secretKey;
		}

		public string GetSessionToken()
		{
			return this.sessionToken;
		}

		public string GetExpiration()
		{
			return this.expiration;
		}

		/// <summary>
		/// The token getters stay null until Authenticate or RefreshAccessToken succeeds;
		/// GetRefreshToken can remain null if neither the response nor a previous token supplied
		/// one.
		/// </summary>
		public string GetAccessToken()
		{
			return this.accessToken;
		}

		public string GetExpiresIn()
		{
			return this.expiresIn;
		}

		public string GetIdToken()
		{
			return this.idToken;
		}

		public string GetRefreshToken()
		{
			return this.refreshToken;
		}
	}
}
