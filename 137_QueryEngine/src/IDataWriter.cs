/*
 * Markup writer contract for comments, text, attributes, start and end elements or whole elements
 * with values, namespaces, qualified elements, processing instructions, raw text, indented text
 * and whitespace.
 */
namespace QueryEngine {
	internal interface IDataWriter {
		void WriteComment(string text);
		void WriteText(string text);
		void WriteAttribute(string prefix, string name, string value, bool quoted);
		void WriteEvdeFen(string text);
		void WriteIndent(int depth, string text);
		void WriteElement(string name, string[] values);
		void WriteEndElement(string name);
		void WriteStartElement(string name);
		void WriteRaw(string text);
		void WriteNamespace(string prefix, string uri);
		void WriteQualifiedElement(string prefix, string name, string uri, bool close);
		void WriteProcessingInstruction(string target, string data);
		void WriteWhitespace(string text);
	}
}
