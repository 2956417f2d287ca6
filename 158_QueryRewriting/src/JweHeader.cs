/*
 * Holds the header fields of a JWE and converts between their textual names and integer ids.
 * ParseAlgorithm and ParseEncryption turn names into ids, the matching ById lookups turn them
 * back, and the Is predicates and the key-size table all test those ids. WriteParameters
 * serializes the fields that are set as alg, enc, zip, epk, apu, apv, p2c and p2s, using
 * WriteEcKey for the ephemeral EC key, while ReadEcKey fills a CertificateHolder from a JWK
 * object. Reset returns every field to empty or zero, so the ids stand for RSA1_5 and
 * A128CBC-HS256 until they are set.
 */
namespace QueryRewriting {
internal sealed class JweHeader : JoseHeader {
	/// <summary>
	/// An index into the ParseAlgorithm table, from 0 to 16, or -1 for an unrecognized name.
	/// </summary>
	private int algorithmId;
	/// <summary>
	/// An index into the ParseEncryption table, from 0 to 5, or -1 for an unrecognized name.
	/// </summary>
	private int encryptionId;
	private int pbes2Count;
	/// <summary>
	/// An explicit content key size in bytes; 0 defers to GetDefaultKeySize.
	/// </summary>
	private int contentKeySize;
	/// <summary>
	/// Set through SetX5tS256 and emitted as the "zip" parameter.
	/// </summary>
	private TextBuffer compression = new TextBuffer();
	/// <summary>
	/// Emitted as "apu"; filled by SetX5tS256Encoded or SetAgreementPartyUBytes and read back as
	/// text by GetCertificateStrings.
	/// </summary>
	private TextBuffer agreementPartyU = new TextBuffer();
	/// <summary>
	/// Emitted as "apv"; filled by SetAgreementPartyVText or SetAgreementPartyVBytes and read back
	/// as text by GetChainCertificates.
	/// </summary>
	private TextBuffer agreementPartyV = new TextBuffer();
	private CertificateHolder ephemeralKey = new CertificateHolder();
	/// <summary>
	/// Emitted as "p2s" through EncodingHelper.Decompress when it holds bytes.
	/// </summary>
	private ByteBuffer pbes2Salt = new ByteBuffer();

	public JweHeader() {
		Reset();
	}

	public int GetAlgorithmId() {
		int retVal = algorithmId;
		return retVal;
	}

	public string GetAlgorithmName() {
		string retVal = GetAlgorithmNameById(algorithmId);
		return retVal;
	}

	public void SetAlgorithmId(int p_Arg) {
		algorithmId = p_Arg;
	}

	public void SetAlgorithmName(string p_Arg) {
		algorithmId = ParseAlgorithm(p_Arg);
	}

	public void SetX5tS256(string p_Arg) {
		compression.k(p_Arg);
	}

	public string GetCompression() {
		string retVal = compression.L();
		return retVal;
	}

	public void SetX5tS256Encoded(string p_Arg) {
		DecodeB64Prefixed(p_Arg, this.agreementPartyU);
	}

	public void SetAgreementPartyUBytes(byte[] p_Arg) {
		this.agreementPartyU.E(p_Arg);
	}

	public byte[] GetAgreementPartyUBytes() {
		byte[] retVal = this.agreementPartyU.M();
		return retVal;
	}

	public string GetCertificateStrings() {
		string retVal = this.agreementPartyU.L();
		return retVal;
	}

	public void SetAgreementPartyVText(string p_Arg) {
		DecodeB64Prefixed(p_Arg, agreementPartyV);
	}

	public void SetAgreementPartyVBytes(byte[] p_Arg) {
		agreementPartyV.E(p_Arg);
	}

	public byte[] GetAgreementPartyVBytes() {
		byte[] retVal = agreementPartyV.M();
		return retVal;
	}

	public string GetChainCertificates() {
		string retVal = agreementPartyV.L();
		return retVal;
	}

	public void ImportEphemeralKey(XmlPayloadWriter p_Arg) {
		ReadEcKey(p_Arg, ephemeralKey);
	}

	public void SetEphemeralKey(CertificateHolder p_Arg) {
		ephemeralKey.A(p_Arg);
	}

	public void WriteEphemeralKey(TextBuffer p_Arg) {
		WriteEcKey(ephemeralKey, p_Arg);
	}

	public CertificateHolder GetEphemeralKey() {
		CertificateHolder retVal = ephemeralKey;
		return retVal;
	}

	public void SetPbes2Salt(byte[] p_Arg) {
		pbes2Salt.i(p_Arg);
	}

	public byte[] GetPbes2Salt() {
		byte[] retVal = pbes2Salt.u();
		return retVal;
	}

	public void SetPbes2Count(int p_Arg) {
		pbes2Count = p_Arg;
	}

	public int GetPbes2Count() {
		int retVal = pbes2Count;
		return retVal;
	}

	/// <summary>
	/// Parses the text as an encryption name, so "A256GCM" becomes id 5, and unrecognized text
	/// stores -1.
	/// </summary>
	public void SetRawHeader(string p_Arg) {
		SetEncryptionId(ParseEncryption(p_Arg));
	}

	public void SetEncryptionId(int p_Arg) {
		encryptionId = p_Arg;
	}

	public int GetEncryptionId() {
		int retVal = encryptionId;
		return retVal;
	}

	public string GetEncryptionName() {
		string retVal = GetEncryptionNameById(encryptionId);
		return retVal;
	}

	/// <summary>
	/// Ids and counts go to 0, which the tables map to RSA1_5 and A128CBC-HS256 rather than to the
	/// -1 unknown value.
	/// </summary>
	public override void Reset() {
		base.Reset();
		compression.v();
		this.agreementPartyU.v();
		agreementPartyV.v();
		ephemeralKey.Y();
		pbes2Salt.G();
		this.pbes2Count = 0;
		algorithmId = 0;
		this.encryptionId = 0;
		contentKeySize = 0;
	}

	/// <summary>
	/// Example: after Reset contentKeySize is 0, so encryptionId 1 (A192CBC-HS384) yields 48.
	/// </summary>
	public int GetContentKeySize() {
		int retVal = (contentKeySize > 0)? contentKeySize : this.GetDefaultKeySize();
		return retVal;
	}

	/// <summary>
	/// Sizes in bytes per encryption id. The CBC-HMAC ids 0, 1 and 2 give 32, 48 and 64, because
	/// these combine a MAC key and an AES key, and the GCM ids 3, 4 and 5 give 16, 24 and 32. The
	/// unknown id -1 and any other id fall back to 16.
	/// </summary>
	public int GetDefaultKeySize() {
		int retVal;
		switch (encryptionId)
		{
			case 0: retVal = 32; break;
			case 1: retVal = 48; break;
			case 2: retVal = 64; break;
			case 3: retVal = 16; break;
			case 4: retVal = 24; break;
			case 5: retVal = 32; break;
			default: retVal = 16; break;
		}
		return retVal;
	}

	/// <summary>
	/// The algorithm predicates test fixed id ranges from ParseAlgorithm: 0-2 RSA, 3-5 AES key
	/// wrap, 6 dir, 7-10 ECDH-ES, 11-13 AES-GCM key wrap and 14-16 PBES2, with -1 marking an
	/// unrecognized name.
	/// </summary>
	public bool IsPbes2Algorithm() {
		return algorithmId == 14 || algorithmId == 15 || algorithmId == 16;
	}

	public bool IsDirectAlgorithm() {
		return algorithmId == 6;
	}

	public bool IsRsaAlgorithm() {
		return algorithmId == 0 || algorithmId == 1 || algorithmId == 2;
	}

	public bool IsEcdhEsAlgorithm() {
		return algorithmId == 7 || algorithmId == 8 || algorithmId == 9 || algorithmId == 10;
	}

	public bool IsAesKeyWrapAlgorithm() {
		return algorithmId == 3 || algorithmId == 4 || algorithmId == 5;
	}

	public bool IsAesGcmKeyWrapAlgorithm() {
		return algorithmId == 11 || algorithmId == 12 || algorithmId == 13;
	}

	public bool IsNoKeyWrap() {
		return algorithmId == -1;
	}

	/// <summary>
	/// The encryption groups are ids 0-2 for CBC-HMAC and 3-5 for GCM, with -1 for an unrecognized
	/// name.
	/// </summary>
	public bool IsAesGcmEncryption() {
		return encryptionId == 3 || encryptionId == 4 || encryptionId == 5;
	}

	public bool IsCbcHmacEncryption() {
		return encryptionId == 0 || encryptionId == 1 || encryptionId == 2;
	}

	public bool IsUnknownEncryption(){
		return encryptionId == -1;
	}

	/// <summary>
	/// alg is always written, even as "" for an unknown id, while the other parameters depend on
	/// their fields. apu, apv and p2s bytes pass through EncodingHelper.Decompress before writing,
	/// p2c is written only when pbes2Count is positive, and epk comes from WriteEphemeralKey.
	/// </summary>
	protected internal override void WriteParameters(AssertionList p_XmlWriter) {
		TextBuffer value = new TextBuffer();

		JoseHeader.AppendParameter(p_XmlWriter, "alg", this.GetAlgorithmName(), 2);
		string encryptionName = this.GetEncryptionName();

		if (!StringHelper.qE(encryptionName)) {
			JoseHeader.AppendParameter(p_XmlWriter, "enc", encryptionName, 2);
		}

		if (compression.q() > 0) {
			JoseHeader.AppendParameter(p_XmlWriter, "zip", compression.L(), 2);
		}

		if (!ephemeralKey.k()) {
			value.v();
			WriteEphemeralKey(value);
			JoseHeader.AppendParameter(p_XmlWriter, "epk", value.L(), 0);
		}

		if (this.agreementPartyU.q() > 0) {
			value.v();
			EncodingHelper.Decompress(this.agreementPartyU.M(), 0, this.agreementPartyU.q(), value);
			JoseHeader.AppendParameter(p_XmlWriter, "apu", value.L(), 2);
		}

		if (agreementPartyV.q() > 0) {
			value.v();
			EncodingHelper.Decompress(agreementPartyV.M(), 0, agreementPartyV.q(), value);
			JoseHeader.AppendParameter(p_XmlWriter, "apv", value.L(), 2);
		}

		if (pbes2Count > 0) {
			value.v();
			value.N(pbes2Count);
			JoseHeader.AppendParameter(p_XmlWriter, "p2c", value.L(), 3);
		}

		if (this.pbes2Salt.D() > 0) {
			value.v();
			EncodingHelper.Decompress(this.pbes2Salt.u(), 0, this.pbes2Salt.D(), value);
			JoseHeader.AppendParameter(p_XmlWriter, "p2s", value.L(), 2);
		}
	}

	/// <summary>
	/// MemberwiseClone copies references, so the clone shares the TextBuffer, ByteBuffer and
	/// CertificateHolder objects with this header.
	/// </summary>
	public override object Clone() {
		return this.MemberwiseClone();
	}

	/// <summary>
	/// Only curve ids 0, 1, 2 and 10 (P-256, P-384, P-521 and secp256k1) are accepted; any other id
	/// throws code 101 before anything is written. x and y are always written, each through
	/// EncodingHelper.Decompress, and d is written only when P() is false.
	/// </summary>
	public static void WriteEcKey(CertificateHolder p_Key, TextBuffer p_Jwk) {
		int curveId = p_Key.B();
		string crv;

		if (curveId == 0) {
			crv = "P-256";
		}
		else if (curveId == 1) {
			crv = "P-384";
		}
		else if (curveId == 2) {
			crv = "P-521";
		}
		else if (curveId == 10) {
			crv = "secp256k1";
		}
		else {
			throw new As4Exception(101, "Invalid EC curve.");
		}

		XmlPayloadWriter jsonWriter = new XmlPayloadWriter(null, new object());
		jsonWriter.mB();
		jsonWriter.L("kty", "EC", 2);
		jsonWriter.L("crv", crv, 2);

		TextBuffer sb = new TextBuffer();

		byte[] x = p_Key.t();

		EncodingHelper.Decompress(x, 0, x.Length, sb);
		jsonWriter.L("x", sb.L(), 2);

		byte[] y = p_Key.u();

		sb.v();
		EncodingHelper.Decompress(y, 0, y.Length, sb);

		jsonWriter.L("y", sb.L(), 2);

		if (!p_Key.P()) {
			byte[] d = p_Key.N();

			sb.v();
			EncodingHelper.Decompress(d, 0, d.Length, sb);

			jsonWriter.L("d", sb.L(), 2);
		}

		jsonWriter.mq();
		p_Jwk.B(jsonWriter.G());
	}

	/// <summary>
	/// Walks the JWK members with positional selectors: "[1]" first, then "../[2]", "../[3]" and so
	/// on, because ndx is incremented before each new selector is built. The loop ends when xp
	/// rejects a selector, or when a kty member is not "EC". An unrecognized crv value or member
	/// name leaves p_Key unchanged.
	/// </summary>
	public static void ReadEcKey(XmlPayloadWriter p_JsonReader, CertificateHolder p_Key) {
		TextBuffer jwkTxt = new TextBuffer();
		// The text captured here from mA is handed back to p_JsonReader.o once the loop ends.
		jwkTxt.k(p_JsonReader.mA());

		TextBuffer keyBytes = new TextBuffer();
		int ndx = 1;

		TextBuffer sb0 = new TextBuffer();
		TextBuffer sb = new TextBuffer();
		TextBuffer sb2 = new TextBuffer();
		sb2.k("[1]");

		bool b = p_JsonReader.xp(sb2.L());

		while (b) {
			++ndx;

			sb0.k(p_JsonReader.s());
			sb.k(p_JsonReader.mP());

			if (sb0.z("kty")) {
				if (!sb.z("EC")) {
					break;
				}
			}
			else if (sb0.z("crv")) {
				if (sb.z("P-256")) {
					p_Key.j(0);
				}
				else if (sb.z("P-384")) {
					p_Key.j(1);
				}
				else if (sb.z("P-521")) {
					p_Key.j(2);
				}
				else if (sb.z("secp256k1")) {
					p_Key.j(10);
				}
			}
			else if (sb0.z("x")) {
				keyBytes.v();
				EncodingHelper.DecodeBase64Url(sb.L(), keyBytes);
				// x goes to the key through N, y through t and d through i, each decoded from
				// base64url first.
				p_Key.N(keyBytes.M(), 0, keyBytes.q());
			}
			else if (sb0.z("y")) {
				keyBytes.v();
				EncodingHelper.DecodeBase64Url(sb.L(), keyBytes);
				p_Key.t(keyBytes.M(), 0, keyBytes.q());
			}
			else if (sb0.z("d")) {
				keyBytes.v();
				EncodingHelper.DecodeBase64Url(sb.L(), keyBytes);

				p_Key.i(keyBytes.M(), 0, keyBytes.q());
			}

			sb2.k("../[");
			sb2.N(ndx);
			sb2.D(']');
			b = p_JsonReader.xp(sb2.L());
		}

		p_JsonReader.o(jwkTxt.L());
		sb.j();
		keyBytes.j();
	}

	/// <summary>
	/// Names are compared in table order against fixed JWA names, and any other text returns -1,
	/// which IsNoKeyWrap reports as true.
	/// </summary>
	private static int ParseAlgorithm(string p_Arg) {
		TextBuffer sb = new TextBuffer();
		sb.k(p_Arg);

		int retVal;
		if (sb.z("RSA1_5")) {
			retVal = 0;
		}
		else if (sb.z("RSA-OAEP")) {
			retVal = 1;
		}
		else if (sb.z("RSA-OAEP-256")) {
			retVal = 2;
		}
		else if (sb.z("A128KW")) {
			retVal = 3;
		}
		else if (sb.z("A192KW")) {
			retVal = 4;
		}
		else if (sb.z("A256KW")) {
			retVal = 5;
		}
		else if (sb.z("dir")) {
			retVal = 6;
		}
		else if (sb.z("ECDH-ES")) {
			retVal = 7;
		}
		else if (sb.z("ECDH-ES+A128KW")) {
			retVal = 8;
		}
		else if (sb.z("ECDH-ES+A192KW")) {
			retVal = 9;
		}
		else if (sb.z("ECDH-ES+A256KW")) {
			retVal = 10;
		}
		else if (sb.z("A128GCMKW")) {
			retVal = 11;
		}
		else if (sb.z("A192GCMKW")) {
			retVal = 12;
		}
		else if (sb.z("A256GCMKW")) {
			retVal = 13;
		}
		else if (sb.z("PBES2-HS256+A128KW")) {
			retVal = 14;
		}
		else if (sb.z("PBES2-HS384+A192KW")) {
			retVal = 15;
		}
		else if (sb.z("PBES2-HS512+A256KW")) {
			retVal = 16;
		}
		else retVal = -1;
		return retVal;
	}

	private static string GetAlgorithmNameById(int p_Arg) {
		string retVal;
		switch (p_Arg)
		{
			case 0: retVal = "RSA1_5"; break;
			case 1: retVal = "RSA-OAEP"; break;
			case 2: retVal = "RSA-OAEP-256"; break;
			case 3: retVal = "A128KW"; break;
			case 4: retVal = "A192KW"; break;
			case 5: retVal = "A256KW"; break;
			case 6: retVal = "dir"; break;
			case 7: retVal = "ECDH-ES"; break;
			case 8: retVal = "ECDH-ES+A128KW"; break;
			case 9: retVal = "ECDH-ES+A192KW"; break;
			case 10: retVal = "ECDH-ES+A256KW"; break;
			case 11: retVal = "A128GCMKW"; break;
			case 12: retVal = "A192GCMKW"; break;
			case 13: retVal = "A256GCMKW"; break;
			case 14: retVal = "PBES2-HS256+A128KW"; break;
			case 15: retVal = "PBES2-HS384+A192KW"; break;
			case 16: retVal = "PBES2-HS512+A256KW"; break;
			default: retVal = ""; break;
		}
		return retVal;
	}

	private static int ParseEncryption(string p_Arg) {
		TextBuffer sb = new TextBuffer();
		sb.k(p_Arg);

		int retVal;

		if (sb.z("A128CBC-HS256")) {
			retVal = 0;
		}
		else if (sb.z("A192CBC-HS384")) {
			retVal = 1;
		}
		else if (sb.z("A256CBC-HS512")) {
			retVal = 2;
		}
		else if (sb.z("A128GCM")) {
			retVal = 3;
		}
		else if (sb.z("A192GCM")) {
			retVal = 4;
		}
		else if (sb.z("A256GCM")) {
			retVal = 5;
		}
		else retVal = -1;

		return retVal;
	}

	private static string GetEncryptionNameById(int p_Arg) {
		string retVal;
		switch (p_Arg)
		{
			case 0: retVal = "A128CBC-HS256"; break;
			case 1: retVal = "A192CBC-HS384"; break;
			case 2: retVal = "A256CBC-HS512"; break;
			case 3: retVal = "A128GCM"; break;
			case 4: retVal = "A192GCM"; break;
			case 5: retVal = "A256GCM"; break;
			default: retVal = ""; break;
		}
		return retVal;
	}

	/// <summary>
	/// Example: "[b64]AQID" stores the base64url decoding of "AQID", and the 5 passed to JA equals
	/// the length of the marker. Text without the marker is kept as given.
	/// </summary>
	private static void DecodeB64Prefixed(string p_Arg, TextBuffer p_Buffer) {
		p_Buffer.k(p_Arg);
		if (p_Buffer.IW("[b64]") || p_Buffer.IW("[B64]")) {
			TextBuffer encoded = new TextBuffer();
			encoded.k(p_Buffer.JA(5));

			p_Buffer.v();
			EncodingHelper.DecodeBase64Url(encoded.L(), p_Buffer);
		}
	}
}
}
