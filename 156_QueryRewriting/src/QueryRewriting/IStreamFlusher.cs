namespace QueryRewriting
{
	/// <summary>
	/// Declares three flush forms taking a count, coded text, or a coded named blob.
	/// </summary>
	internal interface IStreamFlusher
	{
		void FlushStreamCount(int count);

		void FlushStreamCode(int code, string text);

		void FlushStreamBlob(int code, string name, byte[] data);
	}
}
