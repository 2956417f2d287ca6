/*
 * Routes ReadByte and Read to the raw LzDecoder when format is 0 and to the SnappyFrameDecoder
 * otherwise, so callers see one ByteStream over both.
 */
using System.IO;

namespace ConnectionProperties
{
	internal sealed class MultiFormatDecoder : ByteStream
	{
		private ByteStream source;

		private int format;

		private LzDecoder rawDecoder;

		private SnappyFrameDecoder framedDecoder;

		private bool ownsSource;

		public override int ReadByte()
		{
			int value;
			bool framed = !(format == 0);
			if (!framed)
			{
				value = rawDecoder.ReadByte();
			}
			else
			{
				value = framedDecoder.ReadByte();
			}
			return value;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			int read;
			bool framed = !(format == 0);
			if (!framed)
			{
				read = rawDecoder.Read(buffer, offset, count);
			}
			else
			{
				read = framedDecoder.Read(buffer, offset, count);
			}
			return read;
		}

		public override void Close()
		{
			// The source is closed only when ownsSource is set, and an IOException is rethrown
			// wrapped in an EdiException.
			bool keepOpen = !ownsSource;
			if (!keepOpen)
			{
				try
				{
					source.Close();
				}
				catch (System.IO.IOException ex)
				{
					throw new EdiException(ex);
				}
			}
		}
	}
}
