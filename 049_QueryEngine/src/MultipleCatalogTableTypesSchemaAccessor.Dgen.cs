/*
 * Gathers the name attribute and text of XML elements into one flat list of alternating names and
 * values, so <x name="A">1</x> adds A and then 1.
 */
#region Using directives

using System;
using System.Data;
using System.Data.Common;

#endregion

namespace QueryEngine
{
	/// <exclude/>
	internal sealed class NameListReader : XmlElementHandler
	{
		private string currentName = null;
		private TypedList<string> names = new TypedList<string>();

		public TypedList<string> GetNames()
		{
			TypedList<string> ret = names;
			return ret;
		}

		public override void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmptyElement)
		{
			// Cleared first so that an element without a name attribute adds nothing when it ends.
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
				// The duplicate test searches names and values alike: once A and 1 are stored, a
				// later element named 1 is skipped.
				if (!StringUtil.IsNullOrEmpty(currentName) && null != Value && !(0 <= names.IndexOf(currentName)))
				{
					names.Add(currentName);
					names.Add(((string)Value.ToString()));
				}
			}

			base.OnEndElement(namespaceUri, localName, qualifiedName, isEmptyElement);
		}
	}
}
