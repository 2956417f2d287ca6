/*
 * Encrypts a stream of bytes with AES (including a GCM variant), DES or 3DES, and turns the result
 * into text chunks. Initialize must run first: it picks the engine from the algorithm name, sizes
 * the IV and seeds pendingBytes from it. EncryptBytes can then be called any number of times,
 * followed by EncryptSource once to finish. Both go through EncryptChunk, which sends text to
 * outputProcessor when one was given and otherwise collects it in encryptedText for GenerateIv.
 * TransformData is a separate path that runs the selected engine between two CmsContent objects.
 */
namespace QueryRewriting
{
	internal sealed class StreamEncryptor : AesAlgorithmBase
	{
		private XmlProcessorBase outputProcessor;
		private DesEngine desEngine;
		private AesEngine aesEngine;
		private TripleDesEngine tripleDesEngine;
		private ByteBuffer3 pendingBytes = new ByteBuffer3();
		private TextBuilder2 debugOutput = new TextBuilder2();
		private TextBuilder2 encryptedText = new TextBuilder2();
		public StreamEncryptor () : base(null, new object())
		{
		}
		public void Initialize(XmlProcessorBase processor, ByteBuffer3 key, string algorithm) {
			TextBuilder2 iv = new TextBuilder2 ();
			outputProcessor = processor;
			AlgorithmName.V(algorithm);
			CreateIvBytes(algorithm, iv);
			encryptedText.c();
			debugOutput.c();
			if (processor != null) {
				m (processor.t());
			}
			this.l("Starting to encrypt data.");
			this.l(Ne ("Algorithm: {0}.", algorithm));
			if (IsAesAlgorithm()) {
				aesEngine = new AesEngine(null, new object ());
				// The key size defaults to 128 and is raised by the Z checks for AES192 and
				// AES256; for example, AES256 gives 256.
				int keySize = 128;
				if (Z (AlgorithmName.b (), "AES192")) {
					keySize = 192;
				}
				if (Z (AlgorithmName.b (), "AES256")) {
					keySize = 256;
				}
				aesEngine.k(keySize);
				aesEngine.S (key.c ());
				aesEngine.I (iv.Y ());
				if (this.IsAesGcmAlgorithm ()) {
					aesEngine.MX (true);
					aesEngine.Mk (128);
					aesEngine.c (6);
				}
			} else if (CipherProcessorBase.l (AlgorithmName.b (), "DES")) {
				// The same mode checks are repeated in TransformData and EncryptChunk, so a
				// setting changed after Initialize still blocks later calls.
				if (CryptoSettings.evv) {
					throw new PgpException ("DES is not supported in FIPS compliant mode.");
				}
				desEngine = new DesEngine (null, new object ());
				desEngine.S (key.c ());
				desEngine.I (iv.Y ());
			} else {
				if (!CryptoEngine.IsFipsOrLegacyAllowed ()) {
					throw new PgpException ("3DES is not supported in FIPS compliant mode.");
				}
				tripleDesEngine = new TripleDesEngine (null, new object ());
				tripleDesEngine.S (key.c ());
				tripleDesEngine.I (iv.Y ());
			}
			pendingBytes.l(iv.Y(), iv.S ());
		}
		public void EncryptBytes(byte[] data) {
			this.EncryptChunk(data, false);
		}
		public void TransformData(CmsContent input, CmsContent output, bool writeIv) {
			if (IsAesAlgorithm()) {
				// When writeIv is set, output first receives the engine's D() value, before any
				// transformed data.
				if (writeIv) {
					output.dPz (aesEngine.D ());
				}
				aesEngine.jg (input);
				aesEngine.jc (output);
				aesEngine.MJ ();
			} else if (CipherProcessorBase.l (AlgorithmName.b (), "DES")) {
				if (CryptoSettings.evv) {
					throw new PgpException ("DES is not supported in FIPS compliant mode.");
				}
				if (writeIv) {
					output.dPz (desEngine.D ());
				}
				desEngine.jg (input);
				desEngine.jc (output);
				desEngine.MJ ();
			} else {
				if (!CryptoEngine.IsFipsOrLegacyAllowed ()) {
					throw new PgpException ("3DES is not supported in FIPS compliant mode.");
				}
				if (writeIv) {
					output.dPz (tripleDesEngine.D ());
				}
				tripleDesEngine.jg (input);
				tripleDesEngine.jc (output);
				tripleDesEngine.MJ ();
			}
		}
		/// <summary>
		/// Passes isFinal as true with CryptoSettings.a as the data, so EncryptChunk flushes every
		/// pending byte. The collected debug text is then passed on and cleared.
		/// </summary>
		public void EncryptSource() {
			this.EncryptChunk(CryptoSettings.a, true);
			this.l("Encrypting finished.");
			this.H (Ne ("Encrypt result: {0}", debugOutput.b ()));
			debugOutput.c();
		}
		public string GenerateIv() {
			Base64Transform encoder = new Base64Transform (null, x);
			encoder.q(1);
			encoder.H (encryptedText.Y ());
			encoder.I ();
			encoder.b ();
			encryptedText.S (encoder.W ());
			string result = encryptedText.b ();
			return result;
		}
		private void EncryptChunk(byte[] data, bool isFinal) {
			byte[] encrypted = null;
			if (IsAesAlgorithm()) {
				encrypted = aesEngine.U (data, isFinal);
			} else if (CipherProcessorBase.l (AlgorithmName.b (), "DES")) {
				if (CryptoSettings.evv) {
					throw new PgpException ("DES is not supported in FIPS compliant mode.");
				}
				encrypted = desEngine.U (data, isFinal);
			} else {
				if (!CryptoEngine.IsFipsOrLegacyAllowed ()) {
					throw new PgpException ("3DES is not supported in FIPS compliant mode.");
				}
				encrypted = tripleDesEngine.U (data, isFinal);
			}
			if (encrypted.Length > 0) {
				pendingBytes.F (encrypted);
				// Non-final calls flush only whole 3-byte groups and keep the remainder for the
				// next call; the final call flushes everything. Example: 20 pending bytes send 18
				// and keep 2.
				int count = pendingBytes.J () / 3 * 3;
				TextBuilder2 chunk = new TextBuilder2 ();
				ByteBuffer3 block = new ByteBuffer3 ();
				if (isFinal) {
					count = pendingBytes.J ();
				}
				block.l (pendingBytes.c (), count);
				chunk.V (StringHelper2.aU (StringHelper2.G (block.c (), false)));
				Nb (pendingBytes, count);
				this.AppendDebugOutput (chunk.b ());
				// Each chunk goes to exactly one place: outputProcessor when it was set, otherwise
				// encryptedText.
				if (outputProcessor != null) {
					outputProcessor.Cz (0, chunk.b ());
				} else {
					encryptedText.R(chunk.b ());
				}
			}
		}
		private void AppendDebugOutput(string text) {
			// Text is kept only when this.t() exists and its dPj() is 3.
			if (this.t () != null && this.t ().dPj () == 3) {
				debugOutput.R (text);
			}
		}
		/// <summary>
		/// Sizes are chosen in bits and divided by 8: AES gives 16 bytes and DES or 3DES gives 8.
		/// The GCM check runs last and overrides both with 12.
		/// </summary>
		private void CreateIvBytes(string algorithm, TextBuilder2 iv) {
			int size = 0;
			if (IsAesAlgorithm()) {
				size = 128;
			}
			if (CipherProcessorBase.l (algorithm, "DES") || CipherProcessorBase.l (algorithm, "3DES")) {
				size = 64;
			}
			if (this.IsAesGcmAlgorithm ()) {
				size = 96;
			}
			size /= 8;
			iv.c();
			BigEndianWriter.R(iv, size);
		}
	}
}
