/*
 * Encrypts a byte stream with AES, DES or 3DES and emits the ciphertext as encoded text.
 * BeginEncryption picks the algorithm, IV and key and must come first; EncryptBlock can then be
 * called repeatedly and FinishEncryption once to flush. Each pass encodes whole three-byte groups
 * from pendingBytes and sends the text to the output filter, or, when there is none, to
 * resultBuffer for GetEncryptedResult. TransformBlock instead runs the chosen transform between
 * two cipher streams.
 */
namespace QueryRewriting {
	internal sealed class XmlEncryptor : AesCipherBase {
		private XmlNamespaceFilter outputFilter;

		private DesTransform desTransform;

		private AesTransform aesTransform;

		private TripleDesTransform tripleDesTransform;

		/// <summary>
		/// Holds bytes awaiting encoding across ProcessData calls; BeginEncryption seeds it from
		/// the IV as its last step.
		/// </summary>
		private ByteBuffer pendingBytes = new ByteBuffer();

		private TextBuffer logBuffer = new TextBuffer();

		private TextBuffer resultBuffer = new TextBuffer();

		public XmlEncryptor() : base(null, new object()) {
		}

		public void BeginEncryption(XmlNamespaceFilter filter, ByteBuffer key, string algorithm) {
			TextBuffer iv = new TextBuffer();
			outputFilter = filter;
			this.algorithmName.k(algorithm);
			GenerateIv(algorithm, iv);
			resultBuffer.v();
			logBuffer.v();
			bool skip = filter == null;
			if (!skip) {
				L(filter.W());
			}
			W("Starting to encrypt data.");
			W(ON("Algorithm: {0}.", algorithm));
			int keySize;
			skip = !this.IsAesAlgorithm();
			if (!skip) {
				this.aesTransform = new AesTransform(null, new object());
				// The AES key size defaults to 128 bits and is raised by name, e.g. AES192 gives
				// 192 and AES256 gives 256.
				keySize = 128;
				skip = !this.Oi(this.algorithmName.L(), "AES192");
				if (!skip) {
					keySize = 192;
				}
				skip = !this.Oi(this.algorithmName.L(), "AES256");
				if (!skip) {
					keySize = 256;
				}
				this.aesTransform.L(keySize);
				this.aesTransform.s(key.u());
				this.aesTransform.E(iv.M());
				// GCM variants get three further transform settings on top of the AES ones.
				skip = !IsAesGcmAlgorithm();
				if (!skip) {
					this.aesTransform.N(true);
					this.aesTransform.r(128);
					this.aesTransform.W(6);
				}
			} else {
				// A non-AES name selects DES only when it is exactly DES and 3DES otherwise; DES
				// is refused in FIPS mode and 3DES whenever Platform.IsTripleDesAllowed() is
				// false.
				skip = !ProcessorBase.z(this.algorithmName.L(), "DES");
				if (!skip) {
					skip = !EmptyArrays.isFipsEnabled;
					if (!skip) {
						throw new As4Exception("DES is not supported in FIPS compliant mode.");
					}
					desTransform = new DesTransform(null, new object());
					desTransform.s(key.u());
					desTransform.E(iv.M());
				} else {
					skip = Platform.IsTripleDesAllowed();
					if (!skip) {
						throw new As4Exception("3DES is not supported in FIPS compliant mode.");
					}
					this.tripleDesTransform = new TripleDesTransform(null, new object());
					this.tripleDesTransform.s(key.u());
					this.tripleDesTransform.E(iv.M());
				}
			}
			pendingBytes.G(iv.M(), iv.q());
		}

		public void EncryptBlock(byte[] data) {
			ProcessData(data, false);
		}

		/// <summary>
		/// When writeIv is true the transform's r() value is written to output before the data.
		/// </summary>
		public void TransformBlock(CipherStream input, CipherStream output, bool writeIv) {
			bool skip = !this.IsAesAlgorithm();
			if (!skip) {
				skip = !writeIv;
				if (!skip) {
					output.VOw(this.aesTransform.r());
				}
				this.aesTransform.sQ(input);
				this.aesTransform.si(output);
				this.aesTransform.fP();
			} else {
				skip = !ProcessorBase.z(this.algorithmName.L(), "DES");
				if (!skip) {
					skip = !EmptyArrays.isFipsEnabled;
					if (!skip) {
						throw new As4Exception("DES is not supported in FIPS compliant mode.");
					}
					skip = !writeIv;
					if (!skip) {
						output.VOw(desTransform.r());
					}
					desTransform.sQ(input);
					desTransform.si(output);
					desTransform.fP();
				} else {
					skip = Platform.IsTripleDesAllowed();
					if (!skip) {
						throw new As4Exception("3DES is not supported in FIPS compliant mode.");
					}
					skip = !writeIv;
					if (!skip) {
						output.VOw(this.tripleDesTransform.r());
					}
					this.tripleDesTransform.sQ(input);
					this.tripleDesTransform.si(output);
					this.tripleDesTransform.fP();
				}
			}
		}

		public void FinishEncryption() {
			ProcessData(EmptyArrays.edg, true);
			W("Encrypting finished.");
			t(ON("Encrypt result: {0}", logBuffer.L()));
			logBuffer.v();
		}

		public string GetEncryptedResult() {
			SymmetricEncryptor encoder = new SymmetricEncryptor(null, edu);
			encoder.ie(1);
			encoder.Y(resultBuffer.M());
			encoder.v();
			encoder.N();
			resultBuffer.E(encoder.L());
			string result = resultBuffer.L();
			return result;
		}

		/// <summary>
		/// The same algorithm checks as in BeginEncryption run again, so a FIPS change made
		/// mid-stream makes the next block fail.
		/// </summary>
		private void ProcessData(byte[] data, bool isFinal) {
			bool skip = !this.IsAesAlgorithm();
			byte[] output = null;
			if (!skip) {
				output = this.aesTransform.i(data, isFinal);
			} else {
				skip = !ProcessorBase.z(this.algorithmName.L(), "DES");
				if (!skip) {
					skip = !EmptyArrays.isFipsEnabled;
					if (!skip) {
						throw new As4Exception("DES is not supported in FIPS compliant mode.");
					}
					output = desTransform.i(data, isFinal);
				} else {
					skip = Platform.IsTripleDesAllowed();
					if (!skip) {
						throw new As4Exception("3DES is not supported in FIPS compliant mode.");
					}
					output = this.tripleDesTransform.i(data, isFinal);
				}
			}
			// An empty transform output adds nothing and writes nothing.
			skip = output.Length <= 0;
			if (!skip) {
				pendingBytes.t(output);
				// Except on the final pass, the length is pendingBytes.D() rounded down to a
				// multiple of three, e.g. 20 pending bytes give 18, which is also the length
				// passed to OL.
				int length = pendingBytes.D() / 3 * 3;
				TextBuffer encoded = new TextBuffer();
				ByteBuffer chunk = new ByteBuffer();
				skip = !isFinal;
				if (!skip) {
					length = pendingBytes.D();
				}
				chunk.G(pendingBytes.u(), length);
				encoded.k(StringHelper.qp(StringHelper.N(chunk.u(), false)));
				OL(pendingBytes, length);
				AppendLog(encoded.L());
				// With no filter the encoded text accumulates in resultBuffer, which
				// GetEncryptedResult later processes.
				skip = outputFilter == null;
				if (!skip) {
					outputFilter.WriteEventText(0, encoded.L());
				} else {
					resultBuffer.B(encoded.L());
				}
			}
		}

		/// <summary>
		/// Encoded text is kept for the completion log only at log level 3; FinishEncryption logs
		/// and clears it.
		/// </summary>
		private void AppendLog(string text) {
			bool skip = W() == null || !(W().GetLogLevel() == 3);
			if (!skip) {
				logBuffer.B(text);
			}
		}

		/// <summary>
		/// Sizes are in bits and then divided into bytes: AES 16, DES and 3DES 8, AES-GCM 12. The
		/// GCM check runs last, so it overrides the AES size.
		/// </summary>
		private void GenerateIv(string algorithm, TextBuffer iv) {
			int size = 0;
			bool skip = !this.IsAesAlgorithm();
			if (!skip) {
				size = 128;
			}
			skip = !ProcessorBase.z(algorithm, "DES") && !ProcessorBase.z(algorithm, "3DES");
			if (!skip) {
				size = 64;
			}
			skip = !IsAesGcmAlgorithm();
			if (!skip) {
				size = 96;
			}
			size /= 8;
			iv.v();
			EncodingHelper.AppendIntBytes(iv, size);
		}
	}
}
