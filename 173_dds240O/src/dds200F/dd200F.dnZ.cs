namespace dds200F {
	/// <summary>
	/// AES with 128 to 256 bit keys in 64 bit steps and a fixed 128 bit block; the defaults are a
	/// 256 bit key, CBC mode and no padding.
	/// </summary>
	class AesCipher : dne {
		public AesCipher() {
			this.LegalKeySizesValue = new System.Security.Cryptography.KeySizes[] {
				new System.Security.Cryptography.KeySizes(128, 256, 64)
			};

			this.LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[] {
				new System.Security.Cryptography.KeySizes(128, 128, 0)
			};

			this.BlockSizeValue = 128;
			this.FeedbackSizeValue = 128;
			this.KeySizeValue = 256;
			this.ModeValue = System.Security.Cryptography.CipherMode.CBC;
			// With no padding, input must already be a whole number of 16-byte blocks.
			this.PaddingValue = System.Security.Cryptography.PaddingMode.None;
		}
		// Summary:
		//     Generates a random key to be used for the encryption transformation.
		public override void GenerateKey() {
			// Key length in bytes is the key size over eight, so 32 bytes for a 256 bit key.
			Vi(dWb.sC(KeySizeValue / 8));
		}
		//
		// Summary:
		//     Generates a random initialization vector (IV) to be used for the encryption transformation.
		public override void GenerateIV() {
			// The IV is one block long, 16 bytes.
			VF(dWb.sC(BlockSizeValue / 8));
		}

		// Summary:
		//     Creates a symmetric AES decryptor object with the specified Key and initialization
		//     vector (IV).
		//
		// Parameters:
		//   rgbKey:
		//     The secret key to use for the symmetric algorithm.
		//
		//   rgbIV:
		//     The initialization vector to use for the symmetric algorithm.
		//
		// Returns:
		//     A symmetric AES decryptor object.
		public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) {
			return new dWA(rgbKey, rgbIV, this.ModeValue, this.PaddingValue, this.FeedbackSizeValue);
		}
		//
		// Summary:
		//     Creates a symmetric AES encryptor object using the specified Key and initialization
		//     vector (IV).
		//
		// Parameters:
		//   rgbKey:
		//     The secret key to use for the symmetric algorithm.
		//
		//   rgbIV:
		//     The initialization vector to use for the symmetric algorithm.
		//
		// Returns:
		//     A symmetric AES encryptor object.
		public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) {
			return new dWj(rgbKey, rgbIV, this.ModeValue, this.PaddingValue, this.FeedbackSizeValue);
		}

	}
}
