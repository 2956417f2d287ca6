/*
 * Holds one loop node of a schema: naming text, an enabled flag, a repeat limit with current and
 * last-index counters, a level, child loops, items and an ordering list. GetChild and GetItem
 * return null for an index out of range instead of throwing.
 */
using System;

namespace Archiving
{
	internal sealed class SchemaLoop : ClaimBase
	{
		private string m_name = "";
		private string m_tag = "";
		private string m_description = "";
		private bool m_enabled = false;
		private string m_usage = "";
		/// <summary>
		/// Defaults: at most one repeat, none seen, last index -1 meaning none recorded, level 1.
		/// </summary>
		private int m_maxRepeat = 1;
		private int m_currentRepeat = 0;
		private int m_lastIndex = -1;
		private int m_level = 1;
		private ObjectList m_items = new ObjectList();
		private ObjectList m_children = new ObjectList();
		private ObjectList m_order = new ObjectList();
		public SchemaLoop ()
		{
		}
		public string Usage ()
		{
			string n = m_usage;
			return n;
		}
		public void SetUsage (string value)
		{
			m_usage = value;
		}
		public string Name ()
		{
			string n = m_name;
			return n;
		}
		public void SetName (string value)
		{
			m_name = value;
		}
		public string Tag ()
		{
			string n = m_tag;
			return n;
		}
		public void SetTag (string value)
		{
			m_tag = value;
		}
		public string Description ()
		{
			string n = m_description;
			return n;
		}
		public void SetDescription (string value)
		{
			m_description = value;
		}
		public bool IsEnabled ()
		{
			bool n = m_enabled;
			return n;
		}
		public void ParseEnabled (string value)
		{
			// The value is trimmed and passed through EdiUtility.dBx. It accepts "1", "yes" or
			// "true" and "0", "no" or "false"; anything else throws EdiException 202 and leaves
			// the flag unchanged. A null value throws on Trim.
			string n1 = EdiUtility.dBx(value.Trim());
			if ((n1.Equals("1") || n1.Equals("yes")) || n1.Equals("true"))
				m_enabled = true;
			else if ((n1.Equals("0") || n1.Equals("no")) || n1.Equals("false"))
				m_enabled = false;
			else
				throw new EdiException(202, "Error parsing boolean value.");
		}
		public int MaxRepeat ()
		{
			int n = m_maxRepeat;
			return n;
		}
		public void SetMaxRepeat (int value)
		{
			m_maxRepeat = value;
		}
		public int CurrentRepeat ()
		{
			int n = m_currentRepeat;
			return n;
		}
		public void SetCurrentRepeat (int value)
		{
			m_currentRepeat = value;
		}
		public int LastIndex ()
		{
			int n = m_lastIndex;
			return n;
		}
		public void SetLastIndex (int value)
		{
			m_lastIndex = value;
		}
		public int Level ()
		{
			int n = m_level;
			return n;
		}
		public void SetLevel (int value)
		{
			m_level = value;
		}
		public bool HasChildren ()
		{
			bool n = m_children.Count > 0;
			return n;
		}
		public int ChildCount ()
		{
			int n = m_children.Count;
			return n;
		}
		public SchemaLoop GetChild (int index)
		{
			SchemaLoop n;
			if (index < 0 || index >= m_children.Count)
				n = null;
			else
				n = ((SchemaLoop) (m_children[index]));
			return n;
		}
		public void AddChild (SchemaLoop child)
		{
			m_children.Add(child);
			// Adding a child clears the usage text.
			m_usage = "";
		}
		public void AddItem (SchemaItem item)
		{
			m_items.Add(item);
		}
		public int ItemCount ()
		{
			int n = m_items.Count;
			return n;
		}
		public SchemaItem GetItem (int index)
		{
			SchemaItem n;
			if (index < 0 || index >= m_items.Count)
				n = null;
			else
				n = ((SchemaItem) (m_items[index]));
			return n;
		}
		public void SetOrder (ObjectList order)
		{
			// The given list reference is stored, so later changes to it show through Order.
			m_order = order;
		}
		public ObjectList Order ()
		{
			ObjectList n = m_order;
			return n;
		}
	}
}
