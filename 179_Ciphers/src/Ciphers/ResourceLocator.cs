/*
 * Reads a named key from a BinaryBuffer the caller has positioned: the encoded name picks the key
 * record, a byte array then gives the key parts for that name, and LoadKey finishes.
 */
using System;
using System.Security;

namespace Ciphers
{
	internal sealed class ResourceLocator : RsaCodecBase
	{
		[SecuritySafeCritical]
		static ResourceLocator()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		public ResourceLocator(BinaryBuffer b, string c)
		{
			string text = null;
			try
			{
				text = RsaCodecBase.DecodeText(b.ReadEncodedString());
			}
			catch (Exception)
			{
				throw new TextCodecException(280, Program.DecryptString(620697888, typeof(CertificateHelper), 2, c));
			}
			Record = RsaCodecBase.ParseKeyRecord(text);
			try
			{
				Parts = RsaCodecBase.ParseKeyParts(b.ReadByteArray(), text);
			}
			catch (Exception)
			{
				throw new TextCodecException(280, Program.DecryptString(620697892, typeof(BufferCodec), 6, c));
			}
			LoadKey(c);
		}
	}
}
