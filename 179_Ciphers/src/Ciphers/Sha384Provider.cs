/*
 * Sets up the Keccak-based hash for a 384-bit digest and adds two static helpers that pass through
 * to TimeZone and DSA.
 */
using System;
using System.Security;
using System.Security.Cryptography;

namespace Ciphers
{
	internal sealed class Sha384Provider : Keccak512
	{
		public Sha384Provider()
		{
			this.HashSizeValue = 384;
			// 104 = 200 − 2 × 48: the 48-byte digest takes twice its size out of the 200-byte
			// Keccak state.
			this.RateBytes = 104;
			try
			{
				Sha224Core.InitializeHash<HashAlgorithm>(this, 'ϋ', 941);
			}
			catch (Exception)
			{
			}
		}

		public override object CloneHash()
		{
			Sha384Provider clone = new Sha384Provider();
			this.CopyStateTo(clone);
			return clone;
		}

		[SecuritySafeCritical]
		static Sha384Provider()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[SecuritySafeCritical]
		internal static bool IsDaylightSaving<T0>(T0 timeZone, DateTime time, int check, char key) where T0 : TimeZone
		{
			return timeZone.IsDaylightSavingTime(time);
		}

		[SecuritySafeCritical]
		internal static DSAParameters ExportKeyParameters<T0>(T0 dsa, bool includePrivateParameters, int check, short key) where T0 : DSA
		{
			// Passing true puts the private key values into the returned parameters as well.
			return dsa.ExportParameters(includePrivateParameters);
		}
	}
}
