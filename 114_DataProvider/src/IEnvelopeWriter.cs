/*
 * Writes an envelope in parts: header, fields, body blocks with a last flag, status, warnings,
 * attachments and text, and then Finish.
 */
namespace DataProvider
{
	internal interface IEnvelopeWriter
	{
		void WriteHeader(int code, string text);
		void WriteField(string name, int index, string value);
		void WriteBody(byte[] data, bool last);
		void WriteStatus(int code, string text);
		void WriteWarning(int code, string text);
		void Finish();
		/// <summary>
		/// Attachment flags come as a bool array, the same shape IFileWriter and IPageSink use for
		/// their byte writes.
		/// </summary>
		void WriteAttachment(byte[] data, string name, string type, string encoding, bool[] flags);
		void WriteText(string text);
	}
}
