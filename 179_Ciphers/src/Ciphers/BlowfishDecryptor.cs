/*
 * Decrypts Blowfish blocks for the base transform, which calls ProcessBlock. The constructor
 * builds the key schedule once into this instance's own subkey and S-box arrays, and each block
 * processed later uses it.
 */
using System;
using System.Security;
using System.Security.Cryptography;
namespace Ciphers {
	internal sealed class BlowfishDecryptor :
		SymmetricTransformBase2 {
		private UInt32[] sBox0;
		private UInt32[] sBox2;
		private CryptoUtil.KeyBuffer keyBuffer;

		internal BlowfishDecryptor(Byte[] key, Byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding) {
			keyBuffer = new CryptoUtil.KeyBuffer();
			// These sizes match Blowfish: 18 words for the subkey array, and four 256-word
			// S-boxes.
			StateWordsL = new UInt32[18];
			sBox0 = new UInt32[256];
			keyBuffer.Words = new UInt32[256];
			sBox2 = new UInt32[256];
			StateWordsM = new UInt32[256];
			BlowfishEngine.InitializeKey(key, StateWordsL, sBox0, keyBuffer.Words, sBox2, StateWordsM);
			ReuseEnabled = true;
			MultiBlockEnabled = true;
		}

		[SecuritySafeCritical]
		static BlowfishDecryptor() {
			ResourceProvider.RegisterResourceResolver();
		}

		protected override void ProcessBlock() {
			// CFB and OFB run the cipher forward even when decrypting, so these modes call
			// EncryptBlock.
			if (Mode == CipherMode.CFB || Mode == CipherMode.OFB) {
				BlowfishEngine.EncryptBlock(InputBuffer, StateWordsL, sBox0, keyBuffer.Words, sBox2, StateWordsM);
			}
			else {
				BlowfishEngine.DecryptBlock(InputBuffer, StateWordsL, sBox0, keyBuffer.Words, sBox2, StateWordsM);
			}
		}
	}
}
