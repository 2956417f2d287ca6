/*
 * Unwraps an outer key structure. After the version it reads an algorithm sequence whose
 * parameters are either explicit, through ParseHeader, or a named identifier. It then hands the
 * inner key bytes to Initialize along with that name.
 */
using System;
using System.Drawing;
using System.Security;

namespace Ciphers
{
	internal sealed class BoundsChecker : ArchiveLoader
	{
		[SecuritySafeCritical]
		static BoundsChecker()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		public BoundsChecker(byte[] b, string c)
		{
			BerStream reader = new BerStream(b);
			try
			{
				reader.ResetToContent();
				reader.ReadInt();
			}
			catch (Exception)
			{
				throw new TextCodecException(280, Program.DecryptString(620697893, typeof(FallbackTypeInfo), 7, c));
			}
			byte[] content = reader.ReadContentBytes();
			if ((reader.GetCurrentTag() & 0x10) == 16)
			{
				BerStream algorithm = new BerStream(content);
				algorithm.ReadObjectIdentifier();
				string curveName = null;
				if ((algorithm.PeekByte() & 0x10) == 16)
				{
					Record = ArchiveLoader.ParseHeader(algorithm.ReadContentBytes());
					curveName = CngRsaCipher.ႣႰ(RsaCodecBase.WriteRecord(Record));
				}
				else
				{
					curveName = algorithm.ReadObjectIdentifier();
					Record = RsaCodecBase.ParseKeyRecord(curveName);
				}
				// If the inner bytes hold no tag-0 parameters, Initialize keeps curveName as the
				// name used for the public key.
				content = reader.ReadContentBytes();
				Initialize(content, c, curveName);
			}
		}

		[SecuritySafeCritical]
		internal static int GetHashtableKeys(ref Rectangle b, char c, short e)
		{
			// Returns b.Left only when c XOR e is 61, for example 'A' (65) with 124; otherwise it
			// returns 3.
			if ((c ^ e) == 61)
			{
				return b.Left;
			}
			return 3;
		}
	}
}
