/*
 * Pairs an encrypting and a decrypting transform over an 8-byte block cipher: each constructor
 * expands the key into its own 18-entry array and four 256-entry tables, then the base class
 * handles mode and padding and calls back once per block.
 */
using System.Security.Cryptography;
namespace App.Querying
{
	internal sealed class EncryptTransform2 : BlockTransformBase
	{
		/// <summary>
		/// Filled once by key expansion in the constructor and only read afterwards, once per
		/// block.
		/// </summary>
		private uint[] pArray = new uint[18];

		private uint[] sBox0 = new uint[256];

		private uint[] sBox1 = new uint[256];

		private uint[] sBox2 = new uint[256];

		private uint[] sBox3 = new uint[256];

		internal EncryptTransform2(byte[] rgbKey, byte[] rgbIV, CipherMode mode, PaddingMode padding)
			: base(rgbIV, 8, 8, mode, padding)
		{
			BlowfishEngine.ExpandKey(rgbKey, this.pArray, this.sBox0, this.sBox1, this.sBox2, this.sBox3);
			base.CanReuse = true;
			base.CanTransformMultiple = true;
		}

		protected override void EncryptBlock()
		{
			BlowfishEngine.Encipher(base.Block, this.pArray, this.sBox0, this.sBox1, this.sBox2, this.sBox3);
		}
	}
	internal sealed class DecryptTransform : CipherTransformBase
	{
		private uint[] pArray = new uint[18];

		private uint[] sBox0 = new uint[256];

		private uint[] sBox1 = new uint[256];

		private uint[] sBox2 = new uint[256];

		private uint[] sBox3 = new uint[256];

		internal DecryptTransform(byte[] rgbKey, byte[] rgbIV, CipherMode mode, PaddingMode padding)
			: base(rgbIV, 8, 8, mode, padding)
		{
			BlowfishEngine.ExpandKey(rgbKey, this.pArray, this.sBox0, this.sBox1, this.sBox2, this.sBox3);
			base.CanReuse = true;
			base.CanTransformMultiple = true;
		}

		protected override void DecryptBlock()
		{
			// CFB and OFB run the block cipher forward in both directions, so decryption in those
			// modes enciphers the block rather than deciphering it.
			bool notFeedbackMode = base.Mode != CipherMode.CFB && base.Mode != CipherMode.OFB;
			if (!notFeedbackMode)
			{
				BlowfishEngine.Encipher(base.Block, this.pArray, this.sBox0, this.sBox1, this.sBox2, this.sBox3);
			}
			else
			{
				BlowfishEngine.Decipher(base.Block, this.pArray, this.sBox0, this.sBox1, this.sBox2, this.sBox3);
			}
		}
	}
}
