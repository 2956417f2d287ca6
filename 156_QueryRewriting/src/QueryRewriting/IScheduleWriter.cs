/*
 * Declares nine schedule writes over names, codes, flags, tags, blobs and parallel string and size
 * arrays.
 */
namespace QueryRewriting
{
	internal interface IScheduleWriter
	{
		void WriteScheduleValue(string name, int code, string value);

		void WriteScheduleFlags(string name, int code, bool[] flags);

		/// <summary>
		/// The blob form takes a name, bytes and a bool but no code.
		/// </summary>
		void WriteScheduleBlob(string name, byte[] data, bool flag);

		void WriteScheduleTag(string name, int code, string tag);

		void WriteScheduleCode(string name, int code, string text);

		void WriteScheduleName(string name);

		/// <summary>
		/// Bytes follow the name, then three strings and a flag array.
		/// </summary>
		void WriteScheduleFull(string name, byte[] data, string first, string second, string third, bool[] flags);

		/// <summary>
		/// Three strings are followed by four arrays whose lengths the signature does not relate.
		/// </summary>
		void WriteScheduleLists(string first, string second, string third, int[] sizes, string[] names, string[] types, string[] values);

		void WriteSchedulePair(string key, string value);
	}
}
