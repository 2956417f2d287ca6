/*
 * Output contract with setters for compression level, overwrite, target writer and auto-flush,
 * plus Open, byte, string and long writes, Flush and Finish.
 */
namespace QueryEngine {
	internal interface IArchiveOutput {
		void SetCompressionLevel(int level);
		void SetOverwrite(bool overwrite);
		void SetTarget(EntryWriter writer);
		void Open();
		void SetAutoFlush(bool autoFlush);
		void Write(byte[] buffer, int offset, int count);
		void WriteByte(int value);
		void Flush();
		void Finish();
		void WriteString(string text);
		void WriteLong(long value);
	}
}
