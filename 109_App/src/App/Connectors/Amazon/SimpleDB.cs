/*
 * Holds the data classes for SimpleDB. SdbAttribute pairs a name and a value with a replace flag.
 * SdbItem is a named list of attributes addressed through one cursor. Every per-attribute getter
 * and setter on SdbItem acts on the attribute at the cursor, so callers move it first with
 * SetCursor or AddAttribute.
 */
using System;
namespace App.Connectors.Amazon
{
	internal sealed class SdbAttribute : ICloneable
	{
		/// <summary>
		/// Defaults to false unless the three-argument constructor sets it.
		/// </summary>
		private bool replace;
		private TextBuffer name = new TextBuffer();
		private TextBuffer value = new TextBuffer();
		public SdbAttribute()
		{
			replace = false;
		}
		public SdbAttribute(string attributeName)
		{
			replace = false;
			name.u(attributeName);
		}
		public SdbAttribute(string attributeName, string attributeValue, bool replaceValue)
		{
			replace = replaceValue;
			name.u(attributeName);
			value.u(attributeValue);
		}
		public string GetName()
		{
			string result = name.M();
			return result;
		}
		public bool GetReplace()
		{
			bool result = replace;
			return result;
		}
		public string GetValue()
		{
			string result = value.M();
			return result;
		}
		public void SetName(string attributeName)
		{
			name.u(attributeName);
		}
		public void SetReplace(bool replaceValue)
		{
			replace = replaceValue;
		}
		public void SetValue(string attributeValue)
		{
			value.u(attributeValue);
		}
		/// <summary>
		/// The clone gets its own name and value buffers holding copies of the original's text.
		/// </summary>
		public object Clone()
		{
			object result = new SdbAttribute(GetName(), GetValue(), replace);
			return result;
		}
	}
	internal sealed class SdbItem : ICloneable
	{
		/// <summary>
		/// Index of the attribute the cursor-based methods use. It starts at 0 and is not checked
		/// against the list.
		/// </summary>
		private int cursor;
		private ObjectList attributes = new ObjectList();
		private TextBuffer itemName = new TextBuffer();
		public SdbItem()
		{
			cursor = 0;
		}
		public string GetItemName()
		{
			string result = itemName.M();
			return result;
		}
		public void SetItemName(string name)
		{
			itemName.u(name);
		}
		public int GetAttributeCount()
		{
			int result = attributes.B();
			return result;
		}
		public string GetAttributeName()
		{
			SdbAttribute attribute = (SdbAttribute)attributes.E(cursor);
			string result = attribute.GetName();
			return result;
		}
		public string GetAttributeValue()
		{
			SdbAttribute attribute = (SdbAttribute)attributes.E(cursor);
			string result = attribute.GetValue();
			return result;
		}
		public bool GetAttributeReplace()
		{
			SdbAttribute attribute = (SdbAttribute)attributes.E(cursor);
			bool result = attribute.GetReplace();
			return result;
		}
		public void SetCursor(int index)
		{
			cursor = index;
		}
		public void SetAttributeName(string name)
		{
			SdbAttribute attribute = (SdbAttribute)attributes.E(cursor);
			attribute.SetName(name);
		}
		public void SetAttributeValue(string value)
		{
			SdbAttribute attribute = (SdbAttribute)attributes.E(cursor);
			attribute.SetValue(value);
		}
		public void SetAttributeReplace(bool replace)
		{
			SdbAttribute attribute = (SdbAttribute)attributes.E(cursor);
			attribute.SetReplace(replace);
		}
		/// <summary>
		/// Pads the list with new attributes, each with Replace false, until B() reaches count.
		/// Existing attributes are kept. Then attributes.s(count) is called.
		/// </summary>
		public void EnsureAttributeCount(int count)
		{
			while (attributes.B() < count)
			{
				attributes.Add(new SdbAttribute());
			}
			attributes.s(count);
		}
		public void AddAttribute()
		{
			EnsureAttributeCount(attributes.B() + 1);
			// The cursor is put on the last slot, attributes.B() - 1, so the next Set calls fill
			// the attribute just added.
			cursor = attributes.B() - 1;
		}
		public object Clone()
		{
			// MemberwiseClone is shallow. The clone shares the attributes list and the name buffer
			// with the original, so changes made through one show in the other. Only cursor is
			// independent.
			object result = MemberwiseClone();
			return result;
		}
	}
}
