/*
 * Holds the per-connection TLS handshake state and carries out the hashing, key derivation, RSA
 * and signature work the handshake needs. ProtocolVersion and the HashIndex set by
 * ResolveHashIndex choose among MD5SHA1, SHA256 and SHA384 for finished hashes, signing and the
 * HmacHelper derivation in EncryptBlock. Two RecordCipherState objects hold the per-direction
 * state: in all four key-setting methods the Primary engine gets the peer's material and the
 * Secondary engine the local side's, swapped by IsClientRole. Certificate is the local
 * certificate, used for private-key work in SignData and EncryptWithRsa. CurrentCertificate is the
 * peer's, used for verifying and public-key encryption. Key parameters are read from them on each
 * call, and a 512-bit RSA key is generated once and shared by all instances.
 */
using System;
using System.Security.Cryptography;
namespace DataProvider {
internal sealed class TlsCryptoContext
{
	/// <summary>
	/// Wire version code, compared by the Is* helpers. For example, 771 passes IsTls10OrLater,
	/// IsTls11OrLater and IsTls12.
	/// </summary>
	public short ProtocolVersion;

	public short CipherSuite;

	/// <summary>
	/// Decides which engine receives client versus server keys, which finished label is local, and
	/// which certificate GetKeySizeBits reads.
	/// </summary>
	public bool IsClientRole = true;

	public bool IsResumed = false;

	public byte[] ClientRandom;

	public byte[] ServerRandom;

	public byte[] MasterSecret;

	public byte[] SessionId;

	public CertStoreSettings CurrentCertificate = null;

	public CertStoreSettings Certificate;

	/// <summary>
	/// Once set through SetRsaParameters, these override the certificate's public key in
	/// GetRsaPublicParameters, whatever certificate is passed.
	/// </summary>
	private System.Security.Cryptography.RSAParameters rsaParameters;

	/// <summary>
	/// 0 selects MD5SHA1, 1 SHA256 and 2 SHA384. ComputeFinishedHash throws for any other value;
	/// EncryptBlock treats any other value like 0.
	/// </summary>
	public int HashIndex = 0;

	private bool hasRsaParameters = false;

	/// <summary>
	/// Always receives the peer's keys, in client and server role alike.
	/// </summary>
	public RecordCipherState PrimaryEngine = new RecordCipherState();

	public RecordCipherState SecondaryEngine = new RecordCipherState();

	/// <summary>
	/// Guards the one-time generation of the shared default RSA key in GetDefaultRsaParameters.
	/// </summary>
	private static object defaultRsaLock = new object();

	private static bool defaultRsaReady = false;

	private static System.Security.Cryptography.RSAParameters defaultRsaParameters;

	/// <summary>
	/// When set, GetKeySizeBits takes the key size from it instead of from any certificate.
	/// </summary>
	public KeyAgreement Connection;

	public byte[] InputBuffer;

	public byte[] OutputBuffer;

	public byte[] PreMasterSecret;

	public byte[] VerifyData;

	public byte[] FinishedHash;

	public byte[] SignatureBuffer;

	public byte[] ExtendedMasterSecret;

	/// <summary>
	/// Chooses the signature scheme code: SignatureHashCode is used for the non-verify context in
	/// ComputeVerifyData and for the PSS choice in VerifySignature.
	/// </summary>
	public int SignatureHashCode;

	public byte[] RandomBytes;

	/// <summary>
	/// VerifyHashCode serves the verify context, the PSS choice in SignData and the TLS 1.3 hash
	/// name.
	/// </summary>
	public int VerifyHashCode;

	public bool IsExtendedMasterSecretUsed;

	public int RecordSequence;

	public byte[] KeyBlock;

	public bool IsSsl3() {
		// 768 to 772 are the wire codes of SSL 3.0 and TLS 1.0 to 1.3. The >= checks below rely on
		// their increasing order.
		bool result = this.ProtocolVersion == 768;
		return result;
	}

	public bool IsTls10OrLater() {
		bool result = this.ProtocolVersion >= 769;
		return result;
	}

	public bool IsTls11OrLater() {
		bool result = this.ProtocolVersion >= 770;
		return result;
	}

	public bool IsTls12() {
		bool result = this.ProtocolVersion == 771;
		return result;
	}

	public bool IsTls13Protocol() {
		bool result = IsTls13Code((int)this.ProtocolVersion);
		return result;
	}

	public CipherSuite SelectEngine(bool secondary) {
		CipherSuite suite = secondary ? this.SecondaryEngine.Cipher : this.PrimaryEngine.Cipher;
		return suite;
	}

	public bool SecondaryEngineReady() {
		bool result = this.SecondaryEngine.IsSequenceActive();
		return result;
	}

	public bool PrimaryEngineReady() {
		bool result = this.PrimaryEngine.IsSequenceActive();
		return result;
	}

	public void SetRsaParameters(System.Security.Cryptography.RSAParameters parameters) {
		this.rsaParameters = parameters;
		this.hasRsaParameters = true;
	}

	public int GetKeySizeBits() {
		// Tries three sources in order: the Connection, the fixed 512 of the default RSA key, then
		// the RSA modulus of the certificate for this role.
		int bits;
		if (this.Connection != null) {
			bits = this.Connection.C();
		} else if (this.NeedsDefaultRsaKey()) {
			bits = 512;
		} else {
			try {
				bits = new BigNumber2(1, (this.IsClientRole ? this.GetRsaPublicParameters(this.CurrentCertificate) : this.GetRsaPrivateParameters(this.Certificate)).Modulus).o();
			} catch (System.Exception) {
				// Any failure reading the key, including a missing certificate, reports 0 bits
				// instead of throwing.
				bits = 0;
			}
		}
		return bits;
	}

	public void ApplyClientKeys(byte[] first, byte[] second) {
		// Client keys belong to the peer when acting as server, so they go to Primary. As client
		// they are local and go to Secondary.
		if (!this.IsClientRole) {
			this.PrimaryEngine.DecryptRecord(first, second);
			return;
		}
		this.SecondaryEngine.DecryptRecord(first, second);
	}

	public void ApplyServerKeys(byte[] first, byte[] second) {
		if (!this.IsClientRole) {
			this.SecondaryEngine.DecryptRecord(first, second);
			return;
		}
		this.PrimaryEngine.DecryptRecord(first, second);
	}

	public void SwapWriteKeys(byte[] clientKey, byte[] serverKey) {
		// As server the peer is the client, so clientKey goes to Primary. As client the keys swap.
		if (!this.IsClientRole) {
			this.PrimaryEngine.EncryptRecord(clientKey);
			this.SecondaryEngine.EncryptRecord(serverKey);
			return;
		}
		this.PrimaryEngine.EncryptRecord(serverKey);
		this.SecondaryEngine.EncryptRecord(clientKey);
	}

	public void SwapReadKeys(byte[] clientKey, byte[] serverKey) {
		if (!this.IsClientRole) {
			this.PrimaryEngine.SetKeyMaterial(clientKey);
			this.SecondaryEngine.SetKeyMaterial(serverKey);
			return;
		}
		this.PrimaryEngine.SetKeyMaterial(serverKey);
		this.SecondaryEngine.SetKeyMaterial(clientKey);
	}

	public static bool IsTls13Code(int version) {
		bool result = version == 772;
		return result;
	}

	public void ResolveHashIndex() {
		// Must run once ProtocolVersion and the primary cipher are known. Until then HashIndex
		// stays 0 and every hash choice falls back to MD5SHA1.
		this.HashIndex = this.PrimaryEngine.Cipher.s((int)this.ProtocolVersion);
	}

	public byte[] ComputeFinishedHash(byte[] data) {
		byte[] hash;
		switch (this.HashIndex) {
		case 2:
			hash = ArrayUtil.o("SHA384").ComputeHash(data);
			break;
		case 1:
			hash = ArrayUtil.o("SHA256").ComputeHash(data);
			break;
		case 0:
			hash = ArrayUtil.m("MD5SHA1").ComputeHash(data);
			break;
		default:
			throw new ArchiveException(276, "Unsupported TLS version.");
		}
		return hash;
	}

	public byte[] ComputeVerifyData(byte[] data, bool forVerify) {
		byte[] hash = this.ComputeFinishedHash(data);
		// Builds 64 bytes of 32 (ASCII space), a context label, a zero byte and then the handshake
		// hash, as in the TLS 1.3 CertificateVerify content.
		ByteBuffer buffer = new ByteBuffer();
		for (int n = 0; n < 64; n++) {
			buffer.AppendByte(32);
		}
		// The label depends on both role and direction, so a client verifying uses the label a
		// server signs with, and the reverse.
		if (this.IsClientRole) {
			if (forVerify) {
				buffer.Append(QuicErrorNames.N);
			} else {
				buffer.Append(QuicErrorNames.v);
			}
		} else if (forVerify) {
			buffer.Append(QuicErrorNames.v);
		} else {
			buffer.Append(QuicErrorNames.N);
		}
		buffer.AppendByte(0);
		buffer.Append(hash);
		int scheme = forVerify ? this.VerifyHashCode : this.SignatureHashCode;
		byte[] result;
		// For schemes 2055 and 2056 the built content is returned unhashed. Every other scheme
		// hashes it with the algorithm named by QuicErrorNames.H.
		if (scheme == 2055 || scheme == 2056) {
			result = buffer.ToArray();
		} else {
			string hashName = QuicErrorNames.H(scheme);
			byte[] digest = ArrayUtil.o(hashName).ComputeHash(buffer.ToArray());
			result = digest;
		}
		return result;
	}

	public byte[] SelectFinishedLabel(bool isLocal) {
		byte[] label;
		// Local and remote labels mirror each other by role, so one side's local label equals the
		// other side's remote label. SSL 3.0 uses its own pair.
		if (isLocal) {
			if (this.IsSsl3()) {
				label = (this.IsClientRole ? QuicErrorNames.y : QuicErrorNames.gww);
			} else {
				label = (this.IsClientRole ? QuicErrorNames.p : QuicErrorNames.Q);
			}
		} else if (this.IsSsl3()) {
			label = (this.IsClientRole ? QuicErrorNames.gww : QuicErrorNames.y);
		} else {
			label = (this.IsClientRole ? QuicErrorNames.Q : QuicErrorNames.p);
		}
		return label;
	}

	public void CopyStateFrom(TlsCryptoContext other) {
		// Copies session-level fields only, sharing the array references. Engines, buffers, role,
		// Connection, hash codes and RecordSequence are left as they are.
		this.MasterSecret = other.MasterSecret;
		this.CipherSuite = other.CipherSuite;
		this.IsResumed = other.IsResumed;
		this.ServerRandom = other.ServerRandom;
		this.rsaParameters = other.rsaParameters;
		this.hasRsaParameters = other.hasRsaParameters;
		this.Certificate = other.Certificate;
		this.CurrentCertificate = other.CurrentCertificate;
		this.ProtocolVersion = other.ProtocolVersion;
		this.SessionId = other.SessionId;
		this.ClientRandom = other.ClientRandom;
		this.HashIndex = other.HashIndex;
	}

	public bool NeedsDefaultRsaKey() {
		bool result;
		// The default key is needed only when the primary cipher's rk() check passes. It is then
		// needed if the certificate is missing, its modulus exceeds 512 bits, or reading it throws
		// CryptographicException.
		if (!this.PrimaryEngine.Cipher.rk()) {
			result = false;
		} else if (this.Certificate != null) {
			try {
				result = (new BigNumber2(1, this.GetRsaPrivateParameters(this.Certificate).Modulus).o() > 512);
			} catch (System.Security.Cryptography.CryptographicException) {
				result = true;
			}
		} else {
			result = true;
		}
		return result;
	}

	public static System.Security.Cryptography.RSAParameters GetDefaultRsaParameters() {
		// Double-checked locking: the first caller generates the 512-bit RSA key under the lock,
		// and later callers skip the lock once defaultRsaReady is true.
		if (!DataProvider.TlsCryptoContext.defaultRsaReady) {
			bool lockTaken = false;
			try {
				System.Threading.Monitor.Enter(DataProvider.TlsCryptoContext.defaultRsaLock, ref lockTaken);
				if (!DataProvider.TlsCryptoContext.defaultRsaReady) {
					System.Security.Cryptography.AsymmetricAlgorithm algorithm = ArrayUtil.bq("RSA");
					ArrayUtil.B(ref algorithm, 512);
					DataProvider.TlsCryptoContext.defaultRsaParameters = (System.Security.Cryptography.RSAParameters)ArrayUtil.T(algorithm, true);
					DataProvider.TlsCryptoContext.defaultRsaReady = true;
				}
			} finally {
				if (lockTaken) {
					System.Threading.Monitor.Exit(DataProvider.TlsCryptoContext.defaultRsaLock);
				}
			}
		}
		System.Security.Cryptography.RSAParameters result = DataProvider.TlsCryptoContext.defaultRsaParameters;
		return result;
	}

	public byte[] EncryptWithPadding(byte[] secret, byte[] label, byte[] seed, int length) {
		byte[] labelSeed = seed;
		// An empty label leaves the seed as it is. Otherwise QuicErrorNames.d combines label and
		// seed before derivation.
		if (label.Length > 0) {
			labelSeed = QuicErrorNames.d(label, seed);
		}
		byte[] output = this.EncryptBlock(secret, labelSeed, length);
		return output;
	}

	public byte[] EncryptBlock(byte[] secret, byte[] seed, int length) {
		byte[] output;
		// The SSL 3.0 check comes first, so HashIndex is ignored for SSL 3.0. For later versions
		// HashIndex 1 and 2 pick their routines, and any other value uses HmacHelper.C.
		if (this.IsSsl3()) {
			output = HmacHelper.g(secret, seed, length);
		} else if (this.HashIndex == 1) {
			output = HmacHelper.U(secret, seed, length);
		} else if (this.HashIndex == 2) {
			output = HmacHelper.r(secret, seed, length);
		} else {
			output = HmacHelper.C(secret, seed, length);
		}
		return output;
	}

	public void EncryptToSink(byte[] data, PacketBuffer sink) {
		CertStoreSettings certificate = this.CurrentCertificate;
		byte[] encrypted = null;
		// Only an XT() value of 1 is accepted. All others throw ArchiveException 278.
		if (certificate.XT() == 1) {
			encrypted = ArrayUtil.I(this.GetRsaPublicParameters(certificate), data, false);
			int length = encrypted.Length;
			// TLS 1.0 and later prefix the ciphertext with a two-byte length. SSL 3.0 writes it
			// bare. The offset Length - length is always 0, so the whole array is written.
			if (this.IsTls10OrLater()) {
				sink.WriteUInt16(length);
			}
			sink.AppendRange(encrypted, encrypted.Length - length, length);
			return;
		}
		throw new ArchiveException(278, "Public Key Encryption only supported with RSA certificates");
	}

	public byte[] EncryptWithRsa(byte[] data) {
		CertStoreSettings certificate = this.Certificate;
		byte[] result;
		if (certificate.XT() == 1) {
			// Uses the shared default key when NeedsDefaultRsaKey holds, otherwise the local
			// certificate's private parameters. One leading zero byte is stripped from the result.
			System.Security.Cryptography.RSAParameters parameters = this.NeedsDefaultRsaKey() ? DataProvider.TlsCryptoContext.GetDefaultRsaParameters() : this.GetRsaPrivateParameters(certificate);
			result = DataProvider.TlsCryptoContext.StripLeadingZero(ArrayUtil.H(parameters, data, false));
		} else {
			throw new ArchiveException(278, "Public Key Encryption only supported with RSA certificates");
		}
		return result;
	}

	public bool VerifySignature(byte[] data, byte[] signature, string hashName) {
		// PSS is used only under TLS 1.3 with SignatureHashCode 2052, 2053 or 2054. Otherwise
		// PKCS#1 v1.5 is used.
		bool result = this.VerifyWithCertificate(this.CurrentCertificate, data, signature, hashName, this.IsPssScheme(this.SignatureHashCode));
		return result;
	}

	public bool VerifySignatureAlgorithm(byte[] data, byte[] signature, string hashName, bool usePss) {
		bool result = this.VerifyWithCertificate(this.CurrentCertificate, data, signature, hashName, usePss);
		return result;
	}

	private bool VerifyWithCertificate(CertStoreSettings certificate, byte[] data, byte[] signature, string hashName, bool usePss) {
		bool result;
		// XT() 1 uses RSA and 3 uses the ECC key with the given hash. 4 uses the ECC key with an
		// empty hash name. Any other value goes to DSA, and GetDsaPublicParameters throws there
		// unless the value is 2.
		if (certificate.XT() == 1) {
			CryptoFacade facade = new CryptoFacade();
			facade.ImportRsaParameters(this.GetRsaPublicParameters(certificate));
			result = facade.RsaVerifyWithParams(signature, data, hashName, usePss, hashName, -1, true);
		} else if (certificate.XT() == 3) {
			result = ArrayUtil.j(this.GetEccKey(certificate), signature, data, hashName);
		} else if (certificate.XT() != 4) {
			result = ArrayUtil.j(this.GetDsaPublicParameters(certificate), signature, data, hashName);
		} else {
			result = ArrayUtil.H(this.GetEccKey(certificate), signature, data, "");
		}
		return result;
	}

	public byte[] SignData(byte[] data) {
		CertStoreSettings certificate = this.Certificate;
		byte[] signature;
		if (certificate.XT() == 1) {
			// The hash follows HashIndex, 0 giving MD5SHA1. Under TLS 1.3 the name from
			// VerifyHashCode replaces it.
			string hashName = "MD5SHA1";
			if (this.HashIndex == 1) {
				hashName = "SHA256";
			}
			if (this.HashIndex == 2) {
				hashName = "SHA384";
			}
			if (this.IsTls13Protocol()) {
				hashName = QuicErrorNames.H(this.VerifyHashCode);
			}
			CryptoFacade facade = new CryptoFacade();
			RSAParameters parameters;
			try {
				parameters = this.GetRsaPrivateParameters(certificate);
			} catch (System.Exception) {
				parameters = this.GetRsaPublicParameters(certificate);
			}
			// Signing needs D with Modulus, or the P, Q and InverseQ CRT set. Without either, only
			// a native key handle can be used.
			if ((parameters.D == null || parameters.Modulus == null) && (parameters.P == null || parameters.Q == null || parameters.InverseQ == null)) {
				try {
					if (ByteConstants.W() && certificate.WW() != System.IntPtr.Zero && (certificate.T() == 0 || certificate.T() == 1)) {
						System.IntPtr handle = certificate.WW();
						facade.ImportRsaHandle(handle);
					} else {
						throw new System.Security.Cryptography.CryptographicException("Unable to sign data (No private keys)");
					}
				} catch {
					throw new System.Security.Cryptography.CryptographicException("Unable to sign data (No private keys)");
				}
			} else {
				facade.ImportRsaParameters(parameters);
			}
			byte[] result = facade.RsaSignWithParams(data, hashName, this.IsPssScheme(this.VerifyHashCode), hashName, -1);
			signature = result;
		} else if (certificate.XT() == 3) {
			string hashName = "MD5SHA1";
			if (this.HashIndex == 1) {
				hashName = "SHA256";
			}
			if (this.HashIndex == 2) {
				hashName = "SHA384";
			}
			if (this.IsTls13Protocol()) {
				hashName = QuicErrorNames.H(this.VerifyHashCode);
			}
			EccKeyBlob key;
			try {
				// First asks for the key with false, and retries with true if that throws.
				key = (EccKeyBlob)CertificateChainValidator2.rw(certificate, false);
			} catch (System.Exception) {
				key = (EccKeyBlob)CertificateChainValidator2.rw(certificate, true);
			}
			// When F() is false, signing goes through the native handle with context 1, under the
			// same conditions as the RSA path.
			if (!key.F()) {
				try {
					if (ByteConstants.W() && certificate.WW() != System.IntPtr.Zero && (certificate.T() == 0 || certificate.T() == 1)) {
						System.IntPtr handle = certificate.WW();
						CryptoFacade facade = new CryptoFacade();
						facade.ImportEdDsaHandle(handle);
						signature = facade.EdDsaSignWithContext(data, 1);
					} else {
						throw new System.Security.Cryptography.CryptographicException("Unable to sign data (No private keys)");
					}
				} catch {
					throw new System.Security.Cryptography.CryptographicException("Unable to sign data (No private keys)");
				}
			} else {
				signature = ArrayUtil.r(key, data, hashName, false, null, 0, true);
			}
		} else if (this.IsTls13Protocol() && certificate.XT() == 4) {
			signature = ArrayUtil.E(this.GetEccKey(certificate), data, "");
		} else {
			// Splits the SHA1 DSA output into the first 20 bytes and the rest, then joins them
			// with ArrayUtil.RF. For example, 40 raw bytes become two 20-byte parts. The code
			// assumes raw holds at least 20 bytes.
			byte[] raw = ArrayUtil.q(this.GetDsaPrivateParameters(certificate), data, "SHA1");
			byte[] rPart = new byte[20];
			byte[] sPart = new byte[raw.Length - rPart.Length];
			IoUtil.CopyRange(raw, 0, rPart, 0, rPart.Length);
			IoUtil.CopyRange(raw, rPart.Length, sPart, 0, sPart.Length);
			signature = ArrayUtil.RF(rPart, sPart);
		}
		return signature;
	}

	public static byte[] StripLeadingZero(byte[] value) {
		byte[] result;
		// Removes at most one zero byte, so [0,0,5] becomes [0,5]. An empty array throws
		// IndexOutOfRangeException.
		if (value[0] == 0) {
			byte[] trimmed = new byte[value.Length - 1];
			IoUtil.CopyRange(value, 1, trimmed, 0, trimmed.Length);
			result = trimmed;
		} else {
			result = value;
		}
		return result;
	}

	private RSAParameters GetRsaPrivateParameters(CertStoreSettings certificate) {
		if (certificate == null) {
			throw new ArchiveException(278, "Have no Certificate to get private keys from");
		}
		// Modulus and D are always filled. Exponent and the CRT values are filled only when the
		// key also implements IMarkerF, and stay null otherwise.
		RSAParameters parameters = default(RSAParameters);
		IMarkerD key = (IMarkerD)certificate.WR();
		parameters.Modulus = this.ToUnsignedBytes(key.buQ());
		parameters.D = this.ToUnsignedBytes(key.buX());
		if (key is IMarkerF) {
			IMarkerF fullKey = (IMarkerF)key;
			parameters.Exponent = this.ToUnsignedBytes(fullKey.bua());
			parameters.P = this.ToUnsignedBytes(fullKey.buy());
			parameters.Q = this.ToUnsignedBytes(fullKey.buG());
			parameters.DP = this.ToUnsignedBytes(fullKey.but());
			parameters.DQ = this.ToUnsignedBytes(fullKey.buJ());
			parameters.InverseQ = this.ToUnsignedBytes(fullKey.buM());
		}
		return parameters;
	}

	private RSAParameters GetRsaPublicParameters(CertStoreSettings certificate) {
		RSAParameters result;
		if (certificate != null && certificate.XT() == 1) {
			// Parameters set through SetRsaParameters win over the certificate's key. A null
			// public key yields parameters with null Modulus and Exponent.
			if (this.hasRsaParameters) {
				result = this.rsaParameters;
			} else {
				IMarkerG publicKey = (IMarkerG)certificate.WX();
				RSAParameters parameters = default(RSAParameters);
				if (publicKey != null) {
					parameters.Modulus = this.ToUnsignedBytes(publicKey.buQ());
					parameters.Exponent = this.ToUnsignedBytes(publicKey.buh());
				}
				result = parameters;
			}
		} else {
			throw new ArchiveException(278, "No RSA Public Key Available");
		}
		return result;
	}

	private DSAParameters GetDsaPrivateParameters(CertStoreSettings certificate) {
		if (certificate == null) {
			throw new ArchiveException(278, "Have no Certificate to get private keys from");
		}
		IMarkerC privateKey = (IMarkerC)certificate.WR();
		DSAParameters parameters = default(DSAParameters);
		// A null private key leaves every field null. The domain values are filled only when buO()
		// returns one.
		IIndexSet domain = null;
		if (privateKey != null) {
			parameters.X = this.ToUnsignedBytes(privateKey.bui());
			domain = privateKey.buO();
		}
		if (domain != null) {
			parameters.P = this.ToUnsignedBytes(domain.buk());
			parameters.G = this.ToUnsignedBytes(domain.buN());
			parameters.Q = this.ToUnsignedBytes(domain.buL());
		}
		return parameters;
	}

	private DSAParameters GetDsaPublicParameters(CertStoreSettings certificate) {
		// Requires XT() 2 and a public key present. Any other case throws ArchiveException 278.
		if (certificate != null && certificate.XT() == 2) {
			IMarkerA publicKey = (IMarkerA)certificate.WX();
			if (publicKey != null) {
				DSAParameters parameters = default(DSAParameters);
				IIndexSet domain = null;
				if (publicKey != null) {
					parameters.Y = this.ToUnsignedBytes(publicKey.buP());
					domain = publicKey.buO();
				}
				if (domain != null) {
					parameters.P = this.ToUnsignedBytes(domain.buk());
					parameters.G = this.ToUnsignedBytes(domain.buN());
					parameters.Q = this.ToUnsignedBytes(domain.buL());
				}
				return parameters;
			}
		}
		throw new ArchiveException(278, "No DSA Public Key Available");
	}

	private EccKeyBlob GetEccKey(CertStoreSettings certificate) {
		EccKeyBlob key;
		// XT() 4 reads the key through CertificateChainValidator2.g. Every other value uses
		// CertificateChainValidator2.x.
		if (certificate.XT() == 4) {
			key = (EccKeyBlob)CertificateChainValidator2.g(certificate);
		} else {
			key = (EccKeyBlob)CertificateChainValidator2.x(certificate);
		}
		return key;
	}

	private byte[] ToUnsignedBytes(BigNumber2 value) {
		byte[] bytes;
		// Null stays null. Otherwise the value is rebuilt as a BigNumber2 with sign 1, and one
		// leading zero byte is stripped from its bytes.
		if (value == null) {
			bytes = null;
		} else {
			bytes = DataProvider.TlsCryptoContext.StripLeadingZero(new BigNumber2(1, value.s()).s());
		}
		return bytes;
	}

	private bool IsPssScheme(int scheme) {
		// Outside TLS 1.3 this is always false, whatever the scheme code.
		bool result = this.IsTls13Protocol() && (scheme == 2052 || scheme == 2053 || scheme == 2054);
		return result;
	}
}
}
