/*
 * Encrypts Blowfish blocks for the shared cipher base, expanding the key once at construction into
 * the P-array and four S-boxes and applying the forward cipher to each 8-byte block in every mode.
 */
using System.Security.Cryptography;

namespace DataProvider
{
	internal sealed class BlowfishEncryptor : EncryptingCipherBase
	{
		private uint[] pArray = new uint[18];

		private uint[] sBox0 = new uint[256];

		private uint[] sBox1 = new uint[256];

		private uint[] sBox2 = new uint[256];

		private uint[] sBox3 = new uint[256];

		internal BlowfishEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize)
			: base(iv, 8, 8, mode, padding, feedbackSize)
		{
			BlowfishKeySchedule.ExpandKey(key, pArray, sBox0, sBox1, sBox2, sBox3);
			book = true;
			endBook = true;
		}

		protected override void ApplyCipher()
		{
			BlowfishKeySchedule.EncryptBlock(Block, pArray, sBox0, sBox1, sBox2, sBox3);
		}
	}
}
