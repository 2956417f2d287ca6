namespace Aggregates
{
	using System;

	/// <summary>
	/// Output stream that passes everything it is given to an underlying block sink
	/// </summary>
	internal sealed class FinalizingStream : ByteStreamBase
	{
		private BlockSink deflater_;

		private bool closedParent_ = false;


		/// <summary>
		/// Writes a single byte to the output stream.
		/// </summary>
		/// <param name="value">
		/// The byte value.
		/// </param>
		public override void WriteByte(int value) {
            // A single byte goes through the same path as a range, with the final flag left off.
            Write(new byte[1] {
                (byte)value
            }, 0, 1);
        }

		/// <summary>
		/// Writes bytes from an array to the stream.
		/// </summary>
		/// <param name="buffer">
		/// The byte array containing the data to write.
		/// </param>
		/// <param name="offset">
		/// The offset into the buffer where the first byte to be written resides.
		/// </param>
		/// <param name="count">
		/// The number of bytes to write.
		/// </param>
		public override void Write(byte[] buffer, int offset, int count) {
            deflater_.M(buffer, offset, count, false);
        }

		/// <summary>
		/// Finishes the stream by passing a final empty block to the sink.
		/// </summary>
		/// <exception cref="Asn1Exception">
		/// The sink failed to take the final block
		/// </exception>
		public override void Finish() {
            // The end marker is sent as a zero-length block with the final flag set, so the sink
            // sees end-of-data without any extra bytes.
            try {
                deflater_.M(EmptyArrays.eoe, 0, 0, true);
            }
            catch (Exception e) {
                // Any failure from the sink reaches callers as an Asn1Exception wrapping the
                // original exception.
                throw new Asn1Exception(e);
            }
            finally {
                // The sink is closed whether or not the final block succeeded, but only when the
                // constructor was asked to close it.
                if (closedParent_) {
                    deflater_.nM();
                }
            }
        }

		public FinalizingStream(BlockSink deflater, bool closeParent) 
		{
			this.deflater_ = deflater;
			this.closedParent_ = closeParent;
		}
	}
}
