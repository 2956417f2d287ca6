/*
 * Wraps one Atom entry element and reads, sets or removes values in it through slash-separated
 * paths, where a segment may name an attribute after '@'. GetXml either returns the stored
 * xmlCache text or rebuilds it through WriteTo, which recurses through WriteChildren and
 * WriteContent. The cacheValid flag decides which: true makes the next GetXml rebuild, and GetXml
 * then sets it false. An entry with a feed element is written indented and without an XML
 * declaration.
 */
using System;

namespace DataProvider
{
	internal sealed class AtomEntry : BaseComponent
	{
		public AtomEntry():this(null, null, -1, "")
		{
		}
		
		public int Index = - 1;
		protected internal ElementDefinition element = null;
		private ElementDefinition feedElement = null;
		/// <summary>
		/// When true, the next GetXml rebuilds xmlCache from the tree; text changes through
		/// SetValueByPath or RemoveValueByPath set it true again.
		/// </summary>
		public bool cacheValid = true;
		private System.String xmlCache = "";
		private ItemList namespaceAttributes = new ItemList();
		
		/// <summary>
		/// A null entryNode is replaced by a new element named entry built with feedNode; a
		/// non-empty xmlCache clears cacheValid, so GetXml returns that text as given.
		/// </summary>
		public AtomEntry(ElementDefinition entryNode, ElementDefinition feedNode, int loc, System.String xmlCache)
		{
			if (entryNode == null)
				entryNode = new ElementDefinition(feedNode, "", "entry", "", "entry", new ItemList(), new ItemList(), - 1, - 1);
			
			element = entryNode;
			feedElement = feedNode;
			
			Index = loc;
			if (xmlCache.Length > 0)
				cacheValid = false;
			
			this.xmlCache = xmlCache;
		}
		
		public ElementDefinition GetElement()
		{
			return element;
		}
		
		/// <summary>
		/// Matches on local name only, ignoring any prefix, and returns the first match or null.
		/// </summary>
		protected internal XmlAttribute FindAttribute(ItemList attrs, System.String name)
		{
			int i;
			for (i = 0; i < attrs.Count; i++)
			{
				if (((XmlAttribute) attrs[i]).GetLocalName().Equals(name))
				{
					return ((XmlAttribute) attrs[i]);
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Returns "" as soon as o returns null for a segment. A segment whose '@' is not its first
		/// character is split with ss and yN into nodeName and attrString, and the attribute is
		/// looked up on the final node, giving "" when absent; without one the result is the final
		/// node's bDZ().
		/// </summary>
		public System.String GetValueByPath(System.String path)
		{
			System.String[] pathArr = StringHelper.OF(path, "/");
			ElementDefinition tmpNode = element;
			System.String attrString = "";
			System.String rtnStr;
			int i;
			
			for (i = 0; i < pathArr.Length; i++)
			{
				System.String nodeName = pathArr[i];
				
				if (nodeName.IndexOf("@", StringComparison.Ordinal) > 0)
				{
					attrString = StringHelper.ss(nodeName, nodeName.IndexOf("@", StringComparison.Ordinal) + 1);
					nodeName = StringHelper.yN(nodeName, 0, nodeName.IndexOf("@", StringComparison.Ordinal));
				}
				
				tmpNode = tmpNode.o(nodeName);
				if (tmpNode == null)
				{
					return "";
				}
			}
			
			if (attrString.Length > 0)
			{
				if (FindAttribute(tmpNode.t, attrString) == null)
					rtnStr = "";
				else 
					rtnStr = FindAttribute(tmpNode.t, attrString).GetValue();
			}
			else
			{
				rtnStr = tmpNode.bDZ();
			}
			
			return rtnStr;
		}
		
		public System.String GetCategoryTerm()
		{
			return GetValueByPath("category@term");
		}
		
		public System.String GetPath()
		{
			return GetValueByPath("id");
		}
		
		public System.String IsEnabled()
		{
			return GetValueByPath("title");
		}
		
		/// <summary>
		/// An empty value means removal. Missing segments are created in the Atom namespace string
		/// shown, attached with Y and fetched again through o. Only the text branch sets cacheValid
		/// to true.
		/// </summary>
		public void SetValueByPath(System.String path, System.String value)
		{
			if (value.Length == 0)
			{
				RemoveValueByPath(path);
			}
			else
			{
				System.String[] pathArr = StringHelper.OF(path, "/");
				ElementDefinition tmpNode = element;
				System.String attrString = "";
				int i;
				
				for (i = 0; i < pathArr.Length; i++)
				{
					System.String nodeName = pathArr[i];
					
					if (nodeName.IndexOf("@", StringComparison.Ordinal) > 0)
					{
						attrString = StringHelper.ss(nodeName, nodeName.IndexOf("@", StringComparison.Ordinal) + 1);
						nodeName = StringHelper.yN(nodeName, 0, nodeName.IndexOf("@", StringComparison.Ordinal));
					}
					
					if (tmpNode.o(nodeName) != null)
					{
						tmpNode = tmpNode.o(nodeName);
					}
					else
					{
						ElementDefinition addingNode = new ElementDefinition();
						addingNode.r("", nodeName, "http://www.w3.org/2005/Atom/");
						
						tmpNode.Y(addingNode);
						tmpNode = tmpNode.o(nodeName);
					}
				}
				
				if (attrString.Length > 0)
				{
					XmlAttribute tmpAttr = null;
					
					tmpAttr = FindAttribute(tmpNode.t, attrString);
					if (tmpAttr == null)
					{
						tmpAttr = new XmlAttribute(attrString, "", "", value);
						tmpNode.t.Add(tmpAttr);
					}
					else
					{
						tmpAttr.s = value;
					}
				}
				else 
				{
					tmpNode.xx(value);
					cacheValid = true;
				}
			}
		}
		/// <summary>
		/// Returns without change when a segment or the named attribute is missing. It then climbs
		/// at most once per segment toward the root, removing each node from its bDi() parent while
		/// bDL() is 0 and it has no attributes or only type attributes, and stops at the first node
		/// that fails.
		/// </summary>
		private void  RemoveValueByPath(System.String path)
		{
			System.String[] pathArr = StringHelper.OF(path, "/");
			ElementDefinition tmpNode = element;
			System.String attrString = "";
			int i;
			
			for (i = 0; i < pathArr.Length; i++)
			{
				System.String nodeName = pathArr[i];
				
				if (nodeName.IndexOf("@", StringComparison.Ordinal) > 0)
				{
					attrString = StringHelper.ss(nodeName, nodeName.IndexOf("@", StringComparison.Ordinal) + 1);
					nodeName = StringHelper.yN(nodeName, 0, nodeName.IndexOf("@", StringComparison.Ordinal));
				}
				
				if (tmpNode.o(nodeName) != null)
				{
					tmpNode = tmpNode.o(nodeName);
				}
				else
					// Does not exist so no sense in trying to remove
					return ;
			}
			
			if (attrString.Length > 0)
			{
				XmlAttribute tmpAttr = null;
				
				tmpAttr = FindAttribute(tmpNode.t, attrString);
				if (tmpAttr == null)
					// Does not exist so no sense in trying to remove
					return ;
				else 
					tmpNode.t.Remove(tmpAttr);
			}
			
			for (i = (pathArr.Length - 1); i >= 0; i--)
			{
				if (tmpNode.bDL() == 0 && (tmpNode.t.Count == 0 || HasOnlyTypeAttributes(tmpNode.t)))
				{
					ElementDefinition removing = tmpNode;
					tmpNode = tmpNode.bDi();
					
					tmpNode.T(removing);
				}
				else
					break;
			}
			
			cacheValid = true;
		}
		
		/// <summary>
		/// Also true for an empty list.
		/// </summary>
		private bool HasOnlyTypeAttributes(ItemList attr)
		{
			bool boo = true;
			
			int i;
			for (i = 0; i < attr.Count; i++)
			{
				if (!((XmlAttribute) attr[i]).GetLocalName().Equals("type"))
				{
					boo = false;
				}
			}
			return boo;
		}
		
        /// <summary>
        /// Returns "" when element is null or its bDL() is 0. A rebuild happens when cacheValid is
        /// true or the cache is empty; clearing the flag afterwards makes repeated calls return the
        /// same text.
        /// </summary>
        public System.String GetXml()
        {
            if (element == null || element.bDL() == 0)
                return "";
            if (cacheValid || (xmlCache == null || xmlCache.Length <= 0))
            {
                ByteBuffer tmp = new ByteBuffer();
                WriteTo(tmp);
                xmlCache = tmp.GetText();
            }

            cacheValid = false;

            return xmlCache;
        }
        
        /// <summary>
        /// The parsed root replaces element and, when Index is above -1, is also placed in the feed
        /// element at Index. Clearing cacheValid makes GetXml return the given text verbatim.
        /// </summary>
        public void SetXml(System.String xmlCache)
        {
            MarkupParser tmpXML = new MarkupParser(this, new System.Object());
            tmpXML.Ignore("http://www.w3.org/2005/Atom/");
            tmpXML.WriteElementWithEnd(xmlCache, true, false);
            if (Index > -1)
                feedElement.q(tmpXML.rootNode, Index);
            element = (tmpXML.rootNode);

            this.xmlCache = xmlCache;
            cacheValid = false;
        }
			
		/// <summary>
		/// Inside a feed the entry tag is indented one tab and its children two. A namespace pair
		/// whose B() equals "xmlns" is written as a default xmlns, otherwise followed by a colon
		/// and B()'s value.
		/// </summary>
		public void  WriteTo(ByteBuffer tmpBuf)
		{
			System.String tab = "";

                        if (feedElement == null)
                                tmpBuf.AppendText("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                        else tab = "\t";

			tmpBuf.AppendText("\r\n" + tab + "<entry");
			int i;
			for (i = 0; i < namespaceAttributes.Count; i++)
			{
				NameValuePair2 attr = (NameValuePair2) namespaceAttributes[i];
				tmpBuf.AppendText(" xmlns");
				if (!attr.B().Equals("xmlns"))
				{
					tmpBuf.AppendText(":");
					tmpBuf.AppendText(attr.B());
				}
				tmpBuf.AppendText("=\"");
				tmpBuf.AppendText(attr.s());
				tmpBuf.AppendText("\"");
			}
			tmpBuf.AppendText(">");
			
			WriteChildren(element, tmpBuf, tab + "\t");
			tmpBuf.AppendText("\r\n" + tab + "</entry>");
		}
		
		/// <summary>
		/// A child whose bDL() is 0 and whose bDZ() is empty becomes a self-closing tag. With bDL()
		/// above 0 it recurses one tab deeper and only the children are written; otherwise the text
		/// is written inline with the closing tag right after. Attribute values are not escaped.
		/// </summary>
		private void  WriteChildren(ElementDefinition tmpNode, ByteBuffer tmpBuf, System.String tab)
		{
			int i;
			for (i = 0; i < tmpNode.bDL(); i++)
			{
				ElementDefinition child = tmpNode.xj(i);
				
				tmpBuf.AppendText("\r\n" + tab + "<" + child.bDG());
				int j;
				for (j = 0; j < child.t.Count; j++)
				{
                        XmlAttribute attr = ((XmlAttribute) child.t[j]);
						System.String attrName = ((attr.GetIsDirectory().Length > 0)?(attr.GetIsDirectory() + ":"):"") + attr.GetLocalName();
                                               
						tmpBuf.AppendText(" " + attrName + "=\"" + attr.GetValue() + "\"");
				}
				
				if (child.bDL() == 0 && child.bDZ().Length == 0)
					tmpBuf.AppendText("/>");
				else
				{
					tmpBuf.AppendText(">");
					if (child.bDL() > 0)
					{
						WriteChildren(child, tmpBuf, tab + "\t");
						tmpBuf.AppendText("\r\n" + tab + "</" + child.bDG() + ">");
					}
					else if (child.bDZ().Length > 0)
					{						
						WriteContent(child, tmpBuf);
						tmpBuf.AppendText("</" + child.bDG() + ">");
					}
				}
			}
		}
		
		/// <summary>
		/// Text is escaped when there is no type attribute or it maps to 0 or 1. Code 2 wraps the
		/// text in an XHTML div unless it contains "div" and its first '&gt;' is not before it:
		/// "&lt;div&gt;x&lt;/div&gt;" stays, while "&lt;p&gt;div&lt;/p&gt;" ('&gt;' at 2, "div" at
		/// 3) is wrapped.
		/// </summary>
		private void  WriteContent(ElementDefinition child, ByteBuffer tmpBuf)
		{
			if (FindAttribute(child.t, "type") == null)
			{
				tmpBuf.AppendText(EscapeText(child.bDZ(), false));
			}
			else
			{
				System.String type = FindAttribute(child.t, "type").GetValue();
				
				switch (GetContentTypeCode(type))
				{
					/*IF HTML */						case 0: 
					case 1:  {
								tmpBuf.AppendText(EscapeText(child.bDZ(), false)); 
								break;
							 }

					/* IF XHTML */						case 2: 
							 {
								System.String data = child.bDZ();
								
								if (data.IndexOf("div", StringComparison.Ordinal) < 0 || (data.IndexOf(">", StringComparison.Ordinal) < data.IndexOf("div", StringComparison.Ordinal)))
									data = "<div xmlns=\"http://www.w3.org/1999/xhtml\">" + data + "</div>";
								
								tmpBuf.AppendText(data); 
							    break; 
							 }
					
					/*DEFAULT*/						case 3: 
					default: 
					{ 
						tmpBuf.AppendText(child.bDZ()); 
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// A double quote becomes &amp;quot; only when quote is true, and every caller here passes
		/// false; '=' and all other characters are copied unchanged.
		/// </summary>
		private static System.String EscapeText(System.String str, bool quote)
		{
			TextBuilder2 buf = new TextBuilder2();
			
			int i;
			for (i = 0; i < str.Length; i++)
			{
				char ch = str[i];
				switch (ch)
				{
						
					case '<':  {
								   buf.byu("&lt;"); 
								   break;
							   }
				
					case '>':  {
								   buf.byu("&gt;"); 
								   break;
							   }
						
					case '&':  {
								   buf.byu("&amp;"); 
								   break;
							   }
						
					case '\"': 
						if (quote)
						{ 
							buf.byu("&quot;"); 
						}
						else 
						{ 
							buf.byu(ch); 
						}
							
						break;

                                        case '=':
                                        default: buf.byu(ch); break;

				}
				
			}
            
			return buf.d();
		}
		
		/// <summary>
		/// The checks run in the order html, xhtml, application/xml; a type matching none gets 0,
		/// which WriteContent treats like html.
		/// </summary>
		private int GetContentTypeCode(System.String contentType)
		{
			if (StringHelper.sj(contentType, "html"))
				return 1;
			else if (StringHelper.sj(contentType, "xhtml"))
				return 2;
			else if (StringHelper.sj(contentType, "application/xml"))
				return 3;
			else
				return 0;
		}
		
		/// <summary>
		/// MemberwiseClone is shallow, so the clone shares element, feedElement and
		/// namespaceAttributes.
		/// </summary>
		public override System.Object Clone()
		{
			System.Object tmpFI = this.MemberwiseClone();
			
			return tmpFI;
		}
	}
}
