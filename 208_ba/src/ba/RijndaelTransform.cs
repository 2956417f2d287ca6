/*
 * Builds a block transform on the base class: the constructor fills roundKeys and the round count,
 * and RO later runs one of two routines on j with them, choosing by whether the mode is CFB or
 * OFB.
 */
using System.Security.Cryptography;

namespace ba
{
	internal sealed class RijndaelTransform : oEB
	{
		private uint[] roundKeys = new uint[120];

		private int blockSize = 16;

		private int rounds = 10;

		internal RijndaelTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int size, int feedbackSize) : base(iv, size, size, mode, padding, feedbackSize)
		{
			blockSize = size;
			// In CFB and OFB, roundKeys fills the other argument slot, and the spare array is
			// discarded.
			bool flag = dfq != CipherMode.CFB && dfq != CipherMode.OFB;
			if (!flag)
			{
				rounds = ovB.x(key, size, roundKeys, new uint[120]);
			}
			else
			{
				rounds = ovB.x(key, size, new uint[120], roundKeys);
			}
			dfk = true;
			dfl = true;
		}

		protected override void RO()
		{
			// This test must match the constructor's, so the routine fits the schedule kept in
			// roundKeys.
			bool flag = dfq != CipherMode.CFB && dfq != CipherMode.OFB;
			if (!flag)
			{
				ovB.e(j, roundKeys, rounds, blockSize);
			}
			else
			{
				ovB.T(j, roundKeys, rounds, blockSize);
			}
		}
	}
}
