/*
 * Encodes and decodes a group made of three required parts and an optional fourth part that
 * carries tag byte 160. Encoding writes the parts into a scratch BerCodec, wraps them under the
 * outer tag outputOffset, and copies the bytes out. Decoding reads the parts in order and can
 * resume: hasPendingOutput and the Reader's ready state persist between calls, so the check for
 * the optional tag runs once.
 */
using System.Windows.Forms;

#pragma warning disable 1591
namespace Codec
{
	sealed class ChunkEncoder2 : Base64Decoder
	{
		internal ConnectionPool Prefix;

		internal CipherHelper Payload;

		internal SessionHelper Trailer;

		internal ListViewItemLoader Reader;

		public ChunkEncoder2()
		{
			Prefix = new ConnectionPool();
			Payload = new CipherHelper();
			Trailer = new SessionHelper();
			this.Reader = new ListViewItemLoader();
			hasPendingOutput = false;
			// The outer tag that WriteTo passes to WriteTag.
			outputOffset = 48;

			// Reader stays out of encoding until a decode finds its tag byte or a caller sets it
			// ready.
			this.Reader.SetReadyState(false);
			this.Reader.outputOffset = 160;
		}

		public override void WriteTo(BerCodec b)
		{
			object c = 
                new BerCodec();

			Prefix.WriteTo(c as BerCodec);
			Payload.WriteTo((BerCodec)c);
			Trailer.WriteTo(c as BerCodec);

			bool flag31 = this.Reader.GetReadyState();
			if (flag31)
			{
				// The tag is set again before writing, so Reader always encodes under 160.
				this.Reader.SetOutputOffset(160);
				this.Reader.WriteTo(c as BerCodec);
			}
			((BerCodec)c).WriteTag(this.outputOffset);

			b.WriteBytes(((BerCodec)c).ReadHeader());
		}

		protected internal override int DecodeTail(byte[] b, int c)
		{
			// Records where the content ends, so the code can tell whether any bytes follow the
			// trailer.
			int end = c + chunkLength;

			c = Prefix.DecodeBytes(b, c);
			if (!Prefix.isComplete)
			{
				// If a part is incomplete, the offset reached is returned so decoding can resume
				// later.
				return c;
			}

			c = Payload.DecodeBytes(b, c);
			if (!Payload.isComplete)
			{
				return c;
			}

			c = Trailer.DecodeBytes(b, c);
			if (!Trailer.isComplete)
			{
				return c;
			}

			// The content ended right after the trailer, so there is no optional part.
			if (c == end)
			{
				return DecodeGroup(b, c);
			}

			if (!hasPendingOutput)
			{
				// There is no byte to inspect yet, so the check waits for more input.
				if (c >= b.Length)
				{
					return c;
				}
				ReadOptionalTag(b, c);
			}

			if (!this.Reader.GetReadyState())
			{
				return DecodeGroup(b, c);
			}

			c = this.Reader.DecodeBytes(b, c);
			return c;
		}

        static ChunkEncoder2()
        {
            PacketCodec.RegisterResourceResolver();
        }

		/// <summary>
		/// Marks Reader ready only when the next byte equals 160, and sets hasPendingOutput either
		/// way so the byte is inspected only once.
		/// </summary>
		private void ReadOptionalTag(byte[] b, int c)
		{
			if (ReadUnsignedByte(b, c) == 160)
			{
				this.Reader.SetReadyState(true);
			}
			hasPendingOutput = true;
		}

		/// <summary>
		/// Only b is used; c and e are ignored.
		/// </summary>
		internal static void ClickItem<T0>(T0 b, short c, char e) where T0 : ToolStripItem
		{
			b.PerformClick();
		}

		internal static long ParseLong<T0>(T0 b, int c, char e) where T0 : class
		{
			long result;

			// The cast throws InvalidCastException when b is not a string.
			result = long.Parse((string)(object)b);

			return result;
		}
	}
}
