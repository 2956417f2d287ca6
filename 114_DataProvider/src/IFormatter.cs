/*
 * Markup formatter with the same twelve members as IMarkupSink and IMarkupWriter; it lacks only
 * WriteDocType from the extended variants.
 */
namespace DataProvider
{
	internal interface IFormatter
	{
		void WriteStartElement(string name);
		void WriteEndElement(string name);
		void WriteAttribute(string prefix, string name, string value, bool escape);
		void WriteText(string text);
		/// <summary>
		/// WriteError and WriteList send errors and string arrays through the same formatter as
		/// elements.
		/// </summary>
		void WriteError(int code, string message);
		void WriteList(string name, string[] values);
		void WriteComment(string text);
		void WriteEvdeFen(string text);
		void WriteRaw(string text);
		void WriteElement(string name, string value);
		void WriteNamespace(string prefix, string name, string uri, bool declare);
		void WriteProcessingInstruction(string name, string text);
	}
}
