using System;
using System.Globalization;
using System.Reflection;

namespace DataProvider {
	/// <summary>
	/// Used to sign or encrypt PIP payloads using a business protocol
	/// specific method.
	/// </summary>
	internal sealed class PgpMimeProcessor : ByteConstants, IPgpEventHandler {
		/// <summary>The built-in PGP processor.</summary>
		private PgpMessageProcessor processor;
		/// <summary>The processor doing the current job.</summary>
		private PgpMessageProcessor activeProcessor = null;
		/// <summary>The encryption mode; 0 uses an external PGP provider.</summary>
		private int encryptionMode = 1;
		/// <summary>The path to the PGP provider.</summary>
		private string providerPath = "";
		/// <summary>The type name of the provider being used.</summary>
		private string providerTypeName = "IPWorksGISBPGPProvider";
		/// <summary>Whether strict mode is enabled.</summary>
		private bool strictMode = true;
		/// <summary>The type object of the PGP provider assembly.</summary>
		private Type providerType = null;
		/// <summary>The provider implementing PGP processing.</summary>
		private object provider = null;
		/// <summary>The payload.</summary>
		private byte[] content = new byte[0];
		/// <summary>The PGP content type.</summary>
		private string contentType = "";
		/// <summary>Whether the multipart boundary is left unquoted.</summary>
		private bool boundaryUnquoted = false;
		/// <summary>Whether to include the content headers in the signed part.</summary>
		private bool includeContentHeaders = true;
		/// <summary>Whether blank lines are allowed in the multipart output.</summary>
		private bool armorOutput = false;
		/// <summary>Whether the headers are encrypted along with the payload.</summary>
		private bool includeHeadersInSignature = true;
		/// <summary>Whether the headers are signed along with the payload.</summary>
		private bool signing = false;
		/// <summary>Whether the headers are verified along with the payload.</summary>
		private bool verifyHeaders = false;
		/// <summary>The certificate data used to create the keys.</summary>
		private byte[] signerCertificate = null;
		/// <summary>Additional certificate data used to create the keys.</summary>
		private byte[] certificateBytes = null;
		/// <summary>The key source used when no certificate data is set.</summary>
		private string keySource = "";
		/// <summary>The user id of the signer key.</summary>
		private string signerUserId = "";
		/// <summary>The id of the signer key.</summary>
		private string signerKeyId = "";
		/// <summary>The id of the recipient key.</summary>
		private string recipientKeyId = "";
		/// <summary>The name of the signature digest algorithm.</summary>
		private string hashAlgorithm = "sha256";
		/// <summary>The encryption algorithm name.</summary>
		private string encryptionName = "";
		/// <summary>The compression algorithm name.</summary>
		private string compressionName = "";
		/// <summary>The DSA signature hash algorithm selection.</summary>
		private string dsaHashSelection = "";
		/// <summary>Whether old packet types are allowed.</summary>
		private bool trustEnabled = false;
		/// <summary>Whether version 3 signatures are forced.</summary>
		private bool checkCertificates = false;
		/// <summary>The listener receiving forwarded events.</summary>
		private IPgpEventHandler eventHandler = null;
		/// <summary>The level passed to the built-in processor.</summary>
		private int protocolVersion = 1;
		/// <summary>Creates a new instance of this class.</summary>
		public PgpMimeProcessor(object listener, object owner) : base(owner) {
			// Cleared again even though the field starts empty, so GetProviderPath reports nothing
			// until LoadProvider is called.
			providerPath = "";
			// This shared processor gets this instance as its listener, so its events come back
			// through the Notify methods below. VerifyWithProcessor reuses it, and
			// NotifyContentType reads its key stores.
			processor = new PgpMessageProcessor(this, owner);
			// The listener is optional. Anything that does not implement IPgpEventHandler is
			// ignored, and events are then dropped silently.
			bool notHandler = !(listener is IPgpEventHandler);
			if (!notHandler) {
				this.eventHandler = (IPgpEventHandler)listener;
			}
		} //PgpMimeProcessor

		/// <summary>The protocol version to use.</summary>
		public int GetProtocolVersion() {
			int value = protocolVersion;
			return value;
		} //GetProtocolVersion

		/// <summary>The protocol version to use.</summary>
		public void SetProtocolVersion(int value) {
			protocolVersion = value;
			// The level is pushed to the shared processor straight away. ConfigureProcessor
			// applies it again to every processor it sets up.
			processor.SetLogLevel(protocolVersion);
		} //SetProtocolVersion

		/// <summary>Certificate data used to create the keys.</summary>
		public void SetSignerCertificate(byte[] value) {
			this.signerCertificate = value;
		} //SetSignerCertificate

		/// <summary>Additional certificate data used to create the keys.</summary>
		public void SetCertificateBytes(byte[] value) {
			certificateBytes = value;
		} //SetCertificateBytes

		/// <summary>The payload.</summary>
		public byte[] GetContent() {
			byte[] value = content;
			return value;
		} //GetContent

		/// <summary>The payload.</summary>
		public void SetContent(byte[] value) {
			content = value;
		} //SetContent

		/// <summary>The PGP content type.</summary>
		public string GetContentType() {
			string value = contentType;
			return value;
		} //GetContentType

		/// <summary>The PGP content type.</summary>
		public void SetContentType(string value) {
			contentType = value;
		} //SetContentType

		/// <summary>Whether the multipart boundary is left unquoted.</summary>
		public void SetBoundaryUnquoted(bool value) {
			boundaryUnquoted = value;
		} //SetBoundaryUnquoted

		/// <summary>Whether blank lines are allowed in the multipart output.</summary>
		public void SetArmorOutput(bool value) {
			armorOutput = value;
		} //SetArmorOutput

		/// <summary>Whether to include the content headers in the signed part.</summary>
		public bool GetIncludeContentHeaders() {
			bool value = includeContentHeaders;
			return value;
		} //GetIncludeContentHeaders

		/// <summary>Whether to include the content headers in the signed part.</summary>
		public void SetIncludeContentHeaders(bool value) {
			includeContentHeaders = value;
		} //SetIncludeContentHeaders

		/// <summary>Whether the headers are encrypted along with the payload.</summary>
		public bool GetIncludeHeadersInSignature() {
			bool value = includeHeadersInSignature;
			return value;
		} //GetIncludeHeadersInSignature

		/// <summary>Whether the headers are encrypted along with the payload.</summary>
		public void SetIncludeHeadersInSignature(bool value) {
			includeHeadersInSignature = value;
		} //SetIncludeHeadersInSignature

		/// <summary>The encryption mode; 0 uses an external PGP provider.</summary>
		public int GetEncryptionMode() {
			int value = encryptionMode;
			return value;
		} //GetEncryptionMode

		/// <summary>The encryption mode; 0 uses an external PGP provider.</summary>
		public void SetEncryptionMode(int value) {
			encryptionMode = value;
		} //SetEncryptionMode

		/// <summary>Whether strict mode is enabled.</summary>
		public bool GetStrictMode() {
			bool value = strictMode;
			return value;
		} //GetStrictMode

		/// <summary>Whether strict mode is enabled.</summary>
		public void SetStrictMode(bool value) {
			strictMode = value;
		} //SetStrictMode

		/// <summary>Whether the headers are signed along with the payload.</summary>
		public bool GetSigning() {
			bool value = signing;
			return value;
		} //GetSigning

		/// <summary>Whether the headers are signed along with the payload.</summary>
		public void SetSigning(bool value) {
			signing = value;
		} //SetSigning

		/// <summary>Whether the headers are verified along with the payload.</summary>
		public bool GetVerifyHeaders() {
			bool value = verifyHeaders;
			return value;
		} //GetVerifyHeaders

		/// <summary>Whether the headers are verified along with the payload.</summary>
		public void SetVerifyHeaders(bool value) {
			verifyHeaders = value;
		} //SetVerifyHeaders

		/// <summary>Whether old packet types are allowed.</summary>
		public bool GetTrustEnabled() {
			bool value = trustEnabled;
			return value;
		} //GetTrustEnabled

		/// <summary>Whether old packet types are allowed.</summary>
		public void SetTrustEnabled(bool value) {
			trustEnabled = value;
		} //SetTrustEnabled

		/// <summary>Whether version 3 signatures are forced.</summary>
		public bool GetCheckCertificates() {
			bool value = checkCertificates;
			return value;
		} //GetCheckCertificates

		/// <summary>Whether version 3 signatures are forced.</summary>
		public void SetCheckCertificates(bool value) {
			checkCertificates = value;
		} //SetCheckCertificates

		/// <summary>Sets the provider to use for PGP processing.</summary>
		public void LoadProvider(string path) {
			try {
				// The path is stored before loading, so it holds the attempted path even when the
				// load fails.
				providerPath = path;
				Assembly assembly = Assembly.LoadFrom(path);
				// GetType returns null for an unknown type name. The InvokeMember call below then
				// throws, and that is reported as error 665 like any other load failure.
				providerType = assembly.GetType(providerTypeName);
				// An empty member name with CreateInstance calls the public parameterless
				// constructor of the provider type.
				provider = providerType.InvokeMember("", BindingFlags.Instance | BindingFlags.Public | BindingFlags.CreateInstance, null, null, null);
			} catch (Exception ex) {
				// In case the exception is wrapped
				while (ex is TargetInvocationException) {
					ex = ex.InnerException;
				}

				throw new ArchiveException(ex, 665, "Unable to load the PGP Provider");
			}
		} //LoadProvider

		/// <summary>The path of the provider used for PGP processing.</summary>
		public string GetProviderPath() {
			string value = providerPath;
			return value;
		} //GetProviderPath

		/// <summary>Maps PGP-prefixed hash algorithm names to plain names.</summary>
		/// <param name="algorithm">The signature algorithm being used.</param>
		/// <returns>The mapped algorithm.</returns>
		private static string NormalizeHashAlgorithm(string algorithm) {
			// Lowering with the invariant culture keeps the match independent of the current
			// culture. "PGP-SHA1" becomes "sha1"; "SHA256" is returned as given, not lowered.
			string lower = algorithm.ToLower(CultureInfo.InvariantCulture);
			string result;
			bool notMatched = !lower.Equals("pgp-sha1");
			if (!notMatched) {
				result = "sha1";
			} else {
				notMatched = !lower.Equals("pgp-md5");
				if (!notMatched) {
					result = "md5";
				} else {
					result = algorithm;
				}
			}
			return result;
		} // NormalizeHashAlgorithm

		/// <summary>Encrypts or signs and encrypts the payload.</summary>
		public void EncryptContent(bool multipart, bool sign) {
			ByteBuffer buffer = new ByteBuffer();
			bool skip;
			// The content type header and delimiter go into the encrypted data only when headers
			// are included and the output is multipart. Otherwise only the raw payload is
			// encrypted.
			skip = !includeHeadersInSignature || !multipart;
			if (!skip) {
				buffer.Append(StringHelper.wr(contentType));
				buffer.Append(ByteConstants.HeaderDelimiter);
			}
			buffer.Append(content);
			byte[] data = buffer.ToArray();
			byte[] encrypted;
			// Mode 0 uses the external provider; any other value uses the built-in processor.
			encrypted = encryptionMode == 0 ? EncryptWithProvider(data, sign) : EncryptWithProcessor(data, sign);
			skip = !multipart;
			if (!skip) {
				MimeDocument document = new MimeDocument(null, this);
				document.SetLeadingBlankLine(false);
				document.SetDontQuoteBoundary(boundaryUnquoted);
				document.SetAllowBlankLine(armorOutput);
				// The first part is the fixed "Version: 1" control part of PGP/MIME. The second
				// part holds the ciphertext.
				document.GetPartList().Add(new MimePart("Content-Type: application/pgp-encrypted", 0, StringHelper.rZ("Version: 1\r\n")));
				document.GetPartList().Add(new MimePart("Content-Type: application/octet-stream", 0, encrypted));
				document.SaveToMemory();
				content = document.GetContentBytes();
				// The quoting here must follow boundaryUnquoted, as the document does, so the
				// header and the body agree on the boundary.
				contentType = "Content-Type: multipart/encrypted; protocol=\"application/pgp-encrypted\"; boundary=" + (!boundaryUnquoted ? "\"" : "") + document.GetBoundary() + (!boundaryUnquoted ? "\"" : "");
			} else {
				// Non-multipart output replaces only the payload; contentType is left unchanged.
				content = StringHelper.q(encrypted);
			}
		} //EncryptContent

		/// <summary>Computes the signature of the payload and optionally
		/// encodes the payload as well.</summary>
		public void SignContent(bool multipart) {
			ByteBuffer buffer = new ByteBuffer();
			bool skip;
			// The header is part of the signed bytes only when signing is set. The verifying side
			// must use the same choice through verifyHeaders, or the signature covers different
			// bytes.
			skip = !signing || !multipart;
			if (!skip) {
				buffer.Append(StringHelper.wr(contentType));
				buffer.Append(ByteConstants.HeaderDelimiter);
			}
			buffer.Append(content);
			byte[] data = buffer.ToArray();
			byte[] signature;
			signature = encryptionMode == 0 ? SignWithProvider(data) : this.SignWithProcessor(data);
			skip = !multipart;
			if (!skip) {
				MimeDocument document = new MimeDocument(null, this);
				document.SetLeadingBlankLine(false);
				document.SetDontQuoteBoundary(boundaryUnquoted);
				document.SetAllowBlankLine(armorOutput);
				// Without content headers the first part is written with an empty header, so the
				// signed body appears bare.
				skip = !includeContentHeaders;
				if (!skip) {
					document.GetPartList().Add(new MimePart(contentType, 0, content));
				} else {
					MimePart part = new MimePart("", -1, content);
					part.F("");
					document.GetPartList().Add(part);
				}
				document.GetPartList().Add(new MimePart("Content-Type: application/pgp-signature", 0, signature));
				document.SaveToMemory();
				content = document.GetContentBytes();
				// micalg takes hashAlgorithm as stored, not normalized. Unlike the encrypted form,
				// this header ends with CRLF.
				contentType = "Content-Type: multipart/signed; protocol=\"application/pgp-signature\"; micalg=" + hashAlgorithm + "; boundary=" + (!boundaryUnquoted ? "\"" : "") + document.GetBoundary() + (!boundaryUnquoted ? "\"" : "") + "\r\n";
			} else {
				content = StringHelper.q(signature);
			}
		} //SignContent

		/// <summary>Verifies the signature of the payload. The payload is
		/// expected to hold the multipart signed data and the content type
		/// its multipart header.</summary>
		public bool VerifyContent() {
			byte[] signature = null;
			byte[] signedData = null;
			bool found;
			try {
				MimeDocument document = new MimeDocument(null, this);
				document.SetDontQuoteBoundary(boundaryUnquoted);
				document.SetAllowBlankLine(armorOutput);
				// The content type is checked before any parsing, with a case-insensitive search
				// for the signature protocol.
				found = !(contentType.ToLower(CultureInfo.InvariantCulture).IndexOf("application/pgp-signature", StringComparison.Ordinal) == -1);
				if (!found) {
					throw new ArchiveException(0, "Data is not PGP signed data.");
				}
				// The multipart header is handed to the parser as the root so it can find the
				// boundary.
				document.SetRootName(contentType);
				document.SetContentBytes(content);
				document.ProcessMemory();
				// Part 0 is the signed body and part 1 is the detached signature. A message with
				// fewer parts fails here and is reported as error 665.
				content = document.GetPart(0).qc();
				contentType = document.GetPart(0).v();
				signature = document.GetPart(1).qc();
				string signatureType = document.GetPart(1).s();
				found = !(signatureType.ToLower(CultureInfo.InvariantCulture).IndexOf("application/pgp-signature", StringComparison.Ordinal) == -1);
				if (!found) {
					throw new ArchiveException(0, "Unable to find PGP signature.");
				}
				ByteBuffer buffer = new ByteBuffer();
				// This rebuilds exactly the bytes that were signed. The header and delimiter are
				// prepended only when verifyHeaders is set, mirroring SignContent.
				found = !verifyHeaders;
				if (!found) {
					buffer.Append(StringHelper.wr(contentType));
					buffer.Append(ByteConstants.HeaderDelimiter);
				}
				buffer.Append(content);
				signedData = buffer.ToArray();
			} catch (Exception ex) {
				// In case the exception is wrapped
				while (ex is TargetInvocationException) {
					ex = ex.InnerException;
				}
				string message = "Unable to verify signature: " + ArchiveException.A(ex);
				throw new ArchiveException(ex, 665, message);
			}
			bool verified;
			// Verification runs outside the try block, so engine errors keep the messages of the
			// Verify methods.
			verified = encryptionMode == 0 ? VerifyWithProvider(signature, signedData) : VerifyWithProcessor(signature, signedData);
			return verified;
		} //VerifyContent

		/// <summary>Encrypts with optional signing using a PGP provider.</summary>
		private byte[] EncryptWithProvider(byte[] data, bool sign) {
			// The prefix names the operation, so a single message format covers both encrypt and
			// sign-and-encrypt.
			string prefix = "Failure to " + (sign ? "sign and encrypt " : "encrypt ") + "message: ";
			// This check only matters in mode 0. It throws when LoadProvider has not succeeded.
			this.EnsureProvider(prefix + "No PGP provider has been specified");
			byte[] output = null;
			byte[] result;
			try {
				object[] arguments = new object[1];
				arguments[0] = data;
				output = (byte[])providerType.InvokeMember(sign ? "SignAndEncrypt" : "Encrypt", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, provider, arguments);
				// A null or empty result counts as failure, because it would produce an empty MIME
				// part.
				bool hasData = output != null && output.Length != 0;
				if (!hasData) {
					throw new ArchiveException(665, prefix + "data returned from the provider was empty.");
				}
				result = output;
			} catch (Exception ex) {
				// In case the exception is wrapped
				while (ex is TargetInvocationException) {
					ex = ex.InnerException;
				}
				string message = prefix + ArchiveException.A(ex);
				throw new ArchiveException(ex, 665, message);
			}
			return result;
		} //EncryptWithProvider

		/// <summary>Computes a PGP signature using a PGP provider.</summary>
		private byte[] SignWithProvider(byte[] data) {
			this.EnsureProvider("Unable to compute signature: No PGP provider has been specified");
			byte[] result;
			try {
				object[] arguments = new object[1];
				arguments[0] = data;
				byte[] output = (byte[])providerType.InvokeMember("Sign", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, provider, arguments);
				bool hasData = output != null && output.Length != 0;
				if (!hasData) {
					throw new ArchiveException(665, "Failure to sign message: data returned from the provider was empty.");
				}
				result = output;
			} catch (Exception ex) {
				// In case the exception is wrapped
				while (ex is TargetInvocationException) {
					ex = ex.InnerException;
				}
				string message = "Unable to compute signature: " + ArchiveException.A(ex);
				throw new ArchiveException(ex, 665, message);
			}
			return result;
		} //SignWithProvider

		/// <summary>Verifies a PGP signature using a PGP provider.</summary>
		private bool VerifyWithProvider(byte[] signature, byte[] data) {
			this.EnsureProvider("Unable to verify signature: No PGP provider has been specified");
			bool verified = false;
			try {
				object[] arguments = new object[2];
				arguments[0] = signature;
				arguments[1] = data;
				// The provider's return value is cast to bool. A different return type ends up as
				// error 665.
				verified = (bool)providerType.InvokeMember("VerifySignature", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, provider, arguments);
				return verified;
			} catch (Exception ex) {
				// In case the exception is wrapped
				while (ex is TargetInvocationException) {
					ex = ex.InnerException;
				}
				string message = "Unable to verify signature: " + ArchiveException.A(ex);
				throw new ArchiveException(ex, 665, message);
			}
		} //VerifyWithProvider

		/// <summary>Determines whether a PGP provider has been set and throws an
		/// exception if not.</summary>
		private void EnsureProvider(string message) {
			// In any mode other than 0 this method does nothing.
			bool usesProvider = encryptionMode == 0;
			if (!usesProvider) {
			} else {
				usesProvider = !(providerType == null);
				if (!usesProvider) {
					throw new ArchiveException(665, message);
				}
			}
		} //EnsureProvider

		/// <summary>Sets the properties of the built-in PGP processor.</summary>
		private void ConfigureProcessor(PgpMessageProcessor target) {
			// State is cleared first because the shared processor is configured again on every
			// verification. Without this, key stores from earlier calls would pile up.
			target.ClearState();
			// This sets the default DSA hash selection. The later setting at the end overrides it
			// when dsaHashSelection is set, so this must stay first.
			target.cJ("AutoSelectDSASignatureHashAlgorithm=true");
			target.SetLogLevel(protocolVersion);
			PgpKeyStore signerKey;
			PgpKeyStore recipientKey;
			// When certificate data is present, both stores are built from it with the "*"
			// selector. Otherwise both are built from keySource.
			bool skip = this.signerCertificate == null || !(this.signerCertificate.Length > 0);
			if (!skip) {
				signerKey = new PgpKeyStore(this.signerCertificate, certificateBytes, "*");
				recipientKey = new PgpKeyStore(this.signerCertificate, certificateBytes, "*");
			} else {
				signerKey = new PgpKeyStore(keySource);
				recipientKey = new PgpKeyStore(keySource);
			}
			signerKey.SetUserId(signerUserId);
			signerKey.AddKeyById(signerKeyId);
			target.GetSignerKeys().Add(signerKey);
			recipientKey.AddKeyById(recipientKeyId);
			target.GetEncryptionKeys().Add(recipientKey);
			// The recipient store also goes into the key ring. NotifyDisposition adds reported key
			// ids to entry 0 of that ring.
			target.GetKeyRing().Add(recipientKey);
			target.SetArmored(true);
			target.SetAllowOldPacketType(trustEnabled);
			target.SetForceV3Signature(checkCertificates);
			skip = StringHelper.yC(compressionName);
			if (!skip) {
				target.SetCompressionName(compressionName);
			}
			skip = StringHelper.yC(encryptionName);
			if (!skip) {
				target.SetEncryptionName(encryptionName);
			}
			skip = StringHelper.yC(hashAlgorithm);
			if (!skip) {
				// PGP-prefixed names are mapped to plain names for the engine.
				target.SetHashAlgorithmName(NormalizeHashAlgorithm(hashAlgorithm));
			}
			skip = StringHelper.yC(this.dsaHashSelection);
			if (!skip) {
				target.cJ("AutoSelectDSASignatureHashAlgorithm=" + this.dsaHashSelection);
			}
		} //ConfigureProcessor

		/// <summary>Encrypts with optional signing using the built-in processor.</summary>
		private byte[] EncryptWithProcessor(byte[] data, bool sign) {
			byte[] result;
			try {
				// Each call uses a fresh processor, so these settings never reach the shared one
				// used for verification.
				PgpMessageProcessor pgp = new PgpMessageProcessor(this, P);
				this.activeProcessor = pgp;
				this.ConfigureProcessor(pgp);
				pgp.SetInputMessage(data);
				bool encryptOnly = !sign;
				if (!encryptOnly) {
					pgp.EncryptAndSign();
				} else {
					pgp.Encrypt();
				}
				result = pgp.GetSessionKey();
			} catch (Exception ex) {
				string message = "Failure to " + (sign ? "sign and encrypt" : "encrypt") + " message: " + ArchiveException.A(ex);
				throw new ArchiveException(ex, 665, message);
			}
			return result;
		} //EncryptWithProcessor

		/// <summary>Computes a signature using the built-in processor.</summary>
		private byte[] SignWithProcessor(byte[] data) {
			try {
				PgpMessageProcessor pgp = new PgpMessageProcessor(this, P);
				this.activeProcessor = pgp;
				this.ConfigureProcessor(pgp);
				pgp.SetInputMessage(data);
				// A detached signature leaves the payload out of the output. The payload stays in
				// the first MIME part.
				pgp.SetDetachedSignature(true);
				pgp.Sign();
				return pgp.GetSessionKey();
			} catch (Exception ex) {
				string message = "Unable to compute signature: " + ArchiveException.A(ex);
				throw new ArchiveException(ex, 665, message);
			}
		} //SignWithProcessor

		/// <summary>Verifies a PGP signature using the built-in processor.</summary>
		private bool VerifyWithProcessor(byte[] signature, byte[] data) {
			try {
				this.activeProcessor = processor;
				this.ConfigureProcessor(processor);
				// The signature is passed as setting text instead of being set as the input.
				string setting = "DetachedSignatureData=" + StringHelper.rf(StringHelper.q(8, signature));
				processor.cJ(setting);
				processor.SetDetachedSignature(true);
				processor.SetInputMessage(data);
				// The result is true whenever Decrypt returns. A failed check surfaces as error
				// 665, not as false.
				processor.Decrypt();
				return true;
			} catch (Exception ex) {
				string message = "Unable to decrypt: " + ArchiveException.A(ex);
				throw new ArchiveException(ex, 665, message);
			}
		} //VerifyWithProcessor

		/// <summary>Forwards a status event to the listener.</summary>
		public void NotifyStatus(string name, string value, string[] values) {
			bool noHandler = this.eventHandler == null;
			if (!noHandler) {
				this.eventHandler.NotifyStatus(name, value, values);
			}
		} //NotifyStatus

		/// <summary>Adds the reported key to the signer key if no signer key id
		/// is set, then forwards the event to the listener.</summary>
		public void NotifyContentType(string keyId, string value) {
			// This runs only when no signer key id was set and a signer store exists. The key id
			// reported during processing is then added to the first store.
			bool skip = !StringHelper.yC(signerKeyId) || !(processor.GetSignerKeys().Count > 0);
			if (!skip) {
				((PgpKeyStore)processor.GetSignerKeys()[0]).AddKeyById(keyId);
			}
			skip = this.eventHandler == null;
			if (!skip) {
				this.eventHandler.NotifyContentType(keyId, value);
			}
		} //NotifyContentType

		/// <summary>Adds the reported key to the key ring if no recipient key id
		/// is set, then forwards the event to the listener.</summary>
		public void NotifyDisposition(string keyId, string value, string extra) {
			// This runs only when no recipient key id was set and the key ring of the processor in
			// use is not empty. The reported key id is then added to its first store.
			PgpMessageProcessor current = (this.activeProcessor != null) ? this.activeProcessor : processor;
			bool skip = !StringHelper.yC(recipientKeyId) || !(current.GetKeyRing().Count > 0);
			if (!skip) {
				((PgpKeyStore)current.GetKeyRing()[0]).AddKeyById(keyId);
			}
			skip = this.eventHandler == null;
			if (!skip) {
				this.eventHandler.NotifyDisposition(keyId, value, extra);
			}
		} //NotifyDisposition

		/// <summary>Forwards a length event to the listener.</summary>
		public void NotifyLength(string name, int length) {
			bool noHandler = this.eventHandler == null;
			if (!noHandler) {
				this.eventHandler.NotifyLength(name, length);
			}
		} //NotifyLength

		/// <summary>Forwards a message event to the listener.</summary>
		public void NotifyMessage(string message) {
			bool noHandler = this.eventHandler == null;
			if (!noHandler) {
				this.eventHandler.NotifyMessage(message);
			}
		} //NotifyMessage

		/// <summary>Forwards a progress event to the listener.</summary>
		public void NotifyProgress(long bytesProcessed, int percent, int direction, bool[] cancel) {
			bool noHandler = this.eventHandler == null;
			if (!noHandler) {
				this.eventHandler.NotifyProgress(bytesProcessed, percent, direction, cancel);
			}
		} //NotifyProgress
	} //PgpMimeProcessor
}
