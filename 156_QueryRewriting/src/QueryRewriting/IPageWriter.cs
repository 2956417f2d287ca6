/*
 * Extends IBlockWriter with six page writes, most keyed by a name and an int code.
 */
namespace QueryRewriting
{
	internal interface IPageWriter : IBlockWriter
	{
		void WritePageValue(string name, int code, string value);

		void WritePageFlags(string name, int code, bool[] flags);

		/// <summary>
		/// The blob form takes a name, bytes and a bool but no code.
		/// </summary>
		void WritePageBlob(string name, byte[] data, bool flag);

		/// <summary>
		/// WritePageCode and WritePageTag share one signature of a name, a code and a string.
		/// </summary>
		void WritePageCode(string name, int code, string text);

		void WritePageTag(string name, int code, string tag);

		void WritePageName(string name);
	}
}
