/*
 * Converts keys held in a KeyContainer to and from text and byte formats: PKCS#8 and PKCS#1 PEM,
 * PBES2-wrapped PKCS#8, PuTTY key files, JWK JSON, SSH public keys, SSH2 private keys and OpenSSH
 * keys. Each exporter branches on key.f: 1 takes the RSA fields in fnw, 2 the DSA fields in fnx, 3
 * the EC data in C, and 4 the Edwards data in fny. Any other value throws an EdiException in every
 * exporter except BuildKeyBlob, which returns null instead. Binary layouts are assembled in
 * TerminalModeSet or BerEncoder buffers and then armored by ByteConverter helpers.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
namespace Archiving
{
internal sealed partial class KeyDecoder
{
	/// <summary>
	/// Builds the encrypted-key structure around data. The nesting is [oid, [[oid2, [salt,
	/// iterations]], [oid3, iv]]], followed by the ciphertext, and each ddo call closes the level
	/// being built. The salt, iteration count and IV passed to KeyDecoder.f are the same values
	/// written into the header, so the parameters recorded always match the ones used to encrypt.
	/// </summary>
	public static byte[] WrapWithPbes2(string password, byte[] data)
	{
		int iterations = 2048;
		string oid = "1.2.840.113549.1.5.13";
		string oid2 = "1.2.840.113549.1.5.12";
		string oid3 = "1.2.840.113549.3.7";
		// Salt and IV are both 8 bytes, and both are drawn afresh on every call.
		byte[] salt = IntegerConverter.xZ(8);
		byte[] iv = IntegerConverter.xZ(8);
		BerEncoder derDataObject = new BerEncoder();
		derDataObject.dgz(salt);
		derDataObject.dhm(iterations);
		derDataObject.ddo();
		BerEncoder derDataObject2 = new BerEncoder();
		derDataObject2.dhi(oid2);
		derDataObject2.dhk(derDataObject);
		derDataObject2.ddo();
		derDataObject = new BerEncoder();
		derDataObject.dhk(derDataObject2);
		derDataObject2 = new BerEncoder();
		derDataObject2.dhi(oid3);
		derDataObject2.dgz(iv);
		derDataObject2.ddo();
		derDataObject.dhk(derDataObject2);
		derDataObject.ddo();
		derDataObject2 = new BerEncoder();
		derDataObject2.dhi(oid);
		derDataObject2.dhk(derDataObject);
		derDataObject2.ddo();
		derDataObject = new BerEncoder();
		derDataObject.dhk(derDataObject2);
		// The ciphertext is appended after the algorithm block inside the outermost level. It is
		// only produced after the header buffers exist, but its inputs do not depend on them.
		byte[] encrypted = KeyDecoder.f(data, password, "DES-EDE3-CBC", salt, false, "hmacsha1", iterations, iv);
		derDataObject.dgz(encrypted);
		derDataObject.ddo();
		byte[] result = derDataObject.ddv();
		return result;
	}
	
	/// <summary>
	/// CipherSizes.mq or mk is applied by reference to the RSA or DSA fields when key.U() or
	/// key.w() is true, so the container itself may change. The PKCS#8 text is then passed through
	/// aS with the "PUBLIC KEY" label, and the result is stored in a new PemDocument.
	/// </summary>
	public static PemDocument ExportPublicPem(KeyContainer key)
	{
		PemDocument document;
		if (key.U())
		{
			CipherSizes.mq(ref key.fnw);
		}
		if (key.w())
		{
			CipherSizes.mk(ref key.fnx);
		}
		byte[] data = ByteConverter.aS(ByteConverter.sP(KeyDecoder.ExportPkcs8Base64(key)), "PUBLIC KEY");
		document = new PemDocument();
		document.L(data);
		return document;
	}
	
	/// <summary>
	/// Reverses ExportPublicPem: it reads the document bytes, applies al with the "PUBLIC KEY"
	/// label, and hands the resulting text to YQ, which fills key.
	/// </summary>
	public static void ImportPublicPem(KeyContainer key, PemDocument document)
	{
		string text = ByteConverter.sI(ByteConverter.al(document.M(), "PUBLIC KEY"));
		KeyDecoder.YQ(key, text);
	}
	
	/// <summary>
	/// Decodes the text into a fresh container and builds a blob with an empty password.
	/// ReadPkcs8Text has the same body.
	/// </summary>
	public static KeyBlob ReadPkcs8Key(string text)
	{
		KeyContainer key = new KeyContainer();
		KeyDecoder.DecodePrivateKey(key, text);
		KeyBlob result = KeyDecoder.BuildKeyBlob(key, "");
		return result;
	}
	
	/// <summary>
	/// Same shape as ReadPkcs8Key, except the container is filled by DecodePublicKey. ReadPkcs1Text
	/// has the same body.
	/// </summary>
	public static KeyBlob ReadPkcs1Key(string text)
	{
		KeyContainer key = new KeyContainer();
		KeyDecoder.DecodePublicKey(key, text);
		KeyBlob result = KeyDecoder.BuildKeyBlob(key, "");
		return result;
	}
	
	public static KeyBlob ReadPkcs8Text(string text)
	{
		KeyContainer key = new KeyContainer();
		KeyDecoder.DecodePrivateKey(key, text);
		KeyBlob result = KeyDecoder.BuildKeyBlob(key, "");
		return result;
	}
	
	public static KeyBlob ReadPkcs1Text(string text)
	{
		KeyContainer key = new KeyContainer();
		KeyDecoder.DecodePublicKey(key, text);
		KeyBlob result = KeyDecoder.BuildKeyBlob(key, "");
		return result;
	}
	
	/// <summary>
	/// Copies the key's components into the blob type that matches key.f. A component is copied
	/// only if it is non-null and non-empty, so any field that is absent keeps the blob's default.
	/// When key.f is not 1 to 4, the method returns null rather than throwing.
	/// </summary>
	public static KeyBlob BuildKeyBlob(KeyContainer key, string password)
	{
		KeyBlob blob = null;
		if (key.f == 1)
		{
			RsaKeyBlob rsaBlob = new RsaKeyBlob();
			if (key.fnw.Modulus != null && key.fnw.Modulus.Length > 0)
			{
				rsaBlob.l = new AsnInteger2(1, key.fnw.Modulus);
			}
			if (key.fnw.Exponent != null && key.fnw.Exponent.Length > 0)
			{
				rsaBlob.j = new AsnInteger2(1, key.fnw.Exponent);
			}
			if (key.fnw.D != null && key.fnw.D.Length > 0)
			{
				rsaBlob.O = new AsnInteger2(1, key.fnw.D);
			}
			if (key.fnw.P != null && key.fnw.P.Length > 0)
			{
				rsaBlob.x = new AsnInteger2(1, key.fnw.P);
			}
			if (key.fnw.Q != null && key.fnw.Q.Length > 0)
			{
				rsaBlob.I = new AsnInteger2(1, key.fnw.Q);
			}
			if (key.fnw.DP != null && key.fnw.DP.Length > 0)
			{
				rsaBlob.c = new AsnInteger2(1, key.fnw.DP);
			}
			if (key.fnw.DQ != null && key.fnw.DQ.Length > 0)
			{
				rsaBlob.a = new AsnInteger2(1, key.fnw.DQ);
			}
			if (key.fnw.InverseQ != null && key.fnw.InverseQ.Length > 0)
			{
				rsaBlob.r = new AsnInteger2(1, key.fnw.InverseQ);
			}
			rsaBlob.e(password);
			blob = rsaBlob;
		}
		else if (key.f == 3)
		{
			CurveRegistry ecBlob = new CurveRegistry();
			// The public point is copied only when both coordinates are present, together with the
			// curve code fcy. A key holding only the private scalar W gets just ecBlob.b.
			if (key.C.i != null && key.C.g != null && key.C.i.Length > 0 && key.C.g.Length > 0)
			{
				ecBlob.C = new AsnInteger2(1, key.C.i);
				ecBlob.fns = new AsnInteger2(1, key.C.g);
				ecBlob.n = key.C.fcy;
			}
			if (key.C.W != null && key.C.W.Length > 0)
			{
				ecBlob.b = new AsnInteger2(1, key.C.W);
			}
			ecBlob.I(password);
			blob = ecBlob;
		}
		else if (key.f == 4)
		{
			// The comment comes from the key's property collection under "comment"; if it is
			// missing, an empty string is passed.
			string comment = (string)CollectionUtil.s(key.k, "comment");
			blob = new EddsaKeyBlob(key.fny.fcy, key.fny.h, key.fny.k, (comment == null) ? "" : comment, password);
		}
		else if (key.f == 2)
		{
			DsaKeyBlob dsaBlob = new DsaKeyBlob();
			if (key.fnx.P != null && key.fnx.P.Length > 0)
			{
				dsaBlob.b = new AsnInteger2(1, key.fnx.P);
			}
			if (key.fnx.Q != null && key.fnx.Q.Length > 0)
			{
				dsaBlob.i = new AsnInteger2(1, key.fnx.Q);
			}
			if (key.fnx.G != null && key.fnx.G.Length > 0)
			{
				dsaBlob.K = new AsnInteger2(1, key.fnx.G);
			}
			if (key.fnx.Y != null && key.fnx.Y.Length > 0)
			{
				dsaBlob.V = new AsnInteger2(1, key.fnx.Y);
			}
			if (key.fnx.X != null && key.fnx.X.Length > 0)
			{
				dsaBlob.f = new AsnInteger2(1, key.fnx.X);
			}
			dsaBlob.e(password);
			blob = dsaBlob;
		}
		return blob;
	}
	
	/// <summary>
	/// Writes a PuTTY "PuTTY-User-Key-File-2" text file. It first builds the public and private
	/// blobs. If there is a passphrase, it pads the private blob, then computes the HMAC over the
	/// header fields and both blobs, then encrypts the private blob. It finally base64-encodes both
	/// blobs into 64-character lines under the header lines. An empty passphrase gives Encryption
	/// "none" and skips both padding and encryption.
	/// </summary>
	public static byte[] EncodePuttyKey(KeyContainer key, string passphrase, string comment)
	{
		string keyType = "";
		string keyComment = comment;
		string mac = "";
		string encryption = ((passphrase.Length > 0) ? "aes256-cbc" : "none");
		TerminalModeSet privateBlob = new TerminalModeSet();
		TerminalModeSet publicBlob = new TerminalModeSet();
		DateFormatter clock = new DateFormatter();
		int algorithm = key.f;
		if (algorithm == 1)
		{
			keyType = "ssh-rsa";
			// When the caller gives no comment, a default is made from the algorithm and the date
			// from a new DateFormatter, e.g. "rsa-key-" followed by yyyyMMdd digits.
			if (keyComment.Length == 0)
			{
				keyComment = "rsa-key-" + clock.M("yyyyMMdd");
			}
			publicBlob.TH("ssh-rsa");
			publicBlob.TD(key.fnw.Exponent);
			publicBlob.TD(key.fnw.Modulus);
			// The RSA private blob carries D, P, Q and InverseQ only. DP and DQ are not written.
			privateBlob.TD(key.fnw.D);
			privateBlob.TD(key.fnw.P);
			privateBlob.TD(key.fnw.Q);
			privateBlob.TD(key.fnw.InverseQ);
		}
		else if (algorithm == 2)
		{
			keyType = "ssh-dss";
			if (keyComment.Length == 0)
			{
				keyComment = "dsa-key-" + clock.M("yyyyMMdd");
			}
			publicBlob.TH("");
			publicBlob.TD(key.fnx.P);
			publicBlob.TD(key.fnx.Q);
			publicBlob.TD(key.fnx.G);
			publicBlob.TD(key.fnx.Y);
			privateBlob.TD(key.fnx.X);
		}
		else if (algorithm == 3)
		{
			if (keyComment.Length == 0)
			{
				keyComment = "ecdsa-key-" + clock.M("yyyyMMdd");
			}
			// Only curve codes 0, 1 and 2 are accepted here; each writes the key type and then the
			// curve name.
			int curve = key.C.fcy;
			if (curve == 0)
			{
				keyType = "ecdsa-sha2-nistp256";
				publicBlob.TH("ecdsa-sha2-nistp256");
				publicBlob.TH("nistp256");
			}
			else if (curve == 1)
			{
				keyType = "ecdsa-sha2-nistp384";
				publicBlob.TH("ecdsa-sha2-nistp384");
				publicBlob.TH("nistp384");
			}
			else if (curve == 2)
			{
				keyType = "ecdsa-sha2-nistp521";
				publicBlob.TH("ecdsa-sha2-nistp521");
				publicBlob.TH("nistp521");
			}
			else
			{
				throw new EdiException(283, "Unsupported algorithm.");
			}
			// The public point comes from X(false), and the private blob holds the raw bytes of
			// the scalar W.
			byte[] point = key.C.X(false);
			publicBlob.TD(point);
			privateBlob.s(key.C.W, 0, key.C.W.Length);
		}
		else if (algorithm == 4)
		{
			byte[] publicKey = key.fny.h;
			string edType = (key.fny.fcy == 3) ? "ssh-ed25519" : "ssh-ed448";
			keyType = edType;
			if (keyComment.Length == 0)
			{
				keyComment = ((key.fny.fcy == 3) ? "ed25519-key-" : "ed448-key-") + clock.M("yyyyMMdd");
			}
			publicBlob.TH(edType);
			publicBlob.TD(publicKey);
			byte[] privateKey = key.fny.k;
			// The Edwards private key is written as an explicit length followed by its bytes.
			privateBlob.Tb(privateKey.Length);
			privateBlob.L(privateKey);
		}
		else
		{
			throw new EdiException("Unsupported key algorithm.");
		}
		if (passphrase.Length > 0)
		{
			// Rounds the private blob up to the next multiple of 16 because the AES-CBC cipher
			// below uses PaddingMode.None. For example, a 37-byte blob gives (37+15)/16*16 = 48,
			// so 11 bytes are added. The padding bytes are the first bytes of the SHA-1 of the
			// blob itself. At most 15 are needed, which fits in the 20-byte digest.
			int paddedLength = (privateBlob.f() + 16 - 1) / 16 * 16;
			int padding = paddedLength - privateBlob.f();
			if (padding > 0)
			{
				try
				{
					byte[] hash = IntegerConverter.s("SHA1", privateBlob.y());
					privateBlob.c(hash, 0, padding);
				}
				catch (Exception error)
				{
					throw new EdiException(283, EdiException.j(error));
				}
			}
		}
		// The MAC is computed after padding and before encryption, so it covers the padded
		// plaintext private blob. Its key is the SHA-1 of the fixed label, followed by the
		// passphrase when one is given.
		try
		{
			TextBuffer macKey = new TextBuffer();
			macKey.dRo("putty-private-key-file-mac-key");
			if (passphrase.Length > 0)
			{
				macKey.dRu(passphrase);
			}
			TerminalModeSet macData = new TerminalModeSet();
			macData.TH(keyType);
			macData.TH(encryption);
			macData.TH(keyComment);
			macData.TD(publicBlob.y());
			macData.TD(privateBlob.y());
			IntegerConverter hmac = new IntegerConverter();
			hmac.M("HMACSHA1", IntegerConverter.s("SHA1", macKey.P()));
			hmac.e(macData.y(), 0, macData.f(), true);
			mac = ByteConverter.sD(hmac.dmE());
		}
		catch (Exception error)
		{
			throw new EdiException(283, EdiException.j(error));
		}
		TextBuffer privateData = new TextBuffer();
		if (passphrase.Length > 0)
		{
			try
			{
				byte[] aesKey = new byte[32];
				byte[] iv = new byte[16];
				byte[] plain = privateBlob.y();
				if (ByteConverter.av(encryption, "aes256-cbc"))
				{
					IntegerConverter cipher = new IntegerConverter();
					// The 32-byte AES key is the full 20-byte SHA-1 of (0, passphrase) followed by
					// the first 12 bytes of the SHA-1 of (1, passphrase). The second digest is
					// taken after ddg, over a seed that starts with 1 instead of 0.
					TerminalModeSet keySeed = new TerminalModeSet();
					keySeed.Tb(0);
					keySeed.L(ByteConverter.sQ(passphrase));
					byte[] firstDigest = IntegerConverter.s("SHA1", keySeed.y());
					keySeed.ddg();
					keySeed.Tb(1);
					keySeed.L(ByteConverter.sQ(passphrase));
					byte[] secondDigest = IntegerConverter.s("SHA1", keySeed.y());
					Tab.H(firstDigest, 0, aesKey, 0, 20);
					Tab.H(secondDigest, 0, aesKey, 20, 12);
					// The IV is set to all zero bytes.
					ArrayHelper.t<byte>(iv, 0);
					cipher.e("aes", aesKey, iv, false, CipherMode.CBC, PaddingMode.None);
					try
					{
						plain = cipher.A(plain, 0, plain.Length, true);
						privateData.dRp(plain);
					}
					catch (Exception error)
					{
						throw new EdiException(283, EdiException.j(error));
					}
				}
			}
			catch (CryptographicException cryptoError)
			{
				// Cryptographic failures in key setup or encryption are rethrown as EdiException
				// code 271 with a PPK-specific message.
				throw new EdiException(271, "Failed to encode PPK private key: " + EdiException.j(cryptoError));
			}
		}
		else
		{
			privateData.dRp(privateBlob.y());
		}
		Base64Codec publicEncoder = new Base64Codec(null, new object());
		Base64Codec privateEncoder = new Base64Codec(null, new object());
		publicEncoder.G(publicBlob.y(), 0, publicBlob.f());
		publicEncoder.f(1);
		publicEncoder.A(64);
		publicEncoder.of(2);
		privateEncoder.G(privateData.P(), 0, privateData.j());
		privateEncoder.f(1);
		privateEncoder.A(64);
		privateEncoder.of(2);
		string publicLines = ByteConverter.sI(publicEncoder.q());
		// The encoder output ends in CRLF, which is trimmed because the header template adds its
		// own CRLF after each block.
		if (publicLines.EndsWith("\r\n", StringComparison.Ordinal))
		{
			publicLines = ByteConverter.Nd(publicLines, 0, publicLines.Length - 2);
		}
		string privateLines = ByteConverter.sI(privateEncoder.q());
		if (privateLines.EndsWith("\r\n", StringComparison.Ordinal))
		{
			privateLines = ByteConverter.Nd(privateLines, 0, privateLines.Length - 2);
		}
		byte[] result = ByteConverter.sP(string.Concat(new object[]
		{
			"PuTTY-User-Key-File-2: ",
			keyType,
			"\r\nEncryption: ",
			encryption,
			"\r\nComment: ",
			keyComment,
			"\r\nPublic-Lines: ",
			(publicBlob.f() + 47) / 48,
			"\r\n",
			publicLines,
			"\r\nPrivate-Lines: ",
			(privateData.j() + 47) / 48,
			"\r\n",
			privateLines,
			"\r\nPrivate-MAC: ",
			mac,
			"\r\n"
		}));
		return result;
	}
	
	/// <summary>
	/// Emits a JWK object by hand: kty, the curve where there is one, and the public coordinates.
	/// The private members follow only when includePrivate is true. Extra members are then copied
	/// from the key's property collection.
	/// </summary>
	public static string ExportJwk(KeyContainer key, bool includePrivate)
	{
		TextBuffer json = new TextBuffer();
		json.dRu("{");
		if (key.f == 1)
		{
			json.dRu("\"kty\":\"RSA\"");
			json.dRu(string.Concat(new string[]
			{
				",\"n\":\"",
				ByteConverter.O(KeyDecoder.ct(key.fnw.Modulus)),
				"\""
			}));
			json.dRu(string.Concat(new string[]
			{
				",\"e\":\"",
				ByteConverter.O(KeyDecoder.ct(key.fnw.Exponent)),
				"\""
			}));
			if (includePrivate)
			{
				// Asking for private members replaces key.fnw with key.M(), so the caller's
				// container is changed before D, P, Q, DP, DQ and InverseQ are read.
				key.fnw = key.M();
				json.dRu(string.Concat(new string[]
				{
					",\"d\":\"",
					ByteConverter.O(KeyDecoder.ct(key.fnw.D)),
					"\""
				}));
				json.dRu(string.Concat(new string[]
				{
					",\"p\":\"",
					ByteConverter.O(KeyDecoder.ct(key.fnw.P)),
					"\""
				}));
				json.dRu(string.Concat(new string[]
				{
					",\"q\":\"",
					ByteConverter.O(KeyDecoder.ct(key.fnw.Q)),
					"\""
				}));
				json.dRu(string.Concat(new string[]
				{
					",\"dp\":\"",
					ByteConverter.O(KeyDecoder.ct(key.fnw.DP)),
					"\""
				}));
				json.dRu(string.Concat(new string[]
				{
					",\"dq\":\"",
					ByteConverter.O(KeyDecoder.ct(key.fnw.DQ)),
					"\""
				}));
				json.dRu(string.Concat(new string[]
				{
					",\"qi\":\"",
					ByteConverter.O(KeyDecoder.ct(key.fnw.InverseQ)),
					"\""
				}));
			}
		}
		else if (key.f == 3)
		{
			json.dRu("\"kty\":\"EC\"");
			if (key.C.fcy == 0)
			{
				json.dRu(",\"crv\":\"P-256\"");
			}
			else if (key.C.fcy == 1)
			{
				json.dRu(",\"crv\":\"P-384\"");
			}
			else if (key.C.fcy == 2)
			{
				json.dRu(",\"crv\":\"P-521\"");
			}
			else if (key.C.fcy == 10)
			{
				json.dRu(",\"crv\":\"secp256k1\"");
			}
			else if (key.C.fcy == 14)
			{
				json.dRu(",\"crv\":\"BP-256\"");
			}
			else if (key.C.fcy == 16)
			{
				json.dRu(",\"crv\":\"BP-384\"");
			}
			else
			{
				if (key.C.fcy != 17)
				{
					throw new EdiException(283, "Unsupported algorithm.");
				}
				json.dRu(",\"crv\":\"BP-512\"");
			}
			// Each coordinate and the scalar go through EccParameters.U with key.C.zY() before
			// base64 encoding. The scalar is computed even when it is not emitted.
			byte[] x = EccParameters.U(key.C.i, key.C.zY());
			byte[] y = EccParameters.U(key.C.g, key.C.zY());
			json.dRu(",\"x\":\"" + ByteConverter.O(x) + "\"");
			json.dRu(",\"y\":\"" + ByteConverter.O(y) + "\"");
			byte[] d = EccParameters.U(key.C.W, key.C.zY());
			if (includePrivate)
			{
				json.dRu(",\"d\":\"" + ByteConverter.O(d) + "\"");
			}
		}
		else
		{
			if (key.f != 4)
			{
				throw new EdiException(288, "Unsupported key algorithm.");
			}
			json.dRu("\"kty\":\"OKP\"");
			if (key.fny.fcy == 3)
			{
				json.dRu(",\"crv\":\"Ed25519\"");
			}
			else if (key.fny.fcy == 4)
			{
				json.dRu(",\"crv\":\"Ed448\"");
			}
			else
			{
				if (key.fny.fcy == 5)
				{
					json.dRu(",\"crv\":\"X25519\"");
				}
				else
				{
					if (key.fny.fcy != 6)
					{
						throw new EdiException(283, "Unsupported algorithm.");
					}
					json.dRu(",\"crv\":\"X448\"");
				}
			}
			json.dRu(",\"x\":\"" + ByteConverter.O(key.fny.h) + "\"");
			if (includePrivate)
			{
				json.dRu(",\"d\":\"" + ByteConverter.O(key.fny.k) + "\"");
			}
		}
		if (key.k != null && CollectionUtil.n(key.k) > 0)
		{
			// Extra JWK members are stored under keys of the form "JWK_" + type digit + "_" +
			// name. For example, "JWK_2_kid" gives type 2 and the name "kid". Type 5 is written as
			// null, type 2 as a quoted string, and any other type as a raw literal. Names already
			// emitted above are meant to be skipped.
			IEnumerator enumerator = CollectionUtil.H(key.k);
			while (enumerator.MoveNext())
			{
				string name = (string)enumerator.Current;
				if (name.StartsWith("JWK_", StringComparison.Ordinal))
				{
					int valueType = (int)ByteConverter.sJ(ByteConverter.Nd(name, 4, 5));
					name = ByteConverter.ap(name, 6);
					if (!("kty".Equals(name) || (key.f == 1 && ("n".Equals(name) || "e".Equals(name) || "d".Equals(name) || "p".Equals(name))) || "q".Equals(name) || "dp".Equals(name) || "dq".Equals(name) || "qi".Equals(name) || (key.f == 3 && ("crv".Equals(name) || "x".Equals(name) || "y".Equals(name) || "d".Equals(name)))))
					{
						if (valueType == 5)
						{
							json.f(",\"%s\":null", new object[]
							{
								name
							});
						}
						else if (valueType == 2)
						{
							json.f(",\"%s\":\"%s\"", new object[]
							{
								name,
								CollectionUtil.s(key.k, enumerator.Current)
							});
						}
						else
						{
							json.f(",\"%s\":%s", new object[]
							{
								name,
								CollectionUtil.s(key.k, enumerator.Current)
							});
						}
					}
				}
			}
		}
		json.dRu("}");
		return json.y();
	}
	
	/// <summary>
	/// The value of key.D() decides whether the text comes from the ExportPkcs8Encrypted getters
	/// with an empty password or from the ExportPkcs8Base64 getters.
	/// </summary>
	public static string ExportPkcs8Text(KeyContainer key)
	{
		return key.D() ? KeyDecoder.ExportPkcs8Encrypted(key, "") : KeyDecoder.ExportPkcs8Base64(key);
	}
	
	public static string ExportPkcs8Base64(KeyContainer key)
	{
		switch (key.f)
		{
		case 1:
			return KeyDecoder.RsaToPkcs8Pem(key.H());
		case 2:
			return KeyDecoder.DsaToPkcs8Pem(key.b());
		case 3:
			return KeyDecoder.EcKeyToPem(key.t(), true);
		case 4:
			return KeyDecoder.EdKeyToPem(key.y(), true);
		default:
			throw new EdiException(288, "Cannot export to PKCS8.");
		}
	}
	
	public static string ExportPkcs8Encrypted(KeyContainer key, string password)
	{
		string result;
		switch (key.f)
		{
		case 1:
			result = KeyDecoder.RsaToPkcs8Pem(key.M());
			break;
		case 2:
			result = KeyDecoder.DsaToPkcs8Pem(key.V());
			break;
		case 3:
			result = KeyDecoder.EcKeyToPem(key.q(), false);
			break;
		case 4:
			result = KeyDecoder.EdKeyToPem(key.I(), false);
			break;
		default:
			throw new EdiException(288, "Cannot export to PKCS8.");
		}
		string result2;
		// When wM rejects the password, the unwrapped PEM is returned. Otherwise the PEM body is
		// extracted under "PRIVATE KEY", wrapped by WrapWithPbes2, and re-armored as "ENCRYPTED
		// PRIVATE KEY".
		if (!ByteConverter.wM(password))
		{
			result2 = result;
		}
		else
		{
			byte[] data = ByteConverter.aS(ByteConverter.sP(result), "PRIVATE KEY");
			byte[] wrapped = KeyDecoder.WrapWithPbes2(password, data);
			result2 = ByteConverter.sk(ByteConverter.al(wrapped, "ENCRYPTED PRIVATE KEY"));
		}
		return result2;
	}
	
	/// <summary>
	/// Only RSA and DSA have a PKCS#1 form; the other algorithm codes throw code 288.
	/// </summary>
	public static string ExportPkcs1Plain(KeyContainer key)
	{
		string result;
		if (key.f == 1)
		{
			result = KeyDecoder.RsaParametersToPem(key.H());
		}
		else
		{
			if (key.f != 2)
			{
				throw new EdiException(288, "Cannot export to PKCS#1.");
			}
			result = KeyDecoder.DsaParametersToPem(key.b());
		}
		return result;
	}
	
	public static string ExportPkcs1Encrypted(KeyContainer key, string password)
	{
		string result;
		if (key.f == 1)
		{
			RSAParameters rSAParameters = key.M();
			if (!ByteConverter.wM(password))
			{
				result = KeyDecoder.RsaParametersToPem(rSAParameters);
			}
			else
			{
				// With a password, the PKCS#1 body is extracted under its label and passed to
				// KeyDecoder.M with the same label and the password, which produces the armored
				// output.
				byte[] data = KeyDecoder.M(ByteConverter.aS(ByteConverter.sP(KeyDecoder.RsaParametersToPem(rSAParameters)), "RSA PRIVATE KEY"), "RSA PRIVATE KEY", password);
				result = ByteConverter.sk(data);
			}
		}
		else
		{
			if (key.f != 2)
			{
				throw new EdiException(288, "Cannot export to PKCS#1.");
			}
			DSAParameters dSAParameters = key.V();
			if (!ByteConverter.wM(password))
			{
				result = KeyDecoder.DsaParametersToPem(dSAParameters);
			}
			else
			{
				byte[] data = KeyDecoder.M(ByteConverter.aS(ByteConverter.sP(KeyDecoder.DsaParametersToPem(dSAParameters)), "DSA PRIVATE KEY"), "DSA PRIVATE KEY", password);
				result = ByteConverter.sk(data);
			}
		}
		return result;
	}
	
	/// <summary>
	/// Builds the SSH wire-format public blob: the algorithm name, then the public values in order
	/// (e, n for RSA). It outputs either an SSH2 armored block with the given line width and
	/// comment, or a single line of "type base64 [comment]".
	/// </summary>
	public static string ExportSshPublicKey(KeyContainer key, bool ssh2Format, int lineWidth, string comment)
	{
		if (comment == null)
		{
			comment = "";
		}
		TerminalModeSet buffer = new TerminalModeSet();
		if (key.f == 1)
		{
			buffer.TH("ssh-rsa");
			buffer.TD(key.fnw.Exponent);
			buffer.TD(key.fnw.Modulus);
		}
		else if (key.f == 2)
		{
			buffer.TH("");
			buffer.TD(key.fnx.P);
			buffer.TD(key.fnx.Q);
			buffer.TD(key.fnx.G);
			buffer.TD(key.fnx.Y);
		}
		else if (key.f == 3)
		{
			// The curve is read through zu(), and only codes 0 to 2 pass. Unsupported curves
			// therefore throw before any output is formatted, so the one-line prefix below never
			// stays empty for EC.
			if (key.C.zu() == 0)
			{
				buffer.TH("ecdsa-sha2-nistp256");
			}
			else if (key.C.zu() == 1)
			{
				buffer.TH("ecdsa-sha2-nistp384");
			}
			else
			{
				if (key.C.zu() != 2)
				{
					throw new EdiException(288, "Unsupported key algorithm");
				}
				buffer.TH("ecdsa-sha2-nistp521");
			}
			buffer.TH(CurveRegistry.e(key.C.zu()));
			// A fresh EccParameters with the same curve code holds the two adjusted coordinates,
			// so that X(false) encodes the point without changing key.C.
			EccParameters point = new EccParameters();
			point.fcy = key.C.zu();
			point.i = EccParameters.U(key.C.i, point.zY());
			point.g = EccParameters.U(key.C.g, point.zY());
			buffer.TD(point.X(false));
		}
		else
		{
			if (key.f != 4)
			{
				throw new EdiException(288, "Unsupported key algorithm");
			}
			if (key.fny.zu() == 3)
			{
				buffer.TH("ssh-ed25519");
			}
			else
			{
				if (key.fny.zu() != 4)
				{
					throw new EdiException(288, "Invalid EdDSA algorithm.");
				}
				buffer.TH("ssh-ed448");
			}
			buffer.TD(key.fny.h);
		}
		string result;
		if (ssh2Format)
		{
			result = ByteConverter.sk(ByteConverter.V(buffer.y(), "SSH2 PUBLIC KEY", 4, lineWidth, comment));
		}
		else
		{
			string text = "";
			if (key.f == 1)
			{
				text = "ssh-rsa ";
			}
			else if (key.f == 2)
			{
				text = "ssh-dss ";
			}
			else if (key.f == 3)
			{
				if (key.C.zu() == 0)
				{
					text = "ecdsa-sha2-nistp256 ";
				}
				else if (key.C.zu() == 1)
				{
					text = "ecdsa-sha2-nistp384 ";
				}
				else if (key.C.zu() == 2)
				{
					text = "ecdsa-sha2-nistp521 ";
				}
			}
			else if (key.f == 4)
			{
				if (key.fny.zu() == 3)
				{
					text = "ssh-ed25519 ";
				}
				else if (key.fny.zu() == 4)
				{
					text = "ssh-ed448 ";
				}
			}
			// The line breaks that H inserts in the base64 output are removed to keep the key on
			// one line.
			text += ByteConverter.sI(ByteConverter.H(buffer.y())).Replace("\r\n", "");
			if (comment.Length > 0)
			{
				text = text + " " + comment;
			}
			result = text;
		}
		return result;
	}
	
	/// <summary>
	/// Writes an SSH2 encrypted private key block. The body holds each integer as a bit count
	/// followed by its raw bytes, and total lengths are back-filled into placeholder slots. A
	/// non-empty passphrase selects "3des-cbc" encryption of the body; otherwise the cipher name is
	/// "none".
	/// </summary>
	public static string ExportSsh2PrivateKey(KeyContainer key, int lineWidth, string comment, string passphrase)
	{
		if (comment == null)
		{
			comment = "";
		}
		TerminalModeSet body = new TerminalModeSet();
		// Placeholder for the body length, which body.D(0, ...) overwrites once the whole body is
		// known.
		body.Tb(0);
		if (key.f == 1)
		{
			// Bit counts are the byte length times 8, so a 128-byte modulus is written as 1024,
			// and any leading zero byte counts toward it. RSA values go in the order Exponent, D,
			// Modulus, InverseQ, Q, P.
			body.Tb(8 * key.fnw.Exponent.Length);
			body.L(key.fnw.Exponent);
			body.Tb(8 * key.fnw.D.Length);
			body.L(key.fnw.D);
			body.Tb(8 * key.fnw.Modulus.Length);
			body.L(key.fnw.Modulus);
			body.Tb(8 * key.fnw.InverseQ.Length);
			body.L(key.fnw.InverseQ);
			body.Tb(8 * key.fnw.Q.Length);
			body.L(key.fnw.Q);
			body.Tb(8 * key.fnw.P.Length);
			body.L(key.fnw.P);
		}
		else if (key.f == 2)
		{
			// DSA adds an extra zero value before its integers, and EC adds 1, then the curve
			// name, then the private scalar.
			body.Tb(0);
			body.Tb(8 * key.fnx.P.Length);
			body.L(key.fnx.P);
			body.Tb(8 * key.fnx.G.Length);
			body.L(key.fnx.G);
			body.Tb(8 * key.fnx.Q.Length);
			body.L(key.fnx.Q);
			body.Tb(8 * key.fnx.Y.Length);
			body.L(key.fnx.Y);
			body.Tb(8 * key.fnx.X.Length);
			body.L(key.fnx.X);
		}
		else
		{
			if (key.f != 3)
			{
				throw new EdiException(288, "Unsupported key algorithm");
			}
			body.Tb(1);
			body.TH(CurveRegistry.e(key.C.fcy));
			body.Tb(8 * key.C.W.Length);
			body.L(key.C.W);
		}
		// Back-patches offset 0 with the full body length, placeholder included; e.g. a 300-byte
		// body gets 300.
		body.D(0, (long)body.f());
		TerminalModeSet container = new TerminalModeSet();
		string keyFormat = "";
		int algorithm = key.f;
		if (algorithm != 1)
		{
			if (algorithm != 2)
			{
				if (algorithm == 3)
				{
					keyFormat = "ec-modp";
				}
			}
			else
			{
				keyFormat = "dl-modp{sign{dsa-nist-sha1},dh{plain}}";
			}
		}
		else
		{
			keyFormat = "if-modn{sign{rsa-pkcs1-sha1},encrypt{rsa-pkcs1v2-oaep}}";
		}
		string cipherName = (passphrase.Length > 0) ? "3des-cbc" : "none";
		// After the fixed leading value, a zero placeholder is written at offset 4 and later
		// replaced with the container's total length by container.D(4, ...).
		container.Tb(1064303083);
		container.Tb(0);
		container.TH(keyFormat);
		container.TH(cipherName);
		byte[] data = body.y();
		if (passphrase.Length > 0)
		{
			// The body is encrypted with the passphrase and cipher name only: no salt, no digest
			// name, zero iterations and no IV are passed.
			data = KeyDecoder.f(data, passphrase, cipherName, null, true, null, 0, null);
		}
		container.TD(data);
		container.D(4, (long)container.f());
		return ByteConverter.sk(ByteConverter.V(container.y(), "SSH2 ENCRYPTED PRIVATE KEY", 4, lineWidth, comment));
	}
	
	/// <summary>
	/// Delegates to K with aes256-cbc and 16, then armors the bytes under the "OPENSSH PRIVATE KEY"
	/// label.
	/// </summary>
	public static string ExportOpenSshKey(KeyContainer key, string passphrase, string comment)
	{
		return ByteConverter.sk(ByteConverter.al(KeyDecoder.K(key, passphrase, comment, "aes256-cbc", 16), "OPENSSH PRIVATE KEY"));
	}
}
}
