/*
 * Document handle that keeps the name it was opened with. LookupMapping returns w(index) for the
 * first key K(index) that PathComparer.q pairs with the given key, or null. MatchesUri compares
 * the stored name exactly.
 */
using System;

namespace XmlDataProvider
{
	internal sealed class XPathDocumentHandle : DocumentBase, IXmlDocument
	{
		private string name = null;
		
		public XPathDocumentHandle(string name)
		{
			this.name = name;
			this.E(true);
			this.V("ResolveXPathOnSet=False");
		}
		
		public string LookupMapping(string key)
		{
			if (!StringHelper.LJ(key))
			{
				int count = this.u();
				for (int index = 0; index < count; index++)
				{
					if (PathComparer.q(key, this.K(index)))
					{
						return this.w(index);
					}
				}
			}
			return null;
		}
		
		public bool MatchesUri(string name)
		{
			return (this.name != null && this.name.Equals(name));
		}
	}
	
	internal class XmlWriterHandle : XmlStreamWriter
	{
	}
}
