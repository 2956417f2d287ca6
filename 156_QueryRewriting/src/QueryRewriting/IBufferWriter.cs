namespace QueryRewriting
{
	/// <summary>
	/// Declares writes of whole buffers or offset/count ranges, with end and flush steps.
	/// </summary>
	internal interface IBufferWriter
	{
		void WriteBuffer(byte[] buffer);

		void WriteBufferRange(byte[] buffer, int offset, int count);

		void WriteBufferEnd();

		void FlushBuffer();
	}
}
