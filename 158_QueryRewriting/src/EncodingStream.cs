/*
 * Collects written bytes and encodes as many as the codec accepts onto the output stream. The rest
 * waits in a queue until more data arrives, or until FlushStream encodes it with Finish.
 */
using System;
using System.IO;
namespace QueryRewriting
{
	internal class EncodingStream : StreamWrapper
	{
		private readonly ByteQueue pending;
		private readonly ByteSource source;
		private readonly StreamWrapper output;
		private readonly BlockCodec codec;
		public override void Write(int value)
		{
			throw new IOException("Can't decode/encode single byte.");
		}
		public override void WriteRange(byte[] data, int offset, int count)
		{
			if (data == null)
			{
				throw new NullReferenceException();
			}
			if (offset < 0 || offset > data.Length || count < 0 || offset + count > data.Length || offset + count < 0)
			{
				throw new Exception();
			}
			if (count == 0)
			{
				return;
			}
			int queued = pending.Count();
			int total = queued + count;
			int ready;
			if ((ready = codec.PaddedLength(total)) > 0)
			{
				// Example: 2 queued bytes plus 5 new bytes give a total of 7. If PaddedLength
				// returns 6, six bytes are encoded, and the byte at offset + 4 (offset + 6 - 2) is
				// queued.
				source.j(pending.DequeueAll(), data, offset);
				output.Write(codec.ExtractFromSource(source, ready));
				if (ready != total)
				{
					pending.Enqueue(data, offset + ready - queued, offset + count);
				}
			}
			else
			{
				pending.Enqueue(data, offset, offset + count);
			}
			source.W();
		}
		public override void FlushStream()
		{
			int queued;
			if ((queued = pending.Count()) > 0)
			{
				source.W(pending.DequeueAll());
				output.Write(codec.Finish(source, queued));
				source.W();
			}
			// base.FlushStream flushes this wrapper's own base stream after the tail has been
			// written to output.
			base.FlushStream();
		}
	}
}
