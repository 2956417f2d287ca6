/*
 * Selects one entry from a single attribute value made of items joined by "+", where each item is
 * a pair joined by "*". It returns the second half of the chosen pair. The only parameter is the
 * 1-based item index.
 */
using System;

namespace QuickBooksAdapter
{
	class IndexedItemFormatter : IAttributeFormatter
	{
		public string Format(string[] attributes, string[] parameters)
		{
			int index;
			string[] items; 
			string item;
			string[] parts;
			string result;

			if (attributes.Length > 1) 
			{ 
				throw new QbException(StringHelper2.GetClassName(this), "This formatter accepts only single valued attributes."); 
			} 
			if (attributes.Length < 1 || attributes[0] == null) 
			{ 
				throw new QbException(StringHelper2.GetClassName(this), "The attribute does not exist. This formatter cannot be called with non-existant attributes."); 
			} 
			if (parameters.Length != 1) 
			{ 
				throw new QbException(StringHelper2.GetClassName(this), "Formatter accepts only one parameter"); 
			}
			// A non-numeric parameter makes Int32.Parse throw a FormatException rather than a
			// QbException.
			index = Int32.Parse(parameters[0]); 
			items = StringHelper2.SplitItems(attributes[0], false, "+");

			// Example: "A*x+B*y" with parameter 2 selects "B*y", which splits into "B" and "y",
			// and the method returns "y". An index of 0 or 3 throws.
			if (items == null || items.Length < index || index < 1) 
			{ 
				throw new QbException(StringHelper2.GetClassName(this), "Index was outside the bounds of the items attribute."); 
			} 
			
			item = items[index - 1];
			
			parts = StringHelper2.SplitItems(item, false, "*");

			// The item must split into exactly two parts on "*"; any other count is rejected.
			if (parts.Length != 2) 
			{ 
				throw new QbException(StringHelper2.GetClassName(this), "Format of item indexed is not valid."); 
			}
			
			result = parts[1];
		
			return result;
		}
		public string GetDefaultValue()
		{   
			string value = "";
			return value;
		}

	}
}
