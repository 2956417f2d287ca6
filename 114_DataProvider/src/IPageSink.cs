/*
 * Page output sink for entries, fields, status, messages, pairs, flags, records, properties, byte
 * blocks and raw text.
 */
namespace DataProvider
{
	internal interface IPageSink
	{
		void WriteEntry(int code, string text);
		void WriteField(string name, int index, string value);
		void WriteStatus(int code, string text);
		void WriteStatus(int code);
		void WriteMessage(int code, string text);
		void WritePair(string name, string value);
		void WriteEntry(int code, string name, string value);
		void WriteFlags(string name, bool[] flags);
		void WriteRecord(string first, string second, string third, string fourth, string fifth, bool flag);
		void Write(byte[] data, string name, string type, string encoding, bool[] flags);
		void Write(string text);
		/// <summary>
		/// WriteEntry has one-, two- and three-argument forms, each keyed by an int code.
		/// </summary>
		void WriteEntry(int code);
		void WriteProperty(string name, int index, string value);
		/// <summary>
		/// WriteBlock takes a long offset but an int length, so offsets can go beyond the int range
		/// while each block stays within it.
		/// </summary>
		void WriteBlock(int code, long offset, int length, byte[] data);
	}
}
