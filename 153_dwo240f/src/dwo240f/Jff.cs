using System;
using MelmeTro;

namespace dwo240f
{
	/// <summary>
	/// The JWT class is used to generate JWT assertions for "Oauth JWT" grants.  This class supports the HS256,
	/// HS384, HS512, RS256, RS384, RS512, ES256, ES384, and ES512 signature algorithms.
	/// </summary>
	internal partial class Jff
	{
		private JfC config;

		private static string[] signList = { "HS256", "HS384", "HS512", "RS256", "RS384", "RS512", "ES256", "ES384", "ES512" };

		private Jff(JfC config)
		{
			this.config = config;
		}


		/// <summary>
		/// Generates a new JWT assertion with a signature.  The object returned is a string containing the encoded JWT.
		/// </summary>
		/// <returns>The encoded JWT with signature using the specified encryption scheme.</returns>
		public static string a(JfC config)
		{

			Jff jwt = new Jff(config);
			return jwt.sign();
		}

		private static int getSignatureMethodId(string signMethod)
		{
			int ind = LA.Nw(signList, signMethod);
			if (ind == -1)
			{
				throw JfT.Q("OAuthException", "Unknown JWT signature algorithm.");
			}
			return ind;
		}

		/// <summary>
		/// This method can be called to generate the signature using an HMAC-256, HMAC-384, or HMAC-512 method.
		/// </summary>
		/// <param name="target">A string containing the base64 encoded JWT header and JWT claim set as described by the JWT spec.</param>
		/// <param name="key">The shared secret or HMAC key.</param>
		/// <param name="type">The JWT signature type.</param>
		/// <returns>Returns the signature computed by the HMAC method.</returns>
		private byte[] ComputeHMACSignature(string target, string key, int type)
		{
			try
			{
				AsZ hmac = new AsZ();
				if (type == 0)
				{
					hmac.i(13);
				}
				else if (type == 1)
				{
					hmac.i(14);
				}
				else if (type == 2)
				{
					hmac.i(15);
				}
				hmac.G(false);
				hmac.R(LA.sT(key));
				hmac.l(target);
				hmac.H();
				return hmac.c();
			}
			catch (Exception ex)
			{
				throw JfT.R(ex, "OAuthException", "Could not sign the JWT assertion: {0}", LA.hx(ex));
			}
		}

		/// <summary>
		/// This method will compute the crypto signature of the JWT using an RSA.
		/// </summary>
		private byte[] ComputeRSASignature(string p_sJWT, int p_iCertType, string p_sCert, string p_sCertSubject, string p_sPasswd, int p_type)
		{
			try
			{
				ADk lRsa = new ADk(null, new object());
				if (p_type == 3)
				{
					lRsa.gLg(2);
				}
				else if (p_type == 4)
				{
					lRsa.gLg(3);
				}
				else if (p_type == 5)
				{
					lRsa.gLg(4);
				}
				if (LA.Gh(p_sCertSubject))
				{
					lRsa.Jr(p_iCertType, p_sCert, "", p_sPasswd, "UseInternalSecurityAPI=true");
				}
				else
				{
					lRsa.Aq(p_iCertType, p_sCert, p_sCertSubject, p_sPasswd);
				}
				lRsa.gLD(p_sJWT);
				lRsa.n();
				return lRsa.H();
			}
			catch (Exception ex)
			{
				throw JfT.R(ex, "OAuthException", "Could not sign the JWT assertion: {0}", LA.hx(ex));
			}
		}

		private byte[] ComputeECDSASignature(string p_sJWT, int p_iCertType, string p_sCert, string p_sCertSubject, string p_sPasswd, int p_type)
		{
			try
			{
				OZk key = new OZk();

				if (LA.Gh(p_sCertSubject))
				{
					key.Q(p_iCertType, p_sCert, "", p_sPasswd, "UseInternalSecurityAPI=true");
				}
				else
				{
					key.p(p_iCertType, p_sCert, p_sCertSubject, p_sPasswd);
				}
				AsJ hash = new AsJ();
				if (p_type == 6)
				{
					hash.v(2);
				}
				else if (p_type == 7)
				{
					hash.v(3);
				}
				else if (p_type == 8)
				{
					hash.v(4);
				}
				hash.K(key.H());
				hash.a(p_sJWT);
				hash.R();
				return hash.a();
			}
			catch (Exception ex)
			{
				throw JfT.R(ex, "OAuthException", "Could not sign the JWT assertion: {0}", LA.hx(ex));
			}
		}

		/// <summary>
		/// This method will generate the JWT headers.
		/// </summary>
		/// <returns>Returns the JSON encoded JWT header.</returns>
		private string getJWTHeaderEncoded()
		{
			OD json = new OD();

			json.n(false);

			l(json, "typ", "JWT");
			l(json, "alg", config.Lv());

			JAC hdr = config.XR();
			string[] keys = LA.LP(hdr, true);

			foreach (var p_sKey in keys)
			{
				l(json, p_sKey, hdr.S(p_sKey));
			}

			return json.ToString();
		}

		/// <summary>
		/// This method will generate a JWT claims set based on properties set on the object.
		/// </summary>
		/// <returns>Returns the JWT claims as a JSON object.</returns>
		private string getJWTClaimsEncoded()
		{
			OD json = new OD();

			json.n(false);

			int offset = config.Lj();

			DateTime utc19700101 = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
			DateTime currentTime = DateTime.Now.ToUniversalTime();
			System.TimeSpan diff = currentTime.Subtract(utc19700101);
			long seconds = (long)diff.TotalSeconds;

			if (config.Lp() > 0)
			{
				seconds = config.Lp();
			}

			if (LA.Gh(config.Xw()))
			{
				throw JfT.Q("OAuthException", "The OAuthJWTIssuer property must be specified.");
			}

			if (!LA.Gh(config.LQ()))
			{
				l(json, "scope", config.LQ());
			}

			if (!LA.Gh(config.LF()))
			{
				l(json, "aud", config.LF());
			}


			long iat = seconds;
			long exp = seconds + offset;

			if (config.QL() != null)
			{
				iat = LA.LO(config.QL().GetInput("OAuthJWTIssuedAt"), iat);
				exp = LA.LO(config.QL().GetInput("OAuthJWTExpiration"), exp);
			}

			l(json, "iss", config.Xw());
			l(json, "iat", iat);
			l(json, "exp", exp);
			l(json, "sub", config.XT());

			JAC decoded = config.XS();
			var keys = LA.LP(decoded, true);

			foreach (var p_sKey in keys)
			{
				l(json, p_sKey, decoded.S(p_sKey));
			}

			string result = json.ToString();

			return result;
		}

		private string sign()
		{
			var certType = config.LK();
			var cert = config.Lb();
			var certSub = config.Ld();
			var certPasswd = config.Lw();

			int signType = getSignatureMethodId(config.Lv());

			var encoding = config.Lo();

			switch (signType)
			{
				case 0:
				case 1:
				case 2:
					if (LA.Gh(encoding))
					{
						throw JfT.Q("OAuthException", "The OAuthJWTEncryptionKey must be specified when using an HMAC signature.");
					}
					break;
				default:
					if (certType < 0)
					{
						throw JfT.Q("OAuthException", "The OAuthJWTCertType must be specified.");
					}
					if (LA.Gh(cert) || LA.Gh(certPasswd))
					{
						throw JfT.Q("OAuthException", "The OAuthJWTCert and OAuthJWTCertSubject properties must be specified when using a signing certificate.");
					}
					break;
			}

			string encodedHeader = LA.sG(getJWTHeaderEncoded());

			string encodedClaims = LA.sG(getJWTClaimsEncoded());

			string jwt = encodedHeader + "." + encodedClaims;

			byte[] encodedSignature = null;

			switch (signType)
			{
				case 3:
				case 4:
				case 5:
					encodedSignature = ComputeRSASignature(jwt, certType, cert, certSub, certPasswd, signType);
					break;

				case 6:
				case 7:
				case 8:
					encodedSignature = ComputeECDSASignature(jwt, certType, cert, certSub, certPasswd, signType);
					break;

				case 0:
				case 1:
				case 2:
					encodedSignature = ComputeHMACSignature(jwt, encoding, signType);
					break;
			}


			return encodedHeader + "." + encodedClaims + "." + LA.ss(encodedSignature);
		}
	}
}
