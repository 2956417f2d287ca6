/*
 * Decrypts the encrypted content of a CMS enveloped-data message as it is written in chunks. On
 * the first WriteEncrypted call, InitializeDecryptor picks the RecipientInfo that matches the
 * configured or listed certificates, recovers the content key with that certificate's RSA private
 * key, checks the content algorithm and IV, and builds an ICryptoTransform. Block-cipher data is
 * then staged in inputBuffer and passed to DecryptBlocks, which always holds back up to one block
 * in remainder and writes the rest, decrypted, to output. AES-GCM data is instead collected in
 * gcmBuffer. Any setup failure becomes a DecryptionException with code 10192.
 */
using System;
using System.Web.Security;
using System.Security;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Mime;
using System.Net.Mail;
using System.Globalization;
namespace QueryEngine {
	internal sealed class CmsDecryptStream : DecryptStreamBase {
		/// <summary>
		/// Ciphertext held back between DecryptBlocks calls. After the first call its length is
		/// between 1 and the decryptor's block size.
		/// </summary>
		int remainderLength;
		byte[] remainder;
		/// <summary>
		/// Count of bytes staged in inputBuffer that have not yet been passed to DecryptBlocks.
		/// </summary>
		private int bufferedLength;
		byte[] inputBuffer;
		private string algorithmOid;
		private string certificateFile;
		private string keyEncryptionAlgorithmName;
		private string certificateData;
		/// <summary>
		/// When set, a failed non-OAEP key decryption is replaced by a random key, and
		/// keyDecryptionFailed records that this happened.
		/// </summary>
		private bool useRandomKeyOnFailure;
		private bool keyDecryptionFailed;
		/// <summary>
		/// When set, a key encrypted without OAEP is rejected.
		/// </summary>
		private bool requireOaep;
		private ByteBuffer blockBuffer;
		/// <summary>
		/// Bit length of the recovered content key.
		/// </summary>
		private int keySize;
		private ErrorReporter errorReporter;
		private CmsLogger logger;
		/// <summary>
		/// Decided once, when the decryptor is created, and then used to route every later write.
		/// </summary>
		private bool isGcm;
		private ByteBuffer gcmBuffer;
		private ICryptoTransform decryptor;

		/// <summary>
		/// The decryptor is created lazily, so recipient matching and key errors come out of the
		/// first write.
		/// </summary>
		public void WriteEncrypted(byte[] buffer, int offset, int count) {
			if (decryptor == null) {
				InitializeDecryptor();
				isGcm = decryptor is IGcmTransform;
				if (isGcm) {
					gcmBuffer = new ByteBuffer();
				}
			}
			if (isGcm) {
				BufferGcmData(buffer, offset, count);
			} else {
				// Once the new bytes would fill or overflow inputBuffer, they are merged with the
				// staged bytes and decrypted together. For example, with a 1024-byte buffer, 1000
				// staged and 30 arriving, a 1030-byte array goes to DecryptBlocks.
				if (bufferedLength + count >= inputBuffer.Length) {
					byte[] combined = new byte[bufferedLength + count];
					ArrayCopy.Copy(inputBuffer, 0, combined, 0, bufferedLength);
					ArrayCopy.Copy(buffer, offset, combined, bufferedLength, count);
					DecryptBlocks(combined, 0, combined.Length);
					// The merged array has been consumed; any partial block now lives in remainder
					// instead.
					bufferedLength = 0;
				} else {
					ArrayCopy.Copy(buffer, offset, inputBuffer, bufferedLength, count);
					bufferedLength += count;
				}
			}
		}

		/// <summary>
		/// AppendRange takes an end index as its third argument, which is why offset + count is
		/// passed.
		/// </summary>
		private void BufferGcmData(byte[] buffer, int offset, int count) {
			gcmBuffer.AppendRange(buffer, offset, offset + count);
		}



		/// <summary>
		/// Both names go through NormalizeDistinguishedName before String.Equals, so only
		/// differences that normalization removes are tolerated.
		/// </summary>
		private static bool IssuerMatches(String issuer, RecipientIdentifier identifier) {
			String recipientIssuer = ChainValidator.NormalizeDistinguishedName(ChainValidator.NameToString(identifier.Issuer.Name));
			String expectedIssuer = ChainValidator.NormalizeDistinguishedName(issuer);
			return(recipientIssuer.Equals(expectedIssuer));
		}

		/// <summary>
		/// Parsed message; its Content.Value must be EnvelopedData.
		/// </summary>
		private EnvelopedContentInfo contentInfo;
		/// <summary>
		/// Candidate certificates that are searched when no single certificate is configured.
		/// </summary>
		private ExtensionList certificates;
		private OutputSink output;

		/// <summary>
		/// Runs on the first write. It validates the message, picks a recipient and builds
		/// decryptor and remainder. Nothing is initialized if it throws.
		/// </summary>
		private void InitializeDecryptor() {
			Log(logger, 1, "DECRYPT", "Initializing decryptor");
			try {
				EnvelopedData envelopedData;
				String issuer = "";
				byte[] serialNumber = null;
				byte[] keyIdentifier = null;
				Certificate certificate;
				// The recipient identity comes from certificateFile, else from certificateData,
				// else from the certificates list. For a configured certificate, issuer comes from
				// GetSerialNumber, serialNumber from the hex of GetFriendlyName, and keyIdentifier
				// from GetRawCertificate.
				if (certificateFile != null && certificateFile.Length > 0) {
					certificate = new Certificate(7, certificateFile, "", "*");
					issuer = certificate.GetSerialNumber();
					serialNumber = ByteStringHelper.HexToBytes(certificate.GetFriendlyName());
					keyIdentifier = certificate.GetRawCertificate();
				} else {
					if (certificateData != null && certificateData.Length > 0) {
						certificate = new Certificate(6, certificateData, "", "*");
						issuer = certificate.GetSerialNumber();
						serialNumber = ByteStringHelper.HexToBytes(certificate.GetFriendlyName());
						keyIdentifier = certificate.GetRawCertificate();
					} else {
						// Each flag stops changing once any candidate has that value. Only when no
						// listed certificate has a friendly name or a raw certificate is error
						// 10201 raised, before the message is examined.
						bool noSerialNumbers = true;
						bool noKeyIdentifiers = true;
						for (int index = 0; index < certificates.Count; index++) {
							Certificate candidate = (Certificate) certificates[index];
							if (noSerialNumbers) {
								noSerialNumbers = ByteStringHelper.IsNullOrEmpty(candidate.GetFriendlyName());
							}
							if (noKeyIdentifiers) {
								noKeyIdentifiers = (candidate.GetRawCertificate() == null || candidate.GetRawCertificate().Length == 0);
							}
						}
						if (noSerialNumbers && noKeyIdentifiers) {
							throw new CertificateException(10201, "No recipient info could be matched with this certificate.  Please select another certificate or set the RecipientCert configuration.");
						}
					}
				}
				if (!(contentInfo.Content.Value is EnvelopedData)) {
					throw new CertificateException(10193, "Data is not encrypted data!");
				}
				envelopedData = (EnvelopedData) contentInfo.Content.Value;
				CmsDecryptStream.LogRecipientInfos(logger, envelopedData, "DECRYPT");

				// Exactly one content type OID is accepted.
				if (!envelopedData.EncryptedContentInfo.ContentType.Id.Equals("1.2.840.113549.1.7.1")) {
					throw new CertificateException(10193, "Unrecognized encrypted content type.");
				}
				// The assignment inside the test stores algorithmOid in the field, where the later
				// IV checks, key sizing and error reports read it.
				if (!((algorithmOid = envelopedData.EncryptedContentInfo.ContentEncryptionAlgorithm.Algorithm.Id).Equals("1.2.840.113549.3.7") || algorithmOid.Equals("1.2.840.113549.3.2") || algorithmOid.Equals("1.2.840.113549.3.4") || algorithmOid.Equals("1.3.14.3.2.7") || algorithmOid.Equals("2.16.840.1.101.3.4.1.2") || algorithmOid.Equals("2.16.840.1.101.3.4.1.22") || algorithmOid.Equals("2.16.840.1.101.3.4.1.42") || algorithmOid.Equals("2.16.840.1.101.3.4.1.6") || algorithmOid.Equals("2.16.840.1.101.3.4.1.26") || algorithmOid.Equals("2.16.840.1.101.3.4.1.46"))) {
					throw new CertificateException(10194, "Unrecognized encryption algorithm.");
				}

				AlgorithmParameters parameters = envelopedData.EncryptedContentInfo.ContentEncryptionAlgorithm.Parameters;
				byte[] iv = null;
				int effectiveKeyBits = 0;
				// The IV source depends on the algorithm: the parameters octets for the 3DES, DES
				// and AES-CBC OIDs, the nonce for the AES-GCM OIDs, and the decoded CBC parameters
				// for the RC2 OID. No branch covers the RC4 OID, so its iv stays null.
				if (algorithmOid.Equals("1.2.840.113549.3.7") || algorithmOid.Equals("1.3.14.3.2.7") || algorithmOid.Equals("2.16.840.1.101.3.4.1.2") || algorithmOid.Equals("2.16.840.1.101.3.4.1.22") || algorithmOid.Equals("2.16.840.1.101.3.4.1.42")) {
					iv = parameters.Value;
				} else if (algorithmOid.Equals("2.16.840.1.101.3.4.1.6") || algorithmOid.Equals("2.16.840.1.101.3.4.1.26") || algorithmOid.Equals("2.16.840.1.101.3.4.1.46")) {
					GcmParameters gcmParameters = (GcmParameters) parameters;
					iv = gcmParameters.Nonce.Value;
				} else if (algorithmOid.Equals("1.2.840.113549.3.2")) {
					byte[] encodedParameters = parameters.GetEncoded();
					CbcParameters rc2Parameters = new CbcParameters();
					rc2Parameters.Decode(encodedParameters);
					iv = rc2Parameters.Iv.Value;
					effectiveKeyBits = rc2Parameters.GetEffectiveKeyBits();
				}
				// The IV length rules are 16 bytes for AES-CBC and 12 for AES-GCM. Every other
				// algorithm, except RC4 and anything under the 2.16.840.1.101.3.4.1 arc, needs 8
				// bytes.
				if ((algorithmOid.Equals("2.16.840.1.101.3.4.1.2") || algorithmOid.Equals("2.16.840.1.101.3.4.1.22") || algorithmOid.Equals("2.16.840.1.101.3.4.1.42")) && iv.Length != 16) {
					throw new CertificateException(10192, "Length of initialization vector must be 16.");
				}
				if ((algorithmOid.Equals("2.16.840.1.101.3.4.1.6") || algorithmOid.Equals("2.16.840.1.101.3.4.1.26") || algorithmOid.Equals("2.16.840.1.101.3.4.1.46")) && iv.Length != 12) {
					throw new CertificateException(10192, "Length of initialization vector for AES-GCM must be 12.");
				}
				if (!algorithmOid.Equals("1.2.840.113549.3.4") && !algorithmOid.StartsWith("2.16.840.1.101.3.4.1", System.StringComparison.Ordinal) && iv.Length != 8) {
					throw new CertificateException(10192, "Length of initialization vector must be 8.");
				}
				if (envelopedData.RecipientInfos.GetCount() == 0) {
					throw new CertificateException(10192, "No RecipientInfos specified!");
				}
				// matchedIndex keeps the latest recipient matched in any way, so that a
				// serial-only match can still be used after the loop. certificateIndex selects the
				// certificate whose key is used.
				RecipientInfo matched = null;
				int matchedIndex = -1;
				int certificateIndex = -1;
				string unmatchedRecipients = "";
				for (int index = 0; index < envelopedData.RecipientInfos.GetCount(); index++) {
					RecipientInfo recipient = (RecipientInfo) envelopedData.RecipientInfos.GetItem(index);
					byte[] serialBytes = recipient.IssuerAndSerialNumber.SerialNumber.Value;
					byte[] recipientKeyId = recipient.SubjectKeyIdentifier.Value;
					byte[] recipientSerial = new DerInteger(1, serialBytes).ToByteArray();
					String serialHex = ByteStringHelper.BytesToHex(recipientSerial).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
					String recipientIssuer = ChainValidator.NameToString(recipient.IssuerAndSerialNumber.Issuer.Name);
					// This one-element array serves as an output slot that FindCertificateIndex
					// fills with the matched issuer.
					String[] matchedIssuer = {
						""
					};
					bool serialMatched = false;
					bool issuerMatched = false;
					bool keyIdMatched = false;
					bool certificateMatched = false;
					// Matching tries the configured serial first, then the configured key
					// identifier, then a search of the certificates list. The serial is taken from
					// DerInteger(1, serialBytes) so that both sides use the same byte form.
					if (serialNumber != null && ChainValidator.BytesEqual(recipientSerial, serialNumber)) {
						serialMatched = true;
						issuerMatched = IssuerMatches(issuer, ((RecipientInfo) envelopedData.RecipientInfos.GetItem(index)).IssuerAndSerialNumber);
						matchedIndex = index;
						// Configured-certificate matches take the last entry of certificates as
						// the key holder.
						certificateIndex = certificates.Count - 1;
						if (issuerMatched) {
							matchedIssuer[0] = issuer;
						}
					} else if (keyIdentifier != null && keyIdentifier.Length > 0 && BytesEqual(recipientKeyId, keyIdentifier)) {
						keyIdMatched = true;
						matchedIndex = index;
						certificateIndex = certificates.Count - 1;
					} else {
						// A list match replaces issuer and serialNumber with those of the found
						// certificate, so the issuer check and the logs below use it.
						certificateIndex = FindCertificateIndex(((RecipientInfo) envelopedData.RecipientInfos.GetItem(index)).IssuerAndSerialNumber, recipientKeyId, certificates, matchedIssuer);
						if (certificateIndex >= 0) {
							certificateMatched = true;
							matchedIndex = index;
							issuer = ((Certificate) certificates[certificateIndex]).GetSerialNumber();
							serialNumber = ByteStringHelper.HexToBytes(((Certificate) certificates[certificateIndex]).GetFriendlyName());
						}
					}
					// Every recipient that is examined is reported, whether or not it matches. The
					// matched issuer is preferred over the recipient's own issuer name.
					if (errorReporter != null) {
						errorReporter.OnRecipientInfo((matchedIssuer[0].Length > 0 ? matchedIssuer[0] : recipientIssuer),
							serialHex,
							ByteStringHelper.BytesToHex(recipientKeyId).ToUpper(System.Globalization.CultureInfo.InvariantCulture), algorithmOid);
					}
					if (!(certificateMatched || serialMatched || keyIdMatched)) {
						certificateIndex = FindCertificateIndex(((RecipientInfo) envelopedData.RecipientInfos.GetItem(index)).IssuerAndSerialNumber, recipientKeyId, certificates, matchedIssuer);
						if (certificateIndex >= 0) {
							certificateMatched = true;
							matchedIndex = index;
							issuer = ((Certificate) certificates[certificateIndex]).GetSerialNumber();
							serialNumber = ByteStringHelper.HexToBytes(((Certificate) certificates[certificateIndex]).GetFriendlyName());
						}
					}
					// If no issuer has been recorded yet, the current issuer is checked again,
					// because the list search may have changed it.
					if (ByteStringHelper.IsNullOrEmpty(matchedIssuer[0])) {
						issuerMatched = IssuerMatches(issuer, ((RecipientInfo) envelopedData.RecipientInfos.GetItem(index)).IssuerAndSerialNumber);
						if (issuerMatched) {
							matchedIssuer[0] = issuer;
						}
					}
					// A serial match alone is not enough and needs the issuer too. A
					// key-identifier or list match is enough by itself. The first recipient
					// accepted ends the loop.
					if ((serialMatched && issuerMatched) || keyIdMatched || certificateMatched) {
						matched = (RecipientInfo) envelopedData.RecipientInfos.GetItem(index);
						break;
					} else {
						// Rejected recipients are collected for the detailed error text below.
						unmatchedRecipients += "\r\nRecipient SerialNumber: " + serialHex + ";  ";
						unmatchedRecipients += "Recipient Issuer: " + (matchedIssuer[0].Length > 0 ? matchedIssuer[0] : recipientIssuer);
					}
				}
				// Fallback: if no recipient was fully accepted, the last partial match, such as a
				// serial without its issuer, is used with the last listed certificate.
				if (matched == null && matchedIndex != -1) {
					matched = (RecipientInfo) envelopedData.RecipientInfos.GetItem(matchedIndex);
					certificateIndex = certificates.Count - 1;
				}
				// The full list of possible recipients goes only to errorReporter.OnError. The
				// exception carries a short message.
				if (matched == null) {
					string detail = "This certificate cannot be used to decrypt this message. The message can be decrypted with one of the following certificates:" + unmatchedRecipients;
					if (errorReporter != null) {
						errorReporter.OnError(10201, detail);
					}
					throw new CertificateException(10201, "This certificate cannot be used to decrypt this message. Check the error event for more detailed information.");
				}
				Log(logger, 1, "DECRYPT", "RecipientInfo " + matchedIndex + " Matched");
				Log(logger, 1, "DECRYPT", "Matched Issuer      : " + ChainValidator.NormalizeDistinguishedName(issuer));
				Log(logger, 1, "DECRYPT", "Matched SerialNumber: " + ByteStringHelper.BytesToHex(serialNumber));
				Log(logger, 1, "DECRYPT", "Encryption algorithm: " + algorithmOid + " (" + ChainValidator.GetAlgorithmName(algorithmOid) + ")");
				Log(logger, 3, "DECRYPT", "EncryptedKey        : (" + matched.EncryptedKey.Value.Length + " bytes) " + ByteStringHelper.BytesToHex(matched.EncryptedKey.Value));
				byte[] encryptedKey = matched.EncryptedKey.Value;
				Certificate recipientCertificate = (Certificate) certificates[certificateIndex];
				byte[] secretKey = null;
				keyEncryptionAlgorithmName = OidNames.GetName(matched.KeyEncryptionAlgorithm.Algorithm.Id);
				bool useOaep;
				// The first OID selects RSA without OAEP and the second selects OAEP. Any other
				// key-encryption algorithm is rejected.
				if (matched.KeyEncryptionAlgorithm.Algorithm.Id.Equals("1.2.840.113549.1.1.1")) {
					useOaep = false;
				} else if (matched.KeyEncryptionAlgorithm.Algorithm.Id.Equals("1.2.840.113549.1.1.7")) {
					useOaep = true;
				} else {
					throw new CertificateException(10194, "Unrecognized secret key encryption algorithm (OID: " + matched.KeyEncryptionAlgorithm.Algorithm.Id + "). Please use RSA.");
				}
				object rsaParameters = null;
				// The key source depends on GetKeyAlgorithmCode. Code 3 uses GetKeyObject. Other
				// codes use GetRsaParameters and, on any exception, fall back to
				// GetRsaParametersFromStore.
				if (recipientCertificate.GetKeyAlgorithmCode() == 3) {
					rsaParameters = ChainValidator.GetKeyObject(recipientCertificate);
				} else {
					try {
						rsaParameters = ChainValidator.GetRsaParameters(recipientCertificate);
					} catch (Exception) {
						rsaParameters = ChainValidator.GetRsaParametersFromStore(recipientCertificate, true);
					}
				}

				byte[] oaepLabel = null;
				String hashName = null;
				String maskHashName = null;
				// The OAEP hash, mask hash and label are each optional. Any of them that is absent
				// stays null when passed to the decrypt helpers.
				if (useOaep) {
					RsaOaepInfo oaepInfo = (RsaOaepInfo) matched.KeyEncryptionAlgorithm.Parameters;
					if (oaepInfo != null) {
						if (oaepInfo.HashAlgorithm != null) {
							hashName = OidNames.GetHashName(oaepInfo.HashAlgorithm.Algorithm.Id);
						}
						if (oaepInfo.MaskGenAlgorithm != null) {
							maskHashName = OidNames.GetHashName(oaepInfo.MaskGenAlgorithm.HashAlgorithm.Algorithm.Id);
						}
						if (oaepInfo.PSourceAlgorithm != null && oaepInfo.PSourceAlgorithm.Parameters != null && oaepInfo.PSourceAlgorithm.Parameters.Value != null) {
							oaepLabel = oaepInfo.PSourceAlgorithm.Parameters.Value;
						}
					}
				} else if (requireOaep) {
					throw new CertificateException(10192, "S/MIME message was not encrypted with RSAES-OAEP.");
				}

				try {
					// For code 1, when the RSA parameters lack a private exponent D, the only way
					// left is the native decryptor on Windows with a certificate handle. Otherwise
					// decryption fails here.
					if (recipientCertificate.GetKeyAlgorithmCode() == 1 && (((RSAParameters) rsaParameters).D == null || ((RSAParameters) rsaParameters).D.Length == 0)) {

						if (SessionBase.IsWindowsPlatform() && recipientCertificate.GetHandle() != IntPtr.Zero) {
							IntPtr keyHandle = recipientCertificate.GetHandle();
							NativeRsaDecryptor nativeDecryptor = new NativeRsaDecryptor();
							nativeDecryptor.SetKeyHandle(keyHandle);
							secretKey = nativeDecryptor.Decrypt(encryptedKey, useOaep, oaepLabel, hashName, maskHashName);
						} else {
							throw new CertificateException(10192, "Unable to decrypt data (No private keys)");
						}
					} else {
						secretKey = CryptoHelper.DecryptWithOptions(rsaParameters, encryptedKey, useOaep, oaepLabel, hashName, maskHashName);
					}
					// For example, a 24-byte key gives keySize 192.
					keySize = secretKey.Length * 8;
					Log(logger, 3, "DECRYPT", "Decrypted secret key: (" + secretKey.Length + " bytes)");
				} catch (Exception ex) {
					// Without OAEP, and with useRandomKeyOnFailure set, a random key of
					// GetKeySize(algorithmOid) bits replaces the failed one, for example 128 bits
					// giving 16 bytes, and setup continues. A negative size, or any OAEP failure,
					// rethrows the original error.
					if (!useOaep && useRandomKeyOnFailure) {
						int randomKeyBits = OidNames.GetKeySize(algorithmOid);
						if (randomKeyBits < 0) {
							throw ex;
						}
						secretKey = new byte[randomKeyBits / 8];
						CryptoHelper.FillRandomBytes(secretKey);
						keyDecryptionFailed = true;
					} else {
						throw ex;
					}
				}

				SymmetricAlgorithm symmetric = null;
				bool useGcm = false;
				if (algorithmOid.Equals("1.2.840.113549.3.7")) {
					symmetric = CryptoHelper.CreateSymmetricAlgorithm("3des");
				} else if (algorithmOid.Equals("1.2.840.113549.3.2")) {
					symmetric = CryptoHelper.CreateSymmetricAlgorithm("rc2");
				} else if (algorithmOid.Equals("1.3.14.3.2.7")) {
					symmetric = CryptoHelper.CreateSymmetricAlgorithm("des");
				} else if (algorithmOid.Equals("1.2.840.113549.3.4")) {
					symmetric = CryptoHelper.CreateSymmetricAlgorithm("rc4");
				} else if (algorithmOid.Equals("2.16.840.1.101.3.4.1.2") || algorithmOid.Equals("2.16.840.1.101.3.4.1.22") || algorithmOid.Equals("2.16.840.1.101.3.4.1.42")) {
					symmetric = CryptoHelper.CreateSymmetricAlgorithm("aes");
				} else if (algorithmOid.Equals("2.16.840.1.101.3.4.1.6") || algorithmOid.Equals("2.16.840.1.101.3.4.1.26") || algorithmOid.Equals("2.16.840.1.101.3.4.1.46")) {
					symmetric = CryptoHelper.CreateSymmetricAlgorithm("aes-gcm");
					useGcm = true;
				}
				// The block ciphers use PKCS7 padding and CreateDecryptor. AES-GCM uses no padding
				// and its own GCM decryptor.
				if (!useGcm) {
					CryptoHelper.SetPaddingMode(symmetric, PaddingMode.PKCS7);
					decryptor = symmetric.CreateDecryptor(secretKey, iv);
				} else {
					CryptoHelper.SetPaddingMode(symmetric, PaddingMode.None);
					decryptor = ((GcmCipher) symmetric).CreateGcmDecryptor(secretKey, iv, null, null);
				}
				// remainder must hold exactly one block, because DecryptBlocks may hold back a
				// full block.
				remainder = new byte[decryptor.InputBlockSize];
			} catch (Exception ex) {
				string message = "Unable to decrypt message: " + CertificateException.GetMessage(ex);
				if (ex is CertificateException) {
					message = message + " (Code " + ((CertificateException) ex).GetCode() + ")";
				}
				throw new DecryptionException(ex, 10192, message);
			}
		}

		/// <summary>
		/// Returns the index of the first candidate whose hex friendly name equals the recipient
		/// serial and whose GetSerialNumber value matches the issuer, or whose raw certificate
		/// equals keyIdentifier. It returns -1 for a null or empty list or when nothing matches. An
		/// odd-length hex value such as "ABC" is padded to "0ABC" before conversion.
		/// </summary>
		private int FindCertificateIndex(RecipientIdentifier identifier, byte[] keyIdentifier, ExtensionList candidates, String[] matchedIssuer) {
			int found = -1;
			int result;
			if (candidates == null || candidates.Count == 0) {
				result = -1;
			} else {
				byte[] recipientSerial = new DerInteger(1, identifier.SerialNumber.Value).ToByteArray();
				for (int index = 0; index < candidates.Count; index++) {
					Certificate candidate = (Certificate) candidates[index];
					String serialHex = candidate.GetFriendlyName();
					serialHex = (serialHex.Length % 2 == 1 ? "0" + serialHex: serialHex);
					if (!ByteStringHelper.IsNullOrEmpty(serialHex)) {
						byte[] candidateSerial = ByteStringHelper.HexToBytes(serialHex);
						if (ChainValidator.BytesEqual(recipientSerial, candidateSerial) && IssuerMatches(candidate.GetSerialNumber(), identifier)) {
							found = index;
							// matchedIssuer is filled only on the serial-and-issuer path, not on a
							// key-identifier match.
							matchedIssuer[0] = candidate.GetSerialNumber();
							break;
						}
					}
					byte[] candidateKeyId = candidate.GetRawCertificate();
					if (candidateKeyId != null && candidateKeyId.Length > 0 && BytesEqual(keyIdentifier, candidateKeyId)) {
						found = index;
						break;
					}
				}
				result = found;
			}
			return result;
		}


		/// <summary>
		/// Returns early unless logging is at level 2 or higher and enabled, so no strings are
		/// built otherwise. Each recipient shows its key identifier if it has one, and its issuer
		/// and serial if not.
		/// </summary>
		public static void LogRecipientInfos(CmsLogger logger, EnvelopedData envelopedData, String category) {
			if (logger == null || logger.GetLogLevel() < 2 || !logger.IsEnabled()) {
				return;
			}
			Log(logger, 2, category, "RecipientInfo count: " + envelopedData.RecipientInfos.GetCount());
			for (int index = 0; index < envelopedData.RecipientInfos.GetCount(); index++) {
				RecipientInfo recipient = (RecipientInfo) envelopedData.RecipientInfos.GetItem(index);
				Log(logger, 2, category, "-----BEGIN RecipientInfo " + index + "-----");
				Log(logger, 2, category, "CMSVersion      : " + recipient.Version.Value);
				if (recipient.SubjectKeyIdentifier.Value.Length > 0) {
					Log(logger, 2, category, "SubjectKeyIdentifier   : " + ByteStringHelper.BytesToHex(recipient.SubjectKeyIdentifier.Value));
				} else {
					Log(logger, 2, category, "Issuer          : " + ChainValidator.NameToString(recipient.IssuerAndSerialNumber.Issuer.Name));
					Log(logger, 2, category, "SerialNumber    : " + ByteStringHelper.BytesToHex(recipient.IssuerAndSerialNumber.SerialNumber.Value));
				}
				Log(logger, 2, category, "KeyEncryptionAlg: " + recipient.KeyEncryptionAlgorithm.Algorithm.Id + " (" + ChainValidator.GetAlgorithmName(recipient.KeyEncryptionAlgorithm.Algorithm.Id) + ")");
				Log(logger, 3, category, "EncryptedKey    : (" + recipient.EncryptedKey.Value.Length + " bytes) " + ByteStringHelper.BytesToHex(recipient.EncryptedKey.Value));
				Log(logger, 2, category, "-----END RecipientInfo " + index + "-----");
			}
			Log(logger, 2, category, "ContentEncryptionAlg: " + envelopedData.EncryptedContentInfo.ContentEncryptionAlgorithm.Algorithm.Id + " (" + ChainValidator.GetAlgorithmName(envelopedData.EncryptedContentInfo.ContentEncryptionAlgorithm.Algorithm.Id) + ") ");
		}


		/// <summary>
		/// Keeps the last partial block, or one whole block when the data divides evenly, and
		/// decrypts the rest. With an 8-byte block: 24 bytes in total gives 16 decrypted and 8
		/// kept; 27 gives 24 decrypted and 3 kept; 5 gives nothing decrypted and 5 kept.
		/// </summary>
		private void DecryptBlocks(byte[] buffer, int offset, int count) { 
			blockBuffer.Clear();
			blockBuffer.AppendRange(remainder, 0, remainderLength);
			blockBuffer.AppendRange(buffer, offset, offset + count);
			remainderLength = blockBuffer.Length() % decryptor.InputBlockSize;
			remainderLength = (remainderLength > 0 ? remainderLength : decryptor.InputBlockSize);
			int blockLength = blockBuffer.Length() - remainderLength;
			// The tail is copied before the transform runs. blockBuffer is rebuilt on every call,
			// so remainder is the only state carried between calls.
			ArrayCopy.Copy(blockBuffer.ToArray(), blockLength, remainder, 0, remainderLength);
			byte[] plain = new byte[blockLength];
			int written = 0;
			try {
				written = decryptor.TransformBlock(blockBuffer.ToArray(), 0, blockLength, plain, 0);
			} catch (Exception ex) {
				throw new DecryptionException(10220, "Unknown crypto error: " + CertificateException.GetMessage(ex));
			}
			// Only the count that TransformBlock reports as written is forwarded, because it may
			// be less than blockLength.
			output.Write(plain, 0, written, false);
		}



		/// <summary>
		/// Two nulls compare equal, one null compares unequal, and otherwise the arrays must match
		/// in length and in every byte.
		/// </summary>
		public static bool BytesEqual(byte[] first, byte[] second) {
			if (first == null && second == null) {
				return true;
			}
			if (first == null || second == null) {
				return false;
			}
			if (first.Length != second.Length) {
				return false;
			}
			for (int index = 0; index < first.Length; index++) {
				if (first[index] != second[index]) {
					return false;
				}
			}
			return true;
		}




		/// <summary>
		/// A message is written only if a logger exists, is enabled and has a level at least as
		/// high as this message's level.
		/// </summary>
		private static void Log(CmsLogger logger, int level, String category, String message) {
			if (logger == null || logger.GetLogLevel() < level || !logger.IsEnabled()) {
				return;
			}
			
			logger.Log(level, message, category);
		}

	}
}
