/*
 * Produces a stream of key bytes from a secret, a label and a nonce by chaining CryptoHelper.P
 * calls. Each refill first replaces the chained value with P over the previous one, then takes P
 * over that value followed by the seed as the next output block. GenerateBytes skips forward to an
 * offset and returns whole bytes from this stream.
 */
using System;

namespace CrmConnector
{
	internal sealed class DerivedKeyGenerator
	{
		private byte[] secret;
		private byte[] seed;
		private byte[] current;
		private byte[] block;
		private byte[] hmacInput;
		private int position;
		private int generated;
		public DerivedKeyGenerator(byte[] key, byte[] label, byte[] nonce)
		{
			this.secret = key;
			// The seed is the label followed by the nonce, and it also serves as the first chained
			// value.
			this.seed = new byte[label.Length + nonce.Length];
			System.Array.Copy(label, 0, this.seed, 0, label.Length);
			System.Array.Copy(nonce, 0, this.seed, label.Length, nonce.Length);
			this.current = this.seed;
			this.block = new byte[0];
			this.position = 0;
			this.generated = 0;
			// A reused buffer that holds the chained value and then the seed, rewritten on every
			// refill.
			this.hmacInput = new byte[20 + this.seed.Length];
		}

		private byte NextByte()
		{
			if (this.position >= this.block.Length)
			{
				try
				{
					this.current = CryptoHelper.P(this.current, this.secret);
					Array.Copy(this.current, 0, this.hmacInput, 0, this.current.Length);
					Array.Copy(this.seed, 0, this.hmacInput, this.current.Length, this.seed.Length);
					this.block = CryptoHelper.P(this.hmacInput, this.secret);
					this.position = 0;
				}
				catch (System.Exception)
				{
					throw ExceptionFactory.u("CRM2011ServiceHandlerException", "The keyed hash could not be computed.");
				}
			}
			// Counts every byte handed out, skipped ones included, so offsets are measured from
			// the start of the stream.
			this.generated++;
			return this.block[this.position++];
		}

		public byte[] GenerateBytes(int bits, int offset)
		{
			while (this.generated < offset)
			{
				this.NextByte();
			}
			// Bits are truncated to whole bytes, so 192 gives 24 bytes and 100 gives 12.
			int num = bits / 8;
			byte[] array = new byte[num];
			for (int i = 0; i < num; i++)
			{
				array[i] = this.NextByte();
			}
			return array;
		}
	}
}
