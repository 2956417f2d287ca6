/*
 * Decodes a version, a recipient list and a content header in that fixed order. It stops at the
 * first child whose O is still false and returns the offset reached. With the sink constructor,
 * the VersionedContentHeader sends its content to the sink while decoding. TaggedEnvelopedData
 * builds on these same three fields.
 */
using System;

namespace QueryRewriting
{
	/// <summary>
	/// A sequence of a version, recipient information and a content header.
	/// </summary>
	internal class EnvelopedData2 : Asn1Object
	{
		#region Protected Fields

		internal VersionedContentHeader ContentHeader;
		internal Integer2 Version = new Integer2();
		/// <summary>
		/// Although named for recipients, this is an RdnSequence, so its CreateElement decodes each
		/// entry as a RelativeDistinguishedName.
		/// </summary>
		internal RdnSequence RecipientInfos = new RdnSequence();

		#endregion

		#region Constructors

		public EnvelopedData2()
		{
			fqj = 0x30;
			ContentHeader = new VersionedContentHeader();
		}

		/// <summary>
		/// The sink version of the header also sets its content's G to 0xA0 instead of 0x80.
		/// </summary>
		public EnvelopedData2(IByteSink sink)
		{
			fqj = 0x30;
			ContentHeader = new VersionedContentHeader(sink);
		}

		#endregion

		public override void Encode(ExtensionBuilder writer)
		{
			ExtensionBuilder builder = new ExtensionBuilder();
			Version.Encode(builder);
			RecipientInfos.Encode(builder);
			ContentHeader.Encode(builder);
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

			offset = RecipientInfos.Decode(data, offset);
			if(!RecipientInfos.O)
			{
				return offset;
			}

			offset = ContentHeader.Decode(data, offset);
			if(!ContentHeader.O)
			{
				return offset;
			}

			offset = this.Y(data, offset);

			return offset;
		}
	}
}
