/*
 * Parses a BER-encoded key. Three integers from a parameter sequence fill Exponent, Modulus and P,
 * a later integer fills Blinding, and then Initialize runs. Every parse or tag failure, including
 * one thrown by the inner catch, reaches callers as the TextCodecException built by the outer
 * catch.
 */
using System;

namespace Ciphers
{
	internal sealed class PrivateKeyDecoder : KeyContainerBase
	{
		internal PrivateKeyDecoder(byte[] b, string c)
		{
			try
			{
				BerStream outer = new BerStream(b);
				// inner starts as outer, so that without a wrapper the parameter integers are read
				// straight from the outer stream.
				BerStream inner = outer;
				byte[] content;
				try
				{
					outer.ResetToContent();
					content = outer.ReadContentBytes();
				}
				catch (Exception)
				{
					string message = Program.DecryptString(620697895, typeof(TextHelpers.LayoutBlock148), 5, c);
					throw new TextCodecException(280, message);
				}
				// When the tag has the 16 bit set, the content wraps an object identifier followed
				// by the parameter sequence. The identifier is skipped, and the integers are read
				// from that inner sequence.
				if ((outer.GetCurrentTag() & 16) == 16)
				{
					BerStream wrapper = new BerStream(content);
					wrapper.ReadObjectIdentifier();
					inner = new BerStream(wrapper.ReadContentBytes());
					content = inner.ReadContentBytes();
				}
				// The first parameter must carry a tag with the 2 bit set, or parsing stops.
				if ((inner.GetCurrentTag() & 2) != 2)
				{
					string message = ConfigWriter.DecodeString(1221374203, 7L, 3);
					throw new TextCodecException(280, message);
				}
				this.Exponent = new BigNumber(1, content);
				this.Modulus = new BigNumber(1, inner.ReadContentBytes());
				this.P = new BigNumber(1, inner.ReadContentBytes());
				content = outer.ReadContentBytes();
				// When the tag has bits 3 set, the content is read as a BER bit string. Its
				// leading byte is dropped, and the integer is parsed from the remaining bytes.
				if ((outer.GetCurrentTag() & 3) == 3)
				{
					outer = new BerStream(ByteConverter.Slice(content, 1, content.Length - 1));
					content = outer.ReadContentBytes();
				}
				if ((outer.GetCurrentTag() & 2) != 2)
				{
					string message = ConfigWriter.DecodeString(1221374201, 7L, 1);
					throw new TextCodecException(280, message);
				}
				this.Blinding = new BigNumber(1, content);
			}
			catch (Exception)
			{
				string message = Program.DecryptString(620697891, typeof(CertificateHelper2), 1, null);
				throw new TextCodecException(280, message);
			}
			this.Initialize(c);
		}

		[System.Security.SecuritySafeCritical]
		static PrivateKeyDecoder()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[System.Security.SecuritySafeCritical]
		internal static char ReadCharAt<T0>(T0 b, int c, short e, char h) where T0 : class
		{
			if (((h ^ e) - 76) == 0)
			{
				return ((string)(object)b)[c];
			}
			return '\u00dc';
		}

		[System.Security.SecuritySafeCritical]
		internal static AppDomain GetCurrentDomain(char b, char c)
		{
			if (((b ^ c) - 84) == 0)
			{
				return AppDomain.CurrentDomain;
			}
			return null;
		}

		[System.Security.SecuritySafeCritical]
		internal static DateTime GetCertificateStart<T0>(T0 b, int c, char e) where T0 : System.Security.Cryptography.X509Certificates.X509Certificate2
		{
			if (((c ^ e) - 4) == 0)
			{
				return b.NotBefore;
			}
			return default(DateTime);
		}
	}
}
