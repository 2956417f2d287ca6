/*
 * Declares thirteen reads. Seven take a single line string, two take a key or label with a value,
 * two take three strings and a bool, one takes indexed text, and one takes a name with a string
 * array.
 */
namespace QueryRewriting
{
	internal interface IRecordReader
	{
		void ReadHeaderLine(string line);

		void ReadValueLine(string line);

		/// <summary>
		/// ReadFlaggedRecord and ReadFlaggedPair share one signature, so only the name tells them
		/// apart.
		/// </summary>
		void ReadFlaggedRecord(string first, string second, string third, bool flag);

		void ReadMarkerLine(string line);

		void ReadIndexedText(int index, string text);

		void ReadListValues(string name, string[] values);

		void ReadFieldLine(string line);

		void ReadEntryLine(string line);

		void ReadTrailerLine(string line);

		void ReadKeyPair(string key, string value);

		void ReadFlaggedPair(string first, string second, string third, bool flag);

		void ReadLabelPair(string label, string value);

		void ReadStatusLine(string line);
	}
}
