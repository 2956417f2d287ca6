namespace QueryRewriting
{
	/// <summary>
	/// Declares a read into an offset/count range, a parameterless read returning a byte array, and
	/// a long length getter.
	/// </summary>
	internal interface IStreamReader2
	{
		void ReadStreamBytes(byte[] buffer, int offset, int count);

		byte[] ReadStreamRemainder();

		long GetStreamLength();
	}
}
