/*
 * Encrypts 16-byte blocks for the base class's chaining logic, expanding the key into subkeys and
 * S-box tables once, at construction.
 */
using System;
using System.Security.Cryptography;

namespace QuickBooksAdapter {
	internal sealed class EncryptorTransform : EncryptorBase {
		private UInt32[] subKeys = new UInt32[40];
		private UInt32[] sBoxes = new UInt32[1024];
		internal EncryptorTransform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 16, 16, mode, padding) {
			CipherCore.ExpandKey(key, subKeys, sBoxes);
			transformReady = true;
			keyExpanded = true;
		}

		protected override void EncryptBlock() {
			CipherCore.Encrypt(blockBuffer, subKeys, sBoxes);
		}
	}
}
