/*
 * Encrypts RC2 through the block-encryptor base with 8-byte blocks, expanding the key once and
 * calling one routine for every mode.
 */
using System.Security.Cryptography;

namespace DataProvider {
	internal sealed class Rc2EncryptTransform : BlockEncryptorBase {
		private int[] expandedKey;
		internal Rc2EncryptTransform (byte[] rgbKey, byte[] rgbIV, CipherMode mode, PaddingMode padding, int feedback) : base(rgbIV, 8, 8, mode, padding, feedback) {
			expandedKey = Rc2Core.B(rgbKey);
			fir = true;
			fis = true;
		}

		protected override void EncryptBlockCore () {
			Rc2Core.K(fiw, expandedKey);
		}
	}
}
