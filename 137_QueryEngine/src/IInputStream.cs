/*
 * Stream contract: blocking and buffer-size settings, writes, flush, close, charset, text
 * matching, reset and a completion check.
 */
namespace QueryEngine {
	internal interface IInputStream {
		void SetBlocking(bool blocking);
		void Write(byte[] buffer, int offset, int count);
		void SetBufferSize(int size);
		void Flush();
		void Close();
		void SetCharset(string charset);
		bool Matches(string text);
		void Reset();
		bool IsComplete();
	}
}
