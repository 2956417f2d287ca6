/*
 * Extends IStreamWriter2 with twelve progress writes covering codes, named values, tags, counts,
 * text, pairs, keyed triples, flags, a five-string record with a flag, end markers, indexed values
 * and blobs.
 */
namespace QueryRewriting
{
	internal interface IProgressWriter : IStreamWriter2
	{
		/// <summary>
		/// WriteProgressCode and WriteProgressText share one signature.
		/// </summary>
		void WriteProgressCode(int code, string text);

		void WriteProgressValue(string name, int code, string value);

		void WriteProgressTag(int code, string tag);

		void WriteProgressCount(int count);

		void WriteProgressText(int code, string text);

		void WriteProgressPair(string key, string value);

		void WriteProgressTriple(int code, string key, string value);

		void WriteProgressFlags(string name, bool[] flags);

		void WriteProgressRecord(string first, string second, string third, string fourth, string fifth, bool flag);

		void WriteProgressEnd(int code);

		void WriteProgressIndexed(string name, int index, string value);

		/// <summary>
		/// The blob takes a code, a long offset, an int length and the bytes.
		/// </summary>
		void WriteProgressBlob(int code, long offset, int length, byte[] data);
	}
}
