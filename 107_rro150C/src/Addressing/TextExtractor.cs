/*
 * Extracts the character text of an XML fragment. The input is wrapped in a single root element,
 * so fragments with several top-level elements, or bare text, still parse; the parser hands text
 * back through AppendText into the text field. If parsing throws for any reason, the raw input is
 * returned unchanged.
 */
namespace Addressing {
    using System;

    internal sealed class TextExtractor : IXmlEventHandler {
		public string ExtractText(String xml) {
	    	// The text is reset on every call, because AppendText only appends.
	    	text = "";
	    	try {
				XmlEventParser handler = new XmlEventParser(this, this);
				handler.Parse("<xmlInput>" + xml + "</xmlInput>");
	    	} catch (Exception) {
				text = xml;
				return text;
	    	}
	    	return text;
		}

		public void AppendText(string value) {
			text += value;
		}

		public void OnElementStart(string op) {}

		public void OnAttribute(string op, string name, string url, bool descriptionFlag) {}
	
		public void OnElementEnd(string href) {}

		public void OnCharacterData(int value, string units) {}

		public void OnEntityReference(string first, string[] rest) {}

		public void OnComment(string op) {}

		public void OnProcessingInstruction(string op) {}

		public void OnDocumentType(string op) {}

		public void OnNamespaceDeclaration(string op, string name) {}

		public void OnExternalEntity(string op, string name, string value, bool encrypted) {}

		public void OnUnparsedEntity(string text, string op) {}

		private string text = "";

	}
}
