/*
 * Holds one element of the tree that LwO builds: a name, a text value, attribute names and values
 * kept in two lists filled in pairs, and a list of child nodes. p writes the node and its subtree
 * as indented XML. An attribute's name and its value sit at the same index in the two lists.
 */
using bs160q;
using System;

namespace bs160q
{
    internal class LwQ
	{
		private string name;

		private string value;

		private LSw attributeNames;

		private LSw attributeValues;

		private LSw children;

		public LwQ(string elementName, string elementValue) : this(elementName, elementValue, null, null)
		{
		}

		/// <summary>
		/// When an attribute name is given, elementValue becomes that attribute's value and the
		/// text stays empty; otherwise it becomes the text. A null childNodeList gives a new empty
		/// list.
		/// </summary>
		public LwQ(string elementName, string elementValue, string attributeName, LSw childNodeList)
		{
			this.g(elementName);
			if (this.attributeNames == null)
			{
				this.attributeNames = new LSw();
				this.attributeValues = new LSw();
			}
			if (!LBL.BH(attributeName))
			{
				this.attributeNames.Add(attributeName);
				this.attributeValues.Add(elementValue);
				this.Y("");
			}
			else
			{
				this.Y(elementValue);
			}
			if (childNodeList == null)
			{
				this.children = new LSw();
			}
			else
			{
				this.children = childNodeList;
			}
		}

		public string F()
		{
			return this.name;
		}

		/// <summary>
		/// Throws Lva when LBL.BH is true for the name, so a node can't be built without one.
		/// </summary>
		public void g(string elementName)
		{
			if (LBL.BH(elementName))
			{
				throw new Lva("XmlNode Error", "You must specify an element name.");
			}
			this.name = elementName;
		}

		public string V()
		{
			return this.value;
		}

		/// <summary>
		/// Returns the value passed through LBL.BF, except a value for which LBL.BH holds, which is
		/// returned unchanged.
		/// </summary>
		public string D()
		{
			string result;
			if (LBL.BH(this.value))
			{
				result = this.value;
			}
			else
			{
				result = LBL.BF(this.value);
			}
			return result;
		}

		/// <summary>
		/// A value for which LBL.BH holds is stored as the empty string.
		/// </summary>
		public void Y(string valueNode)
		{
			if (LBL.BH(valueNode))
			{
				this.value = "";
			}
			else
			{
				this.value = valueNode;
			}
		}

		public LSw N()
		{
			return this.attributeNames;
		}

		public LSw Y()
		{
			return this.children;
		}

		public LwQ R(int index)
		{
			return (LwQ)this.children.F(index);
		}

		public void K(LwQ childNode)
		{
			this.Y().Add(childNode);
		}

		public void K(string attributeName, string attributeValue)
		{
			if (!LBL.BH(attributeName))
			{
				this.attributeNames.Add(attributeName);
				this.attributeValues.Add(attributeValue);
			}
		}

		/// <summary>
		/// Each element starts on a new line unless nothing has been written to output yet, and a
		/// node named "~empty~" gets tags with no name. Children are indented two spaces deeper and
		/// the closing tag goes on its own line. A node without children keeps its text and closing
		/// tag on its opening line.
		/// </summary>
		public void p(string indent, Lme output)
		{
			if (output.X() > 0)
			{
				output.GW("\r\n");
			}
			output.GW(indent).GW("<");
			if (!this.F().Equals("~empty~"))
			{
				output.GW(this.F());
			}
			int num = 0;
			while (num < this.N().C())
			{
				string text = (string)this.attributeNames.F(num);
				string text2 = (string)this.attributeValues.F(num);
				// Attribute values for which LBL.BH holds are not passed through LBL.BF.
				if (!LBL.BH(text2))
				{
					text2 = LBL.BF(text2);
				}
				output.GW(" ").GW(text).GW("=");
				output.GW("\"").GW(text2).GW("\"");
				num++;
			}
			output.GW(">");
			if (this.Y().C() > 0)
			{
				int num2 = 0;
				while (num2 < this.Y().C())
				{
					this.R(num2).p(indent + "  ", output);
					num2++;
				}
				output.GW("\r\n").GW(indent).GW("</");
				if (!this.F().Equals("~empty~"))
				{
					output.GW(this.F());
				}
				output.GW(">");
			}
			else
			{
				output.GW(this.D());
				output.GW("</");
				if (!this.F().Equals("~empty~"))
				{
					output.GW(this.F());
				}
				output.GW(">");
			}
		}
	}
}
