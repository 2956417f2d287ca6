/*
 * Recomputes and checks XML signature reference digests, and supplies the encoding helpers used
 * around them. DigestVerifier sets up each SignatureReference's DigestPipe through Canonicalize.
 * It then runs the input through ProcessInputs, so that HandleEvent and FinishOutput stream every
 * event's text into the references not marked processed, and reads back each reference's new
 * digest value. VerifyDigests compares these values against the ones the references held before
 * the run, while ComputeDigests only requires that some digest was produced. EncodingHelper is a
 * set of static routines that route base64url, hex and numeric conversions through StringHelper,
 * ExpiryParser and a short-lived SymmetricEncryptor.
 */
using System;

namespace QueryRewriting {
/// <summary>
/// The SignatureProcessor2 of the current call sits in signatureInfo, and HandleEvent and
/// FinishOutput read it, so VerifyDigests or ComputeDigests must set it before any event arrives.
/// </summary>
internal sealed class DigestVerifier : XmlNamespaceFilter {
	private SignatureProcessor2 signatureInfo;
	/// <summary>
	/// Digest values taken from the references before recomputation, filled in referenceList order
	/// so that entry i belongs to reference i.
	/// </summary>
	private StringList expectedDigests;

	public DigestVerifier() : base(null, new object()) {
		expectedDigests = new StringList();
	}

	/// <summary>
	/// Saves every reference's stored digest, clears it, and configures its pipe with the enveloped
	/// signature omitted. It then streams the document and compares each unprocessed reference's
	/// fresh digest with the saved one, throwing As4Exception 603 at the first difference.
	/// </summary>
	public void VerifyDigests(SignatureProcessor2 p_DSigInfo, bool p_HasUpperLevelElement, bool p_GenerateForValidatedOutput) {
		signatureInfo = p_DSigInfo;
		expectedDigests.B();

		// When digestBuffer holds text it replaces the default "Signature" name that Canonicalize
		// registers for an ENVELOPED step; null selects that default.
		string prefixList = (signatureInfo.digestBuffer.q() > 0) ? signatureInfo.digestBuffer.L() : null;

		for (int i = 0; i < signatureInfo.referenceList.Count; i++) {
			SignatureReference r = (SignatureReference)signatureInfo.referenceList[i];
			expectedDigests.j(r.GetDigestValue());
			// Clearing the value means that, after the run, whatever the reference holds came only
			// from its own pipe through AppendData.
			r.SetDigestValue("");
			// true makes Canonicalize register the enveloped-signature exclusion, and prefixList
			// chooses the name it uses.
			r.Canonicalize(W(), true, p_HasUpperLevelElement, p_GenerateForValidatedOutput, prefixList);
		}

		Ox(0, 0);
		// HandleEvent feeds the references during this call and FinishOutput flushes them, which
		// is when the new digest values are stored.
		ProcessInputs();
		Ox(100, 0);

		TextBuffer expected = new TextBuffer();
		for (int i = 0; i < signatureInfo.referenceList.Count; i++) {
			SignatureReference r = (SignatureReference)signatureInfo.referenceList[i];
			if (r.IsProcessed()) {
				continue;
			}

			// Pairs reference i with the digest saved for it at index i before the run.
			expected.k(expectedDigests.E(i));
			if (!expected.z(r.GetDigestValue())) {
				TextBuffer message = new TextBuffer();

				// The first message names the reference's XPath as not found; the second shows the
				// expected and actual digest values side by side.
				if (A(r.GetDigestValue()) == 0) {
					message.k("Cannot find XMLElement \"{1}\" with URI \"{0}\".");
					message.t("{0}", r.GetId());
					message.t("{1}", r.GetXPath());
				} else {
					message.k("Failed to match digest value for the reference with URI \"{0}\": Expected \"{1}\" but was \"{2}\".");
					message.t("{0}", r.GetId());
					message.t("{1}", expected.L());
					message.t("{2}", r.GetDigestValue());
				}

				Y(OE("Error matching digest {0} value:", i));
				Y(message.L());

				// Only the first mismatching reference is reported; later references are not
				// checked.
				throw new As4Exception(603, message.L());
			}
		}
	}

	/// <summary>
	/// Configures every reference without omitting the signature element and with the default
	/// enveloped name, streams the document, and fails with code 603 for the first unprocessed
	/// reference whose digest stayed empty.
	/// </summary>
	public void ComputeDigests(SignatureProcessor2 p_DSigInfo, bool p_HasUpperLevelElement, bool p_GenerateForValidatedOutput) {
		signatureInfo = p_DSigInfo;

		for (int i = 0; i < signatureInfo.referenceList.Count; i++) {
			SignatureReference r = (SignatureReference)signatureInfo.referenceList[i];
			r.SetDigestValue("");
			r.Canonicalize(W(), false, p_HasUpperLevelElement, p_GenerateForValidatedOutput, null);
		}

		Ox(0, 0);
		ProcessInputs();
		Ox(100, 0);

		TextBuffer emptyValue = new TextBuffer();
		for (int i = 0; i < signatureInfo.referenceList.Count; i++) {
			SignatureReference r = (SignatureReference)signatureInfo.referenceList[i];

			if (r.IsProcessed())
				continue;

			// A reference keeps the "" set above unless AppendData's flush found a positive byte
			// count in its pipe, so an unchanged empty value means its pipe received no bytes
			// during the run.
			if (emptyValue.z(r.GetDigestValue())) {
				TextBuffer message = new TextBuffer();
				message.k("Failed to calculate digest value: Cannot find XMLElement \"{1}\" with URI \"{0}\".");
				message.t("{0}", r.GetId());
				message.t("{1}", r.GetXPath());

				throw new As4Exception(603, message.L());
			}
		}
	}

	/// <summary>
	/// The local-name text of every event goes to every unprocessed reference with p_Flush false,
	/// so no digest value changes until FinishOutput.
	/// </summary>
	protected internal override void HandleEvent(int p_ArgIdx, string p_ArgLocalName, string p_ArgNamespace, string p_ArgPrefix, string p_ArgValue) {
		OM(StringHelper.qI(p_ArgLocalName).Length, 0);

		for (int i = 0; i < signatureInfo.referenceList.Count; i++) {
			SignatureReference r = (SignatureReference)signatureInfo.referenceList[i];
			if (r.IsProcessed())
				continue;

			r.AppendData(p_ArgLocalName, false);
		}
	}

	/// <summary>
	/// Each unprocessed reference is flushed with an empty string before the base class finishes;
	/// this flush is the only point where AppendData stores digest values.
	/// </summary>
	protected internal override void FinishOutput() {
		for (int i = 0; i < signatureInfo.referenceList.Count; i++) {
			SignatureReference r = (SignatureReference)signatureInfo.referenceList[i];
			if (r.IsProcessed())
				continue;

			r.AppendData("", true);
		}

		base.FinishOutput();
	}
}

/// <summary>
/// One signature reference: its XPath, id, digest and canonicalization settings, plus the
/// DigestPipe that computes its digest from the streamed text.
/// </summary>
internal sealed class SignatureReference : ICloneable {
	/// <summary>
	/// Cleared by Reset; references reporting true are skipped by every DigestVerifier loop.
	/// </summary>
	private bool processed;
	/// <summary>
	/// Reconfigures digestPipe for a new run. The canonicalization method and inclusive-namespace
	/// strings are split on commas into parallel lists, so method i is paired with namespace entry
	/// i. ENVELOPED entries add no transform; they only register the signature name to omit when
	/// p_OmitSignatureElement is set. A final C14N step is always appended.
	/// </summary>
	public void Canonicalize(ITransformOutput p_XmlStreamReader, bool p_OmitSignatureElement, bool p_UseAncestorNamespaces, bool p_BlockResolveExternalEntities, string p_PrefixList) {
		StringList methods = new StringList();
		StringList namespaces = new StringList();
		digestPipe.VOy();
		digestPipe.L(p_XmlStreamReader);
		// Restarting the byte count at zero makes AppendData's flush test count only the bytes
		// from this run.
		digestPipe.SetByteCount(0L);
		digestPipe.SetDigestAlgorithm(GetDigestMethod());
		digestPipe.N(GetCanonicalizationMethod(), ",", methods);
		digestPipe.t(GetInclusiveNamespaces(), ",", namespaces);
		bool hasTransform = false;
		bool lastEnveloped = false;

		for (int i = 0; i < methods.k(); ++i) {
			if (ProcessorBase.z("ENVELOPED", methods.E(i))) {
				lastEnveloped = true;

				if (p_OmitSignatureElement) {
					digestPipe.E(p_PrefixList == null ? "Signature" : p_PrefixList, 1);
				}

				continue;
			}

			lastEnveloped = false;
			hasTransform = true;

			digestPipe.L(methods.E(i), GetXPath(), p_UseAncestorNamespaces, p_BlockResolveExternalEntities, namespaces.E(i));
		}

		// A list that ends with ENVELOPED forces ancestor namespaces on for the closing C14N step,
		// whatever the caller passed. Example: "ENVELOPED" alone sets lastEnveloped and leaves
		// hasTransform false, so C14N gets true and the XPath is registered below.
		if (lastEnveloped) {
			p_UseAncestorNamespaces = true;
		}

		digestPipe.L("C14N", "", p_UseAncestorNamespaces, p_BlockResolveExternalEntities, "");

		// With only ENVELOPED entries no transform carried the XPath, so it is registered directly
		// with a 0 argument.
		if (!hasTransform) {
			digestPipe.E(GetXPath(), 0);
		}
	}

	private TextBuffer xPath = new TextBuffer();
	private TextBuffer id = new TextBuffer();
	private TextBuffer digestMethod = new TextBuffer();
	private TextBuffer digestValue = new TextBuffer();
	private TextBuffer canonicalizationMethod = new TextBuffer();
	private TextBuffer inclusiveNamespaces = new TextBuffer();
	private DigestPipe digestPipe = new DigestPipe();
	/// <summary>
	/// Reset runs first so that inclusiveNamespaces and processed start from defaults, and the
	/// given values then overwrite the other five fields.
	/// </summary>
	public SignatureReference(string p_XPath, string p_Id, string p_DigestMethod, string p_DigestValue, string p_CanonicalizationMethod) {
		this.Reset();
		xPath.k(p_XPath);
		this.id.k(p_Id);
		this.digestMethod.k(p_DigestMethod);
		digestValue.k(p_DigestValue);
		canonicalizationMethod.k(p_CanonicalizationMethod);
	}

	public SignatureReference() {
		this.Reset();
	}

	/// <summary>
	/// The defaults are XPath "/", digest method "SHA1" and canonicalization "C14N", with the id,
	/// digest value and inclusive namespaces left empty.
	/// </summary>
	public void Reset() {
		xPath.k("/");
		this.id.v();
		this.digestMethod.k("SHA1");
		digestValue.v();
		canonicalizationMethod.k("C14N");
		inclusiveNamespaces.v();
		this.processed = false;
	}

	/// <summary>
	/// Only a flush can change the digest value, and only when the pipe counted at least one byte;
	/// otherwise the previous value stays, which is "" after DigestVerifier clears it.
	/// </summary>
	public void AppendData(string p_Text, bool p_Flush) {
		digestPipe.W(p_Text, p_Flush);

		if (p_Flush) {
			if (digestPipe.GetByteCount() > 0) {
				SetDigestValue(digestPipe.B());
			}
		}
	}

	public string GetXPath() {
		string retVal = xPath.L();
		return retVal;
	}

	public string GetId() {
		string retVal = this.id.L();
		return retVal;
	}

	public string GetDigestMethod() {
		string retVal = this.digestMethod.L();
		return retVal;
	}

	public string GetDigestValue() {
		string retVal = digestValue.L();
		return retVal;
	}

	public string GetCanonicalizationMethod() {
		string retVal = canonicalizationMethod.L();
		return retVal;
	}

	public string GetInclusiveNamespaces() {
		string retVal = inclusiveNamespaces.L();
		return retVal;
	}

	public bool IsProcessed() {
		bool retVal = this.processed;
		return retVal;
	}

	public void SetXPath(string p_Arg) {
		xPath.k(p_Arg);
	}

	public void SetId(string p_Arg) {
		this.id.k(p_Arg);
	}

	public void SetDigestMethod(string p_Arg) {
		this.digestMethod.k(p_Arg);
	}

	public void SetDigestValue(string p_Arg) {
		digestValue.k(p_Arg);
	}

	public void SetCanonicalizationMethod(string p_Arg) {
		canonicalizationMethod.k(p_Arg);
	}

	public void SetInclusiveNamespaces(string p_Arg) {
		inclusiveNamespaces.k(p_Arg);
	}

	/// <summary>
	/// The copy is built through the constructor, so it gets its own DigestPipe and a false
	/// processed flag instead of sharing this reference's state.
	/// </summary>
	public object Clone() {
		SignatureReference retVal = new SignatureReference(xPath.L(), this.id.L(), this.digestMethod.L(), digestValue.L(), canonicalizationMethod.L());
		retVal.SetInclusiveNamespaces(this.GetInclusiveNamespaces());
		return retVal;
	}
}

/// <summary>
/// Static conversion helpers; several of them configure a throwaway SymmetricEncryptor with numeric
/// mode values and read its result.
/// </summary>
internal sealed class EncodingHelper {
	public static int ParseInt(byte[] p_Chunk, int p_OffsetV, int p_LenV) {
		int retVal = StringHelper.E(p_Chunk, p_OffsetV, p_LenV);
		return retVal;
	}

	public static void AppendIntBytes(TextBuffer p_Sb, int p_Ch) {
		p_Sb.A(Platform.HG(p_Ch));
	}

	public static void TrimTrailingZeros(TextBuffer p_Sb) {
		while (p_Sb.q() > 0 && p_Sb.JN(0) == 0)
			p_Sb.Jx(1);
	}

	/// <summary>
	/// Fails with code 501 when the global EmptyArrays.isFipsEnabled flag is set; the message is
	/// the caller's text plus a fixed suffix.
	/// </summary>
	public static void ThrowIfFipsMode(string p_ArgMsg) {
		if (EmptyArrays.isFipsEnabled)
			throw new As4Exception(501, p_ArgMsg + " is not supported in FIPS mode.");
	}

	public static bool TryParseFlag(string p_Arg) {
		bool retVal = new ExpiryParser(p_Arg).G();
		return retVal;
	}

	/// <summary>
	/// Maps ids 0 to 8 to hash names, so 2 gives "SHA256"; any other id returns "" instead of
	/// throwing.
	/// </summary>
	public static string GetHashAlgorithmName(int p_DigestAlgorithm) {
		string retVal;

		switch (p_DigestAlgorithm) {
			case 0:  {
				retVal = "SHA1";
				break;

			}

			case 1:  {
				retVal = "SHA224";
				break;

			}

			case 2:  {
				retVal = "SHA256";
				break;

			}

			case 3:  {
				retVal = "SHA384";
				break;

			}

			case 4:  {
				retVal = "SHA512";
				break;

			}

			case 5:  {
				retVal = "RIPEMD160";
				break;

			}

			case 6:  {
				retVal = "MD2";
				break;

			}

			case 7:  {
				retVal = "MD5";
				break;

			}

			case 8:  {
				retVal = "MD5SHA1";
				break;

			}

			default:  {
				retVal = "";
				break;

			}

		}

		return retVal;
	}

	public static void AppendBase64(byte[] p_Data, int p_Offset, TextBuffer p_Sb) {
		p_Sb.k(StringHelper.qu(StringHelper.s(8, p_Data, 0, p_Offset, true)));
	}

	/// <summary>
	/// ASCII only: any character outside a-z, A-Z and 0-9, including accented letters, returns
	/// false.
	/// </summary>
	public static bool IsAlphanumeric(char p_Ch) {
		bool retVal;

		if (p_Ch >= 'a' && p_Ch <= 'z')
			retVal = true;
		else if (p_Ch >= 'A' && p_Ch <= 'Z')
			retVal = true;
		else if (p_Ch >= '0' && p_Ch <= '9')
			retVal = true;
		else retVal = false;

		return retVal;
	}

	/// <summary>
	/// An odd-length input is ignored silently and leaves p_Sb unchanged, because it cannot form
	/// whole hex pairs.
	/// </summary>
	public static void AppendHex(string p_HexString, TextBuffer p_Sb) {
		if (p_HexString.Length % 2 != 0)
			return;

		p_Sb.A(StringHelper.G(8, StringHelper.qL(p_HexString)));
	}

	/// <summary>
	/// Odd lengths fail before the scan; the empty string passes, since its length is even and it
	/// has no characters to reject.
	/// </summary>
	public static bool IsHexString(string p_HexString) {
		if (p_HexString.Length % 2 != 0)
			return false;

		int len = p_HexString.Length;

		for (int i = 0; i < len; i++) {
			char c = p_HexString[i];

			if ((c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F') || (c >= '0' && c <= '9'))
				continue;

			return false;
		}

		return true;
	}

	public static bool IsPemEncoded(string p_ArgData) {
		TextBuffer sb = new TextBuffer();
		sb.k(p_ArgData);

		sb.k();
		sb.i();

		bool retVal;
		if (sb.IW("-----BEGIN")) {
			retVal = false;
		}
		else {
			retVal = true;
		}

		return retVal;
	}

	public static void AppendEncodedBytes(byte[] p_Data, int p_IdxData, int p_LenData, TextBuffer p_Sb) {
		p_Sb.A(StringHelper.j(8, p_Data, p_IdxData, p_LenData));
	}

	public static void DecompressString(string p_ArgData, TextBuffer p_Sb) {
		byte[] data = StringHelper.qL(p_ArgData);
		Decompress(data, 0, data.Length, p_Sb);
	}

	public static void Decompress(byte[] p_Data, int p_IdxData, int p_LenData, TextBuffer p_Sb) {
		SymmetricEncryptor de = new SymmetricEncryptor(null, new object());

		de.iK(false);
		de.iA(false);
		de.h(p_Data, p_IdxData, p_LenData);
		de.ie(14);

		try {
			de.@if(2);
		} catch (As4Exception) {}

		p_Sb.A(de.L());
	}

	/// <summary>
	/// The same as TransformData with the mode value 14, applied to the whole string without any
	/// character check.
	/// </summary>
	public static void DecodeBase64Url(string p_ArgData, TextBuffer p_Sb) {
		byte[] data = StringHelper.qL(p_ArgData);
		TransformData(data, 0, data.Length, 14, p_Sb);
	}

	/// <summary>
	/// Rejects any character outside the base64url alphabet with code 502 before decoding, so '='
	/// padding also fails here.
	/// </summary>
	public static void DecodeBase64UrlChecked(string p_Arg, TextBuffer p_Sb) {
		bool valid = IsBase64UrlString(p_Arg);

		if (!valid) {
			throw new As4Exception(502, "Invalid character in base64url string.");
		}

		DecodeBase64Url(p_Arg, p_Sb);
	}

	public static void TransformData(byte[] p_Data, int p_IdxData, int p_LenData, int p_Jws64Padding, TextBuffer p_Sb) {
		SymmetricEncryptor de = new SymmetricEncryptor(null, new object());
		de.t(p_Data, p_IdxData, p_LenData);

		de.ie(p_Jws64Padding);

		try {
			de.@if(1);
		} catch (As4Exception) {}

		p_Sb.A(de.C());
	}

	/// <summary>
	/// Null and empty strings count as valid. Only letters, digits, '-' and '_' pass, so standard
	/// base64 '+', '/' and '=' make the method return false.
	/// </summary>
	public static bool IsBase64UrlString(string p_Arg) {
		int p_LenIn = (p_Arg == null)? 0 : p_Arg.Length;

		for (int i = 0; i < p_LenIn; ++i) {
			char c = p_Arg[i];

			if ((c >= 'a' && c <= 'z') ||
				(c >= 'A' && c <= 'Z') ||
				(c >= '0' && c <= '9') ||
				(c == '-') ||
				(c == '_'))
				continue;

			return false;
		}

		return true;
	}

	/// <summary>
	/// Translates the public padding type into the value passed to SymmetricEncryptor.ie: 1 gives
	/// 1, 2 gives 8 and 3 gives 14, and -1 flags an unsupported type.
	/// </summary>
	private static int GetPadding(int p_ArgPaddingType) {
		int retVal;

		if (p_ArgPaddingType == 1)
			retVal = 1;
		else if (p_ArgPaddingType == 2)
			retVal = 8;
		else if (p_ArgPaddingType == 3)
			retVal = 14;
		else retVal = -1;

		return retVal;
	}

	public static void EncodeInto(ByteBuffer p_ArgCrl, int p_B64PaddingType, ByteBuffer p_EncodedCrl) {
		p_EncodedCrl.i(Encode(p_B64PaddingType, p_ArgCrl.u(), 0, p_ArgCrl.D()));
	}

	public static byte[] Encode(int p_B64PaddingType, byte[] p_Data, int p_OffsetIn, int p_LengthIn) {
		byte[] retVal;

		if (p_B64PaddingType == 0) {
			retVal = StringHelper.L(p_Data, p_OffsetIn, p_LengthIn);
			return retVal;
		}

		int padding = GetPadding(p_B64PaddingType);

		if (padding == -1) {
			throw new As4Exception(500, "Unsupported encoding format.");
		}

		SymmetricEncryptor core = new SymmetricEncryptor(null, new object());
		core.t(p_Data, p_OffsetIn, p_LengthIn);
		core.ie(padding);
		core.@if(1);
		retVal = core.C();

		return retVal;
	}

	public static byte[] Decode(int p_B64PaddingType, byte[] p_Data, int p_OffsetIn, int p_LengthIn) {
		byte[] retVal;

		if (p_B64PaddingType == 0) {
			retVal = StringHelper.L(p_Data, p_OffsetIn, p_LengthIn);
			return retVal;
		}

		int padding = GetPadding(p_B64PaddingType);

		if (padding == -1) {
			throw new As4Exception(500, "Unsupported encoding format.");
		}

		SymmetricEncryptor core = new SymmetricEncryptor(null, new object());
		core.iA(true);
		core.h(p_Data, p_OffsetIn, p_LengthIn);
		core.ie(padding);
		core.@if(2);
		retVal = core.L();

		return retVal;
	}

	public static long GetStringLength(string p_ArgB64Crl) {
		ExpiryParser core = new ExpiryParser(p_ArgB64Crl);
		long retVal = core.q();

		return retVal;
	}

	/// <summary>
	/// Reads into a 262144-byte (256 KiB) buffer until VOR returns zero or less, appending only the
	/// count read each time; an IOException is rethrown as As4Exception 104 carrying the text from
	/// As4Exception.t.
	/// </summary>
	public static void CopyStream(CipherStream p_Input, TextBuffer p_Output) {
		byte[] buf = new byte[262144];

		try {
			int readCount;
			bool continueIO = true;

			while (continueIO) {
				if ((readCount = p_Input.VOR(buf)) > 0) {
					p_Output.F(buf, readCount);
				}
				else {
					break;
				}
			}
		} catch (System.IO.IOException e) {
			throw new As4Exception(104, "An I/O exception has occurred: " + As4Exception.t(e));
		}
	}
}
}
