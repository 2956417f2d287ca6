/*
 * Decrypts cipher data with AES, AES-GCM, DES or triple DES. BeginDecryption picks and keys the
 * cipher and resets state. dRR then feeds text pieces through Base64Codec: the first ivLength
 * bytes become the IV, and later bytes are decrypted as they arrive. diW finishes with a final
 * call. Plain bytes go to the target transformer when one was given; otherwise they collect for
 * GetDecryptedBytes. DecryptWithIv is a separate stream path and needs the same BeginDecryption
 * call first.
 */
using System;

namespace Archiving {
	/// <summary>
	/// Decrypts cipher data with a symmetric key.
	/// </summary>
	internal sealed class DecryptionTransform : AesAlgorithmBase {
		private XmlTransformerBase target;
		ByteBuffer input= new ByteBuffer();
		ByteBuffer iv= new ByteBuffer();
 		DesCipher des=null;
 		AesCipher aes=null;
 		TripleDesCipher tripleDes=null;
        private ArrayComparer decrypted = new ArrayComparer();
		/// <summary>
		/// IV size in bytes for the chosen algorithm: 16 for AES, 12 for AES-GCM, 8 for DES and
		/// triple DES.
		/// </summary>
		int ivLength = 0;
		/// <summary>
		/// 0 while IV bytes are still being gathered, and 1 once SetIv has run and cipher data is
		/// being decrypted.
		/// </summary>
		int state = 0;
        private TextBuffer resultText = new TextBuffer();

		public DecryptionTransform() : base(null, new object()) {
		}

		public void BeginDecryption(XmlTransformerBase output, ByteBuffer key, string algorithm) {
			target = output;

			decrypted.K();

			if (output != null) {
				K(((TraceWriterBase)output).V());
			}
			
			AlgorithmUri.dRo(algorithm);

			iv.dSm();
			resultText.D();

			e("Starting to decrypt data.");
			e(ee("Algorithm: {0}.", algorithm));

			state = 0;

			// GCM names also pass IsAesAlgorithm, so they take this branch and are adjusted
			// further down.
			if (this.IsAesAlgorithm()) {
				aes = new AesCipher(null, new object());

				// keyBits starts at 128. The AES256 check runs after the AES192 one, so it decides
				// if both were to hold.
				int keyBits = 128;
				
				if (this.eC(AlgorithmUri.y(), "AES192")) {
					keyBits = 192;
				}
				
				if (this.eC(AlgorithmUri.y(), "AES256")) {
					keyBits = 256;
				}

				aes.s(4);
				aes.K(keyBits);
				aes.c(key.dlv());
	
				ivLength = 16;

				if(this.IsAesGcmAlgorithm()) {
					ivLength= 12;
					aes.M(true);
					aes.G(128);	// tag length
					aes.b(6);	// GCM
				}
			}
			else {
				if(s(AlgorithmUri.y(), "DES")) {
					if (AuthenticatorBase.eeh) {
						throw new EdiException("DES is not supported in FIPS compliant mode.");
					}
					des = new DesCipher(null, new object());
					des.s(4);
					des.c(key.dlv());
					ivLength = 8;
				}
				else {
					// Any name that is neither AES nor matched as DES lands here and is treated as
					// triple DES.
					if (!IntegerConverter.xH(2)) {
						throw new EdiException("3DES is not supported in FIPS compliant mode.");
					}
					tripleDes = new TripleDesCipher(null, new object());
					tripleDes.s(4);
					tripleDes.c(key.dlv());
					ivLength= 8;
				}
			}
		}

		public override void dRR(String text) {
			Base64Codec codec = new Base64Codec(null, eeo);
			codec.n(ByteConverter.sQ(text));
			codec.f(1);
			codec.G();
			input.dCk(codec.f());

			ProcessInput(false);
		}

		/// <summary>
		/// Reads the IV from the head of source, then runs the chosen cipher over the rest into
		/// destination. A read that returns fewer than ivLength bytes throws before any decryption
		/// starts.
		/// </summary>
		public void DecryptWithIv(NativeStream source, NativeStream destination) {
			byte[] byteIV= new byte[ivLength];
			int ivBytes = source.dgC(byteIV);

			if(ivBytes != byteIV.Length) {
				throw new EdiException("Cannot read IV");
			}

			if (this.IsAesAlgorithm()) {
				aes.n(byteIV);
				aes.YU(source);
				aes.YD(destination);
				aes.jF();
			}
			else {
				if (s(AlgorithmUri.y(), "DES")) {
					if (AuthenticatorBase.eeh) {
						throw new EdiException("DES is not supported in FIPS compliant mode.");
					}

					des.n(byteIV);
					des.YU(source);
					des.YD(destination);
					des.jF();
				}
				else {
					if (!IntegerConverter.xH(2)) {
						throw new EdiException("3DES is not supported in FIPS compliant mode.");
					}

					tripleDes.n(byteIV);
					tripleDes.YU(source);
					tripleDes.YD(destination);
					tripleDes.jF();
				}
			}
		}

		public override void diW() {
			ProcessInput(true);
			e("Decrypting finished.");
			A(ee("Decrypt result: {0}", resultText.y()));
		}

		public byte[] GetDecryptedBytes() {
			return decrypted.V();
		}

		private void ProcessInput(bool isFinal) {
			int available = input.dSd();
			ByteBuffer chunk = new ByteBuffer();
			chunk.b(input.dlv(), available);
			eX(input, available);

			if (state == 0) {
				// count is the smaller of the bytes at hand and the IV bytes still missing. With
				// ivLength 16, a first 10-byte chunk fills 10 IV bytes and decrypts nothing. A
				// next 30-byte chunk supplies the other 6, the IV is set, and the remaining 24 go
				// to DecryptBlock in the same call.
				int count = chunk.dSd() > ivLength - iv.dSd() ? ivLength - iv.dSd() : chunk.dSd();
				if (count > 0) {
					iv.M(chunk.dlv(), count);
					eX(chunk, count);
				}

				if (iv.dSd() == ivLength) {
					this.SetIv(iv.dlv());
					state = 1;
				}
			}

			// This is not an else, so the call that completes the IV also decrypts what is left of
			// its chunk.
			if (state == 1) {
				this.DecryptBlock(chunk.dlv(), isFinal);
			}
		}
		
		private void SetIv(byte[] ivBytes) {
			if (this.IsAesAlgorithm()) {
				aes.n(ivBytes);
			}
			else {
				if (s(AlgorithmUri.y(), "DES")) {
					if (AuthenticatorBase.eeh) {
						throw new EdiException("DES is not supported in FIPS compliant mode.");
					}
					des.n(ivBytes);
				}
				else {
					if (!IntegerConverter.xH(2)) {
						throw new EdiException("3DES is not supported in FIPS compliant mode.");
					}
					tripleDes.n(ivBytes);
				}
			}
		}

		private void DecryptBlock(byte[] data, bool isFinal) {
			byte[] result= null;
			
			if (this.IsAesAlgorithm()) {
				result = aes.V(data, isFinal);
			}
			else {
				if (s(this.AlgorithmUri.y(), "DES")) {
					if (AuthenticatorBase.eeh) {
						throw new EdiException("DES is not supported in FIPS compliant mode.");
					}
					result = des.V(data, isFinal);
				}
				else {
					if (!IntegerConverter.xH(2)) {
						throw new EdiException("3DES is not supported in FIPS compliant mode.");
					}
					result = tripleDes.V(data, isFinal);
				}
			}

			// An empty result from the cipher emits nothing.
			if (result.Length > 0) {
				TraceResult(result);
				// With a target, the plain bytes are passed on at once through Ex and are not
				// added to decrypted. Without one, they accumulate for GetDecryptedBytes.
				if (target != null) {
					target.Ex(0, ByteConverter.sI(result));
				}
				else {
					decrypted.e(result);
				}
			}
		}
		
		private void TraceResult(byte[] data) {
			if (V() != null && V().dgo() == 3) {
				resultText.dRu(ByteConverter.sI(data));
			}
		}
	}
}
