/*
 * Mirrors the decrypting transform over base bj: the key fills the same five tables in the
 * constructor, and every block in jy goes through lN.S regardless of cipher mode.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
namespace XmlDataProvider
{
	internal sealed class BlowfishEncryptor : bj
	{
		private uint[] subkeys = new uint[18];

		private uint[] sBox0 = new uint[256];

		private uint[] sBox1 = new uint[256];

		private uint[] sBox2 = new uint[256];

		private uint[] sBox3 = new uint[256];

		internal BlowfishEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize) : base(iv, 8, 8, mode, padding, feedbackSize)
		{
			// Tables must be filled here, before any ProcessBlock call reads them.
			lN.e(key, this.subkeys, this.sBox0, this.sBox1, this.sBox2, this.sBox3);
			this.jb = true;
			this.jc = true;
		}

		protected override void ProcessBlock()
		{
			lN.S(this.jy, this.subkeys, this.sBox0, this.sBox1, this.sBox2, this.sBox3);
		}
	}
}
