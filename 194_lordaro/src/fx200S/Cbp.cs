/*
 * Expands the key once, at construction, into round keys and tables that each Ox call reads to
 * process cua.
 */
using System.Security.Cryptography;
namespace fx200S
{
	internal sealed class Cbp : CGt
	{
		private uint[] roundKeys = new uint[40];
		private uint[] keyTables = new uint[1024];
		internal Cbp(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize) : base(iv, 16, 16, mode, padding, feedbackSize)
		{
			CbF.Y(key, roundKeys, keyTables);
			ctx = true;
			cty = true;
		}
		protected override void Ox()
		{
			// CFB and OFB run f over cua; every other mode runs b.
			bool blockMode = R != CipherMode.CFB && !(R == CipherMode.OFB);
			if (!blockMode)
			{
				CbF.f(cua, roundKeys, keyTables);
			}
			else
			{
				CbF.b(cua, roundKeys, keyTables);
			}
		}
	}
}
