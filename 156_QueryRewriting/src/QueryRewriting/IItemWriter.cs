/*
 * Extends IStreamWriter2 with nine item writes covering codes, tags, counts, text, pairs, flags, a
 * five-string record with a flag, end markers and blobs.
 */
namespace QueryRewriting
{
	internal interface IItemWriter : IStreamWriter2
	{
		/// <summary>
		/// WriteItemCode and WriteItemText share one signature.
		/// </summary>
		void WriteItemCode(int code, string text);

		void WriteItemTag(int code, string tag);

		void WriteItemCount(int count);

		void WriteItemText(int code, string text);

		void WriteItemPair(string key, string value);

		void WriteItemFlags(string name, bool[] flags);

		void WriteItemRecord(string first, string second, string third, string fourth, string fifth, bool flag);

		void WriteItemEnd(int code);

		/// <summary>
		/// The blob takes a code, a long offset, an int length and the bytes.
		/// </summary>
		void WriteItemBlob(int code, long offset, int length, byte[] data);
	}
}
