/*
 * Decrypts a CMS enveloped message that arrives in chunks, possibly PEM or Base64 wrapped, and
 * passes the plaintext to an ISecureMimeHost through wG. ProcessInput strips any PEM or Base64
 * layer, then feeds the bytes to a ContentInfoDecoder that was given this instance as its sink.
 * Ciphertext arrives in WriteDecrypted, whose first call runs Init: Init picks the recipient info
 * that matches a configured certificate, unwraps the content key with RSA, and builds the
 * symmetric decryptor. CBC and RC4 content is decrypted as it streams in, always holding back one
 * tail block, while AES-GCM content is buffered whole. Finish must be called last; it flushes
 * pending input, checks that the decoder has completed, and emits the final block.
 */
namespace DataProvider
{
	using System;
	using System.Collections;
	using System.Security.Cryptography;

	/// <summary>
	/// Smime Decryptor
	/// </summary>
	internal sealed class CmsDecryptor : OutputSink
	{
		private const string OidData = "1.2.840.113549.1.7.1";
		private const string OidDesEde3Cbc = "1.2.840.113549.3.7";
		private const string OidRc2Cbc = "1.2.840.113549.3.2";
		private const string OidRc4 = "1.2.840.113549.3.4";
		private const string OidDesCbc = "1.3.14.3.2.7";
		private const string OidAes128Cbc = "2.16.840.1.101.3.4.1.2";
		private const string OidAes192Cbc = "2.16.840.1.101.3.4.1.22";
		private const string OidAes256Cbc = "2.16.840.1.101.3.4.1.42";
		private const string OidAes128Gcm = "2.16.840.1.101.3.4.1.6";
		private const string OidAes192Gcm = "2.16.840.1.101.3.4.1.26";
		private const string OidAes256Gcm = "2.16.840.1.101.3.4.1.46";
		private const string OidRsaEncryption = "1.2.840.113549.1.1.1";
		private const string OidRsaesOaep = "1.2.840.113549.1.1.7";

		/// <summary>
		/// Content-encryption OID read from the message; it stays null until Init runs.
		/// </summary>
		private string m_encAlgorithm;
		private string m_certRO;
		private string m_keyAlgorithm;
		private LogSinkBase m_sink;
		private Logger m_logToFile;
		/// <summary>
		/// Candidate recipient certificates. The constructor puts one entry in it and AddRecipient
		/// appends more.
		/// </summary>
		private ItemList m_recipientCollection = new ItemList();
		private ISecureMimeHost m_output = null;
		private ContentInfoDecoder m_envData = null;
		private ICryptoTransform m_decryptor = null;
		/// <summary>
		/// Maps X.509 name attribute OIDs to their short labels. The constructor fills it.
		/// </summary>
		protected internal Hashtable OidNames = new Hashtable();
		/// <summary>
		/// Number of valid bytes in m_outputBuffer. These are the held-back tail that is not yet
		/// decrypted.
		/// </summary>
		private int m_inBufferPos = 0;
		/// <summary>
		/// Holds at most one input block of ciphertext that is kept back for TransformFinalBlock in
		/// Finish. Init sizes it to the decryptor's InputBlockSize.
		/// </summary>
		private byte[] m_outputBuffer = null;
		/// <summary>
		/// Bytes passed to the CMS decoder that it has not consumed yet. They are prepended to the
		/// next chunk.
		/// </summary>
		private byte[] m_inputBuffer = new byte[0];
		private int m_bufferSize = 0;
		/// <summary>
		/// 64 KiB staging area for non-GCM ciphertext, so Decrypt runs on large batches rather than
		/// on every chunk.
		/// </summary>
		private byte[] m_toDecryptBuffer = new byte[64 * 1024];
		/// <summary>
		/// True while the input has not yet been checked for Base64 text.
		/// </summary>
		private bool m_useBase64 = true;
		/// <summary>
		/// Collects the first input bytes for the Base64 check. It becomes null once the check has
		/// run.
		/// </summary>
		private ByteBuffer m_base64Stream = new ByteBuffer();
		private Base64Decoder m_b64Dcoder = null;
		private PemBlockReader m_pemReader = new PemBlockReader();
		private string m_certRC = "";
		/// <summary>
		/// Defaults to true, so a failed PKCS#1 v1.5 key unwrap falls back to a generated key
		/// unless SetAllowRandomKey(false) is called.
		/// </summary>
		private bool m_allowRandomKey = true;
		private bool m_randomKeyUsed = false;
		private bool m_requireOaep = false;
		private ByteBuffer m_workBuffer = new ByteBuffer();
		private int m_keyLen = 0;
		/// <summary>
		/// True when the decryptor is an IEncryptor (the GCM path). All ciphertext is then buffered
		/// and handled in Finish.
		/// </summary>
		private bool m_Decrypt1stPass = false;
		private ByteBuffer m_AesGcmTagBuff = null;

		// constructors

		internal CmsDecryptor(LogSinkBase sink, ISecureMimeHost output, CertStoreSettings digitalID, string certRO, string certRC)
		{
			// Validation runs only after the fields and the OID table are set. A null or rejected
			// digitalID throws 10222.
			m_sink = sink;
			m_output = output;
			m_recipientCollection.Clear();
			m_recipientCollection.Add(digitalID);
			m_envData = new ContentInfoDecoder(this);
			m_certRO = certRO;
			m_certRC = certRC;
			m_allowRandomKey = true;
			m_randomKeyUsed = false;

			// add recognized X509Name OIDs
			SystemUtils.SyncSet(OidNames, "1.2.840.113549.1.9.1", "E");
			SystemUtils.SyncSet(OidNames, "2.5.4.3", "CN");
			SystemUtils.SyncSet(OidNames, "2.5.4.6", "C");
			SystemUtils.SyncSet(OidNames, "2.5.4.7", "L");
			SystemUtils.SyncSet(OidNames, "2.5.4.8", "S");
			SystemUtils.SyncSet(OidNames, "2.5.4.9", "STREET");
			SystemUtils.SyncSet(OidNames, "2.5.4.10", "O");
			SystemUtils.SyncSet(OidNames, "2.5.4.11", "OU");
			SystemUtils.SyncSet(OidNames, "2.5.4.12", "T");
			SystemUtils.SyncSet(OidNames, "2.5.4.17", "PostalCode");

			// need at least one certificate, else fail
			bool ok = (digitalID != null) && digitalID.XE();

			if (!ok)
			{
				throw new ArchiveException(10222, "No digital id was specified.");
			}

			string serialNumber = digitalID.Xn();

			// A recipient can be identified by certRO, by certRC, or by the serialNumber value of
			// digitalID. Construction fails with 10201 only when all three are empty.
			if (certRO == null || certRO.Length == 0)
			{
				if (certRC == null || certRC.Length == 0)
				{
					ok = (serialNumber != null && serialNumber.Length != 0);
				}
				else
				{
					ok = true;
				}
			}
			else
			{
				ok = true;
			}

			if (!ok)
			{
				throw new ArchiveException(10201, "No recipient info could be matched with this certificate.  Please select another certificate or set the RecipientCert configuration.");
			}

			return;
		}

		/// <summary>
		/// Appends a candidate that Init searches by issuer/serial or subject key id. It must be
		/// called before the first WriteDecrypted, because Init runs only once.
		/// </summary>
		public void AddRecipient(CertStoreSettings digitalID)
		{
			m_recipientCollection.Add(digitalID);
			return;
		}

		/// <summary>
		/// Returns null until Init has read the algorithm OID.
		/// </summary>
		public string GetContentAlgorithm()
		{
			string retVal = m_encAlgorithm;
			return retVal;
		}

		/// <summary>
		/// Set in Init from the recipient info's key-encryption OID.
		/// </summary>
		public string GetKeyAlgorithm()
		{
			string retVal = m_keyAlgorithm;
			return retVal;
		}

		/// <summary>
		/// Also clears the random-key flag. It only has an effect if called before Init.
		/// </summary>
		public void SetAllowRandomKey(bool allowRandomKey)
		{
			m_allowRandomKey = allowRandomKey;
			m_randomKeyUsed = false;
			return;
		}

		/// <summary>
		/// True after Init substituted a generated content key because the RSA unwrap failed.
		/// Finish then suppresses the final-block error.
		/// </summary>
		public bool IsRandomKeyUsed()
		{
			bool retVal = m_randomKeyUsed;
			return retVal;
		}

		/// <summary>
		/// When true, Init rejects recipient infos that use plain rsaEncryption rather than
		/// RSAES-OAEP.
		/// </summary>
		public void SetRequireOaep(bool requireOaep)
		{
			m_requireOaep = requireOaep;
			return;
		}

		public void SetLogger(Logger logToFile)
		{
			m_logToFile = logToFile;
			return;
		}

		/// <summary>
		/// Bit length of the unwrapped content key, for example 32 bytes gives 256. It is 0 until
		/// Init succeeds.
		/// </summary>
		public int GetKeyBitLength()
		{
			int retVal = this.m_keyLen;
			return retVal;
		}

		/// <summary>
		/// Returns how many bytes the CMS decoder consumed from the combined leftover and new data.
		/// It is not the count of caller bytes used, and it is 0 while input is still being
		/// collected for format detection.
		/// </summary>
		public int ProcessInput(byte[] buffer, int offset, int count)
		{
			// A Feed that returns true replaces the chunk with the PEM reader's output. Once a
			// complete PEM block is found, a Base64 decoder is forced and the text check is
			// skipped.
			if (m_pemReader.Feed(buffer, offset, count))
			{
				buffer = m_pemReader.GetOutput();
				offset = m_pemReader.GetOffset();
				count  = m_pemReader.GetLength();

				if (count == 0)
				{
					return 0;
				}

				if (m_pemReader.IsComplete())
				{
					Log(m_logToFile, 1, "INFO", "Input message PEM encoded");
				}
				if ((m_b64Dcoder == null) && (m_pemReader.IsComplete()))
				{
					m_useBase64 = false;
					m_b64Dcoder = new Base64Decoder();
				}
			}

			if (m_useBase64)
			{
				// Up to 512 bytes are collected before IsTextSample checks them. For example,
				// three 200-byte chunks return 0, 0, and then the check runs on all 600 bytes.
				// Finish flushes a shorter tail.
				if (m_base64Stream != null)
				{
					m_base64Stream.AppendRange(buffer, offset, offset + count);
					if (m_base64Stream.Length() < 512)
					{
						return 0;
					}
					buffer = m_base64Stream.ToArray();
					offset = 0;
					count = buffer.Length;
					m_base64Stream = null;
				}
				if (SecureMimeDecoder.IsTextSample(buffer, offset, count))
				{
					Log(m_logToFile, 1, "INFO", "Input message Base64 encoded");
					m_b64Dcoder = new Base64Decoder();
				}
				// Detection happens only once: binary input that fails the text test is never
				// decoded as Base64 later.
				m_useBase64 = false;
			}

			if (m_b64Dcoder != null)
			{
				buffer = m_b64Dcoder.Decode(buffer, offset, count);
				offset = 0;
				count = buffer.Length;
			}

			// Leftover bytes come first so the decoder sees a contiguous stream. Example: 10 left
			// over plus 100 new gives 110 bytes; if Gu consumes 90, the remaining 20 become the
			// next leftover.
			byte[] toDecrypt = new byte[m_inputBuffer.Length + count];
			Array.Copy(m_inputBuffer, 0, toDecrypt, 0, m_inputBuffer.Length);
			Array.Copy(buffer, offset, toDecrypt, m_inputBuffer.Length, count);
			int decrypted = m_envData.Gu(toDecrypt, 0);
			m_inputBuffer = new byte[toDecrypt.Length - decrypted];
			Array.Copy(toDecrypt, decrypted, m_inputBuffer, 0, toDecrypt.Length - decrypted);
			return decrypted;
		}


		/// <summary>
		/// Receives content ciphertext chunks. The first call builds the decryptor through Init,
		/// which needs the decoder to have already parsed the recipient infos and algorithm.
		/// </summary>
		public void WriteDecrypted(byte[] buffer, int offset, int count)
		{
			if (m_decryptor == null)
			{
				Init();
				m_Decrypt1stPass = (m_decryptor is IEncryptor);
				if (m_Decrypt1stPass)
				{
					m_AesGcmTagBuff = new ByteBuffer();
				}
			}

			if (m_Decrypt1stPass)
			{
				// AES-GCM requires the decryptor to process the tag after the encrypted content
				// therefore, all of the encrypted content must be buffered before calling TransformFinalBlock()
				WriteAesGcmTag(buffer, offset, count);
				return;
			}

			// When the staged bytes plus the new chunk would reach 64 KiB, both are decrypted
			// together. Example: 60000 staged plus 8000 new gives 68000, which is at least 65536,
			// so one 68000-byte array goes to Decrypt and the stage is emptied.
			if ((m_bufferSize + count) >= m_toDecryptBuffer.Length)
			{
				byte[] newBuffer = new byte[m_bufferSize + count];
				System.Array.Copy(m_toDecryptBuffer, 0, newBuffer, 0, m_bufferSize);
				System.Array.Copy(buffer, offset, newBuffer, m_bufferSize, count);
				Decrypt(newBuffer, 0, newBuffer.Length);
				m_bufferSize = 0;
			}
			else
			{
				System.Array.Copy(buffer, offset, m_toDecryptBuffer, m_bufferSize, count);
				m_bufferSize += count;
			}
			return;
		}

		/// <summary>
		/// Collects all GCM ciphertext, which is decrypted in one TransformFinalBlock call in
		/// DecryptAesGcmTag.
		/// </summary>
		private void WriteAesGcmTag(byte[] buffer, int offset, int count)
		{
			m_AesGcmTagBuff.AppendRange(buffer, offset, offset + count);
		}

		/// <summary>
		/// Runs from Finish on the GCM path. The IV and the assembled byte string are given to the
		/// native cipher through DG first, and then the buffered ciphertext is decrypted and
		/// written out as the final output.
		/// </summary>
		private void DecryptAesGcmTag()
		{
			ExtendedSignedDataBody encData = (ExtendedSignedDataBody)m_envData.ContentField.k;
			byte[] iv = ((GcmAlgorithmParams)((SignedDataBody)encData).SignedContentField.i.I).R.fsj;
			byte[] encryptedData = encData.SignerAttributesField.fsj;
			ByteBuffer toBeDecrypted = new ByteBuffer();
			// When SignedAttributesField.K is present, it and that field's fsj bytes are joined.
			// Two zero bytes are appended when K is two bytes whose second byte is 128, and a
			// leading byte 161 is overwritten with 49.
			if (encData.SignedAttributesField.K != null)
			{
				byte[] tagAlgParams = encData.SignedAttributesField.K;
				toBeDecrypted.Append(tagAlgParams);
				toBeDecrypted.Append(encData.SignedAttributesField.fsj);

				if (tagAlgParams.Length == 2 && tagAlgParams[1] == 128)
				{
					toBeDecrypted.Append(new byte[2]);
				}

				if (toBeDecrypted.ByteAt(0) == 161)
				{
					toBeDecrypted.RawBuffer()[0] = 49;
				}
			}
			try
			{
				// The cast must match the concrete cipher type that Init created through Dt, and
				// ByteConstants.ekf selects which type is used. The last argument is a bit length,
				// for example 16 bytes becomes 128.
				if (ByteConstants.ekf)
				{
					((GcmNativeApi.GcmNativeCipher)m_decryptor).DG(iv, toBeDecrypted.ToArray(), encryptedData, encryptedData.Length * 8);
				}
				else
				{
					((AeadNativeApi.AeadNativeCipher)m_decryptor).DG(iv, toBeDecrypted.ToArray(), encryptedData, encryptedData.Length * 8);
				}
			}
			catch (Exception ex)
			{
				// implies encData was modified
				throw new ArchiveException(10284, "Failed to decrypt AES-GCM encrypted data: " + ArchiveException.A(ex));
			}

			byte[] decryptedCipherContent = ByteConstants.DefaultKey;
			try
			{
				decryptedCipherContent = m_decryptor.TransformFinalBlock(m_AesGcmTagBuff.RawBuffer(), 0, m_AesGcmTagBuff.Length());
			}
			catch (Exception ex)
			{
				// We no longer expect this to throw an exception since we have already authenticated the inputs
				throw new SmimeException(10220, "Unknown AES-GCM crypto error: " + ArchiveException.A(ex));
			}

			// The true flag marks this as the last write. GCM plaintext is only released after the
			// DG step has not thrown.
			m_output.wG(decryptedCipherContent, 0, decryptedCipherContent.Length, true);
			return;
		}

		/// <summary>
		/// checks whether the issuer of the recipient info matches the given issuer
		/// </summary>
		static bool MatchByIssuer(string convertedIssuer, DigestAlgorithmSet issuerAndSerial)
		{
			string convertedIssuerFromMessage = CertificateChainValidator2.NormalizeDn(CertificateChainValidator2.m(issuerAndSerial.s.Q));
			string normalizedIssuer           = CertificateChainValidator2.NormalizeDn(convertedIssuer);
			// string.Equals is ordinal and case-sensitive, so the two DNs must be identical after
			// NormalizeDn.
			bool retVal = convertedIssuerFromMessage.Equals(normalizedIssuer);
			return retVal;
		}

		/// <summary>
		/// Resolves which recipient info belongs to us, unwraps the content key with RSA, and
		/// creates m_decryptor and m_outputBuffer. Every failure inside is rethrown as
		/// SmimeException 10192 with the inner message, plus the inner code when there is one.
		/// </summary>
		private void Init()
		{
			Log(m_logToFile, 1, "DECRYPT", "Initializing decryptor");

			string matchedIssuer = "";
			byte[] matchedSerialNumberBytes = null;
			byte[] matchedSubjectKeyIdBytes = null;

			CertStoreSettings tempDigitalID = null;

			try
			{
				// specific recipient info is specified via config values
				if (m_certRO != null && m_certRO.Length > 0)
				{
					// Configured certificates take priority: certRO is used first, then certRC.
					// Either one supplies the issuer, serial bytes and subject key id used for
					// direct matching below.
					tempDigitalID = new CertStoreSettings(7, m_certRO, "", "*");
					matchedIssuer = tempDigitalID.XW();
					matchedSerialNumberBytes = StringHelper.rS(tempDigitalID.Xn());
					matchedSubjectKeyIdBytes = tempDigitalID.Ro();
				}
				else if (m_certRC != null && m_certRC.Length > 0)
				{
					tempDigitalID = new CertStoreSettings(6, m_certRC, "", "*");
					matchedIssuer            = tempDigitalID.XW();
					matchedSerialNumberBytes = StringHelper.rS(tempDigitalID.Xn());
					matchedSubjectKeyIdBytes = tempDigitalID.Ro();
				}
				else // otherwise, inspect the stored recipients to determine if we can match an issuer/serial number/SubjectKeyId
				{
					// Without configuration, Init fails only when no stored recipient has a serial
					// value and none has a subject key id. Each flag turns false at the first
					// entry that has the value and is never rechecked after that.
					bool noSerialNumber = true;
					bool noSubjectKeyId = true;
					for (int n = 0; n < m_recipientCollection.Count; n++)
					{
						tempDigitalID = (CertStoreSettings)m_recipientCollection[n];
						if (noSerialNumber)
						{
							noSerialNumber = StringHelper.yC(tempDigitalID.Xn());
						}
						if (noSubjectKeyId)
						{
							noSubjectKeyId = tempDigitalID.Ro() == null || tempDigitalID.Ro().Length == 0;
						}
					}

					if (noSerialNumber && noSubjectKeyId)
					{
						throw new ArchiveException(10201, "No recipient info could be matched with this certificate.  Please select another certificate or set the RecipientCert configuration.");
					}
				}

				// Everything below reads the recipient infos and the content algorithm from this
				// body, so any other content type is rejected.
				if (!(m_envData.ContentField.k is SignedDataBody))
				{
					throw new ArchiveException(10193, "Data is not encrypted data!");
				}

				SignedDataBody encData = (SignedDataBody)m_envData.ContentField.k;
				CmsDecryptor.LogRecipients(m_logToFile, encData, "DECRYPT");

				// embedded algorithm ID is in the form of an OID
				if (!encData.SignedContentField.G.fsl.Equals(OidData)) // id-data
				{
					throw new ArchiveException(10193, "Unrecognized encrypted content type.");
				}

				// Only the listed DES, 3DES, RC2, RC4, AES-CBC and AES-GCM OIDs are accepted.
				m_encAlgorithm = encData.SignedContentField.i.S.fsl;
				if (!(m_encAlgorithm.Equals(OidDesEde3Cbc)
					|| m_encAlgorithm.Equals(OidRc2Cbc)
					|| m_encAlgorithm.Equals(OidRc4)
					|| m_encAlgorithm.Equals(OidDesCbc)
					|| m_encAlgorithm.Equals(OidAes128Cbc)
					|| m_encAlgorithm.Equals(OidAes192Cbc)
					|| m_encAlgorithm.Equals(OidAes256Cbc)
					|| m_encAlgorithm.Equals(OidAes128Gcm)
					|| m_encAlgorithm.Equals(OidAes192Gcm)
					|| m_encAlgorithm.Equals(OidAes256Gcm)
					)
				   )
				{
					throw new ArchiveException(10194, "Unrecognized encryption algorithm.");
				}

				BerNode asnObj = encData.SignedContentField.i.I;

				byte[] iv = null;
				int ivLength = 0;

				// CBC ciphers take the raw octets of the parameters as the IV. GCM reads it from
				// GcmAlgorithmParams, and RC2 parses its parameter structure. RC4 leaves iv null.
				if (m_encAlgorithm.Equals(OidDesEde3Cbc)
					|| m_encAlgorithm.Equals(OidDesCbc)
					|| m_encAlgorithm.Equals(OidAes128Cbc)
					|| m_encAlgorithm.Equals(OidAes192Cbc)
					|| m_encAlgorithm.Equals(OidAes256Cbc)
				   )
				{
					iv = asnObj.fsj;
				}
				else if (m_encAlgorithm.Equals(OidAes128Gcm)
					|| m_encAlgorithm.Equals(OidAes192Gcm)
					|| m_encAlgorithm.Equals(OidAes256Gcm)
					)
				{
					GcmAlgorithmParams asn1ObjGcmCoParms = (GcmAlgorithmParams)asnObj;
					iv = asn1ObjGcmCoParms.R.fsj;
				}
				else if (m_encAlgorithm.Equals(OidRc2Cbc))
				{
					byte[] enc = asnObj.r();
					ParameterSizeInfo rc2Params = new ParameterSizeInfo();
					rc2Params.F(enc);
					iv = rc2Params.B.fsj;
					ivLength = rc2Params.q();
				}

				// AES-CBC needs a 16-byte IV and GCM a 12-byte IV. Every other non-RC4, non-AES
				// cipher needs 8 bytes. RC4 is exempt through short-circuiting, so its null iv is
				// never dereferenced.
				if ((m_encAlgorithm.Equals(OidAes128Cbc)
					|| m_encAlgorithm.Equals(OidAes192Cbc)
					|| m_encAlgorithm.Equals(OidAes256Cbc)
					)
					&& iv.Length != 16)
				{
					throw new ArchiveException(10192, "Length of initialization vector must be 16.");
				}

				if ((m_encAlgorithm.Equals(OidAes128Gcm)
					|| m_encAlgorithm.Equals(OidAes192Gcm)
					|| m_encAlgorithm.Equals(OidAes256Gcm)
					)
					&& iv.Length != 12)
				{
					throw new ArchiveException(10192, "Length of initialization vector for AES-GCM must be 12.");
				}

				if (!(m_encAlgorithm.Equals(OidRc4)
					|| m_encAlgorithm.StartsWith("2.16.840.1.101.3.4.1", StringComparison.Ordinal) // AES
					|| iv.Length == 8))
				{
					throw new ArchiveException(10192, "Length of initialization vector must be 8.");
				}

				// An envelope with no recipient infos cannot supply a key, so it fails before the
				// search.
				if (encData.EncapsulatedContentField.I() == 0)
				{
					throw new ArchiveException(10192, "No RecipientInfos specified!");
				}

				// Search loop
				SignedDataFields recipientInfo = null;
				// rinfoMatchedIndex keeps the last recipient info whose serial or key id matched,
				// even if the loop did not accept it. It is used after the loop as a fallback.
				int rinfoMatchedIndex = -1;
				int recipientMatchedIndex = -1;
				string unmatched = "";
				for (int n = 0; n < encData.EncapsulatedContentField.I(); n++)
				{
					SignedDataFields tempRecipientInfo = (SignedDataFields)encData.EncapsulatedContentField.l(n);
					byte[] serialNumberBytes = tempRecipientInfo.DigestAlgorithmsField.a.fsj;
					byte[] keyID = tempRecipientInfo.ContentInfoField.fsj;
					// The serial is passed through BigNumber2 for comparison, and the uppercase
					// hex form is used only for reporting.
					byte[] ftemp = new BigNumber2(1, serialNumberBytes).s();
					string certSerialNumber_unmatched = StringHelper.rP(ftemp).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
					string certIssuer_unmatched = CertificateChainValidator2.m(tempRecipientInfo.DigestAlgorithmsField.s.Q);
					string[] matchedIssuerRef = new string[] { "" };
					bool matchedRecipient_bySN = false;
					bool matchedByIssuer = false;
					bool matchedBySKID = false;
					bool matchedByRInfo = false;

					// try match by certificate serial number
					if (matchedSerialNumberBytes != null && CertificateChainValidator2.wq(ftemp, matchedSerialNumberBytes))
					{
						// A serial match alone does not end the search; the issuer must also match
						// at the acceptance check below. If it never does, the fallback after the
						// loop still picks this entry.
						matchedRecipient_bySN = true;
						matchedByIssuer = CmsDecryptor.MatchByIssuer(matchedIssuer, tempRecipientInfo.DigestAlgorithmsField);
						rinfoMatchedIndex = n;
						// Direct matches through configuration always resolve to the last entry of
						// the recipient collection.
						recipientMatchedIndex = m_recipientCollection.Count - 1;
						if (matchedByIssuer)
						{
							matchedIssuerRef[0] = matchedIssuer;
						}
					}
					else
					{
						// try match by recipient subject key id
						if (matchedSubjectKeyIdBytes != null && matchedSubjectKeyIdBytes.Length > 0 && CmsDecryptor.BytesEqual(keyID, matchedSubjectKeyIdBytes))
						{
							matchedBySKID = true;
							rinfoMatchedIndex = n;
							recipientMatchedIndex = m_recipientCollection.Count - 1;
						}
						else
						{
							// try matching recipients issuer and serial number or subject key id with all certs
							recipientMatchedIndex = FindRecipient(tempRecipientInfo.DigestAlgorithmsField, keyID, m_recipientCollection, matchedIssuerRef);
							// FindRecipient matches against every stored certificate, and on
							// success its issuer and serial replace the direct-match values used
							// in the log lines.
							if (recipientMatchedIndex >= 0)
							{
								matchedByRInfo = true;
								rinfoMatchedIndex = n;
								matchedIssuer = ((CertStoreSettings)m_recipientCollection[recipientMatchedIndex]).XW();
								matchedSerialNumberBytes = StringHelper.rS(((CertStoreSettings)m_recipientCollection[recipientMatchedIndex]).Xn());
							}
						}
					}

					// Each examined recipient info is reported to the sink, using the matched
					// issuer when known and otherwise the issuer from the message.
					if (m_sink != null)
					{
						m_sink.Rf(matchedIssuerRef[0].Length > 0 ? matchedIssuerRef[0] : certIssuer_unmatched, certSerialNumber_unmatched, StringHelper.rP(keyID).ToUpper(System.Globalization.CultureInfo.InvariantCulture), m_encAlgorithm);
					}
					if (matchedByRInfo == false && matchedRecipient_bySN == false && matchedBySKID == false)
					{
						recipientMatchedIndex = FindRecipient(tempRecipientInfo.DigestAlgorithmsField, keyID, m_recipientCollection, matchedIssuerRef);
						if (recipientMatchedIndex >= 0)
						{
							matchedByRInfo = true;
							rinfoMatchedIndex = n;
							matchedIssuer = ((CertStoreSettings)m_recipientCollection[recipientMatchedIndex]).XW();
							matchedSerialNumberBytes = StringHelper.rS(((CertStoreSettings)m_recipientCollection[recipientMatchedIndex]).Xn());
						}
					}

					// If no issuer was recorded yet, the issuer from the current matchedIssuer
					// value is tried against this recipient info.
					if (StringHelper.yC(matchedIssuerRef[0]))
					{
						matchedByIssuer = CmsDecryptor.MatchByIssuer(matchedIssuer, tempRecipientInfo.DigestAlgorithmsField);
						if (matchedByIssuer)
						{
							matchedIssuerRef[0] = matchedIssuer;
						}
					}

					// Accepted: a serial match with the same issuer, a subject key id match, or a
					// collection match. The first accepted entry wins.
					if ((matchedRecipient_bySN && matchedByIssuer) || matchedBySKID || matchedByRInfo)
					{
						recipientInfo = tempRecipientInfo;
						break; // break the search
					}

					// Builds the list of candidate certificates that goes into the error event if
					// nothing matches.
					unmatched += "\r\nRecipient SerialNumber: " + certSerialNumber_unmatched + ";  ";
					unmatched += "Recipient Issuer: " + (matchedIssuerRef[0].Length > 0 ? matchedIssuerRef[0] : certIssuer_unmatched);
				} // end of the search

				// Example: if recipient 2 matched by serial but with a different issuer, and
				// nothing else matched, recipient 2 is used with the last stored certificate.
				if (recipientInfo == null && rinfoMatchedIndex != -1)
				{
					recipientInfo = (SignedDataFields)encData.EncapsulatedContentField.l(rinfoMatchedIndex);
					recipientMatchedIndex = m_recipientCollection.Count - 1;
				}
				// The full candidate list goes only to the sink's error event, while the exception
				// carries a short message with the same code.
				if (recipientInfo == null)
				{
					string errorMessage = "This certificate cannot be used to decrypt this message. The message can be decrypted with one of the following certificates:" + unmatched;
					if (m_sink != null)
					{
						m_sink.h(10201, errorMessage);
					}

					throw new ArchiveException(10201, "This certificate cannot be used to decrypt this message. Check the error event for more detailed information.");
				}

				Log(m_logToFile, 1, "DECRYPT", "RecipientInfo " + rinfoMatchedIndex + " Matched");
				Log(m_logToFile, 1, "DECRYPT", "Matched Issuer      : " + CertificateChainValidator2.NormalizeDn(matchedIssuer));
				Log(m_logToFile, 1, "DECRYPT", "Matched SerialNumber: " + StringHelper.rP(matchedSerialNumberBytes));
				Log(m_logToFile, 1, "DECRYPT", "Encryption algorithm: " + m_encAlgorithm + " (" + CertificateChainValidator2.qj(m_encAlgorithm) + ")");
				Log(m_logToFile, 3, "DECRYPT", "EncryptedKey        : (" + recipientInfo.CrlsField.fsj.Length + " bytes) " + StringHelper.rP(recipientInfo.CrlsField.fsj));

				byte[] encryptedKey = recipientInfo.CrlsField.fsj;
				CertStoreSettings foundDigitalID = (CertStoreSettings)m_recipientCollection[recipientMatchedIndex];
				byte[] decryptedKey = null;

				m_keyAlgorithm = DigestHelper.g(recipientInfo.CertificatesField.S.fsl);

				// Only PKCS#1 v1.5 (rsaEncryption) and RSAES-OAEP key transport are supported.
				bool useOaep = false;
				if (recipientInfo.CertificatesField.S.fsl.Equals(OidRsaEncryption))
				{
					useOaep = false;
				}
				else if (recipientInfo.CertificatesField.S.fsl.Equals(OidRsaesOaep))
				{
					useOaep = true;
				}
				else
				{
					throw new ArchiveException(10194, "Unrecognized secret key encryption algorithm (OID: " + recipientInfo.CertificatesField.S.fsl + "). Please use RSA.");
				}

				object rsaKey = null;
				// Key loading depends on the XT value of the certificate. Outside type 3, a
				// failure of d is retried through A with true.
				if (foundDigitalID.XT() == 3)
				{
					rsaKey = CertificateChainValidator2.x(foundDigitalID);
				}
				else
				{
					try
					{
						rsaKey = CertificateChainValidator2.d(foundDigitalID);
					}
					catch (Exception)
					{
						rsaKey = CertificateChainValidator2.A(foundDigitalID, true);
					}
				}

				byte[] label = null;
				string mgfAlgo = null;
				string hashAlgo = null;

				// Absent OAEP parameters leave mgfAlgo, hashAlgo and label null for the RSA call
				// to handle.
				if (useOaep)
				{
					OaepParameters ap = (OaepParameters)recipientInfo.CertificatesField.I;

					if (ap != null)
					{
						if (ap.J != null)
						{
							mgfAlgo = DigestHelper.r(ap.J.S.fsl);
						}

						if (ap.d != null)
						{
							hashAlgo = DigestHelper.r(ap.d.P.S.fsl);
						}

						if (ap.v != null && ap.v.I != null && ap.v.I.fsj != null)
						{
							label = ap.v.I.fsj;
						}
					}
				}
				else
				{
					if (m_requireOaep)
					{
						throw new ArchiveException(10192, "S/MIME message was not encrypted with RSAES-OAEP.");
					}
				}

				try
				{
					CryptoFacade keyPair = null;
					// An RSAParameters key with no private exponent D can only be used through the
					// certificate's native provider handle. If that handle is missing, the unwrap
					// fails.
					if (foundDigitalID.XT() == 1 && (((RSAParameters)rsaKey).D == null || ((RSAParameters)rsaKey).D.Length == 0))
					{
						// Windows Machine Cert Store
						if (ByteConstants.W() && foundDigitalID.WW() != IntPtr.Zero)
						{
							IntPtr hCryptProv = foundDigitalID.WW();
							keyPair = new CryptoFacade();
							keyPair.ImportRsaHandle(hCryptProv);
							decryptedKey = keyPair.RsaDecryptWithParams(encryptedKey, useOaep, label, mgfAlgo, hashAlgo);
						}
						else
						{
							throw new ArchiveException(10192, "Unable to decrypt data (No private keys)");
						}
					}
					else
					{
						decryptedKey = ArrayUtil.A(rsaKey, encryptedKey, useOaep, label, mgfAlgo, hashAlgo);
					}

					m_keyLen = decryptedKey.Length * 8;
					Log(m_logToFile, 3, "DECRYPT", "Decrypted secret key: (" + decryptedKey.Length + " bytes)");
				}
				catch (Exception ex)
				{
					// With v1.5 padding and m_allowRandomKey, an unwrap failure does not stop
					// Init. A key of the algorithm's length replaces it, for example 16 bytes when
					// E returns 128, and Finish ignores the resulting final-block error. OAEP
					// failures and unknown key lengths are rethrown.
					if ((useOaep == false) && m_allowRandomKey)
					{
						int keyBitLength = DigestHelper.E(m_encAlgorithm);
						if (keyBitLength < 0)
						{
							throw ex;
						}

						decryptedKey = new byte[keyBitLength / 8];
						ArrayUtil.bC(decryptedKey);
						m_randomKeyUsed = true;
					}
					else
					{
						throw ex;
					}
				}

				SymmetricAlgorithm cipher = null;
				bool aesGcm = false;

				if (m_encAlgorithm.Equals(OidDesEde3Cbc))
				{
					cipher = ArrayUtil.r("3des");
				}
				else if (m_encAlgorithm.Equals(OidRc2Cbc))
				{
					cipher = ArrayUtil.r("rc2");
				}
				else if (m_encAlgorithm.Equals(OidDesCbc))
				{
					cipher = ArrayUtil.r("des");
				}
				else if (m_encAlgorithm.Equals(OidRc4))
				{
					cipher = ArrayUtil.r("rc4");
				}
				else if (m_encAlgorithm.Equals(OidAes128Cbc)
					|| m_encAlgorithm.Equals(OidAes192Cbc)
					|| m_encAlgorithm.Equals(OidAes256Cbc)
					)
				{
					cipher = ArrayUtil.r("aes");
				}
				else if (m_encAlgorithm.Equals(OidAes128Gcm)
					|| m_encAlgorithm.Equals(OidAes192Gcm)
					|| m_encAlgorithm.Equals(OidAes256Gcm)
					)
				{
					cipher = ArrayUtil.r("aes-gcm");
					aesGcm = true;
				}

				// CBC and RC4 use PKCS7 padding so TransformFinalBlock strips the padding. GCM
				// uses no padding and is built through Dt with the IV.
				if (!aesGcm)
				{
					ArrayUtil.o(cipher, PaddingMode.PKCS7);
					m_decryptor = cipher.CreateDecryptor(decryptedKey, iv);
				}
				else
				{
					ArrayUtil.o(cipher, PaddingMode.None);
					m_decryptor = ((BlockCipherSettings)cipher).Dt(decryptedKey, iv, null, null);
				}

				// One input block is the most ciphertext Decrypt ever holds back.
				m_outputBuffer = new byte[m_decryptor.InputBlockSize];
			}
			catch (Exception ex)
			{
				string message = "Unable to decrypt message: " + ArchiveException.A(ex);
				if (ex is ArchiveException)
				{
					message = message + " (Code " + ((ArchiveException)ex).U() + ")";
				}
				throw new SmimeException(ex, 10192, message);
			}

			return;
		}

		/// <summary>
		/// Finds the index of the recipient certificate matching the issuer and serial number or the subject key id.
		/// </summary>
		private int FindRecipient(DigestAlgorithmSet issuerAndSerial, byte[] keyID, ItemList recipientCollection, string[] issuerRef)
		{
			int retVal = -1;

			if (recipientCollection == null || recipientCollection.Count == 0)
			{
				return -1;
			}

			// Serial bytes from the message are passed through BigNumber2 in the same way as in
			// Init's search loop, so the comparisons agree.
			byte[] fudgeBytes = new BigNumber2(1, issuerAndSerial.a.fsj).s();

			int recipientCountIndex = 0;
			while (recipientCountIndex < recipientCollection.Count)
			{
				CertStoreSettings currentID = (CertStoreSettings)recipientCollection[recipientCountIndex];
				string currentSerialNumber = currentID.Xn();
				// Odd-length serial strings get a leading zero so they convert to whole bytes, for
				// example "ABC" becomes "0ABC".
				currentSerialNumber = (currentSerialNumber.Length % 2) == 1 ? "0" + currentSerialNumber : currentSerialNumber; // need to make sure it ends up being an even number of bytes.
				if (StringHelper.yC(currentSerialNumber) == false)
				{
					byte[] serialBytes = StringHelper.rS(currentSerialNumber);
					// A serial match counts only together with a matching issuer. On success the
					// issuer is written to issuerRef[0] for the caller.
					if (CertificateChainValidator2.wq(fudgeBytes, serialBytes) && CmsDecryptor.MatchByIssuer(currentID.XW(), issuerAndSerial))
					{
						retVal = recipientCountIndex;
						issuerRef[0] = currentID.XW();
						break;
					}
				}

				byte[] subjectKeyId = currentID.Ro();
				// Subject key id matching does not set issuerRef. The first stored certificate
				// that matches ends the scan.
				if (subjectKeyId != null && subjectKeyId.Length > 0)
				{
					if (CmsDecryptor.BytesEqual(keyID, subjectKeyId))
					{
						retVal = recipientCountIndex;
						break;
					}
				}
				recipientCountIndex++;
			}

			return retVal;
		}

		/// <summary>
		/// Dumps each recipient info and the content algorithm. Issuer and serial are logged only
		/// when no subject key id is present. Encrypted keys appear only at level 3.
		/// </summary>
		public static void LogRecipients(Logger logToFile, SignedDataBody conEnvDa, string loggingPurpose)
		{
			//log info about content types in the message
			if (logToFile == null || logToFile.bVZ() < 2 || logToFile.bVS() == false)
			{
				return;
			}

			Log(logToFile, 2, loggingPurpose, "RecipientInfo count: " + conEnvDa.EncapsulatedContentField.I());
			for (int n = 0; n < conEnvDa.EncapsulatedContentField.I(); n++)
			{
				SignedDataFields recipientInfo = (SignedDataFields)conEnvDa.EncapsulatedContentField.l(n);
				Log(logToFile, 2, loggingPurpose, "-----BEGIN RecipientInfo " + n + "-----");
				Log(logToFile, 2, loggingPurpose, "CMSVersion      : " + recipientInfo.VersionField.I);
				if (recipientInfo.ContentInfoField.fsj.Length > 0)
				{
					Log(logToFile, 2, loggingPurpose, "SubjectKeyIdentifier   : " + StringHelper.rP(recipientInfo.ContentInfoField.fsj));
				}
				else
				{
					Log(logToFile, 2, loggingPurpose, "Issuer          : " + CertificateChainValidator2.m(recipientInfo.DigestAlgorithmsField.s.Q));
					Log(logToFile, 2, loggingPurpose, "SerialNumber    : " + StringHelper.rP(recipientInfo.DigestAlgorithmsField.a.fsj));
				}
				Log(logToFile, 2, loggingPurpose, "KeyEncryptionAlg: " + recipientInfo.CertificatesField.S.fsl + " (" + CertificateChainValidator2.qj(recipientInfo.CertificatesField.S.fsl) + ")");
				Log(logToFile, 3, loggingPurpose, "EncryptedKey    : (" + recipientInfo.CrlsField.fsj.Length + " bytes) " + StringHelper.rP(recipientInfo.CrlsField.fsj));
				Log(logToFile, 2, loggingPurpose, "-----END RecipientInfo " + n + "-----");
			}
			Log(logToFile, 2, loggingPurpose, "ContentEncryptionAlg: " + conEnvDa.SignedContentField.i.S.fsl + " (" + CertificateChainValidator2.qj(conEnvDa.SignedContentField.i.S.fsl) + ") ");
		}

		/// <summary>
		/// Must be called after all input has gone through ProcessInput. It flushes data held by
		/// the PEM reader and the Base64 check, and then completes decryption.
		/// </summary>
		public void Finish()
		{
			byte[] buffer = m_pemReader.TakeOutput();
			if (buffer != null)
			{
				ProcessInput(buffer, 0, buffer.Length);
			}
			// Input shorter than 512 bytes was never checked. The Base64 buffer is cleared first
			// so that ProcessInput checks these bytes directly instead of collecting them again.
			if (m_useBase64 && (m_base64Stream != null && m_base64Stream.Length() > 0))
			{
				byte[] toDecode = m_base64Stream.ToArray();
				m_base64Stream = null;
				ProcessInput(toDecode, 0, toDecode.Length);
			}

			if (m_Decrypt1stPass)
			{
				// The CMS structure must be fully parsed before the GCM data is used; otherwise
				// input ended early.
				bool cmsDone = m_envData.fsk;
				if (!cmsDone)
				{
					throw new SmimeException(447, "No more data.");
				}
				DecryptAesGcmTag();
			}
			else
			{
				// decrypt remaining data
				if (m_bufferSize > 0)
				{
					Decrypt(m_toDecryptBuffer, 0, m_bufferSize);
				}
				bool envDone = m_envData.fsk;
				if (envDone == false)
				{
					throw new SmimeException(447, "No more data.");
				}
				byte[] finalBytes = ByteConstants.DefaultKey;
				try
				{
					// The held-back block is decrypted and its padding removed here. If a
					// substituted key was used, errors are ignored and finalBytes keeps its
					// initial value.
					finalBytes = m_decryptor.TransformFinalBlock(m_outputBuffer, 0, m_inBufferPos);
				}
				catch (Exception)
				{
					if (m_randomKeyUsed == false)
					{
						throw new SmimeException(10192, "Could not decode message.");
					}
				}
				m_output.wG(finalBytes, 0, finalBytes.Length, true);
			}
			return;
		}

		/// <summary>
		/// Decrypts all complete blocks but one. Example with 16-byte blocks: 16 held plus 40 new
		/// is 56, and 56 % 16 = 8, so 48 bytes are decrypted and 8 held back. With 64 bytes the
		/// remainder is 0, so a full 16-byte block is kept and 48 are decrypted.
		/// </summary>
		private void Decrypt(byte[] decrypt_buffer, int decrypt_offset, int decrypt_count)
		{
			m_workBuffer.ResetCapacity();
			m_workBuffer.AppendRange(m_outputBuffer, 0, m_inBufferPos);
			m_workBuffer.AppendRange(decrypt_buffer, decrypt_offset, decrypt_offset + decrypt_count);
			m_inBufferPos = m_workBuffer.Length() % m_decryptor.InputBlockSize;
			// A whole block is always kept when the total is aligned, so TransformFinalBlock in
			// Finish gets the padded last block.
			m_inBufferPos = (m_inBufferPos > 0) ? m_inBufferPos : m_decryptor.InputBlockSize;
			int bytesToDecrypt = m_workBuffer.Length() - m_inBufferPos;
			Array.Copy(m_workBuffer.ToArray(), bytesToDecrypt, m_outputBuffer, 0, m_inBufferPos);

			if (bytesToDecrypt > 0)
			{
				byte[] decryptedBuffer = new byte[bytesToDecrypt];
				int decrypted = 0;
				try
				{
					decrypted = m_decryptor.TransformBlock(m_workBuffer.ToArray(), 0, bytesToDecrypt, decryptedBuffer, 0);
				}
				catch (Exception ex)
				{
					throw new SmimeException(10220, "Unknown crypto error: " + ArchiveException.A(ex));
				}

				// Intermediate output is written with the final flag false. Only Finish writes
				// with true.
				m_output.wG(decryptedBuffer, 0, decrypted, false);
			}
		}

		/// <summary>
		/// Two null arrays are equal and one null is not. Otherwise lengths must match, and the
		/// comparison stops at the first differing byte.
		/// </summary>
		public static bool BytesEqual(byte[] deepArray, byte[] shallowArray)
		{
			bool retVal;
			if (deepArray == null && shallowArray == null)
			{
				retVal = true;
			}
			else if (deepArray == null || shallowArray == null)
			{
				retVal = false;
			}
			else
			{
				if (deepArray.Length != shallowArray.Length)
				{
					retVal = false;
				}
				else
				{
					retVal = true;
					int i = 0;
					while (i < deepArray.Length)
					{
						if (deepArray[i] != shallowArray[i])
						{
							retVal = false;
							break;
						}
						i++;
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Writes only when a logger exists, its bVZ level is at least minLogLevel, and bVS returns
		/// true.
		/// </summary>
		private static void Log(Logger writer, int minLogLevel, string loggingPurpose, string logMessage)
		{
			if (writer != null && writer.bVZ() >= minLogLevel && writer.bVS())
			{
				writer.hN(minLogLevel, logMessage, loggingPurpose);
			}
			return;
		}
	}
}
