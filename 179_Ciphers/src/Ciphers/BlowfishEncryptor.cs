/*
 * Encrypts Blowfish blocks. The constructor builds the key schedule once into an 18-word subkey
 * array and four 256-word S-boxes, and TransformBlock2 encrypts InputBuffer with them whenever the
 * base transform calls it.
 */
using System;
using System.Security;
using System.Security.Cryptography;
namespace Ciphers {
	internal sealed class BlowfishEncryptor :
		BlockCipherTransform {
		private UInt32[] sBox0;
		private MarshalHelper.WordBuffers wordBuffers;

		internal BlowfishEncryptor(Byte[] key, Byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding) {
			wordBuffers.Words = new UInt32[18];
			sBox0 = new UInt32[256];
			wordBuffers.Mask = new UInt32[256];
			EncryptKeys = new UInt32[256];
			DecryptKeys = new UInt32[256];
			BlowfishEngine.InitializeKey(key, wordBuffers.Words, sBox0, wordBuffers.Mask, EncryptKeys, DecryptKeys);
			ReuseEnabled = true;
			MultiBlockEnabled = true;
		}

		[SecuritySafeCritical]
		static BlowfishEncryptor() {
			ResourceProvider.RegisterResourceResolver();
		}

		protected override void TransformBlock2() {
			// Encryption runs the cipher forward in every mode, so unlike the decryptor this needs
			// no mode check.
			BlowfishEngine.EncryptBlock(InputBuffer, wordBuffers.Words, sBox0, wordBuffers.Mask, EncryptKeys, DecryptKeys);
		}
	}
}
