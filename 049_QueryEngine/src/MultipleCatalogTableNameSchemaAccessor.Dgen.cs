/*
 * Collects name/value pairs from XML elements into a header collection. An element whose first
 * attribute is named "name" (compared case-insensitively) supplies the key, and the element's text
 * becomes the value when the element ends.
 */
#region Using directives

using System.Data;
using System.Data.Common;

#endregion

namespace QueryEngine
{
	/// <exclude/>
	internal sealed class PropertyDictionaryReader : XmlElementHandler
	{
		private string currentName = null;
		private HeaderCollection properties = new HeaderCollection();

		public HeaderCollection GetProperties()
		{
			HeaderCollection ret = properties;
			return ret;
		}

		public override void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmptyElement)
		{
			currentName = null;
			base.OnStartElement(namespaceUri, localName, qualifiedName, isEmptyElement);

			if (InElement && Attributes.GetCount() > 0)
			{
				string temp;
				if (null != (temp = Attributes.GetName(0)) && StringUtil2.EqualsIgnoreCase(temp, "name"))
				{
					currentName = Attributes.GetValue(0);
				}
			}
		}

		public override void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmptyElement)
		{
			if (InElement && null != currentName)
			{
				// Empty names and missing text are skipped, and a repeated name keeps its first
				// value.
				if (!StringUtil.IsNullOrEmpty(currentName) && Value != null && !properties.ContainsKey(currentName))
				{
					properties.Put(currentName, (string)Value.ToString());
				}
			}

			base.OnEndElement(namespaceUri, localName, qualifiedName, isEmptyElement);
		}
	}
}
