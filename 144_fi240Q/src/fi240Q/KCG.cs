/*
 * Builds S/MIME output by chaining stream wrappers around an input. T() can tap and decode the
 * input, then wraps it in a KCI message stream. It then layers compression, signing (detached
 * multipart or enveloping), an optional later compression and encryption, and each stage reads the
 * previous stage's output. The setters fill in the flags, algorithms and certificates these stages
 * read, so they must be called before T(), and w() restores most defaults. Each stage overwrites
 * outputHeaders with the MIME headers of the outermost layer built so far, which m() returns,
 * while n() and g() act on the message stream T() created.
 */
using fi240Q;
using System;

namespace fi240Q
{
	internal sealed class KCG : CtO
	{
		private bool multipartOption = false;

		private bool compressRequested = false;

		private bool detachedSignature = true;

		private bool encryptRequested = false;

		private bool useOaep = false;

		private bool includeCertificate = true;

		private bool includeAttributes = true;

		private bool includeChain = false;

		private bool signRequested = false;

		private bool compressBeforeSign = false;

		private bool includeSignedAttributes = true;

		private bool decodeInput = false;

		private string oaepHashAlgorithm = "sha256";

		private string oaepMgfAlgorithm = "";

		private string oaepParameters = "";

		private string contentTypeOid = "1.2.840.113549.1.7.1";

		private string signatureParameter = "";

		private bool signatureExtraOption = false;

		private string outputHeaders = "";

		private string encryptionAlgorithm = "";

		/// <summary>
		/// Bit length derived by o() from the algorithm; 0 when the value is not one o() lists.
		/// </summary>
		private int keyLength = 0;

		private string signingHashAlgorithm = "";

		/// <summary>
		/// Replaced wholesale by B() and w(), so the list held here may be the caller's own
		/// instance.
		/// </summary>
		private CLQ recipientCertificates = new CLQ();

		/// <summary>
		/// Slot 0 holds the certificate set by x() and read by s(); slot 1 holds the one set by
		/// n(), with null padding if slot 0 is still empty.
		/// </summary>
		private CLQ signerCertificates = new CLQ();

		private int signingOptions = 0;

		private int encryptionOptions = 0;

		private int signatureFormat = 0;

		/// <summary>
		/// Created by T(); before the first T() call n() returns null and g() would fail on it.
		/// </summary>
		private KCI messageStream = null;

		private IMG logger = null;

		internal KCG(object owner)
			: base(owner)
		{
		}

		/// <summary>
		/// Resets flags, algorithms and certificates to the field defaults. decodeInput,
		/// contentTypeOid, signatureParameter, the option integers and signatureFormat keep their
		/// current values. The recipient list is replaced rather than cleared, so a list handed in
		/// through B() is left untouched, while the signer list is emptied in place.
		/// </summary>
		public void w()
		{
			multipartOption = false;
			compressRequested = false;
			detachedSignature = true;
			encryptRequested = false;
			useOaep = false;
			includeCertificate = true;
			includeAttributes = true;
			includeChain = false;
			signRequested = false;
			compressBeforeSign = false;
			includeSignedAttributes = true;
			oaepHashAlgorithm = "sha256";
			oaepMgfAlgorithm = "";
			oaepParameters = "";
			signatureExtraOption = false;
			outputHeaders = "";
			encryptionAlgorithm = "";
			keyLength = 0;
			signingHashAlgorithm = "";
			recipientCertificates = new CLQ();
			signerCertificates.Clear();
			messageStream = null;
			logger = null;
		}

		public byte[] n()
		{
			byte[] result;
			if (messageStream == null)
			{
				result = null;
			}
			else
			{
				result = messageStream.B();
			}
			return result;
		}

		public CLQ L()
		{
			CLQ result = recipientCertificates;
			return result;
		}

		public void B(CLQ certificates)
		{
			recipientCertificates = certificates;
		}

		public CxB s()
		{
			CxB result = (signerCertificates.Count > 0) ? ((CxB)signerCertificates[0]) : null;
			return result;
		}

		/// <summary>
		/// Pads the signer list with nulls up to two entries so that index 1 exists, then stores
		/// the certificate there via j; null is ignored.
		/// </summary>
		public void n(CxB certificate)
		{
			if (certificate != null)
			{
				while (signerCertificates.Count < 2)
				{
					signerCertificates.Add(null);
				}
				signerCertificates.j(certificate, 1);
			}
		}

		/// <summary>
		/// Stores the certificate in slot 0, appending it when the list is empty; null is ignored.
		/// </summary>
		public void x(CxB certificate)
		{
			if (certificate != null)
			{
				if (signerCertificates.Count == 0)
				{
					signerCertificates.Add(certificate);
				}
				else
				{
					signerCertificates.j(certificate, 0);
				}
			}
		}

		public void h(int options)
		{
			signingOptions = options;
		}

		public void I(int options)
		{
			encryptionOptions = options;
		}

		/// <summary>
		/// Converts the stored value back through KIB.p and, for names KWe.FY matches against AES
		/// or RC2, appends the mode and key length, e.g. "AES" with keyLength 192 becomes
		/// "AESCBC192".
		/// </summary>
		public string T()
		{
			string text = KIB.p(encryptionAlgorithm);
			if (!KWe.Fe(text) && (KWe.FY(text, "AES") || KWe.FY(text, "RC2")))
			{
				text += "CBC" + keyLength;
			}
			return text;
		}

		public void o(string algorithm)
		{
			// Invariant-culture uppercasing lets any caller casing match the upper-case literals
			// below; a null argument throws here.
			algorithm = algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			encryptionAlgorithm = KWe.F(algorithm);
			// The key length follows from the value KWe.F produced, matched either as a name or as
			// a dotted identifier, e.g. "AESGCM192" gives 192; anything unlisted gets 0.
			if (encryptionAlgorithm.Equals("RC2CBC40"))
			{
				keyLength = 40;
			}
			else if (encryptionAlgorithm.Equals("RC2CBC64"))
			{
				keyLength = 64;
			}
			else if (encryptionAlgorithm.Equals("RC2CBC128") || encryptionAlgorithm.Equals("1.2.840.113549.3.2"))
			{
				keyLength = 128;
			}
			else if (encryptionAlgorithm.Equals("AESCBC128") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.2"))
			{
				keyLength = 128;
			}
			else if (encryptionAlgorithm.Equals("AESCBC192") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.22"))
			{
				keyLength = 192;
			}
			else if (encryptionAlgorithm.Equals("AESCBC256") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.42"))
			{
				keyLength = 256;
			}
			else if (encryptionAlgorithm.Equals("AESGCM") || encryptionAlgorithm.Equals("AESGCM128") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.6"))
			{
				keyLength = 128;
			}
			else if (encryptionAlgorithm.Equals("AESGCM192") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.26"))
			{
				keyLength = 192;
			}
			else if (encryptionAlgorithm.Equals("AESGCM256") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.46"))
			{
				keyLength = 256;
			}
			else
			{
				keyLength = 0;
			}
			// The stored value is whatever KIB.r makes of it; if that is one of the two
			// identifiers below and no length was found above, 128 is assumed.
			encryptionAlgorithm = KIB.r(encryptionAlgorithm);
			if ((encryptionAlgorithm.Equals("1.2.840.113549.3.2") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.2")) && keyLength == 0)
			{
				keyLength = 128;
			}
		}

		public bool h()
		{
			bool result = useOaep;
			return result;
		}

		public void Q(bool value)
		{
			useOaep = value;
		}

		public void T(bool value)
		{
			decodeInput = value;
		}

		public void j(string value)
		{
			oaepHashAlgorithm = value;
		}

		public void L(string value)
		{
			oaepMgfAlgorithm = value;
		}

		public void w(string value)
		{
			oaepParameters = value;
		}

		public void KB(bool value)
		{
			multipartOption = value;
		}

		public void Kn(bool value)
		{
			detachedSignature = value;
		}

		public void Kx(bool value)
		{
			includeCertificate = value;
		}

		public void Kh(bool value)
		{
			includeAttributes = value;
		}

		public void KI(bool value)
		{
			includeChain = value;
		}

		public void Ko(string value)
		{
			signingHashAlgorithm = value;
		}

		/// <summary>
		/// Forwards to the message stream built by T(), so it must follow a T() call.
		/// </summary>
		public void g(string first, string second, string third, string fourth)
		{
			messageStream.EP(first, second, third, fourth);
		}

		public string m()
		{
			string result = outputHeaders;
			return result;
		}

		public bool x()
		{
			bool result = compressBeforeSign;
			return result;
		}

		public void KQ(bool value)
		{
			compressBeforeSign = value;
		}

		public void KT(IMG value)
		{
			logger = value;
		}

		/// <summary>
		/// T() uses this to decide whether to insert a KCj logging tap after each stage.
		/// </summary>
		public bool k()
		{
			bool result = logger != null && logger.Mlf();
			return result;
		}

		public bool D()
		{
			bool result = includeSignedAttributes;
			return result;
		}

		public void Kj(bool value)
		{
			includeSignedAttributes = value;
		}

		public void KL(bool value)
		{
			signatureExtraOption = value;
		}

		public bool F()
		{
			bool result = signatureExtraOption;
			return result;
		}

		public void Kw(string value)
		{
			signatureParameter = value;
		}

		/// <summary>
		/// Returns the outermost wrapper; a hashAlgorithm of 0 means the id is taken from
		/// signingHashAlgorithm when signing.
		/// </summary>
		public CLY T(CLY input, bool encrypt, bool compress, bool sign, string headers, bool base64Encode, int hashAlgorithm)
		{
			if (!KWe.Fe(headers))
			{
				Log(logger, 2, "Input headers: " + headers);
			}
			bool base64Output = base64Encode;
			encryptRequested = encrypt;
			compressRequested = compress;
			signRequested = sign;
			if (sign && hashAlgorithm == 0)
			{
				// Resolved before KCI and the signers receive it; a name GetHashAlgorithmId does
				// not accept throws here.
				hashAlgorithm = GetHashAlgorithmId(signingHashAlgorithm);
			}
			if (k())
			{
				input = new KCj(input, logger, ".input", headers);
			}
			if (decodeInput)
			{
				// Matching ignores case but needs exactly one space after the colon, and headers
				// must be non-null when decodeInput is set; only the first matching encoding is
				// applied.
				if (headers.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("content-transfer-encoding: base64"))
				{
					input = new Khx(input);
				}
				else if (headers.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("content-transfer-encoding: quoted-printable"))
				{
					input = new KCY(input);
				}
			}
			messageStream = new KCI(input, headers, hashAlgorithm);
			CLY output = messageStream;
			outputHeaders = "";
			// Compressing before signing puts the compressed layer inside the signature. Base64 is
			// applied here only when no sign or encrypt stage follows, because only the outermost
			// layer carries a transfer encoding.
			if (compress && compressBeforeSign)
			{
				Log(logger, 2, "Compression enabled");
				Log(logger, 1, "Beginning compression");
				output = new KCB(output, outputHeaders, logger);
				base64Output = (base64Encode && !sign && !encrypt);
				outputHeaders = "Content-Type: application/pkcs7-mime; smime-type=compressed-data; name=\"smime.p7z\"\r\n";
				outputHeaders += "Content-Disposition: attachment; filename=smime.p7z\r\n";
				outputHeaders = outputHeaders + "Content-Transfer-Encoding: " + (base64Output ? "base64" : "binary") + "\r\n\r\n";
				if (base64Output)
				{
					output = new Khx(output);
				}
				if (k())
				{
					output = new KCj(output, logger, ".compress", outputHeaders);
				}
				// The signing stage reads messageStream, so replacing it here makes the signature
				// cover the compressed data instead of the original input.
				messageStream = new KCI(output, outputHeaders, hashAlgorithm);
			}
			if (sign)
			{
				string micAlgorithm = GetMicAlgorithm(hashAlgorithm);
				// Example: with base64 requested, encrypt off and compression set to run after
				// signing, this is false because the later compression stage carries the encoding.
				base64Output = (base64Encode && !encrypt && (!compress || compressBeforeSign));
				Log(logger, 1, "Beginning signing");
				// KCO builds a multipart/signed body around messageStream using a generated
				// boundary, and the micalg header parameter comes from the same hash id.
				if (detachedSignature)
				{
					Log(logger, 2, "Signature detached");
					string boundary = CreateBoundary();
					Log(logger, 2, "Generated boundary: " + boundary);
					output = new KCO(messageStream, boundary, multipartOption, includeCertificate, includeAttributes, includeChain, hashAlgorithm, signerCertificates, includeSignedAttributes, signatureExtraOption, signingOptions);
					((KCO)output).e(contentTypeOid);
					((KCO)output).w(signatureFormat != 0);
					((KCO)output).r(signatureParameter);
					outputHeaders = "MIME-Version: 1.0\r\n";
					KCG message = this;
					string headerPrefix = message.outputHeaders;
					message.outputHeaders = string.Concat(headerPrefix, "Content-Type: multipart/signed; protocol=\"application/pkcs7-signature\"; micalg=", micAlgorithm, "; boundary=\"", boundary, "\"\r\n\r\n");
				}
				else
				{
					Log(logger, 2, "Signature non-detached");
					// KCs wraps messageStream into a single signed-data body, which gets base64
					// only under the rule computed above.
					output = new KCs(messageStream, includeCertificate, includeAttributes, includeChain, hashAlgorithm, signerCertificates, includeSignedAttributes, signatureExtraOption, signingOptions, contentTypeOid, logger);
					outputHeaders = "Mime-Version: 1.0\r\n";
					outputHeaders += "Content-Type: application/pkcs7-mime; smime-type=signed-data; name=\"smime.p7m\"\r\n";
					if (base64Output)
					{
						outputHeaders += "Content-Transfer-Encoding: base64\r\n";
					}
					outputHeaders += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n\r\n";
					if (base64Output)
					{
						output = new Khx(output);
					}
				}
				if (k())
				{
					output = new KCj(output, logger, ".sign", outputHeaders);
				}
			}
			// Compression after signing wraps the signed output, and it is base64-encoded only
			// when no encryption follows.
			if (compress && !compressBeforeSign)
			{
				Log(logger, 2, "Compression enabled");
				Log(logger, 1, "Beginning compression");
				output = new KCB(output, outputHeaders, logger);
				base64Output = (base64Encode && !encrypt);
				outputHeaders = "Content-Type: application/pkcs7-mime; smime-type=compressed-data; name=\"smime.p7z\"\r\n";
				outputHeaders += "Content-Disposition: attachment; filename=smime.p7z\r\n";
				outputHeaders = outputHeaders + "Content-Transfer-Encoding: " + (base64Output ? "base64" : "binary") + "\r\n\r\n";
				if (base64Output)
				{
					output = new Khx(output);
				}
				if (k())
				{
					output = new KCj(output, logger, ".compress", outputHeaders);
				}
			}
			if (encrypt)
			{
				Log(logger, 1, "Beginning encryption");
				// KCC receives the recipient list together with its count, plus the key length and
				// OAEP settings.
				output = new KCC(output, outputHeaders, recipientCertificates, recipientCertificates.Count, encryptionAlgorithm, keyLength, useOaep, oaepHashAlgorithm, oaepMgfAlgorithm, oaepParameters, encryptionOptions, logger);
				outputHeaders = "Mime-Version: 1.0\r\n";
				outputHeaders += "Content-Type: application/pkcs7-mime; smime-type=enveloped-data; name=\"smime.p7m\"\r\n";
				// Encryption is always the last stage, so the caller's base64Encode applies
				// directly.
				if (base64Encode)
				{
					outputHeaders += "Content-Transfer-Encoding: base64\r\n";
				}
				outputHeaders += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n\r\n";
				// The three identifiers that o() pairs with AES-GCM names switch the smime-type to
				// authEnveloped-data.
				if (encryptionAlgorithm == "2.16.840.1.101.3.4.1.6" || encryptionAlgorithm == "2.16.840.1.101.3.4.1.26" || encryptionAlgorithm == "2.16.840.1.101.3.4.1.46")
				{
					outputHeaders = outputHeaders.Replace("smime-type=enveloped-data", "smime-type=authEnveloped-data");
				}
				if (base64Encode)
				{
					output = new Khx(output);
				}
				if (k())
				{
					output = new KCj(output, logger, ".encrypt", outputHeaders);
				}
			}
			return output;
		}

		/// <summary>
		/// Maps a name or dotted identifier to the numeric id used by the stages: sha1/sha-1 to 1,
		/// md5 to 2, sha-224 to 3, sha-256 to 4, sha-384 to 5, sha-512 to 6. Names compare
		/// case-insensitively and identifiers exactly. Anything else, such as "sha256" without the
		/// dash, throws IUF 10194.
		/// </summary>
		private static int GetHashAlgorithmId(string algorithm)
		{
			int result = 0;
			if (algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha1") || algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-1") || algorithm.Equals("1.3.14.3.2.26"))
			{
				result = 1;
			}
			else if (algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("md5") || algorithm.Equals("1.2.840.113549.2.5"))
			{
				result = 2;
			}
			else if (algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-256") || algorithm.Equals("2.16.840.1.101.3.4.2.1"))
			{
				result = 4;
			}
			else if (algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-384") || algorithm.Equals("2.16.840.1.101.3.4.2.2"))
			{
				result = 5;
			}
			else if (algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-512") || algorithm.Equals("2.16.840.1.101.3.4.2.3"))
			{
				result = 6;
			}
			else
			{
				if (!algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-224") && !algorithm.Equals("2.16.840.1.101.3.4.2.4"))
				{
					throw new IUF(10194, "Unrecognized hash algorithm.");
				}
				result = 3;
			}
			return result;
		}

		/// <summary>
		/// Inverse of GetHashAlgorithmId for the micalg parameter; an unknown id yields an empty
		/// string.
		/// </summary>
		private static string GetMicAlgorithm(int algo)
		{
			string result = "";
			switch (algo)
			{
			case 1:
				result = "sha1";
				break;
			case 2:
				result = "md5";
				break;
			case 4:
				result = "sha-256";
				break;
			case 5:
				result = "sha-384";
				break;
			case 6:
				result = "sha-512";
				break;
			case 3:
				result = "sha-224";
				break;
			}
			return result;
		}

		/// <summary>
		/// Feeds the bytes of this instance's hash code into an IhK digest and prefixes "boundary"
		/// to the KWe.Ft form of the result.
		/// </summary>
		private string CreateBoundary()
		{
			byte[] data = KWe.OI(GetHashCode());
			IhK hash = new IhK(null, new object());
			hash.h(data);
			try
			{
				hash.y(1);
				hash.PA(2);
			}
			catch (IUF)
			{
			}
			string result = "boundary" + KWe.Ft(hash.e());
			return result;
		}

		/// <summary>
		/// Writes only when a logger is set, its MlX() level is at least the requested level and
		/// Mlf() is true; T() uses level 1 for stage starts and level 2 for details.
		/// </summary>
		private static void Log(IMG log, int level, string text)
		{
			if (log != null && log.MlX() >= level && log.Mlf())
			{
				log.PK(level, text, "INFO");
			}
		}
	}
}
