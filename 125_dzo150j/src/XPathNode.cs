/*
 * An element node with a name, text, parallel lists of attribute names and values, and child
 * nodes; WriteTo renders it and its children recursively as indented XML.
 */
namespace dzo150j
{
	internal class XPathNode
	{
		private string name;

		private string text;

		private Gau attributeNames;

		private Gau attributeValues;

		private Gau children;

		/// <exception cref="GpX">GpX</exception>
		public XPathNode(string name, string text) : this(name, text, (string)null, (Gau)null)
		{
		}

		/// <exception cref="GpX">GpX</exception>
		public XPathNode(string name, string text, string attribute, Gau children)
		{
			// The attribute lists are always created here. If GXS.ue(attribute) is false, text
			// becomes that attribute's value and the element text is cleared; otherwise text is
			// the element text.
			SetName(name);
			bool e = !(attributeNames == null);
			if (!e)
			{
				attributeNames = new Gau();
				this.attributeValues = new Gau();
			}
			e = GXS.ue(attribute);
			if (!e)
			{
				attributeNames.Add((object)attribute);
				this.attributeValues.Add((object)text);
				SetText("");
			}
			else
			{
				SetText(text);
			}
			e = children != null;
			if (!e)
			{
				this.children = new Gau();
			}
			else
			{
				// The given children list is kept by reference, not copied.
				this.children = children;
			}
		}

		public string GetName()
		{
			string a = name;
			return a;
		}

		/// <exception cref="GpX">GpX</exception>
		public void SetName(string value)
		{
			// Names for which GXS.ue is true are rejected with GpX, so the constructor never
			// leaves a node without a name.
			bool b = !GXS.ue(value);
			if (!b)
			{
				throw new GpX("XmlNode Error", "You must specify an element name.");
			}
			name = value;
		}

		public string GetText()
		{
			string a = text;
			return a;
		}

		public string GetEncodedText()
		{
			string a;
			bool b = !GXS.ue(text);
			if (!b)
			{
				a = text;
			}
			else
			{
				a = GXS.uR(text);
			}
			return a;
		}

		public void SetText(string value)
		{
			bool b = !GXS.ue(value);
			if (!b)
			{
				text = "";
			}
			else
			{
				text = value;
			}
		}

		public Gau GetAttributeNames()
		{
			Gau a = attributeNames;
			return a;
		}

		public Gau GetChildren()
		{
			Gau a = children;
			return a;
		}

		public XPathNode GetChild(int index)
		{
			XPathNode b = (XPathNode)children.m(index);
			return b;
		}

		public void AddChild(XPathNode child)
		{
			this.GetChildren().Add((object)child);
		}

		public void AddAttribute(string attributeName, string attributeValue)
		{
			bool c = GXS.ue(attributeName);
			if (!c)
			{
				attributeNames.Add((object)attributeName);
				this.attributeValues.Add((object)attributeValue);
			}
		}

		/// <summary>
		/// CRLF precedes each element unless builder.l() is zero or less, children are indented two
		/// more spaces, and the name ~empty~ gives bare &lt;&gt; and &lt;/&gt; tags; node a with
		/// child b holding x renders as &lt;a&gt;, CRLF, two spaces, &lt;b&gt;x&lt;/b&gt;, CRLF,
		/// &lt;/a&gt;.
		/// </summary>
		public void WriteTo(string indent, GjX builder)
		{
			bool f = builder.l() <= 0;
			if (!f)
			{
				builder.dH("\r\n");
			}
			builder.dH(indent).dH("<");
			if (!this.GetName().Equals("~empty~"))
			{
				builder.dH(this.GetName());
			}
			for (int c = 0; c < GetAttributeNames().B(); c++)
			{
				string attributeName = (string)attributeNames.m(c);
				string attributeValue = (string)this.attributeValues.m(c);
				// Attribute values pass through GXS.uR unless GXS.ue is true for them.
				if (!GXS.ue(attributeValue))
				{
					attributeValue = GXS.uR(attributeValue);
				}
				builder.dH(" ").dH(attributeName).dH("=");
				builder.dH("\"").dH(attributeValue).dH("\"");
			}
			builder.dH(">");
			// Element text is written only for nodes without children.
			if (this.GetChildren().B() > 0)
			{
				for (int c = 0; c < this.GetChildren().B(); c++)
				{
					this.GetChild(c).WriteTo(indent + "  ", builder);
				}
				builder.dH("\r\n").dH(indent).dH("</");
				if (!this.GetName().Equals("~empty~"))
				{
					builder.dH(this.GetName());
				}
				builder.dH(">");
			}
			else
			{
				builder.dH(this.GetEncodedText());
				builder.dH("</");
				if (!this.GetName().Equals("~empty~"))
				{
					builder.dH(this.GetName());
				}
				builder.dH(">");
			}
		}
	}
}
