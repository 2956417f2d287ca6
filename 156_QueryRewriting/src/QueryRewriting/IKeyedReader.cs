namespace QueryRewriting
{
	/// <summary>
	/// Declares a bool-returning keyed read into a HeaderWriter and a keyed byte read.
	/// </summary>
	internal interface IKeyedReader
	{
		bool TryReadKeyed(HeaderWriter writer, string key);

		void ReadKeyedBytes(string key, byte[] data);
	}
}
