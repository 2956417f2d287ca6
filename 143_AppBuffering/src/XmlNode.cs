/*
 * A simple element node with a name, text, ordered attribute lists and child nodes, used by
 * XPathBuilder; WriteTo renders a node and its descendants as indented XML.
 */
namespace App.Buffering
{
	internal class XmlNode
	{
		private string name;
		private string text;
		private ObjectList attributeNames;
		/// <summary>
		/// attributeNames and attributeValues are parallel lists kept in step by AddAttribute and
		/// the constructor; duplicate names are kept.
		/// </summary>
		private ObjectList attributeValues;
		private ObjectList children;
		public XmlNode(string name, string text) : this(name, text, null, null)
		{
		}

		/// <summary>
		/// When an attribute name is given, the text becomes that attribute's value and the
		/// element's own text is empty. A children list passed in is used as the same object, not
		/// copied.
		/// </summary>
		public XmlNode(string name, string text, string attribute, ObjectList children)
		{
			this.SetName(name);
			bool i = this.attributeNames == null;
			if (i)
			{
				this.attributeNames = new ObjectList();
				this.attributeValues = new ObjectList();
			}
			i = ValueHelper.tq(attribute);
			if (!i)
			{
				this.attributeNames.Add(attribute);
				this.attributeValues.Add(text);
				this.SetText("");
			}
			else
			{
				this.SetText(text);
			}
			i = children == null;
			if (i)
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
		/// A name for which ValueHelper.tq is true is rejected with a RemotingException.
		/// </summary>
		public void SetName(string name)
		{
			bool c = !ValueHelper.tq(name);
			if (!c)
			{
				throw new RemotingException("XmlNode Error", "You must specify an element name.");
			}
			this.name = name;
		}

		public string GetText()
		{
			string result = this.text;
			return result;
		}

		public string GetFormattedText()
		{
			string result;
			bool c = !ValueHelper.tq(this.text);
			if (!c)
			{
				result = this.text;
			}
			else
			{
				result = ValueHelper.tp(this.text);
			}
			return result;
		}

		/// <summary>
		/// Text for which ValueHelper.tq is true is stored as an empty string.
		/// </summary>
		public void SetText(string text)
		{
			bool c = !ValueHelper.tq(text);
			if (!c)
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

		public XmlNode GetChild(int index)
		{
			XmlNode child = (XmlNode)this.children.p(index);
			return child;
		}

		public void AddChild(XmlNode child)
		{
			this.GetChildren().Add(child);
		}

		public void AddAttribute(string name, string value)
		{
			bool e = ValueHelper.tq(name);
			if (!e)
			{
				this.attributeNames.Add(name);
				this.attributeValues.Add(value);
			}
		}

		/// <summary>
		/// Each node starts on a new line unless builder.U() is 0, and children are indented two
		/// spaces past their parent. A node with children puts its closing tag on its own line; a
		/// leaf puts its formatted text and closing tag right after the opening tag. The name
		/// ~empty~ is left out of both tags.
		/// </summary>
		public void WriteTo(string indent, TextBuilder builder)
		{
			bool j = builder.U() > 0;
			if (j)
			{
				builder.ui("\r\n");
			}
			builder.ui(indent).ui("<");
			j = this.GetName().Equals("~empty~");
			if (!j)
			{
				builder.ui(this.GetName());
			}
			// Attribute values pass through ValueHelper.tp unless tq is true for them, matching
			// what GetFormattedText does for text.
			for (int index = 0; index < this.GetAttributeNames().k(); index++)
			{
				string attributeName = (string)this.attributeNames.p(index);
				string attributeValue = (string)this.attributeValues.p(index);
				j = ValueHelper.tq(attributeValue);
				if (!j)
				{
					attributeValue = ValueHelper.tp(attributeValue);
				}
				builder.ui(" ").ui(attributeName).ui("=");
				builder.ui("\"").ui(attributeValue).ui("\"");
			}
			builder.ui(">");
			j = this.GetChildren().k() <= 0;
			if (!j)
			{
				int index;
				for (index = 0; index < this.GetChildren().k(); index++)
				{
					this.GetChild(index).WriteTo(indent + "  ", builder);
				}
				builder.ui("\r\n").ui(indent).ui("</");
				j = this.GetName().Equals("~empty~");
				if (!j)
				{
					builder.ui(this.GetName());
				}
				builder.ui(">");
			}
			else
			{
				builder.ui(this.GetFormattedText());
				builder.ui("</");
				j = this.GetName().Equals("~empty~");
				if (!j)
				{
					builder.ui(this.GetName());
				}
				builder.ui(">");
			}
		}
	}
}
