/*
 * Signs, verifies or parses JWS data held in a shared KeyContainer, whose Primary buffer holds the
 * payload, Secondary the signature bytes and Provider the header state. Each public operation
 * calls OpenStreams (file, caller stream or in-memory buffer), runs its steps in try/finally and
 * always ends in CloseStreams, which moves in-memory output into the buffer GetOutput returns.
 * Signing copies the payload in, signs the header-dot-payload input with HMAC, ECDSA or RSA and
 * writes one of three serializations. Verifying and parsing read the whole input, fill the
 * container and write the payload out. Parsed header parameters are reported to the event
 * listener.
 */
using System;
using System.Text;
using System.IO;
using System.Data;
using System.Security.Cryptography.X509Certificates;
namespace Archiving
{
	internal class JwsProcessor:AuthenticatorBase
	{
		/// <summary>
		/// Raw key bytes from SetKey, kept as given; HMAC signing and verification re-encode a copy
		/// through keyEncoding on every use.
		/// </summary>
		private ByteBuffer keyBuffer = new ByteBuffer();
		/// <summary>
		/// Fallback input when neither a caller stream nor inputFile is set; outputData receives
		/// the bytes of the in-memory output stream when it is closed.
		/// </summary>
		private TextBuffer inputData = new TextBuffer();
		private TextBuffer outputData = new TextBuffer();
		private TextBuffer inputFile = new TextBuffer();
		private TextBuffer outputFile = new TextBuffer();
		private TextBuffer allowedAlgorithms = new TextBuffer();
		private KeyContainer jws = new KeyContainer();
		/// <summary>
		/// Key material for RSA and ECDSA; set by SetCertificate, or replaced by the first x5c
		/// certificate when a header is parsed.
		/// </summary>
		private KeyMaterial certificate = null;
		/// <summary>
		/// Parameters written into the header when signing; ParseHeader clears it and refills it
		/// with the parameters read from the token.
		/// </summary>
		private ObjectList headers = new ObjectList();
		private bool overwrite, closeInput, closeOutput;
		/// <summary>
		/// Algorithm the caller asked for, kept apart from the Provider's algorithm because parsing
		/// overwrites that from the token's alg header; CheckSignature compares the two.
		/// </summary>
		private int requestedAlgorithm;
		private NativeStream inputStream, outputStream;
		private bool closeInputAfterProcess, closeOutputAfterProcess;
		private int keyEncoding, serializationType;
		bool strictValidation;
		private bool validateCertChain;
		private int securityFlags;
		protected internal JwsEventHandler EventListener;
		/// <summary>
		/// ResetState runs before the configuration defaults are assigned; since ResetState never
		/// touches those fields, a later Reset keeps the caller's settings.
		/// </summary>
		public JwsProcessor(object listener, object owner):base(owner)
		{
			EventListener = null;
			if (listener is JwsEventHandler)
			{
				EventListener = (JwsEventHandler)listener;
			}
			this.ResetState();
			serializationType = 0;
			this.keyEncoding = 0;
			securityFlags = 16;
			this.closeInputAfterProcess = true;
			closeOutputAfterProcess = true;
			strictValidation = false;
			validateCertChain = true;
			this.allowedAlgorithms.Clear();
		}
		public void AppendInput(byte[] data)
		{
			inputData.AppendBytes(data);
		}
		/// <summary>
		/// Empty until CloseStreams has drained the in-memory output stream; output from successive
		/// operations is appended until Reset clears it.
		/// </summary>
		public byte[] GetOutput()
		{
			var result = outputData.GetBytes();
			return result;
		}
		public string GetKeyId()
		{
			var result = jws.Provider.GetKeyId();
			return result;
		}
		public void SetKeyId(string keyId)
		{
			jws.Provider.SetKeyId(keyId);
		}
		public int GetAlgorithm()
		{
			var result = jws.Provider.GetAlgorithmId();
			return result;
		}
		public void SetAlgorithm(int algorithm)
		{
			// Stored twice: the Provider value drives signing, while requestedAlgorithm survives
			// parsing and serves as the expected algorithm during verification.
			requestedAlgorithm = algorithm;
			jws.Provider.SetAlgorithmId(algorithm);
		}
		public void SetCertificateFormat(int format)
		{
			jws.Provider.SetCertificateFormat(format);
		}
		public int GetCertificateFormat()
		{
			var result = jws.Provider.GetCertificateFormat();
			return result;
		}
		public void SetIssuerCerts(string certs)
		{
			jws.Provider.SetIssuerCerts(certs);
		}
		public string GetIssuerCerts()
		{
			var result = jws.Provider.GetIssuerCerts();
			return result;
		}
		public void SetKey(byte[] key)
		{
			keyBuffer.SetBytes(key);
		}
		public int GetSecurityFlags()
		{
			var result = securityFlags;
			return result;
		}
		public bool GetValidateCertChain()
		{
			var result = validateCertChain;
			return result;
		}
		public void SetValidateCertChain(bool value)
		{
			validateCertChain = value;
		}
		/// <summary>
		/// Returns the live list, so changes made through it feed the next Sign.
		/// </summary>
		public ObjectList GetHeaders()
		{
			var result = this.headers;
			return result;
		}
		public void AddRootCertificate(string cert)
		{
			jws.Provider.AddCriteria(cert);
		}
		public void SetCertificate(KeyMaterial cert)
		{
			this.certificate = cert;
		}
		public void Reset()
		{
			this.ResetState();
		}
		public void Sign()
		{
			this.DoSign();
		}
		public void VerifySignature()
		{
			this.DoVerify();
		}
		public void AddHeader(string name, string value, int valueType)
		{
			JoseHeaderBase.AddHeaderParameter(this.headers, name, value, valueType);
		}
		public void ParseSignature()
		{
			this.DoParse();
		}
		/// <summary>
		/// For each recognized name, a query returns the current value as text, and a set stores
		/// the value and returns an empty string; unmatched names go to the base class.
		/// </summary>
		protected internal override string ApplySetting(ConfigItem setting)
		{
			if (setting.NameEquals("SerializationType"))
			{
				if (setting.IsQuery())
				{
					return serializationType.ToString();
				}
				serializationType = setting.GetIntValue();
			}
			else if (setting.NameEquals("StrictValidation"))
			{
				if (setting.IsQuery())
				{
					return strictValidation.ToString();
				}
				strictValidation = setting.GetBoolValue();
			}
			else if (setting.NameEquals("AllowedSigningAlgorithms"))
			{
				if (setting.IsQuery())
				{
					return this.allowedAlgorithms.GetText();
				}
				this.allowedAlgorithms.SetText(setting.GetStringValue());
			}
			else if (setting.NameEquals("ValidateCertChain"))
			{
				if (setting.IsQuery())
				{
					return GetValidateCertChain().ToString();
				}
				SetValidateCertChain(setting.GetBoolValue());
			}
			else if (setting.NameEquals("RawHeader") && setting.IsQuery())
			{
				return jws.Provider.ToString() ?? "";
			}
			else if (setting.NameEquals("CloseInputStreamAfterProcess"))
			{
				if (setting.IsQuery())
				{
					return this.closeInputAfterProcess.ToString();
				}
				this.closeInputAfterProcess = setting.GetBoolValue();
			}
			else if (setting.NameEquals("CloseOutputStreamAfterProcess"))
			{
				if (setting.IsQuery())
				{
					return closeOutputAfterProcess.ToString();
				}
				closeOutputAfterProcess = setting.GetBoolValue();
			}
			else if (setting.NameEquals("KeyEncoding"))
			{
				if (setting.IsQuery())
				{
					return this.keyEncoding.ToString();
				}
				this.keyEncoding = setting.GetIntValue();
			}
			else if (setting.NameEquals("SSLSecurityFlags"))
			{
				if (setting.IsQuery())
				{
					return GetSecurityFlags().ToString();
				}
				securityFlags = setting.GetIntValue();
			}
			else if (!setting.IsQuery() && setting.NameEquals("AddRootCertificate"))
			{
				AddRootCertificate(setting.GetStringValue());
			}
			else if (setting.NameEquals("IssuerCerts"))
			{
				if (setting.IsQuery())
				{
					return GetIssuerCerts();
				}
				SetIssuerCerts(setting.GetStringValue());
			}
			else if (setting.NameEquals("IncludeCertificateFormat"))
			{
				if (setting.IsQuery())
				{
					return GetCertificateFormat().ToString();
				}
				SetCertificateFormat(setting.GetIntValue());
			}
			else
			{
				return base.ApplySetting(setting);
			}
			return "";
		}
		/// <summary>
		/// Clears data, key, headers, certificate and requested algorithm for a fresh operation;
		/// settings from ApplySetting and any caller-supplied streams are left untouched.
		/// </summary>
		private void ResetState()
		{
			inputData.Clear();
			outputData.Clear();
			inputFile.Clear();
			outputFile.Clear();
			jws.ClearAll();
			keyBuffer.Clear();
			this.headers.Clear();
			requestedAlgorithm = 0;
			overwrite = false;
			closeInput = closeOutput = false;
			this.certificate = null;
		}
		private void OpenStreams()
		{
			// Refuses before anything is opened when an output file name is set, overwrite is
			// false and IsValidEncoding accepts the name.
			if (outputStream == null && outputFile.GetLength() > 0 && !overwrite && JoseEncodingHelper.IsValidEncoding(outputFile.GetText()))
			{
				throw new EdiException(207, "OutputFile already exists and Overwrite is False.");
			}
			// Ownership is decided per call: a stream created here is always closed afterwards, a
			// caller's stream only if the matching AfterProcess setting is true.
			closeInput = closeOutput = false;
			if (inputStream == null)
			{
				closeInput = true;
				if (inputFile.GetLength() > 0)
				{
					try
					{
						inputStream = new ContentReader(inputFile.GetText());
					}
					catch (FileNotFoundException fne)
					{
						throw new EdiException(305, "An I/O exception has occurred: " + EdiException.GetErrorText(fne));
					}
				}
				else
				{
					inputStream = new ByteStream(inputData.GetBytes());
				}
			}
			else
			{
				closeInput = this.closeInputAfterProcess;
			}
			if (outputStream == null)
			{
				closeOutput = true;
				if (outputFile.GetLength() > 0)
				{
					try
					{
						outputStream = new EdiWriter(outputFile.GetText());
					}
					catch (FileNotFoundException fne)
					{
						// Closes the input opened just above before rethrowing, so a failed output
						// open does not leave the input stream open.
						CloseStreams();
						throw new EdiException(306, "An I/O exception has occurred: " + EdiException.GetErrorText(fne));
					}
					catch (Exception)
					{
						CloseStreams();
						throw;
					}
				}
				else
				{
					outputStream = new MemoryOutputStream();
				}
			}
			else
			{
				closeOutput = this.closeOutputAfterProcess;
			}
		}
		/// <summary>
		/// Only streams flagged as owned are closed and nulled, so a caller's stream that is kept
		/// stays attached for the next operation. An IOException from either close becomes error
		/// 304.
		/// </summary>
		private void CloseStreams()
		{
			try
			{
				if (closeInput && inputStream != null)
				{
					inputStream.Close();
					inputStream = null;
				}
				if (closeOutput && outputStream != null)
				{
					if (outputStream is MemoryOutputStream)
					{
						// Copied before Close so the in-memory bytes reach GetOutput.
						outputData.AppendBytes(((MemoryOutputStream)outputStream).GetBytes());
					}
					outputStream.Close();
					outputStream = null;
				}
			}
			catch (IOException )
			{
				throw new EdiException(304, "Error writing data.");
			}
		}
		private void DoSign()
		{
			this.OpenStreams();
			try
			{
				// Both buffers are cleared because the payload copy and every sign helper append;
				// without this, data from an earlier operation would be mixed in.
				this.jws.Primary.Clear();
				this.jws.Secondary.Clear();
				JoseHelpers.CopyStream(inputStream, this.jws.Primary);
				// The payload must be in Primary before BuildSigningInput reads it, and the
				// signature in Secondary before WriteSerialized reads it.
				this.ComputeSignature(jws);
				this.WriteSerialized(jws);
			}
			finally
			{
				CloseStreams();
			}
		}
		/// <summary>
		/// Reads the whole input as text, fills the container, and writes the payload only after
		/// CheckSignature returns; any failure throws before output is written.
		/// </summary>
		private void DoVerify()
		{
			this.OpenStreams();
			try
			{
				TextBuffer serialized = new TextBuffer();
				JoseHelpers.CopyStream(inputStream, serialized);
				this.ParseSerialized(serialized.GetText(), this.jws);
				this.CheckSignature(jws);
				this.WritePayload();
			}
			finally
			{
				CloseStreams();
			}
		}
		/// <summary>
		/// Same as DoVerify without CheckSignature: the payload is written whether or not the
		/// signature is valid, and header events still fire.
		/// </summary>
		private void DoParse()
		{
			this.OpenStreams();
			try
			{
				TextBuffer serialized = new TextBuffer();
				JoseHelpers.CopyStream(inputStream, serialized);
				this.ParseSerialized(serialized.GetText(), this.jws);
				this.WritePayload();
			}
			finally
			{
				CloseStreams();
			}
		}
		/// <summary>
		/// Passes the certificate and the header list to the Provider, then picks the signer by the
		/// Provider's algorithm family. For the none algorithm nothing is appended, so Secondary
		/// stays empty; an unknown family throws 206.
		/// </summary>
		private void ComputeSignature(KeyContainer container)
		{
			EcKeyParameters ecKey;
			ByteBuffer keyBytes;
			container.Provider.SetValidationTarget(this.certificate);
			container.Provider.SetParameters(this.headers);
			if (container.Provider.IsHmacAlgorithm())
			{
				if (this.keyBuffer.GetLength() <= 0)
				{
					throw new EdiException(203, "Key must be specified.");
				}
				keyBytes = new ByteBuffer();
				// The key is re-encoded per keyEncoding into a fresh buffer; keyBuffer itself
				// keeps the bytes as the caller gave them.
				JoseEncodingHelper.ReEncodeBuffer(keyBuffer, this.keyEncoding, keyBytes);
				SignHmac(keyBytes.ToArray(), container);
			}
			else if (container.Provider.IsEcdsaAlgorithm())
			{
				// Passing false demands a private key, so LoadEcKey already throws 205 for a
				// public-only key.
				ecKey = LoadEcKey(this.certificate, false);
				if (ecKey.IsPublicKeyOnly())
				{
					throw new EdiException(205, "Certificate must be specified.");
				}
				SignEcdsa(ecKey, container);
			}
			else if (container.Provider.IsRsaAlgorithm())
			{
				if (this.certificate == null || !this.certificate.HasPrivateKey())
				{
					throw new EdiException(205, "Certificate must be specified.");
				}
				SignRsa(this.certificate, container);
			}
			else if (container.Provider.IsNoneAlgorithm())
			{
			}
			else
			{
				throw new EdiException(206, "Unsupported JWS algorithm.");
			}
		}
		/// <summary>
		/// Runs the optional algorithm policy first, then checks the signature with the
		/// family-specific helper and throws 202 when it does not match; it returns normally only
		/// on success.
		/// </summary>
		private void CheckSignature(KeyContainer container)
		{
			int index;
			bool verified = false, rejected;
			StringList allowed;
			string[] names;
			ByteBuffer keyBytes;
			EcKeyParameters ecKey;
			// In strict mode the token's algorithm must equal requestedAlgorithm, or, when
			// AllowedSigningAlgorithms is non-empty, its name must appear in that comma-separated
			// list.
			if (strictValidation)
			{
				rejected = !(container.Provider.GetAlgorithmId() == requestedAlgorithm);
				// Example: requestedAlgorithm 0, token algorithm 3 and a list "A,B": the token
				// passes only if its algorithm name is exactly A or B; with an empty list it fails
				// with 202.
				if (rejected && this.allowedAlgorithms.GetLength() > 0)
				{
					allowed = new StringList();
					names = ByteConverter.Split(this.allowedAlgorithms.GetText(), ",");
					for (index = 0; index < names.Length; index++)
					{
						allowed.Add(names[index]);
					}
					rejected = (allowed.IndexOf(container.Provider.GetAlgorithmName()) < 0);
				}
				if (rejected)
				{
					throw new EdiException(202, "Failed to verify signature: invalid Algorithm.");
				}
			}
			if (container.Provider.IsHmacAlgorithm())
			{
				if (this.keyBuffer.GetLength() <= 0)
				{
					throw new EdiException(203, "Key must be specified.");
				}
				keyBytes = new ByteBuffer();
				JoseEncodingHelper.ReEncodeBuffer(this.keyBuffer, this.keyEncoding, keyBytes);
				verified = VerifyHmac(keyBytes.ToArray(), container);
			}
			else if (container.Provider.IsEcdsaAlgorithm())
			{
				// The certificate comes from SetCertificate or from an x5c header read by
				// ParseHeader; verification accepts a public-only EC key.
				if (!this.HasCertificate())
				{
					throw new EdiException(205, "Certificate (or SignerCert) must be specified.");
				}
				ecKey = LoadEcKey(this.certificate, true);
				verified = VerifyEcdsa(ecKey, container);
			}
			else if (container.Provider.IsRsaAlgorithm())
			{
				if (!this.HasCertificate())
				{
					throw new EdiException(205, "Certificate (or SignerCert) must be specified.");
				}
				verified = VerifyRsa(this.certificate, container);
			}
			else if (container.Provider.IsNoneAlgorithm())
			{
				// An unsigned token is accepted in strict mode only after the algorithm check
				// above passed it, and otherwise only when it matches the requested algorithm.
				verified = strictValidation || container.Provider.GetAlgorithmId() == requestedAlgorithm;
			}
			else
			{
				throw new EdiException(206, "Unsupported JWS algorithm.");
			}
			if (!verified)
			{
				throw new EdiException(202, "Failed to verify signature.");
			}
		}
		/// <summary>
		/// Builds the whole serialized text in memory and writes it in one call; payload and
		/// signature bytes go through DecodeBase64UrlBytes, the header through the Provider.
		/// </summary>
		private void WriteSerialized(KeyContainer container)
		{
            TextBuffer serialized = new TextBuffer();
            TextBuffer header, signature, payload;
            JsonWebKey writer, signatureWriter;
            // Type 0: header, payload and signature joined by dots, the same prefix that
            // BuildSigningInput signed.
            if (serializationType == 0)
            {

                container.Provider.WriteHeaderTo(serialized);
                serialized.AppendChar('.');
                JoseEncodingHelper.DecodeBase64UrlBytes(container.Primary.GetBytes(), 0, container.Primary.GetLength(), serialized);
                serialized.AppendChar('.');
                JoseEncodingHelper.DecodeBase64UrlBytes(container.Secondary.GetBytes(), 0, container.Secondary.GetLength(), serialized);
            }
            else if (serializationType == 2 || serializationType == 1)
            {

                // Types 1 and 2 are JSON objects with a payload member; type 1 nests protected and
                // signature in a one-element signatures array, type 2 puts them at the top level.
                header = new TextBuffer();
                signature = new TextBuffer();
                payload = new TextBuffer();
                container.Provider.WriteHeaderTo(header);
                JoseEncodingHelper.DecodeBase64UrlBytes(container.Secondary.GetBytes(), 0, container.Secondary.GetLength(), signature);
                JoseEncodingHelper.DecodeBase64UrlBytes(container.Primary.GetBytes(), 0, container.Primary.GetLength(), payload);
                writer = new JsonWebKey(null, new object());
                writer.StartObject();
                writer.PutValue("payload", payload.GetText(), 2);
                if (serializationType == 1)
                {
                    signatureWriter = new JsonWebKey(null, new object());
                    signatureWriter.StartArray();
                    signatureWriter.StartObject();
                    signatureWriter.PutValue("protected", header.GetText(), 2);
                    signatureWriter.PutValue("signature", signature.GetText(), 2);
                    signatureWriter.EndObject();
                    signatureWriter.EndArray();
                    writer.PutValue("signatures", signatureWriter.GetJson(), 6);
                }
                else
                {
                    writer.PutValue("protected", header.GetText(), 2);
                    writer.PutValue("signature", signature.GetText(), 2);
                }
                writer.EndObject();
                serialized.AppendText(writer.GetJson());
            }
            else
            {
                throw new EdiException(206, "JSON Serialization is not supported.");
            }
            try
            {
                outputStream.Write(serialized.GetBytes(), 0, serialized.GetLength());
            }
            catch (IOException e)
            {
                throw new EdiException(e, 208, "Error writing data.");
            }
        }
		private void ParseSerialized(string serialized, KeyContainer container)
		{
			StringList parts;
			bool hasSignature, hasSignatures, hasProtected;
			JsonWebKey parser;
			if (this.GetTextLength(serialized) <= 0)
			{
				throw new EdiException(201, "Invalid serialized JWS value.");
			}
			parts = new StringList();
			JoseHelpers.SplitInto(serialized, parts);
			// Two or three parts mean the dot-separated form; anything else is tried as JSON.
			if (parts.Count() == 2 || parts.Count() == 3)
			{
				// serializationType is overwritten with the detected form and Reset leaves it, so
				// a later Sign on this instance writes the same form.
				serializationType = 0;
				ParseHeader(parts.GetItem(0), container.Provider);
				container.Primary.Clear();
				JoseEncodingHelper.AppendCheckedBase64Url(parts.GetItem(1), container.Primary);
				if (parts.Count() == 3)
				{
					container.Secondary.Clear();
					JoseEncodingHelper.AppendCheckedBase64Url(parts.GetItem(2), container.Secondary);
				}
			}
			else
			{
				parser = new JsonWebKey(this, this);
				parser.Config("StringProcessingOptions=1");
				parser.SetBuildDom(true);
				parser.SetInputText(serialized);
				try
				{
					parser.Parse();
				}
				catch (EdiException )
				{
					throw new EdiException(201, "Invalid serialized JWS value.");
				}
				hasSignature = false;
				hasSignatures = false;
				hasSignature = parser.HasXPath("/json/signature");
				hasSignatures = parser.HasXPath("/json/signatures");
				if (hasSignature || hasSignatures)
				{
					// A top-level signature wins over a signatures array; for an array only the
					// first entry is read, and further signatures are ignored.
					serializationType = hasSignature ? 2 : 1;
					parser.SetXPath("/json/payload");
					container.Primary.Clear();
					JoseEncodingHelper.AppendBase64UrlEncoded(parser.GetXText(), container.Primary);
					parser.SetXPath(hasSignature ? "/json/signature" : "/json/signatures/[1]/signature");
					container.Secondary.Clear();
					JoseEncodingHelper.AppendBase64UrlEncoded(parser.GetXText(), container.Secondary);
					hasProtected = false;
					hasProtected = parser.HasXPath(hasSignature ? "/json/protected" : "/json/signatures/[1]/protected");
					// Without a protected header ParseHeader is skipped, so the Provider and
					// headers keep whatever state they held before.
					if (hasProtected)
					{
						ParseHeader(parser.GetXText(), container.Provider);
					}
				}
				else
				{
					throw new EdiException(206, "JSON deserialize is not supported.");
				}
			}
		}
		/// <summary>
		/// Rebuilds both the Provider header state and the headers list from a base64url header. It
		/// decodes and parses the JSON, walks the top-level members in order, and records and
		/// reports each one. Known names go to dedicated setters and unknown ones to AddParameter;
		/// NotifyResult fires once at the end.
		/// </summary>
		private void ParseHeader(string rawHeader, IJwsHeaderSink header)
		{
			TextBuffer decoded = new TextBuffer();
			// Parameters from a previous token or from AddHeader are discarded here.
			this.headers.Clear();
			header.Reset();
			header.SetRawHeader(rawHeader);
			JoseEncodingHelper.AppendCheckedBase64Url(rawHeader, decoded);
			int position = 1;
			TextBuffer path = new TextBuffer();
			bool found;
			JsonWebKey parser = new JsonWebKey(null, new object());
			parser.SetInputText(decoded.GetText());
			parser.SetBuildDom(true);
			parser.SetNodeMode(3);
			parser.SetRelaxedParsing(true);
			parser.Parse();
			// The first member is addressed absolutely; after it, a relative path such as ../[2]
			// steps to the next sibling, and the loop stops at the first missing position.
			path.SetText("/json/[1]");
			for (found = parser.HasXPath(path.GetText()); found; found = parser.HasXPath(path.GetText()))
			{
				TextBuffer name = new TextBuffer();
				name.SetText(parser.GetElementName());
				string value = parser.GetXText();
				int valueType = parser.GetElementType();
				JoseHeaderBase.AddHeaderParameter(this.headers, name.GetText(), value, valueType);
				// Every member is stored and reported before it is interpreted, so an unsupported
				// alg is still seen by the listener before the throw.
				this.NotifyParameter(name.GetText(), value, valueType);
				TextBuffer message;
				StringList pemLines;
				string firstCert;
				if (name.TextEquals("alg"))
				{
					header.SetAlgorithmName(value);
					if (header.IsUnsupportedAlgorithm())
					{
						message = new TextBuffer();
						message.AppendText("Unsupported algorithm ");
						message.AppendText(value);
						throw new EdiException(206, message.GetText());
					}
				}
				else if (name.TextEquals("cty"))
				{
					((JoseHeaderBase)(header)).SetContentType(value);
				}
				else if (name.TextEquals("crit"))
				{
					((JoseHeaderBase)(header)).SetCritical(value);
				}
				else if (name.TextEquals("jwk"))
				{
					header.SetJwk(value);
				}
				else if (name.TextEquals("jku"))
				{
					header.SetJwkSetUrl(value);
				}
				else if (name.TextEquals("kid"))
				{
					header.SetKeyId(value);
				}
				else if (name.TextEquals("typ"))
				{
					header.SetTokenType(value);
				}
				else if (name.TextEquals("x5c"))
				{
					// Chain validation uses the ValidateCertChain and SSLSecurityFlags settings
					// before the chain is stored.
					header.ValidateChain(parser, this.validateCertChain, securityFlags);
					header.SetX5Chain(value);
					pemLines = header.GetPemLines();
					firstCert = pemLines.GetItem(0);
					if (this.GetTextLength(firstCert) > 0)
					{
						// The first certificate of the chain replaces any certificate set earlier
						// and becomes the verification key for ECDSA and RSA.
						this.certificate = new KeyMaterial(7, firstCert, "", "*");
					}
				}
				else if (name.TextEquals("x5t"))
				{
					header.SetX5Thumbprint(value);
				}
				else if (name.TextEquals("x5t#S256"))
				{
					header.SetX5ThumbprintSha256(value);
				}
				else if (name.TextEquals("x5u"))
				{
					header.SetX5Url(value);
				}
				else
				{
					header.AddParameter(name.GetText(), value, valueType);
				}
				position++;
				path.SetText("../[");
				path.AppendNumber(position);
				path.AppendChar(']');
			}
			this.NotifyResult(header.GetKeyId(), header.GetAlgorithmName());
		}
		/// <summary>
		/// Writes the raw payload bytes from Primary; an IOException becomes error 208.
		/// </summary>
		private void WritePayload()
		{
			try
			{
				outputStream.Write(this.jws.Primary.GetBytes(), 0, this.jws.Primary.GetLength());
			}
			catch (IOException e)
			{
				throw new EdiException(e, 208, "Error writing data.");
			}
		}
		private bool HasCertificate()
		{
			var result = !(certificate == null);
			return result;
		}
		/// <summary>
		/// Signing input shared by every sign and verify helper: header text, a dot, then the
		/// payload through DecodeBase64UrlBytes.
		/// </summary>
		private static void BuildSigningInput(KeyContainer container, TextBuffer output)
		{
			container.Provider.WriteHeaderTo(output);
			output.AppendChar('.');
			JoseEncodingHelper.DecodeBase64UrlBytes(container.Primary.GetBytes(), 0, container.Primary.GetLength(), output);
		}
		/// <summary>
		/// The digest setting is chosen by algorithm id: 0 uses 13, 1 uses 14 and every other id
		/// uses 15. Output encoding is turned off so the raw MAC bytes can be appended or compared
		/// directly.
		/// </summary>
		private static byte[] ComputeHmac(KeyContainer container, byte[] key)
		{
			int algorithm;
			TextBuffer signingInput = new TextBuffer();
			DigestEngine digest;
			byte[] hash;
			BuildSigningInput(container, signingInput);
			algorithm = container.Provider.GetAlgorithmId();
			digest = new DigestEngine(null, new object());
			if (algorithm == 0)
			{
				digest.SetAlgorithm(13);
			}
			else if (algorithm == 1)
			{
				digest.SetAlgorithm(14);
			}
			else
			{
				digest.SetAlgorithm(15);
			}
			digest.SetEncodeOutput(false);
			digest.SetHmacKey(key);
			hash = digest.ComputeHash(signingInput.GetBytes(), true);
			return hash;
		}
		/// <summary>
		/// Enforces a minimum key size of 256 bits for id 0, 384 for id 1 and 512 for any other id,
		/// then appends the MAC to Secondary.
		/// </summary>
		private static void SignHmac(byte[] key, KeyContainer container)
		{
			int algorithm;
			int minimumBits;
			TextBuffer message;
			byte[] hash;
			algorithm = container.Provider.GetAlgorithmId();
			if (algorithm == 0)
			{
				minimumBits = 256;
			}
			else if (algorithm == 1)
			{
				minimumBits = 256 + 128;
			}
			else
			{
				minimumBits = 256 + 256;
			}
			// Compared in bytes: id 1 needs 384 / 8 = 48 bytes, so a 40-byte key fails with 204
			// and the text "at least 384 bits".
			if (key.Length < minimumBits / 8)
			{
				message = new TextBuffer();
				message.AppendText("The Key length must be at least ");
				message.AppendNumber(minimumBits);
				message.AppendText(" bits.");
				throw new EdiException(204, message.GetText());
			}
			hash = ComputeHmac(container, key);
			container.Secondary.AppendBytes(hash);
		}
		/// <summary>
		/// Fails without computing anything when MatchesExpectedHashes is false; otherwise
		/// recomputes the MAC over the parsed header and payload and compares it byte for byte with
		/// Secondary. No minimum key size is checked here.
		/// </summary>
		private static bool VerifyHmac(byte[] key, KeyContainer container)
		{
			byte[] hash;
			bool valid;
			if (container.Provider.MatchesExpectedHashes() == false)
			{
				valid = false;
			}
			else
			{
				hash = ComputeHmac(container, key);
				valid = container.Secondary.BytesEqual(hash);
			}
			return valid;
		}
		/// <summary>
		/// Ids 3, 4 and 5 select hash settings 2, 3 and 4 without PSS, and ids 9, 10 and 11 the
		/// same hashes with PSS; anything else throws 206.
		/// </summary>
		private static void ConfigureRsa(CryptoCore signer, int algorithm)
		{
			signer.SetEncodeOutput(false);
			if (algorithm == 3)
			{
				signer.SetUsePss(false);
				signer.SetHashAlgorithm(2);
			}
			else if (algorithm == 4)
			{
				signer.SetUsePss(false);
				signer.SetHashAlgorithm(3);
			}
			else if (algorithm == 5)
			{
				signer.SetUsePss(false);
				signer.SetHashAlgorithm(4);
			}
			else if (algorithm == 9)
			{
				signer.SetUsePss(true);
				signer.SetHashAlgorithm(2);
			}
			else if (algorithm == 10)
			{
				signer.SetUsePss(true);
				signer.SetHashAlgorithm(3);
			}
			else if (algorithm == 11)
			{
				signer.SetUsePss(true);
				signer.SetHashAlgorithm(4);
			}
			else
			{
				throw new EdiException(206, "Unsupported Algorithm. Should not happen.");
			}
		}
		private static void SignRsa(KeyMaterial cert, KeyContainer container)
		{
			TextBuffer signingInput = new TextBuffer();
			CryptoCore signer;
			BuildSigningInput(container, signingInput);
			signer = new CryptoCore(null, new object());
			signer.SetSigningCertificate(cert);
			ConfigureRsa(signer, container.Provider.GetAlgorithmId());
			signer.SetInputData(signingInput.GetBytes());
			signer.Sign();
			container.Secondary.AppendBytes(signer.GetSignature());
		}
		/// <summary>
		/// Uses the same MatchesExpectedHashes gate as VerifyHmac, then verifies the rebuilt
		/// signing input against Secondary with the certificate's public key.
		/// </summary>
		private static bool VerifyRsa(KeyMaterial cert, KeyContainer container)
		{
			TextBuffer signingInput;
			CryptoCore verifier;
			bool valid;
			if (container.Provider.MatchesExpectedHashes() == false)
			{
				valid = false;
			}
			else
			{
				signingInput = new TextBuffer();
				BuildSigningInput(container, signingInput);
				verifier = new CryptoCore(null, new object());
				verifier.SetVerifyCertificate(cert);
				ConfigureRsa(verifier, container.Provider.GetAlgorithmId());
				verifier.SetInputData(signingInput.GetBytes());
				verifier.SetSignature(container.Secondary.GetBytes());
				valid = verifier.Verify();
			}
			return valid;
		}
		/// <summary>
		/// Wraps any EdiException from loading into 205; signing passes false and so requires a
		/// private key, while verification passes true and accepts a public-only key.
		/// </summary>
		private static EcKeyParameters LoadEcKey(KeyMaterial cert, bool forVerification)
		{
			EcKeyParameters key = null;
			try
			{
				key = JoseHelpers.LoadCertificateChain(cert);
			}
			catch (EdiException )
			{
				throw new EdiException(205, "Missing or invalid certificate.");
			}
			EcKeyParameters result;
			if (!forVerification && key.IsPublicKeyOnly())
			{
				throw new EdiException(205, "Certificate must have private key.");
			}
			result = key;
			return result;
		}
		/// <summary>
		/// Ids 6, 7 and 8 select hash settings 2, 3 and 4, and id 12 also selects 2; anything else
		/// throws 206.
		/// </summary>
		private static void ConfigureEcdsa(CertificateFactory signer, int algorithm)
		{
			signer.SetEncodeOutput(false);
			if (algorithm == 6)
			{
				signer.SetHashAlgorithm(2);
			}
			else if (algorithm == 7)
			{
				signer.SetHashAlgorithm(3);
			}
			else if (algorithm == 8)
			{
				signer.SetHashAlgorithm(4);
			}
			else if (algorithm == 12)
			{
				signer.SetHashAlgorithm(2);
			}
			else
			{
				throw new EdiException(206, "Unsupported Algorithm. Should not happen.");
			}
		}
		private static void SignEcdsa(EcKeyParameters key, KeyContainer container)
		{
			TextBuffer signingInput = new TextBuffer();
			CertificateFactory signer;
			BuildSigningInput(container, signingInput);
			signer = new CertificateFactory(null, new object());
			ConfigureEcdsa(signer, container.Provider.GetAlgorithmId());
			signer.SetSigningKey(key);
			signer.SetInputData(signingInput.GetBytes());
			signer.Sign();
			container.Secondary.AppendBytes(signer.GetSignature());
		}
		/// <summary>
		/// Gated on MatchesExpectedHashes like the other verifiers; a false result there skips the
		/// cryptographic check.
		/// </summary>
		private static bool VerifyEcdsa(EcKeyParameters key, KeyContainer container)
		{
			TextBuffer signingInput;
			CertificateFactory verifier;
			bool valid;
			if (container.Provider.MatchesExpectedHashes() == false)
			{
				valid = false;
			}
			else
			{
				signingInput = new TextBuffer();
				BuildSigningInput(container, signingInput);
				verifier = new CertificateFactory(null, new object());
				ConfigureEcdsa(verifier, container.Provider.GetAlgorithmId());
				verifier.SetVerifyKey(key);
				verifier.SetInputData(signingInput.GetBytes());
				verifier.SetSignature(container.Secondary.GetBytes());
				valid = verifier.Verify();
			}
			return valid;
		}
		/// <summary>
		/// Forwards only when the constructor's listener implements JwsEventHandler; otherwise
		/// errors are dropped. Subclasses override these to route them elsewhere.
		/// </summary>
		public override void ReportError(int code, string description)
		{
			if (EventListener != null)
			{
				EventListener.OnError(code, description);
			}
		}
		public virtual void NotifyResult(string keyId, string algorithm)
		{
			if (EventListener != null)
			{
				EventListener.OnSignatureInfo(keyId, algorithm);
			}
		}
		/// <summary>
		/// Called by ParseHeader once per header member, before the member is interpreted.
		/// </summary>
		public virtual void NotifyParameter(string name, string value, int valueType)
		{
			if (EventListener != null)
			{
				EventListener.OnHeaderParam(name, value, valueType);
			}
		}
	}
}
