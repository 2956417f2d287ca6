/*
 * Response output contract with headers, status, content type, buffering, and text or byte writes.
 */
namespace DataProvider
{
	internal interface IStreamReader
	{
		void SetHeader(string name, string value);
		void AddHeader(string name, string value);
		void Clear();
		/// <summary>
		/// SetStatus takes a code with a description, while SetStatusCode and GetStatusCode deal
		/// with the code alone.
		/// </summary>
		void SetStatus(int code, string description);
		bool IsBuffered();
		void SetStatusCode(int code);
		int GetStatusCode();
		void SetContentType(string value);
		void Write(string text);
		void WriteLine(string text);
		/// <summary>
		/// Byte output uses the usual buffer, offset and count shape.
		/// </summary>
		void Write(byte[] buffer, int offset, int count);
		void SetBuffered(bool buffered);
		string GetContentType();
	}
}
