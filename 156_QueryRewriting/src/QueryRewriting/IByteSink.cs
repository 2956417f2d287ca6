namespace QueryRewriting
{
	/// <summary>
	/// Declares one write of an offset/count range from a byte array.
	/// </summary>
	internal interface IByteSink
	{
		void WriteByteRange(byte[] buffer, int offset, int count);
	}
}
