/*
 * Reads an incoming SOAP message, either bare XML or a multipart MIME package, and checks its
 * WS-Security content. The envelope text is kept in soapBuffer and parsed by an EdiScanner.
 * ReloadEnvelope works out the SOAP version, the UsernameToken and Security header paths, the
 * signed header content and the raw body. The expected order is configuration, optionally
 * LoadMessage with transport headers, SetInputStream, ParseIncomingMessage, then
 * ProcessSecurityHeader. ProcessSecurityHeader checks the UsernameToken, decrypts EncryptedData
 * using keys from EncryptedKey elements, then verifies every Signature, so digests are computed
 * over the decrypted text. Each decryption rewrites soapBuffer and reparses it, which invalidates
 * earlier node positions; errors go through Fail, which logs and throws InteropException.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using QueryRewriting;

namespace QueryRewriting
{
	/// <summary>
	/// All per-message state lives in the fields below. ResetState clears most of it so the
	/// instance can be reused, but it leaves certificates, signerCaCerts, strictDigest,
	/// requiredElementPath, securityActor and keyMaterial as they are.
	/// </summary>
	internal sealed class SoapSecurityProcessor : StringUtil
	{
		/// <summary>
		/// Assigned only when the owner implements ISecurityCallback. While it is null, key-info
		/// notifications, user authentication and log forwarding are all skipped, and
		/// NotifySignerKeyInfo does not fill in signerCertificate.
		/// </summary>
		private ISecurityCallback callback = null;

		public SoapSecurityProcessor(object owner, object context)
			: base(context)
		{
			if (owner is ISecurityCallback)
			{
				callback = (ISecurityCallback)owner;
			}

			// The parser is reused for every load of the envelope; ReloadEnvelope calls Eqp on it
			// before each EuJ, and ResetState does the same.
			parser = new EdiScanner(owner, context);
			writer = new EnvelopeWriter(owner, context);
			writer.D("");
			writer.v("");
		}

		/// <summary>
		/// If this is still null when a signature is checked, NotifySignerKeyInfo may fill it from
		/// the message's token, and only in that case does VerifySignature run ValidateSignerChain.
		/// </summary>
		private Certificate signerCertificate;
		private Certificate decryptionCertificate;

		private int partCounter;
		private Certificate fallbackCertificate;

		private int logLevel = 1;
		/// <summary>
		/// Header bytes of the MIME part being read. LoadMessage sets them from the transport
		/// headers, and ReadNextPartHeaders replaces them for each following part. An empty array
		/// makes ParseIncomingMessage read them from the stream.
		/// </summary>
		private byte[] partHeaderBytes = StringUtil.E;
		/// <summary>
		/// Holds the whole envelope text. DecryptAll and DecryptChildren rewrite it after each
		/// decryption, and the digest and SignedInfo checks read it again, so it must always
		/// reflect the latest decrypted state.
		/// </summary>
		private ByteAccumulator soapBuffer = new ByteAccumulator();
		private string charset = "UTF-8";
		/// <summary>
		/// Root MIME part selected by the start parameter; other parts read from the stream are
		/// collected in parts, in stream order, by FindMimePartById.
		/// </summary>
		private MimePart2 bodyPart = null;
		private ObjectList parts = new ObjectList();
		private OutputStream inputStream = null;
		private DecodingStream partReader = null;
		private OutputStream auxiliaryStream = null;
		private TextBuffer messageHeaders = new TextBuffer();
		private TextBuffer startPartId = new TextBuffer();
		private TextBuffer boundary = new TextBuffer();
		/// <summary>
		/// Text of the non-Security header content recorded by ParseSignedHeaders during
		/// ReloadEnvelope.
		/// </summary>
		private ByteAccumulator signedHeaders = new ByteAccumulator();
		private TextBuffer signedIds = new TextBuffer();
		private bool headerSigned = false;
		private bool signSoapHeaderPayload = true;
		private bool transformSoapHeaderPayload = false;
		private ByteAccumulator rawBody = new ByteAccumulator();
		private string signingBodyChildId = "";
		private bool encryptSoapBodyPayload = true;
		private bool transformSoapBodyPayload = false;
		private TextBuffer securityHeaderPath = new TextBuffer();
		private TextBuffer usernameTokenPath = new TextBuffer();
		/// <summary>
		/// encryptedKeyIds, encryptedKeyPaths and decryptedKeys are parallel lists filled together
		/// in ProcessSecurityHeader. A decryptedKeys entry starts as null and holds the symmetric
		/// key once DecryptData has decrypted it.
		/// </summary>
		private ObjectList encryptedKeyIds = new ObjectList();
		private ObjectList encryptedKeyPaths = new ObjectList();
		private ObjectList decryptedKeys = new ObjectList();
		/// <summary>
		/// Parallel lists filled by the DebugSymmetricKey option. DecryptData uses them only when
		/// logLevel is at least 2 and no decryption certificate is set.
		/// </summary>
		private ObjectList debugKeyIds = new ObjectList();
		private ObjectList debugKeys = new ObjectList();
		/// <summary>
		/// Parallel lists taken from each BinarySecurityToken in the Security header.
		/// ResolveTokenCertificate looks certificates up here by wsu Id.
		/// </summary>
		private ObjectList tokenIds = new ObjectList();
		private ObjectList tokenValueTypes = new ObjectList();
		private ObjectList tokenValues = new ObjectList();
		private EdiScanner parser = null;
		private EnvelopeWriter writer = null;

		private TextBuffer securityActor = new TextBuffer();

		/// <summary>
		/// 1 or 2. It selects the "actor" or "role" attribute name when Security headers are
		/// matched, and ReloadEnvelope sets it from the namespace bound to the envelope prefix.
		/// </summary>
		private int soapVersion = 2;
		private string soapPrefix = "soapenv";
		private string wssePrefix = "wsse";
		private string wsse11Prefix = "wsse11";
		private string wsuPrefix = "wsu";
		private string dsig11Prefix = "dsig11";
		private string dsPrefix = "ds";
		private string xencPrefix = "xenc";
		private string xenc11Prefix = "xenc11";
		private string ecPrefix = "ec";
		private string symmetricAlgorithm = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
		private string keyTransportAlgorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
		private string keyAgreementAlgorithm = "";
		private string keyDerivationMethod = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
		private string derivationParameterA = "";
		private string derivationParameterB = "";
		private string derivationParameterC = "";

		private string digestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
		private string hashAlgorithm = "SHA256";
		private string passwordHashAlgorithm = "SHA1";
		private string tokenReference = "";

		private string signatureDigestUri = "http://www.w3.org/2001/04/xmlenc#sha256";
		private string signatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

		private TextBuffer keyMaterial = new TextBuffer();
		private bool decrypted = false;
		private bool signatureVerified = false;
		private string pendingToken = "";
		private string auxiliaryText = "";
		private string actorOrRole = "";
		private bool tokenProcessed = false;
		private int retryCount = 0;
		private bool usePasswordNonce = true;
		private TextBuffer pendingText = new TextBuffer();
		private string pendingId = "";
		private int signingTokenFormat = 0;
		private int encryptionTokenFormat = 0;
		private bool buildInclusiveNamespaces = true;
		private bool normalizeIssuerSubject = false;
		private ObjectList unsignedPaths = new ObjectList();
		private int maxDepth = 4;
		private ObjectList signerCaCerts = new ObjectList();
		/// <summary>
		/// SetAllowUntrustedChain stores the inverse. Even when this is false, ValidateSignerChain
		/// still validates against any configured signer CA subjects.
		/// </summary>
		private bool checkSignerChain = true;
		private int signCounter = 0;
		private bool signTtl = false;
		private string requiredElementPath = "";
		private bool excludeBodyIdForUnsignedMsg = false;
		private bool enableSendingSoap = false;
		private bool skipHeadingEmptyLines = false;
		private bool reservedFlag = false;
		/// <summary>
		/// Passed negated to the attachment digest call in VerifySignature.
		/// </summary>
		private bool strictDigest = true;

		/// <summary>
		/// Parallel lists of reference ids already covered by a verified signature and their
		/// digests. They are cleared before the Signature loop in ProcessSecurityHeader and used to
		/// reject one id carrying two different digests.
		/// </summary>
		private List<string> verifiedIds = new List<string>();
		private List<string> verifiedDigests = new List<string>();
		private bool extraEnabled = true;
		private ObjectList extraList = new ObjectList();
		private DiagnosticLog diagnosticLog = null;
		private string logFilter = "all";

		public void SetStrictDigest(bool value)
		{
			strictDigest = value;
		}

		public void SetRequiredElementPath(string value)
		{
			this.requiredElementPath = value;
		}

		public void SetAllowUntrustedChain(bool value)
		{
			// A value of true disables the chain check unless signer CA subjects are configured.
			checkSignerChain = !value;
		}

		/// <summary>
		/// Replaces the whole list. ValidateSignerChain later turns each entry into Certificate(7,
		/// subject, "", "*").
		/// </summary>
		public void SetSignerSubjectNames(ObjectList value)
		{
			signerCaCerts.Clear();
			signerCaCerts.AddRange(value);
		}

		public int GetUnsignedPathCount()
		{
			int count = unsignedPaths.Count;
			return count;
		}

		public string GetUnsignedPath(int index)
		{
			string path;

			// An index outside 0..Count-1 yields an empty string instead of an exception.
			if (index >= 0 && index < unsignedPaths.Count)
			{
				path = (string)(unsignedPaths[index]);
			}
			else
			{
				path = "";
			}

			return path;
		}

		/// <summary>
		/// Reads normalizeIssuerSubject; the NormalizeIssuerSubject option in ApplyConfigEntry goes
		/// through this accessor and its setter.
		/// </summary>
		public bool IsEmitXmlDeclaration()
		{
			bool value = normalizeIssuerSubject;
			return value;
		}

		public void SetEmitXmlDeclaration(bool value)
		{
			normalizeIssuerSubject = value;
		}

		public int GetSigningTokenFormat()
		{
			int value = signingTokenFormat;
			return value;
		}

		public void SetSigningTokenFormat(int value)
		{
			signingTokenFormat = value;
		}

		public int GetEncryptionTokenFormat()
		{
			int value = encryptionTokenFormat;
			return value;
		}

		public void SetEncryptionTokenFormat(int value)
		{
			encryptionTokenFormat = value;
		}

		public Certificate GetDecryptionCertificate()
		{
			Certificate value = decryptionCertificate;
			return value;
		}

		public void SetDecryptionCertificate(Certificate value)
		{
			decryptionCertificate = value;
		}

		public Certificate GetSignerCertificate()
		{
			Certificate value = signerCertificate;
			return value;
		}

		public void SetSignerCertificate(Certificate value)
		{
			signerCertificate = value;
		}

		public void SetSymmetricAlgorithm(string algorithm)
		{
			string name;

			if (algorithm.StartsWith("http://", System.StringComparison.Ordinal))
			{
				symmetricAlgorithm = algorithm;
			}
			else
			{
				name = algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
				name = StringHelper2.L(name);

				if (name.Equals("AESCBC128") || name.Equals("AES") || name.Equals("2.16.840.1.101.3.4.1.2"))
				{
					name = "http://www.w3.org/2001/04/xmlenc#aes128-cbc";
				}

				else if (name.Equals("AESCBC192") || name.Equals("2.16.840.1.101.3.4.1.22"))
				{
					name = "http://www.w3.org/2001/04/xmlenc#aes192-cbc";
				}

				else if (name.Equals("AESCBC256") || name.Equals("2.16.840.1.101.3.4.1.42"))
				{
					name = "http://www.w3.org/2001/04/xmlenc#aes256-cbc";
				}

				else if (name.Equals("3DES"))
				{
					name = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
				}

				else if (name.Equals("DES"))
				{
					name = "http://www.w3.org/2001/04/xmlenc#des-cbc";
				}

				else if (name.Equals("AESGCM128") || name.Equals("AES128GCM") || name.Equals("2.16.840.1.101.3.4.1.6"))
				{
					name = "http://www.w3.org/2009/xmlenc11#aes128-gcm";
				}

				else if (name.Equals("AESGCM192") || name.Equals("AES192GCM") || name.Equals("2.16.840.1.101.3.4.1.26"))
				{
					name = "http://www.w3.org/2009/xmlenc11#aes192-gcm";
				}

				else if (name.Equals("AESGCM256") || name.Equals("AES256GCM") || name.Equals("2.16.840.1.101.3.4.1.46"))
				{
					name = "http://www.w3.org/2009/xmlenc11#aes256-gcm";
				}

				else
				{
					name = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
				}

				symmetricAlgorithm = name;
			}
		}

		public string GetKeyAgreementAlgorithm()
		{
			string value = keyAgreementAlgorithm;
			return value;
		}

		/// <summary>
		/// A value that passes neither the LL check nor any Ry comparison makes Fail throw 1248
		/// before the assignment, so the previous value stays in place.
		/// </summary>
		public void SetKeyAgreementAlgorithm(string algorithm)
		{
			if (!(StringHelper2.LL(algorithm) || StringHelper2.Ry(algorithm, "") || StringHelper2.Ry(algorithm, "") || StringHelper2.Ry(algorithm, "")))
			{
				Fail(1248, "Invalid KeyAgreementAlgorithm: " + algorithm);
			}

			keyAgreementAlgorithm = algorithm;
		}

		/// <summary>
		/// As with the key agreement setter, a rejected value throws 1235 and leaves
		/// keyDerivationMethod unchanged.
		/// </summary>
		public void SetKeyDerivationMethod(string method)
		{
			if (!(StringHelper2.LL(method) || StringHelper2.Ry(method, "") || StringHelper2.Ry(method, "")))
			{
				Fail(1235, "Invalid KeyDerivationMethod: " + method);
			}

			keyDerivationMethod = method;
		}

		/// <summary>
		/// Uses the same accept-or-throw pattern; digestMethod is written only after the check
		/// passes.
		/// </summary>
		public void SetDigestMethod(string method)
		{
			if (!(StringHelper2.LL(method) || StringHelper2.Ry(method, "") || StringHelper2.Ry(method, "") || StringHelper2.Ry(method, "") || StringHelper2.Ry(method, "")))
			{
				Fail(1235, "Invalid KeyDerivationMethod: " + method);
			}
			digestMethod = method;
		}


		public Certificate GetFallbackCertificate()
		{
			Certificate value = fallbackCertificate;
			return value;
		}

		public void SetFallbackCertificate(Certificate value)
		{
			fallbackCertificate = value;
		}

		/// <summary>
		/// Must be set before ParseIncomingMessage. ResetState sets it back to null.
		/// </summary>
		public void SetInputStream(OutputStream stream)
		{
			inputStream = stream;
		}

		/// <summary>
		/// Each branch matches the option name with D. When T() is true the call reads the current
		/// value and returns it as text; bool values come back as "True" or "False" through
		/// string.Concat. Otherwise it writes the value. RootSoapContent and rootSoapEncoding can
		/// only be read. SignerCACert and DebugSymmetricKey return an empty string when read. Names
		/// matched by no branch are passed to the base class.
		/// </summary>
		protected internal override string ApplyConfigEntry(OptionReader option)
		{
			string value;
			int separator;
			string keyId;
			string keyValue;
			string result = "";

			if (option.D("SOAPPrefix"))
			{
				if (option.T())
				{
					result = GetSoapPrefix() ?? "";
				}
				else
				{
					SetSoapPrefix(option.i());
				}
			}

			else if (option.D("SignerCACert"))
			{
				if (option.T())
				{
					result = "";
				}
				else
				{
					value = option.h();

					// A leading "+" appends one more subject to signerCaCerts; any other value
					// replaces the whole list with this single entry.
					if (value.StartsWith("+", System.StringComparison.Ordinal))
					{
						signerCaCerts.Add(StringHelper2.RT(value, 1));
					}
					else
					{
						signerCaCerts.Clear();
						signerCaCerts.Add(value);
					}
				}
			}

			else if (option.D("DebugSymmetricKey"))
			{
				if (option.T())
				{
					result = "";
				}
				else
				{
					value = option.h();
					// The value is split at the first "|": the text before it becomes the key id
					// and the text after it the key. Both are appended together so debugKeyIds and
					// debugKeys stay aligned by index.
					separator = value.IndexOf("|", System.StringComparison.Ordinal);
					keyId = StringHelper2.rF(value, 0, separator);
					keyValue = StringHelper2.RT(value, separator + 1);
					debugKeyIds.Add(keyId);
					debugKeys.Add(keyValue);
				}
			}

			else if (option.D("TransformSoapHeaderPayload"))
			{
				if (option.T())
				{
					result = string.Concat(transformSoapHeaderPayload);
				}
				else
				{
					transformSoapHeaderPayload = option.L();
				}
			}

			else if (option.D("TransformSoapBodyPayload"))
			{
				if (option.T())
				{
					result = string.Concat(transformSoapBodyPayload);
				}
				else
				{
					transformSoapBodyPayload = option.L();
				}
			}

			else if (option.D("SignSoapHeaderPayload"))
			{
				if (option.T())
				{
					result = string.Concat(signSoapHeaderPayload);
				}
				else
				{
					signSoapHeaderPayload = option.L();
				}
			}

			else if (option.D("EncryptSoapBodyPayload"))
			{
				if (option.T())
				{
					result = string.Concat(encryptSoapBodyPayload);
				}
				else
				{
					encryptSoapBodyPayload = option.L();
				}
			}

			else if (option.D("NormalizeIssuerSubject"))
			{
				if (option.T())
				{
					result = string.Concat(IsEmitXmlDeclaration());
				}
				else
				{
					SetEmitXmlDeclaration(option.L());
				}
			}

			else if (option.D("RootSoapContent"))
			{
				if (option.T())
				{
					result = this.GetSoapText() ?? "";
				}
			}


			else if (option.D("rootSoapEncoding"))
			{
				if (option.T())
				{
					result = charset ?? "";
				}
			}

			else if (option.D("requiredElement"))
			{
				if (option.T())
				{
					result = this.requiredElementPath ?? "";
				}
				else
				{
					this.requiredElementPath = option.i();
				}
			}


			else if (option.D("SigningSecurityTokenFormat"))
			{
				if (option.T())
				{
					result = string.Concat(this.GetSigningTokenFormat());
				}
				else
				{
					SetSigningTokenFormat(option.S());
				}
			}


			else if (option.D("EncryptionSecurityTokenFormat"))
			{
				if (option.T())
				{
					result = string.Concat(GetEncryptionTokenFormat());
				}
				else
				{
					SetEncryptionTokenFormat(option.S());
				}
			}

			else if (option.D("SoapVer"))
			{
				if (option.T())
				{
					result = string.Concat(GetSoapVersion());
				}
				else
				{
					SetSoapVersion(option.S());
				}
			}

			else if (option.D("UsePasswordNonce"))
			{
				if (option.T())
				{
					result = string.Concat(GetUsePasswordNonce());
				}
				else
				{
					SetUsePasswordNonce(option.L());
				}
			}

			else if (option.D("SigningSoapBodyPayloadChildId"))
			{
				if (option.T())
				{
					result = signingBodyChildId ?? "";
				}
				else
				{
					signingBodyChildId = option.i();
				}
			}
			else if (option.D("signTTL"))
			{
				if (option.T())
				{
					result = string.Concat(signTtl);
				}
				else
				{
					signTtl = option.L();
				}
			}

			else if (option.D("buildInclusiveNamespaces"))
			{
				if (option.T())
				{
					result = string.Concat(buildInclusiveNamespaces);
				}
				else
				{
					buildInclusiveNamespaces = option.L();
				}
			}

			else if (option.D("ExcludeBodyIdForUnsignedMsg"))
			{
				if (option.T())
				{
					result = string.Concat(excludeBodyIdForUnsignedMsg);
				}
				else
				{
					excludeBodyIdForUnsignedMsg = option.L();
				}
			}

			else if (option.D("EnableSendingSoap"))
			{
				if (option.T())
				{
					result = string.Concat(enableSendingSoap);
				}
				else
				{
					enableSendingSoap = option.L();
				}
			}

			else if (option.D("SkipHeadingEmptyLines"))
			{
				if (option.T())
				{
					result = string.Concat(skipHeadingEmptyLines);
				}
				else
				{
					skipHeadingEmptyLines = option.L();
				}
			}
			else
			{
				result = base.ApplyConfigEntry(option);
			}

			return result;
		}

		public void SetLogFilter(string filter)
		{
			this.logFilter = filter;
		}

		/// <summary>
		/// Calls Z on every collected part and on the body part before dropping them, then clears
		/// the buffers, lists, flags and prefixes for the next message. partCounter and signCounter
		/// go back to 0. The SOAP prefix, wsse and wsu prefixes and the token formats also return
		/// to their initial values.
		/// </summary>
		public void ResetState()
		{
			partCounter = 0;
			int index = 0;

			while (index < parts.Count)
			{
				((MimePart2)parts[index]).Z();
				index++;
			}

			parts.Clear();

			if (bodyPart != null)
			{
				bodyPart.Z();
				bodyPart = null;
			}

			partHeaderBytes = StringUtil.E;
			soapBuffer.K();
			charset = "UTF-8";
			inputStream = null;
			partReader = null;
			auxiliaryStream = null;
			messageHeaders.i();
			startPartId.i();
			boundary.i();
			signedHeaders.K();
			signedIds.i();
			headerSigned = false;
			signSoapHeaderPayload = true;
			rawBody.K();
			encryptSoapBodyPayload = true;
			securityHeaderPath.i();
			usernameTokenPath.i();
			encryptedKeyIds.Clear();
			encryptedKeyPaths.Clear();
			decryptedKeys.Clear();
			tokenIds.Clear();
			tokenValueTypes.Clear();
			tokenValues.Clear();
			parser.Eqp();
			logLevel = 1;
			this.logFilter = "all";
			decrypted = false;
			signatureVerified = false;
			pendingToken = "";
			actorOrRole = "";
			this.pendingId = "";
			tokenProcessed = false;
			usePasswordNonce = true;
			wssePrefix = "wsse";
			wsuPrefix = "wsu";
			pendingText.i();
			signingTokenFormat = 0;
			encryptionTokenFormat = 0;
			SetSoapPrefix("soapenv");
			buildInclusiveNamespaces = true;
			debugKeyIds.Clear();
			debugKeys.Clear();
			transformSoapHeaderPayload = false;
			transformSoapBodyPayload = false;
			excludeBodyIdForUnsignedMsg = false;
			signCounter = 0;
			signTtl = false;
		}

		public string GetSoapText()
		{
			string text = soapBuffer.X();
			return text;
		}

		public void SetDiagnosticLog(DiagnosticLog log)
		{
			diagnosticLog = log;
		}

		/// <summary>
		/// Hands the current partHeaderBytes to SecurityUtils.L together with the part, so
		/// partHeaderBytes must already hold that part's header block; LoadMessage and
		/// ReadNextPartHeaders set it before each call.
		/// </summary>
		private bool ReadPartHeaders(MimePart2 part)
		{
			bool result = SecurityUtils.L(part, partHeaderBytes, base.M);
			return result;
		}

		/// <summary>
		/// Stores the transport headers and also uses them as the root header bytes. A temporary
		/// MimePart2 reads them so the Content-Type parameters can be examined. Only the start and
		/// boundary parameters are kept. The temporary part has Z called on it in the finally block
		/// even when reading fails.
		/// </summary>
		public void LoadMessage(string headers)
		{
			messageHeaders.U(headers);
			partHeaderBytes = messageHeaders.m();

			MimePart2 part = null;

			try
			{
				try
				{
					part = new MimePart2();
					part.n(keyMaterial.L());
				}
				catch (System.IO.IOException ex)
				{
					this.Fail(1224, ex);
				}

				ReadPartHeaders(part);

				TextBuffer contentType = new TextBuffer();
				part.WO(contentType);

				ObjectList parameters = MimeHeader.b(contentType.L());
				int index = 0;

				while (index < parameters.Count)
				{
					MimeHeader parameter = ((MimeHeader)(parameters[index]));

					if (parameter.L("start"))
					{
						// When the start value satisfies the re check for "<" and the rK check for
						// ">", the two calls below adjust it, so the id later passed to
						// FindMimePartById is the adjusted text.
						startPartId.U(HeaderLookup.g(parameter.P()));

						if (startPartId.re("<") && startPartId.rK(">"))
						{
							startPartId.rL(1);
							startPartId.fA(startPartId.K() - 1);
						}
					}

					else if (parameter.L("boundary"))
					{
						boundary.U(parameter.P());
					}

					index++;
				}
			}
			finally
			{
				if (part != null)
				{
					part.Z();
				}
			}
		}

		/// <summary>
		/// Has three outcomes. If the header bytes begin with '&lt;', they are the envelope itself
		/// and are used without reading further. With no boundary, the rest of the stream is read
		/// as one part. Otherwise the message is treated as multipart and the part named by the
		/// start parameter becomes the envelope. ReloadEnvelope then parses whatever soapBuffer
		/// holds.
		/// </summary>
		public void ParseIncomingMessage()
		{
			OutputStream stream = inputStream;
			DecodingStream reader;
			ByteAccumulator header = null;
			byte[] buffer = null;
			int read = 0;
			string preamble;
			SystemException error = null;

			if (ShouldLog("Incoming"))
			{
				// When the filter enables "incoming" (or "all") and a diagnostic log exists, the
				// stream is wrapped so the raw input is also written to the log under ".in".
				stream = new IncomingPartStream(stream, diagnosticLog, ".in", messageHeaders.L());
			}

			partReader = new DecodingStream(stream, StringUtil.D);
			reader = partReader;

			// No headers were supplied by LoadMessage, so the first block is read from the stream
			// instead.
			if (partHeaderBytes.Length == 0)
			{
				header = new ByteAccumulator();
				header.g(reader.i());

				// With skipHeadingEmptyLines, the first two bytes are removed again and again
				// while bb matches x against the accumulated header, before x is appended once at
				// the end.
				if (skipHeadingEmptyLines)
				{
					while (header.bb(StringUtil.x))
					{
						header.w(0, 2);
					}
				}

				header.X(StringUtil.x);
				partHeaderBytes = header.g();
			}

			soapBuffer.e(charset);

			// 60 is the ASCII code for '<'. A header block starting with it means the stream began
			// directly with XML rather than MIME headers, and only these bytes are put into
			// soapBuffer.
			if (partHeaderBytes[0] == 60)
			{
				soapBuffer.g(partHeaderBytes);
			}
			else if (boundary.K() == 0)
			{
				reader.m(false);
				reader.R(StringUtil.E);
				// Single-part body: 1024-byte chunks are appended until Jo returns 0 or less. An
				// IOException aborts through Fail with 1224.
				buffer = new byte[1024];

				while (true)
				{
					try
					{
						read = reader.Jo(buffer);

						if (read <= 0)
						{
							break;
						}

						soapBuffer.e(buffer, 0, read);
					}
					catch (System.IO.IOException readException)
					{
						this.Fail(1224, readException);
					}
				}

				this.LogInfo("Read Only one part:");
				this.LogInfo(soapBuffer.X());
			}
			else
			{
				reader.m(true);
				// The reader is pointed at the delimiter "--" followed by the boundary, and Q
				// consumes the preamble before the first part, so FindMimePartById starts at the
				// first part's headers.
				reader.R(StringHelper2.iU("--" + boundary.L()));

				preamble = reader.Q(base.M);

				bodyPart = FindMimePartById(startPartId.L());

				if (bodyPart == null)
				{
					// Fail throws, so the body-part calls below run only when a part with the
					// start id was found.
					Fail(1225, "Cannot find body part.");
				}

				if (!bodyPart.v())
				{
					try
					{
						CopyPartBody(bodyPart, partReader, boundary);
					}
					catch (System.IO.IOException copyException)
					{
						error = copyException;
						this.Fail(1224, error);
					}
				}

				try
				{
					// The root part's content is written into soapBuffer, which ReloadEnvelope
					// then parses as the envelope.
					bodyPart.WF(soapBuffer);
				}
				catch (System.IO.IOException writeException)
				{
					error = writeException;
					this.Fail(1224, error);
				}
			}

			ReloadEnvelope();

			if (ShouldLog("IncomingMessage"))
			{
				diagnosticLog.D(".ieb", soapBuffer.g());
			}
		}

		/// <summary>
		/// Reparses soapBuffer from scratch, so node positions from any earlier parse are stale
		/// afterwards. Every writer of soapBuffer calls this before using paths again. It rebuilds
		/// usernameTokenPath and securityHeaderPath each time, and records the signed header
		/// content and the raw body.
		/// </summary>
		private void ReloadEnvelope()
		{
			parser.Eqp();
			parser.fA(true);

			int index;
			XmlNode namespaceNode;
			string actorAttribute;
			string tokenPath;
			EdiSegmentNode tokenNode;
			bool hasSecurity;
			string securityPath;
			ObjectList children;
			int securityCount;
			bool found;
			EdiSegmentNode child;
			bool noUsernameToken;
			string actor;
			int attributeIndex;
			XmlAttribute attribute;
			string canonical;
			EdiScanner scanner;

			try
			{
				if (logLevel >= 2)
				{
					this.LogDebug("Loading root soap:" + soapBuffer.X());
				}

				parser.EuJ(soapBuffer.X());
			}
			catch (System.Exception ex)
			{
				this.Fail(1226, ex);
			}

			parser.mr("/Envelope");
			SetSoapPrefix(parser.fU());

			// The SOAP version is taken from the namespace declaration whose prefix equals the
			// envelope prefix. The SOAP 1.1 envelope namespace gives 1, and any other namespace
			// gives 2. If no declaration matches, soapVersion keeps its current value.
			if (!StringHelper2.LL(soapPrefix))
			{
				index = 0;

				while (index < parser.rO().Count)
				{
					namespaceNode = ((XmlNode)(parser.rO()[index]));

					if (namespaceNode.m().Equals(soapPrefix))
					{
						if (namespaceNode.L().Equals("http://schemas.xmlsoap.org/soap/envelope/"))
						{
							soapVersion = 1;
						}
						else
						{
							soapVersion = 2;
						}

						break;
					}

					index++;
				}
			}

			if (parser.fD("/Envelope/Header"))
			{
				parser.mr("/Envelope/Header");
				// SOAP 1.1 marks a Security header's target with "actor", later versions with
				// "role". Every attribute-based path below uses this name.
				actorAttribute = soapVersion == 1 ? "actor" : "role";
				securityHeaderPath.i();
				usernameTokenPath.i();

				if (actorOrRole.Length > 0)
				{
					// Example: with actorOrRole "urn:x" and soapVersion 1 the path is
					// /Envelope/Header/Security[@actor="urn:x"]. That Security path is stored only
					// if it contains a UsernameToken.
					tokenPath = "/Envelope/Header/Security[@" + actorAttribute + "=\"" + actorOrRole + "\"]";

					if (parser.fD(tokenPath + "/UsernameToken"))
					{
						usernameTokenPath.U(tokenPath);
					}
				}

				// If no actor-specific token was found, the first UsernameToken under any Security
				// header is used, stored as the node path reported by Eqz.
				if (usernameTokenPath.K() <= 0)
				{
					tokenPath = "/Envelope/Header/Security/UsernameToken";

					if (parser.fD(tokenPath))
					{
						tokenNode = parser.mL(tokenPath).Eff();
						usernameTokenPath.U(tokenNode.Eqz());
					}
				}

				hasSecurity = false;

				// Once securityActor holds a value, the Security header is chosen by attribute
				// match alone. ReloadEnvelope itself copies an attribute value into securityActor,
				// so later reloads of the same message can take this branch.
				if (this.securityActor.K() > 0)
				{
					securityPath = "/Envelope/Header/Security[@" + actorAttribute + "=\"" + this.securityActor.L() + "\"]";

					if (parser.fD(securityPath))
					{
						securityHeaderPath.U(securityPath);
					}
				}
				else
				{
					// Without a configured actor, the Header children are scanned. securityCount
					// numbers the Security elements in order, so the second one found becomes
					// /Envelope/Header/Security[2] if it is the one chosen.
					securityPath = "/Envelope/Header";
					parser.mr(securityPath);
					children = parser.rw();
					securityCount = 0;
					found = false;
					index = 0;

					while (index < children.Count)
					{
						child = ((EdiSegmentNode)(children[index]));

						if (child.w("Security"))
						{
							hasSecurity = true;
							securityCount++;

							if (!found)
							{
								// Only a Security element without a UsernameToken child is
								// considered here, and only until one has been chosen; actor stays
								// null if the element has no actor or role attribute.
								noUsernameToken = (child.rm("UsernameToken") == null);

								if (noUsernameToken)
								{
									actor = null;
									attributeIndex = 0;

									while (attributeIndex < child.l.Count)
									{
										attribute = ((XmlAttribute)(child.l[attributeIndex]));

										if (attribute.m(actorAttribute))
										{
											actor = attribute.U();
											this.securityActor.U(actor);
											break;
										}

										attributeIndex++;
									}

									// An element whose actor value satisfies LL is addressed by
									// its position. Otherwise, while no UsernameToken path exists,
									// the header is looked up by the attribute value just copied
									// into securityActor.
									if (StringHelper2.LL(actor))
									{
										found = true;
										securityPath = securityPath + "/Security[" + securityCount + "]";
										securityHeaderPath.U(securityPath);
									}
									else if (usernameTokenPath.K() <= 0)
									{
										securityPath = "/Envelope/Header/Security[@" + actorAttribute + "=\"" + this.securityActor.L() + "\"]";

										if (parser.fD(securityPath))
										{
											securityHeaderPath.U(securityPath);
										}
									}
								}
							}
						}
						else
						{
							// A non-Security header child is treated as signed header content.
							// With transformSoapHeaderPayload, the current subtree is
							// canonicalised with exclusive C14N and reparsed in a separate scanner
							// before its Header content is taken. Otherwise the child's own source
							// range is used.
							if (transformSoapHeaderPayload)
							{
								canonical = SecurityUtils.m(soapBuffer.X(), parser.fy(), "http://www.w3.org/2001/10/xml-exc-c14n#", "", true);
								scanner = new EdiScanner(null, new object());
								scanner.fA(true);
								scanner.EuJ(canonical);
								scanner.mr("/Header/");

								ParseSignedHeaders(scanner.fi());
							}
							else
							{
								ParseSignedHeaders(parser.i(child.EqB(), child.EqI()));
							}

							signedIds.U(SecurityUtils.S(child, "Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"));
						}

						// The scan stops once a Security header has been chosen and signedHeaders
						// holds content, so later header children are not recorded.
						if (found && signedHeaders.U() > 0)
						{
							break;
						}

						index++;
					}
				}

				// Security elements exist, but neither a UsernameToken path nor a Security path
				// could be resolved, so the message is rejected with 1201.
				if (hasSecurity && usernameTokenPath.K() <= 0 && securityHeaderPath.K() <= 0)
				{
					Fail(1201, "Cannot find valid Securty node or UsernameToken.");
				}
			}

			if (parser.fD("/Envelope/Body"))
			{
				parser.mr("/Envelope/Body");

				// Like the header case, transformSoapBodyPayload canonicalises with exclusive C14N
				// before the Body content is stored through SetRawBody.
				if (transformSoapBodyPayload)
				{
					canonical = SecurityUtils.m(soapBuffer.X(), parser.fy(), "http://www.w3.org/2001/10/xml-exc-c14n#", "", true);
					scanner = new EdiScanner(null, new object());
					scanner.fA(true);
					scanner.EuJ(canonical);
					scanner.mr("/Body/");

					SetRawBody(scanner.fi());
				}
				else
				{
					SetRawBody(parser.fi());
				}
			}
		}

		/// <summary>
		/// Streams one MIME part body into the part. The reader is set up to stop at "--" plus the
		/// boundary, and the body is read in 4096-byte chunks. A CR LF (13, 10) at the end of a
		/// chunk is held back and written only when another chunk follows. That way the line break
		/// just before the delimiter is not counted as body. The method ends with part.U(true) and
		/// part.A() and returns true.
		/// </summary>
		public static bool CopyPartBody(MimePart2 part, DecodingStream reader, TextBuffer delimiter)
		{
			reader.m(false);
			reader.R(StringUtil.D);
			reader.m(true);
			reader.R(StringHelper2.iU("--" + delimiter.L()));

			byte[] buffer = new byte[4096];
			byte[] pending = null;
			int read;
			byte[] extra;
			int extraRead;
			int nextByte;
			byte[] joined;

			while (true)
			{
				read = reader.Jo(buffer);

				if (read <= 0)
				{
					break;
				}

				if (pending != null)
				{
					part.h(pending, 0, pending.Length);
					pending = null;
				}

				// Example: a 100-byte chunk ending in 13,10 writes 98 bytes now and keeps x
				// pending for the next pass.
				if (read > 1 && (buffer[read - 2] == 13 && buffer[read - 1] == 10))
				{
					pending = StringUtil.x;
					read -= 2;
				}
				else if (read == buffer.Length && buffer[read - 1] == 13)
				{
					extra = new byte[1];
					extraRead = reader.oE(extra, 0, extra.Length);

					if (extraRead > 0)
					{
						nextByte = extra[0] & 255;

						if (nextByte == 10)
						{
							pending = StringUtil.x;
							read--;
						}
						else
						{
							joined = new byte[read + 1];
							ArrayHelper.b(buffer, 0, joined, 0, read);
							joined[read] = (byte)(nextByte & 255);
							part.h(joined, 0, read + 1);
							continue;
						}
					}
				}

				part.h(buffer, 0, read);
			}

			part.U(true);
			part.A();
			return true;
		}

		private bool IsLenientBoundary()
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// Reads the next header block after a delimiter with the reader switched back to D. A
		/// block for which j holds with "--" means no part follows. Otherwise partHeaderBytes is
		/// rebuilt for ReadPartHeaders, and the result is true only when some header bytes remain.
		/// </summary>
		private bool ReadNextPartHeaders()
		{
			DecodingStream reader = partReader;

			reader.m(false);
			reader.R(StringUtil.D);

			byte[] line = reader.i();

			if (line.Length == 0 && IsLenientBoundary())
			{
				line = reader.i();

				if (line.Length > 0 && !ByteAccumulator.j(line, StringHelper2.iU("--")))
				{
					if (!ByteAccumulator.j(line, StringUtil.x))
					{
						ByteAccumulator prefixed = new ByteAccumulator(StringUtil.x);
						prefixed.X(line);
						line = prefixed.g();
					}
				}
			}
			bool hasHeaders;

			if (ByteAccumulator.j(line, StringHelper2.iU("--")))
			{
				hasHeaders = false;
			}
			else
			{
				if (ByteAccumulator.j(line, StringUtil.x))
				{
					// The first two bytes, which the j test against x matched, are skipped, and x
					// is appended at the end before the bytes become the next part's header.
					ByteAccumulator header = new ByteAccumulator();
					header.O(line, 2, line.Length - 2);
					header.X(StringUtil.x);
					partHeaderBytes = header.g();
				}
				else
				{
					partHeaderBytes = StringUtil.E;
				}

				hasHeaders = partHeaderBytes.Length > 0;
			}

			return hasHeaders;
		}

		/// <summary>
		/// Checks one ds:Signature. It reads the SignedInfo settings and notifies the callback
		/// about the KeyInfo, which may also set the signer certificate. Each Reference is then
		/// digested and compared with its DigestValue. SignedInfo is canonicalised and its
		/// SignatureValue checked only when at least one reference id is not already in
		/// verifiedIds.
		/// </summary>
		private void VerifySignature(EdiSegmentNode signature, string signaturePath)
		{
			EdiSegmentNode canonicalizationNode = SecurityUtils.P(signature, "CanonicalizationMethod", "http://www.w3.org/2000/09/xmldsig#");
			string canonicalizationAlgorithm = SecurityUtils.P(canonicalizationNode, "Algorithm");
			string signatureAlgorithm = SecurityUtils.dz(signature, "SignatureMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
			string signatureValue = SecurityUtils.O(signature, "SignatureValue", "http://www.w3.org/2000/09/xmldsig#");
			string inclusivePrefixes = SecurityUtils.dz(canonicalizationNode, "InclusiveNamespaces", "http://www.w3.org/2001/10/xml-exc-c14n#", "PrefixList");
			EdiSegmentNode keyInfo = SecurityUtils.P(signature, "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");

			// Captured before NotifySignerKeyInfo runs, so chain validation below applies only to
			// a certificate taken from the message itself.
			bool signerUnknown = (GetSignerCertificate() == null);

			NotifySignerKeyInfo(keyInfo);
			EdiSegmentNode envelope = parser.mL("/Envelope");
			ObjectList references = SecurityUtils.i(signature, "Reference", "http://www.w3.org/2000/09/xmldsig#");

			List<string> newIds = new List<string>();
			List<string> newDigests = new List<string>();
			int index = 0;

			while (index < references.Count)
			{
				EdiSegmentNode reference = ((EdiSegmentNode)(references[index]));
				string uri = SecurityUtils.P(reference, "URI");
				this.LogDebug("Verify ref uri=" + uri);
				string digestAlgorithm = SecurityUtils.dz(reference, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
				string expectedDigest = SecurityUtils.O(reference, "DigestValue", "http://www.w3.org/2000/09/xmldsig#");
				string transform = SecurityUtils.dz(reference, "Transform", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
				string referencePrefixes = SecurityUtils.dz(reference, "InclusiveNamespaces", "http://www.w3.org/2001/10/xml-exc-c14n#", "PrefixList");
				MimePart2 attachment = null;
				string actualDigest = "";
				TextBuffer rawDigestData = new TextBuffer();
				string referenceId = "";

				// A "#id" reference is digested from the element with that Id inside the current
				// soapBuffer, including any decryption already applied.
				if (uri.StartsWith("#", System.StringComparison.Ordinal))
				{
					string localId = StringHelper2.RT(uri, 1);
					referenceId = localId;
					actualDigest = ComputeReferenceDigest(soapBuffer.X(), localId, transform, referencePrefixes, digestAlgorithm, envelope.EqY(), envelope.EqH());
				}

				else if (uri.StartsWith("cid:", System.StringComparison.Ordinal))
				{
					string contentId = StringHelper2.RT(uri, 4);
					referenceId = contentId;
					attachment = FindMimePartById(contentId);

					if (attachment == null)
					{
						Fail(1225, "Cannot find part with id: " + contentId + " to verify.");
					}

					// The index after '#' (0 when there is none) is passed to RT, so a URI such as
					// ...#sha256 supplies the digest name after the '#'.
					string digestName = StringHelper2.RT(digestAlgorithm, digestAlgorithm.IndexOf('#') + 1);
					attachment.Z(digestName);
					attachment.Wn(transform);
					TextBuffer digestOutput = new TextBuffer();

					try
					{
						attachment.F(digestOutput, false, rawDigestData, !strictDigest);
					}
					catch (System.IO.IOException readException)
					{
						this.Fail(1224, readException);
					}

					actualDigest = StringHelper2.U(digestOutput.m());

				}
				else
				{
					Fail(1228, "Unknown reference: " + uri);
				}

				// CR and LF are removed from both values, so a base64 digest wrapped over several
				// lines still compares equal; for example "ab\r\ncd" matches "abcd".
				expectedDigest = expectedDigest.Replace("\n", "");
				expectedDigest = expectedDigest.Replace("\r", "");

				actualDigest = actualDigest.Replace("\n", "");
				actualDigest = actualDigest.Replace("\r", "");

				this.LogDebug("Verify ref DigestValue=" + expectedDigest);
				this.LogDebug("Verify ref ActualDigest=" + actualDigest);
				bool matched = expectedDigest.Equals(actualDigest);

				// If the canonicalised digest differs and the attachment call also supplied raw
				// digest data, the expected value is compared once more against that raw data.
				if (!matched)
				{
					if (rawDigestData.K() > 0)
					{
						this.LogError("ExcC14n digest match failed. Checking digest with no canonicalization.");
						matched = expectedDigest.Equals(StringHelper2.U(rawDigestData.m()));
					}
				}

				if (!matched)
				{
					SystemException readError = null;

					// Before failing with 1229, an attachment mismatch logs the part's transform,
					// its transformed headers and its content to help diagnosis.
					if (attachment != null)
					{
						this.LogError("Attachment Uri:" + uri);
						this.LogError("Attachment transform:" + attachment.g());
						TextBuffer headers = new TextBuffer();
						attachment.y(headers);
						this.LogError("Attachment transformed headers:" + headers.L());
						this.LogError("Attachment transformed content:");

						try
						{
							ByteAccumulator output = new ByteAccumulator();
							CanonicalInputStream canonicalStream = new CanonicalInputStream(keyMaterial.L(), "");
							this.LogErrorStream(attachment.h(false, canonicalStream, output, false));
						}
						catch (System.IO.IOException dumpException)
						{
							readError = dumpException;
							this.LogError("Not able to read transformed content." + InteropException.GetFullMessage(readError));
						}
					}

					Fail(1229, "Digest verification failed for: " + uri + ", Expected: " + expectedDigest + ", but was: " + actualDigest);
				}

				string previousDigest = GetVerifiedDigest(referenceId);

				// One id may appear in several signatures, but all of them must carry the same
				// digest; a different earlier digest rejects the document with 1226.
				if (!StringHelper2.LL(previousDigest))
				{
					if (!StringHelper2.Ry(previousDigest, expectedDigest))
					{
						Fail(1226, "Invalid document, there are multiple digests values for the same id: " + referenceId + ", first digest: " + previousDigest + ", second digest : " + actualDigest);
					}
				}

				if (!IsIdVerified(referenceId))
				{
					newIds.Add(referenceId);
					newDigests.Add(expectedDigest);
				}

				index++;
			}

			// An empty Reference list skips the loop above and is rejected here with 1227.
			if (references.Count == 0)
			{
				Fail(1227, "Failed to verify signature: the signature has no references.");
			}

			if (newIds.Count > 0)
			{
				string signedInfo = TransformSignature(canonicalizationAlgorithm, inclusivePrefixes, signaturePath, "", null);

				try
				{
					// Any exception from the signature check or the chain validation, including
					// the InteropException with the validator's code, is reported through Fail as
					// 1227. The new ids and digests are recorded only after both succeed.
					SecurityUtils.dY(signedInfo, GetSignerCertificate(), signatureAlgorithm, signatureValue);

					if (signerUnknown && GetSignerCertificate() != null)
					{
						ValidateSignerChain();
					}

					verifiedIds.AddRange(newIds);
					verifiedDigests.AddRange(newDigests);
				}
				catch (System.Exception verifyException)
				{
					this.Fail(1227, verifyException);
				}
			}
		}

		/// <summary>
		/// Returns the digest stored for the first verifiedIds entry that Ry matches with id, or an
		/// empty string when there is none.
		/// </summary>
		private string GetVerifiedDigest(string id)
		{
			int index = 0;

			while (index < verifiedIds.Count)
			{
				if (StringHelper2.Ry(id, verifiedIds[index]))
				{
					return verifiedDigests[index];
				}

				index++;
			}
			return "";
		}

		public bool IsIdVerified(string id)
		{
			int index = 0;

			while (index < verifiedIds.Count)
			{
				if (StringHelper2.Ry(id, verifiedIds[index]))
				{
					return true;
				}

				index++;
			}
			return false;
		}

		/// <summary>
		/// Builds one trusted certificate from each configured subject. It then asks
		/// CertificateChainValidator to validate the signer certificate against them. Validation
		/// runs when checkSignerChain is set or at least one subject is configured. Any non-zero
		/// code is thrown with that code.
		/// </summary>
		private void ValidateSignerChain()
		{
			ObjectList trusted = new ObjectList();
			int index = 0;

			while (index < signerCaCerts.Count)
			{

				string subject = ((string)(signerCaCerts[index]));
				Certificate certificate = new Certificate(7, subject, "", "*");
				trusted.Add(certificate);
				index++;
			}

			if (checkSignerChain || trusted.Count > 0)
			{
				CertificateChainValidator validator = new CertificateChainValidator();
				validator.F(trusted);
				int code = validator.K(GetSignerCertificate());

				if (code != 0)
				{
					throw new InteropException(code, "The signature value is ok, but the signer cert chain is not trusted. Code: " + code);
				}
			}
		}


		/// <summary>
		/// Decrypts one xenc:EncryptedData element. The referenced key is found in the wsse 1.0,
		/// then the 1.1, Reference URI, which must start with "#". That key is decrypted if not
		/// cached, then used either on a cid attachment, which is decrypted in place with ""
		/// returned, or on the inline CipherValue, which is returned as text in charset.
		/// </summary>
		private string DecryptData(EdiSegmentNode encryptedData)
		{
			string dataId = SecurityUtils.P(encryptedData, "Id");
			string mimeType = SecurityUtils.P(encryptedData, "MimeType");
			string dataType = SecurityUtils.P(encryptedData, "Type");
			string encryptionAlgorithm = SecurityUtils.dz(encryptedData, "EncryptionMethod", "http://www.w3.org/2001/04/xmlenc#", "Algorithm");

			string keyId = "";
			EdiSegmentNode keyInfo = SecurityUtils.P(encryptedData, "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");

			if (keyInfo != null)
			{
				keyId = SecurityUtils.dz(keyInfo, "Reference", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "URI");

				if (StringHelper2.LL(keyId))
				{
					keyId = SecurityUtils.dz(keyInfo, "Reference", "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd", "URI");
				}

				if (StringHelper2.LL(keyId))
				{
					Fail(1230, "Could not find key id for: " + dataId);
				}

				if (!keyId.StartsWith("#", System.StringComparison.Ordinal))
				{
					Fail(1230, "Invalid key reference id: " + keyId);
				}

				keyId = StringHelper2.RT(keyId, 1);
			}

			UploadStream key = new UploadStream();
			int keyIndex = -1;

			// When LL holds for keyId, every listed key is decrypted in turn. Otherwise only the
			// entry whose id equals keyId is processed, and the loop stops once it has been
			// handled.
			for (int index = 0; index < encryptedKeyIds.Count; index++)
			{
				if (StringHelper2.LL(keyId) || encryptedKeyIds[index].Equals(keyId))
				{

					if (encryptedKeyIds[index].Equals(keyId))
					{
						keyIndex = index;
					}

					// A non-null entry was decrypted by an earlier call and is reused without
					// decrypting again.
					key = (UploadStream)(decryptedKeys[index]);

					if (key == null)
					{
						this.LogDebug("Decrypting Key: " + keyId);

						EncryptedKeyInfo encryptedKey = ReadEncryptedKey(parser, encryptedKeyPaths[index].ToString());

						this.NotifyRecipientKeyInfo(index, encryptionAlgorithm);

						// Decryption needs a decryption or fallback certificate. The only
						// exception is debugging, where logLevel is at least 2 and debug symmetric
						// keys are configured.
						if (GetDecryptionCertificate() == null && GetFallbackCertificate() == null)
						{
							if (logLevel >= 2 && debugKeys.Count > 0)
							{
								this.LogDebug("It seems that we are debugging, Certificate is null, but we have debug symmetric key, let's continue.");
							}
							else
							{
								Fail(1238, "Cannot decrypt key. No certificate is specified.");
							}
						}

						key = new UploadStream();

						try
						{
							this.LogDebug("doDecryptKey now");

							// In debug mode with no decryption certificate, a single debug key is
							// used whatever its id. With several, the one whose id matches keyId
							// is used.
							if (GetDecryptionCertificate() == null && logLevel >= 2 && debugKeys.Count > 0)
							{
								this.LogDebug("It seems that we are debugging, Certificate is null, try use debug symmetric key");
								if (debugKeys.Count == 1)
								{
									this.LogDebug("There is only one debug symmetric key, just use it.");

									if (debugKeyIds.Count == 1)
									{
										this.LogDebug("There is only one debug symmetric key, its key id is: " + debugKeyIds[0]);
									}

									key.Q(StringHelper2.iQ(((string)(debugKeys[0]))));
								}
								else
								{
									this.LogDebug("Try to find debug symmetric key, by key id: " + keyId);

									for (int debugIndex = 0; debugIndex < debugKeyIds.Count; debugIndex++)
									{
										string debugKeyId = debugKeyIds[debugIndex].ToString();

										if (StringHelper2.Ry(debugKeyId, keyId))
										{
											string debugKey = debugKeys[debugIndex].ToString();
											this.LogDebug("OK, found debug symmetric key.");
											key.Q(StringHelper2.iQ(debugKey));
											break;
										}
									}
								}
							}

							// When c() on key is 0 after the debug step, the key is decrypted with
							// the decryption certificate. Any exception retries once with
							// fallbackCertificate; without one, the error is rethrown as
							// InteropException.
							if (key.c() == 0)
							{
								try
								{
									DecryptKey(encryptedKey, GetDecryptionCertificate(), encryptionAlgorithm, key);
								}
								catch (System.Exception decryptException)
								{
									if (fallbackCertificate != null)
									{
										DecryptKey(encryptedKey, fallbackCertificate, encryptionAlgorithm, key);
									}
									else
									{
										throw new InteropException(decryptException);
									}
								}
							}

							if (logLevel >= 2)
							{
								this.LogDebug("Decrypted symmetric key for id: " + keyId);
							}

							decryptedKeys.m(key, index);
						}
						catch (InteropException keyException)
						{

							// On failure, the X509IssuerName and X509SerialNumber inside the
							// EncryptedKey are compared with the configured certificate's issuer
							// and serial, and each mismatch is added to the 1238 message.
							EdiSegmentNode keyNode = parser.mL(((string)(encryptedKeyPaths[index])));
							string requiredIssuer = SecurityUtils.O(keyNode, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
							string requiredSerial = SecurityUtils.O(keyNode, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
							string message = "Cannot decrypt key. This may indicate the incorrect certificate is specified.";

							if (!StringHelper2.LL(requiredIssuer))
							{
								Certificate certificate = GetDecryptionCertificate();

								if (!requiredIssuer.Equals(certificate.FR()))
								{
									message = message + " The required certificate's issuer is: '" + requiredIssuer + "' but the specified certificate's issuer is '" + certificate.FR() + "'.";
								}

								if (!requiredSerial.Equals(certificate.jh()))
								{
									string serialHex = certificate.jh();
									string serial = HexEncoder.y(serialHex);
									message = message + " The required certificate's serial number is: '" + requiredSerial + "' but the specified certificate's serial number is '" + serial + "' (Hex:'" + serialHex + "').";
								}
							}

							message = message + " Inner Exception: " + keyException.GetMessageText();

							Fail(1238, message);
						}
					}

					if (keyIndex >= 0)
					{
						break;
					}
				}
			}

			// If no entry matched by id, an empty key id falls back to the first decrypted key,
			// and anything else fails with 1230.
			if (keyIndex < 0)
			{
				if (StringHelper2.LL(keyId) && decryptedKeys.Count > 0)
				{
					keyIndex = 0;
					key = (UploadStream)(decryptedKeys[0]);
				}
				else
				{
					Fail(1230, "Cannot find key for id: " + keyId);
				}
			}

			EdiSegmentNode cipherData = SecurityUtils.P(encryptedData, "CipherData", "http://www.w3.org/2001/04/xmlenc#");
			EdiSegmentNode cipherReference = SecurityUtils.P(cipherData, "CipherReference", "http://www.w3.org/2001/04/xmlenc#");
			string cipherValue = SecurityUtils.O(cipherData, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");

			if (cipherReference == null && StringHelper2.LL(cipherValue))
			{
				Fail(1231, "No CipherReference or CipherValue node found in: " + dataId);
			}

			// A CipherReference must use "cid:" with a non-empty id. The MIME part is decrypted in
			// place and given the EncryptedData Type and, if present, MimeType. The empty return
			// tells callers to remove the EncryptedData element from the envelope text.
			if (cipherReference != null)
			{
				string referenceUri = SecurityUtils.P(cipherReference, "URI");

				if (!referenceUri.StartsWith("cid:", System.StringComparison.Ordinal))
				{
					Fail(1232, "Only cid references are supported.");
				}

				string contentId = StringHelper2.RT(referenceUri, 4);

				if (StringHelper2.LL(contentId))
				{
					Fail(1226, "Bad format, the cid is empty.");
				}

				string referenceTransform = SecurityUtils.dz(cipherReference, "Transform", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
				MimePart2 part = FindMimePartById(contentId);

				if (part == null)
				{
					Fail(1225, "Cannot find part with id: " + contentId);
				}

				try
				{
					part.Wv(true);
					part.WR(dataType);
					part.P(key, encryptionAlgorithm, boundary);
				}
				catch (System.IO.IOException partException)
				{
					this.Fail(1236, partException);
				}

				if (!StringHelper2.LL(mimeType))
				{
					part.v(mimeType);
				}

				return "";
			}

			string plainText = StringHelper2.RS(SecurityUtils.j(cipherValue, encryptionAlgorithm, key), charset);
			return plainText;
		}

		/// <summary>
		/// The key-agreement branch is taken when A passes IsKeyWrapAlgorithm; it supports only B
		/// equal to the ECDH-ES URI and fails with 1248 for others. Otherwise the key is
		/// transported and decrypted by SecurityUtils.e using t, f, y and e as ReadEncryptedKey
		/// filled them: CipherValue text, digest URI, MGF URI and OAEP parameters.
		/// </summary>
		private void DecryptKey(EncryptedKeyInfo info, Certificate certificate, string algorithm, UploadStream output)
		{
			if (!(StringHelper2.LL(info.A) || !IsKeyWrapAlgorithm(info.A)))
			{
				if (StringHelper2.Ry(info.B, "http://www.w3.org/2009/xmlenc11#ECDH-ES"))
				{
					DecryptKeyWithAgreement(info, certificate, algorithm, output);
				}
				else
				{
					Fail(1248, "Not supported for KeyAgreementMethod: " + info.B);
				}
			}
			else
			{
				SecurityUtils.e(info.t, info.f, certificate, info.y, info.e, output);
			}
		}

		/// <summary>
		/// Builds the peer's EC public key from info.c on the named curve and takes the own key
		/// from the certificate. The shared secret is derived with DeriveSharedKey. With a key wrap
		/// algorithm the wrapped key in info.t is AES-unwrapped with it, otherwise the derived
		/// bytes are the key. An unwrap error fails with 712.
		/// </summary>
		private void DecryptKeyWithAgreement(EncryptedKeyInfo info, Certificate certificate, string algorithm, UploadStream output)
		{
			byte[] publicKeyBytes = StringHelper2.c(info.c);
			string curve = info.D.ToLower(System.Globalization.CultureInfo.InvariantCulture);

			// The curve identifier is lower-cased first, so a "URN:OID:" prefix is also recognised
			// and removed before the value reaches EccKey.
			if (curve.StartsWith("urn:oid:", System.StringComparison.Ordinal))
			{
				curve = StringHelper2.RT(curve, 8);
			}

			EccKey peerKey = new EccKey();
			peerKey.b(curve);
			peerKey.c(publicKeyBytes);
			KeyParameters peerParameters = new KeyParameters();
			peerParameters.b(peerKey, false);
			KeyParameters ownParameters = new KeyParameters();
			EccKey ownKey = (EccKey)KeyUtils.y(certificate);
			ownParameters.b(ownKey, true);
			byte[] sharedKey = DeriveSharedKey(ownParameters, peerParameters, info.A, algorithm, info.S, info.K);

			TextBuffer keyBuffer = new TextBuffer();

			if (IsKeyWrapAlgorithm(info.A))
			{
				AesKeyUnwrapper unwrapper = new AesKeyUnwrapper();
				byte[] wrappedKey = StringHelper2.c(info.t);

				try
				{
					keyBuffer.A(unwrapper.j(sharedKey, wrappedKey, 0, wrappedKey.Length));
				}
				catch (Exception)
				{
					Fail(712, "Error decrypting: Failed to unwrap AES key.");
				}
			}
			else
			{
				keyBuffer.A(sharedKey);
			}

			output.S(keyBuffer);
		}

		/// <summary>
		/// Reads the EncryptedKey at path. For key wrap algorithms the whole element is reparsed by
		/// EncryptionXmlDocument, which supplies the EncryptedKeyInfo. Otherwise the OAEP
		/// parameters, MGF and digest URIs are read directly, and the CipherValue is taken from the
		/// element in both cases.
		/// </summary>
		private EncryptedKeyInfo ReadEncryptedKey(EdiScanner scanner, string path)
		{
			scanner.mr(path);

			EdiSegmentNode node = scanner.fS();

			EdiSegmentNode method = SecurityUtils.P(node, "EncryptionMethod", "http://www.w3.org/2001/04/xmlenc#");
			string algorithm = SecurityUtils.P(method, "Algorithm");
			this.LogDebug("Algorithm: " + algorithm);
			EncryptedKeyInfo info = new EncryptedKeyInfo();

			if (IsKeyWrapAlgorithm(algorithm))
			{
				string xml = scanner.fm();

				EncryptionXmlDocument document = new EncryptionXmlDocument(null, new object());
				document.fA(true);
				document.EuJ(xml);
				info = document.t;
			}
			else
			{

				string oaepParams = SecurityUtils.O(method, "OAEPparams", "http://www.w3.org/2001/04/xmlenc#");
				TextBuffer paramBuffer = new TextBuffer();

				if (!StringHelper2.LL(oaepParams))
				{
					this.LogDebug("OAEPparaams: " + oaepParams);
					paramBuffer.U(oaepParams);
					paramBuffer.S();
					paramBuffer.rL();
				}

				info.e = paramBuffer.L();
				string mgf = SecurityUtils.dz(method, "MGF", "http://www.w3.org/2009/xmlenc11#", "Algorithm");

				// For the two RSA-OAEP URIs a missing MGF element defaults to the mgf1sha1 URI;
				// for other algorithms the MGF value is kept as found.
				if (algorithm.Equals("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p") || algorithm.Equals("http://www.w3.org/2009/xmlenc11#rsa-oaep"))
				{
					if (StringHelper2.LL(mgf))
					{
						mgf = "http://www.w3.org/2009/xmlenc11#mgf1sha1";
					}

					this.LogDebug("MGF:" + mgf);
				}
				info.y = mgf;

				string digest = SecurityUtils.dz(method, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
				this.LogDebug("DigestMethod: " + digest);
				info.f = digest;
			}

			EdiSegmentNode cipherValueNode = SecurityUtils.P(node, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");

			string cipherValue = SecurityUtils.O(cipherValueNode, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
			this.LogDebug("CipherValue: " + cipherValue);
			info.t = cipherValue;

			EncryptedKeyInfo result = info;
			return result;
		}

		/// <summary>
		/// Looks for the UsernameToken in the wsse 1.0 namespace, then 1.1, and requires Username
		/// and Password. The callback decides acceptance and may replace password[0]. For the
		/// password type matched by the Ry check below, the digest is recomputed from nonce,
		/// Created and that password. In that case the comparison result overrides the callback's
		/// decision.
		/// </summary>
		private void VerifyUsernameToken()
		{
			if (usernameTokenPath.K() > 0)
			{

				string ns = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
				EdiSegmentNode token = SecurityUtils.P(parser.mL(usernameTokenPath.L()), "UsernameToken", ns);

				if (token == null)
				{
					ns = "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd";
					token = SecurityUtils.P(parser.mL(usernameTokenPath.L()), "UsernameToken", ns);
				}

				if (token == null)
				{
					Fail(1201, "UsernameToken not found.");
				}

				string userName = SecurityUtils.O(token, "Username", ns);
				string[] password = new string[1];

				EdiSegmentNode passwordNode = SecurityUtils.P(token, "Password", ns);

				if (passwordNode == null)
				{
					Fail(1201, "Password node not found.");
				}

				EdiSegmentNode nonceNode = SecurityUtils.P(token, "Nonce", ns);
				byte[] nonce = StringUtil.E;

				if (nonceNode != null)
				{
					string nonceText = SecurityUtils.O(token, "Nonce", ns);

					if (!StringHelper2.LL(nonceText))
					{
						string encodingType = SecurityUtils.P(nonceNode, "EncodingType");

						// Nonce bytes are decoded with StringHelper2.c only for the EncodingType
						// matched here; any other encoding type fails with 1201.
						if (StringHelper2.Ry(encodingType, ""))
						{
							nonce = StringHelper2.c(nonceText);
						}
						else
						{
							Fail(1201, "Not supported nonce encoding type:" + encodingType);
						}
					}
				}

				string passwordType = SecurityUtils.P(passwordNode, "Type");
				string passwordText = SecurityUtils.O(token, "Password", ns);
				// Single-element arrays let the callback write back the acceptance flag and the
				// password to use for the digest.
				bool[] accepted = new bool[1];
				password[0] = passwordText;
				accepted[0] = false;
				AuthenticateUser(userName, password, passwordType, accepted);
				string failure = "UsernameToken not accepted.";

				if (StringHelper2.Ry(passwordType, ""))
				{
					string created = SecurityUtils.O(token, "Created", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
					TextBuffer digest = new TextBuffer();

					try
					{
						ComputePasswordDigest(nonce, created, password[0], digest);
					}
					catch (System.Security.Cryptography.CryptographicException)
					{
						Fail(1237, "Cannot calculate password digest.");
					}

					accepted[0] = digest.ToString().Equals(passwordText);
					failure = "Password digest does not match, probably the password is incorrect.";
				}

				if (!accepted[0])
				{
					Fail(1242, failure);
				}
			}
		}

		/// <summary>
		/// Recursively decrypts EncryptedData under path. After each decryption soapBuffer is
		/// rewritten and reparsed, and the scan restarts from the first child because all positions
		/// changed. A change found deeper in the tree restarts the scan too. It returns the
		/// element's new text when anything changed, otherwise an empty string.
		/// </summary>
		private string DecryptChildren(string path)
		{
			if (!parser.fD(path))
			{
				return "";
			}

			bool changedAny = false;
			bool changed = false;

			do
			{
				changed = false;
				parser.mr(path);

				for (int index = 0; index < parser.fO(); index++)
				{
					EdiSegmentNode child = ((EdiSegmentNode)(parser.rw()[index]));
					string content;

					if (child.w("EncryptedData"))
					{
						if (logLevel >= 2)
						{
							this.LogDebug("Found:" + child.Eqz());
						}

						int start = child.EqB();
						int end = child.EqI();

						if (logLevel >= 2)
						{
							this.LogDebug("Before decrypt:" + child.Eqz() + ":" + parser.i(start, end));
						}

						content = DecryptData(child);

						if (logLevel >= 2)
						{
							this.LogDebug("After decrypt:" + child.Eqz() + ":" + content);
						}

						string xml = this.soapBuffer.X();

						xml = xml.Replace(parser.i(start, end), content);
						soapBuffer.j(xml);

						decrypted = true;
						ReloadEnvelope();

						changed = true;
						changedAny = true;
						break;
					}

					content = DecryptChildren(child.Eqz());

					if (!StringHelper2.LL(content))
					{
						decrypted = true;
						changed = true;
						changedAny = true;
						break;
					}

					// The recursive call moves the parser elsewhere, so it is positioned back on
					// path before the next child index is read.
					parser.mr(path);
				}

			}
			while (changed);

			if (changedAny)
			{

				parser.mr(path);
				return parser.fm();
			}
			return "";
		}

		/// <summary>
		/// Each pass decrypts the first matching element, rewrites soapBuffer and reparses, so the
		/// loop ends only when no EncryptedData remains at path.
		/// </summary>
		private void DecryptAll(string path)
		{
			while (parser.fD(path))
			{
				EdiSegmentNode node = parser.mL(path);
				this.LogDebug("Decrypt " + node.Eqz());
				string content = DecryptData(node);
				string xml = soapBuffer.X();
				xml = xml.Replace(parser.i(node.EqB(), node.EqI()), content);
				soapBuffer.j(xml);
				decrypted = true;
				ReloadEnvelope();
			}
		}

		/// <summary>
		/// Order matters here. The UsernameToken is checked first. Tokens and encrypted keys are
		/// collected before any decryption, since DecryptData needs them. Every decryption happens
		/// before signatures are checked, so reference digests cover the decrypted envelope.
		/// </summary>
		public void ProcessSecurityHeader()
		{
			if (usernameTokenPath.K() > 0)
			{
				VerifyUsernameToken();
			}

			if (securityHeaderPath.K() > 0)
			{
				tokenIds.Clear();
				tokenValueTypes.Clear();
				tokenValues.Clear();

				ObjectList tokens = SecurityUtils.i(parser.mL(securityHeaderPath.L()), "BinarySecurityToken", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");

				for (int index = 0; index < tokens.Count; index++)
				{
					EdiSegmentNode token = ((EdiSegmentNode)(tokens[index]));
					tokenIds.Add(SecurityUtils.S(token, "Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"));
					tokenValueTypes.Add(SecurityUtils.P(token, "ValueType"));
					tokenValues.Add(token.Efr());
				}

				encryptedKeyIds.Clear();
				decryptedKeys.Clear();
				encryptedKeyPaths.Clear();

				ObjectList encryptedKeys = SecurityUtils.i(parser.mL(securityHeaderPath.L()), "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");

				for (int index = 0; index < encryptedKeys.Count; index++)
				{
					EdiSegmentNode encryptedKey = ((EdiSegmentNode)(encryptedKeys[index]));
					// Paths are 1-based: the first EncryptedKey is stored as <security
					// path>/EncryptedKey[1].
					string keyPath = securityHeaderPath.L() + "/EncryptedKey[" + (index + 1) + "]";

					encryptedKeyPaths.Add(keyPath);
					encryptedKeyIds.Add(SecurityUtils.P(encryptedKey, "Id"));
					decryptedKeys.Add(null);
				}

				if (!StringHelper2.LL(this.requiredElementPath))
				{
					if (!parser.fD(this.requiredElementPath))
					{
						this.LogDebug("The " + this.requiredElementPath + "is not found, let's try decrypt it");
						string elementPath = this.requiredElementPath;
						int slash = elementPath.LastIndexOf("/", System.StringComparison.Ordinal);

						// Trailing slashes are removed before the parent path is found; for
						// "/A/B/" the last slash is at index 4, which equals the length minus 1,
						// so it is cut. The text before the remaining last slash then gives the
						// parent.
						while (slash == (elementPath.Length - 1))
						{
							elementPath = StringHelper2.rF(elementPath, 0, slash);
							slash = elementPath.LastIndexOf("/", System.StringComparison.Ordinal);
						}

						string parentPath = "";

						if (slash >= 0)
						{
							parentPath = StringHelper2.rF(elementPath, 0, slash);
						}

						// Everything under the parent is decrypted in the hope of revealing the
						// required element; if it is still missing, 1201 is thrown. A path with no
						// parent part skips this step.
						if (!StringHelper2.LL(parentPath))
						{
							DecryptAll(parentPath + "/EncryptedData");

							if (!parser.fD(this.requiredElementPath))
							{
								this.LogDebug("Cannot decrypt for " + this.requiredElementPath + " node");
								throw new InteropException(1201, "There is no " + this.requiredElementPath + " element.");
							}

						}
					}

					string decryptedHeader = DecryptChildren(this.requiredElementPath);

					if (logLevel >= 2)
					{
						this.LogDebug("decryptedHeader:" + decryptedHeader);
					}
				}

				// Envelope-level, Body-level and Security-header EncryptedData elements are
				// decrypted in that order, each to completion.
				DecryptAll("/Envelope/EncryptedData");
				DecryptAll("/Envelope/Body/EncryptedData");
				DecryptAll(securityHeaderPath.L() + "/EncryptedData");

				if (logLevel >= 2 && diagnosticLog != null)
				{
					diagnosticLog.D(".decrypted", soapBuffer.g());
				}

				parser.mr(securityHeaderPath.L());

				unsignedPaths.Clear();
				verifiedIds.Clear();
				verifiedDigests.Clear();

				int signatureCount = 0;
				InteropException failure = null;

				// Each Signature is checked with its 1-based path among the Security children.
				// Failures are held, so every signature is still attempted, and the first failure
				// is thrown afterwards. Other children that are not tokens, keys or encrypted data
				// are recorded in unsignedPaths.
				for (int index = 0; index < parser.fO(); index++)
				{

					EdiSegmentNode child = ((EdiSegmentNode)(parser.rw()[index]));

					if (child.w("Signature"))
					{
						signatureCount++;
						string signaturePath = securityHeaderPath.L() + "/Signature[" + signatureCount + "]";

						try
						{
							this.VerifySignature(child, signaturePath);
							signatureVerified = true;
						}
						catch (System.Exception ex)
						{

							if (failure == null)
							{
								failure = new InteropException(ex);
							}
						}
					}
					else if (!child.w("BinarySecurityToken") && !child.w("EncryptedKey") && !child.w("EncryptedData"))
					{
						// Records what parser.i returns for the child's EqB to EqI range, the same
						// call used elsewhere to log an element's text.
						unsignedPaths.Add(parser.i(child.EqB(), child.EqI()));
					}
				}

				if (failure != null)
				{
					throw failure;
				}
			}
		}

		/// <summary>
		/// Searches the body part first, then parts already collected, copying the body of any
		/// whose v() is false. After that it reads new parts from the stream until one matches or
		/// no headers follow, returning null at the end. Parts read along the way are kept, so
		/// later lookups find them without reading again.
		/// </summary>
		public MimePart2 FindMimePartById(string id)
		{
			if (bodyPart != null && bodyPart.F(id))
			{
				return bodyPart;
			}

			int index = 0;

			while (index < parts.Count)
			{

				MimePart2 part = ((MimePart2)(parts[index]));

				if (part.F(id))
				{
					return part;
				}

				if (!part.v())
				{
					try
					{
						CopyPartBody(part, partReader, boundary);
					}
					catch (System.IO.IOException ex)
					{
						SystemException error = ex;
						this.Fail(1224, error);
					}
				}

				index++;
			}

			while (true)
			{

				MimePart2 part = null;

				try
				{
					part = new MimePart2();
					part.n(keyMaterial.L());
				}
				catch (System.IO.IOException createException)
				{
					SystemException error = createException;
					this.Fail(1224, error);
				}

				// ReadPartHeaders runs only when ReadNextPartHeaders reports that a header block
				// exists.
				bool hasPart = ReadNextPartHeaders() && ReadPartHeaders(part);

				if (!hasPart)
				{
					break;
				}

				try
				{
					CopyPartBody(part, partReader, boundary);
				}
				catch (System.IO.IOException copyException)
				{
					SystemException error = copyException;
					this.Fail(1224, error);
				}

				// The root part is not added to parts while bodyPart is still unset, because
				// ParseIncomingMessage stores it in bodyPart itself.
				if (!(bodyPart == null && part.F(startPartId.L())))
				{
					parts.Add(part);
				}

				if (part.F(id))
				{
					return part;
				}
			}

			return null;
		}

		public string GetSignedHeaders()
		{
			string text = signedHeaders.X();
			return text;
		}

		/// <summary>
		/// Stores the header text. If it is not empty, the root element's id attribute is also
		/// recorded, trying "Id", then "ID", then "id", each tried only while LL holds for the
		/// value found so far.
		/// </summary>
		public void ParseSignedHeaders(string headers)
		{
			signedHeaders.e(charset);
			signedHeaders.j(headers);

			if (!StringHelper2.LL(headers))
			{
				EdiScanner scanner = new EdiScanner(null, new object());
				scanner.fA(true);
				scanner.EuJ(headers);

				string id = SecurityUtils.P(scanner.mL("/"), "Id");

				if (StringHelper2.LL(id))
				{
					id = SecurityUtils.P(scanner.mL("/"), "ID");
				}

				if (StringHelper2.LL(id))
				{
					id = SecurityUtils.P(scanner.mL("/"), "id");
				}

				AddSignedId(id);
			}
		}

		public byte[] GetRawBodyBytes()
		{
			byte[] bytes = rawBody.g();
			return bytes;
		}

		public void SetRawBody(string body)
		{
			rawBody.e(charset);
			rawBody.j(body);
		}

		public void CopySecurityIds(TextBuffer target)
		{
			target.rD(securityHeaderPath);
		}

		public void AddKeyMaterial(string material)
		{
			keyMaterial.U(material);
		}

		public void AddSignedId(string id)
		{
			signedIds.U(id);
		}

		public string GetSoapPrefix()
		{
			string prefix = soapPrefix;
			return prefix;
		}

		public void SetSoapPrefix(string prefix)
		{
			soapPrefix = prefix;
		}

		public int GetSoapVersion()
		{
			int version = this.soapVersion;
			return version;
		}

		public void SetSoapVersion(int version)
		{
			this.soapVersion = version;
		}

		public void SetSignatureDigestUri(string digest)
		{
			if (digest.StartsWith("http://", System.StringComparison.Ordinal))
			{
				this.signatureDigestUri = digest;
			}
			else
			{
				TextBuffer uri = new TextBuffer();
				AlgorithmNameMapper mapper = new AlgorithmNameMapper(null, new object());
				mapper.K(digest, uri);
				this.signatureDigestUri = uri.L();
			}
		}

		public string GetSignatureMethod()
		{
			string method = signatureMethod;
			return method;
		}

		/// <summary>
		/// Short digest names and their OIDs become RSA-based names before AlgorithmNameMapper.e
		/// maps them to a URI. For example "SHA-256" is lower-cased to "sha-256", becomes
		/// "RSA-SHA256" and is then mapped. Unlisted names reach the mapper lower-cased. An empty
		/// mapping result throws 601.
		/// </summary>
		public void SetSignatureMethod(string method)
		{
			string name = method;

			if (name.StartsWith("http://", System.StringComparison.Ordinal))
			{
				signatureMethod = name;
			}
			else
			{
				name = name.ToLower(System.Globalization.CultureInfo.InvariantCulture);

				if (name.Equals(""))
				{
					name = "";
				}

				else if (name.Equals("sha1") || name.Equals("sha-1") || name.Equals("1.3.14.3.2.26"))
				{
					name = "RSA-SHA1";
				}

				else if (name.Equals("md5") || name.Equals("1.2.840.113549.2.5"))
				{
					name = "RSA-MD5";
				}

				else if (name.Equals("sha-256") || name.Equals("sha256") || name.Equals("2.16.840.1.101.3.4.2.1"))
				{
					name = "RSA-SHA256";
				}

				else if (name.Equals("sha-384") || name.Equals("sha384") || name.Equals("2.16.840.1.101.3.4.2.2"))
				{
					name = "RSA-SHA384";
				}

				else if (name.Equals("sha-512") || name.Equals("sha512") || name.Equals("2.16.840.1.101.3.4.2.3"))
				{
					name = "RSA-SHA512";
				}

				else if (name.Equals("sha-224") || name.Equals("sha224") || name.Equals("2.16.840.1.101.3.4.2.4"))
				{
					name = "RSA-SHA224";
				}

				TextBuffer uri = new TextBuffer();
				AlgorithmNameMapper mapper = new AlgorithmNameMapper(null, new object());
				mapper.e(name, uri);

				if (uri.K() == 0)
				{
					throw new InteropException(601, "Unsupported signature algorithm.");
				}

				signatureMethod = uri.L();
			}
		}


		private string ComputeReferenceDigest(string xml, string referenceId, string transform, string prefixes, string digestAlgorithm, string envelopePrefix, string envelopeNamespace)
		{
			this.LogDebug("RefDigest, rid=" + referenceId);
			this.LogDebug("RefDigest, transform=" + transform);
			this.LogDebug("RefDigest, pref=" + prefixes);

			// The whole envelope is scanned for the reference id first, and a duplicate id aborts
			// with 1226 before any digest is computed.
			if (!StringHelper2.LL(referenceId))
			{
				IdentifierTracker tracker = new IdentifierTracker(null, this.JI());
				tracker.fA(true);
				tracker.g(referenceId);
				tracker.EuY(xml);

				if (tracker.n())
				{
					Fail(1226, "Duplicated id found: " + referenceId);
				}
			}

			// The element is selected as "@Id=<id>" and, when LL holds for that result, as
			// "@id=<id>". The transformed text is encoded in charset and hashed with the name
			// after the '#' in the digest URI.
			string transformed = SecurityUtils.dH(xml, "@Id=" + referenceId, transform, prefixes);

			if (StringHelper2.LL(transformed))
			{
				transformed = SecurityUtils.dH(xml, "@id=" + referenceId, transform, prefixes);
			}

			this.LogDebug("RefDigest, transformedref=" + transformed);
			string hash = null;

			try
			{
				hash = SecurityUtils.S(StringHelper2.RG(transformed, charset), StringHelper2.RT(digestAlgorithm, digestAlgorithm.IndexOf('#') + 1));
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				this.Fail(1237, ex);
			}

			this.LogDebug("RefDigest, hash=" + hash);

			return hash;
		}

		/// <summary>
		/// Canonicalises the SignedInfo at signaturePath in the current soapBuffer. When LL holds
		/// for signMethod the canonical text itself is returned; otherwise it is signed with the
		/// certificate and any failure becomes 1233.
		/// </summary>
		private string TransformSignature(string transform, string prefixes, string signaturePath, string signMethod, Certificate certificate)
		{
			this.LogDebug("TransformSignature, transform=" + transform);
			this.LogDebug("TransformSignature, pref=" + prefixes);

			string transformed = null;

			this.LogDebug("TransformSignature, path2Signature=" + signaturePath);
			this.LogDebug("TransformSignature, signMethod=" + signMethod);
			transformed = SecurityUtils.dH(soapBuffer.X(), signaturePath + "/SignedInfo", transform, prefixes);

			this.LogDebug("TransformSignature, tranformedSig=" + transformed);
			if (StringHelper2.LL(signMethod))
			{
				return transformed;
			}
			else
			{
				try
				{
					return SecurityUtils.m(transformed, certificate, signMethod);
				}
				catch (System.Exception ex)
				{
					this.Fail(1233, ex);
					return "";
				}
			}
		}

		/// <summary>
		/// The digest input is the nonce bytes followed by the Created text and the password, each
		/// converted with StringHelper2.iX, hashed with SHA1 through SecurityUtils.S.
		/// </summary>
		private static void ComputePasswordDigest(byte[] nonce, string created, string password, TextBuffer output)
		{
			TextBuffer data = new TextBuffer();
			data.m(nonce);
			data.m(StringHelper2.iX(created));
			data.m(StringHelper2.iX(password));
			output.U(SecurityUtils.S(data.m(), "SHA1"));
		}

		/// <summary>
		/// Returns the key length in bytes, 16, 32 or 24, for the three wrap URIs compared, and 0
		/// for anything else.
		/// </summary>
		private static int GetWrapKeySize(string algorithm)
		{
			int size;

			if (StringHelper2.Ry(algorithm, ""))
			{
				size = 16;
			}

			else if (StringHelper2.Ry(algorithm, ""))
			{
				size = 32;
			}

			else if (StringHelper2.Ry(algorithm, ""))
			{
				size = 24;
			}
			else
			{
				size = 0;
			}

			return size;
		}

		/// <summary>
		/// With a key wrap agreement the derived key must fit the wrap algorithm; otherwise it must
		/// fit the content encryption algorithm, as SecurityUtils.i reports.
		/// </summary>
		private static int GetKeySize(string agreementAlgorithm, string encryptionAlgorithm)
		{
			int size;

			if (IsKeyWrapAlgorithm(agreementAlgorithm))
			{
				size = GetWrapKeySize(agreementAlgorithm);
			}
			else
			{
				size = SecurityUtils.i(encryptionAlgorithm);
			}

			return size;
		}

		private byte[] DeriveSharedKey(KeyParameters ownKey, KeyParameters peerKey, string agreementAlgorithm, string encryptionAlgorithm, string derivationMethod, string digest)
		{
			ConcatKdf kdf = new ConcatKdf(null, new object());

			// Only the derivation method matched by this Ry check is supported; anything else
			// fails with 1249. A non-empty digest URI is converted to a name for the KDF.
			if (StringHelper2.Ry(derivationMethod, ""))
			{
				kdf.w(13);

				if (!StringHelper2.LL(digest))
				{
					AlgorithmNameMapper mapper = new AlgorithmNameMapper();
					TextBuffer digestName = new TextBuffer();
					mapper.m(digest, digestName);
					kdf.y(digestName.ToString());
				}
			}
			else
			{
				Fail(1249, "Not supported KeyDerivationMethod: " + derivationMethod);
			}

			TextBuffer zero = new TextBuffer();
			zero.fA(1);
			zero.P(0, (char)0);
			kdf.mj(zero.m());
			kdf.mN(zero.m());
			kdf.mt(zero.m());

			int keySize = GetKeySize(agreementAlgorithm, encryptionAlgorithm);
			// The key size is written as a 4-byte big-endian bit count; a 32-byte key gives 256
			// bits, stored as 0, 0, 1, 0.
			byte[] keyLength = new byte[4];
			int bitLength = keySize * 8;
			keyLength[0] = (byte)((bitLength >> 24) & 255);
			keyLength[1] = (byte)((bitLength >> 16) & 255);
			keyLength[2] = (byte)((bitLength >> 8) & 255);
			keyLength[3] = (byte)((bitLength) & 255);
			kdf.mG(keyLength);
			kdf.mS(null);
			kdf.mE(ownKey);
			kdf.mF(peerKey);
			kdf.e();
			byte[] result = kdf.m();
			return result;
		}

		private static bool IsKeyWrapAlgorithm(string algorithm)
		{
			bool result = StringHelper2.Ry(algorithm, "") || StringHelper2.Ry(algorithm, "") || StringHelper2.Ry(algorithm, "");
			return result;
		}

		/// <summary>
		/// Returns false without a diagnostic log. Otherwise the lower-cased category is searched
		/// as a substring of the lower-cased filter, and a filter containing "all" enables every
		/// category. A filter of "IncomingMessage" therefore also enables "Incoming", but not the
		/// other way round.
		/// </summary>
		public bool ShouldLog(string category)
		{
			string name = category;

			if (diagnosticLog == null)
			{
				return false;
			}

			name = name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			string filter = this.logFilter.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			string all = "all".ToLower(System.Globalization.CultureInfo.InvariantCulture);

			return (filter.IndexOf(all, System.StringComparison.Ordinal) != -1 || filter.IndexOf(name, System.StringComparison.Ordinal) != -1);
		}

		public void SetLogLevel(int level)
		{
			logLevel = level;
		}

		public bool IsSignatureVerified()
		{
			bool value = signatureVerified;
			return value;
		}

		public bool WasDecrypted()
		{
			bool value = decrypted;
			return value;
		}

		public MimePart2 GetBodyPart()
		{
			MimePart2 part = bodyPart;
			return part;
		}

		public void SetPendingToken(string value)
		{
			pendingToken = value;
		}

		public void SetAuxiliaryText(string value)
		{
			auxiliaryText = value;
		}

		public void SetActorOrRole(string value)
		{
			actorOrRole = value;
		}

		public void SetRetryCount(int value)
		{
			retryCount = value;
		}

		public bool GetUsePasswordNonce()
		{
			bool value = usePasswordNonce;
			return value;
		}

		public void SetUsePasswordNonce(bool value)
		{
			usePasswordNonce = value;
		}

		/// <summary>
		/// Debug output needs logLevel 2 or more, info 1 or more, and errors 0 or more. Each
		/// message goes to the ".log" entry when the filter enables "log" and is also forwarded to
		/// the callback.
		/// </summary>
		private void LogDebug(string message)
		{
			if (logLevel < 2)
			{
				return;
			}

			if (ShouldLog("log"))
			{
				diagnosticLog.S(".log", "[DEBUG]" + message + "\r\n");
			}

			ForwardLog("DEBUG", message);
		}

		private void LogInfo(string message)
		{
			if (logLevel < 1)
			{
				return;
			}

			if (ShouldLog("log"))
			{
				diagnosticLog.S(".log", "[INFO]" + message + "\r\n");
			}

			ForwardLog("INFO", message);
		}

		private void LogError(string message)
		{
			if (logLevel < 0)
			{
				return;
			}

			if (ShouldLog("log"))
			{
				diagnosticLog.S(".log", "[ERROR]" + message + "\r\n");
			}

			ForwardLog("ERROR", message);
		}

		/// <summary>
		/// Drains the stream in 3072-byte reads until Jo returns 0 or EuV reports nothing left,
		/// then logs the collected text as one error entry.
		/// </summary>
		private void LogErrorStream(OutputStream stream)
		{
			if (logLevel < 0)
			{
				return;
			}

			string text = "";

			if (stream != null)
			{
				byte[] buffer = new byte[3072];

				while (true)
				{
					int read = stream.Jo(buffer);

					if (read <= 0)
					{
						break;
					}

					text += StringHelper2.U(buffer);

					if (stream.EuV() <= 0)
					{
						break;
					}
				}
			}

			if (ShouldLog("log"))
			{
				diagnosticLog.S(".log", "[ERROR]\r\n" + text + "\r\n");
			}

			ForwardLog("ERROR", text);
		}

		/// <summary>
		/// Always throws after logging, so statements after a Fail call run only when no failure
		/// occurred.
		/// </summary>
		private void Fail(int code, string message)
		{
			this.LogError(message);
			throw new InteropException(code, message);
		}

		/// <summary>
		/// Only the exception's Message is kept; the new InteropException does not carry the
		/// original exception.
		/// </summary>
		private void Fail(int code, System.Exception error)
		{
			Fail(code, error.Message);
		}

		/// <summary>
		/// Logs "Error[code]: message" at info level before passing the code and message to the
		/// base class's r.
		/// </summary>
		public void ReportError(int code, string message)
		{
			TextBuffer text = new TextBuffer();
			text.U("Error[");
			text.i(code);
			text.L("]: ");
			text.L(message);
			this.LogInfo(text.L());

			r(code, message);
		}

		/// <summary>
		/// Prefers a wsse 1.1 KeyIdentifier over 1.0. Only the Base64Binary encoding type is
		/// accepted, anything else fails with 1244, and the value goes through StringHelper2.c and
		/// back through Base64Encoder.L. Returns an empty string when keyInfo or the identifier is
		/// missing.
		/// </summary>
		private string GetKeyIdentifier(EdiSegmentNode keyInfo)
		{
			string empty = "";

			if (keyInfo == null)
			{
				return empty;
			}

			EdiSegmentNode keyIdentifier = SecurityUtils.P(keyInfo, "KeyIdentifier", "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd");

			if (keyIdentifier == null)
			{
				keyIdentifier = SecurityUtils.P(keyInfo, "KeyIdentifier", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
			}

			if (keyIdentifier != null)
			{
				string value = keyIdentifier.Efr();
				string encodingType = SecurityUtils.P(keyIdentifier, "EncodingType");

				if (!encodingType.Equals("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary"))
				{
					Fail(1244, "KeyIdentifier encoding type not supported:" + encodingType);
				}

				TextBuffer encoded = new TextBuffer();

				byte[] bytes = StringHelper2.c(value);
				Base64Encoder.L(bytes, bytes.Length, encoded);

				return encoded.L();
			}
			return empty;
		}

		/// <summary>
		/// Resolves a wsse Reference "#id" to a BinarySecurityToken collected by
		/// ProcessSecurityHeader, so that method must run first. The reference and token value
		/// types must be empty, X509v3 or X509PKIPathv1, must agree when both are set, and must not
		/// both be empty. Returns null when there is no Reference.
		/// </summary>
		private Certificate ResolveTokenCertificate(EdiSegmentNode keyInfo)
		{
			EdiSegmentNode reference = SecurityUtils.P(keyInfo, "Reference", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");

			if (reference == null)
			{
				return null;
			}

			string uri = SecurityUtils.P(reference, "URI");
			string valueType = SecurityUtils.P(reference, "ValueType");

			if (!uri.StartsWith("#", System.StringComparison.Ordinal))
			{
				Fail(1238, "The key reference URI is not supported: " + uri);
			}

			if (!(StringHelper2.LL(valueType) || "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3".Equals(valueType) || "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1".Equals(valueType)))
			{
				Fail(1238, "The key reference type is not supported: " + valueType);
			}

			string tokenValue = null;
			string tokenType = "";
			string tokenId = StringHelper2.RT(uri, 1);

			for (int index = 0; index < tokenIds.Count; index++)
			{
				if (tokenIds[index].Equals(tokenId))
				{

					tokenValue = ((string)(tokenValues[index]));
					tokenType = ((string)(tokenValueTypes[index]));
					break;
				}
			}

			if (StringHelper2.LL(tokenValue))
			{
				Fail(1238, "Cannot find the binary token for id: " + tokenId);
			}

			if (!(StringHelper2.LL(tokenType) || "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3".Equals(tokenType) || "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1".Equals(tokenType)))
			{
				Fail(1238, "The key reference type is not supported: " + tokenType);
			}

			if (!(StringHelper2.LL(valueType) || valueType.Equals(tokenType)))
			{
				Fail(1238, "The binary token value type is not correct, expected:" + valueType + ", but was: " + tokenType);
			}

			if (StringHelper2.LL(valueType) && StringHelper2.LL(tokenType))
			{
				Fail(1238, "The key reference type is not specified.");
			}
			byte[] tokenBytes = StringHelper2.c(tokenValue);

			// A reference typed as X509PKIPathv1 builds the certificate from what KeyUtils.PP
			// returns; any other accepted case builds it from the token bytes directly.
			if ("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1".Equals(valueType))
			{
				Certificate certificate = new Certificate(7, KeyUtils.PP(tokenBytes), "", "*");
				return certificate;
			}
			else
			{
				Certificate certificate = new Certificate(tokenBytes);
				return certificate;
			}
		}

		/// <summary>
		/// Reports the recipient key of one EncryptedKey to the callback. A certificate resolved
		/// from a token supplies issuer and serial; without one, the X509IssuerName and
		/// X509SerialNumber elements are used.
		/// </summary>
		private void NotifyRecipientKeyInfo(int index, string algorithm)
		{
			EdiSegmentNode encryptedKey = parser.mL(((string)(encryptedKeyPaths[index])));

			EdiSegmentNode keyInfo = SecurityUtils.P(encryptedKey, "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
			this.LogDebug("Recipient Key info:");
			this.LogDebug(parser.i(keyInfo.EqB(), keyInfo.EqI()));

			Certificate certificate = this.ResolveTokenCertificate(keyInfo);

			if (callback != null)
			{
				string issuer = SecurityUtils.O(keyInfo, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
				string serial = SecurityUtils.O(keyInfo, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");

				if (certificate != null)
				{
					issuer = certificate.FR();
					serial = certificate.jh();
				}

				callback.dk(issuer, serial, this.GetKeyIdentifier(keyInfo), algorithm);
			}
		}

		/// <summary>
		/// Same reporting for the signer, adding the encoded certificate bytes. When no signer
		/// certificate is set, the resolved one is installed, possibly null, but only while a
		/// callback exists.
		/// </summary>
		private void NotifySignerKeyInfo(EdiSegmentNode keyInfo)
		{
			this.LogDebug("Signer Key info:");
			this.LogDebug(parser.i(keyInfo.EqB(), keyInfo.EqI()));

			Certificate certificate = this.ResolveTokenCertificate(keyInfo);

			if (callback != null)
			{
				string issuer = SecurityUtils.O(keyInfo, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
				string serial = SecurityUtils.O(keyInfo, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
				byte[] encoded = StringUtil.E;

				if (certificate != null)
				{
					issuer = certificate.FR();
					serial = certificate.jh();
					encoded = certificate.Z();
				}

				callback.dG(issuer, serial, this.GetKeyIdentifier(keyInfo), encoded);

				if (GetSignerCertificate() == null)
				{
					this.SetSignerCertificate(certificate);
				}
			}
		}

		/// <summary>
		/// Without a callback, accepted[0] stays false, so only the digest branch in
		/// VerifyUsernameToken can accept a token.
		/// </summary>
		private void AuthenticateUser(string userName, string[] password, string passwordType, bool[] accepted)
		{
			if (callback != null)
			{
				callback.dW(userName, password, passwordType, accepted);
			}
		}

		private void ForwardLog(string level, string message)
		{
			if (callback != null)
			{
				callback.xC(level, message);
			}
		}
	}
}
