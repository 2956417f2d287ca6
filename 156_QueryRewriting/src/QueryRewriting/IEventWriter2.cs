namespace QueryRewriting
{
	/// <summary>
	/// Extends IStreamWriter2 with fourteen event writes. They cover coded text, named values,
	/// tags, pairs, flags, a five-string record with a flag, indexed values, keyed triples, counts,
	/// blobs, end markers, named pairs and a ten-argument record.
	/// </summary>
	internal interface IEventWriter2 : IStreamWriter2
	{
		void WriteEventCode(int code, string text);

		void WriteEventValue(string name, int code, string value);

		void WriteEventTag(int code, string tag);

		/// <summary>
		/// WriteEventPair and WriteEventName share a two-string signature.
		/// </summary>
		void WriteEventPair(string key, string value);

		void WriteEventFlags(string name, bool[] flags);

		void WriteEventRecord(string first, string second, string third, string fourth, string fifth, bool flag);

		void WriteEventIndexed(string name, int index, string value);

		void WriteEventTriple(int code, string key, string value);

		void WriteEventCount(int count);

		void WriteEventBlob(int code, long offset, int length, byte[] data);

		void WriteEventEnd(int code);

		void WriteEventText(int code, string text);

		void WriteEventName(string name, string value);

		/// <summary>
		/// A code followed by nine strings named value1 to value9; swapped strings still compile.
		/// </summary>
		void WriteEventFull(int code, string value1, string value2, string value3, string value4, string value5, string value6, string value7, string value8, string value9);
	}
}
