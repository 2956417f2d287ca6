/*
 * Extends IStreamWriter2 with fourteen record writes. They cover coded and header text, named and
 * tagged values, key and label pairs, flags, a five-string record with a flag, indexed pairs, a
 * timed record, counts, binary chunks and end markers.
 */
namespace QueryRewriting
{
	internal interface IRecordWriter2 : IStreamWriter2
	{
		/// <summary>
		/// WriteHeaderText, WriteCodeText and WriteCodedText all take an int and a string; only the
		/// name selects among them.
		/// </summary>
		void WriteHeaderText(int code, string text);

		void WriteNamedValue(string name, int code, string value);

		void WriteCodeText(int code, string text);

		/// <summary>
		/// WriteKeyPair and WriteLabelPair share one two-string signature.
		/// </summary>
		void WriteKeyPair(string key, string value);

		void WriteFlagList(string name, bool[] flags);

		void WriteRecordFields(string first, string second, string third, string fourth, string fifth, bool flag);

		void WriteTaggedValue(string tag, int code, string value);

		void WriteIndexedPair(int index, string key, string value);

		/// <summary>
		/// The long time sits fourth, between three strings and two more.
		/// </summary>
		void WriteTimedRecord(string first, string second, string third, long time, string fourth, string fifth);

		void WriteLabelPair(string label, string value);

		void WriteCountMarker(int count);

		/// <summary>
		/// The chunk takes a code, a long offset, an int length and the bytes.
		/// </summary>
		void WriteBinaryChunk(int code, long offset, int length, byte[] data);

		void WriteEndMarker(int code);

		void WriteCodedText(int code, string text);
	}
}
