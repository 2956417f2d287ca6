/*
 * Sets up the Keccak-based hash for a 256-bit digest with a 136-byte rate, which is the 200-byte
 * state minus twice 32 bytes. CloneHash copies the running state into a new instance.
 */
using System;
using System.Security;
using System.Security.Cryptography;

namespace Ciphers
{
	internal sealed class Sha256Provider : Keccak512
	{
		public Sha256Provider()
		{
			this.HashSizeValue = 256;
			this.RateBytes = 136;
			try
			{
				Sha224Core.InitializeHash<HashAlgorithm>(this, 'ɍ', 555);
			}
			catch (Exception)
			{
			}
		}

		public override object CloneHash()
		{
			Sha256Provider clone = new Sha256Provider();
			this.CopyStateTo(clone);
			return clone;
		}

		[SecuritySafeCritical]
		static Sha256Provider()
		{
			ResourceProvider.RegisterResourceResolver();
		}
	}
}
