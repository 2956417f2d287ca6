using System;
using System.Data.Common;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace dbo220V
{
	/// <summary>
	/// Splits a byte stream into length-prefixed messages. Each message is one skipped byte, a
	/// four-byte big-endian length, and then that many payload bytes, which are decoded with
	/// decoder.q and handed to consumer.mT. A chunk may split a message anywhere, because state,
	/// header bytes and the payload buffer carry over between calls to b. After l is called, M
	/// reports a stream that stopped in the middle of a message.
	/// </summary>
	internal class anR
	{
		public anR(aot consumer, anl decoder)
		{
			this.consumer = consumer;
			state = 0;
			this.decoder = decoder;
			header = new byte[4];
		}

		private int ProcessBytes(byte[] data, int offset, int end)
		{
			switch (state)
			{
			case 0:
				state = 1;
				headerLength = 0;
				// The byte before each length is consumed without being read.
				return offset + 1;
			case 1:
			{
				bool complete = false;
				while (offset < end && !complete)
				{
					header[headerLength] = data[offset];
					headerLength++;
					offset++;
					complete = headerLength == 4;
				}
				int result;
				if (complete)
				{
					state = 2;
					// Example: header bytes 0, 0, 1, 0 give 256. A buffer shorter than that is
					// replaced by one of 512 bytes, and a buffer long enough is reused.
					remaining = (header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3];
					bool flag = buffer != null && buffer.Length >= remaining;
					if (!flag)
					{
						buffer = new byte[remaining * 2];
					}
					bufferLength = 0;
					result = offset;
				}
				else
				{
					result = end;
				}
				return result;
			}
			case 2:
			{
				// Takes no more than the current chunk holds, so a payload spread over several
				// calls is assembled in buffer.
				int count = Math.Min(end - offset, remaining);
				kpn.D(data, offset, buffer, bufferLength, count);
				bufferLength += count;
				remaining -= count;
				bool flag = remaining == 0;
				if (flag)
				{
					state = 0;
					anl message = decoder.q(buffer, 0, bufferLength);
					consumer.mT(message);
				}
				return offset + count;
			}
			}
			throw new lj("BigQuery", "Entered unexpected state when processing response stream");
		}

		public void b(byte[] data, int offset, int count)
		{
			bool flag = finished;
			if (!flag)
			{
				int position = offset;
				int end = offset + count;
				while (position < end)
				{
					position = this.ProcessBytes(data, position, end);
				}
			}
		}

		public void l()
		{
			finished = true;
		}

		public void M()
		{
			bool flag = !finished;
			if (!flag)
			{
				int current = state;
				if (current == 2)
				{
					bool flag2 = remaining > 0;
					if (flag2)
					{
						throw new lj("BigQuery", "End of response stream: expected " + remaining + " more message bytes");
					}
				}
				else if (current == 1)
				{
					throw new lj("BigQuery", "End of response stream: expected encoded message length");
				}
			}
		}

		private aot consumer;

		private anl decoder;

		private int state;

		private bool finished;

		private int remaining;

		private byte[] header;

		private int headerLength;

		private byte[] buffer;

		private int bufferLength;
	}
}
