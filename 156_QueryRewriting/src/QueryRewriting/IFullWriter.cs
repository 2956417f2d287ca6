/*
 * Declares seventeen write, emit and flush calls over codes, text, tags, long string runs, flag
 * arrays, offsets and byte data. WriteFullEnd and FlushFull take no arguments. Several members
 * share a signature and differ only in name.
 */
namespace QueryRewriting
{
	internal interface IFullWriter
	{
		void WriteFullCode(int code);

		/// <summary>
		/// WriteFullText, EmitFullText and EmitFullCode all take an int and a string, so only the
		/// name selects among them.
		/// </summary>
		void WriteFullText(int code, string text);

		void WriteFullValue(string name, int code, string value);

		void WriteFullTag(int code, string tag);

		void WriteFullFlagged(int code, string key, string value, bool flag);

		void EmitFullText(int code, string text);

		void WriteFullFlags(string first, string second, string third, string fourth, bool[] flags);

		/// <summary>
		/// Four strings and a code are followed by five strings named value1 to value5.
		/// </summary>
		void WriteFullRecord(string first, string second, string third, string fourth, int code, string value1, string value2, string value3, string value4, string value5);

		void EmitFullCode(int code, string text);

		void WriteFullIndexed(string first, string second, string third, int index, string value);

		void WriteFullEnd();

		void EmitFullBlob(byte[] data, string first, string second, string third, bool[] flags);

		void WriteFullName(string name);

		/// <summary>
		/// Nine parameters: a code, four strings, a string array, text, a long offset and a flag
		/// array.
		/// </summary>
		void WriteFullList(int code, string first, string second, string third, string fourth, string[] values, string text, long offset, bool[] flags);

		void WriteFullBoolList(string name, string value, bool[] flags);

		void FlushFull();

		/// <summary>
		/// Seven parameters: a code, name, value, long offset, int length, bytes and flags.
		/// </summary>
		void WriteFullBinary(int code, string name, string value, long offset, int length, byte[] data, bool[] flags);
	}
}
