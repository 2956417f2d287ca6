/*
 * Holds one element of an in-memory XML tree: a name, a text value, attribute names and values in
 * two parallel lists, and a list of child nodes. i writes the node and all its descendants as
 * indented markup into a Jxx buffer.
 */
using System;
namespace bs160y
{
   internal class Jse
	{
		public Jse(string elementName, string text) : this(elementName, text, null, null) {}
		
		/// <summary>
		/// When an attribute name is given, text becomes that attribute's value and the element
		/// text is left empty; a null childNodes gets a new empty list.
		/// </summary>
		public Jse(string elementName, string text, string attributeName, Jdm childNodes)
		{
			this.Q(elementName);
			
			if (attributeNames == null)
			{
				attributeNames = new Jdm();
				attributeValues = new Jdm();
			}
			
			if (!JRu.QG(attributeName))
			{
				this.attributeNames.Add(attributeName);
				this.attributeValues.Add(text);
				this.M("");
			}
			else
			{
				this.M(text);
			}
			
			if (childNodes == null)
			{
				this.children = new Jdm();
			}
			else
			{
				this.children = childNodes;
			}
		}
		
		public string e()
		{
			string result = this.name;
			return result;
		}
		
		public void Q(string elementName)
		{
			if (JRu.QG(elementName))
			{
				throw new JFg("XmlNode Error", "You must specify an element name.");
			}
			this.name = elementName;
		}
		
		public string B()
		{
			string result = this.value;
			return result;
		}
		
		/// <summary>
		/// Returns the text passed through JRu.QO, leaving empty text as is.
		/// </summary>
		public string x()
		{
			string result;
			
			if (JRu.QG(this.value))
			{
				result = this.value;
			}
			else
			{
				result = JRu.QO(this.value);
			}
			
			return result;
		}
		
		/// <summary>
		/// Text that QG reports as empty is stored as "".
		/// </summary>
		public void M(string text)
		{
			if (JRu.QG(text))
			{
				this.value = "";
			}
			else
			{
				this.value = text;
			}
		}
		
		public Jdm u()
		{
			Jdm result = this.attributeNames;
			return result;
		}
		
		public Jdm a()
		{
			Jdm result = this.children;
			return result;
		}
		
		public Jse P(int index)
		{
			Jse child = (Jse)this.children.B(index);
			return child;
		}
		
		public void u(Jse child)
		{
			this.a().Add(child);
		}
		
		/// <summary>
		/// Adds the name and value as a pair so both lists stay aligned for i; an empty name is
		/// ignored and repeated names are kept.
		/// </summary>
		public void n(string attributeName, string attributeValue)
		{
			if (!JRu.QG(attributeName))
			{
				attributeNames.Add(attributeName);
				attributeValues.Add(attributeValue);
			}
		}
		
		/// <summary>
		/// Each child is indented two spaces deeper. An element with children closes on its own
		/// line, while a leaf closes right after its text. A name of "~empty~" writes tags with no
		/// name.
		/// </summary>
		public void i(string indent, Jxx output)
		{
			if (output.G() > 0)
			{
				output.Ab("\r\n");
			}
			output.Ab(indent).Ab("<");
			if (!e().Equals("~empty~"))
			{
				output.Ab(e());
			}
			for (int index = 0; index < this.u().G(); index++)
			{
				string attrName = (string)attributeNames.B(index);
				string attrValue = (string)attributeValues.B(index);
				
				if (!JRu.QG(attrValue))
				{
				   attrValue = JRu.QO(attrValue);
				}
				
				output.Ab(" ").Ab(attrName).Ab("=");
				output.Ab("\"").Ab(attrValue).Ab("\"");
			}
			output.Ab(">");
			if (a().G() > 0)
			{
				for (int index = 0; index < a().G(); index++)
				{
					P(index).i(indent + "  ", output);
				}
				output.Ab("\r\n").Ab(indent).Ab("</");
				if (!e().Equals("~empty~"))
				{
					output.Ab(e());
				}
				output.Ab(">");
			}
			else
			{
				output.Ab(this.x());
				output.Ab("</");
				if (!e().Equals("~empty~"))
				{
					output.Ab(e());
				}
				output.Ab(">");
			}
		}

		private Jdm attributeNames;
		private Jdm attributeValues;
		private string name;
		private string value;
		private Jdm children;
	}
}
