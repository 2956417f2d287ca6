/*
 * Holds the secret half of an OpenPGP secret-key packet on top of PublicKeyPacket: the S2K usage
 * byte, the symmetric algorithm, the S2K parameters, the raw secret block, and the per-algorithm
 * secret values (RSA d and u, DSA or ElGamal x, EC secret). ReadBody and WriteBody move the usage,
 * algorithm, S2K data and secret block to and from the packet body. DecryptSecretKey turns the
 * secret block into the per-algorithm buffers, and ProtectSecretKey rebuilds the block from them.
 * GetPrivateKey and SetKeyMaterial convert between those buffers and RSAParameters, DSAParameters,
 * ElgamalKey or EccKey, choosing a branch by the base algorithm number. A key loaded through
 * LoadKeyData is routed through PgpPrivateKeyImporter instead of the secret block.
 */
using System;
using System.Security.Cryptography;

namespace QueryRewriting {
    /// <summary>
    /// The constructor passes 5 to L and the subclass passes 7; CopyFieldsFrom copies the secret
    /// fields only from a source whose K() returns one of these two values.
    /// </summary>
    internal class SecretKeyPacket : PublicKeyPacket {
	/// <summary>
	/// Usage 0 stores the secret block unencrypted, and 254 or 255 mean a symmetric algorithm byte
	/// and S2K parameters follow. Any other value is itself taken as the symmetric algorithm (see
	/// ReadBody).
	/// </summary>
	private int s2kUsage;
	/// <summary>
	/// Symmetric algorithm number passed to CryptoHelper2 for key size, IV size and CFB encryption;
	/// ReadBody sets it to 0 for an unencrypted key.
	/// </summary>
	private int symmetricAlgorithm;
	/// <summary>
	/// Set by WriteBody to the output length after the base body is written, and by ReadBody from
	/// base.rm(); returned by GetBodyLength.
	/// </summary>
	private int bodyLength;
	/// <summary>
	/// Non-null only after LoadKeyData or a copy from a packet that had one. When set,
	/// DecryptSecretKey takes its key from here, and WriteBody accepts an empty secretData.
	/// </summary>
	private PgpPrivateKeyImporter importedKey;
	private S2kParameters s2k = new S2kParameters();
	/// <summary>
	/// The secret part as held in the packet, plain or encrypted; ReadBody fills it and both
	/// Protect methods rebuild it.
	/// </summary>
	private TextBuffer secretData = new TextBuffer();
	/// <summary>
	/// RSA private exponent d, accessed through GetPrimeP, GetRsaDLength and SetRsaD.
	/// </summary>
	private TextBuffer rsaD = new TextBuffer();
	/// <summary>
	/// Fourth RSA value, which SetKeyMaterial fills from ComputeModInverse(p, q); accessed through
	/// GetRsaU, GetExponentLength and SetEcPoint.
	/// </summary>
	private TextBuffer rsaU = new TextBuffer();
	/// <summary>
	/// DSA x, also used for the ElGamal value c; accessed through GetDsaX, GetDsaXLength and
	/// SetDsaX.
	/// </summary>
	private TextBuffer dsaX = new TextBuffer();
	/// <summary>
	/// EC secret for algorithms 18, 19 and 22, accessed through GetPrimePLength, this.GetVersion
	/// and SetPublicValue.
	/// </summary>
	private TextBuffer ecSecret = new TextBuffer();

	/// <summary>
	/// The defaults are usage 254 with symmetric algorithm 3, so ProtectSecretKey takes the S2K
	/// branch unless the usage is changed.
	/// </summary>
	public SecretKeyPacket() {
	    ((PacketBase)this).L(5);
	    s2kUsage = 254;
	    symmetricAlgorithm = 3;
	    bodyLength = 0;
	    importedKey = null;
	}

	/// <summary>
	/// Returns the S2K usage byte.
	/// </summary>
	public int GetModulus() {
	    base.U();
	    int usage = s2kUsage;
	    return usage;
	}

	/// <summary>
	/// Calls base.A only when the value changes, so setting the same usage again does nothing.
	/// </summary>
	public void SetS2kUsage(int usage) {
	    bool unchanged = (s2kUsage == usage);
	    if (!unchanged) {
		s2kUsage = usage;
		base.A();
	    }
	    return ;
	}

	/// <summary>
	/// Returns the symmetric algorithm; base.GetAlgorithm is the number the RSA/DSA/EC switches
	/// use.
	/// </summary>
	public int GetAlgorithm() {
	    base.U();
	    int algorithm = symmetricAlgorithm;
	    return algorithm;
	}

	/// <summary>
	/// Returns the S2K parameters, which ProtectSecretKey uses to derive the key and WriteBody
	/// writes for usage 254 or 255.
	/// </summary>
	public S2kParameters GetModulusLength() {
	    base.U();
	    S2kParameters parameters = s2k;
	    return parameters;
	}

	/// <summary>
	/// Returns rsaD's bytes; GetPrivateKey puts them in RSAParameters.D.
	/// </summary>
	public byte[] GetPrimeP() {
	    base.U();
	    byte[] value = rsaD.m();
	    return value;
	}

	public int GetRsaDLength() {
	    base.U();
	    int length = rsaD.K();
	    return length;
	}

	/// <summary>
	/// The length is passed to rsaD.v as given; callers in this class pass the array length.
	/// </summary>
	public void SetRsaD(byte[] value, int length) {
	    rsaD.v(value, length);
	    base.A();
	    return ;
	}

	public byte[] GetRsaU() {
	    base.U();
	    byte[] value = rsaU.m();
	    return value;
	}

	public int GetExponentLength() {
	    base.U();
	    int length = rsaU.K();
	    return length;
	}

	/// <summary>
	/// Writes rsaU; SetKeyMaterial stores the ComputeModInverse result through it.
	/// </summary>
	public void SetEcPoint(byte[] value, int length) {
	    rsaU.v(value, length);
	    base.A();
	    return ;
	}

	public byte[] GetDsaX() {
	    base.U();
	    byte[] value = dsaX.m();
	    return value;
	}

	public int GetDsaXLength() {
	    base.U();
	    int length = dsaX.K();
	    return length;
	}

	public void SetDsaX(byte[] value, int length) {
	    dsaX.v(value, length);
	    base.A();
	    return ;
	}

	/// <summary>
	/// Returns ecSecret's bytes.
	/// </summary>
	public byte[] GetPrimePLength() {
	    base.U();
	    byte[] value = ecSecret.m();
	    return value;
	}

	/// <summary>
	/// Returns ecSecret's length; the packet version comes from base.GetVersion.
	/// </summary>
	public int GetVersion() {
	    base.U();
	    int length = ecSecret.K();
	    return length;
	}

	/// <summary>
	/// Writes ecSecret; SetKeyMaterial routes every EC secret through here.
	/// </summary>
	public void SetPublicValue(byte[] value, int length) {
	    ecSecret.v(value, length);
	    base.A();
	    return ;
	}

	/// <summary>
	/// Calls L and U on the base first, then returns the length recorded by ReadBody or WriteBody.
	/// </summary>
	public override int GetBodyLength() {
	    ((PacketBase)this).L();
	    base.U();
	    int length = bodyLength;
	    return length;
	}

	public bool GetExponent() {
	    // True when decrypted values are already present: RSA d and u both non-empty, DSA/ElGamal
	    // x non-empty, or an EC secret non-empty. GetPrivateKey uses this to skip decryption.
	    bool hasKey = (((((GetRsaDLength() > 0) && (this.GetExponentLength() > 0)) || (GetDsaXLength() > 0)) || (this.GetVersion() > 0)));
	    return hasKey;
	}

	/// <summary>
	/// Decrypts only when no secret values are loaded, then starts from the base key material and
	/// adds the secret fields for the base algorithm. Any algorithm outside 1–3, 16–19 and 22
	/// throws code 109.
	/// </summary>
	public object GetPrivateKey(string passphrase) {
	    object keyMaterial = null;
	    bool flag = false;
	    EccKey eccKey = null;
	    TextBuffer message = null;
	    ElgamalKey elgamalKey = null;
	    object result;
	    flag = this.GetExponent();
	    if (!flag) {
		this.DecryptSecretKey(passphrase);
	    }
	    keyMaterial = GetKeyMaterial();
	    // DecryptSecretKey runs the same check before decrypting, so this check matters when
	    // decryption was skipped.
	    this.CheckVersion(base.GetVersion());
	    switch (base.GetAlgorithm()) {
	    case 1: case 2: case 3:
		// Only D, P and Q are set here; the remaining RSAParameters fields are those
		// GetKeyMaterial returned.
		System.Security.Cryptography.RSAParameters rsaParameters = (System.Security.Cryptography.RSAParameters)keyMaterial;
		rsaParameters.D = this.GetPrimeP();
		rsaParameters.P = base.GetPrimeP();
		rsaParameters.Q = GetPrimeQ();

		result = rsaParameters;
		break;
	    case 17:
		System.Security.Cryptography.DSAParameters dsaParameters = (System.Security.Cryptography.DSAParameters)keyMaterial;
		dsaParameters.X = GetDsaX();

		result = dsaParameters;
		break;
	    case 16:
		// When StringUtil.h is true, ElGamal is refused with code 109, as in SetKeyMaterial and
		// ApplyImportedKey.
		flag = StringUtil.h;
		if (flag) {
		    throw new InteropException(109, "ElGamal is not a FIPS compliant algorithm.");
		}
		else {
		    elgamalKey = (ElgamalKey)keyMaterial;
		    elgamalKey.c = GetDsaX();
		}

		result = elgamalKey;
		break;
	    case 18:
		eccKey = (EccKey)keyMaterial;
		// When Z() is true, the secret goes through StringHelper2.K and then StringHelper2.LK into
		// E; SetKeyMaterial applies the same two calls on the way in.
		flag = eccKey.Z();
		if (flag) {
		    eccKey.E = StringHelper2.K(this.GetPrimePLength());
		    StringHelper2.LK(eccKey.E);
		}
		else {
		    eccKey.fku = this.GetPrimePLength();
		}

		result = eccKey;
		break;
	    // Algorithm 19 always fills fku and 22 always fills E, without testing Z().
	    case 19:
		eccKey = (EccKey)keyMaterial;
		eccKey.fku = this.GetPrimePLength();

		result = eccKey;
		break;
	    case 22:
		eccKey = (EccKey)keyMaterial;
		eccKey.E = this.GetPrimePLength();

		result = eccKey;
		break;
	    default:
		message = new TextBuffer();
		message.U("Unsupport public-key algorithms: ");
		message.L(CryptoHelper2.mi(base.GetAlgorithm()));
		throw new InteropException(109, message.L());
	    }
	    return result;
	}

	/// <summary>
	/// Stores the public part through the base, then picks the secret fields by the runtime type of
	/// keyMaterial and sets the base algorithm to match: RSA 1, DSA 17, ElGamal 16, EC 22, 18 or
	/// 19. Array lengths are read directly, so a null D, P, Q, X, c, E or fku throws.
	/// </summary>
	public override void SetKeyMaterial(object keyMaterial) {
	    base.SetKeyMaterial(keyMaterial);
	    bool flag = false;
	    System.Security.Cryptography.RSAParameters rsaParameters = default(System.Security.Cryptography.RSAParameters);
	    TextBuffer inverse = null;
	    System.Security.Cryptography.DSAParameters dsaParameters = default(System.Security.Cryptography.DSAParameters);
	    ElgamalKey elgamalKey = null;
	    EccKey eccKey = null;
	    byte[] secret = null;
	    TextBuffer message = null;
	    flag = (keyMaterial is System.Security.Cryptography.RSAParameters);
	    if (flag) {
		rsaParameters = (System.Security.Cryptography.RSAParameters)keyMaterial;
		inverse = new TextBuffer();
		SetRsaD(rsaParameters.D, rsaParameters.D.Length);
		this.SetPrimeP(rsaParameters.P, rsaParameters.P.Length);
		SetPrimeQ(rsaParameters.Q, rsaParameters.Q.Length);
		// The fourth RSA value is computed from p and q instead of being taken from the
		// RSAParameters, then stored in rsaU.
		ComputeModInverse(PrimeP, base.PrimeQ, inverse);
		SetEcPoint(inverse.m(), inverse.K());

		base.SetAlgorithm((byte)1);
	    }
	    else {
		flag = (keyMaterial is System.Security.Cryptography.DSAParameters);
		if (flag) {
		    dsaParameters = (System.Security.Cryptography.DSAParameters)keyMaterial;
		    SetDsaX(dsaParameters.X, dsaParameters.X.Length);

		    base.SetAlgorithm((byte)17);
		}
		else {
		    flag = (keyMaterial is ElgamalKey);
		    if (flag) {
			flag = StringUtil.h;
			if (flag) {
			    throw new InteropException(109, "ElGamal is not a FIPS compliant algorithm.");
			}
			else {
			    elgamalKey = (ElgamalKey)keyMaterial;
			    SetDsaX(elgamalKey.c, elgamalKey.c.Length);
			}

			base.SetAlgorithm((byte)16);
		    }
		    else {
			flag = (keyMaterial is EccKey);
			if (flag) {
			    eccKey = (EccKey)keyMaterial;
			    // Wb() is tested before Z(), so a key for which both return true is stored as
			    // algorithm 22.
			    flag = eccKey.Wb();
			    if (flag) {
				SetPublicValue(eccKey.E, eccKey.E.Length);
				base.SetAlgorithm((byte)22);
			    }
			    else {
				flag = eccKey.Z();
				if (flag) {
				    secret = StringHelper2.K(eccKey.E);
				    StringHelper2.LK(secret);
				    SetPublicValue(secret, secret.Length);
				    base.SetAlgorithm((byte)18);
				}
				else {
				    SetPublicValue(eccKey.fku, eccKey.fku.Length);
				    base.SetAlgorithm((byte)19);
				}
			    }
			}
			else {
			    // Any other type throws code 109, naming the current base algorithm.
			    message = new TextBuffer();
			    message.U("Unsupport public-key algorithms: ");
			    message.L(CryptoHelper2.mi(base.GetAlgorithm()));
			    throw new InteropException(109, message.L());
			}
		    }
		}
	    }
	}

	/// <summary>
	/// Rebuilds secretData from the current secret values. Version 3 goes to ProtectV3SecretKey.
	/// Other versions force usage to 0 when CryptoHelper2.rS(passphrase) is true, and to 254 when
	/// it was 0. The values are then encoded with a check value appended, and the block is
	/// encrypted unless usage is 0.
	/// </summary>
	private void ProtectSecretKey(string passphrase) {
	    bool flag = (base.GetVersion() == 3);
	    if (flag) {
		// For version 3, throws code 122 when rS(passphrase) is true while usage is nonzero.
		flag = !(CryptoHelper2.rS(passphrase)) || (this.GetModulus() == 0);
		if (!flag) {
		    throw new InteropException(122, CryptoHelper2.rD(122));
		}
		else {
		    this.ProtectV3SecretKey(passphrase);
		}
	    }
	    else {
		flag = CryptoHelper2.rS(passphrase);
		if (flag) {
		    this.SetS2kUsage(0);
		}
		else {
		    flag = (this.GetModulus() == 0);
		    if (flag) {
			this.SetS2kUsage(254);
		    }
		}

		TextBuffer plain = new TextBuffer();
		try {
		    switch (base.GetAlgorithm()) {
		    case 1: case 2: case 3:
			PacketBase.e(plain, this.GetPrimeP(), this.GetRsaDLength());
			// Values are written as d, then the smaller prime first. When p is not below q, q and
			// p are written swapped, and the fourth value is recomputed by ComputeModInverse with
			// its arguments swapped too, instead of using rsaU.
			flag = IsPrimePLessThanPrimeQ();
			if (flag) {
			    PacketBase.e(plain, base.GetPrimeP(), base.GetPrimePLength());
			    PacketBase.e(plain, GetPrimeQ(), this.GetPrimeQLength());
			    PacketBase.e(plain, GetRsaU(), this.GetExponentLength());
			}
			else {
			    TextBuffer inverse = new TextBuffer();

			    PacketBase.e(plain, GetPrimeQ(), this.GetPrimeQLength());
			    PacketBase.e(plain, base.GetPrimeP(), base.GetPrimePLength());
			    ComputeModInverse(base.PrimeQ, PrimeP, inverse);
			    PacketBase.e(plain, inverse.m(), inverse.K());
			}

			break;
		    case 16: case 17:
			PacketBase.e(plain, this.GetDsaX(), this.GetDsaXLength());
			break;
		    case 18: case 19: case 22:
			PacketBase.e(plain, this.GetPrimePLength(), this.GetVersion());
			break;
		    default:
			TextBuffer message = new TextBuffer();
			message.U("Unsupport public-key algorithms: ");
			message.L(CryptoHelper2.mi(base.GetAlgorithm()));
			throw new InteropException(109, message.L());
		    }

		    // Usage 254 appends a CryptoHelper2.w(2) digest of the encoded values, and other
		    // usages append CryptoHelper2.K's value of the plain bytes. Either way the check value
		    // is added before encryption, so it ends up inside the ciphertext.
		    flag = (this.GetModulus() == 254);
		    if (flag) {
			BlockCipher digest = CryptoHelper2.w(2);
			CryptoHelper2.m(digest, plain.m(), plain.K());
			CryptoHelper2.K(digest, plain);
		    }
		    else {
			CryptoHelper2.K(plain.m(), plain.K(), plain);
		    }

		    flag = (this.GetModulus() != 0);
		    if (flag) {
			UploadStream key = new UploadStream();
			// Usages 254 and 255 derive the key from the S2K parameters; other nonzero usages use
			// a CryptoHelper2.w(1) digest of the passphrase bytes.
			flag = (((this.GetModulus() == 254)) || ((this.GetModulus() == 255)));
			if (flag) {
			    this.GetModulusLength().O(key, passphrase, CryptoHelper2.fL(this.GetAlgorithm()));
			}
			else {
			    TextBuffer passphraseBytes = new TextBuffer();
			    CryptoHelper2.D(passphraseBytes, passphrase);
			    BlockCipher passphraseDigest = CryptoHelper2.w(1);
			    CryptoHelper2.m(passphraseDigest, passphraseBytes.m(), passphraseBytes.K());
			    CryptoHelper2.e(passphraseDigest, key);
			}

			TextBuffer iv = new TextBuffer();
			// The IV is CryptoHelper2.U(symmetric algorithm) / 8 bytes, and encryption is CFB
			// without padding.
			CryptoHelper2.O(iv, (CryptoHelper2.U(this.GetAlgorithm()) / 8));
			BlockCipher cipher = CryptoHelper2.L(this.GetAlgorithm(), key.U(), iv.m(), false,System.Security.Cryptography.CipherMode.CFB,System.Security.Cryptography.PaddingMode.None);
			TextBuffer encrypted = new TextBuffer();
			encrypted.A(cipher.K(plain.m(), 0, plain.K(), true));
			// plain is emptied and refilled, so from here it holds the IV followed by the
			// ciphertext instead of the plain encoding.
			plain.i();
			plain.Q(iv.m(), iv.K());
			plain.Q(encrypted.m(), encrypted.K());
		    }

		    secretData.v(plain.m(), plain.K());
		    base.A();
		} catch (System.Exception ex) {
		    // Any failure, including the unsupported-algorithm throw, is rewrapped with code 123.
		    throw new InteropException(ex, 123, CryptoHelper2.S(123, InteropException.GetFullMessage(ex)));
		}
	    }
	    return ;
	}

	/// <summary>
	/// Turns the secret block into the per-algorithm buffers. Imported keys bypass secretData
	/// entirely. For usage 254 or 255 it returns without work when the S2K parameters' h() is true.
	/// An empty secretData throws 508, and rS(passphrase) true with nonzero usage throws 122.
	/// </summary>
	public void DecryptSecretKey(string passphrase) {
	    this.CheckVersion(base.GetVersion());
	    bool flag = HasImportedKey();
	    if (flag) {
		this.ApplyImportedKey(passphrase, false);
	    }
	    else {
		int usage = this.GetModulus();
		S2kParameters parameters = this.GetModulusLength();
		flag = ((usage == 255) || (usage == 254)) && parameters.h();
		if (flag) {
		    return ;
		}

		flag = (secretData.K() <= 0);
		if (flag) {
		    throw new InteropException(508, "No secret key data.");
		}

		flag = CryptoHelper2.rS(passphrase) && (usage != 0);
		if (flag) {
		    throw new InteropException(122, CryptoHelper2.rD(122));
		}

		flag = (base.GetVersion() == 3);
		if (flag) {
		    this.DecryptV3SecretKey(passphrase);
		}
		else {
		    TextBuffer decrypted = new TextBuffer();
		    try {
			// Version 4 decrypts the whole block, then reads the values back in the order
			// ProtectSecretKey wrote them. Each target buffer is cleared first, and any failure,
			// including an unknown algorithm, surfaces as code 122.
			PgpPrivateKeyImporter.DecryptSecretData(this.GetAlgorithm(), usage, passphrase, parameters, secretData.m(), secretData.K(), decrypted);
			PacketBase reader = new PacketBase();
			reader.h(decrypted.m(), decrypted.K());
			switch (base.GetAlgorithm()) {
			case 1: case 2: case 3:
			    rsaD.i();
			    PrimeP.i();
			    base.PrimeQ.i();
			    rsaU.i();
			    reader.e(rsaD);
			    reader.e(PrimeP);
			    reader.e(base.PrimeQ);
			    reader.e(rsaU);
			    break;
			case 16: case 17:
			    dsaX.i();
			    reader.e(dsaX);
			    break;
			case 18: case 19: case 22:
			    ecSecret.i();
			    reader.e(ecSecret);
			    break;
			default:
			    TextBuffer message = new TextBuffer();
			    message.U("Unsupport public-key algorithms: ");
			    message.L(CryptoHelper2.mi(base.GetAlgorithm()));
			    throw new InteropException(109, message.L());
			}
		    } catch (System.Exception ex) {
			throw new InteropException(ex, 122, CryptoHelper2.rD(122));
		    }
		}
	    }
	    return ;
	}

	/// <summary>
	/// importedKey is assigned before LoadFromFile runs, so if loading throws, the new importer
	/// stays in place.
	/// </summary>
	public void LoadKeyData(string path) {
	    importedKey = new PgpPrivateKeyImporter();
	    importedKey.LoadFromFile(path);
	    ((PacketBase)this).S();
	    return ;
	}

	/// <summary>
	/// In version 3 layout, secretData holds the IV, then four values whose contents are encrypted
	/// separately, then a 2-byte check value. For example, with a 300-byte block and an 8-byte IV,
	/// the body is bytes 8–297 (290 bytes) and the check value is bytes 298–299.
	/// </summary>
	private void DecryptV3SecretKey(string passphrase) {
	    bool flag = (base.GetAlgorithm() == 1);
	    if (!flag) {
		throw new InteropException(109, "Version 3 key packet only support RSA public-key algorithm.");
	    }

	    try {
		TextBuffer iv = new TextBuffer();
		TextBuffer body = new TextBuffer();
		TextBuffer checksum = new TextBuffer();
		iv.v(secretData.m(), (CryptoHelper2.U(this.GetAlgorithm()) / 8));
		body.v(secretData.fO(iv.K()), ((secretData.K() - iv.K()) - 2));
		checksum.v(secretData.fO((iv.K() + body.K())), 2);
		PacketBase reader = new PacketBase();
		reader.h(body.m(), body.K());
		TextBuffer partD = new TextBuffer();
		TextBuffer partP = new TextBuffer();
		TextBuffer partQ = new TextBuffer();
		TextBuffer partU = new TextBuffer();
		TextBuffer plain = new TextBuffer();
		// The values are read from the body in stored order: d, p, q, u.
		reader.g(partD, false);
		reader.g(partP, false);
		reader.g(partQ, false);
		reader.g(partU, false);
		// The key is a CryptoHelper2.w(1) digest of the passphrase bytes, as in
		// ProtectV3SecretKey.
		UploadStream key = new UploadStream();
		TextBuffer passphraseBytes = new TextBuffer();
		CryptoHelper2.D(passphraseBytes, passphrase);
		BlockCipher digest = CryptoHelper2.w(1);
		CryptoHelper2.m(digest, passphraseBytes.m(), passphraseBytes.K());
		CryptoHelper2.e(digest, key);
		BlockCipher cipher = CryptoHelper2.L(this.GetAlgorithm(), key.U(), iv.m(), true,System.Security.Cryptography.CipherMode.CFB,System.Security.Cryptography.PaddingMode.None);
		plain.i();
		plain.A(cipher.e(partD.m(), 0, partD.K(), true));
		// The last IV-length ciphertext bytes of d become the IV for p, and p and q chain the same
		// way. Each tail is taken before that part's rD(plain) call, so this order must stay.
		iv.v(partD.fO((partD.K() - iv.K())), iv.K());
		partD.rD(plain);
		cipher = CryptoHelper2.L(this.GetAlgorithm(), key.U(), iv.m(), true,System.Security.Cryptography.CipherMode.CFB,System.Security.Cryptography.PaddingMode.None);
		plain.i();
		plain.A(cipher.e(partP.m(), 0, partP.K(), true));
		iv.v(partP.fO((partP.K() - iv.K())), iv.K());
		partP.rD(plain);
		cipher = CryptoHelper2.L(this.GetAlgorithm(), key.U(), iv.m(), true,System.Security.Cryptography.CipherMode.CFB,System.Security.Cryptography.PaddingMode.None);
		plain.i();
		plain.A(cipher.e(partQ.m(), 0, partQ.K(), true));
		iv.v(partQ.fO((partQ.K() - iv.K())), iv.K());
		partQ.rD(plain);
		cipher = CryptoHelper2.L(this.GetAlgorithm(), key.U(), iv.m(), true,System.Security.Cryptography.CipherMode.CFB,System.Security.Cryptography.PaddingMode.None);
		plain.i();
		plain.A(cipher.e(partU.m(), 0, partU.K(), true));
		partU.rD(plain);
		// The decrypted values are re-encoded and compared with the stored 2-byte value.
		body.i();
		PacketBase.e(body, partD.m(), partD.K());
		PacketBase.e(body, partP.m(), partP.K());
		PacketBase.e(body, partQ.m(), partQ.K());
		PacketBase.e(body, partU.m(), partU.K());
		TextBuffer computed = new TextBuffer();
		CryptoHelper2.K(body.m(), body.K(), computed);
		flag = checksum.A(computed.m(), computed.K());
		if (!flag) {
		    // On a mismatch, d is still kept when its length is not a multiple of 8 and
		    // CheckRsaPrivateExponent accepts it; p, q and u are then cleared. Otherwise code 122
		    // is thrown.
		    flag = ((partD.K() % 8) == 0) || !(this.CheckRsaPrivateExponent(partD.m()));
		    if (!flag) {
			partP.i();
			partQ.i();
			partU.i();
		    }
		    else {
			throw new InteropException(122, CryptoHelper2.rD(122));
		    }
		}

		// The stored buffers change only after all four values are decrypted and checked, so an
		// earlier throw leaves them unchanged.
		PrimeP.rD(partP);
		base.PrimeQ.rD(partQ);
		rsaU.rD(partU);
		rsaD.rD(partD);
	    } catch (System.Exception ex) {
		throw new InteropException(ex, 122, CryptoHelper2.rD(122));
	    }
	    return ;
	}

	/// <summary>
	/// Unprotects the imported key with the passphrase and passes its parameters to SetKeyMaterial
	/// by type: 1 RSA, 2 DSA, 3 EC, 4 ElGamal. Any other type sets nothing. With protect true,
	/// secretData is then rebuilt.
	/// </summary>
	private void ApplyImportedKey(string passphrase, bool protect) {
	    importedKey.UnprotectKey(passphrase);
	    int keyType = importedKey.GetKeyType();
	    bool flag = (keyType == 1);
	    if (flag) {
		System.Security.Cryptography.RSAParameters rsaParameters = default(System.Security.Cryptography.RSAParameters);
		importedKey.CopyRsaParameters(ref rsaParameters);
		CipherRegistry.Ps(ref rsaParameters);
		this.SetKeyMaterial((object)rsaParameters);
	    }
	    else {
		flag = (keyType == 2);
		if (flag) {
		    System.Security.Cryptography.DSAParameters dsaParameters = default(System.Security.Cryptography.DSAParameters);
		    importedKey.CopyDsaParameters(ref dsaParameters);
		    CipherRegistry.PU(ref dsaParameters);
		    this.SetKeyMaterial((object)dsaParameters);
		}
		else {
		    flag = (keyType == 3);
		    if (flag) {
			// The base algorithm is saved because SetKeyMaterial overwrites it, and 18 or 19 is
			// restored afterwards. For example, a stored 19 with an EccKey whose Z() is true
			// becomes 18 in SetKeyMaterial, then 19 again here; a stored 22 is not restored.
			byte algorithm = base.GetAlgorithm();
			EccKey eccKey = new EccKey();
			importedKey.CopyEccParameters(ref eccKey);
			this.SetKeyMaterial(eccKey);
			flag = (algorithm == 18) || (algorithm == 19);
			if (flag) {
			    base.SetAlgorithm(algorithm);
			}
		    }
		    else {
			flag = (keyType == 4);
			if (flag) {
			    flag = StringUtil.h;
			    if (flag) {
				throw new InteropException(109, "ElGamal is not a FIPS compliant algorithm.");
			    }
			    else {
				ElgamalKey elgamalKey = new ElgamalKey();
				importedKey.CopyElgamalParameters(ref elgamalKey);
				this.SetKeyMaterial(elgamalKey);
			    }
			}
		    }
		}
	    }
	    flag = protect;
	    if (flag) {
		this.ProtectSecretKey(passphrase);
	    }
	    return ;
	}

	/// <summary>
	/// Builds RSA parameters from the candidate d and the base's exponent and modulus, runs a fixed
	/// sample through rsa.y and then rsa.Q, and returns sample.rw on the result. Only
	/// CryptographicException becomes false; other exceptions propagate to the caller.
	/// </summary>
	private bool CheckRsaPrivateExponent(byte[] exponent) {
	    try {
		BlockCipher rsa = new BlockCipher();
		System.Security.Cryptography.RSAParameters parameters = default(System.Security.Cryptography.RSAParameters);
		parameters.D = exponent;
		parameters.Exponent = base.GetExponent();
		parameters.Modulus = base.GetModulus();

		rsa.b(parameters);
		TextBuffer sample = new TextBuffer();
		sample.U("Hello Kitty");
		byte[] encrypted = rsa.y(sample.m());
		byte[] decrypted = rsa.Q(encrypted);

		bool matches = sample.rw(decrypted);
		return matches;
	    } catch (System.Security.Cryptography.CryptographicException) {
		return false;
	    }
	}

	/// <summary>
	/// Writes a version 3 block: the key is a w(1) digest of the passphrase, and d, p, q and u are
	/// encrypted one after another in CFB. Each IV is the last IV-length bytes of the previous
	/// ciphertext. secretData becomes the IV, then PacketBase.y output and ciphertext for each
	/// value, then a check value over the plain encoding.
	/// </summary>
	private void ProtectV3SecretKey(string passphrase) {
	    bool flag = (base.GetAlgorithm() == 1);
	    if (!flag) {
		throw new InteropException(109, "Version 3 key packet only support RSA public-key algorithm.");
	    }
	    // ReadBody reads a usage other than 0, 254 or 255 back as the symmetric algorithm itself,
	    // so usage and algorithm must stay equal here.
	    this.SetS2kUsage(this.GetAlgorithm());
	    try {
		UploadStream key = new UploadStream();
		TextBuffer passphraseBytes = new TextBuffer();
		CryptoHelper2.D(passphraseBytes, passphrase);
		BlockCipher digest = CryptoHelper2.w(1);
		CryptoHelper2.m(digest, passphraseBytes.m(), passphraseBytes.K());
		CryptoHelper2.e(digest, key);
		TextBuffer iv = new TextBuffer();
		TextBuffer nextIv = new TextBuffer();
		CryptoHelper2.O(iv, (CryptoHelper2.U(this.GetAlgorithm()) / 8));
		BlockCipher cipher = CryptoHelper2.L(this.GetAlgorithm(), key.U(), iv.m(), false,System.Security.Cryptography.CipherMode.CFB,System.Security.Cryptography.PaddingMode.None);
		TextBuffer encryptedD = new TextBuffer();
		encryptedD.A(cipher.K(this.GetPrimeP(), 0, this.GetRsaDLength(), true));
		nextIv.v(encryptedD.fO((encryptedD.K() - iv.K())), iv.K());
		TextBuffer encryptedP = new TextBuffer();
		cipher = CryptoHelper2.L(this.GetAlgorithm(), key.U(), nextIv.m(), false,System.Security.Cryptography.CipherMode.CFB,System.Security.Cryptography.PaddingMode.None);
		encryptedP.A(cipher.K(base.GetPrimeP(), 0, base.GetPrimePLength(), true));
		nextIv.v(encryptedP.fO((encryptedP.K() - iv.K())), iv.K());
		TextBuffer encryptedQ = new TextBuffer();
		cipher = CryptoHelper2.L(this.GetAlgorithm(), key.U(), nextIv.m(), false,System.Security.Cryptography.CipherMode.CFB,System.Security.Cryptography.PaddingMode.None);
		encryptedQ.A(cipher.K(this.GetPrimeQ(), 0, this.GetPrimeQLength(), true));
		nextIv.v(encryptedQ.fO((encryptedQ.K() - iv.K())), iv.K());
		TextBuffer encryptedU = new TextBuffer();
		cipher = CryptoHelper2.L(this.GetAlgorithm(), key.U(), nextIv.m(), false,System.Security.Cryptography.CipherMode.CFB,System.Security.Cryptography.PaddingMode.None);
		encryptedU.A(cipher.K(this.GetRsaU(), 0, this.GetExponentLength(), true));
		secretData.i();
		secretData.Q(iv.m(), iv.K());
		PacketBase.y(secretData, this.GetPrimeP(), this.GetRsaDLength());
		secretData.Q(encryptedD.m(), encryptedD.K());
		PacketBase.y(secretData, base.GetPrimeP(), base.GetPrimePLength());
		secretData.Q(encryptedP.m(), encryptedP.K());
		PacketBase.y(secretData, this.GetPrimeQ(), this.GetPrimeQLength());
		secretData.Q(encryptedQ.m(), encryptedQ.K());
		PacketBase.y(secretData, this.GetRsaU(), this.GetExponentLength());
		secretData.Q(encryptedU.m(), encryptedU.K());
		TextBuffer plain = new TextBuffer();
		PacketBase.e(plain, this.GetPrimeP(), this.GetRsaDLength());
		PacketBase.e(plain, base.GetPrimeP(), base.GetPrimePLength());
		PacketBase.e(plain, this.GetPrimeQ(), this.GetPrimeQLength());
		PacketBase.e(plain, this.GetRsaU(), this.GetExponentLength());
		CryptoHelper2.K(plain.m(), plain.K(), secretData);
		base.A();
	    } catch (System.Exception ex) {
		throw new InteropException(ex, 123, CryptoHelper2.rD(123));
	    }
	    return ;
	}

	/// <summary>
	/// Only versions 3 and 4 pass; any other version throws 108 naming it.
	/// </summary>
	private void CheckVersion(int version) {
	    bool supported = (version == 3) || (version == 4);
	    if (!supported) {
		TextBuffer message = new TextBuffer();
		message.U("Do not support version ");
		message.i(version);
		message.L(" secret key or secret-subkey packet");
		throw new InteropException(108, message.L());
	    }
	    return ;
	}

	private bool IsPrimePLessThanPrimeQ() {
	    // Both primes are built as BigNumber with sign 1; the result is true when p compares below
	    // q through Ag.
	    BigNumber primeP = new BigNumber(1, PrimeP.m());
	    BigNumber primeQ = new BigNumber(1, base.PrimeQ.m());
	    bool less = primeP.Ag(primeQ) < 0;
	    return less;
	}

	/// <summary>
	/// Arguments are value then modulus: SetKeyMaterial passes (p, q), and ProtectSecretKey's
	/// swapped branch passes (q, p).
	/// </summary>
	private void ComputeModInverse(TextBuffer value, TextBuffer modulus, TextBuffer result) {
	    BigNumber number = new BigNumber(1, value.m());
	    BigNumber divisor = new BigNumber(1, modulus.m());
	    result.A(CryptoHelper2.A(number.dP(divisor)));
	    return ;
	}

	/// <summary>
	/// Writes the base part, records its length as bodyLength, then the usage/algorithm header and
	/// secretData. Usage 0 writes one byte, and 254 or 255 write usage, algorithm and S2K
	/// parameters. Any other usage writes only the algorithm byte, which ReadBody takes as the
	/// usage.
	/// </summary>
	protected internal override void WriteBody(TextBuffer output) {
	    base.WriteBody(output);
	    bodyLength = output.K();
	    bool flag = (s2kUsage == 0);
	    if (flag) {
		PacketBase.A(output, s2kUsage, 1);
	    }
	    else {
		flag = (s2kUsage != 254) && !(s2kUsage == 255);
		if (!flag) {
		    PacketBase.A(output, s2kUsage, 1);
		    PacketBase.A(output, symmetricAlgorithm, 1);

		    PacketBase.R(output, s2k);
		}
		else {
		    PacketBase.A(output, symmetricAlgorithm, 1);
		}
	    }

	    // Throws 113 when secretData is empty and no key was imported. The setters do not rebuild
	    // secretData, so a Protect method must run after the last value change.
	    flag = ((secretData.K() <= 0) && !(this.HasImportedKey()));
	    if (flag) {
		throw new InteropException(113, CryptoHelper2.rD(113));
	    }

	    output.Q(secretData.m(), secretData.K());
	    return ;
	}

	/// <summary>
	/// Mirrors WriteBody: after the base part it reads one usage byte, and for 254 or 255 also the
	/// algorithm and S2K parameters. Usage 0 sets the algorithm to 0, and any other usage doubles
	/// as the algorithm. Last, secretData is cleared and passed to U with -1.
	/// </summary>
	protected internal override void ReadBody() {
	    base.ReadBody();
	    bodyLength = base.rm();
	    s2kUsage = i(1);
	    bool flag = (s2kUsage == 0);
	    if (flag) {
		symmetricAlgorithm = 0;
	    }
	    else {
		flag = (s2kUsage != 254) && !(s2kUsage == 255);
		if (!flag) {
		    symmetricAlgorithm = i(1);
		    base.O(s2k);
		}
		else {
		    symmetricAlgorithm = s2kUsage;
		}
	    }

	    secretData.i();
	    U(secretData, -1);
	    return ;
	}

	private bool HasImportedKey() {
	    bool imported = !(null == importedKey);
	    return imported;
	}

	/// <summary>
	/// Appends to the base's TextBuilder the usage, an encryption summary, then either the secret
	/// values or the secretData length. Only the rsaD and dsaX lengths choose between them, so an
	/// EC key whose secret is only in ecSecret prints the encrypted length.
	/// </summary>
	public override string ToString() {
	    base.ToString();
	    TextBuilder.L("\r\n\tS2K Usage: ");
	    TextBuilder.i(this.GetModulus());
	    TextBuilder.L("\r\n\tSecret-Key Encryption: ");
	    string text = null;
	    bool flag = (this.GetModulus() == 0);
	    if (flag) {
		TextBuilder.L("Unencrypted");
	    }
	    else {
		flag = (((this.GetModulus() != 254)) && (!(this.GetModulus() == 255)));
		if (!flag) {
		    TextBuilder.L("\r\n\t\tSymmetric Alg: ");
		    TextBuilder.L(CryptoHelper2.mp(this.GetAlgorithm()));
		    TextBuilder.L("\r\n\t\tS2K: ");
		    TextBuilder.L(s2k.ToString());
		}
		else {
		    TextBuilder.L("\r\n\t\tSymmetric Alg: ");
		    TextBuilder.L(CryptoHelper2.mp(this.GetAlgorithm()));
		}
	    }

	    flag = (((this.GetRsaDLength() <= 0) && (!(this.GetDsaXLength() > 0))));
	    if (!flag) {
		switch (base.GetAlgorithm()) {
		case 1: case 2: case 3:
		    TextBuilder.L("\r\n\td: ");
		    CryptoHelper2.D(this.GetPrimeP(), this.GetRsaDLength(), TextBuilder);
		    TextBuilder.L("\r\n\tp: ");
		    CryptoHelper2.D(base.GetPrimeP(), base.GetPrimePLength(), TextBuilder);
		    TextBuilder.L("\r\n\tq: ");
		    CryptoHelper2.D(this.GetPrimeQ(), this.GetPrimeQLength(), TextBuilder);
		    TextBuilder.L("\r\n\tu: ");
		    CryptoHelper2.D(this.GetRsaU(), this.GetExponentLength(), TextBuilder);
		    break;
		case 16: case 17:
		    TextBuilder.L("\r\n\tx: ");
		    CryptoHelper2.D(this.GetDsaX(), this.GetDsaXLength(), TextBuilder);
		    break;
		case 18: case 19: case 22:
		    TextBuilder.L("\r\n\tsk: ");
		    CryptoHelper2.D(this.GetPrimePLength(), this.GetVersion(), TextBuilder);
		    break;
		default:
		    TextBuilder.L("\r\n\tUnsupported public-key algorithm");
		    break;
		}
	    }
	    else {
		TextBuilder.L("\r\n\t[Encrypted Data] len: ");
		TextBuilder.i(secretData.K());
	    }

	    text = TextBuilder.L();
	    return text;
	}

	/// <summary>
	/// Copies the base fields, then the secret fields only when the source is a secret packet. A
	/// fresh importer is built with CopyFrom, so the two packets never hold the same importer
	/// object.
	/// </summary>
	public override void CopyFieldsFrom(PublicKeyPacket source) {
	    base.CopyFieldsFrom(source);
	    bool isSecretKey = (((PacketBase)source).K() == 7) || (((PacketBase)source).K() == 5);
	    if (isSecretKey) {
		SecretKeyPacket other = (SecretKeyPacket)(object)source;
		s2kUsage = other.s2kUsage;
		symmetricAlgorithm = other.symmetricAlgorithm;
		s2k.b(other.s2k);
		secretData.rD(other.secretData);
		rsaD.rD(other.rsaD);
		rsaU.rD(other.rsaU);
		dsaX.rD(other.dsaX);
		ecSecret.rD(other.ecSecret);
		bodyLength = other.bodyLength;
		bool hasImported = !(null == other.importedKey);
		if (hasImported) {
		    importedKey = new PgpPrivateKeyImporter();
		    importedKey.CopyFrom(other.importedKey);
		}
		else {
		    importedKey = null;
		}
	    }
	    return ;
	}
    }

    /// <summary>
    /// Differs from SecretKeyPacket only in passing 7 to L in its constructor; everything else is
    /// inherited.
    /// </summary>
    internal sealed class SecretSubkeyPacket : QueryRewriting.SecretKeyPacket {
	public SecretSubkeyPacket() {
	    ((PacketBase)this).L(7);
	}
    }
}
