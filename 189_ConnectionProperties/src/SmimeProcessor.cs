/*
 * Builds and unpacks S/MIME messages for a SmimeProcessor2 owner. The owner holds every setting
 * (keys, certificates, algorithm OIDs, base64 and header flags) and receives results such as
 * contentHeaderText and the signed headers. Encrypt and Sign produce enveloped or signed output
 * through SystemCrypto and WinSSL calls, while Decrypt and Verify reverse them. SignThenEncrypt
 * and DecryptAndVerify chain these operations through in-memory streams. Every entry point first
 * reads its whole input into memory with ReadAllBytes.
 */
using System;
using System.IO;
using nsoftware.Sys.Internal.Public;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;

namespace ConnectionProperties {
	/// <summary>
	/// Holds no message state of its own; everything is read from and written back to the owner
	/// passed to the constructor.
	/// </summary>
	internal sealed class SmimeProcessor {
		private SystemCrypto.CryptGetSignerCertificateCallbackDelegate getSignerCertificateCallback;
		private SmimeProcessor2 CreatedByq = null;

		// Class Constructor.
		public SmimeProcessor(SmimeProcessor2 createdBy) {
			CreatedByq = createdBy;
		}



		protected internal void Reset() {
		}



		// Object methods.
		// Reads the whole input stream into a byte array.
		public static byte[] ReadAllBytes(ByteStream inputStreamq) {
			ByteBuffer2 memory = new ByteBuffer2();
			int bytesReaded = 0;
			byte[] bigBuffer = new byte[65536];
			byte[] valueq;

			try {
				// Reads in 64 KiB chunks until hO returns 0 or less; an IOException is rethrown
				// wrapped in EdiException.
				while ((bytesReaded = inputStreamq.hO(bigBuffer)) > 0) {
					memory.V(bigBuffer, 0, bytesReaded);
				}
			} catch (IOException e) {
				throw new EdiException(e);
			}

			valueq = memory.X();
			return valueq;
		}

		protected internal void Cleanup() {
		}

		// Creates an enveloped (encrypted) message.
		public void Encrypt(ByteStream inputStreamq, ByteStream outputStreamq, NodeList headersq, NodeList messageHeadersq) {
			// Check to see if there is at least one certificate, otherwise throw an exception.
			EnsureRecipientCertificates();

			// The default headers are added to the clone returned by Clone, not to the caller's
			// headersq.
			NodeList headersClone = headersq.Clone() as NodeList;
			if (headersClone.CurrentCount() == 0) {
				// With no headers given, the content is labelled as 8-bit ISO-8859-1 plain text so
				// the inner part is still valid MIME.
				headersClone.Add(new ElementPair("Content-Type", "text/plain; charset=\"iso-8859-1\""));
				headersClone.Add(new ElementPair("Content-Transfer-Encoding", "8bit"));
			}

			// Attach the MIME headers to the data to be encrypted.
			byte[] memory1q = new ByteBuffer2().m(StringUtil.kt(CreatedByq.joinHeadersInterface(headersClone)))
				.m(EmptyBytes.dxh).m(ReadAllBytes(inputStreamq)).X();
			// The joined inner headers, EmptyBytes.dxh and the body are encrypted as one block, so
			// recipients get the inner MIME headers with the content.
			byte[] memory2q = EncryptContent(memory1q);

			// setDigestAlgorithm receives the plaintext block, not the ciphertext.
			CreatedByq.setDigestAlgorithm(memory1q);

			CreatedByq.contentHeaderText = CreatedByq.joinHeadersInterface(headersClone);

			//  Create the appropriate headers.
			messageHeadersq.Clear();
			// messageHeadersq is rebuilt from scratch, so anything the caller left in it is
			// discarded.
			messageHeadersq.Add(new ElementPair("Mime-Version", "1.0"));
			messageHeadersq.Add(new ElementPair("Content-Type", "application/pkcs7-mime; smime-type=enveloped-data;" +
				" name=\"smime.p7m\""));
			if (CreatedByq.applyBase64Encoding) {
				messageHeadersq.Add(new ElementPair("Content-Transfer-Encoding", "base64"));
			}
			messageHeadersq.Add(new ElementPair("Content-Disposition", "attachment; filename=\"smime.p7m\""));

			//  Send out headers if the user wants us to do so.
			if (CreatedByq.includeHeaders) {
				// Written headers are followed by an empty line and then cleared from
				// messageHeadersq, so the caller does not emit them a second time.
				outputStreamq.hY(CreatedByq.joinHeadersInterface(messageHeadersq) + "\r\n\r\n");
				messageHeadersq.Clear();
			}

			if (CreatedByq.applyBase64Encoding) {
				// applyBase64Encoding controls both the Content-Transfer-Encoding header and the
				// form of the body, keeping the two consistent.
				outputStreamq.hY(StringUtil.Q(memory2q, 0, memory2q.Length));
			} else {
				outputStreamq.hY(memory2q);
			}
		}
		
		// Creates a multipart/signed or an opaque signed message.
		public void Sign(ByteStream inputStreamq, ByteStream outputStreamq, NodeList headersq, NodeList messageHeadersq) {
			// Throws 10222 before any work when no signer key handle exists.
			EnsureSigningCertificate();

			MessageHeaderSet mimePart = CreatedByq.headerCollection;
			// The owner's shared headerCollection is reset and given exactly two child entities.
			// Index 0 carries the content; index 1 carries the signature in the detached case.
			mimePart.ge(5);
			mimePart.V("");
			mimePart.Dl().Clear();
			mimePart.Dl().Add(new MimeEntity());
			mimePart.Dl().Add(new MimeEntity());

			NodeList headersClone = headersq.Clone() as NodeList;
			byte[] contentq;
			if (headersClone.CurrentCount() == 0) {
				// Without caller headers, part 0 defaults to text/plain with an ISO-8859-1
				// charset; otherwise it takes the owner's headers from u().
				mimePart.z(0).H(0);
				mimePart.z(0).e("text/plain");
				mimePart.z(0).V("charset=\"iso-8859-1\"");
			} else {
				mimePart.z(0).H(3);
				mimePart.z(0).t(CreatedByq.u());
			}

			CreatedByq.contentHeaderText = mimePart.z(0).N();
			// x selects a detached multipart/signed message; when false, the content is wrapped in
			// an opaque signed-data blob.
			if (CreatedByq.x) {
				mimePart.ga("boundary");

				string micalg = "";
				// The micalg parameter follows the digest OID, e.g. "2.16.840.1.101.3.4.2.1" gives
				// "; micalg=sha-256". An OID not listed here adds no micalg at all.
				if (CreatedByq.digestAlgorithmOid.Equals("1.3.14.3.2.26")) {
					micalg = "; micalg=sha1";
				} else if (CreatedByq.digestAlgorithmOid.Equals("1.2.840.113549.2.5")) {
					micalg = "; micalg=md5";
				} else if (CreatedByq.digestAlgorithmOid.Equals("2.16.840.1.101.3.4.2.1")) {
					micalg = "; micalg=sha-256";
				} else if (CreatedByq.digestAlgorithmOid.Equals("2.16.840.1.101.3.4.2.2")) {
					micalg = "; micalg=sha-384";
				} else if (CreatedByq.digestAlgorithmOid.Equals("2.16.840.1.101.3.4.2.3")) {
					micalg = "; micalg=sha-512";
				} else if (CreatedByq.digestAlgorithmOid.Equals("2.16.840.1.101.3.4.2.4")) {
					micalg = "; micalg=sha-224";
				}

				mimePart.H("multipart/signed; protocol=\"application/pkcs7-signature\"" + micalg);

				// Attach the data to be signed.
				mimePart.z(0).z(ReadAllBytes(inputStreamq));
				// The signature part starts with EmptyBytes.f as its body; the real signature is
				// spliced into the serialized text after signing.
				mimePart.z(1).z(EmptyBytes.f);

				// Detached signatures use applyBase64EncodingOff, while the opaque branch uses
				// applyBase64Encoding; the two flags are independent.
				if (CreatedByq.applyBase64EncodingOff) {
					mimePart.z(1).H(4);
				} else {
					mimePart.z(1).H(2);
				}

				mimePart.z(1).e("application/pkcs7-signature");
				mimePart.z(1).V("name=\"smime.p7s\"");
				mimePart.z(1).a("attachment; filename=\"smime.p7s\"");

				mimePart.ge(4);
				// if this is a detached signature, then we need to get the first bit of data and
				// cut it out
				ByteBuffer2 memory = new ByteBuffer2();
				memory.w(mimePart.k());

				byte[] temp = StringUtil.kt(mimePart.y());
				// The signed bytes start just past the first boundary occurrence plus two bytes.
				// For example, a 10-character boundary found at offset 40 gives dataStart 52, and
				// nLen stops four bytes before the next boundary match found from there.
				int dataStart = memory.D(temp) + mimePart.y().Length + 2;
				int nLen = memory.X(temp, dataStart) - 2 - 2;
				contentq = memory.e(dataStart, nLen);
			} else {
				// In the opaque form the signed content is part 0's header text, EmptyBytes.dxh
				// and the whole input body.
				contentq = new ByteBuffer2().m(StringUtil.kt(mimePart.z(0).N())).m(EmptyBytes.dxh).m(ReadAllBytes(inputStreamq)).X();
			}

			// The digest is set from exactly the bytes being signed, so messageDigest below
			// matches contentq.
			CreatedByq.setDigestAlgorithm(contentq);

			// If the hash algorithm matches the digest algorithm, the precomputed message digest
			// is passed on to the signing call.
			byte[] signatureAlg = null;
			// The precomputed messageDigest is reused only when hashAlgorithmCode agrees with the
			// digest OID (1 SHA-1, 2 MD5, 4 SHA-256, 5 SHA-384, 6 SHA-512, 3 SHA-224). Any
			// mismatch passes null, leaving the hash to SignMessageCore.
			if ((CreatedByq.hashAlgorithmCode == 1) && (CreatedByq.digestAlgorithmOid.Equals("1.3.14.3.2.26")))
				signatureAlg = CreatedByq.messageDigest;
			else if ((CreatedByq.hashAlgorithmCode == 2) && (CreatedByq.digestAlgorithmOid.Equals("1.2.840.113549.2.5")))
				signatureAlg = CreatedByq.messageDigest;
			else if ((CreatedByq.hashAlgorithmCode == 4) && (CreatedByq.digestAlgorithmOid.Equals("2.16.840.1.101.3.4.2.1")))
				signatureAlg = CreatedByq.messageDigest;
			else if ((CreatedByq.hashAlgorithmCode == 5) && (CreatedByq.digestAlgorithmOid.Equals("2.16.840.1.101.3.4.2.2")))
				signatureAlg = CreatedByq.messageDigest;
			else if ((CreatedByq.hashAlgorithmCode == 6) && (CreatedByq.digestAlgorithmOid.Equals("2.16.840.1.101.3.4.2.3")))
				signatureAlg = CreatedByq.messageDigest;
			else if ((CreatedByq.hashAlgorithmCode == 3) && (CreatedByq.digestAlgorithmOid.Equals("2.16.840.1.101.3.4.2.4")))
				signatureAlg = CreatedByq.messageDigest;

			// x is passed through so SignMessageCore makes a detached or an attached signature
			// matching the chosen message form.
			byte[] memory2 = SystemCrypto.SignMessageCore(
				contentq, signatureAlg, CreatedByq.signerKey.YD(), CreatedByq.jnv, StringUtil.kt(CreatedByq.digestAlgorithmOid), CreatedByq.x);

			if (CreatedByq.x) {
				ByteBuffer2 memory = new ByteBuffer2();
				memory.w(mimePart.k());

				memory.k(mimePart.k().Length - mimePart.y().Length - 8);
				memory.m(CreatedByq.applyBase64EncodingOff ? memory2 : StringUtil.Q(memory2, 0, memory2.Length));
				memory.m(StringUtil.kt("\r\n--" + mimePart.y() + "--\r\n"));

				if (CreatedByq.includeHeaders) {
					string outmime = mimePart.DH();
					outputStreamq.hY(outmime);
					// Headers are always followed by exactly one empty line, whether the
					// serialized headers end in no, one or two CRLFs.
					if (outmime.EndsWith("\r\n\r\n") == false) {
						if (outmime.EndsWith("\r\n")) {
							outputStreamq.hY("\r\n");
						} else {
							outputStreamq.hY("\r\n\r\n");
						}
					}
				} else {
					// Without includeHeaders the outer headers go to the owner through
					// setSignedHeaders, and only the body is written.
					CreatedByq.setSignedHeaders(mimePart.DH());
				}
				outputStreamq.hY(memory.X());
			} else {
				messageHeadersq.Clear();
				messageHeadersq.Add(new ElementPair("Mime-Version", "1.0"));
				messageHeadersq.Add(new ElementPair("Content-Type", "application/pkcs7-mime; smime-type=signed-data;" +
					" name=\"smime.p7m\""));
				if (CreatedByq.applyBase64Encoding) {
					messageHeadersq.Add(new ElementPair("Content-Transfer-Encoding", "base64"));
				}

				messageHeadersq.Add(new ElementPair("Content-Disposition", "attachment; filename=\"smime.p7m\""));

				//  Send out headers if the user wants us to do so.
				if (CreatedByq.includeHeaders) {
					// This branch writes headers using joinHeaders, whereas Encrypt uses
					// joinHeadersInterface.
					outputStreamq.hY(StringUtil.kt(CreatedByq.joinHeaders(messageHeadersq)));
					outputStreamq.hY("\r\n\r\n");
					messageHeadersq.Clear();
				}

				if (CreatedByq.applyBase64Encoding) {
					outputStreamq.hY(StringUtil.Q(memory2, 0, memory2.Length));
				} else {
					outputStreamq.hY(memory2);
				}
			}
		}

		// Creates an opaque-signed message and encrypts it.
		public void SignThenEncrypt(ByteStream inputStreamq, ByteStream outputStreamq, NodeList headersq, NodeList messageHeadersq) {
			// Both flags are saved so they can be restored even if Sign throws.
			bool nValue1 = CreatedByq.x;
			bool nValue2 = CreatedByq.includeHeaders;

			MemoryStream memStream = new MemoryStream();
			NodeList messageHeaders = new NodeList();

			try {
				// Sign is forced to produce an opaque blob with no headers in the stream, so its
				// headers land in messageHeaders and memStream holds only the body.
				CreatedByq.x = false;
				CreatedByq.includeHeaders = false;
				Sign(inputStreamq, (ByteStream)memStream, headersq, messageHeaders);
			} finally {
				CreatedByq.x = nValue1;
				CreatedByq.includeHeaders = nValue2;
			}

			// The text describes the signed-data wrapper; Encrypt later assigns contentHeaderText
			// again from the headers it receives.
			CreatedByq.contentHeaderText = "Content-Type: application/pkcs7-mime; smime-type=signed-data; name=\"smime.p7m\"\r\n";
			if (CreatedByq.applyBase64Encoding) {
				CreatedByq.contentHeaderText += "Content-Transfer-Encoding: base64\r\n";
			}
			CreatedByq.contentHeaderText += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n";
			// Sign left the position at the end; without rewinding, Encrypt would read nothing.
			memStream.Position = 0;
			// The signed-data headers filled in by Sign become the inner headers that Encrypt
			// places inside the envelope.
			Encrypt((ByteStream)memStream, outputStreamq, messageHeaders, messageHeadersq);
		}
		// Decrypts an enveloped message.
		public void Decrypt(ByteStream inputStreamq, ByteStream outputStreamq, NodeList headersq, NodeList messageHeadersq) {
			// Decryption uses the signer key's certificate store, so the signer key is required
			// here too.
			EnsureSigningCertificate();

			byte[] inputData = ReadAllBytes(inputStreamq);
			MemoryStream memStream = new MemoryStream();
			// DecodeContent turns text-encoded input into binary before decryption, and
			// DecryptToStream writes the plaintext into memStream.
			DecryptToStream(DecodeContent(inputData), memStream);
			CreatedByq.setDigestAlgorithm(inputData);

			// The plaintext's leading MIME headers are stripped and reported to the owner; only
			// the body reaches outputStreamq.
			WriteContent(memStream.ToArray(), (Stream)outputStreamq);
		}

		// Verifies signed data.  
		public void Verify(ByteStream inputStreamq, ByteStream outputStreamq, NodeList headersq, NodeList messageHeadersq) {
			uint dwFlags = 0;
			int cbDecrypted = 0;

			MessageHeaderSet mimePart = CreatedByq.headerCollection;
			SMIMECryptProv cryptProv = new SMIMECryptProv(CreatedByq.signatureScheme, 0xF0000000u);
			IntPtr certStorePtr = IntPtr.Zero;

			byte[] data = ReadAllBytes(inputStreamq);

			try {
				CRYPT_VERIFY_MESSAGE_PARA VerifyParams = new CRYPT_VERIFY_MESSAGE_PARA();
				VerifyParams.cbSize = Marshal.SizeOf(VerifyParams);
				VerifyParams.dwMsgAndCertEncodingType = 65537;
				VerifyParams.hCryptProv = cryptProv.Deref();
				// With a signer certificate store available, the callback and the store handle are
				// supplied for finding the signer certificate.
				if (HasSignerCertificateStore()) {
					VerifyParams.pfnGetSignerCertificate = getSignerCertificateCallback;
					VerifyParams.pvGetArg = CreatedByq.signingCertificate.YD();
				} else {
					//  Create an empty signer_certificates object.
					CreatedByq.signingCertificate = new CertificateEntry();
					// Otherwise the owner's signingCertificate is replaced with a new
					// CertificateEntry and no callback is given.
					VerifyParams.pfnGetSignerCertificate = null;
					VerifyParams.pvGetArg = IntPtr.Zero;
				}
				certStorePtr = CreatedByq.signingCertificate.YD();  //  Create the certificate store.

				// Create a MIME part from the ASN.1 data and MIME headers.
				mimePart.ge(5);
				mimePart.D(data);
				mimePart.l(CreatedByq.u());
				mimePart.ge(2);

				// At most one part from DN() means opaque signed data; anything more is handled as
				// detached, using parts 0 and 1.
				if (mimePart.DN() <= 1) {
					// Text input is decoded first; binary input passes through unchanged.
					data = PrepareBase64(data);
					// The first call only reports the needed output size in cbDecrypted; the
					// second call fills a buffer of that size.
					if (!SystemCrypto.CryptVerifyMessageSignature(
						ref VerifyParams, dwFlags, data, ref cbDecrypted, certStorePtr)) {
						throw new EdiException(RtlLib.GetLastError(), RtlLib.FormatLastError());
					}

					byte[] pbTemp = new byte[cbDecrypted];
					if (!SystemCrypto.CryptVerifyMessageSignature(
						ref VerifyParams, dwFlags, data, pbTemp, cbDecrypted, certStorePtr)) {
						throw new EdiException(RtlLib.GetLastError(), RtlLib.FormatLastError());
					}

					// Only the first cbDecrypted bytes are kept, since the second call may report
					// a smaller size than the first.
					byte[] pbDecrypted = new byte[cbDecrypted];  //  Allocate the buffer.
					Array.Copy(pbTemp, 0, pbDecrypted, 0, cbDecrypted);  //  Copy the decrypted data to the allocated buffer.

					CreatedByq.setDigestAlgorithm(pbDecrypted);
					WriteContent(pbDecrypted, (Stream)outputStreamq);
				} else {
					//	Need to prepend MIME Header to inputStream if inputStream is detached	
					byte[] byteHeaders = new ByteBuffer2().w(StringUtil.kt(mimePart.z(0).N())).m(EmptyBytes.dxh).m(mimePart.go(0)).X();
					// The verified content is rebuilt from part 0's header text, EmptyBytes.dxh
					// and its body go(0), matching how Sign assembled it. cbDecrypted covers all
					// of it, so all of it is output.
					cbDecrypted = byteHeaders.Length;
					// The signature bytes come from part 1.
					byte[] pbData = mimePart.z(1).DD();
					if (!SystemCrypto.CryptVerifyDetachedMessageSignature(ref VerifyParams, dwFlags, pbData,
						byteHeaders, cbDecrypted, certStorePtr)) {
						throw new EdiException(RtlLib.GetLastError(), RtlLib.FormatLastError());
					}
					byte[] pbDecrypted = new byte[cbDecrypted];  //  Allocate the buffer.
					Array.Copy(byteHeaders, 0, pbDecrypted, 0, cbDecrypted);  //  Copy the decrypted data to the allocated buffer.

					CreatedByq.setDigestAlgorithm(pbDecrypted);
					WriteContent(pbDecrypted, (Stream)outputStreamq);
				}

				// On success the store handle is passed to signingCertificate.Hj; on failure an
				// exception skips this step.
				CreatedByq.signingCertificate.Hj(certStorePtr);
			} finally {
				// The provider is always released, and a non-zero certStorePtr is freed through
				// CertFreeCertificateContext even when verification throws.
				cryptProv.Release();
				if (certStorePtr != IntPtr.Zero) {
					WinSSL.CertFreeCertificateContext(certStorePtr);
				}
			}
		}

		// Decrypts enveloped data, then verifies the signed content.
		public void DecryptAndVerify(ByteStream inputStreamq, ByteStream outputStreamq, NodeList headersq, NodeList messageHeadersq) {
			MemoryOutputSink memStream = new MemoryOutputSink();
			NodeList messageHeaders = new NodeList();
			// The decrypted output is held in memory, and its sink content Q() becomes the input
			// that Verify reads.
			Decrypt(inputStreamq, (ByteStream)memStream, headersq, messageHeaders);
			MemoryInputSource memory = new MemoryInputSource(memStream.Q());
			Verify(memory, outputStreamq, messageHeaders, messageHeadersq);
		}

		// Internal static object methods.

		// Encrypts data for the recipient certificates.
		private byte[] EncryptContent(byte[] inputq) {
			SMIMECryptProv cryptProv = new SMIMECryptProv(CreatedByq.signatureScheme);
			// One handle slot per recipient entry; slots for entries without certificate data
			// remain IntPtr.Zero.
			IntPtr[] recipients = new IntPtr[CreatedByq.recipientCertificates.CurrentCount()];
			try {
			for (int i = 0; i < CreatedByq.recipientCertificates.CurrentCount(); i++) {
				if (((CertificateEntry)CreatedByq.recipientCertificates.GetItem(i)).X() != null && ((CertificateEntry)CreatedByq.recipientCertificates.GetItem(i)).X().Length > 0) {
					byte[] pbEncoded = ((CertificateEntry)CreatedByq.recipientCertificates.GetItem(i)).X();
					ByteBuffer2 cutter = new ByteBuffer2().w(pbEncoded);
					byte[] load = StringUtil.kt("-----BEGIN CERTIFICATE-----");
					int startPos = cutter.D(load);
					// PEM armour is removed when both markers are present; if only the begin
					// marker is found, the data is used as is.
					if (startPos != -1) {
						byte[] unload = StringUtil.kt("-----END CERTIFICATE-----");
						int endPos = cutter.D(unload);
						if (endPos != -1) {
							pbEncoded = cutter.e(startPos + load.Length, endPos);
						}
					}
					// Data with no byte above 127 is treated as base64 text and decoded to binary
					// before the context is created.
					if (!ContainsNonAscii(pbEncoded)) {
						pbEncoded = TransformBytes(pbEncoded);
					}
					recipients[i] = WinSSL.CertCreateCertificateContext(65537, pbEncoded, pbEncoded.Length);
					// A failed context aborts the whole encryption with code 10280 and the last
					// error in hex; handles already created are freed in the finally block.
					if (recipients[i] == IntPtr.Zero) {
						throw new EdiException(10280, " Error " + RtlLib.GetLastError().ToString("x") + ".");
					}
				} else {
					recipients[i] = IntPtr.Zero;
				}
			}
			// Zero slots are passed along in the recipients array as they are.
			byte[] temp = SystemCrypto.EncryptData(StringUtil.kt(CreatedByq.encryptionAlgorithmOid), inputq, recipients, CreatedByq.keySize, cryptProv);

			return temp;
			} finally {
				cryptProv.Release();
				// Every non-zero certificate context is freed after encryption, whether it
				// succeeded or threw.
				for (int i = 0; i < recipients.Length; i++) {
					if (recipients[i] != IntPtr.Zero) {
						WinSSL.CertFreeCertificateContext(recipients[i]);
					}
				}
			}
		}

		// Decrypts a message.
		private void DecryptToStream(byte[] inputq, Stream outputStreamq) {
			CertStore store = new CertStore();
			// The store is opened from the three values of the signer key; a zero handle means it
			// could not be opened and raises error 271.
			store.sb(CreatedByq.signerKey.S(), CreatedByq.signerKey.e(), CreatedByq.signerKey.o());
			IntPtr certStore = store.e();
			if (certStore == IntPtr.Zero) {
				throw new EdiException(271, "Error opening certificate store.");
			}

			try {
				byte[] data = SystemCrypto.DecryptData(inputq, certStore);
				outputStreamq.Write(data, 0, data.Length);
			} finally {
				// The store is closed through YYL even when DecryptData throws.
				store.YYL();
			}
		}

		// Checks whether the data holds bytes above 127, i.e. whether it is binary
		// rather than clear-text.
		internal static bool ContainsNonAscii(byte[] certData) {
			// Any byte above 127 marks the data as binary, e.g. a DER certificate starting 0x30
			// 0x82 returns true at index 1; empty input returns false.
			for (int i = 0; i < certData.Length; i++) {
				if ((certData[i] > 127)) {
					return true;
				}
			}
			return false;
		}
		
		// Returns the data unchanged if it holds characters that are not base64 text, otherwise decodes it.
		internal static byte[] PrepareBase64(byte[] inputq) {
			// Only the first 5000 bytes, or fewer for shorter input, are sampled to decide the
			// format.
			int maxBytestoLoad = 5000;
			if (inputq.Length < 5000)
				maxBytestoLoad = inputq.Length;

			for (int i = 0; i < maxBytestoLoad; i++) {
				// A byte outside '+' through 'z' is taken as binary, except for space, tab, CR and
				// LF. One such byte, e.g. 0x00, returns the input unchanged, while empty input
				// falls through to decoding.
				if (((inputq[i] < 43) && (inputq[i] != 32) && (inputq[i] != 13) && (inputq[i] != 10) && (inputq[i] != 9)) || (inputq[i] > 122)) {
					return inputq;
				}

			}

			//  still here, we need to decode it
			return TransformBytes(inputq);
		}
		// Decodes an encoded byte array.
		internal static byte[] TransformBytes(byte[] encoded) {
			// Decoding is delegated to an EnvelopeWriter with no owner; the result is whatever p()
			// returns after the input and the two settings are applied.
			EnvelopeWriter converts = new EnvelopeWriter(null, new object());
			converts.Q(encoded);
			converts.p(1);
			converts.Dm(1);
			byte[] decodedData = converts.p();
			return decodedData;
		}



		// Object instance methods.

		// Ensure that we can use the signing certificate.
		private void EnsureSigningCertificate() {
			if (CreatedByq.signerKey.YD() == IntPtr.Zero) {
				throw new EdiException(10222, "The digital id could not be found.");
			}
		}

		// Ensure that there are some certificates in the recipents list.
		private void EnsureRecipientCertificates() {
			// Only the first recipient entry is checked; later entries without data are skipped in
			// EncryptContent instead.
			if (((CertificateEntry)CreatedByq.recipientCertificates.GetItem(0)).X() == null) {
				throw new EdiException(10199, "The encryption certificate(s) could not be found.");
			}
		}

		// Determines whether a signer certificate store is available.
		private bool HasSignerCertificateStore() {
			// A store counts as available only when signingCertificate exists and its handle is
			// non-zero.
			return CreatedByq.signingCertificate != null && CreatedByq.signingCertificate.YD() != IntPtr.Zero;
		}

		// Write data to the output stream, stripping off the leading headers.
		private void WriteContent(byte[] inputData, Stream outputStreamq) {
			ByteBuffer2 memory = new ByteBuffer2();
			memory.w(inputData);
			int startPos = memory.D(EmptyBytes.Y);

			// If no match is found, the whole data is treated as body; otherwise the body starts
			// four bytes past the match. For a match at 120, the body starts at 124 and the
			// headers are bytes 0 to 121.
			startPos = (startPos == -1) ? 0 : startPos + 4;

			byte[] temp;
			if (startPos >= 2) {
				// Header text is reported to the owner only when a separator was found at or
				// beyond offset 0 in a way that leaves startPos of at least 2.
				CreatedByq.setSignedHeaders(StringUtil.kJ(memory.e(0, startPos - 2)));
			}
			temp = memory.ca(startPos);

			// An empty body is accepted only when SignedDataDecoder.F approves the header bytes;
			// otherwise the whole input is output as content and the signed headers are cleared.
			if (temp.Length == 0 && !SignedDataDecoder.F(memory.e(0, startPos - 2), true))
			{
				temp = memory.X();
				CreatedByq.setSignedHeaders("");
			}

			outputStreamq.Write(temp, 0, temp.Length);
		}

		// Decodes the content depending on whether it is binary or text.
		internal static byte[] DecodeContent(byte[] inputq) {
			// Uses the same 5000-byte sample and character test as PrepareBase64, but either
			// outcome converts the input: StringUtil.p for binary-looking data and StringUtil.D
			// otherwise.
			int maxBytestoLoad = 5000;
			if (inputq.Length < 5000)
				maxBytestoLoad = inputq.Length;

			for (int i = 0; i < maxBytestoLoad; i++) {
				if (((inputq[i] < 43) && (inputq[i] != 32) && (inputq[i] != 13) && (inputq[i] != 10) && (inputq[i] != 9)) || (inputq[i] > 122)) {
					return StringUtil.p(inputq);
				}

			}

			//  still here, we need to decode it anyway
			return StringUtil.D(inputq);
		}
	}
}
