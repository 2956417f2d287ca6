/*
 * Carries the same five operations as IAttachmentSink, but most have distinct names, so only the
 * byte-block and text forms share the name Write.
 */
namespace DataProvider
{
	internal interface IAttachmentWriter
	{
		void WriteChunk(byte[] data, string name, string type, string encoding, int offset, int count);
		void Write(byte[] data, string name, string type, string encoding, bool last);
		void WriteStatus(int code, string text);
		void WriteField(string name, int index, string value, int length);
		void Write(string text);
	}
}
