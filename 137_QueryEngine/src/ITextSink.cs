namespace QueryEngine {
	/// <summary>
	/// Accepts text writes and a Close call.
	/// </summary>
	internal interface ITextSink {
		void Write(string text);
		void Close();
	}

}
