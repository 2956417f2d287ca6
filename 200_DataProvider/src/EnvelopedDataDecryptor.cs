/*
 * Reads a CMS message that may arrive as raw bytes, as text, or as Base64 between BEGIN/END CMS
 * markers, and reports its recipients to the log sink. DecryptFrom reads 4096-byte blocks and lets
 * PemBlockReader cut away the markers. It decodes Base64 when needed and hands the bytes to Parse,
 * which feeds them with any leftover bytes to decoder.Gu. Once fsk is set on the encapsulated
 * field of the decoded SignedDataBody, ReportRecipients passes each recipient's issuer, serial,
 * encrypted key and cipher to sink.Rf, and reading stops.
 */
using System;
using System.Globalization;

namespace DataProvider {
	internal sealed class EnvelopedDataDecryptor {
		private LogSinkBase sink = null;
		private ContentInfoDecoder decoder = null;
		/// <summary>
		/// Bytes that decoder.Gu has not consumed yet; Parse puts them in front of the next block.
		/// </summary>
		private byte[] pendingBytes = new byte[0];
		/// <summary>
		/// Maps attribute type OIDs to the short labels used in issuer strings; types not listed
		/// keep their dotted OID.
		/// </summary>
		protected internal System.Collections.Hashtable oidDisplayNames = new System.Collections.Hashtable();
		
		private PemBlockReader pemReader = new PemBlockReader();
		private bool skipKeyLookup = false;
		internal EnvelopedDataDecryptor(LogSinkBase sink) {
			this.sink = sink;
			decoder = new ContentInfoDecoder();
			SystemUtils.SyncSet(oidDisplayNames, "1.2.840.113549.1.9.1", "E");
			SystemUtils.SyncSet(oidDisplayNames, "2.5.4.3", "CN");
			SystemUtils.SyncSet(oidDisplayNames, "2.5.4.6", "C");
			SystemUtils.SyncSet(oidDisplayNames, "2.5.4.7", "L");
			SystemUtils.SyncSet(oidDisplayNames, "2.5.4.8", "S");
			SystemUtils.SyncSet(oidDisplayNames, "2.5.4.9", "STREET");
			SystemUtils.SyncSet(oidDisplayNames, "2.5.4.10", "O");
			SystemUtils.SyncSet(oidDisplayNames, "2.5.4.11", "OU");
			SystemUtils.SyncSet(oidDisplayNames, "2.5.4.12", "T");
			SystemUtils.SyncSet(oidDisplayNames, "2.5.4.17", "PostalCode");
		}
		public void SetSkipKeyLookup(bool value) {
			skipKeyLookup = value;
		}
		public void DecryptFrom(string name, StreamWrapper input) {
			Base64Decoder base64 = null;
			bool firstChunk = true;
			int count = 0;
			byte[] readBuffer = new byte[4096];
			try {
				while ((count = input.ReadBuffer(readBuffer)) > 0) {
					byte[] chunk = readBuffer;
					int offset = 0;
					// a PEM block: search for its boundaries and use Base64 decoding
					if (pemReader.Feed(readBuffer, 0, count)) {
						chunk = pemReader.GetOutput();
						offset = pemReader.GetOffset();
						count = pemReader.GetLength();
						// Once the begin marker is fully matched, the body is taken as Base64.
						// Clearing firstChunk keeps the text check below from running.
						if (base64 == null && pemReader.IsComplete()) {
							firstChunk = false;
							base64 = new Base64Decoder();
						}
					}
					// Only the first block is checked for text; if it is not text, every block
					// goes to the parser undecoded.
					if (firstChunk) {
						// detect if base64 encoded
						if (SecureMimeDecoder.IsTextSample(chunk, offset, count)) {
							base64 = new Base64Decoder();
						}
						firstChunk = false;
					}
					if (base64 != null) {
						// One decoder instance is kept for the whole stream, since it holds an
						// unfinished group between blocks.
						chunk = base64.Decode(chunk, offset, count);
						count = chunk.Length;
					}
					Parse(chunk, 0, count);
					if (decoder.ContentField.k is SignedDataBody && ((SignedDataBody) decoder.ContentField.k).EncapsulatedContentField.fsk) {
						// recipient infos have been parsed
						ReportRecipients();
						break;
					}
				}
			} catch (System.IO.IOException ex) {
				throw new ArchiveException(ex);
			}
		}
		private void ReportRecipients() {
			try {
				SignedDataBody body = (SignedDataBody) decoder.ContentField.k;
				// Only the PKCS #7 data content type is accepted.
				if (!body.SignedContentField.G.fsl.Equals("1.2.840.113549.1.7.1")) {
					throw new ArchiveException(10193, "Unrecognized encrypted content type.");
				}
				if (body.EncapsulatedContentField.I() == 0) {
					throw new ArchiveException(10192, "No RecipientInfos specified!");
				}
				for (int index = 0; index < body.EncapsulatedContentField.I(); index++) {
					SignedDataFields recipient = (SignedDataFields) body.EncapsulatedContentField.l(index);
					byte[] encryptedKey = recipient.ContentInfoField.fsj;
					byte[] serialNumber = recipient.DigestAlgorithmsField.a.fsj;
					string serial = StringHelper.rP(serialNumber).ToUpper(CultureInfo.InvariantCulture);
					ItemList names = recipient.DigestAlgorithmsField.s.Q.p;
					string issuer = "";
					for (int n = 0; n < names.Count; n++) {
						RelativeDistinguishedName rdn = (RelativeDistinguishedName) names[n];
						ItemList attributes = rdn.p;
						for (int r = 0; r < attributes.Count; r++) {
							AttributeTypeAndValue attribute = (AttributeTypeAndValue) attributes[r];
							string type = attribute.U.fsl;
							string value = "";
							if (attribute.s.p == 30) {
								// BMPString
								value = StringHelper.sT(attribute.s.fsj, "UTF-16BE");
							} else if (attribute.s.p == 12) {
								// UTF8String
								value = StringHelper.rO(attribute.s.fsj);
							} else {
								value = StringHelper.rf(attribute.s.fsj);
							}
							if (SystemUtils.SyncGet(oidDisplayNames, type) != null) {
								type = (string) SystemUtils.SyncGet(oidDisplayNames, type);
							}
							// Each attribute is put in front of the earlier ones with CRLF between
							// them, so the issuer lists them in reverse order: CN=A followed by
							// O=B gives "O=B\r\nCN=A".
							issuer = type + "=" + value + (issuer.Length > 0 ? "\r\n" + issuer : issuer);
						}
					}
					// The OID is reported unchanged when key lookup is skipped. Otherwise it is
					// replaced by GetCipherAlgorithmName's result, with a key size of 0 unless the
					// parameters give one.
					string algorithm = body.SignedContentField.i.S.fsl;
					if (!skipKeyLookup) {
						BerNode parameters = body.SignedContentField.i.I;
						int keySize = 0;
						if (parameters.K() && parameters is ParameterSizeInfo) {
							// an explicit size was encoded
							keySize = ((ParameterSizeInfo) parameters).q();
						}
						algorithm = SecureMimeDecoder.GetCipherAlgorithmName(body.SignedContentField.i.S.fsl, keySize);
					}
					sink.Rf(issuer, serial, StringHelper.rP(encryptedKey).ToUpper(CultureInfo.InvariantCulture), algorithm);
				}
			} catch (Exception ex) {
				// Any failure, including the ArchiveExceptions above, is rethrown as
				// SmimeException 10192, with the ArchiveException code added to the message when
				// there is one.
				string message = "Unable to decrypt message: get recipient info - " + ArchiveException.A(ex);
				if (ex is ArchiveException) {
					message = message + " (Code " + ((ArchiveException) ex).U() + ")";
				}
				throw new SmimeException(10192, message);
			}
		}
		private int Parse(byte[] data, int offset, int count) {
			byte[] combined = new byte[pendingBytes.Length + count];
			IoUtil.CopyRange(pendingBytes, 0, combined, 0, pendingBytes.Length);
			IoUtil.CopyRange(data, offset, combined, pendingBytes.Length, count);
			// For example, 3 leftover bytes plus a 10-byte block make 13; if Gu consumes 8, the
			// last 5 become pendingBytes.
			int consumed = decoder.Gu(combined, 0);
			// keep the unconsumed bytes for the next call
			pendingBytes = new byte[combined.Length - consumed];
			IoUtil.CopyRange(combined, consumed, pendingBytes, 0, combined.Length - consumed);
			return consumed;
		}
	}
}
