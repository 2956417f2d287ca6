/*
 * Sets up an 8-byte-block transform: the constructor fills masking and rotation key arrays from
 * the key, and pZ passes them with fqu to ehZ.P.
 */
using System.Security.Cryptography;
using rys250J;
namespace rys250J
{
	internal sealed class ehU : eec
	{
		private uint[] maskingKeys = new uint[16];
		private byte[] rotationKeys = new byte[16];
		private int rounds = 16;
		internal ehU(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedBackSize) : base(iv, 8, 8, mode, padding, feedBackSize)
		{
			// The value ehZ.V returns replaces the default of 16 rounds.
			this.rounds = ehZ.V(key, this.maskingKeys, this.rotationKeys);
			this.fqq = true;
			this.fqr = true;
		}
		protected override void pZ()
		{
			ehZ.P(this.fqu, this.maskingKeys, this.rotationKeys, this.rounds);
		}
	}
}
