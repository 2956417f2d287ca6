namespace QueryRewriting
{
	/// <summary>
	/// Extends IStreamWriter2 with raw byte writes, begin and end steps, coded text and a record
	/// with flags.
	/// </summary>
	internal interface IRawWriter : IStreamWriter2
	{
		/// <summary>
		/// WriteRawRange and WriteRawSegment take identical buffer, offset and count arguments.
		/// </summary>
		void WriteRawRange(byte[] buffer, int offset, int count);

		void WriteRawSegment(byte[] buffer, int offset, int count);

		void BeginRaw();

		void EndRaw();

		void WriteRawCode(int code, string text);

		void WriteRawRecord(byte[] data, string first, string second, string third, bool[] flags);
	}
}
