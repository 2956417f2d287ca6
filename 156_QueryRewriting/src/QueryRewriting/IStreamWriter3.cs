namespace QueryRewriting
{
	/// <summary>
	/// Declares named segment and buffer writes, an open check, an int position getter and a keyed
	/// triple write.
	/// </summary>
	internal interface IStreamWriter3
	{
		/// <summary>
		/// WriteStreamSegment and WriteStreamBuffer share a name, buffer, offset and count
		/// signature.
		/// </summary>
		void WriteStreamSegment(string name, byte[] buffer, int offset, int count);

		bool IsStreamOpen();

		void WriteStreamBuffer(string name, byte[] buffer, int offset, int count);

		int GetStreamPosition();

		void WriteStreamTriple(int code, string key, string value);
	}
}
