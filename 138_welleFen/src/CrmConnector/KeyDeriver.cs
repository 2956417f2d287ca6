/*
 * Keeps a private copy of a key and derives bit-length keys from it for a label and nonce, always
 * starting at stream offset zero.
 */
using System;

namespace CrmConnector
{
	internal sealed class KeyDeriver
	{
		private byte[] secret;
		internal KeyDeriver(byte[] key)
		{
			this.secret = new byte[key.Length];
			System.Array.Copy(key, 0, this.secret, 0, key.Length);
		}

		public byte[] DeriveKey(byte[] label, byte[] nonce, int bits)
		{
			byte[] derived = new DerivedKeyGenerator(this.secret, label, nonce).GenerateBytes(bits, 0);
			return derived;
		}
	}
}
