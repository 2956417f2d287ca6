/*
 * Streaming markup sink: elements started and ended by name, attributes with an escape flag, text,
 * raw output, comments, lists, namespaces, processing instructions and a doctype.
 */
namespace DataProvider
{
	internal interface IExtendedMarkupSink
	{
		void WriteStartElement(string name);
		void WriteEndElement(string name);
		/// <summary>
		/// The escape flag lets each call choose whether the attribute value is escaped.
		/// </summary>
		void WriteAttribute(string prefix, string name, string value, bool escape);
		void WriteText(string text);
		void WriteError(int code, string message);
		void WriteList(string name, string[] values);
		void WriteComment(string text);
		void WriteEvdeFen(string text);
		void WriteRaw(string text);
		void WriteElement(string name, string value);
		void WriteNamespace(string prefix, string name, string uri, bool declare);
		void WriteProcessingInstruction(string name, string text);
		/// <summary>
		/// WriteDocType is the member that this interface and IExtendedMarkupWriter add beyond the
		/// set IMarkupSink declares.
		/// </summary>
		void WriteDocType(string text);
	}
}
