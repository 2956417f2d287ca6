/*
 * Produces a keyed byte stream from a secret and a seed made of label then nonce. Each new block
 * chains the previous hashA through YF.n, then runs YF.n over that value joined with the seed.
 * GetBytes skips offset bytes, then returns whole bytes of the requested size.
 */
using System;
using System.Data.Common;

namespace dpp230u
{
	internal sealed class PSha1KeyGenerator
	{
		private byte[] hashA;
		
		private byte[] buffer;
		
		private byte[] block;
		
		private int position;
		
		private int generated;
		
		private byte[] secret;
		
		private byte[] seed;

		public PSha1KeyGenerator(byte[] secret, byte[] label, byte[] nonce)
		{
			this.secret = secret;
			this.seed = new byte[label.Length + nonce.Length];
			BdW.c(label, 0, this.seed, 0, label.Length);
			BdW.c(nonce, 0, this.seed, label.Length, nonce.Length);
			this.hashA = this.seed;
			this.block = new byte[0];
			this.position = 0;
			this.generated = 0;
			this.buffer = new byte[20 + this.seed.Length];
		}
		private byte NextByte()
		{
			if (this.position >= this.block.Length)
			{
				try
				{
					this.hashA = YF.n(this.hashA, this.secret);
					BdW.c(this.hashA, 0, this.buffer, 0, this.hashA.Length);
					BdW.c(this.seed, 0, this.buffer, this.hashA.Length, this.seed.Length);
					this.block = YF.n(this.buffer, this.secret);
					this.position = 0;
				}
				catch (Exception)
				{
					throw new an("Compute keyed hash failed");
				}
			}
			this.generated++;
			return this.block[this.position++];
		}

		/// <summary>
		/// generated counts every byte drawn, so offset is absolute: 256 bits with offset 32 skips
		/// 32 bytes and returns the next 32, while 100 bits gives 12 bytes because the division
		/// truncates.
		/// </summary>
		public byte[] GetBytes(int keySizeBits, int offset)
		{
			while (this.generated < offset)
			{
				this.NextByte();
			}
			int length = keySizeBits / 8;
			byte[] result = new byte[length];
			for (int i = 0; i < length; i++)
			{
				result[i] = this.NextByte();
			}
			return result;
		}
	}
}
