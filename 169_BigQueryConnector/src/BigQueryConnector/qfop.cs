/*
 * Holds schema description objects. SchemaNode is a tree node with a tag, label, key, text,
 * occurrence bounds, child nodes and element fields; SchemaIndex keeps a named, versioned list of
 * items and a code table for lookup by code.
 */
namespace BigQueryConnector {
	using System;
	using System.Collections;
	internal sealed class SchemaNode : SchemaItemBase {
		private bool isRequired;
		private int maxCount;
		/// <summary>
		/// Occurrence count; stored and returned as set, with no checks against the bounds here.
		/// </summary>
		private int currentCount;
		private int position;
		private int minCount;
		private string tag = "";
		private string label = "";
		private string key = "";
		private string text = "";
		private EntryList elements = new EntryList();
		private EntryList children = new EntryList();
		private EntryList scope = new EntryList();
		/// <summary>
		/// New nodes default to position -1 and to exactly one occurrence, with minimum and maximum
		/// both 1, and are not required.
		/// </summary>
		public SchemaNode()
		{
			currentCount = 0;
			position = -1;
			isRequired = false;
			maxCount = 1;
			minCount = 1;
		}
		public string Text()
		{
			string value = text;
			return value;
		}
		public void SetText(string value)
		{
			text = value;
		}
		public string Tag()
		{
			string value = tag;
			return value;
		}
		public void SetTag(string value)
		{
			tag = value;
		}
		public string Label()
		{
			string value = label;
			return value;
		}
		public void SetLabel(string value)
		{
			label = value;
		}
		public string Key()
		{
			string value = key;
			return value;
		}
		public void SetKey(string value)
		{
			key = value;
		}
		public bool IsRequired()
		{
			bool value = isRequired;
			return value;
		}
		/// <summary>
		/// The value is trimmed and passed through StringUtil.Lower, then matched against "1",
		/// "yes", "true" or "0", "no", "false". Anything else throws code 202 and leaves isRequired
		/// unchanged.
		/// </summary>
		public void ParseRequired(string value)
		{
			string lower = StringUtil.Lower(value.Trim());
			bool b = !lower.Equals("1") && !lower.Equals("yes") && !lower.Equals("true");
			if (!b) {
				isRequired = true;
			} else {
				b = !lower.Equals("0") && !lower.Equals("no") && !lower.Equals("false");
				if (!b) {
					isRequired = false;
				} else {
					throw new ArchiveException(202, "Error parsing boolean value.");
				}
			}
		}
		public int MaxCount()
		{
			int value = maxCount;
			return value;
		}
		public void SetMaxCount(int value)
		{
			maxCount = value;
		}
		public int CurrentCount()
		{
			int value = currentCount;
			return value;
		}
		public void SetCurrentCount(int value)
		{
			currentCount = value;
		}
		public int Position()
		{
			int value = position;
			return value;
		}
		public void SetPosition(int value)
		{
			position = value;
		}
		public int MinCount()
		{
			int value = minCount;
			return value;
		}
		public void SetMinCount(int value)
		{
			minCount = value;
		}
		public bool HasChildren()
		{
			bool value = children.Count > 0;
			return value;
		}
		public int ChildCount()
		{
			int value = children.Count;
			return value;
		}
		/// <summary>
		/// An index outside the child list returns null instead of throwing.
		/// </summary>
		public SchemaNode GetChild(int index)
		{
			SchemaNode child;
			bool b = index >= 0 && index < children.Count;
			if (!b) {
				child = null;
			} else {
				child = (SchemaNode)children[index];
			}

			return child;
		}
		/// <summary>
		/// Adding a child clears the node's text.
		/// </summary>
		public void AddChild(SchemaNode child)
		{
			children.Add(child);
			text = "";
		}
		public void AddElement(SchemaField element)
		{
			elements.Add(element);
		}
		public int ElementCount()
		{
			int value = elements.Count;
			return value;
		}
		/// <summary>
		/// An index outside the element list returns null.
		/// </summary>
		public SchemaField GetElement(int index)
		{
			SchemaField element;
			bool b = index >= 0 && index < elements.Count;
			if (!b) {
				element = null;
			} else {
				element = (SchemaField)elements[index];
			}

			return element;
		}
		public void SetScope(EntryList value)
		{
			scope = value;
		}
		public EntryList Scope()
		{
			EntryList value = scope;
			return value;
		}
	}
	internal sealed class SchemaIndex : SchemaItemBase {
		private System.Collections.Hashtable codeTable;
		public string Name()
		{
			string value = name;
			return value;
		}
		public void SetName(string value)
		{
			name = value;
		}
		public string Version()
		{
			string value = version;
			return value;
		}
		public void SetVersion(string value)
		{
			version = value;
		}
		/// <summary>
		/// Unlike GetChild, this has no range check.
		/// </summary>
		public SchemaItem GetItem(int index)
		{
			SchemaItem item = (SchemaItem)items[index];
			return item;
		}
		public int ItemCount()
		{
			int value = items.Count;
			return value;
		}
		public void SetItems(EntryList value)
		{
			// The list is stored as given.
			items = value;
		}
		public void SetCodeTable(System.Collections.Hashtable value)
		{
			codeTable = value;
		}
		/// <summary>
		/// Looks the code up through CollectionHelper in the table set by SetCodeTable; codeTable
		/// is null until then.
		/// </summary>
		public SchemaCodeEntry FindCode(string code)
		{
			SchemaCodeEntry entry = (SchemaCodeEntry)CollectionHelper.Lookup(codeTable, code);
			return entry;
		}
		private string name = "";
		private string version = "";
		private EntryList items = new EntryList();
	}
}
