/*
 * Output contract covering headers, status, content type and length. Its Write overloads take
 * either a string or a byte range.
 */
namespace QueryRewriting {
	internal interface IByteSink
	{
		void SetHeader(string name, string value);

		void AddHeader(string name, string value);

		void Flush();

		void SetStatus(int code, string description);

		bool IsCommitted();

		void SetContentLength(int length);

		int GetStatus();

		void SetContentType(string type);

		void Write(string text);

		void Redirect(string url);

		void Write(byte[] buffer, int offset, int count);

		void SetBuffered(bool buffered);

		string GetContentType();
	}
}
