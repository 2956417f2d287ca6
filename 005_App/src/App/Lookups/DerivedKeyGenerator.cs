using System;
namespace App.Lookups
{

	/// <summary>
	///  Key derivation using the P_SHA1 function.
	///  </summary>
	internal sealed class DerivedKeyGenerator
	{

		private byte[] secret;

		internal DerivedKeyGenerator(byte[] key)
		{
			secret = new byte[key.Length];
			ArrayCopier.k(key, 0, secret, 0, key.Length);
		}

		public byte[] Derive(byte[] label, byte[] nonce, int bits)
		{
			PSha1Stream stream = new PSha1Stream(secret, label, nonce);
			byte[] derived = stream.GenerateBytes(bits, 0);
			return derived;
		}
	}

	internal sealed class PSha1Stream
	{

		private byte[] lastHash;
		private byte[] hashInput;
		private byte[] block;
		private int blockPosition;
		private int position;
		private byte[] secret;
		private byte[] seed;

		public PSha1Stream(byte[] key, byte[] label, byte[] nonce)
		{
			this.secret = key;
			this.seed = new byte[label.Length + nonce.Length];
			ArrayCopier.k(label, 0, this.seed, 0, label.Length);
			ArrayCopier.k(nonce, 0, this.seed, label.Length, nonce.Length);
			lastHash = this.seed;
			block = new byte[0];
			blockPosition = 0;
			position = 0;
			hashInput = new byte[20 + this.seed.Length];
		}

		private byte NextByte()
		{
			// Check if A(i) + seed is used up yet. If so, 
			// it's time to calculate another A(n). This is done
			// by applying round n of A(n-1) := HMAC_SHA1(key, 
			// A(n-2)).
			byte value;
			bool available = blockPosition < block.Length;
			if (!available)
			{
				try
				{
					//A(1) := HMAC_SHA1(key, seed)
					lastHash = CryptoHelper.U(lastHash, this.secret);
					ArrayCopier.k(lastHash, 0, hashInput, 0, lastHash.Length);
					ArrayCopier.k(this.seed, 0, hashInput, lastHash.Length, this.seed.Length);
					block = CryptoHelper.U(hashInput, this.secret);
					blockPosition = 0;
				}
				catch (System.Exception)
				{
					throw new GpException("Compute keyed hash failed");
				}
			}
			position++;
			byte[] current = block;
			int index;
			blockPosition = (index = blockPosition) + 1;
			value = current[index];
			return value;
		}

		public byte[] GenerateBytes(int bits, int offset)
		{
			// Skip through values if needed.
			while (position < offset)
			{
				NextByte();
			}
			int length;
			byte[] bytes;
			int index;
			byte[] result;
			length = bits / 8;
			bytes = new byte[length];
			for (index = 0; index < length; index++)
			{
				bytes[index] = NextByte();
			}
			result = bytes;
			return result;
		}
	}

	/// <summary>
	///  Session key derivation from the client entropy and a seed.
	///  </summary>
	internal sealed class SessionKeyGenerator
	{

		private byte[] secret;

		public SessionKeyGenerator(byte[] key)
		{
			secret = key;
		}

		public byte[] Derive(byte[] label, byte[] nonce, int bits, int offset)
		{
			PSha1Stream stream = new PSha1Stream(secret, label, nonce);
			byte[] derived = stream.GenerateBytes(bits, offset);
			return derived;
		}
	}
}
