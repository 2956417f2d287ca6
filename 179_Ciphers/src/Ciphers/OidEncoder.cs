/*
 * Encodes a container whose items must all be Compressor objects, as one nested segment with
 * Channel 48, and creates a Compressor for each child when reading. Any other item type raises
 * TextCodecException before anything is written to b. It also holds two static helpers that pass
 * straight through to library calls.
 */
using System;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
	internal sealed class OidEncoder : ChildContainer
	{
		public OidEncoder()
		{
			this.Channel = 48;
		}

		public override void Serialize(BerStream b)
		{
			BerStream stream = new BerStream();
			for (int i = 0; i < this.items.Size(); i++)
			{
				if (!(this.items.Get(i) is Compressor))
				{
					throw new TextCodecException(222, SecureBlobLoader.DecodeString(8, 1889565019, '§'));
				}
				((Compressor)this.items.Get(i)).Serialize(stream);
			}
			stream.SetStateLength(this.Channel);
			b.WriteSegment(stream.EncodeToSegment());
		}

		protected internal override FrameReader CreateChild()
		{
			return new Compressor();
		}

		static OidEncoder()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		internal static byte[] ExtractKeyBlob(CERT_PUBLIC_KEY_INFO b, char c, char e)
		{
			// The as cast gives null if the library returns something that is not a byte array. c
			// and e are unused.
			byte[] result = CertLib.GetPublicKeyBlob(b) as byte[];
			return result;
		}

		internal static string[] GetEnumNames<T0>(T0 b, char c, short e) where T0 : Type
		{
			// Enum.GetNames throws ArgumentException when b is not an enum type.
			return Enum.GetNames(b) as string[];
		}
	}
}
