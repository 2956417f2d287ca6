/*
 * Computes SHA-224 by reusing the SHA-256 buffering, padding and block processing of its base
 * class. It changes only the digest size to 224 bits, so HashFinal emits the first seven state
 * words, and the starting state that Initialize loads.
 */
using System;
using System.Security;

namespace Ciphers
{
	internal sealed class Sha224Algorithm : Sha256Algorithm
	{
		[SecuritySafeCritical]
		static Sha224Algorithm()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		public Sha224Algorithm()
		{
			HashSizeValue = 224;
			try
			{
				Sha224Core.InitializeHash((System.Security.Cryptography.HashAlgorithm)this, 'Ũ', 270);
			}
			catch (Exception)
			{
			}
		}

		public override object Clone()
		{
			Sha224Algorithm copy = new Sha224Algorithm();
			this.CopyStateTo(copy);
			return copy;
		}

		public override void Initialize()
		{
			// The base reset clears the buffer, bit counts and flags; the eight words below then
			// replace the SHA-256 starting state.
			base.Initialize();
			State[0] = 3238371032u;
			State[1] = 914150663u;
			State[2] = 812702999u;
			State[3] = 4144912697u;
			State[4] = 4290775857u;
			State[5] = 1750603025u;
			State[6] = 1694076839u;
			State[7] = 3204075428u;
		}
	}
}
