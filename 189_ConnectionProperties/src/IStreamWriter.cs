namespace ConnectionProperties
{
	interface IStreamWriter
	{
		void WriteString(string name, string value);

		void WriteLine(string name, string value);

		void Flush();

		void WriteAt(int position, string text);

		bool IsClosed();

		void WriteIndent(int level);

		int GetPosition();

		void WriteText(string text);

		void WriteInfo(string text);

		void WriteError(string text);

		void WriteBytes(byte[] buffer, int offset, int count);

		void SetAutoFlush(bool autoFlush);

		string ReadLine();
    }
}
