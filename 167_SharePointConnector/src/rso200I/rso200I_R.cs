/*
 * Inflates deflate data that arrives in chunks. Write appends compressed bytes to a memory stream
 * and rewinds over them, so the DeflateStream that reads that same stream decodes them on the next
 * Read. The file also holds a flag holder and a message that packs an int value and a one-byte
 * kind.
 */
using System.IO;
using System.IO.Compression;

namespace rso200I
{
	internal sealed class InflateBuffer
	{
		private MemoryStream buffer = new MemoryStream();
		private DeflateStream inflater = null;
		private int lastCount = 0;

		public InflateBuffer()
		{
			inflater = new DeflateStream(buffer, CompressionMode.Decompress);
		}

		public void Write(byte[] data, int offset, int count)
		{
			buffer.Write(data, offset, count);
			// Rewinding by count puts the stream position at the new bytes, so the inflater reads
			// them instead of hitting the end.
			buffer.Seek(-count, SeekOrigin.Current);
			lastCount = count;
		}

		public int Read(byte[] data, int offset, int count)
		{
			lastCount = inflater.Read(data, offset, count);
			var result = lastCount;
            return result;
		}

		public int Available()
		{
			int ret;
			// This returns 0 only after a read that produced nothing. Otherwise it returns the
			// whole buffer length, not the unread bytes.
			if (lastCount == 0)
			{
				ret = 0;
			}
			else
			{
				ret = (int)buffer.Length;
			}
            return ret;
		}
	}

	internal sealed class SwitchState
	{
		public bool Enabled = false;
	}

	internal sealed class ValueKindMessage : RNl
	{
		public override byte[] ra()
		{
			RkV writer = new RkV();
			writer.Gf(value);
			writer.Gj((byte)kind);
			R(2);
			w(writer.Y());
			var result = base.ra();
            return result;
		}

		public override void aJ(byte[] data)
		{
			base.aJ(data);
			RkV reader = new RkV(e());
			value = reader.b();
			// The mask keeps the low eight bits, matching the single byte that ra writes.
			kind = reader.w()&255;
		}

		private int value = 0;
		private int kind = 0;
	}
}
