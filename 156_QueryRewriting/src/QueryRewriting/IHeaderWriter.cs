/*
 * Extends IStreamWriter2 with nine header writes covering codes, tags, counts, text, pairs, a
 * five-string record with a flag, end markers, blobs and named bytes.
 */
namespace QueryRewriting
{
	internal interface IHeaderWriter : IStreamWriter2
	{
		void WriteHeaderCode(int code, string text);

		void WriteHeaderTag(int code, string tag);

		void WriteHeaderCount(int count);

		/// <summary>
		/// WriteHeaderText(int, string) has the same signature as IRecordWriter2's member of that
		/// name, so one method can implement both.
		/// </summary>
		void WriteHeaderText(int code, string text);

		void WriteHeaderPair(string key, string value);

		void WriteHeaderRecord(string first, string second, string third, string fourth, string fifth, bool flag);

		void WriteHeaderEnd(int code);

		/// <summary>
		/// The blob takes a code, a long offset, an int length and the bytes.
		/// </summary>
		void WriteHeaderBlob(int code, long offset, int length, byte[] data);

		void WriteHeaderBytes(string name, byte[] data);
	}
}
