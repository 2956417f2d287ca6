/*
 * Decrypts 16-byte blocks while the base class applies the chaining mode. The constructor expands
 * the key into subkeys and S-box tables once.
 */
using System;
using System.Security.Cryptography;

namespace QuickBooksAdapter {
	internal sealed class DecryptorTransform : DecryptorBase {
		private UInt32[] subKeys = new UInt32[40];
		private UInt32[] sBoxes = new UInt32[1024];
		internal DecryptorTransform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 16, 16, mode, padding) {
			CipherCore.ExpandKey(key, subKeys, sBoxes);
			transformReady = true;
			keyExpanded = true;
		}

		protected override void DecryptBlock() {
			// CFB and OFB create a keystream by encrypting feedback, so decryption also runs the
			// forward cipher.
			if (cipherMode == CipherMode.CFB || cipherMode == CipherMode.OFB) {
				CipherCore.Encrypt(blockBuffer, subKeys, sBoxes);
			} else {
				CipherCore.Decrypt(blockBuffer, subKeys, sBoxes);
			}
		}
	}
}
