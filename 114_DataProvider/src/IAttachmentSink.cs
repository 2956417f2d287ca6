/*
 * Write-only sink with five Write overloads, covering byte ranges, final byte blocks, named
 * fields, status codes and plain text.
 */
namespace DataProvider
{
	internal interface IAttachmentSink
	{
		/// <summary>
		/// The two byte-array overloads differ only at the end, an offset and count pair versus a
		/// last flag.
		/// </summary>
		void Write(byte[] data, string name, string type, string encoding, int offset, int count);
		void Write(byte[] data, string name, string type, string encoding, bool last);
		void Write(string name, int index, string value, int length);
		void Write(int code, string text);
		void Write(string text);
	}
}
