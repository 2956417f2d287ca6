namespace QueryEngine {
	/// <summary>
	/// Element writer with attributes, elements, start and end tags, text, raw bytes, indented
	/// names, indent and pretty-print settings, an open check, Flush and GetText.
	/// </summary>
	internal interface IStreamWriter {
		void WriteAttribute(string name, string value);
		void WriteElement(string name, string value);
		void Flush();
		void WriteIndented(int depth, string name);
		bool IsOpen();
		void SetIndent(int indent);
		int GetIndent();
		void WriteStart(string name);
		void WriteEnd(string name);
		void WriteText(string text);
		void WriteBytes(byte[] buffer, int offset, int count);
		void SetPretty(bool pretty);
		string GetText();
	}

}
