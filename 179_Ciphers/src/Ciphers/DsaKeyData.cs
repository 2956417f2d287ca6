/*
 * Converts a DSAParameters value into the shared KeyContainerBase fields as BigNumbers, then calls
 * Initialize with the given string. A conversion failure is rethrown as a TextCodecException with
 * code 280.
 */
using System;
using System.Configuration;
using System.Security.Cryptography;

namespace Ciphers
{
	internal sealed class DsaKeyData : KeyContainerBase
	{
		public DsaKeyData(DSAParameters b, string c)
		{
			try
			{
				// Null or empty components are skipped, so a key without X leaves D unset. The
				// mapping is P to Exponent, Q to Modulus, G to P, Y to Blinding and X to D.
				bool flag = b.P != null && b.P.Length != 0;
				if (flag)
				{
					this.Exponent = new BigNumber(1, b.P);
				}
				flag = b.Q != null && b.Q.Length != 0;
				if (flag)
				{
					this.Modulus = new BigNumber(1, b.Q);
				}
				flag = b.G != null && b.G.Length != 0;
				if (flag)
				{
					this.P = new BigNumber(1, b.G);
				}
				flag = b.Y != null && b.Y.Length != 0;
				if (flag)
				{
					this.Blinding = new BigNumber(1, b.Y);
				}
				flag = b.X != null && b.X.Length != 0;
				if (flag)
				{
					this.D = new BigNumber(1, b.X);
				}
			}
			catch (Exception)
			{
				string message = Program.DecryptString(620697893, typeof(SessionHandler), 7, null);
				throw new TextCodecException(280, message);
			}
			this.Initialize(c);
		}

		[System.Security.SecuritySafeCritical]
		static DsaKeyData()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[System.Security.SecuritySafeCritical]
		internal static object GetConfigSection<T0>(T0 b, int c, char e) where T0 : class
		{
			// The section is returned only when e XOR c equals 21; any other pair gives null.
			if (((e ^ c) - 21) == 0)
			{
				return ConfigurationSettings.GetConfig((string)(object)b);
			}
			return null;
		}
	}
}
