using System.IO;
using System.Text;

namespace QueryRewriting
{
	/// <summary>
	/// A stream which only writes to memory.
	/// </summary>
	internal sealed class BufferStream : CipherStream
	{
		/// <summary>
		/// The listener which holds this stream object.
		/// </summary>
		private SessionListener listener = null;

		/// <summary>
		/// The buffer for memory streaming.
		/// </summary>
		private ByteBuffer3 buffer = null;

		/// <summary>
		/// Construct a BufferStream object.
		/// </summary>
		/// <param name="dcc">The listener which holds this stream object.</param>
		/// <param name="receive">If this is the receiving stream.</param>
		public BufferStream(SessionListener dcc, bool receive)
		{
			this.listener = dcc;
			buffer = new ByteBuffer3();
			if(receive)
			{
				// A receiving stream starts with the listener's initial buffer, so received data
				// is appended after it.
				byte[] b = dcc.GetInitialMemoryBuffer();
				if(b != null && b.Length > 0)
				{
					buffer.Write(b, 0, b.Length);
				}
			}
		}

		/// <summary>
		/// Writes the specified byte to memory.
		/// </summary>
		/// <param name="b">an unsigned byte value to be written.</param>
		/// <exception cref="IOException">if an I/O error occurs.</exception>
		public override void WriteByte(int b)
		{
			// Only the low eight bits of the value are stored.
			Write(new byte[]{ (byte)(b & 0xff) }, 0, 1);
		}

		/// <summary>
		/// Writes length bytes from data array to memory.
		/// </summary>
		/// <param name="data">data to be written. This method only writes elements from data[posInData].</param>
		/// <param name="posInData">the position to write from.</param>
		/// <param name="length">the number of bytes to be written.</param>
		/// <exception cref="IOException">if an I/O error occurs.</exception>
		public override void Write(byte[] data, int posInData, int length)
		{
			if(buffer == null)
			{
				// After Close the buffer is null, so later writes fail.
				throw new IOException("The stream is closed.");
			}
			buffer.Write(data, posInData, length);
		}

		/// <summary>
		/// Releases related system resources and closes this instance.
		/// After closed the data is passed to the listener.
		/// </summary>
		/// <exception cref="IOException">If an I/O error occurs</exception>
		public override void Close()
		{
			if(buffer != null)
			{
				buffer.Flush();
				// The collected bytes are handed to the listener only on the first Close; later
				// calls do nothing.
				listener.SetReceivedData(buffer.GetBytes());
				buffer.Close();
				buffer = null;
			}
		}
	} // class BufferStream
}
