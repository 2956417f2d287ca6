using System;
using System.Xml;

namespace ZalroRex.Utils
{
	/// <summary>
	/// Reads an XML settings file and walks it by XPath: SetXPath moves to an element, GetXText
	/// gives that element's text.
	/// </summary>
	internal sealed class XmlSettingsReader
	{
		XmlDocument _document;
		XmlNode _current;
		bool _buildDom;

		public XmlSettingsReader(object owner, object syncRoot)
		{
		}

		public void SetBuildDom(bool buildDom)
		{
			_buildDom = buildDom;
		}

		public void ParseFile(string file)
		{
			XmlDocument document = new XmlDocument();
			document.Load(file);
			// Without the DOM the file is only checked; XPath lookups then find nothing.
			_document = _buildDom ? document : null;
			_current = _document == null ? null : _document.DocumentElement;
		}

		public bool HasXPath(string xpath)
		{
			return _document != null && _document.SelectSingleNode(xpath) != null;
		}

		public void SetXPath(string xpath)
		{
			XmlNode node = _document == null ? null : _document.SelectSingleNode(xpath);
			if (node == null)
				throw new ArgumentException("No element at " + xpath);
			_current = node;
		}

		public string GetXText()
		{
			return _current == null ? null : _current.InnerText;
		}
	}
}
