/*
 * Wraps one inner object under its own tag, which defaults to 0xA0. Decode calls base.Decode and
 * then decodes an inner Asn1Object, creating one when none is set. DecodeWith lets the caller
 * supply the inner decoder instead. Both finish with Y once the inner O is set, and DecodeContent
 * returns the offset unchanged.
 */
namespace QueryRewriting
{
	/// <summary>
	/// A context-tagged wrapper around an inner ASN.1 object.
	/// </summary>
	internal sealed class TaggedObject : Asn1Object
	{
		#region Internal Fields

		internal Asn1Object Inner = null;

		#endregion

		#region Constructors

		public TaggedObject()
		{
			fqj = 0xA0;
		}

		public TaggedObject(int tag)
		{
			fqj = tag;
		}

		#endregion

		public override void Encode(ExtensionBuilder writer)
		{
			ExtensionBuilder builder = new ExtensionBuilder();
			Inner.Encode(builder);
			builder.VOS(fqj);
			writer.VOm(builder.VdK());
		}

		public override int Decode(byte[] data, int offset)
		{
			if(O)
			{
				return offset;
			}
			offset = base.Decode(data, offset);
			// TbsCertificate2 presets Inner to an Integer2, so this plain Asn1Object is used only
			// when nothing was set.
			if(Inner == null)
			{
				Inner = new Asn1Object();
			}

			offset = Inner.Decode(data, offset);
			if(!Inner.O)
			{
				return offset;
			}

			offset = this.Y(data, offset);

			return offset;
		}
		public int DecodeWith(byte[] data, int offset, Asn1Object inner)
		{
			// Unlike Decode, this has no early return on O, so base.Decode runs on every call. The
			// supplied inner is taken only while Inner is null.
			offset = base.Decode(data, offset);
			if(Inner == null)
			{
				Inner = inner;
			}

			if(!Inner.O)
			{
				offset = Inner.Decode(data, offset);
				if(!Inner.O)
				{
					return offset;
				}
			}

			offset = this.Y(data, offset);

			return offset;
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			int position = offset;

			return position;
		}
	}
}
