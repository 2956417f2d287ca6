/*
 * Uses the same "+" and "*" item layout and 1-based index as the indexed-item formatter, but
 * returns the first half of the chosen pair. That half is returned only when it parses as a
 * number; otherwise the result is the empty string. For example, "12*Widget" at index 1 gives
 * "12", and "Abc*Widget" gives "".
 */
using System;

namespace QuickBooksAdapter
{
	class ItemTypeFormatter : IAttributeFormatter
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
			// A non-numeric index parameter throws a FormatException from Int32.Parse.
			index = Int32.Parse(parameters[0]); 
			items = StringHelper2.SplitItems(attributes[0], false, "+");

			if (items == null || items.Length < index || index < 1) 
			{ 
				throw new QbException(StringHelper2.GetClassName(this), "Index was outside the bounds of the items attribute."); 
			}

			item = items[index - 1];
			
			parts = StringHelper2.SplitItems(item, false, "*");

			if (parts.Length != 2) 
			{ 
				throw new QbException(StringHelper2.GetClassName(this), "Format of item indexed is not valid."); 
			}

			// Any text that int.Parse accepts is also accepted by double.Parse, so IsNumber alone
			// decides the outcome. Both parse with the current culture.
			if (this.IsInteger(parts[0]) || this.IsNumber(parts[0])) { result = parts[0]; } else { result = ""; }

			return result;
		}
		
		/// <summary>
		/// Reports success by whether parsing throws; any exception, including one from null,
		/// returns false.
		/// </summary>
		public bool IsInteger(string value)
		{   
				try 
				{   
						int.Parse(value);
						return true;
				} 
				catch(Exception) 
				{ 
						return false;
				}   
		}
		public bool IsNumber(string value)
		{   
				try 
				{   
						double.Parse(value);
						return true;
				} 
				catch(Exception) 
				{ 
						return false;
				}   
		}
		public string GetDefaultValue()
		{   
			string value = "";
			return value;
		}
	}
}
