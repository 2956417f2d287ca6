using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace XmlDataProvider {
	/// <summary>
	/// The XML parser the documents of this provider stand on. It reads a file (im) or text given in
	/// pieces (z, then c), raises StartElement and EndElement for each element as it is read, and
	/// keeps the document for walking by XPath (E(true)). A path is a list of steps split by '/':
	/// "name", "name[n]" (the n-th child of that name), "[n]" or "*[n]" (the n-th child element),
	/// "*", "." and "..". A path starting with '/' starts at the document, any other at the current
	/// element.
	/// </summary>
	internal class DocumentBase {
		private static readonly Regex Step = new Regex(@"^([^\[\]]*)(?:\[(\d+)\])?$");
		private bool buildDom = false;
		private bool preserveWhitespace = false;
		private readonly StringBuilder pending = new StringBuilder();
		private XmlDocument document = null;
		private XmlNode current = null;
		private string currentPath = "/";

		/// <summary>Whether the parsed document is kept for walking by XPath.</summary>
		public void E(bool value) {
			buildDom = value;
		}

		/// <summary>Sets one "Name=Value" setting: PreserveWhitespace or ResolveXPathOnSet.</summary>
		public void V(string setting) {
			int equals = setting.IndexOf('=');
			string name = (equals < 0 ? setting : setting.Substring(0, equals)).Trim();
			string value = equals < 0 ? "" : setting.Substring(equals + 1).Trim();
			if (name.Equals("PreserveWhitespace", StringComparison.OrdinalIgnoreCase)) {
				preserveWhitespace = StringHelper.bF(value, false);
			} else if (name.Equals("ResolveXPathOnSet", StringComparison.OrdinalIgnoreCase)) {
				// Every path is resolved when it is set (Jt), whichever value this has.
			} else {
				throw new ConnectorException("Unknown setting: " + name);
			}
		}

		/// <summary>Parses the file at uri.</summary>
		public void im(string uri) {
			using (XmlReader reader = XmlReader.Create(uri, ReaderSettings())) {
				Parse(reader);
			}
		}

		/// <summary>Takes a piece of the text to parse; c parses what was given.</summary>
		public void z(string text) {
			pending.Append(text);
		}

		/// <summary>Parses the text given through z, if any.</summary>
		public void c() {
			if (pending.Length == 0) {
				return;
			}
			string text = pending.ToString();
			pending.Length = 0;
			using (XmlReader reader = XmlReader.Create(new StringReader(text), ReaderSettings())) {
				Parse(reader);
			}
		}

		public virtual void StartElement(string prefix, string namespaceUri, string name, bool empty) {
		}

		public virtual void EndElement(string prefix, string namespaceUri, string name, bool empty) {
		}

		/// <summary>Moves to the element at xpath.</summary>
		public void Jt(string xpath) {
			XmlNode node = Resolve(xpath);
			if (node == null) {
				throw new ConnectorException("XPath '" + xpath + "' does not match an element.");
			}
			current = node;
			currentPath = xpath.StartsWith("/") ? xpath : currentPath.TrimEnd('/') + "/" + xpath;
		}

		/// <summary>The path of the current element, as it was set.</summary>
		public string vm() {
			return currentPath;
		}

		/// <summary>The name of the current element.</summary>
		public string vk() {
			return (current is XmlElement) ? current.Name : "";
		}

		/// <summary>Whether xpath matches an element; the current element stays.</summary>
		public bool JN(string xpath) {
			return Resolve(xpath) != null;
		}

		/// <summary>The text of the current element.</summary>
		public string GetText() {
			return (current is XmlElement) ? current.InnerText : null;
		}

		/// <summary>How many attributes the current element has.</summary>
		public int u() {
			return (current is XmlElement) ? current.Attributes.Count : 0;
		}

		/// <summary>The name of the current element's attribute at index.</summary>
		public string K(int index) {
			return current.Attributes[index].Name;
		}

		/// <summary>The value of the current element's attribute at index.</summary>
		public string w(int index) {
			return current.Attributes[index].Value;
		}

		/// <summary>
		/// Lets go of what the current element holds, once it has been read; with removeElement the
		/// element itself goes too. Positions of later elements are unchanged when it stays.
		/// </summary>
		public void ii(bool removeElement) {
			if (!(current is XmlElement)) {
				return;
			}
			XmlNode element = current;
			if (removeElement) {
				current = element.ParentNode;
				element.ParentNode.RemoveChild(element);
			} else {
				while (element.HasChildNodes) {
					element.RemoveChild(element.FirstChild);
				}
			}
		}

		private XmlReaderSettings ReaderSettings() {
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			settings.IgnoreWhitespace = !preserveWhitespace;
			settings.IgnoreComments = true;
			settings.IgnoreProcessingInstructions = true;
			return settings;
		}

		private void Parse(XmlReader reader) {
			document = new XmlDocument();
			document.PreserveWhitespace = preserveWhitespace;
			current = document;
			currentPath = "/";
			XmlNode parent = document;
			while (reader.Read()) {
				switch (reader.NodeType) {
					case XmlNodeType.Element:
						XmlElement element = document.CreateElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
						bool empty = reader.IsEmptyElement;
						if (reader.MoveToFirstAttribute()) {
							do {
								XmlAttribute attribute = document.CreateAttribute(reader.Prefix, reader.LocalName, reader.NamespaceURI);
								attribute.Value = reader.Value;
								element.Attributes.Append(attribute);
							} while (reader.MoveToNextAttribute());
							reader.MoveToElement();
						}
						parent.AppendChild(element);
						StartElement(element.Prefix, element.NamespaceURI, element.LocalName, empty);
						if (empty) {
							Close(element, true);
						} else {
							parent = element;
						}
						break;
					case XmlNodeType.EndElement:
						XmlNode done = parent;
						parent = parent.ParentNode;
						Close(done, false);
						break;
					case XmlNodeType.Text:
					case XmlNodeType.CDATA:
					case XmlNodeType.SignificantWhitespace:
					case XmlNodeType.Whitespace:
						if (parent is XmlElement) {
							parent.AppendChild(document.CreateTextNode(reader.Value));
						}
						break;
				}
			}
		}

		private void Close(XmlNode element, bool empty) {
			EndElement(element.Prefix, element.NamespaceURI, element.LocalName, empty);
			// Without a kept document an element is dropped once its end has been raised.
			if (!buildDom && element.ParentNode != null) {
				element.ParentNode.RemoveChild(element);
			}
		}

		private XmlNode Resolve(string xpath) {
			if (document == null || xpath == null) {
				return null;
			}
			XmlNode node = xpath.StartsWith("/") ? document : current;
			foreach (string step in xpath.Split('/')) {
				if (step.Length == 0 || step == ".") {
					continue;
				}
				if (step == "..") {
					node = node.ParentNode;
					if (node == null) {
						return null;
					}
					continue;
				}
				Match match = Step.Match(step);
				if (!match.Success) {
					return null;
				}
				string name = match.Groups[1].Value;
				int index = match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : 1;
				XmlNode found = null;
				int count = 0;
				foreach (XmlNode child in node.ChildNodes) {
					if (child is XmlElement && (name.Length == 0 || name == "*" || child.Name == name) && ++count == index) {
						found = child;
						break;
					}
				}
				if (found == null) {
					return null;
				}
				node = found;
			}
			return node;
		}
	}
}
