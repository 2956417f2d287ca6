/*
 * Extends EnvelopedData2 with an optional 0xA1 attribute set, a Body, and an optional 0xA2
 * metadata set after the content header. Both optional sets start with t(false) and are switched
 * by the tag found at their position. The two checked flags make the attribute test run once, so a
 * later call keeps the earlier choice.
 */
using System;

namespace QueryRewriting
{
	/// <summary>
	/// An extension of EnvelopedData2 with optional context-tagged
	/// attributes [1] and metadata [2] around an additional body element.
	/// </summary>
	internal sealed class TaggedEnvelopedData : EnvelopedData2
	{
		#region Protected Fields

		private bool attributesChecked = false;
		private bool metadataChecked = false;

		#endregion

		#region Internal Fields

		internal AttributeSet TaggedAttributes = new AttributeSet();
		internal Asn1StreamParser Body = new Asn1StreamParser();
		internal AttributeSet2 TaggedMetadata = new AttributeSet2();

		#endregion

		#region Constructors

		public TaggedEnvelopedData()
			: base()
		{
			// fqj is set directly here, and Encode calls G again with the same tags 0xA1 and 0xA2.
			TaggedAttributes.t(false);
			TaggedAttributes.fqj = 0xA1;

			TaggedMetadata.t(false);
			TaggedMetadata.fqj = 0xA2;
		}

		public TaggedEnvelopedData(IByteSink sink)
			: base(sink)
		{
			TaggedAttributes.t(false);
			TaggedAttributes.fqj = 0xA1;

			TaggedMetadata.t(false);
			TaggedMetadata.fqj = 0xA2;
		}

		#endregion

		#region Public Methods

		public override void Encode(ExtensionBuilder writer)
		{
			ExtensionBuilder builder = new ExtensionBuilder();
			Version.Encode(builder);
			RecipientInfos.Encode(builder);
			ContentHeader.Encode(builder);
			if(TaggedAttributes.j())
			{
				TaggedAttributes.G(0xA1);
				TaggedAttributes.Encode(builder);
			}
			Body.Encode(builder);
			if(TaggedMetadata.j())
			{
				TaggedMetadata.G(0xA2);
				TaggedMetadata.Encode(builder);
			}

			builder.VOS(fqj);
			writer.VOm(builder.VdK());
		}
		#endregion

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

			// If the data ends right after the header, the offset is returned before the attribute
			// test. The test then runs on a later call with more data.
			if(!attributesChecked)
			{
				if(offset < data.Length)
				{
					ReadAttributeTag(data, offset);
				}
				else
				{
					return offset;
				}
			}

			if(TaggedAttributes.j())
			{
				// The attribute set's result is used without checking its O, and Body is decoded
				// right after.
				offset = TaggedAttributes.Decode(data, offset);
			}

			offset = Body.Decode(data, offset);
			if(!Body.O)
			{
				return offset;
			}

			// Metadata is looked for only when bytes remain after Body; otherwise Y runs with
			// TaggedMetadata unchanged.
			if(offset < data.Length)
			{
				if(!metadataChecked)
				{
					ReadMetadataTag(data, offset);
				}
				if(TaggedMetadata.j())
				{
					offset = TaggedMetadata.Decode(data, offset);
				}
			}

			offset = this.Y(data, offset);

			return offset;
		}


		/// <summary>
		/// Example: when t(data, offset) gives 0xA1, the attributes are switched on. Any other
		/// value, such as 0x04, switches them off, and Body is read from the same offset.
		/// </summary>
		protected internal void ReadAttributeTag(byte[] data, int offset)
		{
			if(t(data, offset) == 0xA1)
			{
				TaggedAttributes.t(true);
			}
			else
			{
				TaggedAttributes.t(false);
			}

			attributesChecked = true;
		}

		protected internal void ReadMetadataTag(byte[] data, int offset)
		{
			if(t(data, offset) == 0xA2)
			{
				TaggedMetadata.t(true);
			}
			else
			{
				TaggedMetadata.t(false);
			}

			metadataChecked = true;
		}
	}
}
