/*
 * Models one element of an RSS feed tree: an ObjectList of child FeedElements plus a name, a text
 * value and an attribute list. An element is built from a name and text, or loaded from a parsed
 * FeedNode, where children of image or textinput get a prefixed path-style name. GetValue and
 * SetValue address a child by name, or a child's attribute as name@attribute, and SetValue creates
 * missing children. WriteTo writes the start tag, the content and the end tag in that order;
 * elements whose names carry an image/ or textinput/ prefix write nothing, and RssChannel writes
 * such values through WriteImage and WriteTextInput.
 */
using System;


namespace Archiving
{
	internal class FeedElement : ObjectList
	{
		private string elementName = "";
		private string elementText = "";
		/// <summary>
		/// Set by SetValue and cleared by WriteTo and Reset; RssItem.GetXml reads it to decide
		/// whether to serialize again.
		/// </summary>
		internal bool Dirty = false;
		internal ObjectList Attributes = new ObjectList(); // collection of attributes.
		internal ObjectList Reserved = new ObjectList();
		/// <summary>
		/// A value of 0 makes WriteContent escape this element's text, and any other value writes
		/// the text unchanged; WriteContent passes the level on to each child before writing it.
		/// </summary>
		public int IndentLevel = 0;
		public FeedElement(string name, string text)
		{
			elementName = name;
			elementText = text;
		}
		public FeedElement(FeedParser parser, FeedNode node, bool includeChildren)
		{
			LoadFrom(parser, node, includeChildren);
		}
		protected internal void LoadFrom(FeedParser parser, FeedNode node, bool includeChildren)
		{
			// The prefix checks for "image" and "textinput" both ignore case.
			elementName = node.U();
			// A child under image becomes image/<name> and one under textinput becomes
			// textInput/<name>; e.g. url under image is stored as image/url, the path
			// RssChannel.ImageUrl looks up.
			FeedNode parent = node.K();
			bool matches = parent != null && parent.U().ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("image");
			if (matches)
			{
				elementName = "image/" + elementName;
			}
			else
			{
				matches = parent != null && parent.U().ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("textinput");
				if (matches)
				{
					elementName = "textInput/" + elementName;
				}
			}
			// Assigns the node's list object itself, so later SetAttribute calls on this element
			// add to that same list.
			Attributes = node.d;
			FeedNode current = node;
			int capacity = 16;
			if (includeChildren)
			{
				capacity = current.gwp - current.V;
			}
			EscapingBuilder XmlStringBuilder = new EscapingBuilder(capacity);
			XmlStringBuilder.dCh(current.vs());
			// Children do not become child FeedElements here: what parser.M returns for each child
			// is appended to this element's text, so Size() stays as it was.
			if (includeChildren)
			{
				FeedNode child = current.n();
				while (child != null)
				{
					XmlStringBuilder.dCh(parser.M(child.gwq, child.gwr));
					child = child.q();
				}
			}
			elementText = XmlStringBuilder.K();
		}
		/// <summary>
		/// Counts direct children whose name matches exactly and returns the count as a decimal
		/// string; e.g. two category children give "2" and none give "0".
		/// </summary>
		public string CountNamed(string name)
		{
			string result = null;
			int count = 0;
			int i = 0;
			while (i < Size())
			{
				FeedElement rss_xmlElement = ChildAt(i);
				if (rss_xmlElement.GetName().Equals(name))
				{
					count++;
				}
				i++;
			}
			result = String.Concat(count);
			return result;
		}
		public string GetValue(string path)
		{
			string result = null;
			// parts[0] names the child and parts[1], when present, the attribute. A missing child
			// gives "", while an existing child without that attribute gives null from
			// GetAttribute; e.g. category@domain is "" with no category child and null with a
			// category child that has no domain.
			string[] parts = ByteConverter.aC(path, "@");
			FeedElement rss_xmlElement = FindChild(parts[0]);
			if (rss_xmlElement == null)
			{
				result = "";
			}
			else
			{
				if (parts.Length > 1)
				{
					result = rss_xmlElement.GetAttribute(parts[1]);
				}
				else
				{
					result = rss_xmlElement.GetText();
				}
			}
			return result;
		}
		public void SetValue(string path, string value)
		{
			string[] parts = ByteConverter.aC(path, "@");
			FeedElement rss_xmlElement = FindChild(parts[0]);
			if (rss_xmlElement == null)
			{
				// A missing child is created with empty text and appended after the existing
				// children; Dirty is then set on this element, not on the child.
				rss_xmlElement = new FeedElement(parts[0], "");
				this.Add(rss_xmlElement);
			}
			if (parts.Length > 1)
			{
				rss_xmlElement.SetAttribute(parts[1], value);
			}
			else
			{
				rss_xmlElement.SetText(value);
			}
			Dirty = true;
		}
		public string GetName()
		{
			string result = elementName;
			return result;
		}
		public string GetText()
		{
			string result = elementText;
			return result;
		}
		public void SetText(string text)
		{
			elementText = text;
		}
		public string GetAttribute(string name)
		{
			ElementAttribute anon_xmlAttribute = FindAttribute(name);
			string result;
			if (anon_xmlAttribute == null)
			{
				result = null;
			}
			else
			{
				result = anon_xmlAttribute.i;
			}
			return result;
		}
		private ElementAttribute FindAttribute(string name)
		{
			int i = 0;
			while (i < Attributes.Count)
			{
				if (((ElementAttribute) Attributes[i]).A().Equals(name))
				{
					return (ElementAttribute) Attributes[i];
				}
				i++;
			}
			return null;
		}
		public void SetAttribute(string name, string value)
		{
			ElementAttribute anon_xmlAttribute = FindAttribute(name);
			if (anon_xmlAttribute == null)
			{
				Attributes.Add(anon_xmlAttribute = new ElementAttribute());
				anon_xmlAttribute.m = name;
			}
			anon_xmlAttribute.i = value;
		}
		public FeedElement ChildAt(int index)
		{
			FeedElement result = (FeedElement) this.GetItem(index);
			return result;
		}
		public FeedElement FindChild(string name)
		{
			int i = 0;
			while (i < Size())
			{
				FeedElement rss_xmlElement = ChildAt(i);
				if (rss_xmlElement.GetName().Equals(name))
				{
					return rss_xmlElement;
				}
				// For each child in order, an exact match is checked before the indexed form: a
				// path ending in ']' that starts with the child's name picks an offset from that
				// child. With children title, category, category, a path category[n] is reached at
				// i = 1 and returns ChildAt(1 + n). A child with an empty name matches every such
				// path.
				if (name.StartsWith(rss_xmlElement.GetName(), System.StringComparison.Ordinal) && name.EndsWith("]", System.StringComparison.Ordinal))
				{
					return ChildAt(i + Int32.Parse(ByteConverter.Nd(name, name.IndexOf("[", System.StringComparison.Ordinal) + 1, name.Length - 1)));
				}
				i++;
			}
			return null;
		}
		public void WriteStartTag(EscapingBuilder builder)
		{
			if (elementName.StartsWith("image/", System.StringComparison.Ordinal) || elementName.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal))
			{

			}
			else
			{
				builder.dCh("<" + elementName);
				WriteAttributes(builder);
				// When there is text, the tag ends with '>' so the text follows on the same line;
				// with children only, it ends with '>' and a line break; with neither, the element
				// is self-closing and WriteEndTag writes nothing.
				if (HasContent())
				{
					builder.dCh(elementText.Length > 0 ? ">" : ">\r\n");
				}
				else
				{
					builder.dCh("/>\r\n");
				}
			}
		}
		public bool HasContent()
		{
			bool result = elementText.Length > 0 || Size() > 0;
			return result;
		}
		public void WriteAttributes(EscapingBuilder builder)
		{
			int i = 0;
			while (i < Attributes.Count)
			{
				ElementAttribute anon_xmlAttribute = (ElementAttribute) Attributes[i];
				builder.dCh(" ");
				// The attribute's W, when non-empty, is written with a colon ahead of m, and the
				// value is escaped in attribute mode so that double quotes become &quot;.
				if (anon_xmlAttribute.W.Length > 0)
				{
					builder.dCh(anon_xmlAttribute.W + ":");
				}
				builder.dCh(anon_xmlAttribute.m + "=\"" + Escape(anon_xmlAttribute.i, true) + "\"");
				i++;
			}
		}
		public void WriteEndTag(EscapingBuilder builder)
		{
			if (elementName.StartsWith("image/", System.StringComparison.Ordinal) || elementName.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal))
			{

			}
			else
			{
				if (HasContent())
				{
					builder.dCh("</" + elementName + ">\r\n");
				}
			}
		}
		public virtual void WriteContent(EscapingBuilder builder)
		{
			if (elementName.StartsWith("image/", System.StringComparison.Ordinal) || elementName.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal))
			{

			}
			else
			{
				if (HasContent())
				{
					// Text is escaped only at IndentLevel 0. Each child then receives this level
					// and writes itself through WriteTo, so the whole subtree shares one level.
					builder.dCh(IndentLevel == 0 ? Escape(elementText, false) : elementText);
					int i = 0;
					while (i < Size())
					{
						ChildAt(i).SetIndent(IndentLevel);
						ChildAt(i).WriteTo(builder);
						i++;
					}
				}
			}
		}
		public void SetIndent(int level)
		{
			IndentLevel = level;
		}
		/// <summary>
		/// Replaces &lt;, &gt; and &amp; everywhere and double quotes only inside attributes; e.g.
		/// a&lt;b "c" becomes a&amp;lt;b "c" as text and a&amp;lt;b &amp;quot;c&amp;quot; as an
		/// attribute value.
		/// </summary>
		protected static string Escape(string value, bool inAttribute)
		{
			EscapingBuilder anon_StringBuilder = new EscapingBuilder();
			int i = 0;
			while (i < value.Length)
			{
				char c = value[i];

				// From http://cyber.law.harvard.edu/rss/rss.html#requiredChannelElements
				// 		If any more characters must be escaped in the future, this
				// 		example can be extended with ease.
				switch (c)
				{
				case '<':
					anon_StringBuilder.dCh("&lt;");
					break;
				case '>':
					anon_StringBuilder.dCh("&gt;");
					break;
				case '&':
					anon_StringBuilder.dCh("&amp;");
					break;
				case '"':
					if (inAttribute)
					{
						anon_StringBuilder.dCh("&quot;");
					}
					else
					{
						anon_StringBuilder.dCh(c);
					}
					break;
				default:
					anon_StringBuilder.dCh(c);
					break;
				}
				i++;
			}
			string result = anon_StringBuilder.K();
			return result;
		}
		public void WriteTo(EscapingBuilder builder)
		{
			this.WriteStartTag(builder);
			this.WriteContent(builder);
			this.WriteEndTag(builder);
			Dirty = false; // Sync'd to string member.
		}
		public virtual void Reset()
		{
			this.Clear();
			this.Attributes.Clear();
			this.Reserved.Clear();
			// The name is kept unless it is item, which is cleared; RssItem.LoadXml relies on
			// LoadFrom to set it again.
			if (this.elementName.Equals("item"))
			{
				this.elementName = "";
			}
			this.elementText = "";
			this.Dirty = false;
		}
		public override System.Object Clone()
		{
			System.Object result = base.Clone();
			return result;
		}
	}
}
