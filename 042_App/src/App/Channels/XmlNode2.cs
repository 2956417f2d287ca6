/*
 * Holds one element of a small XML tree as a name, a text value, two parallel lists of attribute
 * names and values, and a list of child nodes, and writes that tree out as indented markup. The
 * constructor stores its value either as the text or, when an attribute name is given, as that
 * attribute's value with empty text. Write recurses through the children and adds two spaces of
 * indent per level.
 */
using System;

namespace App.Channels
{
	internal class XmlNode2
	{
		public XmlNode2(string name, string value) : this(name, value, null, null)
		{
		}
		/// <summary>
		/// The attribute fields have no initializers, so the null check creates both lists on every
		/// construction; children passed in are kept as the same list object, not copied.
		/// </summary>
		public XmlNode2(string name, string value, string attributeName, ObjectList children)
		{
			this.SetName(name);
			bool flag = this.attributeNames == null;
			if (flag)
			{
				this.attributeNames = new ObjectList();
				this.attributeValues = new ObjectList();
			}
			flag = !XmlUtil.te(attributeName);
			if (flag)
			{
				this.attributeNames.Add(attributeName);
				this.attributeValues.Add(value);
				this.SetText("");
			}
			else
			{
				this.SetText(value);
			}
			flag = (children == null);
			if (flag)
			{
				this.children = new ObjectList();
			}
			else
			{
				this.children = children;
			}
		}
		public string GetName()
		{
			string result = this.name;
			return result;
		}
		/// <summary>
		/// The name is checked before it is stored, so a node never holds a name for which
		/// XmlUtil.te is true; the constructor fails the same way.
		/// </summary>
		public void SetName(string name)
		{
			bool flag = XmlUtil.te(name);
			if (flag)
			{
				throw new XmlBuildException("XmlNode Error", "You must specify an element name.");
			}
			this.name = name;
		}
		public string GetTextValue()
		{
			string result = this.text;
			return result;
		}
		/// <summary>
		/// XmlUtil.tD is applied only when XmlUtil.te is false for the text; otherwise the stored
		/// text is returned as it is.
		/// </summary>
		public string GetEscapedText()
		{
			string result;
			bool flag = XmlUtil.te(this.text);
			if (flag)
			{
				result = this.text;
			}
			else
			{
				result = XmlUtil.tD(this.text);
			}
			return result;
		}
		public void SetText(string text)
		{
			bool flag = XmlUtil.te(text);
			if (flag)
			{
				this.text = "";
			}
			else
			{
				this.text = text;
			}
		}
		public ObjectList GetAttributeNames()
		{
			ObjectList result = this.attributeNames;
			return result;
		}
		public ObjectList GetChildren()
		{
			ObjectList result = this.children;
			return result;
		}
		public XmlNode2 GetChild(int index)
		{
			XmlNode2 result = (XmlNode2)this.children.t(index);
			return result;
		}
		public void AddChild(XmlNode2 child)
		{
			this.GetChildren().Add(child);
		}
		/// <summary>
		/// When XmlUtil.te is true for the name, the pair is dropped and neither list changes, so
		/// the two lists keep equal length.
		/// </summary>
		public void AddAttribute(string name, string value)
		{
			bool flag = XmlUtil.te(name);
			if (!flag)
			{
				this.attributeNames.Add(name);
				this.attributeValues.Add(value);
			}
		}
		/// <summary>
		/// A line break is written first only when builder.b() is positive, so the first element of
		/// the output has no leading break.
		/// </summary>
		public void Write(string indent, TextBuilder builder)
		{
			bool flag = builder.b() > 0;
			if (flag)
			{
				builder.TX("\r\n");
			}
			builder.TX(indent).TX("<");
			// A node named "~empty~" writes "<" and "</" with no tag name after them.
			flag = !this.GetName().Equals("~empty~");
			if (flag)
			{
				builder.TX(this.GetName());
			}
			for (int i = 0; i < this.GetAttributeNames().W(); i++)
			{
				string attributeName = (string)this.attributeNames.t(i);
				string value = (string)this.attributeValues.t(i);
				flag = !XmlUtil.te(value);
				if (flag)
				{
					value = XmlUtil.tD(value);
				}
				builder.TX(" ").TX(attributeName).TX("=");
				builder.TX("\"").TX(value).TX("\"");
			}
			builder.TX(">");
			// A node with children writes no text of its own, and its closing tag goes on a new
			// line at the parent's indent. A node without children writes its escaped text and
			// closing tag on the same line as its opening tag.
			flag = (this.GetChildren().W() > 0);
			if (flag)
			{
				for (int j = 0; j < this.GetChildren().W(); j++)
				{
					this.GetChild(j).Write(indent + "  ", builder);
				}
				builder.TX("\r\n").TX(indent).TX("</");
				flag = !this.GetName().Equals("~empty~");
				if (flag)
				{
					builder.TX(this.GetName());
				}
				builder.TX(">");
			}
			else
			{
				builder.TX(this.GetEscapedText());
				builder.TX("</");
				flag = !this.GetName().Equals("~empty~");
				if (flag)
				{
					builder.TX(this.GetName());
				}
				builder.TX(">");
			}
		}
		private string name;
		private string text;
		/// <summary>
		/// attributeNames and attributeValues pair by position: the value at index i belongs to the
		/// name at index i.
		/// </summary>
		private ObjectList attributeNames;
		private ObjectList attributeValues;
		private ObjectList children;
	}
}
