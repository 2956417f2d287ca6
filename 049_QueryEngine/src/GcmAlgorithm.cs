/*
 * Provides an authenticated cipher with 128-bit blocks, 256-bit keys and 128-bit tags, along with
 * its encrypting and decrypting transforms. Each transform hands all block work, counter stepping,
 * final-block handling and tag handling to its own GcmCore instance. The counter set through
 * SetCounter is copied into a transform only when that transform is created, so it must be set
 * first.
 */
using System.Security.Cryptography;

namespace QueryEngine {
	internal sealed class GcmAlgorithm : AuthenticatedCipher {
		private long m_counter = 0L;
		private bool m_bakedAuthenticatedData = false;

		public GcmAlgorithm() {
			LegalBlockSizesValue = new KeySizes[]
			{
				new KeySizes(128, 128, 0)
			};
			LegalKeySizesValue = new KeySizes[]
			{
				new KeySizes(256, 256, 0)
			};
			adc = new KeySizes[]
			{
				new KeySizes(128, 128, 64)
			};
			KeySizeValue = 256;
			BlockSizeValue = 128;
			FeedbackSizeValue = base.BlockSize;
			m_bakedAuthenticatedData = false;
			// Runs after the size tables above are assigned.
			O(128);
		}

		/// <summary>
		/// Only 128-bit tags are accepted.
		/// </summary>
		protected override bool IsValidTagSize(int bits) {
			return bits == 128;
		}

		public override void GenerateKey() {
			A(AsymmetricKeys.p(base.KeySize / 8));
		}

		public override void GenerateIV() {
			// New IVs are 12 bytes long, not one block.
			SetIV(AsymmetricKeys.p(12));
		}

		public void SetCounter(long v) {
			m_counter = v;
		}

		public override CipherTransform CreateAuthEncryptor(byte[] key, byte[] iv, byte[] authenticatedData) {
			// The encryptor receives a() as its stream feedback value, while the decryptor below
			// is given a fixed 16.
			return new GcmAlgorithm.GcmEncryptor(key, iv, authenticatedData, a(), m_counter, m_bakedAuthenticatedData);
		}

		public override CipherTransform CreateAuthDecryptor(byte[] key, byte[] iv, byte[] authenticatedData, byte[] tag) {
			return new GcmAlgorithm.GcmDecryptor(key, iv, authenticatedData, tag, m_counter, m_bakedAuthenticatedData);
		}

		internal sealed class GcmEncryptor : EncryptTransformBase, CipherTransform {
			private GcmCore m_stateValues = new GcmCore();

			/// <summary>
			/// The final false/true argument to q and the tag passed to it (null here) set this
			/// core up for encryption.
			/// </summary>
			internal GcmEncryptor(byte[] key, byte[] iv, byte[] authenticatedData, int streamFeedback, long offset, bool bakedAuthenticatedData) : base(iv, 16, 16, CipherMode.CBC, PaddingMode.None, 16) {
				aby = true;
				abz = true;
				acq = true;
				m_stateValues.q(key, iv, authenticatedData, null, streamFeedback, offset, true);
				m_stateValues.S(bakedAuthenticatedData);
			}

			public override void EncryptBlocks(byte[] input, byte[] output, int count) {
				// Null takes the place of the ciphertext argument that the decryptor passes.
				m_stateValues.n(input, output, null, count);
			}

			protected override void AdvanceCounter() {
				// The core returns the next counter value, which replaces acf.
				acf = m_stateValues.Y(acf);
			}

			public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) {
				byte[] result = m_stateValues.L(inputBuffer, inputOffset, inputCount);
				return result;
			}

			public byte[] GetTag() {
				// The tag comes from the core's state, so it is read after TransformFinalBlock.
				byte[] result = m_stateValues.R();
				return result;
			}

			public void SetTag(byte[] tag) {
				// An encryptor produces its own tag, so setting one is rejected with
				// CodecException.
				throw new CodecException("Encrypt cannot set tag.");
			}
		}

		internal sealed class GcmDecryptor : DecryptTransformBase, CipherTransform {
			private GcmCore m_stateValues = new GcmCore();

			internal GcmDecryptor(byte[] key, byte[] iv, byte[] authenticatedData, byte[] tag, long lowerLengthBound, bool bakedAuthenticatedData) : base(iv, 16, 16, CipherMode.CBC, PaddingMode.None, 16) {
				aby = true;
				abz = true;
				acq = true;
				// The expected tag is handed to the core at construction; SetTag can replace it
				// later through W.
				this.m_stateValues.q(key, iv, authenticatedData, tag, 16, lowerLengthBound, false);
				this.m_stateValues.S(bakedAuthenticatedData);
			}

			/// <summary>
			/// Unlike encryption, the ciphertext block is passed on to the core as well.
			/// </summary>
			public override void DecryptBlocks(byte[] input, byte[] output, byte[] cipherText, int count) {
				this.m_stateValues.n(input, output, cipherText, count);
			}

			protected override void AdvanceCounter() {
				acf = this.m_stateValues.L(acf);
			}

			public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) 
			{
				byte[] result = this.m_stateValues.L(inputBuffer, inputOffset, inputCount);
				return result;
			}

			public byte[] GetTag() {
				byte[] result = m_stateValues.R();
				return result;
			}

			public void SetTag(byte[] tag) {
				m_stateValues.W(tag);
			}
		}
	}
}
