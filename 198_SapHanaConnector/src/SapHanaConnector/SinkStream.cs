/*
 * Adapts a ByteSink to ByteStream: each write goes to the sink with the final flag false, and
 * Finish marks the end with an empty write flagged final.
 */
using System;
using SapHanaConnector;

namespace SapHanaConnector
{
	internal sealed class SinkStream : ByteStream
	{
		private ByteSink sink;

		private bool closeSink = false;

		public SinkStream(ByteSink sink, bool closeSink)
		{
			this.sink = sink;
			this.closeSink = closeSink;
		}

		public override void WriteByte(int value)
		{
			SinkStream stream = this;
			byte[] buffer = new byte[1];
			buffer[0] = (byte)value;
			stream.Write(buffer, 0, 1);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			sink.Write(buffer, offset, count, false);
		}

		public override void Finish()
		{
			try
			{
				byte[] buffer = Buffers.EmptyBytes;
				sink.Write(buffer, 0, 0, true);
			}
			catch (Exception ex)
			{
				// The finally block still runs first, so the sink is closed when closeSink is set,
				// even if the final write fails.
				throw new FinishException(ex);
			}
			finally
			{
				if (this.closeSink)
				{
					sink.Close();
				}
			}
		}
	}
}
