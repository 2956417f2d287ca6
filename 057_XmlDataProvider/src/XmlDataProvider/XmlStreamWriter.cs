using System.IO;
using System.Xml;

namespace XmlDataProvider {
	/// <summary>
	/// Writes XML to a stream node by node: H sets the stream, S starts an element (or writes a
	/// whole one with its text), x writes an attribute, a ends the open element, T, n, c and V write
	/// text, CDATA, a comment and raw markup, and G finishes and closes the stream.
	/// </summary>
	internal class XmlStreamWriter {
		private XmlWriter writer = null;

		public void H(Stream output) {
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.CloseOutput = true;
			settings.ConformanceLevel = ConformanceLevel.Fragment;
			writer = XmlWriter.Create(output, settings);
		}

		public void S(string name, string ns) {
			int colon = name.IndexOf(':');
			if (colon < 0) {
				writer.WriteStartElement(name, ns);
			} else {
				writer.WriteStartElement(name.Substring(0, colon), name.Substring(colon + 1), ns);
			}
		}

		public void S(string name, string ns, string value) {
			S(name, ns);
			writer.WriteString(value);
			writer.WriteEndElement();
		}

		public void x(string name, string ns, string value) {
			int colon = name.IndexOf(':');
			if (colon < 0) {
				writer.WriteAttributeString(name, ns, value);
			} else {
				writer.WriteAttributeString(name.Substring(0, colon), name.Substring(colon + 1), ns, value);
			}
		}

		public void a() {
			writer.WriteEndElement();
		}

		public void T(string value) {
			writer.WriteString(value);
		}

		public void n(string value) {
			writer.WriteCData(value);
		}

		public void c(string value) {
			writer.WriteComment(value);
		}

		public void V(string value) {
			writer.WriteRaw(value);
		}

		public void G() {
			if (writer != null) {
				writer.Close();
				writer = null;
			}
		}
	}
}
