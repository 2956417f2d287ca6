using System.Security;


namespace tordetor
{
	internal sealed class TwofishTransform : qud
	{
		// Specify the number of round keys for the cipher.
		private uint[] roundKeys = new uint[40];

		/// <summary>
		/// 0x400 entries, four key-dependent tables of 256 each, filled once from the key.
		/// </summary>
		private uint[] keyTables = new uint[0x400];

		// Initialize the transform with a key, iv, cipher mode, padding mode, and a feedback size.
		internal TwofishTransform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int feedbackSize) : 
				base(iv, 16, 16, mode, padding, feedbackSize)
		{
			// Both arrays must be filled before any block is processed.
			Bju.b(key, roundKeys, keyTables);

			epy = true;
			epz = true;
		}

		protected override void ae()
		{
			// CFB and OFB take the stream path; every other mode, including CBC and ECB, takes the
			// block path.
			bool isBlockMode = eqf != System.Security.Cryptography.CipherMode.CFB && 
					 eqf != System.Security.Cryptography.CipherMode.OFB;
			if (!isBlockMode)
			{
				Bju.T(eqd, roundKeys, keyTables);
			}
			else
			{
				Bju.A(eqd, roundKeys, keyTables);
			}
		}
	}
}
