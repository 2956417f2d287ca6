/*
 * Callbacks for values, object start, element start and end, positioned comments, whitespace,
 * booleans and end of input.
 */
namespace QueryEngine {
	internal interface ILogWriter {
		void Value(string text);
		void OnStartObject();
		void EndElement(string name);
		void OnComment(int position, string text);
		void OnWhitespace(string text);
		void OnBoolean(string text);
		void OnEndOfInput();
		void StartElement(string name);
	}
}
