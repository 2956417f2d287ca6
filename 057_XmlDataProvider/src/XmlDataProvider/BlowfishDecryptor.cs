/*
 * The constructor fills an 18-entry array and four 256-entry tables from the key; ProcessBlock
 * then runs the block in jy through lN with those tables.
 */
using System.Security.Cryptography;
using System.Windows.Forms;
namespace XmlDataProvider
{
	internal sealed class BlowfishDecryptor : d
	{
		private uint[] subkeys = new uint[18];

		private uint[] sBox0 = new uint[256];

		private uint[] sBox1 = new uint[256];

		private uint[] sBox2 = new uint[256];

		private uint[] sBox3 = new uint[256];

		internal BlowfishDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize) : base(iv, 8, 8, mode, padding, feedbackSize)
		{
			lN.e(key, this.subkeys, this.sBox0, this.sBox1, this.sBox2, this.sBox3);
			this.jb = true;
			this.jc = true;
		}

		protected override void ProcessBlock()
		{
			// CFB and OFB call the encryptor's routine, as those modes apply the block function
			// forward both ways.
			bool flag = base.kc != CipherMode.CFB && base.kc != CipherMode.OFB;
			if (flag)
			{
				lN.h(this.jy, this.subkeys, this.sBox0, this.sBox1, this.sBox2, this.sBox3);
			}
			else
			{
				lN.S(this.jy, this.subkeys, this.sBox0, this.sBox1, this.sBox2, this.sBox3);
			}
		}
	}
}
