/*
 * Decodes an ObjectIdentifier named Version, a DigestAlgorithms list and a ConstructedOctetString
 * content, in that order. It returns at the first child whose O is still false. The content sends
 * its chunks to the sink given to the second constructor, or to its own j when there is no sink.
 */
using System;

namespace QueryRewriting
{
	/// <summary>
	/// A sequence of a version, digest algorithms and a tagged octet string content.
	/// </summary>
	internal sealed class VersionedContentHeader : Asn1Object
	{
		#region Protected Fields

		internal ConstructedOctetString Content;
		internal ObjectIdentifier Version = new ObjectIdentifier();
		internal DigestAlgorithms DigestAlgorithms = new DigestAlgorithms();

		#endregion

		#region Constructors

		public VersionedContentHeader()
		{
			fqj = 0x30;
			Content = new ConstructedOctetString();
			// The two constructors call G on the content with different values: 0x80 without a
			// sink and 0xA0 with one.
			Content.G(0x80);
		}

		public VersionedContentHeader(IByteSink sink)
		{
			fqj = 0x30;
			Content = new ConstructedOctetString(sink);
			Content.G(0xA0);
		}

		#endregion

		public override void Encode(ExtensionBuilder writer)
		{
			ExtensionBuilder builder = new ExtensionBuilder();
			Version.Encode(builder);
			DigestAlgorithms.Encode(builder);
			Content.Encode(builder);
			builder.VOS(fqj);
			writer.VOm(builder.VdK());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = Version.Decode(data, offset);
			if(!Version.O)
			{
				return offset;
			}

			offset = DigestAlgorithms.Decode(data, offset);
			if(!DigestAlgorithms.O)
			{
				return offset;
			}

			offset = Content.Decode(data, offset);
			if(!Content.O)
			{
				return offset;
			}

			offset = this.Y(data, offset);

			return offset;
		}
	}
}
