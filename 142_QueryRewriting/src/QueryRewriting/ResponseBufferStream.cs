/*
 * Collects written bytes in an in-memory buffer, optionally seeded from the listener, and on the
 * first Close passes a value taken from that buffer to the listener; writes after Close throw.
 */
using System.IO;


namespace QueryRewriting
{
	/// <summary>
	/// Buffers written data and hands it to the listener when closed.
	/// </summary>
	internal sealed class ResponseBufferStream : OutputStream
	{
		private ITransferListener listener = null;
		/// <summary>
		/// The memory stream.
		/// </summary>
		private ByteBuffer3 buffer = null;
		public ResponseBufferStream(ITransferListener listener, bool includeExisting)
		{
			this.listener = listener;
			this.buffer = new ByteBuffer3();
			if (includeExisting == true)
			{
				byte[] existing = listener.h();
				// A null or empty array from the listener adds nothing.
				if (existing != null && existing.Length > 0)
				{
					this.buffer.oq(existing, 0, existing.Length);
				}
			}
		}
		public override void WriteByte(int value)
		{
			ResponseBufferStream self = this;
			byte[] data = new byte[1];
			// Keeps the low 8 bits, so 300 becomes 44.
			data[0] = (byte)(value & 255);
			self.Write(data, 0, 1);
		}
		public override void Write(byte[] data, int offset, int count)
		{
			bool isClosed = this.buffer == null;
			if (isClosed == true)
			{
				throw new IOException("The stream is closed.");
			}
			this.buffer.oq(data, offset, count);
		}
		public override void Close()
		{
			bool isClosed = this.buffer == null;
			if (isClosed == false)
			{
				this.buffer.EuG();
				this.listener.w(this.buffer.X());
				this.buffer.Eux();
				// Nulling the buffer makes later Close calls no-ops and later writes throw.
				this.buffer = null;
			}
		}
	}
}
