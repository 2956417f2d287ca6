/*
 * Writes text, or a named byte block with type, encoding and a bool flag array; IPageWriter
 * extends it.
 */
namespace DataProvider
{
	internal interface IFileWriter
	{
		void Write(string text);
		void Write(byte[] data, string name, string type, string encoding, bool[] flags);
	}
}
