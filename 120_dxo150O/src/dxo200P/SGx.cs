/*
 * Runs a 16-byte block transform: the constructor expands the key once into 40 subkeys and 1024
 * table entries, and each Ub call processes the buffer cum with them.
 */
using System.Security.Cryptography;
namespace dxo200P
{
	internal sealed class SGx : SvF
	{
		private uint[] subKeys = new uint[40];
		private uint[] keyTables = new uint[1024];
		internal SGx(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int feedbackSize) :
            base(iv, 16, 16, mode, padding, feedbackSize)
		{
			SGa.MS(key, subKeys, keyTables);
			cuj = true;
			R = true;
		}
		protected override void Ub()
		{
			// CFB and OFB take SGa.MM; every other cipher mode falls through to SGa.Mv.
			bool flag = cuo != System.Security.Cryptography.CipherMode.CFB && cuo != System.Security.Cryptography.CipherMode.OFB;
			if (!flag)
			{
				SGa.MM(cum, subKeys, keyTables);
				return;
			}
			SGa.Mv(cum, subKeys, keyTables);
		}
	}
}
