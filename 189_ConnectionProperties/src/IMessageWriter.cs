namespace ConnectionProperties
{
	interface IMessageWriter
	{
		void Start(string text);

		void Finish(string text);

		void Emit(string first, string second, string third, bool flag);

		void Describe(string text);

		void Indent(int level, string text);

		void Append(string text, string[] values);

		void Open(string text);

		void Close(string text);

		void Note(string text);

		void Attach(string name, string value);

		void EmitBlock(string first, string second, string third, bool flag);

		void Link(string name, string target);
    }
}
