/*
 * Encodes and decodes a two-part group, Encoder then Writer, wrapped under outer tag 48. Decoding
 * returns early with the current offset when a part is incomplete, and calls DecodeGroup only
 * after both parts are complete. CodecHelpers derives from this class. ResizeControl sets a
 * control's Size and ignores its e and h parameters.
 */
using System.Drawing;
using System.Windows.Forms;

#pragma warning disable 1591
namespace Codec
{
	class SizedEncoder : Base64Decoder
	{
		internal LookupTables Encoder = new LookupTables();

		internal RawBytesValue Writer = new RawBytesValue();

		public SizedEncoder()
		{
			this.outputOffset = 48;
		}

		public override void WriteTo(BerCodec b)
		{
			object c = 
                new BerCodec();

			this.Encoder.WriteTo(c as BerCodec);
			Writer.WriteTo((BerCodec)c);

			(c as BerCodec).WriteTag(this.outputOffset);

			b.WriteBytes(((BerCodec)c).ReadHeader());
		}

		protected internal override int DecodeTail(byte[] b, int c)
		{
			c = this.Encoder.DecodeBytes(b, c);
			if (!this.Encoder.isComplete)
			{
				return c;
			}

			c = Writer.DecodeBytes(b, c);
			if (!Writer.isComplete)
			{
				return c;
			}

			c = DecodeGroup(b, c);
			return c;
		}

        static SizedEncoder()
        {
            PacketCodec.RegisterResourceResolver();
        }

		internal static void ResizeControl<T0>(T0 b, Size c, short e, int h) where T0 : Control
		{
			b.Size = c;
		}
	}
}
