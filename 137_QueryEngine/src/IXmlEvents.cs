/*
 * Parser-style callbacks for document start and end, elements, attributes, namespaces, text,
 * comments, processing instructions, errors and an OnEvdeFen hook; many of them parallel the write
 * calls of IDataWriter.
 */
namespace QueryEngine {
	internal interface IXmlEvents {
		void OnText(string text);
		void OnComment(string text);
		void OnAttribute(string prefix, string name, string value, bool quoted);
		void OnEndElement(string name);
		void OnError(int code, string message);
		void OnStartElement(string name, string[] attributes);
		void OnStartDocument(string name);
		void OnEndDocument(string name);
		void OnEvdeFen(string text);
		void OnNamespace(string prefix, string uri);
		void OnElement(string prefix, string name, string uri, bool empty);
		void OnProcessingInstruction(string target, string data);
	}

}
