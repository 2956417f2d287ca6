namespace ConnectionProperties
{
	interface ITextSink
	{
		void Write(string text);

		void WriteLine(string text);

		void WriteIndented(int level, string text);

		void Emit(string text);

		void Discard(string text);
    }
}
