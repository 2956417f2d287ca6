/*
 * Callback contract for a structured document walk. Groups open and close through separate calls,
 * and each element starts with a name, namespace, prefix and empty flag. Text, comments,
 * processing instructions, doctype, entities, and indexed, array and named values each arrive
 * through their own call.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IJournal
	{
		void OnBeginGroup(string name);
		void OnEndGroup(string name);
		void HandleStartElement(string name, string namespaceUri, string prefix, bool isEmpty);
		void OnText(string text);
		void OnIndexedValue(int index, string value);
		void OnArrayValue(string name, string[] values);
		void OnComment(string text);
		void OnProcessingInstruction(string text);
		void OnDocumentType(string text);
		void OnNamedValue(string name, string value);
		void ApplyInfoSection(string name, string namespaceUri, string prefix, bool isEmpty);
		void OnEntity(string name, string value);
	}
}
