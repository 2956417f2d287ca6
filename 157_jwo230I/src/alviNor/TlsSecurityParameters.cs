/*
 * Holds the state of one TLS connection during the handshake: protocol version, certificates,
 * randoms, secrets, and two per-direction state objects. It also performs the cryptographic steps
 * of the handshake that depend on the protocol version. IsClient decides which directional state
 * receives local or peer keys, secrets and nonces, and which labels are used for Finished and
 * CertificateVerify. SelectPrfAlgorithm normally sets PrfAlgorithm from the client-side cipher
 * suite, so call it before HashWithPrf, Prf or Sign. Key material comes from the certificates as
 * RSAParameters or DSAParameters, with an optional RSA public-key override and one 512-bit
 * temporary RSA key shared by the whole process.
 */
using System;
using System.Security.Cryptography;

namespace alviNor
{
	internal sealed class TlsSecurityParameters
	{
		/// <summary>
		/// Guards the one-time creation of the shared temporary RSA key in GetTemporaryRsaKey.
		/// </summary>
		private static object temporaryKeyLock = new object();

		private static bool temporaryKeyCreated = false;

		private static RSAParameters temporaryRsaKey;

		public bool IsClient = true;

		public bool Resumable = false;

		public short ProtocolVersion;

		public AHi LocalCertificate;

		public AHi RemoteCertificate = null;

		public short CipherSuiteId;

		/// <summary>
		/// When hasRsaPublicKeyOverride is set, GetPublicRsaParameters returns this key instead of
		/// reading the certificate. CopySessionFrom carries both fields over.
		/// </summary>
		private RSAParameters rsaPublicKeyOverride;

		private bool hasRsaPublicKeyOverride = false;

		/// <summary>
		/// In HashWithPrf, the values 0, 1 and 2 select MD5SHA1, SHA256 and SHA384, and any other
		/// value throws. Prf sends every value except 1 and 2 to its last branch.
		/// </summary>
		public int PrfAlgorithm = 0;

		public FWz KeyExchange;

		public FAM ClientState = new FAM();

		public FAM ServerState = new FAM();

		public byte[] SessionTicket;

		public byte[] SessionId;

		public byte[] ClientRandom;

		public byte[] ServerRandom;

		public byte[] MasterSecret;

		public byte[] PreMasterSecret;

		public byte[] HandshakeSecret;

		public byte[] EarlySecret;

		public byte[] ResumptionSecret;

		public byte[] ClientFinished;

		public byte[] ServerFinished;

		public int PeerSignatureScheme;

		public byte[] KeyShare;

		public int LocalSignatureScheme;

		public bool ExtendedMasterSecret;

		public int NamedGroup;

		public byte[] Cookie;

		public bool IsSsl3()
		{
			// The values are TLS wire versions: 768 (0x0300) is SSL 3.0, and 769 through 772 are
			// TLS 1.0 through 1.3.
			bool flag = ProtocolVersion == 768;
			return flag;
		}

		public bool IsTls10OrLater()
		{
			bool flag = ProtocolVersion >= 769;
			return flag;
		}

		public bool IsTls11OrLater()
		{
			bool flag = ProtocolVersion >= 770;
			return flag;
		}

		public bool IsTls12()
		{
			bool flag = ProtocolVersion == 771;
			return flag;
		}

		public bool IsTls13()
		{
			bool flag = IsTls13Version(ProtocolVersion);
			return flag;
		}

		public FWL GetCipherSuite(bool server)
		{
			// server true reads the suite from ServerState; false reads it from ClientState.
			FWL result = ((!server) ? ClientState.gsn : ServerState.gsn);
			return result;
		}

		public bool ServerStateActive()
		{
			bool flag = ServerState.R();
			return flag;
		}

		public bool ClientStateActive()
		{
			bool flag = ClientState.R();
			return flag;
		}

		public void SetRsaPublicKey(RSAParameters parameters)
		{
			rsaPublicKeyOverride = parameters;
			hasRsaPublicKeyOverride = true;
		}

		/// <summary>
		/// Precedence runs as follows. A key-exchange object wins first. A required temporary key
		/// gives a fixed 512. Otherwise the result is the modulus bit size of the certificate key:
		/// the local private key on a server, the peer's public key on a client. Any exception
		/// yields 0.
		/// </summary>
		public int GetKeySize()
		{
			int result;
			if (KeyExchange != null)
			{
				result = KeyExchange.o();
			}
			else if (RequiresTemporaryRsaKey())
			{
				result = 512;
			}
			else
			{
				try
				{
					RSAParameters rsaParameters = ((!IsClient) ? GetPrivateRsaParameters(LocalCertificate) : GetPublicRsaParameters(RemoteCertificate));
					Avi modulus = new Avi(1, rsaParameters.Modulus);
					result = modulus.x();
				}
				catch (Exception)
				{
					result = 0;
				}
			}
			return result;
		}

		/// <summary>
		/// Here the peer is the opposite role, so a client stores into ServerState and a server
		/// into ClientState. SetLocalKeys uses the reverse mapping.
		/// </summary>
		public void SetPeerKeys(byte[] first, byte[] second)
		{
			if (IsClient)
			{
				ServerState.s(first, second);
			}
			else
			{
				ClientState.s(first, second);
			}
		}

		public void SetLocalKeys(byte[] first, byte[] second)
		{
			if (!IsClient)
			{
				ServerState.s(first, second);
			}
			else
			{
				ClientState.s(first, second);
			}
		}

		/// <summary>
		/// first always goes to the peer's directional state and second to the local one. For a
		/// client, first goes to ServerState. SetNonces follows the same mapping.
		/// </summary>
		public void SetSecrets(byte[] first, byte[] second)
		{
			if (IsClient)
			{
				ClientState.V(second);
				ServerState.V(first);
			}
			else
			{
				ClientState.V(first);
				ServerState.V(second);
			}
		}

		public void SetNonces(byte[] first, byte[] second)
		{
			if (IsClient)
			{
				ClientState.P(second);
				ServerState.P(first);
			}
			else
			{
				ClientState.P(first);
				ServerState.P(second);
			}
		}

		public static bool IsTls13Version(int version)
		{
			bool flag = version == 772;
			return flag;
		}

		/// <summary>
		/// This reads the cipher suite held in ClientState, so that suite must be assigned before
		/// this runs.
		/// </summary>
		public void SelectPrfAlgorithm()
		{
			PrfAlgorithm = ClientState.gsn.Q(ProtocolVersion);
		}

		public byte[] HashWithPrf(byte[] data)
		{
			byte[] result;
			switch (PrfAlgorithm)
			{
			case 2:
				result = ACC.f("SHA384").ComputeHash(data);
				break;
			case 1:
				result = ACC.f("SHA256").ComputeHash(data);
				break;
			case 0:
				result = ACC.P("MD5SHA1").ComputeHash(data);
				break;
			default:
				throw new Fsk(276, "Unsupported TLS version.");
			}
			return result;
		}

		/// <summary>
		/// Builds the TLS 1.3 CertificateVerify input: 64 bytes of 0x20, a context label, a zero
		/// separator byte, then the transcript hash.
		/// </summary>
		public byte[] BuildCertificateVerifyContent(byte[] data, bool local)
		{
			byte[] hash = HashWithPrf(data);
			tsN buffer = new tsN();
			for (int index = 0; index < 64; index++)
			{
				buffer.n((byte)32);
			}
			// The label follows the signer's role. A client signing locally and a server verifying
			// the peer both use FWi.gor, so both ends build identical content for the same
			// signature.
			if (IsClient)
			{
				if (local)
				{
					buffer.R(FWi.gor);
				}
				else
				{
					buffer.R(FWi.B);
				}
			}
			else if (local)
			{
				buffer.R(FWi.B);
			}
			else
			{
				buffer.R(FWi.gor);
			}
			buffer.n((byte)0);
			buffer.R(hash);
			int scheme = (local ? LocalSignatureScheme : PeerSignatureScheme);
			byte[] content;
			// 2055 and 2056 are the Ed25519 and Ed448 schemes, which take the whole message, so
			// the raw content is returned. Other schemes receive the content already hashed with
			// the scheme's hash.
			if (scheme == 2055 || scheme == 2056)
			{
				content = buffer.L();
			}
			else
			{
				string hashName = FWi.a(scheme);
				byte[] digest = ACC.f(hashName).ComputeHash(buffer.L());
				content = digest;
			}
			return content;
		}

		public byte[] GetFinishedLabel(bool local)
		{
			byte[] result;
			if (local)
			{
				// SSL 3.0 has its own pair of labels. For the peer, the roles are swapped, so a
				// client's remote label equals a server's local label.
				result = ((!IsSsl3()) ? ((!IsClient) ? FWi.t : FWi.gom) : ((!IsClient) ? FWi.S : FWi.M));
			}
			else
			{
				result = ((!IsSsl3()) ? ((!IsClient) ? FWi.gom : FWi.t) : ((!IsClient) ? FWi.M : FWi.S));
			}
			return result;
		}

		public void CopySessionFrom(TlsSecurityParameters other)
		{
			MasterSecret = other.MasterSecret;
			CipherSuiteId = other.CipherSuiteId;
			Resumable = other.Resumable;
			SessionId = other.SessionId;
			rsaPublicKeyOverride = other.rsaPublicKeyOverride;
			hasRsaPublicKeyOverride = other.hasRsaPublicKeyOverride;
			LocalCertificate = other.LocalCertificate;
			RemoteCertificate = other.RemoteCertificate;
			ProtocolVersion = other.ProtocolVersion;
			ResumptionSecret = other.ResumptionSecret;
			SessionTicket = other.SessionTicket;
			PrfAlgorithm = other.PrfAlgorithm;
		}

		/// <summary>
		/// The result is true only when the client-side suite's kn() check passes and one of three
		/// things holds: the local modulus exceeds 512 bits, there is no local certificate, or
		/// reading the key throws CryptographicException. A 2048-bit key gives true; a 512-bit key
		/// gives false.
		/// </summary>
		public bool RequiresTemporaryRsaKey()
		{
			bool result;
			if (ClientState.gsn.kn())
			{
				if (LocalCertificate != null)
				{
					try
					{
						result = new Avi(1, GetPrivateRsaParameters(LocalCertificate).Modulus).x() > 512;
					}
					catch (CryptographicException)
					{
						result = true;
					}
				}
				else
				{
					result = true;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		public static RSAParameters GetTemporaryRsaKey()
		{
			// The outer check skips the lock once the key exists. The inner check stops two
			// threads that both passed the outer check from generating two keys. The flag is set
			// only after the key is stored.
			if (!temporaryKeyCreated)
			{
				lock (temporaryKeyLock)
				{
					if (!temporaryKeyCreated)
					{
						AsymmetricAlgorithm algorithm = ACC.Z("RSA");
						ACC.w(ref algorithm, 512);
						temporaryRsaKey = (RSAParameters)ACC.V(algorithm, true);
						temporaryKeyCreated = true;
					}
				}
			}
			return temporaryRsaKey;
		}

		/// <summary>
		/// An empty label leaves the seed unchanged. Otherwise FWi.k combines the label and seed
		/// before Prf runs.
		/// </summary>
		public byte[] ComputePrf(byte[] secret, byte[] label, byte[] seed, int length)
		{
			byte[] fullSeed = seed;
			if (label.Length > 0)
			{
				fullSeed = FWi.k(label, seed);
			}
			byte[] result = Prf(secret, fullSeed, length);
			return result;
		}

		public byte[] Prf(byte[] secret, byte[] seed, int length)
		{
			byte[] result;
			// The SSL 3.0 test comes first, so an SSL 3.0 session ignores PrfAlgorithm entirely.
			if (IsSsl3())
			{
				result = AvR.B(secret, seed, length);
			}
			else if (PrfAlgorithm == 1)
			{
				result = AvR.L(secret, seed, length);
			}
			else if (PrfAlgorithm == 2)
			{
				result = AvR.T(secret, seed, length);
			}
			else
			{
				result = AvR.Q(secret, seed, length);
			}
			return result;
		}

		public void EncryptWithPeerKey(byte[] data, ANH output)
		{
			AHi certificate = RemoteCertificate;
			byte[] encrypted;
			if (certificate.RL() == 1)
			{
				encrypted = ACC.f((object)GetPublicRsaParameters(certificate), data, false);
				// length equals encrypted.Length, so the write starts at offset 0 and covers the
				// whole array.
				int length = encrypted.Length;
				// The length prefix is written only from TLS 1.0 on; under SSL 3.0 the encrypted
				// bytes are sent without it.
				if (IsTls10OrLater())
				{
					output.D(length);
				}
				output.I(encrypted, encrypted.Length - length, length);
				return;
			}
			throw new Fsk(278, "Public Key Encryption only supported with RSA certificates");
		}

		public byte[] DecryptWithLocalKey(byte[] data)
		{
			AHi certificate = LocalCertificate;
			byte[] result;
			if (certificate.RL() == 1)
			{
				// Decrypts with the shared temporary key whenever RequiresTemporaryRsaKey is true,
				// then strips at most one leading zero byte from the plaintext.
				result = TrimLeadingZero(ACC.B((object)(RequiresTemporaryRsaKey() ? GetTemporaryRsaKey() : GetPrivateRsaParameters(certificate)), data, false));
				return result;
			}
			throw new Fsk(278, "Public Key Encryption only supported with RSA certificates");
		}

		public bool VerifyPeerSignature(byte[] data, byte[] signature, string hashName)
		{
			// PSS is used only when IsRsaPssScheme accepts the peer's scheme, which happens only
			// under TLS 1.3.
			bool result = VerifyWithCertificate(RemoteCertificate, data, signature, hashName, IsRsaPssScheme(PeerSignatureScheme));
			return result;
		}

		public bool VerifySignature(byte[] data, byte[] signature, string hashName, bool usePss)
		{
			bool result = VerifyWithCertificate(RemoteCertificate, data, signature, hashName, usePss);
			return result;
		}

		private bool VerifyWithCertificate(AHi certificate, byte[] data, byte[] signature, string hashName, bool usePss)
		{
			bool result;
			// RL() value 1 uses RSA parameters. Value 3 uses GetEcdsaKey with the given hash name.
			// Value 4 uses GetEcdsaKey with an empty hash name. Any other value goes to the DSA
			// branch.
			if (certificate.RL() == 1)
			{
				AQz verifier = new AQz();
				verifier.Sc(GetPublicRsaParameters(certificate));
				result = verifier.I(signature, data, hashName, usePss, hashName, -1, true);
			}
			else if (certificate.RL() == 3)
			{
				result = ACC.Q((object)GetEcdsaKey(certificate), signature, data, hashName);
			}
			else if (certificate.RL() == 4)
			{
				result = ACC.u(GetEcdsaKey(certificate), signature, data, "");
			}
			else
			{
				result = ACC.Q((object)GetPublicDsaParameters(certificate), signature, data, hashName);
			}
			return result;
		}

		public byte[] Sign(byte[] data)
		{
			AHi certificate = LocalCertificate;
			byte[] result;
			string hashName;
			if (certificate.RL() == 1)
			{
				// The hash follows PrfAlgorithm (0 gives MD5SHA1, 1 gives SHA256, 2 gives SHA384)
				// unless TLS 1.3 applies, in which case the local signature scheme's hash
				// overrides it.
				hashName = "MD5SHA1";
				if (PrfAlgorithm == 1)
				{
					hashName = "SHA256";
				}
				if (PrfAlgorithm == 2)
				{
					hashName = "SHA384";
				}
				if (IsTls13())
				{
					hashName = FWi.a(LocalSignatureScheme);
				}
				AQz signer = new AQz();
				RSAParameters key;
				// If extracting the private parameters throws, the code falls back to the public
				// ones. The check below then finds no private values and tries the native key
				// handle.
				try
				{
					key = GetPrivateRsaParameters(certificate);
				}
				catch (Exception)
				{
					key = GetPublicRsaParameters(certificate);
				}
				// A usable key needs either D with Modulus, or P, Q and InverseQ. Without them,
				// signing proceeds only through the certificate's native handle when AWk.e() holds
				// and P() is 0 or 1. Every failure inside the try becomes the same
				// CryptographicException.
				if ((key.D == null || key.Modulus == null) && (key.P == null || key.Q == null || key.InverseQ == null))
				{
					try
					{
						if (AWk.e() && certificate.xF() != IntPtr.Zero && (certificate.P() == 0 || certificate.P() == 1))
						{
							IntPtr privateKey = certificate.xF();
							signer.SK(privateKey);
						}
						else
						{
							throw new CryptographicException("Unable to sign data (No private keys)");
						}
					}
					catch
					{
						throw new CryptographicException("Unable to sign data (No private keys)");
					}
				}
				else
				{
					signer.Sc(key);
				}
				result = signer.L(data, hashName, IsRsaPssScheme(LocalSignatureScheme), hashName, -1);
			}
			else if (certificate.RL() == 3)
			{
				hashName = "MD5SHA1";
				if (PrfAlgorithm == 1)
				{
					hashName = "SHA256";
				}
				if (PrfAlgorithm == 2)
				{
					hashName = "SHA384";
				}
				if (IsTls13())
				{
					hashName = FWi.a(LocalSignatureScheme);
				}
				ACL ecdsaKey;
				try
				{
					// First tries AHk.n with false; if that throws, it retries with true.
					ecdsaKey = (ACL)AHk.n(certificate, false);
				}
				catch (Exception)
				{
					ecdsaKey = (ACL)AHk.n(certificate, true);
				}
				if (!ecdsaKey.k())
				{
					try
					{
						if (AWk.e() && certificate.xF() != IntPtr.Zero && (certificate.P() == 0 || certificate.P() == 1))
						{
							IntPtr privateKey = certificate.xF();
							AQz nativeSigner = new AQz();
							nativeSigner.SM(privateKey);
							// The native-handle path returns here and skips the ACC.f call below.
							return nativeSigner.NN(data, 1);
						}
						throw new CryptographicException("Unable to sign data (No private keys)");
					}
					catch
					{
						throw new CryptographicException("Unable to sign data (No private keys)");
					}
				}
				result = ACC.f((object)ecdsaKey, data, hashName, false, (string)null, 0, true);
			}
			else if (IsTls13() && certificate.RL() == 4)
			{
				result = ACC.w((object)GetEcdsaKey(certificate), data, "");
			}
			else
			{
				// The first 20 bytes of the DSA signature become r and the remainder becomes s.
				// For example, a 40-byte signature splits 20/20 before ACC.cl combines them.
				byte[] signature = ACC.j((object)GetPrivateDsaParameters(certificate), data, "SHA1");
				byte[] r = new byte[20];
				byte[] s = new byte[signature.Length - r.Length];
				Array.Copy(signature, 0, r, 0, r.Length);
				Array.Copy(signature, r.Length, s, 0, s.Length);
				result = ACC.cl(r, s);
			}
			return result;
		}

		/// <summary>
		/// Removes at most one leading zero, so {0, 0, 5} becomes {0, 5}. An empty array throws
		/// IndexOutOfRangeException at value[0].
		/// </summary>
		public static byte[] TrimLeadingZero(byte[] value)
		{
			byte[] result;
			if (value[0] == 0)
			{
				byte[] trimmed = new byte[value.Length - 1];
				Array.Copy(value, 1, trimmed, 0, trimmed.Length);
				result = trimmed;
			}
			else
			{
				result = value;
			}
			return result;
		}

		private RSAParameters GetPrivateRsaParameters(AHi certificate)
		{
			if (certificate == null)
			{
				throw new Fsk(278, "Have no Certificate to get private keys from");
			}
			RSAParameters result = default(RSAParameters);
			APs privateKey = (APs)(object)certificate.xW();
			result.Modulus = ToUnsignedBytes(privateKey.zX());
			result.D = ToUnsignedBytes(privateKey.zq());
			// Only Modulus and D are filled unless the key is an APQ, which also supplies the
			// public exponent and the CRT values.
			if (!(privateKey is APQ))
			{
				return result;
			}
			APQ crtKey = (APQ)(object)privateKey;
			result.Exponent = ToUnsignedBytes(crtKey.zF());
			result.P = ToUnsignedBytes(crtKey.zH());
			result.Q = ToUnsignedBytes(crtKey.zS());
			result.DP = ToUnsignedBytes(crtKey.zz());
			result.DQ = ToUnsignedBytes(crtKey.vNN());
			result.InverseQ = ToUnsignedBytes(crtKey.vNv());
			return result;
		}

		private RSAParameters GetPublicRsaParameters(AHi certificate)
		{
			RSAParameters result;
			// The override applies only when the certificate exists and RL() is 1. If xA() returns
			// null, the result has null Modulus and Exponent instead of throwing.
			if (certificate != null && certificate.RL() == 1)
			{
				if (hasRsaPublicKeyOverride)
				{
					result = rsaPublicKeyOverride;
				}
				else
				{
					APC publicKey = (APC)(object)certificate.xA();
					RSAParameters parameters = default(RSAParameters);
					if (publicKey != null)
					{
						parameters.Modulus = ToUnsignedBytes(publicKey.zX());
						parameters.Exponent = ToUnsignedBytes(publicKey.zM());
					}
					result = parameters;
				}
				return result;
			}
			throw new Fsk(278, "No RSA Public Key Available");
		}

		private DSAParameters GetPrivateDsaParameters(AHi certificate)
		{
			if (certificate == null)
			{
				throw new Fsk(278, "Have no Certificate to get private keys from");
			}
			APB privateKey = (APB)(object)certificate.xW();
			DSAParameters result = default(DSAParameters);
			APD domain = null;
			// A null private key or null domain parameters leaves the matching fields null instead
			// of throwing.
			if (privateKey != null)
			{
				result.X = ToUnsignedBytes(privateKey.vNb());
				domain = privateKey.vNJ();
			}
			if (domain != null)
			{
				result.P = ToUnsignedBytes(domain.vNg());
				result.G = ToUnsignedBytes(domain.vNy());
				result.Q = ToUnsignedBytes(domain.vNA());
			}
			return result;
		}

		private DSAParameters GetPublicDsaParameters(AHi certificate)
		{
			DSAParameters result;
			if (certificate != null && certificate.RL() == 2)
			{
				APg publicKey = (APg)(object)certificate.xA();
				if (publicKey != null)
				{
					DSAParameters parameters = default(DSAParameters);
					APD domain = null;
					if (publicKey != null)
					{
						parameters.Y = ToUnsignedBytes(publicKey.vNU());
						domain = publicKey.vNJ();
					}
					if (domain != null)
					{
						parameters.P = ToUnsignedBytes(domain.vNg());
						parameters.G = ToUnsignedBytes(domain.vNy());
						parameters.Q = ToUnsignedBytes(domain.vNA());
					}
					result = parameters;
					return result;
				}
			}
			throw new Fsk(278, "No DSA Public Key Available");
		}

		private ACL GetEcdsaKey(AHi certificate)
		{
			ACL result;
			if (certificate.RL() == 4)
			{
				result = (ACL)AHk.a(certificate);
			}
			else
			{
				result = (ACL)AHk.m(certificate);
			}
			return result;
		}

		private byte[] ToUnsignedBytes(Avi value)
		{
			byte[] result;
			if (value == null)
			{
				result = null;
			}
			else
			{
				// Re-wraps the value with sign 1, takes its bytes, and drops one leading zero
				// byte. A null input returns null.
				result = TrimLeadingZero(new Avi(1, value.D()).D());
			}
			return result;
		}

		private bool IsRsaPssScheme(int scheme)
		{
			// 2052 through 2054 are the rsa_pss_rsae schemes for SHA-256, SHA-384 and SHA-512.
			// Before TLS 1.3 this always returns false.
			bool flag = IsTls13() && (scheme == 2052 || scheme == 2053 || scheme == 2054);
			return flag;
		}
	}
}
