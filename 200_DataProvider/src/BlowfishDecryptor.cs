/*
 * Decrypts Blowfish blocks for the shared cipher base. The constructor expands the key once into
 * the P-array and four S-boxes, and each block the base hands over is run through them.
 */
using System.Security.Cryptography;

namespace DataProvider
{
	internal sealed class BlowfishDecryptor : DecryptingCipherBase
	{
		private uint[] pArray = new uint[18];

		private uint[] sBox0 = new uint[256];

		private uint[] sBox1 = new uint[256];

		private uint[] sBox2 = new uint[256];

		private uint[] sBox3 = new uint[256];

		internal BlowfishDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize)
			: base(iv, 8, 8, mode, padding, feedbackSize)
		{
			BlowfishKeySchedule.ExpandKey(key, pArray, sBox0, sBox1, sBox2, sBox3);
			book = true;
			endBook = true;
		}

		protected override void ApplyCipherMode()
		{
			// CFB and OFB build their keystream by encrypting feedback, so even decryption runs
			// the forward cipher here; other modes invert the block.
			bool flag = Mode == CipherMode.CFB || Mode == CipherMode.OFB;
			if (flag)
			{
				BlowfishKeySchedule.EncryptBlock(Block, pArray, sBox0, sBox1, sBox2, sBox3);
				return;
			}
			BlowfishKeySchedule.DecryptBlock(Block, pArray, sBox0, sBox1, sBox2, sBox3);
		}
	}
}
