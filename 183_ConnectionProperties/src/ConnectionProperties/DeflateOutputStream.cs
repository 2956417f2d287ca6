/*
 * Gathers deflater output in memory: WriteBytes appends to store and throws IOException after
 * CloseOutput, and TakeBytes returns everything gathered and resets store, so each call yields
 * only the output since the previous one.
 */
using System.IO;

namespace ConnectionProperties
{
	/// <summary>
	/// Collects the bytes written by the deflater.
	/// </summary>
	internal sealed class DeflateOutputStream : BodyStream
	{
		public override void WriteBytes(byte[] buffer, int offset, int count)
		{
			if (closed)
			{
				throw new IOException("Output stream was already closed.");
			}

			store.AppendRange(buffer, offset, count);
		}

		public override void CloseOutput()
		{
			closed = true;
		}

		public byte[] TakeBytes()
		{
			byte[] result = store.ToArray();
			store.Reset();

			return result;
		}

		private ByteBuffer store = new ByteBuffer();

		private bool closed = false;
	}
}
